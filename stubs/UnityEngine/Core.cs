// Stands in for UnityEngine.Time, Debug, Application, Screen and their enums (LogType, RuntimePlatform,
// SystemLanguage, NetworkReachability, ScreenOrientation, Resolution). Logs go to standard output.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static float s_DeltaTime, s_UnscaledDeltaTime;
        public static float time { get; private set; }
        public static float deltaTime => EngineLoop.s_InFixedUpdate ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledTime { get; private set; }
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float realtimeSinceStartup { get; private set; }
        internal static float s_LevelLoadTime;
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float maximumDeltaTime { get; set; } = 0.3333333f;

        internal static void Advance(float step)
        {
            frameCount++;
            s_UnscaledDeltaTime = step;
            s_DeltaTime = Math.Min(step, maximumDeltaTime) * timeScale;
            time += s_DeltaTime;
            unscaledTime += step;
            realtimeSinceStartup += step;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public interface ILogHandler
    {
        void LogFormat(LogType logType, Object context, string format, params object[] args);
        void LogException(Exception exception, Object context);
    }
    public interface ILogger : ILogHandler
    {
        ILogHandler logHandler { get; set; }
        bool logEnabled { get; set; }
        LogType filterLogType { get; set; }
        void Log(LogType logType, object message);
        void Log(object message);
        void LogWarning(string tag, object message);
        void LogError(string tag, object message);
    }
    public class Logger : ILogger
    {
        public Logger(ILogHandler handler) { logHandler = handler; }
        public ILogHandler logHandler { get; set; }
        public bool logEnabled { get; set; } = true;
        public LogType filterLogType { get; set; } = LogType.Log;
        public void LogFormat(LogType logType, Object context, string format, params object[] args) { if (logEnabled) logHandler.LogFormat(logType, context, format, args); }
        public void LogException(Exception exception, Object context) { if (logEnabled) logHandler.LogException(exception, context); }
        public void Log(LogType logType, object message) => LogFormat(logType, null, "{0}", message);
        public void Log(object message) => Log(LogType.Log, message);
        public void LogWarning(string tag, object message) => Log(LogType.Warning, tag + ": " + message);
        public void LogError(string tag, object message) => Log(LogType.Error, tag + ": " + message);
    }

    public static class Debug
    {
        sealed class ConsoleHandler : ILogHandler
        {
            public void LogFormat(LogType t, Object context, string format, params object[] args) => Write(t, args == null || args.Length == 0 ? format : string.Format(format, args));
            public void LogException(Exception e, Object context) => Write(LogType.Exception, e.GetType().FullName + ": " + e.Message + "\n" + e.StackTrace);
        }
        public static ILogger unityLogger { get; } = new Logger(new ConsoleHandler());
        static readonly object s_Lock = new object();

        static void Write(LogType t, string msg)
        {
            string prefix = t == LogType.Log ? "" : t == LogType.Warning ? "[Warning] " : t == LogType.Exception ? "[Exception] " : "[" + t + "] ";
            lock (s_Lock) Console.Out.WriteLine(prefix + msg);
            Application.RaiseLog(msg, t == LogType.Exception ? "" : Environment.StackTrace, t);
        }
        static string S(object o) => o == null ? "Null" : o.ToString();

        public static void Log(object message) => unityLogger.Log(LogType.Log, S(message));
        public static void Log(object message, Object context) => Log(message);
        public static void LogFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Log, null, format, args);
        public static void LogFormat(Object context, string format, params object[] args) => LogFormat(format, args);
        public static void LogWarning(object message) => unityLogger.Log(LogType.Warning, S(message));
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogWarningFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Warning, null, format, args);
        public static void LogWarningFormat(Object context, string format, params object[] args) => LogWarningFormat(format, args);
        public static void LogError(object message) => unityLogger.Log(LogType.Error, S(message));
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogErrorFormat(string format, params object[] args) => unityLogger.LogFormat(LogType.Error, null, format, args);
        public static void LogErrorFormat(Object context, string format, params object[] args) => LogErrorFormat(format, args);
        public static void LogException(Exception exception) => unityLogger.LogException(exception, null);
        public static void LogException(Exception exception, Object context) => unityLogger.LogException(exception, context);
        public static void Assert(bool condition) { if (!condition) unityLogger.Log(LogType.Assert, "Assertion failed"); }
        public static void Assert(bool condition, object message) { if (!condition) unityLogger.Log(LogType.Assert, S(message)); }
        public static void Assert(bool condition, string message) { if (!condition) unityLogger.Log(LogType.Assert, message); }
        public static void Break() { }
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
    }
    public enum SystemLanguage
    {
        Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian, Faroese, Finnish, French, German, Greek,
        Hebrew, Hungarian = 18, Icelandic, Indonesian, Italian, Japanese, Korean, Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian,
        SerboCroatian, Slovak, Slovenian, Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, ChineseSimplified, ChineseTraditional, Unknown,
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event LogCallback logMessageReceivedThreaded;
        public static event Action quitting;
        public static event Action lowMemory;
        internal static void RaiseLog(string msg, string stack, LogType t)
        {
            try { logMessageReceived?.Invoke(msg, stack, t); logMessageReceivedThreaded?.Invoke(msg, stack, t); }
            catch (Exception) { }
        }

        static string s_PersistentDataPath;
        /// <summary>Stand-in: settable by the host; default from env PELDATIA_DATA, else a folder under the temp dir.</summary>
        public static string persistentDataPath
        {
            get
            {
                if (s_PersistentDataPath == null)
                {
                    var p = Environment.GetEnvironmentVariable("PELDATIA_DATA");
                    s_PersistentDataPath = string.IsNullOrEmpty(p) ? Path.Combine(Path.GetTempPath(), "peldatia-data") : p;
                }
                Directory.CreateDirectory(s_PersistentDataPath);
                return s_PersistentDataPath;
            }
            set { s_PersistentDataPath = value; }
        }
        public static string dataPath { get; set; } = AppContext.BaseDirectory.TrimEnd('/', '\\');
        public static string streamingAssetsPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isPlaying => true;
        public static string version { get; set; } = "1.0.0";
        public static string productName { get; set; } = "Peldatia";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        /// <summary>Stand-in: Quit only records the request (the host decides when to stop).</summary>
        public static bool QuitRequested { get; private set; }
        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            if (QuitRequested) return;
            QuitRequested = true;
            EngineLoop.Broadcast("OnApplicationQuit", null);
            quitting?.Invoke();
        }
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
    }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }
    public enum FullScreenMode { ExclusiveFullScreen, FullScreenWindow, MaximizedWindow, Windowed }
    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }
        public override string ToString() => width + " x " + height + " @ " + refreshRate + "Hz";
    }

    public static class Screen
    {
        /// <summary>Stand-in: a phone screen in portrait; settable by the host.</summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float brightness { get; set; } = 1f;
        public static bool fullScreen { get; set; } = true;
        public static FullScreenMode fullScreenMode { get; set; } = FullScreenMode.FullScreenWindow;
        public static int sleepTimeout { get; set; } = -2;
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; fullScreen = full; }
        public static void SetResolution(int w, int h, FullScreenMode mode) { width = w; height = h; fullScreenMode = mode; }
        public static void SetResolution(int w, int h, bool full, int rate) => SetResolution(w, h, full);
    }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
}
