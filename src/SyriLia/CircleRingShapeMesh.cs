/*
 * Builds the index, position, normal and UV arrays for a thick ring, with every array laid out in
 * the same block order: bottom ring, top ring, outer wall, inner wall. Each block holds N+1 vertex
 * pairs, where N is _circularSideCount. When _isDoubleSide is set, each block is followed by a
 * copy that walks the angles backwards. The four Get* overrides fill their arrays through the
 * Apply* helpers, which share a running index passed by ref. The Get*Len helpers size those
 * arrays, so they must agree with how many entries the helpers write.
 */
using System;
using UnityEngine;

namespace SyriLia
{
    /// <summary>
    /// 环形网格
    /// </summary>
    public sealed class CircleRingShapeMesh : BaseShapeMesh
    {
        /// <summary>
        /// 高度
        /// </summary>
        private readonly float _height;
        public float Height => _height;

        /// <summary>
        /// 内部半径
        /// </summary>
        private readonly float _innerRadius;
        public float InnerRadius => _innerRadius;

        /// <summary>
        /// 外部半径
        /// </summary>
        private readonly float _outerRadius;
        public float OuterRadius => _outerRadius;

        /// <summary>
        /// 圆边数量
        /// </summary>
        private readonly int _circularSideCount;

        /// <summary>
        /// Stores the dimensions, then derives the pivot offset and the segment count. Pivot
        /// defaults to Center and double-siding defaults to on; the base constructor receives the
        /// name, shape type, pivot and double-side flag.
        /// </summary>
        public CircleRingShapeMesh(float height, float innerRadius, float outerRadius, MeshPivot meshPivot = MeshPivot.Center, bool isDoubleSide = true)
            : base("CircleRingShapeMesh", ShapeMeshType.CircleRing, meshPivot, isDoubleSide)
        {
            _height = height;
            _innerRadius = innerRadius;
            _outerRadius = outerRadius;
            // GetVertexOffset reads _height and _outerRadius, so it has to run after both are
            // assigned.
            _vertexOffset = GetVertexOffset();
            // N depends only on the outer radius, so the inner wall and both ring faces use the
            // same segment count as the outer wall.
            _circularSideCount = ShapeMeshUtility.GetCircularSideCount(outerRadius, 0.1f);
        }

        /// <summary>
        /// The result is subtracted from every vertex, so it names the point that ends up at the
        /// origin. Example with height 2 and Top: the offset is (0,1,0), so the top face at y=1
        /// moves to y=0. With outer radius 3 and Left: the offset is (-3,0,0), so the leftmost edge
        /// at x=-3 moves to x=0. Any pivot value not listed throws ArgumentOutOfRangeException.
        /// </summary>
        protected override Vector3 GetVertexOffset()
        {
            return _meshPivot switch
            {
                MeshPivot.Center => Vector3.zero,
                MeshPivot.Top => new Vector3(0f, _height, 0f) * 0.5f,
                MeshPivot.Bottom => new Vector3(0f, -_height, 0f) * 0.5f,
                MeshPivot.Left => new Vector3(-_outerRadius, 0f, 0f),
                MeshPivot.Right => new Vector3(_outerRadius, 0f, 0f),
                MeshPivot.Front => new Vector3(0f, 0f, _outerRadius),
                MeshPivot.Back => new Vector3(0f, 0, -_outerRadius),
                _ => throw new ArgumentOutOfRangeException(),
            };
        }

        /// <summary>
        /// The block order written here is bottom, top, outer wall, inner wall. GetNormals, GetUVs
        /// and the startIndex arithmetic in GetTriangles all assume this order.
        /// </summary>
        protected override Vector3[] GetVertices()
        {
            var curIndex = 0;
            var vertices = new Vector3[GetVerticesLen()];
            // The ring is centred on y=0 before the pivot offset, spanning -height/2 to +height/2.
            ApplyRingVertices(ref vertices, ref curIndex, -_height * 0.5f);
            ApplyRingVertices(ref vertices, ref curIndex, _height * 0.5f);
            // The outer wall is written before the inner one, which ApplySideTriangles relies on
            // when it picks the winding for each wall.
            ApplySideVertices(ref vertices, ref curIndex, _outerRadius);
            ApplySideVertices(ref vertices, ref curIndex, _innerRadius);
            return vertices;
        }

