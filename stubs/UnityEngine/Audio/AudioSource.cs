// Stand-in for UnityEngine.AudioSource: plays nothing aloud, but keeps a playback position that
// advances with the player loop's unscaled time, loops or stops at the clip's end, and honours
// Play/Pause/Stop and setting time (Play starts from the position set).
namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        private AudioClip _clip;
        private bool _playing;
        // Position in seconds at _anchor (Time.unscaledTime) while playing, else the held position.
        private float _position;
        private float _anchor;

        public float volume { get; set; } = 1f;

        public bool loop { get; set; }

        public bool playOnAwake { get; set; } = true;

        public AudioClip clip
        {
            get => _clip;
            set
            {
                if (_clip != value)
                {
                    _clip = value;
                    Stop();
                }
            }
        }

        public bool isPlaying
        {
            get
            {
                Advance();
                return _playing;
            }
        }

        public float time
        {
            get
            {
                Advance();
                return _position;
            }
            set
            {
                _position = _clip == null ? 0f : Mathf.Clamp(value, 0f, _clip.length);
                _anchor = Time.unscaledTime;
            }
        }

        public void Play()
        {
            if (_clip == null)
            {
                return;
            }
            // Plays on from the position last set or reached: src seeks with time and then calls Play, also on a
            // source that is already playing (AudioController.SetAudioCurCutTime).
            Advance();
            _playing = true;
            _anchor = Time.unscaledTime;
        }

        public void Pause()
        {
            if (isPlaying)
            {
                _playing = false;
            }
        }

        public void Stop()
        {
            _playing = false;
            _position = 0f;
        }

        private void Advance()
        {
            if (!_playing)
            {
                return;
            }
            float now = Time.unscaledTime;
            _position += now - _anchor;
            _anchor = now;
            float length = _clip.length;
            if (_position >= length)
            {
                if (loop && length > 0f)
                {
                    _position %= length;
                }
                else
                {
                    Stop();
                }
            }
        }
    }
}
