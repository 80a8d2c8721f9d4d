// Stand-in for UnityEngine.AudioSettings: the output device never changes, so OnAudioConfigurationChanged is never raised.
namespace UnityEngine
{
    public sealed class AudioSettings
    {
        public delegate void AudioConfigurationChangeHandler(bool deviceWasChanged);

        public static event AudioConfigurationChangeHandler OnAudioConfigurationChanged;
    }
}
