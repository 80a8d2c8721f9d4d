/*
 * Shows the name of one pack from a design and lets the user edit it. OnOpenForm takes the command
 * and pick controllers from the ProcedureDesign and loads the last selected pack. An edit is sent
 * to the design and is not written into the field. The field shows the new name only when
 * SetPackName is later called for the pack that is loaded.
 */
using GameFramework.Event;
using SolraDor.Design;
using SyriLia.Common;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SolraDor
{
    public class PackageForm : FormBase
    {
        private InputField _nameInput;

        private ProcedureDesign _procedureDesign;
        private CmdController _cmdController;
        private PickController _pickController;
        /// <summary>
        /// ID of the pack on display, or empty after ClearView. SetPackName ignores calls for any
        /// other pack.
        /// </summary>
        private string _packID;


        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);

            root.RecursionSetValue(this);
        }

        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);

            _nameInput.onEndEdit.AddListener(OnEndEditNameInputHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);

            _nameInput.onEndEdit.RemoveAllListeners();
        }

        #region UI

        private void LoadPackageForm(string packID)
        {
            _packID = packID;
            var packageData = _cmdController.GetPack(packID);
            _nameInput.SetTextWithoutNotify(packageData.PackData.PackName);
        }

        private void ClearView()
        {
            _packID = string.Empty;
            _nameInput.SetTextWithoutNotify(string.Empty);
        }
        #endregion

        #region UI事件
        private void OnEndEditNameInputHandler(string value)
        {
            // The field is first reset to the stored name. An unchanged or refused edit therefore
            // leaves the old name showing. The trimmed value goes to the design, and the field
            // follows it only through a later SetPackName call for this pack.
            var packageData = _cmdController.GetPack(_packID);
            _nameInput.SetTextWithoutNotify(packageData.PackData.PackName);
            _procedureDesign.SetPackName(_packID, value.Trim(), true);
        }
        #endregion

        #region Design事件
        public void OnOpenForm(ProcedureDesign procedureDesign)
        {
            _procedureDesign = procedureDesign;
            _cmdController = procedureDesign.CmdController;
            _pickController = procedureDesign.PickController;

            // Last() throws when the list is empty, so at least one pack must be selected before
            // the form opens. When several are selected, the last ID in the list is loaded.
            var selectedPackID = _pickController.SelectedPackIDList.Last();
            LoadPackageForm(selectedPackID);
        }

        public void ReloadPackForm(string packID)
        {
            ClearView();
            LoadPackageForm(packID);
        }

        public void SetPackName(string packID, string packName)
        {
            if (_packID != packID)
            {
                return;
            }

            _nameInput.SetTextWithoutNotify(packName);
        }
        #endregion
    }
}
