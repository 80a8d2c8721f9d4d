/*
 * Runs the preview session for one recorded drone plan as a procedure state. On entry it reads a
 * case id from the state machine. Opening a case clears the scene, loads the ground and drones,
 * replays the persisted settings and opens the main and time forms. Each frame, playback advances
 * a fractional clock scaled by the play speed, samples every drone's position and colour at the
 * integer time, and tells the open forms when that time changes. The setters save only changed
 * values and apply them to drones, scene and forms. StartLoading and EndLoading bracket each
 * asynchronous load by pausing and resuming camera and hotkeys.
 */
using GameFramework;
using GameFramework.Event;
using GameFramework.Fsm;
using GameFramework.Procedure;
using SyriLia;
using UnityEngine;
using SyriLia.UnityTasks;
using UnityEngine.EventSystems;
using System;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using SyriLia.Common;
using System.Threading.Tasks;
using System.Linq;
using Random = UnityEngine.Random;


namespace SolraDor
{
    /// <summary>
    /// 预览流程，可以预览任意已有的方案
    /// </summary>
    public class ProcedurePreview : ProcedureBase
    {
        #region 属性和字段

        /// <summary>
        /// Timeline units advanced per second of frame time at speed 1; the play speed multiplies
        /// it, so speed 2 advances 20 units per second.
        /// </summary>
        private const float Factor = 10;

        /// <summary>
        /// Shader property id for the skybox material's exposure, looked up once and reused by
        /// SetSkybox and SetBrightness.
        /// </summary>
        private static readonly int ExposureID = Shader.PropertyToID("_Exposure");

        /// <summary>
        /// Units per second actually added to _frameTime; SetTimeScale keeps it equal to _timeScale
        /// * Factor.
        /// </summary>
        private float _timeScaleFactor = Factor;
        
        private bool _isLoop = true;
        
        private float _timeScale = 1;

        public bool IsPlay => _isPlay;
        
        private bool _isPlay;

        public int CurTime => _curTime;

        /// <summary>
        /// Integer timeline position used to sample the plan; it stays between 0 and _endTime and
        /// is the floor of _frameTime while playing.
        /// </summary>
        private int _curTime;

        public int EndTime => _endTime;

        private int _endTime;

        /// <summary>
        /// Fractional playback clock that collects sub-unit frame steps, so slow speeds still move
        /// _curTime forward over several frames.
        /// </summary>
        private float _frameTime;
        
        public bool IsLoop => _isLoop;

        public float TimeScale => _timeScale;

        private IFsm<IProcedureManager> _procedureOwner;

        private Light _directionalLight;

        private PreviewMainForm _previewMainForm;
        
        private TimeForm _timeForm;

        private CheckForm _checkForm;

        private DroneInfoForm _droneInfoForm;

        private HotKeyForm _hotKeyForm;

        private SettingForm _settingForm;

        /// <summary>
        /// Environment row ids in data-table order; the hotkey skybox and ground switchers cycle
        /// through this array.
        /// </summary>
        private int[] _envIds;

        /// <summary>
        /// Currently opened plan; null means nothing is open, which IsOpened reports and which
        /// stops playback in Execute.
        /// </summary>
        private ForInfo _forInfo;

        /// <summary>
        /// Passed to newly shown drones in PreviewLoadTask and reapplied by LoadSetting afterwards.
        /// </summary>
        private bool _showRange;

        private bool _showNum;

        private float _speedCheckValue;

        private float _collideCheckValue;
        
        /// <summary>
        /// Collision results cached per case id, one entry per checked distance, so a case or
        /// distance that was already checked reuses the earlier computation.
        /// </summary>
        private readonly Dictionary<string, List<CollideCheckData>> _collideCheckDic = new Dictionary<string, List<CollideCheckData>>();

        public void SetTimeScale(float timeScale)
        {
            _timeScale = timeScale;
            // Recomputing the factor here keeps Execute's step in sync; for example, speed 0.5
            // gives 5 units per second.
            _timeScaleFactor = timeScale * Factor;
            if (_timeForm != null)
            {
                _timeForm.SetTimeScale(timeScale);
            }
        }

        public void SetPlayOrPause(bool isPlay)
        {
            _isPlay = isPlay;
            // Pressing play at or past the end restarts from 0, so a finished non-looping run can
            // be replayed without scrubbing back.
            if (isPlay && _frameTime >= _endTime)
            {
                _curTime = 0;
                _frameTime = 0;
            }
            if (_timeForm != null)
            {
                _timeForm.OnPlayOrPause(isPlay);
            }
        }
        
