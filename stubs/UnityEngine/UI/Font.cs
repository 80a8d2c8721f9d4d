// Stand-in for Unity's UnityEngine.Font, CharacterInfo and FontStyle. There is no font file here: every
// font measures its glyphs with the proportional advance widths of a plain sans-serif face, scaled by the size
// asked for, so text widths come out as real numbers.

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3
    }

    public struct CharacterInfo
    {
        public int advance { get; set; }
    }

    public sealed class Font : Object
    {
        private static Font _builtin;

        public Font() : this("Arial") { }

        public Font(string name) => this.name = name;

        /// <summary>The font a Text uses when none is set.</summary>
        internal static Font Builtin => _builtin ??= new Font("LegacyRuntime");

        private const int FontSize = 16;

        public void RequestCharactersInTexture(string characters, int size = 0, FontStyle style = FontStyle.Normal) { }

        /// <summary>Fills the glyph's metrics at the given size (0: the font's own size); bold glyphs are a tenth wider.</summary>
        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size, FontStyle style)
        {
            var pixelSize = size > 0 ? size : FontSize;
            var em = Em(ch);
            if (style == FontStyle.Bold || style == FontStyle.BoldAndItalic) em *= 1.1f;
            info = new CharacterInfo { advance = Mathf.RoundToInt(em * pixelSize) };
            return !char.IsControl(ch);
        }

        /// <summary>Advance width of a character in ems.</summary>
        private static float Em(char ch)
        {
            if (ch >= 0x2E80) return 1f; // CJK and full-width forms
            if (char.IsControl(ch)) return 0f;
            if ("iljI.,:;'!|`".IndexOf(ch) >= 0) return 0.25f;
            if (" ftr()[]{}-\"/\\".IndexOf(ch) >= 0) return 0.33f;
            if ("mwMW%@".IndexOf(ch) >= 0) return 0.85f;
            if (char.IsUpper(ch)) return 0.67f;
            if (char.IsDigit(ch)) return 0.56f;
            if (char.IsLower(ch)) return 0.5f;
            return 0.58f;
        }
    }
}
