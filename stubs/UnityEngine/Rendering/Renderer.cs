// Stand-in for UnityEngine's renderers and drawing state: Renderer (materials with Unity's
// per-renderer instance on first .material access, world bounds), MeshRenderer, MeshFilter,
// LineRenderer (positions, colours, widths, Simplify), TextMesh, Light, Graphics and RenderSettings.
// Values are kept; nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;

        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;

        public bool receiveShadows { get; set; } = true;

        public LightProbeUsage lightProbeUsage { get; set; } = LightProbeUsage.BlendProbes;

        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;

        public bool allowOcclusionWhenDynamic { get; set; } = true;

        public Material sharedMaterial { get; set; }

        /// <summary>This renderer's own copy of the shared material, made on first access (a blank one if none).</summary>
        public Material material
        {
            get => sharedMaterial = Instance(sharedMaterial);
            set => sharedMaterial = value;
        }

        /// <summary>World-space box around what is drawn: the mesh's bounds for a mesh renderer.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        private Material Instance(Material shared)
        {
            if (shared != null && shared.Owner == this)
            {
                return shared;
            }
            var instance = shared != null
                ? new Material(shared) { name = shared.name + " (Instance)" }
                : new Material(Shader.Find("Standard"));
            instance.Owner = this;
            return instance;
        }
    }

    public class MeshRenderer : Renderer
    {
        public override Bounds bounds
        {
            get
            {
                var filter = GetComponent<MeshFilter>();
                var mesh = filter != null ? filter.sharedMesh : null;
                return mesh == null ? base.bounds : Geometry.TransformBounds(mesh.bounds, transform.localToWorldMatrix);
            }
        }
    }

    public sealed class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class LineRenderer : Renderer
    {
        private Vector3[] _positions = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public int positionCount
        {
            get => _positions.Length;
            set => Array.Resize(ref _positions, value);
        }

        public Color startColor { get; set; } = Color.white;

        public Color endColor { get; set; } = Color.white;

        public float startWidth { get; set; } = 1f;

        public float endWidth { get; set; } = 1f;

        public bool generateLightingData { get; set; }

        public void SetPositions(Vector3[] positions) => Array.Copy(positions, _positions, Math.Min(positions.Length, _positions.Length));

        /// <summary>Drops points closer than <paramref name="tolerance"/> to the simplified line (Ramer-Douglas-Peucker).</summary>
        public void Simplify(float tolerance)
        {
            if (_positions.Length < 3)
            {
                return;
            }
            var keep = new bool[_positions.Length];
            keep[0] = keep[_positions.Length - 1] = true;
            var spans = new Stack<(int from, int to)>();
            spans.Push((0, _positions.Length - 1));
            while (spans.Count > 0)
            {
                var (from, to) = spans.Pop();
                Vector3 a = _positions[from], ab = _positions[to] - a;
                int farthest = -1;
                float max = tolerance;
                for (int i = from + 1; i < to; i++)
                {
                    var ap = _positions[i] - a;
                    float d = ab.sqrMagnitude < 1e-12f ? ap.magnitude : Vector3.Cross(ab, ap).magnitude / ab.magnitude;
                    if (d > max)
                    {
                        max = d;
                        farthest = i;
                    }
                }
                if (farthest >= 0)
                {
                    keep[farthest] = true;
                    spans.Push((from, farthest));
                    spans.Push((farthest, to));
                }
            }
            var kept = new List<Vector3>();
            for (int i = 0; i < _positions.Length; i++)
            {
                if (keep[i])
                {
                    kept.Add(_positions[i]);
                }
            }
            _positions = kept.ToArray();
        }
    }

    public sealed class TextMesh : Component
    {
        public string text { get; set; } = string.Empty;
    }

    public sealed class Light : Behaviour
    {
        public Color color { get; set; } = Color.white;

        public float intensity { get; set; } = 1f;
    }

    public static class Graphics
    {
        /// <summary>
        /// Draws nothing here, where Unity draws the mesh at once with the active material pass.
        /// </summary>
        public static void DrawMeshNow(Mesh mesh, Matrix4x4 matrix)
        {
        }
    }

    public static class RenderSettings
    {
        public static Material skybox { get; set; }
    }
}
