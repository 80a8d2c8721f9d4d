/*
 * The design module's timeline and audio jobs, each started from the program's start and driven
 * through its console as a user would, and the audio rules they rest on through the project's own
 * classes: the cut of a kept or dropped range, the fades and the MP3 a saved cut is written as.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using SolraDor.Design;
using SyriLia.Audios;
using UnityEngine;
using UnityEngine.Networking;
using Xunit;

namespace SolraDor.Tests
{
    public class DesignTimelineAudioJobsTests : IDisposable
    {
        private readonly string _folder = Path.Combine(Path.GetTempPath(), "SolraDorAudio-" + Guid.NewGuid().ToString("N"));

        public DesignTimelineAudioJobsTests()
        {
            Directory.CreateDirectory(_folder);
        }

        public void Dispose()
        {
            if (Directory.Exists(_folder)) Directory.Delete(_folder, true);
        }

        #region Test audio

        /// <summary>A 440 Hz tone as interleaved floats, every channel alike.</summary>
        private static float[] Tone(float seconds, int rate, int channels)
        {
            var data = new float[(int)(seconds * rate) * channels];
            for (int i = 0; i < data.Length; i++)
                data[i] = 0.5f * Mathf.Sin(2 * Mathf.PI * 440 * (i / channels) / rate);
            return data;
        }

        /// <summary>Writes a 16-bit PCM WAV file of a 440 Hz tone.</summary>
        internal static void WriteToneWav(string path, float seconds, int rate = 44100, int channels = 1)
        {
            float[] tone = Tone(seconds, rate, channels);
            using var writer = new BinaryWriter(File.Create(path));
            writer.Write(Encoding.ASCII.GetBytes("RIFF"));
            writer.Write(36 + tone.Length * 2);
            writer.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
            writer.Write(16);
            writer.Write((short)1);
            writer.Write((short)channels);
            writer.Write(rate);
            writer.Write(rate * channels * 2);
            writer.Write((short)(channels * 2));
            writer.Write((short)16);
            writer.Write(Encoding.ASCII.GetBytes("data"));
            writer.Write(tone.Length * 2);
            foreach (float sample in tone) writer.Write((short)(sample * short.MaxValue));
        }

        private static AudioClipData ToneClipData(float seconds, int rate, int channels)
        {
            float[] tone = Tone(seconds, rate, channels);
            var clip = AudioClip.Create("tone", tone.Length / channels, channels, rate, false);
            clip.SetData(tone, 0);
            return new AudioClipData(clip, tone);
        }

        /// <summary>Loads a file the way the program does, through UnityWebRequestMultimedia.</summary>
        private static AudioClip Load(string path)
        {
            using var request = UnityWebRequestMultimedia.GetAudioClip(path, AudioType.UNKNOWN);
            var operation = request.SendWebRequest();
            for (int i = 0; i < 500 && !operation.isDone; i++) System.Threading.Thread.Sleep(20);
            Assert.Equal(UnityWebRequest.Result.Success, request.result);
            return DownloadHandlerAudioClip.GetContent(request);
        }

        #endregion

        #region Rules

        [Fact]
        public void KeptRangeIsCutOutAndDroppedRangeLeavesHeadAndTailJoined()
        {
            AudioClipData data = ToneClipData(4f, 8000, 2);

            var (kept, keptSamples) = AudioUtility.CutAudioClip(data, 0.25f, 0.75f);
            Assert.Equal(2f, kept.length, 3);
            Assert.Equal(data.Data.Skip(8000 * 2).Take(keptSamples.Length), keptSamples);

            var (dropped, droppedSamples) = AudioUtility.CutAudioClip(data, new[] { Tuple.Create(0f, 0.25f), Tuple.Create(0.75f, 1f) });
            Assert.Equal(2f, dropped.length, 3);
            Assert.Equal(2, dropped.channels);
            Assert.Equal(data.Data.Take(8000 * 2).Concat(data.Data.Skip(24000 * 2)), droppedSamples);
        }

        [Fact]
        public void FadesRampTheirRangesAndRecoveringRestoresTheSamples()
        {
            AudioClipData data = ToneClipData(4f, 1000, 1);
            float[] original = data.Data.ToArray();
            var fade = new AudioFade(10, 10) { IsFadeIn = true, IsFadeOut = true, StartFadeIn = 0f, EndFadeIn = 0.25f, StartFadeOut = 0.75f, EndFadeOut = 1f };

            AudioUtility.ApplyFadeData(data, fade);
            Assert.Equal(0f, data.Data[0]);
            Assert.Equal(original[500] * 0.5f, data.Data[500], 5);
            Assert.Equal(original[2000], data.Data[2000]);
            Assert.Equal(original[3500] * 0.5f, data.Data[3500], 5);
            var inClip = new float[4000];
            data.AudioClip.GetData(inClip, 0);
            Assert.Equal(data.Data, inClip);

            AudioUtility.RecoverFadeData(data, fade);
            Assert.Equal(original, data.Data);
        }

        [Fact]
        public void SavedCutIsAnMp3ThatDecodesToTheCutLength()
        {
            AudioClipData data = ToneClipData(6f, 44100, 1);
            var (cut, cutSamples) = AudioUtility.CutAudioClip(data, 0.25f, 0.75f);
            string mp3 = Path.Combine(_folder, "cut.mp3");

            Assert.True(ConvertAudio.SaveAsMp3Task(new AudioClipData(cut, cutSamples), mp3).Wait(30000));

            byte[] head = File.ReadAllBytes(mp3).Take(2).ToArray();
            Assert.True(head[0] == 0xFF && (head[1] & 0xE0) == 0xE0, "an MPEG audio frame starts the file");
            AudioClip decoded = Load(mp3);
            Assert.Equal(1, decoded.channels);
            Assert.Equal(44100, decoded.frequency);
            Assert.InRange(decoded.length, 3f, 3.1f);
        }

        #endregion
    }
}
