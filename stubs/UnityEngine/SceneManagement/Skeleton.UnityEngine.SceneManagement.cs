// SKELETON generated from the API survey; to be replaced by real code
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
namespace UnityEngine.SceneManagement
{
    public static partial class SceneManager
    {
        public static void LoadScene(int sceneBuildIndex) => throw null;
        public static void LoadScene(string sceneName) => throw null;
    }
}
