/*
 * Carries the result of one open-screen request to the caller that asked for it, and forwards
 * progress while the screen loads. Create takes an instance from the reference pool, and it
 * travels as user data through the UI component's open call. Dependency and update events reach
 * OnDependency and OnUpdate. OnSuccess or OnFailure ends the request: each fills the result
 * fields, calls OnCompleteCallback and returns the instance to the pool, so the instance is only
 * valid inside that callback.
 */
using GameFramework;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 加载界面任务信息。
    /// </summary>
    public sealed class OpenUIFormSyncTaskInfo : SyncTaskInfoBase
    {
        /// <summary>
        /// 序列编号。
        /// </summary>
        public int SerialId
        {
            get; private set;
        }

        /// <summary>
        /// 界面资源名称。
        /// </summary>
        public string UIFormAssetName
        {
            get; private set;
        }

        /// <summary>
        /// 界面组名称。
        /// </summary>
        public string UIGroupName
        {
            get; private set;
        }

        /// <summary>
        /// 暂停被覆盖的界面。
        /// </summary>
        public bool PauseCoveredUIForm
        {
            get; private set;
        }

        /// <summary>
        /// 错误信息。
        /// </summary>
        public string ErrorMessage
        {
            get; private set;
        }

        /// <summary>
        /// 界面。
        /// </summary>
        public UIForm UIForm
        {
            get; private set;
        }

        /// <summary>
        /// 界面打开花费时间。
        /// </summary>
        public float Duration
        {
            get; private set;
        }

        /// <summary>
        /// 用户自定义数据。
        /// </summary>
        public object UserData
        {
            get; set;
        }

        /// <summary>
        /// SyncTaskSingleton's event handlers invoke these for each dependency-asset and update
        /// event of this request. Clear drops both, along with the completion callback.
        /// </summary>
        public Action<OpenUIFormDependencyAssetEventArgs> OnDependency;
        public Action<OpenUIFormUpdateEventArgs> OnUpdate;
        public Action<OpenUIFormSyncTaskInfo> OnCompleteCallback;

        /// <summary>
        /// 加载界面成功事件。
        /// </summary>
        /// <param name="e">事件内容。</param>
        public void OnSuccess(OpenUIFormSuccessEventArgs e)
        {
            IsCompleted = true;
            IsSuccess = true;
            // On success only UIForm and Duration are taken. SerialId, asset name and group name
            // keep their cleared defaults, so callers read those details from UIForm.
            UIForm = e.UIForm;
            Duration = e.Duration;

            OnCompleteCallback?.Invoke(this);
            ReferencePool.Release(this);
        }

        /// <summary>
        /// 加载界面失败事件。
        /// </summary>
        /// <param name="e">事件内容。</param>
        public void OnFailure(OpenUIFormFailureEventArgs e)
        {
            IsCompleted = true;
            IsSuccess = false;
            // There is no UIForm on failure, so this path copies the request's own parameters back
            // from the event. It then reports and releases the instance exactly as on success.
            SerialId = e.SerialId;
            UIFormAssetName = e.UIFormAssetName;
            UIGroupName = e.UIGroupName;
            PauseCoveredUIForm = e.PauseCoveredUIForm;
            ErrorMessage = e.ErrorMessage;

            OnCompleteCallback?.Invoke(this);
            ReferencePool.Release(this);
        }

        /// <summary>
        /// 创建加载界面任务信息。
        /// </summary>
        /// <returns>创建的加载界面任务信息。</returns>
        public static OpenUIFormSyncTaskInfo Create()
        {
            return ReferencePool.Acquire<OpenUIFormSyncTaskInfo>();
        }

        /// <summary>
        /// 清理加载界面任务信息。
        /// </summary>
        public override void Clear()
        {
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
            OnCompleteCallback = null;
        }
    }
}
