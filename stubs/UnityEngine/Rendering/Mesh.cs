// Stand-in for UnityEngine.Mesh: vertex arrays and index submeshes kept as set, with bounds
// recalculated from the vertices as Unity does; nothing is uploaded or drawn.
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

        public Vector2[] uv { get; set; } = Array.Empty<Vector2>();

        public Color[] colors { get; set; } = Array.Empty<Color>();

        public Bounds bounds { get; set; }

        public IndexFormat indexFormat { get; set; } = IndexFormat.UInt16;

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

        /// <summary>
        /// Past the last submesh this stub adds empty triangle submeshes, where Unity reports an
        /// error unless subMeshCount was raised first.
        /// </summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds = true)
        {
            while (_subMeshes.Count <= submesh)
            {
                _subMeshes.Add((Array.Empty<int>(), MeshTopology.Triangles));
            }
            _subMeshes[submesh] = ((int[])(indices ?? Array.Empty<int>()).Clone(), topology);
            if (calculateBounds)
            {
                RecalculateBounds();
            }
        }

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

        /// <summary>
        /// Does nothing, so the vertex data stays readable even when markNoLongerReadable is true,
        /// unlike Unity, which frees it.
        /// </summary>
        public void UploadMeshData(bool markNoLongerReadable)
        {
        }
    }
}
