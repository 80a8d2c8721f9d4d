/*
 * Pooled record of one asset load; OnSuccess and OnFailure take the same parameters as
 * resource-load success and failure callbacks. Create acquires an instance from the reference
 * pool. One of the two handlers sets the completion flags and result fields, and Clear resets the
 * instance for reuse. No callback is invoked, and the instance does not release itself.
 */
using GameFramework;
using GameFramework.Resource;

namespace SolraDor
{
    /// <summary>
    /// 加载资源任务信息。
    /// </summary>
    public sealed class LoadAssetTaskInfo : TaskInfoBase
    {
        /// <summary>
        /// 资源名称。
        /// </summary>
        public string AssetName
        {
            get;
            private set;
        }

        /// <summary>
        /// 资源状态。
        /// </summary>
        public LoadResourceStatus Status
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
        /// 资源。
        /// </summary>
        public object Asset
        {
            get;
            private set;
        }

        /// <summary>
        /// 资源加载时间。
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
        /// 加载资源成功。
        /// </summary>
        /// <param name="assetName">资源名称。</param>
        /// <param name="asset">资源。</param>
        /// <param name="duration">加载持续时间。</param>
        /// <param name="userData">用户自定义数据。</param>
        public void OnSuccess(string assetName, object asset, float duration, object userData)
        {
            IsCompleted = true;
            IsSuccess = true;
            AssetName = assetName;
            // Asset is stored as object, so reading it needs a cast to the loaded type.
            Asset = asset;
            Duration = duration;
        }

        /// <summary>
        /// 加载资源失败。
        /// </summary>
        /// <param name="assetName">资源名称。</param>
        /// <param name="status">错误状态。</param>
        /// <param name="errorMessage">错误信息。</param>
        /// <param name="userData">用户自定义数据。</param>
        public void OnFailure(string assetName, LoadResourceStatus status, string errorMessage, object userData)
        {
            IsCompleted = true;
            IsSuccess = false;
            AssetName = assetName;
            // Status and ErrorMessage are set only on failure; a successful record keeps the
            // cleared Status.
            Status = status;
            ErrorMessage = errorMessage;
        }

        /// <summary>
        /// 创建加载资源任务信息。
        /// </summary>
        /// <returns>创建的加载资源任务信息。</returns>
        public static LoadAssetTaskInfo Create()
        {
            return ReferencePool.Acquire<LoadAssetTaskInfo>();
        }

        /// <summary>
        /// 清理加载资源任务信息。
        /// </summary>
        public override void Clear()
        {
            IsCompleted = false;
            IsSuccess = false;
            AssetName = null;
            // The reset value is LoadResourceStatus.Success, so Status reads Success on any
            // pending or successful record. IsCompleted and IsSuccess tell the outcome.
            Status = LoadResourceStatus.Success;
            ErrorMessage = null;
            Asset = null;
            // Only OnSuccess fills Duration; it goes back to 0 here.
            Duration = 0f;
            UserData = null;
        }
    }
}
