/*
 * Shows the module menu and leaves it either directly for login or, by way of
 * ProcedureChangeScene, for the design, preview or controller modules. Every exit closes the menu
 * form first and changes state inside the close callback.
 */
using UnityGameFramework.Runtime;
using GameFramework.Fsm;

namespace SolraDor
{
    public class ProcedureModuleMenu : GameFramework.Procedure.ProcedureBase
    {
        private IFsm<GameFramework.Procedure.IProcedureManager> _procedureOwner;
        private UIComponent _uiComponent;

        protected override void OnEnter(IFsm<GameFramework.Procedure.IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            _procedureOwner = procedureOwner;
            
            InitProcedure();

            OpenModuleMenuForm();
        }
        
        public void ToProcedureLogin()
        {
            _uiComponent.CloseUIFormSafely(UIFormID.ModuleMenuForm, _ =>
            {
                // Unlike the other exits, login is entered directly without going through
                // ProcedureChangeScene.
                ChangeState<ProcedureLogin>(_procedureOwner);
            });
        }
        
        public void ToProcedureDesign()
        {
            _uiComponent.CloseUIFormSafely(UIFormID.ModuleMenuForm, _ =>
            {
                // Runs before ChangeState because ProcedureChangeScene reads UseForm, NextScene
                // and NextProcedure from the FSM as soon as it enters.
                GameUtility.FromModuleMenuToDesign(_procedureOwner);
                
                ChangeState<ProcedureChangeScene>(_procedureOwner);
            });
        }

        public void ToProcedurePreview()
        {
            _uiComponent.CloseUIFormSafely(UIFormID.ModuleMenuForm, _ =>
            {
                GameUtility.FromModuleMenuToPreview(_procedureOwner);
                
                ChangeState<ProcedureChangeScene>(_procedureOwner);
            });
        }

        public void ToProcedureController()
        {
            _uiComponent.CloseUIFormSafely(UIFormID.ModuleMenuForm, _ =>
            {
                GameUtility.FromModuleMenuToControl(_procedureOwner);
                ChangeState<ProcedureChangeScene>(_procedureOwner);
            });
        }
        
        private void InitProcedure()
        {
            _uiComponent = GameEntry.UIComponent;
        }
        
        public void OpenModuleMenuForm()
        {
            // Hands this procedure to the form through OnOpenForm once the form logic is
            // available.
            _uiComponent.OpenUIForm(UIFormID.ModuleMenuForm, uiFormLogic =>
            {
                if (uiFormLogic is ModuleMenuForm moduleMenuForm)
                {
                    moduleMenuForm.OnOpenForm(this);
                }
            });
        }
    }
}
