// Stand-in for Unity's UnityEngine.UI.Dropdown: a list of options and the chosen index. Setting value fires
// onValueChanged (SetValueWithoutNotify does not) and shows the option in captionText. No list is drawn, so a click
// ends here.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable, IPointerClickHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField]
            private string m_Text;

            public OptionData() { }

            public OptionData(string text) => m_Text = text;

            public string text
            {
                get => m_Text;
                set => m_Text = value;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField]
        private RectTransform m_Template;

        [SerializeField]
        private Text m_CaptionText;

        [SerializeField]
        private int m_Value;

        [SerializeField]
        private List<OptionData> m_Options = new List<OptionData>();

        [SerializeField]
        private DropdownEvent m_OnValueChanged = new DropdownEvent();

        /// <summary>The list's template; without one set, the child named Template, made (inactive) if missing.</summary>
        public RectTransform template
        {
            // Unity's getter just returns the field, while this stub finds a child named Template
            // or makes an inactive one.
            get
            {
                if (m_Template == null)
                {
                    var child = transform.Find("Template");
                    if (child == null)
                    {
                        var go = new GameObject("Template", typeof(RectTransform));
                        go.SetActive(false);
                        go.transform.SetParent(transform, false);
                        child = go.transform;
                    }
                    m_Template = child as RectTransform;
                }
                return m_Template;
            }
            set => m_Template = value;
        }

        /// <summary>The Text showing the chosen option; without one set, the child named Label.</summary>
        public Text captionText
        {
            // Unity's getter just returns the field, while here a child named Label is searched
            // for.
            get
            {
                if (m_CaptionText == null)
                {
                    var child = transform.Find("Label");
                    if (child != null) m_CaptionText = child.GetComponent<Text>();
                }
                return m_CaptionText;
            }
            set => m_CaptionText = value;
        }

        public List<OptionData> options
        {
            get => m_Options;
            set
            {
                m_Options = value;
                RefreshShownValue();
            }
        }

        public DropdownEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public int value
        {
            get => m_Value;
            set => Set(value, true);
        }

        public void SetValueWithoutNotify(int input) => Set(input, false);

        /// <summary>Keeps the index inside the options; with no options or no change nothing happens.</summary>
        private void Set(int input, bool sendCallback)
        {
            if (input == m_Value || options.Count == 0) return;
            m_Value = Mathf.Clamp(input, 0, options.Count - 1);
            RefreshShownValue();
            if (sendCallback) m_OnValueChanged.Invoke(m_Value);
        }

        public void RefreshShownValue()
        {
            var data = options.Count > 0 ? options[Mathf.Clamp(m_Value, 0, options.Count - 1)] : new OptionData();
            if (captionText != null) captionText.text = data.text ?? string.Empty;
        }

        public void AddOptions(List<string> options)
        {
            foreach (var option in options) this.options.Add(new OptionData(option));
            RefreshShownValue();
        }

        public void ClearOptions()
        {
            options.Clear();
            m_Value = 0;
            RefreshShownValue();
        }

        /// <summary>
        /// Empty here, where Unity opens the option list built from the template.
        /// </summary>
        public virtual void OnPointerClick(PointerEventData eventData) { }

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }
    }
}
