// SKELETON generated from the API survey; to be replaced by real code
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
namespace UnityEngine
{
    public partial class AssetBundle : Object
    {
        public string[] GetAllAssetNames() => throw null;
        public AssetBundleRequest LoadAssetAsync<T>(string name) => throw null;
        public void Unload(bool unloadAllLoadedObjects) => throw null;
    }

    public partial class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; }
    }
}
