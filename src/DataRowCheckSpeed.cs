/*
 * Holds one table row as an integer Id and a float Value, which ParseDataRow fills from one
 * tab-separated line after trimming double quotes from each cell.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class DataRowCheckSpeed : DataRowBase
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

            // Only columns 1 and 3 are read: for ["", "2", "x", "1.5"] this gives Id 2 and Value
            // 1.5. Fewer than four cells throws IndexOutOfRangeException.
            int index = 0;
            _id = columnStrings[++index].ToIntWithEn();
            index++;
            _value = columnStrings[++index].ToFloatWithEn();
            return true;
        }
    }
}
