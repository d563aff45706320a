// Stands for UnityEngine.SceneManagement: scenes by index or name (order from <assets>/BuildSettings.json), loaded next frame.
using System;
using System.IO;
using System.Linq;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0 }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        static string[] s_BuildScenes = new string[0];
        static Scene? s_Pending;

        /// <summary>Raised after the old scene's objects (all but DontDestroyOnLoad roots) are destroyed.</summary>
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>
        /// An index past the build list still queues a scene with an empty name, and a name that is
        /// not listed gets buildIndex -1, where Unity logs an error and loads nothing.
        /// </summary>
        public static void LoadScene(int sceneBuildIndex) =>
            s_Pending = new Scene { name = sceneBuildIndex < s_BuildScenes.Length ? s_BuildScenes[sceneBuildIndex] : "", buildIndex = sceneBuildIndex };

        public static void LoadScene(string sceneName) =>
            s_Pending = new Scene { name = sceneName, buildIndex = Array.IndexOf(s_BuildScenes, sceneName) };

        internal static void ApplyPending()
        {
            if (s_Pending is not { } scene) return;
            s_Pending = null;
            foreach (var go in Engine.s_Objects.ToArray())
                if (!go.m_Destroyed && go.transform.parent == null && !go.m_DontDestroy) Engine.DestroyNow(go);
            sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        }

        internal static void ReadBuildSettings()
        {
            var file = Path.Combine(Engine.s_AssetsRoot, "BuildSettings.json");
            if (!File.Exists(file)) return;
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            s_BuildScenes = doc.RootElement.GetProperty("scenes").EnumerateArray().Select(s => s.GetString()).ToArray();
        }

        internal static void Reset()
        {
            s_BuildScenes = new string[0];
            s_Pending = null;
            sceneLoaded = null;
        }
    }
}
