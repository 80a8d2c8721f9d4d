/*
 * Command-tree row for one command. It adds a warning icon and an optional lock toggle whose
 * changes go to ProcedureDesign. Init hides the expand button, the warning and the lock.
 * SetItemInfo then decides whether the warning shows and whether the lock appears.
 */
using SolraDor.Design;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SolraDor.CmdTreeViewItem
{
    public class CmdItem : BaseItem
    {
        public string CmdID => _cmdID;

        private Transform _warnIcon;
        private Toggle _lockTog;
        private ProcedureDesign _procedureDesign;
        private string _cmdID;

        public void Init(ProcedureDesign procedureDesign, string cmdID)
        {
            _procedureDesign = procedureDesign;

            TransformUtility.RecursionSetValue(transform, this);
            Init();
            SetExpandBtnVisible(false);
            SetExpandStatus(false);
            // New rows start with no warning and no lock until SetItemInfo says otherwise.
            _warnIcon.SetActive(false);
            _lockTog.SetActive(false);
            // Set after Init, but the lock listener reads _cmdID when clicked, so it sees this
            // value.
            _cmdID = cmdID;
        }

        /// <summary>
        /// A null isLocked hides the lock toggle. true or false shows it and sets its state without
        /// raising the change listener.
        /// </summary>
        public void SetItemInfo(Sprite iconSprite, string label, bool warn = false, bool? isLocked = null)
        {
            base.SetItemInfo(iconSprite, label);
            _warnIcon.SetActive(warn);

            if (isLocked == null)
            {
                _lockTog.SetActive(false);
            }
            else
            {
                _lockTog.SetActive(true);
                _lockTog.SetIsOnWithoutNotify((bool) isLocked);
            }
        }

        public void SetIsLocked(bool isLocked)
        {
            // Updates only the display; the listener is not called, so ProcedureDesign is not told
            // again.
            _lockTog.SetIsOnWithoutNotify(isLocked);
        }

        public void SetWarn(bool value)
        {
            _warnIcon.SetActive(value);
        }

        protected override void AddListeners()
        {
            base.AddListeners();

            _lockTog.onValueChanged.RemoveAllListeners();
            // Only a user click reaches ProcedureDesign.SetIsLocked; the method's own updates set
            // the toggle without notifying.
            _lockTog.onValueChanged.AddListener((value) => { _procedureDesign.SetIsLocked(_cmdID, value, true); });
        }
    }
}
