// SKELETON generated from the API survey; to be replaced by real code
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
namespace UnityEngine.Networking
{
    public partial class DownloadHandler : System.IDisposable
    {
        public virtual void Dispose() => throw null;
    }

    public partial class DownloadHandlerAssetBundle : DownloadHandler
    {
        public AssetBundle assetBundle { get; }
    }

    public partial class DownloadHandlerTexture : DownloadHandler
    {
        public Texture2D texture { get; }
    }

    public partial class UnityWebRequest : System.IDisposable
    {
        public void Abort() => throw null;
        public void Dispose() => throw null;
        public DownloadHandler downloadHandler { get; set; }
        public string error { get; }
        public static UnityWebRequest Get(string uri) => throw null;
        public static UnityWebRequest GetAssetBundle(string uri) => throw null;
        public bool isNetworkError { get; }
        public AsyncOperation Send() => throw null;
    }

    public static partial class UnityWebRequestTexture
    {
        public static UnityWebRequest GetTexture(string uri, bool nonReadable) => throw null;
    }
}
