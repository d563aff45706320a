using UnityEngine;

/// <summary>
/// Box blur in linear time: each pass averages every pixel with its neighbours up to radius away,
/// first along the rows, then along the columns; at the edges only the pixels inside count.
/// </summary>
public static class LinearBlur
{
    public static void Blur(Texture2D image, int radius, int iterations)
    {
        int width = image.width, height = image.height;
        Color[] pixels = image.GetPixels();
        Color[] buffer = new Color[pixels.Length];
        for (int i = 0; i < iterations; i++)
        {
            BlurLines(pixels, buffer, height, width, width, 1, radius);
            BlurLines(buffer, pixels, width, height, 1, width, radius);
        }
        image.SetPixels(pixels);
        image.Apply(true);
    }

    static void BlurLines(Color[] source, Color[] target, int lines, int length, int lineStep, int step, int radius)
    {
        for (int line = 0; line < lines; line++)
        {
            int offset = line * lineStep;
            float r = 0, g = 0, b = 0, a = 0;
            int count = 0;
            for (int i = -radius; i < length; i++)
            {
                int added = i + radius, removed = i - radius - 1;
                if (added < length)
                {
                    Color c = source[offset + added * step];
                    r += c.r; g += c.g; b += c.b; a += c.a; count++;
                }
                if (removed >= 0)
                {
                    Color c = source[offset + removed * step];
                    r -= c.r; g -= c.g; b -= c.b; a -= c.a; count--;
                }
                if (i >= 0) target[offset + i * step] = new Color(r / count, g / count, b / count, a / count);
            }
        }
    }
}
