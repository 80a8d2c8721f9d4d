/*
 * Builds a list of language toggles that act as a single-choice group, passes the chosen language
 * to the login procedure, and shows a restart hint when the choice differs from the language
 * active when the list was built. The close and restart buttons hand control back to the same
 * procedure. OnOpenForm must run before any click, because every handler goes through the stored
 * procedure.
 */
using System.Collections.Generic;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class LanguageForm : FormBase
    {
        /// <summary>
        /// Also serves as the built-once flag. Once it holds toggles, later OnOpenForm calls skip
        /// both creating toggles and laying out the hint.
        /// </summary>
        private readonly List<Toggle> _languageTogs = new List<Toggle>();

        private Button _closeBtn;
        private RectTransform _content;
        private Toggle _togPrefab;
        private RectTransform _tip;
        private Image _tipIcon;
        private Text _tipTxt;
        private Button _restartBtn;

        private ProcedureLogin _procedureLogin;

        private LocalizationComponent _localizationComponent;

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);
            // AddListeners reads the button fields directly, so they must already be set when it
            // runs. InitComponents hands this form to root.RecursionSetValue before that.
            root.RecursionSetValue(this);
        }

        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);
            _closeBtn.onClick.AddListener(OnClickCloseBtnHandler);
            _restartBtn.onClick.AddListener(OnClickRestartBtnHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);
            _closeBtn.onClick.RemoveAllListeners();
            _restartBtn.onClick.RemoveAllListeners();
        }

        public void OnOpenForm(ProcedureLogin procedureLogin, GameFramework.Localization.Language[] languages,
            GameFramework.Localization.Language curLanguage)
        {
            _procedureLogin = procedureLogin;
            _localizationComponent = GameEntry.LocalizationComponent;
            // On a repeat open only the procedure and localization references are refreshed. The
            // toggle lambdas keep the languages and curLanguage captured on the first call, while
            // _procedureLogin is read from the field at click time.
            if (_languageTogs.Count > 0)
            {
                return;
            }

            foreach (var language in languages)
            {
                var tog = Instantiate(_togPrefab, _content);
                tog.SetActive(true);
                var key = string.Format("Language.{0}", language);
                tog.GetComponentInChildren<Text>().text = _localizationComponent.GetString(key);
                tog.SetIsOnWithoutNotify(curLanguage == language);
                _languageTogs.Add(tog);
                tog.onValueChanged.AddListener(value =>
                {
                    if (value)
                    {
                        _languageTogs.ForEach(languageTog =>
                        {
                            // Other selected toggles are cleared without notify, so their handlers
                            // do not run. Together with the else branch below, this keeps exactly
                            // one toggle on.
                            if (languageTog != tog && languageTog.isOn)
                            {
                                languageTog.SetIsOnWithoutNotify(false);
                            }
                        });
                        _procedureLogin.SetLanguage(language);
                        if (curLanguage != language)
                        {
                            // Places the hint just below the list: with the content at y 0 and a
                            // height of 300, the tip lands at y -300.
                            float y = _content.anchoredPosition.y - _content.sizeDelta.y;
                            _tip.anchoredPosition = new Vector3(0, y);
                            _tip.SetActive(true);
                        }
                        else
                        {
                            _tip.SetActive(false);
                        }
                    }
                    else
                    {
                        // A direct attempt to switch off the selected toggle is undone, so the
                        // group can never be left with nothing selected.
                        tog.SetIsOnWithoutNotify(true);
                    }
                });
            }

            var rectTransform = _tipTxt.GetComponent<RectTransform>();
            // Sizes the hint text to its measured width and centres it, then places the icon fully
            // to its left. For w 200 and an icon 30 wide, the icon's x is -100 - 30 = -130.
            var w = GameUtility.GetWidth(_tipTxt, _tipTxt.text, 0, -1);
            var size = rectTransform.sizeDelta;
            size.x = w;
            rectTransform.sizeDelta = size;
            rectTransform.anchoredPosition = new Vector2(0, 0);
            rectTransform = _tipIcon.GetComponent<RectTransform>();
            rectTransform.anchoredPosition = new Vector2(-w * 0.5f - rectTransform.sizeDelta.x, 0);
        }

        private void OnClickCloseBtnHandler() => _procedureLogin.CloseLanguageForm();

        private void OnClickRestartBtnHandler() => _procedureLogin.Restart();
    }
}
