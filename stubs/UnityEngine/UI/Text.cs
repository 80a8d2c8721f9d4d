// Stand-in for Unity's UnityEngine.UI.Text: a string with its font settings. Without a font set it measures with the
// built-in font, so the glyph advances callers add up are real numbers.
namespace UnityEngine.UI
{
    public class Text : Graphic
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

        public override string ToString() => m_Text;
    }
}
