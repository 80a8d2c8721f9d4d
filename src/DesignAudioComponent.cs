/*
 * Keeps two looping players for the design editor: one for the show's source music and one for the
 * clip being cut. It also keeps a table of loaded clip data keyed by audio ID. Clips are
 * registered with AddAudioData and then attached to either player by ID, and RemoveAudio detaches
 * them before clearing. Play and Pause record whether each player should run, and Time and CutTime
 * cache the position they read or write, so a change of audio device can restore both players.
 * InitComponent must run before any other member, because it creates the players and the table.
 */
using System.Collections.Generic;
using UnityEngine;
using SolraDor.Design;
using SyriLia.Common;
using UnityEngine.Assertions;
using UnityGameFramework.Runtime;
using Object = UnityEngine.Object;

namespace SolraDor
{
    //design页面使用的全局的audioComponent，用来控制编辑时的音乐播放&暂停
    public class DesignAudioComponent : GameFrameworkComponent
    {
        /// <summary>
        /// Plays the source music. Both players are created in InitComponent and stay null until
        /// then.
        /// </summary>
        private AudioSource _audioSource;
        private AudioSource _cutAudioSource;
        
        private Dictionary<string, AudioClipData> _audioClipDataDic;
        
        /// <summary>
        /// Only Play and Pause set this, and only PlayCut and PauseCut set the cut flag. They
        /// record the requested state, and the device-change handler uses it to decide whether to
        /// restart a player.
        /// </summary>
        private bool _audioIsPlaying;
        private bool _cutAudioIsPlaying;
        /// <summary>
        /// The device-change handler uses these cached positions. They change only when Time or
        /// CutTime is read or written, not while the clip plays.
        /// </summary>
        private float _audioTime;
        private float _cutAudioTime;

        public bool IsPlaying => _audioSource.isPlaying;
        public bool CutIsPlaying => _cutAudioSource.isPlaying;
        
