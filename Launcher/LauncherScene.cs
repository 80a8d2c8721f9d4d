/*
 * The launcher scene, built in code as the Unity player would load it: the GameFramework root
 * holding SolraDor.GameEntry, the GF components and the project's custom components with their
 * inspector settings, an EventSystem with the project's input module, the main camera and the
 * directional light (the one Preview's brightness dims).
 */
using System;
using System.Reflection;
using GameFramework.Localization;
using SolraDor.Design;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityGameFramework.Runtime;

namespace SolraDor.Launcher
{
    public static class LauncherScene
    {
        /// <summary>
        /// Each type here gets its own child object under "Builtin", named by the type name with
        /// "Component" removed. For example, ConfigComponent becomes "Config". The children are
        /// created in this order.
        /// </summary>
        private static readonly Type[] BuiltinComponents =
        {
            typeof(BaseComponent), typeof(ConfigComponent), typeof(DataNodeComponent), typeof(DataTableComponent),
            typeof(DebuggerComponent), typeof(DownloadComponent), typeof(EntityComponent), typeof(EventComponent),
            typeof(FileSystemComponent), typeof(FsmComponent), typeof(LocalizationComponent), typeof(NetworkComponent),
            typeof(ObjectPoolComponent), typeof(ProcedureComponent), typeof(ReferencePoolComponent), typeof(ResourceComponent),
            typeof(SceneComponent), typeof(SettingComponent), typeof(SoundComponent), typeof(UIComponent),
            typeof(WebRequestComponent)
        };

        /// <summary>
        /// These are added the same way under "Customs". BuiltinComponent therefore yields a child
        /// named "Builtin" under "Customs", separate from the "Builtin" group object under the
        /// root.
        /// </summary>
        private static readonly Type[] CustomComponents =
        {
            typeof(BuiltinComponent), typeof(ConstantComponent), typeof(LoadedComponent), typeof(ItemPoolComponent),
            typeof(HotKeyComponent), typeof(CameraComponent), typeof(GroundComponent), typeof(GLAxisComponent),
            typeof(DesignPathComponent), typeof(KeyPointComponent), typeof(DesignCaseComponent), typeof(DesignAudioComponent),
            typeof(WifiComponent), typeof(PreviewDroneComponent), typeof(ControllerAudioComponent), typeof(ExecuteCaseComponent),
            typeof(ShapeItemComponent), typeof(ShapePointItemComponent), typeof(DroneItemComponent), typeof(DroneTimeItemComponent),
            typeof(CmdItemComponent), typeof(SpecificShapeItemComponent), typeof(SpecificShapePointItemComponent)
        };

        /// <summary>
        /// These become the available procedure type names, in this order. ProcedureLaunch, which
        /// Build sets as the entrance, is in this list.
        /// </summary>
        private static readonly Type[] Procedures =
        {
            typeof(ProcedureLaunch), typeof(ProcedureSplash), typeof(ProcedureInitResources), typeof(ProcedurePreload),
            typeof(ProcedureChangeScene), typeof(ProcedureLogin), typeof(ProcedureModuleMenu), typeof(ProcedureDesign),
            typeof(ProcedurePreview), typeof(ProcedureController)
        };

        /// <summary>
        /// Each pair becomes one UI group setting with that name and depth, added in this order.
        /// </summary>
        private static readonly (string name, int depth)[] UIGroups =
        {
            ("Default", 0), ("Popup", 1), ("Dialog", 2), ("Loading", 3), ("Tip", 4)
        };

        public static void Build()
        {
            // The "MainCamera" tag is what Unity's Camera.main looks up.
            var camera = new GameObject("Main Camera", typeof(Camera), typeof(CustomPhysicsRaycaster));
            camera.tag = "MainCamera";
            new GameObject("Directional Light", typeof(Light));
            // The EventSystem and its custom input module are created before the root is woken.
            new GameObject("EventSystem", typeof(EventSystem), typeof(CustomInputModule));

            // Components register in Awake, so the root is filled while inactive and woken at the end.
            var root = new GameObject("GameFramework");
            root.SetActive(false);
            // Since the root is inactive, GameEntry's Awake waits until the activation at the end
            // of Build.
            root.AddComponent<GameEntry>();
            var builtin = new GameObject("Builtin");
            builtin.transform.SetParent(root.transform);
            foreach (var type in BuiltinComponents)
            {
                // Replace removes every occurrence of "Component" in the type name, not just a
                // trailing one.
                var child = new GameObject(type.Name.Replace("Component", string.Empty));
                child.transform.SetParent(builtin.transform);
                child.AddComponent(type);
            }

            var customs = new GameObject("Customs");
            customs.transform.SetParent(root.transform);
            foreach (var type in CustomComponents)
            {
                var child = new GameObject(type.Name.Replace("Component", string.Empty));
                child.transform.SetParent(customs.transform);
                child.AddComponent(type);
            }

            // Passing true makes the search include inactive objects. The whole hierarchy is still
            // inactive here, so without it these lookups would return null.
            var baseComponent = root.GetComponentInChildren<BaseComponent>(true);
            baseComponent.EditorResourceMode = true;
            baseComponent.LogHelperTypeName = typeof(LogHelper).FullName;
            baseComponent.JsonHelperTypeName = typeof(NewtonsoftJsonHelper).FullName;

            root.GetComponentInChildren<LocalizationComponent>(true).LocalizationHelperTypeName = typeof(XmlLocalizationHelper).FullName;

            var procedure = root.GetComponentInChildren<ProcedureComponent>(true);
            // Array.ConvertAll keeps the order of Procedures, mapping each type to its full name.
            procedure.AvailableProcedureTypeNames = Array.ConvertAll(Procedures, type => type.FullName);
            procedure.EntranceProcedureTypeName = typeof(ProcedureLaunch).FullName;

            var ui = root.GetComponentInChildren<UIComponent>(true);
            ui.UIGroupHelperTypeName = typeof(UIGroupHelper).FullName;
            foreach (var (name, depth) in UIGroups)
            {
                // The groups are appended to whatever list the component already holds.
                ui.UIGroups.Add(new UIComponent.UIGroupSetting(name, depth));
            }

            var entity = root.GetComponentInChildren<EntityComponent>(true);
            entity.EntityGroupHelperTypeName = typeof(EntityGroupHelper).FullName;
            // Only one entity group is configured, and it has only a name.
            entity.EntityGroups.Add(new EntityComponent.EntityGroupSetting("PreviewDrone"));

            var builtinComponent = root.GetComponentInChildren<BuiltinComponent>(true);
            // These two private fields are set by name through SetSerialized. If a name does not
            // match a field, GetField returns null and SetValue throws NullReferenceException.
            SetSerialized(builtinComponent, "_languages", new[] { Language.English, Language.ChineseSimplified });
            SetSerialized(builtinComponent, "_defaultLanguage", Language.English);

            // Activation runs Awake on GameEntry and every component in the hierarchy. By then all
            // the settings above are already in place.
            root.SetActive(true);
        }

        private static void SetSerialized(object target, string field, object value)
        {
            // Only non-public instance fields are searched, and only on the runtime type. A
            // private field declared on a base class is not found, so GetField returns null.
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
        }
    }
}
