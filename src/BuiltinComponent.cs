/*
 * Keeps the game's supported and default languages from the inspector, and at runtime fills the
 * company, product, release-date and description texts from localization and the version from the
 * running application.
 */
using GameFramework.Localization;
using SyriLia.Common;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public sealed class BuiltinComponent : GameFrameworkComponent
    {
        [SerializeField]
        private Language[] _languages = null;

        [SerializeField] 
        private Language _defaultLanguage;

        /// <summary>
        /// These ReadOnly fields are overwritten when InitComponent runs, so any value typed into
        /// them in the inspector lasts only until then.
        /// </summary>
        [SerializeField, ReadOnly]
        private string _companyName = null;
        
        [SerializeField, ReadOnly]
        private string _productName = null;

        [SerializeField, ReadOnly]
        private string _version = null;

        [SerializeField, ReadOnly]
        private string _releaseDate = null;
        
        [SerializeField, ReadOnly]
        private string _describe = null;
        
        public Language[] Languages => _languages;
        
        public Language DefaultLanguage => _defaultLanguage;
        
        public string CompanyName => _companyName;

        public string ProductName => _productName;
        
        public string Version => _version;
        
        public string ReleaseDate => _releaseDate;
        
        public string Describe => _describe;

        /// <summary>
        /// Call this only after the localization dictionary is loaded. Until it runs, the text
        /// properties return whatever was serialized.
        /// </summary>
        public void InitComponent()
        {
            var locComp = GameEntry.LocalizationComponent;
            _companyName = locComp.GetString("BuildInfo.CompanyName");
            _productName = locComp.GetString("BuildInfo.ProductName");
            // Unlike the other fields, the version is not translated, so it reads the same in
            // every language.
            _version = Application.version;
            _releaseDate = locComp.GetString("BuildInfo.ReleaseDate");
            _describe = locComp.GetString("BuildInfo.Describe");
        }
    }
}
