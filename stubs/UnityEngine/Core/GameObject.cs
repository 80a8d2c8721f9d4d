// Stand-in for UnityEngine.GameObject: a named object in the hierarchy holding components, with active
// state, tag and layer. Objects made by CreateAsset (prefab templates) stay outside every scene: their
// components never come to life, and Instantiate makes live copies of them.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum PrimitiveType
    {
        Sphere = 0,
        Capsule = 1,
        Cylinder = 2,
        Cube = 3,
        Plane = 4,
        Quad = 5
    }

    public sealed class GameObject : Object
    {
        internal Transform m_Transform;
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal int m_Scene;
        private string m_Tag = "Untagged";

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, SceneManager.ActiveHandle) { }

        public GameObject(string name, params Type[] components) : this(name, SceneManager.ActiveHandle)
        {
            foreach (Type t in components) AddComponent(t);
        }

        private GameObject(string name, int scene)
        {
            PlayerLoop.EnsureInitialized();
            this.name = name;
            m_Scene = scene;
            m_Transform = new Transform();
            m_Transform.m_GameObject = this;
            m_Components.Add(m_Transform);
            Lifecycle.Register(this);
        }

        /// <summary>Makes an object outside every scene (an asset such as a prefab template): found by no
        /// Find, never awake, kept over scene loads and restarts; children parented under it are outside too.</summary>
        internal static GameObject CreateAsset(string name) => new GameObject(name, 0);

        public GameObject gameObject => this;

        public Transform transform => m_Transform;

        /// <summary>
        /// Any int is stored as given; Unity accepts only layers 0 to 31 and logs an error for any
        /// other value.
        /// </summary>
        public int layer { get; set; }

        public string tag
        {
            get => m_Tag;
            // Any string is accepted, and null or empty becomes "Untagged"; Unity throws for a tag
            // that is not defined in the Tag Manager.
            set => m_Tag = string.IsNullOrEmpty(value) ? "Untagged" : value;
        }

        /// <summary>
        /// This is a plain string comparison, so an undefined tag just gives false; Unity also logs
        /// an error when the tag is not defined.
        /// </summary>
        public bool CompareTag(string tag) => m_Tag == tag;

        public Scene scene => new Scene(m_Transform.root.gameObject.m_Scene);

        #region Active state

        public bool activeSelf => m_ActiveSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                {
                    GameObject go = t.m_GameObject;
                    if (!go.m_ActiveSelf) return false;
                    if (t.m_Parent == null) return !go.m_Destroyed;
                }
                return false;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            Lifecycle.Refresh(this);
        }

        #endregion

        #region Components

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type componentType)
        {
            if (componentType == typeof(Transform)) return m_Transform;
            if (componentType == typeof(RectTransform)) return Transform.MakeRect(this);
            if (componentType.IsAbstract || !typeof(Component).IsAssignableFrom(componentType))
            {
                Debug.LogError($"AddComponent failed: '{componentType.Name}' is abstract or not a component.");
                return null;
            }
            foreach (RequireComponent req in componentType.GetCustomAttributes<RequireComponent>(true))
                if (GetComponent(req.m_Type0) == null) AddComponent(req.m_Type0);
            var c = (Component)Activator.CreateInstance(componentType, true);
            c.m_GameObject = this;
            m_Components.Add(c);
            Lifecycle.Activate(c);
            return c;
        }

        public T GetComponent<T>()
        {
            foreach (Component c in m_Components)
                if (c is T t) return t;
            return default;
        }

        public Component GetComponent(Type type)
        {
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c)) return c;
            return null;
        }

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public bool TryGetComponent(Type type, out Component component)
        {
            component = GetComponent(type);
            return component != null;
        }

        public T[] GetComponents<T>()
        {
            var result = new List<T>();
            GetComponents(result);
            return result.ToArray();
        }

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            foreach (Component c in m_Components)
                if (c is T t) results.Add(t);
        }

        public Component[] GetComponents(Type type)
        {
            var result = new List<Component>();
            foreach (Component c in m_Components)
                if (type.IsInstanceOfType(c)) result.Add(c);
            return result.ToArray();
        }

        public T GetComponentInChildren<T>() => GetComponentInChildren<T>(false);

        public T GetComponentInChildren<T>(bool includeInactive)
        {
            foreach (GameObject go in Lifecycle.Descendants(this, includeInactive))
                foreach (Component c in go.m_Components)
                    if (c is T t) return t;
            return default;
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var result = new List<T>();
            GetComponentsInChildren(includeInactive, result);
            return result.ToArray();
        }

        private void GetComponentsInChildren<T>(bool includeInactive, List<T> results)
        {
            foreach (GameObject go in Lifecycle.Descendants(this, includeInactive))
                foreach (Component c in go.m_Components)
                    if (c is T t) results.Add(t);
        }

        public T GetComponentInParent<T>() => GetComponentInParent<T>(false);

        public T GetComponentInParent<T>(bool includeInactive)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent)
            {
                if (!includeInactive && !t.m_GameObject.activeInHierarchy) continue;
                foreach (Component c in t.m_GameObject.m_Components)
                    if (c is T found) return found;
            }
            return default;
        }

        #endregion

        #region Find

        public static GameObject Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            string[] parts = name.TrimStart('/').Split('/');
            bool rooted = name.StartsWith("/", StringComparison.Ordinal);
            foreach (GameObject go in Lifecycle.SceneObjects())
            {
                if (go.name != parts[parts.Length - 1] || !go.activeInHierarchy) continue;
                Transform t = go.m_Transform;
                bool match = true;
                for (int i = parts.Length - 2; i >= 0 && match; i--)
                {
                    t = t.m_Parent;
                    match = t != null && t.name == parts[i];
                }
                if (match && (!rooted || t.m_Parent == null)) return go;
            }
            return null;
        }

        #endregion

        /// <summary>Adds the primitive's MeshFilter, MeshRenderer and collider where those stand-in types exist.</summary>
        public static GameObject CreatePrimitive(PrimitiveType type)
        {
            var go = new GameObject(type.ToString());
            Assembly asm = typeof(GameObject).Assembly;
            string collider = type == PrimitiveType.Sphere ? "SphereCollider"
                : type == PrimitiveType.Capsule || type == PrimitiveType.Cylinder ? "CapsuleCollider"
                : type == PrimitiveType.Cube ? "BoxCollider" : "MeshCollider";
            foreach (string typeName in new[] { "MeshFilter", "MeshRenderer", collider })
            {
                Type t = asm.GetType("UnityEngine." + typeName);
                if (t != null) go.AddComponent(t);
            }
            return go;
        }
    }
}
