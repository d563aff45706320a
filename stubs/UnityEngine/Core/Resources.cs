// Stands for UnityEngine.Resources and the asset data behind it: Load(path) reads <assets>/Resources/<path>.json.
//
// The plain data form (also used by scene roots, settings assets and AssetBundle files), one JSON value a file:
//  GameObject: {"name":"N", "active":true, "layer":0, "tag":"T", "components":[component...], "children":[GameObject...]}
//    component: {"type":"Camera", "<member>":value, ...}. Engine types by short name ("Camera", "Text"), others by
//      full name ("Zenderia.MainController"). Members are serialized fields (public or [SerializeField]) or public
//      settable properties ("orthographic", "sizeDelta", "enabled"), set in the order written. A "Transform" or
//      "RectTransform" entry is the object's own transform ("localPosition", "localEulerAngles", "localScale").
//  Asset: {"type":"Material", "color":[r,g,b,a]} (shader Standard), {"type":"Texture2D", "width":4, "height":4},
//    {"type":"Mesh"}, {"type":"Zenderia.Settings", ...fields}.
//  Values: numbers, strings, bools; [x,y], [x,y,z], [x,y,z,w] for vectors, colors, quaternions and rects (the
//    type's float constructor); enums by name or number; arrays and lists as arrays; serializable classes and
//    structs as objects; references as {"ref":"Child/Grandchild", "type":"UnityEngine.UI.Text"} (an object of the
//    same file, "" is the root; without "type" the member's type picks the GameObject or its component) or as
//    an inline asset {"type":"Mesh", ...};
//    a UnityEvent as [{"target":{"ref":"", "type":"X"}, "method":"OnY"}, ...] (called with the event's argument
//    when the method takes one).
//  Bundle (AssetBundle.LoadFromMemory): {"assets":{"<name>":asset or GameObject, ...}}.
// A loaded prefab is an asset: outside the scene, no messages, not found by Find*; Instantiate puts a clone in the scene.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        /// <summary>Null when the file is missing, as in Unity; each path is loaded once.</summary>
        public static Object Load(string path)
        {
            if (s_Cache.TryGetValue(path, out var cached) && cached) return cached;
            var file = Path.Combine(Engine.s_AssetsRoot, "Resources", path + ".json");
            if (!File.Exists(file)) return null;
            using var doc = JsonDocument.Parse(File.ReadAllText(file));
            return s_Cache[path] = new Loader(new List<Object>()).Load(doc.RootElement, Path.GetFileName(path));
        }

        public static T Load<T>(string path) where T : Object => (T)Pick(Load(path), typeof(T));

        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation { isDone = true, progress = 1 };

        /// <summary>The object as the asked type: a GameObject gives its component when a component type is asked.</summary>
        internal static Object Pick(Object o, Type type) =>
            o is GameObject go && typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : type.IsInstanceOfType(o) ? o : null;

        /// <summary>Builds one asset or GameObject tree from the plain data form; m_Created collects every object made.</summary>
        internal sealed class Loader
        {
            static readonly Dictionary<string, Type> s_Types = new Dictionary<string, Type>();
            readonly List<Object> m_Created;
            GameObject m_Root;

            internal Loader(List<Object> created) { m_Created = created; }

            internal Object Load(JsonElement e, string name)
            {
                Engine.s_AssetMode++;
                try
                {
                    if (e.TryGetProperty("type", out var type) && type.GetString() != "GameObject") return Asset(e, name);
                    var components = new List<(Component, JsonElement)>();
                    m_Root = Build(e, name, components);
                    foreach (var (c, json) in components) JsonUtility.Fill(c, json, this, "type");
                    return m_Root;
                }
                finally { Engine.s_AssetMode--; }
            }

            GameObject Build(JsonElement e, string name, List<(Component, JsonElement)> components)
            {
                var list = e.TryGetProperty("components", out var cs) ? cs.EnumerateArray().ToArray() : new JsonElement[0];
                var types = list.Select(c => FindType(c.GetProperty("type").GetString())).ToArray();
                var go = new GameObject(e.TryGetProperty("name", out var n) ? n.GetString() : name, types.Where(typeof(Transform).IsAssignableFrom).ToArray());
                m_Created.Add(go);
                if (e.TryGetProperty("active", out var active)) go.m_Active = active.GetBoolean();
                if (e.TryGetProperty("layer", out var layer)) go.layer = layer.GetInt32();
                if (e.TryGetProperty("tag", out var tag)) go.tag = tag.GetString();
                var claimed = new HashSet<Component>();
                for (int i = 0; i < list.Length; i++)
                {
                    // a component [RequireComponent] already added is taken rather than added twice
                    var c = go.m_Components.FirstOrDefault(x => x.GetType() == types[i] && claimed.Add(x)) ?? go.AddComponent(types[i]);
                    claimed.Add(c);
                    components.Add((c, list[i]));
                }
                if (e.TryGetProperty("children", out var children))
                    foreach (var child in children.EnumerateArray()) Build(child, null, components).transform.SetParent(go.transform, false);
                return go;
            }

            Object Asset(JsonElement e, string name)
            {
                string type = e.GetProperty("type").GetString();
                int w = e.TryGetProperty("width", out var we) ? we.GetInt32() : 4, h = e.TryGetProperty("height", out var he) ? he.GetInt32() : 4;
                Object o = type switch
                {
                    "Texture2D" => new Texture2D(w, h),
                    "Material" => new Material(Shader.Find("Standard")),
                    _ => FindType(type) is var t && typeof(ScriptableObject).IsAssignableFrom(t) ? ScriptableObject.CreateInstance(t) : (Object)JsonUtility.New(t),
                };
                o.name = name;
                m_Created.Add(o);
                var skip = type switch { "Texture2D" => new[] { "type", "width", "height" }, _ => new[] { "type" } };
                JsonUtility.Fill(o, e, this, skip);
                return o;
            }

            internal object Reference(JsonElement e, Type type)
            {
                if (e.ValueKind == JsonValueKind.Null) return null;
                if (!e.TryGetProperty("ref", out var path)) return Asset(e, "");
                Object o = path.GetString() == "" ? m_Root : m_Root.transform.Find(path.GetString())?.gameObject;
                if (o == null) Debug.LogWarning("Resources: no object at " + path.GetString() + " in " + m_Root.name);
                return Pick(o, e.TryGetProperty("type", out var t) ? FindType(t.GetString()) : type);
            }

            /// <summary>A full name in the loaded script assemblies, else a short name in the engine.</summary>
            internal static Type FindType(string name)
            {
                if (s_Types.TryGetValue(name, out var type)) return type;
                type = Engine.ScriptAssemblies().Append(typeof(Object).Assembly).Select(a => a.GetType(name)).FirstOrDefault(t => t != null)
                    ?? typeof(Object).Assembly.GetTypes().FirstOrDefault(t => t.IsPublic && t.Name == name)
                    ?? throw new ArgumentException("Resources: unknown type " + name);
                return s_Types[name] = type;
            }
        }
    }
}
