/*
 * Holds one row with an integer Id, HexColor text, an IsDefault flag and the Color parsed from
 * that text. Here ParseDataRow can reject a row by returning false.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class DataRowLightColor : DataRowBase
    {
        #region 字段

        private int _id = 0;
        private string _hexColor = default;
        private bool _isDefault = false;
        private Color _color = default;

        #endregion

        public override int Id
        {
            get
            {
                return _id;
            }
        }

        public string HexColor => _hexColor;

        public bool IsDefault => _isDefault;

        public Color Color => _color;

        public override bool ParseDataRow(string dataRowString, object userData)
        {
            string[] columnStrings = dataRowString.Split(DataTableExtension.DATA_SPLIT_SEPARATORS);
            for (int i = 0; i < columnStrings.Length; i++)
            {
                columnStrings[i] = columnStrings[i].Trim(DataTableExtension.DATA_TRIM_SEPARATORS);
            }

            // Columns 1, 3 and 4 are read; column 4 must be true or false or bool.Parse throws
            // FormatException.
            int index = 0;
            _id = columnStrings[++index].ToIntWithEn();
            index++;
            _hexColor = columnStrings[++index];
            _isDefault = bool.Parse(columnStrings[++index]);
            
            // ColorUtility.TryParseHtmlString accepts forms such as "#RRGGBB", "#RRGGBBAA" or a
            // colour name. When it fails, the error is logged and false is returned, but Id,
            // HexColor and IsDefault have already been set.
            if (ColorUtility.TryParseHtmlString(_hexColor, out _color))
            {
                return true;
            }

            Log.Error("Try parse string '{0}' to hex color failure.", _hexColor);
            return false;
        }
    }
}
