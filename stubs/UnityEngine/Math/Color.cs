// Stand-in for UnityEngine.Color and Color32: r, g, b, a with HSV conversions and approximate ==.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Only white, black and gray are defined here; Unity's Color also has red, clear and further
    /// named colors, an indexer and ToString, none of which this stub provides.
    /// </summary>
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public Color(float r, float g, float b) : this(r, g, b, 1F) { }

        public static Color white => new Color(1F, 1F, 1F, 1F);
        public static Color black => new Color(0F, 0F, 0F, 1F);
        public static Color gray => new Color(.5F, .5F, .5F, 1F);

        public static Color Lerp(Color a, Color b, float t) => LerpUnclamped(a, b, Mathf.Clamp01(t));
        public static Color LerpUnclamped(Color a, Color b, float t) =>
            new Color(a.r + (b.r - a.r) * t, a.g + (b.g - a.g) * t, a.b + (b.b - a.b) * t, a.a + (b.a - a.a) * t);

        public static bool operator ==(Color x, Color y)
        {
            float dr = x.r - y.r, dg = x.g - y.g, db = x.b - y.b, da = x.a - y.a;
            return dr * dr + dg * dg + db * db + da * da < 1e-10F;
        }

        public static bool operator !=(Color x, Color y) => !(x == y);

        // Hue in [0, 1), 0 for a gray; saturation 0 for black.
        public static void RGBToHSV(Color c, out float h, out float s, out float v)
        {
            float max = Math.Max(c.r, Math.Max(c.g, c.b)), delta = max - Math.Min(c.r, Math.Min(c.g, c.b));
            v = max;
            s = max > 0F ? delta / max : 0F;
            if (delta == 0F) h = 0F;
            else if (max == c.r) h = (c.g - c.b) / delta;
            else if (max == c.g) h = 2F + (c.b - c.r) / delta;
            else h = 4F + (c.r - c.g) / delta;
            h /= 6F;
            if (h < 0F) h += 1F;
        }

        public static Color HSVToRGB(float h, float s, float v)
        {
            float sixth = (h - (float)Math.Floor(h)) * 6F;
            int part = (int)sixth;
            float f = sixth - part, lo = v * (1F - s), down = v * (1F - s * f), up = v * (1F - s * (1F - f));
            switch (part % 6)
            {
                case 0: return new Color(v, up, lo);
                case 1: return new Color(down, v, lo);
                case 2: return new Color(lo, v, up);
                case 3: return new Color(lo, down, v);
                case 4: return new Color(up, lo, v);
                default: return new Color(v, lo, down);
            }
        }

        public override bool Equals(object other) => other is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
        public override int GetHashCode() => HashCode.Combine(r, g, b, a);
    }

    public struct Color32
    {
        public byte r;
        public byte g;
        public byte b;
        public byte a;

        public Color32(byte r, byte g, byte b, byte a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static implicit operator Color32(Color c) => new Color32(ToByte(c.r), ToByte(c.g), ToByte(c.b), ToByte(c.a));
        public static implicit operator Color(Color32 c) => new Color(c.r / 255F, c.g / 255F, c.b / 255F, c.a / 255F);

        static byte ToByte(float f) => (byte)Mathf.Round(Mathf.Clamp01(f) * 255F);
    }
}
