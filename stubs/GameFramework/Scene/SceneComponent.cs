/*
 * Stand-in for UnityGameFramework.Runtime's SceneComponent: LoadScene and UnloadScene go through
 * UnityEngine.SceneManagement additively, by the scene's file name, and finish in a later frame
 * with LoadScene/UnloadScene Success or Failure events.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using GameFramework;
using UnityEngine.SceneManagement;

namespace UnityGameFramework.Runtime
{
    public sealed class SceneComponent : GameFrameworkComponent
    {
        private readonly List<string> _loadedSceneAssetNames = new List<string>();
        private List<Action> _pending = new List<Action>();

        public string[] GetLoadedSceneAssetNames() => _loadedSceneAssetNames.ToArray();

        /// <summary>
        /// Priority is ignored, and nothing checks whether the scene is already loaded or loading.
        /// The framework's SceneComponent throws in those cases and loads by full asset name
        /// through its resource system, not by file name.
        /// </summary>
        public void LoadScene(string sceneAssetName, int priority, object userData)
        {
            var stopwatch = Stopwatch.StartNew();
            _pending.Add(() =>
            {
                try
                {
                    SceneManager.LoadScene(SceneName(sceneAssetName), LoadSceneMode.Additive);
                }
                catch (Exception exception)
                {
                    Log.Warning("Load scene failure, asset name '{0}', error message '{1}'.", sceneAssetName, exception.Message);
                    EventComponent.FireEvent(this, new LoadSceneFailureEventArgs { SceneAssetName = sceneAssetName, ErrorMessage = exception.Message, UserData = userData });
                    return;
                }

                _loadedSceneAssetNames.Add(sceneAssetName);
                EventComponent.FireEvent(this, new LoadSceneUpdateEventArgs { Progress = 1f, UserData = userData });
                EventComponent.FireEvent(this, new LoadSceneSuccessEventArgs { SceneAssetName = sceneAssetName, Duration = (float)stopwatch.Elapsed.TotalSeconds, UserData = userData });
            });
        }

        public void UnloadScene(string sceneAssetName) => UnloadScene(sceneAssetName, null);

        public void UnloadScene(string sceneAssetName, object userData)
        {
            _pending.Add(() =>
            {
                _loadedSceneAssetNames.Remove(sceneAssetName);
                try
                {
                    SceneManager.UnloadSceneAsync(SceneName(sceneAssetName));
                }
                catch (Exception exception)
                {
                    Log.Warning("Unload scene failure, asset name '{0}', error message '{1}'.", sceneAssetName, exception.Message);
                    EventComponent.FireEvent(this, new UnloadSceneFailureEventArgs { SceneAssetName = sceneAssetName, UserData = userData });
                    return;
                }

                EventComponent.FireEvent(this, new UnloadSceneSuccessEventArgs { SceneAssetName = sceneAssetName, UserData = userData });
            });
        }

        private void Update()
        {
            if (_pending.Count == 0)
            {
                return;
            }

            var pending = _pending;
            _pending = new List<Action>();
            foreach (var action in pending)
            {
                action();
            }
        }

        private static string SceneName(string sceneAssetName) => System.IO.Path.GetFileNameWithoutExtension(sceneAssetName);
    }
}
