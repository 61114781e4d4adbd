/*
 * Runs the app's start-up services in turn and reports each result through ZooApp.Report. The
 * crash part reaches into the reporter's non-public static fields by reflection, raises its
 * unhandled-exception handler directly and imitates a restart by detaching handlers and
 * initializing again. The bundle part writes a small file into a temp folder set as the streaming
 * assets path, then loads it twice and steps the host until the load is done. The data part builds
 * animation assets in memory and lists submodule types.
 */
using System;
using System.IO;
using System.Reflection;
using GalviBex;
using SolsaRel.AssetBundles;
using UnityEngine;

namespace Playset
{
    /// <summary>
    /// The app's services at the program's start: crash reporting (ZooApp.Start initializes it),
    /// the asset-bundle loader over a small bundle file the host provides in its streaming assets
    /// folder, and the data assets of the build. Show runs each once, a harmless mistake too.
    /// </summary>
    public static class AppServices
    {
        public const string BundleName = "playset";
        public static readonly string StreamingAssets = Path.Combine(Path.GetTempPath(), "zoo-playset-streaming-assets");

        /// <summary>
        /// Every reflection lookup below uses these flags, so it finds only non-public static
        /// members of MixpanelCrashReporter.
        /// </summary>
        const BindingFlags Static = BindingFlags.Static | BindingFlags.NonPublic;

        /// <summary>The saved crash file of this process's reporter.</summary>
        public static string CrashLogPath => Path.Combine(Application.persistentDataPath, "exception.txt");

        public static void Show()
        {
            ShowCrashReporting();
            ShowAssetBundles();
            ShowDataAssets();
        }

        public static void ShowCrashReporting()
        {
            var options = PlaysetScene.Current.Controller.Add<ServiceOptions>();
            ZooApp.Report("analytics service mode " + options.Mode);
            // The event count is taken before Initialize so the report can show how many events
            // the logged exception added.
            int events = Facade.Events.Count;
            MixpanelCrashReporter.Initialize();
            Debug.LogException(new InvalidOperationException("Logged on purpose"));
            ZooApp.Report("Initialize again, then one logged exception: " + (Facade.Events.Count - events) + " event tracked");
            Crash(new InvalidOperationException("Crash on purpose"));
            // Crash runs with ThrowOnTrack set, and the next report reads CrashLogPath.
            // ReadAllText throws FileNotFoundException if no crash file was written by then.
            Facade.ThrowOnTrack = true;
            Crash(new InvalidOperationException("Crash while the service is down"));
            Facade.ThrowOnTrack = false;
            ZooApp.Report("the service was down, saved for the next start: " + File.ReadAllText(CrashLogPath));
            Restart();
            ZooApp.Report("next start sent it; exception.txt left: " + File.Exists(CrashLogPath));
            // A truncated JSON text goes into the crash file, and the event count is taken again,
            // so the next restart shows whether the file is kept and how many events it sends.
            File.WriteAllText(CrashLogPath, "{\"type\": ");
            events = Facade.Events.Count;
            Restart();
            ZooApp.Report("a malformed exception.txt: left " + File.Exists(CrashLogPath) + ", events sent " + (Facade.Events.Count - events));
        }

        /// <summary>As the OS raises AppDomain.UnhandledException: calls the handler Initialize attached.</summary>
        public static void Crash(Exception exception)
        {
            // The handler is bound to the current reporter instance, so Crash needs Initialize to
            // have run first. With no reporter, CreateDelegate gets a null target and throws.
            Handler<UnhandledExceptionEventHandler>("OnUnhandledException")(AppDomain.CurrentDomain, new UnhandledExceptionEventArgs(exception, true));
        }

