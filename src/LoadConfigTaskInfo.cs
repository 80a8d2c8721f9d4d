/*
 * Pooled record of one config load, with hooks for dependency and progress events. Create acquires
 * an instance from the reference pool. OnSuccess or OnFailure copies the asset name, plus the
 * duration or the error message, from the matching event and sets the completion flags. Clear
 * resets the fields and drops the delegates for reuse. Completion invokes no callback and does not
 * release the instance.
 */
using System;
using GameFramework;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 加载配置任务信息。
    /// </summary>
    public sealed class LoadConfigTaskInfo : TaskInfoBase
    {
        /// <summary>
        /// 配置资源名称。
        /// </summary>
        public string ConfigAssetName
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
        /// 加载配置花费时间。
        /// </summary>
        public float Duration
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
        /// Held for this load's dependency and progress handlers; Clear nulls them so a reused
        /// record carries none.
        /// </summary>
        public Action<LoadConfigDependencyAssetEventArgs> OnDependency;
        public Action<LoadConfigUpdateEventArgs> OnUpdate;

        /// <summary>
        /// 加载配置成功事件。
        /// </summary>
        /// <param name="e">事件内容。</param>
        public void OnSuccess(LoadConfigSuccessEventArgs e)
        {
            // Duration comes only from success and ErrorMessage only from failure; the other stays
            // at its cleared value.
            IsSuccess = true;
            IsCompleted = true;
            ConfigAssetName = e.ConfigAssetName;
            Duration = e.Duration;
        }

        /// <summary>
        /// 加载配置失败事件。
        /// </summary>
        /// <param name="e">事件内容。</param>
        public void OnFailure(LoadConfigFailureEventArgs e)
        {
            IsSuccess = false;
            IsCompleted = true;
            ConfigAssetName = e.ConfigAssetName;
            ErrorMessage = e.ErrorMessage;
        }

        /// <summary>
        /// 创建加载配置任务信息。
        /// </summary>
        /// <returns>创建的加载配置任务信息。</returns>
        public static LoadConfigTaskInfo Create()
        {
            return ReferencePool.Acquire<LoadConfigTaskInfo>();
        }

        public override void Clear()
        {
            IsCompleted = false;
            IsSuccess = false;
            ConfigAssetName = null;
            ErrorMessage = null;
            Duration = 0;
            UserData = null;

            OnDependency = null;
            OnUpdate = null;
        }
    }
}
