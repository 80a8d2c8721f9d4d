/*
 * Pooled record of one data-table load, with hooks for dependency and progress events. Create
 * acquires an instance from the reference pool. OnSuccess or OnFailure sets the completion flags
 * and copies the table's asset name, plus its load time or error message, from the matching event.
 * Clear resets the record and drops both delegates. No callback runs on completion, and the
 * instance does not release itself.
 */
using System;
using GameFramework;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 加载数据表任务信息。
    /// </summary>
    public sealed class LoadDataTableTaskInfo : TaskInfoBase
    {
        /// <summary>
        /// 数据表资源名称。
        /// </summary>
        public string DataTableAssetName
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
        /// 加载数据表花费时间。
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
        /// Handlers for this table's dependency and update events; both are nulled in Clear before
        /// the instance is reused.
        /// </summary>
        public Action<LoadDataTableDependencyAssetEventArgs> OnDependency;
        public Action<LoadDataTableUpdateEventArgs> OnUpdate;

        /// <summary>
        /// 加载数据表成功事件。
        /// </summary>
        /// <param name="e">事件内容。</param>
        public void OnSuccess(LoadDataTableSuccessEventArgs e)
        {
            // A successful record has Duration set and ErrorMessage null; a failed one has the
            // reverse, with Duration left at 0.
            IsSuccess = true;
            IsCompleted = true;
            DataTableAssetName = e.DataTableAssetName;
            Duration = e.Duration;
        }

        /// <summary>
        /// 加载数据表失败事件。
        /// </summary>
        /// <param name="e">事件内容。</param>
        public void OnFailure(LoadDataTableFailureEventArgs e)
        {
            IsSuccess = false;
            IsCompleted = true;
            DataTableAssetName = e.DataTableAssetName;
            ErrorMessage = e.ErrorMessage;
        }

        /// <summary>
        /// 创建加载数据表任务信息。
        /// </summary>
        /// <returns>创建的加载数据表任务信息。</returns>
        public static LoadDataTableTaskInfo Create()
        {
            return ReferencePool.Acquire<LoadDataTableTaskInfo>();
        }

        public override void Clear()
        {
            IsCompleted = false;
            IsSuccess = false;
            DataTableAssetName = null;
            ErrorMessage = null;
            Duration = 0;
            UserData = null;

            // Clearing the delegates stops a pooled record from calling an earlier requester's
            // handlers.
            OnDependency = null;
            OnUpdate = null;
        }
    }
}
