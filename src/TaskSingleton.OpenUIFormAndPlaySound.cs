/*
 * Wraps the UI component's form opening and the sound playing in awaitable UnityTask objects, each
 * driven by a coroutine and given a cancellation token that fires after CANCEL_MILLISECONDS_DELAY.
 * An open request passes a fresh OpenUIFormTaskInfo as the UserData of the UI component's
 * OpenUIForm call. The static event handlers at the top take that same object back out of each
 * open event's UserData and forward dependency, update, success and failure to it. Meanwhile the
 * coroutines poll that object's IsCompleted once per frame and then yield it as their final value.
 * The many public overloads only fill in defaults before reaching one full overload. Forms can be
 * requested singly, all at once with results in input order, or each only after the previous one
 * completes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GameFramework;
using GameFramework.Event;
using GameFramework.Sound;
using SyriLia.UnityTasks;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 可等待单例任务
    /// 目前实现：
    /// - 打开UI窗口和播放声音
    /// </summary>
    public sealed partial class TaskSingleton : LazyMonoSingleton<TaskSingleton>
    {
        /// <summary>
        /// Routes a dependency-asset event to the task that started the open. Events whose UserData
        /// is not an OpenUIFormTaskInfo, such as forms opened without this helper, are ignored by
        /// this and the three handlers below. OnDependency is optional, so it is invoked only when
        /// a caller attached one.
        /// </summary>
        private static void OnOpenUIFormDependency(object sender, GameEventArgs e)
        {
            OpenUIFormDependencyAssetEventArgs ne = e as OpenUIFormDependencyAssetEventArgs;
            if (ne != null)
            {
                OpenUIFormTaskInfo taskInfo = ne.UserData as OpenUIFormTaskInfo;
                if (taskInfo != null)
                {
                    taskInfo.OnDependency?.Invoke(ne);
                }
            }
        }

        /// <summary>
        /// Forwards success to the task info that travelled as UserData; the coroutines below are
        /// polling that same object's IsCompleted.
        /// </summary>
        private static void OnOpenUIFormSuccess(object sender, GameEventArgs e)
        {
            OpenUIFormSuccessEventArgs ne = e as OpenUIFormSuccessEventArgs;
            if (ne != null)
            {
                OpenUIFormTaskInfo taskInfo = ne.UserData as OpenUIFormTaskInfo;
                if (taskInfo != null)
                {
                    // Called directly rather than through ?.Invoke, unlike the optional dependency
                    // and update callbacks.
                    taskInfo.OnSuccess(ne);
                }
            }
        }

        /// <summary>
        /// Failure takes the same route as success, so a waiting coroutine is released through the
        /// same task info whichever way the open ends.
        /// </summary>
        private static void OnOpenUIFormFailure(object sender, GameEventArgs e)
        {
            OpenUIFormFailureEventArgs ne = e as OpenUIFormFailureEventArgs;
            if (ne != null)
            {
                OpenUIFormTaskInfo taskInfo = ne.UserData as OpenUIFormTaskInfo;
                if (taskInfo != null)
                {
                    taskInfo.OnFailure(ne);
                }
            }
        }

        /// <summary>
        /// Progress events can arrive many times while a form loads; each one reaches the caller's
        /// optional onUpdate through the task info.
        /// </summary>
        private static void OnOpenUIFormUpdate(object sender, GameEventArgs e)
        {
            OpenUIFormUpdateEventArgs ne = e as OpenUIFormUpdateEventArgs;
            if (ne != null)
            {
                OpenUIFormTaskInfo taskInfo = ne.UserData as OpenUIFormTaskInfo;
                if (taskInfo != null)
                {
                    taskInfo.OnUpdate?.Invoke(ne);
                }
            }
        }

        #region OpenUIForm

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, Action<OpenUIFormUpdateEventArgs> onUpdate)
        {
            // Defaults for this overload: pauseCoveredUIForm false, no user data, no dependency
            // callback.
            return OpenUIForm(uiFormAssetName, uiGroupName, priority, false, null,
                              null, onUpdate);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, Action<OpenUIFormDependencyAssetEventArgs> onDependency, Action<OpenUIFormUpdateEventArgs> onUpdate)
        {
            // Same as the previous overload, with a dependency callback added.
            return OpenUIForm(uiFormAssetName, uiGroupName, priority, false, null,
                              onDependency, onUpdate);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, bool pauseCoveredUIForm)
        {
            // Overloads without a priority argument always pass priority 0.
            return OpenUIForm(uiFormAssetName, uiGroupName, 0, pauseCoveredUIForm, null,
                              null, null);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, bool pauseCoveredUIForm, Action<OpenUIFormDependencyAssetEventArgs> onDependency)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, 0, pauseCoveredUIForm, null,
                              onDependency, null);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, bool pauseCoveredUIForm, Action<OpenUIFormUpdateEventArgs> onUpdate)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, 0, pauseCoveredUIForm, null,
                              null, onUpdate);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, bool pauseCoveredUIForm, Action<OpenUIFormDependencyAssetEventArgs> onDependency, Action<OpenUIFormUpdateEventArgs> onUpdate)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, 0, pauseCoveredUIForm, null,
                              onDependency, onUpdate);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, object userData)
        {
            // User data is not sent with the form request itself; the full overload stores it on
            // the task info, which takes the request's UserData slot.
            return OpenUIForm(uiFormAssetName, uiGroupName, 0, false, userData,
                              null, null);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, object userData, Action<OpenUIFormDependencyAssetEventArgs> onDependency)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, 0, false, userData,
                              onDependency, null);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, object userData, Action<OpenUIFormUpdateEventArgs> onUpdate)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, 0, false, userData,
                              null, onUpdate);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, object userData, Action<OpenUIFormDependencyAssetEventArgs> onDependency, Action<OpenUIFormUpdateEventArgs> onUpdate)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, 0, false, userData,
                              onDependency, onUpdate);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, bool pauseCoveredUIForm)
        {
            // Priority and pause flag given; user data and both callbacks stay null.
            return OpenUIForm(uiFormAssetName, uiGroupName, priority, pauseCoveredUIForm, null,
                              null, null);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, bool pauseCoveredUIForm, Action<OpenUIFormDependencyAssetEventArgs> onDependency)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, priority, pauseCoveredUIForm, null,
                              onDependency, null);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, bool pauseCoveredUIForm, Action<OpenUIFormUpdateEventArgs> onUpdate)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, priority, pauseCoveredUIForm, null,
                              null, onUpdate);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, bool pauseCoveredUIForm, Action<OpenUIFormDependencyAssetEventArgs> onDependency, Action<OpenUIFormUpdateEventArgs> onUpdate)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, priority, pauseCoveredUIForm, null,
                              onDependency, onUpdate);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, object userData)
        {
            // Priority and user data given; pauseCoveredUIForm defaults to false.
            return OpenUIForm(uiFormAssetName, uiGroupName, priority, false, userData,
                              null, null);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, object userData, Action<OpenUIFormDependencyAssetEventArgs> onDependency)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, priority, false, userData,
                              onDependency, null);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, object userData, Action<OpenUIFormUpdateEventArgs> onUpdate)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, priority, false, userData,
                              null, onUpdate);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, object userData, Action<OpenUIFormDependencyAssetEventArgs> onDependency, Action<OpenUIFormUpdateEventArgs> onUpdate)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, priority, false, userData,
                              onDependency, onUpdate);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, bool pauseCoveredUIForm, object userData)
        {
            // Pause flag and user data given; priority defaults to 0.
            return OpenUIForm(uiFormAssetName, uiGroupName, 0, pauseCoveredUIForm, userData,
                              null, null);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, bool pauseCoveredUIForm, object userData, Action<OpenUIFormDependencyAssetEventArgs> onDependency)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, 0, pauseCoveredUIForm, userData,
                              onDependency, null);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, bool pauseCoveredUIForm, object userData, Action<OpenUIFormUpdateEventArgs> onUpdate)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, 0, pauseCoveredUIForm, userData,
                              null, onUpdate);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, bool pauseCoveredUIForm, object userData, Action<OpenUIFormDependencyAssetEventArgs> onDependency, Action<OpenUIFormUpdateEventArgs> onUpdate)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, 0, pauseCoveredUIForm, userData,
                              onDependency, onUpdate);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, bool pauseCoveredUIForm, object userData)
        {
            // Everything except the callbacks is given; both stay null.
            return OpenUIForm(uiFormAssetName, uiGroupName, priority, pauseCoveredUIForm, userData,
                              null, null);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, bool pauseCoveredUIForm, object userData, Action<OpenUIFormDependencyAssetEventArgs> onDependency)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, priority, pauseCoveredUIForm, userData,
                              onDependency, null);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, bool pauseCoveredUIForm, object userData, Action<OpenUIFormUpdateEventArgs> onUpdate)
        {
            return OpenUIForm(uiFormAssetName, uiGroupName, priority, pauseCoveredUIForm, userData,
                              null, onUpdate);
        }

        /// <summary>
        /// 打开界面
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo> OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, bool pauseCoveredUIForm, object userData, Action<OpenUIFormDependencyAssetEventArgs> onDependency, Action<OpenUIFormUpdateEventArgs> onUpdate)
        {
            // Each call owns a new token source, and the cancellation it schedules covers the
            // whole coroutine, including the wait for the form to finish opening.
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = cancellationTokenSource.Token;
            cancellationTokenSource.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            // The lambda captures every argument, so the coroutine is created only when
            // UnityTask.Run invokes it. With seven arguments, this call resolves to the coroutine
            // that takes callbacks, not the six-argument one with onStart.
            return UnityTask.Run<OpenUIFormTaskInfo>(() => OpenUIFormCoroutine(uiFormAssetName, uiGroupName, priority, pauseCoveredUIForm, userData,
                                                                               onDependency, onUpdate),
                                                     cancellationToken);
        }

        /// <summary>
        /// Requests every form in the tuples (asset name, group name, pause flag) at one shared
        /// priority, and completes when all of them have completed. No caller user data can be
        /// supplied through this overload.
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo[]> OpenUIForms(IEnumerable<Tuple<string, string, bool>> tuples, int priority)
        {
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = cancellationTokenSource.Token;
            cancellationTokenSource.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return UnityTask.Run<OpenUIFormTaskInfo[]>(() => OpenUIFormsCoroutine(tuples, priority),
                                                       cancellationToken);
        }

        /// <summary>
        /// Same tuple shape and shared priority as OpenUIForms above, but each form is requested
        /// only after the previous one has completed.
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo[]> OpenUIFormsOneByOne(IEnumerable<Tuple<string, string, bool>> tuples, int priority)
        {
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = cancellationTokenSource.Token;
            // One delay covers the whole sequence, so it bounds the sum of all the forms' load
            // times, not each form separately.
            cancellationTokenSource.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return UnityTask.Run<OpenUIFormTaskInfo[]>(() => OpenUIFormsOneByOneCoroutine(tuples, priority),
                                                       cancellationToken);
        }

        /// <summary>
        /// Variant whose tuples carry a per-form priority and user data (asset, group, priority,
        /// pause flag, user data); all forms are requested at once.
        /// </summary>
        public UnityTask<OpenUIFormTaskInfo[]> OpenUIForms(IEnumerable<Tuple<string, string, int, bool, object>> tuples)
        {
            CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
            CancellationToken cancellationToken = cancellationTokenSource.Token;
            cancellationTokenSource.CancelAfter(CANCEL_MILLISECONDS_DELAY);
            return UnityTask.Run<OpenUIFormTaskInfo[]>(() => OpenUIFormsCoroutine(tuples),
                                                       cancellationToken);
        }

        /// <summary>
        /// Hands the serial id returned by the UI component to onStart as soon as the request is
        /// made, before loading finishes. A caller can therefore refer to the form while it is
        /// still loading. This variant attaches no dependency or update callbacks.
        /// </summary>
        private IEnumerator OpenUIFormCoroutine(string uiFormAssetName, string uiGroupName, int priority, bool pauseCoveredUIForm, object userData, Action<int> onStart)
        {
            OpenUIFormTaskInfo taskInfo = OpenUIFormTaskInfo.Create();
            // The caller's data is kept on the task info because the task info itself occupies the
            // UserData slot of the request, and that is what the event handlers look up.
            taskInfo.UserData = userData;
            //获取界面ID
            int uiFormSerialId = _uiComponent.OpenUIForm(uiFormAssetName, uiGroupName, priority, pauseCoveredUIForm, taskInfo);
            // onStart runs synchronously in the coroutine's first step, before any frame has
            // passed.
            onStart?.Invoke(uiFormSerialId);
            //等待任务完成
            yield return new WaitUntil(() => taskInfo.IsCompleted);
            // Yielded after the wait so that the completed task info is the coroutine's last
            // value, carried as the typed task's result.
            yield return taskInfo;
        }

        private IEnumerator OpenUIFormCoroutine(string uiFormAssetName, string uiGroupName, int priority, bool pauseCoveredUIForm, object userData, Action<OpenUIFormDependencyAssetEventArgs> onDependency, Action<OpenUIFormUpdateEventArgs> onUpdate)
        {
            OpenUIFormTaskInfo taskInfo = OpenUIFormTaskInfo.Create();
            // Callbacks are attached before the request is sent, so no event raised for this
            // request can reach the task info before they are in place.
            if (onDependency != null)
            {
                taskInfo.OnDependency += onDependency;
            }

            if (onUpdate != null)
            {
                taskInfo.OnUpdate += onUpdate;
            }

            // Stored on the task info rather than passed to the UI component, whose UserData must
            // be the task info for the handlers to find it.
            taskInfo.UserData = userData;
            // This variant does not keep the returned serial id.
            _uiComponent.OpenUIForm(uiFormAssetName, uiGroupName, priority, pauseCoveredUIForm, taskInfo);
            // WaitUntil rechecks once per frame; if IsCompleted never becomes true, only the
            // scheduled cancellation can end the wait.
            yield return new WaitUntil(() => taskInfo.IsCompleted);
            yield return taskInfo;
        }

        private IEnumerator OpenUIFormsCoroutine(IEnumerable<Tuple<string, string, bool>> tuples, int priority)
        {
            // Select is lazy. ToArray forces it here, so every form is requested in this first
            // coroutine step, in input order, before any waiting begins. Without ToArray, each
            // enumeration of the sequence would run the lambda again and request the forms again.
            OpenUIFormTaskInfo[] taskInfos = tuples.Select(tuple =>
            {
                // Tuple deconstruction: Item1 is the asset name, Item2 the group name and Item3
                // the pause flag.
                var (uiFormAssetName, uiGroupName, pauseCoveredUIForm) = tuple;
                OpenUIFormTaskInfo taskInfo = OpenUIFormTaskInfo.Create();
                // No caller user data is attached in this variant; only the task info travels with
                // the request.
                _uiComponent.OpenUIForm(uiFormAssetName, uiGroupName, priority, pauseCoveredUIForm, taskInfo);
                return taskInfo;
            }).ToArray();

            // All returns true for an empty array, so an empty tuple list finishes on the first
            // check with an empty result. Otherwise the wait ends only when every form has
            // completed. For example, three forms completing in frames 2, 5 and 4 release the wait
            // at frame 5.
            yield return new WaitUntil(() => taskInfos.All(taskInfo => taskInfo.IsCompleted));
            // Result order matches input order, not completion order.
            yield return taskInfos;
        }

        private IEnumerator OpenUIFormsOneByOneCoroutine(IEnumerable<Tuple<string, string, bool>> tuples, int priority)
        {
            // Grows only as each form completes, so its order is both request order and completion
            // order.
            List<OpenUIFormTaskInfo> taskInfos = new List<OpenUIFormTaskInfo>();

            // tuples is enumerated step by step across frames rather than up front, so the
            // collection behind it must not change until the task ends.
            foreach (var tuple in tuples)
            {
                var (uiFormAssetName, uiGroupName, pauseCoveredUIForm) = tuple;
                OpenUIFormTaskInfo taskInfo = OpenUIFormTaskInfo.Create();
                // The next form is requested only after this wait. A form that never completes
                // therefore holds back every later one until cancellation.
                _uiComponent.OpenUIForm(uiFormAssetName, uiGroupName, priority, pauseCoveredUIForm, taskInfo);
                // The lambda captures the loop-local taskInfo, which is declared anew each
                // iteration, so each wait checks the current form.
                yield return new WaitUntil(() => taskInfo.IsCompleted);
                taskInfos.Add(taskInfo);
            }

            // An empty sequence skips the loop and yields an empty array at once.
            yield return taskInfos.ToArray();
        }

        /// <summary>
        /// Same all-at-once pattern as the other OpenUIFormsCoroutine, except that priority and
        /// user data come from each tuple instead of being shared.
        /// </summary>
        private IEnumerator OpenUIFormsCoroutine(IEnumerable<Tuple<string, string, int, bool, object>> tuples)
        {
            OpenUIFormTaskInfo[] taskInfos = tuples.Select(tuple =>
            {
                // Item3 is the per-form priority, Item4 the pause flag and Item5 the user data.
                var (uiFormAssetName, uiGroupName, priority, pauseCoveredUIForm, userData) = tuple;
                OpenUIFormTaskInfo taskInfo = OpenUIFormTaskInfo.Create();
                // Caller data goes on the task info, since the task info itself is the request's
                // UserData.
                taskInfo.UserData = userData;
                _uiComponent.OpenUIForm(uiFormAssetName, uiGroupName, priority, pauseCoveredUIForm, taskInfo);
                return taskInfo;
            }).ToArray();

            // Empty input completes on the first check with an empty array; otherwise this waits
            // for the slowest form.
            yield return new WaitUntil(() => taskInfos.All(taskInfo => taskInfo.IsCompleted));
            // Like the shared-priority variant, the array keeps input order regardless of which
            // form finished first.
            yield return taskInfos;
        }

        #endregion

        #region PlaySound

        /// <summary>
        /// 播放声音
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName)
        {
            // Every shorter PlaySound overload funnels into one eight-argument PlaySound. This one
            // passes priority 0 and null for the sound parameters, the binding entity, the sixth
            // argument and both callbacks.
            return PlaySound(soundAssetName, soundGroupName, 0,
                             null, null, null, null, null);
        }

        /// <summary>
        /// 播放声音
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, Action<PlaySoundDependencyAssetEventArgs> onDependency)
        {
            // Only the dependency callback is forwarded; the update callback stays null.
            return PlaySound(soundAssetName, soundGroupName, 0,
                             null, null, null, onDependency, null);
        }

        /// <summary>
        /// 播放声音
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            // Only the update callback is forwarded; the dependency callback stays null.
            return PlaySound(soundAssetName, soundGroupName, 0,
                             null, null, null, null, onUpdate);
        }

        /// <summary>
        /// 播放声音
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, Action<PlaySoundDependencyAssetEventArgs> onDependency, Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            return PlaySound(soundAssetName, soundGroupName, 0,
                             null, null, null, onDependency, onUpdate);
        }

        /// <summary>
        /// 播放声音
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority)
        {
            // Overloads taking a priority pass it through unchanged and leave the parameters,
            // entity and callbacks null unless they are given.
            return PlaySound(soundAssetName, soundGroupName, priority,
                             null, null, null, null, null);
        }

        /// <summary>
        /// 播放声音
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority, Action<PlaySoundDependencyAssetEventArgs> onDependency)
        {
            return PlaySound(soundAssetName, soundGroupName, priority,
                             null, null, null, onDependency, null);
        }

        /// <summary>
        /// 播放声音
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority, Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            return PlaySound(soundAssetName, soundGroupName, priority,
                             null, null, null, null, onUpdate);
        }

        /// <summary>
        /// 播放声音
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority, Action<PlaySoundDependencyAssetEventArgs> onDependency, Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            return PlaySound(soundAssetName, soundGroupName, priority,
                             null, null, null, onDependency, onUpdate);
        }

        /// <summary>
        /// 播放声音
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, PlaySoundParams playSoundParams)
        {
            // playSoundParams is forwarded as given, with priority fixed at 0 and no binding
            // entity.
            return PlaySound(soundAssetName, soundGroupName, 0,
                             playSoundParams, null, null, null, null);
        }

        /// <summary>
        /// 播放声音
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, PlaySoundParams playSoundParams, Action<PlaySoundDependencyAssetEventArgs> onDependency)
        {
            return PlaySound(soundAssetName, soundGroupName, 0,
                             playSoundParams, null, null, onDependency, null);
        }

        /// <summary>
        /// 播放声音
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, PlaySoundParams playSoundParams, Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            return PlaySound(soundAssetName, soundGroupName, 0,
                             playSoundParams, null, null, null, onUpdate);
        }

        /// <summary>
        /// 播放声音
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, PlaySoundParams playSoundParams, Action<PlaySoundDependencyAssetEventArgs> onDependency, Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            // Parameters and both callbacks are given; priority stays 0 and the entity slot stays
            // null.
            return PlaySound(soundAssetName, soundGroupName, 0,
                             playSoundParams, null, null, onDependency, onUpdate);
        }

        /// <summary>
        /// 播放声音
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, Entity bindingEntity)
        {
            // Binds the sound to bindingEntity; priority is 0 and no PlaySoundParams is passed.
            return PlaySound(soundAssetName, soundGroupName, 0,
                             null, bindingEntity, null, null, null);
        }

        /// <summary>
        /// 播放声音
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, Entity bindingEntity, Action<PlaySoundDependencyAssetEventArgs> onDependency)
        {
            return PlaySound(soundAssetName, soundGroupName, 0,
                             null, bindingEntity, null, onDependency, null);
        }

        /// <summary>
        /// 播放声音
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, Entity bindingEntity, Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            // Entity-bound form with only an update callback. As in every overload here, the sixth
            // argument is null.
            return PlaySound(soundAssetName, soundGroupName, 0,
                             null, bindingEntity, null, null, onUpdate);
        }

        #endregion
    }
}
