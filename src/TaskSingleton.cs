/*
 * Sets up the shared task service. On Awake it moves its object beside the framework's base
 * component and caches every framework component it needs from GameEntry. It then subscribes
 * handlers to each component's progress and completion events. The cached UI and download
 * components are the ones the close and download coroutines call, and the subscribed events carry
 * back the task infos those coroutines wait on, so subscription must happen before any task is
 * started. The timeout constant is shared by every task-returning method.
 */
using System;
using GameFramework.Event;
using SyriLia.UnityTasks;
using UnityEngine;
using UnityGameFramework.Runtime;
using EventComponent = UnityGameFramework.Runtime.EventComponent;

namespace SolraDor
{
    public sealed partial class TaskSingleton : LazyMonoSingleton<TaskSingleton>
    {
        /// <summary>
        /// 5 × 60,000 = 300,000 ms, five minutes; every task's cancellation token is set to fire
        /// this long after the task is created.
        /// </summary>
        public const int CANCEL_MILLISECONDS_DELAY = 5 * 60000;
        /// <summary>
        /// These fields are filled once in Awake from GameEntry, and the methods that use them
        /// assume Awake has already run.
        /// </summary>
        private EventComponent _eventComponent;
        private ConfigComponent _configComponent;
        private DataTableComponent _dataTableComponent;
        private LocalizationComponent _localizationComponent;
        private UIComponent _uiComponent;
        private SceneComponent _sceneComponent;
        private ResourceComponent _resourceComponent;
        private EntityComponent _entityComponent;
        private DownloadComponent _downloadComponent;
        private SoundComponent _soundComponent;
        private WebRequestComponent _webRequestComponent;

        private void Awake()
        {
            // Reparents the singleton under the same parent as the framework's base component, so
            // it sits beside the framework components in the scene hierarchy.
            transform.SetParent(GameEntry.BaseComponent.transform.parent);
            _eventComponent = GameEntry.EventComponent;
            _configComponent = GameEntry.ConfigComponent;
            _dataTableComponent = GameEntry.DataTableComponent;
            _localizationComponent = GameEntry.LocalizationComponent;
            _uiComponent = GameEntry.UIComponent;
            _sceneComponent = GameEntry.SceneComponent;
            _resourceComponent = GameEntry.ResourceComponent;
            _entityComponent = GameEntry.EntityComponent;
            _downloadComponent = GameEntry.DownloadComponent;
            _soundComponent = GameEntry.SoundComponent;
            _webRequestComponent = GameEntry.WebRequestComponent;

            // Must follow the assignments above, because Subscribe uses _eventComponent and
            // calling it first would throw a NullReferenceException.
            Subscribe();
        }

