/*
 * Shows a one-off message dialog. ShowDialog first resets everything through Clear, then sets a
 * localized title and a single icon for the dialog kind. It turns on the one to three buttons the
 * mode needs, gives them localized labels and stores one callback per button, then sets the body
 * text and the caller's data. Hover handlers swap each button's normal and hover images and its
 * text color. A click fades the form out, closes it through the UI component, runs that button's
 * callback and clears again, while the base class's initialization order sets the view fields and
 * attaches the listeners.
 */
using System;
using DG.Tweening;
using GameFramework;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Extension = SyriLia.Common.Extension;

namespace SolraDor
{
    public sealed class MsgDialogForm : FormBase
    {
        /// <summary>
        /// Label color for a button at rest; Clear and every pointer-exit handler restore it.
        /// </summary>
        static readonly Color32 NORMAL_TEXT_COLOR = new Color32(83, 83, 83, 255);
        /// <summary>
        /// Label color while the pointer is over a button, shown on top of the hover image.
        /// </summary>
        static readonly Color32 HOVER_TEXT_COLOR = new Color32(255, 255, 255, 255);
        
        /// <summary>
        /// View references; they must all be set during InitComponents before Clear or any handler
        /// runs, since none of them is null-checked.
        /// </summary>
        Text _titleTxt;
        Text _contentTxt;
        Image _errorIcon;
        Image _failIcon;
        Image _normalIcon;
        Image _successIcon;
        Image _warningIcon;
        Button _leftBtn;
        Button _midBtn;
        Button _rightBtn;
        Text _leftBtnTxt;
        Text _midBtnTxt;
        Text _rightBtnTxt;
        Image _leftNormal;
        Image _leftHover;
        Image _midNormal;
        Image _midHover;
        Image _rightNormal;
        Image _rightHover;
        
        /// <summary>
        /// Callbacks for the three buttons, set per mode by SetDialogMode and nulled by Clear; a
        /// button the mode does not use keeps null, which the click handlers skip.
        /// </summary>
        GameFrameworkAction<object> _leftBtnAction;
        GameFrameworkAction<object> _midBtnAction;
        GameFrameworkAction<object> _rightBtnAction;
        
        /// <summary>
        /// Caller data from DialogParams, passed to the left and middle callbacks.
        /// </summary>
        object _userData;

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);
            
            // Runs before Clear because Clear touches every icon, button and text field.
            TransformUtility.RecursionSetValue(root, this);
            
