// Stand-in for UnityEngine.Material and Shader: a material is a bag of shader property values keyed
// by Shader.PropertyToID, returned as they were set (defaults when never set). Every shader is taken
// to have every property, so HasProperty is true; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, int> Ids = new Dictionary<string, int>();
        private static readonly Dictionary<string, Shader> Found = new Dictionary<string, Shader>();

        public static int PropertyToID(string name)
        {
            lock (Ids)
            {
                if (!Ids.TryGetValue(name, out int id))
                {
                    id = Ids.Count + 1;
                    Ids[name] = id;
                }
                return id;
            }
        }

        /// <summary>
        /// Any name yields a shader here; it is made on first request and then kept. Unity returns
        /// null for a name it cannot find.
        /// </summary>
        public static Shader Find(string name)
        {
            if (!Found.TryGetValue(name, out var shader))
            {
                shader = new Shader { name = name };
                Found[name] = shader;
            }
            return shader;
        }
    }

    public sealed class Material : Object
    {
        private static readonly int ColorId = Shader.PropertyToID("_Color");
        private static readonly int MainTexId = Shader.PropertyToID("_MainTex");

        private Dictionary<int, object> _values = new Dictionary<int, object>();
        // Texture scale (x, y) and offset (z, w) per texture property.
        private Dictionary<int, Vector4> _textureST = new Dictionary<int, Vector4>();
        private int _renderQueue = -1;

        /// <summary>The renderer whose .material made this instance.</summary>
        internal Renderer Owner;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        public Material(Material source)
        {
            name = source.name;
            CopyPropertiesFromMaterial(source);
        }

        public Shader shader { get; set; }

        /// <summary>-1 stands for the shader's queue, reported as Geometry (2000).</summary>
        public int renderQueue
        {
            get => _renderQueue < 0 ? 2000 : _renderQueue;
            set => _renderQueue = value;
        }

        public Color color
        {
            get => GetColor(ColorId);
            set => SetColor(ColorId, value);
        }

        public Vector2 mainTextureOffset
        {
            get => GetTextureOffset(MainTexId);
            set => SetTextureOffset(MainTexId, value);
        }

        public Vector2 mainTextureScale
        {
            get => GetTextureScale(MainTexId);
            set => SetTextureScale(MainTexId, value);
        }

        public bool HasProperty(string name) => true;

        public bool HasProperty(int nameID) => true;

        /// <summary>
        /// Here this always returns true and sets nothing up. Unity activates the pass for the
        /// low-level draws that follow, and returns false when nothing should be drawn.
        /// </summary>
        public bool SetPass(int pass) => true;

        public void CopyPropertiesFromMaterial(Material mat)
        {
            shader = mat.shader;
            _values = new Dictionary<int, object>(mat._values);
            _textureST = new Dictionary<int, Vector4>(mat._textureST);
            _renderQueue = mat._renderQueue;
        }

        public void SetColor(string name, Color value) => Set(Shader.PropertyToID(name), value);
        public void SetColor(int nameID, Color value) => Set(nameID, value);
        public Color GetColor(string name) => GetColor(Shader.PropertyToID(name));
        public Color GetColor(int nameID) => Get(nameID, nameID == ColorId ? Color.white : default);

        public void SetFloat(string name, float value) => Set(Shader.PropertyToID(name), value);
        public void SetFloat(int nameID, float value) => Set(nameID, value);
        public float GetFloat(string name) => GetFloat(Shader.PropertyToID(name));
        public float GetFloat(int nameID) => Get(nameID, default(float));

        // Unity keeps SetInt values as floats.
        public void SetInt(string name, int value) => Set(Shader.PropertyToID(name), (float)value);
        public void SetInt(int nameID, int value) => Set(nameID, (float)value);
        public int GetInt(string name) => GetInt(Shader.PropertyToID(name));
        public int GetInt(int nameID) => (int)Get(nameID, default(float));

        public void SetVector(string name, Vector4 value) => Set(Shader.PropertyToID(name), value);
        public void SetVector(int nameID, Vector4 value) => Set(nameID, value);
        public Vector4 GetVector(string name) => GetVector(Shader.PropertyToID(name));
        public Vector4 GetVector(int nameID) => Get(nameID, default(Vector4));

        public void SetMatrix(string name, Matrix4x4 value) => Set(Shader.PropertyToID(name), value);
        public void SetMatrix(int nameID, Matrix4x4 value) => Set(nameID, value);
        public Matrix4x4 GetMatrix(string name) => GetMatrix(Shader.PropertyToID(name));
        public Matrix4x4 GetMatrix(int nameID) => Get(nameID, Matrix4x4.identity);

        public void SetTexture(string name, Texture value) => Set(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, Texture value) => Set(nameID, value);
        /// <summary>
        /// The sub-element is ignored and the whole render texture is stored. Unity binds just the
        /// chosen element, such as depth.
        /// </summary>
        public void SetTexture(string name, RenderTexture value, RenderTextureSubElement element) => Set(Shader.PropertyToID(name), value);
        public void SetTexture(int nameID, RenderTexture value, RenderTextureSubElement element) => Set(nameID, value);
        public Texture GetTexture(string name) => GetTexture(Shader.PropertyToID(name));
        public Texture GetTexture(int nameID) => Get<Texture>(nameID, null);

        public void SetTextureOffset(string name, Vector2 value) => SetTextureOffset(Shader.PropertyToID(name), value);
        public void SetTextureOffset(int nameID, Vector2 value)
        {
            var st = TextureST(nameID);
            _textureST[nameID] = new Vector4(st.x, st.y, value.x, value.y);
        }
        public Vector2 GetTextureOffset(string name) => GetTextureOffset(Shader.PropertyToID(name));
        public Vector2 GetTextureOffset(int nameID)
        {
            var st = TextureST(nameID);
            return new Vector2(st.z, st.w);
        }

        public void SetTextureScale(string name, Vector2 value) => SetTextureScale(Shader.PropertyToID(name), value);
        public void SetTextureScale(int nameID, Vector2 value)
        {
            var st = TextureST(nameID);
            _textureST[nameID] = new Vector4(value.x, value.y, st.z, st.w);
        }
        public Vector2 GetTextureScale(string name) => GetTextureScale(Shader.PropertyToID(name));
        public Vector2 GetTextureScale(int nameID)
        {
            var st = TextureST(nameID);
            return new Vector2(st.x, st.y);
        }

        /// <summary>
        /// Each call stores a fresh array of the new length, and the Get*Array methods hand back
        /// that stored array itself. In Unity, the first array set fixes the property's length,
        /// later longer arrays are cut to it, and the getters return copies.
        /// </summary>
        public void SetColorArray(string name, Color[] values) => Set(Shader.PropertyToID(name), values.Clone());
        public void SetColorArray(int nameID, Color[] values) => Set(nameID, values.Clone());
        public void SetColorArray(string name, List<Color> values) => Set(Shader.PropertyToID(name), values.ToArray());
        public void SetColorArray(int nameID, List<Color> values) => Set(nameID, values.ToArray());
        public Color[] GetColorArray(string name) => GetColorArray(Shader.PropertyToID(name));
        public Color[] GetColorArray(int nameID) => Get<Color[]>(nameID, null);

        public void SetFloatArray(string name, float[] values) => Set(Shader.PropertyToID(name), values.Clone());
        public void SetFloatArray(int nameID, float[] values) => Set(nameID, values.Clone());
        public void SetFloatArray(string name, List<float> values) => Set(Shader.PropertyToID(name), values.ToArray());
        public void SetFloatArray(int nameID, List<float> values) => Set(nameID, values.ToArray());
        public float[] GetFloatArray(string name) => GetFloatArray(Shader.PropertyToID(name));
        public float[] GetFloatArray(int nameID) => Get<float[]>(nameID, null);

        public void SetVectorArray(string name, Vector4[] values) => Set(Shader.PropertyToID(name), values.Clone());
        public void SetVectorArray(int nameID, Vector4[] values) => Set(nameID, values.Clone());
        public void SetVectorArray(string name, List<Vector4> values) => Set(Shader.PropertyToID(name), values.ToArray());
        public void SetVectorArray(int nameID, List<Vector4> values) => Set(nameID, values.ToArray());
        public Vector4[] GetVectorArray(string name) => GetVectorArray(Shader.PropertyToID(name));
        public Vector4[] GetVectorArray(int nameID) => Get<Vector4[]>(nameID, null);

        public void SetMatrixArray(string name, Matrix4x4[] values) => Set(Shader.PropertyToID(name), values.Clone());
        public void SetMatrixArray(int nameID, Matrix4x4[] values) => Set(nameID, values.Clone());
        public void SetMatrixArray(string name, List<Matrix4x4> values) => Set(Shader.PropertyToID(name), values.ToArray());
        public void SetMatrixArray(int nameID, List<Matrix4x4> values) => Set(nameID, values.ToArray());
        public Matrix4x4[] GetMatrixArray(string name) => GetMatrixArray(Shader.PropertyToID(name));
        public Matrix4x4[] GetMatrixArray(int nameID) => Get<Matrix4x4[]>(nameID, null);

        public void SetBuffer(string name, ComputeBuffer value) => Set(Shader.PropertyToID(name), value);
        public void SetBuffer(int nameID, ComputeBuffer value) => Set(nameID, value);
        /// <summary>
        /// offset and size are ignored and the whole buffer is kept. Unity binds only that byte
        /// range as the constant buffer.
        /// </summary>
        public void SetConstantBuffer(string name, ComputeBuffer value, int offset, int size) => Set(Shader.PropertyToID(name), value);
        public void SetConstantBuffer(int nameID, ComputeBuffer value, int offset, int size) => Set(nameID, value);

        private void Set(int nameID, object value) => _values[nameID] = value;

        private T Get<T>(int nameID, T fallback) => _values.TryGetValue(nameID, out var v) && v is T t ? t : fallback;

        private Vector4 TextureST(int nameID) => _textureST.TryGetValue(nameID, out var st) ? st : new Vector4(1f, 1f, 0f, 0f);
    }

    /// <summary>Stand-in for UnityEngine.ComputeBuffer: its size only; materials keep a reference to it.</summary>
    public sealed class ComputeBuffer : IDisposable
    {
        /// <summary>
        /// stride is neither kept nor checked here. Unity allocates count times stride bytes and
        /// exposes the value as a stride property.
        /// </summary>
        public ComputeBuffer(int count, int stride)
        {
            this.count = count;
        }

        public int count { get; }

        /// <summary>
        /// Release and Dispose free nothing here. Unity's versions release the buffer's GPU memory.
        /// </summary>
        public void Release()
        {
        }

        public void Dispose()
        {
        }
    }
}
