// Stand-in for Unity's UnityEngine.UI.Graphic and MaskableGraphic: the colour and raycast settings of a UI element.
// Nothing is drawn, so the dirty calls and cross-fades do nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class Graphic : UIBehaviour
    {
        [SerializeField]
        protected Material m_Material;

        [SerializeField]
        private Color m_Color = Color.white;

        [SerializeField]
        private bool m_RaycastTarget = true;

        public virtual Color color
        {
            get => m_Color;
            set => m_Color = value;
        }

        public virtual bool raycastTarget
        {
            get => m_RaycastTarget;
            set => m_RaycastTarget = value;
        }

        public virtual Material material
        {
            get => m_Material;
            set => m_Material = value;
        }

        public virtual Material materialForRendering => material;

        public virtual Texture mainTexture => null;

        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>The nearest Canvas at or above this element.</summary>
        public Canvas canvas => GetComponentInParent<Canvas>();

        /// <summary>Drawing order inside the canvas: the position in a depth-first walk of the canvas hierarchy.</summary>
        public int depth
        {
            get
            {
                var c = canvas;
                if (c == null) return -1;
                var graphics = c.GetComponentsInChildren<Graphic>();
                return System.Array.IndexOf(graphics, this);
            }
        }

        public virtual void SetAllDirty() { }

        public virtual void SetLayoutDirty() { }

        public virtual void SetVerticesDirty() { }

        public virtual void SetMaterialDirty() { }

        public virtual void SetNativeSize() { }

        // The cross-fades tint the canvas renderer, which keeps no state here, not the colour.
        public virtual void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) { }

        public virtual void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) { }
    }

    public abstract class MaskableGraphic : Graphic
    {
        [SerializeField]
        private bool m_Maskable = true;

        public bool maskable
        {
            get => m_Maskable;
            set => m_Maskable = value;
        }
    }
}
