/*
 * Shows the preview toolbar: a title with the scenario name, and buttons that open the case list,
 * toggle the drone info, settings, check and hot key panels, and leave the module. Each panel
 * button opens or closes its form through the UI component. It records the opened form on the
 * current ProcedurePreview and clears that reference once the form closes. The procedure is
 * fetched on every open, so the handlers rely on this form being shown during the preview
 * procedure.
 */
using DG.Tweening;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class PreviewMainForm : FormBase
    {
        /// <summary>
        /// The component fields have no other assignment in this class, and AddListeners uses them
        /// without null checks, so they must be filled before listeners are added.
        /// </summary>
        private Text _titleTxt;
        private Button _caseBtn;
        private Button _dronePanelBtn;
        private Button _settingBtn;
        private Button _checkBtn;
        private Button _hotKeyBtn;
        private Button _exitBtn;
        /// <summary>
        /// Caption faded in while the pointer is over the exit button and faded out when it leaves.
        /// </summary>
        private CanvasGroup _exitDes;

        /// <summary>
        /// The toggle handlers write opened panels into this procedure and clear them on close, so
        /// the procedure's form fields follow which panels are up.
        /// </summary>
        private ProcedurePreview _procedurePreview;

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // The cast assumes ProcedurePreview is the current procedure whenever this form opens;
            // any other procedure makes it throw.
            _procedurePreview = (ProcedurePreview)GameEntry.ProcedureComponent.CurrentProcedure;
        }

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);

            root.RecursionSetValue(this);
        }

        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);

            _caseBtn.onClick.AddListener(OnClickCaseBtnHandler);
            _dronePanelBtn.onClick.AddListener(OnClickDronePanelBtnHandler);
            _settingBtn.onClick.AddListener(OnClickSettingBtnHandler);
            _checkBtn.onClick.AddListener(OnClickCheckBtnHandler);
            _hotKeyBtn.onClick.AddListener(OnClickHotKeyBtnHandler);
            _exitBtn.onClick.AddListener(OnExitBtnHandler);

            // Hover is caught with event triggers because onClick reports only clicks.
            _exitBtn.AddEventTriggerHandler(UnityEngine.EventSystems.EventTriggerType.PointerEnter, OnPointerEnterExitBtnHandler);
            _exitBtn.AddEventTriggerHandler(UnityEngine.EventSystems.EventTriggerType.PointerExit, OnPointerExitExitBtnHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);

            _caseBtn.onClick.RemoveAllListeners();
            _dronePanelBtn.onClick.RemoveAllListeners();
            _settingBtn.onClick.RemoveAllListeners();
            _checkBtn.onClick.RemoveAllListeners();
            _hotKeyBtn.onClick.RemoveAllListeners();
            _exitBtn.onClick.RemoveAllListeners();
        }

        public void SetCaseName(string caseName)
        {
            _titleTxt.text = caseName;
        }

        private void OnClickCaseBtnHandler()
        {
            GameEntry.UIComponent.OpenUIForm(UIFormID.ExeCasesForm, null);
        }

        private void OnClickDronePanelBtnHandler()
        {
            var ui = GameEntry.UIComponent;
            // Checking for a form that is open or still loading means a click during loading takes
            // the close branch rather than requesting a second copy.
            if (ui.HasOrIsLoadingUIFrom(UIFormID.DroneInfoForm))
            {
                ui.CloseUIFormSafely(UIFormID.DroneInfoForm, _ =>
                {
                    // Runs after the close completes, so the procedure's reference is dropped only
                    // once the form is gone.
                    _procedurePreview.DroneInfoForm = null;
                });
            }
            else
            {
                ui.OpenUIForm(UIFormID.DroneInfoForm, uiFormLogic =>
                {
                    // The reference is stored only if the returned logic really is a
                    // DroneInfoForm; otherwise the procedure's field keeps its old value.
                    if (uiFormLogic is DroneInfoForm droneInfoForm)
                    {
                        _procedurePreview.DroneInfoForm = droneInfoForm;
                    }
                });
            }
        }

        private void OnClickSettingBtnHandler()
        {
            // Same toggle as the drone panel, tracked in the procedure's SettingForm field.
            var ui = GameEntry.UIComponent;
            if (ui.HasOrIsLoadingUIFrom(UIFormID.SettingForm))
            {
                ui.CloseUIFormSafely(UIFormID.SettingForm, _ =>
                {
                    _procedurePreview.SettingForm = null;
                });
            }
            else
            {
                ui.OpenUIForm(UIFormID.SettingForm, uiFormLogic =>
                {
                    if (uiFormLogic is SettingForm settingForm)
                    {
                        _procedurePreview.SettingForm = settingForm;
                    }
                });
            }
        }

        private void OnClickCheckBtnHandler()
        {
            var ui = GameEntry.UIComponent;
            if (ui.HasOrIsLoadingUIFrom(UIFormID.CheckForm))
            {
                ui.CloseUIFormSafely(UIFormID.CheckForm, _ =>
                {
                    _procedurePreview.CheckForm = null;
                });
            }
            else
            {
                ui.OpenUIForm(UIFormID.CheckForm, uiFormLogic =>
                {
                    if (uiFormLogic is CheckForm checkForm)
                    {
                        _procedurePreview.CheckForm = checkForm;
                    }
                });
            }
        }

        private void OnClickHotKeyBtnHandler()
        {
            var ui = GameEntry.UIComponent;
            if (ui.HasOrIsLoadingUIFrom(UIFormID.HotKeyForm))
            {
                ui.CloseUIFormSafely(UIFormID.HotKeyForm, _ =>
                {
                    _procedurePreview.HotKeyForm = null;
                });
            }
            else
            {
                ui.OpenUIForm(UIFormID.HotKeyForm, uiFormLogic =>
                {
                    if (uiFormLogic is HotKeyForm hotKeyForm)
                    {
                        _procedurePreview.HotKeyForm = hotKeyForm;
                    }
                });
            }
        }

        private void OnExitBtnHandler()
        {
            // Leaving the module is handed entirely to the procedure, with no argument.
            _procedurePreview.ExitModule(null);
        }

        private void OnPointerEnterExitBtnHandler(UnityEngine.EventSystems.BaseEventData _)
        {
            _exitDes.FadeToAlpha(1f, 0.2f);
        }

        private void OnPointerExitExitBtnHandler(UnityEngine.EventSystems.BaseEventData _)
        {
            _exitDes.FadeToAlpha(0f, 0.2f);
        }
    }

}
