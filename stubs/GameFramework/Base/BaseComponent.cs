/*
 * Stand-in for UnityGameFramework.Runtime's BaseComponent: editor resource mode, editor language and
 * the log and JSON helpers, created from the type names the launcher sets.
 */
using GameFramework;
using GameFramework.Localization;
using GameFramework.Utility.Json;

namespace UnityGameFramework.Runtime
{
    public sealed class BaseComponent : GameFrameworkComponent
    {
        public bool EditorResourceMode = true;
        public Language EditorLanguage = Language.Unspecified;
        public string LogHelperTypeName;
        public string JsonHelperTypeName;

        /// <summary>In Start, so that values set by the launcher after AddComponent count.</summary>
        private void Start()
        {
            var logHelperType = GameEntry.FindType(LogHelperTypeName);
            if (logHelperType != null)
            {
                GameFrameworkLog.SetLogHelper((GameFrameworkLog.ILogHelper)System.Activator.CreateInstance(logHelperType));
            }

            var jsonHelperType = GameEntry.FindType(JsonHelperTypeName);
            if (jsonHelperType != null)
            {
                global::Utility.Json.SetJsonHelper((IJsonHelper)System.Activator.CreateInstance(jsonHelperType));
            }
        }
    }
}
