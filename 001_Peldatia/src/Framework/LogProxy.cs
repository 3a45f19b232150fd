using UnityEngine;

namespace Peldatia.Framework
{
    /// <summary>
    /// Logs a message followed by its arguments, separated by spaces, through Debug.
    /// </summary>
    public static class LogProxy
    {
        public static void Log(string message, params object[] args) => Debug.Log(Join(message, args));

        public static void LogWarning(string message, params object[] args) => Debug.LogWarning(Join(message, args));

        public static void LogError(string message, params object[] args) => Debug.LogError(Join(message, args));

        static string Join(string message, object[] args) => args.Length == 0 ? message : message + " " + string.Join(" ", args);
    }
}
