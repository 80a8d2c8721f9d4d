/*
 * Wraps sound playback and entity display as awaitable UnityTask values. Each public PlaySound
 * overload fills absent arguments with defaults (priority 0, null params, null user data, null
 * callbacks) and funnels into one of two full overloads: one binds the sound to an Entity, the
 * other places it at a Vector3. Each full overload arms a cancellation token and runs a coroutine
 * through UnityTask.Run. The coroutine creates a PlaySoundTaskInfo, attaches the callbacks and the
 * caller's user data to it, passes it as the sound request's user data, and waits for it to report
 * completion. The static event handlers recover that info object from each event's UserData and
 * forward dependency, update, success and failure events to it, while the ShowEntity overloads
 * fill defaults and forward to an eight-argument ShowEntity.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityGameFramework.Runtime;
using GameFramework.Event;
using GameFramework.Sound;
using SyriLia.UnityTasks;

namespace SolraDor
{
    public sealed partial class TaskSingleton : LazyMonoSingleton<TaskSingleton>
    {
        /// <summary>
        /// Binds the sound to bindingEntity with default priority 0, null PlaySoundParams and no
        /// user data, so only the entity and the two callbacks come from the caller.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName,
            Entity bindingEntity, Action<PlaySoundDependencyAssetEventArgs> onDependency, Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            return PlaySound(soundAssetName, soundGroupName, 0, null, bindingEntity, null,
                onDependency, onUpdate);
        }
        /// <summary>
        /// Passing null in the entity position selects the Entity-bound full overload, because null
        /// cannot convert to Vector3; every userData-only overload therefore takes the entity path
        /// with a null entity.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, object userData)
        {
            return PlaySound(soundAssetName, soundGroupName, 0, null, null, userData, null,
                null);
        }
        /// <summary>
        /// A literal null as the last argument fits both this overload and the onUpdate one, with
        /// neither delegate type better, so such a call does not compile; pass a typed delegate or
        /// a cast null.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, object userData,
            Action<PlaySoundDependencyAssetEventArgs> onDependency)
        {
            return PlaySound(soundAssetName, soundGroupName, 0, null, null, userData,
                onDependency, null);
        }
        /// <summary>
        /// Same shape as the onDependency overload above, with the delegate landing in the onUpdate
        /// slot instead.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, object userData,
            Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            return PlaySound(soundAssetName, soundGroupName, 0, null, null, userData, null,
                onUpdate);
        }
        /// <summary>
        /// Supplies both callbacks plus user data; priority stays 0 and params stay null.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, object userData,
            Action<PlaySoundDependencyAssetEventArgs> onDependency, Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            return PlaySound(soundAssetName, soundGroupName, 0, null, null, userData,
                onDependency, onUpdate);
        }
        /// <summary>
        /// Explicit priority and params with nothing else; the remaining four arguments become null
        /// and route through the Entity-bound full overload.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, null, null, null, null);
        }
        /// <summary>
        /// Adds only a dependency callback to the priority-and-params form.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Action<PlaySoundDependencyAssetEventArgs> onDependency)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, null, null, onDependency,
                null);
        }
        /// <summary>
        /// Adds only an update callback to the priority-and-params form.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, null, null, null,
                onUpdate);
        }
        /// <summary>
        /// Both callbacks with priority and params; no entity and no user data.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Action<PlaySoundDependencyAssetEventArgs> onDependency,
            Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, null, null, onDependency,
                onUpdate);
        }
        /// <summary>
        /// Priority, params and user data, with both callbacks left null.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, object userData)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, null, userData, null, null);
        }
        /// <summary>
        /// As the userData form above, plus a dependency callback.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, object userData, Action<PlaySoundDependencyAssetEventArgs> onDependency)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, null, userData, onDependency,
                null);
        }
        /// <summary>
        /// As the userData form, plus an update callback.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, object userData, Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, null, userData, null,
                onUpdate);
        }
        /// <summary>
        /// Everything except the entity, which stays null.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, object userData, Action<PlaySoundDependencyAssetEventArgs> onDependency,
            Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, null, userData, onDependency,
                onUpdate);
        }
        /// <summary>
        /// Every overload from here to the full one passes bindingEntity straight through and fills
        /// only the absent userData and callbacks with null.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Entity bindingEntity)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, bindingEntity, null, null,
                null);
        }
        /// <summary>
        /// Entity plus a dependency callback; user data stays null.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Entity bindingEntity, Action<PlaySoundDependencyAssetEventArgs> onDependency)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, bindingEntity, null,
                onDependency, null);
        }
        /// <summary>
        /// Entity plus an update callback; user data stays null.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Entity bindingEntity, Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, bindingEntity, null, null,
                onUpdate);
        }
        /// <summary>
        /// Entity with both callbacks but no user data.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Entity bindingEntity, Action<PlaySoundDependencyAssetEventArgs> onDependency,
            Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, bindingEntity, null, onDependency,
                onUpdate);
        }
        /// <summary>
        /// Entity with user data and no callbacks.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Entity bindingEntity, object userData)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, bindingEntity, userData, null, null);
        }
        /// <summary>
        /// Entity, user data and a dependency callback; onUpdate is null.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Entity bindingEntity, object userData, Action<PlaySoundDependencyAssetEventArgs> onDependency)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, bindingEntity, userData, onDependency, null);
        }
        /// <summary>
        /// Entity, user data and an update callback; onDependency is null.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Entity bindingEntity, object userData, Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, bindingEntity, userData, null, onUpdate);
        }
        /// <summary>
        /// Full Entity-bound overload that all the forwarding overloads above reach. Each call
        /// makes its own CancellationTokenSource, so every sound task has an independent deadline
        /// measured from this call.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Entity bindingEntity, object userData, Action<PlaySoundDependencyAssetEventArgs> onDependency,
            Action<PlaySoundUpdateEventArgs> onUpdate)
        {

            var cancellationTokenSource = new CancellationTokenSource();
            var token = cancellationTokenSource.Token;
            // The deadline is armed before the task starts, so it also covers asset loading. The
            // coroutine's WaitUntil has no timeout of its own, so this token is the only bound on
            // the wait in this file.
            cancellationTokenSource.CancelAfter(CANCEL_MILLISECONDS_DELAY);

            // PlaySoundCoroutine is an iterator, so calling it inside the lambda only creates the
            // enumerator. The sound request inside it is made when the task first advances that
            // enumerator, not here.
            return UnityTask.Run<PlaySoundTaskInfo>(() => { return PlaySoundCoroutine(soundAssetName, soundGroupName, priority, playSoundParams, bindingEntity, userData, onDependency, onUpdate); }, token);
        }
        /// <summary>
        /// These overloads mirror the Entity ones but carry a Vector3, which is a struct and cannot
        /// be null, so they always select the position-based full overload.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName,
           Vector3 worldPosition)
        {
            return PlaySound(soundAssetName, soundGroupName, 0, null, worldPosition, null,
                null, null);
        }
        /// <summary>
        /// Position plus a dependency callback, with priority 0 and null params.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName,
            Vector3 worldPosition, Action<PlaySoundDependencyAssetEventArgs> onDependency)
        {
            return PlaySound(soundAssetName, soundGroupName, 0, null, worldPosition, null,
                onDependency, null);
        }
        /// <summary>
        /// Position plus an update callback, with priority 0 and null params.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName,
            Vector3 worldPosition, Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            return PlaySound(soundAssetName, soundGroupName, 0, null, worldPosition, null,
                null, onUpdate);
        }
        /// <summary>
        /// Position with both callbacks; priority 0, params and user data null.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName,
            Vector3 worldPosition, Action<PlaySoundDependencyAssetEventArgs> onDependency,
            Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            return PlaySound(soundAssetName, soundGroupName, 0, null, worldPosition, null,
                onDependency, onUpdate);
        }
        /// <summary>
        /// Priority and params at a fixed position; user data and callbacks default to null.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Vector3 worldPosition)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, worldPosition, null, null, null);
        }
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Vector3 worldPosition, Action<PlaySoundDependencyAssetEventArgs> onDependency)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, worldPosition, null,
                onDependency, null);
        }
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Vector3 worldPosition, Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, worldPosition, null, null,
                onUpdate);
        }
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Vector3 worldPosition, Action<PlaySoundDependencyAssetEventArgs> onDependency,
            Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, worldPosition, null, onDependency,
                onUpdate);
        }
        /// <summary>
        /// Adds user data to the priority, params and position form; both callbacks stay null.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Vector3 worldPosition, object userData)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, worldPosition, userData, null,
                null);
        }
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Vector3 worldPosition, object userData, Action<PlaySoundDependencyAssetEventArgs> onDependency)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, worldPosition, userData,
                onDependency,
                null);
        }
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Vector3 worldPosition, object userData, Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            return PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, worldPosition, userData, null,
                onUpdate);
        }
        /// <summary>
        /// Same cancellation setup as the Entity-bound full overload; only the coroutine chosen
        /// differs, selected by the Vector3 argument.
        /// </summary>
        public UnityTask<PlaySoundTaskInfo> PlaySound(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Vector3 worldPosition, object userData, Action<PlaySoundDependencyAssetEventArgs> onDependency,
            Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            var cancellationTokenSource = new CancellationTokenSource();
            var token = cancellationTokenSource.Token;
            cancellationTokenSource.CancelAfter(CANCEL_MILLISECONDS_DELAY);

            // Overload resolution on worldPosition picks the Vector3 PlaySoundCoroutine below.
            return UnityTask.Run<PlaySoundTaskInfo>(() => { return PlaySoundCoroutine(soundAssetName, soundGroupName, priority, playSoundParams, worldPosition, userData, onDependency, onUpdate); }, token);
        }

        /// <summary>
        /// Entity-bound coroutine. It creates the info object that ties this request to its events,
        /// then yields twice: first the WaitUntil, then taskInfo itself as the last value once
        /// completion has been seen.
        /// </summary>
        IEnumerator PlaySoundCoroutine(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Entity bindingEntity, object userData,
            Action<PlaySoundDependencyAssetEventArgs> onDependency, Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            var taskInfo = PlaySoundTaskInfo.Create();
            // Callbacks are attached only when given, so an info object without subscribers keeps
            // null delegates. That is why the dependency and update handlers below use ?.Invoke.
            if(onDependency != null)
            {
                taskInfo.OnDependency += onDependency;
            }
            if (onUpdate != null)
            {
                taskInfo.OnUpdate += onUpdate;
            }
            // The caller's userData is kept on taskInfo because taskInfo itself occupies the sound
            // request's user data slot. Handlers receive taskInfo, and the caller's value stays
            // reachable through it.
            taskInfo.UserData = userData;
            // Callbacks and UserData are all set before this call, so any event raised for the
            // request already finds them on taskInfo.
            _soundComponent.PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, bindingEntity, taskInfo);
            // WaitUntil re-checks IsCompleted until it is true. In this file, the success and
            // failure handlers are the only routes by which results reach taskInfo, so a request
            // that raises neither keeps waiting until the token fires.
            yield return new WaitUntil(() => {
             return taskInfo.IsCompleted;
            });
            // Yielded only after completion, so whoever reads this last value gets the same info
            // object the handlers updated.
            yield return taskInfo;
        }
        /// <summary>
        /// Position-based twin of the coroutine above; the only difference is that worldPosition
        /// goes to the sound component instead of an entity.
        /// </summary>
        private IEnumerator PlaySoundCoroutine(string soundAssetName, string soundGroupName, int priority,
            PlaySoundParams playSoundParams, Vector3 worldPosition, object userData,
            Action<PlaySoundDependencyAssetEventArgs> onDependency, Action<PlaySoundUpdateEventArgs> onUpdate)
        {
            var taskInfo = PlaySoundTaskInfo.Create();
            if (onDependency != null)
            {
                taskInfo.OnDependency += onDependency;
            }
            if (onUpdate != null)
            {
                taskInfo.OnUpdate += onUpdate;
            }
            taskInfo.UserData = userData;
            // The same ordering rule holds: callbacks and UserData are on taskInfo before the
            // request is made.
            _soundComponent.PlaySound(soundAssetName, soundGroupName, priority, playSoundParams, worldPosition, taskInfo);
            yield return new WaitUntil(() => {
                return taskInfo.IsCompleted;
            });
            yield return taskInfo;
        }

        /// <summary>
        /// All four static handlers share one pattern: cast the event to the expected args type,
        /// then recover the PlaySoundTaskInfo from its UserData, returning quietly if either cast
        /// fails. A sound started on the sound component with other user data, such as a plain
        /// string, yields null at the second cast and is ignored.
        /// </summary>
        private static void OnPlaySoundDependency(object sender, GameEventArgs e)
        {
            PlaySoundDependencyAssetEventArgs ne = e as PlaySoundDependencyAssetEventArgs;
            if (ne == null)
            {
                return;
            }
            PlaySoundTaskInfo taskInfo = ne.UserData as PlaySoundTaskInfo;
            if (taskInfo == null)
            {
                return;
            }
            // ?.Invoke because OnDependency stays null when the caller passed no dependency
            // callback.
            taskInfo.OnDependency?.Invoke(ne);
        }
        /// <summary>
        /// Success and failure are the two events here that report a finished request to taskInfo,
        /// which is what the coroutine's WaitUntil watches through IsCompleted.
        /// </summary>
        private static void OnPlaySoundSuccess(object sender, GameEventArgs e)
        {
            PlaySoundSuccessEventArgs ne = e as PlaySoundSuccessEventArgs;
            if (ne == null)
            {
                return;
            }
            var taskInfo = ne.UserData as PlaySoundTaskInfo;
            if (taskInfo == null)
            {
                return;
            }
            // Called directly, unlike the dependency and update delegates, which are guarded with
            // ?.Invoke.
            taskInfo.OnSuccess(ne);
        }
        /// <summary>
        /// Mirror of the success handler, handing the failure args to taskInfo through OnFailure.
        /// </summary>
        private static void OnPlaySoundFailure(object sender, GameEventArgs e)
        {
            PlaySoundFailureEventArgs ne = e as PlaySoundFailureEventArgs;
            if (ne == null)
            {
                return;
            }
            var taskInfo = ne.UserData as PlaySoundTaskInfo;
            if (taskInfo == null)
            {
                return;
            }
            taskInfo.OnFailure(ne);
        }
        /// <summary>
        /// Same two-step filtering as the other handlers, then forwards to the caller's onUpdate if
        /// one was attached.
        /// </summary>
        private static void OnPlaySoundUpdate(object sender, GameEventArgs e)
        {
            PlaySoundUpdateEventArgs ne = e as PlaySoundUpdateEventArgs;
            if (ne == null)
            {
                return;
            }
            var taskInfo = ne.UserData as PlaySoundTaskInfo;
            if (taskInfo == null)
            {
                return;
            }
            // Guarded like the dependency handler, since OnUpdate is null when no update callback
            // was given.
            taskInfo.OnUpdate?.Invoke(ne);
        }

        /// <summary>
        /// ShowEntity overloads fill priority 0, null user data and null callbacks in the same way
        /// as PlaySound. entityId, entityLogicType and the asset and group names always pass
        /// through unchanged.
        /// </summary>
        public UnityTask<ShowEntityTaskInfo> ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName)
        {
            return ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName,
                0, null, null, null);
        }

        /// <summary>
        /// Dependency callback only; priority 0 and user data null.
        /// </summary>
        public UnityTask<ShowEntityTaskInfo> ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName,
            Action<ShowEntityDependencyAssetEventArgs> onDependency)
        {
            return ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName,
                0, null, onDependency, null);
        }

        /// <summary>
        /// A literal null here is ambiguous with the onDependency overload, since null converts to
        /// both delegate types. The object userData overload loses because a delegate type is more
        /// specific than object.
        /// </summary>
        public UnityTask<ShowEntityTaskInfo> ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName,
           Action<ShowEntityUpdateEventArgs> onUpdate)
        {
            return ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName,
                0, null, null, onUpdate);
        }

        /// <summary>
        /// Both callbacks with default priority and no user data.
        /// </summary>
        public UnityTask<ShowEntityTaskInfo> ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName,
            Action<ShowEntityDependencyAssetEventArgs> onDependency, Action<ShowEntityUpdateEventArgs> onUpdate)
        {
            return ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName,
                0, null, onDependency, onUpdate);
        }

        /// <summary>
        /// User data only. A non-delegate argument can only match this overload, so it never
        /// collides with the callback forms.
        /// </summary>
        public UnityTask<ShowEntityTaskInfo> ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName,
            object userData)
        {
            return ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName,
                0, userData, null, null);
        }

        /// <summary>
        /// User data plus a dependency callback; onUpdate null.
        /// </summary>
        public UnityTask<ShowEntityTaskInfo> ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName,
            object userData, Action<ShowEntityDependencyAssetEventArgs> onDependency)
        {
            return ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName,
                0, userData, onDependency, null);
        }

        /// <summary>
        /// User data plus an update callback; onDependency null.
        /// </summary>
        public UnityTask<ShowEntityTaskInfo> ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName,
            object userData, Action<ShowEntityUpdateEventArgs> onUpdate)
        {
            return ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName,
                0, userData, null, onUpdate);
        }

        /// <summary>
        /// User data and both callbacks, priority 0.
        /// </summary>
        public UnityTask<ShowEntityTaskInfo> ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName,
            object userData, Action<ShowEntityDependencyAssetEventArgs> onDependency, Action<ShowEntityUpdateEventArgs> onUpdate)
        {
            return ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName,
                0, userData, onDependency, onUpdate);
        }

        /// <summary>
        /// An int argument matches this overload exactly and so wins over the object userData form,
        /// for example ShowEntity(id, type, asset, group, 5).
        /// </summary>
        public UnityTask<ShowEntityTaskInfo> ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName, int priority)
        {
            return ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName, priority, null, null, null);
        }

        /// <summary>
        /// Priority plus a dependency callback; a literal null in the last slot is ambiguous with
        /// the onUpdate twin below.
        /// </summary>
        public UnityTask<ShowEntityTaskInfo> ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName, int priority,
            Action<ShowEntityDependencyAssetEventArgs> onDependency)
        {
            return ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName, priority, null,
                onDependency, null);
        }

        /// <summary>
        /// Priority plus an update callback; user data and onDependency null.
        /// </summary>
        public UnityTask<ShowEntityTaskInfo> ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName, int priority,
          Action<ShowEntityUpdateEventArgs> onUpdate)
        {
            return ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName, priority, null,
                null, onUpdate);
        }

        /// <summary>
        /// Priority and both callbacks, with user data null.
        /// </summary>
        public UnityTask<ShowEntityTaskInfo> ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName, int priority,
            Action<ShowEntityDependencyAssetEventArgs> onDependency, Action<ShowEntityUpdateEventArgs> onUpdate)
        {
            return ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName, priority, null,
                onDependency, onUpdate);
        }

        /// <summary>
        /// Priority and user data, with no callbacks.
        /// </summary>
        public UnityTask<ShowEntityTaskInfo> ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName, int priority,
            object userData)
        {
            return ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName, priority, userData, null, null);
        }

        /// <summary>
        /// Priority, user data and a dependency callback, with onUpdate left null.
        /// </summary>
        public UnityTask<ShowEntityTaskInfo> ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName, int priority,
            object userData, Action<ShowEntityDependencyAssetEventArgs> onDependency)
        {
            return ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName, priority, userData, onDependency, null);
        }

        /// <summary>
        /// Last forwarding form: priority, user data and an update callback, with onDependency left
        /// null.
        /// </summary>
        public UnityTask<ShowEntityTaskInfo> ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName, int priority,
            object userData, Action<ShowEntityUpdateEventArgs> onUpdate)
        {
            return ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName, priority, userData, null, onUpdate);
        }
    }
}
