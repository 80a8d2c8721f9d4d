/*
 * Holds one row as an integer Id and a HexColor string taken from a tab-separated line; the colour
 * text is kept as written and is not parsed here.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class DataRowCmdColor : DataRowBase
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

            // Column 1 becomes the Id and column 3 the colour text, while columns 0 and 2 are not
            // read; a row needs at least four cells or the indexer throws.
            int index = 0;
            _id = columnStrings[++index].ToIntWithEn();
            index++;
            _hexColor = columnStrings[++index];
            return true;
        }
    }
}
