/*
 * Holds the song's fade settings: for both fade-in and fade-out, an on/off flag, a start point, an
 * end point and a fade length. The class computes nothing. Every property reads or writes its
 * field directly, and IsFade is true when either side is on. The two lengths given at construction
 * are kept as defaults, and ResetValue returns every field to the state the constructor left.
 */
namespace SolraDor.Design
{
    /// <summary>
    /// Audio Fade
    /// </summary>
    public class AudioFade
    {
        /// <summary>
        /// Defined fade in time.
        /// </summary>
        private readonly int _defFadeInTime;
        
        /// <summary>
        /// Defined fade out time.
        /// </summary>
        private readonly int _defFadeOutTime;
        
        /// <summary>
        /// 是否淡入。
        /// </summary>
        private bool _isFadeIn;
        
        /// <summary>
        /// 是否淡出。
        /// </summary>
        private bool _isFadeOut;
        
        /// <summary>
        /// 开始淡入。
        /// </summary>
        private float _startFadeIn;
        
        /// <summary>
        /// 结束淡入。
        /// </summary>
        private float _endFadeIn;
        
        /// <summary>
        /// 开始淡出。
        /// </summary>
        private float _startFadeOut;
        
        /// <summary>
        /// 结束淡出。
        /// </summary>
        private float _endFadeOut;

        /// <summary>
        /// Fade in time.
        /// </summary>
        private int _fadeInTime;
        
        /// <summary>
        /// Fade out time.
        /// </summary>
        private int _fadeOutTime;
        
        /// <summary>
        /// 获取或设置是否淡入。
        /// </summary>
        public bool IsFadeIn
        {
            get => _isFadeIn;
            set => _isFadeIn = value;
        }
        
        /// <summary>
        /// 获取或设置是否淡出。
        /// </summary>
        public bool IsFadeOut
        {
            get => _isFadeOut;
            set => _isFadeOut = value;
        }
        
        /// <summary>
        /// 获取或设置开始淡入。
        /// </summary>
        public float StartFadeIn
        {
            // The start and end points are floats, unlike the int lengths, and nothing here keeps
            // a start before its end.
            get => _startFadeIn;
            set => _startFadeIn = value;
        }
        
        /// <summary>
        /// 获取或设置结束淡入。
        /// </summary>
        public float EndFadeIn
        {
            get => _endFadeIn;
            set => _endFadeIn = value;
        }
        
        /// <summary>
        /// 获取或设置开始淡出。
        /// </summary>
        public float StartFadeOut
        {
            get => _startFadeOut;
            set => _startFadeOut = value;
        }
        
        /// <summary>
        /// 获取或设置结束淡出。
        /// </summary>
        public float EndFadeOut
        {
            get => _endFadeOut;
            set => _endFadeOut = value;
        }
        
        /// <summary>
        /// Get is fade.
        /// </summary>
        public bool IsFade => this._isFadeIn || this._isFadeOut;

        /// <summary>
        /// Get or set fade in time.
        /// </summary>
        public int FadeInTime
        {
            // Set without checks, so zero or negative lengths are stored as given.
            get => _fadeInTime;
            set => _fadeInTime = value;
        }

        /// <summary>
        /// Get or set fade out time.
        /// </summary>
        public int FadeOutTime
        {
            get => _fadeOutTime;
            set => _fadeOutTime = value;
        }

        /// <summary>
        /// Constructer.
        /// </summary>
        public AudioFade(int defFadeInTime, int defFadeOutTime)
        {
            // The defaults are readonly, so ResetValue always returns to the lengths given here.
            _defFadeInTime = defFadeInTime;
            _defFadeOutTime = defFadeOutTime;
            
            // Both sides start switched off, with zero start and end points.
            _isFadeIn = false;
            _startFadeIn = 0f;
            _endFadeIn = 0f;
            _isFadeOut = false;
            _startFadeOut = 0f;
            _endFadeOut = 0f;

            // The lengths start at the defaults rather than zero.
            _fadeInTime = _defFadeInTime;
            _fadeOutTime = _defFadeOutTime;
        }

        /// <summary>
        /// Reset value.
        /// </summary>
        public void ResetValue()
        {
            // Mirrors the constructor field for field. A field added in one place must be added in
            // the other, or a reset object will differ from a new one.
            _isFadeIn = false;
            _startFadeIn = 0f;
            _endFadeIn = 0f;
            _isFadeOut = false;
            _startFadeOut = 0f;
            _endFadeOut = 0f;

            // For example, an object built with (20, 30) whose FadeInTime was later set to 50
            // reads 20 again after this call.
            _fadeInTime = _defFadeInTime;
            _fadeOutTime = _defFadeOutTime;
        }
    }
}
