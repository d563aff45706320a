/*
 * Wherever UnityEngine is imported by a file-level using directive, Debug resolves to this global
 * class, because a type in the global namespace is found before an imported one. Info and plain
 * logs are compiled out unless VERBOSE_EXTRA or VERBOSE is defined, so their arguments are not
 * even evaluated. Warnings and errors always reach the engine log.
 */
using System;
using UnityEngine;

public static class Debug {
	[System.Diagnostics.Conditional("VERBOSE_EXTRA")]
    public static void LogInfo(string message, UnityEngine.Object obj = null) {
        UnityEngine.Debug.Log(message, obj);
    }

    [System.Diagnostics.Conditional("VERBOSE")]
    public static void Log(string message, UnityEngine.Object obj = null) {
        UnityEngine.Debug.Log(message, obj);
    }
	
	[System.Diagnostics.Conditional("VERBOSE")]
    public static void LogFormat(string message, params object[] args) {
        UnityEngine.Debug.LogFormat(message, args);
    }

    public static void LogWarning(string message, UnityEngine.Object obj = null) {
        UnityEngine.Debug.LogWarning(message, obj);
    }

    public static void LogWarningFormat(string message, params object[] args) {
        UnityEngine.Debug.LogWarningFormat(message, args);
    }

    public static void LogError(string message, UnityEngine.Object obj = null) {
        UnityEngine.Debug.LogError(message, obj);
    }

    public static void LogErrorFormat(string message, params object[] args) {
        UnityEngine.Debug.LogErrorFormat(message, args);
    }

    /// <summary>
    /// Only the exception's message is written, as an error entry.
    /// </summary>
    public static void LogException(Exception e, UnityEngine.Object obj = null) {
        UnityEngine.Debug.LogError(e.Message, obj);
    }

	/// <summary>
	/// The Assert overloads accept the engine's argument shapes and do nothing with them.
	/// </summary>
	public static void Assert(bool condition) {
	}

	public static void Assert(bool condition, UnityEngine.Object context) {
	}

	public static void Assert(bool condition, object message) {
	}

	public static void Assert(bool condition, string message) {
	}

	public static void Assert(bool condition, object message, UnityEngine.Object context) {
	}

	public static void Assert(bool condition, string message, UnityEngine.Object context) {
	}

	public static void Assert(bool condition, string format, params object[] args) {	
	}

    /// <summary>
    /// Always false here.
    /// </summary>
    public static bool isDebugBuild {
        get {
            return false;
        }
    }
}
