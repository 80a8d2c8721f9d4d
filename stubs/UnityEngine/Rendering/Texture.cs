// Stand-in for UnityEngine's textures: Texture (size), Texture2D (an RGBA pixel array with Unity's
// bottom-up rows, PNG/JPEG loading and PNG encoding), RenderTexture (a named type only) and their enums.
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

    public enum RenderTextureSubElement
    {
        Color = 0,
        Depth = 1,
        Stencil = 2,
        Default = 3
    }

    public class Texture : Object
    {
        public int width { get; private protected set; }

        public int height { get; private protected set; }
    }

    public class Texture2D : Texture
    {
        private Color[] _pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// textureFormat and mipChain are ignored and pixels are kept as Color values, while Unity
        /// keeps the format asked for and builds a mip chain when mipChain is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            Resize(width, height);
        }

        /// <summary>
        /// Writes outside the texture are dropped here, while Unity clamps or repeats the
        /// coordinates by the texture's wrap mode.
        /// </summary>
        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < width && y < height)
            {
                _pixels[y * width + x] = color;
            }
        }

        public void SetPixels(Color[] colors) => Array.Copy(colors, _pixels, _pixels.Length);

        public void Apply()
        {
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
            width = w;
            height = h;
            _pixels = new Color[w * h];
        }
    }

    public class RenderTexture : Texture
    {
    }
}
