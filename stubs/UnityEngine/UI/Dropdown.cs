// Stand-in for Unity's UnityEngine.UI.Dropdown: a list of options and the chosen index. Setting value fires
// onValueChanged (SetValueWithoutNotify does not) and shows the option in captionText. No list is drawn: Show and
// Hide only mark it expanded.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Dropdown : Selectable, IPointerClickHandler, ISubmitHandler, ICancelHandler
    {
        [Serializable]
        public class OptionData
        {
            [SerializeField]
            private string m_Text;

            [SerializeField]
            private Sprite m_Image;

            public OptionData() { }

            public OptionData(string text) => m_Text = text;

            public OptionData(Sprite image) => m_Image = image;

            public OptionData(string text, Sprite image)
            {
                m_Text = text;
                m_Image = image;
            }

            public string text
            {
                get => m_Text;
                set => m_Text = value;
            }

            public Sprite image
            {
                get => m_Image;
                set => m_Image = value;
            }
        }

        [Serializable]
        public class OptionDataList
        {
            [SerializeField]
            private List<OptionData> m_Options = new List<OptionData>();

            public List<OptionData> options
            {
                get => m_Options;
                set => m_Options = value;
            }
        }

        [Serializable]
        public class DropdownEvent : UnityEvent<int> { }

        [SerializeField]
        private RectTransform m_Template;

        [SerializeField]
        private Text m_CaptionText;

        [SerializeField]
        private Image m_CaptionImage;

        [SerializeField]
        private Text m_ItemText;

        [SerializeField]
        private Image m_ItemImage;

        [SerializeField]
        private int m_Value;

        [SerializeField]
        private OptionDataList m_Options = new OptionDataList();

        [SerializeField]
        private DropdownEvent m_OnValueChanged = new DropdownEvent();

        [SerializeField]
        private float m_AlphaFadeSpeed = 0.15f;

        /// <summary>The list's template; without one set, the child named Template, made (inactive) if missing.</summary>
        public RectTransform template
        {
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

        public Image captionImage
        {
            get => m_CaptionImage;
            set => m_CaptionImage = value;
        }

        public Text itemText
        {
            get => m_ItemText;
            set => m_ItemText = value;
        }

        public Image itemImage
        {
            get => m_ItemImage;
            set => m_ItemImage = value;
        }

        public List<OptionData> options
        {
            get => m_Options.options;
            set
            {
                m_Options.options = value;
                RefreshShownValue();
            }
        }

        public DropdownEvent onValueChanged
        {
            get => m_OnValueChanged;
            set => m_OnValueChanged = value;
        }

        public float alphaFadeSpeed
        {
            get => m_AlphaFadeSpeed;
            set => m_AlphaFadeSpeed = value;
        }

        public bool IsExpanded { get; private set; }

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
            if (m_CaptionImage != null)
            {
                m_CaptionImage.sprite = data.image;
                m_CaptionImage.enabled = data.image != null;
            }
        }

        public void AddOptions(List<OptionData> options)
        {
            this.options.AddRange(options);
            RefreshShownValue();
        }

        public void AddOptions(List<string> options)
        {
            foreach (var option in options) this.options.Add(new OptionData(option));
            RefreshShownValue();
        }

        public void AddOptions(List<Sprite> options)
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

        public void Show()
        {
            if (!IsActive() || !IsInteractable()) return;
            IsExpanded = true;
        }

        public void Hide() => IsExpanded = false;

        public virtual void OnPointerClick(PointerEventData eventData) => Show();

        public virtual void OnSubmit(BaseEventData eventData) => Show();

        public virtual void OnCancel(BaseEventData eventData) => Hide();

        protected override void Start()
        {
            base.Start();
            RefreshShownValue();
        }

        protected override void OnDisable()
        {
            Hide();
            base.OnDisable();
        }
    }
}
