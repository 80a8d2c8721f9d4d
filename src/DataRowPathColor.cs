/*
 * Holds one row as an integer Id and HexColor text, which ParseDataRow reads from a tab-separated
 * line; the colour is not parsed here.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class DataRowPathColor : DataRowBase
    {
        #region 字段

        private int _id = 0;
        private string _hexColor = default;

        #endregion

        public override int Id
        {
            get
            {
                return _id;
            }
        }

        public string HexColor => _hexColor;

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DATA_SPLIT_SEPARATORS);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DATA_TRIM_SEPARATORS);
            }

            // Only column 1 (the Id) and column 3 (the colour text) are read, so the row needs at
            // least four cells or the indexer throws.
            int index = 0;
            _id = columnStrings[++index].ToIntWithEn();
            index++;
            _hexColor = columnStrings[++index];
            return true;
        }
    }
}
