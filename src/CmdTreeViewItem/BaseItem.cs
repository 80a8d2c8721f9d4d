/*
 * Base row for the command tree. It binds its widgets, finds the TreeViewItem on the same object,
 * and paints the normal color. Pointer enter, exit and press on the color image are forwarded as
 * tree-view custom events, and the expand button toggles the node. Subclasses add their own
 * listeners by overriding AddListeners, which Init calls once the fields are bound.
 */
using SyriLia.Common;
using SuperTreeView;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SolraDor.CmdTreeViewItem
{
    /// <summary>
    /// Hover and click are caught only on the color image, through ColorItemComponent, not across
    /// the whole row.
    /// </summary>
    public abstract class BaseItem : MonoBehaviour
    {
        protected Image _colorImg;
        protected Button _expandBtn;
        protected Image _icon;
        protected Text _labelTxt;
        protected TreeViewItem _treeViewItem;

        public TreeViewItem TreeViewItem => _treeViewItem;

        /// <summary>
        /// Order matters: the fields and the TreeViewItem must be set before AddListeners, which
        /// uses both.
        /// </summary>
        public void Init()
        {
            TransformUtility.RecursionSetValue(transform, this);
            _treeViewItem = GetComponent<TreeViewItem>();

            AddListeners();
            SetColor(CmdTreeForm.NORMAL_COLOR);
        }

        public void SetItemInfo(Sprite iconSprite, string label)
        {
            _icon.sprite = iconSprite;
            _labelTxt.text = label;
        }

        public void SetColor(Color color)
        {
            _colorImg.color = color;
        }

        public void SetLabel(string label)
        {
            _labelTxt.text = label;
        }

        public void SetExpandBtnVisible(bool visible)
        {
            _expandBtn.SetActive(visible);
        }

        public void SetExpandStatus(bool expand)
        {
            // Rotating -90 degrees around Z shows the expanded arrow; zero shows collapsed.
            _expandBtn.transform.localEulerAngles = expand ? new Vector3(0, 0, -90) : new Vector3(0, 0, 0);
        }

        protected virtual void AddListeners()
        {
            // The handlers are assigned, not added, so repeated Init calls replace them instead of
            // stacking.
            var comp = _colorImg.GetComponentSafely<ColorItemComponent>();
            comp.OnPointerEnterHandler = OnPointerEnter;
            comp.OnPointerExitHandler = OnPointerExit;
            comp.OnPointerDownHandler = OnPointerDown;

            // Clearing first keeps the expand button to a single listener when Init runs again.
            _expandBtn.onClick.RemoveAllListeners();
            _expandBtn.onClick.AddListener(() => { _treeViewItem.DoExpandOrCollapse(); });
        }


        protected void OnPointerEnter(BaseEventData eventData)
        {
            _treeViewItem.RaiseCustomEvent(CustomEvent.ItemPointerEnter, null);
        }

        protected void OnPointerExit(BaseEventData eventData)
        {
            _treeViewItem.RaiseCustomEvent(CustomEvent.ItemPointerExit, null);
        }

        /// <summary>
        /// Only left and right presses raise events; other buttons are ignored.
        /// </summary>
        protected void OnPointerDown(BaseEventData eventData)
        {
            if (eventData is PointerEventData pointer)
            {
                if (pointer.button == PointerEventData.InputButton.Left)
                {
                    _treeViewItem.RaiseCustomEvent(CustomEvent.ItemPointerLeftDown, null);
                }
                else if (pointer.button == PointerEventData.InputButton.Right)
                {
                    _treeViewItem.RaiseCustomEvent(CustomEvent.ItemPointerRightDown, null);
                }
            }
        }
    }
}
