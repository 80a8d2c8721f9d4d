/*
 * Shows one drone as a tree row with its number in the planned formation and a warning icon, and
 * sends the user's renumbering to ProcedureDesign. Init binds the row and fills it. An edit goes
 * through OnEndEditNumberInputHandler to SetDroneNumber. SetNumber and SetIsWarn update the row
 * from outside without firing the input's events.
 */
using SolraDor.Design;
using UnityEngine;
using UnityEngine.UI;
using SyriLia.Common;

namespace SolraDor.DroneTreeFormItem
{
    /// <summary>
    /// 树形飞机菜单条目
    /// </summary>
    public sealed class DroneItem : BaseItem
    {
        private Transform _warnIcon;
        private InputField _numberInput;

        private ProcedureDesign _procedureDesign;

        private int _droneID;
        private int _droneNumber;

        /// <summary>
        /// 飞机标记
        /// </summary>
        public int DroneID => _droneID;

        /// <summary>
        /// 飞机 计划队形中飞机的编号（从1开始）
        /// </summary>
        public int DroneNumber => _droneNumber;

        //================================================================================

        #region 公共方法

        public void Init(ProcedureDesign procedureDesign, int droneID, int droneNumber, bool isWarn)
        {
            _procedureDesign = procedureDesign;

            // This runs before any field is used, because _warnIcon and _numberInput are given no
            // value anywhere else in this class.
            TransformUtility.RecursionSetValue(transform, this);

            _treeViewItem = GetComponent<SuperTreeView.TreeViewItem>();

            _numberInput.SetTextWithoutNotify(droneNumber.ToString());

            SetExpandBtnVisible(false);
            SetExpandStatus(true);

            AddListeners();

            _droneID = droneID;
            SetNumber(droneNumber);

            SetIsWarn(isWarn);
        }

        /// <summary>
        /// 设置飞机计划队形中的编号
        /// </summary>
        /// <param name="droneNumber"></param>
        public void SetNumber(int droneNumber)
        {
            _droneNumber = droneNumber;
            _numberInput.SetTextWithoutNotify(droneNumber.ToString());
        }

        /// <summary>
        /// 设置是否是警告条目
        /// </summary>
        /// <param name="value"></param>
        public void SetIsWarn(bool value)
        {
            _warnIcon.SetActive(value);
        }

        #endregion

        //================================================================================

        #region 私有方法

        protected override void AddListeners()
        {
            _numberInput.onEndEdit.AddListener(OnEndEditNumberInputHandler);
        }

        #endregion

        //================================================================================

        #region 回调

        private void OnEndEditNumberInputHandler(string value)
        {
            // The current number is put back in the box first, so it keeps showing that number
            // unless SetNumber is later called with a new one. For example, with _droneNumber 5,
            // typing 8 shows 5 again and only asks the design for 8.
            _numberInput.SetTextWithoutNotify(_droneNumber.ToString());

            int number;
            // Text that does not convert ends the handler here, with nothing sent to the design.
            if (GameUtility.TryToIntWithCur(value, out number))
            {
                // Typing the same number, such as 5 over 5, sends nothing.
                if (number == _droneNumber)  //无变化
                {
                    return;
                }
                _procedureDesign.SetDroneNumber(_droneID, number, true);
            }
        }

        #endregion
    }
}
