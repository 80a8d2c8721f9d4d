/*
 * Runs the login screen. On open it animates the saved account and password into their fields. As
 * each edit ends, focus moves from account to password to the login button. On login it trims the
 * credentials and submits them through the login procedure, then moves on to the module menu. All
 * navigation and sign-in work goes through the ProcedureLogin passed to OnOpenForm, so the form
 * must be opened that way before its buttons are used.
 */
using DG.Tweening;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SolraDor
{
    public class LoginForm : FormBase
    {
        private Button _msgBtn;
        private Button _lanBtn;
        private Button _acctSetBtn;
        private Button _exitLoginBtn;
        private InputField _acctInput;
        private InputField _passInput;
        private Toggle _remTog;
        private Button _forgotPassBtn;
        private Button _loginBtn;
        private Text _versionTxt;

        private ProcedureLogin _procedureLogin;

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);

            // Runs after the base setup. No other line in this class assigns the control fields
            // that AddListeners then uses.
            root.RecursionSetValue(this);
        }

        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);

            _msgBtn.onClick.AddListener(OnClickMsgBtnHandler);
            _lanBtn.onClick.AddListener(OnClickLanBtnHandler);
            _acctSetBtn.onClick.AddListener(OnClickAcctSetBtnHandler);
            _exitLoginBtn.onClick.AddListener(OnClickExitLoginBtnHandler);

            _acctInput.onEndEdit.AddListener(OnEndEditAcctInputHandler);
            _passInput.onEndEdit.AddListener(OnEndEditPassInputHandler);
            _forgotPassBtn.onClick.AddListener(OnClickForgotPassBtnHandler);
            _loginBtn.onClick.AddListener(OnClickLoginBtnHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);

            // RemoveAllListeners clears every listener on these events, including any added
            // outside this class.
            _msgBtn.onClick.RemoveAllListeners();
            _lanBtn.onClick.RemoveAllListeners();
            _acctSetBtn.onClick.RemoveAllListeners();
            _exitLoginBtn.onClick.RemoveAllListeners();

            _acctInput.onEndEdit.RemoveAllListeners();
            _passInput.onEndEdit.RemoveAllListeners();
            _forgotPassBtn.onClick.RemoveAllListeners();
            _loginBtn.onClick.RemoveAllListeners();
        }

        public void OnOpenForm(ProcedureLogin procedureLogin, string version, string account, string password)
        {
            _procedureLogin = procedureLogin;
            _versionTxt.text = "V " + version;
            // Killing running tweens first keeps a reopen from leaving two animations writing the
            // same field.
            _acctInput.DOKill();
            // Over one second, at constant speed, the text changes from its current value to the
            // saved one. Writing without notify keeps onValueChanged from firing at each step.
            DoTextWithoutNotify(_acctInput, account, 1f).SetEase(Ease.Linear).SetAutoKill();

            _passInput.DOKill();
            DoTextWithoutNotify(_passInput, password, 1f).SetEase(Ease.Linear).SetAutoKill();
        }

        private void OnClickMsgBtnHandler()
        {
        }

        private void OnClickLanBtnHandler()
        {
            _procedureLogin.OpenLanguageForm();
        }

        private void OnClickAcctSetBtnHandler()
        {
        }

        private void OnClickExitLoginBtnHandler()
        {
            _procedureLogin.Quit();
        }

        private void OnEndEditAcctInputHandler(string value)
        {
            // Ending the account edit moves focus to the password field, and ending that moves it
            // to the login button.
            _passInput.Select();
        }

        private void OnEndEditPassInputHandler(string value)
        {
            _loginBtn.Select();
        }

        private void OnClickForgotPassBtnHandler()
        {
        }

        private void OnClickLoginBtnHandler()
        {
            // Only trailing whitespace is trimmed. The trimmed text is written back so the fields
            // show exactly what is submitted.
            var account = _acctInput.text.TrimEnd();
            _acctInput.SetTextWithoutNotify(account);
            var password = _passInput.text.TrimEnd();
            _passInput.SetTextWithoutNotify(password);

            // The remember toggle's state is passed along with the credentials. The success
            // callback moves to the module menu.
            _procedureLogin.Login(account, password, _remTog.isOn, () =>
            {
                _procedureLogin.ToProcedureModuleMenu();
            });
        }

        private static Tweener DoTextWithoutNotify(InputField target, string endValue, float duration)
        {
            // The getter and setter work on the field's text directly, so the tween starts from
            // whatever text is showing when it begins.
            var t = DOTween.To(() => target.text,
                value => target.SetTextWithoutNotify(value), endValue, duration);
            // SetTarget ties the tween to the field, so the DOKill calls in OnOpenForm can find
            // and stop it.
            t.SetTarget(target).SetOptions(true);
            return t;
        }
    }
}
