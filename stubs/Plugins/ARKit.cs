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

        public SerializableVector4(float rX, float rY, float rZ, float rW) { x = rX; y = rY; z = rZ; w = rW; }

        public static implicit operator Vector4(SerializableVector4 rValue) => new Vector4(rValue.x, rValue.y, rValue.z, rValue.w);
        public static implicit operator SerializableVector4(Vector4 rValue) => new SerializableVector4(rValue.x, rValue.y, rValue.z, rValue.w);
    }
}
