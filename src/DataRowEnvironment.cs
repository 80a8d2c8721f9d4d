/*
 * Holds one row with an integer Id and three strings: SkyboxAssetName, GroundAssetName and
 * DictionaryKey. ParseDataRow reads them from a tab-separated line with double quotes trimmed.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class DataRowEnvironment : DataRowBase
    {
        #region 字段

        private int _id = 0;
        private string _skyboxAssetName = default;
        private string _groundAssetName = default;
        private string _dictionaryKey = default;

        #endregion

        public override int Id
        {
            get
            {
                return _id;
            }
        }

        public string SkyboxAssetName => _skyboxAssetName;
        
        public string GroundAssetName => _groundAssetName;
        
        public string DictionaryKey => _dictionaryKey;

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DATA_SPLIT_SEPARATORS);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DATA_TRIM_SEPARATORS);
            }

            // Id comes from column 1, column 2 is skipped, and columns 3, 4 and 5 fill the skybox
            // name, ground name and dictionary key in that order. A row therefore needs at least
            // six cells or the indexer throws.
            int index = 0;
            _id = columnStrings[++index].ToIntWithEn();
            index++;
            _skyboxAssetName = columnStrings[++index];
            _groundAssetName = columnStrings[++index];
            _dictionaryKey = columnStrings[++index];
            return true;
        }
    }
}
