/*
 * Drives the login screen. On entry it opens the login form, filled with the build version and
 * with the account and password taken from saved settings or, when none are saved, from localized
 * defaults. It passes itself to the forms it opens. Its public methods check credentials against
 * the User data table, save them, store a language choice, move on to the module menu, or quit and
 * restart. The FSM owner is stored on entry because the state change happens later, from a close
 * callback.
 */
using System;
using UnityGameFramework.Runtime;
using GameFramework.Fsm;
using GameFramework.Localization;

namespace SolraDor
{
    public class ProcedureLogin : GameFramework.Procedure.ProcedureBase
    {
        private IFsm<GameFramework.Procedure.IProcedureManager> _procedureOwner;
        private UIComponent _uiComponent;
        private BuiltinComponent _builtinComponent;
        private UnityGameFramework.Runtime.LocalizationComponent _localizationComponent;
        private SettingComponent _settingComponent;
        private DataTableComponent _dataTableComponent;

        protected override void OnEnter(IFsm<GameFramework.Procedure.IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            _procedureOwner = procedureOwner;
            
            InitProcedure();
            
            OpenLoginForm();
        }
        
        public void ToProcedureModuleMenu()
        {
            // The state changes only inside the close callback, so the login form is closed before
            // the module menu procedure enters.
            _uiComponent.CloseUIFormSafely(UIFormID.LoginForm, _ =>
            {
                ChangeState<ProcedureModuleMenu>(_procedureOwner);
            });
        }
        
        public void Quit()
        {
            GameEntry.Shutdown(ShutdownType.Quit);
        }
        
        public void Login(string account, string password, bool remPass, Action onSuccess)
        {
            // An empty account or password shows LoginFail01 without reading the data table or
            // writing settings.
            if (string.IsNullOrEmpty(account) || string.IsNullOrEmpty(password)) {
                _uiComponent.ShowConfirmDialog(MessageType.LoginFail01);
                return;
            }

            // 验证帐户是否存在
            DataRowUser drUser = _dataTableComponent.GetDataTable<DataRowUser>()
                .GetDataRow((user) => {
                        return user.Account == account &&
                               user.Password == password;
                    });
            // 验证失败
            if (drUser == null) {
                _uiComponent.ShowConfirmDialog(MessageType.LoginFail02);
                return;
            }
            
            // 如果不勾选则不记住密码
            if (!remPass) {
                password = string.Empty;
            }
            
            // 保存账户密码
            _settingComponent.SetString("Setting.Account", account);
            _settingComponent.SetString("Setting.Password", password);
            _settingComponent.Save();
            
            // 显示登录成功信息
            string tipMessage = _localizationComponent.GetString(MessageType.LoginSuccessful);
            TipShowForm.Instance.AddTipMessage(tipMessage);
            // onSuccess runs after the settings are saved and the tip is queued; this method
            // changes no state itself.
            onSuccess?.Invoke();
        }
        
        public void OpenLanguageForm()
        {
            _uiComponent.OpenUIForm(UIFormID.LanguageForm, uiFormLogic =>
            {
                if (uiFormLogic is LanguageForm languageForm)
                {
                    GameFramework.Localization.Language[] languages = _builtinComponent.Languages;
                    Language currentLanguage = _localizationComponent.Language;
                    // Hands the form this procedure, the builtin language list and the current
                    // language, which it can show as selected.
                    languageForm.OnOpenForm(this, languages, currentLanguage);
                }
            });
        }
        
        public void CloseLanguageForm()
        {
            _uiComponent.CloseUIFormSafely(UIFormID.LanguageForm);
        }
        
        /// <summary>
        /// Only saves the choice; the active localization language is left unchanged here, and
        /// ProcedureLaunch applies Setting.Language when it next runs.
        /// </summary>
        public void SetLanguage(GameFramework.Localization.Language language)
        {
            _settingComponent.SetString("Setting.Language", language.ToString());
            _settingComponent.Save();
        }
        
        public void Restart()
        {
            GameEntry.Shutdown(ShutdownType.Restart);
        }
        
        private void InitProcedure()
        {
            _uiComponent = GameEntry.UIComponent;
            _builtinComponent = GameEntry.BuiltinComponent;
            _localizationComponent = GameEntry.LocalizationComponent;
            _settingComponent = GameEntry.SettingComponent;
            _dataTableComponent = GameEntry.DataTableComponent;
        }
        
        private void OpenLoginForm()
        {
            string version = _builtinComponent.Version;
            string account = GetLoginAccount();
            string password = GetLoginPassword();

            _uiComponent.OpenUIForm(UIFormID.LoginForm, uiFormLogic =>
            {
                if (uiFormLogic is LoginForm loginForm)
                {
                    loginForm.OnOpenForm(this, version, account, password);
                }
            });
        }
        
        /// <summary>
        /// A saved account wins over the localized default, and a saved empty string still counts
        /// as saved.
        /// </summary>
        private string GetLoginAccount() 
        {
            string account = _localizationComponent.GetString("User.DefaultAccount");
            
            if (_settingComponent.HasSetting("Setting.Account")) {
                account = _settingComponent.GetString("Setting.Account");
            }
            
            return account;
        }
        
        private string GetLoginPassword() 
        {
            string password = _localizationComponent.GetString("User.DefaultPassword");
            
            if (_settingComponent.HasSetting("Setting.Password")) {
                password = _settingComponent.GetString("Setting.Password");
            }
            
            return password;
        }
    }
}
