/*
 * Pooled record of one show-entity request's result, with hooks for dependency and progress
 * events. Create acquires an instance from the framework reference pool. OnSuccess or OnFailure
 * copies fields from the matching show-entity event and sets the completion flags. Clear resets
 * all fields and drops the delegates. Completion neither invokes a callback nor releases the
 * instance.
 */
using System;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 显示实体任务信息。
    /// </summary>
    public sealed class ShowEntityTaskInfo : TaskInfoBase
    {
        /// <summary>
        /// 实体编号。
        /// </summary>
        public int EntityId
        {
            get;
            private set;
        }

        /// <summary>
        /// 实体逻辑类型。
        /// </summary>
        public Type EntityLogicType
        {
            get;
            private set;
        }

        /// <summary>
        /// 实体。
        /// </summary>
        public Entity Entity
        {
            get;
            private set;
        }

        /// <summary>
        /// 实体资源名称。
        /// </summary>
        public string EntityAssetName
        {
            get;
            private set;
        }

        /// <summary>
        /// 实体组名。
        /// </summary>
        public string EntityGroupName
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
        /// 显示实体花费时间。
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
        /// Handlers for this request's dependency and update events; both are nulled in Clear.
        /// </summary>
        public Action<ShowEntityDependencyAssetEventArgs> OnDependency;
        public Action<ShowEntityUpdateEventArgs> OnUpdate;

        /// <summary>
        /// 显示实体成功。
        /// </summary>
        /// <param name="e">事件。</param>
        public void OnSuccess(ShowEntitySuccessEventArgs e)
        {
            IsCompleted = true;
            IsSuccess = true;
            EntityLogicType = e.EntityLogicType;
            // Success keeps the shown Entity and Duration. EntityId, asset name and group name
            // stay at their cleared defaults, so those come from Entity.
            Entity = e.Entity;
            Duration = e.Duration;
        }

        /// <summary>
        /// 显示实体失败。
        /// </summary>
        /// <param name="e">事件。</param>
        public void OnFailure(ShowEntityFailureEventArgs e)
        {
            IsCompleted = true;
            IsSuccess = false;
            // Failure has no Entity, so it copies the request's id, asset name and group name with
            // the error message. EntityLogicType is copied on both paths.
            EntityId = e.EntityId;
            EntityLogicType = e.EntityLogicType;
            EntityAssetName = e.EntityAssetName;
            EntityGroupName = e.EntityGroupName;
            ErrorMessage = e.ErrorMessage;
        }

        /// <summary>
        /// 创建显示实体任务信息。
        /// </summary>
        /// <returns>创建的显示实体任务信息。</returns>
        public static ShowEntityTaskInfo Create()
        {
            // Fully qualified because this file does not import the GameFramework namespace.
            return GameFramework.ReferencePool.Acquire<ShowEntityTaskInfo>();
        }

        /// <summary>
        /// 清理显示实体任务信息。
        /// </summary>
        public override void Clear()
        {
            IsCompleted = false;
            IsSuccess = false;
            // EntityId resets to 0, which is what a pending or successful record reports.
            EntityId = 0;
            EntityLogicType = null;
            Entity = null;
            EntityAssetName = null;
            EntityGroupName = null;
            ErrorMessage = null;
            Duration = 0f;
            UserData = null;
            OnDependency = null;
            OnUpdate = null;
        }
    }
}
