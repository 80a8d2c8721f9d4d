// Stand-in for Unity's UnityEngine.UI.ScrollRect: the scrolled content and viewport with a normalised scroll
// position. Setting a position moves the matching scrollbar and fires onValueChanged; nothing is laid out.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IEndDragHandler, IDragHandler, IScrollHandler
    {
        [Serializable]
        public class ScrollRectEvent : UnityEvent<Vector2> { }

        [SerializeField]
        private RectTransform m_Content;

        [SerializeField]
        private RectTransform m_Viewport;

        [SerializeField]
        private Scrollbar m_HorizontalScrollbar;

        [SerializeField]
        private Scrollbar m_VerticalScrollbar;

        [SerializeField]
        private ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        private Vector2 _normalizedPosition = new Vector2(0f, 1f);

        public RectTransform content
        {
            get => m_Content;
            set => m_Content = value;
        }

        public RectTransform viewport
        {
            get => m_Viewport;
            set => m_Viewport = value;
        }

        public Scrollbar horizontalScrollbar
        {
            get => m_HorizontalScrollbar;
            set => m_HorizontalScrollbar = value;
        }

        public Scrollbar verticalScrollbar
        {
            get => m_VerticalScrollbar;
            set => m_VerticalScrollbar = value;
        }

        public bool horizontal { get; set; } = true;

        public bool vertical { get; set; } = true;

        public float scrollSensitivity { get; set; } = 1f;

        public Vector2 velocity { get; set; }

        public ScrollRectEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public Vector2 normalizedPosition
        {
            get => _normalizedPosition;
            set
            {
                SetNormalizedPosition(value.x, 0);
                SetNormalizedPosition(value.y, 1);
            }
        }

        public float horizontalNormalizedPosition
        {
            get => _normalizedPosition.x;
            set => SetNormalizedPosition(value, 0);
        }

        public float verticalNormalizedPosition
        {
            get => _normalizedPosition.y;
            set => SetNormalizedPosition(value, 1);
        }

        protected virtual void SetNormalizedPosition(float value, int axis)
        {
            value = Mathf.Clamp01(value);
            var old = axis == 0 ? _normalizedPosition.x : _normalizedPosition.y;
            if (old == value) return;
            if (axis == 0) _normalizedPosition.x = value;
            else _normalizedPosition.y = value;
            var bar = axis == 0 ? m_HorizontalScrollbar : m_VerticalScrollbar;
            if (bar != null) bar.SetValueWithoutNotify(value);
            m_OnValueChanged.Invoke(_normalizedPosition);
        }

        public virtual void StopMovement() => velocity = Vector2.zero;

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => velocity = Vector2.zero;

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData) { }

        public virtual void OnEndDrag(PointerEventData eventData) { }

        public virtual void OnScroll(PointerEventData eventData) { }
    }
}
