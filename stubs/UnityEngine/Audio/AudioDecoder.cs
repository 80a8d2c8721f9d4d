// Part of the UnityEngine stand-in: decodes WAV (PCM 8/16/24/32-bit, IEEE float) and MP3 (through
// the NuGet package NLayer) into interleaved float samples for AudioClip.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using NLayer;

namespace UnityEngine
{
    internal static class AudioDecoder
    {
        /// <summary>Decodes WAV or MP3 bytes into a clip named <paramref name="name"/>; null when neither.</summary>
        public static AudioClip Decode(byte[] data, string name)
        {
            try
            {
                bool isWav = data.Length > 12 && Encoding.ASCII.GetString(data, 0, 4) == "RIFF" &&
                             Encoding.ASCII.GetString(data, 8, 4) == "WAVE";
                return isWav ? DecodeWav(data, name) : DecodeMp3(data, name);
            }
            catch (Exception)
            {
                return null;
            }
        }

        private static AudioClip DecodeWav(byte[] data, string name)
        {
            int format = 0, channels = 0, rate = 0, bits = 0;
            int pos = 12;
            while (pos + 8 <= data.Length)
            {
                string id = Encoding.ASCII.GetString(data, pos, 4);
                int size = BitConverter.ToInt32(data, pos + 4);
                int body = pos + 8;
                if (id == "fmt ")
                {
                    format = BitConverter.ToUInt16(data, body);
                    channels = BitConverter.ToUInt16(data, body + 2);
                    rate = BitConverter.ToInt32(data, body + 4);
                    bits = BitConverter.ToUInt16(data, body + 14);
                    if (format == 0xFFFE && size >= 26)
                    {
                        // WAVE_FORMAT_EXTENSIBLE: the sub-format GUID starts with the real format tag.
                        format = BitConverter.ToUInt16(data, body + 24);
                    }
                }
                else if (id == "data" && channels > 0)
                {
                    size = Math.Min(size, data.Length - body);
                    int bytes = bits / 8;
                    var samples = new float[size / bytes];
                    for (int i = 0, p = body; i < samples.Length; i++, p += bytes)
                    {
                        samples[i] = (format, bits) switch
                        {
                            (3, 32) => BitConverter.ToSingle(data, p),
                            (3, 64) => (float)BitConverter.ToDouble(data, p),
                            (_, 8) => (data[p] - 128) / 128f,
                            (_, 16) => BitConverter.ToInt16(data, p) / 32768f,
                            (_, 24) => ((data[p] | data[p + 1] << 8 | (sbyte)data[p + 2] << 16)) / 8388608f,
                            (_, 32) => BitConverter.ToInt32(data, p) / 2147483648f,
                            _ => throw new NotSupportedException("WAV bits " + bits)
                        };
                    }
                    return Make(name, channels, rate, samples);
                }
                pos = body + size + (size & 1);
            }
            return null;
        }

        private static AudioClip DecodeMp3(byte[] data, string name)
        {
            using var mpeg = new MpegFile(new MemoryStream(data));
            var all = new List<float>();
            var buffer = new float[16384];
            int read;
            while ((read = mpeg.ReadSamples(buffer, 0, buffer.Length)) > 0)
            {
                all.AddRange(new ArraySegment<float>(buffer, 0, read));
            }
            return all.Count == 0 ? null : Make(name, mpeg.Channels, mpeg.SampleRate, all.ToArray());
        }

        private static AudioClip Make(string name, int channels, int rate, float[] samples)
        {
            var clip = AudioClip.Create(name, samples.Length / channels, channels, rate, false);
            clip.SetData(samples, 0);
            return clip;
        }
    }
}
