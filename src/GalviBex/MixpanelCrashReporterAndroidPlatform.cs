using System;
using UnityEngine;

namespace GalviBex
{
    /// <summary>
    /// Android implementation of the crash/unhandled error reporter.
    /// </summary>
    internal class MixpanelCrashReporterAndroidPlatform : AbstractMixpanelCrashReporter
    {
        protected override void InitializePlatformTracker()
        {
            // Two sources: AppDomain unhandled exceptions are tracked as crashes, and exceptions
            // Unity logs are tracked as unhandled exceptions.
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
            Application.logMessageReceived += OnSilentUnhandledException;
        }

        /// <summary>
        /// On Android devices, this method is acting as a crash catching method.
        /// However, similar to Unity editor behavior, cal be triggered upon handled exceptions.
        /// That is on try/catch statements.
        /// </summary>
        private void OnUnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            var exception = (Exception)args.ExceptionObject;

            if (args == null || args.ExceptionObject == null)
            {
                return;
            }

            // Save the crash log information for sending at the next launch time.
            // This is done on a try/caught block in case any other game system fails in retreiving data
            // prior to sending the bug report. By doing this we guarantee that the bug report information is saved
            // at least locally for sending at launch time.
            try
            {
                TrackCrashEvent(exception.GetType().Name, exception.Message, exception.StackTrace);
            }
            catch (Exception)
            {
                SaveCrashLogForNextLaunch(exception.GetType().Name, exception.Message, exception.StackTrace);
            }
        }

        /// <summary>
        /// On Android and iOS devices, this method is acting as an unhandled silent error catching method.
        /// Unhandled errors are tracekd here.
        /// </summary>
        private void OnSilentUnhandledException(string name, string stack, LogType type)
        {
            // Only LogType.Exception is reported; errors, asserts, warnings and plain logs are
            // ignored.
            if (type == LogType.Exception)
            {
                // The log text goes into the type property and the literal "Exception" into the
                // message property.
                TrackUnhandledExceptionEvent(name, LogType.Exception.ToString(), stack);
            }
        }
    }
}
