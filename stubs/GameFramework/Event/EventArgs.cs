/*
 * Stand-in for UnityGameFramework.Runtime's event args: one class an event, each with its static
 * EventId, the members the project reads and the user data given to the call that raised it.
 * Only these twins exist (no GameFramework-core copies), so files importing both namespaces bind
 * them unambiguously.
 */
using System;
using GameFramework.Entity;
using GameFramework.Event;
using GameFramework.Sound;
using GameFramework.UI;

namespace UnityGameFramework.Runtime
{
    /// <summary>
    /// Unlike UnityGameFramework, where every event args class has a static Create that takes an
    /// instance from the reference pool and a Clear override that resets its members, the classes
    /// in this stub are built with object initializers and inherit a Clear that does nothing.
    /// </summary>
    public sealed class LoadConfigSuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadConfigSuccessEventArgs).GetHashCode();
        public override int Id => EventId;
        public string ConfigAssetName { get; internal set; }
        public float Duration { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class LoadConfigFailureEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadConfigFailureEventArgs).GetHashCode();
        public override int Id => EventId;
        public string ConfigAssetName { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public object UserData { get; internal set; }
    }

    /// <summary>
    /// Only UserData is kept here, while UnityGameFramework's update event also carries the config
    /// asset name and a Progress value, and its dependency-asset event the dependency asset name
    /// with loaded and total counts. The other Update and DependencyAsset classes below likewise
    /// omit members that UnityGameFramework's versions carry.
    /// </summary>
    public sealed class LoadConfigUpdateEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadConfigUpdateEventArgs).GetHashCode();
        public override int Id => EventId;
        public object UserData { get; internal set; }
    }

    public sealed class LoadConfigDependencyAssetEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadConfigDependencyAssetEventArgs).GetHashCode();
        public override int Id => EventId;
        public object UserData { get; internal set; }
    }

    public sealed class LoadDataTableSuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadDataTableSuccessEventArgs).GetHashCode();
        public override int Id => EventId;
        public string DataTableAssetName { get; internal set; }
        public float Duration { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class LoadDataTableFailureEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadDataTableFailureEventArgs).GetHashCode();
        public override int Id => EventId;
        public string DataTableAssetName { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class LoadDataTableUpdateEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadDataTableUpdateEventArgs).GetHashCode();
        public override int Id => EventId;
        public object UserData { get; internal set; }
    }

    public sealed class LoadDataTableDependencyAssetEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadDataTableDependencyAssetEventArgs).GetHashCode();
        public override int Id => EventId;
        public object UserData { get; internal set; }
    }

    public sealed class LoadDictionarySuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadDictionarySuccessEventArgs).GetHashCode();
        public override int Id => EventId;
        public string DictionaryAssetName { get; internal set; }
        public float Duration { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class LoadDictionaryFailureEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadDictionaryFailureEventArgs).GetHashCode();
        public override int Id => EventId;
        public string DictionaryAssetName { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class LoadDictionaryUpdateEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadDictionaryUpdateEventArgs).GetHashCode();
        public override int Id => EventId;
        public object UserData { get; internal set; }
    }

    public sealed class LoadDictionaryDependencyAssetEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadDictionaryDependencyAssetEventArgs).GetHashCode();
        public override int Id => EventId;
        public object UserData { get; internal set; }
    }

    public sealed class LoadSceneSuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadSceneSuccessEventArgs).GetHashCode();
        public override int Id => EventId;
        public string SceneAssetName { get; internal set; }
        public float Duration { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class LoadSceneFailureEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadSceneFailureEventArgs).GetHashCode();
        public override int Id => EventId;
        public string SceneAssetName { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public object UserData { get; internal set; }
    }

    /// <summary>
    /// Progress is kept, but the SceneAssetName that UnityGameFramework's scene update event
    /// carries is not.
    /// </summary>
    public sealed class LoadSceneUpdateEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadSceneUpdateEventArgs).GetHashCode();
        public override int Id => EventId;
        public float Progress { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class LoadSceneDependencyAssetEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(LoadSceneDependencyAssetEventArgs).GetHashCode();
        public override int Id => EventId;
        public object UserData { get; internal set; }
    }

    public sealed class UnloadSceneSuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(UnloadSceneSuccessEventArgs).GetHashCode();
        public override int Id => EventId;
        public string SceneAssetName { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class UnloadSceneFailureEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(UnloadSceneFailureEventArgs).GetHashCode();
        public override int Id => EventId;
        public string SceneAssetName { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class OpenUIFormSuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(OpenUIFormSuccessEventArgs).GetHashCode();
        public override int Id => EventId;
        public UIForm UIForm { get; internal set; }
        public float Duration { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class OpenUIFormFailureEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(OpenUIFormFailureEventArgs).GetHashCode();
        public override int Id => EventId;
        public int SerialId { get; internal set; }
        public string UIFormAssetName { get; internal set; }
        public string UIGroupName { get; internal set; }
        public bool PauseCoveredUIForm { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class OpenUIFormUpdateEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(OpenUIFormUpdateEventArgs).GetHashCode();
        public override int Id => EventId;
        public string UIFormAssetName { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class OpenUIFormDependencyAssetEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(OpenUIFormDependencyAssetEventArgs).GetHashCode();
        public override int Id => EventId;
        public string UIFormAssetName { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class CloseUIFormCompleteEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(CloseUIFormCompleteEventArgs).GetHashCode();
        public override int Id => EventId;
        public int SerialId { get; internal set; }
        public string UIFormAssetName { get; internal set; }
        public IUIGroup UIGroup { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class ShowEntitySuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(ShowEntitySuccessEventArgs).GetHashCode();
        public override int Id => EventId;
        public Entity Entity { get; internal set; }
        public Type EntityLogicType { get; internal set; }
        public float Duration { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class ShowEntityFailureEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(ShowEntityFailureEventArgs).GetHashCode();
        public override int Id => EventId;
        public int EntityId { get; internal set; }
        public Type EntityLogicType { get; internal set; }
        public string EntityAssetName { get; internal set; }
        public string EntityGroupName { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class ShowEntityUpdateEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(ShowEntityUpdateEventArgs).GetHashCode();
        public override int Id => EventId;
        public object UserData { get; internal set; }
    }

    public sealed class ShowEntityDependencyAssetEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(ShowEntityDependencyAssetEventArgs).GetHashCode();
        public override int Id => EventId;
        public object UserData { get; internal set; }
    }

    public sealed class HideEntityCompleteEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(HideEntityCompleteEventArgs).GetHashCode();
        public override int Id => EventId;
        public int EntityId { get; internal set; }
        public string EntityAssetName { get; internal set; }
        public IEntityGroup EntityGroup { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class PlaySoundSuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(PlaySoundSuccessEventArgs).GetHashCode();
        public override int Id => EventId;
        public int SerialId { get; internal set; }
        public string SoundAssetName { get; internal set; }
        public ISoundAgent SoundAgent { get; internal set; }
        public float Duration { get; internal set; }
        public Entity BindingEntity { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class PlaySoundFailureEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(PlaySoundFailureEventArgs).GetHashCode();
        public override int Id => EventId;
        public int SerialId { get; internal set; }
        public string SoundAssetName { get; internal set; }
        public string SoundGroupName { get; internal set; }
        public PlaySoundParams PlaySoundParams { get; internal set; }
        public Entity BindingEntity { get; internal set; }
        public PlaySoundErrorCode ErrorCode { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class PlaySoundUpdateEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(PlaySoundUpdateEventArgs).GetHashCode();
        public override int Id => EventId;
        public object UserData { get; internal set; }
    }

    public sealed class PlaySoundDependencyAssetEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(PlaySoundDependencyAssetEventArgs).GetHashCode();
        public override int Id => EventId;
        public object UserData { get; internal set; }
    }

    /// <summary>
    /// UnityGameFramework's download start and update events also carry the serial id, download
    /// path, URI and current length. Here only UserData is set, so a handler can tell two downloads
    /// apart only by their user data.
    /// </summary>
    public sealed class DownloadStartEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(DownloadStartEventArgs).GetHashCode();
        public override int Id => EventId;
        public object UserData { get; internal set; }
    }

    public sealed class DownloadUpdateEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(DownloadUpdateEventArgs).GetHashCode();
        public override int Id => EventId;
        public object UserData { get; internal set; }
    }

    public sealed class DownloadSuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(DownloadSuccessEventArgs).GetHashCode();
        public override int Id => EventId;
        public int SerialId { get; internal set; }
        public string DownloadPath { get; internal set; }
        public string DownloadUri { get; internal set; }
        public long CurrentLength { get; internal set; }
        public object UserData { get; internal set; }
    }

    public sealed class DownloadFailureEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(DownloadFailureEventArgs).GetHashCode();
        public override int Id => EventId;
        public int SerialId { get; internal set; }
        public string DownloadPath { get; internal set; }
        public string DownloadUri { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public object UserData { get; internal set; }
    }

    /// <summary>
    /// UnityGameFramework's start event also gives the serial id and the URI, while here only
    /// UserData is carried.
    /// </summary>
    public sealed class WebRequestStartEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(WebRequestStartEventArgs).GetHashCode();
        public override int Id => EventId;
        public object UserData { get; internal set; }
    }

    public sealed class WebRequestSuccessEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(WebRequestSuccessEventArgs).GetHashCode();
        public override int Id => EventId;
        public int SerialId { get; internal set; }
        public string WebRequestUri { get; internal set; }
        internal byte[] WebResponseBytes { get; set; }
        public byte[] GetWebResponseBytes() => WebResponseBytes;
        public object UserData { get; internal set; }
    }

    public sealed class WebRequestFailureEventArgs : GameEventArgs
    {
        public static readonly int EventId = typeof(WebRequestFailureEventArgs).GetHashCode();
        public override int Id => EventId;
        public int SerialId { get; internal set; }
        public string WebRequestUri { get; internal set; }
        public string ErrorMessage { get; internal set; }
        public object UserData { get; internal set; }
    }
}
