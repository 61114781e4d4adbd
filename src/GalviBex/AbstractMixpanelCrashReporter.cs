using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Debug = UnityEngine.Debug;

namespace GalviBex
{
    /// <summary>
    /// Base abstract implementation of the report that tracks
    /// unhandled application crashes.
    /// </summary>
    /// <remarks>
    /// Extend this class to create a specific implementation for a particular build platform.
    /// - Windows and IOs - crashes are reported and the subsequent crash report sent at the next
    ///                     app boot time.
    /// - Android - crashes are reported but since the OS and Unity implementation does not allow for true crashes
    ///             to be caught, we rely on detecting uncaught unhandled expceptions and assume they are crashes.
    ///             Instances of uncaught unhandled expceptions are reported, but since we are using the Mixpanel
    ///             AndroidSDK, the subsequent crash report is not sent as it only sends data if the app was started
    ///             from a background state - i.e. from right after the last crash, not at the next boot time.
    ///                     
    /// </remarks>
    internal abstract class AbstractMixpanelCrashReporter
    {
        /// <summary>
        /// Event names and property keys as they reach Mixpanel; renaming one changes what existing
        /// reports see.
        /// </summary>
        private const string MixpanelCrashEvent = "App Crashed";
        private const string MixpanelUnhandledExceptionEvent = "App Unhandled Exception";
        private const string MixpanelExceptionType = "Exception Type";
        private const string MixpanelExceptionMessage = "Exception Message";
        private const string MixpanelExceptionStackTrace = "Exception StackTrace";

        /// <summary>
        /// Keys of the saved JSON file. SendAndPurgePreviousLaunchCrashLog reads these same three,
        /// so writer and reader must change together.
        /// </summary>
        private const string JsonKeyExceptionType = "type";
        private const string JsonKeyExceptionMessage = "message";
        private const string JsonKeyExceptionStackTrace = "stackTrace";

        /// <summary>
        /// Set in StartTracker. CrashLogFilePath depends on it, e.g. "/files" gives
        /// "/files/exception.txt", so the path is only valid after that call.
        /// </summary>
        private string PersistentDataPath;

        /// <summary>
        /// Total path to the exception log file.
        /// </summary>
        private string CrashLogFilePath => string.Format("{0}{1}exception.txt", 
                                                         PersistentDataPath, Path.DirectorySeparatorChar);
        
        public void StartTracker()
        {
            // Cached before the next two steps because both build CrashLogFilePath from it.
            PersistentDataPath = Application.persistentDataPath;

            SendAndPurgePreviousLaunchCrashLog();

            InitializePlatformTracker();
        }

        protected abstract void InitializePlatformTracker();
        
        /// <summary>
        /// Track the current app crash and send a Mixpanel event for reporting.
        /// </summary>
        protected void TrackCrashEvent(string exceptionType, string exceptionMessage, string stackTrace)
        {
            Debug.LogFormat("[MixpanelCrashReporter] - Unhandled crash exception occured.\nName: {0}\nMessage: {1}\nStackTrace: {2}",
                            exceptionType, exceptionMessage, stackTrace);

            // Crash and unhandled-exception events carry the same three properties and differ only
            // in event name.
            Facade.TrackEvent(MixpanelCrashEvent, new Dictionary<string, object>
            {
                {
                    MixpanelExceptionType, exceptionType
                },
                {
                    MixpanelExceptionMessage, exceptionMessage
                },
                {
                    MixpanelExceptionStackTrace, stackTrace
                }
            });

            Facade.ArchiveEvents();
        }

        /// <summary>
        /// Track the unhandled error and send a Mixpanel event for reporting.
        /// </summary>
        protected void TrackUnhandledExceptionEvent(string exceptionType, string exceptionMessage, string stackTrace)
        {
            Debug.LogFormat("[MixpanelCrashReporter] - Unhandled exception occured.\nName: {0}\nMessage: {1}\nStackTrace: {2}",
                            exceptionType, exceptionMessage, stackTrace);

            Facade.TrackEvent(MixpanelUnhandledExceptionEvent, new Dictionary<string, object>
            {
                {
                    MixpanelExceptionType, exceptionType
                },
                {
                    MixpanelExceptionMessage, exceptionMessage
                },
                {
                    MixpanelExceptionStackTrace, stackTrace
                }
            });

            Facade.ArchiveEvents();
        }
        
        /// <summary>
        /// Saves an app crash log for reporting at the next boot time.
        /// </summary>
        protected void SaveCrashLogForNextLaunch(string exceptionType, string exceptionMessage, string stackTrace)
        {
            // The three keys are distinct constants, so Add never hits a duplicate; null values
            // are kept as given.
            var log = new Dictionary<string, string>();
            log.Add(JsonKeyExceptionType, exceptionType);
            log.Add(JsonKeyExceptionMessage, exceptionMessage);
            log.Add(JsonKeyExceptionStackTrace, stackTrace);
            // WriteAllText replaces any earlier file, so only the latest saved crash is kept.
            File.WriteAllText(CrashLogFilePath, CalterelUtils.JsonConvert.SerializeObject(log, CalterelUtils.JsonConvert.Formatting.None));
        }

        private void SendAndPurgePreviousLaunchCrashLog()
        {
            // No file means the last session saved no crash, so there is nothing to send.
            if (!File.Exists(CrashLogFilePath))
            {
                return;
            }

            try
            {
                string jsonTxt = File.ReadAllText(CrashLogFilePath);
                // Deleted before parsing and sending, so a malformed or unsendable log is dropped
                // rather than retried on every launch.
                File.Delete(CrashLogFilePath);

                // A missing key throws here; the catch below logs it, and the file is already
                // gone.
                var log = CalterelUtils.JsonConvert.DeserializeObject<Dictionary<string, string>>(jsonTxt, CalterelUtils.JsonConvert.Settings.None);
                Facade.TrackEvent(MixpanelCrashEvent, new Dictionary<string, object>
                {
                    {
                        MixpanelExceptionType, log[JsonKeyExceptionType]
                    },
                    {
                        MixpanelExceptionMessage, log[JsonKeyExceptionMessage]
                    },
                    {
                        MixpanelExceptionStackTrace, log[JsonKeyExceptionStackTrace]
                    }
                });
            }
            catch (Exception exception)
            {
                // Logged and not rethrown, so a bad log file never stops StartTracker from
                // attaching the platform handlers.
                Debug.LogException(exception);
            }
        }
    }
}
