/*
 * Lets a caller wait for a web request inside a coroutine. Each overload creates a
 * WebRequestTaskInfo, hands it to the web request component as the request's user data, waits
 * until it reports completion, then yields it as its final value. The three static handlers take
 * the framework's start, success and failure events and pass each one back to its task through
 * that same user data. The task info is therefore the only link between a queued request and the
 * coroutine waiting on it.
 */
using System.Collections;
using UnityEngine;
using UnityGameFramework.Runtime;
using GameFramework.Event;

namespace SolraDor
{
    public sealed partial class TaskSingleton : LazyMonoSingleton<TaskSingleton>
    {
        /// <summary>
        /// Queues a request with no body. The start callback is attached before the request is
        /// queued, so it is in place whenever the component starts the request. The caller must
        /// step this as a coroutine and read the last yielded value, which is the finished task
        /// info.
        /// </summary>
        private IEnumerator AddWebRequestCoroutine(string webRequestUri, string tag, int priority, object userData, System.Action<UnityGameFramework.Runtime.WebRequestStartEventArgs> onStart)
        {
            var taskInfo = WebRequestTaskInfo.Create();
            // 监听开始请求事件
            if (onStart != null)
            {
                taskInfo.OnStart += onStart;
            }

            // 关联用户自定义数据
            taskInfo.UserData = userData;
            // 添加请求任务
            _webRequestComponent.AddWebRequest(webRequestUri, tag, priority, taskInfo);

            // 等待请求完成
            yield return new WaitUntil(() => taskInfo.IsCompleted);

            // 回调请求结果信息
            yield return taskInfo;
        }

        /// <summary>
        /// POST 请求抽象方法
        /// </summary>
        private IEnumerator AddWebRequestCoroutine(string webRequestUri, byte[] postData, string tag, int priority, object userData, System.Action<UnityGameFramework.Runtime.WebRequestStartEventArgs> onStart)
        {
            // Same flow as the overload with no body, but the raw bytes are sent as the request
            // body.
            var taskInfo = WebRequestTaskInfo.Create();
            // 监听开始请求事件
            if (onStart != null)
            {
                taskInfo.OnStart += onStart;
            }

            // 关联用户自定义数据
            taskInfo.UserData = userData;

            // 添加请求任务
            _webRequestComponent.AddWebRequest(webRequestUri, postData, tag, priority, taskInfo);

            // 等待请求完成
            yield return new WaitUntil(() => taskInfo.IsCompleted);

            // 回调请求结果信息
            yield return taskInfo;
        }

        /// <summary>
        /// POST 请求抽象方法
        /// </summary>
        private IEnumerator AddWebRequestCoroutine(string webRequestUri, WWWForm wwwForm, string tag, int priority, object userData, System.Action<UnityGameFramework.Runtime.WebRequestStartEventArgs> onStart)
        {
            // Same flow again, with the form's fields sent as the body.
            var taskInfo = WebRequestTaskInfo.Create();
            // 监听开始请求事件
            if (onStart != null)
            {
                taskInfo.OnStart += onStart;
            }

            // 关联用户自定义数据
            taskInfo.UserData = userData;

            // 添加请求任务
            _webRequestComponent.AddWebRequest(webRequestUri, wwwForm, tag, priority, taskInfo);

            // 等待请求完成
            yield return new WaitUntil(() => taskInfo.IsCompleted);

            // 回调请求结果信息
            yield return taskInfo;
        }

        /// <summary>
        /// 网络请求开始回调
        /// </summary>
        private static void OnWebRequestStart(object sender, GameEventArgs e)
        {
            // Events of another type, and requests whose user data is not a task info, are
            // ignored.
            if (e is not UnityGameFramework.Runtime.WebRequestStartEventArgs args) return;
            if (args.UserData is WebRequestTaskInfo info) info.OnStart?.Invoke(args);
        }

        /// <summary>
        /// 网络请求成功回调
        /// </summary>
        private static void OnWebRequestSuccess(object sender, GameEventArgs e)
        {
            if (e is not WebRequestSuccessEventArgs args) return;
            // Results go to methods on the task info rather than to a caller delegate. The waiting
            // coroutine resumes only once that task info reports IsCompleted.
            if (args.UserData is WebRequestTaskInfo info) info.OnSuccess(args);
        }

        /// <summary>
        /// 网络请求失败回调
        /// </summary>
        private static void OnWebRequestFailure(object sender, GameEventArgs e)
        {
            if (e is not WebRequestFailureEventArgs args) return;
            if (args.UserData is WebRequestTaskInfo info) info.OnFailure(args);
        }
    }
}
