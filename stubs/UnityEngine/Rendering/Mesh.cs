// Stand-in for UnityEngine.Mesh: vertex arrays and index submeshes kept as set, with bounds and
// normals recalculated from them as Unity does; nothing is uploaded or drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        LineStrip = 4,
        Points = 5
    }

    public sealed class Mesh : Object
    {
        private readonly List<(int[] indices, MeshTopology topology)> _subMeshes = new List<(int[], MeshTopology)>();
        private Vector3[] _vertices = Array.Empty<Vector3>();

        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set => _vertices = (Vector3[])(value ?? Array.Empty<Vector3>()).Clone();
        }

        public Vector3[] normals { get; set; } = Array.Empty<Vector3>();

        public Vector4[] tangents { get; set; } = Array.Empty<Vector4>();

        public Vector2[] uv { get; set; } = Array.Empty<Vector2>();

        public Vector2[] uv2 { get; set; } = Array.Empty<Vector2>();

        public Color[] colors { get; set; } = Array.Empty<Color>();

        public Color32[] colors32
        {
            get => Array.ConvertAll(colors, c => (Color32)c);
            set => colors = Array.ConvertAll(value ?? Array.Empty<Color32>(), c => (Color)c);
        }

        public int vertexCount => _vertices.Length;

        public Bounds bounds { get; set; }

        public IndexFormat indexFormat { get; set; } = IndexFormat.UInt16;

        public bool isReadable { get; private set; } = true;

        public int subMeshCount
        {
            get => _subMeshes.Count;
            set
            {
                while (_subMeshes.Count > value)
                {
                    _subMeshes.RemoveAt(_subMeshes.Count - 1);
                }
                while (_subMeshes.Count < value)
                {
                    _subMeshes.Add((Array.Empty<int>(), MeshTopology.Triangles));
                }
            }
        }

        /// <summary>The triangles of every triangle submesh; setting makes them the only submesh.</summary>
        public int[] triangles
        {
            get
            {
                var all = new List<int>();
                foreach (var subMesh in _subMeshes)
                {
                    if (subMesh.topology == MeshTopology.Triangles)
                    {
                        all.AddRange(subMesh.indices);
                    }
                }
                return all.ToArray();
            }
            set
            {
                _subMeshes.Clear();
                SetIndices(value, MeshTopology.Triangles, 0);
            }
        }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices.ToArray();

        public void SetVertices(Vector3[] inVertices) => vertices = inVertices;

        public void SetNormals(List<Vector3> inNormals) => normals = inNormals.ToArray();

        public void SetColors(List<Color> inColors) => colors = inColors.ToArray();

        public void SetColors(List<Color32> inColors) => colors32 = inColors.ToArray();

        public void SetUVs(int channel, List<Vector2> uvs)
        {
            if (channel == 0)
            {
                uv = uvs.ToArray();
            }
            else if (channel == 1)
            {
                uv2 = uvs.ToArray();
            }
        }

        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds = true) =>
            SetIndices(triangles, MeshTopology.Triangles, submesh, calculateBounds);

        public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds = true) =>
            SetIndices(triangles.ToArray(), MeshTopology.Triangles, submesh, calculateBounds);

        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds = true)
        {
            if (subMeshCount <= submesh)
            {
                subMeshCount = submesh + 1;
            }
            _subMeshes[submesh] = ((int[])(indices ?? Array.Empty<int>()).Clone(), topology);
            if (calculateBounds)
            {
                RecalculateBounds();
            }
        }

        public void SetIndices(List<int> indices, MeshTopology topology, int submesh, bool calculateBounds = true) =>
            SetIndices(indices.ToArray(), topology, submesh, calculateBounds);

        public int[] GetIndices(int submesh) => (int[])_subMeshes[submesh].indices.Clone();

        public int[] GetTriangles(int submesh) =>
            _subMeshes[submesh].topology == MeshTopology.Triangles ? GetIndices(submesh) : Array.Empty<int>();

        public MeshTopology GetTopology(int submesh) => _subMeshes[submesh].topology;

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                bounds = new Bounds(Vector3.zero, Vector3.zero);
                return;
            }
            Vector3 min = _vertices[0], max = _vertices[0];
            foreach (var v in _vertices)
            {
                min = Vector3.Min(min, v);
                max = Vector3.Max(max, v);
            }
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        /// <summary>Each vertex gets the normalized sum of the (area-weighted) normals of its triangles.</summary>
        public void RecalculateNormals()
        {
            var sums = new Vector3[_vertices.Length];
            foreach (var subMesh in _subMeshes)
            {
                if (subMesh.topology != MeshTopology.Triangles)
                {
                    continue;
                }
                var t = subMesh.indices;
                for (int i = 0; i + 2 < t.Length; i += 3)
                {
                    var n = Vector3.Cross(_vertices[t[i + 1]] - _vertices[t[i]], _vertices[t[i + 2]] - _vertices[t[i]]);
                    sums[t[i]] += n;
                    sums[t[i + 1]] += n;
                    sums[t[i + 2]] += n;
                }
            }
            for (int i = 0; i < sums.Length; i++)
            {
                sums[i] = sums[i].normalized;
            }
            normals = sums;
        }

        public void RecalculateTangents()
        {
        }

        public void MarkDynamic()
        {
        }

        public void Optimize()
        {
        }

        public void UploadMeshData(bool markNoLongerReadable)
        {
            isReadable = !markNoLongerReadable;
        }

        public void Clear(bool keepVertexLayout = true)
        {
            _vertices = Array.Empty<Vector3>();
            normals = Array.Empty<Vector3>();
            tangents = Array.Empty<Vector4>();
            uv = Array.Empty<Vector2>();
            uv2 = Array.Empty<Vector2>();
            colors = Array.Empty<Color>();
            _subMeshes.Clear();
            bounds = default;
        }
    }
}
