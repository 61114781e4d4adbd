using UnityEngine;
using Debug = UnityEngine.Debug;

namespace GalviBex
{
    /// <summary>
    /// Reports crash or unhandled exception/error events to Mixpanel.
    /// </summary>
    internal static class MixpanelCrashReporter
    {
        private static bool IsInitialized;
        private static AbstractMixpanelCrashReporter CrashReporter;

        /// <summary>
        /// Initializes the crash/unhandled error report listener.
        /// </summary>
        public static void Initialize()
        {
            // Repeated calls return early, so handlers are subscribed once and the saved crash log
            // is read once.
            if (IsInitialized)
            {
                return;
            }

            CrashReporter = new MixpanelCrashReporterAndroidPlatform();

            CrashReporter.StartTracker();
            IsInitialized = true;
        }
    }
}
