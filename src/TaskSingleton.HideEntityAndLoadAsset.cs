/*
 * Turns the framework's event-driven download, entity-hiding and asset-loading calls into
 * UnityTask results. Each public method makes a CancellationTokenSource that cancels after
 * CANCEL_MILLISECONDS_DELAY, then runs a private coroutine through UnityTask.Run with that token.
 * The coroutine creates a task-info object, passes it to the framework as the userData argument,
 * waits until the info reports IsCompleted, and yields the info (or an array of infos) last. The
 * static On... handlers link the two sides: each takes the event's UserData and, if it is one of
 * these info objects, forwards the event to it so the waiting coroutine can finish. A caller's own
 * userData is stored on the info's UserData property, because the framework's userData slot holds
 * the info itself.
 */
using GameFramework.Event;
using GameFramework.Resource;
using SyriLia.UnityTasks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityGameFramework.Runtime;
using ThreadPriority = System.Threading.ThreadPriority;
using Task = System.Threading.Tasks.Task;

namespace SolraDor
{
    public sealed partial class TaskSingleton : LazyMonoSingleton<TaskSingleton>
    {
        #region Download

        /// <summary>
        /// Each tuple holds download path, URI, file name, optional priority and caller userData,
        /// in that order. All downloads are queued before any waiting starts, so they run side by
        /// side rather than one after another.
        /// </summary>
        private IEnumerator DownloadsCoroutine(IEnumerable<Tuple<string, string, string, int?, object>> tuples) {
            // ToArray runs the Select once. Without it the lazy query would run again each time
            // the WaitUntil predicate enumerates it, queueing fresh downloads on every check and
            // creating infos that never complete.
            var taskInfos = tuples.Select(tuple
                =>
            {
                var (downloadPath, downloadUri, fileName, priority, userData) = tuple;
                var taskInfo = DownloadTaskInfo.Create();
                taskInfo.UserData = userData;
                // A null priority becomes default, i.e. 0. The info, not the caller's userData,
                // goes to the framework, so the download events can find their info again.
                _downloadComponent.AddDownload(downloadPath, downloadUri, fileName, priority ?? default, taskInfo);
                return taskInfo;
            }).ToArray();
            // The wait ends only when every info reports IsCompleted, whether through success or
            // failure. A single download that never completes holds the whole batch until the
            // token cancels.
            yield return new WaitUntil(
                () => taskInfos.All(taskInfo
                    => taskInfo.IsCompleted));
            // The yielded array keeps the input order, so index i matches the i-th tuple.
            yield return taskInfos;
        }

        /// <summary>
        /// Every download event handler follows the same pattern: ignore events of other types,
        /// then cast UserData with `as`. Downloads started elsewhere with other userData are
        /// skipped because the cast gives null.
        /// </summary>
        private static void OnDownloadStart(object sender, GameEventArgs e) {
            if (!(e is DownloadStartEventArgs downloadEventArgs)) return;
            // OnStart and OnUpdate are invoked with ?. and may be unset. OnSuccess and OnFailure
            // are called whenever the info exists, since they are what completes it.
            var taskInfo = downloadEventArgs.UserData as DownloadTaskInfo;
            taskInfo?.OnStart?.Invoke(downloadEventArgs);
        }

        /// <summary>
        /// Completion path for a successful download; the info's OnSuccess receives the full event
        /// args.
        /// </summary>
        private static void OnDownloadSuccess(object sender, GameEventArgs e) {
            if (!(e is DownloadSuccessEventArgs downloadEventArgs)) return;
            var taskInfo = downloadEventArgs.UserData as DownloadTaskInfo;
            taskInfo?.OnSuccess(downloadEventArgs);
        }

        /// <summary>
        /// Completion path for a failed download; the info still ends up in the result array, so
        /// callers must inspect each info to tell success from failure.
        /// </summary>
        private static void OnDownloadFailure(object sender, GameEventArgs e) {
            if (!(e is DownloadFailureEventArgs downloadEventArgs)) return;
            var taskInfo = downloadEventArgs.UserData as DownloadTaskInfo;
            taskInfo?.OnFailure(downloadEventArgs);
        }

        /// <summary>
        /// Progress notifications may arrive many times before success or failure. They only reach
        /// the optional OnUpdate and do not complete the info.
        /// </summary>
        private static void OnDownloadUpdate(object sender, GameEventArgs e) {
            if (!(e is DownloadUpdateEventArgs downloadEventArgs)) return;
            var taskInfo = downloadEventArgs.UserData as DownloadTaskInfo;
            taskInfo?.OnUpdate?.Invoke(downloadEventArgs);
        }
        #endregion

