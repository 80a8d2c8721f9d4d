// Stand-in for UnityEngine.PlayerPrefs: typed key/value preferences kept in
// <persistentDataPath>/PlayerPrefs.json, read on first use and written on every change.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        // key → [kind ("i", "f" or "s"), value in invariant culture]
        private static Dictionary<string, string[]> _values;
        private static string _loadedFrom;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

        private static Dictionary<string, string[]> Values
        {
            get
            {
                var path = FilePath;
                if (_values == null || _loadedFrom != path)
                {
                    _loadedFrom = path;
                    _values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(path))
                        : new Dictionary<string, string[]>();
                }
                return _values;
            }
        }

        public static void SetInt(string key, int value) => Set(key, "i", value.ToString(CultureInfo.InvariantCulture));

        public static void SetFloat(string key, float value) => Set(key, "f", value.ToString("R", CultureInfo.InvariantCulture));

        public static void SetString(string key, string value) => Set(key, "s", value ?? string.Empty);

        public static int GetInt(string key, int defaultValue = 0) =>
            Get(key, "i") is { } s ? int.Parse(s, CultureInfo.InvariantCulture) : defaultValue;

        public static float GetFloat(string key, float defaultValue = 0f) =>
            Get(key, "f") is { } s ? float.Parse(s, CultureInfo.InvariantCulture) : defaultValue;

        public static string GetString(string key, string defaultValue = "") => Get(key, "s") ?? defaultValue;

        public static bool HasKey(string key) => Values.ContainsKey(key);

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Save();
            }
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Save();
        }

        public static void Save()
        {
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }

        private static void Set(string key, string kind, string value)
        {
            Values[key] = new[] { kind, value };
            Save();
        }

        private static string Get(string key, string kind) =>
            Values.TryGetValue(key, out var entry) && entry[0] == kind ? entry[1] : null;
    }
}
