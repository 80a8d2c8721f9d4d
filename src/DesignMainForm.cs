/*
 * Builds and drives the editor's permanent top bar: five drop-down menus (file, edit, path, scene,
 * display), undo/redo/exit buttons with fading hint panels, the case-name field with its unsaved
 * asterisk, the current-operation label and a timed tip line. Clicks on menu items close the menus
 * and then forward to the current ProcedureDesign. The procedure pushes state back through the
 * public setters, which only toggle tick marks, button states and text. Menu state is kept in
 * three fields (open top menu, open path submenu, open scene submenu), and opening a top menu
 * pauses the procedure until MainFormCloseAllMenu resumes it. OnOpen must run before any public
 * setter, because it caches the procedure and builds the generated item dictionaries.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SolraDor.Design;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SolraDor {
    /// <summary>
    ///     设计界面一直存在的窗体
    /// </summary>
    public class DesignMainForm : FormBase {

        #region 标题栏

        /// <summary>
        /// Title-bar widgets; the asterisk is shown by SetIsDirty and moved beside the name text by
        /// SetCaseName.
        /// </summary>
        [Header("标题栏")]
        [SerializeField] private RectTransform _asterisk;
        /// <summary>
        /// Its starting width is read once in InitComponents and then caps how far SetCaseName may
        /// push the asterisk.
        /// </summary>
        [SerializeField] private InputField _caseNameInput;
        [SerializeField] private Text _operateTxt;
        [SerializeField] private Button _undoBtn;
        /// <summary>
        /// Each Des group is a hint panel faded to 1 when the pointer enters its button and back to
        /// 0 when it leaves.
        /// </summary>
        [SerializeField] private CanvasGroup _undoDes;
        [SerializeField] private Button _redoBtn;
        [SerializeField] private CanvasGroup _redoDes;
        [SerializeField] private Button _exitBtn;
        [SerializeField] private CanvasGroup _exitDes;
        /// <summary>
        /// Written only by ShowTipMsg, which clears it again after two seconds, and reset to empty
        /// in OnOpenForm.
        /// </summary>
        [SerializeField] private Text _tipMessage;
        /// <summary>
        /// Duration, in seconds, of every fade in this form, for both menus and hint panels.
        /// </summary>
        private const float FADE_ALPHA_DURATION = 0.2f;
        /// <summary>
        /// A top-menu header is normal at rest, hover while only highlighted, and selected while
        /// its menu is open; the selected colour has the same value as ITEM_NORMAL_COLOR.
        /// </summary>
        private readonly static Color32 MENU_NORMAL_COLOR = new Color32(0x52, 0x53, 0x52, 0xFF);
        private readonly static Color32 MENU_HOVER_COLOR = new Color32(0x78, 0x78, 0x78, 0xFF);
        private readonly static Color32 MENU_SELECTED_COLOR = new Color32(0x3D, 0x3D, 0x3D, 0xFF);
        /// <summary>
        /// Colours of rows inside the menus, set by OnEnterHandler/OnExitHandler and by the path
        /// and scene OpenMenu/CloseMenu overloads.
        /// </summary>
        private readonly static Color32 ITEM_NORMAL_COLOR = new Color32(0x3D, 0x3D, 0x3D, 0xFF);
        private readonly static Color32 ITEM_HOVER_COLOR = new Color32(0x78, 0x78, 0x78, 0xFF);

        #endregion

        #region 文件相关

        /// <summary>
        /// _rayImg is switched on by OpenMenu for a top menu and off by CloseMenu; a pointer press
        /// on it closes all menus.
        /// </summary>
        [Header("文件相关")]
        [SerializeField] private Image _rayImg;
        [SerializeField] private Image _fileImg;
        /// <summary>
        /// The top-menu CanvasGroups start hidden only through CloseMenu; OpenMenu fades them in
        /// and turns on blocksRaycasts so their rows can be clicked.
        /// </summary>
        [SerializeField] private CanvasGroup _fileMenu;
        [SerializeField] private Transform _newCaseItem;
        [SerializeField] private Transform _openCaseItem;
        [SerializeField] private Transform _saveCaseItem;
        [SerializeField] private Transform _saveAsNewItem;
        [SerializeField] private Transform _importItem;
        [SerializeField] private Transform _exportItem;
        [SerializeField] private Transform _exportAsCmdItem;

        #endregion

        #region 编辑相关

        [Header("编辑相关")]
        [SerializeField] private Image _editImg;
        [SerializeField] private CanvasGroup _editMenu;
        [SerializeField] private Transform _packageItem;
        [SerializeField] private Transform _unpackItem;
        [SerializeField] private Transform _copyCmdItem;
        [SerializeField] private Transform _pasteValueItem;
        [SerializeField] private Transform _pasteAsNewItem;
        [SerializeField] private Transform _duplicateItem;
        [SerializeField] private Transform _deleteItem;

        #endregion

        #region 路径相关

        [Header("路径相关")]
        [SerializeField] private Image _pathImg;
        [SerializeField] private CanvasGroup _pathMenu;
        [SerializeField] private Transform _showPathItem;
        /// <summary>
        /// The path Tog groups are the second-level panels opened by hovering their row;
        /// _showAll/_showOne and _pathAll/_pathOne/_pathCur are the tick rows inside them.
        /// </summary>
        [SerializeField] private CanvasGroup _showPathTog;
        [SerializeField] private Transform _showAll;
        [SerializeField] private Transform _showOne;
        [SerializeField] private Transform _pathCountItem;
        [SerializeField] private CanvasGroup _pathCountTog;
        [SerializeField] private Transform _pathAll;
        [SerializeField] private Transform _pathOne;
        [SerializeField] private Transform _pathCur;
        [SerializeField] private Transform _pathColorItem;
        [SerializeField] private CanvasGroup _pathColorTog;
        /// <summary>
        /// Template cloned once per path colour by GeneratePathColorItemDic; clones are placed
        /// under the template's own parent.
        /// </summary>
        [SerializeField] private Transform _colorItemPrefab;
        [SerializeField] private Transform _deltaMoveItem;

        #endregion

        #region 场景相关

        [Header("场景相关")]
        [SerializeField] private Image _sceneImg;
        [SerializeField] private CanvasGroup _sceneMenu;
        [SerializeField] private Transform _gridItem;
        [SerializeField] private CanvasGroup _gridTog;
        /// <summary>
        /// Grid and environment templates are cloned per data-table entry in OnOpenForm; the
        /// clones, not the templates, are stored in the dictionaries.
        /// </summary>
        [SerializeField] private Transform _gridItemPrefab;
        [SerializeField] private Transform _envItem;
        [SerializeField] private CanvasGroup _envTog;
        [SerializeField] private Transform _envItemPrefab;
        [SerializeField] private Transform _efenceItem;
        [SerializeField] private Transform _gridSizeItem;

        #endregion

        #region 显示相关

        [Header("显示相关")]
        [SerializeField] private Image _showImg;
        [SerializeField] private CanvasGroup _showMenu;
        [SerializeField] private Transform _showNumItem;
        [SerializeField] private Transform _showCmdItem;
        [SerializeField] private Transform _showLenItem;
        [SerializeField] private Transform _showDroneItem;
        [SerializeField] private Transform _showShapeItem;
        [SerializeField] private Transform _showTriggerItem;
        [SerializeField] private Transform _showElectricFenceItem;

        #endregion

        #region 其它

        private ProcedureDesign _procedureDesign;
        private DataTableController _dataTableController;
        /// <summary>
        /// Each tickable row must have a direct child with this name, since Transform.Find with a
        /// plain name only searches direct children.
        /// </summary>
        private const string TICK_NAME = "Tick";
        /// <summary>
        /// Starting width of the case-name field, captured in InitComponents.
        /// </summary>
        private float _nameInputWidth;
        /// <summary>
        /// Generated menu rows keyed by data-table id; built once in OnOpenForm and kept for later
        /// openings, so SetPathColor, SetEnv and SetGrid throw KeyNotFoundException for an id that
        /// was not in the table then.
        /// </summary>
        private Dictionary<int, Transform> _pathColorItemDic;
        private Dictionary<int, Transform> _envItemDic;
        private Dictionary<int, Transform> _gridItemDic;
        /// <summary>
        /// At most one top menu, one path submenu and one scene submenu are open at a time; None
        /// marks "nothing open" and is filtered out before any GetMenu call, because GetMenu throws
        /// on it.
        /// </summary>
        private MainMenuType _openedMainMenuType;
        private PathMenuType _openedPathMenuType;
        private SceneMenuType _openedSceneMenuType;

        #endregion

        #region 生命周期方法

        /// <summary>
        /// The form works only while the design procedure is current; OnOpenForm must run before
        /// any public setter is used.
        /// </summary>
        protected override void OnOpen(object userData) {
            base.OnOpen(userData);

            // The explicit cast throws InvalidCastException if another procedure is current when
            // the form opens.
            ProcedureDesign procedureDesign = (ProcedureDesign) GameEntry.ProcedureComponent.CurrentProcedure;
            OnOpenForm(procedureDesign);
        }

        /// <summary>
        /// Runs before the form opens.
        /// </summary>
        protected override void InitComponents(Transform root) {
            base.InitComponents(root);
            TransformUtility.RecursionSetValue(root, this);

            // sizeDelta.x is the field's width only as laid out now; SetCaseName reuses this
            // stored number rather than measuring the field again.
            _nameInputWidth = _caseNameInput.GetComponent<RectTransform>().sizeDelta.x;
        }

        /// <summary>
        /// Every top header shares the enter/exit/click logic from AddMainMenuListeners; leaf rows
        /// get hover colouring plus a click that closes menus before calling the procedure, so the
        /// procedure acts with menus already shut and playback resumed.
        /// </summary>
        protected override void AddListeners(Transform root) {
            base.AddListeners(root);
            _caseNameInput.onEndEdit.AddListener(OnEndEditCaseNameInputHandler);
            _undoBtn.onClick.AddListener(OnClickUndoBtnHandler);
            _undoBtn.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterUndoBtnHandler);
            _undoBtn.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitUndoBtnHandler);
            _redoBtn.onClick.AddListener(OnClickRedoBtnHandler);
            _redoBtn.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterRedoBtnHandler);
            _redoBtn.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitRedoBtnHandler);
            _exitBtn.onClick.AddListener(OnClickExitBtnHandler);
            _exitBtn.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterExitBtnHandler);
            _exitBtn.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitExitBtnHandler);
            // PointerDown rather than PointerClick, so a press anywhere on the catcher closes
            // menus at once.
            _rayImg.AddEventTriggerHandler(EventTriggerType.PointerDown, _ => MainFormCloseAllMenu());

            // File rows map one-to-one onto the procedure's hotkey methods, except
            // export-as-command, which calls ExportAsCmd.
            AddMainMenuListeners(_fileImg, MainMenuType.FileMenu);
            _newCaseItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_newCaseItem); });
            _newCaseItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_newCaseItem); });
            // The close step comes first, so Resume runs before the hotkey action.
            _newCaseItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.HotKeyNewCase();
            });
            _openCaseItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_openCaseItem); });
            _openCaseItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_openCaseItem); });
            _openCaseItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.HotKeyOpenCase();
            });
            _saveCaseItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_saveCaseItem); });
            _saveCaseItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_saveCaseItem); });
            _saveCaseItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.HotKeySaveCase();
            });
            _saveAsNewItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_saveAsNewItem); });
            _saveAsNewItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_saveAsNewItem); });
            _saveAsNewItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.HotKeySaveAsNew();
            });
            _importItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_importItem); });
            _importItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_importItem); });
            _importItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.HotKeyImportCase();
            });
            _exportItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_exportItem); });
            _exportItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_exportItem); });
            _exportItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.HotKeyExportCase();
            });
            _exportAsCmdItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_exportAsCmdItem); });
            _exportAsCmdItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_exportAsCmdItem); });
            _exportAsCmdItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.ExportAsCmd();
            });

            AddMainMenuListeners(_editImg, MainMenuType.EditMenu);
            _packageItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_packageItem); });
            _packageItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_packageItem); });
            _packageItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.HotKeyPackage();
            });
            _unpackItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_unpackItem); });
            _unpackItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_unpackItem); });
            _unpackItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.HotKeyUnpack();
            });
            _copyCmdItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_copyCmdItem); });
            _copyCmdItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_copyCmdItem); });
            _copyCmdItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.HotKeyCopy();
            });
            _pasteValueItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_pasteValueItem); });
            _pasteValueItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_pasteValueItem); });
            _pasteValueItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.HotKeyPasteValue();
            });
            _pasteAsNewItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_pasteAsNewItem); });
            _pasteAsNewItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_pasteAsNewItem); });
            _pasteAsNewItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.HotKeyPasteAsNew();
            });
            _duplicateItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_duplicateItem); });
            _duplicateItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_duplicateItem); });
            _duplicateItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.HotKeyDuplicate();
            });
            _deleteItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_deleteItem); });
            _deleteItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_deleteItem); });
            _deleteItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.HotKeyDelete();
            });

            AddMainMenuListeners(_pathImg, MainMenuType.PathMenu);
            // Rows that own a submenu only open it on enter; they have no exit handler, so their
            // hover colour stays until another submenu replaces them or the top menu closes.
            _showPathItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterPathMenu(PathMenuType.ShowPathMenu); });
            _showAll.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_showAll); });
            _showAll.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_showAll); });
            _showAll.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.SetShowAllPathTog();
            });
            _showOne.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_showOne); });
            _showOne.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_showOne); });
            _showOne.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.SetShowOnePathTog();
            });
            _pathCountItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterPathMenu(PathMenuType.PathCountMenu); });
            _pathAll.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_pathAll); });
            _pathAll.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_pathAll); });
            _pathAll.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.SetPathAll();
            });
            _pathOne.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_pathOne); });
            _pathOne.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_pathOne); });
            _pathOne.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.SetPathOne();
            });
            _pathCur.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_pathCur); });
            _pathCur.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_pathCur); });
            _pathCur.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.SetPathCur();
            });
            _pathColorItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterPathMenu(PathMenuType.PathColorMenu); });
            // The delta-move row both claims the path-submenu slot on hover (its group is null, so
            // nothing fades) and acts on click.
            _deltaMoveItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterPathMenu(PathMenuType.DeltaMoveMenu); });
            _deltaMoveItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.SetIsDeltaMoveTog();
            });

            AddMainMenuListeners(_sceneImg, MainMenuType.SceneMenu);
            _gridItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterSceneMenu(SceneMenuType.GridMenu); });
            _envItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterSceneMenu(SceneMenuType.EnvMenu); });
            // Fence and grid-size rows have no submenu; clicking them opens a separate form
            // through the procedure's UIController.
            _efenceItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterSceneMenu(SceneMenuType.EfenceMenu); });
            _efenceItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.UIController.OpenEfenceForm();
            });
            _gridSizeItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterSceneMenu(SceneMenuType.GridSizeMenu); });
            _gridSizeItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.UIController.OpenGridSizeForm();
            });

            AddMainMenuListeners(_showImg, MainMenuType.ShowMenu);
            _showNumItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_showNumItem); });
            _showNumItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_showNumItem); });
            _showNumItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.SetShowNumTog();
            });
            _showCmdItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_showCmdItem); });
            _showCmdItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_showCmdItem); });
            _showCmdItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.SetShowCmdTog();
            });
            _showLenItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_showLenItem); });
            _showLenItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_showLenItem); });
            _showLenItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.SetShowLenTog();
            });
            _showDroneItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_showDroneItem); });
            _showDroneItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_showDroneItem); });
            _showDroneItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.SetShowDroneTog();
            });
            _showShapeItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_showShapeItem); });
            _showShapeItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_showShapeItem); });
            _showShapeItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                // The shape toggle is computed here from the procedure's current ShowShape, unlike
                // the other display rows, which call a parameterless Set...Tog.
                _procedureDesign.SetShowAllShape(!_procedureDesign.ShowShape, true);
            });
            _showTriggerItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_showTriggerItem); });
            _showTriggerItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_showTriggerItem); });
            _showTriggerItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.SetShowTriggerTog();
            });
            _showElectricFenceItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(_showElectricFenceItem); });
            _showElectricFenceItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(_showElectricFenceItem); });
            _showElectricFenceItem.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                MainFormCloseAllMenu();
                _procedureDesign.SetShowElectricFenceTog();
            });
        }

        /// <summary>
        /// Clears every handler on the title-bar controls and the file, edit, path, scene and display rows;
        /// RemoveAllListeners on onClick removes only listeners added from script.
        /// </summary>
        protected override void RemoveListeners(Transform root) {
            base.RemoveListeners(root);
            _caseNameInput.onEndEdit.RemoveAllListeners();
            _undoBtn.onClick.RemoveAllListeners();
            _undoBtn.RemoveAllEventTriggerHandlers();
            _redoBtn.onClick.RemoveAllListeners();
            _redoBtn.RemoveAllEventTriggerHandlers();
            _exitBtn.onClick.RemoveAllListeners();
            _exitBtn.RemoveAllEventTriggerHandlers();
            _rayImg.RemoveAllEventTriggerHandlers();

            _fileImg.RemoveAllEventTriggerHandlers();
            _newCaseItem.RemoveAllEventTriggerHandlers();
            _openCaseItem.RemoveAllEventTriggerHandlers();
            _saveCaseItem.RemoveAllEventTriggerHandlers();
            _saveAsNewItem.RemoveAllEventTriggerHandlers();
            _importItem.RemoveAllEventTriggerHandlers();
            _exportItem.RemoveAllEventTriggerHandlers();
            _exportAsCmdItem.RemoveAllEventTriggerHandlers();

            _editImg.RemoveAllEventTriggerHandlers();
            _packageItem.RemoveAllEventTriggerHandlers();
            _unpackItem.RemoveAllEventTriggerHandlers();
            _copyCmdItem.RemoveAllEventTriggerHandlers();
            _pasteValueItem.RemoveAllEventTriggerHandlers();
            _pasteAsNewItem.RemoveAllEventTriggerHandlers();
            _duplicateItem.RemoveAllEventTriggerHandlers();
            _deleteItem.RemoveAllEventTriggerHandlers();

            _pathImg.RemoveAllEventTriggerHandlers();
            _showPathItem.RemoveAllEventTriggerHandlers();
            _showAll.RemoveAllEventTriggerHandlers();
            _showOne.RemoveAllEventTriggerHandlers();
            _pathCountItem.RemoveAllEventTriggerHandlers();
            _pathAll.RemoveAllEventTriggerHandlers();
            _pathOne.RemoveAllEventTriggerHandlers();
            _pathCur.RemoveAllEventTriggerHandlers();
            _pathColorItem.RemoveAllEventTriggerHandlers();
            _deltaMoveItem.RemoveAllEventTriggerHandlers();

            _sceneImg.RemoveAllEventTriggerHandlers();
            _gridItem.RemoveAllEventTriggerHandlers();
            _envItem.RemoveAllEventTriggerHandlers();
            _efenceItem.RemoveAllEventTriggerHandlers();
            _gridSizeItem.RemoveAllEventTriggerHandlers();

            _showImg.RemoveAllEventTriggerHandlers();
            _showNumItem.RemoveAllEventTriggerHandlers();
            _showCmdItem.RemoveAllEventTriggerHandlers();
            _showLenItem.RemoveAllEventTriggerHandlers();
            _showDroneItem.RemoveAllEventTriggerHandlers();
            _showShapeItem.RemoveAllEventTriggerHandlers();
            _showTriggerItem.RemoveAllEventTriggerHandlers();
            _showElectricFenceItem.RemoveAllEventTriggerHandlers();
        }

        #endregion

        #region UI逻辑

        /// <summary>
        /// Changes only the header colour; used while no menu is open so the pointer can sweep
        /// across the bar.
        /// </summary>
        private void HoverMenu(MainMenuType mainMenuType) {
            Image img = GetMenu(mainMenuType).img;
            img.color = MENU_HOVER_COLOR;
        }

        /// <summary>
        /// Returns the header to the normal colour; OnExitMainMenu calls it only when no menu is
        /// open, so an opened header keeps its selected colour.
        /// </summary>
        private void ExitMenu(MainMenuType mainMenuType) {
            Image img = GetMenu(mainMenuType).img;
            img.color = MENU_NORMAL_COLOR;
        }

        /// <summary>
        /// Shows a top menu: selected header colour, panel fade-in with raycasts on, and the click
        /// catcher enabled; it does not update _openedMainMenuType, which callers set.
        /// </summary>
        private void OpenMenu(MainMenuType mainMenuType) {
            (Image img, CanvasGroup canvasGroup) = GetMenu(mainMenuType);
            img.color = MENU_SELECTED_COLOR;
            if (canvasGroup != null) {
                canvasGroup.FadeToAlpha(1f, FADE_ALPHA_DURATION);
                canvasGroup.blocksRaycasts = true;
            }

            // Enabling the catcher here and disabling it in CloseMenu keeps it active exactly
            // while a top menu is shown.
            _rayImg.SetActive(true);
        }

        /// <summary>
        /// The path and scene overloads mark their row with the hover colour and fade in the
        /// submenu when one exists; a null group (delta move, fence, grid size) only recolours the
        /// row.
        /// </summary>
        private void OpenMenu(PathMenuType pathMenuType) {
            (Transform item, CanvasGroup canvasGroup) = GetMenu(pathMenuType);
            item.GetComponent<Image>().color = ITEM_HOVER_COLOR;
            if (canvasGroup != null) {
                canvasGroup.FadeToAlpha(1f, FADE_ALPHA_DURATION);
                canvasGroup.blocksRaycasts = true;
            }
        }

        private void OpenMenu(SceneMenuType sceneMenuType) {
            (Transform item, CanvasGroup canvasGroup) = GetMenu(sceneMenuType);
            item.GetComponent<Image>().color = ITEM_HOVER_COLOR;
            if (canvasGroup != null) {
                canvasGroup.FadeToAlpha(1f, FADE_ALPHA_DURATION);
                canvasGroup.blocksRaycasts = true;
            }
        }

        /// <summary>
        /// Mirror of OpenMenu: header back to normal, panel faded out with raycasts off, so a
        /// fading panel can no longer be clicked, and catcher disabled.
        /// </summary>
        private void CloseMenu(MainMenuType mainMenuType) {
            (Image img, CanvasGroup canvasGroup) = GetMenu(mainMenuType);
            img.color = MENU_NORMAL_COLOR;
            if (canvasGroup != null) {
                canvasGroup.FadeToAlpha(0f, FADE_ALPHA_DURATION);
                canvasGroup.blocksRaycasts = false;
            }

            // Also disabled when switching from one menu to another, but OnEnterMainMenu calls
            // OpenMenu right after, which turns it back on.
            _rayImg.SetActive(false);
        }

        private void CloseMenu(PathMenuType pathMenuType) {
            (Transform item, CanvasGroup canvasGroup) = GetMenu(pathMenuType);
            item.GetComponent<Image>().color = ITEM_NORMAL_COLOR;
            if (canvasGroup != null) {
                canvasGroup.FadeToAlpha(0f, FADE_ALPHA_DURATION);
                canvasGroup.blocksRaycasts = false;
            }
        }

        private void CloseMenu(SceneMenuType sceneMenuType) {
            (Transform item, CanvasGroup canvasGroup) = GetMenu(sceneMenuType);
            item.GetComponent<Image>().color = ITEM_NORMAL_COLOR;
            if (canvasGroup != null) {
                canvasGroup.FadeToAlpha(0f, FADE_ALPHA_DURATION);
                canvasGroup.blocksRaycasts = false;
            }
        }

        #endregion

        #region 主菜单逻辑

        /// <summary>
        /// The lambdas capture mainMenuType, so each header's handlers always act on their own
        /// menu.
        /// </summary>
        private void AddMainMenuListeners(Component component, MainMenuType mainMenuType) {
            component.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterMainMenu(mainMenuType); });
            component.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitMainMenu(mainMenuType); });
            component.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => { OnClickMainMenu(mainMenuType); });
        }

        /// <summary>
        /// Gives menu-bar behaviour: with nothing open, entering a header only highlights it; once
        /// a menu is open, entering another header swaps the open menu without a click.
        /// </summary>
        private void OnEnterMainMenu(MainMenuType mainMenuType) {
            // && binds tighter than ||, so this reads "no operation, or audio edit and the menu is
            // one of path, scene or display"; during any other operation hovering does nothing.
            if (_procedureDesign.Operation == Operation.None ||
                _procedureDesign.Operation == Operation.AudioEdit && CanOpenInAudioEdit()) {
                if (_openedMainMenuType == mainMenuType) {
                    return;
                }

                // Example: no menu open and the pointer enters the edit header, so only the colour
                // changes; with the file menu open, the same move closes file (and any submenus)
                // and opens edit.
                if (_openedMainMenuType == MainMenuType.None) {
                    HoverMenu(mainMenuType);
                }
                else {
                    CloseMainMenu(_openedMainMenuType);
                    OpenMenu(mainMenuType);
                    _openedMainMenuType = mainMenuType;
                }

            }

            // 音乐编辑时只可以弹出 路径，场景，显示菜单
            bool CanOpenInAudioEdit() => mainMenuType == MainMenuType.PathMenu ||
                                         mainMenuType == MainMenuType.SceneMenu ||
                                         mainMenuType == MainMenuType.ShowMenu;
        }

        /// <summary>
        /// With a menu open, leaving any header keeps its colour, because the open header must stay
        /// selected and the others were never highlighted.
        /// </summary>
        private void OnExitMainMenu(MainMenuType mainMenuType) {
            if (_openedMainMenuType == MainMenuType.None) {
                ExitMenu(mainMenuType);
            }
        }

        /// <summary>
        /// Clicking acts as a toggle for the whole bar: any open menu is closed by a click on any
        /// header, including a different one, and only a click with nothing open opens a menu.
        /// </summary>
        private void OnClickMainMenu(MainMenuType mainMenuType) {
            if (_procedureDesign.Operation == Operation.None ||
                _procedureDesign.Operation == Operation.AudioEdit && CanOpenInAudioEdit()) {
                // Closing goes through MainFormCloseAllMenu so Resume balances the Pause below.
                if (_openedMainMenuType != MainMenuType.None) {
                    MainFormCloseAllMenu();
                }
                else {
                    // Pause happens before the menu is shown, so the procedure is held while the
                    // user browses the menu.
                    _procedureDesign.Pause();
                    OpenMenu(mainMenuType);
                    _openedMainMenuType = mainMenuType;
                }
            }

            // 音乐编辑时只可以弹出 路径，场景，显示菜单
            bool CanOpenInAudioEdit() => mainMenuType == MainMenuType.PathMenu ||
                                         mainMenuType == MainMenuType.SceneMenu ||
                                         mainMenuType == MainMenuType.ShowMenu;
        }


        /// <summary>
        /// Unlike the top bar, audio edit allows every path submenu; the previous submenu is closed
        /// first so only one is open.
        /// </summary>
        private void OnEnterPathMenu(PathMenuType pathMenuType) {
            if (_procedureDesign.Operation == Operation.None ||
                _procedureDesign.Operation == Operation.AudioEdit) {
                if (_openedPathMenuType == pathMenuType) {
                    return;
                }

                // ClosePathMenu returns early for None, so the first hover needs no special case.
                ClosePathMenu(_openedPathMenuType);
                OpenMenu(pathMenuType);
                _openedPathMenuType = pathMenuType;
            }
        }

        /// <summary>
        /// Same swap logic as the path submenus, applied to the scene menu's rows.
        /// </summary>
        private void OnEnterSceneMenu(SceneMenuType sceneMenuType) {
            if (_procedureDesign.Operation == Operation.None ||
                _procedureDesign.Operation == Operation.AudioEdit) {
                if (_openedSceneMenuType == sceneMenuType) {
                    return;
                }

                CloseSceneMenu(_openedSceneMenuType);
                OpenMenu(sceneMenuType);
                _openedSceneMenuType = sceneMenuType;
            }
        }

        /// <summary>
        /// Single exit path for all menu actions; every leaf-row click and the catcher come here.
        /// </summary>
        private void MainFormCloseAllMenu() {
            // Resume runs even when no menu is open, so each caller gets a resume whether or not a
            // Pause preceded it.
            _procedureDesign.Resume();
            CloseMainMenu(_openedMainMenuType);
        }

        /// <summary>
        /// Closing a top menu also closes whatever path or scene submenu is open, so no submenu is
        /// left visible without its parent.
        /// </summary>
        private void CloseMainMenu(MainMenuType mainMenuType) {
            if (mainMenuType == MainMenuType.None) return;
            CloseMenu(mainMenuType);
            _openedMainMenuType = MainMenuType.None;
            // Both submenu closes are unconditional, since only one of them can be non-None and
            // each returns early on None.
            ClosePathMenu(_openedPathMenuType);
            CloseSceneMenu(_openedSceneMenuType);
        }

        private void ClosePathMenu(PathMenuType pathMenuType) {
            if (pathMenuType == PathMenuType.None) return;
            CloseMenu(pathMenuType);
            _openedPathMenuType = PathMenuType.None;
        }

        private void CloseSceneMenu(SceneMenuType sceneMenuType) {
            if (sceneMenuType == SceneMenuType.None) return;
            CloseMenu(sceneMenuType);
            _openedSceneMenuType = SceneMenuType.None;
        }

        /// <summary>
        /// Maps a top menu to its header image and panel; None or any unlisted value throws, which
        /// is why every caller checks for None first.
        /// </summary>
        private (Image img, CanvasGroup canvasGroup) GetMenu(MainMenuType mainMenuType) {
            switch (mainMenuType) {
                case MainMenuType.FileMenu: return (_fileImg, _fileMenu);
                case MainMenuType.EditMenu: return (_editImg, _editMenu);
                case MainMenuType.PathMenu: return (_pathImg, _pathMenu);
                case MainMenuType.SceneMenu: return (_sceneImg, _sceneMenu);
                case MainMenuType.ShowMenu: return (_showImg, _showMenu);
                // Thrown rather than ignored, so a new enum member without a case fails loudly on
                // first hover.
                default: throw new ArgumentOutOfRangeException(nameof(mainMenuType), mainMenuType, null);
            }
        }

        /// <summary>
        /// Fence and grid-size entries return a null group because they open separate forms instead
        /// of a submenu; callers must test for null before fading.
        /// </summary>
        private (Transform item, CanvasGroup canvasGroup) GetMenu(SceneMenuType sceneMenuType) {
            switch (sceneMenuType) {
                case SceneMenuType.GridMenu: return (_gridItem, _gridTog);
                case SceneMenuType.EnvMenu: return (_envItem, _envTog);
                case SceneMenuType.EfenceMenu: return (_efenceItem, null);
                case SceneMenuType.GridSizeMenu: return (_gridSizeItem, null);
                default: throw new ArgumentOutOfRangeException(nameof(sceneMenuType), sceneMenuType, null);
            }
        }

        private (Transform item, CanvasGroup canvasGroup) GetMenu(PathMenuType pathMenuType) {
            switch (pathMenuType) {
                case PathMenuType.ShowPathMenu: return (_showPathItem, _showPathTog);
                case PathMenuType.PathCountMenu: return (_pathCountItem, _pathCountTog);
                case PathMenuType.PathColorMenu: return (_pathColorItem, _pathColorTog);
                case PathMenuType.DeltaMoveMenu: return (_deltaMoveItem, null);
                default: throw new ArgumentOutOfRangeException(nameof(pathMenuType), pathMenuType, null);
            }
        }

        #endregion

        #region 编辑菜单相关

        /// <summary>
        /// Greys out every edit row, including both paste rows; used on open before SetEditOptions
        /// has been called.
        /// </summary>
        private void SetAllEditDisable() {
            SetEditItem(_packageItem, false);
            SetEditItem(_unpackItem, false);
            SetEditItem(_copyCmdItem, false);
            SetEditItem(_pasteValueItem, false);
            SetEditItem(_pasteAsNewItem, false);
            SetEditItem(_duplicateItem, false);
            SetEditItem(_deleteItem, false);
        }

        /// <summary>
        /// Only the text alpha changes (1 enabled, 0.5 disabled) on every Text under the item; the
        /// row's handlers are not touched here.
        /// </summary>
        private static void SetEditItem(Component item, bool isEnable) {
            float alpha = isEnable ? 1f : 0.5f;
            Text[] texts = item.GetComponentsInChildren<Text>();
            foreach (Text text in texts) {
                text.color = new Color(1f, 1f, 1f, alpha);
            }
        }

        #endregion

        #region UI显示

        /// <summary>
        /// Caches the procedure and its data tables, builds the generated rows on the first open
        /// only, then resets every indicator to match the procedure: ticks, case name, grid tick,
        /// asterisk, tip, operation label, undo/redo, edit rows and the shape tick.
        /// </summary>
        private void OnOpenForm(ProcedureDesign procedureDesign) {
            _procedureDesign = procedureDesign;
            _dataTableController = procedureDesign.DataTableController;
            // The null checks stop a reopened form from cloning a second set of rows from the
            // templates.
            if (_pathColorItemDic == null) {
                _pathColorItemDic = GeneratePathColorItemDic(_dataTableController.PathColorDic);
            }

            if (_envItemDic == null) {
                _envItemDic = GenerateEnvItemDic(_dataTableController.EnvDic);
            }

            if (_gridItemDic == null) {
                _gridItemDic = GenerateGridItemDic(_dataTableController.GetAllGridDatas());
            }

            // Must follow the three generators because it walks their dictionaries; it clears
            // path, grid and environment ticks only, not the display-menu ticks.
            SetAllTickActive(false);
            SetCaseName(procedureDesign.CaseName);
            // GetGridID returns -1 when the procedure's grid size matches no table entry; then no
            // grid row is ticked.
            int gridId = _dataTableController.GetGridID(procedureDesign.GridX, procedureDesign.GridZ);
            if (gridId != -1) {
                SetGrid(gridId, true);
            }

            // Starts with a clean state: no unsaved mark, no tip, the text for Operation.None, and
            // undo/redo disabled until OnUndoRedoChanged reports otherwise.
            _asterisk.SetActive(false);
            _tipMessage.text = string.Empty;
            _operateTxt.text = GameEntry.LocalizationComponent.GetString(Operation.None);
            _undoBtn.interactable = _redoBtn.interactable = false;
            SetAllEditDisable();
            bool showShape = _procedureDesign.ShowShape;
            SetShowAllShape(showShape);
        }

        /// <summary>
        /// Clones one row per colour entry, paints its ColorImg child and wires hover and click;
        /// each clone's click closes menus, then sets that colour id on the procedure.
        /// </summary>
        private Dictionary<int, Transform> GeneratePathColorItemDic(Dictionary<int, Color> pathColorDic) {
            Dictionary<int, Transform> dic = new Dictionary<int, Transform>();
            foreach (KeyValuePair<int, Color> pair in pathColorDic) {
                int pathColorID = pair.Key;
                Color color = pair.Value;
                // Cloned under the template's own parent, so the rows appear inside the same
                // path-colour submenu.
                Transform itemTransform = Instantiate(_colorItemPrefab, _colorItemPrefab.parent);
                itemTransform.SetActive(true);
                itemTransform.Find("ColorImg").GetComponent<Image>().color = color;
                // The indexer assignment keeps the last clone if an id repeats; the source here is
                // a dictionary, so ids are unique.
                dic[pathColorID] = itemTransform;
                itemTransform.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(itemTransform); });
                itemTransform.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(itemTransform); });
                // itemTransform and pathColorID are declared inside the loop body, so each closure
                // keeps its own row and id.
                itemTransform.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                    MainFormCloseAllMenu();
                    _procedureDesign.SetPathColor(pathColorID);
                });
            }

            return dic;
        }

        private Dictionary<int, Transform> GenerateEnvItemDic(Dictionary<int, EnvData> envDic) {
            Dictionary<int, Transform> dic = new Dictionary<int, Transform>();
            foreach (KeyValuePair<int, EnvData> pair in envDic) {
                int envID = pair.Key;
                EnvData envData = pair.Value;
                Transform itemTransform = Instantiate(_envItemPrefab, _envItemPrefab.parent);
                itemTransform.SetActive(true);
                itemTransform.GetComponentInChildren<Text>().text = envData.envName;
                dic[envID] = itemTransform;
                itemTransform.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(itemTransform); });
                itemTransform.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(itemTransform); });
                itemTransform.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                    MainFormCloseAllMenu();
                    _procedureDesign.SetEnv(envID);
                });
            }

            return dic;
        }

        /// <summary>
        /// Same pattern as the colour and environment builders, but it reads an array, so ids can
        /// repeat.
        /// </summary>
        private Dictionary<int, Transform> GenerateGridItemDic(GridData[] gridDatas) {
            Dictionary<int, Transform> dic = new Dictionary<int, Transform>();
            foreach (var gridData in gridDatas) {
                Transform itemTransform = Instantiate(_gridItemPrefab, _gridItemPrefab.parent);
                itemTransform.SetActive(true);
                itemTransform.GetComponentInChildren<Text>().text = gridData.label;
                // If two GridData entries share an id, both rows are shown and clickable but only
                // the later one is kept here, so SetGrid ticks only that one.
                dic[gridData.id] = itemTransform;
                itemTransform.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => { OnEnterHandler(itemTransform); });
                itemTransform.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => { OnExitHandler(itemTransform); });
                itemTransform.AddEventTriggerHandler(EventTriggerType.PointerClick, _ => {
                    MainFormCloseAllMenu();
                    _procedureDesign.SetGrid(gridData.id);
                });
            }

            return dic;
        }

        /// <summary>
        /// Touches only tick rows reachable through stored fields and the three dictionaries;
        /// throws if the dictionaries have not been built yet.
        /// </summary>
        private void SetAllTickActive(bool value) {
            SetTickActive(_showAll, value);
            SetTickActive(_showOne, value);
            SetTickActive(_pathAll, value);
            SetTickActive(_pathOne, value);
            SetTickActive(_pathCur, value);
            _pathColorItemDic.Values.ForEach(item => SetTickActive(item, value));
            SetTickActive(_deltaMoveItem, value);

            _gridItemDic.Values.ForEach(item => SetTickActive(item, value));
            _envItemDic.Values.ForEach(item => SetTickActive(item, value));
        }

        #endregion

        #region UI监听

        /// <summary>
        /// Fires when editing ends; the typed text goes to the procedure and is not kept in the
        /// field.
        /// </summary>
        private void OnEndEditCaseNameInputHandler(string value) {
            // Puts the field back to the stored name without raising events, so the field shows
            // the new name only if it is later written through SetCaseName.
            _caseNameInput.SetTextWithoutNotify(_procedureDesign.CaseName);
            // Leading and trailing spaces are cut before the name is handed on, e.g. "  Show A "
            // becomes "Show A".
            _procedureDesign.SetCaseName(value.Trim(), true);
        }

        private void OnClickUndoBtnHandler() {
            _procedureDesign.HotKeyUndo();
        }

        /// <summary>
        /// The hint panels fade on enter and exit only, independent of whether the button is
        /// interactable.
        /// </summary>
        private void OnPointerEnterUndoBtnHandler(BaseEventData eventData) {
            _undoDes.FadeToAlpha(1, FADE_ALPHA_DURATION);
        }

        private void OnPointerExitUndoBtnHandler(BaseEventData eventData) {
            _undoDes.FadeToAlpha(0, FADE_ALPHA_DURATION);
        }

        private void OnClickRedoBtnHandler() {
            _procedureDesign.HotKeyRedo();
        }

        private void OnPointerEnterRedoBtnHandler(BaseEventData eventData) {
            _redoDes.FadeToAlpha(1, FADE_ALPHA_DURATION);
        }

        private void OnPointerExitRedoBtnHandler(BaseEventData eventData) {
            _redoDes.FadeToAlpha(0, FADE_ALPHA_DURATION);
        }

        /// <summary>
        /// Leaving the module is handed entirely to the procedure; this form does no saving or
        /// confirmation itself.
        /// </summary>
        private void OnClickExitBtnHandler() {
            _procedureDesign.ExitModule();
        }

        private void OnPointerEnterExitBtnHandler(BaseEventData eventData) {
            _exitDes.FadeToAlpha(1, FADE_ALPHA_DURATION);
        }

        private void OnPointerExitExitBtnHandler(BaseEventData eventData) {
            _exitDes.FadeToAlpha(0, FADE_ALPHA_DURATION);
        }

        /// <summary>
        /// Shows or hides the tick child of a row; a row without such a child leaves Find returning
        /// null.
        /// </summary>
        private static void SetTickActive(Transform root, bool value) {
            root.Find(TICK_NAME).SetActive(value);
        }

        /// <summary>
        /// Needs an Image on the item itself; used both for fixed rows and for generated clones.
        /// </summary>
        private static void OnEnterHandler(Component item) {
            item.GetComponent<Image>().color = ITEM_HOVER_COLOR;
        }

        private static void OnExitHandler(Component item) {
            item.GetComponent<Image>().color = ITEM_NORMAL_COLOR;
        }

        #endregion

        #region FormDesign

        /// <summary>
        /// Each button is enabled only when both the global switch and its own flag are true, e.g.
        /// (true, true, false) enables undo only, and (false, true, true) disables both.
        /// </summary>
        public void OnUndoRedoChanged(bool isEnable, bool canUndo, bool canRedo) {
            _undoBtn.interactable = isEnable && canUndo;
            _redoBtn.interactable = isEnable && canRedo;
        }

        /// <summary>
        /// Writes the name without notify, so onEndEdit is not triggered, then moves the asterisk
        /// to the right of the text.
        /// </summary>
        public void SetCaseName(string caseName) {
            var inputField = _caseNameInput;
            inputField.SetTextWithoutNotify(caseName);
            float width = _nameInputWidth;
            // Offset is half the measured text width plus a 10-unit gap, e.g. text 120 wide gives
            // 70.
            float offset = inputField.textComponent.GetWidth(inputField.text) * 0.5f + 10f;
            // The offset is capped at half the stored field width plus 10, e.g. with a field 200
            // wide a 300-wide text gives 160, which is cut to 110, so the asterisk stays at the
            // field's edge.
            offset = Mathf.Min(offset, width * 0.5f + 10f);
            _asterisk.anchoredPosition = new Vector2(offset, -10f);
        }

        /// <summary>
        /// Only toggles the asterisk; its position comes from the last SetCaseName call.
        /// </summary>
        public void SetIsDirty(bool isDirty) {
            _asterisk.SetActive(isDirty);
        }

        public void SetOperation(string operationStr) {
            _operateTxt.text = operationStr;
        }

        #endregion

        #region 公用

        /// <summary>
        /// Handle of the running tip coroutine, or null when no tip is being shown.
        /// </summary>
        private Coroutine _showTipMsgCoroutine;

        /// <summary>
        /// A new tip stops the old coroutine first, so the old one cannot clear the new message
        /// early and each message gets the full two seconds.
        /// </summary>
        public void ShowTipMsg(string message) {
            // Without this stop, a tip shown one second after another would be wiped after only
            // one more second.
            if (_showTipMsgCoroutine != null) {
                StopCoroutine(_showTipMsgCoroutine);
                _showTipMsgCoroutine = null;
            }

            _showTipMsgCoroutine = StartCoroutine(CoroutineShowTipMsg());
            
            // Local iterator captures message; it clears the text and its own handle at the end,
            // so a later call finds nothing to stop.
            IEnumerator CoroutineShowTipMsg() {
                _tipMessage.text = message;
                yield return new WaitForSeconds(2f);
                _tipMessage.text = string.Empty;
                _showTipMsgCoroutine = null;
            }
        }

        /// <summary>
        /// Throws KeyNotFoundException for an envID that was not in EnvDic when OnOpenForm built
        /// the rows; this method only sets one tick and does not clear others.
        /// </summary>
        public void SetEnv(int envID, bool value) {
            SetTickActive(_envItemDic[envID], value);
        }

        public void SetGrid(int gridID, bool value) {
            SetTickActive(_gridItemDic[gridID], value);
        }

        public void SetShowAllPath(bool value) {
            SetTickActive(_showAll, value);
        }

        public void SetShowOnePath(bool value) {
            SetTickActive(_showOne, value);
        }

        public void SetPathAll(bool value) {
            SetTickActive(_pathAll, value);
        }

        public void SetPathOne(bool value) {
            SetTickActive(_pathOne, value);
        }

        public void SetPathCur(bool value) {
            SetTickActive(_pathCur, value);
        }

        /// <summary>
        /// Same rule as SetEnv: the colour id must have existed when the rows were generated.
        /// </summary>
        public void SetPathColor(int pathColorID, bool value) {
            SetTickActive(_pathColorItemDic[pathColorID], value);
        }

        public void SetIsDeltaMove(bool value) {
            SetTickActive(_deltaMoveItem, value);
        }

        public void SetShowNum(bool value) {
            SetTickActive(_showNumItem, value);
        }

        public void SetShowCmd(bool value) {
            SetTickActive(_showCmdItem, value);
        }

        public void SetShowLen(bool value) {
            SetTickActive(_showLenItem, value);
        }

        public void SetShowDrone(bool value) {
            SetTickActive(_showDroneItem, value);
        }

        public void SetShowTrigger(bool value) {
            SetTickActive(_showTriggerItem, value);
        }

        /// <summary>
        /// Only the tick is set here; the shape toggle itself goes through the procedure's
        /// SetShowAllShape.
        /// </summary>
        public void SetShowAllShape(bool value) {
            SetTickActive(_showShapeItem, value);
        }

        public void SetShowElectricFence(bool value) {
            SetTickActive(_showElectricFenceItem, value);
        }

        /// <summary>
        /// Enables edit rows by the type of the selected option; package and unpack are only
        /// possible for CmdAndPackOption, duplicate only for drone, shape and shape-point options,
        /// and the paste rows always follow the two flags.
        /// </summary>
        public void SetEditOptions(BaseOption option, bool canPasteValue, bool canPasteAsNew) {
            switch (option) {
                // Type patterns are tried in order and none matches null, so a null option goes to
                // default and throws.
                case NoneOption _:
                    SetEditItem(_packageItem, false);
                    SetEditItem(_unpackItem, false);
                    SetEditItem(_copyCmdItem, false);
                    SetEditItem(_duplicateItem, false);
                    SetEditItem(_deleteItem, false);
                    break;
                case DroneOption droneOption:
                    SetEditItem(_packageItem, false);
                    SetEditItem(_unpackItem, false);
                    SetEditItem(_copyCmdItem, false);
                    SetEditItem(_duplicateItem, droneOption.CanDuplicate);
                    SetEditItem(_deleteItem, droneOption.CanDelete);
                    break;
                case ShapeOption shapeOption:
                    SetEditItem(_packageItem, false);
                    SetEditItem(_unpackItem, false);
                    SetEditItem(_copyCmdItem, false);
                    SetEditItem(_duplicateItem, shapeOption.CanDuplicate);
                    SetEditItem(_deleteItem, shapeOption.CanDelete);
                    break;
                case ShapePointOption shapePointOption:
                    SetEditItem(_packageItem, false);
                    SetEditItem(_unpackItem, false);
                    SetEditItem(_copyCmdItem, false);
                    SetEditItem(_duplicateItem, shapePointOption.CanDuplicate);
                    SetEditItem(_deleteItem, shapePointOption.CanDelete);
                    break;
                case CmdAndPackOption cmdAndPackOption:
                    SetEditItem(_packageItem, cmdAndPackOption.CanPackage);
                    SetEditItem(_unpackItem, cmdAndPackOption.CanUnpack);
                    SetEditItem(_copyCmdItem, cmdAndPackOption.CanCopy);
                    SetEditItem(_duplicateItem, false);
                    SetEditItem(_deleteItem, cmdAndPackOption.CanDelete);
                    break;
                case CmdInPackOption cmdInPackOption:
                    SetEditItem(_packageItem, false);
                    SetEditItem(_unpackItem, false);
                    SetEditItem(_copyCmdItem, cmdInPackOption.CanCopy);
                    SetEditItem(_duplicateItem, false);
                    SetEditItem(_deleteItem, cmdInPackOption.CanDelete);
                    break;
                // Any option type without a case lands here and throws, leaving the paste rows
                // unchanged.
                default: throw new ArgumentOutOfRangeException(nameof(option));
            }

            // Set after the switch so every option type shares the same paste handling.
            SetEditItem(_pasteValueItem, canPasteValue);
            SetEditItem(_pasteAsNewItem, canPasteAsNew);
        }

        #endregion
    }
}
