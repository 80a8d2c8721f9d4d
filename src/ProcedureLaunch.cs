/*
 * On entry it caches framework components, settles the UI language, picks the resource variant for
 * that language and then switches straight to ProcedureSplash. The language step must run before
 * the variant step because the variant is read from the localization component's language. Both
 * steps can return early in editor resource mode; the language step does so only when an editor
 * language is also set.
 */
using System;
using System.Linq;
using UnityGameFramework.Runtime;
using GameFramework.Resource;
using GameFramework.Fsm;
using GameFramework.Localization;

namespace SolraDor
{
    public sealed class ProcedureLaunch : GameFramework.Procedure.ProcedureBase
    {
        private BaseComponent _baseComponent;
        private UnityGameFramework.Runtime.LocalizationComponent _localizationComponent;
        private SettingComponent _settingComponent;
        private BuiltinComponent _builtinComponent;
        private ResourceComponent _resourceComponent;
        
        protected override void OnEnter(IFsm<GameFramework.Procedure.IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            InitProcedure();
            InitLanguageSettings();
            InitCurrentVariant();
            ChangeState<ProcedureSplash>(procedureOwner);
        }
        
        private void InitProcedure() {
            _baseComponent = GameEntry.BaseComponent;
            _localizationComponent = GameEntry.LocalizationComponent;
            _settingComponent = GameEntry.SettingComponent;
            _builtinComponent = GameEntry.BuiltinComponent;
            _resourceComponent = GameEntry.ResourceComponent;
        }

        private void InitLanguageSettings() {
            // 编辑器资源模式直接使用 Localization 组件的默认语言设置
            if (_baseComponent.EditorResourceMode && _baseComponent.EditorLanguage != Language.Unspecified) {
                return;
            }
            
            //获取当前语言
            Language language = _localizationComponent.Language;
            //老玩家sp中保存的语言设置如果有那么使用老玩家设定的语言
            if (_settingComponent.HasSetting("Setting.Language")) {
                //将本地语言字符串设置进sp自定义 语言变量
                Enum.TryParse(_settingComponent.GetString("Setting.Language"), out language);
            }
            
            //如果自定义 语言变量不属于（语言列表中任何一个localtion） 那么使用builtincomponent的默认语言
            if (!_builtinComponent.Languages.Contains(language)) {
                language = _builtinComponent.DefaultLanguage;
            }
            
            //将自定义 语言变量设置进sp sp设置 语言变量
            _settingComponent.SetString("Setting.Language", language.ToString());
            //保存
            _settingComponent.Save();

            //切换语言列表
            _localizationComponent.Language = language;
        }

        private void InitCurrentVariant()
        {
            if (_baseComponent.EditorResourceMode)
            {
                return;
            }

            // Only these four languages map to a variant; any other language throws here, which
            // leaves OnEnter before the change to ProcedureSplash.
            string currentVariant = _localizationComponent.Language switch
            {
                Language.English => "en-us",
                Language.ChineseSimplified => "zh-cn",
                Language.ChineseTraditional => "zh-tw",
                Language.Japanese => "ja",
                _ => throw new ArgumentOutOfRangeException()
            };
            
            _resourceComponent.SetCurrentVariant(currentVariant);
        }
        
    }
}
