// Stand-in for Unity's UnityEngine.UI.Image and RawImage: the sprite or texture shown and how it is filled, kept as
// state.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        public enum Type
        {
            Simple,
            Sliced,
            Tiled,
            Filled
        }

        public enum FillMethod
        {
            Horizontal,
            Vertical,
            Radial90,
            Radial180,
            Radial360
        }

        [SerializeField]
        private Sprite m_Sprite;

        [SerializeField]
        private float m_FillAmount = 1f;

        public Sprite sprite
        {
            get => m_Sprite;
            set => m_Sprite = value;
        }

        public Sprite overrideSprite { get; set; }

        public Type type { get; set; } = Type.Simple;

        public FillMethod fillMethod { get; set; } = FillMethod.Radial360;

        public int fillOrigin { get; set; }

        public bool fillClockwise { get; set; } = true;

        public bool fillCenter { get; set; } = true;

        public bool preserveAspect { get; set; }

        /// <summary>Share of the image shown when Filled, kept between 0 and 1.</summary>
        public float fillAmount
        {
            get => m_FillAmount;
            set => m_FillAmount = Mathf.Clamp01(value);
        }
    }

    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        private Texture m_Texture;

        [SerializeField]
        private Rect m_UVRect = new Rect(0f, 0f, 1f, 1f);

        public Texture texture
        {
            get => m_Texture;
            set => m_Texture = value;
        }

        public Rect uvRect
        {
            get => m_UVRect;
            set => m_UVRect = value;
        }

        public override Texture mainTexture => m_Texture;
    }
}
