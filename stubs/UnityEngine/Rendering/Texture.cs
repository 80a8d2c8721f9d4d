// Stand-in for UnityEngine's textures: Texture (size and sampling state), Texture2D (a readable
// RGBA pixel array with Unity's bottom-up rows, PNG/JPEG loading and PNG encoding), RenderTexture
// (size only) and their enums.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        R16 = 9,
        DXT1 = 10,
        DXT5 = 12,
        RGBA4444 = 13,
        BGRA32 = 14,
        RHalf = 15,
        RGHalf = 16,
        RGBAHalf = 17,
        RFloat = 18,
        RGFloat = 19,
        RGBAFloat = 20
    }

    public enum FilterMode
    {
        Point,
        Bilinear,
        Trilinear
    }

    public enum TextureWrapMode
    {
        Repeat,
        Clamp,
        Mirror,
        MirrorOnce
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7
    }

    public enum RenderTextureSubElement
    {
        Color = 0,
        Depth = 1,
        Stencil = 2,
        Default = 3
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }

        public virtual int height { get; set; }

        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

        public TextureWrapMode wrapMode { get; set; }

        public int anisoLevel { get; set; } = 1;

        public virtual bool isReadable => false;
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            format = textureFormat;
            Resize(width, height);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
            : this(width, height, textureFormat, mipChain)
        {
        }

        public TextureFormat format { get; private set; }

        public override bool isReadable => true;

        public override int width
        {
            get => base.width;
            set => throw new NotSupportedException("Texture2D.width is read-only");
        }

        public override int height
        {
            get => base.height;
            set => throw new NotSupportedException("Texture2D.height is read-only");
        }

        public static Texture2D whiteTexture => Filled(Color.white);

        public static Texture2D blackTexture => Filled(Color.black);

        public Color GetPixel(int x, int y) => _pixels[Index(x, y)];

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                _pixels[y * width + x] = color;
            }
        }

        public Color[] GetPixels() => (Color[])_pixels.Clone();

        public void SetPixels(Color[] colors) => Array.Copy(colors, _pixels, _pixels.Length);

        public Color32[] GetPixels32() => Array.ConvertAll(_pixels, c => (Color32)c);

        public void SetPixels32(Color32[] colors)
        {
            for (int i = 0; i < _pixels.Length; i++)
            {
                _pixels[i] = colors[i];
            }
        }

        public void Apply()
        {
        }

        public void Apply(bool updateMipmaps, bool makeNoLongerReadable = false)
        {
        }

        public bool Reinitialize(int width, int height)
        {
            Resize(width, height);
            return true;
        }

        /// <summary>Replaces size and pixels with a PNG or JPEG image; false (and nothing changed) for other data.</summary>
        public bool LoadImage(byte[] data, bool markNonReadable = false)
        {
            if (!ImageCodec.TryDecode(data, out int w, out int h, out byte[] rgba))
            {
                return false;
            }
            Resize(w, h);
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    int i = ((h - 1 - y) * w + x) * 4;
                    _pixels[y * w + x] = new Color32(rgba[i], rgba[i + 1], rgba[i + 2], rgba[i + 3]);
                }
            }
            return true;
        }

        public byte[] EncodeToPNG()
        {
            int w = width, h = height;
            var rgba = new byte[w * h * 4];
            for (int y = 0; y < h; y++)
            {
                for (int x = 0; x < w; x++)
                {
                    Color32 c = _pixels[y * w + x];
                    int i = ((h - 1 - y) * w + x) * 4;
                    rgba[i] = c.r;
                    rgba[i + 1] = c.g;
                    rgba[i + 2] = c.b;
                    rgba[i + 3] = c.a;
                }
            }
            return ImageCodec.EncodePng(w, h, rgba);
        }

        private void Resize(int w, int h)
        {
            base.width = w;
            base.height = h;
            _pixels = new Color[w * h];
        }

        private int Index(int x, int y)
        {
            x = wrapMode == TextureWrapMode.Repeat ? ((x % width) + width) % width : Mathf.Clamp(x, 0, width - 1);
            y = wrapMode == TextureWrapMode.Repeat ? ((y % height) + height) % height : Mathf.Clamp(y, 0, height - 1);
            return y * width + x;
        }

        private static Texture2D Filled(Color color)
        {
            var texture = new Texture2D(4, 4);
            Array.Fill(texture._pixels, color);
            return texture;
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
            : this(width, height, depth, RenderTextureFormat.Default)
        {
        }

        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public static RenderTexture active { get; set; }

        public int depth { get; set; }

        public RenderTextureFormat format { get; set; }

        public bool Create() => true;

        public void Release()
        {
        }
    }
}
