// Stand-in for Unity's UnityEngine.UI.InputField. Setting text fires onValueChanged (SetTextWithoutNotify does
// not) and shows it in textComponent. A click, Select or ActivateInputField starts an edit; while it is being edited,
// typed characters are added, Return submits (onSubmit) and Escape cancels, and either, or losing the selection,
// ends the edit with onEndEdit.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : Selectable, IPointerClickHandler, IUpdateSelectedHandler
    {
        public enum ContentType
        {
            Standard,
            Autocorrected,
            IntegerNumber,
            DecimalNumber,
            Alphanumeric,
            Name,
            EmailAddress,
            Password,
            Pin,
            Custom
        }

        [Serializable]
        public class SubmitEvent : UnityEvent<string> { }

        [Serializable]
        public class OnChangeEvent : UnityEvent<string> { }

        [SerializeField]
        protected Text m_TextComponent;

        [SerializeField]
        protected Graphic m_Placeholder;

        [SerializeField]
        protected string m_Text = string.Empty;

        private string _originalText = string.Empty;
        private bool _wasCanceled;

        public ContentType contentType { get; set; } = ContentType.Standard;

        public SubmitEvent onEndEdit { get; set; } = new SubmitEvent();

        public SubmitEvent onSubmit { get; set; } = new SubmitEvent();

        public OnChangeEvent onValueChanged { get; set; } = new OnChangeEvent();

        public bool isFocused { get; private set; }

        /// <summary>The Text showing the value; without one set, the first Text child that is not the placeholder.</summary>
        public Text textComponent
        {
            get
            {
                if (m_TextComponent == null)
                {
                    foreach (var text in GetComponentsInChildren<Text>(true))
                    {
                        if (text == m_Placeholder || text.gameObject == gameObject || text.name == "Placeholder") continue;
                        m_TextComponent = text;
                        break;
                    }
                }
                return m_TextComponent;
            }
            set => m_TextComponent = value;
        }

        public Graphic placeholder
        {
            get
            {
                if (m_Placeholder == null)
                {
                    var child = transform.Find("Placeholder");
                    if (child != null) m_Placeholder = child.GetComponent<Graphic>();
                }
                return m_Placeholder;
            }
            set => m_Placeholder = value;
        }

        public string text
        {
            get => m_Text;
            set => SetText(value, true);
        }

        public void SetTextWithoutNotify(string input) => SetText(input, false);

        protected virtual void SetText(string value, bool sendCallback)
        {
            value ??= string.Empty;
            if (m_Text == value) return;
            m_Text = value;
            if (sendCallback) onValueChanged.Invoke(m_Text);
            UpdateLabel();
        }

        /// <summary>Shows the value (masked for passwords) in the text component and the placeholder only when it is empty.</summary>
        protected void UpdateLabel()
        {
            var label = textComponent;
            if (label != null)
                label.text = contentType == ContentType.Password || contentType == ContentType.Pin ? new string('*', m_Text.Length) : m_Text;
            var hint = placeholder;
            if (hint != null) hint.enabled = m_Text.Length == 0;
        }

        public void ActivateInputField()
        {
            if (!IsActive() || !IsInteractable() || isFocused) return;
            if (EventSystem.current != null && EventSystem.current.currentSelectedGameObject != gameObject)
                EventSystem.current.SetSelectedGameObject(gameObject);
            _originalText = m_Text;
            _wasCanceled = false;
            isFocused = true;
        }

        /// <summary>Ends the edit: a cancelled edit restores the text it started with, then onEndEdit gets the text.</summary>
        public void DeactivateInputField()
        {
            if (!isFocused) return;
            isFocused = false;
            if (_wasCanceled) SetText(_originalText, true);
            onEndEdit.Invoke(m_Text);
        }

        public override void OnSelect(BaseEventData eventData)
        {
            base.OnSelect(eventData);
            ActivateInputField();
        }

        public override void OnDeselect(BaseEventData eventData)
        {
            DeactivateInputField();
            base.OnDeselect(eventData);
        }

        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            ActivateInputField();
        }

        /// <summary>
        /// While editing, the characters typed this frame (Input.inputString) are added one by one, backspace deletes
        /// the last, Return submits (onSubmit) and ends the edit, and Escape cancels it.
        /// </summary>
        public virtual void OnUpdateSelected(BaseEventData eventData)
        {
            if (!isFocused) return;
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                _wasCanceled = true;
                DeactivateInputField();
                eventData.Use();
                return;
            }
            var submit = Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.KeypadEnter);
            foreach (var ch in Input.inputString)
            {
                if (ch == '\b')
                {
                    if (m_Text.Length > 0) SetText(m_Text.Substring(0, m_Text.Length - 1), true);
                }
                else if (ch == '\n' || ch == '\r')
                {
                    submit = true;
                }
                else if (!char.IsControl(ch))
                {
                    SetText(m_Text + ch, true);
                }
            }
            if (submit)
            {
                onSubmit.Invoke(m_Text);
                DeactivateInputField();
            }
            eventData.Use();
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            UpdateLabel();
        }

        protected override void OnDisable()
        {
            isFocused = false;
            base.OnDisable();
        }
    }
}