        /// <summary>
        /// Normal blocks are written in the same order and sizes as the vertex blocks, so
        /// normals[k] belongs to vertices[k].
        /// </summary>
        protected override Vector3[] GetNormals()
        {
            var curIndex = 0;
            var normals = new Vector3[GetNormalsLen()];
            ApplyRingNormals(ref normals, ref curIndex);
            ApplySideNormals(ref normals, ref curIndex);
            return normals;
        }

        /// <summary>
        /// Ring triangles index from vertex 0, and wall triangles index from the first wall vertex.
        /// </summary>
        protected override int[] GetTriangles()
        {
            var curIndex = 0;
            var triangles = new int[GetTrianglesLen()];
            var startIndex = 0;
            ApplyRingTriangles(ref triangles, ref curIndex, startIndex);
            // Skips the two ring blocks of (N+1)*2 vertices each. With N=4 that is 20 vertices, or
            // 40 when the back copies are present.
            startIndex += (_circularSideCount + 1) * 2 * 2;
            if (_isDoubleSide)
                startIndex += (_circularSideCount + 1) * 2 * 2;
            ApplySideTriangles(ref triangles, ref curIndex, startIndex);
            return triangles;
        }

        /// <summary>
        /// UV blocks follow the same order and sizes as the vertex blocks.
        /// </summary>
        protected override Vector2[] GetUVs()
        {
            var curIndex = 0;
            var uvs = new Vector2[GetUvsLen()];
            ApplyRingUVs(ref uvs, ref curIndex);
            ApplySideUVs(ref uvs, ref curIndex);
            return uvs;
        }

        /// <summary>
        /// Four surfaces of (N+1)*2 vertices each, doubled for back copies. With N=4 that is 40, or
        /// 80 when double-sided.
        /// </summary>
        private int GetVerticesLen()
        {
            var verticesLen = (_circularSideCount + 1) * 2 * 2 + (_circularSideCount + 1) * 2 * 2;
            if (_isDoubleSide)
                verticesLen *= 2;
            return verticesLen;
        }

        /// <summary>
        /// Each angle step writes an inner vertex followed by an outer one. Because i runs to N
        /// inclusive, the last pair sits at 2π and repeats the position of the first, giving a seam
        /// pair so UVs can reach the end of their range.
        /// </summary>
        private void ApplyRingVertices(ref Vector3[] vertices, ref int curIndex, float y)
        {
            for (var i = 0; i <= _circularSideCount; i++)
            {
                var rad = i * 1f / _circularSideCount * Mathf.PI * 2;
                var (cosX, sinY) = (Mathf.Cos(rad), Mathf.Sin(rad));
                vertices[curIndex++] = new Vector3(cosX * _innerRadius, y, sinY * _innerRadius) - _vertexOffset;
                vertices[curIndex++] = new Vector3(cosX * _outerRadius, y, sinY * _outerRadius) - _vertexOffset;
            }

            if (_isDoubleSide)
            {
                for (var i = 0; i <= _circularSideCount; i++)
                {
                    // The copy visits the angles from 2π down to 0. Reusing the same triangle
                    // index pattern on this reversed order therefore produces the opposite
                    // winding, which gives the back face.
                    var rad = (_circularSideCount - i) * 1f / _circularSideCount * Mathf.PI * 2;
                    var (cosX, sinY) = (Mathf.Cos(rad), Mathf.Sin(rad));
                    vertices[curIndex++] = new Vector3(cosX * _innerRadius, y, sinY * _innerRadius) - _vertexOffset;
                    vertices[curIndex++] = new Vector3(cosX * _outerRadius, y, sinY * _outerRadius) - _vertexOffset;
                }
            }
        }

