// Part of the UnityEngine stand-in's player loop: the registry of GameObjects and the component
// lifecycle (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy) called by reflection on
// the most-derived declaration, as Unity's messages are, and destruction at the end of the frame.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    internal static class Lifecycle
    {
        internal sealed class Messages
        {
            public MethodInfo Awake, OnEnable, OnDisable, Start, Update, LateUpdate, OnDestroy, OnApplicationQuit;
        }

        private static readonly Dictionary<Type, Messages> s_Messages = new Dictionary<Type, Messages>();
        private static readonly List<GameObject> s_Objects = new List<GameObject>();
        private static readonly List<Behaviour> s_Live = new List<Behaviour>();
        private static readonly List<KeyValuePair<Object, float>> s_PendingDestroy = new List<KeyValuePair<Object, float>>();
        private static bool s_ObjectsDirty;
        private static bool s_LiveDirty;

        #region Registry

        internal static void Register(GameObject go) => s_Objects.Add(go);

        private static GameObject[] AllObjects()
        {
            if (s_ObjectsDirty)
            {
                s_Objects.RemoveAll(o => o.m_Destroyed);
                s_ObjectsDirty = false;
            }
            return s_Objects.ToArray();
        }

        /// <summary>Live GameObjects in scenes (not assets, not destroyed), active or not.</summary>
        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject go in AllObjects())
                if (!go.m_Destroyed && go.m_Transform.root.m_GameObject.m_Scene != 0) yield return go;
        }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            foreach (GameObject go in SceneObjects())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go))
                {
                    yield return go;
                    continue;
                }
                foreach (Component c in go.m_Components.ToArray())
                    if (!c.m_Destroyed && type.IsInstanceOfType(c)) yield return c;
            }
        }

        /// <summary>The object and its descendants, depth first; without includeInactive the descendants
        /// skip inactive children (the object itself always counts, as in GetComponentInChildren).</summary>
        internal static List<GameObject> Descendants(GameObject go, bool includeInactive)
        {
            var result = new List<GameObject>();
            Collect(go.m_Transform, includeInactive, result);
            return result;
        }

        private static void Collect(Transform t, bool includeInactive, List<GameObject> result)
        {
            result.Add(t.m_GameObject);
            foreach (Transform child in t.m_Children)
                if (includeInactive || child.m_GameObject.m_ActiveSelf) Collect(child, includeInactive, result);
        }

        /// <summary>True when the object's components run: active in the hierarchy of a scene.</summary>
        internal static bool IsLive(GameObject go) => !go.m_Destroyed && go.activeInHierarchy && go.m_Transform.root.m_GameObject.m_Scene != 0;

        #endregion

        #region Messages

        internal static Messages GetMessages(Type type)
        {
            if (s_Messages.TryGetValue(type, out Messages m)) return m;
            m = new Messages
            {
                Awake = Find(type, "Awake"),
                OnEnable = Find(type, "OnEnable"),
                OnDisable = Find(type, "OnDisable"),
                Start = Find(type, "Start"),
                Update = Find(type, "Update"),
                LateUpdate = Find(type, "LateUpdate"),
                OnDestroy = Find(type, "OnDestroy"),
                OnApplicationQuit = Find(type, "OnApplicationQuit")
            };
            s_Messages[type] = m;
            return m;
        }

        private static MethodInfo Find(Type type, string name)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
            {
                MethodInfo m = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly,
                    null, Type.EmptyTypes, null);
                if (m != null) return m;
            }
            return null;
        }

        internal static object Call(Component c, MethodInfo m, object[] args = null)
        {
            if (m == null) return null;
            try
            {
                return m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e, c);
                return null;
            }
        }

        #endregion

        #region Activation

        /// <summary>Brings a component to life if its object is live: Awake once, then OnEnable if enabled.</summary>
        internal static void Activate(Component c)
        {
            if (c.m_Destroyed) return;
            GameObject go = c.m_GameObject;
            if (!IsLive(go)) return;
            Messages m = GetMessages(c.GetType());
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is Behaviour live) s_Live.Add(live);
                Call(c, m.Awake);
                if (c.m_Destroyed || !IsLive(go)) return;
            }
            if (c is Behaviour b && b.m_Enabled && !c.m_OnEnabled)
            {
                c.m_OnEnabled = true;
                Call(c, m.OnEnable);
            }
        }

        private static void Deactivate(Component c, bool objectLive)
        {
            if (c.m_OnEnabled)
            {
                c.m_OnEnabled = false;
                Call(c, GetMessages(c.GetType()).OnDisable);
            }
            if (!objectLive && c is MonoBehaviour mb) mb.StopAllCoroutines();
        }

        /// <summary>After a change of active state or parent: wakes, enables or disables the subtree's components.</summary>
        internal static void Refresh(GameObject root)
        {
            foreach (GameObject go in Descendants(root, true))
            {
                foreach (Component c in go.m_Components.ToArray())
                {
                    bool live = IsLive(go);
                    if (live) Activate(c);
                    else Deactivate(c, false);
                }
            }
        }

        internal static void OnEnabledChanged(Behaviour b)
        {
            if (b.m_Destroyed || b.m_GameObject == null) return;
            if (b.m_Enabled) Activate(b);
            else Deactivate(b, true);
        }

        #endregion

        #region Frame phases

        private static Behaviour[] LiveSnapshot()
        {
            if (s_LiveDirty)
            {
                s_Live.RemoveAll(b => b.m_Destroyed);
                s_LiveDirty = false;
            }
            return s_Live.ToArray();
        }

        internal static void RunStarts()
        {
            foreach (Behaviour b in LiveSnapshot())
            {
                if (b.m_Destroyed || !b.m_OnEnabled || b.m_Started) continue;
                b.m_Started = true;
                object result = Call(b, GetMessages(b.GetType()).Start);
                if (result is System.Collections.IEnumerator routine && b is MonoBehaviour mb && IsLive(mb.m_GameObject))
                    Coroutine.Start(mb, routine);
            }
        }

        internal static void RunUpdates() => RunPhase(m => m.Update);

        internal static void RunLateUpdates() => RunPhase(m => m.LateUpdate);

        private static void RunPhase(Func<Messages, MethodInfo> pick)
        {
            foreach (Behaviour b in LiveSnapshot())
            {
                if (b.m_Destroyed || !b.m_OnEnabled || !b.m_Started) continue;
                MethodInfo m = pick(GetMessages(b.GetType()));
                if (m != null) Call(b, m);
            }
        }

        internal static void RunApplicationQuit()
        {
            foreach (Behaviour b in LiveSnapshot())
                if (!b.m_Destroyed) Call(b, GetMessages(b.GetType()).OnApplicationQuit);
        }

        #endregion

        #region Destroy

        internal static void ScheduleDestroy(Object obj, float t) =>
            s_PendingDestroy.Add(new KeyValuePair<Object, float>(obj, t > 0f ? Time.time + t : float.NegativeInfinity));

        /// <summary>End of frame: destroys what Destroy asked for (and what its OnDestroy asks for in turn).</summary>
        internal static void ProcessDestroys()
        {
            for (int round = 0; round < 16; round++)
            {
                var due = new List<Object>();
                float now = Time.time;
                s_PendingDestroy.RemoveAll(p =>
                {
                    if (p.Value > now) return false;
                    due.Add(p.Key);
                    return true;
                });
                if (due.Count == 0) return;
                foreach (Object obj in due) DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed) return;
            switch (obj)
            {
                case GameObject go:
                    DestroyGameObject(go);
                    break;
                case Transform t:
                    Debug.LogError("Destroying the transform component is not allowed; destroy the GameObject instead.");
                    break;
                case Component c:
                    DestroyComponent(c);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        /// <summary>
        /// Unity refuses, with an error, to destroy a component that another component on the same
        /// object requires through RequireComponent. This stub removes it without that check.
        /// </summary>
        private static void DestroyComponent(Component c)
        {
            Deactivate(c, false);
            if (c.m_Awoken) Call(c, GetMessages(c.GetType()).OnDestroy);
            c.m_GameObject.m_Components.Remove(c);
            c.m_Destroyed = true;
            s_LiveDirty = true;
        }

        private static void DestroyGameObject(GameObject go)
        {
            List<GameObject> subtree = Descendants(go, true);
            Transform t = go.m_Transform;
            if (t.m_Parent != null)
            {
                t.m_Parent.m_Children.Remove(t);
                t.m_Parent = null;
            }
            foreach (GameObject g in subtree)
                foreach (Component c in g.m_Components.ToArray())
                    Deactivate(c, false);
            foreach (GameObject g in subtree)
                foreach (Component c in g.m_Components.ToArray())
                    if (c.m_Awoken && !c.m_Destroyed) Call(c, GetMessages(c.GetType()).OnDestroy);
            foreach (GameObject g in subtree)
            {
                foreach (Component c in g.m_Components) c.m_Destroyed = true;
                g.m_Destroyed = true;
            }
            s_ObjectsDirty = true;
            s_LiveDirty = true;
        }

        /// <summary>Destroys at once every scene root the filter accepts (scene unload, restart, quit).</summary>
        internal static void DestroyRoots(Func<GameObject, bool> filter)
        {
            foreach (GameObject go in AllObjects())
                if (!go.m_Destroyed && go.m_Transform.m_Parent == null && go.m_Scene != 0 && filter(go)) DestroyGameObject(go);
            s_PendingDestroy.RemoveAll(p => p.Key.m_Destroyed);
        }

        #endregion
    }
}
