/*
 * Drives a draggable handle along its parent's width and reports the new horizontal position
 * through OnChangedHandler. A left-button press stores the offset between the handle and the
 * pointer and raises OnBeforeDragHandler. Begin drag sets the drag flag, and end drag clears it
 * and raises OnEndDragHandler. While the flag is set, hover changes leave the highlight alone. The
 * reported x is measured from the parent's left edge and corrected by the stored offset.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SolraDor.ViewHandler
{
    public class MoveHandler : MonoBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler,
        IEndDragHandler, IPointerEnterHandler, IPointerExitHandler
    {
        /// <summary>
        /// Hover and drag use the same fully opaque white; the normal state is slightly
        /// transparent.
        /// </summary>
        private static readonly Color32 NORMAL_HANDLER_COLOR = new Color32(255, 255, 255, 200);
        private static readonly Color32 HOVER_HANDLER_COLOR = new Color32(255, 255, 255, 255);
        private static readonly Color32 DRAG_HANDLER_COLOR = new Color32(255, 255, 255, 255);
        public event Action<float> OnChangedHandler;
        public event Action OnBeforeDragHandler;
        public event Action OnEndDragHandler;


        private RectTransform _rectTransform;
        private Image _background;
        private bool _isDrag = false;
        /// <summary>
        /// The handle's x minus the pointer's screen x at press time. Adding it back keeps the grab
        /// point steady instead of snapping the handle to the pointer.
        /// </summary>
        private float _deltaX;

        private void Awake()
        {
            // Positions are measured in the parent's rect, so this component has to sit on a
            // direct child of a RectTransform.
            _rectTransform = transform.parent.GetComponent<RectTransform>();
            // Needs a child named "background" that has an Image; without one, Awake throws.
            _background = transform.Find("background").GetComponent<Image>();
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            // During a drag the drag color wins, so pointer enter and exit do not repaint it.
            if (_isDrag) return;
            _background.color = HOVER_HANDLER_COLOR;
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            if (_isDrag) return;
            _background.color = NORMAL_HANDLER_COLOR;
        }

        public void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            // For example, with the handle at 300 and the pointer at 310, the offset is -10. A
            // later drag to local x 500 then reports 490.
            _deltaX = this.transform.position.x - Input.mousePosition.x;


            // Runs on every left press, even when no drag follows, so listeners can get this
            // without a matching end-drag event.
            OnBeforeDragHandler?.Invoke();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;

            _background.color = DRAG_HANDLER_COLOR;
            _isDrag = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;

            Vector2 localPoint = Vector2.zero;
            bool ok = RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, eventData.position,
                null, out localPoint);
            if (ok)
            {
                float x = localPoint.x + _rectTransform.rect.size.x * _rectTransform.pivot.x;
                // Reports the parent-left-edge x plus the grab offset. Points that cannot be
                // mapped are dropped, and nothing is reported for them.
                OnChangedHandler?.Invoke(x + _deltaX);
            }
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;

            // Checks the handle's own rect, not the parent's, to decide whether to go back to
            // hover or normal color.
            bool contains = RectTransformUtility.RectangleContainsScreenPoint(transform.GetComponent<RectTransform>(),
                Input.mousePosition);
            _background.color = contains ? HOVER_HANDLER_COLOR : NORMAL_HANDLER_COLOR;
            _isDrag = false;

            OnEndDragHandler?.Invoke();
        }
    }
}
