/*
 * Tree row for one shape, with one toggle that hides it and one that locks it, both reporting to
 * ProcedureDesign by _shapeID. SetShowShape and SetIsLocked set the toggles from outside without
 * firing them, so the design can refresh the row without its own calls coming back.
 */
using SolraDor.Design;
using SyriLia.Common;
using UnityEngine.UI;

namespace SolraDor.DroneTreeFormItem
{
    /// <summary>
    /// 树形图形菜单条目
    /// </summary>
    public sealed class ShapeItem : BaseItem
    {
        private Toggle _hideTog;
        private Toggle _lockTog;

        private ProcedureDesign _procedureDesign;

        private int _shapeID;

        /// <summary>
        /// 图形标记
        /// </summary>
        public int ShapeID => _shapeID;

        //================================================================================

        #region 公共方法

        public void Init(ProcedureDesign procedureDesign, int shapeID, bool showShape, bool isLocked)
        {
            _procedureDesign = procedureDesign;

            TransformUtility.RecursionSetValue(transform, this);

            _treeViewItem = GetComponent<SuperTreeView.TreeViewItem>();

            SetExpandBtnVisible(false);
            SetExpandStatus(true);

            AddListeners();

            // The handlers read _shapeID only when the user changes a toggle, so setting it after
            // AddListeners is still in time.
            _shapeID = shapeID;

            SetShowShape(showShape);
            SetIsLocked(isLocked);
        }

        /// <summary>
        /// 设置是否显示该图像
        /// </summary>
        /// <param name="value"></param>
        public void SetShowShape(bool value)
        {
            // The toggle is inverted because it means hidden: showing the shape leaves it
            // unticked.
            _hideTog.SetIsOnWithoutNotify(!value);
        }

        /// <summary>
        /// 设置该图形是否为锁定状态
        /// </summary>
        /// <param name="isLocked"></param>
        public void SetIsLocked(bool isLocked)
        {
            _lockTog.SetIsOnWithoutNotify(isLocked);
        }

        #endregion

        //================================================================================

        #region 私有方法

        protected override void AddListeners()
        {
            // Clearing the listeners first means a second Init leaves one handler on each toggle,
            // not two.
            _hideTog.onValueChanged.RemoveAllListeners();
            _hideTog.onValueChanged.AddListener(OnValueChangedHideTogHandler);

            _lockTog.onValueChanged.RemoveAllListeners();
            _lockTog.onValueChanged.AddListener(delegate (bool value)
            {
                _procedureDesign.SetShapeIsLock(_shapeID, value, true);
            });
        }

        #endregion

        //================================================================================

        #region 回调

        private void OnValueChangedHideTogHandler(bool value)
        {
            // A ticked toggle means hidden, so the shape is shown only when value is false.
            _procedureDesign.SetShowOneShape(_shapeID, !value, true);
        }

        #endregion
    }
}
