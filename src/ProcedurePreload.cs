/*
 * Loads configs, data tables and localization dictionaries as three concurrent tasks. Only after
 * all three are joined does it open the tip form, keep UI form instances from being released,
 * initialize the game components and start the loaded component. Control then passes to
 * ProcedureChangeScene. Each loader logs its own failures instead of rethrowing them, and the
 * final continuation ignores the state of the joined task, so the hand-off happens even after a
 * failed load.
 */
using System;
using System.Collections.Generic;
using SyriLia.UnityTasks;
using UnityGameFramework.Runtime;
using GameFramework.Fsm;
using GameFramework;

namespace SolraDor
{
    public sealed class ProcedurePreload : GameFramework.Procedure.ProcedureBase
    {
        private UIComponent _uiComponent;
        /// <summary>
        /// Started only after every component has been initialized, inside the joined continuation.
        /// </summary>
        private LoadedComponent _loadedComponent;

        protected override void OnEnter(IFsm<GameFramework.Procedure.IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            InitProcedure();
            
            Preload(() =>
            {
                // Must precede ChangeState, since ProcedureChangeScene reads its switch data from
                // the FSM on entry.
                GameUtility.FromPreloadToLogin(procedureOwner);
                ChangeState<ProcedureChangeScene>(procedureOwner);
            });
        }
        
        private void InitProcedure() {
            _uiComponent = GameEntry.UIComponent;
            _loadedComponent = GameEntry.LoadedComponent;
        }
        
        private void Preload(Action onCompleted)
        {
            // All three tasks are created before WhenAll joins them, so no load waits on another.
            UnityTask configTask = LoadConfigsTask();
            UnityTask dataTableTask = LoadDataTablesTask();
            UnityTask dictionaryTask = LoadDictionariesTask();
            
            UnityTask.WhenAll(configTask, dataTableTask, dictionaryTask)
                .ContinueWith(_ =>
                {
                    _uiComponent.OpenUIForm(UIFormID.TipShowForm);
                    
                    // Setting both the auto-release interval and the expire time to float.MaxValue
                    // keeps closed UI form instances in the pool instead of letting them expire.
                    _uiComponent.InstanceAutoReleaseInterval = float.MaxValue;
                    _uiComponent.InstanceExpireTime = float.MaxValue;

                    // Runs after the joined loads and before StartTask and onCompleted, so the
                    // loaded tables, configs and dictionaries are in place before any of those
                    // steps.
                    InitComponents();

                    _loadedComponent.StartTask();

                    onCompleted?.Invoke();
                });
        }

        private static UnityTask LoadConfigsTask()
        {
            string[] configNames = {"DesignConfig", "PreviewConfig", "ControlConfig"};
            
            // Turns each short config name into its asset path with AssetUtility.GetConfigAsset,
            // keeping the input order.
            string[] GetConfigNameNames(string[] configNames)
            {
                List<string> names = new List<string>();
                foreach (string dataTableName in configNames)
                {
                    string dataTableAsset = AssetUtility.GetConfigAsset(dataTableName);
                    names.Add(dataTableAsset);
                }
                return names.ToArray();
            }
            
            return LazyMonoSingleton<TaskSingleton>.Instance.LoadConfigs(GetConfigNameNames(configNames), Constant.AssetPriority.ConfigAsset)
                .ContinueWith(t =>
                {
                    // On fault or cancel, no per-asset results are read, so there is nothing to
                    // release.
                    if (t.IsFaulted) {
                        Log.Error($"Load configs failure, message: {t.Exception}");
                        return;
                    }
                    
                    if (t.IsCanceled) {
                        Log.Error("Load Configs timeout.");
                        return;
                    }

                    // Every info object is released to the reference pool whether or not it
                    // succeeded, after its fields have been read for the log message.
                    foreach (var info in t.Result)
                    {
                        if (!info.IsSuccess)
                        {
                            var dataTableName = info.ConfigAssetName;
                            Log.Error($"Load config {dataTableName} failure, message: {info.ErrorMessage}.");
                        }
                        
                        ReferencePool.Release(info);
                    }
                });
        }
        