        #region HideEntity

        /// <summary>
        /// Forwards with null userData, so the resulting info's UserData is null.
        /// </summary>
        public UnityTask<HideEntityTaskInfo> HideEntity(int entityId) => HideEntity(entityId, null);

        /// <summary>
        /// A new token source is made per call, so each hide gets its own timeout that starts when
        /// this method is called, not when the coroutine first runs.
        /// </summary>
        public UnityTask<HideEntityTaskInfo> HideEntity(int entityId, object userData) {
            var cts = new CancellationTokenSource();
            var token = cts.Token;
            cts.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            // The lambda defers the coroutine's creation to UnityTask.Run. The framework's
            // HideEntity call runs when the coroutine is first advanced, not here.
            return UnityTask.Run<HideEntityTaskInfo>(() => HideEntityCoroutine(entityId, userData), token);
        }

        /// <summary>
        /// Same as the id form, but the framework is given the Entity object directly.
        /// </summary>
        public UnityTask<HideEntityTaskInfo> HideEntity(Entity entity) => HideEntity(entity, null);

        public UnityTask<HideEntityTaskInfo> HideEntity(Entity entity, object userData) {
            var cts = new CancellationTokenSource();
            var token = cts.Token;
            cts.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return UnityTask.Run<HideEntityTaskInfo>(() => HideEntityCoroutine(entity, userData), token);
        }

        /// <summary>
        /// All ids are hidden at once and the result array follows the enumeration order of
        /// entityIds. Every info's UserData stays unset.
        /// </summary>
        public UnityTask<HideEntityTaskInfo[]> HideEntities(IEnumerable<int> entityIds) {
            var cts = new CancellationTokenSource();
            var token = cts.Token;
            cts.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return UnityTask.Run<HideEntityTaskInfo[]>(() => HideEntitiesCoroutine(entityIds), token);
        }

        /// <summary>
        /// Hides in batches of preCount, waiting for each batch to finish before starting the next.
        /// It takes IReadOnlyList because the coroutine indexes into it and reads Count.
        /// </summary>
        public UnityTask<HideEntityTaskInfo[]> HideEntities(IReadOnlyList<int> entityIds, int preCount) {
            var cts = new CancellationTokenSource();
            var token = cts.Token;
            cts.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return UnityTask.Run<HideEntityTaskInfo[]>(() => HideEntitiesCoroutine(entityIds, preCount), token);
        }

        /// <summary>
        /// Like the id form, but each tuple pairs an entity id with the userData stored on its
        /// info.
        /// </summary>
        public UnityTask<HideEntityTaskInfo[]> HideEntities(IEnumerable<Tuple<int, object>> tuples) {
            var cts = new CancellationTokenSource();
            var token = cts.Token;
            cts.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return UnityTask.Run<HideEntityTaskInfo[]>(() => HideEntitiesCoroutine(tuples), token);
        }

        /// <summary>
        /// Entity-object counterpart of the id overload; no userData is attached.
        /// </summary>
        public UnityTask<HideEntityTaskInfo[]> HideEntities(IEnumerable<Entity> entities) {
            var cts = new CancellationTokenSource();
            var token = cts.Token;
            cts.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return UnityTask.Run<HideEntityTaskInfo[]>(() => HideEntitiesCoroutine(entities), token);
        }

        /// <summary>
        /// Entity-object counterpart of the tuple overload; each Item2 becomes the matching info's
        /// UserData.
        /// </summary>
        public UnityTask<HideEntityTaskInfo[]> HideEntities(IEnumerable<Tuple<Entity, object>> tuples) {
            var cts = new CancellationTokenSource();
            var token = cts.Token;
            cts.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return UnityTask.Run<HideEntityTaskInfo[]>(() => HideEntitiesCoroutine(tuples), token);
        }

        /// <summary>
        /// Single-entity coroutine. The info is made and handed to the framework on the first
        /// MoveNext, then completed later by OnHideEntityComplete.
        /// </summary>
        private IEnumerator HideEntityCoroutine(int entityId, object userData) {
            var taskInfo = HideEntityTaskInfo.Create();
            taskInfo.UserData = userData;
            _entityComponent.HideEntity(entityId, taskInfo);
            // Polled once per frame. If the hide-complete event never arrives, only the token's
            // timeout ends the task.
            yield return new WaitUntil(() => taskInfo.IsCompleted);
            // The finished info is the last value yielded, which is the object the task hands
            // back.
            yield return taskInfo;
        }

