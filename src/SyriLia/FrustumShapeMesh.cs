/*
 * Upright frustum centred on the origin: BottomRadius at y = -Height/2, TopRadius at +Height/2,
 * with a slanted wall and two caps. The side pivots use the larger radius, and the segment count
 * comes from it too.
 */
using UnityEngine;

namespace SyriLia
{
    /// <summary>
    /// 圆台网格
    /// </summary>
    public sealed class FrustumShapeMesh : BaseShapeMesh
    {
        private readonly float _height;
        public float Height => _height;

        private readonly float _topRadius;
        public float TopRadius => _topRadius;

        private readonly float _bottomRadius;
        public float BottomRadius => _bottomRadius;

        private readonly int _circularSideCount;

        public FrustumShapeMesh(float height, float topRadius, float bottomRadius, MeshPivot meshPivot = MeshPivot.Center, bool isDoubleSide = false)
            : base("FrustumShapeMesh", ShapeMeshType.Frustum, meshPivot, isDoubleSide)
        {
            _height = height;
            _topRadius = topRadius;
            _bottomRadius = bottomRadius;
            _vertexOffset = GetVertexOffset();
            _circularSideCount = ShapeMeshUtility.GetCircularSideCount(Mathf.Max(topRadius, bottomRadius), 0.1f);
        }

        protected override Vector3 GetVertexOffset()
        {
            var radius = Mathf.Max(_topRadius, _bottomRadius);
            return GetBoundsOffset(radius, _height * 0.5f, radius);
        }

        protected override void AddSurfaces(MeshData meshData)
        {
            AddRevolution(meshData, _circularSideCount, _height, _bottomRadius, _topRadius);
        }
    }
}