        /// <summary>
        /// 设置当前时间
        /// </summary>
        /// <param name="curTime"></param>
        public void SetCurTime(int curTime)
        {
            // Clamps the scrub target into 0 to _endTime; for example, -5 becomes 0 and _endTime +
            // 3 becomes _endTime.
            _curTime = Mathf.Clamp(curTime, 0, _endTime);
            // Syncing the fractional clock makes playback continue from the scrubbed point instead
            // of jumping back to the old position on the next frame.
            _frameTime = _curTime;

            // Drones are repositioned at once, so a scrub shows the new pose even while paused,
            // when Execute does nothing.
            foreach (var droneLogic in GameEntry.PreviewDroneComponent.DroneEntityDic.Values)
            {
                int index = droneLogic.PreviewDroneData.Index;
                Vector3 position = ForData.GetVector3(index, _curTime);
                droneLogic.SetValue(position);
                var color = ForData.GetColor32(index, _curTime);
                // A null colour leaves the drone's current colour unchanged at this time.
                if (color != null)
                {
                    droneLogic.SetValue(color.Value);
                }
            }
            
            // Forms are notified every time here, unlike Update, which notifies them only when the
            // integer time changes.
            if (_timeForm != null)
            {
                _timeForm.OnTimeUpdate();
            }
            if (_droneInfoForm != null)
            {
                _droneInfoForm.OnTimeUpdate();
            }
        }

        /// <summary>
        /// 设置循环播放
        /// </summary>
        /// <param name="isLoop"></param>
        public void SetLoop(bool isLoop)
        {
            _isLoop = isLoop;
            if (_timeForm != null)
            {
                _timeForm.SetLoop(isLoop);
            }
        }

        #endregion
        
        #region gamefw生命周期

        protected override void OnEnter(IFsm<IProcedureManager> procedureOwner)
        {
            base.OnEnter(procedureOwner);
            OnEndEnter(procedureOwner);
        }

        protected override void OnLeave(IFsm<IProcedureManager> procedureOwner, bool isShutdown)
        {
            base.OnLeave(procedureOwner, isShutdown);
            OnEndLeave();
        }

        protected override void OnUpdate(IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);
            // Playback runs before the hotkeys, so a play/pause toggle in this frame takes effect
            // from the next frame's step.
            Update(elapseSeconds);
            UpdateHotKey();
        }

        private void Update(float elapseSeconds)
        {
            // Remembers the integer time, so the forms refresh only on frames where the sampled
            // time actually moved, not on every sub-unit step.
            int tempTime = _curTime;
            Execute(elapseSeconds);
            if (tempTime != _curTime)
            {
                if (_timeForm != null)
                {
                    _timeForm.OnTimeUpdate();
                }
                if (_droneInfoForm != null)
                {
                    _droneInfoForm.OnTimeUpdate();
                }
            }
        }

        private void Execute(float deltaTime)
        {
            // Nothing moves while paused or while no plan is open; this also covers the window
            // after PreviewClearTask has reset _forInfo.
            if (!_isPlay || !IsOpened)
            {
                return;
            }
            
            // Example: at 60 fps and speed 1 each frame adds about 0.167 units, so _curTime steps
            // roughly every sixth frame.
            _frameTime += deltaTime * _timeScaleFactor;
            if (_frameTime < _endTime)
            {
                _curTime = Mathf.FloorToInt(_frameTime);
            }
            else
            {
                if (_isLoop)
                {
                    // Looping wraps straight to 0, so the frame that crosses the end shows time 0
                    // rather than _endTime.
                    _curTime = 0;
                    _frameTime = 0;
                }
                else
                {
                    // Without looping, time is pinned to the end and playback stops; the next play
                    // then restarts from 0 through SetPlayOrPause.
                    _curTime = _endTime;
                    _frameTime = _endTime;
                    SetPlayOrPause(false);
                }
            }

            // Every drone is resampled on each playing frame, even when _curTime did not change.
            foreach (var droneLogic in GameEntry.PreviewDroneComponent.DroneEntityDic.Values)
            {
                int index = droneLogic.PreviewDroneData.Index;
                Vector3 position = ForData.GetVector3(index, _curTime);
                droneLogic.SetValue(position);
                var color = ForData.GetColor32(index, _curTime);
                if (color != null)
                {
                    droneLogic.SetValue(color.Value);
                }
            }
        }
        
        /// <summary>
        /// 碰撞检测
        /// </summary>
        public CollideCheckData GetCheckData()
        {
            // Returns the cached or newly computed collision result for the open case at the
            // current protective distance.
            return CollideCheck(_forInfo.caseID, ForData, _collideCheckValue);
        }

        /// <summary>
        /// 碰撞检测Task
        /// </summary>
        private Task<CollideCheckData> CollideCheckTask()
        {
            // The check runs synchronously on the calling thread; the source only wraps the result
            // or the exception in an already completed task, so callers handle failure through
            // IsFaulted.
            TaskCompletionSource<CollideCheckData> tcs =
                new TaskCompletionSource<CollideCheckData>();
            try
            {
                CollideCheckData data = CollideCheck(_forInfo.caseID, ForData, _collideCheckValue);
                tcs.TrySetResult(data);
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }

            return tcs.Task;
        }

