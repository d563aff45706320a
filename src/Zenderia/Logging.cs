/*
 * Forwards native log messages to Unity's console, picking error, warning or plain log by numeric
 * level. Calls to both error-message methods are dropped unless ACCUMULATE_ERROR_MESSAGES is
 * defined.
 */
using System;
using System.Collections.Concurrent;
using UnityEngine;

namespace Zenderia {
    public static class Logging {

        public static void NativeLog(string logMessage, int logLevel, string prefix = "")
        {
            var message = String.IsNullOrEmpty(prefix) ? logMessage : String.Format("{0}: {1}", prefix, logMessage);
            // Smaller levels are more severe: values below WARN (2), such as ERROR (1), log as
            // errors, WARN logs as a warning, and INFO (3) and up log normally.
            if (logLevel < (int)Logging.LogLevel.WARN)
                UnityEngine.Debug.LogError(message);
            else if (logLevel < (int)Logging.LogLevel.INFO)
                UnityEngine.Debug.LogWarning(message);
            else
                UnityEngine.Debug.Log(message);
        }

        public enum LogLevel : byte {
            OFF = 0,
            ERROR,
            WARN,
            INFO,
            LOG_DEBUG,
            VERBOSE
        }

        [System.Diagnostics.Conditional("ACCUMULATE_ERROR_MESSAGES")]
        public static void FlushErrorMessages()
        {
        }

        [System.Diagnostics.Conditional("ACCUMULATE_ERROR_MESSAGES")]
        static void ClearErrorMessages()
        {
        }

    }
}
