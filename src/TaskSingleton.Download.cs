/*
 * Wraps a file download as a waitable task. The many public Download overloads all forward to one
 * full overload, which fills a null tag, priority 0, null user data and null callbacks for
 * whatever the caller leaves out. That overload starts DownloadCoroutine under a five-minute
 * cancellation token. The coroutine builds a DownloadTaskInfo, attaches the optional start and
 * update callbacks and the caller's user data to it, and queues the download with the task info as
 * the request's user data. It then waits until the task info reports completion and yields it as
 * the result.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GameFramework.Event;
using SyriLia.UnityTasks;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public sealed partial class TaskSingleton : LazyMonoSingleton<TaskSingleton>
    {
        #region 下载
        /// <summary>
        /// Simplest form: no tag, priority 0, no user data and no callbacks.
        /// </summary>
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri)
        {
            return Download(downloadPath, downloadUri, null, 0, null, null, null);
        }
        
        /// <summary>
        /// The onStart and onUpdate overloads differ only by delegate type. A lambda with an
        /// untyped parameter is therefore ambiguous between them, so give the parameter a type or
        /// pass a typed delegate variable.
        /// </summary>
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, Action<DownloadStartEventArgs> onStart)
        {
            return Download(downloadPath, downloadUri, null, 0, null, onStart, null);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, Action<DownloadUpdateEventArgs> onUpdate)
        {
            return Download(downloadPath, downloadUri, null, 0, null, null, onUpdate);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, Action<DownloadStartEventArgs> onStart, Action<DownloadUpdateEventArgs> onUpdate)
        {
            return Download(downloadPath, downloadUri, null, 0, null, onStart, onUpdate);
        }

        /// <summary>
        /// A third argument of static type string binds to the tag overload and an int binds to the
        /// priority overload, not to this one; cast the value to object to pass it as user data.
        /// </summary>
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, object userData)
        {
            return Download(downloadPath, downloadUri, null, 0, userData, null, null);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, object userData, Action<DownloadStartEventArgs> onStart)
        {
            return Download(downloadPath, downloadUri, null, 0, userData, onStart, null);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, object userData, Action<DownloadUpdateEventArgs> onUpdate)
        {
            return Download(downloadPath, downloadUri, null, 0, userData, null, onUpdate);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, object userData, Action<DownloadStartEventArgs> onStart, Action<DownloadUpdateEventArgs> onUpdate)
        {
            return Download(downloadPath, downloadUri, null, 0, userData, onStart, onUpdate);
        }

        /// <summary>
        /// Priority 0, which every overload without a priority passes, is replaced here by the
        /// caller's value.
        /// </summary>
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, int priority)
        {
            return Download(downloadPath, downloadUri, null, priority, null, null, null);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, int priority, Action<DownloadStartEventArgs> onStart)
        {
            return Download(downloadPath, downloadUri, null, priority, null, onStart, null);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, int priority, Action<DownloadUpdateEventArgs> onUpdate)
        {
            return Download(downloadPath, downloadUri, null, priority, null, null, onUpdate);
        }
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, int priority, Action<DownloadStartEventArgs> onStart, Action<DownloadUpdateEventArgs> onUpdate)
        {
            return Download(downloadPath, downloadUri, null, priority, null, onStart, onUpdate);
        }

        /// <summary>
        /// Tag overloads pass priority 0 unless a priority is also given.
        /// </summary>
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, string tag)
        {
            return Download(downloadPath, downloadUri, tag, 0, null, null, null);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, string tag, Action<DownloadStartEventArgs> onStart)
        {
            return Download(downloadPath, downloadUri, tag, 0, null, onStart, null);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, string tag, Action<DownloadUpdateEventArgs> onUpdate)
        {
            return Download(downloadPath, downloadUri, tag, 0, null, null, onUpdate);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, string tag, Action<DownloadStartEventArgs> onStart, Action<DownloadUpdateEventArgs> onUpdate)
        {
            return Download(downloadPath, downloadUri, tag, 0, null, onStart, onUpdate);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, int priority, object userData)
        {
            return Download(downloadPath, downloadUri, null, priority, userData, null, null);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, int priority, object userData, Action<DownloadStartEventArgs> onStart)
        {
            return Download(downloadPath, downloadUri, null, priority, userData, onStart, null);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, int priority, object userData, Action<DownloadUpdateEventArgs> onUpdate)
        {
            return Download(downloadPath, downloadUri, null, priority, userData, null, onUpdate);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, int priority, object userData, Action<DownloadStartEventArgs> onStart, Action<DownloadUpdateEventArgs> onUpdate)
        {
            return Download(downloadPath, downloadUri, null, priority, userData, onStart, onUpdate);
        }

        /// <summary>
        /// An int as the fourth argument binds to the tag-and-priority overload instead, because
        /// that match needs no boxing; cast it to object to pass it as user data.
        /// </summary>
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, string tag, object userData)
        {
            return Download(downloadPath, downloadUri, tag, 0, userData, null, null);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, string tag, object userData, Action<DownloadStartEventArgs> onStart)
        {
            return Download(downloadPath, downloadUri, tag, 0, userData, onStart, null);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, string tag, object userData, Action<DownloadUpdateEventArgs> onUpdate)
        {
            return Download(downloadPath, downloadUri, tag, 0, userData, null, onUpdate);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, string tag, object userData, Action<DownloadStartEventArgs> onStart, Action<DownloadUpdateEventArgs> onUpdate)
        {
            return Download(downloadPath, downloadUri, tag, 0, userData, onStart, onUpdate);
        }

        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, string tag, int priority)
        {
            return Download(downloadPath, downloadUri, tag, priority, null, null, null);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, string tag, int priority, Action<DownloadStartEventArgs> onStart)
        {
            return Download(downloadPath, downloadUri, tag, priority, null, onStart, null);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, string tag, int priority, Action<DownloadUpdateEventArgs> onUpdate)
        {
            return Download(downloadPath, downloadUri, tag, priority, null, null, onUpdate);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, string tag, int priority, Action<DownloadStartEventArgs> onStart, Action<DownloadUpdateEventArgs> onUpdate)
        {
            return Download(downloadPath, downloadUri, tag, priority, null, onStart, onUpdate);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, string tag, int priority, object userData)
        {
            return Download(downloadPath, downloadUri, tag, priority, userData, null, null);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, string tag, int priority, object userData, Action<DownloadStartEventArgs> onStart)
        {
            return Download(downloadPath, downloadUri, tag, priority, userData, onStart, null);
        }
        
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, string tag, int priority, object userData, Action<DownloadUpdateEventArgs> onUpdate)
        {
            return Download(downloadPath, downloadUri, tag, priority, userData, null, onUpdate);
        }
        
        /// <summary>
        /// Every overload ends here. Each call makes its own CancellationTokenSource whose token
        /// fires 300,000 ms after this call, so any wait before the download actually begins counts
        /// toward the limit.
        /// </summary>
        public UnityTask<DownloadTaskInfo> Download(string downloadPath, string downloadUri, string tag, int priority, object userData, Action<DownloadStartEventArgs> onStart, Action<DownloadUpdateEventArgs> onUpdate)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;
            cancellationTokenSource.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            // The arguments reach the coroutine unchanged; the task info is created inside the
            // coroutine, not here.
            return UnityTask.Run<DownloadTaskInfo>(() => DownloadCoroutine(downloadPath, downloadUri, tag, priority, userData, onStart, onUpdate), cancellationToken);
        }


        /// <summary>
        /// 空闲异步下载。
        /// </summary>
        /// <param name="tuples">一组Tuple集合，存储格式<code>Item1</code>为下载后存放路径全名（包含路径和文件名），<code>Item2</code>为远程地址</param>
        /// <returns>工作任务信息数组。</returns>
        public UnityTask<DownloadTaskInfo[]> Downloads(IEnumerable<Tuple<string, string>> tuples)
        {
            // Takes only a path and URI per item, with no tag, priority, user data or callbacks.
            // One token covers the whole batch, so the five minutes bound all items together
            // rather than each one.
            var cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;
            cancellationTokenSource.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return UnityTask.Run<DownloadTaskInfo[]>(() => DownloadsCoroutine(tuples), cancellationToken);
        }

        /// <summary>
        /// 空闲异步下载。
        /// </summary>
        /// <param name="tuples">一组Tuple集合，存储格式<code>Item1</code>为下载后存放路径全名（包含路径和文件名），<code>Item2</code>为远程地址，<code>Item3</code>为Tag（可以为空）<code>Item4</code>为优先度（可以为空）<code>Item5</code>为用户数据（可以为空）</param>
        /// <returns>工作任务信息数组。</returns>
        public UnityTask<DownloadTaskInfo[]> Downloads(IEnumerable<Tuple<string, string, string, int?, object>> tuples)
        {
            // As with the pair version, a single 300,000 ms token covers the whole batch.
            var cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;
            cancellationTokenSource.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return UnityTask.Run<DownloadTaskInfo[]>(() => DownloadsCoroutine(tuples), cancellationToken);
        }

         private IEnumerator DownloadCoroutine(string downloadPath, string downloadUri, string tag, int priority, object userData , Action<DownloadStartEventArgs> onStart, Action<DownloadUpdateEventArgs> onUpdate)
        {
            var taskInfo = DownloadTaskInfo.Create();
            // Only non-null callbacks are attached, so a task with no callbacks still runs and
            // completes normally.
            if(onStart != null)taskInfo.OnStart += onStart;
            if(onUpdate != null)taskInfo.OnUpdate += onUpdate;
            // The caller's data is kept on the task info rather than given to the download
            // component, because the request's user-data slot carries the task info itself.
            taskInfo.UserData = userData;
            // Passing taskInfo as the user data is how download events identify the waiter they
            // belong to; tag and priority go to the component unchanged.
            _downloadComponent.AddDownload(downloadPath, downloadUri, tag, priority, taskInfo);
            // The condition is re-checked each frame until the task info reports completion.
            yield return new WaitUntil(() => taskInfo.IsCompleted);
            // Yielded last, after completion, as the value the typed task returns.
            yield return taskInfo;
        }

        private IEnumerator DownloadsCoroutine(IEnumerable<Tuple<string, string>> tuples)
        {
            // ToArray queues every download exactly once, right away. Without it, the lazy Select
            // would run again on each poll of the All check and queue fresh downloads every frame.
            // A null sequence throws when the coroutine runs.
            var taskInfos = tuples
                .Select(tuple =>
                {
                    var (downloadPath, downloadUri) = tuple;
                    var taskInfo = DownloadTaskInfo.Create();
                    // Uses the shorter AddDownload overload, so no tag or priority is supplied for
                    // batch items.
                    _downloadComponent.AddDownload(downloadPath, downloadUri, taskInfo);
                    return taskInfo;
                })
                .ToArray();
            // An empty input completes at once with an empty array. Otherwise the task ends only
            // when every item is complete, so one unfinished download holds back the whole batch.
            yield return new WaitUntil(() => taskInfos.All(taskInfo => taskInfo.IsCompleted));
            yield return taskInfos;
        }


        #endregion
    }
}
