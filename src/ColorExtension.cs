using UnityEngine;

/// <summary>
/// The native core's colour int is 0xRRGGBB, without alpha; a negative int means no colour, which
/// the callers check.
/// </summary>
public static class ColorExtension
{
    public static Color FromCombinedInt(this int value)
    {
        return new Color(((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
    }

    public static int ToCombinedInt(this Color color)
    {
        return ToByte(color.r) << 16 | ToByte(color.g) << 8 | ToByte(color.b);
    }

    static int ToByte(float channel)
    {
        return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255);
    }
}
