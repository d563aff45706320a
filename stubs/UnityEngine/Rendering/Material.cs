// Stand-in for Unity's Material and Shader: one property store reached by name and by id, and the render queue; keywords and tags are not kept.
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> found = new Dictionary<string, Shader>();
        static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        Shader() { }

        public static int globalMaximumLOD { get; set; } = int.MaxValue;

        // one shader object per name, made on first request
        public static Shader Find(string name)
        {
            if (!found.TryGetValue(name, out var s) || s == null) found[name] = s = new Shader { name = name };
            return s;
        }

        public static int PropertyToID(string name)
        {
            if (!ids.TryGetValue(name, out int id)) ids[name] = id = ids.Count + 1;
            return id;
        }
    }

    public class Material : Object
    {
        static readonly int colorId = Shader.PropertyToID("_Color"), mainTexId = Shader.PropertyToID("_MainTex");

        // the Renderer whose `material(s)` getter made this instance
        internal Object owner;
        // values by property id: float, Color, Texture, or Vector4 (scale xy, offset zw) under "<texture>_ST"
        Dictionary<int, object> props = new Dictionary<int, object>();
        int queue = -1;

        public Material(Shader shader) { this.shader = shader; }

        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            props = new Dictionary<int, object>(source.props);
            queue = source.queue;
        }

        public Shader shader { get; set; }

        // -1 stands for the shader's queue (2000, Geometry, for every shader here)
        public int renderQueue { get => queue < 0 ? (int)RenderQueue.Geometry : queue; set => queue = value; }

        public Color color { get => GetColor(colorId); set => SetColor(colorId, value); }
        public Texture mainTexture { get => GetTexture(mainTexId); set => props[mainTexId] = value; }

        public Vector2 mainTextureScale
        {
            get { var st = ST("_MainTex"); return new Vector2(st.x, st.y); }
            set => SetTextureScale("_MainTex", value);
        }

        T Get<T>(int id) => props.TryGetValue(id, out var v) && v is T t ? t : default;
        Vector4 ST(string name) => props.TryGetValue(Shader.PropertyToID(name + "_ST"), out var v) ? (Vector4)v : new Vector4(1, 1, 0, 0);

        // a property exists once it has been set
        public bool HasProperty(int nameID) => props.ContainsKey(nameID);
        public Color GetColor(int nameID) => Get<Color>(nameID);
        public float GetFloat(int nameID) => Get<float>(nameID);
        public Texture GetTexture(int nameID) => Get<Texture>(nameID);
        public void SetColor(int nameID, Color value) => props[nameID] = value;
        public void SetFloat(int nameID, float value) => props[nameID] = value;
        public void SetInt(string name, int value) => SetFloat(Shader.PropertyToID(name), value);
        public void SetTexture(string name, Texture value) => props[Shader.PropertyToID(name)] = value;

        public void SetTextureScale(string name, Vector2 value)
        {
            var st = ST(name);
            props[Shader.PropertyToID(name + "_ST")] = new Vector4(value.x, value.y, st.z, st.w);
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            var st = ST(name);
            props[Shader.PropertyToID(name + "_ST")] = new Vector4(st.x, st.y, value.x, value.y);
        }

        public void EnableKeyword(string keyword) { }
        public void DisableKeyword(string keyword) { }
        public void SetOverrideTag(string tag, string val) { }

        public bool SetPass(int pass) => true;
    }
}
