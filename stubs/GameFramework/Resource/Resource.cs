/*
 * Stand-in for GameFramework.Resource and UnityGameFramework.Runtime's ResourceComponent in editor
 * resource mode: an asset name is its path ("Assets/GameMain/..."), read from disk through
 * UnityEditor.AssetDatabase; a load completes in a later frame through its callbacks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using GameFramework;
using GameFramework.Resource;

namespace GameFramework.Resource
{
    public enum ResourceMode : byte
    {
        Unspecified = 0,
        Package
    }

    public enum HasAssetResult : byte
    {
        NotExist = 0,
        AssetOnDisk
    }

    public enum LoadResourceStatus : byte
    {
        Success = 0,
        NotExist
    }

    public delegate void InitResourcesCompleteCallback();
    public delegate void LoadAssetSuccessCallback(string assetName, object asset, float duration, object userData);
    public delegate void LoadAssetFailureCallback(string assetName, LoadResourceStatus status, string errorMessage, object userData);
    public delegate void LoadAssetUpdateCallback(string assetName, float progress, object userData);
    public delegate void LoadAssetDependencyAssetCallback(string assetName, string dependencyAssetName, int loadedCount, int totalCount, object userData);

    public sealed class LoadAssetCallbacks
    {
        public LoadAssetCallbacks(LoadAssetSuccessCallback loadAssetSuccessCallback, LoadAssetFailureCallback loadAssetFailureCallback)
            : this(loadAssetSuccessCallback, loadAssetFailureCallback, null, null)
        {
        }

        /// <summary>
        /// The dependency-asset callback is dropped here, so it is never called. The framework's
        /// class keeps it as a fourth property.
        /// </summary>
        public LoadAssetCallbacks(LoadAssetSuccessCallback loadAssetSuccessCallback, LoadAssetFailureCallback loadAssetFailureCallback,
            LoadAssetUpdateCallback loadAssetUpdateCallback, LoadAssetDependencyAssetCallback loadAssetDependencyAssetCallback)
        {
            LoadAssetSuccessCallback = loadAssetSuccessCallback;
            LoadAssetFailureCallback = loadAssetFailureCallback;
            LoadAssetUpdateCallback = loadAssetUpdateCallback;
        }

        public LoadAssetSuccessCallback LoadAssetSuccessCallback { get; }
        public LoadAssetFailureCallback LoadAssetFailureCallback { get; }
        public LoadAssetUpdateCallback LoadAssetUpdateCallback { get; }
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed class ResourceComponent : GameFrameworkComponent
    {
        private sealed class LoadRequest
        {
            public string AssetName;
            public Type AssetType;
            public LoadAssetCallbacks Callbacks;
            public object UserData;
            public Stopwatch Stopwatch;
        }

        private List<LoadRequest> _requests = new List<LoadRequest>();
        private readonly List<InitResourcesCompleteCallback> _initCallbacks = new List<InitResourcesCompleteCallback>();

        public ResourceMode ResourceMode = ResourceMode.Package;

        public void InitResources(InitResourcesCompleteCallback initResourcesCompleteCallback)
        {
            _initCallbacks.Add(initResourcesCompleteCallback);
        }

        /// <summary>
        /// The body is empty in this stub, so the variant is ignored. The framework uses it to pick
        /// variant resources.
        /// </summary>
        public void SetCurrentVariant(string currentVariant)
        {
        }

        public HasAssetResult HasAsset(string assetName)
        {
            return UnityEditor.AssetDatabase.Exists(assetName) ? HasAssetResult.AssetOnDisk : HasAssetResult.NotExist;
        }

        /// <summary>
        /// Priority is ignored here. Every request completes in a later Update, in the order it was
        /// made, rather than through the framework's prioritised load tasks.
        /// </summary>
        public void LoadAsset(string assetName, Type assetType, int priority, LoadAssetCallbacks loadAssetCallbacks, object userData)
        {
            _requests.Add(new LoadRequest
            {
                AssetName = assetName,
                AssetType = assetType,
                Callbacks = loadAssetCallbacks,
                UserData = userData,
                Stopwatch = Stopwatch.StartNew()
            });
        }

        private void Update()
        {
            if (_initCallbacks.Count > 0)
            {
                var initCallbacks = _initCallbacks.ToArray();
                _initCallbacks.Clear();
                foreach (var callback in initCallbacks)
                {
                    callback();
                }
            }

            if (_requests.Count == 0)
            {
                return;
            }

            // Loads asked for while these complete wait for the next frame.
            var requests = _requests;
            _requests = new List<LoadRequest>();
            foreach (var request in requests)
            {
                Complete(request);
            }
        }

        private static void Complete(LoadRequest request)
        {
            var callbacks = request.Callbacks;
            UnityEngine.Object asset = null;
            string errorMessage = null;
            try
            {
                // Art with no file comes back as a blank placeholder from the loader.
                asset = UnityEditor.AssetDatabase.LoadAssetAtPath(request.AssetName, request.AssetType ?? typeof(UnityEngine.Object));
                if (asset == null)
                {
                    errorMessage = Utility.Text.Format("Can not load asset '{0}'.", request.AssetName);
                }
            }
            catch (Exception exception)
            {
                errorMessage = Utility.Text.Format("Can not load asset '{0}' with exception '{1}'.", request.AssetName, exception.Message);
            }

            // Every failure, an exception included, is reported as NotExist here. The framework
            // also has statuses such as TypeError and AssetError.
            if (asset == null)
            {
                if (callbacks.LoadAssetFailureCallback != null)
                {
                    callbacks.LoadAssetFailureCallback(request.AssetName, LoadResourceStatus.NotExist, errorMessage, request.UserData);
                    return;
                }

                throw new GameFrameworkException(errorMessage);
            }

            callbacks.LoadAssetUpdateCallback?.Invoke(request.AssetName, 1f, request.UserData);
            callbacks.LoadAssetSuccessCallback(request.AssetName, asset, (float)request.Stopwatch.Elapsed.TotalSeconds, request.UserData);
        }
    }
}
