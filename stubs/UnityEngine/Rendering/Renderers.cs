// Stand-in for Unity's MeshFilter and renderers: mesh and material slots with Unity's instancing on access; nothing is drawn.
using System;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        // the first read makes this filter's own copy of the shared mesh (a new mesh when there is none)
        public Mesh mesh
        {
            get
            {
                var m = sharedMesh;
                if (m == null || m.owner != this)
                {
                    m = m == null ? new Mesh() : m.Copy();
                    m.owner = this;
                    sharedMesh = m;
                }
                return m;
            }
            set
            {
                if (value != null) value.owner = this;
                sharedMesh = value;
            }
        }
    }

    public abstract class Renderer : Component
    {
        Material[] slots = new Material[1];

        public bool enabled { get; set; } = true;
        public int lightmapIndex { get; set; } = -1;
        public Vector4 lightmapScaleOffset { get; set; } = new Vector4(1, 1, 0, 0);
        public bool receiveShadows { get; set; } = true;
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public Material sharedMaterial
        {
            get => slots.Length > 0 ? slots[0] : null;
            set
            {
                if (slots.Length == 0) slots = new Material[1];
                slots[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get => (Material[])slots.Clone();
            set => slots = value == null ? Array.Empty<Material>() : (Material[])value.Clone();
        }

        public Material material
        {
            get { Own(0); return sharedMaterial; }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get { for (int i = 0; i < slots.Length; i++) Own(i); return sharedMaterials; }
            set => sharedMaterials = value;
        }

        // world-space box of the local bounds through the transform
        public Bounds bounds
        {
            get
            {
                Bounds b = LocalBounds;
                Matrix4x4 m = transform.localToWorldMatrix;
                Vector3 e = b.extents;
                return new Bounds(m.MultiplyPoint3x4(b.center), 2f * new Vector3(
                    Math.Abs(m.m00) * e.x + Math.Abs(m.m01) * e.y + Math.Abs(m.m02) * e.z,
                    Math.Abs(m.m10) * e.x + Math.Abs(m.m11) * e.y + Math.Abs(m.m12) * e.z,
                    Math.Abs(m.m20) * e.x + Math.Abs(m.m21) * e.y + Math.Abs(m.m22) * e.z));
            }
        }

        internal virtual Bounds LocalBounds
        {
            get
            {
                var f = GetComponent<MeshFilter>();
                return f != null && f.sharedMesh != null ? f.sharedMesh.bounds : default;
            }
        }

        // a slot's material becomes this renderer's own copy the first time it is read through material(s)
        void Own(int i)
        {
            Material m = i < slots.Length ? slots[i] : null;
            if (m == null || m.owner == this) return;
            slots[i] = new Material(m) { name = m.name + " (Instance)", owner = this };
        }
    }

    public class MeshRenderer : Renderer { }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Vector2 size { get; set; }

        internal override Bounds LocalBounds => sprite != null ? sprite.bounds : default;
    }

    public class TrailRenderer : Renderer
    {
        /// <summary>
        /// No trail points are kept, so there is nothing to clear, unlike Unity, which removes the
        /// trail's points.
        /// </summary>
        public void Clear() { }
    }
}
