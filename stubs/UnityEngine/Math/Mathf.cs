// Stand-in for UnityEngine.Mathf: Unity's float math helpers (banker's Round, Sign(0) = 1, clamped Lerp, sRGB curves).
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Mathf also has Epsilon, Infinity, Atan2, Repeat, PingPong, MoveTowards, SmoothDamp
    /// and more; this stub provides only the members below.
    /// </summary>
    public static class Mathf
    {
        public const float PI = 3.14159274F;
        public const float NegativeInfinity = float.NegativeInfinity;
        public const float Deg2Rad = 0.0174532924F;
        public const float Rad2Deg = 57.29578F;

        public static float Sin(float f) => (float)Math.Sin(f);
        public static float Cos(float f) => (float)Math.Cos(f);
        public static float Tan(float f) => (float)Math.Tan(f);
        public static float Sqrt(float f) => (float)Math.Sqrt(f);
        public static float Pow(float f, float p) => (float)Math.Pow(f, p);
        public static float Log(float f) => (float)Math.Log(f);
        public static float Abs(float f) => Math.Abs(f);
        public static float Min(float a, float b) => a < b ? a : b;
        public static int Min(int a, int b) => a < b ? a : b;
        public static float Max(float a, float b) => a > b ? a : b;
        public static int Max(int a, int b) => a > b ? a : b;

        public static float Min(params float[] values)
        {
            if (values.Length == 0)
                return 0F;
            float m = values[0];
            foreach (float v in values)
                if (v < m) m = v;
            return m;
        }

        public static float Max(params float[] values)
        {
            if (values.Length == 0)
                return 0F;
            float m = values[0];
            foreach (float v in values)
                if (v > m) m = v;
            return m;
        }

        public static float Floor(float f) => (float)Math.Floor(f);
        public static int FloorToInt(float f) => (int)Math.Floor(f);
        public static int CeilToInt(float f) => (int)Math.Ceiling(f);
        public static float Round(float f) => (float)Math.Round(f);
        public static int RoundToInt(float f) => (int)Math.Round(f);
        public static float Sign(float f) => f >= 0F ? 1F : -1F;

        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
        public static int Clamp(int value, int min, int max) => value < min ? min : value > max ? max : value;
        public static float Clamp01(float value) => Clamp(value, 0F, 1F);
        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);
        public static float InverseLerp(float a, float b, float value) => a != b ? Clamp01((value - a) / (b - a)) : 0F;
        // the shortest turn from current to target, in (-180, 180]
        public static float DeltaAngle(float current, float target)
        {
            float turn = (target - current) % 360F;
            return turn > 180F ? turn - 360F : turn <= -180F ? turn + 360F : turn;
        }

        // equal within a millionth of the larger value
        public static bool Approximately(float a, float b) => Abs(a - b) <= 0.000001F * Max(Abs(a), Abs(b));

        public static float GammaToLinearSpace(float value)
        {
            if (value <= 0.04045F)
                return value / 12.92F;
            if (value < 1F)
                return Pow((value + 0.055F) / 1.055F, 2.4F);
            return value == 1F ? 1F : Pow(value, 2.2F);
        }

        public static float LinearToGammaSpace(float value)
        {
            if (value <= 0F)
                return 0F;
            if (value <= 0.0031308F)
                return 12.92F * value;
            if (value < 1F)
                return 1.055F * Pow(value, 0.4166667F) - 0.055F;
            return value == 1F ? 1F : Pow(value, 0.45454545F);
        }

        // "(a, b, ...)" with each value in the given format, as the math types print themselves.
        internal static string Join(string format, params float[] values) =>
            "(" + string.Join(", ", Array.ConvertAll(values, v => v.ToString(format, CultureInfo.InvariantCulture))) + ")";
    }
}
