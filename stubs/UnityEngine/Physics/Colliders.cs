// Stand-in for UnityEngine's colliders: the 3D shapes (box, sphere, capsule, mesh) answer ray
// queries against their real world-space shape for Physics.Raycast; WheelCollider and the 2D
// colliders only keep their values. No simulation runs.
using System;

namespace UnityEngine
{
    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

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

    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        /// <summary>Local axis of the capsule: 0 = X, 1 = Y, 2 = Z.</summary>
        public int direction { get; set; } = 1;

        public override Bounds bounds
        {
            get
            {
                var (a, b, r) = Segment();
                var box = new Bounds(a, Vector3.one * (2f * r));
                box.Encapsulate(new Bounds(b, Vector3.one * (2f * r)));
                return box;
            }
        }

        /// <summary>World end points of the capsule's axis and its world radius.</summary>
        private (Vector3, Vector3, float) Segment()
        {
            var scale = transform.lossyScale;
            float r = radius * Math.Max(Math.Abs(scale[(direction + 1) % 3]), Math.Abs(scale[(direction + 2) % 3]));
            var axis = Vector3.zero;
            axis[direction] = 1f;
            var worldAxis = transform.TransformVector(axis);
            float half = Math.Max(0f, height * 0.5f * worldAxis.magnitude - r);
            var c = transform.TransformPoint(center);
            return (c - worldAxis.normalized * half, c + worldAxis.normalized * half, r);
        }

        internal override bool RaycastShape(Ray ray, out float distance, out Vector3 normal)
        {
            var (a, b, r) = Segment();
            distance = float.MaxValue;
            normal = Vector3.zero;
            var ab = b - a;
            float length = ab.magnitude;
            var axis = length > 0f ? ab / length : Vector3.up;
            // Cylinder body: solve |(p - a) - ((p - a)·axis) axis| = r for p on the ray.
            var d = ray.direction - Vector3.Dot(ray.direction, axis) * axis;
            var o = ray.origin - a - Vector3.Dot(ray.origin - a, axis) * axis;
            float qa = d.sqrMagnitude, qb = 2f * Vector3.Dot(d, o), qc = o.sqrMagnitude - r * r;
            float disc = qb * qb - 4f * qa * qc;
            if (qa > 1e-12f && disc >= 0f)
            {
                float sq = (float)Math.Sqrt(disc);
                foreach (float t in new[] { (-qb - sq) / (2f * qa), (-qb + sq) / (2f * qa) })
                {
                    float along = Vector3.Dot(ray.GetPoint(Math.Max(t, 0f)) - a, axis);
                    if (t >= 0f && along >= 0f && along <= length && t < distance)
                    {
                        distance = t;
                    }
                }
            }
            foreach (var cap in new[] { a, b })
            {
                if (Geometry.RaySphere(ray, cap, r, out float t) && t < distance)
                {
                    distance = t;
                }
            }
            // A ray starting inside the capsule does not report it, as in Unity.
            float s = Mathf.Clamp(Vector3.Dot(ray.origin - a, axis), 0f, length);
            if (distance == float.MaxValue || (a + axis * s - ray.origin).sqrMagnitude < r * r)
            {
                return false;
            }
            var p = ray.GetPoint(distance);
            normal = (p - (a + axis * Mathf.Clamp(Vector3.Dot(p - a, axis), 0f, length))).normalized;
            return true;
        }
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

        public bool isTrigger { get; set; }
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
