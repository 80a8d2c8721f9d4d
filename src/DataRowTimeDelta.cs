/*
 * Holds one row with an integer Id, Name, ShowName, a float Value and an IsDefault flag, which
 * ParseDataRow reads from a tab-separated line with double quotes trimmed.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class DataRowTimeDelta : DataRowBase
    {
        #region 字段

        private int _id = 0;
        private string _name = default;
        private string _showName = default;
        private float _value = 0;
        private bool _isDefault = false;
        
        #endregion

        public override int Id
        {
            get
            {
                return _id;
            }
        }

        public string Name => _name;

        public string ShowName => _showName;

        public float Value => _value;

        public bool IsDefault => _isDefault;

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DATA_SPLIT_SEPARATORS);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DATA_TRIM_SEPARATORS);
            }

            // Columns 1, 3, 4, 5 and 6 are read, so ["", "2", "x", "slow", "Slow", "0.5", "false"]
            // gives Id 2, Value 0.5 and IsDefault false. A value other than true or false in the
            // last column makes bool.Parse throw FormatException.
            int index = 0;
            _id = columnStrings[++index].ToIntWithEn();
            index++;
            _name = columnStrings[++index];
            _showName = columnStrings[++index];
            _value = columnStrings[++index].ToFloatWithEn();
            _isDefault = bool.Parse(columnStrings[++index]);
            return true;
        }
    }
}
