/*
 * Dialog for changing the grid size of the current ProcedureDesign. On open it shows GridX and
 * GridZ in two input fields. Each end-edit handler clamps the typed number into the allowed grid
 * range or restores the stored size. Confirm passes both numbers to SetGridSize and closes through
 * the UIController. The second field edits GridZ, and button hover handling and Clear work as in
 * the efence dialog.
 */
using SolraDor.Design;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SolraDor
{
    public class GridSizeForm : FormBase
    {
        private InputField _gridXInput;
        private InputField _gridYInput;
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
            // The cast throws if ProcedureDesign is not the current procedure.
            _procedureDesign = (ProcedureDesign)GameEntry.ProcedureComponent.CurrentProcedure;
            _uiController = _procedureDesign.UIController;
            _constantComponent = GameEntry.ConstantComponent;
            // Reloading GridX and GridZ on every open discards text left from a cancelled edit.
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
            root.RecursionSetValue(this);
            // Clear touches the button images, so it runs only after RecursionSetValue has been
            // given the root.
            Clear();
        }

        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);
            _gridXInput.onEndEdit.AddListener(OnEndEditGridXInputHandler);
            _gridYInput.onEndEdit.AddListener(OnEndEditGridYInputHandler);
            _confirmBtn.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterConfirmBtnHandler);
            _confirmBtn.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitConfirmBtnHandler);
            _cancelBtn.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterCancelBtnHandler);
            _cancelBtn.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitCancelBtnHandler);
            _confirmBtn.onClick.AddListener(OnClickConfirmBtnHandler);
            _cancelBtn.onClick.AddListener(OnClickCancelBtnHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            _gridXInput.onEndEdit.RemoveAllListeners();
            _gridYInput.onEndEdit.RemoveAllListeners();
        }

        private void OnEndEditGridXInputHandler(string value)
        {
            if (GameUtility.TryToIntWithCur(value, out var num))
            {
                // A parsed value is clamped into [MinGridSize, MaxGridSize]. If parsing fails, the
                // field falls back to the current GridX, so it never keeps unusable text.
                num = Mathf.Clamp(num, _constantComponent.MinGridSize, _constantComponent.MaxGridSize);
            }
            else
            {
                num = _procedureDesign.GridX;
            }
            _gridXInput.SetTextWithoutNotify(num.ToString());
        }

        private void OnEndEditGridYInputHandler(string value)
        {
            if (GameUtility.TryToIntWithCur(value, out var num))
            {
                // Same rule as the X field, but the fallback is GridZ because this field edits the
                // Z size.
                num = Mathf.Clamp(num, _constantComponent.MinGridSize, _constantComponent.MaxGridSize);
            }
            else
            {
                num = _procedureDesign.GridZ;
            }
            _gridYInput.SetTextWithoutNotify(num.ToString());
        }

        /// <summary>
        /// Pointer enter swaps in the hover image and white text; pointer exit puts back the normal
        /// image and grey text.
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
            // Both fields must parse, or nothing is applied and the form stays open. The numbers
            // are not clamped here, so only the end-edit handlers enforce the range.
            if (GameUtility.TryToIntWithCur(_gridXInput.text, out var x) && GameUtility.TryToIntWithCur(_gridYInput.text, out var y))
            {
                _procedureDesign.SetGridSize(x, y);
                _uiController.CloseGridSizeForm();
            }
        }

        /// <summary>
        /// Closing here leaves GridX and GridZ unchanged.
        /// </summary>
        private void OnClickCancelBtnHandler()
        {
            _uiController.CloseGridSizeForm();
        }

        private void OnEndEnter()
        {
            var x = _procedureDesign.GridX;
            var y = _procedureDesign.GridZ;
            _gridXInput.SetTextWithoutNotify(x.ToString());
            _gridYInput.SetTextWithoutNotify(y.ToString());
        }

        /// <summary>
        /// Restores the normal images and label colours so a form closed while hovered does not
        /// reopen highlighted.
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
