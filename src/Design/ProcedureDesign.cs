/*
 * Drives the design stage of the editor. On entry it picks up the shared framework components,
 * builds each controller once, and opens either the case list or the new-case form. Every case
 * operation (new, open, save, save as, import, export, export as command file) first runs a dirty
 * check that offers to save. It then calls ClearCaseOnly to unload the current case before
 * OpenCaseOnly loads the next one. Loading and unloading are chains of UnityTask steps shown
 * behind a loading screen, with Pause before an unload and Resume after a load. Layout edits and
 * audio edits go to separate undo histories, and each history pushes its state to the UI after
 * every record, undo or redo.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using GameFramework.Fsm;
using GameFramework.Procedure;
using Newtonsoft.Json;
using SyriLia.UndoRedoes;
using SyriLia.UnityTasks;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor.Design {
    //流程设计
    public partial class ProcedureDesign : ProcedureBase {
        /// <summary>
        /// Kept from OnEnter so other parts of the procedure can reach the owning state machine.
        /// </summary>
        private IFsm<IProcedureManager> _procedureOwner;

        #region Component

        /// <summary>
        /// Undo history for layout edits such as case name and shape visibility. It is also handed
        /// to PickController.
        /// </summary>
        private RecordContainer _desRecordContainer;
        /// <summary>
        /// Undo history for audio edits, handed to AudioController. It is kept apart so undoing
        /// audio never steps back a layout change.
        /// </summary>
        private RecordContainer _audRecordContainer;
        private LocalizationComponent _localizationComponent;
        private SettingComponent _settingComponent;
        private UIComponent _uiComponent;
        private ConstantComponent _constantComponent;
        private LoadedComponent _loadedComponent;
        private CameraComponent _cameraComponent;
        private GroundComponent _groundComponent;
        private DesignPathComponent _designPathComponent;
        private DesignCaseComponent _designCaseComponent;

        #endregion Component

        #region Controller

        private UIController _uiController;
        private DataTableController _dataTableController;
        private HotKeyController _hotKeyController;
        private ShapeController _shapeController;
        private CmdController _cmdController;
        private DroneController _droneController;
        private PickController _pickController;
        private PointerEntityController _pointerEntityController;
        private AudioController _audioController;
        private ClipboardController _clipboardController;

        #endregion Controller

        #region Module

        /// <summary>
        /// True once the open case has unsaved changes. New, open, import and export all check it
        /// to decide whether to offer a save first. Unloading a case resets it straight to false.
        /// </summary>
        private bool _isDirty = false;
        /// <summary>
        /// OnUpdate ticks the audio controller only while this is AudioEdit. Unloading a case sets
        /// it back to None.
        /// </summary>
        private Operation _operation = Operation.None;
        /// <summary>
        /// Set while the temporary shape point is on screen. OnUpdate hides the point and clears
        /// this flag on the first frame in which _isUpdateShapePointHotKey was not raised again.
        /// </summary>
        private bool _pressShapePointHotKey = false;
        /// <summary>
        /// One-frame request to show the temporary shape point under the pointer. OnUpdate consumes
        /// it, so it must be raised again every frame the point should stay visible.
        /// </summary>
        private bool _isUpdateShapePointHotKey = false;
        /// <summary>
        /// An empty or null value means no case is loaded. IsLoadedCase, SaveAsNew and
        /// ClearCaseOnly all test it.
        /// </summary>
        private string _caseID;
        private string _caseName;
        /// <summary>
        /// These start at 14 by 14 until a case is opened. SetGridValue is the only place that
        /// changes them here, and it also updates the GameUtility bounds.
        /// </summary>
        private int _gridX = 14;
        private int _gridZ = 14;
        /// <summary>
        /// Geofence bounds of the open case. OpenCaseOnly replaces it with the case's default, and
        /// SetEfence edits its fields in place.
        /// </summary>
        private EfenceContent _efenceContent;
        private bool _showShape = false;
        private bool _showAllPath = false;
        private bool _showOnePath = false;
        private int _preCmdCount;
        private int _nextCmdCount;
        private bool _isDeltaMove = true;
        private bool _showNum = false;
        private bool _showCmd = false;
        private bool _showLen = false;
        private bool _showDrone = false;
        private bool _showTrigger = false;
        private bool _shapePointShowTrigger = false;
        private bool _showElectricFence = false;

        private const int MIN_DELTA_TIME = 10;
        private int _curTime;
        private int _totalTime;
        private int _startTime;
        private int _endTime;
        private int _audioTime;

        #endregion Module

        #region Getter / Setter

        public Operation Operation => _operation;
        public bool PressShapePointHotKey => _pressShapePointHotKey;

        #region Controller Getter

        public UIController UIController => _uiController;
        public DataTableController DataTableController => _dataTableController;
        public HotKeyController HotKeyController => _hotKeyController;
        public ShapeController ShapeController => _shapeController;
        public CmdController CmdController => _cmdController;
        public DroneController DroneController => _droneController;
        public PickController PickController => _pickController;
        public PointerEntityController PointerEntityController => _pointerEntityController;
        public AudioController AudioController => _audioController;

        #endregion Controller Getter

        #endregion Getter / Setter


        #region Override from ProcedureBase

        /// <summary>
        /// Initialisation must come before OnEnterModule, because the module step uses the
        /// controllers and components that InitProcedure sets up.
        /// </summary>
        protected override void OnEnter(IFsm<IProcedureManager> procedureOwner) {
            base.OnEnter(procedureOwner);

            InitProcedure(procedureOwner);
            OnEnterModule();
        }

        protected override void OnUpdate(IFsm<IProcedureManager> procedureOwner, float elapseSeconds, float realElapseSeconds) {
            base.OnUpdate(procedureOwner, elapseSeconds, realElapseSeconds);

            // Audio playback and editing advance only while the user is in audio-edit mode.
            if (_operation == Operation.AudioEdit) {
                _audioController.OnUpdate();
            }

            // 如果不是更新编辑路径点快捷键
            if (!_isUpdateShapePointHotKey) {
                // 如果是按下编辑路径点快捷键
                // 隐藏临时路径点
                if (_pressShapePointHotKey) {
                    _shapeController.HideTempShapePoint();
                    _pressShapePointHotKey = false;
                }
            }
            else {
                // The request is consumed at once, so the temporary point disappears on the next
                // frame unless the request is raised again.
                _isUpdateShapePointHotKey = false;
                // 显示临时路径点
                var tuple = _pointerEntityController.GetPointOnShape();
                // A null result means the pointer is not over any shape, so the temporary point is
                // hidden instead.
                if (tuple != null) {
                    var (shapeID, point) = tuple.Value;
                    _shapeController.ShowTempShapePoint(point);

                    // 如果鼠标左键按下，添加新路径点到鼠标点击位置
                    if (Input.GetMouseButtonDown(0)) {
                        AddShapePoint(shapeID, point);
                    }
                }
                else {
                    _shapeController.HideTempShapePoint();
                }
            }

            // This runs after the shape-point check, so any flag raised during it is only read on
            // the following frame.
            _hotKeyController.OnUpdate();
        }

        #endregion Override from ProcedureBase

        #region Init and Enter

        /// <summary>
        /// Runs on every entry into the procedure. The hot-key flags and component references are
        /// refreshed each time, but each controller is only created when it is still null, so
        /// controllers and their state survive leaving and re-entering.
        /// </summary>
        private void InitProcedure(IFsm<IProcedureManager> procedureOwner) {
            _procedureOwner = procedureOwner;
            _pressShapePointHotKey = false;
            _isUpdateShapePointHotKey = false;

            // The histories must exist before the controllers below are built, because
            // PickController and AudioController take them in their constructors.
            InitRecordContainer();

            _localizationComponent = GameEntry.LocalizationComponent;
            _settingComponent = GameEntry.SettingComponent;
            _uiComponent = GameEntry.UIComponent;
            _constantComponent = GameEntry.ConstantComponent;
            _loadedComponent = GameEntry.LoadedComponent;
            _cameraComponent = GameEntry.CameraComponent;
            _groundComponent = GameEntry.GroundComponent;
            _designPathComponent = GameEntry.DesignPathComponent;
            _designCaseComponent = GameEntry.DesignCaseComponent;

            if (_uiController == null) {
                _uiController = new UIController(this);
            }

            if (_dataTableController == null) {
                _dataTableController = new DataTableController();
            }

            if (_shapeController == null) {
                _shapeController = new ShapeController(this);
            }

            if (_cmdController == null) {
                _cmdController = new CmdController(this);
            }

            if (_droneController == null) {
                _droneController = new DroneController(this);
            }

            if (_pickController == null) {
                _pickController = new PickController(this, _desRecordContainer);
            }

            if (_pointerEntityController == null) {
                _pointerEntityController = new PointerEntityController(this);
            }

            if (_hotKeyController == null) {
                _hotKeyController = new HotKeyController(this);
            }

            if (_audioController == null) {
                _audioController = new AudioController(this, _audRecordContainer);
            }

            if (_clipboardController == null) {
                _clipboardController = new ClipboardController(this);
            }
        }

        /// <summary>
        /// Each history is built only once and reused across entries. The handlers read
        /// _uiController only when they fire, which is after InitProcedure has created it.
        /// </summary>
        private void InitRecordContainer() {
            if (_desRecordContainer == null) {
                _desRecordContainer = new RecordContainer(-1);
                _desRecordContainer.OnEndRecordHandler += designRecordHandler;
                _desRecordContainer.OnEndRedoHandler += designRecordHandler;
                _desRecordContainer.OnEndUndoHandler += designRecordHandler;

                // The same handler runs after a new record, an undo or a redo. It sends the
                // container's Enable, CanUndo and CanRedo to the UI so the layout undo and redo
                // controls stay in step.
                void designRecordHandler(IRecord _) {
                    bool enable = _desRecordContainer.Enable;
                    bool canUndo = _desRecordContainer.CanUndo;
                    bool canRedo = _desRecordContainer.CanRedo;
                    _uiController.OnDesignUndoRedoChanged(enable, canUndo, canRedo);
                }
            }

            if (_audRecordContainer == null) {
                _audRecordContainer = new RecordContainer(-1);
                _audRecordContainer.OnEndRecordHandler += audioRecordHandler;
                _audRecordContainer.OnEndRedoHandler += audioRecordHandler;
                _audRecordContainer.OnEndUndoHandler += audioRecordHandler;

                // Mirrors the layout handler, but reports to the audio undo and redo controls.
                void audioRecordHandler(IRecord _) {
                    bool enable = _audRecordContainer.Enable;
                    bool canUndo = _audRecordContainer.CanUndo;
                    bool canRedo = _audRecordContainer.CanRedo;
                    _uiController.OnAudioUndoRedoChanged(enable, canUndo, canRedo);
                }
            }
        }

        /// <summary>
        /// When saved cases exist, the user starts from the case list; otherwise they go straight
        /// to the new-case form.
        /// </summary>
        private void OnEnterModule() {
            if (_designCaseComponent.DesignCaseInfoList.Count > 0) {
                _uiController.OpenCaseListForm(null);
            }
            else {
                _uiController.OpenNewCaseForm(null);
            }
        }

        #endregion Init and Enter


        #region Set Property

        #region Get Case State

        /// <summary>
        /// 是否加载了方案
        /// </summary>
        public bool IsLoadedCase => !string.IsNullOrEmpty(_caseID);
        public string CaseID => _caseID;
        public string CaseName => _caseName;
        public int GridX => _gridX;
        public int GridZ => _gridZ;
        public EfenceContent EfenceContent => _efenceContent;
        public bool ShowShape => _showShape;

        #endregion Get Case State

        #region Set Case State

        /// <summary>
        /// Ignores an unchanged or empty name. The old name is kept so the record can restore it.
        /// With isRecord false the change is applied but no history entry is added.
        /// </summary>
        public void SetCaseName(string caseName, bool isRecord) {
            if (_caseName == caseName || string.IsNullOrEmpty(caseName)) {
                return;
            }

            string preCaseName = _caseName;
            _caseName = caseName;
            _uiController.SetCaseName(caseName);
            SetIsDirty(true);

            if (isRecord) {
                var record = new SetCaseNameRecord(this, preCaseName, caseName);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// No-op when the visibility is unchanged. Otherwise the shape group, the UI toggle and the
        /// dirty flag are updated together, and with isRecord true an entry is added to the layout
        /// history.
        /// </summary>
        public void SetShowAllShape(bool showShape, bool isRecord) {
            if (_showShape == showShape) {
                return;
            }

            bool preShowShape = _showShape;
            _showShape = showShape;
            _shapeController.SetShapeGroupActive(showShape);
            _uiController.SetShowAllShape(showShape);
            SetIsDirty(true);

            if (isRecord) {
                var record = new SetShowAllShapeRecord(this, preShowShape, showShape);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Resolves gridID through the data table into a width and depth. The previous ID is read
        /// from the current size before anything changes, so the UI can clear the old selection
        /// later. No undo record is made.
        /// </summary>
        public void SetGrid(int gridID) {
            var (gridX, gridZ) = _dataTableController.GetGridData(gridID);
            int preGridID = _dataTableController.GetGridID(_gridX, _gridZ);
            if (_gridX == gridX && _gridZ == gridZ) {
                return;
            }

            // Values and camera are set at once. The ground rebuild runs as a coroutine behind the
            // loading screen, and the UI and warnings are refreshed only after it finishes.
            SetGridValue(gridX, gridZ);
            _cameraComponent.SetCenterPoint(GameUtility.GetGroundCenter(gridX, gridZ), false);
            StartLoading(MessageType.IsLoading);

            UnityTask.Run(() => _groundComponent.LoadItemsCor(gridX, gridZ, true))
                .ContinueWith(_ => {
                    EndLoading();
                    if (preGridID != -1) _uiController.SetGrid(preGridID, false);
                    _uiController.SetGrid(gridID, true);

                    var selectedPackID = _pickController.SelectedPackIDList.LastOrDefault();
                    int selectedDroneID = _pickController.SelectedDroneID;
                    // Warnings are recomputed for the last selected pack and the selected drone,
                    // since a new grid size can move items inside or outside the ground.
                    _uiController.PackTreeFormResetAllWarn(selectedPackID);
                    _uiController.CmdTreeFormResetAllWarn(selectedDroneID);
                    _uiController.DroneTreeFormResetAllWarn();
                    SetIsDirty(true);
                });
        }

        /// <summary>
        /// Works like SetGrid but takes the size directly. After loading it resets the warnings on
        /// the pack and command trees. No undo record is made.
        /// </summary>
        public void SetGridSize(int gridX, int gridZ) {
            if (_gridX == gridX && _gridZ == gridZ) {
                return;
            }

            int preGridX = _gridX;
            int preGridZ = _gridZ;
            SetGridValue(gridX, gridZ);
            // The visible fence is redrawn from the current geofence bounds so it stays on the
            // resized ground.
            if (_showElectricFence) {
                _groundComponent.ShowElectricFence(_efenceContent.minX, _efenceContent.maxX, _efenceContent.minY, _efenceContent.maxY);
            }
            _cameraComponent.SetCenterPoint(GameUtility.GetGroundCenter(gridX, gridZ), false);
            StartLoading(MessageType.IsLoading);

            UnityTask.Run(() => _groundComponent.LoadItemsCor(gridX, gridZ, true))
                .ContinueWith(_ => {
                    EndLoading();
                    _uiController.SelectGridSize(gridX, gridZ);
                    // Passes the previous size so the UI can update its grid-ID selection, which
                    // has the same effect as SetGrid clearing preGridID.
                    _uiController.SelectGridID(preGridX, preGridZ);

                    var selectedPackID = _pickController.SelectedPackIDList.LastOrDefault();
                    int selectedDroneID = _pickController.SelectedDroneID;
                    _uiController.PackTreeFormResetAllWarn(selectedPackID);
                    _uiController.CmdTreeFormResetAllWarn(selectedDroneID);
                    _uiController.DroneTreeFormResetAllWarn();
                    SetIsDirty(true);
                });
        }

        /// <summary>
        /// 设置电子围栏范围
        /// </summary>
        public void SetEfence(int minX, int maxX, int minY, int maxY) {
            // The current bounds are read first so an identical call returns without marking the
            // case dirty. Only the fields change; no undo record is made.
            int preMinX = _efenceContent.minX;
            int preMaxX = _efenceContent.maxX;
            int preMinY = _efenceContent.minY;
            int preMaxY = _efenceContent.maxY;
            if (minX == preMinX && maxX == preMaxX && minY == preMinY && maxY == preMaxY) {
                return;
            }

            _efenceContent.minX = minX;
            _efenceContent.maxX = maxX;
            _efenceContent.minY = minY;
            _efenceContent.maxY = maxY;
            // The fence is redrawn only when it is on screen. Otherwise the new bounds take effect
            // the next time it is shown.
            if (_showElectricFence) {
                _groundComponent.ShowElectricFence(minX, maxX, minY, maxY);
            }

            SetIsDirty(true);
        }

        #endregion Set Case State

        #endregion Set Property

        #region Case Handle

        /// <summary>
        /// 新建并打开 - gridX, gridZ
        /// </summary>
        /// <param name="caseName">方案名</param>
        /// <param name="droneCount">飞机数量</param>
        /// <param name="gridX">地块宽度</param>
        /// <param name="gridZ">地块长度</param>
        public void NewAndOpenCase(string caseName, int droneCount, int gridX, int gridZ, Action onStart) {
            // An empty name is refused with a localized tip, and neither onStart nor the dialog
            // runs.
            if (string.IsNullOrEmpty(caseName)) {
                string tipMsg = _localizationComponent.GetString(MessageType.UnableNewCase01);
                TipShowForm.Instance.AddTipMessage(tipMsg);
                return;
            }

            // When there are unsaved changes, the dialog gets the save-first path and the discard
            // path as its two actions. onStart runs only after one of them is chosen.
            if (_isDirty) {
                _uiComponent.ShowYesNoCancelDialog(MessageType.WhetherSaveCase, null, SaveAndNew, WithoutSaveNew);
            }
            else {
                WithoutSaveNew();
            }

            void SaveAndNew() {
                SaveCaseOnly(WithoutSaveNew);
            }

            void WithoutSaveNew() {
                onStart?.Invoke();
                // GetNewCaseName is given the requested name and returns the name actually used
                // for the new case.
                string newCaseName = _designCaseComponent.GetNewCaseName(caseName);
                // The current case is fully unloaded before the new one is created and opened, so
                // the two never share scene state.
                ClearCaseOnly(() => NewAndOpenCaseOnly(newCaseName, droneCount, gridX, gridZ));
            }
        }

        /// <summary>
        /// 新建并打开 - gridDataID
        /// </summary>
        /// <param name="caseName">方案名</param>
        /// <param name="droneCount">飞机数量</param>
        /// <param name="gridDataID">对应GridData表Dataid字段</param>
        public void NewAndOpenCase(string caseName, int droneCount, int gridDataID, Action onStart) {
            // Same flow as the size overload, but the grid size is looked up from the GridData
            // table row only when the case is created.
            if (string.IsNullOrEmpty(caseName)) {
                string tipMsg = _localizationComponent.GetString(MessageType.UnableNewCase01);
                TipShowForm.Instance.AddTipMessage(tipMsg);
                return;
            }

            if (_isDirty) {
                _uiComponent.ShowYesNoCancelDialog(MessageType.WhetherSaveCase, null, SaveAndNew, WithoutSaveNew);
            }
            else {
                WithoutSaveNew();
            }

            void SaveAndNew() {
                SaveCaseOnly(WithoutSaveNew);
            }

            void WithoutSaveNew() {
                onStart?.Invoke();
                string newCaseName = _designCaseComponent.GetNewCaseName(caseName);
                ClearCaseOnly(() => NewAndOpenCaseOnly(newCaseName, droneCount, gridDataID));
            }
        }

        public void OpenCase(string caseID, Action onStart) {
            // Reopening the case that is already loaded does nothing, and no save prompt appears.
            if (_caseID == caseID) {
                return;
            }

            if (_isDirty) {
                _uiComponent.ShowYesNoCancelDialog(MessageType.WhetherSaveCase, null, SaveAndOpen, WithoutSaveOpen);
            }
            else {
                WithoutSaveOpen();
            }

            void SaveAndOpen() {
                SaveCaseOnly(WithoutSaveOpen);
            }

            void WithoutSaveOpen() {
                onStart?.Invoke();
                ClearCaseOnly(() => {
                    // The case is read from storage only after the unload has finished.
                    var caseContent = _designCaseComponent.GetCaseContent(caseID);
                    OpenCaseOnly(caseContent);
                });
            }
        }

        /// <summary>
        /// Does nothing when there are no unsaved changes. The success tip is shown as soon as the
        /// save starts, before the asynchronous texture save finishes.
        /// </summary>
        public void SaveCase() {
            if (!_isDirty) {
                return;
            }

            SaveCaseOnly();
            string msg = _localizationComponent.GetString(MessageType.SaveCaseSuccessful);
            _uiController.ShowTipMsg(msg);
        }

        public void SaveAsNew() {
            // Needs a loaded case, because the copy is built from the open case's current content.
            if (string.IsNullOrEmpty(_caseID)) {
                return;
            }

            if (_isDirty) {
                _uiComponent.ShowYesNoCancelDialog(MessageType.WhetherSaveCase, null, SaveAndNewCase, NewCase);
            }
            else {
                NewCase();
            }

            void SaveAndNewCase() {
                SaveCaseOnly();
                NewCase();
            }

            void NewCase() {
                SaveAsNewOnly();
            }
        }

        /// <summary>
        /// Imports a file without opening it. Cancelling the file dialog shows a tip and skips
        /// onCompleted. Otherwise onCompleted runs whether the import succeeded or faulted, and the
        /// imported content is discarded.
        /// </summary>
        public void ImportCase(Action onCompleted) {
            string tile = _localizationComponent.GetString("Other.Windows.DialogTitle.ImportCase");
            // The dialog offers only zbin and bin, although ImportCaseTask also accepts a .json
            // path.
            string[] filterExtensions = new[] { "zbin", "bin" };
            string inFile = FileDialogForWindows.OpenFileDialog(tile, filterExtensions);
            if (string.IsNullOrEmpty(inFile)) {
                var msg = _localizationComponent.GetString(MessageType.CancelImportCase);
                TipShowForm.Instance.AddTipMessage(msg);
                return;
            }

            ImportCaseTask(inFile).ContinueToForeground(_ => onCompleted?.Invoke());
        }

        public void ImportAndOpenCase() {
            // Offers to save before importing, because a successful import replaces the open case.
            if (_isDirty) {
                _uiComponent.ShowYesNoCancelDialog(MessageType.WhetherSaveCase, null, SaveAndImport, WithoutSaveImport);
            }
            else {
                WithoutSaveImport();
            }

            void SaveAndImport() {
                SaveCaseOnly();
                WithoutSaveImport();
            }

            void WithoutSaveImport() {
                ImportAndOpenCaseOnly();
            }
        }

        public void ExportCase() {
            // Offers to save first, so the user decides whether pending edits are part of the
            // export.
            if (_isDirty) {
                _uiComponent.ShowYesNoCancelDialog(MessageType.WhetherSaveCase, null, SaveAndExport, WithoutSaveExport);
            }
            else {
                WithoutSaveExport();
            }

            void SaveAndExport() {
                SaveCaseOnly(WithoutSaveExport);
            }

            void WithoutSaveExport() {
                ExportCaseOnly();
            }
        }

        /// <summary>
        /// Same save prompt as ExportCase; the command file is then built from the case content
        /// stored under _caseID.
        /// </summary>
        public void ExportAsCmd() {
            if (_isDirty) {
                _uiComponent.ShowYesNoCancelDialog(MessageType.WhetherSaveCase, null, SaveAndExportCmd, WithoutSaveExportCmd);
            }
            else {
                WithoutSaveExportCmd();
            }

            void SaveAndExportCmd() {
                SaveCaseOnly(WithoutSaveExportCmd);
            }

            void WithoutSaveExportCmd() {
                ExportAsCmdOnly();
            }
        }

        /// <summary>
        /// 保存方案
        /// </summary>
        public void SaveCaseOnly(Action onSaved = null) {
            // Items, shapes and audio are collected before the texture save starts, so they
            // reflect the scene at the moment of the call.
            var itemContents = GetItemContents();
            var shapeContent = GetShapeContent();
            var (curAudioContent, audioContents) = GetAudioContents();
            var (caseID, caseName, gridX, gridZ, efenceContent) = (_caseID, _caseName, _gridX, _gridZ, _efenceContent);

            // Textures are written first. The case data is saved and the dirty flag cleared only
            // in the foreground continuation, and only when the texture task did not fault.
            _designCaseComponent.SaveTexturesTask(caseID, _shapeController.GetAllTexture2Ds())
                .ContinueToForeground(t => {
                    // On failure the error is logged and the case stays dirty, so the next save
                    // attempt or prompt still offers to save.
                    if (t.IsFaulted) {
                        Log.Error($"Save case fail, message:{t.Exception.Message}");
                        return;
                    }

                    _designCaseComponent.SaveCase(caseID, caseName, gridX, gridZ,
                        itemContents, shapeContent, curAudioContent, audioContents, efenceContent);
                    SetIsDirty(false);
                    onSaved?.Invoke();
                });
        }

        /// <summary>
        /// 删除方案
        /// </summary>
        /// <param name="caseID">方案唯一ID</param>
        /// <param name="caseName">方案名</param>
        public void DeleteCase(string caseID, string caseName, Action onSuccess) {
            // The open case cannot be deleted. A confirm dialog explains this and onSuccess is not
            // called.
            if (_caseID == caseID) {
                _uiComponent.ShowConfirmDialog(MessageType.CannotDelCurCase, null, null);
                return;
            }

            // With no name to show, the case is deleted without asking. With a name, deletion and
            // onSuccess wait for the user to confirm.
            if (string.IsNullOrEmpty(caseName)) {
                _designCaseComponent.DeleteCase(caseID);
                onSuccess?.Invoke();
                return;
            }

            _uiComponent.ShowConfirmCancelDialog(MessageType.WhetherDelCase, caseName,
                () => {
                    _designCaseComponent.DeleteCase(caseID);
                    onSuccess?.Invoke();
                });
        }

        private void NewAndOpenCaseOnly(string caseName, int droneCount, int gridX, int gridZ) {
            // Creates the case in storage first, then opens the returned content through the same
            // path as any saved case.
            var caseContent = _designCaseComponent.NewAndSaveCase(caseName, droneCount, gridX, gridZ);
            OpenCaseOnly(caseContent);
        }

        private void NewAndOpenCaseOnly(string caseName, int droneCount, int gridDataID) {
            GridData gridData = _dataTableController.GetGridData(gridDataID);
            var caseContent = _designCaseComponent.NewAndSaveCase(caseName, droneCount, gridData.gridX, gridData.gridZ);
            OpenCaseOnly(caseContent);
        }

        /// <summary>
        /// Case ID, name, geofence and grid are set synchronously before loading starts. If the
        /// case has no shape content, shapes default to visible.
        /// </summary>
        private void OpenCaseOnly(CaseContent caseContent) {
            StartLoading(MessageType.IsLoading);
            var (caseID, caseName, gridX, gridZ) = (caseContent.caseID, caseContent.caseName,
                caseContent.gridX, caseContent.gridZ);
            _caseID = caseID;
            _caseName = caseName;
            _efenceContent = _designCaseComponent.GetDefaultEfenceContent(caseContent);
            SetGridValue(gridX, gridZ);
            _showShape = caseContent.shapeContent?.isShow ?? true;

            // The loading screen ends and the editor resumes only after every load step has
            // finished.
            LoadCaseTask(caseContent)
                .ContinueWith(_ => {
                    EndLoading();
                    OnLoadCaseCompleted();
                });
        }

        /// <summary>
        /// 加载方案内容：地块、贴图、路径、飞机、指令、音频和界面
        /// </summary>
        private UnityTask LoadCaseTask(CaseContent caseContent) {
            // The camera is centred on the new ground immediately, before any ground tiles exist.
            var (gridX, gridZ) = (caseContent.gridX, caseContent.gridZ);
            Vector3 centerPoint = GameUtility.GetGroundCenter(gridX, gridZ);
            _cameraComponent.SetCenterPoint(centerPoint, true);

            var itemContentList = new List<(int, ItemContent)>();
            // Each item gets a fresh drone ID here, and the same tuples go to both the drone and
            // command controllers, so each item's drone and its commands share one ID.
            foreach (ItemContent itemContent in caseContent.itemContents) {
                itemContentList.Add((_droneController.NewDroneID(), itemContent));
            }

            var itemContentTuples = itemContentList.ToArray();

            // The steps run one after another: ground, textures, shapes, drones, commands, then
            // shape init, timeline, audio and static UI. Shapes load after their textures, and
            // commands after their drones.
            return UnityTask.Run(() => _groundComponent.LoadItemsCor(gridX, gridZ, true))
                .ContinueWith(_ => _shapeController.LoadAllTexturesCor(caseContent.caseID))
                .ContinueWith(_ => _shapeController.LoadAllShapesCor(caseContent.shapeContent))
                .ContinueWith(_ => _droneController.LoadDronesCor(itemContentTuples))
                .ContinueWith(_ => _cmdController.LoadCmdItemsCor(itemContentTuples))
                .ContinueWith(_ => {
                    // A case without shape content skips shape initialisation.
                    if (caseContent.shapeContent != null) {
                        _shapeController.InitAllShapes(caseContent.shapeContent.isShow);
                    }

                    InitTimeline();
                    _audioController.InitAudios(caseContent.curAudioContent, caseContent.audioContents);
                    // Unwrap makes the returned task wait for the UI forms to finish opening, not
                    // just for this lambda to return.
                    return _uiController.OpenStaticUIFormsTask(null, null, null);
                })
                .Unwrap();
        }

        /// <summary>
        /// The counterpart to ClearCaseOnly's Pause. Settings and path or command visibility are
        /// applied at time 0, then the editor resumes.
        /// </summary>
        private void OnLoadCaseCompleted() {
            InitSettings();
            ReloadPathAndCmdEntityActive(0);
            Resume();
        }

        /// <summary>
        /// 另存为新方案
        /// </summary>
        public void SaveAsNewOnly() {
            // The copy is built from the live scene state, not the last save, so unsaved edits go
            // into the new case. The current case stays open.
            string newCaseName = GetSaveAsNewCaseName();
            var itemContents = GetItemContents();
            var shapeContent = GetShapeContent();
            var (bindAudio, clipAudioList) = (_audioController.BindAudio, _audioController.ClipAudioList);

            StartLoading(MessageType.IsLoading);
            // The clip list is copied into an array, and the fence is passed through its Clone, so
            // the task is not given the live fields directly.
            _designCaseComponent.SaveAsNewTask(newCaseName, _gridX, _gridZ, itemContents, shapeContent,
                    bindAudio, clipAudioList.ToArray(), _efenceContent.Clone())
                .ContinueToForeground(task => OnSaveAsNewTaskCompleted(task, newCaseName));
        }

        /// <summary>
        /// 从文件导入方案
        /// </summary>
        /// <param name="inputFile">方案文件路径</param>
        private void ImportAndOpenCaseOnly(string inputFile) {
            // The current case stays loaded while the file is read. It is unloaded only if the
            // import succeeds.
            StartLoading(MessageType.IsLoading);
            ImportCaseTask(inputFile)
                .ContinueToForeground(task => {
                    EndLoading();

                    string msg;
                    // On failure the user sees a tip, the error is logged, and the open case is
                    // left as it was.
                    if (task.IsFaulted) {
                        msg = _localizationComponent.GetString(MessageType.ImportCaseFail);
                        TipShowForm.Instance.AddTipMessage(msg);
                        Log.Error($"Import case '{inputFile}' failure, message: {task.Exception.Message}.");
                        return;
                    }

                    var caseContent = task.Result;
                    // The success tip is queued straight away, while the unload and open continue
                    // asynchronously.
                    ClearCaseOnly(() => OpenCaseOnly(caseContent));
                    string caseName = caseContent.caseName;
                    msg = _localizationComponent.GetString(MessageType.ImportCaseSuccessful, caseName);
                    TipShowForm.Instance.AddTipMessage(msg);
                });
        }

        /// <summary>
        /// 导出方案到文件中
        /// </summary>
        /// <param name="outputFile">导出方案到文件路径</param>
        private void ExportCaseOnly(string outputFile) {
            // Exports the case stored under _caseID. The format is chosen from the output file's
            // extension in ExportCaseTask.
            StartLoading(MessageType.IsExportCase);
            ExportCaseTask(_caseID, outputFile)
                .ContinueToForeground(task => {
                    EndLoading();

                    string msg;
                    if (task.IsFaulted) {
                        msg = _localizationComponent.GetString(MessageType.ExportCaseFail);
                        TipShowForm.Instance.AddTipMessage(msg);
                        Log.Error($"Export case failure, error message : '{task.Exception.Message}'.");
                        return;
                    }

                    // The exported content is returned only so the success tip can name the case.
                    string caseName = task.Result.caseName;
                    msg = _localizationComponent.GetString(MessageType.ExportCaseSuccessful, caseName);
                    _uiController.ShowTipMsg(msg);
                });
        }

        /// <summary>
        /// 卸载方案，释放相关资源
        /// </summary>
        private void ClearCaseOnly(Action onSuccess) {
            // With no case loaded there is nothing to unload, so the callback runs at once and no
            // loading screen is shown.
            if (string.IsNullOrEmpty(_caseID)) {
                onSuccess?.Invoke();
                return;
            }

            StartLoading(MessageType.IsLoading);
            // The editor is paused for the whole unload. OnLoadCaseCompleted resumes it after the
            // next case loads.
            Pause();
            UnloadCaseTask().ContinueWith(_ => {
                EndLoading();
                onSuccess?.Invoke();
            });
        }

        private UnityTask UnloadCaseTask() {
            // Synchronous resets come first. Selection, clipboard, audio and pointer state are
            // cleared, the dirty flag, operation and case identity are reset, and both undo
            // histories are emptied, so nothing can point at the old case.
            _cameraComponent.SetPerspective();
            _pickController.DeselectAll();
            _clipboardController.ClearController();
            _audioController.ClearController();
            _pointerEntityController.ClearController();
            _isDirty = false;
            _operation = Operation.None;
            _caseID = _caseName = string.Empty;
            _desRecordContainer.ClearRecords();
            _audRecordContainer.ClearRecords();
            _designPathComponent.RemoveAllPaths();

            // Scene objects are then removed in order: shapes, ground, drones, commands, and
            // finally all UI forms.
            return _shapeController.UnloadAllShapesTask()
                .ContinueWith(_ => _groundComponent.UnloadGroundCor())
                .ContinueWith(_ => _droneController.UnloadAllDronesCor())
                .ContinueWith(_ => _cmdController.UnloadAllCmdsCor())
                .ContinueWith(_ => _uiController.CloseAllUIFormsTask())
                .Unwrap();
        }

        /// <summary>
        /// The GameUtility bounds are 100 times the grid counts. For example, a 14 by 10 grid gives
        /// MaxPosX 1400 and MaxPosY 1000.
        /// </summary>
        private void SetGridValue(int gridX, int gridZ) {
            _gridX = gridX;
            GameUtility.MaxPosX = gridX * 100;
            _gridZ = gridZ;
            GameUtility.MaxPosY = gridZ * 100;
        }

        /// <summary>
        /// Builds the command data from the case content stored under _caseID and writes it as
        /// JSON, replacing any existing file at outputFile. Any exception is reported by tip and
        /// log instead of being thrown.
        /// </summary>
        private void ExportAsCmdOnly(string outputFile) {
            try {
                // 读取Case
                CaseContent caseContent = _designCaseComponent.GetCaseContent(_caseID);
                CommandData commandData = DataUtility.ConvertToCommandData(caseContent);

                // Byte arrays are written through ByteArrayHexConverter, and the serializer's
                // Culture is set to GameUtility.EnCultureInfo.
                var setting = new JsonSerializerSettings();
                setting.Converters.Add(new ByteArrayHexConverter());
                setting.Culture = GameUtility.EnCultureInfo;
                var jsonSetting = setting;
                var json = JsonConvert.SerializeObject(commandData, jsonSetting);
                File.WriteAllText(outputFile, json);
                string caseName = caseContent.caseName;
                string msg = _localizationComponent.GetString(MessageType.ExportAsCmdSuccessful, caseName);
                _uiController.ShowTipMsg(msg);
            }
            catch (Exception e) {
                string msg = _localizationComponent.GetString(MessageType.ExportAsCmdFail);
                _uiController.ShowTipMsg(msg);
                Log.Error($"Export case failure, error message : '{e.Message}'.");
            }
        }

        #endregion Case Handle

        #region DataTask

        /// <summary>
        /// 从文件导入方案
        /// </summary>
        /// <param name="inputFile">方案文件路径</param>
        private Task<CaseContent> ImportCaseTask(string inputFile) {
            // File reading runs on a worker thread. Exceptions are passed through the completion
            // source, so callers see a faulted task instead of a thrown exception.
            var tcs = new TaskCompletionSource<CaseContent>();
            Task.Run(() => {
                try {
                    CaseContent caseContent = null;
                    // The format is chosen by a case-sensitive extension match. A path matching
                    // none of .json, .bin or .zbin completes successfully with a null result.
                    if (inputFile.EndsWith(".json")) {
                        caseContent = _designCaseComponent.ImportJsonCaseFile(inputFile);
                    }
                    else if (inputFile.EndsWith(".bin")) {
                        caseContent = _designCaseComponent.ImportBinCaseFile(inputFile);
                    }
                    else if (inputFile.EndsWith(".zbin")) {
                        caseContent = _designCaseComponent.ImportZbinCaseFile(inputFile);
                    }

                    tcs.SetResult(caseContent);
                }
                catch (Exception e) {
                    tcs.SetException(e);
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// 导出方案到文件
        /// </summary>
        /// <param name="outputFile">文件路径</param>
        private Task<CaseContent> ExportCaseTask(string caseID, string outputFile) {
            // Mirrors ImportCaseTask for writing. An output path with an unmatched extension
            // writes nothing and completes with null.
            var tcs = new TaskCompletionSource<CaseContent>();
            Task.Run(() => {
                try {
                    CaseContent caseContent = null;
                    if (outputFile.EndsWith(".json")) {
                        caseContent = _designCaseComponent.ExportJsonCase(caseID, outputFile);
                    }
                    else if (outputFile.EndsWith(".bin")) {
                        caseContent = _designCaseComponent.ExportBinCase(caseID, outputFile);
                    }
                    else if (outputFile.EndsWith(".zbin")) {
                        caseContent = _designCaseComponent.ExportZBinCase(caseID, outputFile);
                    }

                    tcs.SetResult(caseContent);
                }
                catch (Exception e) {
                    tcs.SetException(e);
                }
            });
            return tcs.Task;
        }

        #endregion DataTask
    }
}