        /// <summary>
        /// The app's next start: the ending process takes the reporter's handlers with it, the new one
        /// has no reporter yet, and its start initializes crash reporting again.
        /// </summary>
        public static void Restart()
        {
            // Removal builds new delegates with the same target and method. Delegates with equal
            // target and method compare equal, so -= detaches the ones Initialize attached.
            if (Reporter != null)
            {
                AppDomain.CurrentDomain.UnhandledException -= Handler<UnhandledExceptionEventHandler>("OnUnhandledException");
                Application.logMessageReceived -= Handler<Application.LogCallback>("OnSilentUnhandledException");
            }
            // IsInitialized is cleared through reflection before Initialize, while the
            // CrashReporter field still holds the old instance.
            typeof(MixpanelCrashReporter).GetField("IsInitialized", Static).SetValue(null, false);
            MixpanelCrashReporter.Initialize();
        }

        /// <summary>
        /// The field is read again on each access, so after a restart Handler binds to whichever
        /// instance the field then holds.
        /// </summary>
        static object Reporter => typeof(MixpanelCrashReporter).GetField("CrashReporter", Static).GetValue(null);

        static T Handler<T>(string method) where T : Delegate
        {
            return (T)Delegate.CreateDelegate(typeof(T), Reporter, method);
        }

        /// <summary>The host's part of a build: the bundle file in the streaming assets folder.</summary>
        public static void ProvideBundle()
        {
            Directory.CreateDirectory(StreamingAssets);
            File.WriteAllText(Path.Combine(StreamingAssets, BundleName), "playset bundle");
            Application.streamingAssetsPath = StreamingAssets;
        }

        public static void ShowAssetBundles()
        {
            ProvideBundle();
            var first = AssetBundleLoader.LoadAsync(BundleName);
            var second = AssetBundleLoader.LoadAsync(BundleName);
            int frames = 0;
            // The frame count goes up once per Host.Step while the request still waits. A load
            // already done gives 0, and two steps give 2.
            for (; first.keepWaiting; frames++) Host.Step();
            ZooApp.Report("bundle " + BundleName + " loaded after " + frames + " frame: " + first.assetBundle.name + ", one bundle for both requests " + (first.assetBundle == second.assetBundle));
            var bundle = first.assetBundle;
            // The bundle is kept in a local so its state can be tested after each Dispose. The
            // bool cast uses UnityEngine.Object's implicit conversion, which is false once the
            // object is destroyed.
            first.Dispose();
            ZooApp.Report("one request disposed, bundle loaded " + (bool)bundle);
            second.Dispose();
            ZooApp.Report("both disposed, bundle loaded " + (bool)bundle);
            // The using block disposes the failed request as well, after its error is read.
            using (var missing = AssetBundleLoader.LoadAsync("no-such-bundle"))
            {
                while (missing.keepWaiting) Host.Step();
                ZooApp.Report("bundle no-such-bundle: " + missing.error + ", bundle " + (missing.assetBundle ? "loaded" : "none"));
            }
        }

        public static BelraVio.CompositeAnimation ShowDataAssets()
        {
            var composite = ScriptableObject.CreateInstance<BelraVio.CompositeAnimation>();
            composite.name = "Wave";
            composite.AudioAnimation = ScriptableObject.CreateInstance<CalterelAudio.AudioAnimation>();
            composite.AudioAnimation.name = "WaveSound";
            composite.MeshAnimation = ScriptableObject.CreateInstance<CalterelMesh.MeshAnimation>();
            composite.MeshAnimation.name = "WaveMesh";
            ZooApp.Report("composite animation " + composite.name + ": audio " + composite.AudioAnimation.name + ", mesh " + composite.MeshAnimation.name);
            // The array is typed as the shared base class, and the loop prints each runtime type
            // with its base type.
            SolsaRel.Submodules.SubmoduleInfo[] submodules = { new GalviBex.SubmoduleInfo(), new PrilaLin.SubmoduleInfo() };
            foreach (var info in submodules) ZooApp.Report("submodule " + info.GetType().FullName + " (" + info.GetType().BaseType.FullName + ")");
            ZooApp.Report("analytics client version " + GalviBex.Version.Current);
            // The composite is returned for callers, and Show discards it.
            return composite;
        }
    }
}