        /// <summary>
        /// Looks up results by case id, then by distance, compared within Mathf.Epsilon. Example:
        /// checking case A at 1.5 creates its list; 2.0 then appends a second result; asking for
        /// 1.5 again returns the first result without recomputing.
        /// </summary>
        private CollideCheckData CollideCheck(string caseID, ForData forData, float distance)
        {
            if (!_collideCheckDic.TryGetValue(caseID, out List<CollideCheckData> equalDistanceDatas))
            {
                equalDistanceDatas = new List<CollideCheckData>
                    {new CollideCheckData(forData, distance)};
                _collideCheckDic[caseID] = equalDistanceDatas;
                return equalDistanceDatas[0];
            }

            var data = equalDistanceDatas.FirstOrDefault(
                p => Mathf.Abs(p.Distance - distance) < Mathf.Epsilon);
            
            // A new distance for a known case is computed and appended, so the list grows by one
            // entry per distinct distance.
            if (data == null)
            {
                data = new CollideCheckData(forData, distance);
                equalDistanceDatas.Add(data);
            }

            return data;
        }
        
        public bool IsOpened => _forInfo != null;
        
        /// <summary>
        /// Reads through _forInfo, so it is meaningful only while a plan is open.
        /// </summary>
        public ForData ForData => _forInfo.forData;
        
        /// <summary>
        /// Returns null when no plan is open.
        /// </summary>
        public string CaseID => _forInfo?.caseID;

        public bool ShowRange => _showRange;

        public bool ShowNum => _showNum;

        public float SpeedCheckValue => _speedCheckValue;
        
        public float CollideCheckValue => _collideCheckValue;

        #endregion

        #region SunTask自定义逻辑

        public CheckForm CheckForm
        {
            get { return _checkForm; }
            set { _checkForm = value; }
        }

        public DroneInfoForm DroneInfoForm
        {
            get { return _droneInfoForm; }
            set { _droneInfoForm = value; }
        }

        public HotKeyForm HotKeyForm
        {
            get { return _hotKeyForm; }
            set { _hotKeyForm = value; }
        }

        public SettingForm SettingForm
        {
            get { return _settingForm; }
            set { _settingForm = value; }
        }

        private void OnEndEnter(IFsm<IProcedureManager> procedureOwner)
        {
            // The state machine is kept for ExitModule, which reads PreProcedure from it and
            // switches procedures after clearing.
            _procedureOwner = procedureOwner;
            InitHotKeys();
            InitEnvironment();
            // The first Light in the scene is the one SetBrightness later dims or brightens.
            _directionalLight = UnityEngine.Object.FindFirstObjectByType<Light>();
            string caseID = procedureOwner.GetData<VarString>("CaseID");
            // Without a case id the case list form opens instead, and nothing loads until OpenCase
            // is called from there; hotkeys stay disabled until Resume runs.
            if (caseID.IsNullOrEmpty())
            {
                GameEntry.UIComponent.OpenUIForm(UIFormID.ExeCasesForm);
                return;
            }
            
            OpenCase(caseID, null);
        }

        private void OnEndLeave()
        {
            // Keys are copied first because entries are removed during the loop. Only results for
            // cases held by DesignCaseComponent are dropped; results for other cases stay cached
            // for the next visit.
            foreach (var key in _collideCheckDic.Keys.ToArray())
            {
                if (GameEntry.DesignCaseComponent.ContainsCase(key))
                {
                    _collideCheckDic.Remove(key);
                }
            }
        }

        private void InitEnvironment()
        {
            var envs = GameEntry.DataTableComponent.GetDataTable<DataRowEnvironment>().GetAllDataRows();
            _envIds = new int[envs.Length];
            for (int i = 0; i < envs.Length; i++)
            {
                _envIds[i] = envs[i].Id;
            }
        }

        public void DeleteCase(string caseID, string caseName, Action OnSuccess)
        {
            // The open plan cannot be deleted; a notice is shown and the callback is not invoked.
            if (caseID == _forInfo?.caseID)
            {
                GameEntry.UIComponent.ShowConfirmDialog(MessageType.CannotDelCurCase);
                return;
            }
            
            GameEntry.UIComponent.ShowConfirmCancelDialog(MessageType.WhetherDelCase, caseName,
                () =>
                {
                    var executeCaseComponent = GameEntry.ExecuteCaseComponent;
                    var designCaseComponent = GameEntry.DesignCaseComponent;
                    // Execute cases are checked first, matching the lookup order in OpenCase; an
                    // id found in neither component deletes nothing, yet OnSuccess still runs
                    // after confirmation.
                    if (executeCaseComponent.ContainsCase(caseID))
                    {
                        executeCaseComponent.DeleteCase(caseID);
                    }
                    else if (designCaseComponent.ContainsCase(caseID))
                    {
                        designCaseComponent.DeleteCase(caseID);
                    }

                    OnSuccess?.Invoke();
                });
        }

