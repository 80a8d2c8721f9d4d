/*
 * Pooled record of one download's result, with hooks for start and progress. Create acquires an
 * instance from the reference pool. OnSuccess or OnFailure copies fields from the matching
 * download event and sets the completion flags. Clear resets everything for reuse, including the
 * OnStart and OnUpdate delegates. Neither completion method invokes a callback or releases the
 * instance.
 */
using System;
using GameFramework;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 下载任务信息。
    /// </summary>
    public sealed class DownloadTaskInfo : TaskInfoBase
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
        /// 下载路径。
        /// </summary>
        public string DownloadPath
        {
            get;
            private set;
        }

        /// <summary>
        /// 下载地址。
        /// </summary>
        public string DownloadUri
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
        /// 下载文件大小。
        /// </summary>
        public long CurrentLength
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
        /// 开始下载事件。
        /// </summary>
        public Action<DownloadStartEventArgs> OnStart;
        
        /// <summary>
        /// 更新下载事件。
        /// </summary>
        public Action<DownloadUpdateEventArgs> OnUpdate;

        /// <summary>
        /// 下载成功事件。
        /// </summary>
        /// <param name="e">事件。</param>
        public void OnSuccess(DownloadSuccessEventArgs e)
        {
            // The two flags give three states: pending (false, false), succeeded (true, true) and
            // failed (true, false).
            IsCompleted = true;
            IsSuccess = true;
            SerialId = e.SerialId;
            DownloadPath = e.DownloadPath;
            DownloadUri = e.DownloadUri;
            // CurrentLength is set only on success; after a failure it stays at its cleared value
            // of 0.
            CurrentLength = e.CurrentLength;
        }

        /// <summary>
        /// 下载失败事件。
        /// </summary>
        /// <param name="e">事件。</param>
        public void OnFailure(DownloadFailureEventArgs e)
        {
            IsCompleted = true;
            IsSuccess = false;
            SerialId = e.SerialId;
            DownloadPath = e.DownloadPath;
            DownloadUri = e.DownloadUri;
            // Failure fills ErrorMessage in place of CurrentLength; the path, URI and serial id
            // are filled on both paths.
            ErrorMessage = e.ErrorMessage;
        }

        /// <summary>
        /// 创建下载任务信息。
        /// </summary>
        /// <returns>创建的下载任务信息。</returns>
        public static DownloadTaskInfo Create()
        {
            return ReferencePool.Acquire<DownloadTaskInfo>();
        }

        /// <summary>
        /// 清理下载任务信息。
        /// </summary>
        public override void Clear()
        {
            IsCompleted = false;
            IsSuccess = false;
            SerialId = 0;
            DownloadPath = null;
            DownloadUri = null;
            ErrorMessage = null;
            CurrentLength = 0;
            UserData = null;
            // Dropping the delegates keeps a pooled instance from calling an earlier requester's
            // handlers.
            OnStart = null;
            OnUpdate = null;
        }
    }
}
