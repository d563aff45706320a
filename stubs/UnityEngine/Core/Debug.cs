// Stands for UnityEngine.Debug: one line each to standard output, prefixed by the level.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        static void Write(string level, object message) => Console.WriteLine("[" + level + "] " + message);

        public static void Log(object message) => Write("Log", message);
        public static void Log(object message, Object context) => Write("Log", message);
        public static void LogFormat(string format, params object[] args) => Write("Log", string.Format(format, args));
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogWarning(object message, Object context) => Write("Warning", message);
        public static void LogWarningFormat(string format, params object[] args) => Write("Warning", string.Format(format, args));
        public static void LogError(object message) => Write("Error", message);
        public static void LogError(object message, Object context) => Write("Error", message);
        public static void LogErrorFormat(string format, params object[] args) => Write("Error", string.Format(format, args));
        /// <summary>
        /// Only the exception's first stack line is written here; Unity logs the full stack trace.
        /// </summary>
        public static void LogException(Exception exception) =>
            Write("Exception", exception.GetType().Name + ": " + exception.Message + " " + exception.StackTrace?.TrimStart().Split('\n')[0].Trim());
    }
}
