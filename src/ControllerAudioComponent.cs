/*
 * Plays the show's music on the controller through one non-looping player. SetSource takes
 * ownership of the clip it is given, and the previous clip is paused and destroyed first. Play,
 * Pause and Time keep a play flag and a cached position, which a change of audio device uses to
 * put the player back and restart it.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityGameFramework.Runtime;
using Extension = SyriLia.Common.Extension;
using Object = UnityEngine.Object;

namespace SolraDor
{
    //控制器端使用的全局的audioComponent，用来控制节目播放时的音乐和暂停
    public class ControllerAudioComponent : GameFrameworkComponent
    {
        private AudioSource _audioSource;
        /// <summary>
        /// Records the last Play or Pause call. It stays true after the clip reaches its end, while
        /// IsPlaying follows the player.
        /// </summary>
        private bool _audioIsPlaying;
        private float _audioTime;
        
        public bool AudioIsPlaying => _audioIsPlaying;
        public bool IsPlaying => _audioSource.isPlaying;
        
        public float Time
        {
            get
            {
                var time = _audioSource.time;
                _audioTime = time;
                return time;
            }
            set
            {
                _audioSource.time = value;
                _audioTime = value;
            }
        }

        public void InitComponent()
        {
            //创建音频播放
            var audioNode = new GameObject("AudioNode");
            Extension.SetParent(audioNode, transform, false);
            var tempAudioSource = Extension.GetComponentSafely<AudioSource>(audioNode);
            tempAudioSource.playOnAwake = false;
            tempAudioSource.loop = false;
            _audioSource = tempAudioSource;
            
            //监听设备是否对接外放音响设备
            AudioSettings.OnAudioConfigurationChanged += _ =>
            {
                //设备变更后，重新播放对应剪辑
                var audioSource = _audioSource;
                if (audioSource.clip != null)
                {
                    audioSource.time = _audioTime;
                    if (_audioIsPlaying)
                        audioSource.Play();
                }
            };
        }

        public void SetSource(AudioClip audioClip,float volume)
        {
            ClearClip();
            _audioSource.clip = audioClip;
            _audioSource.volume = volume;
            _audioTime = 0f;

        }

        public void ClearClip()
        {
            Pause();
            // Destroys the clip asset itself, so a clip passed to SetSource must not be used
            // elsewhere afterwards.
            var clip = _audioSource.clip;
            if(clip != null)
                Object.Destroy(clip);
        }

        public void Play()
        {
            // With no clip nothing plays and the flag stays false.
            if (_audioSource.clip != null)
            {
                _audioSource.Play();
                _audioIsPlaying = true;
            }
        }
        
        public void Pause()
        {
            _audioSource.Pause();
            _audioTime = _audioSource.time;
            _audioIsPlaying = false;
        }

        public void SetVolume(float volume)
        {
            _audioSource.volume = volume;
        }
    }
}
