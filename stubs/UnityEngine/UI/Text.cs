// Stand-in for Unity's UnityEngine.UI.Text: a string with its font settings. Without a font set it measures with the
// built-in font, so preferredWidth and the glyph advances callers add up are real numbers.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField]
        private Font m_Font;

        [SerializeField]
        private int m_FontSize = 14;

        [SerializeField]
        protected string m_Text = string.Empty;

        public Font font
        {
            get => m_Font != null ? m_Font : m_Font = Font.Builtin;
            set => m_Font = value;
        }

        public virtual string text
        {
            get => m_Text;
            set => m_Text = value ?? string.Empty;
        }

        public int fontSize
        {
            get => m_FontSize;
            set => m_FontSize = value;
        }

        public FontStyle fontStyle { get; set; } = FontStyle.Normal;

        public TextAnchor alignment { get; set; } = TextAnchor.UpperLeft;

        public float lineSpacing { get; set; } = 1f;

        public bool supportRichText { get; set; } = true;

        public bool resizeTextForBestFit { get; set; }

        public int resizeTextMinSize { get; set; } = 10;

        public int resizeTextMaxSize { get; set; } = 40;

        public bool alignByGeometry { get; set; }

        public override Texture mainTexture => null;

        /// <summary>Width of the longest line at the font size and style.</summary>
        public virtual float preferredWidth
        {
            get
            {
                float widest = 0f, width = 0f;
                foreach (var ch in m_Text)
                {
                    if (ch == '\n')
                    {
                        width = 0f;
                        continue;
                    }
                    font.GetCharacterInfo(ch, out var info, m_FontSize, fontStyle);
                    width += info.advance;
                    if (width > widest) widest = width;
                }
                return widest;
            }
        }

        /// <summary>Height of all lines at the font size and line spacing.</summary>
        public virtual float preferredHeight => (m_Text.Split('\n').Length) * Mathf.Ceil(m_FontSize * 1.15f) * lineSpacing;

        public override string ToString() => m_Text;
    }
}
