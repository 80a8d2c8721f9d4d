/*
 * Edits and displays audio clip sample data. It copies a clip's metadata into a content record,
 * applies and undoes linear fades on a working copy of the samples, cuts one or several ranges
 * into a new clip, and paints a min/max waveform into a RawImage texture. Sample positions come
 * from multiplying a range value by AudioClipData.Samples and then by the channel count, because
 * the float arrays are interleaved frame by frame. ApplyFadeData scales FadeData in place, and
 * RecoverFadeData copies OrgData back over the same ranges, so running RecoverFadeData with the
 * old AudioFade before applying a new one keeps fades from stacking. LoadAudioWaveform creates the
 * texture that ApplyFadeTex later repaints column by column.
 */
using System;
using System.Collections;
using System.IO;
using SolraDor.Design;
using UnityEngine;
using UnityEngine.UI;

namespace SolraDor
{
    public static class AudioUtility
    {
        /// <summary>
        /// Copies the fields of an Audio into a new AudioContent. The file name is audioID followed
        /// by type, stored bare for origin audio and under a caseID folder otherwise.
        /// </summary>
        public static AudioContent ToAudioContent(Audio audio, string caseID)
        {
            var fileName = audio.audioID + audio.type;
            var relativePath = audio.isOrigin ? fileName : Path.Combine(caseID, fileName);
            var audioContent = new AudioContent
            {
                audioID = audio.audioID, audioName = audio.name, isOrigin = audio.isOrigin, relativePath = relativePath, volume = audio.volume,
                createTimeTicks = audio.createTimeTicks, lastTimeTicks = audio.lastTimeTicks,
                time = audio.time, size = audio.size, type = audio.type,
            };
            return audioContent;
        }
        /// <summary>
        /// Writes the untouched OrgData values back into FadeData over the enabled fade-in and
        /// fade-out ranges, which undoes an earlier ApplyFadeData that used the same AudioFade. The
        /// clip is refreshed only when at least one fade is enabled.
        /// </summary>
        public static void RecoverFadeData(AudioClipData audioClipData, AudioFade audioFade)
        {
            var fadeData = audioClipData.FadeData;
            var data = audioClipData.OrgData;

            // 恢复数据
            void RecoverData(float p_start, float p_end, int p_sample, int p_channels)
            {
                // Range ends become interleaved float indices, with the end index exclusive. With
                // p_start 0.5, 1000 samples and 2 channels, the copy starts at frame 500, which is
                // index 1000.
                var startSample = Mathf.FloorToInt(p_start * p_sample) * p_channels;
                var endSample = Mathf.FloorToInt(p_end * p_sample) * p_channels;
                for (var i = startSample; i < endSample; i += p_channels)
                {
                    // Only mono and stereo are copied. For any other channel count the loop still
                    // runs but changes nothing.
                    switch (p_channels)
                    {
                        case 1:
                            fadeData[i] = data[i];
                            break;
                        case 2:
                            fadeData[i] = data[i];
                            fadeData[i + 1] = data[i + 1];
                            break;
                    }
                }
            }
            
            var channels = audioClipData.Channels;
            var samples = audioClipData.Samples;

            if (audioFade.IsFadeIn)
            {
                RecoverData(audioFade.StartFadeIn, audioFade.EndFadeIn, samples, channels);
            }

            if (audioFade.IsFadeOut)
            {
                RecoverData(audioFade.StartFadeOut, audioFade.EndFadeOut, samples, channels);
            }
            
            if (audioFade.IsFadeIn || audioFade.IsFadeOut)
            {
                audioClipData.AudioClip.SetData(fadeData, 0);
            }
            
        }
        /// <summary>
        /// Multiplies FadeData in place by a linear ramp over each enabled fade range, then pushes
        /// the whole array into the clip from offset 0. Because it scales the current values,
        /// applying it twice to the same range compounds the fade unless RecoverFadeData runs in
        /// between.
        /// </summary>
        public static void ApplyFadeData(AudioClipData audioClipData, AudioFade audioFade)
        {
            var fadeData = audioClipData.FadeData;
            
            // 数据改变
            void Apply(bool p_fadeIn,float p_start,float p_end,int p_sample,int p_channels)
            {
                var startSample = Mathf.FloorToInt(p_start * p_sample) * p_channels;
                var endSample = Mathf.FloorToInt(p_end * p_sample) * p_channels;
                for (var i = startSample; i < endSample; i += p_channels)
                {
                    // The ramp is measured in floats from the range start. Fading in over 4 mono
                    // frames gives rates 0, 0.25, 0.5 and 0.75, and fading out gives 1, 0.75, 0.5
                    // and 0.25. Stereo steps by 2 over twice the length, so it gets the same
                    // rates. The last frame of a fade-in never reaches full value.
                    var rate = p_fadeIn ? (i - startSample) * 1f / (endSample - startSample) : (endSample - i) * 1f / (endSample - startSample);
                    switch (p_channels)
                    {
                        case 1:
                            fadeData[i] *= rate;
                            break;
                        case 2:
                            fadeData[i] *= rate;
                            fadeData[i + 1] *= rate;
                            break;
                    }
                }
            }
            
            var channels = audioClipData.Channels;
            var samples = audioClipData.Samples;
            
            if (audioFade.IsFadeIn)
            {
                Apply(true, audioFade.StartFadeIn, audioFade.EndFadeIn, samples, channels);
            }

            if (audioFade.IsFadeOut)
            {
                Apply(false, audioFade.StartFadeOut, audioFade.EndFadeOut, samples, channels);
            }
            
            audioClipData.AudioClip.SetData(fadeData, 0);
        }
        struct px
        {
            public float[] fadeData;
        }
        