        /// <summary>
        /// Most operations get four events: dependency asset, success, failure and update. UI forms
        /// and entities also get their close or hide completion, scenes get unload success and
        /// failure, and downloads and web requests get a start event instead of a dependency event.
        /// Each event id is bound to exactly one handler here.
        /// </summary>
        private void Subscribe()
        {
            _eventComponent.Subscribe(LoadConfigDependencyAssetEventArgs.EventId, OnLoadConfigDependency);
            _eventComponent.Subscribe(LoadConfigSuccessEventArgs.EventId, OnLoadConfigSuccess);
            _eventComponent.Subscribe(LoadConfigFailureEventArgs.EventId, OnLoadConfigFailure);
            _eventComponent.Subscribe(LoadConfigUpdateEventArgs.EventId, OnLoadConfigUpdate);

            _eventComponent.Subscribe(LoadDataTableDependencyAssetEventArgs.EventId, OnLoadDataTableDependency);
            _eventComponent.Subscribe(LoadDataTableSuccessEventArgs.EventId, OnLoadDataTableSuccess);
            _eventComponent.Subscribe(LoadDataTableFailureEventArgs.EventId, OnLoadDataTableFailure);
            _eventComponent.Subscribe(LoadDataTableUpdateEventArgs.EventId, OnLoadDataTableUpdate);

            _eventComponent.Subscribe(LoadDictionaryDependencyAssetEventArgs.EventId, OnLoadDictionaryDependency);
            _eventComponent.Subscribe(LoadDictionarySuccessEventArgs.EventId, OnLoadDictionarySuccess);
            _eventComponent.Subscribe(LoadDictionaryFailureEventArgs.EventId, OnLoadDictionaryFailure);
            _eventComponent.Subscribe(LoadDictionaryUpdateEventArgs.EventId, OnLoadDictionaryUpdate);

            _eventComponent.Subscribe(OpenUIFormDependencyAssetEventArgs.EventId, OnOpenUIFormDependency);
            _eventComponent.Subscribe(OpenUIFormSuccessEventArgs.EventId, OnOpenUIFormSuccess);
            _eventComponent.Subscribe(OpenUIFormFailureEventArgs.EventId, OnOpenUIFormFailure);
            _eventComponent.Subscribe(OpenUIFormUpdateEventArgs.EventId, OnOpenUIFormUpdate);
            // Routes close results to OnCloseUIFormComplete, which completes the
            // CloseUIFormTaskInfo that was passed as user data.
            _eventComponent.Subscribe(CloseUIFormCompleteEventArgs.EventId, OnCloseUIFormComplete);

            _eventComponent.Subscribe(LoadSceneDependencyAssetEventArgs.EventId, OnLoadSceneDependency);
            _eventComponent.Subscribe(LoadSceneSuccessEventArgs.EventId, OnLoadSceneSuccess);
            _eventComponent.Subscribe(LoadSceneFailureEventArgs.EventId, OnLoadSceneFailure);
            _eventComponent.Subscribe(LoadSceneUpdateEventArgs.EventId, OnLoadSceneUpdate);
            _eventComponent.Subscribe(UnloadSceneSuccessEventArgs.EventId, OnUnloadSceneSuccess);
            _eventComponent.Subscribe(UnloadSceneFailureEventArgs.EventId, OnUnloadSceneFailure);

            _eventComponent.Subscribe(ShowEntityDependencyAssetEventArgs.EventId, OnShowEntityDependency);
            _eventComponent.Subscribe(ShowEntitySuccessEventArgs.EventId, OnShowEntitySuccess);
            _eventComponent.Subscribe(ShowEntityFailureEventArgs.EventId, OnShowEntityFailure);
            _eventComponent.Subscribe(ShowEntityUpdateEventArgs.EventId, OnShowEntityUpdate);
            _eventComponent.Subscribe(HideEntityCompleteEventArgs.EventId, OnHideEntityComplete);

            // The start and update events carry the same argument types as the onStart and
            // onUpdate callbacks that Download accepts.
            _eventComponent.Subscribe(DownloadStartEventArgs.EventId, OnDownloadStart);
            _eventComponent.Subscribe(DownloadSuccessEventArgs.EventId, OnDownloadSuccess);
            _eventComponent.Subscribe(DownloadFailureEventArgs.EventId, OnDownloadFailure);
            _eventComponent.Subscribe(DownloadUpdateEventArgs.EventId, OnDownloadUpdate);

            _eventComponent.Subscribe(PlaySoundDependencyAssetEventArgs.EventId, OnPlaySoundDependency);
            _eventComponent.Subscribe(PlaySoundSuccessEventArgs.EventId, OnPlaySoundSuccess);
            _eventComponent.Subscribe(PlaySoundFailureEventArgs.EventId, OnPlaySoundFailure);
            _eventComponent.Subscribe(PlaySoundUpdateEventArgs.EventId, OnPlaySoundUpdate);

            // Web requests have no update event here; only start, success and failure are
            // subscribed.
            _eventComponent.Subscribe(WebRequestStartEventArgs.EventId, OnWebRequestStart);
            _eventComponent.Subscribe(WebRequestSuccessEventArgs.EventId, OnWebRequestSuccess);
            _eventComponent.Subscribe(WebRequestFailureEventArgs.EventId, OnWebRequestFailure);
        }
    }
}
