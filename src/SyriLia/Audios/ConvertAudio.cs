/*
 * Turns BaseAudioData float samples into a 16-bit PCM WAV byte image, and can also encode that
 * image to an MP3 file with LAME. GetWavHeader builds the 44-byte header and GetWavData builds the
 * sample bytes; the two are concatenated. SaveWavToMp3 reads the in-memory WAV back through
 * WaveFileReader and streams it into the MP3 writer.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using NAudio.Lame;
using NAudio.Wave.WZT;

namespace SyriLia.Audios
{
    public static class ConvertAudio
    {
        public static Task<bool> SaveAsMp3Task(BaseAudioData audioData, string outputFile)
        {
            TaskCompletionSource<bool> tcs = new TaskCompletionSource<bool>();

            // The header is built on the calling thread, while sample conversion and encoding run
            // on a thread-pool task. The returned task either completes with true or faults with
            // the caught exception; it never completes with false.
            var wavHeader = GetWavHeader(audioData);
            Task.Run(() =>
            {
                try
                {
                    SaveWavToMp3(wavHeader.Concat(GetWavData(audioData)).ToArray(), outputFile);
                    tcs.SetResult(true);
                }
                catch (Exception e)
                {
                    tcs.SetException(e);
                }
            });

            return tcs.Task;
        }

        public static byte[] ConvertToWav(BaseAudioData audioData) => GetWavHeader(audioData).Concat(GetWavData(audioData)).ToArray();

        private static IEnumerable<byte> GetWavHeader(BaseAudioData audioData)
        {
            var hz = audioData.HZ;
            var channel = audioData.Channels;
            // The header's size fields match the payload only when Data.Length equals Samples
            // times Channels, since the payload is two bytes per float.
            var wavDataSize = audioData.Samples * channel * 2;
            byte[] bytes = new byte[44];
            System.Text.Encoding.UTF8.GetBytes("RIFF").CopyTo(bytes, 0);
            BitConverter.GetBytes(44 + wavDataSize - 8).CopyTo(bytes, 4);
            System.Text.Encoding.UTF8.GetBytes("WAVE").CopyTo(bytes, 8);
            System.Text.Encoding.UTF8.GetBytes("fmt ").CopyTo(bytes, 12);
            BitConverter.GetBytes(16).CopyTo(bytes, 16);
            BitConverter.GetBytes(1).CopyTo(bytes, 20);
            // Channels is an int, so this write covers bytes 22 to 25, just as the format tag
            // write covers 20 to 23. Each later write must follow the one before it so that the
            // overlapped bytes are restored.
            BitConverter.GetBytes(channel).CopyTo(bytes, 22);
            BitConverter.GetBytes(hz).CopyTo(bytes, 24);
            // Example: 44100 Hz stereo gives a byte rate of 44100 * 16 * 2 / 8 = 176400 and a
            // block align of 4.
            BitConverter.GetBytes(hz * 16 * channel / 8).CopyTo(bytes, 28);
            BitConverter.GetBytes((short)(16 * channel / 8)).CopyTo(bytes, 32);
            BitConverter.GetBytes((ushort) (16)).CopyTo(bytes, 34);
            System.Text.Encoding.UTF8.GetBytes("data").CopyTo(bytes, 36);
            BitConverter.GetBytes(wavDataSize).CopyTo(bytes, 40);
            return bytes;
        }

        private static IEnumerable<byte> GetWavData(BaseAudioData audioData)
        {
            var floatsData = audioData.Data;
            var byteLength = floatsData.Length;
            var bytes = new byte[byteLength * 2];
            for (var i = 0; i < byteLength; i++)
                BitConverter.GetBytes((short) (Math.Max(-1f, Math.Min(1f, floatsData[i])) * short.MaxValue)).CopyTo(bytes, i * 2);
            return bytes;
        }

        /// <summary>
        /// The reader and writer are both disposed on exit, which completes the MP3 file. bitRate
        /// defaults to 256 kbps.
        /// </summary>
        private static void SaveWavToMp3(byte[] wavFile, string outputFile, int bitRate = 256)
        {
            using (var reader = new WaveFileReader(new MemoryStream(wavFile)))
            {
                using (var writer = new LameMP3FileWriter(outputFile, reader.WaveFormat, bitRate))
                {
                    reader.CopyTo(writer);
                }
            }
        }
    }
}
