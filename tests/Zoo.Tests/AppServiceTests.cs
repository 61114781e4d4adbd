/*
 * Tests crash reporting and asset bundle loading through the test host. Logged exceptions and
 * AppServices.Crash become Facade events, and a crash that cannot be tracked is saved as JSON to
 * AppServices.CrashLogPath and sent by the next start. AssetBundleLoader requests finish on a host
 * step and share one bundle per name. Dispose clears the static state the tests leave behind.
 */
using System;
using System.IO;
using System.Reflection;
using GalviBex;
using Playset;
using SolsaRel.AssetBundles;
using UnityEngine;
using Xunit;

namespace Zoo.Tests
{
    /// <summary>
    /// Crash reporting stays initialized for the whole test process (its handlers are static), so
    /// each test starts the app, which initializes it once, and a next start is AppServices.Restart.
    /// </summary>
    public class AppServiceTests : SceneTest, IDisposable
    {
        /// <summary>
        /// Deleting the crash log keeps one test's saved crash from being sent by the next test's
        /// start. The quitting flag that Host.Quit sets is cleared because, while it is set, a
        /// request with no loader ends at once with no bundle.
        /// </summary>
        public new void Dispose()
        {
            // These tests log exceptions on purpose.
            Host.Reports.Clear();
            File.Delete(AppServices.CrashLogPath);
            // GetField finds the private static field by its exact name; if the field is renamed,
            // GetField returns null and SetValue throws.
            typeof(AssetBundleLoader).GetField("_IsQuitting", BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, false);
            base.Dispose();
        }

        static void StartApp()
        {
            // Reset comes after Start so that whatever the start itself tracks or archives is not
            // counted.
            ZooApp.Start();
            Facade.Reset();
        }

        static void AssertEvent(string name, string type, string message, string stack, int index = 0)
        {
            var (eventName, properties) = Facade.Events[index];
            Assert.Equal(name, eventName);
            Assert.Equal(type, properties["Exception Type"]);
            Assert.Equal(message, properties["Exception Message"]);
            Assert.Equal(stack, properties["Exception StackTrace"]);
        }

        [Fact]
        public void LoggedExceptionsAndCrashesAreTrackedAndArchivedAtOnce()
        {
            StartApp();

            // A logged exception is tracked with the whole 'Type: message' text as its type,
            // 'Exception' as its message and an empty stack, while LogError adds no event. Each
            // tracked event archives once, so the count is 1 here and 2 after the crash.
            Debug.LogException(new InvalidOperationException("boom"));
            Debug.LogError("not an exception");
            Assert.Single(Facade.Events);
            AssertEvent("App Unhandled Exception", "InvalidOperationException: boom", "Exception", "");
            Assert.Equal(1, Facade.ArchiveCount);

            AppServices.Crash(new ArgumentException("bad"));
            AssertEvent("App Crashed", "ArgumentException", "bad", null, 1);
            Assert.Equal(2, Facade.ArchiveCount);
            Assert.False(File.Exists(AppServices.CrashLogPath));
        }

        [Fact]
        public void AnExceptionInATapHandlerIsTrackedAndTheFramesGoOn()
        {
            StartApp();
            ZooApp.OpenZoo();
            int taps = 0;
            // Only the first tap throws. Since taps reaches 2, the exception, which is tracked
            // once, did not stop later frames.
            GameObject.FindObjectOfType<CalterelNavigation.HomeButton>().Action = () =>
            {
                if (taps++ == 0) throw new InvalidOperationException("tapped");
            };

            TouchScript.Run("tap 51 707");
            TouchScript.Run("tap 51 707");

            var (name, properties) = Assert.Single(Facade.Events);
            Assert.Equal(("App Unhandled Exception", "InvalidOperationException: tapped"), (name, properties["Exception Type"]));
            Assert.Equal(2, taps);
        }

        [Fact]
        public void ACrashTheServiceCannotTakeIsSavedThenSentAtTheNextStartAndDeleted()
        {
            StartApp();
            // Because tracking throws, the crash goes to the log file instead; the flag is turned
            // off again before Restart.
            Facade.ThrowOnTrack = true;

            AppServices.Crash(new InvalidOperationException("down"));
            Facade.ThrowOnTrack = false;
            Assert.Empty(Facade.Events);
            Assert.Contains("\"message\":\"down\"", File.ReadAllText(AppServices.CrashLogPath));

            // Restart sends the saved crash and deletes the file; ArchiveCount staying 0 shows
            // that sending a saved crash does not archive it.
            AppServices.Restart();
            Assert.Single(Facade.Events);
            AssertEvent("App Crashed", "InvalidOperationException", "down", null);
            Assert.Equal(0, Facade.ArchiveCount);
            Assert.False(File.Exists(AppServices.CrashLogPath));
        }

