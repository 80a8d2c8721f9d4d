/*
 * Holds one row that describes a UI form: an integer Id, the form's asset name, its UI group name,
 * and two flags for multiple instances and for pausing covered forms. ParseDataRow reads them from
 * a tab-separated line.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 界面表。
    /// </summary>
    public sealed class DataRowUIForm : DataRowBase
    {
        #region 字段

        private int _id = 0;
        private string _assetName = default;
        private string _uiGroupName = default;
        private bool _allowMultiInstance = false;
        private bool _pauseCoveredUIForm = false;

        #endregion

        public override int Id
        {
            get
            {
                return _id;
            }
        }

        public string AssetName => _assetName;

        public string UIGroupName => _uiGroupName;

        public bool AllowMultiInstance => _allowMultiInstance;

        public bool PauseCoveredUIForm => _pauseCoveredUIForm;

        /// <summary>
        /// 解析数据行。
        /// </summary>
        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DATA_SPLIT_SEPARATORS);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DATA_TRIM_SEPARATORS);
            }

            // Id comes from column 1 and column 2 is skipped. Columns 3 and 4 are the asset and
            // group names, and columns 5 and 6 are the two flags, so a row needs seven cells.
            int index = 0;
            _id = columnStrings[++index].ToIntWithEn();
            index++;
            _assetName = columnStrings[++index];
            _uiGroupName = columnStrings[++index];
            // bool.Parse accepts only true or false, in any case and with surrounding whitespace,
            // and throws FormatException on any other text.
            _allowMultiInstance = bool.Parse(columnStrings[++index]);
            _pauseCoveredUIForm = bool.Parse(columnStrings[++index]);
            return true;
        }
    }
}