        public void Pause()
        {
            // Disables camera control and hotkeys; StartLoading and ExitModule use this so input
            // cannot act on a scene that is being cleared or loaded.
            GameEntry.CameraComponent.IsEnable = false;
            _hotKeyEnable = false;
        }

        public void Resume()
        {
            GameEntry.CameraComponent.IsEnable = true;
            _hotKeyEnable = true;
        }

        public void ExitModule(Action onSuccess = null)
        {
            GameEntry.UIComponent.ShowConfirmCancelDialog(MessageType.WhetherExitModule,
                confirmAction: () =>
                {
                    // The callback runs before clearing starts; all of these steps run only after
                    // the dialog is confirmed.
                    onSuccess?.Invoke();
                    Pause();
                    // Clearing finishes before the transition. PreProcedure then decides whether
                    // the return goes to the controller or to the module menu, and the state
                    // switches to ProcedureChangeScene.
                    PreviewClearTask().ContinueWith(_ =>
                    {
                        var fsm = _procedureOwner;
                        var preProcedure = fsm.GetData<VarString>("PreProcedure");
                        if (preProcedure == nameof(ProcedureController))
                        {
                            GameUtility.FromPreviewToControl(fsm);
                        }
                        else    
                        {
                            GameUtility.FromPreviewToModuleMenu(fsm);
                        }

                        ChangeState<ProcedureChangeScene>(fsm);
                    });
                });
        }

        public void OpenCase(string caseID, Action onSuccess)
        {
            // Reopening the plan that is already open only runs the callback, keeping the current
            // playback position and forms.
            if (caseID == _forInfo?.caseID)
            {
                onSuccess?.Invoke();
                return;
            }

            // The callback runs before loading starts, not after the plan is shown.
            onSuccess?.Invoke();
            StartLoading();

            // Clearing resets _forInfo and all playback state before the new plan is looked up.
            PreviewClearTask().ContinueWith(a =>
            {
                ForInfo forInfo = null;
                if (GameEntry.ExecuteCaseComponent.ContainsCase(caseID))
                {
                    forInfo = GameEntry.ExecuteCaseComponent.GetForInfo(caseID);
                }
                else if (GameEntry.DesignCaseComponent.ContainsCase(caseID))
                {
                    // The design component returns a pair whose first item is the plan info.
                    forInfo = GameEntry.DesignCaseComponent.GetForInfo(caseID).Item1;
                }

                // _forInfo is set before GetGridSize, which reads the plan's own grid size from
                // it.
                _forInfo = forInfo;
                _endTime = forInfo.forData.EndTime;
                var (gridX, gridZ) = GetGridSize();
                // Ground and drones load with the check and display values currently in the
                // fields; LoadSetting then reapplies the persisted values to the spawned drones.
                PreviewLoadTask(forInfo.forData, gridX, gridZ).ContinueWith(task =>
                {
                    LoadSetting();
                    // The main and time forms open one after the other; until the time form is
                    // stored below, SetTimeScale and the other setters skip it.
                    var taskList = GameEntry.UIComponent.OpenUIFormsOneByOneTask(UIFormID.PreviewMainForm,
                        UIFormID.TimeForm);
                    taskList.ContinueWith(task =>
                    {
                        // The loading view closes only after both forms have opened, which also
                        // re-enables camera and hotkeys.
                        EndLoading();
                        foreach (var form in task.Result)
                        {
                            // Forms are matched by type, so the order of the results does not
                            // matter.
                            switch (form)
                            {
                                case PreviewMainForm previewMainForm:
                                    _previewMainForm = previewMainForm;
                                    previewMainForm.SetCaseName(forInfo.caseName);
                                    break;
                                case TimeForm timeForm:
                                    _timeForm = timeForm;
                                    break;
                            }
                        }
                    });
                });
            });
        }

        public void SetShowRange(bool value)
        {
            var settingC = GameEntry.SettingComponent;
            // The setting is written and saved only when it differs, so replaying settings in
            // LoadSetting does not save unchanged values; the value is still applied to drones and
            // form every time.
            if (settingC.GetBool("Setting.Preview.ShowRange") != value)
            {
                settingC.SetBool("Setting.Preview.ShowRange", value);
                settingC.Save();
            }
            _showRange = value;
            GameEntry.PreviewDroneComponent.DroneEntityDic.Values
                .ForEach(droneLogic => { droneLogic.SetShowRange(value); });
            if (_checkForm != null)
            {
                _checkForm.SetShowRange(value);
            }
        }