        /// <summary>
        /// Each angle step writes a bottom vertex followed by a top vertex at the given radius. The
        /// back copy again reverses the angle order.
        /// </summary>
        private void ApplySideVertices(ref Vector3[] vertices, ref int curIndex, float radius)
        {
            for (var i = 0; i <= _circularSideCount; i++)
            {
                var rad = i * 1f / _circularSideCount * Mathf.PI * 2;
                var (cosX, sinY) = (Mathf.Cos(rad) * radius, Mathf.Sin(rad) * radius);
                vertices[curIndex++] = new Vector3(cosX, -_height * 0.5f, sinY) - _vertexOffset;
                vertices[curIndex++] = new Vector3(cosX, _height * 0.5f, sinY) - _vertexOffset;
            }

            if (_isDoubleSide)
            {
                for (var i = 0; i <= _circularSideCount; i++)
                {
                    var rad = (_circularSideCount - i) * 1f / _circularSideCount * Mathf.PI * 2;
                    var (cosX, sinY) = (Mathf.Cos(rad) * radius, Mathf.Sin(rad) * radius);
                    vertices[curIndex++] = new Vector3(cosX, -_height * 0.5f, sinY) - _vertexOffset;
                    vertices[curIndex++] = new Vector3(cosX, _height * 0.5f, sinY) - _vertexOffset;
                }
            }
        }

        /// <summary>
        /// Same count as GetVerticesLen, one normal per vertex.
        /// </summary>
        private int GetNormalsLen()
        {
            var normalsLen = (_circularSideCount + 1) * 2 * 2 + (_circularSideCount + 1) * 2 * 2;
            if (_isDoubleSide)
                normalsLen *= 2;
            return normalsLen;
        }

        /// <summary>
        /// Four runs match the ring vertex blocks: bottom faces down, its back copy up, top faces
        /// up, its back copy down. The back-copy runs are written only when _isDoubleSide is set.
        /// </summary>
        private void ApplyRingNormals(ref Vector3[] normals, ref int curIndex)
        {
            for (var i = 0; i < (_circularSideCount + 1) * 2; i++)
            {
                normals[curIndex++] = Vector3.down;
            }

            if (_isDoubleSide)
            {
                for (var i = 0; i < (_circularSideCount + 1) * 2; i++)
                {
                    normals[curIndex++] = Vector3.up;
                }
            }

            for (var i = 0; i < (_circularSideCount + 1) * 2; i++)
            {
                normals[curIndex++] = Vector3.up;
            }

            if (_isDoubleSide)
            {
                for (var i = 0; i < (_circularSideCount + 1) * 2; i++)
                {
                    normals[curIndex++] = Vector3.down;
                }
            }
        }

        /// <summary>
        /// Wall normals are unit radial vectors (cos, 0, sin) at each vertex's angle. The outer
        /// wall points outward and its back copy inward; the inner wall points inward and its back
        /// copy outward. Back copies use the reversed angle order so each normal lines up with its
        /// vertex.
        /// </summary>
        private void ApplySideNormals(ref Vector3[] normals, ref int curIndex)
        {
            for (var i = 0; i <= _circularSideCount; i++)
            {
                var rad = i * 1f / _circularSideCount * Mathf.PI * 2;
                var (cosX, sinY) = (Mathf.Cos(rad), Mathf.Sin(rad));
                normals[curIndex++] = new Vector3(cosX, 0f, sinY);
                normals[curIndex++] = new Vector3(cosX, 0f, sinY);
            }

            if (_isDoubleSide)
            {
                for (var i = 0; i <= _circularSideCount; i++)
                {
                    var rad = (_circularSideCount - i) * 1f / _circularSideCount * Mathf.PI * 2;
                    var (cosX, sinY) = (Mathf.Cos(rad), Mathf.Sin(rad));
                    normals[curIndex++] = -new Vector3(cosX, 0f, sinY);
                    normals[curIndex++] = -new Vector3(cosX, 0f, sinY);
                }
            }

            for (var i = 0; i <= _circularSideCount; i++)
            {
                var rad = i * 1f / _circularSideCount * Mathf.PI * 2;
                var (cosX, sinY) = (Mathf.Cos(rad), Mathf.Sin(rad));
                normals[curIndex++] = -new Vector3(cosX, 0f, sinY);
                normals[curIndex++] = -new Vector3(cosX, 0f, sinY);
            }

            if (_isDoubleSide)
            {
                for (var i = 0; i <= _circularSideCount; i++)
                {
                    var rad = (_circularSideCount - i) * 1f / _circularSideCount * Mathf.PI * 2;
                    var (cosX, sinY) = (Mathf.Cos(rad), Mathf.Sin(rad));
                    normals[curIndex++] = new Vector3(cosX, 0f, sinY);
                    normals[curIndex++] = new Vector3(cosX, 0f, sinY);
                }
            }
        }

