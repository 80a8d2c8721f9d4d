/*
 * Switches scenes for the procedure FSM. On entry it unloads every scene the scene component lists
 * as loaded and reads UseForm, NextScene and NextProcedure from the FSM data. It then loads the
 * scene whose scene-table row id is NextScene. With UseForm set, it first opens the change-scene
 * form, shows load progress on it and closes it after a successful load. The NextProcedure name
 * then selects the procedure to enter; a name outside the switch leaves the FSM in this procedure.
 */
using System;
using SyriLia.UnityTasks;
using GameFramework;
using GameFramework.Fsm;
using UnityGameFramework.Runtime;
using GameFramework.Event;

namespace SolraDor
{
    public class ProcedureChangeScene : GameFramework.Procedure.ProcedureBase
    {
        private SceneComponent _sceneComponent;
        private UIComponent _uiComponent;
        private DataTableComponent _dataTableComponent;
        /// <summary>
        /// Set only once the change-scene form has opened, and cleared when that form is closed;
        /// LoadScene touches it only when useForm is true.
        /// </summary>
        private ChangeSceneForm _changeSceneForm;

        protected override void OnEnter(IFsm<GameFramework.Procedure.IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);

            InitProcedure();
            ChangeScene(procedureOwner);
        }

        private void InitProcedure()
        {
            _sceneComponent = GameEntry.SceneComponent;
            _uiComponent = GameEntry.UIComponent;
            _dataTableComponent = GameEntry.DataTableComponent;
        }

        private void ChangeScene(IFsm<GameFramework.Procedure.IProcedureManager> procedureOwner)
        {
            // The loop only requests unloads; nothing waits for them to finish before the load
            // below starts.
            string[] loadedScenes = _sceneComponent.GetLoadedSceneAssetNames();
            foreach (string loadedScene in loadedScenes) {
                _sceneComponent.UnloadScene(loadedScene);
            }
            
            // These three values must be on the FSM before this procedure is entered; the Var
            // wrappers convert implicitly when tested in the if or passed to LoadScene.
            var useForm = procedureOwner.GetData<VarBoolean>("UseForm");
            var nextScene = procedureOwner.GetData<VarInt32>("NextScene");
            var nextProcedure = procedureOwner.GetData<VarString>("NextProcedure");

            // Loading starts inside the open callback so that _changeSceneForm is set before any
            // progress report arrives; the return keeps the direct load below from also running.
            if (useForm) {
                _uiComponent.OpenUIForm(UIFormID.ChangeSceneForm, uiFormLogic =>
                {
                    // If the opened logic is not a ChangeSceneForm, no scene is loaded and no
                    // state change follows.
                    if (uiFormLogic is ChangeSceneForm changeSceneForm) {
                        _changeSceneForm = changeSceneForm;
                        //打开加载form后加载下一个场景
                        LoadScene(useForm, nextScene, () =>
                        {
                            // An unknown name matches no case, so the scene is still loaded but
                            // the procedure does not change.
                            switch (nextProcedure.Value) {
                                case "ProcedureLogin":
                                    ChangeState<ProcedureLogin>(procedureOwner);
                                    break;
                                case "ProcedureModuleMenu":
                                    ChangeState<ProcedureModuleMenu>(procedureOwner);
                                    break;
                                case "ProcedureDesign":
                                    ChangeState<Design.ProcedureDesign>(procedureOwner);
                                    break;
                                case "ProcedurePreview":
                                    ChangeState<ProcedurePreview>(procedureOwner);
                                    break;
                                case "ProcedureController":
                                    ChangeState<ProcedureController>(procedureOwner);
                                    break;
                            }
                        });
                    }
                });
                return;
            }
            
            //直接加载下一个场景
            LoadScene(useForm, nextScene, () =>
            {
                switch (nextProcedure.Value) {
                    case "ProcedureLogin":
                        ChangeState<ProcedureLogin>(procedureOwner);
                        break;
                    case "ProcedureModuleMenu":
                        ChangeState<ProcedureModuleMenu>(procedureOwner);
                        break;
                    case "ProcedureDesign":
                        ChangeState<Design.ProcedureDesign>(procedureOwner);
                        break;
                    case "ProcedurePreview":
                        ChangeState<ProcedurePreview>(procedureOwner);
                        break;
                    case "ProcedureController":
                        ChangeState<ProcedureController>(procedureOwner);
                        break;
                }
            });
        }

        /// <summary>
        /// Looks up nextScene as a row id in the scene data table, turns its AssetName into a scene
        /// asset path and loads it through the task singleton; onCompleted runs only when the task
        /// finishes and its result reports success.
        /// </summary>
        private void LoadScene(bool useForm, int nextScene, Action onCompleted) {
            string sceneName = _dataTableComponent.GetDataTable<DataRowScene>().GetDataRow(nextScene).AssetName;
            string assetName = AssetUtility.GetSceneAsset(sceneName);

            LazyMonoSingleton<TaskSingleton>.Instance.LoadScene(assetName, Constant.AssetPriority.SceneAsset,
                    e => {
                        if (useForm) {
                            _changeSceneForm.SetProgress(e.Progress);
                        }
                    })
                .ContinueWith(t =>
                {
                    // Fault and cancel both log and return before Result is read, so onCompleted
                    // does not run and the FSM stays here.
                    if (t.IsFaulted)
                    {
                        Log.Error($"Load scene failure, message: {t.Exception}.");
                        return;
                    }
                    
                    if (t.IsCanceled)
                    {
                        Log.Error($"Load scene {nextScene} timeout.");
                        return;
                    }
                    
                    LoadSceneTaskInfo loadSceneTaskInfo = t.Result;
                    if (loadSceneTaskInfo.IsSuccess) {
                        //先关闭加载窗口（也可以根据需要设计在下一个流程关闭窗口）
                        if (useForm) {
                            // Closing before onCompleted means the next procedure starts without
                            // the loading form; the close is skipped unless the UI component
                            // reports the form as open or loading.
                            if (_uiComponent.HasOrIsLoadingUIFrom(UIFormID.ChangeSceneForm)) {
                                _uiComponent.CloseUIFormSafely(UIFormID.ChangeSceneForm);
                                _changeSceneForm = null;
                            }
                        }
                        // 切换下一个流程
                        onCompleted?.Invoke();
                    }
                    else {
                        Log.Error($"load scene {nextScene} failure, message: {loadSceneTaskInfo.ErrorMessage}.");
                    }
                    // Released on both branches after onCompleted has run, so the result object
                    // must not be kept past this continuation.
                    ReferencePool.Release(loadSceneTaskInfo);
                });
        }
    }
}
