// Stand-in for UnityEngine.Matrix4x4: 16 floats in column-major field order, with Unity's (OpenGL-style) transforms.
using System;
using System.Runtime.InteropServices;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Matrix4x4 also has MultiplyPoint (which divides by w), determinant, isIdentity and
    /// an == operator; this stub has none of them, so only MultiplyPoint3x4 and MultiplyVector
    /// transform here.
    /// </summary>
    public struct Matrix4x4
    {
        public float m00, m10, m20, m30;
        public float m01, m11, m21, m31;
        public float m02, m12, m22, m32;
        public float m03, m13, m23, m33;

        public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3)
        {
            SetColumn(0, column0);
            SetColumn(1, column1);
            SetColumn(2, column2);
            SetColumn(3, column3);
        }

        public float this[int row, int column]
        {
            get => MemoryMarshal.CreateSpan(ref m00, 16)[row + column * 4];
            set => MemoryMarshal.CreateSpan(ref m00, 16)[row + column * 4] = value;
        }

        public static Matrix4x4 zero => new Matrix4x4();
        public static Matrix4x4 identity => Scale(Vector3.one);

        public Vector4 GetColumn(int index) => new Vector4(this[0, index], this[1, index], this[2, index], this[3, index]);
        public Vector4 GetRow(int index) => new Vector4(this[index, 0], this[index, 1], this[index, 2], this[index, 3]);

        public void SetColumn(int index, Vector4 column)
        {
            for (int i = 0; i < 4; i++)
                this[i, index] = column[i];
        }

        public Vector3 MultiplyPoint3x4(Vector3 point) => new Vector3(
            m00 * point.x + m01 * point.y + m02 * point.z + m03,
            m10 * point.x + m11 * point.y + m12 * point.z + m13,
            m20 * point.x + m21 * point.y + m22 * point.z + m23);

        public Vector3 MultiplyVector(Vector3 vector) => new Vector3(
            m00 * vector.x + m01 * vector.y + m02 * vector.z,
            m10 * vector.x + m11 * vector.y + m12 * vector.z,
            m20 * vector.x + m21 * vector.y + m22 * vector.z);

        public static Vector4 operator *(Matrix4x4 lhs, Vector4 vector) => new Vector4(
            Dot(lhs.GetRow(0), vector), Dot(lhs.GetRow(1), vector), Dot(lhs.GetRow(2), vector), Dot(lhs.GetRow(3), vector));

        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs)
        {
            Matrix4x4 res = zero;
            for (int c = 0; c < 4; c++)
                res.SetColumn(c, lhs * rhs.GetColumn(c));
            return res;
        }

        static float Dot(Vector4 a, Vector4 b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

        public Matrix4x4 transpose => new Matrix4x4(GetRow(0), GetRow(1), GetRow(2), GetRow(3));

        // Gauss-Jordan elimination with partial pivoting; a singular matrix gives zero.
        public Matrix4x4 inverse
        {
            get
            {
                double[,] a = new double[4, 8];
                for (int i = 0; i < 4; i++)
                    for (int j = 0; j < 4; j++)
                    {
                        a[i, j] = this[i, j];
                        a[i, j + 4] = i == j ? 1 : 0;
                    }
                for (int c = 0; c < 4; c++)
                {
                    int p = c;
                    for (int r = c + 1; r < 4; r++)
                        if (Math.Abs(a[r, c]) > Math.Abs(a[p, c])) p = r;
                    if (a[p, c] == 0)
                        return zero;
                    for (int j = 0; j < 8; j++)
                        (a[c, j], a[p, j]) = (a[p, j], a[c, j]);
                    double d = a[c, c];
                    for (int j = 0; j < 8; j++)
                        a[c, j] /= d;
                    for (int r = 0; r < 4; r++)
                    {
                        double f = a[r, c];
                        if (r != c)
                            for (int j = 0; j < 8; j++)
                                a[r, j] -= f * a[c, j];
                    }
                }
                Matrix4x4 res = zero;
                for (int i = 0; i < 4; i++)
                    for (int j = 0; j < 4; j++)
                        res[i, j] = (float)a[i, j + 4];
                return res;
            }
        }

        public Vector3 lossyScale => new Vector3(((Vector3)GetColumn(0)).magnitude, ((Vector3)GetColumn(1)).magnitude, ((Vector3)GetColumn(2)).magnitude);

        public static Matrix4x4 Translate(Vector3 vector)
        {
            Matrix4x4 m = identity;
            m.SetColumn(3, new Vector4(vector.x, vector.y, vector.z, 1F));
            return m;
        }

        public static Matrix4x4 Scale(Vector3 vector) => new Matrix4x4 { m00 = vector.x, m11 = vector.y, m22 = vector.z, m33 = 1F };

        // the rotation matrix of a unit quaternion
        public static Matrix4x4 Rotate(Quaternion q)
        {
            float x = q.x, y = q.y, z = q.z, w = q.w;
            return new Matrix4x4
            {
                m00 = 1F - 2F * (y * y + z * z), m01 = 2F * (x * y - w * z), m02 = 2F * (x * z + w * y),
                m10 = 2F * (x * y + w * z), m11 = 1F - 2F * (x * x + z * z), m12 = 2F * (y * z - w * x),
                m20 = 2F * (x * z - w * y), m21 = 2F * (y * z + w * x), m22 = 1F - 2F * (x * x + y * y),
                m33 = 1F,
            };
        }

        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
        {
            Matrix4x4 m = Rotate(q);
            for (int c = 0; c < 3; c++)
                m.SetColumn(c, m.GetColumn(c) * s[c]);
            m.SetColumn(3, new Vector4(pos.x, pos.y, pos.z, 1F));
            return m;
        }

        public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar)
        {
            Matrix4x4 m = Scale(new Vector3(2F / (right - left), 2F / (top - bottom), -2F / (zFar - zNear)));
            m.SetColumn(3, new Vector4(-(right + left) / (right - left), -(top + bottom) / (top - bottom), -(zFar + zNear) / (zFar - zNear), 1F));
            return m;
        }

        public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar)
        {
            float cotangent = 1F / (float)Math.Tan(fov * Mathf.Deg2Rad / 2F), deltaZ = zNear - zFar;
            return new Matrix4x4 { m00 = cotangent / aspect, m11 = cotangent, m22 = (zFar + zNear) / deltaZ, m23 = 2F * zNear * zFar / deltaZ, m32 = -1F };
        }
    }
}