        public void SetShowNum(bool value)
        {
            var settingC = GameEntry.SettingComponent;
            if (settingC.GetBool("Setting.Preview.ShowNum") != value)
            {
                settingC.SetBool("Setting.Preview.ShowNum", value);
                settingC.Save();
            }
            _showNum = value;
            GameEntry.PreviewDroneComponent.DroneEntityDic.Values.ForEach(droneLogic => { droneLogic.SetShowNum(value); });
            if (_droneInfoForm != null)
            {
                _droneInfoForm.SetShowNum(value);
            }
        }

        public void SetSkybox(int envId)
        {
            var settingC = GameEntry.SettingComponent;
            if (settingC.GetInt("Setting.Preview.Skybox") != envId)
            {
                settingC.SetInt("Setting.Preview.Skybox", envId);
                settingC.Save();
            }
            var skybox = GameEntry.LoadedComponent.GetSkybox(envId);
            RenderSettings.skybox = skybox;
            // The newly assigned skybox material gets the stored brightness as exposure, because
            // exposure is set per material and a fresh skybox would not carry it over.
            if (settingC.HasSetting("Setting.Preview.Brightness"))
            {
                float brightness = settingC.GetFloat("Setting.Preview.Brightness");
                RenderSettings.skybox.SetFloat(ExposureID, brightness);
            }
            if (_settingForm != null)
            {
                _settingForm.SetSkybox(envId);
            }
        }

        public void SetGroundTex(int envID)
        {
            var settingC = GameEntry.SettingComponent;
            if (settingC.GetInt("Setting.Preview.GroundTex") != envID)
            {
                settingC.SetInt("Setting.Preview.GroundTex", envID);
                settingC.Save();
            }
            GameEntry.GroundComponent.SetGround(envID);
            if (_settingForm != null)
            {
                _settingForm.SetGroundTex(envID);
            }
        }

        public void SetGround(int gridX, int gridZ)
        {
            var settingC = GameEntry.SettingComponent;
            // If either axis differs, both are rewritten and saved together.
            if (settingC.GetInt("Setting.Preview.GridX") != gridX || settingC.GetInt("Setting.Preview.GridZ") != gridZ)
            {
                settingC.SetInt("Setting.Preview.GridX", gridX);
                settingC.SetInt("Setting.Preview.GridZ", gridZ);
                settingC.Save();
            }

            StartLoading();
            // The camera recenters on the new grid before the ground reload completes.
            GameEntry.CameraComponent.SetCenterPoint(GameUtility.GetGroundCenter(gridX, gridZ), false);
            // Ground items load as a coroutine task; the loading view stays up, and the settings
            // form updates only after the load finishes.
            UnityTask.Run(() => GameEntry.GroundComponent.LoadItemsCor(gridX, gridZ, false)).ContinueWith(_ =>
            {
                EndLoading();
                if (_settingForm != null)
                {
                    _settingForm.SetGround(gridX, gridZ);
                }
            });
        }

        public void SetBrightness(float brightness)
        {
            var settingC = GameEntry.SettingComponent;
            if (Math.Abs(settingC.GetFloat("Setting.Preview.Brightness") - brightness) > Mathf.Epsilon)
            {
                settingC.SetFloat("Setting.Preview.Brightness", brightness);
                settingC.Save();
            }
            // The same value drives both skybox exposure and the first light's intensity, so
            // brightness 1.4 sets both to 1.4.
            RenderSettings.skybox.SetFloat(ExposureID, brightness);
            _directionalLight.intensity = brightness;
        }

        public void SetCheckSpeedValue(float checkSpeedValue)
        {
            var settingC = GameEntry.SettingComponent;
            if (Math.Abs(settingC.GetFloat("Setting.Preview.CheckSpeed") - checkSpeedValue) > Mathf.Epsilon)
            {
                settingC.SetFloat("Setting.Preview.CheckSpeed", checkSpeedValue);
                settingC.Save();
            }
            _speedCheckValue = checkSpeedValue;
            if (_checkForm != null)
            {
                _checkForm.SetCheckSpeed(checkSpeedValue);
            }
            if (_timeForm != null)
            {
                // The time form's temporary time display is switched off whenever the speed
                // threshold changes.
                _timeForm.SetTempTimeActive(false);
            }
            if (_droneInfoForm != null)
            {
                _droneInfoForm.SetCheckSpeedValue(checkSpeedValue);
            }
        }

