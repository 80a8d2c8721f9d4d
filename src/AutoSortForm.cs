/*
 * Drives the auto-sort window: it draws a pannable, zoomable square grid with Vectrosity and
 * places planned points, live drones and four base stations on it relative to one shared origin.
 * Panning and zooming both end in UpdateGrid, which clamps the grid inside its mask, recomputes
 * the cell size and origin, then repositions the axes, base stations, labels and every item.
 * Anything drawn on the grid must therefore be placed through GetUIPosition using those two
 * values. Live drones arrive through OnReceived and leave through OnDisconnected, kept in a
 * dictionary keyed by drone ID. Sorting takes the row sizes of the planned layout, cuts the live
 * drones (ordered by height) into rows of those sizes and numbers each row along x from the chosen
 * corner. Apply, or confirming on close, hands the resulting (drone ID, number) pairs to the
 * procedure controller, which also stores the sort corner, the distance and time steps and the
 * light colour.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using Object = UnityEngine.Object;

namespace SolraDor
{
    /// <summary>
    /// Pooled form; OnOpen/OnEndEnter prepare it on every open and OnRecycle hands all spawned
    /// items back to the item pool, so no item outlives one opening.
    /// </summary>
    public class AutoSortForm : FormBase
    {
        /// <summary>
        /// Zoom limits in percent. The slider stores these divided by SLIDER_UNIT, so its 5..50
        /// range maps to 50%..500%.
        /// </summary>
        private const int MIN_GRID_RATIO = 50;
        private const int MAX_GRID_RATIO = 500;
        private const int DEF_GRID_RATIO = 100;
        private const int DEF_VALUE = 8200;
        /// <summary>
        /// Divisor shared by GetUIPosition and UpdateBaseStation: integer drone positions use
        /// DEF_UNIT units per grid cell, and base stations use ten times that.
        /// </summary>
        private const int DEF_UNIT = 100;
        /// <summary>
        /// Used both as the slider-to-percent factor and the zoom step (10%), and as the 10-cell
        /// label step in UpdateLabels.
        /// </summary>
        private const int SLIDER_UNIT = 10;

        /// <summary>
        /// Number of grid cells left of and below the origin; the grid is 82 cells wide, so 76
        /// cells lie on the positive side of each axis.
        /// </summary>
        private const int X_NEGATIVE = 6;
        private const int Y_NEGATIVE = 6;

        /// <summary>
        /// Pixels of grid movement per unit of mouse axis delta while dragging; vertical is twice
        /// as fast as horizontal.
        /// </summary>
        private const float HORIZONTAL_SPEED = 25;
        private const float VERTICAL_SPEED = 50;

        /// <summary>
        /// Colour pairs (background, tag text) for planned points, base-flagged drones and normal
        /// drones.
        /// </summary>
        private static readonly Color32 ORIGINAL_BG_COLOR = new Color32(114, 160, 193, 255);
        private static readonly Color32 ORIGINAL_TXT_COLOR = new Color32(0, 0, 0, 255);
        private static readonly Color32 BASE_BG_COLOR = new Color32(252, 194, 0, 255);
        private static readonly Color32 BASE_TXT_COLOR = new Color32(0, 0, 0, 255);
        private static readonly Color32 DRONE_BG_COLOR = new Color32(0, 171, 102, 255);
        private static readonly Color32 DRONE_TXT_COLOR = new Color32(0, 0, 0, 255);

        private Button _closeBtn;
        private Toggle _leftTopTog;
        private Toggle _leftBotTog;
        private Toggle _rightTopTog;
        private Toggle _rightBotTog;
        private Toggle _showOrgTog;
        private Button _sortBtn;
        private Dropdown _disDeltaDown;
        private Button _startLightBtn;
        private Button _stopLightBtn;
        private Dropdown _timeDeltaDown;
        private Transform _colorPrefab;
        private Button _turnOnBtn;
        private Button _turnOffBtn;
        private Button _applyBtn;
        private RectTransform _gridMask;
        private RectTransform _labelMask;
        private RectTransform _axisMask;
        private RectTransform _xAxisArrow;
        private RectTransform _yAxisArrow;
        private Slider _ratioSlider;
        private Button _reduceRatioBtn;
        private Button _addRatioBtn;
        private Text _ratioTxt;
        private RectTransform _baseStationA0;
        private RectTransform _baseStationA1;
        private RectTransform _baseStationA2;
        private RectTransform _baseStationA3;
        private Transform _originalParent;
        private Transform _droneParent;
        private RectTransform _originalPrefab;
        private RectTransform _dronePrefab;
        private RectTransform _xLabelPrefab;
        private RectTransform _yLabelPrefab;

        /// <summary>
        /// Mask size, read once on first open; all zoom maths is based on the width only.
        /// </summary>
        private float _gridMaskWidth;
        private float _gridMaskHeight;
        /// <summary>
        /// Full drawn grid size in pixels (82 cells each way), used to clamp panning.
        /// </summary>
        private float _gridWidth;
        private float _gridHeight;
        private Vectrosity.VectorLine _gridLine;
        private bool _isHoverGridMask;
        /// <summary>
        /// Pixel length of one grid cell at the current zoom; every position conversion scales by
        /// it.
        /// </summary>
        private float _oneGridLen;
        /// <summary>
        /// Grid-space point that represents world (0,0), set in UpdateGrid as six cells in from the
        /// grid's corner on each axis.
        /// </summary>
        private Vector3 _originPos;
        /// <summary>
        /// Last base-station positions, kept so UpdateGrid can redraw the stations after every pan
        /// or zoom.
        /// </summary>
        private Vector3Int _ag0Pos;
        private Vector3Int _ag1Pos;
        private Vector3Int _ag2Pos;
        private Vector3Int _ag3Pos;

        /// <summary>
        /// Reusable axis label pools; they only grow, and ShowLabels hides the ones it doesn't
        /// need.
        /// </summary>
        private readonly List<RectTransform> _xLabels = new List<RectTransform>();
        private readonly List<RectTransform> _yLabels = new List<RectTransform>();
        /// <summary>
        /// Planned points, one per LoadOriginalItems entry; they are the source of the row sizes
        /// used by sorting.
        /// </summary>
        private readonly List<OriginalItem> _originalItems = new List<OriginalItem>();
        /// <summary>
        /// Live drones keyed by drone ID; the key set decides which drones get light commands and
        /// sort numbers.
        /// </summary>
        private readonly Dictionary<int, RealDroneItem> _realDroneItemDic = new Dictionary<int, RealDroneItem>();

        private ProcedureController _procedureController;
        private UIComponent _uiComponent;
        private ItemPoolComponent _itemPoolComponent;

        #region 生命周期函数

        /// <summary>
        /// Mouse input is only read while the pointer is over the grid mask (set by the enter/exit
        /// handlers).
        /// </summary>
        private void Update()
        {
            if (!_isHoverGridMask) return;

            // While the left button is held the mouse delta pans the grid; otherwise the wheel
            // zooms one step per frame in which it moves.
            if (Input.GetMouseButton(0))
            {
                // Example: Mouse X of 0.4 gives 25 * 0.4 = 10 pixels of horizontal pan; UpdateGrid
                // may clamp it back at the edges.
                var h = HORIZONTAL_SPEED * Input.GetAxis("Mouse X");
                var v = VERTICAL_SPEED * Input.GetAxis("Mouse Y");

                var offset = _gridLine.rectTransform.anchoredPosition;
                var isChange = false;
                var anchoredPos = offset;

                if (h != 0)
                {
                    anchoredPos.x += h;
                    isChange = true;
                }

                if (v != 0)
                {
                    anchoredPos.y += v;
                    isChange = true;
                }

                // Skips the full redraw on frames where the mouse didn't move.
                if (isChange)
                {
                    UpdateGrid(anchoredPos);
                }
            }
            else
            {
                // Negative scroll zooms out and positive zooms in, each by one SLIDER_UNIT step
                // through the slider.
                var scroll = Input.GetAxis("Mouse ScrollWheel");
                if (scroll < 0) InternalReduceRatio();
                else if (scroll > 0) InternalAddRatio();
            }
        }

        #endregion

        #region Override

        /// <summary>
        /// 显示动画过渡时间
        /// </summary>
        protected override float showFadeTime => 0.2f;

        /// <summary>
        /// 隐藏动画过渡时间
        /// </summary>
        protected override float hideFadeTime => 0.2f;

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The cast throws if the current procedure is not a ProcedureController; the form
            // depends on it for all settings and commands.
            _procedureController = (ProcedureController)GameEntry.ProcedureComponent.CurrentProcedure;
            _uiComponent = GameEntry.UIComponent;
            _itemPoolComponent = GameEntry.ItemPoolComponent;
            // Runs after the component references are cached because OnEndEnter reads settings
            // from the controller.
            OnEndEnter();
        }

        protected override void OnRecycle()
        {
            base.OnRecycle();

            //回收自动排序表单
            _originalItems.ForEach(item => { _itemPoolComponent.UnSpawnOriginalItem(item); });
            // Clearing after the unspawns keeps the collections in step with the pool, so the next
            // open starts empty.
            _originalItems.Clear();
            _realDroneItemDic.Values.ForEach(item => { _itemPoolComponent.UnSpawnRealDroneItem(item); });
            _realDroneItemDic.Clear();
            // Restores the default button states so a reopened form never shows a stale Stop
            // button or an enabled Apply.
            _startLightBtn.SetActive(true);
            _stopLightBtn.SetActive(false);
            _originalParent.SetActive(true);
            _applyBtn.interactable = false;
        }

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);
            root.RecursionSetValue(this);
        }

        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);
            _closeBtn.onClick.AddListener(OnClickCloseBtnHandler);
            _leftTopTog.onValueChanged.AddListener(OnValueChangedLeftTopTogHandler);
            _leftBotTog.onValueChanged.AddListener(OnValueChangedLeftBotTogHandler);
            _rightTopTog.onValueChanged.AddListener(OnValueChangedRightTopTogHandler);
            _rightBotTog.onValueChanged.AddListener(OnValueChangedRightBotTogHandler);
            _showOrgTog.onValueChanged.AddListener(OnValueChangedShowOrgTogHandler);
            _sortBtn.onClick.AddListener(OnClickSortBtnHandler);
            _disDeltaDown.onValueChanged.AddListener(OnValueChangedDisDeltaDownHandler);
            _startLightBtn.onClick.AddListener(OnClickStartLightBtnHandler);
            _stopLightBtn.onClick.AddListener(OnClickStopLightBtnHandler);
            _turnOnBtn.onClick.AddListener(OnClickTurnOnBtnHandler);
            _turnOffBtn.onClick.AddListener(OnClickTurnOffBtnHandler);
            _timeDeltaDown.onValueChanged.AddListener(OnValueChangedTimeDeltaDownHandler);
            _applyBtn.onClick.AddListener(OnClickApplyBtnHandler);
            _ratioSlider.onValueChanged.AddListener(OnValueChangedRatioSliderHandler);
            _reduceRatioBtn.onClick.AddListener(OnClickReduceRatioBtnHandler);
            _addRatioBtn.onClick.AddListener(OnClickAddRatioBtnHandler);
            _gridMask.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterGridMaskHandler);
            _gridMask.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitGridMaskHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);
            _closeBtn.onClick.RemoveAllListeners();
            _leftTopTog.onValueChanged.RemoveAllListeners();
            _leftBotTog.onValueChanged.RemoveAllListeners();
            _rightTopTog.onValueChanged.RemoveAllListeners();
            _rightBotTog.onValueChanged.RemoveAllListeners();
            _showOrgTog.onValueChanged.RemoveAllListeners();
            _sortBtn.onClick.RemoveAllListeners();
            _disDeltaDown.onValueChanged.RemoveAllListeners();
            _startLightBtn.onClick.RemoveAllListeners();
            _stopLightBtn.onClick.RemoveAllListeners();
            _turnOnBtn.onClick.RemoveAllListeners();
            _turnOffBtn.onClick.RemoveAllListeners();
            _timeDeltaDown.onValueChanged.RemoveAllListeners();
            _applyBtn.onClick.RemoveAllListeners();
            _ratioSlider.onValueChanged.RemoveAllListeners();
            _reduceRatioBtn.onClick.RemoveAllListeners();
            _addRatioBtn.onClick.RemoveAllListeners();
            _gridMask.RemoveAllEventTriggerHandlers();
        }

        #endregion

        #region Public

        /// <summary>
        /// Spawns one planned point per entry; calling it again adds to the existing list rather
        /// than replacing it.
        /// </summary>
        public void LoadOriginalItems((int id, Vector3 originalPos)[] originalItemInfos)
        {
            foreach (var (id, originalPos) in originalItemInfos)
            {
                var item = _itemPoolComponent.SpawnOriginalItem(InstantiateOriginalGo);
                item.OnInit(id, originalPos);
                // Uses the Vector3 overload, which reads x and z as the grid's horizontal and
                // vertical and treats one unit as one cell.
                item.GetComponent<RectTransform>().localPosition = GetUIPosition(originalPos);
                _originalItems.Add(item);
            }
        }

        /// <summary>
        /// First report of a drone ID spawns and numbers its item with the given identity; later
        /// reports only move it, leaving the current number untouched.
        /// </summary>
        public void OnReceived(int identity, FormationInfo frmInfo)
        {
            var droneID = frmInfo.id;

            if (!_realDroneItemDic.TryGetValue(droneID, out var realDroneItem))
            {
                realDroneItem = _itemPoolComponent.SpawnRealDroneItem(InstantiateRealDroneGo);
                realDroneItem.OnInit(identity, droneID);
                _realDroneItemDic[droneID] = realDroneItem;
            }

            // Live positions use x and y (not z) and DEF_UNIT units per cell; RealPos is stored so
            // pan and zoom can re-place the item.
            Vector3Int posPendingTrans = frmInfo.pos;
            realDroneItem.RealPos = posPendingTrans;
            realDroneItem.GetComponent<RectTransform>().localPosition = GetUIPosition(posPendingTrans);
        }

        /// <summary>
        /// Unknown IDs are ignored; a known one is returned to the pool and dropped from every
        /// later sort and light command.
        /// </summary>
        public void OnDisconnected(int droneID)
        {
            if (_realDroneItemDic.TryGetValue(droneID, out var realDroneItem))
            {
                _itemPoolComponent.UnSpawnRealDroneItem(realDroneItem);
                _realDroneItemDic.Remove(droneID);
            }
        }

        /// <summary>
        /// Called by UpdateGrid with the stored values as well as from outside, so storing first
        /// keeps the stations in place across pan and zoom.
        /// </summary>
        public void UpdateBaseStation(Vector3Int ag0Pos, Vector3Int ag1Pos, Vector3Int ag2Pos, Vector3Int ag3Pos)
        {
            _ag0Pos = ag0Pos;
            _ag1Pos = ag1Pos;
            _ag2Pos = ag2Pos;
            _ag3Pos = ag3Pos;

            // Base stations use ten times finer units than drones: with a 20 px cell, a station at
            // x = 1000 sits 1000 * 0.1 * 20 / 100 = 20 px (one cell) right of the origin.
            var scale = (1.0f / 10) * _oneGridLen / DEF_UNIT;
            var origin = _originPos;

            //基站0
            float b0x = ag0Pos.x * scale + origin.x;
            float b0y = ag0Pos.y * scale + origin.y;
            _baseStationA0.localPosition = new Vector3(b0x, b0y, 0);

            //基站1
            float b1x = ag1Pos.x * scale + origin.x;
            float b1y = ag1Pos.y * scale + origin.y;
            _baseStationA1.localPosition = new Vector3(b1x, b1y, 0);

            //基站2
            float b2x = ag2Pos.x * scale + origin.x;
            float b2y = ag2Pos.y * scale + origin.y;
            _baseStationA2.localPosition = new Vector3(b2x, b2y, 0);

            //基站3
            float b3x = ag3Pos.x * scale + origin.x;
            float b3y = ag3Pos.y * scale + origin.y;
            _baseStationA3.localPosition = new Vector3(b3x, b3y, 0);
        }

        #endregion

        #region Listeners

        /// <summary>
        /// Apply is only interactable between a successful sort and an apply, so that flag is the
        /// sign of unapplied numbering.
        /// </summary>
        private void OnClickCloseBtnHandler()
        {
            if (_applyBtn.interactable)
            {
                // One dialog choice applies the numbering (when there are live drones) and closes;
                // another only closes, losing the numbering.
                _uiComponent.ShowYesNoCancelDialog(MessageType.WhetherApplyAutoSort, null, () =>
                {
                    //应用自动排序信息
                    if (_realDroneItemDic.Count > 0)
                    {
                        var records = _realDroneItemDic.Values.Select(item => (item.DroneID, item.Identity)).ToArray();
                        _procedureController.ApplyRecords(records);
                        var tipMsg = GameEntry.LocalizationComponent.GetString(MessageType.ApplyAutoSortSuccessful);
                        TipShowForm.Instance.AddTipMessage(tipMsg);
                        _applyBtn.interactable = false;
                    }

                    CloseForm();
                }, CloseForm);
            }
            else
            {
                CloseForm();
            }
        }

        /// <summary>
        /// 左上角排序
        /// </summary>
        private void OnValueChangedLeftTopTogHandler(bool isOn)
        {
            // Calls with false are ignored, so only switching a toggle on changes the stored sort
            // corner.
            if (isOn)
            {
                _procedureController.SetAutoSortType(AutoSortType.LeftTop);
            }
        }

        /// <summary>
        /// 左下角排序
        /// </summary>
        private void OnValueChangedLeftBotTogHandler(bool isOn)
        {
            if (isOn)
            {
                _procedureController.SetAutoSortType(AutoSortType.LeftBot);
            }
        }

        /// <summary>
        /// 右上角排序
        /// </summary>
        private void OnValueChangedRightTopTogHandler(bool isOn)
        {
            if (isOn)
            {
                _procedureController.SetAutoSortType(AutoSortType.rightTop);
            }
        }

        /// <summary>
        /// 右下角排序
        /// </summary>
        private void OnValueChangedRightBotTogHandler(bool isOn)
        {
            if (isOn)
            {
                _procedureController.SetAutoSortType(AutoSortType.rightBot);
            }
        }

        /// <summary>
        /// 显示原始点
        /// </summary>
        private void OnValueChangedShowOrgTogHandler(bool value)
        {
            // Saves the choice in the controller so the next open restores it, and shows or hides
            // the planned points now.
            _procedureController.SetShowOriginal(value);
            _originalParent.SetActive(value);
        }

        /// <summary>
        /// 根据实际位置进行排序
        /// </summary>
        private void OnClickSortBtnHandler()
        {
            // With no live drones there is nothing to number, so the user is told and no sort
            // runs.
            if (_realDroneItemDic.Count == 0)
            {
                _uiComponent.ShowConfirmDialog(MessageType.UnableAutoSort);
                return;
            }

            // Numbers drones using the row sizes of the planned layout; see AutoSortIDs02.
            AutoSortIDs02();
        }

        /// <summary>
        /// 距离差值下拉框值改变回调
        /// </summary>
        private void OnValueChangedDisDeltaDownHandler(int value)
        {
            // The dropdown index is passed as-is, so option order must match DisDeltas order (as
            // built in InitDisDelta).
            _procedureController.SetDisDelta(value);
        }

        /// <summary>
        /// 点击开始灯光流动
        /// </summary>
        private void OnClickStartLightBtnHandler()
        {
            if (_realDroneItemDic.Count == 0)
            {
                _uiComponent.ShowConfirmDialog(MessageType.UnableLightColor);
                return;
            }

            // Sends drone IDs in ascending number order so the light sequence follows the sort
            // result.
            var sortedItems = _realDroneItemDic.Values.ToList();
            sortedItems.Sort((item1, item2) => item1.Identity.CompareTo(item2.Identity));
            var droneIDArr = sortedItems.Select(item => item.DroneID).ToArray();
            // The callback restores the Start button once the controller's sequence ends on its
            // own.
            _procedureController.StartLightRGBInOrderTimer(droneIDArr, () =>
            {
                _startLightBtn.SetActive(true);
                _stopLightBtn.SetActive(false);
            });
            _startLightBtn.SetActive(false);
            _stopLightBtn.SetActive(true);
        }

        /// <summary>
        /// 点击停止灯光流动
        /// </summary>
        private void OnClickStopLightBtnHandler()
        {
            // Also used when the form closes (CloseForm), so stopping must be harmless when no
            // sequence is running.
            _procedureController.TryStopLightRGBInOrderTimer();
            _startLightBtn.SetActive(true);
            _stopLightBtn.SetActive(false);
        }

        /// <summary>
        /// 调试灯光亮起
        /// </summary>
        private void OnClickTurnOnBtnHandler()
        {
            if (_realDroneItemDic.Count == 0)
            {
                _uiComponent.ShowConfirmDialog(MessageType.UnableLightColor);
                return;
            }

            // Sends the colour currently chosen in the swatch row to every live drone at once.
            var droneIDArr = _realDroneItemDic.Keys.ToArray();
            var color = _procedureController.CurLightColor.Color;
            _procedureController.SendLightRGBCmd(droneIDArr, color);
        }

        /// <summary>
        /// 调试灯光关闭
        /// </summary>
        private void OnClickTurnOffBtnHandler()
        {
            if (_realDroneItemDic.Count == 0)
            {
                _uiComponent.ShowConfirmDialog(MessageType.UnableLightColor);
                return;
            }

            var droneIDArr = _realDroneItemDic.Keys.ToArray();
            // Black with full alpha turns the lights off.
            var color = new Color32(0, 0, 0, 255);
            _procedureController.SendLightRGBCmd(droneIDArr, color);
        }

        /// <summary>
        /// 时间差值下拉框值改变回调
        /// </summary>
        private void OnValueChangedTimeDeltaDownHandler(int value)
        {
            // As with the distance dropdown, the index is passed straight to the controller.
            _procedureController.SetTimeDelta(value);
        }

        /// <summary>
        /// 点击应用
        /// </summary>
        private void OnClickApplyBtnHandler()
        {
            if (_realDroneItemDic.Count == 0)
            {
                _uiComponent.ShowConfirmDialog(MessageType.UnableApplyAutoSort);
                return;
            }

            // Each record pairs a drone ID with the number given by the last sort (or by
            // OnReceived if no sort ran).
            var records = _realDroneItemDic.Values.Select(item => (item.DroneID, item.Identity)).ToArray();
            _procedureController.ApplyRecords(records);
            var tipMsg = GameEntry.LocalizationComponent.GetString(MessageType.ApplyAutoSortSuccessful);
            TipShowForm.Instance.AddTipMessage(tipMsg);
            // Disabled until the next sort, which also stops the close dialog from asking again.
            _applyBtn.interactable = false;
        }

        private void OnValueChangedRatioSliderHandler(float value)
        {
            // Slider value to percent: e.g. 12 * 10 = 120%, which redraws the grid at the current
            // pan offset.
            var ratio = Mathf.RoundToInt(value * SLIDER_UNIT);
            UpdateGrid(ratio, _gridLine.rectTransform.anchoredPosition);
            _ratioTxt.text = ratio.ToString();
        }

        private void OnClickReduceRatioBtnHandler()
        {
            InternalReduceRatio();
        }

        private void OnClickAddRatioBtnHandler()
        {
            InternalAddRatio();
        }

        private void OnPointerEnterGridMaskHandler(BaseEventData eventData)
        {
            _isHoverGridMask = true;
        }

        private void OnPointerExitGridMaskHandler(BaseEventData eventData)
        {
            _isHoverGridMask = false;
        }

        #endregion

        #region OnEndEnter

        /// <summary>
        /// Runs on every open; grid setup happens only the first time, while toggles, dropdowns and
        /// colours are refreshed from the controller each time.
        /// </summary>
        private void OnEndEnter()
        {
            _isHoverGridMask = false;
            // The grid line survives recycling, so it is built and sized once per form instance.
            if (_gridLine == null)
            {
                var size = _gridMask.GetComponent<RectTransform>().sizeDelta;
                _gridMaskWidth = size.x;
                _gridMaskHeight = size.y;
                // Points are empty here; UpdateGrid resizes the line to 332 points before drawing.
                _gridLine = new Vectrosity.VectorLine("Grid", new List<Vector2>(), 2.0f)
                {
                    alignOddWidthToPixels = true,
                    color = new Color32(199, 200, 199, 255)
                };
                _gridLine.SetMask(_gridMask.gameObject);
                _gridLine.rectTransform.localScale = Vector3.one;
                _gridMask.RectTransform().SetLocalPositionZ(10);

                // Slider range 5..50 and value 10 correspond to 50%..500% and the default 100%.
                _ratioSlider.minValue = 5;
                _ratioSlider.maxValue = 50;
                // Set without notify so the handler doesn't redraw; the explicit UpdateGrid below
                // draws the first grid at the left/bottom clamp position.
                _ratioSlider.SetValueWithoutNotify(10);

                _ratioTxt.text = DEF_GRID_RATIO.ToString();
                UpdateGrid(DEF_GRID_RATIO, Vector3.zero);
            }

            //初始化显示原始点
            var showOriginal = _procedureController.ShowOriginal;
            // Set without notify so restoring the saved state doesn't write it back to the
            // controller.
            _showOrgTog.SetIsOnWithoutNotify(showOriginal);
            _originalParent.SetActive(showOriginal);

            //初始化排序类型
            var autoSortType = _procedureController.AutoSortType;
            // Only the saved corner's toggle is switched on; an unknown sort type throws and stops
            // the rest of the setup.
            switch (autoSortType)
            {
                case AutoSortType.LeftTop:
                    _leftTopTog.SetIsOnWithoutNotify(true);
                    break;
                case AutoSortType.LeftBot:
                    _leftBotTog.SetIsOnWithoutNotify(true);
                    break;
                case AutoSortType.rightTop:
                    _rightTopTog.SetIsOnWithoutNotify(true);
                    break;
                case AutoSortType.rightBot:
                    _rightBotTog.SetIsOnWithoutNotify(true);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            //初始化距离差值下拉框
            InitDisDelta();

            //初始化时间间隔下拉框
            InitTimeDelta();

            //初始化灯光颜色
            InitLightColor();
        }

        /// <summary>
        /// 初始化距离差值下拉框
        /// </summary>
        private void InitDisDelta()
        {
            // Rebuilt on each open so the options follow the controller's current list.
            var down = _disDeltaDown;
            down.ClearOptions();
            var options = _procedureController.DisDeltas.Select(disDeltaDr => disDeltaDr.ShowName).ToList();
            down.AddOptions(options);
            // Matches by display name, so duplicate names resolve to the first one; the index then
            // selects without firing the change handler.
            var curIndex = options.IndexOf(_procedureController.CurDisDelta.ShowName);
            down.SetValueWithoutNotify(curIndex);
        }

        /// <summary>
        /// 初始化时间间隔下拉框
        /// </summary>
        private void InitTimeDelta()
        {
            // Same scheme as InitDisDelta, for the time step list.
            var down = _timeDeltaDown;
            down.ClearOptions();
            var options = _procedureController.TimeDeltas.Select(timeDeltaDr => timeDeltaDr.ShowName).ToList();
            down.AddOptions(options);
            var curIndex = options.IndexOf(_procedureController.CurTimeDelta.ShowName);
            down.SetValueWithoutNotify(curIndex);
        }

        private void InitLightColor()
        {
            // The prefab's parent holds the prefab and every swatch made from it.
            var parent = _colorPrefab.parent;
            // More than one child means the swatches were built on an earlier open, so they are
            // not duplicated.
            if (parent.childCount > 1) return;

            var item = Instantiate(_colorPrefab, parent);
            item.SetActive(true);
            // The first, larger swatch shows the current colour and has no click handler; it is
            // updated by the swatches below.
            item.GetComponent<RectTransform>().localScale = Vector3.one * 1.2f;
            var rowLightColorOut = _procedureController.CurLightColor;
            var mainColorImg = item.Find("ColorImg").GetComponent<Image>();
            mainColorImg.color = rowLightColorOut.Color;

            // One swatch per controller colour, in the controller's order.
            foreach (var rowLightColor in _procedureController.LightColors)
            {
                item = Instantiate(_colorPrefab, parent);
                item.SetActive(true);
                var colorImg = item.Find("ColorImg").GetComponent<Image>();
                colorImg.color = rowLightColor.Color;
                // Pointer-down saves the colour by its Id and repaints the main swatch; each
                // swatch captures its own rowLightColor.
                item.AddEventTriggerHandler(EventTriggerType.PointerDown, _ =>
                {
                    _procedureController.SetLightColor(rowLightColor.Id);
                    mainColorImg.color = rowLightColor.Color;
                });
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// 缩小一格
        /// </summary>
        private void InternalReduceRatio()
        {
            // Converts the slider back to percent; rounding absorbs float error (e.g. 9.9999 * 10
            // becomes 100).
            var value = Mathf.RoundToInt(_ratioSlider.value * SLIDER_UNIT);
            if (value == MIN_GRID_RATIO) return;

            value -= SLIDER_UNIT;
            // Only the lower bound matters here; the upper bound is the value itself.
            value = Mathf.Clamp(value, MIN_GRID_RATIO, value);
            // Values stay multiples of ten, so integer division is exact (e.g. 90 / 10 = 9);
            // setting the slider fires its handler, which redraws.
            value /= SLIDER_UNIT;
            _ratioSlider.value = value;
        }

        /// <summary>
        /// 放大一格
        /// </summary>
        private void InternalAddRatio()
        {
            var value = Mathf.RoundToInt(_ratioSlider.value * SLIDER_UNIT);
            if (value == MAX_GRID_RATIO) return;

            value += SLIDER_UNIT;
            // Mirror of InternalReduceRatio: only the upper bound of 500% is enforced.
            value = Mathf.Clamp(value, value, MAX_GRID_RATIO);
            value /= SLIDER_UNIT;
            _ratioSlider.value = value;
        }

        /// <summary>
        /// Redraws the grid lines for a zoom percent, then reapplies the pan offset so everything
        /// else follows the new cell size.
        /// </summary>
        private void UpdateGrid(int ratio, Vector3 anchoredPos)
        {
            // 83 vertical and 83 horizontal lines, two points each: 83 * 2 * 2 = 332.
            _gridLine.Resize(332);
            var percent = ratio * 0.01f;
            // 82 cells fit twice the mask width at 100%. Example: mask width 820 at 100% gives 820
            // * 2 * 1 / 82 = 20 px per cell and a 1640 px grid; at 50% the grid exactly fills the
            // mask width.
            float realValue = _gridMaskWidth * 2 * percent / (X_NEGATIVE + Y_NEGATIVE + 70);

            float width, height;
            // The grid is square, sized from the mask width only.
            width = realValue * 82;
            height = realValue * 82;

            var t = 0;

            //绘制垂直的线
            for (var i = 0; i <= 82; i++)
            {
                // Vertical lines run from y = 0 to the full height, one per cell boundary
                // including both edges.
                var pos = i * realValue;
                _gridLine.points2[t++] = new Vector2(pos, 0);
                _gridLine.points2[t++] = new Vector2(pos, height);
            }

            //绘制水平的线
            for (var i = 0; i <= 82; i++)
            {
                var pos = i * realValue;
                _gridLine.points2[t++] = new Vector2(0, pos);
                _gridLine.points2[t++] = new Vector2(width, pos);
            }

            _gridLine.Draw();
            (_oneGridLen, _gridWidth, _gridHeight) = (realValue, width, height);

            // The pan offset is clamped against the new grid size, so zooming out near an edge
            // snaps the grid back inside the mask.
            UpdateGrid(anchoredPos);
        }

        /// <summary>
        /// Clamps the pan offset, moves the grid, recomputes the origin and then re-places
        /// everything that depends on it.
        /// </summary>
        private void UpdateGrid(Vector3 anchoredPos)
        {
            // x is kept within [mask width - grid width, 0] so no empty strip shows; e.g. with 820
            // mask and 1640 grid, x stays in [-820, 0].
            if (anchoredPos.x > 0)
            {
                anchoredPos.x = 0;
            }
            else if (anchoredPos.x < _gridMaskWidth - _gridWidth)
            {
                anchoredPos.x = _gridMaskWidth - _gridWidth;
            }

            if (anchoredPos.y > 0)
            {
                anchoredPos.y = 0;
            }
            else if (anchoredPos.y < _gridMaskHeight - _gridHeight)
            {
                anchoredPos.y = _gridMaskHeight - _gridHeight;
            }

            // The origin below is read from localPosition after this assignment, so the order
            // matters.
            _gridLine.rectTransform.anchoredPosition = anchoredPos;

            //更新原点
            _originPos = _gridLine.rectTransform.localPosition +
                         new Vector3(_oneGridLen * X_NEGATIVE, _oneGridLen * Y_NEGATIVE, 0);
            // Every step below reads _originPos and _oneGridLen, so they must run after the origin
            // is updated.
            UpdateAxis();
            UpdateBaseStation(_ag0Pos, _ag1Pos, _ag2Pos, _ag3Pos);
            UpdateLabels();
            UpdateOriginalItems();
            UpdateRealDroneItems();
        }

        private void UpdateAxis()
        {
            // The x-axis arrow follows the origin's height and the y-axis arrow its horizontal
            // position, in the axis mask's space.
            var aPos = GetAxisPosition(_originPos);
            _xAxisArrow.SetLocalPositionY(aPos.y);
            _yAxisArrow.SetLocalPositionX(aPos.x);
        }

        /// <summary>
        /// 获取坐标轴的坐标
        /// </summary>
        private Vector3 GetAxisPosition(Vector3 pos)
        {
            // Treats the point as local to _gridMask and re-expresses it in _axisMask's local
            // space through world space.
            var pos00 = _gridMask.TransformPoint(pos);
            pos = _axisMask.InverseTransformPoint(pos00);
            return pos;
        }

        /// <summary>
        /// 更新坐标
        /// </summary>
        private void UpdateLabels()
        {
            // Picks the smallest label step (1, 5, 10, else 15 cells) whose spacing exceeds 30 px;
            // e.g. 20 px cells fail 20 but pass 5 * 20 = 100, so every fifth cell is labelled.
            if (_oneGridLen > 30)
            {
                ShowLabels(1);
            }
            else if (_oneGridLen * 5 > 30)
            {
                ShowLabels(5);
            }
            else if (_oneGridLen * SLIDER_UNIT > 30)
            {
                ShowLabels(SLIDER_UNIT);
            }
            else
            {
                ShowLabels(15);
            }
        }

        /// <summary>
        /// 更新原始点
        /// </summary>
        private void UpdateOriginalItems()
        {
            // Re-places each planned point from its stored position after pan or zoom.
            foreach (var item in _originalItems)
            {
                item.GetComponent<RectTransform>().localPosition = GetUIPosition(item.OriginalPos);
            }
        }

        /// <summary>
        /// 更新真实点
        /// </summary>
        private void UpdateRealDroneItems()
        {
            // Re-places each live drone from its last reported position.
            foreach (var item in _realDroneItemDic.Values)
            {
                item.GetComponent<RectTransform>().localPosition = GetUIPosition(item.RealPos);
            }
        }

        private void ShowLabels(int value)
        {
            // Hides every label first so labels unused at the new step don't stay visible.
            _xLabels.ForEach(label => label.SetActive(false));
            //计算坐标轴上可以显示几个下标
            var count = 330 / value;
            // Grows the pool to 330 / value labels; e.g. step 5 needs 66.
            if (count > _xLabels.Count)
            {
                count -= _xLabels.Count;
                for (var i = 0; i < count; i++)
                {
                    var label = Instantiate(_xLabelPrefab, _xLabelPrefab.parent);
                    _xLabels.Add(label);
                }
            }

            // Label i shows (i - 6) * value metres; values below -6 are skipped, so with step 5
            // indices 0..4 (-30..-10) stay hidden and -5 is the first shown.
            for (var i = 0; i < 330 / value; i++)
            {
                var valueTmp = (i - X_NEGATIVE) * value;
                if (valueTmp < -X_NEGATIVE) continue;

                var label = _xLabels[i];
                label.SetActive(true);
                // Placed along the axis relative to the origin, then converted from grid-mask to
                // label-mask space.
                var posX = GetLabelPositionX(_originPos.x + valueTmp * _oneGridLen);
                label.SetLocalPositionX(posX);
                label.GetComponent<Text>().text = valueTmp + "m";
            }

            _yLabels.ForEach(label => label.SetActive(false));
            count = 330 / value;
            if (count > _yLabels.Count)
            {
                count -= _yLabels.Count;
                for (var i = 0; i < count; i++)
                {
                    var label = Instantiate(_yLabelPrefab, _yLabelPrefab.parent);
                    _yLabels.Add(label);
                }
            }

            // Same scheme as the x labels, along the vertical axis.
            for (var i = 0; i < 330 / value; i++)
            {
                var valueTmp = (i - Y_NEGATIVE) * value;
                if (valueTmp < -Y_NEGATIVE) continue;

                var label = _yLabels[i];
                label.SetActive(true);
                var posY = GetLabelPositionY(_originPos.y + valueTmp * _oneGridLen);
                label.SetLocalPositionY(posY);
                label.GetComponent<Text>().text = valueTmp + "m";
            }
        }

        /// <summary>
        /// 获取坐标的x坐标
        /// </summary>
        private float GetLabelPositionX(float posX)
        {
            // Treats posX as an x in _gridMask space and returns it in _labelMask space; the y
            // result is ignored.
            var pos = new Vector3(posX, 0, 0);
            var pos00 = _gridMask.TransformPoint(pos);
            pos = _labelMask.InverseTransformPoint(pos00);
            return pos.x;
        }

        /// <summary>
        /// 获取坐标的y坐标
        /// </summary>
        private float GetLabelPositionY(float posY)
        {
            var pos = new Vector3(0, posY, 0);
            var pos00 = _gridMask.TransformPoint(pos);
            pos = _labelMask.InverseTransformPoint(pos00);
            return pos.y;
        }

        private Vector3 GetUIPosition(Vector3 pos)
        {
            // Planned positions: 100 * cellLen / 100 means one unit per cell, and z is used as the
            // vertical axis.
            var scale = 100f * _oneGridLen / DEF_UNIT;
            var origin = _originPos;
            return new Vector3(pos.x * scale + origin.x, pos.z * scale + origin.y, 0);
        }

        private Vector3 GetUIPosition(Vector3Int pos)
        {
            // Live positions: DEF_UNIT units per cell; e.g. x = 250 with 20 px cells lands 250 *
            // 20 / 100 = 50 px right of the origin.
            var scale = _oneGridLen / DEF_UNIT;
            var origin = _originPos;
            return new Vector3(pos.x * scale + origin.x, pos.y * scale + origin.y, 0);
        }

        /// <summary>
        /// Factory passed to the item pool; new planned points are parented under _originalParent
        /// so the show toggle hides them together.
        /// </summary>
        private GameObject InstantiateOriginalGo()
        {
            return Instantiate(_originalPrefab.gameObject, _originalParent);
        }

        private GameObject InstantiateRealDroneGo()
        {
            return Instantiate(_dronePrefab.gameObject, _droneParent);
        }

        /// <summary>
        /// 根据实际位置，进行排序
        /// </summary>
        private void AutoSortIDs()
        {
            List<RealDroneItem> realDroneItemList = _realDroneItemDic.Values.ToList();
            int row = 1;
            int col = 1;
            int identity = 1;

            // Loops until GetHeadItem returns null, which happens once the list is empty.
            RealDroneItem headItem = GetHeadItem(realDroneItemList);
            while (headItem != null)
            {
                AutoSortOneRow(headItem, row, ref col, ref identity, ref realDroneItemList);
                headItem = GetHeadItem(realDroneItemList);
            }

            // Drones left in the list receive the numbers after all rows, with -1 as row and
            // column.
            foreach (var item in realDroneItemList)
            {
                item.SetGridValue(-1, -1);
                item.SetIdentity(identity++);
            }

            var tipMsg = GameEntry.LocalizationComponent.GetString(MessageType.AutoSortSuccessful);
            TipShowForm.Instance.AddTipMessage(tipMsg);
            _applyBtn.interactable = true;
        }

        /// <summary>
        /// 获取无人机列表的头元素
        /// </summary>
        private RealDroneItem GetHeadItem(List<RealDroneItem> realDroneItemList)
        {
            // Empty list ends the sorting loop; a single item is its own head.
            if (realDroneItemList.Count == 0)
            {
                return null;
            }

            if (realDroneItemList.Count == 1)
            {
                return realDroneItemList[0];
            }

            // The head row is the one nearest the lowest y for bottom corners and the highest y
            // for top corners.
            Vector3Int[] realPosArr = realDroneItemList.Select(item => item.RealPos).ToArray();
            int min = realPosArr.Select(pos => pos.y).Min();
            int max = realPosArr.Select(pos => pos.y).Max();
            var autoSortType = _procedureController.AutoSortType;
            //获取需要比较的posY的值
            var needPosY = autoSortType switch
            {
                AutoSortType.LeftBot => min,
                AutoSortType.LeftTop => max,
                AutoSortType.rightBot => min,
                AutoSortType.rightTop => max,
                _ => throw new ArgumentOutOfRangeException()
            };

            //在无人机列表中找出一个与needPosY的差值绝对值最小的item
            var value = float.MaxValue; //记录目前的差值绝对值中的最小值
            RealDroneItem bestItem = null; //最合适位置的item
            // Keeps the first item with the smallest distance, which is always an item at the
            // extreme y itself.
            foreach (var realDroneItem in realDroneItemList)
            {
                var posY = realDroneItem.RealPos.y;
                var disVal = Math.Abs(posY - needPosY);
                if (disVal < value)
                {
                    value = disVal;
                    bestItem = realDroneItem;
                }
            }

            //获取和bestItem一排的无人机列表
            return GetSortedItemList(bestItem, realDroneItemList)[0];
        }

        /// <summary>
        /// 对一排的无人机进行排序
        /// </summary>
        private void AutoSortOneRow(RealDroneItem headItem, int row, ref int col, ref int identity,
            ref List<RealDroneItem> realDroneItemList)
        {
            // The head gets its numbers and is removed before its neighbours are gathered, so it
            // isn't counted twice.
            headItem.SetGridValue(row, col++);
            headItem.SetIdentity(identity++);
            realDroneItemList.Remove(headItem);

            // Every other drone within the distance step of the head's y joins this row in x
            // order.
            var sortedItemList = GetSortedItemList(headItem, realDroneItemList);
            foreach (var item in sortedItemList)
            {
                item.SetGridValue(row, col++);
                item.SetIdentity(identity++);
                realDroneItemList.Remove(item);
            }
        }

        /// <summary>
        /// 获取一排无人机的全部item按一定顺序排序后的列表
        /// </summary>
        private List<RealDroneItem> GetSortedItemList(RealDroneItem headItem, List<RealDroneItem> realDroneItemList)
        {
            // Row membership is inclusive: with a step of 50 and head y = 300, drones with y from
            // 250 to 350 qualify.
            int deltaDistance = _procedureController.CurDisDelta.Value;
            int headY = headItem.RealPos.y;
            var list = realDroneItemList
                .Where(realDroneItem => Check(realDroneItem)).ToList();
            //根据X跟排序类型进行排序
            var autoSortType = _procedureController.AutoSortType;
            // Left corners order by ascending x, right corners by descending x; equal x compares
            // as 0 and List.Sort is not stable, so their order is not fixed.
            list.Sort((item1, item2) =>
            {
                Vector3Int item1RealPos = item1.RealPos;
                Vector3Int item2RealPos = item2.RealPos;
                if (item1RealPos.x == item2RealPos.x)
                {
                    return 0;
                }

                switch (autoSortType)
                {
                    case AutoSortType.LeftTop:
                    case AutoSortType.LeftBot:
                        if (item1RealPos.x > item2RealPos.x)
                        {
                            return 1;
                        }

                        if (item1RealPos.x < item2RealPos.x)
                        {
                            return -1;
                        }

                        break;
                    case AutoSortType.rightTop:
                    case AutoSortType.rightBot:
                        if (item1RealPos.x > item2RealPos.x)
                        {
                            return -1;
                        }

                        if (item1RealPos.x < item2RealPos.x)
                        {
                            return 1;
                        }

                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                return 0;
            });

            return list;

            bool Check(RealDroneItem item)
            {
                var realPosY = item.RealPos.y;
                return realPosY >= headY - deltaDistance && realPosY <= headY + deltaDistance;
            }
        }

        /// <summary>
        /// Sort button algorithm: order live drones by y from the chosen corner's side, then fill
        /// rows with the planned row sizes and number each row along x.
        /// </summary>
        private void AutoSortIDs02()
        {
            var autoSortType = _procedureController.AutoSortType;
            List<RealDroneItem> realDroneItemList = _realDroneItemDic.Values.ToList();
            // Bottom corners start at the lowest y, top corners at the highest.
            realDroneItemList.Sort((item1, item2) =>
            {
                Vector3Int item1RealPos = item1.RealPos;
                Vector3Int item2RealPos = item2.RealPos;
                switch (autoSortType)
                {
                    case AutoSortType.LeftBot:
                    case AutoSortType.rightBot:
                        return item1RealPos.y.CompareTo(item2RealPos.y);
                    case AutoSortType.LeftTop:
                    case AutoSortType.rightTop:
                        return item2RealPos.y.CompareTo(item1RealPos.y);
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            });

            int identity = 1;
            // Row sizes come from the planned points, in order from the same side as the y
            // ordering.
            var rowCounts = GetOriginalRowCounts();
            for (var row = 0; row < rowCounts.Length; row++)
            {
                var rowCount = rowCounts[row];
                List<RealDroneItem> itemList = new List<RealDroneItem>();
                // Takes the first rowCount drones of what is left; assigned drones are removed
                // below, so index 0 always starts the next row.
                for (var i = 0; i < rowCount; i++)
                {
                    // With fewer live drones than planned points, the last rows come up short and
                    // then empty.
                    if (realDroneItemList.Count <= i)
                    {
                        break;
                    }

                    var item = realDroneItemList[i];
                    itemList.Add(item);
                }

                // Within a row, left corners number from low x, right corners from high x.
                itemList.Sort((item1, item2) =>
                {
                    Vector3Int item1RealPos = item1.RealPos;
                    Vector3Int item2RealPos = item2.RealPos;
                    switch (autoSortType)
                    {
                        case AutoSortType.LeftTop:
                        case AutoSortType.LeftBot:
                            return item1RealPos.x.CompareTo(item2RealPos.x);
                        case AutoSortType.rightTop:
                        case AutoSortType.rightBot:
                            return item2RealPos.x.CompareTo(item1RealPos.x);
                        default:
                            throw new ArgumentOutOfRangeException();
                    }
                });

                int col = 1;
                foreach (var item in itemList)
                {
                    // Example: rows of 3 and 2 with 6 drones give row 1 numbers 1..3, row 2
                    // numbers 4..5, and the extra drone number 6 with grid -1.
                    item.SetGridValue(row + 1, col++);
                    item.SetIdentity(identity++);
                    realDroneItemList.Remove(item);
                }
            }

            //将之前不符合的无人机加到最后然后重新赋值标签号
            foreach (var item in realDroneItemList)
            {
                // Drones beyond the planned total are numbered after everything else with no row
                // or column.
                item.SetGridValue(-1, -1);
                item.SetIdentity(identity++);
            }

            var tipMsg = GameEntry.LocalizationComponent.GetString(MessageType.AutoSortSuccessful);
            TipShowForm.Instance.AddTipMessage(tipMsg);
            // Enables Apply (and the close-time prompt) for the new numbering.
            _applyBtn.interactable = true;
        }

        /// <summary>
        /// Groups a copy of the planned points into rows by z and returns the row sizes, starting
        /// from the bottom or top side per the sort corner.
        /// </summary>
        private int[] GetOriginalRowCounts()
        {
            var rowCounts = new List<int>();
            var originalItems = _originalItems.ToList();
            var autoSortType = _procedureController.AutoSortType;

            // Finds the remaining point with the lowest z (bottom corners) or highest z (top
            // corners); ties keep the first found; null once all are grouped.
            OriginalItem GetHeadOriginalItem()
            {
                OriginalItem headItem = null;
                foreach (var item in originalItems)
                {
                    if (headItem == null)
                    {
                        headItem = item;
                    }
                    else
                    {
                        if (autoSortType is AutoSortType.LeftBot or AutoSortType.rightBot)
                        {
                            if (headItem.OriginalPos.z > item.OriginalPos.z)
                            {
                                headItem = item;
                            }
                        }
                        else if (autoSortType is AutoSortType.LeftTop or AutoSortType.rightTop)
                        {
                            if (headItem.OriginalPos.z < item.OriginalPos.z)
                            {
                                headItem = item;
                            }
                        }
                    }
                }

                return headItem;
            }

            // Removes the head and every remaining point within 0.05 of its z, counting them; the
            // tolerance is measured from the head, not chained.
            int GetRowCount(OriginalItem head)
            {
                originalItems.Remove(head);
                var headZ = head.OriginalPos.z;
                var count = 1;
                for (var i = originalItems.Count - 1; i >= 0; i--)
                {
                    // Example for a bottom corner: z of 0, 0.02, 1, 1.03, 1.5 gives rows 2, 2, 1.
                    if (Mathf.Abs(originalItems[i].OriginalPos.z - headZ) <= 0.05f)
                    {
                        count++;
                        originalItems.RemoveAt(i);
                    }
                }

                return count;
            }

            OriginalItem headItem = GetHeadOriginalItem();
            while (headItem != null)
            {
                rowCounts.Add(GetRowCount(headItem));
                headItem = GetHeadOriginalItem();
            }

            return rowCounts.ToArray();
        }

        /// <summary>
        /// 关闭表单并停止灯光流动
        /// </summary>
        private void CloseForm()
        {
            // Also stops any running light sequence so it doesn't keep running after the window is
            // gone.
            _uiComponent.CloseUIFormSafely(UIFormID.AutoSortForm);
            _procedureController.TryStopLightRGBInOrderTimer();
        }

        #endregion

        /// <summary>
        /// Marker for one planned point, carrying its number and position (x and z used on the
        /// grid).
        /// </summary>
        public class OriginalItem : MonoBehaviour
        {
            private Image _bgImage;
            private Text _tagTxt;

            private int _identity;
            private Vector3 _originalPos;

            public int Identity => _identity;
            public Vector3 OriginalPos => _originalPos;

            public void OnInit(int identity, Vector3 originalPos)
            {
                // Pooled markers are reused, so child lookup and colours are done only on the
                // first init.
                if (_tagTxt == null)
                {
                    transform.RecursionSetValue(this);
                    _bgImage = GetComponent<Image>();
                    _bgImage.color = ORIGINAL_BG_COLOR;
                    _tagTxt.color = ORIGINAL_TXT_COLOR;
                }

                _tagTxt.text = identity.ToString();
                _identity = identity;
                _originalPos = originalPos;
            }
        }

        /// <summary>
        /// Marker for one live drone, holding its drone ID, current number, last position and sort
        /// row/column.
        /// </summary>
        public class RealDroneItem : MonoBehaviour
        {
            private Image _bgImage;
            private Text _tagTxt;

            private int _identity;
            private int _droneID;
            private Vector3Int _realPos;
            private bool _isBase;

            private int _row;
            private int _col;

            public int Identity => _identity;
            public int DroneID => _droneID;

            public Vector3Int RealPos
            {
                get => _realPos;
                set => _realPos = value;
            }

            public bool IsBase => _isBase;

            /// <summary>
            /// Binding and colours happen once per instance; OnInit reuses them when the pool hands
            /// the item out again.
            /// </summary>
            private void Awake()
            {
                transform.RecursionSetValue(this);
                _bgImage = GetComponent<Image>();
                _bgImage.color = DRONE_BG_COLOR;
                _tagTxt.color = DRONE_TXT_COLOR;
            }

            /// <summary>
            /// Resets a reused marker: normal colours and no grid slot until the next sort.
            /// </summary>
            public void OnInit(int identity, int droneID)
            {
                _tagTxt.text = identity.ToString();
                _identity = identity;
                _droneID = droneID;
                SetAsNormal();
                SetGridValue(-1, -1);
            }

            /// <summary>
            /// Switches the marker to the base colours and flags it.
            /// </summary>
            public void SetAsBase()
            {
                _bgImage.color = BASE_BG_COLOR;
                _tagTxt.color = BASE_TXT_COLOR;
                _isBase = true;
            }

            public void SetAsNormal()
            {
                _bgImage.color = DRONE_BG_COLOR;
                _tagTxt.color = DRONE_TXT_COLOR;
                _isBase = false;
            }

            /// <summary>
            /// Row and column from sorting; -1 means the drone was not placed in any planned row.
            /// </summary>
            public void SetGridValue(int row, int col)
            {
                _row = row;
                _col = col;
            }

            /// <summary>
            /// Updates the displayed tag along with the stored number, so the marker shows the new
            /// numbering at once.
            /// </summary>
            public void SetIdentity(int identity)
            {
                _tagTxt.text = identity.ToString();
                _identity = identity;
            }
        }
    }
}