        /// <summary>
        /// Same as the id version except for which framework overload receives the hide request.
        /// </summary>
        private IEnumerator HideEntityCoroutine(Entity entity, object userData) {
            var taskInfo = HideEntityTaskInfo.Create();
            taskInfo.UserData = userData;
            _entityComponent.HideEntity(entity, taskInfo);
            yield return new WaitUntil(() => taskInfo.IsCompleted);
            yield return taskInfo;
        }

        private IEnumerator HideEntitiesCoroutine(IEnumerable<int> entityIds) {
            // ToArray forces every HideEntity call to happen here, once. A lazy query would issue
            // the hides again on each predicate check.
            var taskInfos = entityIds
                .Select(entityId =>
                {
                    var taskInfo = HideEntityTaskInfo.Create();
                    _entityComponent.HideEntity(entityId, taskInfo);
                    return taskInfo;
                }).ToArray();
            yield return new WaitUntil(() => taskInfos.All(taskInfo => taskInfo.IsCompleted));
            yield return taskInfos;
        }

        private IEnumerator HideEntitiesCoroutine(IReadOnlyList<int> entityIds, int preCount) {
            // Zero or a negative count means a single batch covering the whole list. With an empty
            // list preCount also becomes 0, the loop never runs, and an empty array is returned.
            if (preCount <= 0) {
                preCount = entityIds.Count;
            }
            // The capacities are only sizing hints: the full result holds one info per id, and the
            // temp list one batch.
            var taskInfos = new List<HideEntityTaskInfo>(entityIds.Count);
            var tempTaskInfos = new List<HideEntityTaskInfo>(preCount);
            // totalPreCount is the index at which the current batch closes. It grows by preCount
            // after each batch, while index moves forward only inside the body.
            for (int index = 0, totalPreCount = preCount;
                 index < entityIds.Count;) {
                var entityId = entityIds[index];
                var taskInfo = HideEntityTaskInfo.Create();
                _entityComponent.HideEntity(entityId, taskInfo);
                tempTaskInfos.Add(taskInfo);
                // A batch closes when index reaches the batch limit or the end of the list. For 5
                // ids with preCount 2: batches close at index 2, 4 and 5, giving sizes 2, 2 and 1.
                if (++index >= totalPreCount || index >= entityIds.Count) {
                    // The predicate captures tempTaskInfos by reference. That is safe because the
                    // list is cleared only after this wait ends.
                    yield return new WaitUntil(() => tempTaskInfos.All(info => info.IsCompleted));
                    taskInfos.AddRange(tempTaskInfos);
                    tempTaskInfos.Clear();
                    // The final batch may be shorter than preCount. Raising the limit past Count
                    // then does no harm, since the loop condition ends on index.
                    totalPreCount += preCount;
                }
            }
            // Infos are appended batch by batch, so the array order matches entityIds.
            yield return taskInfos.ToArray();
        }

        /// <summary>
        /// Same all-at-once pattern as the id version, with each tuple's Item2 copied onto its info
        /// before the hide is requested.
        /// </summary>
        private IEnumerator HideEntitiesCoroutine(IEnumerable<Tuple<int, object>> tuples) {
            var taskInfos = tuples.Select(tuple
                =>
            {
                var (entityId, userData) = tuple;
                var taskInfo = HideEntityTaskInfo.Create();
                taskInfo.UserData = userData;
                _entityComponent.HideEntity(entityId, taskInfo);
                return taskInfo;
            }).ToArray();
            yield return new WaitUntil(() => taskInfos.All(taskInfo => taskInfo.IsCompleted));
            yield return taskInfos;
        }

        /// <summary>
        /// All entities are hidden together; the returned array keeps the input order.
        /// </summary>
        private IEnumerator HideEntitiesCoroutine(IEnumerable<Entity> entities) {
            var taskInfos = entities.Select(entity =>
            {
                var taskInfo = HideEntityTaskInfo.Create();
                _entityComponent.HideEntity(entity, taskInfo);
                return taskInfo;
            }).ToArray();
            yield return new WaitUntil(() => taskInfos.All(taskInfo => taskInfo.IsCompleted));
            yield return taskInfos;
        }

        /// <summary>
        /// Entity/userData pairs: userData is set on the info before the framework call, so it is
        /// already in place when the completion event arrives.
        /// </summary>
        private IEnumerator HideEntitiesCoroutine(IEnumerable<Tuple<Entity, object>> tuples) {
            var taskInfos = tuples.Select(tuple
                =>
            {
                var (entity, userData) = tuple;
                var taskInfo = HideEntityTaskInfo.Create();
                taskInfo.UserData = userData;
                _entityComponent.HideEntity(entity, taskInfo);
                return taskInfo;
            }).ToArray();
            yield return new WaitUntil(() => taskInfos.All(taskInfo => taskInfo.IsCompleted));
            yield return taskInfos;
        }

