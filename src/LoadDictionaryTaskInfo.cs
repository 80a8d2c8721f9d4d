/*
 * Pooled record of one text-dictionary load, with hooks for dependency and progress events. Create
 * acquires an instance from the reference pool. OnSuccess or OnFailure copies the dictionary asset
 * name, plus the load time or error message, from the matching event and sets the completion
 * flags. Clear resets everything for reuse. Completion neither invokes a callback nor releases the
 * instance.
 */
using System;
using GameFramework;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 加载字典任务信息。
    /// </summary>
    public sealed class LoadDictionaryTaskInfo : TaskInfoBase
    {
        /// <summary>
        /// 字典资源名称。
        /// </summary>
        public string DictionaryAssetName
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
        /// 加载字典花费时间。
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
        /// Kept for this load's dependency-asset and update handlers; Clear drops them along with
        /// the other fields.
        /// </summary>
        public Action<LoadDictionaryDependencyAssetEventArgs> OnDependency;
        public Action<LoadDictionaryUpdateEventArgs> OnUpdate;

        /// <summary>
        /// 加载字典成功事件。
        /// </summary>
        /// <param name="e">事件内容。</param>
        public void OnSuccess(LoadDictionarySuccessEventArgs e)
        {
            // Success fills Duration and leaves ErrorMessage null; OnFailure does the opposite,
            // and Duration stays 0.
            IsCompleted = true;
            IsSuccess = true;
            DictionaryAssetName = e.DictionaryAssetName;
            Duration = e.Duration;
        }

        /// <summary>
        /// 加载字典失败事件。
        /// </summary>
        /// <param name="e">事件内容。</param>
        public void OnFailure(LoadDictionaryFailureEventArgs e)
        {
            IsCompleted = true;
            IsSuccess = false;
            DictionaryAssetName = e.DictionaryAssetName;
            ErrorMessage = e.ErrorMessage;
        }

        /// <summary>
        /// 创建加载字典任务信息。
        /// </summary>
        /// <returns>创建的加载字典任务信息。</returns>
        public static LoadDictionaryTaskInfo Create()
        {
            return ReferencePool.Acquire<LoadDictionaryTaskInfo>();
        }

        public override void Clear()
        {
            IsCompleted = false;
            IsSuccess = false;
            DictionaryAssetName = null;
            ErrorMessage = null;
            Duration = 0;
            UserData = null;

            // Without this, a reused record would still hold the previous load's handlers.
            OnDependency = null;
            OnUpdate = null;
        }
    }
}
