/*
 * Main module menu that only routes button clicks to the menu procedure: back to login, or on to
 * design, preview or control. The procedure reference arrives through OnOpenForm and every handler
 * uses it, so that call must come before the form takes input.
 */
using UnityEngine;
using UnityEngine.UI;
using SyriLia.Common;

namespace SolraDor
{
    public class ModuleMenuForm : FormBase
    {
        private Button _acctSetBtn;
        private Button _backBtn;
        private Button _designBtn;
        private Button _previewBtn;
        private Button _controlBtn;

        private ProcedureModuleMenu _procedureModuleMenu;

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);
            // AddListeners dereferences the button fields, so they must be set by the time it
            // runs.
            root.RecursionSetValue(this);
        }

        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);
            _acctSetBtn.onClick.AddListener(OnClickAcctSetBtnHandler);
            _backBtn.onClick.AddListener(OnClickBackBtnHandler);
            _designBtn.onClick.AddListener(OnClickDesignBtnHandler);
            _previewBtn.onClick.AddListener(OnClickPreviewBtnHandler);
            _controlBtn.onClick.AddListener(OnClickControlBtnHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);
            // Clears every listener on these buttons, not only the ones added in AddListeners.
            _acctSetBtn.onClick.RemoveAllListeners();
            _backBtn.onClick.RemoveAllListeners();
            _designBtn.onClick.RemoveAllListeners();
            _previewBtn.onClick.RemoveAllListeners();
            _controlBtn.onClick.RemoveAllListeners();
        }

        public void OnOpenForm(ProcedureModuleMenu procedureModuleMenu)
        {
            _procedureModuleMenu = procedureModuleMenu;
        }

        private void OnClickAcctSetBtnHandler()
        {
        }

        /// <summary>
        /// Each navigation handler delegates entirely to the procedure. The form holds no state of
        /// its own beyond that reference.
        /// </summary>
        private void OnClickBackBtnHandler() => _procedureModuleMenu.ToProcedureLogin();

        private void OnClickDesignBtnHandler() => _procedureModuleMenu.ToProcedureDesign();

        private void OnClickPreviewBtnHandler() => _procedureModuleMenu.ToProcedurePreview();

        private void OnClickControlBtnHandler() => _procedureModuleMenu.ToProcedureController();
    }
}
