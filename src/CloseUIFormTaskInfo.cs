/*
 * Pooled record of a close-screen result, filled from the close-complete event. Create takes an
 * instance from the reference pool. OnComplete marks it finished and copies the serial id, asset
 * name and group. Clear resets it for reuse. Unlike the sync variant, it calls no callback and
 * does not release itself.
 */
using GameFramework;
using GameFramework.UI;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 关闭界面任务信息。
    /// </summary>
    public sealed class CloseUIFormTaskInfo : TaskInfoBase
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
        /// 界面组。
        /// </summary>
        public IUIGroup UIGroup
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
        /// 关闭界面成功事件。
        /// </summary>
        /// <param name="e">事件内容。</param>
        public void OnComplete(CloseUIFormCompleteEventArgs e)
        {
            // Closing has only a complete event, so IsSuccess is always true once this sets
            // IsCompleted.
            IsCompleted = true;
            IsSuccess = true;
            SerialId = e.SerialId;
            UIFormAssetName = e.UIFormAssetName;
            UIGroup = e.UIGroup;
        }

        /// <summary>
        /// 创建关闭界面任务信息。
        /// </summary>
        /// <returns>创建的关闭界面任务信息。</returns>
        public static CloseUIFormTaskInfo Create()
        {
            return ReferencePool.Acquire<CloseUIFormTaskInfo>();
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
            // Nothing of the previous request survives Clear, user data included, so a reused
            // instance starts blank.
            UserData = null;
        }
    }
}
