// Stand-in for UnityEngine.Vector4: a sequential struct of four floats with Unity's math and approximate ==.
using System.Runtime.InteropServices;

namespace UnityEngine
{
    public struct Vector4
    {
        public const float kEpsilon = 0.00001F;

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

        public static Vector4 operator -(Vector4 a, Vector4 b) => new Vector4(a.x - b.x, a.y - b.y, a.z - b.z, a.w - b.w);
        public static Vector4 operator *(Vector4 a, float d) => new Vector4(a.x * d, a.y * d, a.z * d, a.w * d);

        public static bool operator ==(Vector4 a, Vector4 b)
        {
            Vector4 d = a - b;
            return d.x * d.x + d.y * d.y + d.z * d.z + d.w * d.w < kEpsilon * kEpsilon;
        }

        public static bool operator !=(Vector4 a, Vector4 b) => !(a == b);

        public static implicit operator Vector3(Vector4 v) => new Vector3(v.x, v.y, v.z);

        public override bool Equals(object other) => other is Vector4 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z) && w.Equals(v.w);
        public override int GetHashCode() => x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2) ^ (w.GetHashCode() >> 1);
        public override string ToString() => Mathf.Join("F1", x, y, z, w);
    }
}
