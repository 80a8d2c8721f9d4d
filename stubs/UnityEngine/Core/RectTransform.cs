// Stand-in for UnityEngine.RectTransform: anchors, pivot, size and anchored position of a UI rectangle
// relative to its parent's rectangle (the screen's for a root); localPosition follows from them.

namespace UnityEngine
{
    /// <summary>
    /// Computes a UI rectangle from the anchors, pivot, sizeDelta and anchoredPosition, measured
    /// against the parent's rect, or against a screen-sized rect centred on the origin for a root.
    /// Each read of localPosition works out x and y again from these values, while z stays stored.
    /// For a root with the default anchors and pivot of 0.5, the anchor reference is (0,0), so
    /// localPosition equals anchoredPosition and rect is (-50,-50,100,100).
    /// </summary>
    public sealed class RectTransform : Transform
    {
        private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        private Vector2 m_AnchoredPosition;

        internal RectTransform() { }

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }

        /// <summary>x and y follow the anchored position, the parent's rectangle, the anchors and the pivot.</summary>
        internal override Vector3 LocalPos
        {
            get
            {
                Vector2 p = AnchorReference + m_AnchoredPosition;
                return new Vector3(p.x, p.y, m_LocalPosition.z);
            }
            set
            {
                m_AnchoredPosition = (Vector2)value - AnchorReference;
                m_LocalPosition = value;
            }
        }

        private Rect ParentRect
        {
            get
            {
                if (m_Parent is RectTransform prt) return prt.rect;
                var screen = new Vector2(Screen.width, Screen.height);
                return new Rect(-screen * 0.5f, screen);
            }
        }

        private Vector2 AnchorReference
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 anchor = new Vector2(Mathf.LerpUnclamped(m_AnchorMin.x, m_AnchorMax.x, m_Pivot.x), Mathf.LerpUnclamped(m_AnchorMin.y, m_AnchorMax.y, m_Pivot.y));
                return pr.position + Vector2.Scale(pr.size, anchor);
            }
        }

        public Vector2 anchoredPosition
        {
            get => m_AnchoredPosition;
            set
            {
                m_AnchoredPosition = value;
                hasChanged = true;
            }
        }

        public Vector3 anchoredPosition3D
        {
            get => new Vector3(m_AnchoredPosition.x, m_AnchoredPosition.y, m_LocalPosition.z);
            set
            {
                m_AnchoredPosition = value;
                m_LocalPosition.z = value.z;
                hasChanged = true;
            }
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect;
                Vector2 size = Vector2.Scale(pr.size, m_AnchorMax - m_AnchorMin) + m_SizeDelta;
                return new Rect(-Vector2.Scale(m_Pivot, size), size);
            }
        }

        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(m_SizeDelta, m_Pivot);
            set
            {
                Vector2 offset = value - offsetMin;
                Vector2 anchored = anchoredPosition;
                m_SizeDelta -= offset;
                anchoredPosition = anchored + Vector2.Scale(offset, Vector2.one - m_Pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(m_SizeDelta, Vector2.one - m_Pivot);
            set
            {
                Vector2 offset = value - offsetMax;
                Vector2 anchored = anchoredPosition;
                m_SizeDelta += offset;
                anchoredPosition = anchored + Vector2.Scale(offset, m_Pivot);
            }
        }

        internal void CopyLayout(RectTransform source)
        {
            m_AnchorMin = source.m_AnchorMin;
            m_AnchorMax = source.m_AnchorMax;
            m_SizeDelta = source.m_SizeDelta;
            m_Pivot = source.m_Pivot;
            m_AnchoredPosition = source.m_AnchoredPosition;
        }
    }
}
