// Stand-in engine: time, coroutines, logging, application, resources and asset bundles.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static double s_Time, s_Unscaled;
        static int s_FixedSteps;
        public static float time => (float)s_Time;
        public static float unscaledTime => (float)s_Unscaled;
        public static float deltaTime { get; private set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime => s_FixedSteps * fixedDeltaTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;

        internal static void Advance()
        {
            frameCount++;
            // Each frame is exactly 1/60 s of unscaled time, unlike Unity, where deltaTime comes
            // from the measured time of the frame.
            deltaTime = timeScale / 60f;
            s_Time += deltaTime;
            s_Unscaled += 1.0 / 60.0;
            while ((s_FixedSteps + 1) * (double)fixedDeltaTime <= s_Time + 1e-7) s_FixedSteps++;
        }
        internal static void Reset() { s_Time = s_Unscaled = 0; s_FixedSteps = 0; frameCount = 0; deltaTime = 0; timeScale = 1f; fixedDeltaTime = 0.02f; }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal int m_Frame;
        internal bool m_Done;

        internal void Stop() { m_Done = true; Host.s_Coroutines.Remove(this); }

        // Runs the routine up to its next yield; an IEnumerator yielded (a CustomYieldInstruction too) runs nested.
        internal void Step()
        {
            m_Frame = Time.frameCount;
            if (m_Done) return;
            if (!m_Owner || !m_Owner.gameObject.activeInHierarchy) { Stop(); return; }
            if (m_Wait is AsyncOperation op && !op.isDone) return;
            if (m_Wait is Coroutine co && !co.m_Done) return;
            m_Wait = null;
            while (m_Stack.Count > 0 && !m_Done)
            {
                IEnumerator top = m_Stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e, m_Owner); Stop(); return; }
                if (!more) { m_Stack.Pop(); continue; }
                object cur = top.Current;
                if (cur is IEnumerator inner) { m_Stack.Push(inner); continue; }
                // Other yielded values, null and other YieldInstruction subclasses included, are
                // not waited on: the routine resumes on its next Step, whereas Unity gives its
                // built-in instructions their own timing.
                if (cur is AsyncOperation || cur is Coroutine) m_Wait = cur;
                return;
            }
            Stop();
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
        public float progress { get; internal set; }
        internal virtual void Complete() { isDone = true; progress = 1f; }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static void Write(LogType type, string prefix, object message, string stack = "")
        {
            string text = message?.ToString() ?? "Null";
            Host.Report(prefix + text);
            Application.Raise(text, stack, type);
        }
        static string Format(string format, object[] args) => string.Format(CultureInfo.InvariantCulture, format, args);

        public static void Log(object message) => Write(LogType.Log, "log: ", message);
        public static void Log(object message, Object context) => Write(LogType.Log, "log: ", message);
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, "log: ", Format(format, args));
        public static void LogFormat(Object context, string format, params object[] args) => Write(LogType.Log, "log: ", Format(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, "warning: ", message);
        public static void LogWarning(object message, Object context) => Write(LogType.Warning, "warning: ", message);
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, "warning: ", Format(format, args));
        public static void LogWarningFormat(Object context, string format, params object[] args) => Write(LogType.Warning, "warning: ", Format(format, args));
        public static void LogError(object message) => Write(LogType.Error, "error: ", message);
        public static void LogError(object message, Object context) => Write(LogType.Error, "error: ", message);
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, "error: ", Format(format, args));
        public static void LogErrorFormat(Object context, string format, params object[] args) => Write(LogType.Error, "error: ", Format(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, "exception: ", exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
        public static void LogException(Exception exception, Object context) => LogException(exception);
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        internal static void Raise(string condition, string stack, LogType type) => logMessageReceived?.Invoke(condition, stack, type);

        static string s_Persistent;
        /// <summary>
        /// Stored only; frame timing in Time.Advance does not read it, unlike Unity, which paces
        /// frames by it.
        /// </summary>
        public static int targetFrameRate { get; set; } = -1;
        public static bool isPlaying => true;
        /// <summary>A folder under the temp folder, one per process, unless the host sets it.</summary>
        public static string persistentDataPath
        {
            get
            {
                s_Persistent = s_Persistent ?? Path.Combine(Path.GetTempPath(), "standin-data-" + Environment.ProcessId);
                Directory.CreateDirectory(s_Persistent);
                return s_Persistent;
            }
            set => s_Persistent = value;
        }
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static void Quit() => Host.Quit();
    }

    // A fixed stand-in screen size; the host may set it.
    public static class Screen
    {
        public static int width { get; set; } = 1024;
        public static int height { get; set; } = 768;
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Assets = new Dictionary<string, Object>();
        /// <summary>Stand-in host API: serves an asset under a path, as a build's Resources folder would.</summary>
        public static void Register(string path, Object asset) => s_Assets[path] = asset;
        public static Object Load(string path, Type type) =>
            s_Assets.TryGetValue(path, out var o) && o && type.IsInstanceOfType(o) ? o : null;
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
    }

    public class AssetBundle : Object
    {
        public void Unload(bool unloadAllLoadedObjects) => Host.DestroyNow(this);
        public static AssetBundle LoadFromFile(string path)
        {
            // Any existing file counts as a bundle and nothing is read from it, unlike Unity,
            // which fails on a file that is not a valid asset bundle.
            if (File.Exists(path)) return new AssetBundle { name = Path.GetFileName(path) };
            Debug.LogError("Unable to open archive file: " + path);
            return null;
        }
        /// <summary>Completes on the next frame step.</summary>
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            var request = new AssetBundleCreateRequest { m_Path = path };
            Host.s_Pending.Add(request);
            return request;
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal string m_Path;
        public AssetBundle assetBundle { get; private set; }
        internal override void Complete() { assetBundle = AssetBundle.LoadFromFile(m_Path); base.Complete(); }
    }
}