        /// <summary>
        /// Each of the N segments on a surface is a quad made of two triangles, so 6 indices. Four
        /// surfaces give 24N indices, doubled for back copies. With N=4 that is 96, or 192.
        /// </summary>
        private int GetTrianglesLen()
        {
            var trianglesLen = (_circularSideCount * 3) * 2 * 2 + (_circularSideCount * 3) * 2 * 2;
            if (_isDoubleSide)
                trianglesLen *= 2;
            return trianglesLen;
        }

        /// <summary>
        /// Within a block, s is the inner vertex at one step, s+1 the outer one, and s+2, s+3 the
        /// pair at the next step. After N quads, startIndex points at the block's last pair, so
        /// adding 2 moves to the next block. With N=4 the first loop ends at 8, and +2 gives 10 =
        /// (4+1)*2.
        /// </summary>
        private void ApplyRingTriangles(ref int[] triangles, ref int curIndex, int startIndex)
        {
            for (var i = 0; i < _circularSideCount; i++)
            {
                triangles[curIndex++] = startIndex;
                triangles[curIndex++] = startIndex + 1;
                triangles[curIndex++] = startIndex + 3;
                triangles[curIndex++] = startIndex + 3;
                triangles[curIndex++] = startIndex + 2;
                triangles[curIndex++] = startIndex;
                startIndex += 2;
            }

            if (_isDoubleSide)
            {
                startIndex += 2;
                for (var i = 0; i < _circularSideCount; i++)
                {
                    triangles[curIndex++] = startIndex;
                    triangles[curIndex++] = startIndex + 1;
                    triangles[curIndex++] = startIndex + 3;
                    triangles[curIndex++] = startIndex + 3;
                    triangles[curIndex++] = startIndex + 2;
                    triangles[curIndex++] = startIndex;
                    startIndex += 2;
                }
            }

            // The top ring has the same vertex layout as the bottom ring, so swapping the index
            // order flips its winding and makes it face the opposite way.
            startIndex += 2;
            for (var i = 0; i < _circularSideCount; i++)
            {
                triangles[curIndex++] = startIndex;
                triangles[curIndex++] = startIndex + 3;
                triangles[curIndex++] = startIndex + 1;
                triangles[curIndex++] = startIndex + 3;
                triangles[curIndex++] = startIndex;
                triangles[curIndex++] = startIndex + 2;
                startIndex += 2;
            }

            if (_isDoubleSide)
            {
                startIndex += 2;
                for (var i = 0; i < _circularSideCount; i++)
                {
                    triangles[curIndex++] = startIndex;
                    triangles[curIndex++] = startIndex + 3;
                    triangles[curIndex++] = startIndex + 1;
                    triangles[curIndex++] = startIndex + 3;
                    triangles[curIndex++] = startIndex;
                    triangles[curIndex++] = startIndex + 2;
                    startIndex += 2;
                }
            }
        }

        /// <summary>
        /// Same quad layout as the rings, with s as the bottom vertex and s+1 the top vertex at one
        /// step. The block-skipping rule is also the same: +2 after each loop.
        /// </summary>
        private void ApplySideTriangles(ref int[] triangles, ref int curIndex, int startIndex)
        {
            for (var i = 0; i < _circularSideCount; i++)
            {
                triangles[curIndex++] = startIndex;
                triangles[curIndex++] = startIndex + 1;
                triangles[curIndex++] = startIndex + 3;
                triangles[curIndex++] = startIndex + 3;
                triangles[curIndex++] = startIndex + 2;
                triangles[curIndex++] = startIndex;
                startIndex += 2;
            }

            if (_isDoubleSide)
            {
                startIndex += 2;
                for (var i = 0; i < _circularSideCount; i++)
                {
                    triangles[curIndex++] = startIndex;
                    triangles[curIndex++] = startIndex + 1;
                    triangles[curIndex++] = startIndex + 3;
                    triangles[curIndex++] = startIndex + 3;
                    triangles[curIndex++] = startIndex + 2;
                    triangles[curIndex++] = startIndex;
                    startIndex += 2;
                }
            }

            // The inner wall uses the swapped order, so it faces the opposite way to the outer
            // wall, which has the same layout.
            startIndex += 2;
            for (var i = 0; i < _circularSideCount; i++)
            {
                triangles[curIndex++] = startIndex;
                triangles[curIndex++] = startIndex + 3;
                triangles[curIndex++] = startIndex + 1;
                triangles[curIndex++] = startIndex + 3;
                triangles[curIndex++] = startIndex;
                triangles[curIndex++] = startIndex + 2;
                startIndex += 2;
            }

            if (_isDoubleSide)
            {
                startIndex += 2;
                for (var i = 0; i < _circularSideCount; i++)
                {
                    triangles[curIndex++] = startIndex;
                    triangles[curIndex++] = startIndex + 3;
                    triangles[curIndex++] = startIndex + 1;
                    triangles[curIndex++] = startIndex + 3;
                    triangles[curIndex++] = startIndex;
                    triangles[curIndex++] = startIndex + 2;
                    startIndex += 2;
                }
            }
        }

