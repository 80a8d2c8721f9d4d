// Part of the UnityEngine stand-in: shared ray and bounds arithmetic for colliders and renderers.
using System;

namespace UnityEngine
{
    internal static class Geometry
    {
        public static float MaxAbs(Vector3 v) => Math.Max(Math.Abs(v.x), Math.Max(Math.Abs(v.y), Math.Abs(v.z)));

        /// <summary>The axis-aligned box around a local box's eight corners after the matrix.</summary>
        public static Bounds TransformBounds(Bounds local, Matrix4x4 matrix)
        {
            var result = new Bounds(matrix.MultiplyPoint3x4(local.min), Vector3.zero);
            for (int i = 1; i < 8; i++)
            {
                var corner = new Vector3(
                    (i & 1) == 0 ? local.min.x : local.max.x,
                    (i & 2) == 0 ? local.min.y : local.max.y,
                    (i & 4) == 0 ? local.min.z : local.max.z);
                result.Encapsulate(matrix.MultiplyPoint3x4(corner));
            }
            return result;
        }

        /// <summary>Entry distance of a ray (direction normalized) into a sphere it starts outside of.</summary>
        public static bool RaySphere(Ray ray, Vector3 center, float radius, out float distance)
        {
            distance = 0f;
            var oc = ray.origin - center;
            float c = oc.sqrMagnitude - radius * radius;
            if (c <= 0f)
            {
                return false;
            }
            float b = Vector3.Dot(oc, ray.direction);
            float disc = b * b - c;
            if (b > 0f || disc < 0f)
            {
                return false;
            }
            distance = -b - (float)Math.Sqrt(disc);
            return true;
        }

        /// <summary>Möller–Trumbore ray/triangle test, either face.</summary>
        public static bool RayTriangle(Ray ray, Vector3 v0, Vector3 v1, Vector3 v2, out float distance)
        {
            distance = 0f;
            Vector3 e1 = v1 - v0, e2 = v2 - v0;
            var p = Vector3.Cross(ray.direction, e2);
            float det = Vector3.Dot(e1, p);
            if (Math.Abs(det) < 1e-12f)
            {
                return false;
            }
            float inv = 1f / det;
            var s = ray.origin - v0;
            float u = Vector3.Dot(s, p) * inv;
            if (u < 0f || u > 1f)
            {
                return false;
            }
            var q = Vector3.Cross(s, e1);
            float v = Vector3.Dot(ray.direction, q) * inv;
            if (v < 0f || u + v > 1f)
            {
                return false;
            }
            distance = Vector3.Dot(e2, q) * inv;
            return distance >= 0f;
        }
    }
}
