/*
 * Pooled record of one open-screen result, with hooks for dependency and progress events. Create
 * acquires an instance from the reference pool. OnSuccess or OnFailure fills it from the matching
 * event, and Clear resets it. Unlike OpenUIFormSyncTaskInfo, completion neither invokes a callback
 * nor releases the instance.
 */
using System;
using GameFramework;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 加载界面任务信息。
    /// </summary>
    public sealed class OpenUIFormTaskInfo : TaskInfoBase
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
        /// 界面资源名称。
        /// </summary>
        public string UIFormAssetName
        {
            get;
            private set;
        }

        /// <summary>
        /// 界面组名称。
        /// </summary>
        public string UIGroupName
        {
            get;
            private set;
        }

        /// <summary>
        /// 暂停被覆盖的界面。
        /// </summary>
        public bool PauseCoveredUIForm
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
        /// 界面。
        /// </summary>
        public UIForm UIForm
        {
            get;
            private set;
        }

        /// <summary>
        /// 界面打开花费时间。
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
        /// Held for handlers of this open's dependency and update events; Clear nulls them before
        /// the instance is reused.
        /// </summary>
        public Action<OpenUIFormDependencyAssetEventArgs> OnDependency;
        public Action<OpenUIFormUpdateEventArgs> OnUpdate;

        /// <summary>
        /// 加载界面成功事件。
        /// </summary>
        /// <param name="e">事件内容。</param>
        public void OnSuccess(OpenUIFormSuccessEventArgs e)
        {
            IsCompleted = true;
            IsSuccess = true;
            // Success records only the form and its load time. SerialId, asset name, group name
            // and PauseCoveredUIForm stay at their cleared defaults, so those details come from
            // UIForm.
            UIForm = e.UIForm;
            Duration = e.Duration;
        }

        /// <summary>
        /// 加载界面失败事件。
        /// </summary>
        /// <param name="e">事件内容。</param>
        public void OnFailure(OpenUIFormFailureEventArgs e)
        {
            IsCompleted = true;
            IsSuccess = false;
            // With no form to read from, failure copies the original request parameters back,
            // along with the error message.
            SerialId = e.SerialId;
            UIFormAssetName = e.UIFormAssetName;
            UIGroupName = e.UIGroupName;
            PauseCoveredUIForm = e.PauseCoveredUIForm;
            ErrorMessage = e.ErrorMessage;
        }

        /// <summary>
        /// 创建加载界面任务信息。
        /// </summary>
        /// <returns>创建的加载界面任务信息。</returns>
        public static OpenUIFormTaskInfo Create()
        {
            return ReferencePool.Acquire<OpenUIFormTaskInfo>();
        }

        /// <summary>
        /// 清理加载界面任务信息。
        /// </summary>
        public override void Clear()
        {
            // Every result field, the user data and both delegates return to their defaults, so a
            // pooled instance starts as a pending record.
            IsCompleted = false;
            IsSuccess = false;
            SerialId = 0;
            UIFormAssetName = null;
            UIGroupName = null;
            PauseCoveredUIForm = false;
            ErrorMessage = null;
            UIForm = null;
            Duration = 0f;
            UserData = null;
            OnDependency = null;
            OnUpdate = null;
        }
    }
}
