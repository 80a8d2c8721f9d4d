/*
 * Upright cone centred on the origin: the base circle of Radius at y = -Height/2, the apex at
 * +Height/2, with a slanted wall and a base cap.
 */
using UnityEngine;

namespace SyriLia
{
    /// <summary>
    /// 圆锥网格
    /// </summary>
    public sealed class ConeShapeMesh : BaseShapeMesh
    {
        private readonly float _height;
        public float Height => _height;

        private readonly float _radius;
        public float Radius => _radius;

        private readonly int _circularSideCount;

        public ConeShapeMesh(float height, float radius, MeshPivot meshPivot = MeshPivot.Center, bool isDoubleSide = false)
            : base("ConeShapeMesh", ShapeMeshType.Cone, meshPivot, isDoubleSide)
        {
            _height = height;
            _radius = radius;
            _vertexOffset = GetVertexOffset();
            _circularSideCount = ShapeMeshUtility.GetCircularSideCount(radius, 0.1f);
        }

        protected override Vector3 GetVertexOffset()
        {
            return GetBoundsOffset(_radius, _height * 0.5f, _radius);
        }

        protected override void AddSurfaces(MeshData meshData)
        {
            AddRevolution(meshData, _circularSideCount, _height, _radius, 0f);
        }
    }
}
