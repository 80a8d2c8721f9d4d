/*
 * UV sphere of Radius centred on the origin: longitude segments around y and latitude segments
 * from the south pole to the north pole. The shape constructor derives the segment counts from the
 * radius (capped, so large spheres stay within a 16-bit index buffer); the marker constructor takes
 * them directly, with a centred pivot and no back faces.
 */
using UnityEngine;

namespace SyriLia
{
    /// <summary>
    /// 球体网格
    /// </summary>
    public sealed class SphereShapeMesh : BaseShapeMesh
    {
        private const int MAX_LONGITUDE_COUNT = 120;

        private readonly float _radius;
        public float Radius => _radius;

        private readonly int _longitudeCount;
        private readonly int _latitudeCount;

        public SphereShapeMesh(float radius, MeshPivot meshPivot = MeshPivot.Center, bool isDoubleSide = false)
            : this(radius, Mathf.Min(ShapeMeshUtility.GetCircularSideCount(radius, 0.1f), MAX_LONGITUDE_COUNT), 0, meshPivot, isDoubleSide)
        {
        }

        public SphereShapeMesh(float radius, int longitudeCount, int latitudeCount)
            : this(radius, longitudeCount, latitudeCount, MeshPivot.Center, false)
        {
        }

        /// <summary>
        /// A latitude count of zero or less means half the longitude count; both are kept at 3 and
        /// 2 at least.
        /// </summary>
        private SphereShapeMesh(float radius, int longitudeCount, int latitudeCount, MeshPivot meshPivot, bool isDoubleSide)
            : base("SphereShapeMesh", ShapeMeshType.Sphere, meshPivot, isDoubleSide)
        {
            _radius = radius;
            _longitudeCount = Mathf.Max(3, longitudeCount);
            _latitudeCount = Mathf.Max(2, latitudeCount > 0 ? latitudeCount : _longitudeCount / 2);
            _vertexOffset = GetVertexOffset();
        }

        protected override Vector3 GetVertexOffset()
        {
            return GetBoundsOffset(_radius, _radius, _radius);
        }

        protected override void AddSurfaces(MeshData meshData)
        {
            AddSurface(meshData, _longitudeCount, _latitudeCount, (u, v) => GetNormal(u, v) * _radius, GetNormal);
        }

        private static Vector3 GetNormal(float u, float v)
        {
            var lon = u * Mathf.PI * 2;
            var lat = (v - 0.5f) * Mathf.PI;
            return new Vector3(Mathf.Cos(lat) * Mathf.Cos(lon), Mathf.Sin(lat), Mathf.Cos(lat) * Mathf.Sin(lon));
        }
    }
}
