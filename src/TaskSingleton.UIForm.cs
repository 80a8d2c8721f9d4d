/*
 * Turns closing a UI form into a waitable task. Each public call starts a coroutine under a
 * five-minute cancellation token. The coroutine creates a CloseUIFormTaskInfo, passes it to the UI
 * component as the close request's user data, checks its IsCompleted flag, and then yields it as
 * the result. The close-complete event comes back through OnCloseUIFormComplete, which finds the
 * task info in the event's user data and hands the event to it, so that handler must be subscribed
 * before any close is requested.
 */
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
        #region 界面
        /// <summary>
        /// 关闭界面
        /// </summary>
        /// <param name="serialId">界面的序列编号。</param>
        /// <returns></returns>
        public UnityTask<CloseUIFormTaskInfo> CloseUIForm(int serialId)
        {
            // Passes null user data, so the task info's UserData stays null.
            return CloseUIForm(serialId, null);
        }

        /// <summary>
        /// 空闲异步关闭界面
        /// </summary>
        /// <param name="serialId">界面的序列编号。</param>
        /// <param name="userData">用户自定义数据。</param>
        /// <returns>工作任务信息。</returns>
        public UnityTask<CloseUIFormTaskInfo> CloseUIForm(int serialId, object userData)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;
            cancellationTokenSource.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            // The token fires 300,000 ms (5 × 60,000) after this call, not after the close starts,
            // and each call owns its own token source.
            return UnityTask.Run<CloseUIFormTaskInfo>(() => CloseUIFormCoroutine(serialId, userData), cancellationToken);
        }

        /// <summary>
        /// Closes by form instance rather than by serial id, forwarding with null user data.
        /// </summary>
        public UnityTask<CloseUIFormTaskInfo> CloseUIForm(UIForm uiForm)
        {
            return CloseUIForm(uiForm, null);
        }
        
        /// <summary>
        /// 空闲异步关闭界面。
        /// </summary>
        /// <param name="uiForm">要关闭的界面。</param>
        /// <param name="userData">用户自定义数据。</param>
        /// <returns>工作任务信息。</returns>
        public UnityTask<CloseUIFormTaskInfo> CloseUIForm(UIForm uiForm, object userData)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;
            cancellationTokenSource.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return UnityTask.Run<CloseUIFormTaskInfo>(() => CloseUIFormCoroutine(uiForm, userData), cancellationToken);
        }

        /// <summary>
        /// 空闲异步关闭界面。
        /// </summary>
        /// <param name="uiForms">要关闭的界面数组。</param>
        /// <returns>工作任务信息数组。</returns>
        public UnityTask<CloseUIFormTaskInfo[]> CloseUIForms(IEnumerable<UIForm> uiForms)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;
            cancellationTokenSource.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return UnityTask.Run<CloseUIFormTaskInfo[]>(() => CloseUIFormsCoroutine(uiForms), cancellationToken);
        }

        private IEnumerator CloseUIFormCoroutine(int serialId, object userData)
        {
            var taskInfo = CloseUIFormTaskInfo.Create();
            taskInfo.UserData = userData;
            // The task info, not the caller's userData, goes into the request's user-data slot;
            // that is how the completion event finds this waiter, while the caller's data rides
            // along on taskInfo.UserData.
            _uiComponent.CloseUIForm(serialId, taskInfo);
            yield return new WaitUntil(() => taskInfo.IsCompleted);
            // Yielded last, after completion, as the value the typed task returns.
            yield return taskInfo;
        }

        private IEnumerator CloseUIFormCoroutine(UIForm uiForm, object userData)
        {
            var taskInfo = CloseUIFormTaskInfo.Create();
            taskInfo.UserData = userData;
            _uiComponent.CloseUIForm(uiForm, taskInfo);
            yield return new WaitUntil(() => taskInfo.IsCompleted);
            yield return taskInfo;
        }

        private IEnumerator CloseUIFormsCoroutine(IEnumerable<UIForm> uiForms)
        {
            // ToArray runs the Select exactly once, so every form is closed right away; a lazy
            // sequence would be re-enumerated on each poll of the All check, creating new task
            // infos and new close requests every frame. No user data is attached in the batch
            // path, and a null sequence throws when the coroutine runs.
            var taskInfos = uiForms
                .Select(uiForm =>
                {
                    var taskInfo = CloseUIFormTaskInfo.Create();
                    _uiComponent.CloseUIForm(uiForm, taskInfo);
                    return taskInfo;
                })
                .ToArray();
            // An empty input makes All true at once, so the task ends with an empty array;
            // otherwise it waits for the slowest close.
            yield return new WaitUntil(() => taskInfos.All(taskInfo => taskInfo.IsCompleted));
            yield return taskInfos;
        }

        private static void OnCloseUIFormComplete(object sender, GameEventArgs e)
        {
            // Ignores any event of another type, or whose user data is not a CloseUIFormTaskInfo,
            // such as a close requested outside this class.
            var args = e as CloseUIFormCompleteEventArgs;
            if (args != null)
            {
                var userData = args.UserData as CloseUIFormTaskInfo;
                if (userData != null)
                {
                    userData.OnComplete(args);
                }
            }
        }
        #endregion
    }
}
