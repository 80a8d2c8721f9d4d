/*
 * Loads a data table from its name. The part before an underscore picks the DataRow class by
 * reflection, and the optional part after it names the table. Each DataRow class's ParseDataRow
 * then splits lines with the tab and double-quote separators defined here.
 */
using System;
using JetBrains.Annotations;
using SyriLia.Common;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public static class DataTableExtension
    {
        internal static readonly char[] DATA_SPLIT_SEPARATORS = { '\t' };
        internal static readonly char[] DATA_TRIM_SEPARATORS = { '\"' };
        internal static readonly char[] DATA_TABLE_NAME_SEPARATORS = { '_' };

        internal const string DATA_ROW_CLASS_PREFIX_NAME = "SolraDor.DataRow";

        /// <summary>
        /// Loads with priority 90; NotNull is only an annotation, and the null or empty name check
        /// happens in the overload below.
        /// </summary>
        public static void LoadDataTable([NotNull] this DataTableComponent dataTableComponent, string dataTableName, string dataTableAssetName, object userData)
        {
            LoadDataTable(dataTableComponent, dataTableName, dataTableAssetName, Constant.AssetPriority.DataTableAsset, userData);
        }

        public static void LoadDataTable(this DataTableComponent dataTableComponent, string dataTableName, string dataTableAssetName, int priority, object userData)
        {
            if (dataTableName.IsNullOrEmpty())
            {
                Log.Error("Load data table failure, because data table name is null or empty.");
                return;
            }

            string[] splitNames = dataTableName.Split(DATA_TABLE_NAME_SEPARATORS);
            // At most one underscore is allowed: "HotKey" and "HotKey_Main" pass, while "A_B_C"
            // splits into three parts and is rejected with a logged error.
            if (splitNames.Length > 2)
            {
                Log.Error("Load data table '{0}' failure, because data table name is invalid.", dataTableName);
                return;
            }

            string dataRowClassName = DATA_ROW_CLASS_PREFIX_NAME + splitNames[0];
            // Type.GetType with a name that has no assembly part searches only the calling
            // assembly and mscorlib, so "HotKey" resolves to SolraDor.DataRowHotKey only if that
            // class is in this assembly.
            Type dataRowType = Type.GetType(dataRowClassName);
            if (dataRowType == null)
            {
                Log.Error("Load data table '{0}' failure, because can not get data row type with class name '{1}'.", dataTableName, dataRowClassName);
                return;
            }

            // The suffix becomes the table's name, so several tables can share one row type; with
            // no underscore the name is null, and "HotKey_" gives an empty name.
            string name = splitNames.Length > 1 ? splitNames[1] : null;
            dataTableComponent.CreateDataTable(dataRowType, name).ReadData(dataTableAssetName, priority, userData);
        }
    }
}
