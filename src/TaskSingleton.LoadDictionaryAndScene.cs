/*
 * Wraps engine framework loads in awaitable UnityTasks. The public overloads fill in defaults and
 * funnel into one full overload per kind. That overload creates a token that cancels after a fixed
 * delay and runs an iterator coroutine through UnityTask.Run. The coroutine creates a task info,
 * attaches callbacks and user data, and passes the info to the framework component as the load's
 * user data. It then polls IsCompleted with WaitUntil and yields the info last. Static event
 * handlers recover the info by casting the event's UserData and relay dependency, update, success
 * and failure to it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GameFramework;
using GameFramework.Event;
using SyriLia.UnityTasks;
using UnityEngine;
using UnityGameFramework.Runtime;
namespace SolraDor
{
    public sealed partial class TaskSingleton : LazyMonoSingleton<TaskSingleton>
    {
        /// <summary>
        /// Batch form for data tables. Each tuple is deconstructed as asset name, table name,
        /// optional priority and user data. A fresh task info goes to the framework as the load's
        /// user data, so the handlers below can route results back to it. Unlike the single
        /// dictionary and scene coroutines, no dependency or update callbacks are attached here.
        /// </summary>
        IEnumerator LoadDataTablesCoroutine(IEnumerable<Tuple<string, string, int?, object>> tuples)
        {
            // ToArray forces every load to start now, before the wait. A lazy Select would be
            // re-enumerated by each WaitUntil check and start a new set of loads on every frame.
            var taskInfos = tuples.Select(tuple =>
            {
                var (dataTableAssetName, dataTableName, priority, userData) = tuple;
                var taskInfo = LoadDataTableTaskInfo.Create();
                taskInfo.UserData = userData;
                // A null priority falls back to 0, so the tuple ("t", "T", null, u) loads at
                // priority 0 with u as its user data.
                _dataTableComponent.LoadDataTable(dataTableAssetName, dataTableName, priority ?? 0,
                    taskInfo);
                return taskInfo;
            }).ToArray();
            // WaitUntil re-checks once per frame until every info reports completion. For an empty
            // input, All is true at once, so the coroutine moves on to yield an empty array at the
            // first check.
            yield return new WaitUntil(() => taskInfos.All((taskInfo) => taskInfo.IsCompleted));
            // ToArray hands back a new array holding the same task info objects that the handlers
            // update.
            yield return taskInfos.ToArray();
        }
        /// <summary>
        /// Relay for dependency-asset events. An event of another type, or one whose user data is
        /// not a data-table task info, is ignored. This lets the handler sit on a shared event
        /// stream without touching unrelated loads.
        /// </summary>
        static void OnLoadDataTableDependency(object sender, GameEventArgs e)
        {
            var ne = e as LoadDataTableDependencyAssetEventArgs;
            if (ne == null)
            {
                return;
            }

            if (ne.UserData is not LoadDataTableTaskInfo taskInfo)
            {
                return;
            }

            // Dependency and update callbacks are optional and null-checked, whereas OnSuccess and
            // OnFailure in the handlers below are called directly.
            taskInfo.OnDependency?.Invoke(ne);
        }
        /// <summary>
        /// The task info reached here is the same object that a coroutine above is polling with
        /// WaitUntil. Routing success to it ties the framework event back to that waiting
        /// coroutine.
        /// </summary>
        static void OnLoadDataTableSuccess(object sender, GameEventArgs e)
        {
            var ne = e as LoadDataTableSuccessEventArgs;
            if (ne == null)
            {
                return;
            }

            if (ne.UserData is not LoadDataTableTaskInfo taskInfo)
            {
                return;
            }

            taskInfo.OnSuccess(ne);
        }
        /// <summary>
        /// Uses the same two-step filter as the success handler. The failure args are passed to the
        /// task info instead of anything being raised here.
        /// </summary>
        static void OnLoadDataTableFailure(object sender, GameEventArgs e)
        {
            var ne = e as LoadDataTableFailureEventArgs;
            if (ne == null)
            {
                return;
            }

            if (ne.UserData is not LoadDataTableTaskInfo taskInfo)
            {
                return;
            }

            taskInfo.OnFailure(ne);
        }
        /// <summary>
        /// Progress events repeat during a load. They reach only the info whose user data they
        /// carry, and nothing happens when no update callback is attached.
        /// </summary>
        static void OnLoadDataTableUpdate(object sender, GameEventArgs e)
        {
            var ne = e as LoadDataTableUpdateEventArgs;
            if (ne == null)
            {
                return;
            }

            if (ne.UserData is not LoadDataTableTaskInfo taskInfo)
            {
                return;
            }

            taskInfo.OnUpdate?.Invoke(ne);
        }
        #region LocalizationExt

        /// <summary>
        /// Shortest dictionary overload: priority 0, no user data and no callbacks. Every
        /// LoadDictionary overload only fills defaults and ends in the five-argument version, which
        /// builds the cancellable task.
        /// </summary>
        public UnityTask<LoadDictionaryTaskInfo> LoadDictionary(string dictionaryAssetName)
        {
            return LoadDictionary(dictionaryAssetName, 0, null, null, null);
        }

        public UnityTask<LoadDictionaryTaskInfo> LoadDictionary(string dictionaryAssetName,
            Action<LoadDictionaryDependencyAssetEventArgs> onDependency)
        {
            // With four arguments, the null fills the user-data slot and onDependency selects the
            // overload that takes a dependency callback, so the update callback stays null.
            return LoadDictionary(dictionaryAssetName, 0, null, onDependency);
        }

        public UnityTask<LoadDictionaryTaskInfo> LoadDictionary(string dictionaryAssetName,
            Action<LoadDictionaryUpdateEventArgs> onUpdate)
        {
            return LoadDictionary(dictionaryAssetName, 0, null, null, onUpdate);
        }

        public UnityTask<LoadDictionaryTaskInfo> LoadDictionary(string dictionaryAssetName,
            Action<LoadDictionaryDependencyAssetEventArgs> onDependency,
            Action<LoadDictionaryUpdateEventArgs> onUpdate)
        {
            return LoadDictionary(dictionaryAssetName, 0, null, onDependency, onUpdate);
        }

        /// <summary>
        /// User data set here is stored on the task info and replaces it as the framework's user
        /// data only inside the coroutine. The handlers therefore still see a task info, and the
        /// caller's object lives in taskInfo.UserData.
        /// </summary>
        public UnityTask<LoadDictionaryTaskInfo> LoadDictionary(string dictionaryAssetName, object userData)
        {
            return LoadDictionary(dictionaryAssetName, 0, userData, null, null);
        }

        public UnityTask<LoadDictionaryTaskInfo> LoadDictionary(string dictionaryAssetName, object userData,
            Action<LoadDictionaryDependencyAssetEventArgs> onDependency)
        {
            return LoadDictionary(dictionaryAssetName, 0, userData, onDependency);
        }

        public UnityTask<LoadDictionaryTaskInfo> LoadDictionary(string dictionaryAssetName, object userData,
            Action<LoadDictionaryUpdateEventArgs> onUpdate)
        {
            return LoadDictionary(dictionaryAssetName, 0, userData, null, onUpdate);
        }

        public UnityTask<LoadDictionaryTaskInfo> LoadDictionary(string dictionaryAssetName, object userData,
            Action<LoadDictionaryDependencyAssetEventArgs> onDependency,
            Action<LoadDictionaryUpdateEventArgs> onUpdate)
        {
            return LoadDictionary(dictionaryAssetName, 0, userData, onDependency, onUpdate);
        }

        public UnityTask<LoadDictionaryTaskInfo> LoadDictionary(string dictionaryAssetName, int priority)
        {
            // Both nulls leave the user data and both callbacks unset; only the priority differs
            // from the shortest overload.
            return LoadDictionary(dictionaryAssetName, priority, null, null);
        }

        public UnityTask<LoadDictionaryTaskInfo> LoadDictionary(string dictionaryAssetName, int priority,
            Action<LoadDictionaryDependencyAssetEventArgs> onDependency)
        {
            return LoadDictionary(dictionaryAssetName, priority, null, onDependency);
        }

        public UnityTask<LoadDictionaryTaskInfo> LoadDictionary(string dictionaryAssetName, int priority,
            Action<LoadDictionaryUpdateEventArgs> onUpdate)
        {
            return LoadDictionary(dictionaryAssetName, priority, null, null, onUpdate);
        }

        public UnityTask<LoadDictionaryTaskInfo> LoadDictionary(string dictionaryAssetName, int priority,
            Action<LoadDictionaryDependencyAssetEventArgs> onDependency,
            Action<LoadDictionaryUpdateEventArgs> onUpdate)
        {
            return LoadDictionary(dictionaryAssetName, priority, null, onDependency, onUpdate);
        }

        public UnityTask<LoadDictionaryTaskInfo> LoadDictionary(string dictionaryAssetName, int priority,
            object userData)
        {
            return LoadDictionary(dictionaryAssetName, priority, userData, null, null);
        }

        public UnityTask<LoadDictionaryTaskInfo> LoadDictionary(string dictionaryAssetName, int priority,
            object userData, Action<LoadDictionaryDependencyAssetEventArgs> onDependency)
        {
            return LoadDictionary(dictionaryAssetName, priority, userData, onDependency, null);
        }

        public UnityTask<LoadDictionaryTaskInfo> LoadDictionary(string dictionaryAssetName, int priority,
            object userData, Action<LoadDictionaryUpdateEventArgs> onUpdate)
        {
            return LoadDictionary(dictionaryAssetName, priority, userData, null, onUpdate);
        }

        /// <summary>
        /// Full overload. A new token source is made per call, and CancelAfter starts counting
        /// immediately, so the delay covers both queueing and loading. When it elapses, the token
        /// given to Run is cancelled whether or not the framework has finished reading.
        /// </summary>
        public UnityTask<LoadDictionaryTaskInfo> LoadDictionary(string dictionaryAssetName, int priority,
            object userData,
            Action<LoadDictionaryDependencyAssetEventArgs> onDependency, Action<LoadDictionaryUpdateEventArgs> onUpdate)
        {
            var source = new CancellationTokenSource();
            var token = source.Token;
            source.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            // LoadDictionaryCoroutine is an iterator, so ReadData is not called until its
            // enumerator is first advanced by whatever Run does with it.
            return global::SyriLia.UnityTasks.UnityTask.Run<LoadDictionaryTaskInfo>(() =>
                LoadDictionaryCoroutine(dictionaryAssetName, priority, userData, onDependency, onUpdate), token);
        }

        /// <summary>
        /// Every dictionary in the batch shares one priority and gets no user data or callbacks.
        /// One timeout covers the whole batch, not one per dictionary.
        /// </summary>
        public UnityTask<LoadDictionaryTaskInfo[]> LoadDictionaries(
            IEnumerable<string> dictionaryAssetNames, int priority)
        {
            var source = new CancellationTokenSource();
            var token = source.Token;
            source.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return global::SyriLia.UnityTasks.UnityTask.Run<LoadDictionaryTaskInfo[]>(() =>
                LoadDictionariesCoroutine(dictionaryAssetNames, priority), token);
        }

        /// <summary>
        /// Priority and user data come per item from each tuple, with a null priority becoming 0.
        /// </summary>
        public UnityTask<LoadDictionaryTaskInfo[]> LoadDictionaries(
            IEnumerable<Tuple<string, int?, object>> tuples)
        {
            var source = new CancellationTokenSource();
            var token = source.Token;
            source.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return global::SyriLia.UnityTasks.UnityTask.Run<LoadDictionaryTaskInfo[]>(() =>
                LoadDictionariesCoroutine(tuples), token);
        }
        /// <summary>
        /// Callbacks and user data are set on the task info before ReadData, so no event for this
        /// read can reach the info before its handlers are attached.
        /// </summary>
        IEnumerator LoadDictionaryCoroutine(string dictionaryAssetName, int priority, object userData,
            Action<LoadDictionaryDependencyAssetEventArgs> onDependency, Action<LoadDictionaryUpdateEventArgs> onUpdate)
        {
            var taskInfo = LoadDictionaryTaskInfo.Create();
            if (onDependency != null)
            {
                taskInfo.OnDependency += onDependency;
            }

            if (onUpdate != null)
            {
                taskInfo.OnUpdate += onUpdate;
            }

            taskInfo.UserData = userData;
            // The task info is the user data handed to the localization component. The dictionary
            // event handlers cast it back from the event to find this request.
            _localizationComponent.ReadData(dictionaryAssetName, priority, taskInfo);
            // Waits frame by frame for completion, then yields the task info itself as the final
            // value.
            yield return new WaitUntil(() => taskInfo.IsCompleted);
            yield return taskInfo;
        }

        /// <summary>
        /// Has the same shape as the data-table batch: every read starts during ToArray, then one
        /// WaitUntil covers all of them. An empty name list finishes on the first check with an
        /// empty array.
        /// </summary>
        IEnumerator LoadDictionariesCoroutine(IEnumerable<string> dictionaryAssetNames, int priority)
        {
            var taskInfos = dictionaryAssetNames.Select((dictionaryAssetName) =>
            {
                var taskInfo = LoadDictionaryTaskInfo.Create();
                _localizationComponent.ReadData(dictionaryAssetName, priority, taskInfo);
                return taskInfo;
            }).ToArray();
            yield return new WaitUntil(() => taskInfos.All((taskInfo) => taskInfo.IsCompleted));
            yield return taskInfos;
        }
        /// <summary>
        /// Tuple form of the dictionary batch. Each item carries its own asset name, optional
        /// priority and user data, but no callbacks.
        /// </summary>
        IEnumerator LoadDictionariesCoroutine(
            IEnumerable<Tuple<string, int?, object>> tuples)
        {
            var taskInfos = tuples.Select(tuple =>
            {
                var (dictionaryAssetName, priority, userData) = tuple;
                var taskInfo = LoadDictionaryTaskInfo.Create();
                taskInfo.UserData = userData;
                _localizationComponent.ReadData(dictionaryAssetName, priority ?? 0, taskInfo);
                return taskInfo;
            }).ToArray();
            yield return new WaitUntil(() => taskInfos.All((taskInfo) => taskInfo.IsCompleted));
            yield return taskInfos;
        }
        /// <summary>
        /// Dictionary counterpart of the data-table dependency handler. It acts only when the
        /// event's user data is a LoadDictionaryTaskInfo.
        /// </summary>
        static void OnLoadDictionaryDependency(object sender, GameEventArgs e)
        {
            var ne = e as LoadDictionaryDependencyAssetEventArgs;
            if (ne == null)
            {
                return;
            }

            if (ne.UserData is not LoadDictionaryTaskInfo taskInfo)
            {
                return;
            }

            taskInfo.OnDependency?.Invoke(ne);
        }
        /// <summary>
        /// Forwards success to the dictionary task info that a coroutine is waiting on; other
        /// events are ignored.
        /// </summary>
        static void OnLoadDictionarySuccess(object sender, GameEventArgs e)
        {
            var ne = e as LoadDictionarySuccessEventArgs;
            if (ne == null)
            {
                return;
            }

            if (ne.UserData is not LoadDictionaryTaskInfo taskInfo)
            {
                return;
            }

            taskInfo.OnSuccess(ne);
        }
        /// <summary>
        /// Forwards failure args to the matching dictionary task info; events with foreign user
        /// data are dropped.
        /// </summary>
        static void OnLoadDictionaryFailure(object sender, GameEventArgs e)
        {
            var ne = e as LoadDictionaryFailureEventArgs;
            if (ne == null)
            {
                return;
            }

            if (ne.UserData is not LoadDictionaryTaskInfo taskInfo)
            {
                return;
            }

            taskInfo.OnFailure(ne);
        }
        /// <summary>
        /// Relays read progress only when an update callback was attached in
        /// LoadDictionaryCoroutine.
        /// </summary>
        static void OnLoadDictionaryUpdate(object sender, GameEventArgs e)
        {
            var ne = e as LoadDictionaryUpdateEventArgs;
            if (ne == null)
            {
                return;
            }

            if (ne.UserData is not LoadDictionaryTaskInfo taskInfo)
            {
                return;
            }

            taskInfo.OnUpdate?.Invoke(ne);
        }
        #endregion

        #region SceneExt
        /// <summary>
        /// Scene overloads mirror the dictionary ones. Missing arguments become priority 0, null
        /// user data and null callbacks before reaching the five-argument LoadScene.
        /// </summary>
        public UnityTask<LoadSceneTaskInfo> LoadScene(string sceneAssetName)
        {
            return LoadScene(sceneAssetName, 0, null, null, null);
        }

        public UnityTask<LoadSceneTaskInfo> LoadScene(string sceneAssetName,
            Action<LoadSceneDependencyAssetEventArgs> onDependency)
        {
            // The null takes the user-data slot, so onDependency resolves to the overload that
            // takes a dependency callback.
            return LoadScene(sceneAssetName, 0, null, onDependency);
        }


        public UnityTask<LoadSceneTaskInfo> LoadScene(string sceneAssetName,
            Action<LoadSceneUpdateEventArgs> onUpdate)
        {
            return LoadScene(sceneAssetName, 0, null, null, onUpdate);
        }

        public UnityTask<LoadSceneTaskInfo> LoadScene(string sceneAssetName,
            Action<LoadSceneDependencyAssetEventArgs> onDependency,
            Action<LoadSceneUpdateEventArgs> onUpdate)
        {
            return LoadScene(sceneAssetName, 0, null, onDependency, onUpdate);
        }

        public UnityTask<LoadSceneTaskInfo> LoadScene(string sceneAssetName, object userData)
        {
            return LoadScene(sceneAssetName, 0, userData, null, null);
        }

        public UnityTask<LoadSceneTaskInfo> LoadScene(string sceneAssetName, object userData,
            Action<LoadSceneDependencyAssetEventArgs> onDependency)
        {
            return LoadScene(sceneAssetName, 0, userData, onDependency);
        }


        public UnityTask<LoadSceneTaskInfo> LoadScene(string sceneAssetName, object userData,
            Action<LoadSceneUpdateEventArgs> onUpdate)
        {
            return LoadScene(sceneAssetName, 0, userData, null, onUpdate);
        }

        public UnityTask<LoadSceneTaskInfo> LoadScene(string sceneAssetName, object userData,
            Action<LoadSceneDependencyAssetEventArgs> onDependency,
            Action<LoadSceneUpdateEventArgs> onUpdate)
        {
            return LoadScene(sceneAssetName, 0, userData, onDependency, onUpdate);
        }

        public UnityTask<LoadSceneTaskInfo> LoadScene(string sceneAssetName, int priority)
        {
            // Both nulls leave the user data and callbacks empty, with only the priority supplied.
            return LoadScene(sceneAssetName, priority, null, null);
        }

        public UnityTask<LoadSceneTaskInfo> LoadScene(string sceneAssetName, int priority,
            Action<LoadSceneDependencyAssetEventArgs> onDependency)
        {
            return LoadScene(sceneAssetName, priority, null, onDependency);
        }


        public UnityTask<LoadSceneTaskInfo> LoadScene(string sceneAssetName, int priority,
            Action<LoadSceneUpdateEventArgs> onUpdate)
        {
            return LoadScene(sceneAssetName, priority, null, null, onUpdate);
        }

        public UnityTask<LoadSceneTaskInfo> LoadScene(string sceneAssetName, int priority,
            Action<LoadSceneDependencyAssetEventArgs> onDependency,
            Action<LoadSceneUpdateEventArgs> onUpdate)
        {
            return LoadScene(sceneAssetName, priority, null, onDependency, onUpdate);
        }

        public UnityTask<LoadSceneTaskInfo> LoadScene(string sceneAssetName, int priority, object userData)
        {
            return LoadScene(sceneAssetName, priority, userData, null, null);
        }

        public UnityTask<LoadSceneTaskInfo> LoadScene(string sceneAssetName, int priority, object userData,
            Action<LoadSceneDependencyAssetEventArgs> onDependency)
        {
            return LoadScene(sceneAssetName, priority, userData, onDependency, null);
        }


        public UnityTask<LoadSceneTaskInfo> LoadScene(string sceneAssetName, int priority, object userData,
            Action<LoadSceneUpdateEventArgs> onUpdate)
        {
            return LoadScene(sceneAssetName, priority, userData, null, onUpdate);
        }

        /// <summary>
        /// Full scene overload. It creates its own timed token source per call and runs
        /// LoadSceneCoroutine through UnityTask.Run, following the same pattern as LoadDictionary.
        /// </summary>
        public UnityTask<LoadSceneTaskInfo> LoadScene(string sceneAssetName, int priority, object userData,
            Action<LoadSceneDependencyAssetEventArgs> onDependency,
            Action<LoadSceneUpdateEventArgs> onUpdate)
        {
            var source = new CancellationTokenSource();
            var token = source.Token;
            source.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return global::SyriLia.UnityTasks.UnityTask.Run<LoadSceneTaskInfo>(() =>
                LoadSceneCoroutine(sceneAssetName, priority, userData, onDependency, onUpdate), token);
        }
        /// <summary>
        /// Attaches the optional callbacks and user data before asking the scene component to load,
        /// then waits on IsCompleted and yields the task info last.
        /// </summary>
        IEnumerator LoadSceneCoroutine(string sceneAssetName, int priority, object userData,
            Action<LoadSceneDependencyAssetEventArgs> onDependency,
            Action<LoadSceneUpdateEventArgs> onUpdate)
        {
            var taskInfo = LoadSceneTaskInfo.Create();
            if (onDependency != null)
            {
                taskInfo.OnDependency += onDependency;
            }

            if (onUpdate != null)
            {
                taskInfo.OnUpdate += onUpdate;
            }

            taskInfo.UserData = userData;
            // The task info rides along as the scene load's user data; the scene handlers below
            // cast it back from each event.
            _sceneComponent.LoadScene(sceneAssetName, priority, taskInfo);
            yield return new WaitUntil(() => taskInfo.IsCompleted);
            yield return taskInfo;
        }
        /// <summary>
        /// Relays dependency-asset events for scene loads whose user data is a LoadSceneTaskInfo.
        /// </summary>
        static void OnLoadSceneDependency(object sender, GameEventArgs e)
        {
            var ne = e as LoadSceneDependencyAssetEventArgs;
            if (ne == null)
            {
                return;
            }

            if (ne.UserData is not LoadSceneTaskInfo taskInfo)
            {
                return;
            }

            taskInfo.OnDependency?.Invoke(ne);
        }
        /// <summary>
        /// Passes scene success args to the task info that LoadSceneCoroutine is polling.
        /// </summary>
        static void OnLoadSceneSuccess(object sender, GameEventArgs e)
        {
            var ne = e as LoadSceneSuccessEventArgs;
            if (ne == null)
            {
                return;
            }

            if (ne.UserData is not LoadSceneTaskInfo taskInfo)
            {
                return;
            }

            taskInfo.OnSuccess(ne);
        }
        /// <summary>
        /// Passes scene failure args to the matching task info without raising anything here.
        /// </summary>
        static void OnLoadSceneFailure(object sender, GameEventArgs e)
        {
            var ne = e as LoadSceneFailureEventArgs;
            if (ne == null)
            {
                return;
            }

            if (ne.UserData is not LoadSceneTaskInfo taskInfo)
            {
                return;
            }

            taskInfo.OnFailure(ne);
        }
        /// <summary>
        /// Relays scene load progress when an update callback was attached; events for other loads
        /// are ignored.
        /// </summary>
        static void OnLoadSceneUpdate(object sender, GameEventArgs e)
        {
            var ne = e as LoadSceneUpdateEventArgs;
            if (ne == null)
            {
                return;
            }

            if (ne.UserData is not LoadSceneTaskInfo taskInfo)
            {
                return;
            }

            taskInfo.OnUpdate?.Invoke(ne);
        }

        #endregion

        #region UIForm
        /// <summary>
        /// Start-callback form: inserts null user data and forwards to the overload that runs the
        /// coroutine with onStart.
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, int priority,
            bool pauseCoveredUIForm, Action<int> onStart)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, priority, pauseCoveredUIForm, null, onStart);
        }

        /// <summary>
        /// Unlike the other kinds, the coroutine here receives onStart and the pause flag instead
        /// of dependency and update callbacks. It gets the same per-call timed token.
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName,
            int priority, bool pauseCoveredUIForm, object userData, Action<int> onStart)
        {
            var source = new CancellationTokenSource();
            var token = source.Token;
            source.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return global::SyriLia.UnityTasks.UnityTask.Run<OpenUIFormTaskInfo>(() =>
                OpenUIFormCoroutine(uiFormAssetName, uiGroupName, priority, pauseCoveredUIForm, userData, onStart),
                token);
        }

        /// <summary>
        /// These overloads default to priority 0, pauseCoveredUIForm false and null user data. They
        /// pass the dependency and update callbacks, or nulls, through as the last two of seven
        /// arguments.
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, 0, false, null, null, null);
        }

        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName,
            Action<OpenUIFormDependencyAssetEventArgs> onDependency)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, 0, false, null, onDependency, null);
        }


        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName,
            Action<OpenUIFormUpdateEventArgs> onUpdate)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, 0, false, null, null, onUpdate);
        }

        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName,
            Action<OpenUIFormDependencyAssetEventArgs> onDependency,
            Action<OpenUIFormUpdateEventArgs> onUpdate)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, 0, false, null, onDependency, onUpdate);
        }

        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName,
            int priority)
        {
            // Only the priority is supplied; covered forms are not paused, and no user data or
            // callbacks are set.
            return OpenUIForm(uiFormAssetName, uiGroupName, priority, false, null, null, null);
        }

        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName,
            int priority,
            Action<OpenUIFormDependencyAssetEventArgs> onDependency)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, priority, false, null, onDependency, null);
        }
        #endregion
    }
}
