/*
 * Root row of the shape list: its add button opens the add-shape popup, and its hide toggle shows
 * or hides every shape through ProcedureDesign. Init binds the row, wires the listeners and sets
 * the starting visibility. SetShowShape copies visibility that was set elsewhere back onto the
 * toggle without firing it. The row can be expanded or collapsed with its expand button or by
 * pressing its colour image.
 */
using SyriLia.Common;
using UnityEngine;
using SolraDor.Design;
using UnityEngine.UI;

namespace SolraDor.DroneTreeFormItem
{
    /// <summary>
    /// 图形集合根目录 TreeItem
    /// </summary>
    public sealed class ShapeHomeItem : BaseItem
    {
        private Button _addBtn;
        private Toggle _hideTog;

        private ProcedureDesign _procedureDesign;

        /// <summary>
        /// 是否根目录
        /// </summary>
        public override bool IsRoot => true;

        //================================================================================

        #region 公共方法

        public void Init(ProcedureDesign procedureDesign, bool showShape)
        {
            _procedureDesign = procedureDesign;

            // This runs first, because _addBtn and _hideTog are given no value anywhere else in
            // this class.
            TransformUtility.RecursionSetValue(transform, this);

            _treeViewItem = GetComponent<SuperTreeView.TreeViewItem>();

            SetExpandBtnVisible(false);
            SetExpandStatus(true);

            AddListeners();

            SetShowShape(showShape);
        }

        /// <summary>
        /// 设置是否显示全部图形
        /// </summary>
        /// <param name="value"></param>
        public void SetShowShape(bool value)
        {
            // The toggle means hidden, so it is set to the opposite: showing all shapes leaves it
            // unticked. The no-notify call keeps this from running OnValueChangedHideTogHandler
            // and calling back into the design.
            _hideTog.SetIsOnWithoutNotify(!value);
            SetState(value);
        }

        #endregion

        //================================================================================

        #region 私有方法

        protected override void AddListeners()
        {
            _addBtn.onClick.AddListener(OnClickAddBtnHandler);
            _hideTog.onValueChanged.AddListener(OnValueChangedHideTogHandler);

            _expandBtn.onClick.AddListener(OnClickExpandBtnHandler);
            // Pressing the colour image does the same as the expand button, which Init hides.
            _colorImg.AddEventTriggerHandler(UnityEngine.EventSystems.EventTriggerType.PointerDown, OnPointerDownColorHandler);
        }

        #endregion

        //================================================================================

        #region 回调

        private void OnClickAddBtnHandler()
        {
            _procedureDesign.UIController.OpenPopupForm(delegate (PopupForm popupForm)
            {
                popupForm.ShowAddShapePopup();
            });
        }

        private void OnValueChangedHideTogHandler(bool value)
        {
            // A ticked toggle means hidden, so ticking it passes false and asks the design to show
            // no shapes.
            _procedureDesign.SetShowAllShape(!value, true);
        }

        private void OnClickExpandBtnHandler()
        {
            _treeViewItem.DoExpandOrCollapse();
        }

        private void OnPointerDownColorHandler(UnityEngine.EventSystems.BaseEventData eventData)
        {
            _treeViewItem.DoExpandOrCollapse();
        }

        #endregion
    }
}
