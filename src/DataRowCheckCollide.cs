/*
 * Holds one table row as an integer Id and a float Value, which ParseDataRow fills from a
 * tab-split line with double quotes trimmed from each cell.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class DataRowCheckCollide : DataRowBase
    {
        #region 字段

        private int _id = 0;
        private float _value = 0.0f;

        #endregion

        public override int Id
        {
            get
            {
                return _id;
            }
        }

        public float Value => _value;

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DATA_SPLIT_SEPARATORS);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DATA_TRIM_SEPARATORS);
            }

            // Every read is a pre-increment, so column 0 is never read and the bare increment
            // skips column 2; cells ["", "4", "note", "0.2"] give Id 4 and Value 0.2. A row with
            // fewer than four cells throws IndexOutOfRangeException.
            int index = 0;
            _id = columnStrings[++index].ToIntWithEn();
            index++;
            _value = columnStrings[++index].ToFloatWithEn();
            return true;
        }
    }
}
