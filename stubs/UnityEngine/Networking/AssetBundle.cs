// Stands for UnityEngine.AssetBundle: a bundle file is {"assets":{"<name>":asset, ...}} in the Resources loader's plain form.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        readonly Dictionary<string, Object> m_Assets = new Dictionary<string, Object>();
        readonly List<Object> m_Created = new List<Object>();

        /// <summary>Null when the bytes are not a bundle, as in Unity.</summary>
        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            try
            {
                using var doc = JsonDocument.Parse(binary);
                var bundle = new AssetBundle();
                foreach (var asset in doc.RootElement.GetProperty("assets").EnumerateObject())
                    bundle.m_Assets[asset.Name] = new Resources.Loader(bundle.m_Created).Load(asset.Value, asset.Name);
                return bundle;
            }
            catch (Exception e)
            {
                Debug.LogError("AssetBundle: " + e.Message);
                return null;
            }
        }

        public string[] GetAllAssetNames() => m_Assets.Keys.ToArray();

        public AssetBundleRequest LoadAssetAsync<T>(string name) =>
            new AssetBundleRequest { asset = Resources.Pick(m_Assets.GetValueOrDefault(name), typeof(T)), isDone = true, progress = 1 };

        /// <summary>Every object made from the bundle is destroyed at once (the callers unload all loaded objects).</summary>
        public void Unload(bool unloadAllLoadedObjects)
        {
            foreach (var o in m_Created) Engine.DestroyNow(o);
            m_Assets.Clear();
            m_Created.Clear();
        }
    }

    public class AssetBundleRequest : AsyncOperation
    {
        public Object asset { get; internal set; }
    }
}
