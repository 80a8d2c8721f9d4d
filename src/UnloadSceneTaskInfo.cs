/*
 * Pooled record of one scene-unload result. Create acquires an instance from the reference pool.
 * OnSuccess or OnFailure records the scene asset name from the matching event and sets the
 * completion flags. Clear resets the record for reuse. Completion invokes no callback and does not
 * release the instance.
 */
using GameFramework;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 卸载场景任务信息。
    /// </summary>
    public sealed class UnloadSceneTaskInfo : TaskInfoBase
    {
        /// <summary>
        /// 场景资源名称。
        /// </summary>
        public string SceneAssetName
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
        /// 卸载场景成功。
        /// </summary>
        /// <param name="e">事件。</param>
        public void OnSuccess(UnloadSceneSuccessEventArgs e)
        {
            IsCompleted = true;
            IsSuccess = true;
            SceneAssetName = e.SceneAssetName;
        }

        /// <summary>
        /// 卸载场景失败。
        /// </summary>
        /// <param name="e">事件。</param>
        public void OnFailure(UnloadSceneFailureEventArgs e)
        {
            IsCompleted = true;
            IsSuccess = false;
            // Only the scene name is taken from the failure event, so a failed record holds no
            // error message, unlike the load records.
            SceneAssetName = e.SceneAssetName;
        }

        /// <summary>
        /// 创建卸载场景任务信息。
        /// </summary>
        /// <returns>创建的卸载场景任务信息。</returns>
        public static UnloadSceneTaskInfo Create()
        {
            return ReferencePool.Acquire<UnloadSceneTaskInfo>();
        }

        /// <summary>
        /// 清理卸载场景任务信息。
        /// </summary>
        public override void Clear()
        {
            IsCompleted = false;
            IsSuccess = false;
            SceneAssetName = null;
            UserData = null;
        }
    }
}
