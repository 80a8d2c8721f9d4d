/*
 * Provides one MonoBehaviour that turns Unity's per-frame Update and its OnDestroy into C# events
 * and exposes coroutine start and stop. Callers reach it through Instance, which reuses an
 * executor already in the scene or creates a new one on first access.
 */
using System;
using System.Collections;
using UnityEngine;

namespace SyriLia.UnityTasks
{
    internal class UnityExecutor : MonoBehaviour
    {
        private static UnityExecutor _instance;
        internal static UnityExecutor Instance
        {
            get 
            {
                // The lookup runs only while the cached reference compares equal to null, which
                // includes the case where the executor's object was destroyed.
                if (_instance == null)
                    _instance = GetComponentSafely();

                return _instance;
            }
        }

        private static UnityExecutor GetComponentSafely()
        {
            UnityExecutor[] executors = FindObjectsByType<UnityExecutor>(FindObjectsSortMode.None);
            return (executors != null && executors.Length > 0) ? executors[0] : GenerateComponent();
        }

        private static UnityExecutor GenerateComponent()
        {
            GameObject go = new GameObject("UnityTaskExecutor");
            // Keeping the object across scene loads lets subscribers keep receiving Update after a
            // scene change.
            DontDestroyOnLoad(go);
            return go.AddComponent<UnityExecutor>();
        }

        internal event Action UpdateEvent;
        internal event Action QuitEvent;

        private void Update() => UpdateEvent?.Invoke();
        private void OnDestroy() => QuitEvent?.Invoke();
        /// <summary>
        /// These hide the base methods and return nothing. Stopping therefore relies on passing the
        /// same IEnumerator instance that was started.
        /// </summary>
        internal new void StartCoroutine(IEnumerator routine) => base.StartCoroutine(routine);
        internal new void StopCoroutine(IEnumerator routine) => base.StopCoroutine(routine);
    }
}
