/*
 * Parses localization dictionary text as XML of the form Dictionaries, then Dictionary with a
 * Language attribute, then String with Key and Value attributes. Only strings whose Dictionary
 * Language attribute equals the current language name are added to the manager. Errors of any kind
 * are logged and returned as false instead of propagating.
 */
using GameFramework.Localization;
using UnityGameFramework.Runtime;
using System;
using System.Xml;

namespace SolraDor
{
    public class XmlLocalizationHelper : DefaultLocalizationHelper
    {
        private const string ROOT_NODE_NAME = "Dictionaries";
        private const string CHILD_NODE_NAME = "Dictionary";
        private const string LANGUAGE_NAME   = "Language";
        private const string KEY_VALUE_NODE_NAME = "String";
        private const string KEY_NAME       = "Key";
        private const string VALUE_NAME     = "Value";

        public override bool ParseData(ILocalizationManager localizationManager, string dictionaryString, object userData)
        {
            try
            {
                // The language is compared by its enum name, e.g. ChineseSimplified, so the
                // Language attribute must use that exact spelling.
                string curLanguage = GameEntry.LocalizationComponent.Language.ToString();
                return ParseXml(localizationManager, dictionaryString, curLanguage);
            }
            catch (Exception exception)
            {
                Log.Error("Can not parse dictionary data with exception '{0}'.", exception.ToString());
                return false;
            }
        }

        private bool ParseXml(ILocalizationManager localizationManager, string xml, string curLanguage)
        {
            XmlDocument doc = new XmlDocument();
            // With XmlResolver set to null, the document does not resolve external entities or
            // DTDs while loading.
            doc.XmlResolver = null;
            doc.LoadXml(xml);
            
            // SelectSingleNode with a bare name matches only a root element called Dictionaries;
            // any other root returns false with no strings added.
            XmlNode dictionariesNode = doc.SelectSingleNode(ROOT_NODE_NAME);
            if (dictionariesNode == null)
            {
                return false;
            }
            
            foreach (XmlNode dictionaryNode in dictionariesNode.ChildNodes)
            {
                // Non-element children such as comments carry other node names, so they are
                // skipped too.
                if (dictionaryNode.Name != CHILD_NODE_NAME)
                {
                    continue;
                }

                if (dictionaryNode.Attributes?.GetNamedItem(LANGUAGE_NAME).Value != curLanguage)
                {
                    continue;
                }

                foreach (XmlNode keyValueNode in dictionaryNode.ChildNodes)
                {
                    if (keyValueNode.Name != KEY_VALUE_NODE_NAME)
                    {
                        continue;
                    }

                    // The first string that cannot be added stops parsing with false; strings
                    // added before it stay in the manager.
                    if (!ParseKeyValueNode(localizationManager, keyValueNode))
                    {
                        return false;
                    }
                }
            }
            
            return true;
        }

        private bool ParseKeyValueNode(ILocalizationManager localizationManager, [JetBrains.Annotations.NotNull] XmlNode keyValueNode)
        {
            string key = keyValueNode.Attributes?.GetNamedItem(KEY_NAME).Value;
            string value = keyValueNode.Attributes?.GetNamedItem(VALUE_NAME).Value;
            // AddRawString returns false for a key it rejects, such as one already added from an
            // earlier String node.
            if (localizationManager.AddRawString(key, value))
            {
                return true;
            }

            Log.Warning("Can not add raw string with key '{0}' which may be invalid or duplicate.", key);
            return false;
        }
    }
}
