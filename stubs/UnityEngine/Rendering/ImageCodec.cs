// Part of the UnityEngine stand-in: PNG and JPEG decoding and PNG encoding for Texture2D, through
// the NuGet packages BigGustave (PNG) and BitMiracle.LibJpeg.NET (JPEG). Pixels are RGBA bytes,
// rows top-down as in the files.
using System.IO;
using BigGustave;
using BitMiracle.LibJpeg;

namespace UnityEngine
{
    internal static class ImageCodec
    {
        /// <summary>Decodes PNG or JPEG bytes; false for any other or a broken file.</summary>
        public static bool TryDecode(byte[] data, out int width, out int height, out byte[] rgba)
        {
            width = height = 0;
            rgba = null;
            if (data == null || data.Length < 8)
            {
                return false;
            }
            try
            {
                if (data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
                {
                    var png = Png.Open(data);
                    width = png.Width;
                    height = png.Height;
                    rgba = new byte[width * height * 4];
                    for (int y = 0, i = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++, i += 4)
                        {
                            var p = png.GetPixel(x, y);
                            rgba[i] = p.R;
                            rgba[i + 1] = p.G;
                            rgba[i + 2] = p.B;
                            rgba[i + 3] = p.A;
                        }
                    }
                    return true;
                }
                if (data[0] == 0xFF && data[1] == 0xD8)
                {
                    using var jpeg = new JpegImage(new MemoryStream(data));
                    width = jpeg.Width;
                    height = jpeg.Height;
                    int components = jpeg.ComponentsPerSample;
                    rgba = new byte[width * height * 4];
                    for (int y = 0, i = 0; y < height; y++)
                    {
                        var row = jpeg.GetRow(y).ToBytes();
                        for (int x = 0; x < width; x++, i += 4)
                        {
                            int s = x * components;
                            rgba[i] = row[s];
                            rgba[i + 1] = row[components >= 3 ? s + 1 : s];
                            rgba[i + 2] = row[components >= 3 ? s + 2 : s];
                            rgba[i + 3] = 255;
                        }
                    }
                    return true;
                }
            }
            catch (System.Exception)
            {
                width = height = 0;
                rgba = null;
            }
            return false;
        }

        public static byte[] EncodePng(int width, int height, byte[] rgba)
        {
            var builder = PngBuilder.Create(width, height, true);
            for (int y = 0, i = 0; y < height; y++)
            {
                for (int x = 0; x < width; x++, i += 4)
                {
                    builder.SetPixel(new Pixel(rgba[i], rgba[i + 1], rgba[i + 2], rgba[i + 3], false), x, y);
                }
            }
            using var stream = new MemoryStream();
            builder.Save(stream);
            return stream.ToArray();
        }
    }
}
