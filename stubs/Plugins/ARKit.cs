// Stand-in for the Unity ARKit plug-in's types that src/UnityEngine/XR/iOS and Utils/SerializationUtils.cs use but do not hold.
using System;
using UnityEngine;

namespace UnityEngine.XR.iOS
{
    public struct ARCamera
    {
    }

    public struct UnityARMatrix4x4
    {
        public Vector4 column0;
        public Vector4 column1;
        public Vector4 column2;
        public Vector4 column3;

        public UnityARMatrix4x4(Vector4 c0, Vector4 c1, Vector4 c2, Vector4 c3) { column0 = c0; column1 = c1; column2 = c2; column3 = c3; }
    }

    /// <summary>
    /// UnityARVideo has no body in this stub, so nothing draws the camera feed as the plug-in's
    /// component does.
    /// </summary>
    public class UnityARVideo : MonoBehaviour
    {
    }
}

namespace Utils
{
    [Serializable]
    public class SerializableVector4
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public SerializableVector4(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static implicit operator Vector4(SerializableVector4 v) => new Vector4(v.x, v.y, v.z, v.w);
        public static implicit operator SerializableVector4(Vector4 v) => new SerializableVector4(v.x, v.y, v.z, v.w);
    }
}
