/*
 * Command-tree row for a pack. It keeps the pack ID, hides the expand button and lock toggle, and
 * shows or hides a warning icon.
 */
using SyriLia.Common;
using UnityEngine;

namespace SolraDor.CmdTreeViewItem
{
    public class PackItem : BaseItem
    {
        public string PackID => _packID;

        private Transform _warnIcon;
        private UnityEngine.UI.Toggle _lockTog;
        private string _packID;

        public void Init(string packID)
        {
            TransformUtility.RecursionSetValue(transform, this);
            Init();
            SetExpandBtnVisible(false);
            SetExpandStatus(false);
            // Packs never show the lock toggle, and nothing here adds a listener to it.
            _lockTog.SetActive(false);
            _packID = packID;
        }

        public void SetWarn(bool value)
        {
            // Init leaves the warning icon alone, so its starting visibility comes from the row's
            // layout.
            _warnIcon.SetActive(value);
        }
    }
}
