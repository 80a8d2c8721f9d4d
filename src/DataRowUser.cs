/*
 * Holds one row as an integer Id with Account and Password strings, which ParseDataRow reads from
 * a tab-separated line after trimming double quotes.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class DataRowUser : DataRowBase
    {
        #region 字段

        private int _id = 0;
        private string _account = default;
        private string _password = default;

        #endregion

        public override int Id
        {
            get
            {
                return _id;
            }
        }

        public string Account => _account;

        public string Password => _password;

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DATA_SPLIT_SEPARATORS);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DATA_TRIM_SEPARATORS);
            }

            // Column 1 is the Id, and columns 3 and 4 are kept as raw text in the order account,
            // password. Columns 0 and 2 are never read, and fewer than five cells throws
            // IndexOutOfRangeException.
            int index = 0;
            _id = columnStrings[++index].ToIntWithEn();
            index++;
            _account = columnStrings[++index];
            _password = columnStrings[++index];
            return true;
        }
    }
}
