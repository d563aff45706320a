// Stand-in for UnityEngine.Quaternion: raw x, y, z, w with Unity's rotations (Euler applies Z, then X, then Y).
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Quaternion also has an == operator built on the dot product, RotateTowards,
    /// ToAngleAxis and SlerpUnclamped; this stub lacks them.
    /// </summary>
    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity => new Quaternion(0F, 0F, 0F, 1F);

        public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public Quaternion normalized
        {
            get
            {
                float mag = (float)Math.Sqrt(Dot(this, this));
                return mag < float.Epsilon ? identity : new Quaternion(x / mag, y / mag, z / mag, w / mag);
            }
        }

        public static Quaternion Inverse(Quaternion r) => new Quaternion(-r.x, -r.y, -r.z, r.w);

        // Twice the half-angle between them; rotations whose dot is within float noise of 1 are equal.
        public static float Angle(Quaternion a, Quaternion b)
        {
            float cos = Math.Abs(Dot(a, b));
            // Unity counts only a dot above 0.999999 as equal; here a dot of exactly 0.999999 also
            // gives 0.
            return cos >= 0.999999F ? 0F : (float)Math.Acos(cos) * 2F * Mathf.Rad2Deg;
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float mag = axis.magnitude;
            if (mag < 0.00001F)
                return identity;
            double half = angle * Mathf.Deg2Rad * 0.5;
            Vector3 v = axis * (float)(Math.Sin(half) / mag);
            return new Quaternion(v.x, v.y, v.z, (float)Math.Cos(half));
        }

        public static Quaternion Euler(float x, float y, float z) =>
            AngleAxis(y, Vector3.up) * AngleAxis(x, Vector3.right) * AngleAxis(z, Vector3.forward);

        public static Quaternion Euler(Vector3 euler) => Euler(euler.x, euler.y, euler.z);

        // Inverse of Euler: x from -m12 = sin(x); each angle in [0, 360).
        public Vector3 eulerAngles
        {
            get
            {
                Matrix4x4 m = Matrix4x4.Rotate(this);
                float sx = Mathf.Clamp(-m.m12, -1F, 1F);
                double ex = Math.Asin(sx), ey, ez = 0;
                if (Math.Abs(sx) < 0.99999F)
                {
                    ey = Math.Atan2(m.m02, m.m22);
                    ez = Math.Atan2(m.m10, m.m11);
                }
                else
                    ey = Math.Atan2(-m.m20, m.m00);
                return new Vector3(Positive(ex), Positive(ey), Positive(ez));
            }
            set => this = Euler(value);
        }

        static float Positive(double radians)
        {
            float d = (float)(radians * Mathf.Rad2Deg) + 0F;
            if (d < 0F)
                d += 360F;
            return d >= 360F ? d - 360F : d;
        }

        public static Quaternion LookRotation(Vector3 forward) => LookRotation(forward, Vector3.up);

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 z = forward.normalized;
            // A zero forward gives identity here without any message; Unity returns identity too
            // but also logs that the look rotation viewing vector is zero.
            if (z.sqrMagnitude == 0F)
                return identity;
            Vector3 x = Vector3.Cross(upwards, z).normalized;
            if (x.sqrMagnitude == 0F)
                return FromToRotation(Vector3.forward, z);
            return FromAxes(x, Vector3.Cross(z, x), z);
        }

        // The rotation whose matrix has the orthonormal columns x, y, z.
        static Quaternion FromAxes(Vector3 x, Vector3 y, Vector3 z)
        {
            float t = x.x + y.y + z.z, s;
            if (t > 0F)
            {
                s = Mathf.Sqrt(t + 1F) * 2F;
                return new Quaternion((y.z - z.y) / s, (z.x - x.z) / s, (x.y - y.x) / s, 0.25F * s).normalized;
            }
            if (x.x > y.y && x.x > z.z)
            {
                s = Mathf.Sqrt(1F + x.x - y.y - z.z) * 2F;
                return new Quaternion(0.25F * s, (y.x + x.y) / s, (z.x + x.z) / s, (y.z - z.y) / s).normalized;
            }
            if (y.y > z.z)
            {
                s = Mathf.Sqrt(1F + y.y - x.x - z.z) * 2F;
                return new Quaternion((y.x + x.y) / s, 0.25F * s, (z.y + y.z) / s, (z.x - x.z) / s).normalized;
            }
            s = Mathf.Sqrt(1F + z.z - x.x - y.y) * 2F;
            return new Quaternion((z.x + x.z) / s, (z.y + y.z) / s, 0.25F * s, (x.y - y.x) / s).normalized;
        }

        public static Quaternion FromToRotation(Vector3 fromDirection, Vector3 toDirection)
        {
            Vector3 from = fromDirection.normalized, to = toDirection.normalized;
            float d = Vector3.Dot(from, to);
            if (d < -0.999999F)
            {
                Vector3 axis = Vector3.Cross(Vector3.right, from);
                return AngleAxis(180F, axis.sqrMagnitude > 0.000001F ? axis : Vector3.Cross(Vector3.up, from));
            }
            Vector3 c = Vector3.Cross(from, to);
            return new Quaternion(c.x, c.y, c.z, 1F + d).normalized;
        }

        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float s = Dot(a, b) < 0F ? -t : t;
            return new Quaternion(a.x * (1F - t) + b.x * s, a.y * (1F - t) + b.y * s, a.z * (1F - t) + b.z * s, a.w * (1F - t) + b.w * s).normalized;
        }

        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float cos = Dot(a, b), sign = cos < 0F ? -1F : 1F;
            cos *= sign;
            if (cos > 0.9999F)
                return Lerp(a, b, t);
            double angle = Math.Acos(cos), sin = Math.Sin(angle);
            float ka = (float)(Math.Sin((1 - t) * angle) / sin), kb = (float)(Math.Sin(t * angle) / sin) * sign;
            return new Quaternion(a.x * ka + b.x * kb, a.y * ka + b.y * kb, a.z * ka + b.z * kb, a.w * ka + b.w * kb).normalized;
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs) => new Quaternion(
            lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
            lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
            lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
            lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);

        public static Vector3 operator *(Quaternion rotation, Vector3 point) => Matrix4x4.Rotate(rotation).MultiplyVector(point);

        public override bool Equals(object other) => other is Quaternion q && x.Equals(q.x) && y.Equals(q.y) && z.Equals(q.z) && w.Equals(q.w);
        public override int GetHashCode() => HashCode.Combine(x, y, z, w);
        public override string ToString() => Mathf.Join("F1", x, y, z, w);
    }
}
