/*
 * Holds one row as an integer Id and two integer sizes, GridX and GridZ, which ParseDataRow reads
 * from a tab-separated line.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class DataRowGrid : DataRowBase
    {
        #region 字段

        private int _id = 0;
        private int _gridX = 0;
        private int _gridZ = 0;

        #endregion

        public override int Id
        {
            get
            {
                return _id;
            }
        }

        public int GridX => _gridX;

        public int GridZ => _gridZ;

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DATA_SPLIT_SEPARATORS);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DATA_TRIM_SEPARATORS);
            }

            // Columns 1, 3 and 4 are read, so ["", "1", "x", "10", "20"] gives Id 1, GridX 10 and
            // GridZ 20. Fewer than five cells throws IndexOutOfRangeException.
            int index = 0;
            _id = columnStrings[++index].ToIntWithEn();
            index++;
            _gridX = columnStrings[++index].ToIntWithEn();
            _gridZ = columnStrings[++index].ToIntWithEn();
            return true;
        }
    }
}