        [Theory]
        [InlineData("{\"type\": ", "exception: JsonException")]
        [InlineData("{\"type\":\"X\",\"message\":\"m\"}", "exception: KeyNotFoundException")]
        public void AMalformedOrIncompleteSavedCrashIsDroppedUnsent(string saved, string logged)
        {
            StartApp();
            // The cases are cut-off JSON and JSON lacking stackTrace. In both, the file is deleted
            // unsent, a line starting with the exception name is reported, and later exceptions
            // are still tracked.
            File.WriteAllText(AppServices.CrashLogPath, saved);

            AppServices.Restart();

            Assert.Empty(Facade.Events);
            Assert.False(File.Exists(AppServices.CrashLogPath));
            Assert.Contains(Host.Reports, line => line.StartsWith(logged));
            Debug.LogException(new InvalidOperationException("after"));
            Assert.Single(Facade.Events);
        }

        [Fact]
        public void ASecondInitializeAddsNoHandlerAndLeavesTheSavedCrashForTheNextStart()
        {
            StartApp();
            File.WriteAllText(AppServices.CrashLogPath, "{\"type\":\"T\",\"message\":\"M\",\"stackTrace\":\"S\"}");

            // One logged exception gives exactly one event, so the second Initialize added no
            // handler; it also leaves the saved file unsent.
            MixpanelCrashReporter.Initialize();
            Debug.LogException(new InvalidOperationException("once"));

            Assert.Single(Facade.Events);
            Assert.Equal("App Unhandled Exception", Facade.Events[0].Name);
            Assert.True(File.Exists(AppServices.CrashLogPath));
        }

        [Fact]
        public void ABundleRequestWaitsUntilLoadedAndOneNameSharesOneBundleUntilTheLastDispose()
        {
            AppServices.ProvideBundle();
            var first = AssetBundleLoader.LoadAsync(AppServices.BundleName);
            var second = AssetBundleLoader.LoadAsync(AppServices.BundleName);
            Assert.True(first.keepWaiting);
            Assert.Null(first.assetBundle);

            Host.Step();
            Assert.True(first.isDone && second.isDone);
            var bundle = first.assetBundle;
            Assert.Equal(AppServices.BundleName, bundle.name);
            Assert.Same(bundle, second.assetBundle);
            Assert.Null(first.error);

            // Disposing the first request twice releases the bundle only once, so the bundle
            // (which tests true until destroyed) lives until the last holder disposes. A later
            // request then waits for a new load.
            first.Dispose();
            first.Dispose();
            Assert.True(bundle);
            second.Dispose();
            Assert.False(bundle);
            using (var again = AssetBundleLoader.LoadAsync(AppServices.BundleName))
                Assert.True(again.keepWaiting);
        }

        [Fact]
        public void ANameWithNoBundleFileEndsTheRequestWithAnError()
        {
            AppServices.ProvideBundle();
            using (var request = AssetBundleLoader.LoadAsync("no-such-bundle"))
            {
                Host.Step();

                Assert.True(request.isDone);
                Assert.Null(request.assetBundle);
                Assert.Equal("Failed to load asset bundle 'no-such-bundle'", request.error);
            }
        }

        [Fact]
        public void TheLoaderSurvivesSceneLoadsAndIsNotRecreatedWhileQuitting()
        {
            AppServices.ProvideBundle();
            var loader = AssetBundleLoader.Instance;
            using (var request = AssetBundleLoader.LoadAsync(AppServices.BundleName))
            {
                Host.UnloadScene();
                Host.Step();
                Assert.True(request.assetBundle);
                Assert.Same(loader, AssetBundleLoader.Instance);
            }

            // After quitting, a destroyed loader is not recreated, and a request ends at once with
            // neither a bundle nor an error.
            Host.Quit();
            UnityEngine.Object.DestroyImmediate(loader.gameObject);
            Assert.False(AssetBundleLoader.Instance);
            using (var request = AssetBundleLoader.LoadAsync(AppServices.BundleName))
            {
                Assert.True(request.isDone);
                Assert.Null(request.assetBundle);
                Assert.Null(request.error);
            }
        }
    }
}