        public void SetCheckCollideValue(float checkCollideValue)
        {
            var settingC = GameEntry.SettingComponent;
            if (Mathf.Abs(settingC.GetFloat("Setting.Preview.CheckCollide") - checkCollideValue) > Mathf.Epsilon)
            {
                settingC.SetFloat("Setting.Preview.CheckCollide", checkCollideValue);
                settingC.Save();
            }
            _collideCheckValue = checkCollideValue;
            // Drone range visuals update at once, before the collision check finishes.
            GameEntry.PreviewDroneComponent.DroneEntityDic.Values
                .ForEach(droneLogic => { droneLogic.SetCollideRange(checkCollideValue); });
            StartLoading();
            // The continuation runs on the foreground so the forms can be touched; EndLoading runs
            // first, so a failure still closes the loading view.
            CollideCheckTask().ContinueToForeground(p =>
            {
                EndLoading();
                if (p.IsFaulted)
                {
                    // On failure only the error is logged, and the forms keep their previous check
                    // results.
                    Log.Error($"Check collide failure, message :{p.Exception.Message}.");
                    return;
                }
                if (_checkForm != null)
                {
                    _checkForm.SetCheckCollide(checkCollideValue);
                }
                if (_timeForm != null)
                {
                    _timeForm.SetTempTimeActive(false);
                }
                if (_droneInfoForm != null)
                {
                    _droneInfoForm.SetCollideCheckData(p.Result);
                }
            });
        }

        public void ShowSpeedTimeline(string speedCheckStr, int identity, List<Tuple<int, int>> timeLines)
        {
            // Forwarded only while the time form is open; otherwise the timeline request is
            // dropped.
            if (_timeForm != null)
            {
                _timeForm.ShowSpeedTimeline(speedCheckStr, identity, timeLines);
            }
        }

        public void ShowCollideTimeline(string collideCheckStr, int? identity,
            List<Tuple<int, int>> timeLines)
        {
            if (_timeForm != null)
            {
                // The identity may be null here, unlike the speed timeline, and is passed through
                // unchanged.
                _timeForm.ShowCollideTimeline(collideCheckStr, identity, timeLines);
            }
        }

        public Tuple<int, int> GetGridSize()
        {
            // The plan's own grid size wins per axis; for example, a plan gridX of 30 with no
            // gridZ and a stored default of 10 by 10 gives 30 by 10.
            var forInfo = _forInfo;
            var (gridX, gridZ) = GetDefaultGridSize();
            if (forInfo.gridX != null)
            {
                gridX = (int) forInfo.gridX;
            }

            if (forInfo.gridZ != null)
            {
                gridZ = (int) forInfo.gridZ;
            }

            return Tuple.Create(gridX, gridZ);
        }

        private UnityTask PreviewClearTask()
        {
            // All three clean-ups start at once: unloading the ground, hiding the drones and
            // closing every preview form.
            var task1 = UnityTask.Run(() => GameEntry.GroundComponent.UnloadGroundCor());
            var task2 = GameEntry.PreviewDroneComponent.HideAllDroneTask();
            var task3 = GameEntry.UIComponent.CloseUIFormsTask(UIFormID.SettingForm,
                UIFormID.HotKeyForm,
                UIFormID.DroneInfoForm, UIFormID.CheckForm, UIFormID.TimeForm,
                UIFormID.PreviewMainForm);
            // Fields are reset synchronously, before the returned task completes, so Execute stops
            // and the forms are no longer referenced while teardown is still running.
            _settingForm = null;
            _hotKeyForm = null;
            _droneInfoForm = null;
            _checkForm = null;
            _timeForm = null;
            _previewMainForm = null;
            _isPlay = false;
            _curTime = 0;
            _endTime = 0;
            _frameTime = 0;
            _isLoop = true;
            // Speed back to 1 restores the 10-units-per-second step.
            SetTimeScale(1);
            _forInfo = null;
            return UnityTask.WhenAll(task1, task2, task3);
        }

        private UnityTask PreviewLoadTask(ForData forData, int gridX, int gridZ)
        {
            GameEntry.CameraComponent.SetCenterPoint(
                GameUtility.GetGroundCenter(gridX, gridZ), true);
            // Drones are shown only after the ground finishes loading; Unwrap turns the nested
            // task into one that completes when the drones are shown.
            var t1 = UnityTask.Run(() => GameEntry.GroundComponent.LoadItemsCor(gridX, gridZ, false))
                .ContinueWith(_ =>
                {
                    return GameEntry.PreviewDroneComponent.ShowDroneTask(forData, _collideCheckValue,
                        _showRange, _showNum);
                });
            return t1.Unwrap();
        }

        private Tuple<int, int> GetDefaultGridSize()
        {
            // -1 marks a value that is not stored.
            int gridX = -1;
            int gridZ = -1;
            var settingC = GameEntry.SettingComponent;
            if (settingC.HasSetting("Setting.Preview.GridX"))
            {
                gridX = settingC.GetInt("Setting.Preview.GridX");
            }

            if (settingC.HasSetting("Setting.Preview.GridZ"))
            {
                gridZ = settingC.GetInt("Setting.Preview.GridZ");
            }

            // If either axis is missing, both fall back to 10 and are written without a Save call;
            // for example, a stored GridX of 20 with no GridZ gives 10 by 10.
            if (gridX == -1 || gridZ == -1)
            {
                gridX = gridZ = 10;
                settingC.SetInt("Setting.Preview.GridX", gridX);
                settingC.SetInt("Setting.Preview.GridZ", gridZ);
            }

            return Tuple.Create(gridX, gridZ);
        }

