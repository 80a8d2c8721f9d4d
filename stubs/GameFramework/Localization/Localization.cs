/*
 * Stand-in for GameFramework.Localization and UnityGameFramework.Runtime's LocalizationComponent
 * and localization helpers. ReadData loads a dictionary text asset and gives it to the helper named
 * by LocalizationHelperTypeName (the project's XmlLocalizationHelper), which adds the raw strings.
 * GetString formats a raw string; a missing key gives "<NoKey>key".
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using GameFramework;
using GameFramework.Localization;
using GameFramework.Resource;
using UnityEngine;

namespace GameFramework.Localization
{
    public enum Language : byte
    {
        Unspecified = 0,
        ChineseSimplified,
        ChineseTraditional,
        English,
        Japanese
    }

    public interface ILocalizationManager
    {
        bool AddRawString(string key, string value);
    }
}

namespace UnityGameFramework.Runtime
{
    public abstract class DefaultLocalizationHelper : MonoBehaviour
    {
        public abstract bool ParseData(ILocalizationManager localizationManager, string dictionaryString, object userData);
    }

    public sealed class LocalizationComponent : GameFrameworkComponent, ILocalizationManager
    {
        public string LocalizationHelperTypeName;

        private readonly Dictionary<string, string> _dictionary = new Dictionary<string, string>(StringComparer.Ordinal);
        private Language _language = Language.Unspecified;
        private DefaultLocalizationHelper _helper;

        public Language Language
        {
            get => _language;
            // Any value is stored, Unspecified included, whereas GameFramework's localization
            // manager rejects Unspecified with a GameFrameworkException.
            set => _language = value;
        }

        /// <summary>
        /// Only four languages can come out of this stub, read from CurrentUICulture, with English
        /// for every other culture. UnityGameFramework instead maps Unity's system language onto
        /// its much longer Language enum.
        /// </summary>
        private static Language SystemLanguage
        {
            get
            {
                var culture = CultureInfo.CurrentUICulture.Name;
                if (culture.StartsWith("zh-Hant") || culture == "zh-TW" || culture == "zh-HK")
                {
                    return Language.ChineseTraditional;
                }

                if (culture.StartsWith("zh"))
                {
                    return Language.ChineseSimplified;
                }

                return culture.StartsWith("ja") ? Language.Japanese : Language.English;
            }
        }

        private void Start()
        {
            if (_language != Language.Unspecified)
            {
                return;
            }

            var baseComponent = GameEntry.GetComponent<BaseComponent>();
            _language = baseComponent != null && baseComponent.EditorResourceMode && baseComponent.EditorLanguage != Language.Unspecified
                ? baseComponent.EditorLanguage
                : SystemLanguage;
        }

        public void ReadData(string dictionaryAssetName, int priority, object userData)
        {
            GameEntry.GetComponent<ResourceComponent>().LoadAsset(dictionaryAssetName, typeof(TextAsset), priority, new LoadAssetCallbacks(
                (assetName, asset, duration, data) =>
                {
                    if (!ParseData(((TextAsset)asset).text, data))
                    {
                        Fail(assetName, Utility.Text.Format("Parse dictionary '{0}' failure.", assetName), data);
                        return;
                    }

                    EventComponent.FireEvent(this, new LoadDictionarySuccessEventArgs { DictionaryAssetName = assetName, Duration = duration, UserData = data });
                },
                (assetName, status, errorMessage, data) => Fail(assetName, errorMessage, data)), userData);
        }

        private bool ParseData(string dictionaryString, object userData)
        {
            if (_helper == null)
            {
                var helperType = GameEntry.FindType(LocalizationHelperTypeName) ?? throw new GameFrameworkException("Can not find localization helper type '" + LocalizationHelperTypeName + "'.");
                var helperObject = new GameObject("Localization Helper");
                helperObject.transform.SetParent(transform);
                _helper = (DefaultLocalizationHelper)helperObject.AddComponent(helperType);
            }

            return _helper.ParseData(this, dictionaryString, userData);
        }

        public string GetString(string key)
        {
            return _dictionary.TryGetValue(key, out var value) ? value : Utility.Text.Format("<NoKey>{0}", key);
        }

        public string GetString<T>(string key, T arg) => GetString(key, new object[] { arg });

        public string GetString(string key, params object[] args)
        {
            if (!_dictionary.TryGetValue(key, out var value))
            {
                return Utility.Text.Format("<NoKey>{0}", key);
            }

            try
            {
                return Utility.Text.Format(value, args);
            }
            catch (Exception exception)
            {
                return Utility.Text.Format("<Error>{0},{1},{2},{3}", key, value, string.Join(",", args ?? Array.Empty<object>()), exception);
            }
        }

        public bool HasRawString(string key) => key != null && _dictionary.ContainsKey(key);

        public bool AddRawString(string key, string value)
        {
            if (string.IsNullOrEmpty(key) || _dictionary.ContainsKey(key))
            {
                return false;
            }

            _dictionary.Add(key, value ?? string.Empty);
            return true;
        }

        private void Fail(string assetName, string errorMessage, object userData)
        {
            Log.Warning("Load dictionary '{0}' failure, error message '{1}'.", assetName, errorMessage);
            EventComponent.FireEvent(this, new LoadDictionaryFailureEventArgs { DictionaryAssetName = assetName, ErrorMessage = errorMessage, UserData = userData });
        }
    }
}
