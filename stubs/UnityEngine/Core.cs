// Stands in for UnityEngine.Time, Debug, Application, Screen, SleepTimeout and their enums (LogType, RuntimePlatform,
// NetworkReachability, ThreadPriority). Logs go to standard output.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        static float s_DeltaTime, s_UnscaledDeltaTime, s_Time;
        /// <summary>Inside FixedUpdate, as in Unity, the fixed step's time (fixedTime).</summary>
        public static float time => EngineLoop.s_InFixedUpdate ? fixedTime : s_Time;
        public static float deltaTime => EngineLoop.s_InFixedUpdate ? fixedDeltaTime : s_DeltaTime;
        public static float unscaledDeltaTime => s_UnscaledDeltaTime;
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        internal static float fixedTime;

        internal static void Advance(float step)
        {
            frameCount++;
            s_UnscaledDeltaTime = step;
            s_DeltaTime = step * timeScale;
            s_Time += s_DeltaTime;
            // realtimeSinceStartup grows only by each frame step in this stub, unlike Unity, where
            // it follows the wall clock whatever the frame timing.
            realtimeSinceStartup += step;
        }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public static class Debug
    {
        static readonly object s_Lock = new object();
        static void Write(LogType t, string msg)
        {
            string prefix = t == LogType.Log ? "" : t == LogType.Warning ? "[Warning] " : t == LogType.Exception ? "[Exception] " : "[" + t + "] ";
            lock (s_Lock) Console.Out.WriteLine(prefix + msg);
            // For an exception, the stack trace is part of the message text and the handler's
            // stackTrace argument is empty, unlike Unity, which passes the exception's stack trace
            // there and only the type and message as the condition.
            Application.RaiseLog(msg, t == LogType.Exception ? "" : Environment.StackTrace, t);
        }
        static string S(object o) => o == null ? "Null" : o.ToString();
        static string F(string format, object[] args) => args == null || args.Length == 0 ? format : string.Format(format, args);

        public static void Log(object message) => Write(LogType.Log, S(message));
        public static void LogFormat(string format, params object[] args) => Write(LogType.Log, F(format, args));
        public static void LogWarning(object message) => Write(LogType.Warning, S(message));
        public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, F(format, args));
        public static void LogError(object message) => Write(LogType.Error, S(message));
        public static void LogErrorFormat(string format, params object[] args) => Write(LogType.Error, F(format, args));
        public static void LogException(Exception exception) => Write(LogType.Exception, exception.GetType().FullName + ": " + exception.Message + "\n" + exception.StackTrace);
        public static void LogException(Exception exception, Object context) => LogException(exception);
    }

    public enum RuntimePlatform
    {
        OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11, LinuxPlayer = 13, LinuxEditor = 16, WebGLPlayer = 17,
    }
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);
        public static event LogCallback logMessageReceived;
        public static event Action quitting;
        internal static void RaiseLog(string msg, string stack, LogType t)
        {
            try { logMessageReceived?.Invoke(msg, stack, t); }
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
        /// <summary>Stand-in: the shipped Assets/StreamingAssets folder (the package's files); a WebGL build has it, as in
        /// Unity, as a URL, so no package file is found on disk there.</summary>
        public static string streamingAssetsPath => platform == RuntimePlatform.WebGLPlayer ? new Uri(s_StreamingAssetsPath).AbsoluteUri : s_StreamingAssetsPath;
        static readonly string s_StreamingAssetsPath = Path.Combine(AppContext.BaseDirectory, "Assets", "StreamingAssets");
        public static RuntimePlatform platform { get; set; } = RuntimePlatform.LinuxPlayer;
        public static bool isPlaying => true;
        public static string version { get; set; } = "1.0.0";
        public static int targetFrameRate { get; set; } = -1;
        public static bool runInBackground { get; set; }
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static ThreadPriority backgroundLoadingPriority { get; set; } = ThreadPriority.Normal;
        /// <summary>Stand-in: Quit records the request; the frame loop ends the game at the end of the frame.</summary>
        public static bool QuitRequested { get; private set; }
        public static void Quit() => Quit(0);
        public static void Quit(int exitCode)
        {
            if (QuitRequested) return;
            QuitRequested = true;
            quitting?.Invoke();
        }
        /// <summary>
        /// OpenURL only logs the address in this stub, unlike Unity, which opens it with the
        /// platform's browser or handler.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("Application.OpenURL: " + url);
    }
    public enum ThreadPriority { Low = 0, BelowNormal = 1, Normal = 2, High = 4 }

    public static class Screen
    {
        /// <summary>Stand-in: a phone screen in portrait; settable by the host.</summary>
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float brightness { get; set; } = 1f;
        public static int sleepTimeout { get; set; } = -2;
        /// <summary>
        /// safeArea is always the whole screen in this stub, unlike Unity, where on a device with a
        /// notch or rounded corners it can be smaller than the screen.
        /// </summary>
        public static Rect safeArea => new Rect(0, 0, width, height);
        public static void SetResolution(int w, int h, bool full) { width = w; height = h; }
    }
    public static class SleepTimeout { public const int NeverSleep = -1; public const int SystemSetting = -2; }
}
