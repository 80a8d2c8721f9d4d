/*
 * Runs a calibration screen with a live map. A button asks the current procedure controller to run
 * one-key calibration, and OnOneKeyCalCompleted later reports the outcome. OnUpdateOneKeyCal fills
 * in station coordinates and pairwise distances, and OnUpdateTag places live tag markers.
 * Positions arrive as integers in thousandths of a metre, and one grid cell stands for one metre.
 * Zooming rebuilds the line grid through UpdateGrid(int, Vector3), while drag-panning only moves
 * it through UpdateGrid(Vector3). Both paths end by recomputing the origin and then repositioning
 * the axes, station markers, labels and tags from the stored positions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace SolraDor
{
    public class OneKeyCalForm : FormBase
    {
        /// <summary>
        /// Reused by ToStr for every coordinate string and cleared at the start of each call.
        /// </summary>
        private readonly System.Text.StringBuilder _stringBuilder = new System.Text.StringBuilder();

        private Button _closeBtn;
        private Text _a0Txt;
        private Text _a1Txt;
        private Text _a2Txt;
        private Text _a3Txt;
        private Text _a0_A1Txt;
        private Text _a1_A2Txt;
        private Text _a2_A3Txt;
        private Text _a3_A0Txt;
        private Button _oneKeyBtn;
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
        private Transform _tagParent;
        private RectTransform _tagPrefab;
        /// <summary>
        /// Tag markers keyed by tag id, each paired with the tag's last raw position so a pan or
        /// zoom can re-project the marker without new data.
        /// </summary>
        private readonly Dictionary<int, (RectTransform rectTransform, Vector3Int pos)> _tagDic = new Dictionary<int, (RectTransform rectTransform, Vector3Int pos)>();
        private Button _clearBtn;
        private RectTransform _xLabelPrefab;
        private RectTransform _yLabelPrefab;
        /// <summary>
        /// Label pools that only grow; ShowLabels hides every label, then re-activates as many as
        /// the current step needs.
        /// </summary>
        private readonly List<RectTransform> _xLabels = new List<RectTransform>();
        private readonly List<RectTransform> _yLabels = new List<RectTransform>();

        /// <summary>
        /// Zoom ratio in percent. The slider value times SLIDER_UNIT gives it, so slider values 5
        /// to 50 map to 50 to 500, and the initial slider value of 10 maps to 100.
        /// </summary>
        private const int MIN_GRID_RATIO = 50;
        private const int MAX_GRID_RATIO = 500;
        private const int DEF_GRID_RATIO = 100;
        /// <summary>
        /// DEF_VALUE / DEF_UNIT gives 82 cells per axis, so the grid has 83 lines in each
        /// direction.
        /// </summary>
        private const int DEF_VALUE = 8200;
        private const int DEF_UNIT = 100;
        private const int SLIDER_UNIT = 10;
        private const int INVALID_VALUE = -8388000;
        /// <summary>
        /// The 0 m point sits this many cells in from the grid's (0, 0) corner, which leaves room
        /// for coordinates down to -2 m on each axis.
        /// </summary>
        private const int X_NEGATIVE = 2;
        private const int Y_NEGATIVE = 2;
        /// <summary>
        /// Pixels of pan per unit of mouse-axis movement while dragging.
        /// </summary>
        private const float HORIZONTAL_SPEED = 25;
        private const float VERTICAL_SPEED = 50;

        private float _gridMaskWidth;
        private float _gridMaskHeight;
        private float _gridWidth;
        private float _gridHeight;
        private Vectrosity.VectorLine _gridLine;

        private bool _isHoverGridMask;
        /// <summary>
        /// Pixel length of one grid cell (one metre) at the current zoom. UpdateGrid(int, Vector3)
        /// sets it, and every projection reads it.
        /// </summary>
        private float _oneGridLen;

        /// <summary>
        /// Local position of the 0 m point, recomputed on every pan and zoom.
        /// </summary>
        private Vector3 _originPos;
        /// <summary>
        /// Last station positions received, kept so that pans and zooms can redraw the station
        /// markers.
        /// </summary>
        private Vector3Int _ag0Pos;
        private Vector3Int _ag1Pos;
        private Vector3Int _ag2Pos;
        private Vector3Int _ag3Pos;

        private ProcedureController _procedureController;

        /// <summary>
        /// Handles input each frame, but only while the pointer is over the grid mask. Dragging
        /// with the left button pans; otherwise the scroll wheel zooms in or out by one step.
        /// </summary>
        private void Update()
        {
            if (_isHoverGridMask == false)
            {
                return;
            }
            if (Input.GetMouseButton(0))
            {
                // The two mouse deltas are scaled separately, so a vertical move pans twice as far
                // as the same horizontal move.
                var offsetX = HORIZONTAL_SPEED * Input.GetAxis("Mouse X");
                var offsetY = VERTICAL_SPEED * Input.GetAxis("Mouse Y");
                var anchoredPos = _gridLine.rectTransform.anchoredPosition;
                var isSet = false;
                var newAnchoredPos = anchoredPos;

                if (offsetX > 0)
                {
                    newAnchoredPos.x += offsetX;
                    isSet = true;
                }
                else if (offsetX < 0)
                {
                    newAnchoredPos.x += offsetX;
                    isSet = true;
                }
                
                if (offsetY > 0)
                {
                    newAnchoredPos.y += offsetY;
                    isSet = true;
                }
                else if (offsetY < 0)
                {
                    newAnchoredPos.y += offsetY;
                    isSet = true;
                }

                // Only a non-zero delta on some axis triggers a redraw, so holding the button
                // still does no work.
                if (isSet)
                {
                    UpdateGrid(newAnchoredPos);
                }
            }
            else
            {
                // The wheel is read only when not dragging, so a drag never zooms at the same
                // time.
                var axis = Input.GetAxis("Mouse ScrollWheel");
                if (axis < 0)
                {
                    InternalReduceRatio();
                }
                else if (axis > 0)
                {
                    InternalAddRatio();
                }
            }
        }

        protected override float showFadeTime => 0.2f;


        protected override float hideFadeTime => 0.2f;

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            // The cast requires the active procedure to be a ProcedureController. It is used for
            // the communication-state check and to start calibration.
            _procedureController = (ProcedureController)GameEntry.ProcedureComponent.CurrentProcedure;
            OnEndEnter();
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
            _oneKeyBtn.onClick.AddListener(OnClickOneKeyBtnHandler);
            _ratioSlider.onValueChanged.AddListener(OnValueChangedRatioSliderHandler);
            _reduceRatioBtn.onClick.AddListener(OnClickReduceRatioBtnHandler);
            _addRatioBtn.onClick.AddListener(OnClickAddRatioBtnHandler);
            _gridMask.AddEventTriggerHandler(EventTriggerType.PointerEnter, OnPointerEnterGridMaskHandler);
            _gridMask.AddEventTriggerHandler(EventTriggerType.PointerExit, OnPointerExitGridMaskHandler);
            _clearBtn.onClick.AddListener(OnClickClearBtnHandler);
        }


        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);
            _closeBtn.onClick.RemoveAllListeners();
            _oneKeyBtn.onClick.RemoveAllListeners();
            _ratioSlider.onValueChanged.RemoveAllListeners();
            _reduceRatioBtn.onClick.RemoveAllListeners();
            _addRatioBtn.onClick.RemoveAllListeners();
            _clearBtn.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Re-enables the button and closes the loading overlay before choosing a message, so the
        /// UI is reset on every outcome. Success shows a passing tip rather than a dialog. A status
        /// not listed throws, but only after that reset.
        /// </summary>
        public void OnOneKeyCalCompleted(OnKeyCalStatus onKeyCalStatus)
        {
            _oneKeyBtn.interactable = true;
            var uiComponent = GameEntry.UIComponent;
            uiComponent.EndLoading();
            switch (onKeyCalStatus)
            {
             
                case OnKeyCalStatus.InCorrectCommunType:
                    uiComponent.ShowConfirmDialog(MessageType.UnableOneKeyCal02);
                    break;
                case OnKeyCalStatus.NoneAck:
                    uiComponent.ShowConfirmDialog(MessageType.OneKeyCalFail01);
                    break;
                case OnKeyCalStatus.TimeOut:
                    uiComponent.ShowConfirmDialog(MessageType.OneKeyCalFail02);
                    break;
                case OnKeyCalStatus.NumericAnomalies:
                    uiComponent.ShowConfirmDialog(MessageType.NumericAnomalies);
                    break;
                case OnKeyCalStatus.Successful:
                    var msg = GameEntry.LocalizationComponent.GetString(MessageType.OneKeySuccessful);
                    TipShowForm.Instance.AddTipMessage(msg);
                    break;
                case OnKeyCalStatus.Unopened:
                    uiComponent.ShowConfirmDialog(MessageType.UsbUnopened);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(onKeyCalStatus), onKeyCalStatus, null);
            }


        }

        /// <summary>
        /// 更新一键校准的UI
        /// </summary>
        public void OnUpdateOneKeyCal(int usbAgentIndex, Vector3Int ag0Pos, Vector3Int ag1Pos, Vector3Int ag2Pos, Vector3Int ag3Pos)
        {
            // Each label holds two readings separated by "; ". usbAgentIndex 0 writes the part
            // before it, 1 writes the part after it, and any other index leaves the text
            // unchanged. Example: text "1, 2, 0; 3, 4, 0" with index 1 and new value "5, 6, 0"
            // becomes "1, 2, 0; 5, 6, 0". On an empty label, index 0 yields just the new value and
            // index 1 yields "; " followed by it.
            var split = new[] { "; " };
            // Stored for every index, so later pans and zooms draw the markers from whichever call
            // came last, even though only index 0 moves them here.
            _ag0Pos = ag0Pos;
            _ag1Pos = ag1Pos;
            _ag2Pos = ag2Pos;
            _ag3Pos = ag3Pos;

            //基站坐标
            var result1 = _a0Txt.text.Split(split, StringSplitOptions.None);
            var result2 = ToStr(ag0Pos);
            _a0Txt.text = usbAgentIndex switch
            {
                0 => result1.Length >= 2 ? result2 + split[0] + result1[1] : result2,
                1 => result1.Length >= 1 ? result1[0] + split[0] + result2 : result2,
                _ => _a0Txt.text
            };

            result1 = _a1Txt.text.Split(split, StringSplitOptions.None);
            result2 = ToStr(ag1Pos);
            _a1Txt.text = usbAgentIndex switch
            {
                0 => result1.Length >= 2 ? result2 + split[0] + result1[1] : result2,
                1 => result1.Length >= 1 ? result1[0] + split[0] + result2 : result2,
                _ => _a1Txt.text
            };

            result1 = _a2Txt.text.Split(split, StringSplitOptions.None);
            result2 = ToStr(ag2Pos);
            _a2Txt.text = usbAgentIndex switch
            {
                0 => result1.Length >= 2 ? result2 + split[0] + result1[1] : result2,
                1 => result1.Length >= 1 ? result1[0] + split[0] + result2 : result2,
                _ => _a2Txt.text
            };

            result1 = _a3Txt.text.Split(split, StringSplitOptions.None);
            result2 = ToStr(ag3Pos);
            _a3Txt.text = usbAgentIndex switch
            {
                0 => result1.Length >= 2 ? result2 + split[0] + result1[1] : result2,
                1 => result1.Length >= 1 ? result1[0] + split[0] + result2 : result2,
                _ => _a3Txt.text
            };

            //距离校准误差
            result1 = _a0_A1Txt.text.Split(split, StringSplitOptions.None);
            result2 = ToDisStr(ag0Pos, ag1Pos);
            _a0_A1Txt.text = usbAgentIndex switch
            {
                0 => result1.Length >= 2 ? result2 + split[0] + result1[1] : result2,
                1 => result1.Length >= 1 ? result1[0] + split[0] + result2 : result2,
                _ => _a0_A1Txt.text
            };

            result1 = _a1_A2Txt.text.Split(split, StringSplitOptions.None);
            result2 = ToDisStr(ag1Pos, ag2Pos);
            _a1_A2Txt.text = usbAgentIndex switch
            {
                0 => result1.Length >= 2 ? result2 + split[0] + result1[1] : result2,
                1 => result1.Length >= 1 ? result1[0] + split[0] + result2 : result2,
                _ => _a1_A2Txt.text
            };

            result1 = _a2_A3Txt.text.Split(split, StringSplitOptions.None);
            result2 = ToDisStr(ag2Pos, ag3Pos);
            _a2_A3Txt.text = usbAgentIndex switch
            {
                0 => result1.Length >= 2 ? result2 + split[0] + result1[1] : result2,
                1 => result1.Length >= 1 ? result1[0] + split[0] + result2 : result2,
                _ => _a2_A3Txt.text
            };

            result1 = _a3_A0Txt.text.Split(split, StringSplitOptions.None);
            result2 = ToDisStr(ag3Pos, ag0Pos);
            _a3_A0Txt.text = usbAgentIndex switch
            {
                0 => result1.Length >= 2 ? result2 + split[0] + result1[1] : result2,
                1 => result1.Length >= 1 ? result1[0] + split[0] + result2 : result2,
                _ => _a3_A0Txt.text
            };

            if (usbAgentIndex == 0)
            {
                UpdateBaseStation(ag0Pos, ag1Pos, ag2Pos, ag3Pos);
            }
        }

        /// <summary>
        /// Moves a tag's marker to its new position, or creates the marker the first time its id is
        /// seen, giving it a random opaque colour and the id as its caption. The raw position is
        /// stored alongside so later redraws can re-project it.
        /// </summary>
        public void OnUpdateTag(Block block)
        {
            var tagId = block.id;
            var tagPos = block.pos;
            if (_tagDic.TryGetValue(tagId, out var value))
            {
                value.rectTransform.localPosition = GetUIPosition(tagPos);
                _tagDic[tagId] = (value.rectTransform, tagPos);
            }
            else
            {
                var tagGo = Object.Instantiate(_tagPrefab.gameObject, _tagParent);
                var rectTransform = tagGo.GetComponent<RectTransform>();
                rectTransform.localPosition = GetUIPosition(tagPos);
                // Random.Range with int arguments excludes the upper bound, so each colour channel
                // is 0 to 254.
                tagGo.GetComponent<Image>().color = new Color32((byte)UnityEngine.Random.Range(0, 255), (byte)UnityEngine.Random.Range(0, 255),
                    (byte)UnityEngine.Random.Range(0, 255), 255);
                tagGo.GetComponentInChildren<Text>().text = tagId.ToString();
                _tagDic[tagId] = (rectTransform, tagPos);
            }
        }

        /// <summary>
        /// 关闭按钮事件处理
        /// </summary>
        private void OnClickCloseBtnHandler()
        {
            UIExtension.CloseUIFormSafely(GameEntry.UIComponent, UIFormID.OneKeyCalForm);
        }

        /// <summary>
        /// 一键校准按钮事件处理
        /// </summary>
        private void OnClickOneKeyBtnHandler()
        {
            // When communication is off, no request is sent and the button stays enabled.
            if (_procedureController.CommState == CommState.Idle)
            {
                GameEntry.UIComponent.ShowConfirmDialog(MessageType.UnableOneKeyCal01);
                return;
            }

            // The button stays disabled and the loading overlay stays up until
            // OnOneKeyCalCompleted runs.
            _oneKeyBtn.interactable = false;
            var msg = GameEntry.LocalizationComponent.GetString(MessageType.IsOneKeyCalling);
            GameEntry.UIComponent.ShowLoading(msg);
            _procedureController.OneKeyCal();
        }

        /// <summary>
        /// Fires whenever the slider value changes, including when InternalReduceRatio or
        /// InternalAddRatio set it. The current pan offset is passed on, and UpdateGrid clamps it
        /// to the new grid size.
        /// </summary>
        private void OnValueChangedRatioSliderHandler(float value)
        {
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

        /// <summary>
        /// Destroys every tag marker immediately and empties the dictionary, so the next
        /// OnUpdateTag for any id creates a fresh marker with a new colour.
        /// </summary>
        private void OnClickClearBtnHandler()
        {
            foreach (var item in _tagDic.Values)
            {
                Object.DestroyImmediate(item.rectTransform.gameObject);
            }
            _tagDic.Clear();
        }

        /// <summary>
        /// Runs on every open. The grid, slider range and initial zoom are set up only the first
        /// time, so later opens keep the previous zoom and pan.
        /// </summary>
        private void OnEndEnter()
        {
            _oneKeyBtn.interactable = true;
            _isHoverGridMask = false;

            if (_gridLine == null)
            {
                // The mask size is read once and reused as the viewport size for all clamping and
                // cell-size calculations.
                var sizeDelta = _gridMask.GetComponent<RectTransform>().sizeDelta;
                _gridMaskWidth = sizeDelta.x;
                _gridMaskHeight = sizeDelta.y;
                _gridLine = new Vectrosity.VectorLine("Grid", new List<Vector2>(), 2)
                {
                    alignOddWidthToPixels = true,
                    color = new Color32(199, 200, 199, 255)
                };
                _gridLine.SetMask(_gridMask.gameObject);
                _gridLine.rectTransform.localScale = Vector3.one;
                _gridMask.RectTransform().SetLocalPositionZ(10);

                // Slider range 5 to 50 times SLIDER_UNIT gives the 50 to 500 ratio range.
                // SetValueWithoutNotify skips the change handler, so UpdateGrid runs only once
                // below, with the default ratio and zero pan.
                _ratioSlider.minValue = 5;
                _ratioSlider.maxValue = VERTICAL_SPEED;
                _ratioSlider.SetValueWithoutNotify(10);

                _ratioTxt.text = DEF_GRID_RATIO.ToString();

                UpdateGrid(DEF_GRID_RATIO, default);
            }
        }

        /// <summary>
        /// Steps the zoom down by 10 ratio points through the slider, whose change handler redraws
        /// the grid. Example: slider 10 gives ratio 100, stepped to 90, so the slider is set to 9.
        /// At ratio 50 it returns unchanged. The integer division drops any fraction: slider 9.5
        /// gives 95, then 85, then 8.
        /// </summary>
        private void InternalReduceRatio()
        {
            var ratio = Mathf.RoundToInt(_ratioSlider.value * SLIDER_UNIT);
            if (ratio == MIN_GRID_RATIO)
            {
                return;
            }

            ratio -= SLIDER_UNIT;
            ratio = Mathf.Clamp(ratio, MIN_GRID_RATIO, ratio);
            ratio /= SLIDER_UNIT;
            _ratioSlider.value = ratio;
        }

        /// <summary>
        /// Mirrors InternalReduceRatio upward, stopping at ratio 500; the clamp caps the value at
        /// MAX_GRID_RATIO.
        /// </summary>
        private void InternalAddRatio()
        {
            var ratio = Mathf.RoundToInt(_ratioSlider.value * SLIDER_UNIT);
            if (ratio == MAX_GRID_RATIO)
            {
                return;
            }

            ratio += SLIDER_UNIT;
            ratio = Mathf.Clamp(ratio, ratio, MAX_GRID_RATIO);
            ratio /= SLIDER_UNIT;
            _ratioSlider.value = ratio;
        }

        /// <summary>
        /// 更新网格
        /// </summary>
        /// <param name="ratio"></param>
        /// <param name="anchoredPos"></param>
        private void UpdateGrid(int ratio, Vector3 anchoredPos)
        {
            // There are 83 vertical and 83 horizontal lines with two end points each, so (82 + 1)
            // * 4 = 332 points.
            _gridLine.Resize((DEF_VALUE / DEF_UNIT + 1) * 4);
            var scale = ratio * 0.01f;
            // Sizes each cell so the whole grid is twice the mask width at ratio 100. Example: a
            // mask 820 px wide at ratio 100 gives 820 * 2 * 1 / 82 = 20 px per cell and a 1640 px
            // grid. At ratio 50 the grid is exactly the mask width.
            var oneGridLen = _gridMaskWidth * X_NEGATIVE * scale / (DEF_VALUE / DEF_UNIT);
            float gridWidth;
            float gridHeight;
            {
                // The grid is square (82 cells on each side), so its height follows the mask
                // width, not the mask height.
                var width = oneGridLen * (DEF_VALUE / DEF_UNIT);
                var height = oneGridLen * (DEF_VALUE / DEF_UNIT);
                gridWidth = width;
                gridHeight = height;
            }

            var count = 0;
            // Writes point pairs at i * oneGridLen, filling points 0 to 331 in order: this loop
            // the vertical lines, the next loop the horizontal ones.
            for (var i = 0; i <= DEF_VALUE / DEF_UNIT; i++)
            {
                var x = i * oneGridLen;
                _gridLine.points2[count++] = new Vector2(x, 0);
                _gridLine.points2[count++] = new Vector2(x, gridHeight);
            }

            for (var i = 0; i <= DEF_VALUE / DEF_UNIT; i++)
            {
                var y = i * oneGridLen;
                _gridLine.points2[count++] = new Vector2(0, y);
                _gridLine.points2[count++] = new Vector2(gridWidth, y);
            }

            _gridLine.Draw();

            {
                var width = oneGridLen;
                var height = gridWidth;
                var height2 = gridHeight;
                // Saved after drawing so that the pan clamp, origin and projections below use the
                // new zoom.
                _oneGridLen = width;
                _gridWidth = height;
                _gridHeight = height2;
            }

            UpdateGrid(anchoredPos);
        }

        /// <summary>
        /// 根据网格新的位置更新网格
        /// </summary>
        /// <param name="anchoredPos"></param>
        private void UpdateGrid(Vector3 anchoredPos)
        {
            //保证网格锚点在注册区域内
            if (anchoredPos.x > 0)
            {
                // Keeps anchoredPosition.x between maskWidth - gridWidth and 0. Example: with an
                // 820 px mask and a 1640 px grid, x stays within -820 to 0. At ratio 50 both
                // bounds are 0, so horizontal panning stops. The same clamp follows for y,
                // comparing the mask height with the grid height.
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

            _gridLine.rectTransform.anchoredPosition = anchoredPos;

            // Must run before the calls below, because axes, stations, labels and tags are all
            // projected from _originPos.
            _originPos = _gridLine.rectTransform.localPosition + new Vector3(_oneGridLen * X_NEGATIVE, _oneGridLen * Y_NEGATIVE, 0);

            UpdateAxis();

            UpdateBaseStation(_ag0Pos, _ag1Pos, _ag2Pos, _ag3Pos);

            UpdateLabels();

            foreach (var item in _tagDic.Values)
            {
                item.rectTransform.localPosition = GetUIPosition(item.pos);
            }
        }

        private void UpdateAxis()
        {
            var axisPos = GetAxisPosition(_originPos);
            _xAxisArrow.SetLocalPositionY(axisPos.y);
            _yAxisArrow.SetLocalPositionX(axisPos.x);
        }

        /// <summary>
        /// 更新基站
        /// </summary>
        /// <param name="ag0Pos"></param>
        /// <param name="ag1Pos"></param>
        /// <param name="ag2Pos"></param>
        /// <param name="ag3Pos"></param>
        private void UpdateBaseStation(Vector3Int ag0Pos, Vector3Int ag1Pos, Vector3Int ag2Pos, Vector3Int ag3Pos)
        {
            // _oneGridLen pixels stand for one metre, which is 1000 input units, so multiplying by
            // 0.1 / 100 gives pixels per unit. Example: with 20 px cells, a station at (3000,
            // 1500) sits 60 px right of and 30 px above the origin.
            var oneGridLen = 0.1f * _oneGridLen / 100;
            var pos = _originPos;
            var posX = ag0Pos.x * oneGridLen + pos.x;
            var posY = ag0Pos.y * oneGridLen + pos.y;
            _baseStationA0.localPosition = new Vector3(posX, posY, 0);

            posX = ag1Pos.x * oneGridLen + pos.x;
            posY = ag1Pos.y * oneGridLen + pos.y;
            _baseStationA1.localPosition = new Vector3(posX, posY, 0);

            posX = ag2Pos.x * oneGridLen + pos.x;
            posY = ag2Pos.y * oneGridLen + pos.y;
            _baseStationA2.localPosition = new Vector3(posX, posY, 0);

            posX = ag3Pos.x * oneGridLen + pos.x;
            posY = ag3Pos.y * oneGridLen + pos.y;
            _baseStationA3.localPosition = new Vector3(posX, posY, 0);
        }

        /// <summary>
        /// Uses the same mapping as UpdateBaseStation; the z coordinate is dropped.
        /// </summary>
        private Vector3 GetUIPosition(Vector3Int pos)
        {
            var oneGridLen = 0.1f * _oneGridLen / 100;
            var uiPos = _originPos;
            var posX = pos.x * oneGridLen + uiPos.x;
            var posY = pos.y * oneGridLen + uiPos.y;
            return new Vector3(posX, posY, 0);
        }

        /// <summary>
        /// Picks the smallest label step (1, 5, 10 or 15 m) whose on-screen spacing exceeds 30 px.
        /// Example: with 20 px cells, a 1 m step gives 20 px and fails, while a 5 m step gives 100
        /// px and passes.
        /// </summary>
        private void UpdateLabels()
        {
            if (_oneGridLen > 30)
            {
                ShowLabels(1);
            }
            else if (_oneGridLen * 5 > 30)
            {
                ShowLabels(5);
            }
            else if (_oneGridLen * 10 > 30)
            {
                ShowLabels(10);
            }
            else
            {
                ShowLabels(15);
            }
        }

        /// <summary>
        /// Fills up to 330 / unit label slots per axis, growing the pools when needed. Slot i shows
        /// (i - 2) * unit metres, and slots below -2 m stay hidden. With unit 5, slots 0 and 1 (-10
        /// and -5) are skipped, so labels run 0, 5 … 315 m. With unit 1 they run -2 to 327 m.
        /// </summary>
        private void ShowLabels(int unit)
        {
            _xLabels.ForEach(label => label.SetActive(false));
            var xCount = 330;
            var xCount2 = xCount / unit;
            if (xCount2 > _xLabels.Count)
            {
                // Only the shortfall is instantiated, as siblings of the prefab, so the pools
                // never shrink.
                xCount2 = xCount2 - _xLabels.Count;
                for (var i = 0; i < xCount2; i++)
                {
                    var newLabel = Object.Instantiate(_xLabelPrefab, _xLabelPrefab.parent);
                    _xLabels.Add(newLabel);
                }
            }

            for (var i = 0; i < xCount / unit; i++)
            {
                var labelValue = (i - X_NEGATIVE) * unit;
                if (labelValue < -X_NEGATIVE)
                {
                    continue;
                }

                var labelRT = _xLabels[i];
                labelRT.SetActive(true);
                // The label sits at the origin plus labelValue cells, converted from the grid
                // mask's space into the label mask's space.
                var labelPosX = GetLabelPositionX(_originPos.x + labelValue * _oneGridLen);
                labelRT.SetLocalPositionX(labelPosX);
                labelRT.GetComponent<Text>().text = labelValue + "m";
            }

            _yLabels.ForEach(label => label.SetActive(false));
            var yCount = 330;
            var yCount2 = yCount / unit;
            if (yCount2 > _yLabels.Count)
            {
                yCount2 = yCount2 - _yLabels.Count;
                for (var i = 0; i < yCount2; i++)
                {
                    var newLabel = Object.Instantiate(_yLabelPrefab, _yLabelPrefab.parent);
                    _yLabels.Add(newLabel);
                }
            }

            for (var i = 0; i < yCount / unit; i++)
            {
                var labelValue = (i - Y_NEGATIVE) * unit;
                if (labelValue < -Y_NEGATIVE)
                {
                    continue;
                }

                var labelRT = _yLabels[i];
                labelRT.SetActive(true);
                var labelPosY = GetLabelPositionY(_originPos.y + labelValue * _oneGridLen);
                labelRT.SetLocalPositionY(labelPosY);
                labelRT.GetComponent<Text>().text = labelValue + "m";
            }
        }

        /// <summary>
        /// Converts a coordinate from _gridMask's local space into _labelMask's local space via
        /// world space, so labels under a different parent still line up with the grid.
        /// </summary>
        private float GetLabelPositionX(float posX)
        {
            var pos = new Vector3(posX, 0);
            var worldPos = _gridMask.TransformPoint(pos);
            pos = _labelMask.InverseTransformPoint(worldPos);
            return pos.x;
        }

        private float GetLabelPositionY(float posY)
        {
            var pos = new Vector3(0, posY);
            var worldPos = _gridMask.TransformPoint(pos);
            pos = _labelMask.InverseTransformPoint(worldPos);
            return pos.y;
        }

        /// <summary>
        /// Performs the same conversion into _axisMask space. UpdateAxis takes its y for the x-axis
        /// arrow and its x for the y-axis arrow, so both arrows pass through the origin.
        /// </summary>
        private Vector3 GetAxisPosition(Vector3 pos)
        {
            var worldPos = _gridMask.TransformPoint(pos);
            pos = _axisMask.InverseTransformPoint(worldPos);
            return pos;
        }

        /// <summary>
        /// Returns the distance between the two positions in metres, formatted with "F". Example:
        /// (0, 0, 0) and (3000, 4000, 0) give 5000 units, shown as 5.00m. If either position holds
        /// INVALID_VALUE on any axis, the result is "NaN".
        /// </summary>
        private string ToDisStr(Vector3Int pos0, Vector3Int pos1)
        {
            if (IsInvalid(pos0) || IsInvalid(pos1))
            {
                return "NaN";
            }

            return (Vector3Int.Distance(pos0, pos1) * 0.001f).ToString("F") + "m";
        }

        private bool IsInvalid(Vector3Int pos)
        {
            return pos.x == INVALID_VALUE || pos.y == INVALID_VALUE || pos.z == INVALID_VALUE;
        }

        /// <summary>
        /// Converts each axis to metres. Whole metres use default float formatting (2000 gives
        /// "2"); any other value uses three fixed decimals (1234 gives "1.234"). The axes are
        /// joined with ", ".
        /// </summary>
        private string ToStr(Vector3Int pos)
        {
            _stringBuilder.Clear();
            if (IsInt(pos.x))
            {
                _stringBuilder.Append(pos.x * 0.001f);
            }
            else
            {
                _stringBuilder.Append((pos.x * 0.001f).ToString("F3"));
            }

            _stringBuilder.Append(", ");

            if (IsInt(pos.y))
            {
                _stringBuilder.Append(pos.y * 0.001f);
            }
            else
            {
                _stringBuilder.Append((pos.y * 0.001f).ToString("F3"));
            }

            _stringBuilder.Append(", ");

            if (IsInt(pos.z))
            {
                _stringBuilder.Append(pos.z * 0.001f);
            }
            else
            {
                _stringBuilder.Append((pos.z * 0.001f).ToString("F3"));
            }

            return _stringBuilder.ToString();
        }

        /// <summary>
        /// True when value is a whole multiple of 1000. Integer division truncates toward zero, so
        /// negatives work too: -3000 is true, while -1500 becomes -1000 and is false.
        /// </summary>
        private bool IsInt(int value)
        {
            return value / 1000 * 1000 == value;
        }
    }
}
