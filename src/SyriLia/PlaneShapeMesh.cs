/*
 * Flat rectangle in the XZ plane at y = 0, XSize wide along x and ZSize deep along z, facing up.
 * Top and Bottom pivots leave it in place, since the plane has no height.
 */
using UnityEngine;

namespace SyriLia
{
    /// <summary>
    /// 平面网格
    /// </summary>
    public sealed class PlaneShapeMesh : BaseShapeMesh
    {
        private readonly float _xSize;
        public float XSize => _xSize;

        private readonly float _zSize;
        public float ZSize => _zSize;

        public PlaneShapeMesh(float xSize, float zSize, MeshPivot meshPivot = MeshPivot.Center, bool isDoubleSide = true)
            : base("PlaneShapeMesh", ShapeMeshType.Plane, meshPivot, isDoubleSide)
        {
            _xSize = xSize;
            _zSize = zSize;
            _vertexOffset = GetVertexOffset();
        }

        protected override Vector3 GetVertexOffset()
        {
            return GetBoundsOffset(_xSize * 0.5f, 0f, _zSize * 0.5f);
        }

        protected override void AddSurfaces(MeshData meshData)
        {
            AddSurface(meshData, 1, 1, (u, v) => new Vector3((u - 0.5f) * _xSize, 0f, (v - 0.5f) * _zSize), (u, v) => Vector3.up);
        }
    }
}