        /// <summary>
        /// Repaints only the texture columns inside the enabled fade ranges, using the given
        /// samples. It reuses the texture already on the RawImage, so it expects LoadAudioWaveform
        /// to have created one of the same size.
        /// </summary>
        public static void ApplyFadeTex(float[] data, int channels, AudioFade audioFade, RawImage rawImage, Color32 waveColor, Color32 backgroundColor, int samplesStep = 20, int channelIndex = 0)
        {
            var sizeDelta = rawImage.GetComponent<RectTransform>().sizeDelta;
            var width = (int)sizeDelta.x;
            var height = (int)sizeDelta.y;
            var waveFormTexture = (Texture2D)rawImage.texture;
            rawImage.texture = waveFormTexture;
            // Frames per pixel column: 88200 interleaved stereo floats over 441 pixels gives 100
            // frames per column, and every samplesStep-th frame of those is read.
            var step = data.Length / channels / width;
            
            void ApplyTex(float p_start, float p_end)
            {
                var halfHeight = height * 0.5f;
                var startPixel = Mathf.FloorToInt(p_start * width);
                var endPixel = Mathf.FloorToInt(p_end * width);
                
                // Columns start one past the range's first pixel. Each column is first painted
                // with the background colour from the top down, and then the new min/max line is
                // drawn over it.
                for (var xPixel = startPixel + 1; xPixel < endPixel; xPixel++)
                {
                    var curSampleIndex = xPixel * step;
                    var nextSampleIndex = (xPixel + 1) * step;
                    float min = float.MaxValue;
                    float max = float.MinValue;
                    for (var sampleIndex = curSampleIndex; sampleIndex < nextSampleIndex; sampleIndex += samplesStep)
                    {
                        var index = sampleIndex * channels + channelIndex;
                        var value = data[index];
                        min = value < min ? value : min;
                        max = value > max ? value : max;
                    }
                    DrawVerticalLine(waveFormTexture, xPixel, height, xPixel, 0, backgroundColor);
                    // Maps sample values in -1..1 to 0..height. With height 100, a max of 0.5
                    // lands at 75 and a min of -0.5 lands at 25.
                    var yMax = (int)((max + 1f) * halfHeight);
                    var yMin = (int)((min + 1f) * halfHeight);
                    DrawVerticalLine(waveFormTexture, xPixel, yMax, xPixel, yMin, waveColor);
                }
                // Uploads the edited pixels once per range.
                waveFormTexture.Apply();
            }
            
            if (audioFade.IsFadeIn)
            {
                ApplyTex(audioFade.StartFadeIn, audioFade.EndFadeIn);
            }

            if (audioFade.IsFadeOut)
            {
                ApplyTex(audioFade.StartFadeOut, audioFade.EndFadeOut);
            }
        }
        
        
        /// <summary>
        /// Builds a new non-streaming clip named "cut" from one range, keeping the source channel
        /// count and frequency. The clip length in frames is the float count divided by channels.
        /// Returns both the clip and its raw samples.
        /// </summary>
        public static Tuple<AudioClip, float[]> CutAudioClip(AudioClipData audioClipData,float start,float end)
        {
            var channel = audioClipData.Channels;
            var cutSamples = CutSamples(audioClipData, start, end);
            var volume = cutSamples.Length / channel ;
            var audioClip = AudioClip.Create("cut", volume, channel, audioClipData.HZ, false);
            audioClip.SetData(cutSamples, 0);
            return Tuple.Create(audioClip,cutSamples);
        }
        /// <summary>
        /// Works like the single-range cut, but the clip holds the given ranges joined end to end
        /// in array order.
        /// </summary>
        public static Tuple<AudioClip, float[]> CutAudioClip(AudioClipData audioClipData,Tuple<float,float>[] clipTuples)
        {
            var channel = audioClipData.Channels;
            var cutSamples = CutSamples(audioClipData, clipTuples);
            var volume = cutSamples.Length / channel;
            var audioClip = AudioClip.Create("cut", volume, channel, audioClipData.HZ, false);
            audioClip.SetData(cutSamples, 0);
            return Tuple.Create(audioClip,cutSamples);
        }
        
