/*
 * Runs the control stage of the show. On entry it restores operator settings and bind records from
 * the setting store. It then opens a case, either directly or through the case list, and loads the
 * case's music before the controller form reloads its items. It owns one ICommun chosen by the
 * communication type, forwards operator commands such as area, takeoff, landing, light,
 * calibration and task read/write to it, and routes the link's callbacks back to the controller
 * and calibration forms. Shared state covers the communication state, relay states, current bind
 * record and the geofence bounds that incoming drone reports are checked against.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using GameFramework;
using GameFramework.DataTable;
using GameFramework.Event;
using GameFramework.Fsm;
using GameFramework.Procedure;
using GameFramework.Resource;
using Newtonsoft.Json;
using SyriLia.Common;
using SyriLia.UnityTasks;
using UnityEngine;
using UnityEngine.Networking;
using UnityGameFramework.Runtime;
using Audio = SolraDor.Design.Audio;
using Log = UnityGameFramework.Runtime.Log;
using Task = System.Threading.Tasks.Task;

namespace SolraDor
{
    /// <summary>
    /// 流程‘控制’。
    /// </summary>
    public class ProcedureController : ProcedureBase
    {
        /// <summary>
        /// Communication type the next StartCommun uses. It is loaded by InitCommType and changed
        /// only through SetCommType, which refuses while communication is running.
        /// </summary>
        private CommType _commType;
#pragma warning disable CS0414
        /// <summary>
        /// Set to Running in StartCommun. It goes back to Idle when the port fails to open, when
        /// USB drops, or when the procedure is left. Command methods check it before sending.
        /// </summary>
        private CommState _commState;
#pragma warning restore CS0414
        /// <summary>
        /// Relay states mirror the last status callbacks from the link and reset to None when the
        /// procedure is left.
        /// </summary>
        private RelayState _routerRelayState;
        private RelayState _uwbRelayState;
        private RelayState _usbRelayState;
        /// <summary>
        /// Last Wi-Fi status that CheckWifiStatus read for the network of the current communication
        /// type.
        /// </summary>
        private WifiStatus _wifiStatus;
        /// <summary>
        /// Active link. StartCommun creates it, and it is closed and set to null when leaving to
        /// preview or to the module menu. Command methods call it directly and expect it to exist.
        /// </summary>
        private ICommun _commun;
        /// <summary>
        /// Auto-sort corner preference, restored from settings on entry; LeftBot is the first-run
        /// default.
        /// </summary>
        private AutoSortType _autoSortType;
        private const CommType DEFAULT_COMM_TYPE = CommType.USB;                // 默认通讯类型。
        private const OrderType DEFAULT_ORDER_TYPE = OrderType.Order_50;        // 默认区域命令顺序。

        public CommType CommType => _commType;
        public CommState CommState => _commState;
        public RelayState RouterRelayState => _routerRelayState;
        public RelayState UwbRelayState => _uwbRelayState;
        public RelayState UsbRelayState => _usbRelayState;
        public WifiStatus WifiStatus => _wifiStatus;

        /// <summary>
        /// 启动通讯。
        /// </summary>
        /// <param name="onFailure">启动通讯失败事件。</param>
        public void StartCommun(Action onFailure)
        {
            // The type is copied before the asynchronous Wi-Fi connect, so the link built in the
            // callback matches the type chosen at call time.
            var commType = _commType;
            // USB needs no Wi-Fi, so it starts at once. Every other type first joins the network
            // that GetCommunWifi returns.
            if (commType == CommType.USB)
            {
                _commun = new USBCommun(this);
                Start();
                return;
            }

            var (wifiName, wifiPwd) = GetCommunWifi();
            // On failure TryConnectWifi has already shown a dialog and calls onFailure, no link is
            // created, and the state stays as it was.
            TryConnectWifi(wifiName, wifiPwd, onFailure, (localAddress, wifiAddress) =>
            {
                // UWB gets the network's address, while Wifi and MIX get the local address.
                switch (commType)
                {
                    case CommType.Wifi:
                        _commun = new WifiCommun(this, localAddress);
                        break;
                    case CommType.UWB:
                        _commun = new UWBCommun(this, wifiAddress);
                        break;
                    case CommType.MIX:
                        _commun = new MixCommun(this, localAddress);
                        break;
                    // USB returned earlier, so StartCommun never reaches this branch.
                    case CommType.USB:
                        throw new ArgumentOutOfRangeException();
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                Start();
            });

            void Start()
            {
                // The state is set before the link starts so that a failure reported through
                // OnOpenCompleted or OnUSBStatusChanged can move it back to Idle.
                _commState = CommState.Running;
                _commun.Start();
            }
        }

        /// <summary>
        /// 打开一键校准窗体。
        /// </summary>
        public void StartOneKeyCal() =>
            GameEntry.UIComponent.OpenUIForm(UIFormID.OneKeyCalForm, uiFormLogic =>
            {
                // The form reference is kept so calibration callbacks can reach it; those
                // callbacks check it before use.
                if (uiFormLogic is OneKeyCalForm oneKeyCalForm)
                {
                    _oneKeyCalForm = oneKeyCalForm;
                }
            });

        /// <summary>
        /// 尝试连接wifi。
        /// </summary>
        /// <param name="wifiName">wifi名称。</param>
        /// <param name="wifiPwd">wifi密码。</param>
        /// <param name="onFailure">连接wifi失败事件。</param>
        /// <param name="onSuccess">连接wifi成功事件。</param>
        private void TryConnectWifi(string wifiName, string wifiPwd, Action onFailure, Action<IPAddress, IPAddress> onSuccess)
        {
            // Shows a loading indicator, then maps the connect result to one of three failures or
            // to success. The indicator is closed first on every path.
            var localization = GameEntry.LocalizationComponent;
            var uiComponent = GameEntry.UIComponent;

            var msg = localization.GetString(MessageType.IsCnctWifi);
            uiComponent.ShowLoading(msg);
            GameEntry.WifiComponent.ConnectWifiTask(wifiName, wifiPwd).ContinueToForeground(t =>
            {
                uiComponent.EndLoading();

                // A faulted connect task and a missing address both use the ConnWifiFail01
                // message; a null result uses ConnWifiFail02.
                if (t.IsFaulted)
                {
                    uiComponent.ShowConfirmDialog(MessageType.ConnWifiFail01);
                    onFailure?.Invoke();
                    return;
                }

                if (t.Result == null)
                {
                    uiComponent.ShowConfirmDialog(MessageType.ConnWifiFail02);
                    onFailure?.Invoke();
                    return;
                }

                var (localAddress, wifiAddress) = t.Result;
                // Both addresses are needed, because WifiCommun and MixCommun take the local one
                // and UWBCommun takes the other.
                if (localAddress == null || wifiAddress == null)
                {
                    uiComponent.ShowConfirmDialog(MessageType.ConnWifiFail01);
                    onFailure?.Invoke();
                    return;
                }

                onSuccess?.Invoke(localAddress, wifiAddress);
            });
        }

        /// <summary>
        /// The yaw and original-display toggles stay true until OnEndEnter reads the settings.
        /// </summary>
        private bool _openYaw = true;
        private bool _showOriginal = true;
        /// <summary>
        /// Drones that were just sent a geofence landing command. Each id stays here for 0.2 s, so
        /// repeated reports in that window do not resend it.
        /// </summary>
        private readonly List<int> _efenceDrones = new List<int>();
        private IFsm<IProcedureManager> _procedureOwner;
        /// <summary>
        /// The open case. Null means no case is open; IsOpened reports this and OnEndLeave restores
        /// it.
        /// </summary>
        private ForInfo _forInfo;
        /// <summary>
        /// Code built from the case ID and its last time ticks. SendWriteTaskCmd passes it with
        /// write-task commands.
        /// </summary>
        private string _caseCode;
        private ControllerForm _controllerForm;
        private OneKeyCalForm _oneKeyCalForm;
        /// <summary>
        /// Per-case records holding the area command order, saved as JSON under
        /// Setting.Control.BindRecord.
        /// </summary>
        private List<BindRecord> _bindRecords;
        /// <summary>
        /// Drone ID to item index pairs shared across cases, saved under
        /// Setting.Control.DroneRecord.
        /// </summary>
        private List<Record> _droneRecords;
        /// <summary>
        /// Bind record of the open case. It is set only after the controller form finishes
        /// reloading its items.
        /// </summary>
        private BindRecord _curBindRecord;
        private CheckWifiTimer _checkWifiTimer;
        /// <summary>
        /// _useEfence is true only when the open case has fence content, and _enableEfence is the
        /// operator's switch. ExecuteEfence acts only when both hold.
        /// </summary>
        private bool _useEfence;
        private bool _enableEfence;
        private EfenceContent _efenceContent;
        /// <summary>
        /// Fence bounds in command units, computed by InitEfence.
        /// </summary>
        private int _minXEfence;
        private int _maxXEfence;
        private int _minZEfence;
        private int _maxZEfence;
        private LightRGBInOrderTimer _lightRGBInOrderTimer;
        public bool IsOpened => _forInfo != null;
        public ForInfo ForInfo => _forInfo;
        public string CaseCode => _caseCode;
        public DataRowLPMode[] LPModes => _lpModes;
        public DataRowLPMode CurLPMode => _curLPMode;
        public DataRowDisDelta[] DisDeltas => _disDeltas;
        public DataRowDisDelta CurDisDelta => _curDisDelta;
        public DataRowTimeDelta[] TimeDeltas => _timeDeltas;
        public DataRowTimeDelta CurTimeDelta => _curTimeDelta;
        public DataRowLightColor[] LightColors => _lightColors;
        public DataRowLightColor CurLightColor => _curLightColor;
        public bool EnableEfence => _enableEfence;
        public bool OpenYaw => _openYaw;
        public bool ShowOriginal => _showOriginal;
        public AutoSortType AutoSortType => _autoSortType;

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

            // While the controller audio reports it is playing, the form's time display follows
            // the clip every frame without seeking, because applyTime is false. When IsPlaying
            // turns false inside that state, the time is written back to the component and the
            // form's button is set to paused.
            var audioLink = GameEntry.ControllerAudioComponent;
            if (audioLink.AudioIsPlaying)
            {
                var time = GameUtility.GetStdTime(audioLink.Time);
                SetAudioTime(time, false);
                if (audioLink.IsPlaying == false)
                {
                    SetAudioTime(time);
                    _controllerForm.SetAudioPlayOrPause(false);
                }
            }
        }

        private void OnEndEnter(IFsm<IProcedureManager> procedureOwner)
        {
            // Settings, records and table rows are read before any case opens, because OpenCase
            // and ReloadItems depend on them.
            _procedureOwner = procedureOwner;
            _enableEfence = GetEnableEfence();
            _bindRecords = GetBindRecords();
            _droneRecords = GetDroneRecords();
            _openYaw = GetOpenYaw();
            _showOriginal = GetShowOriginal();
            _autoSortType = GetAutoSortType();
            InitLPMode();
            InitDisDeltas();
            InitTimeDeltas();
            InitLightColors();
            // A CaseID passed through the procedure data opens that case directly. An empty or
            // null one shows the case list instead.
            string caseID = (string)procedureOwner.GetData<VarString>("CaseID");

            if (caseID.IsNullOrEmpty())
            {
                GameEntry.UIComponent.OpenUIForm(UIFormID.ExeCasesForm);
            }
            else
            {
                OpenCase(caseID, null);
            }
        }

        private void OnEndLeave()
        {
            // Leaving clears the open case and resets the communication, relay and Wi-Fi states.
            // It also removes the Wi-Fi timer and the Wi-Fi event handler that OpenCase added.
            _forInfo = null;
            _commState = CommState.Idle;
            _routerRelayState = RelayState.None;
            _uwbRelayState = RelayState.None;
            _usbRelayState = RelayState.None;
            _wifiStatus = WifiStatus.None;

            StopCheckWifiTimer();
            GameEntry.WifiComponent.OnWifiStatusChanged -= OnWifiStatusChanged;

            _efenceDrones.Clear();
        }

        private bool GetEnableEfence()
        {
            var setting = GameEntry.SettingComponent;
            const string key = "Setting.Control.EnableEfence";
            // On first run each of these getters writes its default before returning it, so later
            // reads find the key.
            if (setting.HasSetting(key))
            {
                return setting.GetBool(key);
            }

            setting.SetBool(key, true);
            return true;
        }

        private bool GetOpenYaw()
        {
            var setting = GameEntry.SettingComponent;
            const string key = "Setting.Control.OpenYaw";
            if (setting.HasSetting(key))
            {
                return setting.GetBool(key);
            }

            setting.SetBool(key, true);
            return true;
        }

        private bool GetShowOriginal()
        {
            var setting = GameEntry.SettingComponent;
            const string key = "Setting.Control.ShowOriginal";
            if (setting.HasSetting(key))
            {
                return setting.GetBool(key);
            }

            setting.SetBool(key, true);
            return true;
        }

        private AutoSortType GetAutoSortType()
        {
            var setting = GameEntry.SettingComponent;
            const string key = "Setting.Control.AutoSortType";
            if (setting.HasSetting(key))
            {
                // The stored integer is cast directly to AutoSortType.
                return (AutoSortType)setting.GetInt(key);
            }

            setting.SetInt(key, (int)AutoSortType.LeftBot);
            return AutoSortType.LeftBot;
        }

        /// <summary>
        /// 获取绑定记录列表。
        /// </summary>
        private List<BindRecord> GetBindRecords()
        {
            var setting = GameEntry.SettingComponent;
            var bindRecordJson = string.Empty;
            const string key = "Setting.Control.BindRecord";
            if (setting.HasSetting(key))
            {
                bindRecordJson = setting.GetString(key);
            }

            // A missing key or empty text gives a new empty list.
            if (bindRecordJson.IsNullOrEmpty())
            {
                return new List<BindRecord>();
            }

            // Parsing uses the same culture that SaveBindRecords writes with, so numbers
            // round-trip regardless of the system locale.
            var jsonSetting = new JsonSerializerSettings { Culture = GameUtility.EnCultureInfo };
            return JsonConvert.DeserializeObject<List<BindRecord>>(bindRecordJson, jsonSetting);
        }

        /// <summary>
        /// 获取飞机记录列表。
        /// </summary>
        private List<Record> GetDroneRecords()
        {
            var setting = GameEntry.SettingComponent;
            var json = string.Empty;
            const string key = "Setting.Control.DroneRecord";
            if (setting.HasSetting(key))
            {
                json = setting.GetString(key);
            }

            // As with bind records, an absent or empty value gives an empty list.
            if (json.IsNullOrEmpty())
            {
                return new List<Record>();
            }

            var jsonSetting = new JsonSerializerSettings { Culture = GameUtility.EnCultureInfo };
            return JsonConvert.DeserializeObject<List<Record>>(json, jsonSetting);
        }

        /// <summary>
        /// 获取或创建绑定记录。
        /// </summary>
        /// <param name="caseID">案例ID。</param>
        private BindRecord GetOrCreateBindRecord(string caseID)
        {
            // Looks up the case's record by caseID. A new record with order type Order_50 is added
            // to the list, but it is persisted only at the next SaveBindRecords.
            var bindRecord = _bindRecords.FirstOrDefault(bindRecord => bindRecord.caseID == caseID);
            if (bindRecord == null)
            {
                bindRecord = new BindRecord { caseID = caseID, orderType = (int)DEFAULT_ORDER_TYPE };
                _bindRecords.Add(bindRecord);
            }

            return bindRecord;
        }

        /// <summary>
        /// 特快和飞机的绑定记录列表。
        /// </summary>
        private void SaveBindRecords()
        {
            // Writes both record lists together, then flushes the setting store with Save.
            var jsonSetting = new JsonSerializerSettings { Culture = GameUtility.EnCultureInfo };
            var bindRecordJson = JsonConvert.SerializeObject(_bindRecords, Formatting.None, jsonSetting);
            GameEntry.SettingComponent.SetString("Setting.Control.BindRecord", bindRecordJson);
            var json = JsonConvert.SerializeObject(_droneRecords, Formatting.None, jsonSetting);
            GameEntry.SettingComponent.SetString("Setting.Control.DroneRecord", json);
            GameEntry.SettingComponent.Save();
        }

        /// <summary>
        /// Without fence content the check is turned off. Otherwise each bound is the case's fence
        /// edge widened by the constant extend converted with ToCommandVector. The case's minY and
        /// maxY set the Z bounds, which ExecuteEfence compares with pos.y. For example, if
        /// ToCommandVector(-XExtend) gives -200 and minX is 0, any drone with x below -200 is
        /// outside.
        /// </summary>
        private void InitEfence()
        {
            if (_efenceContent == null)
            {
                _useEfence = false;
                return;
            }

            _useEfence = true;
            var xExtend = GameEntry.ConstantComponent.XExtend;
            var zExtend = GameEntry.ConstantComponent.ZExtend;
            _minXEfence = GameUtility.ToCommandVector(-xExtend) + _efenceContent.minX;
            _maxXEfence = GameUtility.ToCommandVector(xExtend) + _efenceContent.maxX;
            _minZEfence = GameUtility.ToCommandVector(-zExtend) + _efenceContent.minY;
            _maxZEfence = GameUtility.ToCommandVector(zExtend) + _efenceContent.maxY;
        }

        /// <summary>
        /// 执行电子围栏。
        /// </summary>
        /// <param name="frmInfo">飞机飞行反馈编队命令信息。</param>
        private void ExecuteEfence(FormationInfo frmInfo)
        {
            // Acts only when the case has a fence, the operator switch is on, and the report has
            // taskerStat set.
            var droneID = frmInfo.id;
            if (_useEfence && _enableEfence && frmInfo.status.taskerStat)
            {
                // A drone already landing because of the fence is skipped until its id is
                // released.
                if (_efenceDrones.Contains(droneID))
                {
                    return;
                }

                var pos = frmInfo.pos;
                // If the drone is outside any of the four bounds, it gets a land command through
                // the link, if one exists, and its id is held for 0.2 s. If it is still outside at
                // its first report after that, another land command goes out.
                if (pos.x < _minXEfence || pos.x > _maxXEfence || pos.y < _minZEfence || pos.y > _maxZEfence)
                {
                    _commun?.SendEfenceLandCmd(droneID);
                    _efenceDrones.Add(droneID);
                    UnityTask.Delay(TimeSpan.FromSeconds(0.2f)).ContinueWith(_ =>
                    {
                        if (_efenceDrones.Contains(droneID))
                        {
                            _efenceDrones.Remove(droneID);
                        }
                    });
                }
            }
        }

        #region 低电量模式

        private DataRowLPMode[] _lpModes;
        private DataRowLPMode _curLPMode;

        private void InitLPMode()
        {
            var lpModes = GameEntry.DataTableComponent.GetDataTable<DataRowLPMode>();
            _lpModes = lpModes.GetAllDataRows();

            // The saved mode is matched by row Id. A missing key, or an Id no longer in the table,
            // falls back to the second row (index 1) and writes that row's Id back.
            const string key = "Setting.Control.LPMode";
            var setting = GameEntry.SettingComponent;
            if (setting.HasSetting(key) == false)
            {
                var lpMode = _lpModes[1];
                setting.SetInt(key, lpMode.Id);
                _curLPMode = lpMode;
                return;
            }

            var lpModeID = setting.GetInt(key);
            var curLPMode = _lpModes.FirstOrDefault(lp => lp.Id == lpModeID);
            if (curLPMode == null)
            {
                curLPMode = _lpModes[1];
                setting.SetInt(key, curLPMode.Id);
            }
            _curLPMode = curLPMode;
        }

        #endregion

        #region 编队间距

        private DataRowDisDelta[] _disDeltas;
        private DataRowDisDelta _curDisDelta;

        private void InitDisDeltas()
        {
            var disDeltas = GameEntry.DataTableComponent.GetDataTable<DataRowDisDelta>();
            _disDeltas = disDeltas.GetAllDataRows();

            // Same pattern as the low-power mode, except that the fallback is the row marked
            // IsDefault.
            const string key = "Setting.Control.DisDelta";
            var setting = GameEntry.SettingComponent;
            if (setting.HasSetting(key) == false)
            {
                var disDelta = _disDeltas.FirstOrDefault(disDelta => disDelta.IsDefault);
                setting.SetInt(key, disDelta.Id);
                _curDisDelta = disDelta;
                return;
            }

            var disDeltaID = setting.GetInt(key);
            var curDisDelta = _disDeltas.FirstOrDefault(disDelta => disDelta.Id == disDeltaID);
            if (curDisDelta == null)
            {
                curDisDelta = _disDeltas.FirstOrDefault(rowDisDelta => rowDisDelta.IsDefault);
                setting.SetInt(key, curDisDelta.Id);
            }
            _curDisDelta = curDisDelta;
        }

        #endregion

        #region 时间间隔

        private DataRowTimeDelta[] _timeDeltas;
        private DataRowTimeDelta _curTimeDelta;

        private void InitTimeDeltas()
        {
            var timeDeltas = GameEntry.DataTableComponent.GetDataTable<DataRowTimeDelta>();
            _timeDeltas = timeDeltas.GetAllDataRows();

            // The saved Id is checked against the table; a missing or unknown Id is replaced by
            // the IsDefault row.
            const string key = "Setting.Control.TimeDelta";
            var setting = GameEntry.SettingComponent;
            if (setting.HasSetting(key) == false)
            {
                var timeDelta = _timeDeltas.FirstOrDefault(timeDelta => timeDelta.IsDefault);
                setting.SetInt(key, timeDelta.Id);
                _curTimeDelta = timeDelta;
                return;
            }

            var timeDeltaID = setting.GetInt(key);
            var curTimeDelta = _timeDeltas.FirstOrDefault(timeDelta => timeDelta.Id == timeDeltaID);
            if (curTimeDelta == null)
            {
                curTimeDelta = _timeDeltas.FirstOrDefault(rowTimeDelta => rowTimeDelta.IsDefault);
                setting.SetInt(key, curTimeDelta.Id);
            }
            _curTimeDelta = curTimeDelta;
        }

        #endregion

        #region 探照灯颜色

        private DataRowLightColor[] _lightColors;
        private DataRowLightColor _curLightColor;

        private void InitLightColors()
        {
            var lightColors = GameEntry.DataTableComponent.GetDataTable<DataRowLightColor>();
            _lightColors = lightColors.GetAllDataRows();

            const string key = "Setting.Control.LightColor";
            var setting = GameEntry.SettingComponent;
            if (setting.HasSetting(key) == false)
            {
                // 设置为默认颜色。
                var lightColor = _lightColors.FirstOrDefault(lightColor => lightColor.IsDefault);
                setting.SetInt(key, lightColor.Id);
                _curLightColor = lightColor;
                return;
            }

            // A stored Id that no longer exists in the table is replaced by the default row, and
            // the setting is rewritten.
            var lightColorID = setting.GetInt(key);
            var curLightColor = _lightColors.FirstOrDefault(lightColor => lightColor.Id == lightColorID);
            if (curLightColor == null)
            {
                curLightColor = _lightColors.FirstOrDefault(rowLightColor => rowLightColor.IsDefault);
                setting.SetInt(key, curLightColor.Id);
            }
            _curLightColor = curLightColor;
        }

        #endregion

        #region 案例管理

        /// <summary>
        /// 打开编队执行案例窗体。
        /// </summary>
        public void OpenExeCasesForm() => GameEntry.UIComponent.OpenUIForm(UIFormID.ExeCasesForm);

        /// <summary>
        /// 进入预览模式。
        /// </summary>
        public void EnterPreviewModule()
        {
            var uiComponent = GameEntry.UIComponent;
            // The warning differs when communication is running. On confirm the link is closed,
            // audio is cleared and both forms are closed, and then the procedure changes scene
            // toward preview with the open case's ID.
            var message = _commState == CommState.Running ? MessageType.WhetherExitModule01 : MessageType.WhetherExitModule;
            uiComponent.ShowConfirmCancelDialog(message, null, () =>
            {
                if (_commun != null)
                {
                    _commun.Close();
                    _commun = null;
                }

                GameEntry.ControllerAudioComponent.ClearClip();
                uiComponent.CloseUIFormSafely(UIFormID.ControllerForm, _ => { _controllerForm = null; });
                uiComponent.CloseUIFormSafely(UIFormID.OneKeyCalForm, _ => { _oneKeyCalForm = null; });
                GameUtility.FromControlToPreview(_procedureOwner, _forInfo.caseID);
                ChangeState<ProcedureChangeScene>(_procedureOwner);
            });
        }

        /// <summary>
        /// 退出模块。
        /// </summary>
        public void ExitModule(Action onSuccess = null, Action onCancel = null)
        {
            var uiComponent = GameEntry.UIComponent;
            // onSuccess runs first, before the link is closed; SetLPMode relies on this to commit
            // its change. onCancel runs if the operator declines.
            var message = _commState == CommState.Running ? MessageType.WhetherExitModule01 : MessageType.WhetherExitModule;
            uiComponent.ShowConfirmCancelDialog(message, null, () =>
            {
                onSuccess?.Invoke();

                if (_commun != null)
                {
                    _commun.Close();
                    _commun = null;
                }

                SetAudioPlayOrPause(false);
                GameEntry.ControllerAudioComponent.ClearClip();
                uiComponent.CloseUIFormSafely(UIFormID.ControllerForm, _ => { _controllerForm = null; });
                uiComponent.CloseUIFormSafely(UIFormID.OneKeyCalForm, _ => { _oneKeyCalForm = null; });
                GameUtility.FromControlToModuleMenu(_procedureOwner);
                ChangeState<ProcedureChangeScene>(_procedureOwner);
            }, onCancel);
        }

        /// <summary>
        /// 编队案例删除。
        /// </summary>
        /// <param name="caseID">案例ID。</param>
        /// <param name="caseName">案例名称。</param>
        /// <param name="OnSuccess">删除成功事件。</param>
        public void DeleteCase(string caseID, string caseName, Action OnSuccess)
        {
            var uiComponent = GameEntry.UIComponent;
            // The open case cannot be deleted. Otherwise, after confirmation, executed cases are
            // checked before designed ones. An ID found in neither still reports success.
            if (caseID == _forInfo?.caseID)
            {
                uiComponent.ShowConfirmDialog(MessageType.CannotDelCurCase);
                return;
            }

            uiComponent.ShowConfirmCancelDialog(MessageType.WhetherDelCase, caseName, () =>
            {
                var executeCaseComponent = GameEntry.ExecuteCaseComponent;
                var designCaseComponent = GameEntry.DesignCaseComponent;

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

        /// <summary>
        /// 打开案例。
        /// </summary>
        /// <param name="caseID"></param>
        public void OpenCase(string caseID, Action onSuccess)
        {
            // Reopening the case that is already open only reports success.
            if (caseID == _forInfo?.caseID)
            {
                onSuccess?.Invoke();
                return;
            }

            // Unity's bool conversion of the form is false when the form was never opened or has
            // been destroyed.
            if (_controllerForm)
            {
                // Switching while communication runs asks the operator first. Declining keeps the
                // current case and skips onSuccess.
                if (_commState == CommState.Running)
                {
                    GameEntry.UIComponent.ShowConfirmCancelDialog(MessageType.WhetherContinueSwitchCase, null, SwitchCase);
                    return;
                }

                SwitchCase();
            }
            else
            {
                // With no form yet, success is reported now and onSuccess is set to null. The
                // local functions capture that variable, so SwitchCase does not fire it again. The
                // form must exist before SwitchCase runs, because ReloadItems uses it.
                onSuccess?.Invoke();
                onSuccess = null;
                OpenControllerForm(BootLoad);
                return;
            }

            // 加载。
            void BootLoad()
            {
                SwitchCase();
                InitCommType();
                // InitCommType runs only on this first load. The Wi-Fi status handler is added
                // here and removed in OnEndLeave.
                GameEntry.WifiComponent.OnWifiStatusChanged += OnWifiStatusChanged;
            }

            // 使用指定案例。
            void SwitchCase()
            {
                onSuccess?.Invoke();

                ForInfo forInfo = null;
                EfenceContent efenceContent = null;
                // Executed cases take priority. Only designed cases supply fence content, so an
                // executed case runs with the fence off.
                if (GameEntry.ExecuteCaseComponent.ContainsCase(caseID))
                {
                    // 已执行案例。
                    forInfo = GameEntry.ExecuteCaseComponent.GetForInfo(caseID);
                }
                else if (GameEntry.DesignCaseComponent.ContainsCase(caseID))
                {
                    // 设计的案例。
                    (forInfo, efenceContent) = GameEntry.DesignCaseComponent.GetForInfo(caseID);
                }

                // The bind record is fetched or created before loading so it is ready when
                // ReloadItems runs.
                var curBindRecord = GetOrCreateBindRecord(caseID);
                var audio = forInfo.audio;
                if (audio != null)
                {
                    // Items reload only after the clip has loaded and been set. If loading fails,
                    // an error dialog is shown and the case is not reloaded.
                    InternalLoadAudio(audio.absolutePath, audioClip =>
                    {
                        GameEntry.ControllerAudioComponent.SetSource(audioClip, audio.volume);
                        ReloadItems(forInfo, efenceContent, curBindRecord);
                    });
                }
                else
                {
                    GameEntry.ControllerAudioComponent.ClearClip();
                    ReloadItems(forInfo, efenceContent, curBindRecord);
                }
            }
        }

        /// <summary>
        /// 重载特快。
        /// </summary>
        private void ReloadItems(ForInfo p_forInfo, EfenceContent p_efenceContent, BindRecord p_curBindRecord)
        {
            // _forInfo, the fence content and the case code are set right away. The bind record,
            // fence bounds and display are set only after the form's reload task ends, whether or
            // not it faulted; a fault is only logged.
            var msg = GameEntry.LocalizationComponent.GetString(MessageType.IsLoading);
            var uiComponent = GameEntry.UIComponent;
            uiComponent.ShowLoading(msg);
            _forInfo = p_forInfo;
            _efenceContent = p_efenceContent;
            _caseCode = GameUtility.GetCaseCode(p_forInfo.caseID, p_forInfo.lastTimeTicks);
            _controllerForm.ReloadItemsTask(p_forInfo, p_curBindRecord, _droneRecords).ContinueWith(t =>
            {
                uiComponent.EndLoading();
                if (t.IsFaulted)
                {
                    Log.Error($"Reload items task failure, message: {t.Exception.Message}.");
                }

                _curBindRecord = p_curBindRecord;
                InitEfence();
                _controllerForm.SetDisplay(p_forInfo, p_curBindRecord);
            });
        }

        #endregion

        #region 设置项操作

        /// <summary>
        /// 设置命令类型。
        /// </summary>
        /// <param name="orderType"></param>
        public void SetOrderType(OrderType orderType)
        {
            // An unchanged order type is ignored. Otherwise the form is updated, the record is
            // changed, and both record lists are saved. This needs _curBindRecord, which is set
            // once a case has finished loading.
            var bindRecord = _curBindRecord;
            if (bindRecord.orderType == (int)orderType)
            {
                return;
            }

            _controllerForm.SetOrderType(orderType);
            bindRecord.orderType = (int)orderType;
            // 保存记录。
            SaveBindRecords();
        }

        /// <summary>
        /// 设置通讯方式。
        /// </summary>
        /// <param name="commType">通讯方式。</param>
        public void SetCommType(CommType commType)
        {
            // A call with the current type does nothing. Switching is refused while communication
            // runs, so a running link always matches _commType.
            if (_commType == commType)
            {
                return;
            }

            if (_commState == CommState.Running)
            {
                GameEntry.UIComponent.ShowConfirmDialog(MessageType.UnableSwitchCommType);
                return;
            }

            const string key = "Setting.Control.CommType";
            var setting = GameEntry.SettingComponent;
            // The setting is written only when its text differs.
            if (setting.GetString(key) != commType.ToString())
            {
                setting.SetString(key, commType.ToString());
            }

            _commType = commType;
            _controllerForm.SetCommType(commType);
            // The Wi-Fi check timer runs for every type except USB.
            RestartCheckWifiTimer();
        }

        /// <summary>
        /// 设置飞机低能量模式。
        /// </summary>
        /// <param name="index">低能量模式索引。</param>
        public void SetLPMode(int index)
        {
            // Only USB and MIX accept a new mode. When idle the mode applies at once. When
            // running, the operator must confirm and then leave the module, and the change commits
            // just before leaving. Declining either dialog, or using any other communication type,
            // resets the form's selection to the position of the current mode in _lpModes.
            switch (_commType)
            {
                case CommType.USB:
                case CommType.MIX:
                    if (_commState == CommState.Idle)
                    {
                        OnChangeSelected();
                        return;
                    }

                    if (_commState == CommState.Running)
                    {
                        GameEntry.UIComponent.ShowConfirmCancelDialog(MessageType.ChangeLPMode, null, () =>
                        {
                            ExitModule(OnChangeSelected, () =>
                            {
                                // 退出控制模块失败则恢复原值。
                                var tmpIndex = Array.IndexOf(_lpModes, _curLPMode);
                                _controllerForm.SetLPMode(tmpIndex);
                            });
                        }, () =>
                        {
                            // 取消更新则恢复原值。
                            var tmpIndex = Array.IndexOf(_lpModes, _curLPMode);
                            _controllerForm.SetLPMode(tmpIndex);
                        });
                    }

                    break;
                default:
                    var idx = Array.IndexOf(_lpModes, _curLPMode);
                    _controllerForm.SetLPMode(idx);
                    break;
            }

            void OnChangeSelected()
            {
                // index is a position in _lpModes, while the setting stores the row's Id.
                var lpMode = _lpModes[index];
                _curLPMode = lpMode;
                GameEntry.SettingComponent.SetInt("Setting.Control.LPMode", lpMode.Id);
                _controllerForm.SetLPMode(index);
            }
        }

        /// <summary>
        /// 设置两机间距。
        /// </summary>
        /// <param name="index">两机编队间距索引。</param>
        public void SetDisDelta(int index)
        {
            // index is a position in _disDeltas; the chosen row's Id is what gets stored.
            var disDelta = _disDeltas[index];
            _curDisDelta = disDelta;
            GameEntry.SettingComponent.SetInt("Setting.Control.DisDelta", disDelta.Id);
        }

        /// <summary>
        /// 设置时间间隔。
        /// </summary>
        /// <param name="index">时间间隔索引。</param>
        public void SetTimeDelta(int index)
        {
            // index is a position in _timeDeltas; the row's Id is persisted and Value later sets
            // the light timer interval.
            var timeDelta = _timeDeltas[index];
            _curTimeDelta = timeDelta;
            GameEntry.SettingComponent.SetInt("Setting.Control.TimeDelta", timeDelta.Id);
        }

        /// <summary>
        /// 设置探照灯颜色。
        /// </summary>
        /// <param name="lightColorId">灯颜色ID。</param>
        public void SetLightColor(int lightColorId)
        {
            // Here the argument is a row Id, not an index. Passing the current Id does nothing.
            if (lightColorId == _curLightColor.Id)
            {
                return;
            }

            var lightColor = _lightColors.FirstOrDefault(lightColor => lightColor.Id == lightColorId);
            _curLightColor = lightColor;
            const string key = "Setting.Control.LightColor";
            GameEntry.SettingComponent.SetInt(key, lightColorId);
        }

        public void SetEnableEfence(bool enableEfence)
        {
            // With the switch off, ExecuteEfence stops landing drones from the next report on.
            _enableEfence = enableEfence;
            const string key = "Setting.Control.EnableEfence";
            GameEntry.SettingComponent.SetBool(key, enableEfence);
        }

        public void SetOpenYaw(bool openYaw)
        {
            // SendStartCmd reads this value to send open-yaw or close-yaw to all drones before the
            // start command.
            _openYaw = openYaw;
            const string key = "Setting.Control.OpenYaw";
            GameEntry.SettingComponent.SetBool(key, openYaw);
        }

        public void SetShowOriginal(bool showOriginal)
        {
            _showOriginal = showOriginal;
            const string key = "Setting.Control.ShowOriginal";
            GameEntry.SettingComponent.SetBool(key, showOriginal);
        }

        public void SetAutoSortType(AutoSortType autoSortType)
        {
            _autoSortType = autoSortType;
            const string key = "Setting.Control.AutoSortType";
            GameEntry.SettingComponent.SetInt(key, (int)autoSortType);
        }

        #endregion

        #region 音频

        #region 音频加载

        // 加载音频（仅加载音频）。
        private void InternalLoadAudioOnly(string audioPath, Action onCompleted, Action<AudioClip> onSuccess)
        {
            // The coroutine runs through UnityTask.Run. onCompleted fires first on both the error
            // path and the success path. A null clip counts as a failure: it is logged and shown
            // in a dialog, and onSuccess is not called.
            var uiComponent = GameEntry.UIComponent;
            UnityTask.Run(() => LoadAudioCor(audioPath, onError: p_error =>
            {
                onCompleted?.Invoke();
                Log.Error($"Import audio failure, message:{p_error}.");
                uiComponent.ShowConfirmDialog(MessageType.LoadAudioFail);
            }, onCompleted: p_audioClip =>
            {
                onCompleted?.Invoke();
                if (p_audioClip == null)
                {
                    Log.Error("Import audio failure, message: audio clip is null.");
                    uiComponent.ShowConfirmDialog(MessageType.LoadAudioFail);
                    return;
                }

                onSuccess?.Invoke(p_audioClip);
            }));
        }

        // 加载音频。
        private void InternalLoadAudio(string audioPath, Action<AudioClip> onSuccess) => InternalLoadAudioOnly(audioPath, null, onSuccess);

        public void SetAudioPlayOrPause(bool isPlay)
        {
            if (isPlay)
            {
                GameEntry.ControllerAudioComponent.Play();
            }
            else
            {
                GameEntry.ControllerAudioComponent.Pause();
            }

            // The form is updated only if it is still open.
            if (_controllerForm)
            {
                _controllerForm.SetAudioPlayOrPause(isPlay);
            }
        }

        public void SetAudioVolume(float volume)
        {
            GameEntry.ControllerAudioComponent.SetVolume(volume);
            // This method and SetAudioTime need the controller form to be open.
            _controllerForm.SetVolume(volume);
        }

        public void SetAudioTime(int time, bool applyTime = true)
        {
            // OnUpdate passes false so the form is only refreshed from the clip's position; other
            // callers also seek the clip. The int time is converted to the component's float time
            // with GetFloatTime.
            if (applyTime)
            {
                GameEntry.ControllerAudioComponent.Time = GameUtility.GetFloatTime(time);
            }

            _controllerForm.SetAudioTime(time);
        }

        // 协程 - 加载音频。
        private static IEnumerator LoadAudioCor(string audioPath, Action<float> onProgress = null, Action<string> onError = null,
            Action<AudioClip> onCompleted = null)
        {
            // Progress starts at 0 and is reported each frame until the request is done. The using
            // declaration disposes the request when the coroutine ends. On success the clip comes
            // from the download handler; otherwise the request's error text is passed on.
            onProgress?.Invoke(0f);
            using var webRequest = UnityWebRequestMultimedia.GetAudioClip(audioPath, AudioType.UNKNOWN);
            var asyncOperation = webRequest.SendWebRequest();
            while (asyncOperation.isDone == false)
            {
                onProgress?.Invoke(asyncOperation.progress);
                yield return null;
            }

            if (webRequest.result == UnityWebRequest.Result.Success)
            {
                var audioClip = DownloadHandlerAudioClip.GetContent(webRequest);
                onCompleted?.Invoke(audioClip);
            }
            else
            {
                onError?.Invoke(webRequest.error);
            }
        }

        #endregion

        #endregion

        #region 任务面板

        private void OpenControllerForm(Action onSuccess) =>
            GameEntry.UIComponent.OpenUIForm(UIFormID.ControllerForm, uiFormLogic =>
            {
                // onSuccess runs only when the opened form is a ControllerForm. _controllerForm is
                // set before it, which BootLoad needs.
                if (uiFormLogic is ControllerForm controllerForm)
                {
                    _controllerForm = controllerForm;
                    onSuccess?.Invoke();
                }
            });

        #endregion

        #region 探照灯

        /// <summary>
        /// 启动探照灯彩灯计时器。
        /// </summary>
        /// <param name="sortedDroneIDs">排序后的飞机ID数组。</param>
        /// <param name="onCompleted">完成事件。</param>
        public void StartLightRGBInOrderTimer(int[] sortedDroneIDs, Action onCompleted)
        {
            // The timer is built and subscribed only once, so the onCompleted passed on that first
            // call stays bound for later starts. Its tick callback is SendOneLightRGBCmd.
            if (_lightRGBInOrderTimer == null)
            {
                _lightRGBInOrderTimer = new LightRGBInOrderTimer(200, 0, TimerType.Foreground);
                _lightRGBInOrderTimer.Subscribe(SendOneLightRGBCmd, onCompleted);
            }

            // The interval is the current time delta in milliseconds; for example, a Value of 0.5
            // gives 500 ms. The color is the current light color row's Color.
            var inr_ms = (int)(_curTimeDelta.Value * 1000);
            _lightRGBInOrderTimer.StartTimer(sortedDroneIDs, inr_ms, _curLightColor.Color);
        }

        public void TryStopLightRGBInOrderTimer()
        {
            if (_lightRGBInOrderTimer == null)
            {
                return;
            }

            // The timer is stopped only when it exists and is running.
            if (_lightRGBInOrderTimer.IsEnable)
            {
                _lightRGBInOrderTimer.StopTimer();
            }
        }

        #endregion

        #region wifi 检查

        /// <summary>
        /// 初始化通讯方式。
        /// </summary>
        private void InitCommType()
        {
            const string key = "Setting.Control.CommType";
            var setting = GameEntry.SettingComponent;
            var commType = DEFAULT_COMM_TYPE;
            if (setting.HasSetting(key))
            {
                // Enum.TryParse leaves commType at the enum's zero value when the stored text does
                // not parse. A stored MIX is turned into USB and rewritten, so MIX is never the
                // starting type. A missing key stores the USB default.
                Enum.TryParse(setting.GetString(key), out commType);
                if (commType == CommType.MIX)
                {
                    commType = CommType.USB;
                    setting.SetString(key, commType.ToString());
                }
            }
            else
            {
                setting.SetString(key, commType.ToString());
            }

            _commType = commType;
            _controllerForm.SetCommType(commType);
            // This runs after the form exists, since the form displays the type.
            RestartCheckWifiTimer();
        }

        /// <summary>
        /// 重启检查wifi计时器。
        /// </summary>
        private void RestartCheckWifiTimer()
        {
            // The timer is created on first call with the CheckWifiInr interval. It subscribes
            // only when not already enabled, so repeated calls do not stack handlers. Switching to
            // USB unsubscribes and deregisters it.
            var running = _commType != CommType.USB;
            _checkWifiTimer ??= new CheckWifiTimer(GameEntry.ConstantComponent.CheckWifiInr, 0, TimerType.Foreground);

            if (running)
            {
                if (_checkWifiTimer.IsEnable == false)
                {
                    _checkWifiTimer.Subscribe(CheckWifiStatus);
                    _checkWifiTimer.RegisterTimer();
                }
            }
            else
            {
                if (_checkWifiTimer.IsEnable)
                {
                    _checkWifiTimer.Unsubscribe();
                    _checkWifiTimer.DeregisterTimer();
                }
            }
        }

        /// <summary>
        /// 停止检查计时器。
        /// </summary>
        private void StopCheckWifiTimer()
        {
            // There is nothing to stop if the timer was never created, for example when no case
            // finished its first load.
            if (_checkWifiTimer == null)
            {
                return;
            }

            _checkWifiTimer.Unsubscribe();
            _checkWifiTimer.DeregisterTimer();
        }

        /// <summary>
        /// 获取通讯用的wifi名称和密码。
        /// </summary>
        private (string, string) GetCommunWifi()
        {
            var constantCom = GameEntry.ConstantComponent;

            // MIX joins the same network as Wifi. USB gets empty strings, which CheckWifiStatus
            // treats as nothing to check.
            switch (_commType)
            {
                case CommType.Wifi:
                    return (constantCom.WifiName, constantCom.WifiPwd);
                case CommType.UWB:
                    return (constantCom.UWBWifiName, constantCom.UWBWifiPwd);
                case CommType.USB:
                    return (string.Empty, string.Empty);
                case CommType.MIX:
                    return (constantCom.WifiName, constantCom.WifiPwd);
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// wifi状态改变事件。
        /// </summary>
        private void OnWifiStatusChanged()
        {
            // Wi-Fi change events and timer ticks run the same check.
            CheckWifiStatus();
        }

        /// <summary>
        /// 检查wifi状态。
        /// </summary>
        private void CheckWifiStatus()
        {
            var (wifiName, _) = GetCommunWifi();
            if (wifiName.IsNullOrEmpty())
            {
                return;
            }

            // Reads the status and speed of the current type's network and shows them on the form.
            // The status is kept for the WifiStatus property.
            var (wifiStatus, netSpeed) = GameEntry.WifiComponent.GetWifiParams(wifiName);
            _wifiStatus = wifiStatus;
            _controllerForm.SetWifi(wifiStatus, netSpeed);
        }

        #endregion

        #region 绑定记录

        /// <summary>
        /// 是否在记录里。
        /// </summary>
        public bool IsRecord(int droneID) => _droneRecords.FirstOrDefault(record => record.droneID == droneID) != null;

        /// <summary>
        /// 添加并保存绑定记录列表。
        /// </summary>
        /// <param name="droneID">飞机ID。</param>
        /// <param name="itemIndex">飞机序号。</param>
        public void AddAndSaveBindRecord(int droneID, int itemIndex)
        {
            // Each drone ID appears at most once. A duplicate is logged and nothing is saved.
            if (_droneRecords.FirstOrDefault(record => record.droneID == droneID) != null)
            {
                Log.Error("Add and save bind record failure, record exited.");
                return;
            }

            _droneRecords.Add(new Record { droneID = droneID, itemIndex = itemIndex });
            SaveBindRecords();
        }

        /// <summary>
        /// 移除并保存全部绑定记录，但参数记录中除外。
        /// </summary>
        /// <param name="cntDroneIds">参数记录。</param>
        public void RemoveAndSaveAllBindRecord(params int[] cntDroneIds)
        {
            // The IDs to drop are copied into a list first, so _droneRecords can be changed while
            // looping. With records 1, 2, 3 and cntDroneIds of {2}, records 1 and 3 are removed;
            // with no arguments every record goes. The lists are always saved.
            foreach (var droneID in _droneRecords.Where(droneRecord => !cntDroneIds.Contains(droneRecord.droneID))
                         .Select(droneRecord => droneRecord.droneID).ToList())
            {
                var droneRecord = _droneRecords.FirstOrDefault(record => record.droneID == droneID);
                if (droneRecord != null)
                {
                    _droneRecords.Remove(droneRecord);
                }
            }

            SaveBindRecords();
        }

        /// <summary>
        /// 移除并保存绑定记录列表。
        /// </summary>
        /// <param name="droneIDs">飞机ID数组。</param>
        public void RemoveAndSaveBindRecord(params int[] droneIDs)
        {
            // Unknown IDs are skipped, and the lists are saved even if nothing changed.
            foreach (var droneID in droneIDs)
            {
                var droneRecord = _droneRecords.FirstOrDefault(record => record.droneID == droneID);
                if (droneRecord != null)
                {
                    _droneRecords.Remove(droneRecord);
                }
            }

            SaveBindRecords();
        }

        /// <summary>
        /// 应用绑定记录。
        /// </summary>
        /// <param name="tuples">要应用绑定记录。</param>
        public void ApplyRecords((int droneID, int index)[] tuples)
        {
            // Replaces all drone records. The tuples carry 1-based positions and records store
            // 0-based item indexes, so (12, 3) is saved as drone 12 at item index 2. The form
            // receives the tuples before the list is rebuilt.
            _droneRecords.Clear();
            _controllerForm.ApplyRecords(tuples);

            foreach (var (droneID, index) in tuples)
            {
                _droneRecords.Add(new Record { droneID = droneID, itemIndex = index - 1 });
            }

            SaveBindRecords();
        }

        #endregion

        #region 自定义功能面板

        #region 特快数据操作

        /// <summary>
        /// 发送区域命令。
        /// </summary>
        /// <param name="packList">飞机命令包列表。</param>
        /// <param name="resendTaskTimes">重发任务次数。</param>
        public void SendCommands(List<(TaskCommand[] taskCommands, DevCommand[] devCommands, int droneId, bool useNewTaskItem)> packList,
            int resendTaskTimes)
        {
            // A tip is shown, then the packs and the retry count go to the link unchanged.
            var tipMessage = GameEntry.LocalizationComponent.GetString(MessageType.SendFrmTask);
            TipShowForm.Instance.AddTipMessage(tipMessage);
            _commun.SendCommands(packList, resendTaskTimes);
        }

        /// <summary>
        /// 发送开始命令。
        /// </summary>
        public bool SendStartCmd()
        {
            // The yaw setting is sent to all drones before the start command, and only the start
            // command's result is returned.
            if (_openYaw)
            {
                _commun.SendOpenAllYawCmd();
            }
            else
            {
                _commun.SendCloseAllYawCmd();
            }

            return _commun.SendStartCmd();
        }

        /// <summary>
        /// 发送降落命令。
        /// </summary>
        /// <param name="droneId">无人机ID。</param>
        public void SendLandCmd(int droneId)
        {
            _commun.SendLandCmd(droneId);
        }

        /// <summary>
        /// 发送全部降落命令。
        /// </summary>
        public void SendLandAllCmd()
        {
            // Landing all drones also pauses the music.
            _commun.SendLandAllCmd();
            SetAudioPlayOrPause(false);
        }

        public void SendTakeOffAllCmd()
        {
            _commun.SendTakeOffAllCmd();
        }

        /// <summary>
        /// 发送rgb命令。
        /// </summary>
        public bool SendLightRGBCmd(int[] droneIDs, Color32 color32)
        {
            // Returns false without sending while communication is idle.
            if (_commState == CommState.Idle)
            {
                return false;
            }

            _commun.SendLightRGBCmd(droneIDs, color32);
            return true;
        }

        /// <summary>
        /// 开始发送RGB命令。
        /// </summary>
        /// <param name="droneId">无人机ID。</param>
        public void StartLightRGBCmd(int droneId)
        {
            _commun.StartLightRGBCmd(droneId);
        }

        /// <summary>
        /// 发送单个RGB命令。
        /// </summary>
        /// <param name="droneID">无人机ID。</param>
        /// <param name="color32">颜色参数。</param>
        public void SendOneLightRGBCmd(int droneID, Color32 color32)
        {
            _commun.SendOneLightRGBCmd(droneID, color32);
        }

        /// <summary>
        /// 一键校准。
        /// </summary>
        public void OneKeyCal()
        {
            // Calibration runs only over USB or MIX. Any other type reports InCorrectCommunType
            // straight to the calibration form.
            var commType = CommType;
            if (commType == CommType.USB || commType == CommType.MIX)
            {
                _commun.OneKeyCal();
                return;
            }

            OnOneKeyCalCompleted(OnKeyCalStatus.InCorrectCommunType);
        }

        /// <summary>
        /// 发送读取特快数据命令。
        /// </summary>
        /// <param name="droneIDs">无人机ID数组。</param>
        public void SendReadTaskCmd(int[] droneIDs)
        {
            // Read requests are dropped while idle, without a tip.
            if (_commState == CommState.Idle)
            {
                return;
            }

            var tipMessage = GameEntry.LocalizationComponent.GetString(MessageType.ReadTaskData);
            TipShowForm.Instance.AddTipMessage(tipMessage);
            _commun.SendReadTaskCmd(droneIDs);
        }

        /// <summary>
        /// 发送写入特快数据命令。
        /// </summary>
        public void SendWriteTaskCmd(int[] droneIDs)
        {
            if (_commState == CommState.Idle)
            {
                return;
            }

            var tipMessage = GameEntry.LocalizationComponent.GetString(MessageType.WriteTaskData);
            TipShowForm.Instance.AddTipMessage(tipMessage);
            // The write passes CaseCode, which ReloadItems built for the open case.
            _commun.SendWriteTaskCmd(droneIDs, CaseCode);
        }

        #endregion

        #endregion

        #region 状态更新

        public void OnSendClearCmdCompleted(int droneId, bool success)
        {
            // These link callbacks forward to the controller form, which must be open.
            _controllerForm.OnSendClearCmdCompleted(droneId, success);
        }

        public void OnSendStartTaskCmdCompleted(int droneId, bool success)
        {
            _controllerForm.OnSendStartTaskCmdCompleted(droneId, success);
        }

        public void OnSendLandTaskCmdCompleted(int droneId, bool success)
        {
            _controllerForm.OnSendLandTaskCmdCompleted(droneId, success);
        }

        /// <summary>
        /// 打开串口完成事件。
        /// </summary>
        public void OnOpenCompleted(bool success)
        {
            // A failed open returns the state to Idle and shows a dialog. The form is told the
            // result either way.
            if (!success)
            {
                _commState = CommState.Idle;
                GameEntry.UIComponent.ShowConfirmDialog(MessageType.OpenSerialFail);
            }

            _controllerForm.OnOpenCompleted(success);
        }

        /// <summary>
        /// 通讯器USB状态改变事件。
        /// </summary>
        public void OnUSBStatusChanged(bool status)
        {
            // Losing USB also stops communication and tells the form the port is not open.
            // Regaining USB does not restart anything.
            _usbRelayState = status ? RelayState.Normal : RelayState.Abnormal;
            _controllerForm.OnUSBStatusChanged(status);
            if (!status)
            {
                _commState = CommState.Idle;
                _controllerForm.OnOpenCompleted(false);
            }
        }

        /// <summary>
        /// 通讯器UWB中继状态改变事件。
        /// </summary>
        public void OnUWBStatusChanged(bool status)
        {
            // UWB and router relay changes only update the stored state and the form; they do not
            // change the communication state.
            _uwbRelayState = status ? RelayState.Normal : RelayState.Abnormal;
            _controllerForm.OnUWBStatusChanged(status);
        }

        /// <summary>
        /// 通讯器路由状态改变事件。
        /// </summary>
        public void OnNetworkStatusChanged(bool status)
        {
            _routerRelayState = status ? RelayState.Normal : RelayState.Abnormal;
            _controllerForm.OnNetworkStatusChanged(status);
        }

        public void OnDisconnected(int droneId)
        {
            _controllerForm.OnDisconnected(droneId);
        }

        public void OnReceived(FormationInfo frmInfo)
        {
            // The form is updated with the report before the geofence check may send a land
            // command.
            _controllerForm.OnReceived(frmInfo);
            ExecuteEfence(frmInfo);
        }

        public void OnSigQuaCallback(int droneId, SignalQuality signalQuality, int sigQuaNum)
        {
            _controllerForm.OnSigQuaCallback(droneId, signalQuality, sigQuaNum);
        }

        public void OnUsbSigQuaCallback(int droneId, SignalQuality signalQuality, int sigQuaNum)
        {
            _controllerForm.OnUsbSigQuaCallback(droneId, signalQuality, sigQuaNum);
        }

        public void OnWifiSigQuaCallback(int droneId, SignalQuality signalQuality, int sigQuaNum)
        {
            _controllerForm.OnWifiSigQuaCallback(droneId, signalQuality, sigQuaNum);
        }

        public void OnSendRGBCmdCompleted(int droneId, Color32 color32, bool success)
        {
            _controllerForm.OnSendRGBCmdCompleted(droneId, color32, success);
        }

        public void OnChecksumCompleted(int droneId, bool success)
        {
            _controllerForm.OnChecksumCompleted(droneId, success);
        }

        public void OnSendFrmCompleted(SendFrmStatus status)
        {
            var localization = GameEntry.LocalizationComponent;
            // Each status shows a tip, except ChecksumFail, which asks whether to resend and calls
            // the form's resend on yes. The form always receives the status afterwards, and an
            // unknown status throws.
            switch (status)
            {
                case SendFrmStatus.Cancel:
                    var msg = localization.GetString(MessageType.CancelSendFrmTask);
                    TipShowForm.Instance.AddTipMessage(msg);
                    break;
                case SendFrmStatus.ChecksumFail:
                    GameEntry.UIComponent.ShowYesNoDialog(MessageType.WhetherResendFrmTask01, null,
                        () => { _controllerForm.OnResendCommand(); });
                    break;
                case SendFrmStatus.ChecksumEmpty:
                    var msg1 = localization.GetString(MessageType.ChecksumFail01);
                    TipShowForm.Instance.AddTipMessage(msg1);
                    break;
                case SendFrmStatus.Fail:
                    var msg2 = localization.GetString(MessageType.SendFrmFail);
                    TipShowForm.Instance.AddTipMessage(msg2);
                    break;
                case SendFrmStatus.Completed:
                    var msg3 = localization.GetString(MessageType.CompletedSendFrmTask);
                    TipShowForm.Instance.AddTipMessage(msg3);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(status), status, null);
            }

            _controllerForm.OnSendFrmCompleted(status);
        }

        public void OnSendFrmFail(int resendTaskTimes)
        {
            // The form first sees Fail. At or above the ResendTaskTimes limit, the operator is
            // asked whether to resend and the form is moved to ChecksumFail. Below the limit, the
            // send retries at once with the count raised by one. With a limit of 3, calls with 0,
            // 1 and 2 retry and the call with 3 asks.
            _controllerForm.OnSendFrmCompleted(SendFrmStatus.Fail);
            if (resendTaskTimes >= GameEntry.ConstantComponent.ResendTaskTimes)
            {
                GameEntry.UIComponent.ShowYesNoDialog(MessageType.WhetherResendFrmTask01, null,
                    () => { _controllerForm.OnResendCommand(); });
                _controllerForm.OnSendFrmCompleted(SendFrmStatus.ChecksumFail);
            }
            else
            {
                _controllerForm.OnResendCommand(resendTaskTimes + 1);
            }
        }

        // 一键校准完成。
        public void OnOneKeyCalCompleted(OnKeyCalStatus onKeyCalStatus)
        {
            // Calibration results go only to the calibration form and are dropped when it is
            // closed.
            if (_oneKeyCalForm)
            {
                _oneKeyCalForm.OnOneKeyCalCompleted(onKeyCalStatus);
            }
        }

        public void OnUpdateOneKeyCal(int usbAgentIndex, Vector3Int ag0Pos, Vector3Int ag1Pos, Vector3Int ag2Pos, Vector3Int ag3Pos)
        {
            if (_oneKeyCalForm)
            {
                _oneKeyCalForm.OnUpdateOneKeyCal(usbAgentIndex, ag0Pos, ag1Pos, ag2Pos, ag3Pos);
            }
            // Base station positions reach the controller form even when the calibration form is
            // closed.
            _controllerForm.SetBaseStation(ag0Pos, ag1Pos, ag2Pos, ag3Pos);
        }

        public void OnUpdateTag(Block block)
        {
            // Tag updates are shown only in the calibration form.
            if (_oneKeyCalForm)
            {
                _oneKeyCalForm.OnUpdateTag(block);
            }
        }

        public void StartSendCommand(int sendDelayTime)
        {
            // The delay value is passed to the form unchanged.
            _controllerForm.StartSendCommand(sendDelayTime);
        }

        public void StopSendCommand()
        {
            _controllerForm.StopSendCommand();
        }

        #endregion
    }
}
