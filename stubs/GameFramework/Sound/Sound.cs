/*
 * Stand-in for GameFramework.Sound and UnityGameFramework.Runtime's SoundComponent: PlaySound loads
 * the clip through the resource component and plays it on an AudioSource of its own, reporting
 * PlaySoundSuccess/Failure events; the agent's object goes when the clip has played out.
 */
using System.Collections.Generic;
using GameFramework;
using GameFramework.Resource;
using GameFramework.Sound;
using UnityEngine;

namespace GameFramework.Sound
{
    public enum PlaySoundErrorCode : byte
    {
        Unknown = 0,
        SoundGroupNotExist,
        SoundGroupHasNoAgent,
        LoadAssetFailure,
        IgnoredDueToLowPriority,
        SetSoundAssetFailure
    }

    public sealed class PlaySoundParams
    {
        public float Time { get; set; }
        public bool MuteInSoundGroup { get; set; }
        public bool Loop { get; set; }
        public int Priority { get; set; }
        public float VolumeInSoundGroup { get; set; } = 1f;
        public float FadeInSeconds { get; set; }
        public float Pitch { get; set; } = 1f;
        public float PanStereo { get; set; }
        public float SpatialBlend { get; set; }
        public float MaxDistance { get; set; } = 100f;
        public float DopplerLevel { get; set; } = 1f;

        public static PlaySoundParams Create() => new PlaySoundParams();
    }

