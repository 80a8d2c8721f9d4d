/*
 * Turns pointer hover and presses over a UI strip into horizontal positions, measured in local
 * units from the strip's left edge. While the pointer is inside, Update reports each new x through
 * OnChangedHandler. Enter, exit and press raise their own events; press also passes the x where it
 * happened.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SolraDor.ViewHandler
{
    public class AudioHandler : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        public event Action OnEnterHandler;
        public event Action<float> OnChangedHandler;
        public event Action OnExitHandler;
        public event Action<float> OnDownHandler;

        RectTransform _rectTransform;
        bool _isEnter = false;
        /// <summary>
        /// The last x that was reported. Update uses it to skip frames where the pointer has not
        /// moved sideways.
        /// </summary>
        float _preX;


        private void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        private void Update()
        {
            // Stays silent until OnPointerEnter sets the flag, so positions are reported only
            // while hovering.
            if (!_isEnter) return;

            var localPoint = Vector2.zero;
            // The null camera fits a screen-space overlay canvas.
            var ok = RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, Input.mousePosition,
                null, out localPoint);

            if (ok)
            {
                // Shifts the x from pivot-relative to left-edge-relative. For example, with width
                // 400 and pivot 0.5, a local x of -200 gives 0 and +200 gives 400.
                var x = localPoint.x + _rectTransform.rect.size.x * _rectTransform.pivot.x;

                if (Math.Abs(x - _preX) < Mathf.Epsilon)
                {
                    return;
                }

                _preX = x;
                OnChangedHandler?.Invoke(x);
            }
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _isEnter = true;
            OnEnterHandler?.Invoke();
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _isEnter = false;
            OnExitHandler?.Invoke();
        }

        /// <summary>
        /// Uses the event's own position, not the mouse state, and works out x the same way as
        /// Update.
        /// </summary>
        public void OnPointerDown(PointerEventData eventData)
        {
            var localPoint = Vector2.zero;
            var ok = RectTransformUtility.ScreenPointToLocalPointInRectangle(_rectTransform, eventData.position,
                null, out localPoint);
            
            if (ok)
            {
                var x = localPoint.x + _rectTransform.rect.size.x * _rectTransform.pivot.x;
                OnDownHandler?.Invoke(x);
            }
        }
    }
}