        /// <summary>
        /// Coroutine that creates a fresh ARGB32 texture matching the RawImage's RectTransform size
        /// and fills it with the background colour. It then draws one min/max line per column from
        /// the clip's Data, reading the chosen channel.
        /// </summary>
        public static IEnumerator LoadAudioWaveform(AudioClipData audioClipData, RawImage rawImage, Color32 waveColor, Color32 backgroundColor, int samplesStep = 20, int channelIndex = 0)
        {
            var sizeDelta = rawImage.GetComponent<RectTransform>().sizeDelta;
            var width = (int)sizeDelta.x;
            var height = (int)sizeDelta.y;
            var waveFormTexture = new Texture2D(width, height, TextureFormat.ARGB32, false);
            rawImage.texture = waveFormTexture;
            var pixels = new Color[width * height];
            for (var i = 0; i < pixels.Length; i++)
            {
                pixels[i] = backgroundColor;
            }
            waveFormTexture.SetPixels(pixels);
        
            var data = audioClipData.Data;
            var step = data.Length / audioClipData.Channels / width;
            var halfHeight = height * 0.5f;
            // mod counts the columns between yields. With width 500 it starts at 100, so one yield
            // follows every 101 columns, and the texture is uploaded after each resume so the
            // waveform appears gradually.
            var mod = width / 5;
            for (var xPixel = 0; xPixel < width; xPixel++)
            {
                var curSampleIndex = xPixel * step;
                var nextSampleIndex = (xPixel + 1) * step;
                float min = float.MaxValue;
                float max = float.MinValue;
                for (var sampleIndex = curSampleIndex; sampleIndex < nextSampleIndex; sampleIndex += samplesStep)
                {
                    var index = sampleIndex * audioClipData.Channels + channelIndex;
                    var value = data[index];
                    min = value < min ? value : min;
                    max = value > max ? value : max;
                }
                var yMax = (int)((max + 1f) * halfHeight);
                var yMin = (int)((min + 1f) * halfHeight);
                DrawVerticalLine(waveFormTexture, xPixel, yMax, xPixel, yMin, waveColor);
                if (mod <= 0)
                {
                    yield return null;
                    waveFormTexture.Apply();
                    mod = width / 5;
                }
                else
                {
                    mod--;
                }
            }
            // The final upload covers the columns drawn after the last yield.
            waveFormTexture.Apply();
        }
        /// <summary>
        /// Copies interleaved floats from frame start×Samples up to frame end×Samples. With start
        /// 0.25, end 0.5, Samples 1000 and 2 channels, it takes 500 floats starting at index 500.
        /// Any part of the range past the end of Data stays zero.
        /// </summary>
        private static float[] CutSamples(AudioClipData audioClipData,float start,float end)
        {
            var samples = audioClipData.Data;
            var hz = audioClipData.Samples;
            var channel = audioClipData.Channels;
            var startSample = Mathf.FloorToInt(start * hz);
            var endSample = Mathf.FloorToInt(end * hz);
            var offset = startSample * channel;
            var cutSample = new float[(endSample - startSample) * channel];
            var restSample = samples.Length - offset;
            var rangeLen = cutSample.Length;
            for (var i = 0; i < restSample; i++)
            {
                if (i >= rangeLen) break;
                cutSample[i] = samples[offset + i];
            }
            return cutSample;
        }
        
