// Stand-in for UnityEngine.Physics ray queries and RaycastHit: rays are tested against every
// enabled 3D collider on an active object whose layer is in the mask (see Colliders.cs); a ray
// starting inside a collider does not report it.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct RaycastHit
    {
        public Vector3 point { get; set; }

        public Vector3 normal { get; set; }

        public float distance { get; set; }

        public Collider collider { get; set; }

        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask);
            hitInfo = default;
            foreach (var hit in hits)
            {
                if (hitInfo.collider == null || hit.distance < hitInfo.distance)
                {
                    hitInfo = hit;
                }
            }
            return hitInfo.collider != null;
        }

        /// <summary>Every collider the ray hits within maxDistance, in no particular order (as in Unity), triggers too.</summary>
        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance, int layerMask)
        {
            var hits = new List<RaycastHit>();
            foreach (var collider in Object.FindObjectsByType<Collider>(FindObjectsSortMode.None))
            {
                if (collider.enabled && collider.gameObject.activeInHierarchy && (layerMask & (1 << collider.gameObject.layer)) != 0 &&
                    collider.Raycast(ray, out var hit, maxDistance))
                {
                    hits.Add(hit);
                }
            }
            return hits.ToArray();
        }
    }
}
