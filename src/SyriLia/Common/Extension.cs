/*
 * Extension methods for Unity engine types, UI controls and plain collections, gathered in one
 * static class. Most setters come in two forms: one takes a whole value, the other takes optional
 * per-component arguments. The partial form reads the current value and overwrites only the
 * supplied components through the private SetValueInternal overloads. It then passes the result to
 * the whole-value setter, after an IsEmpty guard that throws when nothing was supplied. Setters on
 * structs such as Bounds, Color and the vectors return a changed copy, while setters on components
 * and materials change the object and return it so calls can be chained. The UI helpers clear an
 * event's script-added listeners before adding one, so each call replaces the previous handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.Rendering;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Component = UnityEngine.Component;

namespace SyriLia.Common {
    /// <summary>
    /// Several methods here share a name with a Unity instance member (SetActive, SetColor,
    /// SetVector, RemoveAllListeners, ToLongDateString). When the instance member fits the
    /// arguments, C# always binds to it, and the extension is reached only by calls whose arguments
    /// match nothing on the type.
    /// </summary>
    public static class Extension {
        #region Bounds

        /// <summary>
        /// Bounds is a struct, so the method changes its own copy. The caller must store the
        /// returned value, as in b = b.SetExtents(e); otherwise the change is lost, and calling it
        /// on a property such as renderer.bounds changes nothing.
        /// </summary>
        public static Bounds SetExtents(this Bounds bounds, Vector3 extents) {
            bounds.extents = extents;
            return bounds;
        }


        /// <summary>
        /// Unity keeps extents as half the size, so size (4,2,2) leaves extents (2,1,1). The center
        /// is kept.
        /// </summary>
        public static Bounds SetSize(this Bounds bounds, Vector3 size) {
            bounds.size = size;
            return bounds;
        }


        /// <summary>
        /// Moves the box without changing its extents; min and max shift by the same amount.
        /// </summary>
        public static Bounds SetCenter(this Bounds bounds, Vector3 center) {
            bounds.center = center;
            return bounds;
        }


        /// <summary>
        /// Unity's min setter keeps the current max and recomputes center and extents from the
        /// pair. For example, min (0,0,0) with max (4,4,4) gives center (2,2,2) and extents
        /// (2,2,2).
        /// </summary>
        public static Bounds SetMin(this Bounds bounds, Vector3 min) {
            bounds.min = min;
            return bounds;
        }


        /// <summary>
        /// Mirrors SetMin: the current min is kept, and center and extents are derived again from
        /// min and the new max.
        /// </summary>
        public static Bounds SetMax(this Bounds bounds, Vector3 max) {
            bounds.max = max;
            return bounds;
        }


        /// <summary>
        /// Only the supplied components change: extents (1,2,3) with y: 5 give (1,5,3). A call with
        /// no arguments binds to this overload rather than the VectorFloatParams one, and IsEmpty
        /// then throws before anything is written.
        /// </summary>
        public static Bounds SetExtents(this Bounds bounds, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return bounds.SetExtents(SetValueInternal(bounds.extents, x, y, z));
        }


        /// <summary>
        /// Goes through SetSize(Vector3), so the extents follow the patched size: size (2,2,2) with
        /// x: 6 becomes (6,2,2) with extents (3,1,1).
        /// </summary>
        public static Bounds SetSize(this Bounds bounds, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return bounds.SetSize(SetValueInternal(bounds.size, x, y, z));
        }


        /// <summary>
        /// Patching one axis of the center slides the box along that axis only; the extents are
        /// unchanged.
        /// </summary>
        public static Bounds SetCenter(this Bounds bounds, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return bounds.SetCenter(SetValueInternal(bounds.center, x, y, z));
        }


        /// <summary>
        /// Because the min setter keeps max, patching min.x alone grows or shrinks the box only
        /// along x, and the center moves halfway.
        /// </summary>
        public static Bounds SetMin(this Bounds bounds, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return bounds.SetMin(SetValueInternal(bounds.min, x, y, z));
        }


        /// <summary>
        /// Patching max.y alone keeps min, so only the top face of the box moves and the center
        /// rises by half the change.
        /// </summary>
        public static Bounds SetMax(this Bounds bounds, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return bounds.SetMax(SetValueInternal(bounds.max, x, y, z));
        }


        /// <summary>
        /// VectorFloatParams carries nullable x, y, z and w. IsEmpty also counts w, so a value with
        /// only w set passes the guard but leaves a Vector3 target unchanged, because the Vector3
        /// overload of SetValueInternal reads only x, y and z.
        /// </summary>
        public static Bounds SetExtents(this Bounds bounds, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return bounds.SetExtents(SetValueInternal(bounds.extents, p));
        }


        /// <summary>
        /// Same path as the float? overload of SetSize, but the components come from the fields of
        /// p instead of named arguments.
        /// </summary>
        public static Bounds SetSize(this Bounds bounds, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return bounds.SetSize(SetValueInternal(bounds.size, p));
        }


        /// <summary>
        /// Components left null in p keep their current center values.
        /// </summary>
        public static Bounds SetCenter(this Bounds bounds, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return bounds.SetCenter(SetValueInternal(bounds.center, p));
        }


        /// <summary>
        /// Follows the same rule as the float? SetMin: the current max is kept for every component.
        /// </summary>
        public static Bounds SetMin(this Bounds bounds, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return bounds.SetMin(SetValueInternal(bounds.min, p));
        }

        /// <summary>
        /// Follows the same rule as the float? SetMax: the current min is kept.
        /// </summary>
        public static Bounds SetMax(this Bounds bounds, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return bounds.SetMax(SetValueInternal(bounds.max, p));
        }

        #endregion


        #region Collider

        /// <summary>
        /// The [NotNull] overloads use the collider directly, so a null or destroyed collider
        /// throws here, unlike in the Safely twin.
        /// </summary>
        public static BoxCollider SetCenter([NotNull] this BoxCollider boxCollider, Vector3 center) {
            boxCollider.center = center;
            return boxCollider;
        }


        /// <summary>
        /// Uses Unity's overloaded ==, which is also true for a destroyed collider. The same null
        /// reference is returned unchanged, so a chained call on the result still receives null.
        /// </summary>
        public static BoxCollider SetCenterSafely(this BoxCollider boxCollider, Vector3 center) {
            if (boxCollider == null) return boxCollider;

            boxCollider.center = center;
            return boxCollider;
        }


        /// <summary>
        /// The size is in the collider's local space, so its world size also depends on the
        /// transform's scale.
        /// </summary>
        public static BoxCollider SetSize([NotNull] this BoxCollider boxCollider, Vector3 size) {
            boxCollider.size = size;
            return boxCollider;
        }


        /// <summary>
        /// A null collider is handed back untouched, so callers that chain further calls must also
        /// use the Safely variants.
        /// </summary>
        public static BoxCollider SetSizeSafely(this BoxCollider boxCollider, Vector3 size) {
            if (boxCollider == null) return boxCollider;

            boxCollider.size = size;
            return boxCollider;
        }


        /// <summary>
        /// The capsule center is local to the transform, like the box and sphere centers.
        /// </summary>
        public static CapsuleCollider SetCenter([NotNull] this CapsuleCollider capsuleCollider, Vector3 center) {
            capsuleCollider.center = center;
            return capsuleCollider;
        }


        /// <summary>
        /// Same null handling as SetCenterSafely for BoxCollider.
        /// </summary>
        public static CapsuleCollider SetCenterSafely(this CapsuleCollider capsuleCollider, Vector3 center) {
            if (capsuleCollider == null) return capsuleCollider;

            capsuleCollider.center = center;
            return capsuleCollider;
        }


        /// <summary>
        /// Changing the sphere center leaves its radius unchanged.
        /// </summary>
        public static SphereCollider SetCenter([NotNull] this SphereCollider sphereCollider, Vector3 center) {
            sphereCollider.center = center;
            return sphereCollider;
        }


        /// <summary>
        /// Returns the null it received, with nothing written.
        /// </summary>
        public static SphereCollider SetCenterSafely(this SphereCollider sphereCollider, Vector3 center) {
            if (sphereCollider == null) return sphereCollider;

            sphereCollider.center = center;
            return sphereCollider;
        }


        /// <summary>
        /// The wheel collider's center is local to its transform.
        /// </summary>
        public static WheelCollider SetCenter([NotNull] this WheelCollider wheelCollider, Vector3 center) {
            wheelCollider.center = center;
            return wheelCollider;
        }


        /// <summary>
        /// Null or destroyed wheel colliders pass through unchanged.
        /// </summary>
        public static WheelCollider SetCenterSafely(this WheelCollider wheelCollider, Vector3 center) {
            if (wheelCollider == null) return wheelCollider;

            wheelCollider.center = center;
            return wheelCollider;
        }

        /// <summary>
        /// Declared on the Collider2D base type, so it applies to every 2D collider kind.
        /// </summary>
        public static Collider2D SetOffset([NotNull] this Collider2D collider2D, Vector2 offset) {
            collider2D.offset = offset;
            return collider2D;
        }


        /// <summary>
        /// Same null handling as the 3D Safely setters.
        /// </summary>
        public static Collider2D SetOffsetSafely(this Collider2D collider2D, Vector2 offset) {
            if (collider2D == null) return collider2D;

            collider2D.offset = offset;
            return collider2D;
        }


        /// <summary>
        /// The size of the 2D box is in local units and is scaled by the transform.
        /// </summary>
        public static BoxCollider2D SetSize([NotNull] this BoxCollider2D boxCollider2D, Vector2 size) {
            boxCollider2D.size = size;
            return boxCollider2D;
        }


        /// <summary>
        /// Returns the null it received when the box collider is missing or destroyed.
        /// </summary>
        public static BoxCollider2D SetSizeSafely(this BoxCollider2D boxCollider2D, Vector2 size) {
            if (boxCollider2D == null) return boxCollider2D;

            boxCollider2D.size = size;
            return boxCollider2D;
        }


        /// <summary>
        /// Unlike most whole-value setters, it has no [NotNull] mark, but a null collider still
        /// throws on the assignment.
        /// </summary>
        public static CapsuleCollider2D SetSize(this CapsuleCollider2D capsuleCollider2D, Vector2 size) {
            capsuleCollider2D.size = size;
            return capsuleCollider2D;
        }


        /// <summary>
        /// A null or destroyed capsule collider is returned untouched.
        /// </summary>
        public static CapsuleCollider2D SetSizeSafely(this CapsuleCollider2D capsuleCollider2D, Vector2 size) {
            if (capsuleCollider2D == null) return capsuleCollider2D;

            capsuleCollider2D.size = size;
            return capsuleCollider2D;
        }


        /// <summary>
        /// Only the supplied axes change: offset (1,1) with y: 3 becomes (1,3). The two float?
        /// arguments reach the four-argument IsEmpty, with the others defaulted to null.
        /// </summary>
        public static Collider2D SetOffset([NotNull] this Collider2D collider2D, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            return collider2D.SetOffset(SetValueInternal(collider2D.offset, x, y));
        }


        /// <summary>
        /// The empty check runs before the null check, so a call with no arguments throws even when
        /// the collider is null.
        /// </summary>
        public static Collider2D SetOffsetSafely(this Collider2D collider2D, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            return (collider2D == null)
                ? collider2D
                : collider2D.SetOffset(SetValueInternal(collider2D.offset, x, y));
        }


        /// <summary>
        /// Reads the current size, overwrites the supplied axes and writes the result through
        /// SetSize(Vector2).
        /// </summary>
        public static BoxCollider2D SetSize([NotNull] this BoxCollider2D boxCollider2D, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            return boxCollider2D.SetSize(SetValueInternal(boxCollider2D.size, x, y));
        }


        /// <summary>
        /// The empty-argument check comes first; a null collider skips only the read and the write.
        /// </summary>
        public static BoxCollider2D SetSizeSafely(this BoxCollider2D boxCollider2D, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            return (boxCollider2D == null)
                ? boxCollider2D
                : boxCollider2D.SetSize(SetValueInternal(boxCollider2D.size, x, y));
        }


        /// <summary>
        /// Same patch-and-write path as the BoxCollider2D overload.
        /// </summary>
        public static CapsuleCollider2D SetSize([NotNull] this CapsuleCollider2D capsuleCollider2D, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            return capsuleCollider2D.SetSize(SetValueInternal(capsuleCollider2D.size, x, y));
        }


        /// <summary>
        /// Throws on empty arguments whether or not the collider exists.
        /// </summary>
        public static CapsuleCollider2D SetSizeSafely(this CapsuleCollider2D capsuleCollider2D, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            return (capsuleCollider2D == null)
                ? capsuleCollider2D
                : capsuleCollider2D.SetSize(SetValueInternal(capsuleCollider2D.size, x, y));
        }


        /// <summary>
        /// Only x and y of p are read; z and w are ignored for a 2D offset, though a w alone still
        /// passes IsEmpty.
        /// </summary>
        public static Collider2D SetOffset([NotNull] this Collider2D collider2D, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return collider2D.SetOffset(SetValueInternal(collider2D.offset, p));
        }


        /// <summary>
        /// The empty check on p runs before the null check on the collider.
        /// </summary>
        public static Collider2D SetOffsetSafely(this Collider2D collider2D, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return (collider2D == null)
                ? collider2D
                : collider2D.SetOffset(SetValueInternal(collider2D.offset, p));
        }


        /// <summary>
        /// p.z and p.w have no effect on a 2D size.
        /// </summary>
        public static BoxCollider2D SetSize([NotNull] this BoxCollider2D boxCollider2D, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return boxCollider2D.SetSize(SetValueInternal(boxCollider2D.size, p));
        }


        /// <summary>
        /// A null collider returns null after the parameter check succeeds.
        /// </summary>
        public static BoxCollider2D SetSizeSafely(this BoxCollider2D boxCollider2D, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return (boxCollider2D == null)
                ? boxCollider2D
                : boxCollider2D.SetSize(SetValueInternal(boxCollider2D.size, p));
        }


        /// <summary>
        /// Same rule as the BoxCollider2D overload: only p.x and p.y are read.
        /// </summary>
        public static CapsuleCollider2D SetSize([NotNull] this CapsuleCollider2D capsuleCollider2D, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return capsuleCollider2D.SetSize(SetValueInternal(capsuleCollider2D.size, p));
        }


        /// <summary>
        /// Throws for an empty p even on a null collider.
        /// </summary>
        public static CapsuleCollider2D SetSizeSafely(this CapsuleCollider2D capsuleCollider2D, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return (capsuleCollider2D == null)
                ? capsuleCollider2D
                : capsuleCollider2D.SetSize(SetValueInternal(capsuleCollider2D.size, p));
        }


        /// <summary>
        /// The center (0,1,0) with z: 2 becomes (0,1,2). The chain then returns the same collider
        /// for further calls.
        /// </summary>
        public static BoxCollider SetCenter([NotNull] this BoxCollider boxCollider, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return boxCollider.SetCenter(SetValueInternal(boxCollider.center, x, y, z));
        }


        /// <summary>
        /// Order: the arguments are checked first, then null, then the patched center is written.
        /// </summary>
        public static BoxCollider SetCenterSafely(this BoxCollider boxCollider, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return (boxCollider == null)
                ? boxCollider
                : boxCollider.SetCenter(SetValueInternal(boxCollider.center, x, y, z));
        }


        /// <summary>
        /// Patching one axis of a box collider's size leaves the other two axes unchanged, e.g.
        /// (1,1,1) with y: 3 gives (1,3,1).
        /// </summary>
        public static BoxCollider SetSize([NotNull] this BoxCollider boxCollider, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return boxCollider.SetSize(SetValueInternal(boxCollider.size, x, y, z));
        }


        /// <summary>
        /// Empty arguments throw even when the collider is null.
        /// </summary>
        public static BoxCollider SetSizeSafely(this BoxCollider boxCollider, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return (boxCollider == null)
                ? boxCollider
                : boxCollider.SetSize(SetValueInternal(boxCollider.size, x, y, z));
        }


        /// <summary>
        /// Reads the capsule's center, overwrites the supplied axes and writes it back in one
        /// assignment.
        /// </summary>
        public static CapsuleCollider SetCenter([NotNull] this CapsuleCollider capsuleCollider, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return capsuleCollider.SetCenter(SetValueInternal(capsuleCollider.center, x, y, z));
        }


        /// <summary>
        /// Same ordering as the BoxCollider Safely overload.
        /// </summary>
        public static CapsuleCollider SetCenterSafely(this CapsuleCollider capsuleCollider, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return (capsuleCollider == null)
                ? capsuleCollider
                : capsuleCollider.SetCenter(SetValueInternal(capsuleCollider.center, x, y, z));
        }


        /// <summary>
        /// Patching the center of a sphere collider never touches its radius.
        /// </summary>
        public static SphereCollider SetCenter([NotNull] this SphereCollider sphereCollider, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return sphereCollider.SetCenter(SetValueInternal(sphereCollider.center, x, y, z));
        }


        /// <summary>
        /// Argument check first, then the null check.
        /// </summary>
        public static SphereCollider SetCenterSafely(this SphereCollider sphereCollider, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return (sphereCollider == null)
                ? sphereCollider
                : sphereCollider.SetCenter(SetValueInternal(sphereCollider.center, x, y, z));
        }


        /// <summary>
        /// The wheel collider's center is patched and written back in one assignment.
        /// </summary>
        public static WheelCollider SetCenter([NotNull] this WheelCollider wheelCollider, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return wheelCollider.SetCenter(SetValueInternal(wheelCollider.center, x, y, z));
        }


        /// <summary>
        /// Null or destroyed wheel colliders return null after the argument check.
        /// </summary>
        public static WheelCollider SetCenterSafely(this WheelCollider wheelCollider, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return (wheelCollider == null)
                ? wheelCollider
                : wheelCollider.SetCenter(SetValueInternal(wheelCollider.center, x, y, z));
        }

        /// <summary>
        /// p supplies any of x, y and z; its w is ignored for a 3D center.
        /// </summary>
        public static BoxCollider SetCenter([NotNull] this BoxCollider boxCollider, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return boxCollider.SetCenter(SetValueInternal(boxCollider.center, p));
        }


        /// <summary>
        /// The empty check on p precedes the null test.
        /// </summary>
        public static BoxCollider SetCenterSafely(this BoxCollider boxCollider, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return (boxCollider == null) ? boxCollider : boxCollider.SetCenter(SetValueInternal(boxCollider.center, p));
        }


        /// <summary>
        /// p's null fields keep the current size components.
        /// </summary>
        public static BoxCollider SetSize([NotNull] this BoxCollider boxCollider, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return boxCollider.SetSize(SetValueInternal(boxCollider.size, p));
        }


        /// <summary>
        /// Returns the collider unchanged when it is null, after the p check.
        /// </summary>
        public static BoxCollider SetSizeSafely(this BoxCollider boxCollider, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return (boxCollider == null) ? boxCollider : boxCollider.SetSize(SetValueInternal(boxCollider.size, p));
        }


        /// <summary>
        /// Same patch path as the float? overload, with the values taken from p.
        /// </summary>
        public static CapsuleCollider SetCenter([NotNull] this CapsuleCollider capsuleCollider, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return capsuleCollider.SetCenter(SetValueInternal(capsuleCollider.center, p));
        }


        /// <summary>
        /// An empty p throws even when the capsule is null.
        /// </summary>
        public static CapsuleCollider SetCenterSafely(this CapsuleCollider capsuleCollider, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return (capsuleCollider == null)
                ? capsuleCollider
                : capsuleCollider.SetCenter(SetValueInternal(capsuleCollider.center, p));
        }


        /// <summary>
        /// Only the center of the sphere collider changes.
        /// </summary>
        public static SphereCollider SetCenter([NotNull] this SphereCollider sphereCollider, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return sphereCollider.SetCenter(SetValueInternal(sphereCollider.center, p));
        }


        /// <summary>
        /// The p check comes first, then null.
        /// </summary>
        public static SphereCollider SetCenterSafely(this SphereCollider sphereCollider, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return (sphereCollider == null)
                ? sphereCollider
                : sphereCollider.SetCenter(SetValueInternal(sphereCollider.center, p));
        }


        /// <summary>
        /// Patches the wheel collider's center from p's non-null fields.
        /// </summary>
        public static WheelCollider SetCenter([NotNull] this WheelCollider wheelCollider, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return wheelCollider.SetCenter(SetValueInternal(wheelCollider.center, p));
        }


        /// <summary>
        /// A null wheel collider passes through after p is checked.
        /// </summary>
        public static WheelCollider SetCenterSafely(this WheelCollider wheelCollider, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return (wheelCollider == null)
                ? wheelCollider
                : wheelCollider.SetCenter(SetValueInternal(wheelCollider.center, p));
        }

        #endregion


        #region Color

        /// <summary>
        /// Color is a struct, so the result is a new value: (1,0,0,1) with a: 0.5f gives
        /// (1,0,0,0.5). A call with no arguments throws.
        /// </summary>
        [Pure]
        public static Color SetRGBA(this Color color, float? r = null, float? g = null, float? b = null, float? a = null) {
            if (IsEmpty(r, g, b, a)) ThrowEmptyParamsException();

            return SetValueInternal(color, r, g, b, a);
        }


        /// <summary>
        /// The byte? arguments select the byte IsEmpty and SetValueInternal overloads; each channel
        /// stays within 0..255 by its type.
        /// </summary>
        [Pure]
        public static Color32 SetRGBA(this Color32 color32, byte? r = null, byte? g = null, byte? b = null, byte? a = null) {
            if (IsEmpty(r, g, b, a)) ThrowEmptyParamsException();

            return SetValueInternal(color32, r, g, b, a);
        }


        /// <summary>
        /// Spreads t over the gaps between entries. With 3 colours and t 0.75, t becomes 1.5,
        /// current 1, next 2 and the blend 0.5. t 1 gives index 2, and next is clamped to 2. An
        /// empty array has no valid index, so the lookup throws.
        /// </summary>
        [Pure]
        public static Color Lerp([NotNull] this Color[] colors, float t) {
            var lastIndex = colors.Length - 1;
            // Clamp01 keeps t inside the array: t 1.7 is treated as 1.
            t = Mathf.Clamp01(t) * lastIndex;

            var current = Mathf.FloorToInt(t);
            // The Min stops next from stepping past the last entry when t lands exactly on it.
            var next = Mathf.Min(current + 1, lastIndex);

            return Color.Lerp(colors[current], colors[next], t - current);
        }


        /// <summary>
        /// Same indexing as the Color version, with byte channels: two entries with r 0 and 200 and
        /// t 0.5 give r 100.
        /// </summary>
        [Pure]
        public static Color32 Lerp([NotNull] this Color32[] color32s, float t) {
            var lastIndex = color32s.Length - 1;
            t = Mathf.Clamp01(t) * lastIndex;

            var current = Mathf.FloorToInt(t);
            var next = Mathf.Min(current + 1, lastIndex);

            return Color32.Lerp(color32s[current], color32s[next], t - current);
        }


        /// <summary>
        /// Each channel steps by at most maxDelta and never overshoots: r 0.2 toward 0.5 with
        /// maxDelta 0.1 gives 0.3. A negative maxDelta moves each channel away from the target.
        /// </summary>
        [Pure]
        public static Color MoveTowards(this Color from, Color to, float maxDelta) {
            return new Color {
                r = Mathf.MoveTowards(from.r, to.r, maxDelta),
                g = Mathf.MoveTowards(from.g, to.g, maxDelta),
                b = Mathf.MoveTowards(from.b, to.b, maxDelta),
                a = Mathf.MoveTowards(from.a, to.a, maxDelta)
            };
        }


        /// <summary>
        /// The channels move as floats in byte units, so maxDelta 10 takes r 200 toward 255 to 210.
        /// The byte cast drops any fraction, and the result stays between the two inputs.
        /// </summary>
        [Pure]
        public static Color32 MoveTowards(this Color32 from, Color32 to, float maxDelta) {
            return new Color32 {
                r = (byte)Mathf.MoveTowards(from.r, to.r, maxDelta),
                g = (byte)Mathf.MoveTowards(from.g, to.g, maxDelta),
                b = (byte)Mathf.MoveTowards(from.b, to.b, maxDelta),
                a = (byte)Mathf.MoveTowards(from.a, to.a, maxDelta)
            };
        }


        /// <summary>
        /// Treats r, g and b as a vector and scales it to length 1: (0.3, 0.4, 0) becomes (0.6,
        /// 0.8, 0). Black has no direction, and Unity's normalized gives the zero vector for it.
        /// </summary>
        [Pure]
        public static Color Normalize(this Color color) {
            var normalize = new Vector3(color.r, color.g, color.b).normalized;

            return new Color {
                r = normalize.x,
                g = normalize.y,
                b = normalize.z,
                a = color.a
            };
        }

        #endregion


        #region Component

        /// <summary>
        /// Reads activeSelf, so the result can be true while an inactive parent still hides the
        /// object in the hierarchy.
        /// </summary>
        [Pure]
        public static bool IsActive([NotNull] this Component component) {
            return component.gameObject.activeSelf;
        }


        /// <summary>
        /// Switches the whole GameObject, so every component on it and all its children are
        /// affected, not just this component.
        /// </summary>
        public static void SetActive([NotNull] this Component component, bool value) {
            component.gameObject.SetActive(value);
        }


        /// <summary>
        /// A null or destroyed component is ignored without error.
        /// </summary>
        public static void SetActiveSafely(this Component component, bool value) {
            if (component != null) component.gameObject.SetActive(value);
        }


        /// <summary>
        /// Returns the first existing T on the GameObject, or adds one when there is none, so
        /// repeated calls do not stack duplicates.
        /// </summary>
        [NotNull]
        public static T GetComponentSafely<T>([NotNull] this Component component) where T : Component {
            return component.TryGetComponent(out T outComponent)
                ? outComponent
                : component.gameObject.AddComponent<T>();
        }


        /// <summary>
        /// The Type form of the same get-or-add; the type must be a Component subtype for
        /// AddComponent to accept it.
        /// </summary>
        [NotNull]
        public static Component GetComponentSafely([NotNull] this Component component, [NotNull] Type type) {
            return component.TryGetComponent(type, out var outComponent)
                ? outComponent
                : component.gameObject.AddComponent(type);
        }


        /// <summary>
        /// The as cast yields null when the transform is a plain Transform rather than a
        /// RectTransform.
        /// </summary>
        [CanBeNull]
        public static RectTransform RectTransform([NotNull] this Component component) =>
            component.transform as RectTransform;

        #endregion


        #region Internal

        /// <summary>
        /// Each SetValueInternal overload receives the struct by value, overwrites only the
        /// components whose argument has a value, and returns the copy. The public setters
        /// therefore never write to their target until the patched whole value is assigned.
        /// </summary>
        [Pure]
        private static Color SetValueInternal(Color color, float? r = null, float? g = null, float? b = null, float? a = null) {
            if (r.HasValue) color.r = r.Value;
            if (g.HasValue) color.g = g.Value;
            if (b.HasValue) color.b = b.Value;
            if (a.HasValue) color.a = a.Value;

            return color;
        }


        /// <summary>
        /// ColorFloatParams is read field by field; its null fields keep the colour's current
        /// channels.
        /// </summary>
        [Pure]
        private static Color SetValueInternal(Color color, ColorFloatParams p) {
            if (p.r.HasValue) color.r = p.r.Value;
            if (p.g.HasValue) color.g = p.g.Value;
            if (p.b.HasValue) color.b = p.b.Value;
            if (p.a.HasValue) color.a = p.a.Value;

            return color;
        }


        /// <summary>
        /// Works like the Color overload but with byte channels.
        /// </summary>
        [Pure]
        private static Color32 SetValueInternal(Color32 color32, byte? r = null, byte? g = null, byte? b = null, byte? a = null) {
            if (r.HasValue) color32.r = r.Value;
            if (g.HasValue) color32.g = g.Value;
            if (b.HasValue) color32.b = b.Value;
            if (a.HasValue) color32.a = a.Value;

            return color32;
        }


        /// <summary>
        /// A supplied 0 counts as a value and is written; only null leaves a component as it was.
        /// </summary>
        [Pure]
        private static Vector2 SetValueInternal(Vector2 v, float? x = null, float? y = null) {
            if (x.HasValue) v.x = x.Value;
            if (y.HasValue) v.y = y.Value;

            return v;
        }


        /// <summary>
        /// Only p.x and p.y are read; p.z and p.w are ignored for a Vector2.
        /// </summary>
        [Pure]
        private static Vector2 SetValueInternal(Vector2 v, VectorFloatParams p) {
            if (p.x.HasValue) v.x = p.x.Value;
            if (p.y.HasValue) v.y = p.y.Value;

            return v;
        }


        /// <summary>
        /// Used by SetValue on Vector2Int; int? arguments cannot be mixed with float ones.
        /// </summary>
        private static Vector2Int SetValueInternal(Vector2Int v, int? x = null, int? y = null) {
            if (x.HasValue) v.x = x.Value;
            if (y.HasValue) v.y = y.Value;

            return v;
        }


        /// <summary>
        /// Vector2Double is patched the same way as the other vectors, through its x and y fields.
        /// </summary>
        private static Vector2Double SetValueInternal(Vector2Double v, double? x = null, double? y = null) {
            if (x.HasValue) v.x = x.Value;
            if (y.HasValue) v.y = y.Value;

            return v;
        }


        /// <summary>
        /// Shared by all the Vector3 setters on Bounds, colliders, transforms and
        /// RectTransform.anchoredPosition3D.
        /// </summary>
        [Pure]
        private static Vector3 SetValueInternal(Vector3 v, float? x = null, float? y = null, float? z = null) {
            if (x.HasValue) v.x = x.Value;
            if (y.HasValue) v.y = y.Value;
            if (z.HasValue) v.z = z.Value;

            return v;
        }


        /// <summary>
        /// Reads p.x, p.y and p.z; p.w is ignored.
        /// </summary>
        [Pure]
        private static Vector3 SetValueInternal(Vector3 v, VectorFloatParams p) {
            if (p.x.HasValue) v.x = p.x.Value;
            if (p.y.HasValue) v.y = p.y.Value;
            if (p.z.HasValue) v.z = p.z.Value;

            return v;
        }


        /// <summary>
        /// Integer counterpart used by SetValue on Vector3Int.
        /// </summary>
        [Pure]
        private static Vector3Int SetValueInternal(Vector3Int v, int? x = null, int? y = null, int? z = null) {
            if (x.HasValue) v.x = x.Value;
            if (y.HasValue) v.y = y.Value;
            if (z.HasValue) v.z = z.Value;

            return v;
        }


        /// <summary>
        /// Double-precision counterpart used by SetValue on Vector3Double.
        /// </summary>
        [Pure]
        private static Vector3Double SetValueInternal(Vector3Double v, double? x = null, double? y = null, double? z = null) {
            if (x.HasValue) v.x = x.Value;
            if (y.HasValue) v.y = y.Value;
            if (z.HasValue) v.z = z.Value;

            return v;
        }


        /// <summary>
        /// Used by the VectorFloatParams overloads of Material.SetVector, the only place where p.w
        /// takes effect.
        /// </summary>
        private static Vector4 SetValueInternal(Vector4 v, VectorFloatParams p) {
            if (p.x.HasValue) v.x = p.x.Value;
            if (p.y.HasValue) v.y = p.y.Value;
            if (p.z.HasValue) v.z = p.z.Value;
            if (p.w.HasValue) v.w = p.w.Value;

            return v;
        }


        /// <summary>
        /// All four parameters default to null, so two- and three-component callers reuse this
        /// overload. It is true only when every argument is null.
        /// </summary>
        private static bool IsEmpty(float? first = null, float? second = null, float? third = null, float? fourth = null) {
            return !first.HasValue && !second.HasValue && !third.HasValue && !fourth.HasValue;
        }


        /// <summary>
        /// Serves the Color32 SetRGBA overload.
        /// </summary>
        private static bool IsEmpty(byte? first = null, byte? second = null, byte? third = null, byte? fourth = null) {
            return !first.HasValue && !second.HasValue && !third.HasValue && !fourth.HasValue;
        }


        /// <summary>
        /// Has three slots, so Vector2Int (two) and Vector3Int (three) calls fit.
        /// </summary>
        private static bool IsEmpty(int? first = null, int? second = null, int? third = null) {
            return !first.HasValue && !second.HasValue && !third.HasValue;
        }


        /// <summary>
        /// Serves the Vector2Double and Vector3Double SetValue overloads.
        /// </summary>
        private static bool IsEmpty(double? first = null, double? second = null, double? third = null) {
            return !first.HasValue && !second.HasValue && !third.HasValue;
        }


        /// <summary>
        /// Includes w, so a p with only w set is not empty even for 2D or 3D targets.
        /// </summary>
        private static bool IsEmpty(VectorFloatParams p) {
            return !p.x.HasValue && !p.y.HasValue && !p.z.HasValue && !p.w.HasValue;
        }


        /// <summary>
        /// True only when r, g, b and a are all null.
        /// </summary>
        private static bool IsEmpty(ColorFloatParams p) {
            return !p.r.HasValue && !p.g.HasValue && !p.b.HasValue && !p.a.HasValue;
        }


        /// <summary>
        /// Throws a plain System.Exception, so callers can catch it only as Exception. The guard
        /// clauses depend on this throw to stop before any value is written.
        /// </summary>
        private static void ThrowEmptyParamsException() {
            throw new Exception("Params is empty.");
        }


        /// <summary>
        /// The message names the struct, as in "Params VectorFloatParams is empty."
        /// </summary>
        private static void ThrowEmptyParamsException(string paramType) {
            throw new Exception("Params " + paramType + " is empty.");
        }

        #endregion


        #region DateTime

        /// <summary>Long date followed by long time.</summary>
        [Pure, NotNull]
        public static string ToLongDateAndTimeString(this DateTime dateTime) {
            // These two calls bind to DateTime's own instance methods, which C# prefers over the
            // same-named extensions below; those extensions, like ToShortDateString, are reached
            // only through a static Extension call. The d, D, f, F, g, G, M, T, U and Y patterns
            // follow the current culture. O, R, s and u give the same text everywhere. R and u
            // format the value as given, without converting to UTC, while U converts to UTC first.
            // In the custom patterns, z and zz show the offset of the machine's local time zone.
            return dateTime.ToLongDateString() + " " + dateTime.ToLongTimeString();
        }

        /// <summary> Short date, short time format. </summary>
        [Pure, NotNull]
        public static string ToShortGeneralString(this DateTime dateTime) => dateTime.ToString("g");

        /// <summary> Short date, long time format. </summary>
        [Pure, NotNull]
        public static string ToLongGeneralString(this DateTime dateTime) => dateTime.ToString("G");

        /// <summary>the general format for representing a date and time value, short pattern. MM/dd/yyyy</summary>
        [Pure, NotNull]
        public static string ToShortDateString(this DateTime dateTime) => dateTime.ToString("d");

        /// <summary>the general format for representing a date and time value, long. MMMM dd, yyyy</summary>
        [Pure, NotNull]
        public static string ToLongDateString(this DateTime dateTime) => dateTime.ToString("D");

        /// <summary>Long date, long time format. MMMM dd, yyyy hh:mm:ss tt</summary>
        [Pure, NotNull]
        public static string ToFullLongDateString(this DateTime dateTime) => dateTime.ToString("F");

        /// <summary>Long date, short time format. MMMM dd, yyyy HH:mm</summary>
        [Pure, NotNull]
        public static string ToFullShortDateString(this DateTime dateTime) => dateTime.ToString("f");

        /// <summary>MMMM dd</summary>
        [Pure, NotNull]
        public static string ToMonthString(this DateTime dateTime) => dateTime.ToString("M");

        /// <summary>yyyy-MM-dd”T”HH:mm:ss.FFFFFFFK</summary>
        [Pure, NotNull]
        public static string ToISO_8601String(this DateTime dateTime) => dateTime.ToString("O");

        /// <summary>ddd, dd MMM yyyy HH”:”mm”:”ss”GMT” e.g. Mon, 06 Aug 2018 07:30:00 GMT</summary>
        [Pure, NotNull]
        public static string ToRFC_1123String(this DateTime dateTime) => dateTime.ToString("R");

        /// <summary>yyyy-MM-ddTHH:mm:ss e.g. 2018-08-06T07:30:00</summary>
        [Pure, NotNull]
        public static string
            ToSortableString(this DateTime dateTime) => dateTime.ToString("s"); // sortable general format

        /// <summary>HH:mm:ss e.g. 17:23:16</summary>
        [Pure, NotNull]
        public static string ToLongTimeString(this DateTime dateTime) => dateTime.ToString("T");

        /// <summary>dddd, dd MMMM yyyy HH:mm:ss e.g. Thursday, 06 August 2018 09:34:27</summary>
        [Pure, NotNull]
        public static string ToFullUniversalString(this DateTime dateTime) => dateTime.ToString("U");

        /// <summary>yyyy-MM-dd HH:mm:ss. e.g. 2018-08-09 09:38:33</summary>
        [Pure, NotNull]
        public static string ToSortableUniversalString(this DateTime dateTime) => dateTime.ToString("u");

        /// <summary>yyyy年MM月</summary>
        [Pure, NotNull]
        public static string ToYearMonthString(this DateTime dateTime) => dateTime.ToString("Y");

        /// <summary>M/d/yy</summary>
        [Pure, NotNull]
        public static string ToCustom01String(this DateTime dateTime) => dateTime.ToString("M/d/yy");

        /// <summary>yy-MM-dd</summary>
        [Pure, NotNull]
        public static string ToCustom02String(this DateTime dateTime) => dateTime.ToString("yy-MM-dd");

        /// <summary>MM/dd/yyyy</summary>
        [Pure, NotNull]
        public static string ToCustom03String(this DateTime dateTime) => dateTime.ToString("MM/dd/yyyy");

        /// <summary>yyyy MMMM dd</summary>
        [Pure, NotNull]
        public static string ToCustom04String(this DateTime dateTime) => dateTime.ToString("yyyy MMMM dd");

        /// <summary>yy-MMM-dd ddd</summary>
        [Pure, NotNull]
        public static string ToCustom05String(this DateTime dateTime) => dateTime.ToString("yy-MMM-dd ddd");

        /// <summary>yyyy-M-d dddd</summary>
        [Pure, NotNull]
        public static string ToCustom06String(this DateTime dateTime) => dateTime.ToString("yyyy-M-d dddd");

        /// <summary>hh:mm:ss t z GMT-7</summary>
        [Pure, NotNull]
        public static string ToCustom07String(this DateTime dateTime) => dateTime.ToString("hh:mm:ss t z");

        /// <summary>h:mm:ss tt zz GMT-07:00</summary>
        [Pure, NotNull]
        public static string ToCustom08String(this DateTime dateTime) => dateTime.ToString("h:mm:ss tt zz");

        /// <summary>HH:mm:ss tt zz GMT-07:00</summary>
        [Pure, NotNull]
        public static string ToCustom09String(this DateTime dateTime) => dateTime.ToString("HH:mm:ss tt zz");

        /// <summary>HH:m:s tt zz GMT-07:00</summary>
        [Pure, NotNull]
        public static string ToCustom10String(this DateTime dateTime) => dateTime.ToString("HH:m:s tt zz");

        #endregion


        #region Enum

        /// <summary>
        /// Reads a [Description] placed on the enum type itself, not on its members. Without one it
        /// falls back to the bare type name.
        /// </summary>
        [Pure, NotNull]
        public static string GetDescription([NotNull] this Type enumType) {
            var description = enumType.GetCustomAttribute<DescriptionAttribute>();
            return description != null ? description.Description : enumType.Name;
        }


        /// <summary>
        /// Finds the field named by ToString() and reads its [Description]; a member without one
        /// returns its own name. A value that is not exactly one declared member, such as an
        /// undefined number or combined flags, has no such field. GetField then returns null, and
        /// the attribute lookup throws.
        /// </summary>
        [Pure, NotNull]
        public static string GetDescription([NotNull] this Enum valueEnum) {
            var description =
                (DescriptionAttribute)Attribute.GetCustomAttribute(valueEnum.GetType().GetField(valueEnum.ToString()),
                                                                   typeof(DescriptionAttribute));
            return description != null ? description.Description : valueEnum.ToString();
        }


        /// <summary>
        /// Returns null when the member carries no T. The field is found by name in the same way as
        /// GetDescription.
        /// </summary>
        [Pure, CanBeNull]
        public static T GetAttribute<T>([NotNull] this Enum valueEnum) where T : Attribute {
            return (T)Attribute.GetCustomAttribute(valueEnum.GetType().GetField(valueEnum.ToString()), typeof(T));
        }


        /// <summary>
        /// Performs the same lookup and fallback as GetDescription(Enum), so for a declared member
        /// both return the same text.
        /// </summary>
        [Pure, CanBeNull]
        public static string GetLabelDescription([NotNull] this Enum valueEnum) {
            var description =
                (DescriptionAttribute)Attribute.GetCustomAttribute(valueEnum.GetType().GetField(valueEnum.ToString()),
                                                                   typeof(DescriptionAttribute));
            return description != null ? description.Description : valueEnum.ToString();
        }


        /// <summary>
        /// Not an extension: the enum type is passed explicitly and TEnum must match it. A mismatch
        /// makes Cast throw InvalidCastException when ToArray enumerates. Values come in
        /// Enum.GetValues order, which is sorted by underlying value rather than by declaration.
        /// </summary>
        [Pure, NotNull]
        public static TEnum[] GetValues<TEnum>([NotNull] Type enumType) where TEnum : struct {
            return enumType.GetEnumValues().Cast<TEnum>().ToArray();
        }

        // NOTE: usage: localEnum.GetPreviousEnum()
        [Pure, CanBeNull]
        public static TEnum? GetPreviousEnum<TEnum>(this TEnum value) where TEnum : struct {
            // Neighbours follow Enum.GetValues order. With A=0, B=1, C=2, B gives A, and A gives
            // null because the index becomes -1. Members that share a value resolve to the first
            // match of IndexOf. An undefined value gives index -2 and so null.
            var enums = Enum.GetValues(value.GetType()).Cast<TEnum>().ToArray();
            var index = Array.IndexOf(enums, value) - 1;

            return index >= 0 ? (TEnum)enums.GetValue(index) : (TEnum?)null;
        }

        // NOTE: usage: localEnum.GetNextEnum()
        [Pure, CanBeNull]
        public static TEnum? GetNextEnum<TEnum>(this TEnum value) where TEnum : struct {
            // With A=0, B=1, C=2, C gives null because the index reaches Length. A value not in
            // the enum has IndexOf -1, so the index becomes 0 and the first member is returned.
            var enums = Enum.GetValues(value.GetType()).Cast<TEnum>().ToArray();
            var index = Array.IndexOf(enums, value) + 1;

            return index < enums.Length ? (TEnum)enums.GetValue(index) : (TEnum?)null;
        }

        #endregion


        #region GameObject

        /// <summary> Calling this negates the effect of DontDestroyOnLoad, transferring the GameObject back into the currently active scene. </summary>
        /// <param name="go">Target GameObject.</param>
        /// <remarks>In general you should not need to worry about this as scene objects are created in the active scene by default.</remarks>
        public static void CancelDontDestroyOnLoad([NotNull] this GameObject go) {
            // The object lands in whichever scene is active at the time of the call and is
            // unloaded with that scene later. MoveGameObjectToScene accepts only root objects, so
            // a child must be unparented first.
            SceneManager.MoveGameObjectToScene(go, SceneManager.GetActiveScene());
        }


        /// <summary>
        /// Resets the transform relative to its parent; for a root object the result equals
        /// Identity.
        /// </summary>
        public static void LocalIdentity([NotNull] this GameObject gameObject) {
            gameObject.transform.localPosition = Vector3.zero;
            gameObject.transform.localRotation = Quaternion.identity;
            gameObject.transform.localScale = Vector3.one;
        }


        /// <summary>
        /// Position and rotation go to the world origin, but scale can be set only locally, so
        /// under a scaled parent the world scale still follows that parent.
        /// </summary>
        public static void Identity([NotNull] this GameObject gameObject) {
            gameObject.transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
            gameObject.transform.localScale = Vector3.one;
        }


        /// <summary>
        /// worldPositionStays defaults to false here, unlike Transform.SetParent(Transform), which
        /// keeps the world pose. So by default the local values are kept and the object moves with
        /// its new parent. A null p moves it to the scene root.
        /// </summary>
        public static void SetParent([NotNull] this GameObject go, [CanBeNull] Transform p, bool worldPositionStays = false) {
            go.transform.SetParent(p, worldPositionStays);
        }


        /// <summary>
        /// Despite the [NotNull] mark on pGo, a null or destroyed parent becomes a null Transform
        /// and the object is unparented. worldPositionStays has no default in this overload.
        /// </summary>
        public static void SetParent([NotNull] this GameObject go, [NotNull] GameObject pGo, bool worldPositionStays) {
            Transform p = null;
            if (pGo != null) p = pGo.transform;

            go.transform.SetParent(p, worldPositionStays);
        }


        /// <summary>
        /// Forwards to the Transform overload, which gets or adds T on this same GameObject.
        /// </summary>
        public static T GetComponentSafely<T>([NotNull] this GameObject gameObject) where T : Component {
            return gameObject.transform.GetComponentSafely<T>();
        }


        public static Component GetComponentSafely([NotNull] this GameObject gameObject, [NotNull] Type type) {
            return gameObject.transform.GetComponentSafely(type);
        }


        /// <summary>
        /// Walks up from the object and inserts each parent's name in front, then the scene name. A
        /// child "play" under "home" under root "Camera" in scene "Main" gives
        /// "Main/Camera/home/play".
        /// </summary>
        [Pure, NotNull]
        public static string GetFullNameWidthSceneName([NotNull] this GameObject gameObject) {
            var t = gameObject.transform;
            var sb = new StringBuilder();
            sb.Append(t.gameObject.name);

            // Transform's implicit bool is false for null or destroyed parents, which ends the
            // walk at the root.
            while (t.parent) {
                t = t.parent;
                sb.Insert(0, '/');
                sb.Insert(0, t.gameObject.name);
            }

            // Once the loop ends, t is the root, whose scene gives the prefix.
            sb.Insert(0, '/');
            sb.Insert(0, t.gameObject.scene.name);

            return sb.ToString();
        }


        /// <summary>
        /// Builds the same path as GetFullNameWidthSceneName without the scene prefix, so a root
        /// object yields just its own name.
        /// </summary>
        [Pure, NotNull]
        public static string GetFullName([NotNull] this GameObject gameObject) {
            var t = gameObject.transform;
            var sb = new StringBuilder();
            sb.Append(t.gameObject.name);

            while (t.parent) {
                t = t.parent;
                sb.Insert(0, '/');
                sb.Insert(0, t.gameObject.name);
            }

            return sb.ToString();
        }


        /// <summary>
        ///     When using add listener every time
        ///     GameObject as a state machine, State.Enter add EventTrigger listener
        ///     In call State.Exit must need trigger.triggers.Remove(entry)
        /// </summary>
        /// 
        /// <example>
        ///     <code>
        /// entry.callback.AddListener(call);
        /// trigger.triggers.Remove(entry);
        /// </code>
        /// </example>
        public static void AddEventTriggerHandler([NotNull] this Component component, EventTriggerType eventTriggerType, [NotNull] UnityAction<BaseEventData> call) {
            // Each call for the same event type replaces the previous script listener instead of
            // adding another, so it is fine to call it again on re-entry.
            component.gameObject.AddEventTriggerHandlerInternal(eventTriggerType, call);
        }


        public static void AddEventTriggerHandler<T>([NotNull] this Component component, EventTriggerType eventTriggerType, [NotNull] UnityAction<BaseEventData, T> call, T t) {
            // t is captured at the moment of this call and passed along with every event.
            component.gameObject.AddEventTriggerHandlerInternal(eventTriggerType, call, t);
        }


        public static void AddEventTriggerHandler([NotNull] this Transform transform, EventTriggerType eventTriggerType, [NotNull] UnityAction<BaseEventData> call) {
            // Resolves the Transform's GameObject and shares its single EventTrigger with the
            // Component and GameObject overloads.
            transform.gameObject.AddEventTriggerHandlerInternal(eventTriggerType, call);
        }


        public static void AddEventTriggerHandler<T>([NotNull] this Transform transform, EventTriggerType eventTriggerType, [NotNull] UnityAction<BaseEventData, T> call, T t) {
            // Same capture of t as the generic Component overload.
            transform.gameObject.AddEventTriggerHandlerInternal(eventTriggerType, call, t);
        }


        public static void AddEventTriggerHandler([NotNull] this GameObject gameObject, EventTriggerType eventTriggerType, [NotNull] UnityAction<BaseEventData> call) {
            // Adds an EventTrigger component to the object when none exists yet.
            gameObject.AddEventTriggerHandlerInternal(eventTriggerType, call);
        }


        public static void AddEventTriggerHandler<T>([NotNull] this GameObject gameObject, EventTriggerType eventTriggerType, [NotNull] UnityAction<BaseEventData, T> call, T t) {
            // The generic form wraps call in a lambda that supplies t on each event.
            gameObject.AddEventTriggerHandlerInternal(eventTriggerType, call, t);
        }


        /// <summary>
        /// Clears the callbacks but keeps the entries and the EventTrigger component.
        /// </summary>
        public static void RemoveAllEventTriggerHandlers([NotNull] this Component component) => component.gameObject.RemoveAllEventTriggerHandlersInternal();


        /// <summary>
        /// A GameObject without an EventTrigger is left as it is; no component is added.
        /// </summary>
        public static void RemoveAllEventTriggerHandlers([NotNull] this GameObject gameObject) => gameObject.RemoveAllEventTriggerHandlersInternal();


        /// <summary>
        /// Adds an EventTrigger when none exists, so the first call on a plain GameObject changes
        /// its component list.
        /// </summary>
        private static void AddEventTriggerHandlerInternal([NotNull] this GameObject gameObject, EventTriggerType eventTriggerType, [NotNull] UnityAction<BaseEventData> call) {
            if (!gameObject.TryGetComponent(out EventTrigger trigger)) trigger = gameObject.AddComponent<EventTrigger>();

            // NOTE: Prevent EventTrigger.Entry from being added twice
            var entry = trigger.triggers.FirstOrDefault(triggerEntry => triggerEntry.eventID == eventTriggerType);
            // At most one entry per EventTriggerType is kept; a new one is appended the first time
            // that type is seen.
            if (entry == null) {
                entry      = new EventTrigger.Entry { eventID = eventTriggerType };
                trigger.triggers.Add(entry);
            }

            // Clearing first is what makes each call replace the handler. RemoveAllListeners drops
            // only script-added listeners; those assigned in the Inspector are persistent and
            // still run alongside.
            entry.callback.RemoveAllListeners();
            entry.callback.AddListener(call);
        }


        /// <summary>
        /// Same entry reuse as the non-generic form, with the call wrapped so that t travels with
        /// it.
        /// </summary>
        private static void AddEventTriggerHandlerInternal<T>([NotNull] this GameObject gameObject, EventTriggerType eventTriggerType, [NotNull] UnityAction<BaseEventData, T> call, T t) {
            if (!gameObject.TryGetComponent(out EventTrigger trigger)) trigger = gameObject.AddComponent<EventTrigger>();

            // NOTE: Prevent EventTrigger.Entry from being added twice
            var entry = trigger.triggers.FirstOrDefault(triggerEntry => triggerEntry.eventID == eventTriggerType);
            if (entry == null) {
                entry = new EventTrigger.Entry { eventID = eventTriggerType };
                trigger.triggers.Add(entry);
            }

            entry.callback.RemoveAllListeners();
            // The lambda captures t at registration: later changes inside a reference-type t are
            // seen, but reassigning the caller's variable is not.
            entry.callback.AddListener(eventData => call.Invoke(eventData, t));
        }


        /// <summary>
        /// The entries stay in the trigger list with empty callbacks, and the next
        /// AddEventTriggerHandler reuses them. triggers is a List, so its own ForEach method runs
        /// here.
        /// </summary>
        private static void RemoveAllEventTriggerHandlersInternal([NotNull] this GameObject gameObject) {
            if (gameObject.TryGetComponent(out EventTrigger trigger))
                trigger.triggers.ForEach(entry => entry.callback.RemoveAllListeners());
        }

        #endregion


        #region Graphic

        /// <summary>
        /// Graphic.color is a struct property, so it is read, patched and written back whole. There
        /// is no empty check here: a call with no arguments writes back the same colour.
        /// </summary>
        public static void SetColor([NotNull] this Graphic graphic, float? r = null, float? g = null, float? b = null, float? a = null) {
            var color = graphic.color;
            if (r.HasValue) color.r = r.Value;
            if (g.HasValue) color.g = g.Value;
            if (b.HasValue) color.b = b.Value;
            if (a.HasValue) color.a = a.Value;

            graphic.color = color;
        }


        /// <summary>
        /// Alpha-only form, called as SetColor(pA: alpha).
        /// </summary>
        public static void SetColor([NotNull] this Graphic graphic, float pA) => graphic.SetColor(a: pA);

        #endregion


        #region IEnumerable

        /// <summary>
        /// Any() pulls at most one element. On a lazy sequence that still runs its producer up to
        /// the first item, and a one-shot source loses that item.
        /// </summary>
        [Pure]
        public static bool IsNullOrEmpty<TSource>([CanBeNull] this IEnumerable<TSource> source) {
            return source == null || source.Any().Equals(false);
        }


        /// <summary>
        /// Has the same single-element pull as IsNullOrEmpty; a null source gives false without
        /// enumerating.
        /// </summary>
        [Pure]
        public static bool IsNotNullOrEmpty<TSource>([CanBeNull] this IEnumerable<TSource> source) {
            return source != null && source.Any();
        }


        /// <summary>
        /// Runs eagerly, unlike LINQ. For a List&lt;T&gt;, the list's own ForEach method is chosen
        /// instead, so this runs only for other sequences. An exception from action stops the loop
        /// at that element.
        /// </summary>
        public static void ForEach<T>([NotNull] this IEnumerable<T> source, [NotNull] Action<T> action) {
            foreach (var item in source) action.Invoke(item);
        }


        /// <summary>
        /// Select yields IEnumerable&lt;byte&gt;, and LINQ has no byte Sum, so this resolves to
        /// Sum(IEnumerable&lt;byte&gt;) below and shares its wrap-around.
        /// </summary>
        [Pure]
        public static byte Sum<TSource>([NotNull, ItemNotNull] this IEnumerable<TSource> source, [NotNull] Func<TSource, byte> selector) {
            return source.Select(selector).Sum();
        }


        /// <summary>
        /// Null results are skipped and the total is never null. An empty or all-null source gives
        /// 0, and additions wrap past 255 as in Sum(IEnumerable&lt;byte&gt;).
        /// </summary>
        [Pure, CanBeNull]
        public static byte? Sum<TSource>([NotNull, ItemNotNull] this IEnumerable<TSource> source, [NotNull] Func<TSource, byte?> selector) {
            return source.Select(selector)
                .Where(b => b.HasValue)
                .Aggregate((byte)0, (current, b) => (byte)(current + b.Value));
        }


        /// <summary>
        /// byte += wraps modulo 256 in C#'s default unchecked context, so 200 and 100 sum to 44; a
        /// checked build throws OverflowException instead.
        /// </summary>
        [Pure]
        public static byte Sum([NotNull] this IEnumerable<byte> source) {
            byte num = 0;
            foreach (var item in source) num += item;

            return num;
        }


        /// <summary>
        /// Both bounds are inclusive, and the loop starts at 0 and skips forward. For {1,2,3,4},
        /// start 1 and end 2 give 2+3 = 5. Bounds past the array are clipped, and start greater
        /// than end gives 0.
        /// </summary>
        public static byte Sum([NotNull] this byte[] source, int start, int end) {
            byte num = 0;
            for (var i = 0; i < source.Length; i++) {
                if (i < start) continue;
                if (i > end) break;

                num += source[i];
            }

            return num;
        }


        [Pure, CanBeNull]
        public static byte? Sum([NotNull] this IEnumerable<byte?> source) {
            // Null items are skipped and the return is never null; an empty source gives 0. Sums
            // wrap past 255 as in the byte overload.
            byte num = 0;
            foreach (var item in source)
                if (item != null)
                    num += item.Value;

            return num;
        }


        /// <summary>
        /// Lazy: action runs on each element only as the caller pulls it, just before yielding it,
        /// and runs again on every new enumeration.
        /// </summary>
        public static IEnumerable<T> Examine<T>([NotNull] this IEnumerable<T> source, [NotNull] Action<T> action) {
            foreach (var element in source) {
                action(element);
                yield return element;
            }
        }


        /// <summary>
        /// Works on the non-generic IEnumerable, so each item reaches converter as object (value
        /// types boxed). It is lazy, and converter runs once per item each time the result is
        /// enumerated.
        /// </summary>
        public static IEnumerable<T> Convert<T>([NotNull] this IEnumerable source, [NotNull] Func<object, T> converter) {
            foreach (var item in source) yield return converter(item);
        }


        /// <summary>
        /// Duplicates collapse under the default equality comparer, and the source is enumerated
        /// once, right away.
        /// </summary>
        public static HashSet<T> ToHashSet<T>([NotNull] this IEnumerable<T> source) {
            return new HashSet<T>(source);
        }


        /// <summary>
        /// comparer decides which items count as duplicates, e.g. StringComparer.OrdinalIgnoreCase
        /// keeps only one of "a" and "A".
        /// </summary>
        public static HashSet<T> ToHashSet<T>([NotNull] this IEnumerable<T> source, [NotNull] IEqualityComparer<T> comparer) {
            return new HashSet<T>(source, comparer);
        }


        /// <summary>
        /// prepend runs at the first MoveNext of each enumeration, not when PrependWith is called.
        /// </summary>
        public static IEnumerable<T> PrependWith<T>([NotNull] this IEnumerable<T> source, [NotNull] Func<T> prepend) {
            yield return prepend.Invoke();

            foreach (var element in source)
                yield return element;
        }


        /// <summary>
        /// The single item is yielded before the source, even when it is null or the default value.
        /// </summary>
        public static IEnumerable<T> PrependWith<T>([NotNull] this IEnumerable<T> source, T prepend) {
            yield return prepend;

            foreach (var element in source)
                yield return element;
        }


        /// <summary>
        /// All of prepend is yielded first, in its own order; neither sequence is enumerated until
        /// the result is.
        /// </summary>
        public static IEnumerable<T> PrependWith<T>([NotNull] this IEnumerable<T> source, [NotNull] IEnumerable<T> prepend) {
            foreach (var item in prepend) yield return item;

            foreach (var element in source)
                yield return element;
        }


        /// <summary>
        /// condition and prepend run when enumeration begins and again on every new enumeration, so
        /// they see state at that moment.
        /// </summary>
        public static IEnumerable<T> PrependIf<T>([NotNull] this IEnumerable<T> source, [NotNull] Func<bool> condition,
                                                  [NotNull] Func<T> prepend) {
            if (condition()) yield return prepend();

            foreach (var element in source)
                yield return element;
        }


        /// <summary>
        /// condition is checked lazily; the item itself was fixed when PrependIf was called.
        /// </summary>
        public static IEnumerable<T> PrependIf<T>([NotNull] this IEnumerable<T> source, [NotNull] Func<bool> condition, [NotNull] T prepend) {
            if (condition()) yield return prepend;

            foreach (var element in source)
                yield return element;
        }


        /// <summary>
        /// When condition is false, prepend is never enumerated.
        /// </summary>
        public static IEnumerable<T> PrependIf<T>([NotNull] this IEnumerable<T> source, [NotNull] Func<bool> condition,
                                                  [NotNull] IEnumerable<T> prepend) {
            if (condition()) {
                foreach (var el in prepend)
                    yield return el;
            }

            foreach (var element in source)
                yield return element;
        }


        /// <summary>
        /// The source is copied to an array once, so condition can inspect it and the same snapshot
        /// is then yielded without enumerating a one-shot source twice. The copy happens only when
        /// enumeration begins.
        /// </summary>
        public static IEnumerable<T> PrependIf<T>([NotNull] this IEnumerable<T> source,
                                                  [NotNull] Func<IEnumerable<T>, bool> condition,
                                                  [NotNull] Func<T> prepend) {
            var array = source.ToArray();
            if (condition(array)) yield return prepend();

            foreach (var element in array)
                yield return element;
        }


        /// <summary>
        /// Takes the same snapshot as the overload above, with a fixed item instead of a factory.
        /// </summary>
        public static IEnumerable<T> PrependIf<T>([NotNull] this IEnumerable<T> source,
                                                  [NotNull] Func<IEnumerable<T>, bool> condition,
                                                  T prepend) {
            var array = source.ToArray();
            if (condition(array)) yield return prepend;

            foreach (var element in array)
                yield return element;
        }


        /// <summary>
        /// prepend is enumerated only when condition accepts the snapshot, and its items come
        /// before the snapshot's.
        /// </summary>
        public static IEnumerable<T> PrependIf<T>([NotNull] this IEnumerable<T> source,
                                                  [NotNull] Func<IEnumerable<T>, bool> condition,
                                                  [NotNull] IEnumerable<T> prepend) {
            var array = source.ToArray();
            if (condition(array)) {
                foreach (var element in prepend)
                    yield return element;
            }

            foreach (var element in array)
                yield return element;
        }


        /// <summary>
        /// append runs only after the whole source has been yielded, so a caller that stops early
        /// never triggers it.
        /// </summary>
        public static IEnumerable<T> AppendWith<T>([NotNull] this IEnumerable<T> source, [NotNull] Func<T> append) {
            foreach (var element in source)
                yield return element;

            yield return append();
        }


        /// <summary>
        /// append is enumerated only after source is exhausted.
        /// </summary>
        public static IEnumerable<T> AppendWith<T>([NotNull] this IEnumerable<T> source, [NotNull] IEnumerable<T> append) {
            foreach (var element in source)
                yield return element;

            foreach (var element in append)
                yield return element;
        }


        /// <summary>
        /// condition is evaluated after the source ends, so it can see state changed while the
        /// caller consumed the source.
        /// </summary>
        public static IEnumerable<T> AppendIf<T>([NotNull] this IEnumerable<T> source, [NotNull] Func<bool> condition,
                                                 [NotNull] Func<T> append) {
            foreach (var element in source)
                yield return element;

            if (condition()) yield return append();
        }


        /// <summary>
        /// The item was fixed at the call; only condition is evaluated late, after the source.
        /// </summary>
        public static IEnumerable<T> AppendIf<T>([NotNull] this IEnumerable<T> source, [NotNull] Func<bool> condition, [NotNull] T append) {
            foreach (var element in source)
                yield return element;

            if (condition()) yield return append;
        }


        /// <summary>
        /// append is enumerated only when condition holds after the source has been consumed.
        /// </summary>
        public static IEnumerable<T> AppendIf<T>([NotNull] this IEnumerable<T> source, [NotNull] Func<bool> condition,
                                                 [NotNull] IEnumerable<T> append) {
            foreach (var element in source)
                yield return element;

            if (condition())
                foreach (var element in append)
                    yield return element;
        }


        /// <summary>
        /// Keeps the items whose runtime type is T, so null items are dropped and nothing can
        /// throw, unlike Cast&lt;T&gt;. {1, "a", 2} with T int gives 1, 2.
        /// </summary>
        public static IEnumerable<T> FilterCast<T>([NotNull] this IEnumerable source) {
            foreach (var item in source)
                if (item is T element)
                    yield return element;
        }


        /// <summary>
        /// Grows by appending default values and shrinks by removing from the end: Count 2 with
        /// length 4 appends two defaults, and Count 5 with length 3 removes the last two.
        /// </summary>
        public static void SetLength<T>([NotNull] this IList<T> list, int length) {
            if (length < 0) throw new ArgumentException("Length must be larger than equal to 0.");

            if (list.Count == length) return;
            while (list.Count < length) list.Add(default);
            while (list.Count > length) list.RemoveAt(list.Count - 1);
        }


        /// <summary>
        /// newElement is called once per added slot, so a factory such as () =&gt; new Item() gives
        /// each slot its own instance.
        /// </summary>
        public static void SetLength<T>([NotNull] this IList<T> list, int length, [NotNull] Func<T> newElement) {
            if (length < 0) throw new ArgumentException("Length must be larger than equal to 0.");

            if (list.Count == length) return;
            while (list.Count < length) list.Add(newElement());
            while (list.Count > length) list.RemoveAt(list.Count - 1);
        }


        /// <summary>
        /// Duplicates already in the set are skipped by Add, and the method does not report whether
        /// anything was added.
        /// </summary>
        public static void AddRange<T>([NotNull] this HashSet<T> hashSet, [NotNull] IEnumerable<T> range) {
            foreach (var item in range)
                hashSet.Add(item);
        }

        #endregion


        #region IList

        /// <summary>
        /// Uses Count instead of enumerating. For a List&lt;T&gt; or an array, C# picks this
        /// overload over the IEnumerable&lt;T&gt; one as the more specific match.
        /// </summary>
        public static bool IsNullOrEmpty<T>(this IList<T> list) {
            return list == null || list.Count == 0;
        }


        /// <summary>
        /// Writes the same item into every existing slot without changing Count; with a reference
        /// type all slots share one instance. An empty list stays empty.
        /// </summary>
        public static void Populate<T>(this IList<T> list, T item) {
            for (var i = 0; i < list.Count; i++) list[i] = item;
        }


        /// <summary>
        /// A List&lt;T&gt; uses its own AddRange; any other IList&lt;T&gt; gets one Add per item. A
        /// fixed-size IList such as an array throws NotSupportedException on Add.
        /// </summary>
        public static void AddRange<T>(this IList<T> list, IEnumerable<T> collection) {
            if (list is List<T> listElement) {
                listElement.AddRange(collection);
                return;
            }

            foreach (var item in collection)
                list.Add(item);
        }


        /// <summary>
        /// Other IList&lt;T&gt; types, arrays included, are copied into a List, sorted there and
        /// written back slot by slot, so the list must allow index assignment. List.Sort is not
        /// stable: equal elements may change order.
        /// </summary>
        public static void Sort<T>(this IList<T> list, Comparison<T> comparison) {
            if (list is List<T> listElement) {
                listElement.Sort(comparison);
                return;
            }

            listElement = new List<T>(list);
            listElement.Sort(comparison);
            for (var i = 0; i < list.Count; i++) list[i] = listElement[i];
        }


        /// <summary>
        /// Uses the default comparer; a T with no IComparable implementation throws
        /// InvalidOperationException once two elements are compared.
        /// </summary>
        public static void Sort<T>(this IList<T> list) {
            if (list is List<T> listElement) {
                listElement.Sort();
                return;
            }

            listElement = new List<T>(list);
            listElement.Sort();
            for (var i = 0; i < list.Count; i++) list[i] = listElement[i];
        }

        #endregion


        #region Material

        /// <summary>
        /// Sets the tiling of the shader's main texture property.
        /// </summary>
        public static Material SetMainTextureScale([NotNull] this Material material, Vector2 scale) {
            material.mainTextureScale = scale;
            return material;
        }


        /// <summary>
        /// Sets the offset of the shader's main texture property.
        /// </summary>
        public static Material SetMainTextureOffset([NotNull] this Material material, Vector2 offset) {
            material.mainTextureOffset = offset;
            return material;
        }


        /// <summary>
        /// material.color targets the shader's main colour property.
        /// </summary>
        public static Material SetColor([NotNull] this Material material, Color color) {
            material.color = color;
            return material;
        }


        /// <summary>
        /// Scale (1,1) with y: 2 becomes (1,2), which repeats the texture twice vertically.
        /// </summary>
        public static Material SetMainTextureScale([NotNull] this Material material, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            return material.SetMainTextureScale(SetValueInternal(material.mainTextureScale, x, y));
        }


        /// <summary>
        /// Only the supplied offset axis changes; the other keeps its current value.
        /// </summary>
        public static Material SetMainTextureOffset([NotNull] this Material material, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            return material.SetMainTextureOffset(SetValueInternal(material.mainTextureOffset, x, y));
        }


        /// <summary>
        /// Reads material.color, patches it and writes it back, so SetColor(a: 0.5f) changes only
        /// alpha.
        /// </summary>
        public static Material SetColor([NotNull] this Material material, float? r = null, float? g = null, float? b = null, float? a = null) {
            if (IsEmpty(r, g, b, a)) ThrowEmptyParamsException();

            return material.SetColor(SetValueInternal(material.color, r, g, b, a));
        }


        /// <summary>
        /// A call with a name and a whole Color still binds to Material's own SetColor(string,
        /// Color). This overload is picked only when component arguments follow the name.
        /// </summary>
        public static Material SetColor([NotNull] this Material material, string name, float? r = null, float? g = null,
                                        float? b = null, float? a = null) {
            if (IsEmpty(r, g, b, a)) ThrowEmptyParamsException();

            material.SetColor(name, SetValueInternal(material.GetColor(name), r, g, b, a));

            return material;
        }


        /// <summary>
        /// nameID comes from Shader.PropertyToID and saves a string lookup on each call.
        /// </summary>
        public static Material SetColor([NotNull] this Material material, int nameID, float? r = null, float? g = null, float? b = null, float? a = null) {
            if (IsEmpty(r, g, b, a)) ThrowEmptyParamsException();

            material.SetColor(nameID, SetValueInternal(material.GetColor(nameID), r, g, b, a));

            return material;
        }


        /// <summary>
        /// Reads the named texture's current offset and patches the supplied axes.
        /// </summary>
        public static Material SetTextureOffset([NotNull] this Material material, string name, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            material.SetTextureOffset(name, SetValueInternal(material.GetTextureOffset(name), x, y));

            return material;
        }


        /// <summary>
        /// Integer-ID form of the named offset patch.
        /// </summary>
        public static Material SetTextureOffset([NotNull] this Material material, int nameID, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            material.SetTextureOffset(nameID, SetValueInternal(material.GetTextureOffset(nameID), x, y));

            return material;
        }


        /// <summary>
        /// Reads the named texture's current scale and patches the supplied axes.
        /// </summary>
        public static Material SetTextureScale([NotNull] this Material material, string name, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            material.SetTextureScale(name, SetValueInternal(material.GetTextureScale(name), x, y));

            return material;
        }


        /// <summary>
        /// Integer-ID form of the named scale patch.
        /// </summary>
        public static Material SetTextureScale([NotNull] this Material material, int nameID, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            material.SetTextureScale(nameID, SetValueInternal(material.GetTextureScale(nameID), x, y));

            return material;
        }


        /// <summary>
        /// The Vector4 is cast to Color to reuse the Color patcher, so x maps to r, y to g, z to b
        /// and w to a. The patched Color converts back to Vector4 for SetVector, with no clamping.
        /// </summary>
        public static Material SetVector([NotNull] this Material material, string name, float? x = null, float? y = null, float? z = null, float? w = null) {
            if (IsEmpty(x, y, z, w)) ThrowEmptyParamsException();

            material.SetVector(name, SetValueInternal((Color)material.GetVector(name), x, y, z, w));

            return material;
        }


        /// <summary>
        /// Same positional mapping through Color as the string overload.
        /// </summary>
        public static Material SetVector([NotNull] this Material material, int nameID, float? x = null, float? y = null, float? z = null, float? w = null) {
            if (IsEmpty(x, y, z, w)) ThrowEmptyParamsException();

            material.SetVector(nameID, SetValueInternal((Color)material.GetVector(nameID), x, y, z, w));

            return material;
        }


        /// <summary>
        /// p.z and p.w are ignored for a Vector2 scale.
        /// </summary>
        public static Material SetMainTextureScale([NotNull] this Material material, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return material.SetMainTextureScale(SetValueInternal(material.mainTextureScale, p));
        }


        /// <summary>
        /// Only p.x and p.y reach the offset.
        /// </summary>
        public static Material SetMainTextureOffset([NotNull] this Material material, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return material.SetMainTextureOffset(SetValueInternal(material.mainTextureOffset, p));
        }


        /// <summary>
        /// ColorFloatParams null fields keep the current channels of material.color.
        /// </summary>
        public static Material SetColor([NotNull] this Material material, ColorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(ColorFloatParams));

            return material.SetColor(SetValueInternal(material.color, p));
        }


        /// <summary>
        /// Reads the named colour, patches it from p and writes it back.
        /// </summary>
        public static Material SetColor([NotNull] this Material material, string name, ColorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(ColorFloatParams));

            material.SetColor(name, SetValueInternal(material.GetColor(name), p));

            return material;
        }


        /// <summary>
        /// Integer-ID form of the ColorFloatParams colour patch.
        /// </summary>
        public static Material SetColor([NotNull] this Material material, int nameID, ColorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(ColorFloatParams));

            material.SetColor(nameID, SetValueInternal(material.GetColor(nameID), p));

            return material;
        }


        /// <summary>
        /// Patches the named texture offset from p.x and p.y.
        /// </summary>
        public static Material SetTextureOffset([NotNull] this Material material, string name, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            material.SetTextureOffset(name, SetValueInternal(material.GetTextureOffset(name), p));

            return material;
        }


        /// <summary>
        /// Integer-ID form of the offset patch from p.
        /// </summary>
        public static Material SetTextureOffset([NotNull] this Material material, int nameID, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            material.SetTextureOffset(nameID, SetValueInternal(material.GetTextureOffset(nameID), p));

            return material;
        }


        /// <summary>
        /// Patches the named texture scale from p.x and p.y.
        /// </summary>
        public static Material SetTextureScale([NotNull] this Material material, string name, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            material.SetTextureScale(name, SetValueInternal(material.GetTextureScale(name), p));

            return material;
        }


        /// <summary>
        /// Integer-ID form of the scale patch from p.
        /// </summary>
        public static Material SetTextureScale([NotNull] this Material material, int nameID, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            material.SetTextureScale(nameID, SetValueInternal(material.GetTextureScale(nameID), p));

            return material;
        }


        public static Material SetVector([NotNull] this Material material, string name, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            // Uses the Vector4 SetValueInternal overload, so all four of p's fields can take
            // effect.
            material.SetVector(name, SetValueInternal(material.GetVector(name), p));

            return material;
        }


        public static Material SetVector([NotNull] this Material material, int nameID, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            // Same four-component patch, keyed by property ID.
            material.SetVector(nameID, SetValueInternal(material.GetVector(nameID), p));

            return material;
        }


        /// <summary>
        /// HasProperty checks the shader, so false means the property is absent, not that it holds
        /// a default. value is then default, with all channels 0.
        /// </summary>
        [Pure]
        public static bool TryGetColor([NotNull] this Material material, [NotNull] string name, out Color value) {
            if (material.HasProperty(name)) {
                value = material.GetColor(name);
                return true;
            }

            value = default;
            return false;
        }


        /// <summary>
        /// Integer-ID form; a missing property gives false and a zeroed colour.
        /// </summary>
        [Pure]
        public static bool TryGetColor([NotNull] this Material material, int nameID, out Color value) {
            if (material.HasProperty(nameID)) {
                value = material.GetColor(nameID);
                return true;
            }

            value = default;
            return false;
        }


        /// <summary>
        /// When the property is missing, values is null rather than an empty array.
        /// </summary>
        [Pure]
        public static bool TryGetColorArray([NotNull] this Material material, [NotNull] string name, out Color[] values) {
            if (material.HasProperty(name)) {
                values = material.GetColorArray(name);
                return true;
            }

            values = null;
            return false;
        }


        /// <summary>
        /// Integer-ID form; values is null on false.
        /// </summary>
        [Pure]
        public static bool TryGetColorArray([NotNull] this Material material, int nameID, out Color[] values) {
            if (material.HasProperty(nameID)) {
                values = material.GetColorArray(nameID);
                return true;
            }

            values = null;
            return false;
        }


        /// <summary>
        /// value is 0 on false, which can also be a real stored value, so check the return.
        /// </summary>
        [Pure]
        public static bool TryGetFloat([NotNull] this Material material, [NotNull] string name, out float value) {
            if (material.HasProperty(name)) {
                value = material.GetFloat(name);
                return true;
            }

            value = 0;
            return false;
        }


        /// <summary>
        /// Integer-ID form; 0 on false.
        /// </summary>
        [Pure]
        public static bool TryGetFloat([NotNull] this Material material, int nameID, out float value) {
            if (material.HasProperty(nameID)) {
                value = material.GetFloat(nameID);
                return true;
            }

            value = 0;
            return false;
        }


        /// <summary>
        /// values is null on false.
        /// </summary>
        [Pure]
        public static bool TryGetFloatArray([NotNull] this Material material, [NotNull] string name, out float[] values) {
            if (material.HasProperty(name)) {
                values = material.GetFloatArray(name);
                return true;
            }

            values = null;
            return false;
        }


        /// <summary>
        /// Integer-ID form; values is null on false.
        /// </summary>
        [Pure]
        public static bool TryGetFloatArray([NotNull] this Material material, int nameID, out float[] values) {
            if (material.HasProperty(nameID)) {
                values = material.GetFloatArray(nameID);
                return true;
            }

            values = null;
            return false;
        }


        /// <summary>
        /// GetInt reads the property as an integer; 0 is returned on false.
        /// </summary>
        [Pure]
        public static bool TryGetInt([NotNull] this Material material, [NotNull] string name, out int value) {
            if (material.HasProperty(name)) {
                value = material.GetInt(name);
                return true;
            }

            value = 0;
            return false;
        }


        /// <summary>
        /// Integer-ID form of the integer read.
        /// </summary>
        [Pure]
        public static bool TryGetInt([NotNull] this Material material, int nameID, out int value) {
            if (material.HasProperty(nameID)) {
                value = material.GetInt(nameID);
                return true;
            }

            value = 0;
            return false;
        }


        /// <summary>
        /// default(Matrix4x4) is all zeros, not the identity, so do not use value when the method
        /// returns false.
        /// </summary>
        [Pure]
        public static bool TryGetMatrix([NotNull] this Material material, [NotNull] string name, out Matrix4x4 value) {
            if (material.HasProperty(name)) {
                value = material.GetMatrix(name);
                return true;
            }

            value = default;
            return false;
        }


        /// <summary>
        /// Integer-ID form; a zero matrix on false.
        /// </summary>
        [Pure]
        public static bool TryGetMatrix([NotNull] this Material material, int nameID, out Matrix4x4 value) {
            if (material.HasProperty(nameID)) {
                value = material.GetMatrix(nameID);
                return true;
            }

            value = default;
            return false;
        }


        /// <summary>
        /// values is null on false.
        /// </summary>
        [Pure]
        public static bool TryGetMatrixArray([NotNull] this Material material, [NotNull] string name, out Matrix4x4[] values) {
            if (material.HasProperty(name)) {
                values = material.GetMatrixArray(name);
                return true;
            }

            values = null;
            return false;
        }


        /// <summary>
        /// Integer-ID form; values is null on false.
        /// </summary>
        [Pure]
        public static bool TryGetMatrixArray([NotNull] this Material material, int nameID, out Matrix4x4[] values) {
            if (material.HasProperty(nameID)) {
                values = material.GetMatrixArray(nameID);
                return true;
            }

            values = null;
            return false;
        }


        /// <summary>
        /// Can return true with a null value when the property exists but no texture is assigned.
        /// </summary>
        [Pure]
        public static bool TryGetTexture([NotNull] this Material material, [NotNull] string name, out Texture value) {
            if (material.HasProperty(name)) {
                value = material.GetTexture(name);
                return true;
            }

            value = null;
            return false;
        }


        /// <summary>
        /// Integer-ID form; true with null is possible.
        /// </summary>
        [Pure]
        public static bool TryGetTexture([NotNull] this Material material, int nameID, out Texture value) {
            if (material.HasProperty(nameID)) {
                value = material.GetTexture(nameID);
                return true;
            }

            value = null;
            return false;
        }


        /// <summary>
        /// A missing property yields false and offset (0,0).
        /// </summary>
        [Pure]
        public static bool TryGetTextureOffset([NotNull] this Material material, [NotNull] string name, out Vector2 value) {
            if (material.HasProperty(name)) {
                value = material.GetTextureOffset(name);
                return true;
            }

            value = default;
            return false;
        }


        /// <summary>
        /// Integer-ID form of the offset read.
        /// </summary>
        [Pure]
        public static bool TryGetTextureOffset([NotNull] this Material material, int nameID, out Vector2 value) {
            if (material.HasProperty(nameID)) {
                value = material.GetTextureOffset(nameID);
                return true;
            }

            value = default;
            return false;
        }


        /// <summary>
        /// On false, value is (0,0), not the usual tiling of (1,1).
        /// </summary>
        [Pure]
        public static bool TryGetTextureScale([NotNull] this Material material, [NotNull] string name, out Vector2 value) {
            if (material.HasProperty(name)) {
                value = material.GetTextureScale(name);
                return true;
            }

            value = default;
            return false;
        }


        /// <summary>
        /// Integer-ID form; (0,0) on false.
        /// </summary>
        [Pure]
        public static bool TryGetTextureScale([NotNull] this Material material, int nameID, out Vector2 value) {
            if (material.HasProperty(nameID)) {
                value = material.GetTextureScale(nameID);
                return true;
            }

            value = default;
            return false;
        }


        /// <summary>
        /// default Vector4 (0,0,0,0) on false.
        /// </summary>
        [Pure]
        public static bool TryGetVector([NotNull] this Material material, [NotNull] string name, out Vector4 value) {
            if (material.HasProperty(name)) {
                value = material.GetVector(name);
                return true;
            }

            value = default;
            return false;
        }


        /// <summary>
        /// Integer-ID form of the vector read.
        /// </summary>
        [Pure]
        public static bool TryGetVector([NotNull] this Material material, int nameID, out Vector4 value) {
            if (material.HasProperty(nameID)) {
                value = material.GetVector(nameID);
                return true;
            }

            value = default;
            return false;
        }


        /// <summary>
        /// values is null on false.
        /// </summary>
        [Pure]
        public static bool TryGetVectorArray([NotNull] this Material material, [NotNull] string name, out Vector4[] values) {
            if (material.HasProperty(name)) {
                values = material.GetVectorArray(name);
                return true;
            }

            values = null;
            return false;
        }


        /// <summary>
        /// Integer-ID form; values is null on false.
        /// </summary>
        [Pure]
        public static bool TryGetVectorArray([NotNull] this Material material, int nameID, out Vector4[] values) {
            if (material.HasProperty(nameID)) {
                values = material.GetVectorArray(nameID);
                return true;
            }

            values = null;
            return false;
        }


        /// <summary> Set the value of a compute buffer property </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="name"> name of the property </param>
        /// <param name="value"> the value to be set </param>
        public static bool TrySetBuffer([NotNull] this Material material, [NotNull] string name, [NotNull] ComputeBuffer value) {
            // When the shader lacks the property, nothing is set and false is returned, so a
            // missing property can be detected.
            if (material.HasProperty(name)) {
                material.SetBuffer(name, value);
                return true;
            }

            return false;
        }


        /// <summary> Set the value of a compute buffer property </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="nameID"> name of the property </param>
        /// <param name="value"> the value to be set </param>
        public static bool TrySetBuffer([NotNull] this Material material, int nameID, [NotNull] ComputeBuffer value) {
            // Integer-ID form of the buffer set.
            if (material.HasProperty(nameID)) {
                material.SetBuffer(nameID, value);
                return true;
            }

            return false;
        }


        /// <summary> Set a color property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="name"> name of the property </param>
        /// <param name="value"> color </param>
        public static bool TrySetColor([NotNull] this Material material, [NotNull] string name, Color value) {
            // Returns false without writing when the shader has no such colour property.
            if (material.HasProperty(name)) {
                material.SetColor(name, value);
                return true;
            }

            return false;
        }


        /// <summary> Set a color property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="nameID"> name of the property </param>
        /// <param name="value"> color </param>
        public static bool TrySetColor([NotNull] this Material material, int nameID, Color value) {
            // Integer-ID form of the colour set.
            if (material.HasProperty(nameID)) {
                material.SetColor(nameID, value);
                return true;
            }

            return false;
        }


        /// <summary> Set a color array property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="name"> name of the property </param>
        /// <param name="values"> color array </param>
        /// <remarks> It's important to set all the entries in an array -- the shader will read uninitialized data if you only set part of an array property. </remarks>
        public static bool TrySetColorArray([NotNull] this Material material, [NotNull] string name, [NotNull] Color[] values) {
            // The array is passed straight through; its length should match what the shader
            // declares.
            if (material.HasProperty(name)) {
                material.SetColorArray(name, values);
                return true;
            }

            return false;
        }


        /// <summary> Set a color array property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="nameID"> name of the property </param>
        /// <param name="values"> color array </param>
        /// <remarks> It's important to set all the entries in an array -- the shader will read uninitialized data if you only set part of an array property. </remarks>
        public static bool TrySetColorArray([NotNull] this Material material, int nameID, [NotNull] Color[] values) {
            // Integer-ID form of the colour array set.
            if (material.HasProperty(nameID)) {
                material.SetColorArray(nameID, values);
                return true;
            }

            return false;
        }


        /// <summary> Set a color array property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="name"> name of the property </param>
        /// <param name="values"> color array </param>
        /// <remarks> It's important to set all the entries in an array -- the shader will read uninitialized data if you only set part of an array property. </remarks>
        public static bool TrySetColorArray([NotNull] this Material material, [NotNull] string name, [NotNull] List<Color> values) {
            // List form; the material reads the list's current contents at the call.
            if (material.HasProperty(name)) {
                material.SetColorArray(name, values);
                return true;
            }

            return false;
        }


        /// <summary> Set a color array property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="nameID"> name of the property </param>
        /// <param name="values"> color array </param>
        /// <remarks> It's important to set all the entries in an array -- the shader will read uninitialized data if you only set part of an array property. </remarks>
        public static bool TrySetColorArray([NotNull] this Material material, int nameID, [NotNull] List<Color> values) {
            // Integer-ID List form of the colour array set.
            if (material.HasProperty(nameID)) {
                material.SetColorArray(nameID, values);
                return true;
            }

            return false;
        }


        /// <summary> Explicitly set a constant buffer. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="name"> name of the property </param>
        /// <param name="value"> compute buffer with the new contents </param>
        /// <param name="offset"> the offset in bytes of the data </param>
        /// <param name="size"> the number of bytes of the data </param>
        public static bool TrySetConstantBuffer([NotNull] this Material material, [NotNull] string name,
                                                [NotNull] ComputeBuffer value, int offset, int size) {
            // offset and size are in bytes within value; nothing is bound when the property is
            // absent.
            if (material.HasProperty(name)) {
                material.SetConstantBuffer(name, value, offset, size);
                return true;
            }

            return false;
        }


        /// <summary> Explicitly set a constant buffer. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="nameID"> name of the property </param>
        /// <param name="value"> compute buffer with the new contents </param>
        /// <param name="offset"> the offset in bytes of the data </param>
        /// <param name="size"> the number of bytes of the data </param>
        public static bool TrySetConstantBuffer([NotNull] this Material material, int nameID,
                                                [NotNull] ComputeBuffer value, int offset, int size) {
            // Integer-ID form of the constant buffer binding.
            if (material.HasProperty(nameID)) {
                material.SetConstantBuffer(nameID, value, offset, size);
                return true;
            }

            return false;
        }


        /// <summary> Set a float property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="name"> name of the property </param>
        /// <param name="value"> value </param>
        public static bool TrySetFloat([NotNull] this Material material, [NotNull] string name, float value) {
            // false leaves the material unchanged.
            if (material.HasProperty(name)) {
                material.SetFloat(name, value);
                return true;
            }

            return false;
        }


        /// <summary> Set a float property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="nameID"> name of the property </param>
        /// <param name="value"> value </param>
        public static bool TrySetFloat([NotNull] this Material material, int nameID, float value) {
            // Integer-ID form of the float set.
            if (material.HasProperty(nameID)) {
                material.SetFloat(nameID, value);
                return true;
            }

            return false;
        }


        /// <summary> Set a float array property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="name"> name of the property </param>
        /// <param name="values"> values </param>
        /// <remarks> It's important to set all the entries in an array -- the shader will read uninitialized data if you only set part of an array property. </remarks>
        public static bool TrySetFloatArray([NotNull] this Material material, [NotNull] string name, [NotNull] float[] values) {
            // Sets the whole float array only when the property exists.
            if (material.HasProperty(name)) {
                material.SetFloatArray(name, values);
                return true;
            }

            return false;
        }


        /// <summary> Set a float array property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="nameID"> name of the property </param>
        /// <param name="values"> values </param>
        /// <remarks> It's important to set all the entries in an array -- the shader will read uninitialized data if you only set part of an array property. </remarks>
        public static bool TrySetFloatArray([NotNull] this Material material, int nameID, [NotNull] float[] values) {
            // Integer-ID form of the float array set.
            if (material.HasProperty(nameID)) {
                material.SetFloatArray(nameID, values);
                return true;
            }

            return false;
        }


        /// <summary> Set a float array property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="name"> name of the property </param>
        /// <param name="values"> values </param>
        /// <remarks> It's important to set all the entries in an array -- the shader will read uninitialized data if you only set part of an array property. </remarks>
        public static bool TrySetFloatArray([NotNull] this Material material, [NotNull] string name, [NotNull] List<float> values) {
            // List form of the float array set.
            if (material.HasProperty(name)) {
                material.SetFloatArray(name, values);
                return true;
            }

            return false;
        }


        /// <summary> Set a float array property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="nameID"> name of the property </param>
        /// <param name="values"> values </param>
        /// <remarks> It's important to set all the entries in an array -- the shader will read uninitialized data if you only set part of an array property. </remarks>
        public static bool TrySetFloatArray([NotNull] this Material material, int nameID, [NotNull] List<float> values) {
            // Integer-ID List form of the float array set.
            if (material.HasProperty(nameID)) {
                material.SetFloatArray(nameID, values);
                return true;
            }

            return false;
        }


        /// <summary> Set a integer property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="name"> name of the property </param>
        /// <param name="value"> value </param>
        public static bool TrySetInt([NotNull] this Material material, [NotNull] string name, int value) {
            // Writes an integer property only when the shader declares it.
            if (material.HasProperty(name)) {
                material.SetInt(name, value);
                return true;
            }

            return false;
        }


        /// <summary> Set a integer property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="nameID"> name of the property </param>
        /// <param name="value"> value </param>
        public static bool TrySetInt([NotNull] this Material material, int nameID, int value) {
            // Integer-ID form of the integer set.
            if (material.HasProperty(nameID)) {
                material.SetInt(nameID, value);
                return true;
            }

            return false;
        }


        /// <summary> Set a matrix property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="name"> name of the property </param>
        /// <param name="value"> the value to set </param>
        public static bool TrySetMatrix([NotNull] this Material material, [NotNull] string name, Matrix4x4 value) {
            // Returns false without writing the matrix when the property is missing.
            if (material.HasProperty(name)) {
                material.SetMatrix(name, value);
                return true;
            }

            return false;
        }


        /// <summary> Set a matrix property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="nameID"> name of the property </param>
        /// <param name="value"> the value to set </param>
        public static bool TrySetMatrix([NotNull] this Material material, int nameID, Matrix4x4 value) {
            // Integer-ID form of the matrix set.
            if (material.HasProperty(nameID)) {
                material.SetMatrix(nameID, value);
                return true;
            }

            return false;
        }


        /// <summary> Set a matrix array property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="name"> name of the property </param>
        /// <param name="values"> array of values to set </param>
        /// <remarks> It's important to set all the entries in an array -- the shader will read uninitialized data if you only set part of an array property. </remarks>
        public static bool TrySetMatrixArray([NotNull] this Material material, [NotNull] string name, [NotNull] Matrix4x4[] values) {
            // Array form of the matrix array set.
            if (material.HasProperty(name)) {
                material.SetMatrixArray(name, values);
                return true;
            }

            return false;
        }


        /// <summary> Set a matrix array property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="nameID"> name of the property </param>
        /// <param name="values"> array of values to set </param>
        /// <remarks> It's important to set all the entries in an array -- the shader will read uninitialized data if you only set part of an array property. </remarks>
        public static bool TrySetMatrixArray([NotNull] this Material material, int nameID, [NotNull] Matrix4x4[] values) {
            // Integer-ID form of the matrix array set.
            if (material.HasProperty(nameID)) {
                material.SetMatrixArray(nameID, values);
                return true;
            }

            return false;
        }


        /// <summary> Set a matrix array property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="name"> name of the property </param>
        /// <param name="values"> array of values to set </param>
        /// <remarks> It's important to set all the entries in an array -- the shader will read uninitialized data if you only set part of an array property. </remarks>
        public static bool TrySetMatrixArray([NotNull] this Material material, [NotNull] string name, [NotNull] List<Matrix4x4> values) {
            // List form of the matrix array set.
            if (material.HasProperty(name)) {
                material.SetMatrixArray(name, values);
                return true;
            }

            return false;
        }


        /// <summary> Set a matrix array property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="nameID"> name of the property </param>
        /// <param name="values"> array of values to set </param>
        /// <remarks> It's important to set all the entries in an array -- the shader will read uninitialized data if you only set part of an array property. </remarks>
        public static bool TrySetMatrixArray([NotNull] this Material material, int nameID, [NotNull] List<Matrix4x4> values) {
            // Integer-ID List form of the matrix array set.
            if (material.HasProperty(nameID)) {
                material.SetMatrixArray(nameID, values);
                return true;
            }

            return false;
        }


        /// <summary> Set a texture property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="name"> name of the property </param>
        /// <param name="value"> Render texture object </param>
        /// <param name="element"> Render texture element to set. </param>
        public static bool TrySetTexture([NotNull] this Material material, [NotNull] string name,
                                         [NotNull] RenderTexture value, RenderTextureSubElement element) {
            // element chooses which part of the render texture is bound, e.g. its colour or depth.
            if (material.HasProperty(name)) {
                material.SetTexture(name, value, element);
                return true;
            }

            return false;
        }


        /// <summary> Set a texture property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="nameID"> name of the property </param>
        /// <param name="value"> Render texture object </param>
        /// <param name="element"> Render texture element to set. </param>
        public static bool TrySetTexture([NotNull] this Material material, int nameID,
                                         [NotNull] RenderTexture value, RenderTextureSubElement element) {
            // Integer-ID form of the render texture sub-element set.
            if (material.HasProperty(nameID)) {
                material.SetTexture(nameID, value, element);
                return true;
            }

            return false;
        }


        /// <summary> Set a texture property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="name"> name of the property </param>
        /// <param name="value"> The attributed texture to set </param>
        public static bool TrySetTexture([NotNull] this Material material, [NotNull] string name, [NotNull] Texture value) {
            // A null texture would clear the slot; the [NotNull] mark asks callers to pass one.
            if (material.HasProperty(name)) {
                material.SetTexture(name, value);
                return true;
            }

            return false;
        }


        /// <summary> Set a texture property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="nameID"> name of the property </param>
        /// <param name="value"> The attributed texture to set </param>
        public static bool TrySetTexture([NotNull] this Material material, int nameID, [NotNull] Texture value) {
            // Integer-ID form of the texture set.
            if (material.HasProperty(nameID)) {
                material.SetTexture(nameID, value);
                return true;
            }

            return false;
        }


        /// <summary> Set a texture offset of a shader property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="name"> name of the property </param>
        /// <param name="value"> offset </param>
        public static bool TrySetTextureOffset([NotNull] this Material material, [NotNull] string name, Vector2 value) {
            // Changes only the offset of the named texture, not its scale.
            if (material.HasProperty(name)) {
                material.SetTextureOffset(name, value);
                return true;
            }

            return false;
        }


        /// <summary> Set a texture offset of a shader property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="nameID"> name of the property </param>
        /// <param name="value"> offset </param>
        public static bool TrySetTextureOffset([NotNull] this Material material, int nameID, Vector2 value) {
            // Integer-ID form of the offset set.
            if (material.HasProperty(nameID)) {
                material.SetTextureOffset(nameID, value);
                return true;
            }

            return false;
        }


        /// <summary> Set a texture scale of a shader property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="name"> name of the property </param>
        /// <param name="value"> scale </param>
        public static bool TrySetTextureScale([NotNull] this Material material, [NotNull] string name, Vector2 value) {
            // Changes only the tiling of the named texture.
            if (material.HasProperty(name)) {
                material.SetTextureScale(name, value);
                return true;
            }

            return false;
        }


        /// <summary> Set a texture scale of a shader property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="nameID"> name of the property </param>
        /// <param name="value"> scale </param>
        public static bool TrySetTextureScale([NotNull] this Material material, int nameID, Vector2 value) {
            // Integer-ID form of the scale set.
            if (material.HasProperty(nameID)) {
                material.SetTextureScale(nameID, value);
                return true;
            }

            return false;
        }


        /// <summary> Set a vector property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="name"> name of the property </param>
        /// <param name="value"> value </param>
        public static bool TrySetVector([NotNull] this Material material, [NotNull] string name, Vector4 value) {
            // Writes all four components at once; for partial changes use the SetVector overloads
            // with nullable arguments.
            if (material.HasProperty(name)) {
                material.SetVector(name, value);
                return true;
            }

            return false;
        }


        /// <summary> Set a vector property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="nameID"> name of the property </param>
        /// <param name="value"> value </param>
        public static bool TrySetVector([NotNull] this Material material, int nameID, Vector4 value) {
            // Integer-ID form of the vector set.
            if (material.HasProperty(nameID)) {
                material.SetVector(nameID, value);
                return true;
            }

            return false;
        }


        /// <summary> Set a vector array property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="name"> name of the property </param>
        /// <param name="values"> values </param>
        /// <remarks> It's important to set all the entries in an array -- the shader will read uninitialized data if you only set part of an array property. </remarks>
        public static bool TrySetVectorArray([NotNull] this Material material, [NotNull] string name, [NotNull] Vector4[] values) {
            // Array form of the vector array set.
            if (material.HasProperty(name)) {
                material.SetVectorArray(name, values);
                return true;
            }

            return false;
        }


        /// <summary> Set a vector array property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="nameID"> name of the property </param>
        /// <param name="values"> values </param>
        /// <remarks> It's important to set all the entries in an array -- the shader will read uninitialized data if you only set part of an array property. </remarks>
        public static bool TrySetVectorArray([NotNull] this Material material, int nameID, [NotNull] Vector4[] values) {
            // Integer-ID form of the vector array set.
            if (material.HasProperty(nameID)) {
                material.SetVectorArray(nameID, values);
                return true;
            }

            return false;
        }


        /// <summary> Set a vector array property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="name"> name of the property </param>
        /// <param name="values"> values </param>
        /// <remarks> It's important to set all the entries in an array -- the shader will read uninitialized data if you only set part of an array property. </remarks>
        public static bool TrySetVectorArray([NotNull] this Material material, [NotNull] string name, [NotNull] List<Vector4> values) {
            // List form of the vector array set.
            if (material.HasProperty(name)) {
                material.SetVectorArray(name, values);
                return true;
            }

            return false;
        }


        /// <summary> Set a vector array property. </summary>
        /// <param name="material"> material Variable </param>
        /// <param name="nameID"> name of the property </param>
        /// <param name="values"> values </param>
        /// <remarks> It's important to set all the entries in an array -- the shader will read uninitialized data if you only set part of an array property. </remarks>
        public static bool TrySetVectorArray([NotNull] this Material material, int nameID, [NotNull] List<Vector4> values) {
            // Integer-ID List form of the vector array set.
            if (material.HasProperty(nameID)) {
                material.SetVectorArray(nameID, values);
                return true;
            }

            return false;
        }

        #endregion


        #region Matrix4x4

        /// <summary>
        /// Reads the translation column: Matrix4x4.Translate((1,2,3)) gives (1,2,3).
        /// </summary>
        public static Vector3 ExtractPosition(this Matrix4x4 m) {
            return new Vector3(m.m03, m.m13, m.m23);
        }


        /// <summary>
        /// Uses the z column as forward and the y column as up; LookRotation normalizes them, so
        /// per-axis scale in a TRS matrix does not change the result.
        /// </summary>
        public static Quaternion ExtractRotation(this Matrix4x4 m) {
            return Quaternion.LookRotation(m.GetColumn(2), m.GetColumn(1));
        }


        /// <summary>
        /// Each scale is the length of a full column, including its bottom row, which is 0 for
        /// affine matrices. Lengths are never negative, so Matrix4x4.Scale((-2,3,1)) gives (2,3,1).
        /// </summary>
        public static Vector3 ExtractScale(this Matrix4x4 m) {
            var scaleX = new Vector4(m.m00, m.m10, m.m20, m.m30).magnitude;
            var scaleY = new Vector4(m.m01, m.m11, m.m21, m.m31).magnitude;
            var scaleZ = new Vector4(m.m02, m.m12, m.m22, m.m32).magnitude;
            return new Vector3(scaleX, scaleY, scaleZ);
        }

        #endregion


        #region MonoBehaviour

        /// <summary> Use scaled time to delay function, affected by the coroutine, need to ensure that the scene will not switch. </summary>
        /// <param name="behaviour">ex.Monobehaviour.Delay(3f, () => {});</param>
        public static void Delay([NotNull] this MonoBehaviour behaviour, float delay, [NotNull] Action action) {
            IEnumerator Exec() {
                // WaitForSeconds counts scaled time, so with Time.timeScale 0 the wait never
                // finishes.
                yield return new WaitForSeconds(delay);
                action();
            }

            // The coroutine belongs to behaviour: if its GameObject is deactivated or destroyed
            // first, the coroutine stops and action never runs.
            behaviour.StartCoroutine(Exec());
        }


        /// <summary> Delay some frames before executing the code. </summary>
        /// <param name="behaviour">ex.Monobehaviour.DelayForFrames(3, () => {});</param>
        public static void DelayForFrames([NotNull] this MonoBehaviour behaviour, uint frames, [NotNull] Action action, bool fixedUpdate = false) {
            IEnumerator Exec() {
                // yield null waits one frame, and WaitForFixedUpdate waits one physics step. With
                // frames 0 the loop is skipped and action runs at once inside StartCoroutine,
                // before DelayForFrames returns.
                for (var i = 0; i < frames; i++) yield return fixedUpdate ? new WaitForFixedUpdate() : null;

                action();
            }

            // Stops with behaviour in the same way as Delay.
            behaviour.StartCoroutine(Exec());
        }


        /// <summary> Use real time to delay function, affected by the coroutine, need to ensure that the scene will not switch. </summary>
        /// <param name="behaviour">ex.Monobehaviour.DelayRealtime(3f, () => {});</param>
        public static void DelayRealtime([NotNull] this MonoBehaviour behaviour, float delay, [NotNull] Action action) {
            IEnumerator Exec() {
                // WaitForSecondsRealtime ignores Time.timeScale, so the delay runs out even while
                // the game is paused.
                yield return new WaitForSecondsRealtime(delay);
                action();
            }

            // Still bound to behaviour: deactivating its GameObject cancels the pending action.
            behaviour.StartCoroutine(Exec());
        }

        #endregion


        #region Object

        [Pure]
        public static bool IsNull([CanBeNull] this UnityEngine.Object obj) {
            // Uses Unity's overloaded ==, so a destroyed object whose C# reference still exists
            // also counts as null, which an is null test would not detect.
            return obj == null;
        }


        public static void DestroySafely([CanBeNull] this UnityEngine.Object obj, float t = 0f) {
            // Destroy is deferred to the end of the frame, or runs after t seconds when t is
            // given; the object stays usable until then.
            if (obj != null) UnityEngine.Object.Destroy(obj, t);
        }


        public static void DestroyGoSafely([CanBeNull] this Component component, float t = 0f) {
            // Destroys the component's whole GameObject, not just the component.
            if (component != null) UnityEngine.Object.Destroy(component.gameObject, t);
        }


        public static void DestroyImmediateSafely([CanBeNull] this UnityEngine.Object obj, bool allowDestroyingAssets = false) {
            // allowDestroyingAssets must be true to destroy an asset rather than a scene instance.
            if (obj != null) UnityEngine.Object.DestroyImmediate(obj, allowDestroyingAssets);
        }


        public static void DestroyImmediateSafely([CanBeNull] this Component component, bool allowDestroyingAssets = false) {
            // A call on any Component binds here as the more specific overload, so the whole
            // GameObject is destroyed at once, not just the component.
            if (component != null) UnityEngine.Object.DestroyImmediate(component.gameObject, allowDestroyingAssets);
        }

        #endregion


        #region RectTransform

        /// <summary>
        /// anchoredPosition is the pivot's offset from the anchor reference point.
        /// </summary>
        public static RectTransform SetAnchoredPosition([NotNull] this RectTransform rectTransform, Vector2 anchoredPos) {
            rectTransform.anchoredPosition = anchoredPos;
            return rectTransform;
        }

        /// <summary>
        /// A null or destroyed RectTransform is returned untouched.
        /// </summary>
        public static RectTransform SetAnchoredPositionSafely(this RectTransform rectTransform, Vector2 anchoredPos) {
            if(rectTransform == null) return rectTransform;

            rectTransform.anchoredPosition = anchoredPos;
            return rectTransform;
        }


        /// <summary>
        /// offsetMax is the upper-right corner relative to the upper-right anchor, so changing it
        /// alters size and position together.
        /// </summary>
        public static RectTransform SetOffsetMax([NotNull] this RectTransform rectTransform, Vector2 offsetMax) {
            rectTransform.offsetMax = offsetMax;
            return rectTransform;
        }


        /// <summary>
        /// Sets offsetMax despite the name; a null target is handed back unchanged.
        /// </summary>
        public static RectTransform RectTransformSafely(this RectTransform rectTransform, Vector2 offsetMax) {
            if(rectTransform == null) return rectTransform;

            rectTransform.offsetMax = offsetMax;
            return rectTransform;
        }


        /// <summary>
        /// offsetMin is the lower-left corner relative to the lower-left anchor.
        /// </summary>
        public static RectTransform SetOffsetMin([NotNull] this RectTransform rectTransform, Vector2 offsetMin) {
            rectTransform.offsetMin = offsetMin;
            return rectTransform;
        }


        /// <summary>
        /// Null or destroyed targets pass through unchanged.
        /// </summary>
        public static RectTransform SetOffsetMinSafely(this RectTransform rectTransform, Vector2 offsetMin) {
            if(rectTransform == null) return rectTransform;

            rectTransform.offsetMin = offsetMin;
            return rectTransform;
        }


        /// <summary>
        /// Like anchoredPosition, but also sets the z position.
        /// </summary>
        public static RectTransform SetAnchoredPosition3D([NotNull] this RectTransform rectTransform, Vector3 anchoredPos3D) {
            rectTransform.anchoredPosition3D = anchoredPos3D;
            return rectTransform;
        }


        /// <summary>
        /// Anchors are fractions of the parent rect, where (0,0) is the lower-left corner and (1,1)
        /// the upper-right.
        /// </summary>
        public static RectTransform SetAnchorMin([NotNull] this RectTransform rectTransform, Vector2 anchorMin) {
            rectTransform.anchorMin = anchorMin;
            return rectTransform;
        }


        /// <summary>
        /// An anchorMax equal to anchorMin pins the rect to one point; a different value stretches
        /// it.
        /// </summary>
        public static RectTransform SetAnchorMax([NotNull] this RectTransform rectTransform, Vector2 anchorMax) {
            rectTransform.anchorMax = anchorMax;
            return rectTransform;
        }


        /// <summary>
        /// The pivot is a fraction of the rect's own size; it is the point that rotation and scale
        /// turn around.
        /// </summary>
        public static RectTransform SetPivot([NotNull] this RectTransform rectTransform, Vector2 pivot) {
            rectTransform.pivot = pivot;
            return rectTransform;
        }


        /// <summary>
        /// sizeDelta is the size beyond the span between the anchors; with stretched anchors, (0,0)
        /// means exactly the anchored area.
        /// </summary>
        public static RectTransform SetSizeDelta([NotNull] this RectTransform rectTransform, Vector2 sizeDelta) {
            rectTransform.sizeDelta = sizeDelta;
            return rectTransform;
        }


        /// <summary>
        /// anchoredPosition (10,20) with x: 0 becomes (0,20).
        /// </summary>
        public static RectTransform SetAnchoredPosition([NotNull] this RectTransform rectTransform, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            return rectTransform.SetAnchoredPosition(SetValueInternal(rectTransform.anchoredPosition, x, y));
        }


        /// <summary>
        /// Patching one axis of offsetMax moves only that edge of the rect.
        /// </summary>
        public static RectTransform SetOffsetMax([NotNull] this RectTransform rectTransform, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            return rectTransform.SetOffsetMax(SetValueInternal(rectTransform.offsetMax, x, y));
        }


        /// <summary>
        /// Patching one axis of offsetMin moves only that edge.
        /// </summary>
        public static RectTransform SetOffsetMin([NotNull] this RectTransform rectTransform, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            return rectTransform.SetOffsetMin(SetValueInternal(rectTransform.offsetMin, x, y));
        }


        /// <summary>
        /// Has no [NotNull] mark, but a null target still throws when its anchoredPosition3D is
        /// read.
        /// </summary>
        public static RectTransform SetAnchoredPosition3D(this RectTransform rectTransform, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return rectTransform.SetAnchoredPosition3D(SetValueInternal(rectTransform.anchoredPosition3D, x, y, z));
        }


        /// <summary>
        /// Only the supplied anchorMin axis changes.
        /// </summary>
        public static RectTransform SetAnchorMin([NotNull] this RectTransform rectTransform, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            return rectTransform.SetAnchorMin(SetValueInternal(rectTransform.anchorMin, x, y));
        }


        /// <summary>
        /// Only the supplied anchorMax axis changes.
        /// </summary>
        public static RectTransform SetAnchorMax([NotNull] this RectTransform rectTransform, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            return rectTransform.SetAnchorMax(SetValueInternal(rectTransform.anchorMax, x, y));
        }


        /// <summary>
        /// pivot (0.5,0.5) with y: 0 becomes (0.5,0), a bottom-centre pivot.
        /// </summary>
        public static RectTransform SetPivot([NotNull] this RectTransform rectTransform, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            return rectTransform.SetPivot(SetValueInternal(rectTransform.pivot, x, y));
        }


        /// <summary>
        /// Changes one dimension of sizeDelta, e.g. width only with x.
        /// </summary>
        public static RectTransform SetSizeDelta([NotNull] this RectTransform rectTransform, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            return rectTransform.SetSizeDelta(SetValueInternal(rectTransform.sizeDelta, x, y));
        }


        /// <summary>
        /// p.z and p.w are ignored for the 2D anchored position.
        /// </summary>
        public static RectTransform SetAnchoredPosition([NotNull] this RectTransform rectTransform, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return rectTransform.SetAnchoredPosition(SetValueInternal(rectTransform.anchoredPosition, p));
        }


        /// <summary>
        /// Only p.x and p.y are read into offsetMax.
        /// </summary>
        public static RectTransform SetOffsetMax([NotNull] this RectTransform rectTransform, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return rectTransform.SetOffsetMax(SetValueInternal(rectTransform.offsetMax, p));
        }


        /// <summary>
        /// Only p.x and p.y are read into offsetMin.
        /// </summary>
        public static RectTransform SetOffsetMin([NotNull] this RectTransform rectTransform, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return rectTransform.SetOffsetMin(SetValueInternal(rectTransform.offsetMin, p));
        }


        /// <summary>
        /// p.x, p.y and p.z are all used; p.w is ignored.
        /// </summary>
        public static RectTransform SetAnchoredPosition3D([NotNull] this RectTransform rectTransform, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return rectTransform.SetAnchoredPosition3D(SetValueInternal(rectTransform.anchoredPosition3D, p));
        }


        /// <summary>
        /// Patches anchorMin from p.x and p.y.
        /// </summary>
        public static RectTransform SetAnchorMin([NotNull] this RectTransform rectTransform, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return rectTransform.SetAnchorMin(SetValueInternal(rectTransform.anchorMin, p));
        }


        /// <summary>
        /// Patches anchorMax from p.x and p.y.
        /// </summary>
        public static RectTransform SetAnchorMax([NotNull] this RectTransform rectTransform, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return rectTransform.SetAnchorMax(SetValueInternal(rectTransform.anchorMax, p));
        }


        /// <summary>
        /// Patches the pivot from p.x and p.y.
        /// </summary>
        public static RectTransform SetPivot([NotNull] this RectTransform rectTransform, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return rectTransform.SetPivot(SetValueInternal(rectTransform.pivot, p));
        }


        /// <summary>
        /// Patches sizeDelta from p.x and p.y.
        /// </summary>
        public static RectTransform SetSizeDelta([NotNull] this RectTransform rectTransform, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return rectTransform.SetSizeDelta(SetValueInternal(rectTransform.sizeDelta, p));
        }


        /// <summary>
        /// Anchors stretch across the whole parent, and zero sizeDelta and position make the rect
        /// match the parent exactly. Pivot, rotation, scale and z are left as they are.
        /// </summary>
        public static void Identity([NotNull] this RectTransform rectTransform) {
            rectTransform.anchorMin        = Vector2.zero;
            rectTransform.anchorMax        = Vector2.one;
            rectTransform.anchoredPosition = Vector2.zero;
            rectTransform.sizeDelta        = Vector2.zero;
        }

        #endregion


        #region String

        [Pure]
        public static bool IsNullOrEmpty([CanBeNull] this String value) {
            // Extension methods are static calls, so this works on a null string reference.
            return string.IsNullOrEmpty(value);
        }


        [Pure]
        public static bool IsNullOrWhiteSpace([CanBeNull] this string value) {
            // True for null, for "" and for strings made only of whitespace such as "  \t".
            return string.IsNullOrWhiteSpace(value);
        }


        /// <summary>
        /// IndexOf with an empty toCheck returns 0, so every string contains "". The default
        /// comparison depends on culture; use an ordinal comparison for identifiers.
        /// </summary>
        public static bool Contains([NotNull] this string source, [NotNull] string toCheck, StringComparison comparisonType = StringComparison.CurrentCulture) {
            return source.IndexOf(toCheck, comparisonType) >= 0;
        }

        // NOTE: Split typeface of pascalcase.
        // example: DragAndDrop -> Drag And Drop
        public static string SplitPascalCase([NotNull] this string input) {
            // Despite the [NotNull] mark, null and "" are returned as given.
            if (string.IsNullOrEmpty(input)) return input;

            var new_text = new StringBuilder(input.Length);
            // Only the first character is upper-cased, and only when it is a letter, so
            // "dragAndDrop" gives "Drag And Drop".
            new_text.Append(char.IsLetter(input[0]) ? char.ToUpper(input[0]) : input[0]);
            for (var i = 1; i < input.Length; i++) {
                var curChar = input[i];
                // A space goes before each capital whose previous character is not a capital.
                if (CanInsertWhiteSpace(curChar, input[i - 1])) new_text.Append(' ');

                new_text.Append(curChar);
            }

            return new_text.ToString();
        }


        /// <summary>
        /// Runs of capitals stay together, so "HTMLParser" is unchanged, while a digit followed by
        /// a capital splits: "Level2Boss" gives "Level2 Boss".
        /// </summary>
        private static bool CanInsertWhiteSpace(char curChar, char preChar) => char.IsUpper(curChar) && !char.IsUpper(preChar);

        #endregion


        #region TextAsset

        /// <summary>
        /// Unity's == also treats a destroyed asset as null; otherwise the result depends on the
        /// asset's text.
        /// </summary>
        public static bool IsNullOrEmpty([NotNull] this TextAsset ta) => ta == null || string.IsNullOrEmpty(ta.text);

        #endregion


        #region Transform

        /// <summary>
        /// Sets the position relative to the parent and returns the transform for chaining.
        /// </summary>
        public static Transform SetLocalPosition([NotNull] this Transform transform, Vector3 localPos) {
            transform.localPosition = localPos;
            return transform;
        }


        /// <summary>
        /// Null or destroyed transforms are handed back untouched.
        /// </summary>
        public static Transform SetLocalPositionSafely(this Transform transform, Vector3 localPos) {
            if (transform == null) return transform;

            transform.localPosition = localPos;
            return transform;
        }


        /// <summary>
        /// Sets the world position; the local position is recomputed from the parent.
        /// </summary>
        public static Transform SetPosition([NotNull] this Transform transform, Vector3 pos) {
            transform.position = pos;
            return transform;
        }


        /// <summary>
        /// Same null handling as SetLocalPositionSafely.
        /// </summary>
        public static Transform SetPositionSafely(this Transform transform, Vector3 pos) {
            if (transform == null) return transform;

            transform.position = pos;
            return transform;
        }


        /// <summary>
        /// Unity stores rotation as a quaternion, so the angles written here may read back as
        /// equivalent values, e.g. -10 as 350.
        /// </summary>
        public static Transform SetLocalEulerAngles([NotNull] this Transform transform, Vector3 localEulerAngles) {
            transform.localEulerAngles = localEulerAngles;
            return transform;
        }


        /// <summary>
        /// Returns null untouched when the transform is missing.
        /// </summary>
        public static Transform SetLocalEulerAnglesSafely(this Transform transform, Vector3 localEulerAngles) {
            if (transform == null) return transform;

            transform.localEulerAngles = localEulerAngles;
            return transform;
        }


        /// <summary>
        /// Sets the world rotation from Euler angles in degrees.
        /// </summary>
        public static Transform SetEulerAngles([NotNull] this Transform transform, Vector3 eulerAngles) {
            transform.eulerAngles = eulerAngles;
            return transform;
        }


        /// <summary>
        /// A null transform passes through unchanged.
        /// </summary>
        public static Transform SetEulerAnglesSafely(this Transform transform, Vector3 eulerAngles) {
            if (transform == null) return transform;

            transform.eulerAngles = eulerAngles;
            return transform;
        }


        /// <summary>
        /// There is no world-scale setter, so local scale is the only one offered.
        /// </summary>
        public static Transform SetLocalScale([NotNull] this Transform transform, Vector3 localScale) {
            transform.localScale = localScale;
            return transform;
        }


        /// <summary>
        /// Null or destroyed transforms are returned as given.
        /// </summary>
        public static Transform SetLocalScaleSafely(this Transform transform, Vector3 localScale) {
            if (transform == null) return transform;

            transform.localScale = localScale;
            return transform;
        }


        /// <summary>
        /// localPosition (1,2,3) with y: 0 becomes (1,0,3).
        /// </summary>
        public static Transform SetLocalPosition([NotNull] this Transform transform, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return transform.SetLocalPosition(SetValueInternal(transform.localPosition, x, y, z));
        }


        /// <summary>
        /// Empty arguments throw before the null check.
        /// </summary>
        public static Transform SetLocalPositionSafely(this Transform transform, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return (transform == null) ? transform : transform.SetLocalPosition(SetValueInternal(transform.localPosition, x, y, z));
        }


        /// <summary>
        /// Patches the world position, so the object moves even under a rotated parent along world
        /// axes.
        /// </summary>
        public static Transform SetPosition([NotNull] this Transform transform, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return transform.SetPosition(SetValueInternal(transform.position, x, y, z));
        }


        /// <summary>
        /// Argument check first, then null, then the write.
        /// </summary>
        public static Transform SetPositionSafely(this Transform transform, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return (transform == null) ? transform : transform.SetPosition(SetValueInternal(transform.position, x, y, z));
        }


        /// <summary>
        /// Reads localEulerAngles, which Unity derives from the quaternion, so untouched components
        /// may come back as equivalent but different numbers before being written.
        /// </summary>
        public static Transform SetLocalEulerAngles([NotNull] this Transform transform, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return transform.SetLocalEulerAngles(SetValueInternal(transform.localEulerAngles, x, y, z));
        }


        /// <summary>
        /// Same ordering as the other float? Safely overloads.
        /// </summary>
        public static Transform SetLocalEulerAnglesSafely(this Transform transform, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return (transform == null) ? transform : transform.SetLocalEulerAngles(SetValueInternal(transform.localEulerAngles, x, y, z));
        }


        /// <summary>
        /// Patching one world Euler axis can shift the others, because the angles are read back
        /// from the current rotation.
        /// </summary>
        public static Transform SetEulerAngles([NotNull] this Transform transform, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return transform.SetEulerAngles(SetValueInternal(transform.eulerAngles, x, y, z));
        }


        /// <summary>
        /// Throws on empty arguments even for a null transform.
        /// </summary>
        public static Transform SetEulerAnglesSafely(this Transform transform, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return (transform == null) ? transform : transform.SetEulerAngles(SetValueInternal(transform.eulerAngles, x, y, z));
        }


        /// <summary>
        /// localScale (1,1,1) with z: 2 becomes (1,1,2).
        /// </summary>
        public static Transform SetLocalScale([NotNull] this Transform transform, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return transform.SetLocalScale(SetValueInternal(transform.localScale, x, y, z));
        }


        /// <summary>
        /// Argument check, then null check, then the write.
        /// </summary>
        public static Transform SetLocalScaleSafely(this Transform transform, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return (transform == null)
                ? transform
                : transform.SetLocalScale(SetValueInternal(transform.localScale, x, y, z));
        }


        /// <summary>
        /// One-axis shorthands for the partial setters above: SetLocalPositionX(5) is
        /// SetLocalPosition(x: 5).
        /// </summary>
        public static Transform SetLocalPositionX([NotNull] this Transform transform, float x) => transform.SetLocalPosition(x: x);
        public static Transform SetLocalPositionY([NotNull] this Transform transform, float y) => transform.SetLocalPosition(y: y);
        public static Transform SetLocalPositionZ([NotNull] this Transform transform, float z) => transform.SetLocalPosition(z: z);
        public static Transform SetPositionX([NotNull] this Transform transform, float x) => transform.SetPosition(x: x);
        public static Transform SetPositionY([NotNull] this Transform transform, float y) => transform.SetPosition(y: y);
        public static Transform SetPositionZ([NotNull] this Transform transform, float z) => transform.SetPosition(z: z);
        public static Transform SetLocalScaleX([NotNull] this Transform transform, float x) => transform.SetLocalScale(x: x);
        public static Transform SetLocalScaleZ([NotNull] this Transform transform, float z) => transform.SetLocalScale(z: z);


        /// <summary>
        /// Patches the local position from p's non-null x, y and z.
        /// </summary>
        public static Transform SetLocalPosition([NotNull] this Transform transform, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return transform.SetLocalPosition(SetValueInternal(transform.localPosition, p));
        }


        /// <summary>
        /// The p check precedes the null check.
        /// </summary>
        public static Transform SetLocalPositionSafely(this Transform transform, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return (transform == null) ? transform : transform.SetLocalPosition(SetValueInternal(transform.localPosition, p));
        }


        /// <summary>
        /// Patches the world position from p.
        /// </summary>
        public static Transform SetPosition([NotNull] this Transform transform, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return transform.SetPosition(SetValueInternal(transform.position, p));
        }


        /// <summary>
        /// A null transform returns null after p is checked.
        /// </summary>
        public static Transform SetPositionSafely(this Transform transform, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return (transform == null) ? transform : transform.SetPosition(SetValueInternal(transform.position, p));
        }


        /// <summary>
        /// Patches the local Euler angles from p's non-null fields.
        /// </summary>
        public static Transform SetLocalEulerAngles([NotNull] this Transform transform, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return transform.SetLocalEulerAngles(SetValueInternal(transform.localEulerAngles, p));
        }


        /// <summary>
        /// Throws on an empty p even when the transform is null.
        /// </summary>
        public static Transform SetLocalEulerAnglesSafely(this Transform transform, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return (transform == null) ? transform : transform.SetLocalEulerAngles(SetValueInternal(transform.localEulerAngles, p));
        }


        /// <summary>
        /// Patches the world Euler angles from p.
        /// </summary>
        public static Transform SetEulerAngles([NotNull] this Transform transform, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return transform.SetEulerAngles(SetValueInternal(transform.eulerAngles, p));
        }


        /// <summary>
        /// Returns null untouched after the p check.
        /// </summary>
        public static Transform SetEulerAnglesSafely(this Transform transform, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return (transform == null) ? transform : transform.SetEulerAngles(SetValueInternal(transform.eulerAngles, p));
        }


        /// <summary>
        /// Patches local scale from p; p.w is ignored.
        /// </summary>
        public static Transform SetLocalScale([NotNull] this Transform transform, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return transform.SetLocalScale(SetValueInternal(transform.localScale, p));
        }


        /// <summary>
        /// p is checked first; a null transform passes through.
        /// </summary>
        public static Transform SetLocalScaleSafely(this Transform transform, VectorFloatParams p) {
            if (IsEmpty(p)) ThrowEmptyParamsException(nameof(VectorFloatParams));

            return (transform == null) ? transform : transform.SetLocalScale(SetValueInternal(transform.localScale, p));
        }


        /// <summary>
        /// Gets the first T on the transform's GameObject or adds a new one, so the result is never
        /// a second copy when one exists.
        /// </summary>
        [NotNull]
        public static T GetComponentSafely<T>([NotNull] this Transform transform) where T : Component {
            if (!transform.TryGetComponent(out T component))
                component = transform.gameObject.AddComponent<T>();

            return component;
        }


        /// <summary>
        /// Type-based get-or-add; type must derive from Component.
        /// </summary>
        [NotNull]
        public static Component GetComponentSafely([NotNull] this Transform transform, [NotNull] Type type) {
            if (!transform.TryGetComponent(type, out var component))
                component = transform.gameObject.AddComponent(type);

            return component;
        }


        /// <summary>
        /// Identical to the GameObject LocalIdentity, applied to the transform directly.
        /// </summary>
        public static void LocalIdentity([NotNull] this Transform transform) {
            transform.localPosition = Vector3.zero;
            transform.localRotation = Quaternion.identity;
            transform.localScale    = Vector3.one;
        }


        /// <summary>
        /// Identical to the GameObject Identity: world position and rotation reset, local scale set
        /// to one.
        /// </summary>
        public static void Identity([NotNull] this Transform transform) {
            transform.SetPositionAndRotation(Vector3.zero, Quaternion.identity);
            transform.localScale = Vector3.one;
        }


        /// <summary>
        /// Find checks direct children by name, or follows a path such as "a/b". A plain name is
        /// not searched for deeper in the hierarchy.
        /// </summary>
        public static bool TryFind([NotNull] this Transform transform, [NotNull] string n, out Transform target) {
            target = transform.Find(n);
            return target != null;
        }


        /// <summary>
        /// Not an extension, so call it as Extension.TryGetChild(t, i, out c). Indices below 0 or
        /// at or beyond childCount give false and null.
        /// </summary>
        public static bool TryGetChild([NotNull] Transform transform, int index, out Transform target) {
            bool HasChild(Transform p_transform, int p_index) => p_index >= 0 && p_index < p_transform.childCount;

            if (HasChild(transform, index)) {
                target = transform.GetChild(index);
                return true;
            }

            target = null;
            return false;
        }

        /// <summary>
        /// eg.
        /// Scene/Camera/home/play/test
        /// </summary>
        [NotNull]
        public static string GetFullNameWidthSceneName([NotNull] this Transform transform) {
            // Walks up the parents and inserts each name in front, then adds the scene name of the
            // root object.
            var t  = transform;
            var sb = new StringBuilder();
            sb.Append(t.gameObject.name);

            while (t.parent) {
                t = t.parent;
                sb.Insert(0, '/');
                sb.Insert(0, t.gameObject.name);
            }

            sb.Insert(0, '/');
            sb.Insert(0, t.gameObject.scene.name);

            return sb.ToString();
        }

        /// <summary>
        /// eg.
        /// Camera/home/play/test
        /// </summary>
        [NotNull]
        public static string GetFullName([NotNull] this Transform transform) {
            // Same walk as above without the scene prefix.
            var t  = transform;
            var sb = new StringBuilder();
            sb.Append(t.gameObject.name);

            while (t.parent) {
                t = t.parent;
                sb.Insert(0, '/');
                sb.Insert(0, t.gameObject.name);
            }

            return sb.ToString();
        }

        /// <summary> All Transforms below the current Transform, excluding itself. </summary>
        [CanBeNull]
        public static Transform[] GetAllChildren([NotNull] this Transform transform) {
            // GetComponentsInChildren includes the transform itself and skips inactive
            // descendants, so inactive children are missing from the result. The order is
            // depth-first. The result is never null, only possibly empty.
            return transform.GetComponentsInChildren<Transform>()
                            .Where(item => item != transform)
                            .ToArray();
        }


        [CanBeNull]
        public static Transform[] GetChildrenWithTag([NotNull] this Transform transform, string tag) {
            // CompareTag matches exact tag names. Inactive descendants are skipped as in
            // GetAllChildren.
            return transform.GetComponentsInChildren<Transform>()
                            .Where(item => item != transform && item.CompareTag(tag))
                            .ToArray();
        }

        #endregion


        #region UI

        #region Button

        /// <summary>
        /// Clears every script-added onClick listener, not only those added by this helper, before
        /// adding call; listeners assigned in the Inspector stay.
        /// </summary>
        public static void AddOnClickListener([NotNull] this Button button, [NotNull] UnityAction call) {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(call);
        }


        /// <summary>
        /// t is captured now and passed on every click.
        /// </summary>
        public static void AddOnClickListener<T>([NotNull] this Button button, [NotNull] UnityAction<T> call, [NotNull] T t) {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => call(t));
        }


        /// <summary>
        /// The same args array instance is passed on every click, so changes made to its elements
        /// later are seen.
        /// </summary>
        public static void AddOnClickListener([NotNull] this Button button, [NotNull] UnityAction<object[]> call, [NotNull] params object[] args) {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => call(args));
        }


        /// <summary>
        /// The button itself is passed, so one handler can serve many buttons.
        /// </summary>
        public static void AddOnClickListener([NotNull] this Button button, [NotNull] UnityAction<Button> call) {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => call(button));
        }


        /// <summary>
        /// Passes both the button and the captured t.
        /// </summary>
        public static void AddOnClickListener<T>([NotNull] this Button button, [NotNull] UnityAction<Button, T> call, [NotNull] T t) {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => call(button, t));
        }


        /// <summary>
        /// Passes the button and the shared args array.
        /// </summary>
        public static void AddOnClickListener([NotNull] this Button button, [NotNull] UnityAction<Button, object[]> call,
                                              [NotNull, ItemNotNull] params object[] args) {
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(() => call.Invoke(button, args));
        }


        /// <summary>
        /// Inspector-assigned listeners are persistent and are not removed.
        /// </summary>
        public static void RemoveAllListeners([NotNull] this Button button) {
            button.onClick.RemoveAllListeners();
        }

        #endregion


        #region Toggle

        /// <summary>
        /// onValueChanged also fires when isOn is set from code, so setting it after wiring runs
        /// call; SetIsOnWithoutNotify avoids that.
        /// </summary>
        public static void AddOnValueChangedListener([NotNull] this Toggle toggle, [NotNull] UnityAction<bool> call) {
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener(call);
        }


        /// <summary>
        /// t is captured here and passed along with the new isOn value.
        /// </summary>
        public static void AddOnValueChangedListener<T>([NotNull] this Toggle toggle, [NotNull] UnityAction<bool, T> call, [NotNull] T t) {
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener(value => call.Invoke(value, t));
        }


        /// <summary>
        /// args is one shared array passed on every change.
        /// </summary>
        public static void AddOnValueChangedListener([NotNull] this Toggle toggle, [NotNull] UnityAction<bool, object[]> call,
                                                     [NotNull, ItemNotNull] params object[] args) {
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener(value => call.Invoke(value, args));
        }


        /// <summary>
        /// The toggle is passed first, then its new value.
        /// </summary>
        public static void AddOnValueChangedListener([NotNull] this Toggle toggle, [NotNull] UnityAction<Toggle, bool> call) {
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener(value => call.Invoke(toggle, value));
        }


        /// <summary>
        /// Passes the toggle, the value and the captured t, in that order.
        /// </summary>
        public static void AddOnValueChangedListener<T>([NotNull] this Toggle toggle, [NotNull] UnityAction<Toggle, bool, T> call,
                                                        [NotNull] T t) {
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener(value => call.Invoke(toggle, value, t));
        }


        /// <summary>
        /// Passes the toggle, the value and the shared args array.
        /// </summary>
        public static void AddOnValueChangedListener([NotNull] this Toggle toggle, [NotNull] UnityAction<Toggle, bool, object[]> call,
                                                     [NotNull, ItemNotNull] params object[] args) {
            toggle.onValueChanged.RemoveAllListeners();
            toggle.onValueChanged.AddListener(value => call.Invoke(toggle, value, args));
        }


        /// <summary>
        /// Only script-added listeners are removed.
        /// </summary>
        public static void RemoveAllListeners([NotNull] this Toggle toggle) {
            toggle.onValueChanged.RemoveAllListeners();
        }

        #endregion


        #region Slider

        /// <summary>
        /// The slider's value setter fires onValueChanged too; SetValueWithoutNotify changes it
        /// silently.
        /// </summary>
        public static void AddOnValueChangedListener([NotNull] this Slider slider, [NotNull] UnityAction<float> call) {
            slider.onValueChanged.RemoveAllListeners();
            slider.onValueChanged.AddListener(call);
        }


        /// <summary>
        /// The float is the slider's new value, already clamped to its range.
        /// </summary>
        public static void AddOnValueChangedListener<T>([NotNull] this Slider slider, [NotNull] UnityAction<float, T> call, [NotNull] T t) {
            slider.onValueChanged.RemoveAllListeners();
            slider.onValueChanged.AddListener(value => call.Invoke(value, t));
        }


        /// <summary>
        /// args is shared across calls.
        /// </summary>
        public static void AddOnValueChangedListener([NotNull] this Slider slider, [NotNull] UnityAction<float, object[]> call,
                                                     [NotNull, ItemNotNull] params object[] args) {
            slider.onValueChanged.RemoveAllListeners();
            slider.onValueChanged.AddListener(value => call.Invoke(value, args));
        }


        /// <summary>
        /// Passes the slider first, then the value.
        /// </summary>
        public static void AddOnValueChangedListener([NotNull] this Slider slider, [NotNull] UnityAction<Slider, float> call) {
            slider.onValueChanged.RemoveAllListeners();
            slider.onValueChanged.AddListener(value => call.Invoke(slider, value));
        }


        /// <summary>
        /// Passes the slider, the value and the captured t.
        /// </summary>
        public static void AddOnValueChangedListener<T>([NotNull] this Slider slider, [NotNull] UnityAction<Slider, float, T> call,
                                                        [NotNull] T t) {
            slider.onValueChanged.RemoveAllListeners();
            slider.onValueChanged.AddListener(value => call(slider, value, t));
        }


        /// <summary>
        /// Passes the slider, the value and the shared args.
        /// </summary>
        public static void AddOnValueChangedListener([NotNull] this Slider slider, [NotNull] UnityAction<Slider, float, object[]> call,
                                                     [NotNull, ItemNotNull] params object[] args) {
            slider.onValueChanged.RemoveAllListeners();
            slider.onValueChanged.AddListener(value => call.Invoke(slider, value, args));
        }


        /// <summary>
        /// Clears script-added listeners on onValueChanged only.
        /// </summary>
        public static void RemoveAllListeners([NotNull] this Slider slider) {
            slider.onValueChanged.RemoveAllListeners();
        }

        #endregion


        #region Dropdown

        /// <summary>
        /// The int is the index of the selected option in the dropdown's option list.
        /// </summary>
        public static void AddOnValueChangedListener([NotNull] this Dropdown dropdown, [NotNull] UnityAction<int> call) {
            dropdown.onValueChanged.RemoveAllListeners();
            dropdown.onValueChanged.AddListener(call);
        }


        /// <summary>
        /// Passes the index and the captured t.
        /// </summary>
        public static void AddOnValueChangedListener<T>([NotNull] this Dropdown dropdown, [NotNull] UnityAction<int, T> call, [NotNull] T t) {
            dropdown.onValueChanged.RemoveAllListeners();
            dropdown.onValueChanged.AddListener(value => call.Invoke(value, t));
        }


        /// <summary>
        /// Passes the index and the shared args array.
        /// </summary>
        public static void AddOnValueChangedListener([NotNull] this Dropdown dropdown, [NotNull] UnityAction<int, object[]> call,
                                                     [NotNull, ItemNotNull] params object[] args) {
            dropdown.onValueChanged.RemoveAllListeners();
            dropdown.onValueChanged.AddListener(value => call.Invoke(value, args));
        }


        /// <summary>
        /// Passes the dropdown first, so the handler can read its options by index.
        /// </summary>
        public static void AddOnValueChangedListener([NotNull] this Dropdown dropdown, [NotNull] UnityAction<Dropdown, int> call) {
            dropdown.onValueChanged.RemoveAllListeners();
            dropdown.onValueChanged.AddListener(value => call.Invoke(dropdown, value));
        }


        /// <summary>
        /// Passes the dropdown, the index and the captured t.
        /// </summary>
        public static void AddOnValueChangedListener<T>([NotNull] this Dropdown dropdown, [NotNull] UnityAction<Dropdown, int, T> call,
                                                        [NotNull] T t) {
            dropdown.onValueChanged.RemoveAllListeners();
            dropdown.onValueChanged.AddListener(value => call.Invoke(dropdown, value, t));
        }


        /// <summary>
        /// Passes the dropdown, the index and the shared args.
        /// </summary>
        public static void AddOnValueChangedListener([NotNull] this Dropdown dropdown, [NotNull] UnityAction<Dropdown, int, object[]> call,
                                                     [NotNull, ItemNotNull] params object[] args) {
            dropdown.onValueChanged.RemoveAllListeners();
            dropdown.onValueChanged.AddListener(value => call.Invoke(dropdown, value, args));
        }


        /// <summary>
        /// Clears script-added listeners on onValueChanged.
        /// </summary>
        public static void RemoveAllListeners([NotNull] this Dropdown dropdown) {
            dropdown.onValueChanged.RemoveAllListeners();
        }

        #endregion


        #region InputField

        /// <summary>
        /// onSubmit carries the field's text when the user submits it.
        /// </summary>
        public static void AddOnSubmitListener([NotNull] this InputField inputField, [NotNull] UnityAction<string> callback) {
            inputField.onSubmit.RemoveAllListeners();
            inputField.onSubmit.AddListener(callback);
        }


        /// <summary>
        /// Passes the text and the captured t.
        /// </summary>
        public static void AddOnSubmitListener<T>([NotNull] this InputField inputField, [NotNull] UnityAction<string, T> callback, [NotNull] T t) {
            inputField.onSubmit.RemoveAllListeners();
            inputField.onSubmit.AddListener(value => callback.Invoke(value, t));
        }


        /// <summary>
        /// Passes the text and the shared args array.
        /// </summary>
        public static void AddOnSubmitListener([NotNull] this InputField inputField, [NotNull] UnityAction<string, object[]> callback,
                                               [NotNull, ItemNotNull] params object[] args) {
            inputField.onSubmit.RemoveAllListeners();
            inputField.onSubmit.AddListener(value => callback.Invoke(value, args));
        }


        /// <summary>
        /// Passes the input field first, then the submitted text.
        /// </summary>
        public static void AddOnSubmitListener([NotNull] this InputField inputField, [NotNull] UnityAction<InputField, string> callback) {
            inputField.onSubmit.RemoveAllListeners();
            inputField.onSubmit.AddListener(value => callback.Invoke(inputField, value));
        }


        /// <summary>
        /// Passes the field, the text and the captured t.
        /// </summary>
        public static void AddOnSubmitListener<T>([NotNull] this InputField inputField, [NotNull] UnityAction<InputField, string, T> callback,
                                                  [NotNull] T t) {
            inputField.onSubmit.RemoveAllListeners();
            inputField.onSubmit.AddListener(value => callback.Invoke(inputField, value, t));
        }


        /// <summary>
        /// Passes the field, the text and the shared args.
        /// </summary>
        public static void AddOnSubmitListener([NotNull] this InputField inputField, [NotNull] UnityAction<InputField, string, object[]> callback,
                                               [NotNull, ItemNotNull] params object[] args) {
            inputField.onSubmit.RemoveAllListeners();
            inputField.onSubmit.AddListener(value => callback.Invoke(inputField, value, args));
        }


        /// <summary>
        /// Fires on every change to the text, including each typed character and changes made from
        /// code.
        /// </summary>
        public static void AddOnValueChangedListener([NotNull] this InputField inputField, [NotNull] UnityAction<string> callback) {
            inputField.onValueChanged.RemoveAllListeners();
            inputField.onValueChanged.AddListener(callback);
        }


        /// <summary>
        /// Passes the current text and the captured t.
        /// </summary>
        public static void AddOnValueChangedListener<T>([NotNull] this InputField inputField, [NotNull] UnityAction<string, T> callback,
                                                        [NotNull] T t) {
            inputField.onValueChanged.RemoveAllListeners();
            inputField.onValueChanged.AddListener(value => callback.Invoke(value, t));
        }


        /// <summary>
        /// Passes the current text and the shared args.
        /// </summary>
        public static void AddOnValueChangedListener([NotNull] this InputField inputField, [NotNull] UnityAction<string, object[]> callback,
                                                     [NotNull, ItemNotNull] params object[] args) {
            inputField.onValueChanged.RemoveAllListeners();
            inputField.onValueChanged.AddListener(value => callback.Invoke(value, args));
        }


        /// <summary>
        /// Passes the field and its current text.
        /// </summary>
        public static void AddOnValueChangedListener([NotNull] this InputField inputField, [NotNull] UnityAction<InputField, string> callback) {
            inputField.onValueChanged.RemoveAllListeners();
            inputField.onValueChanged.AddListener(value => callback.Invoke(inputField, value));
        }


        /// <summary>
        /// Passes the field, the text and the captured t.
        /// </summary>
        public static void AddOnValueChangedListener<T>([NotNull] this InputField inputField, [NotNull] UnityAction<InputField, string, T> callback,
                                                        [NotNull] T t) {
            inputField.onValueChanged.RemoveAllListeners();
            inputField.onValueChanged.AddListener(value => callback.Invoke(inputField, value, t));
        }


        /// <summary>
        /// Passes the field, the text and the shared args.
        /// </summary>
        public static void AddOnValueChangedListener([NotNull] this InputField inputField, [NotNull] UnityAction<InputField, string, object[]> callback,
                                                     [NotNull, ItemNotNull] params object[] args) {
            inputField.onValueChanged.RemoveAllListeners();
            inputField.onValueChanged.AddListener(value => callback.Invoke(inputField, value, args));
        }


        /// <summary>
        /// onEndEdit fires whenever editing stops, including when focus is lost, not only on
        /// submit.
        /// </summary>
        public static void AddOnEndEditListener([NotNull] this InputField inputField, [NotNull] UnityAction<string> callback) {
            inputField.onEndEdit.RemoveAllListeners();
            inputField.onEndEdit.AddListener(callback);
        }


        /// <summary>
        /// Passes the final text and the captured t.
        /// </summary>
        public static void AddOnEndEditListener<T>([NotNull] this InputField inputField, [NotNull] UnityAction<string, T> callback,
                                                   [NotNull] T t) {
            inputField.onEndEdit.RemoveAllListeners();
            inputField.onEndEdit.AddListener(value => callback.Invoke(value, t));
        }


        /// <summary>
        /// Passes the final text and the shared args.
        /// </summary>
        public static void AddOnEndEditListener([NotNull] this InputField inputField, [NotNull] UnityAction<string, object[]> callback,
                                                [NotNull, ItemNotNull] params object[] args) {
            inputField.onEndEdit.RemoveAllListeners();
            inputField.onEndEdit.AddListener(value => callback.Invoke(value, args));
        }


        /// <summary>
        /// Passes the field and its final text.
        /// </summary>
        public static void AddOnEndEditListener([NotNull] this InputField inputField, [NotNull] UnityAction<InputField, string> callback) {
            inputField.onEndEdit.RemoveAllListeners();
            inputField.onEndEdit.AddListener(value => callback.Invoke(inputField, value));
        }


        /// <summary>
        /// Passes the field, the final text and the captured t.
        /// </summary>
        public static void AddOnEndEditListener<T>([NotNull] this InputField inputField, [NotNull] UnityAction<InputField, string, T> callback,
                                                   [NotNull] T t) {
            inputField.onEndEdit.RemoveAllListeners();
            inputField.onEndEdit.AddListener(value => callback.Invoke(inputField, value, t));
        }


        /// <summary>
        /// Passes the field, the final text and the shared args.
        /// </summary>
        public static void AddOnEndEditListener([NotNull] this InputField inputField, [NotNull] UnityAction<InputField, string, object[]> callback,
                                                [NotNull, ItemNotNull] params object[] args) {
            inputField.onEndEdit.RemoveAllListeners();
            inputField.onEndEdit.AddListener(value => callback.Invoke(inputField, value, args));
        }


        /// <summary>
        /// Clears script-added listeners on all three events that the helpers above wire.
        /// </summary>
        public static void RemoveAllListeners([NotNull] this InputField inputField) {
            inputField.onSubmit.RemoveAllListeners();
            inputField.onValueChanged.RemoveAllListeners();
            inputField.onEndEdit.RemoveAllListeners();
        }

        #endregion

        #endregion


        #region Vector

        #region Vector2

        /// <summary>
        /// Returns a patched copy: (1,2) with y: 5 gives (1,5). A call with no arguments throws.
        /// </summary>
        [Pure]
        public static Vector2 SetValue(this Vector2 v, float? x = null, float? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            return SetValueInternal(v, x, y);
        }


        /// <summary>
        /// The int? arguments route to the three-slot int IsEmpty with the third slot null.
        /// </summary>
        [Pure]
        public static Vector2Int SetValue(this Vector2Int v, int? x = null, int? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            return SetValueInternal(v, x, y);
        }


        /// <summary>
        /// The double? arguments use the double IsEmpty and SetValueInternal overloads.
        /// </summary>
        [Pure]
        public static Vector2Double SetValue(this Vector2Double v, double? x = null, double? y = null) {
            if (IsEmpty(x, y)) ThrowEmptyParamsException();

            return SetValueInternal(v, x, y);
        }


        /// <summary>
        /// (-1.5, 2) becomes (1.5, 2).
        /// </summary>
        [Pure]
        public static Vector2 AbsValue(this Vector2 v) {
            return new Vector2(Mathf.Abs(v.x), Mathf.Abs(v.y));
        }


        /// <summary>
        /// int.MinValue has no positive counterpart, and Math.Abs throws OverflowException for it.
        /// </summary>
        [Pure]
        public static Vector2Int AbsValue(this Vector2Int v) {
            return new Vector2Int(Mathf.Abs(v.x), Math.Abs(v.y));
        }


        /// <summary>
        /// Double components are made non-negative with Math.Abs.
        /// </summary>
        [Pure]
        public static Vector2Double AbsValue(this Vector2Double v) {
            return new Vector2Double(Math.Abs(v.x), Math.Abs(v.y));
        }


        /// <summary>
        /// Each axis is compared with Mathf.Approximately's small tolerance; both axes must match.
        /// </summary>
        [Pure]
        public static bool Approximately(this Vector2 v1, Vector2 v2) {
            return Mathf.Approximately(v1.x, v2.x) && Mathf.Approximately(v1.y, v2.y);
        }


        /// <summary>
        /// (1.2, -1.2) becomes (2, -1), since ceiling rounds toward positive infinity.
        /// </summary>
        [Pure]
        public static Vector2 Ceil(this Vector2 v) {
            return new Vector2(Mathf.Ceil(v.x), Mathf.Ceil(v.y));
        }


        /// <summary>
        /// (-1.5, 2.1) gives (-1, 3).
        /// </summary>
        [Pure]
        public static Vector2Int CeilToInt(this Vector2 v) {
            return new Vector2Int(Mathf.CeilToInt(v.x), Mathf.CeilToInt(v.y));
        }


        /// <summary>
        /// (1.8, -1.2) becomes (1, -2), since floor rounds toward negative infinity.
        /// </summary>
        [Pure]
        public static Vector2 Floor(this Vector2 v) {
            return new Vector2(Mathf.Floor(v.x), Mathf.Floor(v.y));
        }


        /// <summary>
        /// (-1.5, 2.7) gives (-2, 2).
        /// </summary>
        [Pure]
        public static Vector2Int FloorToInt(this Vector2 v) {
            return new Vector2Int(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y));
        }


        /// <summary>
        /// Halves go to the nearest even number: (0.5, 1.5) becomes (0, 2).
        /// </summary>
        [Pure]
        public static Vector2 Round(this Vector2 v) {
            return new Vector2(Mathf.Round(v.x), Mathf.Round(v.y));
        }


        /// <summary>
        /// Uses the same rounding of halves to even: (2.5, -0.5) gives (2, 0).
        /// </summary>
        [Pure]
        public static Vector2Int RoundToInt(this Vector2 v) {
            return new Vector2Int(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y));
        }

        #endregion


        #region Vector3

        /// <summary>
        /// (1,2,3) with z: 0 gives (1,2,0).
        /// </summary>
        [Pure]
        public static Vector3 SetValue(this Vector3 v, float? x = null, float? y = null, float? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return SetValueInternal(v, x, y, z);
        }


        /// <summary>
        /// Integer form of the Vector3 SetValue; int? arguments only.
        /// </summary>
        [Pure]
        public static Vector3Int SetValue(this Vector3Int v, int? x = null, int? y = null, int? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return SetValueInternal(v, x, y, z);
        }


        /// <summary>
        /// Double form of the Vector3 SetValue.
        /// </summary>
        [Pure]
        public static Vector3Double SetValue(this Vector3Double v, double? x = null, double? y = null, double? z = null) {
            if (IsEmpty(x, y, z)) ThrowEmptyParamsException();

            return SetValueInternal(v, x, y, z);
        }


        /// <summary>
        /// Each component is made non-negative.
        /// </summary>
        [Pure]
        public static Vector3 AbsValue(this Vector3 v) {
            return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
        }


        /// <summary>
        /// Same int.MinValue rule as the Vector2Int AbsValue.
        /// </summary>
        [Pure]
        public static Vector3Int AbsValue(this Vector3Int v) {
            return new Vector3Int(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
        }


        /// <summary>
        /// Double components are made non-negative with Math.Abs.
        /// </summary>
        [Pure]
        public static Vector3Double AbsValue(this Vector3Double v) {
            return new Vector3Double(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z));
        }


        /// <summary>
        /// All three axes must pass Mathf.Approximately.
        /// </summary>
        [Pure]
        public static bool Approximately(this Vector3 v1, Vector3 v2) {
            return Mathf.Approximately(v1.x, v2.x) && Mathf.Approximately(v1.y, v2.y) && Mathf.Approximately(v1.z, v2.z);
        }


        /// <summary>
        /// Ceiling on each axis toward positive infinity.
        /// </summary>
        [Pure]
        public static Vector3 Ceil(this Vector3 v) {
            return new Vector3(Mathf.Ceil(v.x), Mathf.Ceil(v.y), Mathf.Ceil(v.z));
        }


        /// <summary>
        /// (0.1, -0.9, 2) gives (1, 0, 2).
        /// </summary>
        [Pure]
        public static Vector3Int CeilToInt(this Vector3 v) {
            return new Vector3Int(Mathf.CeilToInt(v.x), Mathf.CeilToInt(v.y), Mathf.CeilToInt(v.z));
        }


        /// <summary>
        /// Floor on each axis toward negative infinity.
        /// </summary>
        [Pure]
        public static Vector3 Floor(this Vector3 v) {
            return new Vector3(Mathf.Floor(v.x), Mathf.Floor(v.y), Mathf.Floor(v.z));
        }


        /// <summary>
        /// (0.9, -0.1, 2) gives (0, -1, 2).
        /// </summary>
        [Pure]
        public static Vector3Int FloorToInt(this Vector3 v) {
            return new Vector3Int(Mathf.FloorToInt(v.x), Mathf.FloorToInt(v.y), Mathf.FloorToInt(v.z));
        }


        /// <summary>
        /// Halves round to even on each axis.
        /// </summary>
        [Pure]
        public static Vector3 Round(this Vector3 v) {
            return new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
        }


        /// <summary>
        /// (0.5, 1.5, 2.5) gives (0, 2, 2).
        /// </summary>
        [Pure]
        public static Vector3Int RoundToInt(this Vector3 v) {
            return new Vector3Int(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z));
        }


        #region SwizzleMethod (z, y, x) N(VectorN)

        /// <summary>
        /// Drops z: (1,2,3) gives (1,2).
        /// </summary>
        [Pure]
        public static Vector2 XY(this Vector3 v) {
            return new Vector2(v.x, v.y);
        }


        /// <summary>
        /// Drops y: (1,2,3) gives (1,3).
        /// </summary>
        [Pure]
        public static Vector2 XZ(this Vector3 v) {
            return new Vector2(v.x, v.z);
        }


        /// <summary>
        /// Drops x: (1,2,3) gives (2,3).
        /// </summary>
        [Pure]
        public static Vector2 YZ(this Vector3 v) {
            return new Vector2(v.y, v.z);
        }


        /// <summary>
        /// Integer form: drops z.
        /// </summary>
        [Pure]
        public static Vector2Int XY(this Vector3Int v) {
            return new Vector2Int(v.x, v.y);
        }


        /// <summary>
        /// Integer form: drops y.
        /// </summary>
        [Pure]
        public static Vector2Int XZ(this Vector3Int v) {
            return new Vector2Int(v.x, v.z);
        }


        /// <summary>
        /// Integer form: drops x.
        /// </summary>
        [Pure]
        public static Vector2Int YZ(this Vector3Int v) {
            return new Vector2Int(v.y, v.z);
        }


        /// <summary>
        /// Double form: drops z.
        /// </summary>
        [Pure]
        public static Vector2Double XY(this Vector3Double v) {
            return new Vector2Double(v.x, v.y);
        }


        /// <summary>
        /// Double form: drops y.
        /// </summary>
        [Pure]
        public static Vector2Double XZ(this Vector3Double v) {
            return new Vector2Double(v.x, v.z);
        }


        /// <summary>
        /// Double form: drops x.
        /// </summary>
        [Pure]
        public static Vector2Double YZ(this Vector3Double v) {
            return new Vector2Double(v.y, v.z);
        }


        /// <summary>
        /// Swaps y and z: (1,2,3) becomes (1,3,2).
        /// </summary>
        public static Vector3 ToRightHand(this Vector3 v) {
            return new Vector3(v.x, v.z, v.y);
        }


        /// <summary>
        /// Swaps y and z of the integer vector.
        /// </summary>
        public static Vector3Int ToRightHand(this Vector3Int v) {
            return new Vector3Int(v.x, v.z, v.y);
        }


        /// <summary>
        /// Applies the same y/z swap as ToRightHand, so applying either one twice returns the
        /// input.
        /// </summary>
        public static Vector3 ToLeftHand(this Vector3 v) {
            return new Vector3(v.x, v.z, v.y);
        }


        /// <summary>
        /// The integer form of the same y/z swap.
        /// </summary>
        public static Vector3Int ToLeftHand(this Vector3Int v) {
            return new Vector3Int(v.x, v.z, v.y);
        }


        /// <summary>
        /// Multiplies by 100 and rounds each axis: (1.234, 0.5, -0.006) gives (123, 50, -1), with
        /// exact halves rounding to even.
        /// </summary>
        public static Vector3Int M2CM(this Vector3 v) {
            return new Vector3Int(Mathf.RoundToInt(v.x * 100f), Mathf.RoundToInt(v.y * 100f), Mathf.RoundToInt(v.z * 100f));
        }


        /// <summary>
        /// Divides by 100 through multiplication: (123, 50, -1) gives (1.23, 0.5, -0.01). A round
        /// trip through M2CM loses anything below one centimetre.
        /// </summary>
        public static Vector3 CM2M(this Vector3Int v) {
            return new Vector3(v.x * 0.01f, v.y * 0.01f, v.z * 0.01f);
        }


        /// <summary>
        /// Rounds rather than truncates, with halves to even: (1.5, 2.5, -0.4) gives (2, 2, 0).
        /// </summary>
        public static Vector3Int ToVector3Int(this Vector3 v) {
            return new Vector3Int(Mathf.RoundToInt(v.x), Mathf.RoundToInt(v.y), Mathf.RoundToInt(v.z));
        }


        /// <summary>
        /// Exact for ints up to 2^24; larger values lose precision as floats.
        /// </summary>
        public static Vector3 ToVector3(this Vector3Int v) {
            return new Vector3(v.x, v.y, v.z);
        }

        #endregion

        #endregion


        #region Vector4

        /// <summary>
        /// All four components are made non-negative.
        /// </summary>
        [Pure]
        public static Vector4 AbsValue(this Vector4 v) {
            return new Vector4 {
                x = Mathf.Abs(v.x),
                y = Mathf.Abs(v.y),
                z = Mathf.Abs(v.z),
                w = Mathf.Abs(v.w)
            };
        }


        /// <summary>
        /// Double form; Vector4Double's x, y, z and w fields are set one by one.
        /// </summary>
        [Pure]
        public static Vector4Double AbsValue(this Vector4Double v) {
            return new Vector4Double {
                x = Math.Abs(v.x),
                y = Math.Abs(v.y),
                z = Math.Abs(v.z),
                w = Math.Abs(v.w)
            };
        }


        /// <summary>
        /// All four components must pass Mathf.Approximately.
        /// </summary>
        [Pure]
        public static bool Approximately(this Vector4 v1, Vector4 v2) {
            return Mathf.Approximately(v1.x, v2.x) && Mathf.Approximately(v1.y, v2.y) && Mathf.Approximately(v1.z, v2.z) &&
                   Mathf.Approximately(v1.w, v2.w);
        }


        /// <summary>
        /// Ceiling on each of the four components.
        /// </summary>
        [Pure]
        public static Vector4 Ceil(this Vector4 v) {
            return new Vector4(Mathf.Ceil(v.x), Mathf.Ceil(v.y), Mathf.Ceil(v.z), Mathf.Ceil(v.w));
        }


        /// <summary>
        /// Floor on each of the four components.
        /// </summary>
        [Pure]
        public static Vector4 Floor(this Vector4 v) {
            return new Vector4(Mathf.Floor(v.x), Mathf.Floor(v.y), Mathf.Floor(v.z), Mathf.Floor(v.w));
        }


        /// <summary>
        /// Rounds each component, with halves to even: (0.5, 1.5, 2.5, 3.5) gives (0, 2, 2, 4).
        /// </summary>
        [Pure]
        public static Vector4 Round(this Vector4 v) {
            return new Vector4(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z), Mathf.Round(v.w));
        }

        #endregion

        #endregion
    }
}
