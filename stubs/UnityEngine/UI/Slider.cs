// Stand-in for Unity's UnityEngine.UI.Slider and Scrollbar: a value kept inside its range (and rounded when whole
// numbers ask for it). Setting value fires onValueChanged only when the kept value changes;
// SetValueWithoutNotify never fires it. Nothing is drawn, so dragging the handle moves nothing.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Slider : Selectable, IDragHandler, IInitializePotentialDragHandler
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField]
        private float m_MinValue;

        [SerializeField]
        private float m_MaxValue = 1f;

        [SerializeField]
        private bool m_WholeNumbers;

        [SerializeField]
        protected float m_Value;

        [SerializeField]
        private SliderEvent m_OnValueChanged = new SliderEvent();

        public SliderEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public float minValue
        {
            get => m_MinValue;
            set
            {
                if (m_MinValue == value) return;
                m_MinValue = value;
                Set(m_Value, true);
            }
        }

        public float maxValue
        {
            get => m_MaxValue;
            set
            {
                if (m_MaxValue == value) return;
                m_MaxValue = value;
                Set(m_Value, true);
            }
        }

        public bool wholeNumbers
        {
            get => m_WholeNumbers;
            set
            {
                if (m_WholeNumbers == value) return;
                m_WholeNumbers = value;
                Set(m_Value, true);
            }
        }

        public virtual float value
        {
            get => m_WholeNumbers ? Mathf.Round(m_Value) : m_Value;
            set => Set(value, true);
        }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        private float ClampValue(float input)
        {
            var newValue = Mathf.Clamp(input, Mathf.Min(m_MinValue, m_MaxValue), Mathf.Max(m_MinValue, m_MaxValue));
            return m_WholeNumbers ? Mathf.Round(newValue) : newValue;
        }

        protected virtual void Set(float input, bool sendCallback)
        {
            var newValue = ClampValue(input);
            if (m_Value == newValue) return;
            m_Value = newValue;
            if (sendCallback) m_OnValueChanged.Invoke(newValue);
        }

        /// <summary>
        /// Unity's Slider sets its value from where the pointer lies along the slider while a
        /// left-button drag runs, and fires onValueChanged; this body ignores the drag, so value
        /// changes here only through value, the range setters and SetValueWithoutNotify.
        /// </summary>
        public virtual void OnDrag(PointerEventData eventData) { }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => eventData.useDragThreshold = false;
    }

    public class Scrollbar : Selectable, IBeginDragHandler, IDragHandler, IInitializePotentialDragHandler
    {
        [Serializable]
        public class ScrollEvent : UnityEvent<float> { }

        [SerializeField]
        private float m_Value;

        [SerializeField]
        private float m_Size = 0.2f;

        [SerializeField]
        private ScrollEvent m_OnValueChanged = new ScrollEvent();

        public ScrollEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        /// <summary>Position between 0 and 1.</summary>
        public float value
        {
            // Unity's Scrollbar rounds this to its numberOfSteps when more than one step is set;
            // this stub has no steps and gives the stored value as it is.
            get => m_Value;
            set => Set(value, true);
        }

        /// <summary>The handle's share of the bar, between 0 and 1.</summary>
        public float size
        {
            get => m_Size;
            set => m_Size = Mathf.Clamp01(value);
        }

        public virtual void SetValueWithoutNotify(float input) => Set(input, false);

        protected virtual void Set(float input, bool sendCallback)
        {
            var newValue = Mathf.Clamp01(input);
            if (m_Value == newValue) return;
            m_Value = newValue;
            if (sendCallback) m_OnValueChanged.Invoke(newValue);
        }

        public virtual void OnBeginDrag(PointerEventData eventData) { }

        public virtual void OnDrag(PointerEventData eventData) { }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData) => eventData.useDragThreshold = false;
    }
}
