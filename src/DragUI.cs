/*
 * Lets a UI panel be dragged by the pointer while the point where it was grabbed stays under the
 * pointer.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace SolraDor
{
    /// <summary>
    /// 控制一个ui面板在全屏范围内任意拖拽.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class DragUI : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        private bool _isDrag;
        private RectTransform _rect;
        private Vector3 _offset = Vector3.zero;

        private void Awake()
        {
            _rect = GetComponent<RectTransform>();
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            // Beginning a drag only records the offset between the panel and the pointer's world
            // point, without moving anything, so the panel does not jump to the pointer.
            _isDrag = false;
            SetDragObjPosition(eventData);
        }

        public void OnDrag(PointerEventData eventData)
        {
            _isDrag = true;
            SetDragObjPosition(eventData);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            SetDragObjPosition(eventData);
        }

        //设置拖拽的物体坐标
        private void SetDragObjPosition(PointerEventData eventData)
        {
            // If the pointer cannot be projected onto the panel's plane, the panel stays where it
            // is and the offset is left unchanged.
            if (RectTransformUtility.ScreenPointToWorldPointInRectangle(_rect, eventData.position, eventData.pressEventCamera, out var pos))
            {
                if (_isDrag)
                {
                    _rect.position = pos + _offset;
                }
                else
                {
                    _offset = _rect.position - pos;
                }
            }
        }
    }
}
