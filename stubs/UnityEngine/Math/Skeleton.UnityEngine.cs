// SKELETON generated from the API survey; to be replaced by real code
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Rendering;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.Networking;
namespace UnityEngine
{
    public partial struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { throw null; }
        public Vector3 center { get; set; }
        public Vector3 ClosestPoint(Vector3 point) => throw null;
        public bool Contains(Vector3 point) => throw null;
        public void Encapsulate(Bounds bounds) => throw null;
        public Vector3 extents { get; set; }
        public static bool operator !=(Bounds a, Bounds b) => throw null;
        public Vector3 size { get; set; }
    }

    public partial struct Color
    {
        public Color(float r, float g, float b, float a) { throw null; }
        public Color(float r, float g, float b) { throw null; }
        public float a;
        public float b;
        public static Color black { get; }
        public float g;
        public static Color gray { get; }
        public static Color HSVToRGB(float H, float S, float V) => throw null;
        public static Color Lerp(Color a, Color b, float t) => throw null;
        public static Color LerpUnclamped(Color a, Color b, float t) => throw null;
        public static bool operator !=(Color a, Color b) => throw null;
        public float r;
        public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V) => throw null;
        public static Color white { get; }
    }

    public partial struct LayerMask
    {
        public static implicit operator int(LayerMask mask) => throw null;
        public static implicit operator LayerMask(int intVal) => throw null;
    }

    public static partial class Mathf
    {
        public static float Abs(float f) => throw null;
        public static int CeilToInt(float f) => throw null;
        public static float Clamp(float value, float min, float max) => throw null;
        public static int Clamp(int value, int min, int max) => throw null;
        public static float Clamp01(float value) => throw null;
        public static float Cos(float f) => throw null;
        public const float Deg2Rad = 0.0174532924f;
        public static float Floor(float f) => throw null;
        public static int FloorToInt(float f) => throw null;
        public static float GammaToLinearSpace(float value) => throw null;
        public static float Lerp(float a, float b, float t) => throw null;
        public static float LinearToGammaSpace(float value) => throw null;
        public static float Max(float a, float b) => throw null;
        public static float Max(params float[] values) => throw null;
        public static float Min(float a, float b) => throw null;
        public static int Min(int a, int b) => throw null;
        public static float Min(params float[] values) => throw null;
        public const float NegativeInfinity = float.NegativeInfinity;
        public const float PI = 3.14159274f;
        public static float Pow(float f, float p) => throw null;
        public const float Rad2Deg = 57.29578f;
        public static float Round(float f) => throw null;
        public static int RoundToInt(float f) => throw null;
        public static float Sign(float f) => throw null;
        public static float Sin(float f) => throw null;
        public static float Sqrt(float f) => throw null;
        public static float Tan(float f) => throw null;
    }

    public partial struct Matrix4x4
    {
        public Matrix4x4(Vector4 column0, Vector4 column1, Vector4 column2, Vector4 column3) { throw null; }
        public Vector4 GetColumn(int index) => throw null;
        public static Matrix4x4 identity { get; }
        public Vector3 lossyScale => throw null;
        public float m00;
        public float m01;
        public float m10;
        public float m11;
        public float m20;
        public float m21;
        public Vector3 MultiplyPoint3x4(Vector3 point) => throw null;
        public static Matrix4x4 operator *(Matrix4x4 lhs, Matrix4x4 rhs) => throw null;
        public static Matrix4x4 Ortho(float left, float right, float bottom, float top, float zNear, float zFar) => throw null;
        public static Matrix4x4 Rotate(Quaternion q) => throw null;
        public float this[int row, int column] { get => throw null; set => throw null; }
        public static Matrix4x4 Translate(Vector3 vector) => throw null;
        public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s) => throw null;
    }

    public partial struct Plane
    {
        public Plane(Vector3 inNormal, Vector3 inPoint) { throw null; }
        public float distance { get; set; }
        public bool GetSide(Vector3 point) => throw null;
        public Vector3 normal { get; set; }
        public bool Raycast(Ray ray, out float enter) => throw null;
    }

    public partial struct Quaternion
    {
        public static float Angle(Quaternion a, Quaternion b) => throw null;
        public static Quaternion Euler(float x, float y, float z) => throw null;
        public static Quaternion Euler(Vector3 euler) => throw null;
        public Vector3 eulerAngles { get; set; }
        public static Quaternion FromToRotation(Vector3 from, Vector3 to) => throw null;
        public static Quaternion identity { get; }
        public static Quaternion Inverse(Quaternion r) => throw null;
        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards) => throw null;
        public static Quaternion operator *(Quaternion lhs, Quaternion rhs) => throw null;
        public static Vector3 operator *(Quaternion rotation, Vector3 point) => throw null;
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => throw null;
        public float w;
        public float x;
        public float y;
        public float z;
    }

    public partial struct Ray
    {
        public Vector3 direction { get; set; }
        public Vector3 GetPoint(float distance) => throw null;
        public Vector3 origin { get; set; }
    }

    public partial struct Rect
    {
        public Rect(float x, float y, float width, float height) { throw null; }
        public Vector2 size { get; set; }
    }

    public partial struct Vector2
    {
        public Vector2(float x, float y) { throw null; }
        public static float Angle(Vector2 from, Vector2 to) => throw null;
        public static float Distance(Vector2 a, Vector2 b) => throw null;
        public static float Dot(Vector2 a, Vector2 b) => throw null;
        public static Vector2 left { get; }
        public static Vector2 Lerp(Vector2 a, Vector2 b, float t) => throw null;
        public float magnitude => throw null;
        public static Vector2 Max(Vector2 a, Vector2 b) => throw null;
        public static Vector2 Min(Vector2 a, Vector2 b) => throw null;
        public void Normalize() => throw null;
        public Vector2 normalized => throw null;
        public static Vector2 one { get; }
        public static Vector2 operator +(Vector2 a, Vector2 b) => throw null;
        public static implicit operator Vector2(Vector3 v) => throw null;
        public static implicit operator Vector3(Vector2 v) => throw null;
        public static bool operator !=(Vector2 a, Vector2 b) => throw null;
        public static Vector2 operator *(float d, Vector2 a) => throw null;
        public static Vector2 operator *(Vector2 a, float d) => throw null;
        public static Vector2 operator -(Vector2 a, Vector2 b) => throw null;
        public static Vector2 operator -(Vector2 a) => throw null;
        public void Scale(Vector2 scale) => throw null;
        public float sqrMagnitude => throw null;
        public float SqrMagnitude() => throw null;
        public float x;
        public float y;
        public static Vector2 zero { get; }
    }

    public partial struct Vector3
    {
        public Vector3(float x, float y, float z) { throw null; }
        public Vector3(float x, float y) { throw null; }
        public static Vector3 back { get; }
        public static Vector3 Cross(Vector3 a, Vector3 b) => throw null;
        public static float Distance(Vector3 a, Vector3 b) => throw null;
        public static float Dot(Vector3 a, Vector3 b) => throw null;
        public static Vector3 down { get; }
        public static Vector3 forward { get; }
        public static Vector3 left { get; }
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => throw null;
        public float magnitude => throw null;
        public void Normalize() => throw null;
        public Vector3 normalized => throw null;
        public static Vector3 one { get; }
        public static Vector3 operator +(Vector3 a, Vector3 b) => throw null;
        public static Vector3 operator /(Vector3 a, float d) => throw null;
        public static bool operator !=(Vector3 a, Vector3 b) => throw null;
        public static Vector3 operator *(float d, Vector3 a) => throw null;
        public static Vector3 operator *(Vector3 a, float d) => throw null;
        public static Vector3 operator -(Vector3 a, Vector3 b) => throw null;
        public static Vector3 operator -(Vector3 a) => throw null;
        public static Vector3 right { get; }
        public float sqrMagnitude => throw null;
        public string ToString(string format) => throw null;
        public static Vector3 up { get; }
        public float x;
        public float y;
        public float z;
        public static Vector3 zero { get; }
    }

    public partial struct Vector4
    {
        public Vector4(float x, float y, float z, float w) { throw null; }
        public static implicit operator Vector3(Vector4 v) => throw null;
        public float this[int index] { get => throw null; set => throw null; }
        public float w;
        public float x;
    }
}
namespace UnityEngine
{
    public partial struct Vector2 { public static bool operator ==(Vector2 a, Vector2 b) => throw null; }
    public partial struct Vector3 { public static bool operator ==(Vector3 a, Vector3 b) => throw null; }
    public partial struct Bounds { public static bool operator ==(Bounds a, Bounds b) => throw null; }
    public partial struct Color { public static bool operator ==(Color a, Color b) => throw null; }
}
// contract: Unity members the stand-in's own parts use (beyond what src calls)
namespace UnityEngine
{
    public partial struct Matrix4x4
    {
        public float m02, m03, m12, m13, m22, m23, m30, m31, m32, m33;
        public Matrix4x4 inverse => throw null;
        public Matrix4x4 transpose => throw null;
        public Quaternion rotation => throw null;
        public static Matrix4x4 zero => throw null;
        public static Matrix4x4 Perspective(float fov, float aspect, float zNear, float zFar) => throw null;
        public static Matrix4x4 Scale(Vector3 vector) => throw null;
        public Vector3 MultiplyPoint(Vector3 point) => throw null;
        public Vector3 MultiplyVector(Vector3 vector) => throw null;
        public Vector4 GetRow(int index) => throw null;
        public void SetColumn(int index, Vector4 column) => throw null;
        public void SetRow(int index, Vector4 row) => throw null;
        public static Vector4 operator *(Matrix4x4 lhs, Vector4 vector) => throw null;
    }
    public partial struct Quaternion
    {
        public Quaternion(float x, float y, float z, float w) { throw null; }
        public static Quaternion AngleAxis(float angle, Vector3 axis) => throw null;
        public static float Dot(Quaternion a, Quaternion b) => throw null;
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t) => throw null;
        public static Quaternion LookRotation(Vector3 forward) => throw null;
        public Quaternion normalized => throw null;
    }
    public partial struct Vector2
    {
        public static Vector2 Scale(Vector2 a, Vector2 b) => throw null;
        public static Vector2 operator /(Vector2 a, float d) => throw null;
        public static Vector2 operator *(Vector2 a, Vector2 b) => throw null;
        public static Vector2 up => throw null;
        public static Vector2 right => throw null;
        public float this[int index] { get => throw null; set => throw null; }
    }
    public partial struct Vector3
    {
        public static Vector3 Scale(Vector3 a, Vector3 b) => throw null;
        public static Vector3 Min(Vector3 a, Vector3 b) => throw null;
        public static Vector3 Max(Vector3 a, Vector3 b) => throw null;
        public static float Angle(Vector3 from, Vector3 to) => throw null;
        public static Vector3 Project(Vector3 vector, Vector3 onNormal) => throw null;
        public static Vector3 ProjectOnPlane(Vector3 vector, Vector3 planeNormal) => throw null;
        public static Vector3 Normalize(Vector3 value) => throw null;
        public float this[int index] { get => throw null; set => throw null; }
    }
    public partial struct Vector4
    {
        public float y, z;
        public static implicit operator Vector4(Vector3 v) => throw null;
        public static Vector4 operator *(Vector4 a, float d) => throw null;
        public static Vector4 operator +(Vector4 a, Vector4 b) => throw null;
        public static Vector4 operator -(Vector4 a, Vector4 b) => throw null;
        public static Vector4 zero => throw null;
    }
    public partial struct Bounds
    {
        public Vector3 min { get => throw null; set => throw null; }
        public Vector3 max { get => throw null; set => throw null; }
        public void SetMinMax(Vector3 min, Vector3 max) => throw null;
        public void Encapsulate(Vector3 point) => throw null;
        public bool IntersectRay(Ray ray, out float distance) => throw null;
        public void Expand(float amount) => throw null;
    }
    public partial struct Rect
    {
        public float x, y, width, height;
        public float xMin => throw null;
        public float yMin => throw null;
        public float xMax => throw null;
        public float yMax => throw null;
        public Vector2 center => throw null;
        public Vector2 position => throw null;
        public Vector2 min => throw null;
        public Vector2 max => throw null;
        public bool Contains(Vector2 point) => throw null;
    }
    public partial struct Ray { public Ray(Vector3 origin, Vector3 direction) { throw null; } }
    public partial struct Color
    {
        public static Color clear => throw null;
        public static Color operator *(Color a, float b) => throw null;
        public static implicit operator Vector4(Color c) => throw null;
    }
    public partial struct Color32
    {
        public byte r, g, b, a;
        public Color32(byte r, byte g, byte b, byte a) { throw null; }
        public static implicit operator Color32(Color c) => throw null;
        public static implicit operator Color(Color32 c) => throw null;
    }
    public static partial class Mathf
    {
        public const float Epsilon = float.Epsilon;
        public const float Infinity = float.PositiveInfinity;
        public static bool Approximately(float a, float b) => throw null;
        public static float Atan2(float y, float x) => throw null;
        public static float Acos(float f) => throw null;
        public static float Asin(float f) => throw null;
        public static float Atan(float f) => throw null;
        public static float Repeat(float t, float length) => throw null;
        public static float InverseLerp(float a, float b, float value) => throw null;
        public static float DeltaAngle(float current, float target) => throw null;
        public static float Log(float f) => throw null;
        public static int Max(int a, int b) => throw null;
        public static int Abs(int value) => throw null;
    }
}
