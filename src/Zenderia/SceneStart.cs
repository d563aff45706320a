using UnityEngine;
using UnityEngine.SceneManagement;

namespace Zenderia
{
    /// <summary>
    /// The scenes' content: each scene that loads (the boot scene first) gets its root from
    /// Resources/Scenes/&lt;scene name&gt;, named as in the data. A root still there from an earlier
    /// load (kept by DontDestroyOnLoad) is not made again.
    /// </summary>
    public static class SceneStart
    {
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Init()
        {
            SceneManager.sceneLoaded += (scene, mode) =>
            {
                var root = Resources.Load<GameObject>("Scenes/" + scene.name);
                if (GameObject.Find(root.name) == null)
                    Object.Instantiate(root).name = root.name;
            };
        }
    }
}
