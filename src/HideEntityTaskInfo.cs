/*
 * Pooled record of a hide-entity result. Create acquires an instance from the reference pool.
 * OnComplete copies the entity id, asset name and group from the hide-complete event and marks the
 * record finished. Clear resets it for reuse. Nothing here invokes a callback or releases the
 * instance.
 */
using GameFramework;
using GameFramework.Entity;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 隐藏实体任务信息。
    /// </summary>
    public sealed class HideEntityTaskInfo : TaskInfoBase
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
        /// 实体资源名称。
        /// </summary>
        public string EntityAssetName
        {
            get;
            private set;
        }

        /// <summary>
        /// 实体组。
        /// </summary>
        public IEntityGroup EntityGroup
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
        /// 隐藏实体完成事件。
        /// </summary>
        /// <param name="e">事件。</param>
        public void OnComplete(HideEntityCompleteEventArgs e)
        {
            IsCompleted = true;
            // Hiding reports only completion, so a completed record always has IsSuccess true.
            IsSuccess = true;
            EntityId = e.EntityId;
            EntityAssetName = e.EntityAssetName;
            EntityGroup = e.EntityGroup;
        }

        /// <summary>
        /// 创建隐藏实体任务信息。
        /// </summary>
        /// <returns>创建的隐藏实体任务信息。</returns>
        public static HideEntityTaskInfo Create()
        {
            return ReferencePool.Acquire<HideEntityTaskInfo>();
        }

        /// <summary>
        /// 清理隐藏实体任务信息。
        /// </summary>
        public override void Clear()
        {
            IsCompleted = false;
            IsSuccess = false;
            // EntityId goes back to 0, so a reused record shows 0 until OnComplete runs again.
            EntityId = 0;
            EntityAssetName = null;
            EntityGroup = null;
            UserData = null;
        }
    }
}
