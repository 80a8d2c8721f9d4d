/*
 * Turns Game Framework's callback- and event-driven loading into UnityTask values. Each public
 * entry point creates a cancellation source that fires after CANCEL_MILLISECONDS_DELAY and hands a
 * coroutine to UnityTask.Run together with that token. Each coroutine makes a task info through
 * its Create factory and passes it to the framework as the load's user data, so the completion
 * report can find its way back to it. The coroutine then waits until IsCompleted and yields the
 * info, or an array of infos, last. Batch variants start every load at once, while OneByOne
 * variants start each load only after the previous one has completed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GameFramework.DataTable;
using GameFramework.Event;
using GameFramework.ObjectPool;
using GameFramework.Resource;
using SyriLia.UnityTasks;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityGameFramework.Runtime;
using ConfigComponent = UnityGameFramework.Runtime.ConfigComponent;
using DataTableComponent = UnityGameFramework.Runtime.DataTableComponent;
using ResourceComponent = UnityGameFramework.Runtime.ResourceComponent;

namespace SolraDor
{
    public sealed partial class TaskSingleton : LazyMonoSingleton<TaskSingleton>
    {
        /// <summary>
        /// Loads assets of one shared type strictly in sequence. The result array follows the
        /// enumeration order of assetNames. The CancellationTokenSource is local and is never
        /// handed back, so the timer is the only thing that can cancel the task.
        /// </summary>
        public UnityTask<LoadAssetTaskInfo[]> LoadAssetsOneByOne(IEnumerable<string> assetNames, Type assetType,
            int priority)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;
            cancellationTokenSource.CancelAfter(CANCEL_MILLISECONDS_DELAY);

            // Passing a lambda means the coroutine is built inside Run rather than here. Its first
            // step, including the first LoadAsset call, therefore runs under UnityTask's control.
            return UnityTask.Run<LoadAssetTaskInfo[]>(() => LoadAssetsOneByOneCoroutine(assetNames, assetType, priority), cancellationToken);
        }

        /// <summary>
        /// Sequential load where every asset carries its own type. The priority defaults to 0.
        /// </summary>
        public UnityTask<LoadAssetTaskInfo[]> LoadAssetsOneByOne(IEnumerable<Tuple<string, Type>> tuples)
        {
            return LoadAssetsOneByOne(tuples, 0);
        }

        /// <summary>
        /// Same as the string overload, except that each tuple supplies its own asset type. Item1
        /// is the asset name and Item2 is the type.
        /// </summary>
        public UnityTask<LoadAssetTaskInfo[]> LoadAssetsOneByOne(IEnumerable<Tuple<string, Type>> tuples, int priority)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;
            cancellationTokenSource.CancelAfter(CANCEL_MILLISECONDS_DELAY);

            return UnityTask.Run<LoadAssetTaskInfo[]>(() => LoadAssetsOneByOneCoroutine(tuples, priority), cancellationToken);
        }

        /// <summary>
        /// Single-asset coroutine that also forwards the caller's progress and dependency callbacks
        /// to the resource component. The task info goes in the framework's userData slot, which is
        /// already used, so the caller's userData is kept on taskInfo.UserData instead.
        /// </summary>
        private IEnumerator LoadAssetCoroutine(string assetName, Type assetType, int priority, object userData,
            LoadAssetDependencyAssetCallback loadAssetDependencyAsset, LoadAssetUpdateCallback loadAssetUpdate)
        {
            var taskInfo = LoadAssetTaskInfo.Create();
            taskInfo.UserData = userData;

            // Success and failure are bound straight to the task info's own methods. Completion
            // therefore needs no event subscription, unlike the config path further down. The
            // update and dependency callbacks are passed through untouched and may be null.
            var callbacks = new LoadAssetCallbacks(taskInfo.OnSuccess, taskInfo.OnFailure, loadAssetUpdate,
                loadAssetDependencyAsset);
            _resourceComponent.LoadAsset(assetName, assetType, priority, callbacks, taskInfo);

            // WaitUntil polls the predicate once per frame. The coroutine advances past this line
            // only when the task info reports completion, or stops when the timeout cancels the
            // task.
            yield return new WaitUntil(() => taskInfo.IsCompleted);

            // The task info is the last value the coroutine yields, which matches the
            // LoadAssetTaskInfo type that the returned UnityTask carries.
            yield return taskInfo;
        }

        /// <summary>
        /// Parallel batch for one asset type. Every request is issued before any waiting begins,
        /// and the resource component orders them by priority.
        /// </summary>
        private IEnumerator LoadAssetsCoroutine(IEnumerable<string> assetNames, Type assetType, int priority)
        {
            // ToArray forces the Select to run once, right now. A lazy Select would run again on
            // every per-frame All check, issuing a fresh LoadAsset for each name every frame and
            // never seeing the earlier infos complete.
            var taskInfos = assetNames.Select(assetName =>
                               {
                                   var taskInfo = LoadAssetTaskInfo.Create();
                                   var callbacks = new LoadAssetCallbacks(taskInfo.OnSuccess, taskInfo.OnFailure);
                                   _resourceComponent.LoadAsset(assetName, assetType, priority, callbacks, taskInfo);
                                   return taskInfo;
                               })
                              .ToArray();

            // All is true on an empty array. An empty assetNames therefore finishes on the first
            // check and yields an empty array.
            yield return new WaitUntil(() => taskInfos.All(taskInfo => taskInfo.IsCompleted));

            yield return taskInfos;
        }

        /// <summary>
        /// Parallel batch in which each tuple names its own type: Item1 is the asset name and Item2
        /// is the Type. This overload has no public wrapper among the methods above.
        /// </summary>
        private IEnumerator LoadAssetsCoroutine(IEnumerable<Tuple<string, Type>> tuples, int priority)
        {
            // Evaluated eagerly by ToArray for the same reason as the string overload: each
            // LoadAsset is issued exactly once.
            var taskInfos = tuples.Select(tuple =>
                                  {
                                      var (assetName, assetType) = tuple;
                                      var taskInfo = LoadAssetTaskInfo.Create();
                                      var callbacks = new LoadAssetCallbacks(taskInfo.OnSuccess, taskInfo.OnFailure);
                                      _resourceComponent.LoadAsset(assetName, assetType, priority, callbacks, taskInfo);
                                      return taskInfo;
                                  })
                                  .ToArray();

            // Waits for the slowest request. With three tuples whose loads finish in frames 2, 5
            // and 3, this line releases on frame 5.
            yield return new WaitUntil(() => taskInfos.All(taskInfo => taskInfo.IsCompleted));

            yield return taskInfos;
        }

        /// <summary>
        /// Sequential variant. The next name is not read from assetNames until the previous load
        /// has completed, so a lazily produced sequence is pulled one item at a time.
        /// </summary>
        private IEnumerator LoadAssetsOneByOneCoroutine(IEnumerable<string> assetNames, Type assetType, int priority)
        {
            var taskInfos = new List<LoadAssetTaskInfo>();

            foreach (var assetName in assetNames)
            {
                // taskInfo is declared inside the loop body, so each WaitUntil lambda captures its
                // own info rather than a shared variable.
                var taskInfo = LoadAssetTaskInfo.Create();
                var callbacks = new LoadAssetCallbacks(taskInfo.OnSuccess, taskInfo.OnFailure);
                _resourceComponent.LoadAsset(assetName, assetType, priority, callbacks, taskInfo);
                taskInfos.Add(taskInfo);

                // This is the step that makes the loads sequential. Remove it and every request
                // would be issued in the same frame, while the array below would hold infos that
                // might still be incomplete.
                yield return new WaitUntil(() => taskInfo.IsCompleted);
            }

            // The list grows in input order, so index i of the result corresponds to the i-th
            // input item.
            yield return taskInfos.ToArray();
        }

        /// <summary>
        /// Sequential variant with a type per asset. It behaves exactly like the string overload
        /// apart from the per-item Type.
        /// </summary>
        private IEnumerator LoadAssetsOneByOneCoroutine(IEnumerable<Tuple<string, Type>> tuples, int priority)
        {
            var taskInfos = new List<LoadAssetTaskInfo>();

            foreach (var tuple in tuples)
            {
                // Tuple deconstruction: Item1 goes to assetName and Item2 to assetType.
                var (assetName, assetType) = tuple;

                var taskInfo = LoadAssetTaskInfo.Create();
                var callbacks = new LoadAssetCallbacks(taskInfo.OnSuccess, taskInfo.OnFailure);
                _resourceComponent.LoadAsset(assetName, assetType, priority, callbacks, taskInfo);
                taskInfos.Add(taskInfo);

                yield return new WaitUntil(() => taskInfo.IsCompleted);
            }

            yield return taskInfos.ToArray();
        }

        /// <summary>
        /// The LoadConfig overloads all funnel into the five-argument form. Any argument they omit
        /// becomes priority 0, null userData or a null callback.
        /// </summary>
        public UnityTask<LoadConfigTaskInfo> LoadConfig(string configAssetName)
        {
            return LoadConfig(configAssetName, 0, null, null, null);
        }

        /// <summary>
        /// The callback parameters have distinct delegate types, so a lambda's parameter type
        /// decides whether it binds to onDependency or onUpdate.
        /// </summary>
        public UnityTask<LoadConfigTaskInfo> LoadConfig(string configAssetName,
            Action<LoadConfigDependencyAssetEventArgs>? onDependency)
        {
            return LoadConfig(configAssetName, 0, null, onDependency, null);
        }

        public UnityTask<LoadConfigTaskInfo> LoadConfig(string configAssetName,
            Action<LoadConfigUpdateEventArgs>? onUpdate)
        {
            return LoadConfig(configAssetName, 0, null, null, onUpdate);
        }

        public UnityTask<LoadConfigTaskInfo> LoadConfig(string configAssetName,
            Action<LoadConfigDependencyAssetEventArgs>? onDependency, Action<LoadConfigUpdateEventArgs>? onUpdate)
        {
            return LoadConfig(configAssetName, 0, null, onDependency, onUpdate);
        }

        public UnityTask<LoadConfigTaskInfo> LoadConfig(string configAssetName, int priority)
        {
            return LoadConfig(configAssetName, priority, null, null, null);
        }

        public UnityTask<LoadConfigTaskInfo> LoadConfig(string configAssetName, int priority,
            Action<LoadConfigDependencyAssetEventArgs>? onDependency)
        {
            return LoadConfig(configAssetName, priority, null, onDependency, null);
        }

        public UnityTask<LoadConfigTaskInfo> LoadConfig(string configAssetName, int priority,
            Action<LoadConfigUpdateEventArgs>? onUpdate)
        {
            return LoadConfig(configAssetName, priority, null, null, onUpdate);
        }

        public UnityTask<LoadConfigTaskInfo> LoadConfig(string configAssetName, int priority,
            Action<LoadConfigDependencyAssetEventArgs>? onDependency, Action<LoadConfigUpdateEventArgs>? onUpdate)
        {
            return LoadConfig(configAssetName, priority, null, onDependency, onUpdate);
        }

        /// <summary>
        /// The userData overloads accept any object. It comes back on the resulting
        /// LoadConfigTaskInfo.UserData, not on the framework's event arguments.
        /// </summary>
        public UnityTask<LoadConfigTaskInfo> LoadConfig(string configAssetName, object? userData)
        {
            return LoadConfig(configAssetName, 0, userData, null, null);
        }

        public UnityTask<LoadConfigTaskInfo> LoadConfig(string configAssetName, object? userData,
            Action<LoadConfigDependencyAssetEventArgs>? onDependency)
        {
            return LoadConfig(configAssetName, 0, userData, onDependency, null);
        }

        public UnityTask<LoadConfigTaskInfo> LoadConfig(string configAssetName, object? userData,
            Action<LoadConfigUpdateEventArgs>? onUpdate)
        {
            return LoadConfig(configAssetName, 0, userData, null, onUpdate);
        }

        public UnityTask<LoadConfigTaskInfo> LoadConfig(string configAssetName, object? userData,
            Action<LoadConfigDependencyAssetEventArgs>? onDependency, Action<LoadConfigUpdateEventArgs>? onUpdate)
        {
            return LoadConfig(configAssetName, 0, userData, onDependency, onUpdate);
        }

        public UnityTask<LoadConfigTaskInfo> LoadConfig(string configAssetName, int priority, object? userData)
        {
            return LoadConfig(configAssetName, priority, userData, null, null);
        }

        public UnityTask<LoadConfigTaskInfo> LoadConfig(string configAssetName, int priority, object? userData,
            Action<LoadConfigDependencyAssetEventArgs>? onDependency)
        {
            return LoadConfig(configAssetName, priority, userData, onDependency, null);
        }

        public UnityTask<LoadConfigTaskInfo> LoadConfig(string configAssetName, int priority, object? userData,
            Action<LoadConfigUpdateEventArgs>? onUpdate)
        {
            return LoadConfig(configAssetName, priority, userData, null, onUpdate);
        }

        /// <summary>
        /// The only LoadConfig overload that starts work. It attaches the timeout and schedules
        /// LoadConfigCoroutine.
        /// </summary>
        public UnityTask<LoadConfigTaskInfo> LoadConfig(string configAssetName, int priority, object? userData,
            Action<LoadConfigDependencyAssetEventArgs>? onDependency, Action<LoadConfigUpdateEventArgs>? onUpdate)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;
            cancellationTokenSource.CancelAfter(CANCEL_MILLISECONDS_DELAY);

            return UnityTask.Run<LoadConfigTaskInfo>(
                () => LoadConfigCoroutine(configAssetName, priority, userData, onDependency, onUpdate),
                cancellationToken);
        }

        /// <summary>
        /// Parallel config batch with one shared priority. Unlike the single read, entries get
        /// neither callbacks nor caller userData.
        /// </summary>
        public UnityTask<LoadConfigTaskInfo[]> LoadConfigs(IEnumerable<string> configAssetNames, int priority)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;
            cancellationTokenSource.CancelAfter(CANCEL_MILLISECONDS_DELAY);

            return UnityTask.Run<LoadConfigTaskInfo[]>(() => LoadConfigsCoroutine(configAssetNames, priority), cancellationToken);
        }

        /// <summary>
        /// The config component reports progress and outcome through events rather than per-call
        /// callbacks. The task info therefore stores the caller's delegates, and the static
        /// handlers below invoke them once they find the info in the event's UserData.
        /// </summary>
        private IEnumerator LoadConfigCoroutine(string configAssetName, int priority, object? userData,
            Action<LoadConfigDependencyAssetEventArgs>? onDependency, Action<LoadConfigUpdateEventArgs>? onUpdate)
        {
            var taskInfo = LoadConfigTaskInfo.Create();
            // The null checks keep the info's events unsubscribed when no callback is given.
            // OnDependency and OnUpdate are raised with ?.Invoke, so an empty event is skipped
            // rather than called.
            if (onDependency != null)
            {
                taskInfo.OnDependency += onDependency;
            }

            if (onUpdate != null)
            {
                taskInfo.OnUpdate += onUpdate;
            }

            taskInfo.UserData = userData;
            // The task info is the userData argument. This is how OnLoadConfigSuccess and
            // OnLoadConfigFailure recognise which pending read an event belongs to.
            _configComponent.ReadData(configAssetName, priority, taskInfo);

            // This depends on a success or failure event reaching the handlers below and
            // completing the info. If neither arrives, the coroutine waits here until the timeout
            // cancels it.
            yield return new WaitUntil(() => taskInfo.IsCompleted);

            yield return taskInfo;
        }

        private IEnumerator LoadConfigsCoroutine(IEnumerable<string> configAssetNames, int priority)
        {
            // Each info is created and its read issued exactly once, because ToArray materialises
            // the Select before the wait begins.
            var taskInfos = configAssetNames.Select(configAssetName =>
                                            {
                                                var taskInfo = LoadConfigTaskInfo.Create();
                                                _configComponent.ReadData(configAssetName, priority, taskInfo);
                                                return taskInfo;
                                            })
                                            .ToArray();

            // An empty configAssetNames passes immediately and yields an empty array.
            yield return new WaitUntil(() => taskInfos.All(taskInfo => taskInfo.IsCompleted));

            yield return taskInfos;
        }

        /// <summary>
        /// The handlers are static and shared by every pending read. They act only on the matching
        /// event type and only when UserData is a LoadConfigTaskInfo, so config events raised for
        /// reads started elsewhere pass through with no effect.
        /// </summary>
        private static void OnLoadConfigDependency(object sender, GameEventArgs e)
        {
            if (e is LoadConfigDependencyAssetEventArgs eventArgs)
            {
                if (eventArgs.UserData is LoadConfigTaskInfo taskInfo)
                {
                    // The null-conditional is needed because OnDependency has subscribers only
                    // when the caller supplied a dependency callback.
                    taskInfo.OnDependency?.Invoke(eventArgs);
                }
            }
        }

        /// <summary>
        /// Hands the success arguments to the task info. Its OnSuccess is expected to set
        /// IsCompleted and so release the waiting coroutine.
        /// </summary>
        private static void OnLoadConfigSuccess(object sender, GameEventArgs e)
        {
            if (e is LoadConfigSuccessEventArgs eventArgs)
            {
                if (eventArgs.UserData is LoadConfigTaskInfo taskInfo)
                {
                    // OnSuccess is a method, not an optional event, so it is called without a null
                    // check.
                    taskInfo.OnSuccess(eventArgs);
                }
            }
        }

        /// <summary>
        /// Failure is routed to the task info in the same way. The batch and single waits both
        /// release on completion, whatever the outcome.
        /// </summary>
        private static void OnLoadConfigFailure(object sender, GameEventArgs e)
        {
            if (e is LoadConfigFailureEventArgs eventArgs)
            {
                if (eventArgs.UserData is LoadConfigTaskInfo taskInfo)
                {
                    taskInfo.OnFailure(eventArgs);
                }
            }
        }

        /// <summary>
        /// Progress events are forwarded only when the caller supplied onUpdate.
        /// </summary>
        private static void OnLoadConfigUpdate(object sender, GameEventArgs e)
        {
            if (e is LoadConfigUpdateEventArgs eventArgs)
            {
                if (eventArgs.UserData is LoadConfigTaskInfo taskInfo)
                {
                    taskInfo.OnUpdate?.Invoke(eventArgs);
                }
            }
        }

        /// <summary>
        /// The LoadDataTable overloads mirror the config ones, with dataTableName and
        /// dataTableAssetName in place of the config asset name. Any omitted argument defaults to
        /// priority 0, null userData or a null callback.
        /// </summary>
        public UnityTask<LoadDataTableTaskInfo> LoadDataTable(string dataTableName, string dataTableAssetName)
        {
            return LoadDataTable(dataTableName, dataTableAssetName, 0, null, null, null);
        }

        public UnityTask<LoadDataTableTaskInfo> LoadDataTable(string dataTableName, string dataTableAssetName,
            Action<LoadDataTableDependencyAssetEventArgs>? onDependency)
        {
            return LoadDataTable(dataTableName, dataTableAssetName, 0, null, onDependency, null);
        }

        public UnityTask<LoadDataTableTaskInfo> LoadDataTable(string dataTableName, string dataTableAssetName,
            Action<LoadDataTableUpdateEventArgs>? onUpdate)
        {
            return LoadDataTable(dataTableName, dataTableAssetName, 0, null, null, onUpdate);
        }

        public UnityTask<LoadDataTableTaskInfo> LoadDataTable(string dataTableName, string dataTableAssetName,
            Action<LoadDataTableDependencyAssetEventArgs>? onDependency, Action<LoadDataTableUpdateEventArgs>? onUpdate)
        {
            return LoadDataTable(dataTableName, dataTableAssetName, 0, null, onDependency, onUpdate);
        }

        public UnityTask<LoadDataTableTaskInfo> LoadDataTable(string dataTableName, string dataTableAssetName,
            object? userData)
        {
            return LoadDataTable(dataTableName, dataTableAssetName, 0, userData, null, null);
        }

        /// <summary>
        /// In the userData forms the callback order is free: one overload takes onUpdate and
        /// another takes onDependency, and the delegate type picks between them.
        /// </summary>
        public UnityTask<LoadDataTableTaskInfo> LoadDataTable(string dataTableName, string dataTableAssetName,
            object? userData, Action<LoadDataTableUpdateEventArgs>? onUpdate)
        {
            return LoadDataTable(dataTableName, dataTableAssetName, 0, userData, null, onUpdate);
        }

        public UnityTask<LoadDataTableTaskInfo> LoadDataTable(string dataTableName, string dataTableAssetName,
            object? userData, Action<LoadDataTableDependencyAssetEventArgs>? onDependency)
        {
            return LoadDataTable(dataTableName, dataTableAssetName, 0, userData, onDependency, null);
        }

        public UnityTask<LoadDataTableTaskInfo> LoadDataTable(string dataTableName, string dataTableAssetName,
            object? userData, Action<LoadDataTableDependencyAssetEventArgs>? onDependency,
            Action<LoadDataTableUpdateEventArgs>? onUpdate)
        {
            return LoadDataTable(dataTableName, dataTableAssetName, 0, userData, onDependency, onUpdate);
        }

        public UnityTask<LoadDataTableTaskInfo> LoadDataTable(string dataTableName, string dataTableAssetName,
            int priority)
        {
            return LoadDataTable(dataTableName, dataTableAssetName, priority, null, null, null);
        }

        public UnityTask<LoadDataTableTaskInfo> LoadDataTable(string dataTableName, string dataTableAssetName,
            int priority, Action<LoadDataTableDependencyAssetEventArgs>? onDependency)
        {
            return LoadDataTable(dataTableName, dataTableAssetName, priority, null, onDependency, null);
        }

        public UnityTask<LoadDataTableTaskInfo> LoadDataTable(string dataTableName, string dataTableAssetName,
            int priority, Action<LoadDataTableUpdateEventArgs>? onUpdate)
        {
            return LoadDataTable(dataTableName, dataTableAssetName, priority, null, null, onUpdate);
        }

        public UnityTask<LoadDataTableTaskInfo> LoadDataTable(string dataTableName, string dataTableAssetName,
            int priority, Action<LoadDataTableDependencyAssetEventArgs>? onDependency,
            Action<LoadDataTableUpdateEventArgs>? onUpdate)
        {
            return LoadDataTable(dataTableName, dataTableAssetName, priority, null, onDependency, onUpdate);
        }

        public UnityTask<LoadDataTableTaskInfo> LoadDataTable(string dataTableName, string dataTableAssetName,
            int priority, object? userData)
        {
            return LoadDataTable(dataTableName, dataTableAssetName, priority, userData, null, null);
        }

        public UnityTask<LoadDataTableTaskInfo> LoadDataTable(string dataTableName, string dataTableAssetName,
            int priority, object? userData, Action<LoadDataTableDependencyAssetEventArgs>? onDependency)
        {
            return LoadDataTable(dataTableName, dataTableAssetName, priority, userData, onDependency, null);
        }

        public UnityTask<LoadDataTableTaskInfo> LoadDataTable(string dataTableName, string dataTableAssetName,
            int priority, object? userData, Action<LoadDataTableUpdateEventArgs>? onUpdate)
        {
            return LoadDataTable(dataTableName, dataTableAssetName, priority, userData, null, onUpdate);
        }

        /// <summary>
        /// The only LoadDataTable overload that starts work. It creates the timeout source and
        /// schedules LoadDataTableCoroutine.
        /// </summary>
        public UnityTask<LoadDataTableTaskInfo> LoadDataTable(string dataTableName, string dataTableAssetName,
            int priority, object? userData, Action<LoadDataTableDependencyAssetEventArgs>? onDependency,
            Action<LoadDataTableUpdateEventArgs>? onUpdate)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;
            cancellationTokenSource.CancelAfter(CANCEL_MILLISECONDS_DELAY);

            return UnityTask.Run<LoadDataTableTaskInfo>(
                () => LoadDataTableCoroutine(dataTableName, dataTableAssetName, priority, userData, onDependency,
                    onUpdate), cancellationToken);
        }

        /// <summary>
        /// Parallel table batch. Item1 is the data table name and Item2 is its asset name, and
        /// every entry shares one priority.
        /// </summary>
        public UnityTask<LoadDataTableTaskInfo[]> LoadDataTables(IEnumerable<Tuple<string, string>> tuples,
            int priority)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;
            cancellationTokenSource.CancelAfter(CANCEL_MILLISECONDS_DELAY);

            return UnityTask.Run<LoadDataTableTaskInfo[]>(() => LoadDataTablesCoroutine(tuples, priority), cancellationToken);
        }

        /// <summary>
        /// In this batch form each tuple carries its own optional priority (Item3) and userData
        /// (Item4), next to the name (Item1) and asset name (Item2). The overload that takes these
        /// four-part tuples does the per-entry work.
        /// </summary>
        public UnityTask<LoadDataTableTaskInfo[]> LoadDataTables(
            IEnumerable<Tuple<string, string, int?, object?>> tuples)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var cancellationToken = cancellationTokenSource.Token;
            cancellationTokenSource.CancelAfter(CANCEL_MILLISECONDS_DELAY);

            return UnityTask.Run<LoadDataTableTaskInfo[]>(() => LoadDataTablesCoroutine(tuples), cancellationToken);
        }

        /// <summary>
        /// Same shape as LoadConfigCoroutine. The caller's delegates and userData are stored on the
        /// task info, and the info itself is what travels through the data table component as user
        /// data.
        /// </summary>
        private IEnumerator LoadDataTableCoroutine(string dataTableName, string dataTableAssetName, int priority,
            object? userData, Action<LoadDataTableDependencyAssetEventArgs>? onDependency,
            Action<LoadDataTableUpdateEventArgs>? onUpdate)
        {
            var taskInfo = LoadDataTableTaskInfo.Create();
            if (onDependency != null)
            {
                taskInfo.OnDependency += onDependency;
            }

            if (onUpdate != null)
            {
                taskInfo.OnUpdate += onUpdate;
            }

            taskInfo.UserData = userData;
            // The task info is passed as the userData argument, so whatever reports completion can
            // identify it by that value.
            _dataTableComponent.LoadDataTable(dataTableName, dataTableAssetName, priority, taskInfo);

            // Released once the info's IsCompleted becomes true, or ended by the timeout
            // cancelling the task.
            yield return new WaitUntil(() => taskInfo.IsCompleted);

            yield return taskInfo;
        }

        /// <summary>
        /// Parallel table batch without callbacks or caller userData. Every request is issued
        /// before the wait begins.
        /// </summary>
        private IEnumerator LoadDataTablesCoroutine(IEnumerable<Tuple<string, string>> tuples, int priority)
        {
            var taskInfos = tuples.Select(tuple =>
                                  {
                                      var (dataTableName, dataTableAssetName) = tuple;
                                      var taskInfo = LoadDataTableTaskInfo.Create();
                                      // Called once per tuple during ToArray. Deferring it would
                                      // re-issue every LoadDataTable call on each per-frame All
                                      // check.
                                      _dataTableComponent.LoadDataTable(dataTableName, dataTableAssetName, priority,
                                          taskInfo);
                                      return taskInfo;
                                  })
                                  .ToArray();

            // An empty tuple sequence yields an empty array on the first check.
            yield return new WaitUntil(() => taskInfos.All(taskInfo => taskInfo.IsCompleted));

            // taskInfos is already an array, so ToArray yields a copy of it in input order.
            yield return taskInfos.ToArray();
        }
    }
}
