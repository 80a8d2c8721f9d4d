/*
 * Holds one row with an integer Id, a Name, and two integer time steps, SerialDeltaTime and
 * UwbDeltaTime, which ParseDataRow reads from one tab-separated line.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class DataRowLPMode : DataRowBase
    {
        #region 字段

        private int _id = 0;
        private string _name = default;
        private int _serialDeltaTime = 0;
        private int _uwbDeltaTime = 0;

        #endregion

        public override int Id
        {
            get
            {
                return _id;
            }
        }

        public string Name => _name;

        public int SerialDeltaTime => _serialDeltaTime;

        public int UwbDeltaTime => _uwbDeltaTime;

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DATA_SPLIT_SEPARATORS);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DATA_TRIM_SEPARATORS);
            }

            // Columns 1, 3, 4 and 5 are read, so ["", "1", "x", "fast", "20", "50"] gives Id 1,
            // SerialDeltaTime 20 and UwbDeltaTime 50. Fewer than six cells throws
            // IndexOutOfRangeException.
            int index = 0;
            _id = columnStrings[++index].ToIntWithEn();
            index++;
            _name = columnStrings[++index];
            _serialDeltaTime = columnStrings[++index].ToIntWithEn();
            _uwbDeltaTime = columnStrings[++index].ToIntWithEn();
            return true;
        }
    }
}
