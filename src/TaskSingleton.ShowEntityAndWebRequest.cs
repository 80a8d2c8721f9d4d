/*
 * Wraps the framework's entity, scene and web request calls in SyriLia UnityTasks. Each public
 * method starts a CancellationTokenSource that cancels after CANCEL_MILLISECONDS_DELAY, then hands
 * UnityTask.Run a coroutine from this class. Each coroutine creates a task info object and passes
 * it to the component as the request's user data. It then polls that object's IsCompleted and
 * yields the object as its last value. The static handlers send dependency, success, failure and
 * update events back to the task info found in an event's UserData. The long runs of web request
 * overloads only fill in defaults and forward to one full overload per body type: none, byte array
 * or WWWForm.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GameFramework.Event;
using UnityEngine;
using UnityGameFramework.Runtime;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace SolraDor
{
    /// <summary>
    /// 任务单例
    /// </summary>
    public sealed partial class TaskSingleton : LazyMonoSingleton<TaskSingleton>
    {
        #region 实体 任务相关方法
        
        /// <summary>
        /// 显示实体任务信息
        /// </summary>
        /// <param name="entityId">显示实体的编号</param>
        /// <param name="entityLogicType">显示实体的逻辑类型</param>
        /// <param name="entityAssetName">显示实体的资源名称</param>
        /// <param name="entityGroupName">实体显示实体所属的实体组名称</param>
        /// <param name="priority">加载显示实体资源的优先级</param>
        /// <param name="userData">用户自定义数据</param>
        /// <param name="onDependency">加载实体依赖的其它资源成功回调</param>
        /// <param name="onUpdate">显示实体更新回调</param>
        public SyriLia.UnityTasks.UnityTask<ShowEntityTaskInfo> ShowEntity(int entityId, Type entityLogicType,
            string entityAssetName,
            string entityGroupName, int priority, object userData,
            Action<ShowEntityDependencyAssetEventArgs> onDependency,
            Action<ShowEntityUpdateEventArgs> onUpdate)
        {
            // CancelAfter starts counting here, not when the coroutine first runs, so the limit
            // also covers any delay before the entity request is issued.
            var cancellationToken = new CancellationTokenSource();
            var token = cancellationToken.Token;
            cancellationToken.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            // The lambda builds the iterator only when UnityTask.Run calls it. Every argument,
            // including callbacks that may be null, is captured and passed on unchanged.
            return SyriLia.UnityTasks.UnityTask.Run<ShowEntityTaskInfo>(() =>
                ShowEntityCoroutine(entityId, entityLogicType, entityAssetName, entityGroupName, priority, userData,
                    onDependency, onUpdate), token);
        }
        
        /// <summary>
        /// 批量显示实体任务信息
        /// </summary>
        /// <param name="tuples">元组列表</param>
        /// <returns>实体任务信息</returns>
        public SyriLia.UnityTasks.UnityTask<ShowEntityTaskInfo[]> ShowEntities(
            IEnumerable<Tuple<int, Type, string, string>> tuples)
        {
            // Each tuple holds entity id, logic type, asset name and group name, in that order.
            // One token covers the whole set, so every entity in it must finish within a single
            // delay, not one delay each.
            var cancellationToken = new CancellationTokenSource();
            var token = cancellationToken.Token;
            cancellationToken.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return SyriLia.UnityTasks.UnityTask.Run<ShowEntityTaskInfo[]>(() =>
                ShowEntitiesCoroutine(tuples), token);
        }
        
        /// <summary>
        /// 批量显示实体任务信息
        /// </summary>
        /// <param name="tuples">元组列表</param>
        /// <returns>实体任务信息</returns>
        public SyriLia.UnityTasks.UnityTask<ShowEntityTaskInfo[]> ShowEntities(
            IEnumerable<Tuple<int, Type, string, string, int, object>> tuples)
        {
            // Tuple items five and six are priority and user data. The user data must be an
            // EntityData, because the coroutine casts it to read the position to place the entity
            // at.
            var cancellationToken = new CancellationTokenSource();
            var token = cancellationToken.Token;
            cancellationToken.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return SyriLia.UnityTasks.UnityTask.Run<ShowEntityTaskInfo[]>(() =>
                ShowEntitiesCoroutine(tuples), token);
        }
        
        /// <summary>
        /// 批量显示实体任务信息
        /// </summary>
        /// <param name="tuples">元组列表</param>
        /// <param name="loadCount">每批次加载的数量</param>
        /// <returns>实体任务信息</returns>
        public SyriLia.UnityTasks.UnityTask<ShowEntityTaskInfo[]> ShowEntities(
            IReadOnlyList<Tuple<int, Type, string, string, int, object>> tuples, int loadCount)
        {
            // Takes IReadOnlyList because the coroutine indexes into tuples and reads Count.
            // loadCount limits how many show requests are issued before the coroutine waits for
            // them.
            var cancellationToken = new CancellationTokenSource();
            var token = cancellationToken.Token;
            cancellationToken.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return SyriLia.UnityTasks.UnityTask.Run<ShowEntityTaskInfo[]>(() =>
                ShowEntitiesCoroutine(tuples, loadCount), token);
        }

        /// <summary>
        /// This is an iterator, so none of its body runs until the task first advances the
        /// coroutine. The ShowEntity request is therefore issued at that point, not when the public
        /// ShowEntity returns.
        /// </summary>
        private IEnumerator ShowEntityCoroutine(int entityId, Type entityLogicType, string entityAssetName,
            string entityGroupName, int priority,
            object userData,
            Action<ShowEntityDependencyAssetEventArgs> onDependency,
            Action<ShowEntityUpdateEventArgs> onUpdate)
        {
            // The task info is also the framework call's user data. The static event handlers
            // recognise it by its type and forward events to it.
            var taskInfo = ShowEntityTaskInfo.Create();
            // The callbacks are attached before ShowEntity is called, so no dependency or update
            // event for this request can arrive before them. A null callback is simply not added.
            if (onDependency != null)
            {
                taskInfo.OnDependency += onDependency;
            }
            
            if (onUpdate != null)
            {
                taskInfo.OnUpdate += onUpdate;
            }

            // The caller's own data is kept on the task info, because the info itself fills the
            // userData slot of the framework call.
            taskInfo.UserData = userData;
            // Uses the ShowEntity overload that takes a priority, passing the caller's value
            // through.
            _entityComponent.ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName, priority,
                taskInfo);
            // WaitUntil checks once per frame and has no limit of its own. The token set up in
            // ShowEntity is what bounds this wait.
            yield return new WaitUntil(() => taskInfo.IsCompleted);
            // The finished task info is the coroutine's final yielded value, after the WaitUntil
            // instruction.
            yield return taskInfo;
        }
        
        /// <summary>
        /// Issues every request at once and waits for all of them. Nothing here moves the entities
        /// after they load.
        /// </summary>
        private IEnumerator ShowEntitiesCoroutine(IEnumerable<Tuple<int, Type, string, string>> tuples)
        {
            // ToArray forces the lazy Select, so every ShowEntity request is issued in one pass
            // before any waiting. The array keeps the input order.
            var taskInfos = tuples.Select(tuple =>
            {
                // Deconstructs System.Tuple in item order, so the tuple must list id, logic type,
                // asset name and group name.
                var (entityId, entityLogicType, entityAssetName, entityGroupName) = tuple;
                var taskInfo = ShowEntityTaskInfo.Create();
                // Calls the overload without priority and sets no UserData on the info. This is
                // why these entities are not repositioned later, unlike the six-item version.
                _entityComponent.ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName, taskInfo);
                return taskInfo;
            }).ToArray();
            // All returns true for an empty array, so an empty input finishes on the first check
            // with an empty result.
            yield return new WaitUntil(() => taskInfos.All(taskInfo => taskInfo.IsCompleted));
            // The result keeps input order, unlike the six-item coroutines, which collect results
            // in completion order.
            yield return taskInfos;
        }

        /// <summary>
        /// Issues all requests up front. It then polls every 0.1 real seconds instead of every
        /// frame, placing each entity as soon as its info completes.
        /// </summary>
        private IEnumerator ShowEntitiesCoroutine(IEnumerable<Tuple<int, Type, string, string, int, object>> tuples)
        {
            // ToList forces every request immediately. A List is used so that finished items can
            // be removed while polling.
            var taskInfos = tuples.Select(tuple =>
                {
                    var (entityId, entityLogicType, entityAssetName, entityGroupName, priority, userData) = tuple;
                    var taskInfo = ShowEntityTaskInfo.Create();
                    // The user data is stored for the position lookup done once the entity has
                    // loaded.
                    taskInfo.UserData = userData;
                    _entityComponent.ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName, priority,
                        taskInfo);
                    return taskInfo;
                })
                .ToList();
            // Holds the finished infos, in the order they are seen to complete.
            var remainInfos = new List<ShowEntityTaskInfo>();

            // Ends only when every info has completed. With an empty input the loop is skipped and
            // an empty array is returned at once.
            while (taskInfos.Count > 0)
            {
                // Scanning backwards lets RemoveAt drop the current item without shifting the
                // indexes still to be visited. For example, with three pending infos and index 1
                // done, removing index 1 leaves index 0 next, unchanged.
                for (var index = taskInfos.Count - 1; index >= 0; index--)
                {
                    var taskInfo = taskInfos[index];
                    // Each info is handled exactly once, because it leaves taskInfos in the same
                    // pass in which it is seen complete.
                    if (taskInfo.IsCompleted)
                    {
                        // Moves the loaded entity to the EntityPos of the tuple's user data. A
                        // null user data, or one that is not an EntityData, makes this line throw.
                        taskInfo.Entity.Logic.CachedTransform.position = ((EntityData)taskInfo.UserData).EntityPos;
                        // Adding here, during a backward scan, means infos that finish in the same
                        // pass appear with later inputs first.
                        remainInfos.Add(taskInfo);
                        taskInfos.RemoveAt(index);
                    }
                }

                // A realtime wait, so polling continues while Time.timeScale is 0. The wait also
                // runs after the last item is removed, which adds up to 0.1 s before the result is
                // yielded.
                yield return new WaitForSecondsRealtime(0.1f);
            }
            
            // The array order follows completion and scan order, not input order.
            yield return remainInfos.ToArray();
        }

        /// <summary>
        /// Loads in batches. The next batch is requested only after every entity of the current
        /// batch has completed and been placed.
        /// </summary>
        private IEnumerator ShowEntitiesCoroutine(IReadOnlyList<Tuple<int, Type, string, string, int, object>> tuples, int loadCount)
        {
            // A loadCount of zero or less means one batch holding every tuple. For example, 5
            // tuples with loadCount 0 become one batch of 5.
            if (loadCount <= 0)
                loadCount = tuples.Count;
            var totalCount = tuples.Count;
            var index = 0;
            // Collects every finished info across all batches. Its capacity is the total count,
            // since each tuple yields exactly one info.
            var remainTaskInfos = new List<ShowEntityTaskInfo>(totalCount);
            // Infos of the current batch that are still loading. The next list holds those that
            // finished during this batch.
            var loadingTaskInfos = new List<ShowEntityTaskInfo>(loadCount);
            var loadedTaskInfos = new List<ShowEntityTaskInfo>(loadCount);
            // The exclusive upper index of the current batch, raised by loadCount each time round
            // the outer loop.
            var loadTotalCount = 0;
            // With an empty list, totalCount is 0, so this loop never runs and an empty array is
            // returned.
            while (index < totalCount)
            {
                // For example, with 5 tuples and loadCount 2 the bound goes 2, then 4, then 6
                // clamped to 5. The batches are indexes 0 to 1, 2 to 3 and 4.
                loadTotalCount += loadCount;
                    
                // The clamp keeps the last, shorter batch from indexing past the end of tuples.
                if(loadTotalCount > totalCount)
                    loadTotalCount = totalCount;
                
                // index keeps rising across batches, so each tuple is requested exactly once.
                while (index < loadTotalCount)
                {
                    // Tuple items are entity id, logic type, asset name, group name, priority and
                    // user data. The user data must be an EntityData for the later cast.
                    var (entityId, entityLogicType, entityAssetName, entityGroupName, priority, userData) = tuples[index];
                    var taskInfo = ShowEntityTaskInfo.Create();
                    taskInfo.UserData = userData;
                    _entityComponent.ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName, priority,
                        taskInfo);
                    loadingTaskInfos.Add(taskInfo);
                    // Advancing here also moves the outer loop forward. The outer loop ends once
                    // index reaches totalCount.
                    index += 1;
                }
                
                // A fixed 0.2 real-second pause comes before the first check of every batch, even
                // if all its loads finish sooner.
                yield return new WaitForSecondsRealtime(0.2f);
                // WaitUntil calls this predicate once per frame. Each call both checks progress
                // and places the entities that have finished.
                yield return new WaitUntil(() =>
                {
                    // Returns true only when an earlier call has emptied the list. Each batch
                    // therefore ends one frame after its last entity is placed.
                    if (loadingTaskInfos.Count == 0)
                        return true;
                    
                    // A backward scan, so RemoveAt does not skip the item that slides into the
                    // removed slot.
                    for (var index = loadingTaskInfos.Count - 1; index >= 0; index--)
                    {
                        var taskInfo = loadingTaskInfos[index];
                        if (taskInfo.IsCompleted)
                        {
                            // Same placement as in the unbatched version. A null or non-EntityData
                            // user data throws here, inside the predicate.
                            taskInfo.Entity.Logic.CachedTransform.position = ((EntityData)taskInfo.UserData).EntityPos;
                            loadingTaskInfos.RemoveAt(index);
                            loadedTaskInfos.Add(taskInfo);
                        }
                    }

                    // Returns false even when this call removed the last item, which leaves the
                    // finish to the next frame's check.
                    return false;
                });
                
                // Appends this batch's finished infos to the result. Within a batch they are in
                // completion and backward-scan order.
                remainTaskInfos.AddRange(loadedTaskInfos);
                // Cleared so the next batch starts with an empty loaded list and no info is added
                // twice.
                loadedTaskInfos.Clear();
            }
            
            
            // The result is grouped by batch in input order. Within each batch, items are ordered
            // by completion.
            yield return remainTaskInfos.ToArray();
        }

        /// <summary>
        /// Events whose UserData is not a ShowEntityTaskInfo come from other users of the entity
        /// component and are ignored. The null-conditional invoke is needed because the dependency
        /// delegate is set only when a callback was passed.
        /// </summary>
        private static void OnShowEntityDependency(object sender, GameEventArgs e)
        {
            if (e is not ShowEntityDependencyAssetEventArgs args)
                return;
            if (args.UserData is not ShowEntityTaskInfo taskInfo)
                return;
            taskInfo.OnDependency?.Invoke(args);
        }

        /// <summary>
        /// Success goes to a method on the task info, not to a delegate. It is called every time
        /// the UserData matches.
        /// </summary>
        private static void OnShowEntitySuccess(object sender, GameEventArgs e)
        {
            if (e is not ShowEntitySuccessEventArgs args)
                return;
            if (args.UserData is not ShowEntityTaskInfo taskInfo)
                return;
            taskInfo.OnSuccess(args);
        }

        /// <summary>
        /// A failure reaches the matching info the same way, through its OnFailure method. Events
        /// for other requests are filtered out by the same two type checks.
        /// </summary>
        private static void OnShowEntityFailure(object sender, GameEventArgs e)
        {
            if (e is not ShowEntityFailureEventArgs args)
                return;
            if (args.UserData is not ShowEntityTaskInfo taskInfo)
                return;
            taskInfo.OnFailure(args);
        }

        /// <summary>
        /// Update events go to the delegate set from the caller's onUpdate. If none was given the
        /// delegate is null, and the null-conditional invoke does nothing.
        /// </summary>
        private static void OnShowEntityUpdate(object sender, GameEventArgs e)
        {
            if (e is not ShowEntityUpdateEventArgs args)
                return;
            if (args.UserData is not ShowEntityTaskInfo taskInfo)
                return;
            taskInfo.OnUpdate?.Invoke(args);
        }
        #endregion 实体 任务相关方法

        #region 场景 任务相关方法

        /// <summary>
        /// 卸载场景任务方法
        /// </summary>
        /// <param name="sceneAssetName">场景名称</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<UnloadSceneTaskInfo> UnloadScene(string sceneAssetName)
        {
            // Forwards with null user data, so the task info's UserData stays null.
            return UnloadScene(sceneAssetName, null);
        }

        /// <summary>
        /// 卸载场景任务方法
        /// </summary>
        /// <param name="sceneAssetName">场景名称</param>
        /// <param name="userData">用户数据</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<UnloadSceneTaskInfo> UnloadScene(string sceneAssetName, object userData)
        {
            // The unload gets its own token. Its countdown starts here, before the unload request
            // is issued.
            var cancellationToken = new CancellationTokenSource();
            var token = cancellationToken.Token;
            cancellationToken.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            // UnloadSceneCoroutine runs only when the task starts the iterator, so the scene
            // unload begins then.
            return SyriLia.UnityTasks.UnityTask.Run<UnloadSceneTaskInfo>(() =>
                UnloadSceneCoroutine(sceneAssetName, userData), token);
        }


        /// <summary>
        /// Same pattern as ShowEntityCoroutine: the task info acts as the user data, the coroutine
        /// waits on IsCompleted, then yields the info.
        /// </summary>
        private IEnumerator UnloadSceneCoroutine(string sceneAssetName, object userData)
        {
            var taskInfo = UnloadSceneTaskInfo.Create();
            taskInfo.UserData = userData;
            // The task info fills the unload call's userData slot. The scene handlers use it to
            // find this request among all unload events.
            _sceneComponent.UnloadScene(sceneAssetName, taskInfo);
            // WaitUntil has no limit of its own here either. The token from UnloadScene is the
            // only bound on this wait.
            yield return new WaitUntil(() => taskInfo.IsCompleted);
            yield return taskInfo;
        }

        /// <summary>
        /// Unload success events whose UserData is not an UnloadSceneTaskInfo came from other
        /// callers and are left alone.
        /// </summary>
        private static void OnUnloadSceneSuccess(object sender, GameEventArgs e)
        {
            if (e is not UnloadSceneSuccessEventArgs args)
                return;
            if (args.UserData is not UnloadSceneTaskInfo taskInfo)
                return;
            taskInfo.OnSuccess(args);
        }

        /// <summary>
        /// Failure events are matched the same way and passed to the info's OnFailure.
        /// </summary>
        private static void OnUnloadSceneFailure(object sender, GameEventArgs e)
        {
            if (e is not UnloadSceneFailureEventArgs args)
                return;
            if (args.UserData is not UnloadSceneTaskInfo taskInfo)
                return;
            taskInfo.OnFailure(args);
        }

        #endregion

        #region WebRequest 任务相关方法

        #region AddWebRequest - Get
        
        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri)
        {
            // The shortest overload supplies the defaults that every shorter overload uses: null
            // tag, priority 0, null user data and no start callback.
            return AddWebRequest(webRequestUri, (string)null, 0, null, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri,
            Action<WebRequestStartEventArgs> onStart)
        {
            // Only the start callback is given. The tag, priority and user data keep the defaults.
            return AddWebRequest(webRequestUri, (string)null, 0, null, onStart);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, string tag)
        {
            // A string second argument binds here as the tag, because string is more specific than
            // object. To send a string as user data, cast it to object or use an overload that
            // also takes a tag or priority.
            return AddWebRequest(webRequestUri, tag, 0, null, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, string tag,
            Action<WebRequestStartEventArgs> onStart)
        {
            // Combines a tag with a start callback and keeps priority 0 and null user data.
            return AddWebRequest(webRequestUri, tag, 0, null, onStart);
        }
        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, int priority)
        {
            // An int argument binds here as the priority. An int typed as object goes to the
            // userData overload instead.
            return AddWebRequest(webRequestUri, (string)null, priority, null, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, int priority,
            Action<WebRequestStartEventArgs> onStart)
        {
            // Priority and start callback are given. The tag stays null.
            return AddWebRequest(webRequestUri, (string)null, priority, null, onStart);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="userData">自定义数据</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, object userData)
        {
            // A byte[] or WWWForm argument never binds here, because their own overloads are more
            // specific. Those values are sent as request bodies, not as user data.
            return AddWebRequest(webRequestUri, (string)null, 0, userData, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="userData">自定义数据</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, object userData,
            Action<WebRequestStartEventArgs> onStart)
        {
            // User data plus start callback, with a null tag and priority 0.
            return AddWebRequest(webRequestUri, (string)null, 0, userData, onStart);
        }
        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, string tag,
            int priority)
        {
            // Tag and priority are given, with no user data or callback.
            return AddWebRequest(webRequestUri, tag, priority, null, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, string tag,
            int priority, Action<WebRequestStartEventArgs> onStart)
        {
            // Everything except user data is given.
            return AddWebRequest(webRequestUri, tag, priority, null, onStart);
        }
        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="userData">自定义数据</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, string tag,
            object userData)
        {
            // Here a second string argument binds to object userData, because the first string has
            // already taken the tag parameter.
            return AddWebRequest(webRequestUri, tag, 0, userData, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="userData">自定义数据</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, string tag,
            object userData, Action<WebRequestStartEventArgs> onStart)
        {
            // Tag, user data and start callback are given. Priority stays 0.
            return AddWebRequest(webRequestUri, tag, 0, userData, onStart);
        }
        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <param name="userData">自定义数据</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, int priority, object userData)
        {
            // Priority and user data are given, with a null tag.
            return AddWebRequest(webRequestUri, (string)null, priority, userData, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <param name="userData">自定义数据</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, int priority, object userData,
            Action<WebRequestStartEventArgs> onStart)
        {
            // Priority, user data and callback are given. The tag stays null.
            return AddWebRequest(webRequestUri, (string)null, priority, userData, onStart);
        }
        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <param name="userData">自定义数据</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, string tag,
            int priority, object userData)
        {
            // Everything except the start callback is given.
            return AddWebRequest(webRequestUri, tag, priority, userData, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <param name="userData">自定义数据</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, string tag,
            int priority, object userData,Action<WebRequestStartEventArgs> onStart)
        {
            // Every Get overload ends here. The request gets a fresh token whose countdown starts
            // now, and AddWebRequestCoroutine is called without a body argument.
            var cancellationToken = new CancellationTokenSource();
            var token = cancellationToken.Token;
            cancellationToken.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return SyriLia.UnityTasks.UnityTask.Run<WebRequestTaskInfo>(() =>
                AddWebRequestCoroutine(webRequestUri, tag, priority, userData, onStart), token);
        }
        
        #endregion
        
        #region AddWebRequest - Post ByteArray

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="postData">表单数据</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, byte[] postData)
        {
            // A byte array second argument routes here as the post data. The remaining parameters
            // take the same defaults as the Get overloads.
            return AddWebRequest(webRequestUri, postData, null, 0, null, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="postData">表单数据</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, byte[] postData,
            Action<WebRequestStartEventArgs> onStart)
        {
            // Post data and start callback are given. Tag, priority and user data keep the
            // defaults.
            return AddWebRequest(webRequestUri, postData, null, 0, null, onStart);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="postData">表单数据</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, byte[] postData,
            string tag)
        {
            // A string after the post data binds as the tag, not as user data, for the same
            // specificity reason as in the Get overloads.
            return AddWebRequest(webRequestUri, postData, tag, 0, null, null);
        }
        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="postData">表单数据</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, byte[] postData,
            string tag, Action<WebRequestStartEventArgs> onStart)
        {
            // Post data, tag and callback are given, with priority 0.
            return AddWebRequest(webRequestUri, postData, tag, 0, null, onStart);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="postData">表单数据</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, byte[] postData,
            int priority)
        {
            // Post data and priority are given. The other parameters keep the defaults.
            return AddWebRequest(webRequestUri, postData, null, priority, null, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="postData">表单数据</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, byte[] postData,
            int priority, Action<WebRequestStartEventArgs> onStart)
        {
            // Post data, priority and callback are given, with a null tag.
            return AddWebRequest(webRequestUri, postData, null, priority, null, onStart);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="postData">表单数据</param>
        /// <param name="userData">自定义数据</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, byte[] postData,
            object userData)
        {
            // Post data and user data are given, with no tag, priority 0 and no callback.
            return AddWebRequest(webRequestUri, postData, null, 0, userData, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="postData">表单数据</param>
        /// <param name="userData">自定义数据</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, byte[] postData,
            object userData, Action<WebRequestStartEventArgs> onStart)
        {
            // Post data, user data and callback are given.
            return AddWebRequest(webRequestUri, postData, null, 0, userData, onStart);
        }
        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="postData">表单数据</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, byte[] postData,
            string tag, int priority)
        {
            // Post data, tag and priority are given.
            return AddWebRequest(webRequestUri, postData, tag, priority, null, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="postData">表单数据</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, byte[] postData,
            string tag, int priority, Action<WebRequestStartEventArgs> onStart)
        {
            // Everything except user data is given.
            return AddWebRequest(webRequestUri, postData, tag, priority, null, onStart);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="postData">表单数据</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="userData">自定义数据</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, byte[] postData,
            string tag, object userData)
        {
            // Post data, tag and user data are given, with priority 0.
            return AddWebRequest(webRequestUri, postData, tag, 0, userData, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="postData">表单数据</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="userData">自定义数据</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, byte[] postData,
            string tag, object userData, Action<WebRequestStartEventArgs> onStart)
        {
            // Post data, tag, user data and callback are given. Priority stays 0.
            return AddWebRequest(webRequestUri, postData, tag, 0, userData, onStart);
        }
        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="postData">表单数据</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <param name="userData">自定义数据</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, byte[] postData,
            int priority, object userData)
        {
            // Post data, priority and user data are given, with a null tag.
            return AddWebRequest(webRequestUri, postData, null, priority, userData, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="postData">表单数据</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <param name="userData">自定义数据</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, byte[] postData,
            int priority, object userData, Action<WebRequestStartEventArgs> onStart)
        {
            // Post data, priority, user data and callback are given.
            return AddWebRequest(webRequestUri, postData, null, priority, userData, onStart);
        }
        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="postData">表单数据</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <param name="userData">自定义数据</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, byte[] postData,
            string tag, int priority, object userData)
        {
            // Everything except the start callback is given.
            return AddWebRequest(webRequestUri, postData, tag, priority, userData, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="postData">表单数据</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <param name="userData">自定义数据</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, byte[] postData,
            string tag, int priority, object userData, Action<WebRequestStartEventArgs> onStart)
        {
            // Every byte-array overload ends here, with its own token whose countdown starts now.
            var cancellationToken = new CancellationTokenSource();
            var token = cancellationToken.Token;
            cancellationToken.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            // The post data is passed to the byte-array AddWebRequestCoroutine overload along with
            // the other arguments.
            return SyriLia.UnityTasks.UnityTask.Run<WebRequestTaskInfo>(() =>
                AddWebRequestCoroutine(webRequestUri, postData, tag, priority, userData, onStart), token);
        }
        #endregion

        #region AddWebRequest - Post WWWForm

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="wwwForm">表单数据</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, WWWForm wwwForm)
        {
            // A WWWForm second argument routes here as the form body. The other parameters use the
            // usual defaults.
            return AddWebRequest(webRequestUri, wwwForm, null, 0, null, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="wwwForm">表单数据</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, WWWForm wwwForm,
            Action<WebRequestStartEventArgs> onStart)
        {
            // The form and a start callback are given.
            return AddWebRequest(webRequestUri, wwwForm, null, 0, null, onStart);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="wwwForm">表单数据</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, WWWForm wwwForm,
            string tag)
        {
            // A string after the form binds as the tag.
            return AddWebRequest(webRequestUri, wwwForm, tag, 0, null, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="wwwForm">表单数据</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, WWWForm wwwForm,
            string tag, Action<WebRequestStartEventArgs> onStart)
        {
            // Form, tag and callback are given, with priority 0.
            return AddWebRequest(webRequestUri, wwwForm, tag, 0, null, onStart);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="wwwForm">表单数据</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, WWWForm wwwForm,
            int priority)
        {
            // Form and priority are given.
            return AddWebRequest(webRequestUri, wwwForm, null, priority, null, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="wwwForm">表单数据</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, WWWForm wwwForm,
            int priority, Action<WebRequestStartEventArgs> onStart)
        {
            // Form, priority and callback are given, with a null tag.
            return AddWebRequest(webRequestUri, wwwForm, null, priority, null, onStart);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="wwwForm">表单数据</param>
        /// <param name="userData">自定义数据</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, WWWForm wwwForm,
            object userData)
        {
            // Form and user data are given.
            return AddWebRequest(webRequestUri, wwwForm, null, 0, userData, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="wwwForm">表单数据</param>
        /// <param name="userData">自定义数据</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, WWWForm wwwForm,
            object userData, Action<WebRequestStartEventArgs> onStart)
        {
            // Form, user data and callback are given.
            return AddWebRequest(webRequestUri, wwwForm, null, 0, userData, onStart);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="wwwForm">表单数据</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, WWWForm wwwForm,
            string tag, int priority)
        {
            // Form, tag and priority are given.
            return AddWebRequest(webRequestUri, wwwForm, tag, priority, null, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="wwwForm">表单数据</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, WWWForm wwwForm,
            string tag, int priority, Action<WebRequestStartEventArgs> onStart)
        {
            // Everything except user data is given.
            return AddWebRequest(webRequestUri, wwwForm, tag, priority, null, onStart);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="wwwForm">表单数据</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="userData">自定义数据</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, WWWForm wwwForm,
            string tag, object userData)
        {
            // Form, tag and user data are given, with priority 0.
            return AddWebRequest(webRequestUri, wwwForm, tag, 0, userData, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="wwwForm">表单数据</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="userData">自定义数据</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, WWWForm wwwForm,
            string tag, object userData, Action<WebRequestStartEventArgs> onStart)
        {
            // Form, tag, user data and callback are given.
            return AddWebRequest(webRequestUri, wwwForm, tag, 0, userData, onStart);
        }
        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="wwwForm">表单数据</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <param name="userData">自定义数据</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, WWWForm wwwForm,
            int priority, object userData)
        {
            // Form, priority and user data are given.
            return AddWebRequest(webRequestUri, wwwForm, null, priority, userData, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="wwwForm">表单数据</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <param name="userData">自定义数据</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, WWWForm wwwForm,
            int priority, object userData, Action<WebRequestStartEventArgs> onStart)
        {
            // Form, priority, user data and callback are given, with a null tag.
            return AddWebRequest(webRequestUri, wwwForm, null, priority, userData, onStart);
        }
        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="wwwForm">表单数据</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <param name="userData">自定义数据</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, WWWForm wwwForm,
            string tag, int priority, object userData)
        {
            // Everything except the start callback is given.
            return AddWebRequest(webRequestUri, wwwForm, tag, priority, userData, null);
        }

        /// <summary>
        /// 增加 Web 请求任务方法
        /// </summary>
        /// <param name="webRequestUri">Web 请求地址</param>
        /// <param name="wwwForm">表单数据</param>
        /// <param name="tag">Web 请求的标签</param>
        /// <param name="priority">加载 Web 请求资源的优先级</param>
        /// <param name="userData">自定义数据</param>
        /// <param name="onStart">Web 请求开始回调事件</param>
        /// <returns></returns>
        public SyriLia.UnityTasks.UnityTask<WebRequestTaskInfo> AddWebRequest(string webRequestUri, WWWForm wwwForm,
            string tag, int priority, object userData, Action<WebRequestStartEventArgs> onStart)
        {
            // Every WWWForm overload ends here. Like the other two body types, each request gets a
            // separate token that starts counting at once.
            var cancellationToken = new CancellationTokenSource();
            var token = cancellationToken.Token;
            cancellationToken.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            // The form is passed to the WWWForm AddWebRequestCoroutine overload along with the
            // other arguments.
            return SyriLia.UnityTasks.UnityTask.Run<WebRequestTaskInfo>(() =>
                AddWebRequestCoroutine(webRequestUri, wwwForm, tag, priority, userData, onStart), token);
        }
        #endregion


        #endregion
    }
}
