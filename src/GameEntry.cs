/*
 * Collects every framework service and every tool-specific service into static properties, so any
 * script can reach them by type name without searching the scene. When the scene starts, Start
 * fills the built-in framework services first and the custom ones second. Each one is fetched by
 * asking the framework's own registry in UnityGameFramework.Runtime.GameEntry for the component of
 * that exact type. The properties are only written there, so code that reads them before this
 * Start has run sees null. Shutdown simply hands the request on to that same registry.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.Localization;
using GameFramework.Procedure;
using GameFramework.Resource;
using GameFramework.Sound;
using GameFramework.UI;
using UnityEngine;
using UnityGameFramework.Runtime;
using EventComponent = UnityGameFramework.Runtime.EventComponent;

namespace SolraDor
{
    /// <summary>
    /// 游戏入口。
    /// </summary>
    public class GameEntry : MonoBehaviour
    {
        /// <summary>
        /// Framework services. The setters are private, so InitBuiltinComponents is the only place
        /// that assigns them, and every other script can only read these shared references.
        /// </summary>
        public static BaseComponent BaseComponent { get; private set; }
        public static ConfigComponent ConfigComponent { get; private set; }
        public static DataNodeComponent DataNodeComponent { get; private set; }
        public static DataTableComponent DataTableComponent { get; private set; }
        public static DebuggerComponent DebuggerComponent { get; private set; }
        public static DownloadComponent DownloadComponent { get; private set; }
        public static EntityComponent EntityComponent { get; private set; }
        /// <summary>
        /// EventComponent here is the runtime component picked out by the alias at the top, not a
        /// type from the imported GameFramework.Event namespace.
        /// </summary>
        public static EventComponent EventComponent { get; private set; }
        public static FileSystemComponent FileSystemComponent { get; private set; }
        public static FsmComponent FsmComponent { get; private set; }
        public static LocalizationComponent LocalizationComponent { get; private set; }
        public static NetworkComponent NetworkComponent { get; private set; }
        public static ObjectPoolComponent ObjectPoolComponent { get; private set; }
        public static ProcedureComponent ProcedureComponent { get; private set; }
        public static ReferencePoolComponent ReferencePoolComponent { get; private set; }
        public static ResourceComponent ResourceComponent { get; private set; }
        public static SceneComponent SceneComponent { get; private set; }
        public static SettingComponent SettingComponent { get; private set; }
        public static SoundComponent SoundComponent { get; private set; }
        public static UIComponent UIComponent { get; private set; }
        public static WebRequestComponent WebRequestComponent { get; private set; }

        /// <summary>
        /// 初始化内置组件
        /// </summary>
        private static void InitBuiltinComponents()
        {
            // Each lookup goes through the framework's static registry by exact type and stores
            // whatever comes back. Nothing here checks the result, so a service that is absent
            // from the scene shows up only when a caller first uses its property.
            BaseComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<BaseComponent>();
            ConfigComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<ConfigComponent>();
            DataNodeComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<DataNodeComponent>();
            DataTableComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<DataTableComponent>();
            DebuggerComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<DebuggerComponent>();
            DownloadComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<DownloadComponent>();
            EntityComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<EntityComponent>();
            EventComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<EventComponent>();
            FileSystemComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<FileSystemComponent>();
            FsmComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<FsmComponent>();
            LocalizationComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<LocalizationComponent>();
            NetworkComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<NetworkComponent>();
            ObjectPoolComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<ObjectPoolComponent>();
            ProcedureComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<ProcedureComponent>();
            ReferencePoolComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<ReferencePoolComponent>();
            ResourceComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<ResourceComponent>();
            SceneComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<SceneComponent>();
            SettingComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<SettingComponent>();
            SoundComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<SoundComponent>();
            UIComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<UIComponent>();
            // Nothing discovers services automatically, so adding a built-in service takes both a
            // new property above and a matching line in this method.
            WebRequestComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<WebRequestComponent>();
        }

        /// <summary>
        /// The lookups happen in Start, which Unity runs after the Awake of every object that is
        /// active when the scene loads. Any component that registers itself in its own Awake can
        /// therefore already be found here.
        /// </summary>
        private void Start()
        {
            // Built-in services are filled before custom ones. Each lookup is independent of the
            // others, so a missing service leaves only its own property unset.
            InitBuiltinComponents();
            InitCustomComponents();
        }

        /// <summary>
        /// This is static so it can be called from anywhere without a GameEntry reference. The
        /// shutdown type is passed through unchanged, and all of the actual behaviour lives in the
        /// framework's registry.
        /// </summary>
        public static void Shutdown(ShutdownType shutdownType)
        {
            UnityGameFramework.Runtime.GameEntry.Shutdown(shutdownType);
        }

        //------------------------------Custom------------------------
        public static BuiltinComponent BuiltinComponent { get; private set; }
        /// <summary>
        /// The custom properties follow the same pattern as the built-in ones: private setters,
        /// filled once in InitCustomComponents, and read statically by the rest of the tool.
        /// </summary>
        public static ConstantComponent ConstantComponent { get; private set; }
        public static LoadedComponent LoadedComponent { get; private set; }
        public static ItemPoolComponent ItemPoolComponent { get; private set; }
        public static HotKeyComponent HotKeyComponent { get; private set; }
        public static CameraComponent CameraComponent { get; private set; }
        public static GroundComponent GroundComponent { get; private set; }
        public static GLAxisComponent GLAxisComponent { get; private set; }
        public static DesignPathComponent DesignPathComponent { get; private set; }
        public static KeyPointComponent KeyPointComponent { get; private set; }
        public static DesignCaseComponent DesignCaseComponent { get; private set; }
        public static DesignAudioComponent DesignAudioComponent { get; private set; }
        public static WifiComponent WifiComponent { get; private set; }
        public static PreviewDroneComponent PreviewDroneComponent { get; private set; }
        public static ControllerAudioComponent ControllerAudioComponent { get; private set; }
        public static ExecuteCaseComponent ExecuteCaseComponent { get; private set; }
        public static ShapeItemComponent ShapeItemComponent { get; private set; }
        public static ShapePointItemComponent ShapePointItemComponent { get; private set; }
        public static DroneItemComponent DroneItemComponent { get; private set; }
        public static DroneTimeItemComponent DroneTimeItemComponent { get; private set; }
        public static CmdItemComponent CmdItemComponent { get; private set; }
        public static SpecificShapeItemComponent SpecificShapeItemComponent { get; private set; }
        public static SpecificShapePointItemComponent SpecificShapePointItemComponent { get; private set; }

        /// <summary>
        /// Tool-specific services are found through the same framework registry. Each of these
        /// types has to be registered there, just like the built-in ones, for its property to be
        /// filled.
        /// </summary>
        private static void InitCustomComponents()
        {
            BuiltinComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<BuiltinComponent>();
            ConstantComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<ConstantComponent>();
            LoadedComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<LoadedComponent>();
            ItemPoolComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<ItemPoolComponent>();
            HotKeyComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<HotKeyComponent>();
            CameraComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<CameraComponent>();
            GroundComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<GroundComponent>();
            GLAxisComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<GLAxisComponent>();
            DesignPathComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<DesignPathComponent>();
            KeyPointComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<KeyPointComponent>();
            DesignCaseComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<DesignCaseComponent>();
            DesignAudioComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<DesignAudioComponent>();
            WifiComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<WifiComponent>();
            PreviewDroneComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<PreviewDroneComponent>();
            ControllerAudioComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<ControllerAudioComponent>();
            ExecuteCaseComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<ExecuteCaseComponent>();
            ShapeItemComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<ShapeItemComponent>();
            ShapePointItemComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<ShapePointItemComponent>();
            DroneItemComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<DroneItemComponent>();
            DroneTimeItemComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<DroneTimeItemComponent>();
            CmdItemComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<CmdItemComponent>();
            SpecificShapeItemComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<SpecificShapeItemComponent>();
            // This is the last custom lookup. A new tool service likewise needs both a property
            // declaration and a line here before any caller can reach it through GameEntry.
            SpecificShapePointItemComponent = UnityGameFramework.Runtime.GameEntry.GetComponent<SpecificShapePointItemComponent>();
        }
    }
}
