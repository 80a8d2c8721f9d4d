// Stand-in for UnityEngine's colliders: the 3D shapes (box, sphere, mesh) answer ray queries
// against their real world-space shape for Physics.Raycast; CapsuleCollider, WheelCollider and the
// 2D colliders only keep their values. No simulation runs.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        /// <summary>World-space axis-aligned box around the collider.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!RaycastShape(ray, out float distance, out Vector3 normal) || distance > maxDistance)
            {
                return false;
            }
            hitInfo = new RaycastHit { point = ray.GetPoint(distance), normal = normal, distance = distance, collider = this };
            return true;
        }

        /// <summary>Nearest hit of the ray (direction normalized) on the shape, at distance >= 0.</summary>
        internal virtual bool RaycastShape(Ray ray, out float distance, out Vector3 normal)
        {
            distance = 0f;
            normal = Vector3.zero;
            return false;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => Geometry.TransformBounds(new Bounds(center, size), transform.localToWorldMatrix);

        internal override bool RaycastShape(Ray ray, out float distance, out Vector3 normal)
        {
            // Slab test in the box's local space, distances mapped back to world space.
            var toLocal = transform.worldToLocalMatrix;
            var origin = toLocal.MultiplyPoint3x4(ray.origin);
            var direction = toLocal.MultiplyVector(ray.direction);
            Vector3 min = center - size * 0.5f, max = center + size * 0.5f;
            float near = 0f, far = float.MaxValue;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(direction[i]) < 1e-12f)
                {
                    if (origin[i] < min[i] || origin[i] > max[i])
                    {
                        distance = 0f;
                        normal = Vector3.zero;
                        return false;
                    }
                    continue;
                }
                float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
                if (t1 > t2)
                {
                    (t1, t2) = (t2, t1);
                }
                if (t1 > near)
                {
                    near = t1;
                    axis = i;
                }
                far = Math.Min(far, t2);
            }
            distance = near;
            normal = Vector3.zero;
            if (axis < 0)
            {
                // The ray starts inside the box, which Unity does not report.
                return false;
            }
            var localNormal = Vector3.zero;
            localNormal[axis] = direction[axis] > 0f ? -1f : 1f;
            normal = (transform.rotation * localNormal).normalized;
            return near <= far;
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        internal float WorldRadius => radius * Geometry.MaxAbs(transform.lossyScale);

        public override Bounds bounds =>
            new Bounds(transform.TransformPoint(center), Vector3.one * (2f * WorldRadius));

        internal override bool RaycastShape(Ray ray, out float distance, out Vector3 normal)
        {
            var c = transform.TransformPoint(center);
            bool hit = Geometry.RaySphere(ray, c, WorldRadius, out distance);
            normal = hit ? (ray.GetPoint(distance) - c).normalized : Vector3.zero;
            return hit;
        }
    }

    /// <summary>
    /// No ray query ever hits a capsule here, because it keeps the base RaycastShape, which always
    /// misses. Unity's Physics.Raycast does hit CapsuleColliders.
    /// </summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
    }

    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }

        public override Bounds bounds => sharedMesh == null
            ? base.bounds
            : Geometry.TransformBounds(sharedMesh.bounds, transform.localToWorldMatrix);

        internal override bool RaycastShape(Ray ray, out float distance, out Vector3 normal)
        {
            distance = float.MaxValue;
            normal = Vector3.zero;
            if (sharedMesh == null)
            {
                return false;
            }
            var toWorld = transform.localToWorldMatrix;
            var vertices = sharedMesh.vertices;
            var triangles = sharedMesh.triangles;
            for (int i = 0; i + 2 < triangles.Length; i += 3)
            {
                var v0 = toWorld.MultiplyPoint3x4(vertices[triangles[i]]);
                var v1 = toWorld.MultiplyPoint3x4(vertices[triangles[i + 1]]);
                var v2 = toWorld.MultiplyPoint3x4(vertices[triangles[i + 2]]);
                // Here a hit on either face of a triangle counts. By default, Unity's ray queries
                // skip the back faces of mesh colliders.
                if (Geometry.RayTriangle(ray, v0, v1, v2, out float t) && t < distance)
                {
                    distance = t;
                    normal = Vector3.Cross(v1 - v0, v2 - v0).normalized;
                }
            }
            return distance < float.MaxValue;
        }
    }

    public class WheelCollider : Collider
    {
        public Vector3 center { get; set; }
    }

    public class Collider2D : Behaviour
    {
        public Vector2 offset { get; set; }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = Vector2.one;
    }

    public class CapsuleCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(0.5f, 1f);
    }
}
