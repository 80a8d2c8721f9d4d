/*
 * Stand-in for UnityGameFramework.Runtime's SettingComponent: named values kept as strings,
 * loaded from and saved to GameFrameworkSetting.json under Application.persistentDataPath.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace UnityGameFramework.Runtime
{
    public sealed class SettingComponent : GameFrameworkComponent
    {
        private const string SettingFileName = "GameFrameworkSetting.json";

        private Dictionary<string, string> _settings = new Dictionary<string, string>(StringComparer.Ordinal);

        private static string FilePath => Path.Combine(Application.persistentDataPath, SettingFileName);

        protected override void Awake()
        {
            base.Awake();
            Load();
        }

        public bool Load()
        {
            try
            {
                if (File.Exists(FilePath))
                {
                    _settings = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) ?? new Dictionary<string, string>(StringComparer.Ordinal);
                }

                return true;
            }
            catch (Exception exception)
            {
                Log.Warning("Load settings failure with exception '{0}'.", exception);
                return false;
            }
        }

        public void Save()
        {
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(FilePath));
                File.WriteAllText(FilePath, JsonSerializer.Serialize(_settings));
            }
            catch (Exception exception)
            {
                Log.Warning("Save settings failure with exception '{0}'.", exception);
            }
        }

        public bool HasSetting(string settingName) => _settings.ContainsKey(settingName);

        public bool GetBool(string settingName) => _settings.TryGetValue(settingName, out var value) && value == "1";

        public void SetBool(string settingName, bool value) => _settings[settingName] = value ? "1" : "0";

        public int GetInt(string settingName) =>
            _settings.TryGetValue(settingName, out var value) && int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out var result) ? result : 0;

        public void SetInt(string settingName, int value) => _settings[settingName] = value.ToString(CultureInfo.InvariantCulture);

        public float GetFloat(string settingName) =>
            _settings.TryGetValue(settingName, out var value) && float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out var result) ? result : 0f;

        public void SetFloat(string settingName, float value) => _settings[settingName] = value.ToString("R", CultureInfo.InvariantCulture);

        public string GetString(string settingName) => _settings.TryGetValue(settingName, out var value) ? value : null;

        public void SetString(string settingName, string value) => _settings[settingName] = value;
    }
}
