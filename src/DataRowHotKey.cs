/*
 * Holds one row that describes a hotkey: an integer Id, a name, a modifier, three key codes, a
 * mouse button and an ActiveOverUI flag. ParseDataRow reads them from one tab-separated line, and
 * the key and button values stay raw strings.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class DataRowHotKey : DataRowBase
    {
        #region 字段

        private int _id = 0;
        private string _hotKeyName = default;
        private string _modifierKey = default;
        private string _keyCode0 = default;
        private string _keyCode1 = default;
        private string _keyCode2 = default;
        private string _mouseButton = default;
        private bool _activeOverUI = false;

        #endregion

        public override int Id
        {
            get
            {
                return _id;
            }
        }

        public string HotKeyName => _hotKeyName;

        public string ModifierKey => _modifierKey;

        public string KeyCode0 => _keyCode0;

        public string KeyCode1 => _keyCode1;

        public string KeyCode2 => _keyCode2;

        public string MouseButton => _mouseButton;

        public bool ActiveOverUI => _activeOverUI;

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DATA_SPLIT_SEPARATORS);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DATA_TRIM_SEPARATORS);
            }

            // Id comes from column 1 and column 2 is skipped. Columns 3 to 8 fill the name,
            // modifier, three key codes and mouse button in order, and column 9 is the flag. A row
            // needs ten cells, and the last cell must be true or false or bool.Parse throws
            // FormatException.
            int index = 0;
            _id = columnStrings[++index].ToIntWithEn();
            index++;
            _hotKeyName = columnStrings[++index];
            _modifierKey = columnStrings[++index];
            _keyCode0 = columnStrings[++index];
            _keyCode1 = columnStrings[++index];
            _keyCode2 = columnStrings[++index];
            _mouseButton = columnStrings[++index];
            _activeOverUI = bool.Parse(columnStrings[++index]);
            return true;
        }
    }
}
