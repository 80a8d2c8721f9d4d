/*
 * Collects the settings for a new design case (name, drone count and two grid sizes) and hands
 * them to the current ProcedureDesign to create and open the case. On every open the inputs are
 * reset to the defaults from ConstantComponent. Each end-edit handler then trims or clamps its
 * value and writes it back without raising events, so Confirm reads already-cleaned text. Cancel
 * and Close either return to the loaded case or leave the design module. Both buttons swap their
 * normal and hover images by hand through event-trigger handlers.
 */
using GameFramework;
using SolraDor.Design;
using SyriLia.Common;
using System;
using UnityEngine;
using UnityEngine.EventSystems;

namespace SolraDor
{
    public class NewCaseForm : FormBase
    {
        //正常文本颜色
        private readonly static Color32 NORMAL_TEXT_COLOR = new Color32(83, 83, 83, 255);
        //高亮文本颜色
        private readonly static Color32 HOVER_TEXT_COLOR = new Color32(255, 255, 255, 255);

        //Case名称
        private UnityEngine.UI.InputField _nameInput;
        //无人机数量增加按钮
        private UnityEngine.UI.Button _numAddBtn;
        //无人机数量减少按钮
        private UnityEngine.UI.Button _numSubBtn;
        //无人机数量
        private UnityEngine.UI.InputField _numInput;

        //取消按钮
        private UnityEngine.UI.Button _cancelBtn;
        /// <summary>
        /// _cancelNormal and _cancelHover are alternate backgrounds; the pointer handlers below
        /// keep exactly one of them active.
        /// </summary>
        private UnityEngine.UI.Image _cancelNormal;
        private UnityEngine.UI.Image _cancelHover;
        private UnityEngine.UI.Text _cancelTxt;
        //生成我的作战场景按钮
        private UnityEngine.UI.Button _confirmBtn;
        /// <summary>
        /// Same normal/hover pairing as the cancel button, switched by the confirm pointer
        /// handlers.
        /// </summary>
        private UnityEngine.UI.Image _confirmNormal;
        private UnityEngine.UI.Image _confirmHover;
        private UnityEngine.UI.Text _confirmTxt;
        //关闭按钮
        private UnityEngine.UI.Button _closeBtn;

        //X轴输入输入框
        private UnityEngine.UI.InputField _gridXInput;
        //Z轴输入输入框
        private UnityEngine.UI.InputField _gridYInput;

        //设计模块流程
        private ProcedureDesign _procedureDesign;
        //设计模块界面控制
        private UIController _uiController;

        /// <summary>
        /// Supplies the defaults and the min/max limits for drone count and grid size; it is
        /// fetched again on every open.
        /// </summary>
        private ConstantComponent _constantComponent;

        protected override float showFadeTime => 0.2f;

