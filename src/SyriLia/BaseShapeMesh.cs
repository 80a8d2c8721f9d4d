/*
 * Base of the generated shape meshes. A subclass stores its dimensions, sets _vertexOffset from
 * GetVertexOffset in its constructor, and either overrides the four Get* array builders (as
 * CircleRingShapeMesh does) or describes its faces in AddSurfaces as parametric surfaces. The Mesh
 * is built on first access of ShapeMesh, after the subclass constructor has run, and reused after
 * that. Every vertex has _vertexOffset subtracted, so the pivot point sits at the mesh origin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SyriLia
{
    /// <summary>
    /// 网格基类
    /// </summary>
    public abstract class BaseShapeMesh
    {
        /// <summary>
        /// Vertex, normal, UV and index lists filled by AddSurface.
        /// </summary>
        protected sealed class MeshData
        {
            public readonly List<Vector3> Vertices = new List<Vector3>();
            public readonly List<Vector3> Normals = new List<Vector3>();
            public readonly List<Vector2> UVs = new List<Vector2>();
            public readonly List<int> Triangles = new List<int>();
        }

        private readonly string _name;
        protected readonly MeshPivot _meshPivot;
        protected readonly bool _isDoubleSide;
        protected Vector3 _vertexOffset;
        private MeshData _meshData;
        private Mesh _shapeMesh;

        protected BaseShapeMesh(string name, ShapeMeshType shapeMeshType, MeshPivot meshPivot, bool isDoubleSide)
        {
            _name = name;
            _meshPivot = meshPivot;
            _isDoubleSide = isDoubleSide;
        }

        public MeshPivot MeshPivot => _meshPivot;
        public Vector3 VertexOffset => _vertexOffset;

        public Mesh ShapeMesh
        {
            get
            {
                if (_shapeMesh == null)
                {
                    var vertices = GetVertices();
                    _shapeMesh = new Mesh { name = _name };
                    if (vertices.Length > 65535)
                        _shapeMesh.indexFormat = UnityEngine.Rendering.IndexFormat.UInt32;
                    _shapeMesh.vertices = vertices;
                    _shapeMesh.normals = GetNormals();
                    _shapeMesh.uv = GetUVs();
                    _shapeMesh.triangles = GetTriangles();
                    _shapeMesh.RecalculateBounds();
                }

                return _shapeMesh;
            }
        }

        /// <summary>
        /// The point of the unshifted shape that the pivot names; it is subtracted from every vertex.
        /// </summary>
        protected abstract Vector3 GetVertexOffset();

        protected virtual Vector3[] GetVertices() => GetMeshData().Vertices.ToArray();

        protected virtual Vector3[] GetNormals() => GetMeshData().Normals.ToArray();

        protected virtual int[] GetTriangles() => GetMeshData().Triangles.ToArray();

        protected virtual Vector2[] GetUVs() => GetMeshData().UVs.ToArray();

        /// <summary>
        /// Describes the faces through AddSurface; used by the default Get* builders.
        /// </summary>
        protected virtual void AddSurfaces(MeshData meshData)
        {
        }

        /// <summary>
        /// Adds a grid of (cols+1)*(rows+1) vertices at position(u, v) with normal(u, v), u and v
        /// running 0..1 and also used as the UV, and two triangles per cell wound to face the
        /// normal. When _isDoubleSide is set, a copy with flipped normals and winding follows.
        /// </summary>
        protected void AddSurface(MeshData meshData, int cols, int rows, Func<float, float, Vector3> position, Func<float, float, Vector3> normal)
        {
            AddGrid(meshData, cols, rows, position, normal, false);
            if (_isDoubleSide)
                AddGrid(meshData, cols, rows, position, normal, true);
        }

        private void AddGrid(MeshData meshData, int cols, int rows, Func<float, float, Vector3> position, Func<float, float, Vector3> normal, bool isBack)
        {
            var start = meshData.Vertices.Count;
            for (var j = 0; j <= rows; j++)
            {
                for (var i = 0; i <= cols; i++)
                {
                    float u = i * 1f / cols, v = j * 1f / rows;
                    var n = normal(u, v);
                    meshData.Vertices.Add(position(u, v) - _vertexOffset);
                    meshData.Normals.Add(isBack ? -n : n);
                    meshData.UVs.Add(new Vector2(u, v));
                }
            }

            for (var j = 0; j < rows; j++)
            {
                for (var i = 0; i < cols; i++)
                {
                    var a = start + j * (cols + 1) + i;
                    int b = a + 1, c = a + cols + 2, d = a + cols + 1;
                    var vertices = meshData.Vertices;
                    // The area vector of the cell a-b-c-d is half of (c-a)x(d-b). Unity treats a
                    // triangle as front-facing where Cross(p1-p0, p2-p0) points, so the cell keeps
                    // this order when that vector agrees with the wanted normal and is reversed
                    // otherwise.
                    var area = Vector3.Cross(vertices[c] - vertices[a], vertices[d] - vertices[b]);
                    var wanted = meshData.Normals[a] + meshData.Normals[b] + meshData.Normals[c] + meshData.Normals[d];
                    if (Vector3.Dot(area, wanted) >= 0f)
                        meshData.Triangles.AddRange(new[] { a, b, c, a, c, d });
                    else
                        meshData.Triangles.AddRange(new[] { a, c, b, a, d, c });
                }
            }
        }

        private MeshData GetMeshData()
        {
            if (_meshData == null)
            {
                _meshData = new MeshData();
                AddSurfaces(_meshData);
            }

            return _meshData;
        }

        /// <summary>
        /// Adds an upright solid of revolution from y = -height/2 (bottomRadius) to +height/2
        /// (topRadius) with sideCount segments around: the side wall, then a cap at each end whose
        /// radius is above zero. The side normals lean by the slope, so a cone's wall faces out and
        /// up.
        /// </summary>
        protected void AddRevolution(MeshData meshData, int sideCount, float height, float bottomRadius, float topRadius)
        {
            var halfHeight = height * 0.5f;
            Vector3 Ring(float u, float radius, float y) => new Vector3(Mathf.Cos(u * Mathf.PI * 2) * radius, y, Mathf.Sin(u * Mathf.PI * 2) * radius);
            AddSurface(meshData, sideCount, 1,
                (u, v) => Ring(u, Mathf.Lerp(bottomRadius, topRadius, v), Mathf.Lerp(-halfHeight, halfHeight, v)),
                (u, v) => Ring(u, height, bottomRadius - topRadius).normalized);
            if (bottomRadius > 0f)
                AddSurface(meshData, sideCount, 1, (u, v) => Ring(u, v * bottomRadius, -halfHeight), (u, v) => Vector3.down);
            if (topRadius > 0f)
                AddSurface(meshData, sideCount, 1, (u, v) => Ring(u, v * topRadius, halfHeight), (u, v) => Vector3.up);
        }

        /// <summary>
        /// Offset shared by the box-like pivots: half sizes along each axis, Front towards +z.
        /// </summary>
        protected Vector3 GetBoundsOffset(float halfX, float halfY, float halfZ)
        {
            return _meshPivot switch
            {
                MeshPivot.Center => Vector3.zero,
                MeshPivot.Top => new Vector3(0f, halfY, 0f),
                MeshPivot.Bottom => new Vector3(0f, -halfY, 0f),
                MeshPivot.Left => new Vector3(-halfX, 0f, 0f),
                MeshPivot.Right => new Vector3(halfX, 0f, 0f),
                MeshPivot.Front => new Vector3(0f, 0f, halfZ),
                MeshPivot.Back => new Vector3(0f, 0f, -halfZ),
                _ => throw new ArgumentOutOfRangeException(),
            };
        }
    }
}
