// Stands for UnityEngine.Application, Screen and Time (a fixed step of 1/30 s per frame).
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static int targetFrameRate { get; set; } = -1;
        public static string streamingAssetsPath => Path.Combine(Engine.s_AssetsRoot, "StreamingAssets");
        /// <summary>
        /// Only writes the URL to the console, where Unity opens it in the default browser.
        /// </summary>
        public static void OpenURL(string url) => Console.WriteLine("[OpenURL] " + url);
    }

    /// <summary>Size set by the host (Engine.SetScreen), 1280x720 by default; 96 dpi.</summary>
    public static class Screen
    {
        public static int width { get; internal set; } = 1280;
        public static int height { get; internal set; } = 720;
        public static float dpi => 96;
        public static bool fullScreen { get; set; }

        internal static void Reset()
        {
            width = 1280;
            height = 720;
            fullScreen = false;
        }
    }

    public static class Time
    {
        internal static int s_Steps, s_FrameCount;
        public static float deltaTime => 1f / 30;
        public static float time => s_Steps / 30f;
        public static float unscaledTime => time;
        /// <summary>
        /// Equals game time here, unlike Unity, where it is the real time since startup.
        /// </summary>
        public static float realtimeSinceStartup => time;
        public static int frameCount => s_FrameCount;
    }
}
