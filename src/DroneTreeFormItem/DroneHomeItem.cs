/*
 * Root row of the drone tree. Its add and import buttons call ProcedureDesign, and its expand
 * button or a press on its color image toggles the node.
 */
using SolraDor.Design;
using SyriLia.Common;
using UnityEngine.UI;

namespace SolraDor.DroneTreeFormItem
{
    public sealed class DroneHomeItem : BaseItem
    {
        /// <summary>
        /// Marks this row as the tree root for callers that check BaseItem.IsRoot.
        /// </summary>
        public override bool IsRoot => true;

        Button _addBtn;
        Button _importBtn;

        ProcedureDesign _procedureDesign;

        /// <summary>
        /// The fields and the TreeViewItem must be set before AddListeners, which uses both.
        /// </summary>
        public void Init(ProcedureDesign procedureDesign)
        {
            _procedureDesign = procedureDesign;
            TransformUtility.RecursionSetValue(transform, this);
            _treeViewItem = GetComponent<SuperTreeView.TreeViewItem>();
            SetExpandBtnVisible(false);
            // The arrow is set to expanded even though the button starts hidden.
            SetExpandStatus(true);

            AddListeners();
        }

        /// <summary>
        /// Listeners are added without clearing, so each extra Init adds one more call per click.
        /// </summary>
        protected override void AddListeners()
        {
            _addBtn.onClick.AddListener(OnClickAddBtnHandler);
            _importBtn.onClick.AddListener(OnClickImportBtnHandler);
            _expandBtn.onClick.AddListener(OnClickExpandBtnHandler);
            // A press on the color image toggles expand as well as the expand button does.
            _colorImg.AddEventTriggerHandler(UnityEngine.EventSystems.EventTriggerType.PointerDown,
                OnPointerDownColorImgHandler);
        }


        private void OnClickAddBtnHandler()
        {
            _procedureDesign.AddDrone();
        }

        private void OnClickImportBtnHandler()
        {
            _procedureDesign.ImportDrone();
        }

        private void OnClickExpandBtnHandler()
        {
            _treeViewItem.DoExpandOrCollapse();
        }

        private void OnPointerDownColorImgHandler(UnityEngine.EventSystems.BaseEventData eventData)
        {
            _treeViewItem.DoExpandOrCollapse();
        }
    }
}
