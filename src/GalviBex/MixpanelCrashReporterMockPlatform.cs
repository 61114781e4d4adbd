using UnityEngine;
using Debug = UnityEngine.Debug;

namespace GalviBex
{
    /// <summary>
    /// Mock implementation of the crash/unhandled error reporter.
    /// This class acts as a mock reporter for editor use and builds that are not
    /// supported.
    /// </summary>
    internal class MixpanelCrashReporterMockPlatform : AbstractMixpanelCrashReporter
    {
        /// <summary>
        /// Only warns. StartTracker still sends a crash log saved earlier, but no new crashes are
        /// caught.
        /// </summary>
        protected override void InitializePlatformTracker()
        {
            Debug.LogWarning("Mixpanel crash reporter is not supported on the current build target.");
        }
    }
}
