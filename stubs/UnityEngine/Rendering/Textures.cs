// Stand-in for Unity's textures and sprites: sizes and formats, with pixels held as RGBA32 rows, bottom row first, as Unity reads them.
using System;

namespace UnityEngine
{
    public enum FilterMode { Trilinear = 2 }
    public enum TextureFormat { RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0 }

    public abstract class Texture : Object
    {
        internal byte[] pixels;

        public int anisoLevel { get; set; } = 1;
        public FilterMode filterMode { get; set; }
        public virtual int width { get; set; }
        public virtual int height { get; set; }

        internal byte[] Pixels => pixels ??= new byte[width * height * 4];
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            this.width = width;
            this.height = height;
            format = textureFormat;
        }

        public TextureFormat format { get; internal set; }

        // coordinates outside the texture repeat, as Unity's default wrap mode
        int Index(int x, int y) => (((y % height + height) % height) * width + (x % width + width) % width) * 4;

        /// <summary>
        /// Pixels are always stored as four bytes, whatever the format, so an RGB24 texture gives
        /// back the alpha it was set with here, where Unity always gives 1.
        /// </summary>
        public Color GetPixel(int x, int y)
        {
            int i = Index(x, y);
            var p = Pixels;
            return new Color32(p[i], p[i + 1], p[i + 2], p[i + 3]);
        }

        public void SetPixel(int x, int y, Color color)
        {
            int i = Index(x, y);
            Color32 c = color;
            var p = Pixels;
            p[i] = c.r; p[i + 1] = c.g; p[i + 2] = c.b; p[i + 3] = c.a;
        }

        public Color[] GetPixels()
        {
            var r = new Color[width * height];
            for (int i = 0; i < r.Length; i++) r[i] = GetPixel(i % width, i / width);
            return r;
        }

        public void SetPixels(Color[] colors)
        {
            // Arrays of any length are accepted: a short one sets only the first pixels and a long
            // one wraps around through Index, where Unity refuses an array smaller than width *
            // height.
            for (int i = 0; i < colors.Length; i++) SetPixel(i % width, i / width, colors[i]);
        }

        /// <summary>
        /// Neither overload does anything, since there is no GPU copy, and makeNoLongerReadable
        /// keeps the pixels readable, where Unity would make later reads fail.
        /// </summary>
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);

        // copies from RenderTexture.active; with none active (the screen) the pixels stay as they are
        public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
        {
            var src = RenderTexture.active;
            if (src == null) return;
            int sx = (int)source.x, sy = (int)source.y;
            int w = Math.Min((int)source.width, Math.Min(src.width - sx, width - destX));
            int h = Math.Min((int)source.height, Math.Min(src.height - sy, height - destY));
            for (int y = 0; w > 0 && y < h; y++)
                Buffer.BlockCopy(src.Pixels, ((sy + y) * src.width + sx) * 4, Pixels, ((destY + y) * width + destX) * 4, w * 4);
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.ARGB32) { }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }
        public bool autoGenerateMips { get; set; } = true;

        public void DiscardContents() { }
    }

    public class Cubemap : Texture
    {
        public Cubemap(int width, TextureFormat textureFormat, bool mipChain) { this.width = height = width; }
    }

    public class Sprite : Object
    {
        Sprite() { }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        // in pixels from the rect's bottom-left corner
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        public Bounds bounds => new Bounds(new Vector3(rect.width / 2 - pivot.x, rect.height / 2 - pivot.y) / pixelsPerUnit,
            new Vector3(rect.width, rect.height) / pixelsPerUnit);

        // pivot is given as a fraction of the rect
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
    }
}