        /// <summary>
        /// Cuts each range like the single-range overload and appends the results in order. A range
        /// whose start is not below its end is skipped, so an empty or all-skipped list yields an
        /// empty array.
        /// </summary>
        private static float[] CutSamples(AudioClipData audioClipData,Tuple<float,float>[] clipTuples)
        {
            var samples = audioClipData.Data;
            var hz = audioClipData.Samples;
            var channel = audioClipData.Channels;
            var cutSamples = new System.Collections.Generic.List<float>();

            foreach (var (start, end) in clipTuples)
            {
                if (start >= end)
                {
                    continue;
                }
                var startSample = Mathf.FloorToInt(start * hz);
                var endSample = Mathf.FloorToInt(end * hz);
                var offset = startSample * channel;
                var cutSample = new float[(endSample - startSample) * channel];
                var restSample = samples.Length - offset;
                var rangeLen = cutSample.Length;
                for (var i = 0; i < restSample; i++)
                {
                    if (i >= rangeLen) break;
                    cutSample[i] = samples[offset + i];
                }
                cutSamples.AddRange(cutSample);
            }
            return cutSamples.ToArray();
        }
        /// <summary>
        /// Stepwise line drawer that uses a doubled-delta error term and drives along the axis with
        /// the longer run. It sets the start pixel and stops one step before the end, so (x1, y1)
        /// itself is not set, and when y0 equals y1 only one pixel is set. Every caller here passes
        /// x0 equal to x1, so only the vertical branch runs and x never changes.
        /// </summary>
        private static void DrawVerticalLine(Texture2D texture2D, int x0, int y0, int x1, int y1, Color color)
        {
            var dx = x1 - x0;
            var dy = y1 - y0;
            var signX = (int)Mathf.Sign(dx);
            var signY = (int)Mathf.Sign(dy);
            dx = Mathf.Abs(dx);
            dy = Mathf.Abs(dy);
            dx <<= 1;
            dy <<= 1;
            texture2D.SetPixel(x0, y0, color);
            int error;
            if (dx > dy)
            {
                error = dy - (dx >> 1);
                while (Mathf.Abs(x0 - x1) > 1)
                {
                    if (error >= 0)
                    {
                        y0 += signY;
                        error -= dx;
                    }
                    x0 += signX;
                    error += dy;
                    texture2D.SetPixel(x0, y0, color);
                }
            }
            else
            {
                error = dx - (dy >> 1);
                while (Mathf.Abs(y0 - y1) > 1)
                {
                    if (error >= 0)
                    {
                        x0 += signX;
                        error -= dy;
                    }
                    y0 += signY;
                    error += dx;
                    texture2D.SetPixel(x0, y0, color);
                }
            }
        }
    }
}