        /// <summary>
        /// Hide completions with UserData that is not a HideEntityTaskInfo are ignored. Only infos
        /// made here are completed, and that releases the matching WaitUntil.
        /// </summary>
        private static void OnHideEntityComplete(object sender, GameEventArgs e) {
            if (!(e is HideEntityCompleteEventArgs hideEntityCompleteEventArgs)) return;
            var taskInfo = hideEntityCompleteEventArgs.UserData as HideEntityTaskInfo;
            taskInfo?.OnComplete(hideEntityCompleteEventArgs);
        }
        #endregion

        #region LoadAsset

        /// <summary>
        /// Every LoadAsset overload forwards to the six-parameter form. Missing arguments become a
        /// null asset type, priority 0, null userData and null callbacks.
        /// </summary>
        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName)
            => LoadAsset(assetName, null, default, null, null, null);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, LoadAssetDependencyAssetCallback loadAssetDependencyAsset)
            => LoadAsset(assetName, null, default, null, loadAssetDependencyAsset, null);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, LoadAssetUpdateCallback loadAssetUpdate)
            => LoadAsset(assetName, null, default, null, null, loadAssetUpdate);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, LoadAssetDependencyAssetCallback loadAssetDependencyAsset, LoadAssetUpdateCallback loadAssetUpdate)
            => LoadAsset(assetName, null, default, null, loadAssetDependencyAsset, loadAssetUpdate);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, Type assetType)
            => LoadAsset(assetName, assetType, default, null, null, null);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, Type assetType, LoadAssetUpdateCallback loadAssetUpdate)
            => LoadAsset(assetName, assetType, default, null, null, loadAssetUpdate);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, Type assetType, LoadAssetDependencyAssetCallback loadAssetDependencyAsset)
            => LoadAsset(assetName, assetType, default, null, loadAssetDependencyAsset, null);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, Type assetType, LoadAssetDependencyAssetCallback loadAssetDependencyAsset, LoadAssetUpdateCallback loadAssetUpdate)
            => LoadAsset(assetName, assetType, default, null, loadAssetDependencyAsset, loadAssetUpdate);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, int priority)
            => LoadAsset(assetName, null, priority, null, null, null);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, int priority, LoadAssetDependencyAssetCallback loadAssetDependencyAsset)
            => LoadAsset(assetName, null, priority, null, loadAssetDependencyAsset, null);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, int priority, LoadAssetUpdateCallback loadAssetUpdate)
            => LoadAsset(assetName, null, priority, null, null, loadAssetUpdate);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, int priority, LoadAssetDependencyAssetCallback loadAssetDependencyAsset, LoadAssetUpdateCallback loadAssetUpdate)
            => LoadAsset(assetName, null, priority, null, loadAssetDependencyAsset, loadAssetUpdate);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, object userData)
            => LoadAsset(assetName, null, default, userData, null, null);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, object userData, LoadAssetDependencyAssetCallback loadAssetDependencyAsset)
            => LoadAsset(assetName, null, default, userData, loadAssetDependencyAsset, null);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, object userData, LoadAssetUpdateCallback loadAssetUpdate)
            => LoadAsset(assetName, null, default, userData, null, loadAssetUpdate);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, object userData, LoadAssetDependencyAssetCallback loadAssetDependencyAsset, LoadAssetUpdateCallback loadAssetUpdate)
            => LoadAsset(assetName, null, default, userData, loadAssetDependencyAsset, loadAssetUpdate);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, Type assetType, int priority)
            => LoadAsset(assetName, assetType, priority, null, null, null);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, Type assetType, int priority, LoadAssetUpdateCallback loadAssetUpdate)
            => LoadAsset(assetName, assetType, priority, null, null, loadAssetUpdate);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, Type assetType, int priority, LoadAssetDependencyAssetCallback loadAssetDependencyAsset)
            => LoadAsset(assetName, assetType, priority, null, loadAssetDependencyAsset, null);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, Type assetType, int priority, LoadAssetDependencyAssetCallback loadAssetDependencyAsset, LoadAssetUpdateCallback loadAssetUpdate)
            => LoadAsset(assetName, assetType, priority, null, loadAssetDependencyAsset, loadAssetUpdate);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, Type assetType, object userData)
            => LoadAsset(assetName, assetType, default, userData, null, null);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, Type assetType, object userData, LoadAssetUpdateCallback loadAssetUpdate)
            => LoadAsset(assetName, assetType, default, userData, null, loadAssetUpdate);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, Type assetType, object userData, LoadAssetDependencyAssetCallback loadAssetDependencyAsset)
            => LoadAsset(assetName, assetType, default, userData, loadAssetDependencyAsset, null);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, Type assetType, object userData, LoadAssetDependencyAssetCallback loadAssetDependencyAsset, LoadAssetUpdateCallback loadAssetUpdate)
            => LoadAsset(assetName, assetType, default, userData, loadAssetDependencyAsset, loadAssetUpdate);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, int priority, object userData)
            => LoadAsset(assetName, null, priority, userData, null, null);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, int priority, object userData, LoadAssetDependencyAssetCallback loadAssetDependencyAsset)
            => LoadAsset(assetName, null, priority, userData, loadAssetDependencyAsset, null);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, int priority, object userData, LoadAssetUpdateCallback loadAssetUpdate)
            => LoadAsset(assetName, null, priority, userData, null, loadAssetUpdate);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, int priority, object userData, LoadAssetDependencyAssetCallback loadAssetDependencyAsset, LoadAssetUpdateCallback loadAssetUpdate)
            => LoadAsset(assetName, null, priority, userData, loadAssetDependencyAsset, loadAssetUpdate);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, Type assetType, int priority, object userData)
            => LoadAsset(assetName, assetType, priority, userData, null, null);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, Type assetType, int priority, object userData, LoadAssetDependencyAssetCallback loadAssetDependencyAsset)
            => LoadAsset(assetName, assetType, priority, userData, loadAssetDependencyAsset, null);

        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, Type assetType, int priority, object userData, LoadAssetUpdateCallback loadAssetUpdate)
            => LoadAsset(assetName, assetType, priority, userData, null, loadAssetUpdate);

        /// <summary>
        /// The only LoadAsset overload that makes a token. Both optional callbacks and the caller's
        /// userData are passed through unchanged to LoadAssetCoroutine.
        /// </summary>
        public UnityTask<LoadAssetTaskInfo> LoadAsset(string assetName, Type assetType, int priority, object userData,
            LoadAssetDependencyAssetCallback loadAssetDependencyAsset, LoadAssetUpdateCallback loadAssetUpdate) {
            // The timeout counts from this call, so time spent waiting for the coroutine to start
            // counts against it.
            var cts = new CancellationTokenSource();
            var token = cts.Token;
            cts.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return UnityTask.Run<LoadAssetTaskInfo>(()
                => LoadAssetCoroutine(assetName, assetType, priority, userData, loadAssetDependencyAsset, loadAssetUpdate), token);
        }

        /// <summary>
        /// All names share one asset type. Priority defaults to 0, matching the single-asset
        /// default.
        /// </summary>
        public UnityTask<LoadAssetTaskInfo[]> LoadAssets(IEnumerable<string> assetNames, Type assetType)
            => LoadAssets(assetNames, assetType, 0);

        public UnityTask<LoadAssetTaskInfo[]> LoadAssets(IEnumerable<string> assetNames, Type assetType, int priority) {
            var cts = new CancellationTokenSource();
            var token = cts.Token;
            cts.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return UnityTask.Run<LoadAssetTaskInfo[]>(() => LoadAssetsCoroutine(assetNames, assetType, priority), token);
        }

        /// <summary>
        /// Each tuple pairs an asset name with its own type, so mixed types can load in one call;
        /// priority defaults to 0.
        /// </summary>
        public UnityTask<LoadAssetTaskInfo[]> LoadAssets(IEnumerable<Tuple<string, Type>> tuples)
            => LoadAssets(tuples, 0);

        public UnityTask<LoadAssetTaskInfo[]> LoadAssets(IEnumerable<Tuple<string, Type>> tuples, int priority) {
            var cts = new CancellationTokenSource();
            var token = cts.Token;
            cts.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return UnityTask.Run<LoadAssetTaskInfo[]>(() => LoadAssetsCoroutine(tuples, priority), token);
        }

        /// <summary>
        /// Forwards with priority 0. The name says the assets are requested in sequence rather than
        /// together as LoadAssets does.
        /// </summary>
        public UnityTask<LoadAssetTaskInfo[]> LoadAssetsOneByOne(IEnumerable<string> assetNames, Type assetType)
            => LoadAssetsOneByOne(assetNames, assetType, 0);
        #endregion
    }
}