        private void LoadSetting()
        {
            // Each block below first writes a default for a missing key, then calls the matching
            // setter, which applies the value and saves it only when it differs.
            var settingC = GameEntry.SettingComponent;
            
            //显示影响范围
            if (!settingC.HasSetting("Setting.Preview.ShowRange"))
            {
                settingC.SetBool("Setting.Preview.ShowRange", true);
            }
            bool showRange = settingC.GetBool("Setting.Preview.ShowRange");
            SetShowRange(showRange);
            
            //显示飞机编号
            if (!settingC.HasSetting("Setting.Preview.ShowNum"))
            {
                settingC.SetBool("Setting.Preview.ShowNum", true);
            }
            bool showNum = settingC.GetBool("Setting.Preview.ShowNum");
            SetShowNum(showNum);

            //天空盒
            if (!settingC.HasSetting("Setting.Preview.Skybox"))
            {
                // Environment id 1 is the default for both skybox and ground texture.
                settingC.SetInt("Setting.Preview.Skybox", 1);
            }
            int skyboxEnvID = settingC.GetInt("Setting.Preview.Skybox");
            SetSkybox(skyboxEnvID);

            //地面贴图
            if (!settingC.HasSetting("Setting.Preview.GroundTex"))
            {
                settingC.SetInt("Setting.Preview.GroundTex", 1);
            }
            int groundTexEnvID = settingC.GetInt("Setting.Preview.GroundTex");
            SetGroundTex(groundTexEnvID);

            //亮度
            if (!settingC.HasSetting("Setting.Preview.Brightness"))
            {
                var cm = GameEntry.ConstantComponent;
                // The default is 0.7 times the sum of the limits, not a point between them; for
                // example, limits 0 and 2 give 1.4.
                float defaultBrightness = (cm.MinBrightness + cm.MaxBrightness) * 0.7f;
                settingC.SetFloat("Setting.Preview.Brightness",defaultBrightness);
            }
            float brightness = settingC.GetFloat("Setting.Preview.Brightness");
            // Brightness is applied after the skybox, so the exposure it sets lands on the final
            // skybox material.
            SetBrightness(brightness);
            
            //安全飞行速度
            if (!settingC.HasSetting("Setting.Preview.CheckSpeed"))
            {
                // The last row of the table supplies the default speed threshold.
                float defaultSpeedCheckValue = GameEntry.DataTableComponent.GetDataTable<DataRowCheckSpeed>()
                    .GetAllDataRows().LastOrDefault()
                    .Value;
                settingC.SetFloat("Setting.Preview.CheckSpeed", defaultSpeedCheckValue);
            }
            float checkSpeedValue = settingC.GetFloat("Setting.Preview.CheckSpeed");
            SetCheckSpeedValue(checkSpeedValue);

            //安全防护间距
            if (!settingC.HasSetting("Setting.Preview.CheckCollide"))
            {
                // The last row of the table likewise supplies the default protective distance.
                float defaultCheckCollideValue = GameEntry.DataTableComponent.GetDataTable<DataRowCheckCollide>()
                    .GetAllDataRows().LastOrDefault()
                    .Value;
                settingC.SetFloat("Setting.Preview.CheckCollide", defaultCheckCollideValue);
            }
            float checkCollideValue = settingC.GetFloat("Setting.Preview.CheckCollide");
            // This setter starts its own loading view and collision check, so every plan load ends
            // with a collision check at the stored distance.
            SetCheckCollideValue(checkCollideValue);
        }
        #endregion

        #region 快捷键相关

        private HotKey _playOrPauseHotKey;
        private HotKey _preSkyboxHotKey;
        private HotKey _nextSkyboxHotKey;
        private HotKey _preGroundTexHotKey;
        private HotKey _nextGroundTexHotKey;
        /// <summary>
        /// Starts false and is set only by Resume and Pause, so hotkeys work only after a loading
        /// view has ended.
        /// </summary>
        private bool _hotKeyEnable;
        
        private void InitHotKeys()
        {
            var hotKeyC = GameEntry.HotKeyComponent;
            _playOrPauseHotKey = hotKeyC.GetHotKey(HotKeyID.Preview_PlayOrPause);
            _preSkyboxHotKey = hotKeyC.GetHotKey(HotKeyID.Preview_PreSkybox);
            _nextSkyboxHotKey = hotKeyC.GetHotKey(HotKeyID.Preview_NextSkybox);
            _preGroundTexHotKey = hotKeyC.GetHotKey(HotKeyID.Preview_PreGroundTex);
            _nextGroundTexHotKey = hotKeyC.GetHotKey(HotKeyID.Preview_NextGroundTex);
        }

