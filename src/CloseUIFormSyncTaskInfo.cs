/*
 * Carries the result of one close-screen request back to the caller that started it. Create takes
 * an instance from the reference pool, and the instance goes to the UI component as user data.
 * OnComplete then fills it from the close-complete event, passes it to OnCompleteCallback and
 * returns it to the pool. Clear resets every field, so the next user starts with a blank record.
 */
using GameFramework;
using GameFramework.UI;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 关闭界面任务信息。
    /// </summary>
    public sealed class CloseUIFormSyncTaskInfo : SyncTaskInfoBase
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
        /// 界面组。
        /// </summary>
        public IUIGroup UIGroup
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
        /// Set by the caller before the close starts. Clear nulls it, so a pooled instance never
        /// calls an earlier caller's handler.
        /// </summary>
        public Action<CloseUIFormSyncTaskInfo> OnCompleteCallback;

        /// <summary>
        /// 关闭界面成功事件。
        /// </summary>
        /// <param name="e">事件内容。</param>
        public void OnComplete(CloseUIFormCompleteEventArgs e)
        {
            IsCompleted = true;
            IsSuccess = true;
            SerialId = e.SerialId;
            UIFormAssetName = e.UIFormAssetName;
            UIGroup = e.UIGroup;

            // Release comes after the callback, so the handler sees filled fields. The handler
            // must not keep the instance, because the pool can hand it out again.
            OnCompleteCallback?.Invoke(this);
            ReferencePool.Release(this);
        }

        /// <summary>
        /// 创建关闭界面任务信息。
        /// </summary>
        /// <returns>创建的关闭界面任务信息。</returns>
        public static CloseUIFormSyncTaskInfo Create()
        {
            return ReferencePool.Acquire<CloseUIFormSyncTaskInfo>();
        }

        /// <summary>
        /// 清理关闭界面任务信息。
        /// </summary>
        public override void Clear()
        {
            IsCompleted = false;
            IsSuccess = false;
            SerialId = 0;
            UIFormAssetName = null;
            UIGroup = null;
            UserData = null;
            OnCompleteCallback = null;
        }
    }
}
