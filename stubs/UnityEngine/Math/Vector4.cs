// Stand-in for UnityEngine.Vector4: a sequential struct of four floats (tangents, matrix columns, texture scale and offset).
using System.Runtime.InteropServices;

namespace UnityEngine
{
    /// <summary>
    /// Defines no == or !=, unlike Unity's Vector4, so comparing two values with them does not
    /// compile.
    /// </summary>
    public struct Vector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public float this[int index]
        {
            get => MemoryMarshal.CreateSpan(ref x, 4)[index];
            set => MemoryMarshal.CreateSpan(ref x, 4)[index] = value;
        }

        public static Vector4 zero => new Vector4(0F, 0F, 0F, 0F);

        public static Vector4 operator *(Vector4 a, float d) => new Vector4(a.x * d, a.y * d, a.z * d, a.w * d);

        public static implicit operator Vector3(Vector4 v) => new Vector3(v.x, v.y, v.z);
    }
}