        private void UpdateHotKey()
        {
            // Hotkeys are ignored while a dropdown, input field, button or toggle is selected, so
            // keys aimed at that control do not also drive the preview.
            if (!_hotKeyEnable || IsSelectedUI()) return;

            var pointerOverUI = IsPointerOverUI();
            // Each hotkey fires with the pointer over UI only if its OverUI flag allows it;
            // otherwise it fires only while the pointer is over the scene.
            if (!pointerOverUI || _playOrPauseHotKey.OverUI)
            {
                if (_playOrPauseHotKey.IsActiveInFrame())
                {
                    SetPlayOrPause(!_isPlay);
                }
            }

            if (!pointerOverUI || _preSkyboxHotKey.OverUI)
            {
                if (_preSkyboxHotKey.IsActiveInFrame())
                {
                    SwitchPreSkybox();
                }
            }

            if (!pointerOverUI || _nextSkyboxHotKey.OverUI)
            {
                if (_nextSkyboxHotKey.IsActiveInFrame())
                {
                    SwitchNextSkybox();
                }
            }

            if (!pointerOverUI || _preGroundTexHotKey.OverUI)
            {
                if (_preGroundTexHotKey.IsActiveInFrame())
                {
                    SwitchPreGroundTex();
                }
            }

            if (!pointerOverUI || _nextGroundTexHotKey.OverUI)
            {
                if (_nextGroundTexHotKey.IsActiveInFrame())
                {
                    SwitchNextGroundTex();
                }
            }
        }

        private void SwitchPreSkybox()
        {
            int skyboxEnvId = GameEntry.SettingComponent.GetInt("Setting.Preview.Skybox");
            // IndexOf gives -1 for an id not in the list, so this becomes -2 and wraps to the last
            // id; with ids 1, 2, 3 and current id 1, index -1 wraps to id 3.
            int index = Array.IndexOf(_envIds, skyboxEnvId) - 1;
            if (index < 0)
            {
                index = _envIds.Length - 1;
            }

            SetSkybox(_envIds[index]);
        }

        private void SwitchNextSkybox()
        {
            int skyboxEnvId = GameEntry.SettingComponent.GetInt("Setting.Preview.Skybox");
            // An unknown current id gives index 0, the first id; moving past the last id wraps to
            // the first.
            int index = Array.IndexOf(_envIds, skyboxEnvId) + 1;
            if (index >= _envIds.Length)
            {
                index = 0;
            }

            SetSkybox(_envIds[index]);
        }

        private void SwitchPreGroundTex()
        {
            int groundTexEnvId = GameEntry.SettingComponent.GetInt("Setting.Preview.GroundTex");
            // Ground textures cycle through the same environment ids as skyboxes, with the same
            // wrap-around.
            int index = Array.IndexOf(_envIds, groundTexEnvId) - 1;
            if (index < 0)
            {
                index = _envIds.Length - 1;
            }

            SetGroundTex(_envIds[index]);
        }

        private void SwitchNextGroundTex()
        {
            int groundTexEnvId = GameEntry.SettingComponent.GetInt("Setting.Preview.GroundTex");
            int index = Array.IndexOf(_envIds, groundTexEnvId) + 1;
            if (index >= _envIds.Length)
            {
                index = 0;
            }

            SetGroundTex(_envIds[index]);
        }
        
        private static bool IsSelectedUI()
        {
            // Only the selected object's control type matters; a selected object without one of
            // these components leaves hotkeys active.
            if (EventSystem.current == null) return false;
            var curSelGo = EventSystem.current.currentSelectedGameObject;
            if (curSelGo == null) return false;

            if (curSelGo.TryGetComponent<Dropdown>(out _)) return true;
            if (curSelGo.TryGetComponent<InputField>(out _)) return true;
            if (curSelGo.TryGetComponent<Button>(out _)) return true;
            if (curSelGo.TryGetComponent<Toggle>(out _)) return true;
            return false;
        }

        private static bool IsPointerOverUI()
        {
            if (EventSystem.current == null ||
                !EventSystem.current.IsPointerOverGameObject()) return false;
            // The current input module is cast to CustomInputModule to read the focused object;
            // the pointer counts as over UI only when that object is named Blocker or sits on the
            // UI layer.
            var go = ((CustomInputModule)EventSystem.current.currentInputModule).CurrentFocusedGameObject;
            return go.name == "Blocker" ||
                   go.layer == Constant.Layer.UILayerID;
        }

        #endregion

        private void StartLoading()
        {
            // Shows the localized loading view and pauses camera and hotkeys; each call in this
            // class is matched by EndLoading in a later continuation.
            var title = GameEntry.LocalizationComponent.GetString(MessageType.IsLoading, null);
            GameEntry.UIComponent.ShowLoading(title);
            Pause();
        }

        private void EndLoading()
        {
            // Closes the loading view and resumes camera and hotkeys, which is the only shown path
            // that first enables hotkeys.
            GameEntry.UIComponent.EndLoading();
            Resume();
        }
    }
}
