/*
 * Dialog for editing the efence bounds of the current ProcedureDesign. On open it copies
 * EfenceContent's minX, maxX, minY and maxY into four input fields. Each end-edit handler clamps
 * or reverts what was typed. Confirm passes the four parsed integers to SetEfence and closes
 * through the procedure's UIController. Pointer enter and exit on each button swap a normal and a
 * hover image and the label colour, and Clear restores the normal look at init and on close.
 */
using SolraDor.Design;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SolraDor
{
    public class EfenceForm : FormBase
    {
        private InputField _minXInput;
        private InputField _maxXInput;
        private InputField _minYInput;
        private InputField _maxYInput;
        private Button _confirmBtn;
        private Button _cancelBtn;
        private Text _confirmBtnTxt;
        private Text _cancelBtnTxt;
        private Image _confirmNormal;
        private Image _confirmHover;
        private Image _cancelNormal;
        private Image _cancelHover;

        private ProcedureDesign _procedureDesign;
        private UIController _uiController;
        private ConstantComponent _constantComponent;

        private static readonly Color32 NORMAL_TEXT_COLOR = new Color32(83, 83, 83, 255);
        private static readonly Color32 HOVER_TEXT_COLOR = new Color32(255, 255, 255, 255);

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The cast throws InvalidCastException if another procedure is current, so this form
            // can only open during the design procedure.
            _procedureDesign = (ProcedureDesign)GameEntry.ProcedureComponent.CurrentProcedure;
            _uiController = _procedureDesign.UIController;
            _constantComponent = GameEntry.ConstantComponent;
            // The fields are refilled from the stored bounds on every open, which discards any
            // text left from an earlier, cancelled edit.
            OnEndEnter();
        }

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            Clear();
        }

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);
            // Clear runs after this call, and no shown code assigns the image and text fields it
            // uses other than through RecursionSetValue.
            root.RecursionSetValue(this);
            Clear();
        }

        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);
            _minXInput.onEndEdit.AddListener(OnEndEditMinXInputHandler);
            _maxXInput.onEndEdit.AddListener(OnEndEditMaxXInputHandler);
            _minYInput.onEndEdit.AddListener(OnEndEditMinYInputHandler);
            _maxYInput.onEndEdit.AddListener(OnEndEditMaxYInputHandler);
            _confirmBtn.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterConfirmBtnHandler);
            _confirmBtn.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitConfirmBtnHandler);
            _cancelBtn.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterCancelBtnHandler);
            _cancelBtn.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitCancelBtnHandler);
            _confirmBtn.onClick.AddListener(OnClickConfirmBtnHandler);
            _cancelBtn.onClick.AddListener(OnClickCancelBtnHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            _minXInput.onEndEdit.RemoveAllListeners();
            _maxXInput.onEndEdit.RemoveAllListeners();
            _minYInput.onEndEdit.RemoveAllListeners();
            _maxYInput.onEndEdit.RemoveAllListeners();
            _confirmBtn.RemoveAllEventTriggerHandlers();
            _confirmBtn.onClick.RemoveAllListeners();
            _cancelBtn.RemoveAllEventTriggerHandlers();
            _cancelBtn.onClick.RemoveAllListeners();
        }

        private void OnEndEditMinXInputHandler(string value)
        {
            // Minimum X is clamped into [MinVector, 0], so the left bound never passes the origin.
            // Text that is not an integer reverts to the saved minX instead.
            if (int.TryParse(value, out var num))
            {
                num = Mathf.Clamp(num, _constantComponent.MinVector, 0);
            }
            else
            {
                num = _procedureDesign.EfenceContent.minX;
            }
            // SetTextWithoutNotify rewrites the field without raising onValueChanged, so the field
            // always holds an integer once editing ends.
            _minXInput.SetTextWithoutNotify(num.ToString());
        }

        private void OnEndEditMaxXInputHandler(string value)
        {
            if (int.TryParse(value, out var num))
            {
                // The maximum has a floor of GridX * 100: with GridX 5, typing 300 becomes 500,
                // and anything above MaxVector drops to MaxVector.
                num = Mathf.Clamp(num, _procedureDesign.GridX * 100, _constantComponent.MaxVector);
            }
            else
            {
                num = _procedureDesign.EfenceContent.maxX;
            }
            _maxXInput.SetTextWithoutNotify(num.ToString());
        }

        private void OnEndEditMinYInputHandler(string value)
        {
            if (int.TryParse(value, out var num))
            {
                num = Mathf.Clamp(num, _constantComponent.MinVector, 0);
            }
            else
            {
                num = _procedureDesign.EfenceContent.minY;
            }
            _minYInput.SetTextWithoutNotify(num.ToString());
        }

        private void OnEndEditMaxYInputHandler(string value)
        {
            if (int.TryParse(value, out var num))
            {
                // The Y bound is limited by GridZ, with the same factor of 100 as the X side.
                num = Mathf.Clamp(num, _procedureDesign.GridZ * 100, _constantComponent.MaxVector);
            }
            else
            {
                num = _procedureDesign.EfenceContent.maxY;
            }
            _maxYInput.SetTextWithoutNotify(num.ToString());
        }

        /// <summary>
        /// Hover shows the hover image in place of the normal one and turns the label white; the
        /// exit handler reverses all three changes.
        /// </summary>
        private void OnPointerEnterConfirmBtnHandler(BaseEventData eventData)
        {
            _confirmNormal.SetActive(false);
            _confirmHover.SetActive(true);
            _confirmBtnTxt.color = HOVER_TEXT_COLOR;
        }

        private void OnPointerExitConfirmBtnHandler(BaseEventData eventData)
        {
            _confirmNormal.SetActive(true);
            _confirmHover.SetActive(false);
            _confirmBtnTxt.color = NORMAL_TEXT_COLOR;
        }

        private void OnPointerEnterCancelBtnHandler(BaseEventData eventData)
        {
            _cancelNormal.SetActive(false);
            _cancelHover.SetActive(true);
            _cancelBtnTxt.color = HOVER_TEXT_COLOR;
        }

        private void OnPointerExitCancelBtnHandler(BaseEventData eventData)
        {
            _cancelNormal.SetActive(true);
            _cancelHover.SetActive(false);
            _cancelBtnTxt.color = NORMAL_TEXT_COLOR;
        }

        private void OnClickConfirmBtnHandler()
        {
            // All four fields must parse, or the bounds stay unchanged and the form stays open.
            // The end-edit handlers leave an integer in each field, so this normally succeeds, but
            // the values are not clamped again here.
            if (int.TryParse(_minXInput.text, out var minX)
                && int.TryParse(_maxXInput.text, out var maxX)
                && int.TryParse(_minYInput.text, out var minY)
                && int.TryParse(_maxYInput.text, out var maxY))
            {
                _procedureDesign.SetEfence(minX, maxX, minY, maxY);
                _uiController.CloseEfenceForm();
            }
        }

        /// <summary>
        /// Cancel closes without saving, and OnEndEnter reloads the stored bounds on the next open.
        /// </summary>
        private void OnClickCancelBtnHandler()
        {
            _uiController.CloseEfenceForm();
        }

        private void OnEndEnter()
        {
            var efenceContent = _procedureDesign.EfenceContent;
            _minXInput.SetTextWithoutNotify(efenceContent.minX.ToString());
            _maxXInput.SetTextWithoutNotify(efenceContent.maxX.ToString());
            _minYInput.SetTextWithoutNotify(efenceContent.minY.ToString());
            _maxYInput.SetTextWithoutNotify(efenceContent.maxY.ToString());
        }

        /// <summary>
        /// Resets both buttons to their normal image and text colour, so a form closed while the
        /// pointer was over a button does not reopen still showing the hover state.
        /// </summary>
        private void Clear()
        {
            _confirmNormal.SetActive(true);
            _confirmHover.SetActive(false);
            _confirmBtnTxt.color = NORMAL_TEXT_COLOR;
            _cancelNormal.SetActive(true);
            _cancelHover.SetActive(false);
            _cancelBtnTxt.color = NORMAL_TEXT_COLOR;
        }
    }
}
