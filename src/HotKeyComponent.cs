/*
 * Looks up hot keys by ID for the rest of the program. InitComponent builds three lists (design,
 * camera, preview) once through HotKeyUtility, so it must run after the DataRowHotKey table is
 * loaded and before any GetHotKey call.
 */
using System.Collections.Generic;
using System.Linq;
using GameFramework.DataTable;
using SyriLia;
using SyriLia.Common;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 热键组件。
    /// </summary>
    public sealed class HotKeyComponent : GameFrameworkComponent
    {
        private DataTableComponent _dataTableComponent;
        [SerializeField][ReadOnly] private List<HotKey> _designHotKeys;
        [SerializeField][ReadOnly] private List<HotKey> _cameraHotKeys;
        [SerializeField][ReadOnly] private List<HotKey> _previewHotKeys;

        public void InitComponent()
        {
            _dataTableComponent = GameEntry.DataTableComponent;

            _designHotKeys = HotKeyUtility.GetDesignHotKeys();
            _cameraHotKeys = HotKeyUtility.GetCameraHotKeys();
            _previewHotKeys = HotKeyUtility.GetPreviewHotKeys();
        }

        /// <summary>
        /// The ID's numeric value selects a table row, and that row's name is searched for in the
        /// design list, then the camera list, then the preview list. The first match wins, and the
        /// stored instance itself is returned, so callers share it with the list. Returns null when
        /// no list holds the name.
        /// </summary>
        public HotKey GetHotKey(HotKeyID hotKeyID)
        {
            var dataTable = _dataTableComponent.GetDataTable<DataRowHotKey>();
            var dataRow = dataTable.GetDataRow((int)hotKeyID);

            return _designHotKeys.FirstOrDefault(hotKey => hotKey.HotKeyName == dataRow.HotKeyName) ??
                    _cameraHotKeys.FirstOrDefault(hotKey => hotKey.HotKeyName == dataRow.HotKeyName) ??
                    _previewHotKeys.FirstOrDefault(hotKey => hotKey.HotKeyName == dataRow.HotKeyName);
        }
    }
}
