/*
 * Stand-in for UnityGameFramework.Runtime's ConfigComponent: ReadData loads a text asset whose
 * lines hold 4 tab-separated columns (the name in column 1, the value in column 3; `#` lines are
 * comments) and reports LoadConfigSuccess/FailureEventArgs. A missing name throws.
 */
using System;
using System.Collections.Generic;
using System.IO;
using GameFramework;
using GameFramework.Resource;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public sealed class ConfigComponent : GameFrameworkComponent
    {
        private static readonly char[] ColumnSplitSeparator = { '\t' };
        private const int ColumnCount = 4;

        private readonly Dictionary<string, string> _configs = new Dictionary<string, string>(StringComparer.Ordinal);

        public void ReadData(string configAssetName, int priority, object userData)
        {
            GameEntry.GetComponent<ResourceComponent>().LoadAsset(configAssetName, typeof(TextAsset), priority, new LoadAssetCallbacks(
                (assetName, asset, duration, data) =>
                {
                    string errorMessage;
                    try
                    {
                        errorMessage = ParseData(((TextAsset)asset).text) ? null : Utility.Text.Format("Parse config '{0}' failure.", assetName);
                    }
                    catch (Exception exception)
                    {
                        errorMessage = Utility.Text.Format("Parse config '{0}' failure with exception '{1}'.", assetName, exception);
                    }

                    if (errorMessage != null)
                    {
                        Fail(assetName, errorMessage, data);
                        return;
                    }

                    EventComponent.FireEvent(this, new LoadConfigSuccessEventArgs { ConfigAssetName = assetName, Duration = duration, UserData = data });
                },
                (assetName, status, errorMessage, data) => Fail(assetName, errorMessage, data)), userData);
        }

        private bool ParseData(string configString)
        {
            using var reader = new StringReader(configString);
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                if (line.Length == 0 || line[0] == '#')
                {
                    continue;
                }

                var columns = line.Split(ColumnSplitSeparator, StringSplitOptions.None);
                if (columns.Length != ColumnCount)
                {
                    Log.Warning("Can not parse config line string '{0}' which column count is invalid.", line);
                    return false;
                }

                if (!AddConfig(columns[1], columns[3]))
                {
                    Log.Warning("Can not add config with config name '{0}' which may be invalid or duplicate.", columns[1]);
                    return false;
                }
            }

            return true;
        }

        private bool AddConfig(string configName, string configValue)
        {
            if (string.IsNullOrEmpty(configName) || _configs.ContainsKey(configName))
            {
                return false;
            }

            _configs.Add(configName, configValue);
            return true;
        }

        public string GetString(string configName)
        {
            if (!_configs.TryGetValue(configName, out var value))
            {
                throw new GameFrameworkException(Utility.Text.Format("Config name '{0}' is not exist.", configName));
            }

            return value;
        }

        /// <summary>
        /// A value that is not "true" or "false" (in any case) makes bool.Parse throw a
        /// FormatException here, unlike GameFramework's config manager, which parses the bool with
        /// bool.TryParse when the config is added and so gives false for such a value.
        /// </summary>
        public bool GetBool(string configName) => bool.Parse(GetString(configName));

        private void Fail(string assetName, string errorMessage, object userData)
        {
            Log.Warning("Load config '{0}' failure, error message '{1}'.", assetName, errorMessage);
            EventComponent.FireEvent(this, new LoadConfigFailureEventArgs { ConfigAssetName = assetName, ErrorMessage = errorMessage, UserData = userData });
        }
    }
}
