/*
 * Gives each derived component type one lazily found or created instance. The first read of
 * Instance searches the loaded scene and reuses the single match, throws if there is more than
 * one, and otherwise builds a new object that is kept across scene loads.
 */
using UnityEngine;

namespace SolraDor
{
    public abstract class LazyMonoSingleton<T> : MonoBehaviour where T : LazyMonoSingleton<T>
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                // Unity's overloaded null check also treats a destroyed instance as null, so a
                // later read searches again.
                if (_instance == null)
                {
                    _instance = GetComponentSafely();
                }

                return _instance;
            }
        }

        private static T GetComponentSafely()
        {
            var derivedComponents = FindObjectsByType<T>(FindObjectsSortMode.None);

            if (derivedComponents == null || derivedComponents.Length == 0)
            {
                return GenerateComponent();
            }

            if (derivedComponents.Length > 1)
            {
                throw new System.Exception(
                    $"There are multiple components of referenceType {typeof(T)}.");
            }

            var derivedC = derivedComponents[0];
            return derivedC;
        }

        private static T GenerateComponent()
        {
            var gameObject = new GameObject($"LazyMonoSingleton - {typeof(T)}");
            DontDestroyOnLoad(gameObject);

            return gameObject.AddComponent<T>();
        }
    }
}