        private static UnityTask LoadDataTablesTask()
        {
            // Each entry pairs the short table name with its asset path, built by the local
            // GetParam below; C# lets a local function be called before its declaration.
            Tuple<string,string>[] dataTableNames =
            {
                GetParam("UIForm"),
                GetParam("HotKey"),
                GetParam("Scene"),
                GetParam("User"),
                GetParam("Entity"),
                
                GetParam("PathColor"),
                GetParam("Grid"),
                GetParam("Environment"),
                GetParam("CmdColor"),
                GetParam("CheckCollide"),
                GetParam("CheckSpeed"),
                GetParam("TimeScale"),
                GetParam("LPMode"),
                GetParam("LightColor"),
                GetParam("DisDelta"),
                GetParam("TimeDelta"),
            };
            
            return LazyMonoSingleton<TaskSingleton>.Instance.LoadDataTables(dataTableNames, Constant.AssetPriority.DataTableAsset)
                .ContinueWith(t =>
                {
                    if (t.IsFaulted) {
                        Log.Error($"Load data table failure, message: {t.Exception}.");
                        return;
                    }
                    
                    if (t.IsCanceled) {
                        Log.Error("Load data tables timeout.");
                        return;
                    }
                    
                    foreach (var info in t.Result)
                    {
                        if (!info.IsSuccess)
                        {
                            var dataTableName = info.DataTableAssetName;
                            Log.Error($"Load data table {dataTableName} failure, message: {info.ErrorMessage}.");
                        }
                        
                        ReferencePool.Release(info);
                    }
                });

            Tuple<string, string> GetParam(string dataTableName) {
                return Tuple.Create(dataTableName, AssetUtility.GetDataTableAsset(dataTableName));
            }
        }
        
        private static UnityTask LoadDictionariesTask()
        {
            // Dictionary assets are passed as paths from AssetUtility.GetDictionaryAsset and
            // loaded with the localization asset priority.
            string[] dictionaryNames =
            {
                AssetUtility.GetDictionaryAsset("Default"),
                AssetUtility.GetDictionaryAsset("BuildInfo"),
                AssetUtility.GetDictionaryAsset("User"),
                
                AssetUtility.GetDictionaryAsset("Enum"),
                AssetUtility.GetDictionaryAsset("Other"),
                AssetUtility.GetDictionaryAsset("Language"),
                AssetUtility.GetDictionaryAsset("Message")
            };

            return LazyMonoSingleton<TaskSingleton>.Instance.LoadDictionaries(dictionaryNames, Constant.AssetPriority.LocalizationAsset)
                .ContinueWith(t =>
                {
                    if (t.IsFaulted)
                    {
                        Log.Error($"Load dictionaries failure, message: {t.Exception}.");
                        return;
                    }
                    
                    if (t.IsCanceled)
                    {
                        Log.Error("Load dictionaries timeout.");
                        return;
                    }
                    
                    // Dictionary results are handled like the other loaders: failures are logged
                    // by asset name and every info is released.
                    foreach (var info in t.Result)
                    {
                        if (!info.IsSuccess)
                        {
                            var dataTableName = info.DictionaryAssetName;
                            Log.Error($"Load data table {dataTableName} failure, message: {info.ErrorMessage}.");
                        }
                        
                        ReferencePool.Release(info);
                    }
                });
        }

        /// <summary>
        /// Called once per entry into this procedure from the joined continuation; the calls run in
        /// the listed order, so a component that relies on another being initialized must stay
        /// below it.
        /// </summary>
        private static void InitComponents()
        {
            GameEntry.BuiltinComponent.InitComponent();
            GameEntry.ConstantComponent.InitComponent();
            GameEntry.ItemPoolComponent.InitComponent();
            
            GameEntry.HotKeyComponent.InitComponent();
            GameEntry.CameraComponent.InitComponent();
            
            GameEntry.GroundComponent.InitComponent();
            GameEntry.GLAxisComponent.InitComponent();
            
            //设计模块相关
            GameEntry.DesignPathComponent.InitComponent();
            GameEntry.KeyPointComponent.InitComponent();
            GameEntry.DesignCaseComponent.InitComponent();
            GameEntry.DesignAudioComponent.InitComponent();
            
            //wifi组件相关
            GameEntry.WifiComponent.InitComponents();
            
            //飞行模块相关
            GameEntry.PreviewDroneComponent.InitComponent();
            
            
            //控制模块相关
            GameEntry.ControllerAudioComponent.InitComponent();
            GameEntry.ExecuteCaseComponent.InitComponent();
            
            GameEntry.ShapeItemComponent.InitComponent();
            GameEntry.ShapePointItemComponent.InitComponent();
            
            GameEntry.DroneItemComponent.InitComponent();
            GameEntry.DroneTimeItemComponent.InitComponent();
            //控制 命令相关
            GameEntry.CmdItemComponent.InitComponent();

            //控制 异型绘制相关
            GameEntry.SpecificShapeItemComponent.InitComponent();
            GameEntry.SpecificShapePointItemComponent.InitComponent();
        }
    }
}
