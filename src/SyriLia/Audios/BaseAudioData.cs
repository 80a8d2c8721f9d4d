/*
 * Abstract audio source read by ConvertAudio: sample rate, channels, per-channel sample count and
 * float samples.
 */
namespace SyriLia.Audios
{
    public abstract class BaseAudioData
    {
        public abstract int HZ { get; }
        public abstract int Channels { get; }
        public abstract int Samples { get; }
        public abstract float[] Data { get; }
    }
}