    public interface ISoundAgent
    {
        object Helper { get; }
        bool IsPlaying { get; }
        float Length { get; }
        float Time { get; set; }
        bool Mute { get; set; }
        bool Loop { get; set; }
        float Volume { get; set; }
        void Stop();
        void Pause();
        void Resume();
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed class SoundComponent : GameFrameworkComponent
    {
        private sealed class SoundAgent : ISoundAgent
        {
            public SoundAgent(int serialId, AudioSource audioSource)
            {
                SerialId = serialId;
                AudioSource = audioSource;
            }

            public int SerialId { get; }
            public AudioSource AudioSource { get; }
            public bool Paused { get; private set; }
            public object Helper => AudioSource;
            public bool IsPlaying => AudioSource.isPlaying;
            public float Length => AudioSource.clip != null ? AudioSource.clip.length : 0f;

            public float Time
            {
                get => AudioSource.time;
                set => AudioSource.time = value;
            }

            public bool Mute
            {
                get => AudioSource.mute;
                set => AudioSource.mute = value;
            }

            public bool Loop
            {
                get => AudioSource.loop;
                set => AudioSource.loop = value;
            }

            public float Volume
            {
                get => AudioSource.volume;
                set => AudioSource.volume = value;
            }

            public void Stop() => AudioSource.Stop();

            public void Pause()
            {
                Paused = true;
                AudioSource.Pause();
            }

            public void Resume()
            {
                Paused = false;
                AudioSource.UnPause();
            }
        }

        private sealed class PlayInfo
        {
            public int SerialId;
            public string SoundGroupName;
            public PlaySoundParams PlaySoundParams;
            public Entity BindingEntity;
            public Vector3 WorldPosition;
            public object UserData;
        }

        private readonly List<SoundAgent> _agents = new List<SoundAgent>();
        private readonly HashSet<int> _soundsToReleaseOnLoad = new HashSet<int>();
        private readonly HashSet<int> _soundsBeingLoaded = new HashSet<int>();
        private int _serial;

        public int PlaySound(string soundAssetName, string soundGroupName, int priority, PlaySoundParams playSoundParams, Entity bindingEntity, object userData) =>
            InternalPlaySound(soundAssetName, new PlayInfo { SoundGroupName = soundGroupName, PlaySoundParams = playSoundParams, BindingEntity = bindingEntity, UserData = userData }, priority);

        public int PlaySound(string soundAssetName, string soundGroupName, int priority, PlaySoundParams playSoundParams, Vector3 worldPosition, object userData) =>
            InternalPlaySound(soundAssetName, new PlayInfo { SoundGroupName = soundGroupName, PlaySoundParams = playSoundParams, WorldPosition = worldPosition, UserData = userData }, priority);

        public bool IsLoadingSound(int serialId) => _soundsBeingLoaded.Contains(serialId);

        public bool StopSound(int serialId)
        {
            if (_soundsBeingLoaded.Remove(serialId))
            {
                _soundsToReleaseOnLoad.Add(serialId);
                return true;
            }

            var agent = _agents.Find(a => a.SerialId == serialId);
            if (agent == null)
            {
                return false;
            }

            Release(agent);
            return true;
        }

        public void StopAllLoadedSounds()
        {
            foreach (var agent in _agents.ToArray())
            {
                Release(agent);
            }
        }

        private int InternalPlaySound(string soundAssetName, PlayInfo playInfo, int priority)
        {
            playInfo.SerialId = ++_serial;
            playInfo.PlaySoundParams ??= PlaySoundParams.Create();
            _soundsBeingLoaded.Add(playInfo.SerialId);
            GameEntry.GetComponent<ResourceComponent>().LoadAsset(soundAssetName, typeof(AudioClip), priority,
                new LoadAssetCallbacks(OnLoadAssetSuccess, OnLoadAssetFailure), playInfo);
            return playInfo.SerialId;
        }

        private void Update()
        {
            foreach (var agent in _agents.ToArray())
            {
                if (!agent.Paused && !agent.IsPlaying)
                {
                    Release(agent);
                }
            }
        }

        private void Release(SoundAgent agent)
        {
            agent.Stop();
            _agents.Remove(agent);
            Destroy(agent.AudioSource.gameObject);
        }

        private void OnLoadAssetSuccess(string soundAssetName, object soundAsset, float duration, object userData)
        {
            var playInfo = (PlayInfo)userData;
            if (_soundsToReleaseOnLoad.Remove(playInfo.SerialId))
            {
                return;
            }

            _soundsBeingLoaded.Remove(playInfo.SerialId);
            var agentObject = new GameObject("Sound Agent - " + playInfo.SerialId);
            agentObject.transform.SetParent(playInfo.BindingEntity != null ? playInfo.BindingEntity.transform : transform);
            agentObject.transform.position = playInfo.BindingEntity != null ? playInfo.BindingEntity.transform.position : playInfo.WorldPosition;
            var audioSource = agentObject.AddComponent<AudioSource>();
            var playSoundParams = playInfo.PlaySoundParams;
            audioSource.playOnAwake = false;
            audioSource.clip = (AudioClip)soundAsset;
            audioSource.loop = playSoundParams.Loop;
            audioSource.mute = playSoundParams.MuteInSoundGroup;
            audioSource.volume = playSoundParams.VolumeInSoundGroup;
            audioSource.pitch = playSoundParams.Pitch;
            audioSource.time = playSoundParams.Time;
            audioSource.Play();
            var agent = new SoundAgent(playInfo.SerialId, audioSource);
            _agents.Add(agent);
            EventComponent.FireEvent(this, new PlaySoundSuccessEventArgs
            {
                SerialId = playInfo.SerialId, SoundAssetName = soundAssetName, SoundAgent = agent, Duration = duration,
                BindingEntity = playInfo.BindingEntity, UserData = playInfo.UserData
            });
        }

        private void OnLoadAssetFailure(string soundAssetName, LoadResourceStatus status, string errorMessage, object userData)
        {
            var playInfo = (PlayInfo)userData;
            if (_soundsToReleaseOnLoad.Remove(playInfo.SerialId))
            {
                return;
            }

            _soundsBeingLoaded.Remove(playInfo.SerialId);
            Log.Warning("Play sound failure, asset name '{0}', error message '{1}'.", soundAssetName, errorMessage);
            EventComponent.FireEvent(this, new PlaySoundFailureEventArgs
            {
                SerialId = playInfo.SerialId, SoundAssetName = soundAssetName, SoundGroupName = playInfo.SoundGroupName,
                PlaySoundParams = playInfo.PlaySoundParams, BindingEntity = playInfo.BindingEntity,
                ErrorCode = PlaySoundErrorCode.LoadAssetFailure, ErrorMessage = errorMessage, UserData = playInfo.UserData
            });
        }
    }
}
