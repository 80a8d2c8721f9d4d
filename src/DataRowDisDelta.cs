/*
 * Holds one row with an integer Id, Name, ShowName, an integer Value and an IsDefault flag, which
 * ParseDataRow reads from a tab-separated line.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class DataRowDisDelta : DataRowBase
    {
        #region 字段

        private int _id = 0;
        private string _name = default;
        private string _showName = default;
        private int _value = 0;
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

        public int Value => _value;

        public bool IsDefault => _isDefault;

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DATA_SPLIT_SEPARATORS);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DATA_TRIM_SEPARATORS);
            }

            // Columns 1, 3, 4, 5 and 6 are read in that order, so ["", "1", "x", "near", "Near",
            // "5", "true"] gives Id 1, Value 5 and IsDefault true. bool.Parse accepts only true or
            // false, in any case, and throws FormatException otherwise.
            int index = 0;
            _id = columnStrings[++index].ToIntWithEn();
            index++;
            _name = columnStrings[++index];
            _showName = columnStrings[++index];
            _value = columnStrings[++index].ToIntWithEn();
            _isDefault = bool.Parse(columnStrings[++index]);
            return true;
        }
    }
}
