// Stand-in for UnityEngine.AudioClip: a named block of interleaved float samples, with Unity's
// GetData/SetData offsets in sample frames and reads/writes past the end wrapping to the start.
using System;

namespace UnityEngine
{
    public enum AudioType
    {
        UNKNOWN = 0,
        ACC = 1,
        AIFF = 2,
        IT = 10,
        MOD = 12,
        MPEG = 13,
        OGGVORBIS = 14,
        S3M = 17,
        WAV = 20,
        XM = 21,
        XMA = 22,
        VAG = 23,
        AUDIOQUEUE = 24
    }

    public sealed class AudioClip : Object
    {
        private float[] _data = Array.Empty<float>();

        /// <summary>Length in sample frames (one sample per channel).</summary>
        public int samples { get; private set; }

        public int channels { get; private set; }

        public int frequency { get; private set; }

        /// <summary>Length in seconds.</summary>
        public float length => frequency == 0 ? 0f : (float)samples / frequency;

        /// <summary>
        /// The stream argument is ignored: the clip always holds all its samples in an array,
        /// whereas Unity, with stream true, makes a clip that a reader callback fills on demand.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                _data = new float[lengthSamples * channels]
            };
        }

        public bool GetData(float[] data, int offsetSamples)
        {
            if (_data.Length == 0)
            {
                return false;
            }
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++)
            {
                data[i] = _data[(start + i) % _data.Length];
            }
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (_data.Length == 0)
            {
                return false;
            }
            int start = offsetSamples * channels;
            for (int i = 0; i < data.Length; i++)
            {
                _data[(start + i) % _data.Length] = data[i];
            }
            return true;
        }
    }
}
