/*
 * Lets game code open and close screens with one callback per request, turning the UI component's
 * broadcast events into per-request results. Each request gets a pooled task record that rides
 * along as the UI component's user data. The handlers subscribed in Awake cast the event's user
 * data back to that record and forward the event; they ignore events whose user data is anything
 * else. A dictionary from asset name to serial id tracks opens still in progress. An entry is
 * written when an open starts and removed when that open succeeds or fails, or when the form is
 * closed.
 */
using System;
using System.Collections.Generic;
using GameFramework.Event;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public sealed class SyncTaskSingleton : LazyMonoSingleton<SyncTaskSingleton>
    {
        /// <summary>
        /// Maps asset name to serial id for opens started here that have not finished. It is keyed
        /// by name, so a second open of the same asset replaces the first id.
        /// TryGetIsLoadingUIFormSerialId reads it.
        /// </summary>
        private readonly Dictionary<string, int> _isLoadingUIFormDic = new Dictionary<string, int>();

        /// <summary>
        /// Set in Awake; every public method needs Awake to have run first.
        /// </summary>
        private EventComponent _eventComponent;
        private UIComponent _uiComponent;

        public void CloseUIForm(int serialId, Action<CloseUIFormSyncTaskInfo> onComplete)
        {
            InternalCloseUIForm(serialId, null, onComplete);
        }

        public void CloseUIForm(int serialId, object userData, Action<CloseUIFormSyncTaskInfo> onComplete)
        {
            InternalCloseUIForm(serialId, userData, onComplete);
        }

        public void CloseUIForm(UIForm uiForm, Action<CloseUIFormSyncTaskInfo> onComplete)
        {
            InternalCloseUIForm(uiForm, null, onComplete);
        }

        public void CloseUIForm(UIForm uiForm, object userData, Action<CloseUIFormSyncTaskInfo> onComplete)
        {
            InternalCloseUIForm(uiForm, userData, onComplete);
        }

        /// <summary>
        /// Starts the close, then removes any loading entry whose serial id matches. The dictionary
        /// is keyed by asset name, so the entry has to be found by scanning its values.
        /// </summary>
        private void InternalCloseUIForm(int serialId, object userData, Action<CloseUIFormSyncTaskInfo> onComplete)
        {
            var taskInfo = CloseUIFormSyncTaskInfo.Create();
            if (onComplete != null)
            {
                taskInfo.OnCompleteCallback += onComplete;
            }

            taskInfo.UserData = userData;
            _uiComponent.CloseUIForm(serialId, taskInfo);

            if (_isLoadingUIFormDic.ContainsValue(serialId))
            {
                foreach (var item in _isLoadingUIFormDic)
                {
                    if (item.Value != serialId)
                        continue;
                    
                    // Returning right after Remove matters: continuing the foreach after changing
                    // the dictionary would make the enumerator throw.
                    _isLoadingUIFormDic.Remove(item.Key);
                    return;
                }
            }
        }

        /// <summary>
        /// Closing by form instance leaves the loading dictionary alone here. OnCloseUIFormComplete
        /// removes the entry by asset name once the close finishes.
        /// </summary>
        private void InternalCloseUIForm(UIForm uiForm, object userData, Action<CloseUIFormSyncTaskInfo> onComplete)
        {
            var taskInfo = CloseUIFormSyncTaskInfo.Create();
            if (onComplete != null)
            {
                taskInfo.OnCompleteCallback += onComplete;
            }

            taskInfo.UserData = userData;
            _uiComponent.CloseUIForm(uiForm, taskInfo);
        }

        /// <summary>
        /// Routes a close-complete event to its task record, which runs the caller's callback and
        /// returns itself to the pool.
        /// </summary>
        private void OnCloseUIFormComplete(object sender, GameEventArgs e)
        {
            var eventArgs = e as CloseUIFormCompleteEventArgs;
            if (eventArgs == null)
            {
                return;
            }

            var taskInfo = eventArgs.UserData as CloseUIFormSyncTaskInfo;
            if (taskInfo == null)
            {
                return;
            }

            taskInfo.OnComplete(eventArgs);
            
            // The asset name comes from the event, not the task record, because OnComplete has
            // already released and cleared the record.
            var assetName = eventArgs.UIFormAssetName;

            if (_isLoadingUIFormDic.ContainsKey(assetName))
            {
                _isLoadingUIFormDic.Remove(assetName);
            }
        }

        private void Awake()
        {
            // Parents this object under the same parent as the base component's object.
            transform.SetParent(GameEntry.BaseComponent.transform.parent);            
            _eventComponent = GameEntry.EventComponent;
            _uiComponent = GameEntry.UIComponent;
            // Subscription happens only here; without it no request started through this class
            // would ever complete.
            Subscribe();
        }

        private void Subscribe()
        {
            _eventComponent.Subscribe(OpenUIFormDependencyAssetEventArgs.EventId, OnOpenUIFormDependency);
            _eventComponent.Subscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUIFormSuccess);
            _eventComponent.Subscribe(OpenUIFormFailureEventArgs.EventId, OnOpenUIFormFailure);
            _eventComponent.Subscribe(OpenUIFormUpdateEventArgs.EventId, OnOpenUIFormUpdate);
            _eventComponent.Subscribe(CloseUIFormCompleteEventArgs.EventId, OnCloseUIFormComplete);
        }

        /// <summary>
        /// Returns false when no open of that asset started here is still pending; serialId is then
        /// 0.
        /// </summary>
        public bool TryGetIsLoadingUIFormSerialId(string assetName, out int serialId)
        {
            return _isLoadingUIFormDic.TryGetValue(assetName, out serialId);
        }

        public void OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, bool pauseCoveredUIForm, Action<OpenUIFormSyncTaskInfo> onComplete)
        {
            InternalOpenUIForm(uiFormAssetName, uiGroupName, priority, pauseCoveredUIForm,
                null, null, null, onComplete);
        }

        public void OpenUIForm(string uiFormAssetName, string uiGroupName, int priority, bool pauseCoveredUIForm,
            object userData, Action<OpenUIFormDependencyAssetEventArgs> onDependency, Action<OpenUIFormUpdateEventArgs> onUpdate,
            Action<OpenUIFormSyncTaskInfo> onComplete)
        {
            InternalOpenUIForm(uiFormAssetName, uiGroupName, priority, pauseCoveredUIForm,
                userData, onDependency, onUpdate, onComplete);
        }

        private void InternalOpenUIForm(string uiFormAssetName, string uiGroupName, int priority, bool pauseCoveredUIForm,
            object userData, Action<OpenUIFormDependencyAssetEventArgs> onDependency, Action<OpenUIFormUpdateEventArgs> onUpdate,
            Action<OpenUIFormSyncTaskInfo> onComplete)
        {
            var taskInfo = OpenUIFormSyncTaskInfo.Create();
            if (onDependency != null)
            {
                taskInfo.OnDependency += onDependency;
            }

            if (onUpdate != null)
            {
                taskInfo.OnUpdate += onUpdate;
            }

            if (onComplete != null)
            {
                taskInfo.OnCompleteCallback += onComplete;
            }

            taskInfo.UserData = userData;
            // The task record is passed as user data so each open event can be matched back to
            // this request.
            var serialId = _uiComponent.OpenUIForm(uiFormAssetName, uiGroupName, priority, pauseCoveredUIForm, taskInfo);

            // Written after the open call returns, so it holds the serial id the UI component
            // assigned to this request.
            _isLoadingUIFormDic[uiFormAssetName] = serialId;
        }

        /// <summary>
        /// Static because it touches no instance state. It only forwards dependency progress to the
        /// record's OnDependency.
        /// </summary>
        private static void OnOpenUIFormDependency(object sender, GameEventArgs e)
        {
            var eventArgs = e as OpenUIFormDependencyAssetEventArgs;
            if (eventArgs == null)
            {
                return;
            }

            var taskInfo = eventArgs.UserData as OpenUIFormSyncTaskInfo;
            if (taskInfo == null)
            {
                return;
            }

            taskInfo.OnDependency?.Invoke(eventArgs);
        }

        /// <summary>
        /// OnSuccess releases the record, so the asset name is read afterwards from the event's
        /// UIForm, not from the record.
        /// </summary>
        private void OnOpenUIFormSuccess(object sender, GameEventArgs e)
        {
            var eventArgs = e as OpenUIFormSuccessEventArgs;
            if (eventArgs == null)
            {
                return;
            }

            var taskInfo = eventArgs.UserData as OpenUIFormSyncTaskInfo;
            if (taskInfo == null)
            {
                return;
            }

            taskInfo.OnSuccess(eventArgs);
            
            var assetName = eventArgs.UIForm.UIFormAssetName;

            if (_isLoadingUIFormDic.ContainsKey(assetName))
            {
                _isLoadingUIFormDic.Remove(assetName);
            }
        }

        private void OnOpenUIFormFailure(object sender, GameEventArgs e)
        {
            var eventArgs = e as OpenUIFormFailureEventArgs;
            if (eventArgs == null)
            {
                return;
            }

            var taskInfo = eventArgs.UserData as OpenUIFormSyncTaskInfo;
            if (taskInfo == null)
            {
                return;
            }

            taskInfo.OnFailure(eventArgs);
            
            // A failure has no UIForm, so the asset name comes straight from the event.
            var assetName = eventArgs.UIFormAssetName;

            if (_isLoadingUIFormDic.ContainsKey(assetName))
            {
                _isLoadingUIFormDic.Remove(assetName);
            }
        }

        /// <summary>
        /// Forwards load progress to the record's OnUpdate; the record stays in use until success
        /// or failure.
        /// </summary>
        private static void OnOpenUIFormUpdate(object sender, GameEventArgs e)
        {
            var eventArgs = e as OpenUIFormUpdateEventArgs;
            if (eventArgs == null)
            {
                return;
            }

            var taskInfo = eventArgs.UserData as OpenUIFormSyncTaskInfo;
            if (taskInfo == null)
            {
                return;
            }

            taskInfo.OnUpdate?.Invoke(eventArgs);
        }
    }
}
