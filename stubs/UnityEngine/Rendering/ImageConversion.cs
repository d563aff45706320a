// Stand-in for Unity's ImageConversion: PNG/JPG encoding through StbImageWriteSharp, decoding through StbImageSharp.
using System;
using System.IO;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public static class ImageConversion
    {
        public static byte[] EncodeToPNG(this Texture2D tex) => Encode(tex, tex.format == TextureFormat.RGB24 ? 3 : 4, 0);

        public static byte[] EncodeToJPG(this Texture2D tex) => Encode(tex, 3, 75);

        // resizes the texture to the decoded image; false when the bytes are no image
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            ImageResult img;
            try { img = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            tex.width = img.Width;
            tex.height = img.Height;
            tex.format = data[0] == 0x89 ? TextureFormat.ARGB32 : TextureFormat.RGB24;
            tex.pixels = Flip(img.Data, img.Width, img.Height, 4);
            return true;
        }

        static byte[] Encode(Texture2D tex, int comp, int jpgQuality)
        {
            var rows = Flip(tex.Pixels, tex.width, tex.height, comp);
            var cc = comp == 3 ? StbImageWriteSharp.ColorComponents.RedGreenBlue : StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha;
            var s = new MemoryStream();
            if (jpgQuality > 0) new ImageWriter().WriteJpg(rows, tex.width, tex.height, cc, s, jpgQuality);
            else new ImageWriter().WritePng(rows, tex.width, tex.height, cc, s);
            return s.ToArray();
        }

        // turns the RGBA rows upside down (Unity keeps the bottom row first, image files the top row), keeping `to` channels
        static byte[] Flip(byte[] src, int w, int h, int to)
        {
            var dst = new byte[w * h * to];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                    for (int c = 0; c < to; c++)
                        dst[((h - 1 - y) * w + x) * to + c] = src[(y * w + x) * 4 + c];
            return dst;
        }
    }
}
