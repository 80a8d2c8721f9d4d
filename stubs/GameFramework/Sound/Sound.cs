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
        LoadAssetFailure
    }

    public sealed class PlaySoundParams
    {
    }

    public interface ISoundAgent
    {
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed class SoundComponent : GameFrameworkComponent
    {
        private sealed class SoundAgent : ISoundAgent
        {
            public SoundAgent(AudioSource audioSource)
            {
                AudioSource = audioSource;
            }

            public AudioSource AudioSource { get; }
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
        private int _serial;

        public int PlaySound(string soundAssetName, string soundGroupName, int priority, PlaySoundParams playSoundParams, Entity bindingEntity, object userData) =>
            InternalPlaySound(soundAssetName, new PlayInfo { SoundGroupName = soundGroupName, PlaySoundParams = playSoundParams, BindingEntity = bindingEntity, UserData = userData }, priority);

        public int PlaySound(string soundAssetName, string soundGroupName, int priority, PlaySoundParams playSoundParams, Vector3 worldPosition, object userData) =>
            InternalPlaySound(soundAssetName, new PlayInfo { SoundGroupName = soundGroupName, PlaySoundParams = playSoundParams, WorldPosition = worldPosition, UserData = userData }, priority);

        /// <summary>
        /// The sound group, priority and PlaySoundParams are ignored here, so a missing group goes
        /// unreported and settings such as volume or loop are never applied. The framework plays
        /// through agents pooled in the named sound group and fails with SoundGroupNotExist when
        /// that group is missing.
        /// </summary>
        private int InternalPlaySound(string soundAssetName, PlayInfo playInfo, int priority)
        {
            playInfo.SerialId = ++_serial;
            GameEntry.GetComponent<ResourceComponent>().LoadAsset(soundAssetName, typeof(AudioClip), priority,
                new LoadAssetCallbacks(OnLoadAssetSuccess, OnLoadAssetFailure), playInfo);
            return playInfo.SerialId;
        }

        /// <summary>
        /// Each clip plays once, and its agent object is destroyed when it stops. The framework
        /// reuses agents within its sound groups.
        /// </summary>
        private void Update()
        {
            foreach (var agent in _agents.ToArray())
            {
                if (!agent.AudioSource.isPlaying)
                {
                    _agents.Remove(agent);
                    Destroy(agent.AudioSource.gameObject);
                }
            }
        }

        private void OnLoadAssetSuccess(string soundAssetName, object soundAsset, float duration, object userData)
        {
            var playInfo = (PlayInfo)userData;
            var agentObject = new GameObject("Sound Agent - " + playInfo.SerialId);
            agentObject.transform.SetParent(playInfo.BindingEntity != null ? playInfo.BindingEntity.transform : transform);
            agentObject.transform.position = playInfo.BindingEntity != null ? playInfo.BindingEntity.transform.position : playInfo.WorldPosition;
            var audioSource = agentObject.AddComponent<AudioSource>();
            audioSource.clip = (AudioClip)soundAsset;
            audioSource.Play();
            var agent = new SoundAgent(audioSource);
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
