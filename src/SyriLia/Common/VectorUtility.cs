/*
 * Small builders for Unity vectors and double-precision vectors, marked Pure because they only
 * return a new value. Each NewVector method starts from the zero vector of its type and overwrites
 * only the components passed as non-null arguments. This lets callers name just the axes they
 * need. AsEnumerable exposes a params list as an IEnumerable.
 */
using System.Collections.Generic;
using JetBrains.Annotations;
using UnityEngine;

namespace SyriLia.Common
{
    /// <summary>
    /// 空间向量扩展类
    /// </summary>
    public static class VectorUtility
    {
        [Pure]
        public static IEnumerable<T> AsEnumerable<T>([NotNull ,ItemNotNull] params T[] args) => args;

        #region Vector2

        /// <summary>
        /// Example: NewVector2(y: 3) gives (0, 3). An explicit 0 and an omitted argument produce
        /// the same component.
        /// </summary>
        [Pure]
        public static Vector2 NewVector2(float? x = null, float? y = null)
        {
            var result = Vector2.zero;
            if (x != null) result.x = x.Value;
            if (y != null) result.y = y.Value;
            return result;
        }

        /// <summary>
        /// Integer variant: NewVector2Int(x: 4) gives (4, 0).
        /// </summary>
        [Pure]
        public static Vector2Int NewVector2Int(int? x = null, int? y = null)
        {
            var result = Vector2Int.zero;
            if (x != null) result.x = x.Value;
            if (y != null) result.y = y.Value;
            return result;
        }

        /// <summary>
        /// Same pattern for the double type; any component left null keeps the value it has in
        /// Vector2Double.Zero.
        /// </summary>
        [Pure]
        public static Vector2Double NewVector2Double(double? x = null, double? y = null)
        {
            var result = Vector2Double.Zero;
            if (x != null) result.x = x.Value;
            if (y != null) result.y = y.Value;
            return result;
        }

        #endregion

        #region Vector3

        /// <summary>
        /// Example: NewVector3(x: 1, z: 5) gives (1, 0, 5).
        /// </summary>
        [Pure]
        public static Vector3 NewVector3(float? x = null, float? y = null, float? z = null)
        {
            var result = Vector3.zero;
            if (x != null) result.x = x.Value;
            if (y != null) result.y = y.Value;
            if (z != null) result.z = z.Value;
            return result;
        }

        /// <summary>
        /// Integer variant: NewVector3Int(z: -2) gives (0, 0, -2).
        /// </summary>
        [Pure]
        public static Vector3Int NewVector3Int(int? x = null, int? y = null, int? z = null)
        {
            var result = Vector3Int.zero;
            if (x != null) result.x = x.Value;
            if (y != null) result.y = y.Value;
            if (z != null) result.z = z.Value;
            return result;
        }

        /// <summary>
        /// Three-component double variant built the same way from Vector3Double.Zero.
        /// </summary>
        [Pure]
        public static Vector3Double NewVector3Double(double? x = null, double? y = null, double? z = null)
        {
            var result = Vector3Double.Zero;
            if (x != null) result.x = x.Value;
            if (y != null) result.y = y.Value;
            if (z != null) result.z = z.Value;
            return result;
        }

        #endregion

        #region Vector4

        /// <summary>
        /// W is optional like the other components, so NewVector4(w: 1) gives (0, 0, 0, 1).
        /// </summary>
        [Pure]
        public static Vector4 NewVector4(float? x = null, float? y = null, float? z = null, float? w = null)
        {
            var result = Vector4.zero;
            if (x != null) result.x = x.Value;
            if (y != null) result.y = y.Value;
            if (z != null) result.z = z.Value;
            if (w != null) result.w = w.Value;
            return result;
        }

        /// <summary>
        /// Four-component double variant built the same way from Vector4Double.Zero.
        /// </summary>
        [Pure]
        public static Vector4Double NewVector4Double(double? x = null, double? y = null, double? z = null,
            double? w = null)
        {
            var result = Vector4Double.Zero;
            if (x != null) result.x = x.Value;
            if (y != null) result.y = y.Value;
            if (z != null) result.z = z.Value;
            if (w != null) result.w = w.Value;
            return result;
        }

        #endregion

    }
}
