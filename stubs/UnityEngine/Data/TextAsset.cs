// Stand-in for UnityEngine.TextAsset: the bytes of a text or binary asset file, and its text.
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        private readonly byte[] _bytes;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            _bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
        }

        internal TextAsset(byte[] bytes, string name)
        {
            _bytes = bytes;
            this.name = name;
        }

        public byte[] bytes => (byte[])_bytes.Clone();

        /// <summary>The bytes as UTF-8 (a byte order mark is dropped).</summary>
        public string text => new UTF8Encoding(false).GetString(_bytes).TrimStart('\uFEFF');

        public override string ToString() => text;
    }
}
