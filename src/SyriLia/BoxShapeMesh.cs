/*
 * Box centred on the origin with sides XSize, YSize and ZSize, built from six faces with their own
 * vertices, so each face has flat normals and a full 0..1 UV square.
 */
using UnityEngine;

namespace SyriLia
{
    /// <summary>
    /// 立方体网格
    /// </summary>
    public sealed class BoxShapeMesh : BaseShapeMesh
    {
        private readonly float _xSize;
        public float XSize => _xSize;

        private readonly float _ySize;
        public float YSize => _ySize;

        private readonly float _zSize;
        public float ZSize => _zSize;

        public BoxShapeMesh(float xSize, float ySize, float zSize, MeshPivot meshPivot = MeshPivot.Center, bool isDoubleSide = false)
            : base("BoxShapeMesh", ShapeMeshType.Box, meshPivot, isDoubleSide)
        {
            _xSize = xSize;
            _ySize = ySize;
            _zSize = zSize;
            _vertexOffset = GetVertexOffset();
        }

        protected override Vector3 GetVertexOffset()
        {
            return GetBoundsOffset(_xSize * 0.5f, _ySize * 0.5f, _zSize * 0.5f);
        }

        /// <summary>
        /// Each face is spanned by two unit axes on the face plane, at half the size along its
        /// normal; the faces go +y, -y, +x, -x, +z, -z.
        /// </summary>
        protected override void AddSurfaces(MeshData meshData)
        {
            var half = new Vector3(_xSize, _ySize, _zSize) * 0.5f;
            AddFace(meshData, Vector3.up, Vector3.right, Vector3.forward, half);
            AddFace(meshData, Vector3.down, Vector3.right, Vector3.back, half);
            AddFace(meshData, Vector3.right, Vector3.back, Vector3.up, half);
            AddFace(meshData, Vector3.left, Vector3.forward, Vector3.up, half);
            AddFace(meshData, Vector3.forward, Vector3.right, Vector3.up, half);
            AddFace(meshData, Vector3.back, Vector3.left, Vector3.up, half);
        }

        private void AddFace(MeshData meshData, Vector3 normal, Vector3 uAxis, Vector3 vAxis, Vector3 half)
        {
            AddSurface(meshData, 1, 1,
                (u, v) => Vector3.Scale(normal + uAxis * (u * 2f - 1f) + vAxis * (v * 2f - 1f), half),
                (u, v) => normal);
        }
    }
}