        protected override float hideFadeTime => 0.2f;

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // The form relies on being opened while ProcedureDesign is the current procedure,
            // because OnOpenForm reads its UIController straight away.
            var procedure = GameEntry.ProcedureComponent.CurrentProcedure as ProcedureDesign;
            OnOpenForm(procedure);
        }

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);

            // The control fields have no other assignment in this class, so this call is what
            // fills them before AddListeners uses them.
            TransformUtility.RecursionSetValue(root, this);
        }

        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);

            _nameInput.onEndEdit.AddListener(OnEndEditNameInputHandler);
            _numAddBtn.onClick.AddListener(OnClickNumAddBtnHandler);
            _numSubBtn.onClick.AddListener(OnClickNumSubBtnHandler);
            _numInput.onEndEdit.AddListener(OnEndEditNumInputHandler);
            _cancelBtn.onClick.AddListener(OnClickCancelBtnHandler);
            _cancelBtn.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterCancelBtnHandler);
            _cancelBtn.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitCancelBtnHandler);
            _confirmBtn.onClick.AddListener(OnClickConfirmBtnHandler);
            _confirmBtn.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterConfirmBtnHandler);
            _confirmBtn.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitConfirmBtnHandler);
            // Close shares the cancel handler, so both buttons return to the loaded case or leave
            // the module in the same way.
            _closeBtn.onClick.AddListener(OnClickCancelBtnHandler);
            _gridXInput.onEndEdit.AddListener(OnEndEditGridXInputHandler);
            _gridYInput.onEndEdit.AddListener(OnEndEditGridYInputHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);

            // RemoveAllListeners clears every listener on these events, including any added
            // outside this form.
            _nameInput.onEndEdit.RemoveAllListeners();
            _numAddBtn.onClick.RemoveAllListeners();
            _numSubBtn.onClick.RemoveAllListeners();
            _numInput.onEndEdit.RemoveAllListeners();
            _cancelBtn.onClick.RemoveAllListeners();
            _cancelBtn.RemoveAllEventTriggerHandlers();
            _confirmBtn.onClick.RemoveAllListeners();
            _confirmBtn.RemoveAllEventTriggerHandlers();
            _closeBtn.onClick.RemoveAllListeners();
            _gridXInput.onEndEdit.RemoveAllListeners();
            _gridYInput.onEndEdit.RemoveAllListeners();
        }

        private void OnOpenForm(ProcedureDesign procedureDesign)
        {
            _procedureDesign = procedureDesign;
            _uiController = procedureDesign.UIController;
            _constantComponent = GameEntry.ConstantComponent;

            // Values typed during an earlier visit are discarded on each open.
            // SetTextWithoutNotify keeps the end-edit handlers from firing on these writes.
            _nameInput.SetTextWithoutNotify(_constantComponent.DefaultCaseName);
            _numInput.SetTextWithoutNotify(_constantComponent.DefaultDroneCount.ToString());
            _gridXInput.SetTextWithoutNotify(_constantComponent.DefaultGridX.ToString());
            _gridYInput.SetTextWithoutNotify(_constantComponent.DefaultGridZ.ToString());
        }

        private void OnEndEditNameInputHandler(string value)
        {
            // Only surrounding whitespace is removed; an empty name is kept as it is and passed on
            // when Confirm is clicked.
            value = value.Trim();

            _nameInput.SetTextWithoutNotify(value);
        }

        private void OnClickNumAddBtnHandler()
        {
            int.TryParse(_numInput.text, out int number);
            number++;
            // Clamping after the step keeps the count in range: at MaxDroneCount the increment is
            // undone, so the field stays at the maximum.
            number = Mathf.Clamp(number, _constantComponent.MinDroneCount, _constantComponent.MaxDroneCount);

            _numInput.SetTextWithoutNotify(number.ToString());
        }

        private void OnClickNumSubBtnHandler()
        {
            int.TryParse(_numInput.text, out int number);
            number--;
            // Likewise, the decrement cannot take the count below MinDroneCount.
            number = Mathf.Clamp(number, _constantComponent.MinDroneCount, _constantComponent.MaxDroneCount);

            _numInput.SetTextWithoutNotify(number.ToString());
        }

        private void OnEndEditNumInputHandler(string value)
        {
            // Only text that GameUtility.TryToIntWithCur accepts is clamped and written back; any
            // other text stays in the field as typed.
            if (GameUtility.TryToIntWithCur(value, out int count))
            {
                count = Mathf.Clamp(count, _constantComponent.MinDroneCount, _constantComponent.MaxDroneCount);

                _numInput.SetTextWithoutNotify(count.ToString());
            }
        }

        private void OnClickCancelBtnHandler()
        {
            // With a case already loaded, the procedure resumes and the form closes at once.
            // Otherwise there is nothing to return to, so the module is exited and the form closes
            // in the exit callback.
            if (_procedureDesign.IsLoadedCase)
            {
                //返回之前显示的界面
                _procedureDesign.Resume();
                _uiController.CloseNewCaseForm();
            }
            else
            {
                _procedureDesign.ExitModule(() =>
                {
                    _uiController.CloseNewCaseForm();
                });
            }

            // The click happens while the pointer is over the button, so this restores the normal
            // look before the next opening. The handler ignores its argument, so passing null
            // works.
            OnPointerExitCancelBtnHandler(null);
        }

        private void OnEndEditGridXInputHandler(string value)
        {
            if (int.TryParse(value, out int gridSize))
            {
                // Out-of-range numbers are pulled to the nearest limit; with limits of 1 and 50,
                // for example, 80 becomes 50 and 0 becomes 1.
                gridSize = Mathf.Clamp(gridSize, _constantComponent.MinGridSize, _constantComponent.MaxGridSize);
            }
            else
            {
                // Non-numeric text falls back to the procedure's current GridX, not to
                // DefaultGridX.
                gridSize = _procedureDesign.GridX;
            }

            _gridXInput.SetTextWithoutNotify(gridSize.ToString());
        }

        private void OnEndEditGridYInputHandler(string value)
        {
            if (int.TryParse(value, out int gridSize))
            {
                gridSize = Mathf.Clamp(gridSize, _constantComponent.MinGridSize, _constantComponent.MaxGridSize);
            }
            else
            {
                // The Y input feeds the Z grid size, so its fallback is GridZ.
                gridSize = _procedureDesign.GridZ;
            }

            _gridYInput.SetTextWithoutNotify(gridSize.ToString());
        }

        private void OnPointerEnterCancelBtnHandler(BaseEventData eventData)
        {
            _cancelHover.SetActive(true);
            _cancelNormal.SetActive(false);
            _cancelTxt.color = HOVER_TEXT_COLOR;
        }

        private void OnPointerExitCancelBtnHandler(BaseEventData eventData)
        {
            _cancelHover.SetActive(false);
            _cancelNormal.SetActive(true);
            _cancelTxt.color = NORMAL_TEXT_COLOR;
        }

        private void OnClickConfirmBtnHandler()
        {
            // Nothing happens unless both grid texts and the count parse. The name and count are
            // used as the end-edit handlers left them.
            if (int.TryParse(_gridXInput.text, out int gridX) && int.TryParse(_gridYInput.text, out int gridZ)
                && int.TryParse(_numInput.text, out int count))
            {
                string name = _nameInput.text;

                // The form closes and the confirm button's look is reset only in the completion
                // callback, so the form stays open until the case has been created and opened.
                _procedureDesign.NewAndOpenCase(name, count, gridX, gridZ, () =>
                {
                    _uiController.CloseNewCaseForm();
                    OnPointerExitConfirmBtnHandler(null);
                });
            }
        }

        private void OnPointerEnterConfirmBtnHandler(BaseEventData eventData)
        {
            _confirmHover.SetActive(true);
            _confirmNormal.SetActive(false);
            _confirmTxt.color = HOVER_TEXT_COLOR;
        }

        private void OnPointerExitConfirmBtnHandler(BaseEventData eventData)
        {
            _confirmHover.SetActive(false);
            _confirmNormal.SetActive(true);
            _confirmTxt.color = NORMAL_TEXT_COLOR;
        }
    }
}
