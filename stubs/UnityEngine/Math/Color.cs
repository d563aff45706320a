// Stand-in for UnityEngine.Color and Color32: sequential r, g, b, a with Unity's HSV conversions and approximate ==.
using System;

namespace UnityEngine
{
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

        public static bool operator ==(Color lhs, Color rhs) => (Vector4)lhs == rhs;
        public static bool operator !=(Color lhs, Color rhs) => !(lhs == rhs);
        public static implicit operator Vector4(Color c) => new Vector4(c.r, c.g, c.b, c.a);

        public static void RGBToHSV(Color rgbColor, out float H, out float S, out float V)
        {
            if (rgbColor.b > rgbColor.g && rgbColor.b > rgbColor.r)
                RGBToHSVHelper(4F, rgbColor.b, rgbColor.r, rgbColor.g, out H, out S, out V);
            else if (rgbColor.g > rgbColor.r)
                RGBToHSVHelper(2F, rgbColor.g, rgbColor.b, rgbColor.r, out H, out S, out V);
            else
                RGBToHSVHelper(0F, rgbColor.r, rgbColor.g, rgbColor.b, out H, out S, out V);
        }

        static void RGBToHSVHelper(float offset, float dominant, float one, float two, out float H, out float S, out float V)
        {
            V = dominant;
            H = S = 0F;
            if (V == 0F)
                return;
            float diff = V - Math.Min(one, two);
            S = diff != 0F ? diff / V : 0F;
            H = (offset + (diff != 0F ? (one - two) / diff : one - two)) / 6F;
            if (H < 0F)
                H += 1F;
        }

        public static Color HSVToRGB(float H, float S, float V)
        {
            if (S == 0F)
                return new Color(V, V, V);
            if (V == 0F)
                return black;
            float h = H * 6F;
            int sector = (int)Math.Floor(h);
            float t = h - sector, p = V * (1F - S), q = V * (1F - S * t), u = V * (1F - S * (1F - t));
            switch (sector)
            {
                case 1: return new Color(q, V, p);
                case 2: return new Color(p, V, u);
                case 3: return new Color(p, q, V);
                case 4: return new Color(u, p, V);
                case 5: case -1: return new Color(V, p, q);
                case 0: case 6: return new Color(V, u, p);
                default: return black;
            }
        }

        public override bool Equals(object other) => other is Color c && r.Equals(c.r) && g.Equals(c.g) && b.Equals(c.b) && a.Equals(c.a);
        public override int GetHashCode() => ((Vector4)this).GetHashCode();
        public override string ToString() => "RGBA" + Mathf.Join("F3", r, g, b, a);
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

        public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
    }
}
