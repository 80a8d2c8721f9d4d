// Part of the UnityEngine stand-in: Instantiate. Copies a GameObject hierarchy with its components and
// their serialized fields (public or [SerializeField], as Unity serializes them: values, [Serializable]
// classes and structs, arrays and lists, by value); references to objects inside the copied hierarchy
// point into the copy. Stand-in components copy all their fields but delegates. UnityEvents keep the
// copy's own, listener-free instance, as runtime listeners are not copied in Unity either.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        private const int MaxDepth = 10;
        private static readonly object Skip = new object();
        private static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original, Transform parent, bool worldSpace)
        {
            if (original == null) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject source = original as GameObject ?? (original as Component)?.gameObject;
            if (source == null)
            {
                Object copy = original.CloneAsNew();
                copy.name = original.name + "(Clone)";
                UnshareCollections(copy);
                return copy;
            }

            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<KeyValuePair<Component, Component>>();
            GameObject root = CloneTree(source.m_Transform, map, pairs);
            root.name = source.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> pair in pairs) CopyFields(pair.Key, pair.Value, map);

            Transform rt = root.m_Transform, st = source.m_Transform;
            if (parent != null)
            {
                rt.m_Parent = parent;
                parent.m_Children.Add(rt);
            }
            else
            {
                root.m_Scene = SceneManager.ActiveHandle;
            }
            if (parent == null || worldSpace)
            {
                rt.position = st.position;
                rt.rotation = st.rotation;
                Vector3 parentScale = parent != null ? parent.lossyScale : Vector3.one, scale = st.lossyScale;
                rt.m_LocalScale = new Vector3(Div(scale.x, parentScale.x), Div(scale.y, parentScale.y), Div(scale.z, parentScale.z));
            }
            Lifecycle.Refresh(root);
            return original is GameObject ? root : (Object)map[original];
        }

        private static float Div(float a, float b) => b == 0f ? a : a / b;

        /// <summary>After a memberwise copy (a Material, a Mesh...): arrays and collections get copies of their own.</summary>
        private static void UnshareCollections(Object copy)
        {
            for (Type t = copy.GetType(); t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    object value = f.GetValue(copy);
                    if (value is Array array) f.SetValue(copy, array.Clone());
                    else if (value is ICollection && value.GetType().IsGenericType)
                    {
                        Type collection = value.GetType();
                        foreach (ConstructorInfo ctor in collection.GetConstructors())
                        {
                            ParameterInfo[] ps = ctor.GetParameters();
                            if (ps.Length == 1 && ps[0].ParameterType.IsInstanceOfType(value) && ps[0].ParameterType.IsInterface)
                            {
                                f.SetValue(copy, ctor.Invoke(new[] { value }));
                                break;
                            }
                        }
                    }
                }
            }
        }

        private static GameObject CloneTree(Transform src, Dictionary<object, object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject srcGo = src.m_GameObject;
            GameObject go = GameObject.CreateAsset(srcGo.name);
            go.m_ActiveSelf = srcGo.m_ActiveSelf;
            go.tag = srcGo.tag;
            go.layer = srcGo.layer;
            go.hideFlags = srcGo.hideFlags;
            map[srcGo] = go;
            if (src is RectTransform srcRect) Transform.MakeRect(go).CopyLayout(srcRect);
            Transform t = go.m_Transform;
            t.m_LocalPosition = src.m_LocalPosition;
            t.m_LocalRotation = src.m_LocalRotation;
            t.m_LocalScale = src.m_LocalScale;
            map[src] = t;
            foreach (Component c in srcGo.m_Components)
            {
                if (c is Transform || c.m_Destroyed) continue;
                var copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                if (c is Behaviour b) ((Behaviour)copy).m_Enabled = b.m_Enabled;
                copy.hideFlags = c.hideFlags;
                go.m_Components.Add(copy);
                map[c] = copy;
                pairs.Add(new KeyValuePair<Component, Component>(c, copy));
            }
            foreach (Transform child in src.m_Children)
            {
                GameObject childCopy = CloneTree(child, map, pairs);
                childCopy.m_Transform.m_Parent = t;
                t.m_Children.Add(childCopy.m_Transform);
            }
            return go;
        }

        private static bool IsEngineBase(Type t) =>
            t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform) || t == typeof(object);

        private static bool IsStandIn(Type t) => t.Assembly == typeof(Object).Assembly;

        private static FieldInfo[] SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && !IsEngineBase(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (IsStandIn(t) || !f.IsInitOnly && (f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                        list.Add(f);
                }
            }
            fields = list.ToArray();
            s_Fields[type] = fields;
            return fields;
        }

        private static void CopyFields(object source, object target, Dictionary<object, object> map, int depth = 0)
        {
            foreach (FieldInfo f in SerializedFields(source.GetType()))
            {
                object original = f.GetValue(source);
                if (original is UnityEventBase && f.GetValue(target) == null)
                {
                    f.SetValue(target, Activator.CreateInstance(original.GetType(), true));
                    continue;
                }
                object value = CopyValue(original, map, depth);
                if (value != Skip) f.SetValue(target, value);
            }
        }

        private static object CopyValue(object value, Dictionary<object, object> map, int depth)
        {
            // A null field stays null in the copy. Unity's serializer does not keep null in a
            // field of a [Serializable] class type, so a Unity clone holds a new default instance
            // there.
            if (value == null) return null;
            if (value is Object uo) return map.TryGetValue(uo, out object mapped) ? mapped : uo;
            Type t = value.GetType();
            if (t.IsPrimitive || t.IsEnum || value is string || value is decimal) return value;
            if (value is Delegate || value is UnityEventBase || depth >= MaxDepth) return Skip;
            if (t.IsArray)
            {
                var array = (Array)value;
                if (array.Rank != 1) return Skip;
                Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    object element = CopyValue(array.GetValue(i), map, depth + 1);
                    if (element != Skip) copy.SetValue(element, i);
                }
                return copy;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var list = (IList)value;
                var copy = (IList)Activator.CreateInstance(t, list.Count);
                foreach (object item in list)
                {
                    object element = CopyValue(item, map, depth + 1);
                    copy.Add(element == Skip ? null : element);
                }
                return copy;
            }
            bool copyable = IsStandIn(t) || t.IsDefined(typeof(SerializableAttribute), false) && !(t.Namespace ?? string.Empty).StartsWith("System", StringComparison.Ordinal);
            if (t.IsValueType)
            {
                if (IsStandIn(t) || !copyable) return value;
                object boxed = RuntimeHelpers.GetUninitializedObject(t);
                CopyFields(value, boxed, map, depth + 1);
                return boxed;
            }
            if (!copyable) return Skip;
            // The copy takes the value's runtime type, so an instance of a derived class stays
            // derived, and a field of interface or abstract type is copied too. Unity, without
            // [SerializeReference], serializes such a field by its declared type or not at all.
            object instance = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
                ? Activator.CreateInstance(t, true)
                : RuntimeHelpers.GetUninitializedObject(t);
            CopyFields(value, instance, map, depth + 1);
            return instance;
        }
    }
}