        public float Time
        {
            get
            {
                // Reading also refreshes the cached position, so the position restored after a
                // device change is the last one read or set here.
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
        
        public float CutTime
        {
            get
            {
                var time = _cutAudioSource.time;
                _cutAudioTime = time;
                return time;
            }
            set
            {
                _cutAudioSource.time = value;
                _cutAudioTime = value;
            }
        }

        public void InitComponent()
        {
            //创建源音频播放
            var audioNode = new GameObject("AudioNode");
            audioNode.SetParent(transform, false);
            var tempAudioSource = audioNode.GetComponentSafely<AudioSource>();
            tempAudioSource.playOnAwake = false;
            tempAudioSource.loop = true;
            _audioSource = tempAudioSource;              
            
            //创建切片音频播放
            _audioClipDataDic = new Dictionary<string, AudioClipData>();
            
            var cutAudioNode = new GameObject("CutAudioNode");
            cutAudioNode.SetParent(transform, false);
            tempAudioSource = cutAudioNode.GetComponentSafely<AudioSource>();
            tempAudioSource.playOnAwake = false;
            tempAudioSource.loop = true;
            _cutAudioSource = tempAudioSource;  
            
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
                
                audioSource = _cutAudioSource;
                if (audioSource.clip != null)
                {
                    audioSource.time = _cutAudioTime;
                    if (_cutAudioIsPlaying)
                        audioSource.Play();
                }
            };
        }

        public void AddAudioData(Audio audioInfo,AudioClip audioClip,bool isSource = false,bool isCutSource = false)
        {
            var audioID = audioInfo.audioID;
            // On a repeated ID the old entry is dropped. Clear is called on it only when it holds
            // a different clip, so an entry sharing this clip is replaced without clearing.
            if (_audioClipDataDic.TryGetValue(audioID, out var data))
            {
                if (data.AudioClip != audioClip)
                {
                    data.Clear();
                }
                _audioClipDataDic.Remove(audioID);
            }
            
            var newAudioClipData = new AudioClipData(audioClip);
            _audioClipDataDic[audioID] = newAudioClipData;

            if (isSource)
            {
                _audioSource.clip = audioClip;
                _audioSource.volume = audioInfo.volume;
            }
            
            // Only the cut player's data gets InitOrgData here. The overload taking AudioClipData
            // stores the given data as it is.
            if (isCutSource)
            {
                _cutAudioSource.clip = audioClip;
                _cutAudioSource.volume = audioInfo.volume;
                newAudioClipData.InitOrgData();
            }
        }
        
        public void AddAudioData(Audio audioInfo,AudioClipData audioClipData,bool isSource = false,bool isCutSource = false)
        {
            var audioID = audioInfo.audioID;
            // Overwrites any entry under this ID without calling Clear on it.
            _audioClipDataDic[audioID] = audioClipData;
            
            if (isSource)
            {
                _audioSource.clip = audioClipData.AudioClip;
                _audioSource.volume = audioInfo.volume;
            }
            
            if (isCutSource)
            {
                _cutAudioSource.clip = audioClipData.AudioClip;
                _cutAudioSource.volume = audioInfo.volume;
            }
        }

        /// <summary>
        /// Unknown IDs are ignored and leave the current clip and volume unchanged.
        /// </summary>
        public void SetSource(string audioID,float volume)
        {
            if (_audioClipDataDic.TryGetValue(audioID, out var data))
            {
                _audioSource.clip = data.AudioClip;
                _audioSource.volume = volume;
                _audioTime = 0f;
            }
        }
        
        public void SetCutSource(string audioID,float volume)
        {
            if (_audioClipDataDic.TryGetValue(audioID, out var data))
            {
                _cutAudioSource.clip = data.AudioClip;
                _cutAudioSource.volume = volume;
                _cutAudioTime = 0f;
                data.InitOrgData();
            }
        }

        public void RemoveAudio(string audioID)
        {
            // Detaches the clip from whichever player holds it before Clear, so neither player
            // keeps playing cleared data.
            if (_audioClipDataDic.TryGetValue(audioID, out var data))
            {
                if (_audioSource.clip == data.AudioClip)
                {
                    _audioSource.clip = null;
                }
                if(_cutAudioSource.clip == data.AudioClip)
                {
                    _cutAudioSource.clip = null;
                }
                
                data.Clear();
                _audioClipDataDic.Remove(audioID);
            }
        }

        public bool IsLoaded(string audioID)
        {
            return _audioClipDataDic.ContainsKey(audioID);
        }

        public void Play()
        {
            _audioSource.Play();
            _audioIsPlaying = true;
        }
        
        public void PlayCut()
        {
            _cutAudioSource.Play();
            _cutAudioIsPlaying = true;
        }
        
        public void Pause()
        {
            _audioSource.Pause();
            _audioTime = _audioSource.time;
            _audioIsPlaying = false;
        }
        
        public void PauseCut()
        {
            _cutAudioSource.Pause();
            _cutAudioTime = _cutAudioSource.time;
            _cutAudioIsPlaying = false;
        }

        /// <summary>
        /// Pause runs only if the player is sounding, and that also clears the play flag. The
        /// position is set on the source directly, so _audioTime keeps its old value until Time is
        /// read or set.
        /// </summary>
        public void ResetAudioSource()
        {
            if(_audioSource.isPlaying)
                Pause();
            _audioSource.time = 0;
        }
        
        public void ResetCutAudioSource()
        {
            if(_cutAudioSource.isPlaying)
                PauseCut();
            _cutAudioSource.time = 0;
        }

        public void SetVolume(float volume)
        {
            _audioSource.volume = volume;
        }
        
        public void SetCutVolume(float volume)
        {
            _cutAudioSource.volume = volume;
        }

        public AudioClipData GetAudioClipData(string audioID)
        {
            // Returns null when the ID is not loaded.
            return _audioClipDataDic.GetValueOrDefault(audioID);
        }

        public void ReplaceAudioID(string preAudioID,string postAudioID)
        {
            // Any entry already under postAudioID is replaced. When both IDs are equal, the entry
            // is stored and then removed, so it ends up gone.
            if (_audioClipDataDic.TryGetValue(preAudioID, out var data))
            {
                _audioClipDataDic[postAudioID] = data;
                _audioClipDataDic.Remove(preAudioID);
            }
        }

        /// <summary>
        /// Calls ClearData but keeps the entry in the table, so IsLoaded still returns true for
        /// this ID.
        /// </summary>
        public void ClearCutAudioData(string audioID)
        {
            if (_audioClipDataDic.TryGetValue(audioID, out var data))
            {
                data.ClearData();
            }
        }
    }
}
