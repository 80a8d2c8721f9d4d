/*
 * Represents one entry of a popup list owned by a PopupForm: after Init it forwards pointer enter
 * and exit to that form, and it reports presses through PointerDownCallback. Disabled entries are
 * dimmed by lowering the alpha of their colour image, label and icon. SetColor keeps that dim
 * level when the colour is changed later.
 */
using SyriLia.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SolraDor
{
    public class PopupItem : MonoBehaviour
    {
        /// <summary>
        /// Alpha applied to a disabled entry; enabled entries use 1.
        /// </summary>
        private const float DISABLE_COLOR_ALPHA = 0.5f;

        private PopupForm _popupForm = null;

        private Image _colorImg = null;

        private Text _labelTxt = null;

        private Image _iconImg = null;

        private bool _disable = false;

        private void OnDestroy()
        {
            RemoveListeners();
        }

        public bool Disable
        {
            get { return _disable; }

            set
            {
                // Example: Disable = true sets alpha 0.5 on each graphic that is present. A later
                // SetColor(red) still yields red at alpha 0.5, because SetColor reads _disable.
                float alpha = value ? DISABLE_COLOR_ALPHA : 1f;

                if (_colorImg != null)
                {
                    _colorImg.SetColor(pA: alpha);
                }

                if (_labelTxt != null)
                {
                    _labelTxt.SetColor(pA: alpha);
                }

                if (_iconImg != null)
                {
                    _iconImg.SetColor(pA: alpha);
                }

                _disable = value;
            }
        }

        public System.Action<PopupItem> PointerDownCallback = null;

        public void Init(PopupForm popupForm)
        {
            _popupForm = popupForm;

            // Nothing else in this class assigns the image and text fields, so the null checks
            // elsewhere cover any children this call leaves unset.
            transform.RecursionSetValue(this);

            AddListeners();

            _disable = false;
        }

        public void Init(PopupForm popupForm, string labelStr, Sprite iconSprite)
        {
            _popupForm = popupForm;

            transform.RecursionSetValue(this);

            AddListeners();

            if (_labelTxt != null)
            {
                _labelTxt.text = labelStr;
            }

            if (_iconImg != null)
            {
                _iconImg.sprite = iconSprite;
            }

            _disable = false;
        }

        public void SetColor(Color color)
        {
            // Only the RGB of the passed colour is kept; its alpha always follows the disabled
            // state.
            color.a = _disable ? DISABLE_COLOR_ALPHA : 1f;

            _colorImg.color = color;
        }

        private void AddListeners()
        {
            transform.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnter);
            transform.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExit);
            transform.AddEventTriggerHandler(EventTriggerType.PointerDown, OnPointerDown);
        }

        private void RemoveListeners()
        {
            transform.RemoveAllEventTriggerHandlers();
        }

        private void OnPointerEnter(BaseEventData eventData)
        {
            _popupForm.OnPointerEnter(this);
        }

        private void OnPointerExit(BaseEventData eventData)
        {
            _popupForm.OnPointerExit(this);
        }

        /// <summary>
        /// Fires whether or not the entry is disabled, and does nothing when no callback is set.
        /// </summary>
        private void OnPointerDown(BaseEventData eventData)
        {
            if (PointerDownCallback != null)
            {
                PointerDownCallback(this);
            }
        }
    }
}
