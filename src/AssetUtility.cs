/*
 * Builds project asset paths under Assets/GameMain/ from a bare name, with one folder and one
 * fixed extension per kind. Only the dictionary and UI-form paths depend on state: both read the
 * current language, and the UI-form path also asks the resource component which copy exists.
 * Example: GetEntityAsset("Hero") returns Assets/GameMain/Entities/Hero.prefab.
 */
using GameFramework.Localization;
using GameFramework.Resource;
using GameFramework.Utility;

namespace SolraDor
{
    public static class AssetUtility
    {
        private const string ASSET_PREFIX_PATH = "Assets/GameMain/";
        private const string CONFIG_FOLDER_NAME = "Configs/";
        private const string DATA_TABLE_FOLDER_NAME = "DataTables/";
        private const string ENTITY_FOLDER_NAME = "Entities/";
        private const string UI_FORM_FOLDER_NAME = "UI/UIForm/";
        private const string SCENE_FOLDER_NAME = "Scenes/";
        private const string SKYBOX_FOLDER_NAME = "Skyboxs/";
        private const string GROUND_FOLDER_NAME = "Grounds/";
        private const string UI_SPRITE_FOLDER_NAME = "UI/UISprites/";
        private const string MATERIAL_FOLDER_NAME = "Materials/";
        private const string SHADER_FOLDER_NAME = "Shaders/";
        
        public static string GetDictionaryAsset(string assetName)
        {
            Language language = GameEntry.LocalizationComponent.Language;
            // The language enum is formatted by name. For English and "Default" the result is
            // Assets/GameMain/Localization/English/Dictionaries/Default.xml.
            return Text.Format(ASSET_PREFIX_PATH + "Localization/{0}/" + "Dictionaries/{1}.{2}", language, assetName, "xml");
        }
        public static string GetConfigAsset(string assetName )
        {
            return Text.Format(ASSET_PREFIX_PATH + CONFIG_FOLDER_NAME + "{0}.txt", assetName);
        }

        public static string GetDataTableAsset(string assetName)
        {
            return Text.Format(ASSET_PREFIX_PATH + DATA_TABLE_FOLDER_NAME + "{0}.txt", assetName);
        }

        public static string GetEntityAsset(string assetName)
        {
            return Text.Format(ASSET_PREFIX_PATH + ENTITY_FOLDER_NAME + "{0}.prefab", assetName);
        }

        /// <summary>
        /// Prefers a per-language prefab such as Assets/GameMain/UI/English/UIForm/Main.prefab. It
        /// falls back to Assets/GameMain/UI/UIForm/Main.prefab only when HasAsset reports NotExist;
        /// any other result keeps the language path. Every UIExtension lookup passes through here,
        /// so one form id can resolve to a different path after the language changes.
        /// </summary>
        public static string GetUIFormAsset(string assetName)
        {
            var path = string.Format("UI/{0}/UIForm/", GameEntry.LocalizationComponent.Language);
            var asset = Text.Format(ASSET_PREFIX_PATH + path + "{0}.prefab", assetName);
            if (GameEntry.ResourceComponent.HasAsset(asset) != HasAssetResult.NotExist) return asset;
            
            return Text.Format(ASSET_PREFIX_PATH + UI_FORM_FOLDER_NAME + "{0}.prefab", assetName);
        }

        public static string GetSceneAsset(string assetName)
        {
            return Text.Format(ASSET_PREFIX_PATH + SCENE_FOLDER_NAME + "{0}.unity", assetName);
        }
        
        public static string GetSkyboxAsset(string assetName)
        {
            return Text.Format(ASSET_PREFIX_PATH + SKYBOX_FOLDER_NAME + "{0}.mat", assetName);
        }

        public static string GetGroundAsset(string assetName)
        {
            return Text.Format(ASSET_PREFIX_PATH + GROUND_FOLDER_NAME + "{0}.mat", assetName);
        }
        public static string GetSpriteAsset(string assetName)
        {
            return Text.Format(ASSET_PREFIX_PATH + UI_SPRITE_FOLDER_NAME + "{0}.png", assetName);
        }
        public static string GetMaterialAsset(string assetName)
        {
            return Text.Format(ASSET_PREFIX_PATH + MATERIAL_FOLDER_NAME + "{0}.mat", assetName);
        }
        public static string GetShaderAsset(string assetName)
        {
            return Text.Format(ASSET_PREFIX_PATH + SHADER_FOLDER_NAME + "{0}.shader", assetName);
        }
    }
}
