/*
 * Routes startup by resource mode: editor resource mode goes straight to ProcedurePreload, package
 * mode goes to ProcedureInitResources, and any other mode stays in this procedure.
 * ToProcedureInitResources applies the same routing after the splash form has closed, from its
 * close callback.
 */
using GameFramework.Fsm;
using GameFramework.Resource;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public sealed class ProcedureSplash : GameFramework.Procedure.ProcedureBase
    {
        /// <summary>
        /// Kept for the close callback in ToProcedureInitResources, which runs after OnEnter has
        /// returned.
        /// </summary>
        private IFsm<GameFramework.Procedure.IProcedureManager> _procedureOwner;
        private UIComponent _uiComponent;
        private BaseComponent _baseComponent;
        private ResourceComponent _resourceComponent;

        protected override void OnEnter(IFsm<GameFramework.Procedure.IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            _procedureOwner = procedureOwner;
            
            InitProcedure();

            // Editor resource mode is checked first, so it takes precedence even when ResourceMode
            // is Package.
            if (_baseComponent.EditorResourceMode)
            {
                ChangeState<ProcedurePreload>(_procedureOwner);
                return;
            }

            if (_resourceComponent.ResourceMode == ResourceMode.Package)
            {
                ChangeState<ProcedureInitResources>(_procedureOwner);
            }
        }
        
        public void ToProcedureInitResources()
        {
            _uiComponent.CloseUIFormSafely(UIFormID.SplashForm, _ =>
            {
                if (_baseComponent.EditorResourceMode)
                {
                    ChangeState<ProcedurePreload>(_procedureOwner);
                    return;
                }

                if (_resourceComponent.ResourceMode == ResourceMode.Package)
                {
                    ChangeState<ProcedureInitResources>(_procedureOwner);
                }
            });
        }
        
        private void InitProcedure()
        {
            _uiComponent = GameEntry.UIComponent;
            _baseComponent = GameEntry.BaseComponent;
            _resourceComponent = GameEntry.ResourceComponent;
        }
        
        private void OpenSplashForm()
        {
            // Passes this procedure to the splash form once the form logic is available.
            _uiComponent.OpenUIForm(UIFormID.SplashForm, uiFormLogic =>
            {
                if (uiFormLogic is SplashForm splashForm)
                {
                    splashForm.OnOpenForm(this);
                }
            });
        }
    }
}