        /// <summary>
        /// Same count as GetVerticesLen, one UV per vertex.
        /// </summary>
        private int GetUvsLen()
        {
            var uvsLen = (_circularSideCount + 1) * 2 * 2 + (_circularSideCount + 1) * 2 * 2;
            if (_isDoubleSide)
                uvsLen *= 2;
            return uvsLen;
        }
        
        /// <summary>
        /// u follows the angle step, i/N, and v is 0 for the inner vertex and 1 for the outer one.
        /// The back copy runs i downwards, so each vertex gets the same u as the front vertex at
        /// the same angle.
        /// </summary>
        private void ApplyRingUVs(ref Vector2[] uvs, ref int curIndex)
        {
            var interval = 1f / _circularSideCount;
            for (var i = 0; i <= _circularSideCount; i++)
            {
                uvs[curIndex++] = new Vector2(i * interval, 0f);
                uvs[curIndex++] = new Vector2(i * interval, 1f);
            }
            if (_isDoubleSide)
            {
                for (var i = _circularSideCount; i >= 0; i--)
                {
                    uvs[curIndex++] = new Vector2(i * interval, 0f);
                    uvs[curIndex++] = new Vector2(i * interval, 1f);
                }
            }
            // On the top ring, u runs the other way and is shifted back by one step. With N=4, u
            // goes 0.75, 0.5, 0.25, 0, -0.25. The back copy again pairs each angle with the same
            // u.
            for (var i = 0; i <= _circularSideCount; i++)
            {
                uvs[curIndex++] = new Vector2((_circularSideCount - i - 1) * interval, 0f);
                uvs[curIndex++] = new Vector2((_circularSideCount - i - 1) * interval, 1f);
            }
            if (_isDoubleSide)
            {
                for (var i = _circularSideCount; i >= 0; i--)
                {
                    uvs[curIndex++] = new Vector2((_circularSideCount - i - 1) * interval, 0f);
                    uvs[curIndex++] = new Vector2((_circularSideCount - i - 1) * interval, 1f);
                }
            }
        }

        /// <summary>
        /// Uses the same scheme as the rings, with v as 0 at the bottom and 1 at the top. The outer
        /// wall takes the bottom-ring u values and the inner wall the top-ring values. Division by
        /// _circularSideCount sets the step size, so N also fixes the u spacing.
        /// </summary>
        private void ApplySideUVs(ref Vector2[] uvs, ref int curIndex)
        {
            var interval = 1f / _circularSideCount;
            for (var i = 0; i <= _circularSideCount; i++)
            {
                uvs[curIndex++] = new Vector2(i * interval, 0f);
                uvs[curIndex++] = new Vector2(i * interval, 1f);
            }
            if (_isDoubleSide)
            {
                for (var i = _circularSideCount; i >= 0; i--)
                {
                    uvs[curIndex++] = new Vector2(i * interval, 0f);
                    uvs[curIndex++] = new Vector2(i * interval, 1f);
                }
            }
            for (var i = 0; i <= _circularSideCount; i++)
            {
                uvs[curIndex++] = new Vector2((_circularSideCount - i - 1) * interval, 0f);
                uvs[curIndex++] = new Vector2((_circularSideCount - i - 1) * interval, 1f);
            }
            if (_isDoubleSide)
            {
                for (var i = _circularSideCount; i >= 0; i--)
                {
                    uvs[curIndex++] = new Vector2((_circularSideCount - i - 1) * interval, 0f);
                    uvs[curIndex++] = new Vector2((_circularSideCount - i - 1) * interval, 1f);
                }
            }
        }
    }
}
