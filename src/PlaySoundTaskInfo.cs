/*
 * Pooled record of one play-sound request's result, with hooks for dependency and progress events.
 * Create acquires an instance from the reference pool. OnSuccess or OnFailure copies fields from
 * the matching sound event and sets the completion flags. Clear resets every field and drops the
 * delegates. Completion neither invokes a callback nor releases the instance.
 */
using System;
using GameFramework;
using GameFramework.Sound;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 播放声音任务信息。
    /// </summary>
    public sealed class PlaySoundTaskInfo : TaskInfoBase
    {
        /// <summary>
        /// 序列编号。
        /// </summary>
        public int SerialId
        {
            get;
            private set;
        }

        /// <summary>
        /// 声音资源名称。
        /// </summary>
        public string SoundAssetName
        {
            get;
            private set;
        }

        /// <summary>
        /// 声音组名称。
        /// </summary>
        public string SoundGroupName
        {
            get;
            private set;
        }

        /// <summary>
        /// 播放声音参数。
        /// </summary>
        public PlaySoundParams PlaySoundParams
        {
            get;
            private set;
        }

        /// <summary>
        /// 声音代理。
        /// </summary>
        public ISoundAgent SoundAgent
        {
            get;
            private set;
        }

        /// <summary>
        /// 持续时间。
        /// </summary>
        public float Duration
        {
            get;
            private set;
        }

        /// <summary>
        /// 绑定的实体。
        /// </summary>
        public Entity BindingEntity
        {
            get;
            private set;
        }

        /// <summary>
        /// Handlers for this request's dependency and update events; Clear nulls them so a reused
        /// record never calls an earlier requester.
        /// </summary>
        public Action<PlaySoundDependencyAssetEventArgs> OnDependency;
        public Action<PlaySoundUpdateEventArgs> OnUpdate;

        /// <summary>
        /// 播放声音错误码。
        /// </summary>
        public PlaySoundErrorCode ErrorCode
        {
            get;
            private set;
        }

        /// <summary>
        /// 错误信息。
        /// </summary>
        public string ErrorMessage
        {
            get;
            private set;
        }

        /// <summary>
        /// 用户自定义数据。
        /// </summary>
        public object UserData
        {
            get;
            set;
        }

        /// <summary>
        /// 播放成功事件。
        /// </summary>
        /// <param name="e">事件内容。</param>
        public void OnSuccess(PlaySoundSuccessEventArgs e)
        {
            IsCompleted = true;
            IsSuccess = true;
            // SerialId, SoundAssetName and BindingEntity are copied on both paths, so they
            // identify the request whichever way it ends.
            SerialId = e.SerialId;
            SoundAssetName = e.SoundAssetName;
            // Success yields the playing sound agent and Duration. SoundGroupName,
            // PlaySoundParams, ErrorCode and ErrorMessage stay at their cleared values.
            SoundAgent = e.SoundAgent;
            Duration = e.Duration;
            BindingEntity = e.BindingEntity;
        }

        /// <summary>
        /// 播放失败事件。
        /// </summary>
        /// <param name="e">事件内容。</param>
        public void OnFailure(PlaySoundFailureEventArgs e)
        {
            IsCompleted = true;
            IsSuccess = false;
            SerialId = e.SerialId;
            SoundAssetName = e.SoundAssetName;
            // Failure has no agent, so it keeps the request's group name and play parameters
            // instead, together with the error code and message.
            SoundGroupName = e.SoundGroupName;
            PlaySoundParams = e.PlaySoundParams;
            BindingEntity = e.BindingEntity;
            ErrorCode = e.ErrorCode;
            ErrorMessage = e.ErrorMessage;
        }

        /// <summary>
        /// 创建播放声音任务信息。
        /// </summary>
        /// <returns>创建的播放声音任务信息。</returns>
        public static PlaySoundTaskInfo Create()
        {
            return ReferencePool.Acquire<PlaySoundTaskInfo>();
        }

        /// <summary>
        /// 清理播放声音任务信息。
        /// </summary>
        public override void Clear()
        {
            IsCompleted = false;
            IsSuccess = false;
            SerialId = 0;
            SoundAssetName = null;
            SoundGroupName = null;
            // The params reference from a failure is dropped, so the pooled record does not keep
            // holding it.
            PlaySoundParams = null;
            SoundAgent = null;
            Duration = 0f;
            BindingEntity = null;
            // The reset error code is PlaySoundErrorCode.Unknown, which is what ErrorCode reads on
            // pending or successful records; IsSuccess tells the outcome.
            ErrorCode = PlaySoundErrorCode.Unknown;
            ErrorMessage = null;
            UserData = null;
            OnDependency = null;
            OnUpdate = null;
        }
    }
}
