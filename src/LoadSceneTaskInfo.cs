/*
 * Pooled record of one scene load, with hooks for dependency and progress events. Create acquires
 * an instance from the reference pool. OnSuccess or OnFailure copies the scene asset name, plus
 * the load time or error message, from the matching event and sets the completion flags. Clear
 * resets all fields and delegates for reuse. Completion calls no callback and does not release the
 * instance.
 */
using System;
using GameFramework;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 加载场景任务信息。
    /// </summary>
    public sealed class LoadSceneTaskInfo : TaskInfoBase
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
        /// 错误信息。
        /// </summary>
        public string ErrorMessage
        {
            get;
            private set;
        }

        /// <summary>
        /// 加载场景花费时间。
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
        /// Handlers for this scene's dependency-asset and update events; Clear nulls both before
        /// reuse.
        /// </summary>
        public Action<LoadSceneDependencyAssetEventArgs> OnDependency;
        public Action<LoadSceneUpdateEventArgs> OnUpdate;

        /// <summary>
        /// 加载场景成功事件。
        /// </summary>
        /// <param name="e">事件内容。</param>
        public void OnSuccess(LoadSceneSuccessEventArgs e)
        {
            // Only success fills Duration and only failure fills ErrorMessage, so each path leaves
            // the other field at its reset value.
            IsCompleted = true;
            IsSuccess = true;
            SceneAssetName = e.SceneAssetName;
            Duration = e.Duration;
        }

        /// <summary>
        /// 加载场景失败事件。
        /// </summary>
        /// <param name="e">事件内容。</param>
        public void OnFailure(LoadSceneFailureEventArgs e)
        {
            IsCompleted = true;
            IsSuccess = false;
            SceneAssetName = e.SceneAssetName;
            ErrorMessage = e.ErrorMessage;
        }

        /// <summary>
        /// 创建加载场景任务信息。
        /// </summary>
        /// <returns>创建的加载场景任务信息。</returns>
        public static LoadSceneTaskInfo Create()
        {
            return ReferencePool.Acquire<LoadSceneTaskInfo>();
        }

        /// <summary>
        /// 清理加载场景任务信息。
        /// </summary>
        public override void Clear()
        {
            IsCompleted = false;
            IsSuccess = false;
            SceneAssetName = null;
            ErrorMessage = null;
            Duration = 0f;
            UserData = null;
            // Dropping the delegates keeps a reused record from calling the previous caller's
            // handlers.
            OnDependency = null;
            OnUpdate = null;
        }
    }
}
