/*
 * Base row for the drone tree. It handles pointer events on the whole row and forwards enter, exit
 * and left or right presses as tree-view custom events. It also dims the row and sets its label,
 * color and expand arrow. It has no Init; each subclass must bind the widgets, set _treeViewItem
 * and supply AddListeners.
 */
using SyriLia.Common;
using SuperTreeView;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SolraDor.DroneTreeFormItem
{
    /// <summary>
    /// Unlike the command tree's row, the row itself receives pointer events, so they reach it even
    /// without a ColorItemComponent.
    /// </summary>
    public abstract class BaseItem : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IPointerDownHandler
    {
        /// <summary>
        /// Alpha used for the icon and label when SetState is passed false.
        /// </summary>
        protected const float COLOR_ALPHA = 0.5F;

        protected Image _colorImg;
        protected Button _expandBtn;
        protected Image _icon;
        protected Text _labelTxt;
        protected TreeViewItem _treeViewItem;

        public TreeViewItem TreeViewItem => _treeViewItem;
        /// <summary>
        /// Only DroneHomeItem overrides this to true.
        /// </summary>
        public virtual bool IsRoot => false;

        protected abstract void AddListeners();

        public void SetItemInfo(string label)
        {
            _labelTxt.text = label;
        }

        public void SetState(bool value)
        {
            // true restores full opacity (1); false dims the icon and label to 0.5. Only the alpha
            // is passed, and the color image stays as it is.
            var alpha = value ? 1 : COLOR_ALPHA;
            _icon.SetColor(a: alpha);
            _labelTxt.SetColor(a: alpha);
        }

        public void SetExpandBtnVisible(bool visible)
        {
            _expandBtn.SetActive(visible);
        }

        public void SetExpandStatus(bool expand)
        {
            _expandBtn.transform.localEulerAngles = expand ? new Vector3(0, 0, -90) : new Vector3(0, 0, 0);
        }

        public void SetColor(Color color)
        {
            _colorImg.color = color;
        }

        public void OnPointerEnter(PointerEventData eventData)
        {
            _treeViewItem.RaiseCustomEvent(CustomEvent.ItemPointerEnter, null);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            _treeViewItem.RaiseCustomEvent(CustomEvent.ItemPointerExit, null);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // Middle and other buttons raise nothing.
            if (eventData.button == PointerEventData.InputButton.Left)
            {
                _treeViewItem.RaiseCustomEvent(CustomEvent.ItemPointerLeftDown, null);
            }
            else if (eventData.button == PointerEventData.InputButton.Right)
            {
                _treeViewItem.RaiseCustomEvent(CustomEvent.ItemPointerRightDown, null);
            }
        }
    }
}
