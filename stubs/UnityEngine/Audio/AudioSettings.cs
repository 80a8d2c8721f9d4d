// Stand-in for UnityEngine.AudioSettings: a fixed output configuration; the device never changes,
// so OnAudioConfigurationChanged is never raised.
namespace UnityEngine
{
    public sealed class AudioSettings
    {
        public delegate void AudioConfigurationChangeHandler(bool deviceWasChanged);

        public static event AudioConfigurationChangeHandler OnAudioConfigurationChanged;

        public static int outputSampleRate => 48000;
    }
}
