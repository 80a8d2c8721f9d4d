/*
 * Builds in-memory lookup tables once, from the data tables, localization and the settings store.
 * These tables cover command colours, path colours, environments, built-in grid sizes and
 * user-defined grid sizes. Built-in and custom grids share one integer ID space: new custom IDs
 * skip every ID used in either dictionary, and every lookup checks the built-in grids before the
 * custom ones. Adding or removing a custom grid rewrites the whole custom set as JSON under the
 * "CustomGridDatas" setting and saves it at once, so the store always matches the in-memory
 * dictionary.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// Every table is built in the constructor, so later changes to the data tables or the active
    /// language do not show up until a new instance is made.
    /// </summary>
    public class DataTableController
    {
        private readonly DataTableComponent _dataTableComponent;
        private readonly LocalizationComponent _localizationComponent;
        private readonly SettingComponent _settingComponent;
        private readonly ConstantComponent _constantComponent;
        /// <summary>
        /// Holds only user-added grids; this is the only dictionary that changes after
        /// construction.
        /// </summary>
        private readonly Dictionary<int, GridData> _customGridDic;
        private readonly Dictionary<int, Color> _devCmdColorDic;
        private readonly Dictionary<int, EnvData> _envDic;
        private readonly Dictionary<int, GridData> _gridDic;
        private readonly Dictionary<int, Color> _pathColorDic;

        /// <summary>
        /// The components are assigned first because the Get* builders read them; the custom grids
        /// load last and can hold IDs that the built-in table also uses.
        /// </summary>
        public DataTableController()
        {
            _dataTableComponent = GameEntry.DataTableComponent;
            _localizationComponent = GameEntry.LocalizationComponent;
            _settingComponent = GameEntry.SettingComponent;
            _constantComponent = GameEntry.ConstantComponent;
            _devCmdColorDic = GetDevCmdColorDic();
            _envDic = GetEnvDic();
            _gridDic = GetGridDic();
            _pathColorDic = GetPathColorDic();
            _customGridDic = GetCustomGridDic();
        }

        public Dictionary<int, Color> DevCmdColorDic => _devCmdColorDic;
        public Dictionary<int, EnvData> EnvDic => _envDic;
        public Dictionary<int, Color> PathColorDic => _pathColorDic;

        private Dictionary<int, Color> GetDevCmdColorDic()
        {
            var tempCmdColorDic = new Dictionary<int, Color>();
            var dtDevCmdColor = _dataTableComponent.GetDataTable<DataRowCmdColor>();

            // A row whose hex string fails to parse is logged and left out, so its ID has no entry
            // in the dictionary.
            foreach (var devCmdColor in dtDevCmdColor.GetAllDataRows())
                if (ColorUtility.TryParseHtmlString(devCmdColor.HexColor, out var color))
                {
                    tempCmdColorDic[devCmdColor.Id] = color;
                }
                else
                {
                    Log.Error("Try parse string '{0}' to hex color failure.", devCmdColor.HexColor);
                }

            return tempCmdColorDic;
        }

        private Dictionary<int, EnvData> GetEnvDic()
        {
            var tempEnvDic = new Dictionary<int, EnvData>();
            var dtEnvironment = _dataTableComponent.GetDataTable<DataRowEnvironment>();
            var localizationComponent = _localizationComponent;

            foreach (var env in dtEnvironment.GetAllDataRows())
            {
                // The name is resolved once, in the language active at this moment.
                var nameStr = localizationComponent.GetString(env.DictionaryKey);
                var data = new EnvData
                {
                    skyboxAssetName = env.SkyboxAssetName,
                    groundAssetName = env.GroundAssetName,
                    envName = nameStr
                };
                tempEnvDic[env.Id] = data;
            }

            return tempEnvDic;
        }

        private Dictionary<int, GridData> GetGridDic()
        {
            var tempGridDic = new Dictionary<int, GridData>();
            var dtGridStyle = _dataTableComponent.GetDataTable<DataRowGrid>();

            foreach (var gridDataRow in dtGridStyle.GetAllDataRows())
            {
                var gridID = gridDataRow.Id;
                var gridX = gridDataRow.GridX;
                var gridZ = gridDataRow.GridZ;

                var gridData = new GridData
                {
                    id = gridID,
                    label = GameUtility.GetString(gridX, gridZ),
                    gridX = gridX,
                    gridZ = gridZ
                };
                tempGridDic[gridID] = gridData;
            }

            return tempGridDic;
        }

        private Dictionary<int, Color> GetPathColorDic()
        {
            var tempPathColorDic = new Dictionary<int, Color>();
            var dtPathColor = _dataTableComponent.GetDataTable<DataRowPathColor>();

            foreach (var pathColor in dtPathColor.GetAllDataRows())
                if (ColorUtility.TryParseHtmlString(pathColor.HexColor, out var color))
                {
                    tempPathColorDic[pathColor.Id] = color;
                }
                else
                {
                    Log.Error("Try parse string '{0}' to hex color failure.", pathColor.HexColor);
                }

            return tempPathColorDic;
        }

        private Dictionary<int, GridData> GetCustomGridDic()
        {
            if (_settingComponent.HasSetting("CustomGridDatas"))
            {
                var setInfo = _settingComponent.GetString("CustomGridDatas");
                // Reading uses a fixed culture so that parsing does not depend on the machine's
                // locale.
                var jsonSettings = new JsonSerializerSettings {Culture = GameUtility.EnCultureInfo};
                var listGridDatas = JsonConvert.DeserializeObject<List<GridData>>(setInfo, jsonSettings);
                var tempDic = new Dictionary<int, GridData>();
                // If two saved entries share an id, the later one replaces the earlier.
                foreach (var gridData in listGridDatas) tempDic[gridData.id] = gridData;
                return tempDic;
            }

            return new Dictionary<int, GridData>();
        }

        /// <summary>
        /// Returns the smallest positive ID that neither dictionary uses. For example, with
        /// built-in grids 1–3 and custom grid 4 this gives 5; after grid 4 is removed, 4 is handed
        /// out again.
        /// </summary>
        private int NewCustomGridDataID()
        {
            var gridID = 1;
            while (_gridDic.ContainsKey(gridID) || _customGridDic.ContainsKey(gridID)) gridID++;
            return gridID;
        }

        public GridData[] GetAllGridDatas()
        {
            // Built-in grids come first, then the custom grids.
            return _gridDic.Values.Concat(_customGridDic.Values).ToArray();
        }

        public GridData GetGridData(int gridID)
        {
            // A custom grid whose ID matches a built-in ID is hidden here by the built-in one;
            // when neither dictionary has the ID, the result is null.
            if (_gridDic.TryGetValue(gridID, out var gridData))
                return gridData;
            if (_customGridDic.TryGetValue(gridID, out gridData))
                return gridData;
            return null;
        }

        /// <summary> 获取指定大小的格子 </summary>
        public int GetGridID(int gridX, int gridZ)
        {
            foreach (var kv in _gridDic)
            {
                var gridID = kv.Key;
                var gridData = kv.Value;
                if (gridData.gridX == gridX && gridData.gridZ == gridZ) return gridID;
            }

            foreach (var kv in _customGridDic)
            {
                var gridID = kv.Key;
                var gridData = kv.Value;
                if (gridData.gridX == gridX && gridData.gridZ == gridZ) return gridID;
            }

            return -1;
        }

        public Color GetPathColor(int pathColorID)
        {
            // Throws KeyNotFoundException for an unknown ID, including an ID whose hex colour
            // failed to parse.
            return _pathColorDic[pathColorID];
        }

        /// <summary>
        /// Does nothing and reports nothing when the custom limit is reached or a size is out of
        /// range. The bounds are inclusive: with MinGridSize 2 and MaxGridSize 20, a 2×20 grid is
        /// added and a 1×5 grid is not.
        /// </summary>
        public void AddNewGridData(string label, int gridX, int gridZ)
        {
            var constantComponent = _constantComponent;
            var customGridCount = constantComponent.CustomGridCount;
            if (_customGridDic.Count >= customGridCount)
                return;

            var minGridSize = constantComponent.MinGridSize;
            var maxGridSize = constantComponent.MaxGridSize;
            if (gridX < minGridSize || gridX > maxGridSize || gridZ < minGridSize || gridZ > maxGridSize)
                return;

            var newGridID = NewCustomGridDataID();
            // A null or blank label is replaced by the same generated label that built-in grids
            // use.
            if (string.IsNullOrWhiteSpace(label)) label = GameUtility.GetString(gridX, gridZ);
            var newGridData = new GridData
            {
                id = newGridID,
                label = label,
                gridX = gridX,
                gridZ = gridZ
            };
            _customGridDic.Add(newGridID, newGridData);

            // The full list is serialized again rather than appended to, so the setting always
            // holds the current custom set.
            var setInfo = JsonConvert.SerializeObject(_customGridDic.Values.ToList());
            _settingComponent.SetString("CustomGridDatas", setInfo);
            _settingComponent.Save();
        }

        public void RemoveGridData(int gridID)
        {
            // Only custom IDs can be removed; a built-in or unknown ID changes nothing and saves
            // nothing.
            if (_customGridDic.Remove(gridID, out _))
            {
                var setInfo = JsonConvert.SerializeObject(_customGridDic.Values.ToList());
                _settingComponent.SetString("CustomGridDatas", setInfo);
                _settingComponent.Save();
            }
        }
    }
}
