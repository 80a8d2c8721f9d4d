/*
 * Upright cylinder centred on the origin, from y = -Height/2 to +Height/2, with a side wall and
 * two caps. The number of segments around comes from ShapeMeshUtility.GetCircularSideCount.
 */
using UnityEngine;

namespace SyriLia
{
    /// <summary>
    /// 圆柱网格
    /// </summary>
    public sealed class CylinderShapeMesh : BaseShapeMesh
    {
        private readonly float _height;
        public float Height => _height;

        private readonly float _radius;
        public float Radius => _radius;

        private readonly int _circularSideCount;

        public CylinderShapeMesh(float height, float radius, MeshPivot meshPivot = MeshPivot.Center, bool isDoubleSide = false)
            : base("CylinderShapeMesh", ShapeMeshType.Cylinder, meshPivot, isDoubleSide)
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
            AddRevolution(meshData, _circularSideCount, _height, _radius, _radius);
        }
    }
}
