// Stand-in for Unity's UnityEngine.EventSystems event data: BaseEventData and PointerEventData.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual bool used => m_Used;

        public virtual void Reset() => m_Used = false;

        public virtual void Use() => m_Used = true;
    }

    public class BaseEventData : AbstractEventData
    {
        /// <summary>
        /// The event system argument is ignored, so unlike Unity's BaseEventData this stub keeps no
        /// currentInputModule or selectedObject.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton
        {
            Left = 0,
            Right = 1,
            Middle = 2
        }

        /// <summary>
        /// In Unity a new PointerEventData starts with pointerId -1 and useDragThreshold true; here
        /// both keep their defaults, 0 and false.
        /// </summary>
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }

        public GameObject pointerEnter { get; set; }

        public GameObject lastPress { get; private set; }

        public GameObject rawPointerPress { get; set; }

        public GameObject pointerDrag { get; set; }

        public GameObject pointerClick { get; set; }

        public RaycastResult pointerCurrentRaycast { get; set; }

        public RaycastResult pointerPressRaycast { get; set; }

        public List<GameObject> hovered = new List<GameObject>();

        public bool eligibleForClick { get; set; }

        public int pointerId { get; set; }

        public Vector2 position { get; set; }

        public Vector2 delta { get; set; }

        public Vector2 pressPosition { get; set; }

        public float clickTime { get; set; }

        public int clickCount { get; set; }

        public bool useDragThreshold { get; set; }

        public bool dragging { get; set; }

        public InputButton button { get; set; }

        public Camera pressEventCamera => pointerPressRaycast.module == null ? null : pointerPressRaycast.module.eventCamera;

        /// <summary>The object that received the press; setting it keeps the previous one as lastPress.</summary>
        public GameObject pointerPress
        {
            get => _pointerPress;
            set
            {
                if (_pointerPress == value) return;
                lastPress = _pointerPress;
                _pointerPress = value;
            }
        }

        private GameObject _pointerPress;

        public bool IsPointerMoving() => delta.sqrMagnitude > 0f;
    }
}
