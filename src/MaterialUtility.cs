/*
 * Builds a new material on Unity's built-in colored shader, set for alpha blending with no face
 * culling and no depth writes.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace SolraDor
{
    public static class MaterialUtility
    {
        private const string SHADER_NAME = "Hidden/Internal-Colored";

        private static readonly int SrcBlend = Shader.PropertyToID("_SrcBlend");
        private static readonly int DstBlend = Shader.PropertyToID("_DstBlend");
        private static readonly int Cull = Shader.PropertyToID("_Cull");
        private static readonly int ZWrite = Shader.PropertyToID("_ZWrite");

        private static Shader _shader;

        public static Material GenerateColorMaterial()
        {
            // The shader is looked up once and reused by later calls.
            if (_shader == null)
            {
                _shader = Shader.Find(SHADER_NAME);
            }

            var material = new Material(_shader);

            // Each call returns a new hidden, unsaved material that the caller owns and must
            // destroy.
            material.hideFlags = HideFlags.HideAndDontSave;
            // Queue 2700, drawn before the transparent queue.
            material.renderQueue = (int) RenderQueue.Transparent - 300;
            material.SetInt(SrcBlend, (int) BlendMode.SrcAlpha);
            material.SetInt(DstBlend, (int) BlendMode.OneMinusSrcAlpha);
            material.SetInt(Cull, (int) CullMode.Off);
            material.SetInt(ZWrite, 0);

            return material;
        }
    }
}
