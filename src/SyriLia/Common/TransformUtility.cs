/*
 * Fills a target object's private Component fields from the descendants of a Transform, matching
 * each field to a child by name. RecursionSetValue gathers the candidate fields by reflection and
 * passes one shared list to RecursionSetValueInternal. That method walks the hierarchy depth-first
 * and removes each field once it is assigned, so every field is set at most once.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using JetBrains.Annotations;

namespace SyriLia.Common
{
    /// <summary>
    /// <see cref="Transform"/>扩展方法
    /// </summary>
    public static class TransformUtility
    {
        #region RecursionSetValue

        /// <summary>
        /// 根据名称，递归寻找子物体，并赋值相应变量一一对应值
        /// </summary>
        /// <typeparam name="T">对象类型</typeparam>
        /// <param name="root">根节点</param>
        /// <param name="tObj">对象值</param>
        public static void RecursionSetValue<T>([NotNull] this Transform root, [NotNull] T tObj)
        {
            // Only non-public instance fields of T whose type strictly derives from Component are
            // picked. A field declared as Component itself fails IsSubclassOf.
            var fieldInfos = typeof(T).GetFields(BindingFlags.Instance | BindingFlags.NonPublic)
                .Where(fieldInfo => fieldInfo.FieldType.IsSubclassOf(typeof(Component))).ToList();
            root.RecursionSetValueInternal<T>(fieldInfos, tObj);
        }
        private static void RecursionSetValueInternal<T>([NotNull] this Transform transform, [NotNull] IList<FieldInfo> fieldInfos, T tObj)
        
        {
            if (!fieldInfos.Any())
            {
                return;
            }
            for (int i = 0; i < transform.childCount; i++)
            {
                var childTransform = transform.GetChild(i);
                // The child's own subtree is searched before the child's name is compared. When
                // names repeat, the deeper match claims the field and the shallower child is
                // skipped.
                childTransform.RecursionSetValueInternal(fieldInfos, tObj);

                // Iterates backwards so RemoveAt does not shift the fields still to be checked.
                for (int j = fieldInfos.Count - 1; j >= 0; j--)
                {
                    var fieldInfo = fieldInfos[j];
                    if (!IsEquals(fieldInfo.Name, childTransform.name)) continue;
                    // If the matched child lacks that component, GetComponent returns null. The
                    // null is still assigned and the field is still removed.
                    var component = childTransform.GetComponent(fieldInfo.FieldType);
                    fieldInfo.SetValue(tObj, component);
                    fieldInfos.RemoveAt(j);
                }
            }
        }
        /// <summary>
        /// Drops one leading underscore and compares case-insensitively, so _playButton matches a
        /// child named PlayButton.
        /// </summary>
        private static bool IsEquals(string fieldName, string transName)
            => (fieldName.StartsWith("_") ? fieldName.Substring(1, fieldName.Length - 1) : fieldName).ToLower()
                .Equals(transName.ToLower());

        #endregion
    }
}
