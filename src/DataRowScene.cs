/*
 * Holds one row as an integer Id and an AssetName string, which ParseDataRow reads from one
 * tab-separated line after trimming double quotes from each cell.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class DataRowScene : DataRowBase
    {
        #region 字段

        private int _id = 0;
        private string _assetName = default;

        #endregion

        public override int Id
        {
            get
            {
                return _id;
            }
        }

        public string AssetName => _assetName;

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DATA_SPLIT_SEPARATORS);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DATA_TRIM_SEPARATORS);
            }

            // Columns 0 and 2 are never read; column 1 is the Id and column 3 the asset name, and
            // fewer than four cells throws IndexOutOfRangeException.
            int index = 0;
            _id = columnStrings[++index].ToIntWithEn();
            index++;
            _assetName = columnStrings[++index];
            return true;
        }
    }
}
