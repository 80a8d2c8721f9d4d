/*
 * Runs plain callbacks on Unity's main loop for code that has no component of its own. One hidden
 * object, made on first use and kept across scene loads, calls every added update action each
 * frame, runs added enumerators as its coroutines and calls every added quit action when it is
 * destroyed, that is when the application ends. It also ticks ForegroundProcessor's timed actions
 * each frame. Its first use must come from the main thread.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.Processor
{
    public sealed class MonoProcessor : MonoBehaviour
    {
        private static readonly List<Action> _updateActions = new List<Action>();
        private static readonly List<Action> _quitActions = new List<Action>();
        private static MonoProcessor _instance;

        internal static MonoProcessor Instance
        {
            get
            {
                // Unity's null check also catches an instance destroyed by a scene restart.
                if (_instance == null)
                {
                    var go = new GameObject(nameof(MonoProcessor));
                    DontDestroyOnLoad(go);
                    _instance = go.AddComponent<MonoProcessor>();
                }

                return _instance;
            }
        }

        public static void AddUpdate(Action action)
        {
            _ = Instance;
            _updateActions.Add(action);
        }

        public static void RemoveUpdate(Action action) => _updateActions.Remove(action);

        public static void AddQuit(Action action)
        {
            _ = Instance;
            _quitActions.Add(action);
        }

        public static void RemoveQuit(Action action) => _quitActions.Remove(action);

        /// <summary>
        /// Stopping needs the same enumerator instance that was added.
        /// </summary>
        public static void AddEnumerator(IEnumerator enumerator) => Instance.StartCoroutine(enumerator);

        public static void RemoveEnumerator(IEnumerator enumerator)
        {
            if (_instance != null) _instance.StopCoroutine(enumerator);
        }

        private void Update()
        {
            // Copies, so that an action may add or remove actions while they run.
            foreach (var action in _updateActions.ToArray()) action();
            ForegroundProcessor.RunDueActions();
        }

        private void OnDestroy()
        {
            foreach (var action in _quitActions.ToArray()) action();
        }
    }
}