            // Starts with every icon and button hidden, so nothing shows before ShowDialog.
            Clear();
        }

        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);
            
            // Pointer enter and exit are added as event triggers because Button's onClick reports
            // only clicks.
            _leftBtn.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterLeftBtnHandler);
            _leftBtn.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitLeftBtnHandler);
            _midBtn.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterMidBtnHandler);
            _midBtn.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitMidBtnHandler);
            _rightBtn.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterRightBtnHandler);
            _rightBtn.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitRightBtnHandler);
            
            _leftBtn.onClick.AddListener(OnLeftBtnClick);
            _midBtn.onClick.AddListener(OnMidBtnClick);
            _rightBtn.onClick.AddListener(OnRightBtnClick);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);
            
            _leftBtn.RemoveAllEventTriggerHandlers();
            _midBtn.RemoveAllEventTriggerHandlers();
            
            _leftBtn.onClick.RemoveAllListeners();
            _midBtn.onClick.RemoveAllListeners();
            _rightBtn.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Sets the whole form's opacity at once through the shared canvas group, the same one the
        /// fades drive.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            _canvasGroup.alpha = alpha;
        }

        public void ShowDialog(DialogParams dialogParams)
        {
            // Resets first so that no icon, button or callback from the previous dialog carries
            // over into this one.
            Clear();
            
            SetDialogType(dialogParams.dialogType);
            SetDialogMode(dialogParams.dialogMode, dialogParams.confirmAction, dialogParams.cancelAction, dialogParams.retryAction, dialogParams.yesAction, dialogParams.noAction);
            _contentTxt.text = dialogParams.content;
            _userData = dialogParams.userData;
        }
        
        void SetDialogType(DialogType dialogType)
        {
            // Maps the kind to a localization key and an icon; an unknown kind throws before the
            // title is set, leaving every icon hidden by the earlier Clear.
            var (titleKey, iconImg) = dialogType switch
            {
                DialogType.Normal => ("Message.DialogType.Normal", _normalIcon),
                DialogType.Success => ("Message.DialogType.Success", _successIcon),
                DialogType.Warn => ("Message.DialogType.Warn", _warningIcon),
                DialogType.Fail => ("Message.DialogType.Fail", _failIcon),
                DialogType.Error => ("Message.DialogType.Error", _errorIcon),
                _ => throw new ArgumentOutOfRangeException(nameof(dialogType), dialogType, null)
            };
            
            _titleTxt.text = GameEntry.LocalizationComponent.GetString(titleKey);
            // Only this icon ends up visible, as Clear has hidden the other four.
            iconImg.SetActive(true);
        }

        void SetDialogMode(DialogMode dialogMode, GameFrameworkAction<object> confirmAction, GameFrameworkAction<object> cancelAction, 
                           GameFrameworkAction<object> retryAction, GameFrameworkAction<object> yesAction, GameFrameworkAction<object> noAction)
        {
            var localization = GameEntry.LocalizationComponent;
            // Single-button modes use the middle button; two-button modes use left and right with
            // the affirming choice on the left; YesNoCancel fills all three as Yes, No and Cancel.
            // Only the callback matching each label is stored, so for example Confirm ignores
            // cancelAction.
            switch (dialogMode)
            {
                case DialogMode.Confirm:
                    _midBtn.SetActive(true);
                    _midBtnTxt.text = localization.GetString("Message.DialogBtn.Confirm");
                    _midBtnAction = confirmAction;
                    break;
                
                case DialogMode.Cancel:
                    _midBtn.SetActive(true);
                    _midBtnTxt.text = localization.GetString("Message.DialogBtn.Cancel");
                    _midBtnAction = cancelAction;
                    break;
                
                case DialogMode.ConfirmCancel:
                    _leftBtn.SetActive(true);
                    _leftBtnTxt.text = localization.GetString("Message.DialogBtn.Confirm");
                    _leftBtnAction = confirmAction;

                    _rightBtn.SetActive(true);
                    _rightBtnTxt.text = localization.GetString("Message.DialogBtn.Cancel");
                    _rightBtnAction = cancelAction;
                    break;
                
                case DialogMode.RetryCancel:
                    _leftBtn.SetActive(true);
                    _leftBtnTxt.text = localization.GetString("Message.DialogBtn.Retry");
                    _leftBtnAction = retryAction;

                    _rightBtn.SetActive(true);
                    _rightBtnTxt.text = localization.GetString("Message.DialogBtn.Cancel");
                    _rightBtnAction = cancelAction;
                    break;
                
                case DialogMode.Yes:
                    _midBtn.SetActive(true);
                    _midBtnTxt.text = localization.GetString("Message.DialogBtn.Yes");
                    _midBtnAction = yesAction;
                    break;
                
                case DialogMode.No:
                    _midBtn.SetActive(true);
                    _midBtnTxt.text = localization.GetString("Message.DialogBtn.No");
                    _midBtnAction = noAction;
                    break;
                
                case DialogMode.YesNo:
                    _leftBtn.SetActive(true);
                    _leftBtnTxt.text = localization.GetString("Message.DialogBtn.Yes");
                    _leftBtnAction = yesAction;

                    _rightBtn.SetActive(true);
                    _rightBtnTxt.text = localization.GetString("Message.DialogBtn.No");
                    _rightBtnAction = noAction;
                    break;
                
                case DialogMode.YesNoCancel:
                    _leftBtn.SetActive(true);
                    _leftBtnTxt.text = localization.GetString("Message.DialogBtn.Yes");
                    _leftBtnAction = yesAction;

                    _midBtn.SetActive(true);
                    _midBtnTxt.text = localization.GetString("Message.DialogBtn.No");
                    _midBtnAction = noAction;

                    _rightBtn.SetActive(true);
                    _rightBtnTxt.text = localization.GetString("Message.DialogBtn.Cancel");
                    _rightBtnAction = cancelAction;
                    break;
                
                // An unknown mode throws with all buttons still hidden.
                default:
                    throw new ArgumentOutOfRangeException(nameof(dialogMode), dialogMode, null);
            }
        }
        
        /// <summary>
        /// Hover look: hides the normal image, shows the hover one and switches to the hover color;
        /// the matching exit handler reverses exactly these three steps.
        /// </summary>
        void OnPointerEnterLeftBtnHandler(BaseEventData eventData)
        {
            _leftNormal.SetActive(false);
            _leftHover.SetActive(true);
            _leftBtnTxt.color = HOVER_TEXT_COLOR;
        }

        void OnPointerExitLeftBtnHandler(BaseEventData eventData)
        {
            _leftNormal.SetActive(true);
            _leftHover.SetActive(false);
            _leftBtnTxt.color = NORMAL_TEXT_COLOR;
        }
        
        void OnPointerEnterMidBtnHandler(BaseEventData eventData)
        {
            _midNormal.SetActive(false);
            _midHover.SetActive(true);
            _midBtnTxt.color = HOVER_TEXT_COLOR;
        }

        void OnPointerExitMidBtnHandler(BaseEventData eventData)
        {
            _midNormal.SetActive(true);
            _midHover.SetActive(false);
            _midBtnTxt.color = NORMAL_TEXT_COLOR;
        }
        
        void OnPointerEnterRightBtnHandler(BaseEventData eventData)
        {
            _rightNormal.SetActive(false);
            _rightHover.SetActive(true);
            _rightBtnTxt.color = HOVER_TEXT_COLOR;
        }

        void OnPointerExitRightBtnHandler(BaseEventData eventData)
        {
            _rightNormal.SetActive(true);
            _rightHover.SetActive(false);
            _rightBtnTxt.color = NORMAL_TEXT_COLOR;
        }

        /// <summary>
        /// The callback field is read when the fade ends, not at the click, and Close nulls it
        /// afterwards through Clear.
        /// </summary>
        void OnLeftBtnClick()
        {
            Close(() => _leftBtnAction?.Invoke(_userData));
        }
        
        void OnMidBtnClick()
        {
            Close(() => _midBtnAction?.Invoke(_userData));
        }
        
        void OnRightBtnClick()
        {
            Close(() => _rightBtnAction?.Invoke(this));
        }
        
        /// <summary>
        /// Fades out, then in this order closes the form, runs the button's callback and resets;
        /// the callback runs before Clear nulls the stored actions.
        /// </summary>
        void Close(Action onComplete)
        {
            DoHideFade(() =>
            {
                GameEntry.UIComponent.CloseUIFormSafely(UIFormID.MsgDialogForm);
                onComplete?.Invoke();
                Clear();
            });
        }
        
        /// <summary>
        /// Returns the form to a blank state with no icon, no button, no callbacks, and every
        /// button in its normal look and text color. Hover state is reset as well, so a button that
        /// was closed while hovered does not reopen highlighted. Title, body text and _userData are
        /// left as they are, and the next ShowDialog overwrites them.
        /// </summary>
        void Clear()
        {
            _errorIcon.SetActive(false);
            _failIcon.SetActive(false);
            _normalIcon.SetActive(false);
            _successIcon.SetActive(false);
            _warningIcon.SetActive(false);
            
            _leftBtn.SetActive(false);
            _leftNormal.SetActive(true);
            _leftHover.SetActive(false);
            _leftBtnTxt.color = NORMAL_TEXT_COLOR;
            
            _midBtn.SetActive(false);
            _midNormal.SetActive(true);
            _midHover.SetActive(false);
            _midBtnTxt.color = NORMAL_TEXT_COLOR;
            
            _rightBtn.SetActive(false);
            _rightNormal.SetActive(true);
            _rightHover.SetActive(false);
            _rightBtnTxt.color = NORMAL_TEXT_COLOR;
            
            _leftBtnAction = null;
            _midBtnAction = null;
            _rightBtnAction = null;
        }
    }
}
