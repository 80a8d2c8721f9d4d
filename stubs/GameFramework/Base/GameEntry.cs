/*
 * Stand-in for UnityGameFramework.Runtime's GameEntry registry, GameFrameworkComponent and
 * ShutdownType: every component registers itself in Awake and is fetched by its exact type.
 * Shutdown(Quit) ends the player loop; Shutdown(Restart) builds the launcher scene again.
 */
using System;
using System.Collections.Generic;
using GameFramework;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public enum ShutdownType : byte
    {
        None = 0,
        Restart,
        Quit
    }

    public static class GameEntry
    {
        private static readonly List<GameFrameworkComponent> s_Components = new List<GameFrameworkComponent>();

        public static T GetComponent<T>() where T : GameFrameworkComponent
        {
            return (T)GetComponent(typeof(T));
        }

        public static GameFrameworkComponent GetComponent(Type type)
        {
            foreach (var component in s_Components)
            {
                if (component != null && component.GetType() == type)
                {
                    return component;
                }
            }

            return null;
        }

        public static void Shutdown(ShutdownType shutdownType)
        {
            Log.Info("Shutdown Game Framework ({0})...", shutdownType);
            // Components are dropped here without first shutting down BaseComponent as the Unity
            // framework does, so only the component list and the reference pool are cleared.
            s_Components.Clear();
            ReferencePool.ClearAll();
            switch (shutdownType)
            {
                case ShutdownType.Restart:
                    PlayerLoop.Restart();
                    break;
                case ShutdownType.Quit:
                    Application.Quit();
                    break;
            }
        }

        internal static void RegisterComponent(GameFrameworkComponent gameFrameworkComponent)
        {
            s_Components.RemoveAll(component => component == null);
            if (GetComponent(gameFrameworkComponent.GetType()) != null)
            {
                Log.Error("Game Framework component type '{0}' is already exist.", gameFrameworkComponent.GetType().FullName);
                return;
            }

            s_Components.Add(gameFrameworkComponent);
        }

        /// <summary>Finds a type by full name in every loaded assembly (helper and procedure names).</summary>
        internal static Type FindType(string typeName)
        {
            if (string.IsNullOrEmpty(typeName))
            {
                return null;
            }

            var type = Type.GetType(typeName);
            if (type != null)
            {
                return type;
            }

            foreach (var assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                type = assembly.GetType(typeName);
                if (type != null)
                {
                    return type;
                }
            }

            return null;
        }
    }

    public abstract class GameFrameworkComponent : MonoBehaviour
    {
        protected virtual void Awake()
        {
            GameEntry.RegisterComponent(this);
        }
    }
}
