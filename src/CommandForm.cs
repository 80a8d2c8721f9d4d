/*
 * Shows and edits the properties of one selected show command, with one panel per command type.
 * OnOpenForm takes the controllers from the ProcedureDesign, builds the Bezier-type dropdown and
 * the colour swatches once, and loads the last selected command. LoadCommandForm activates the
 * matching panel and fills its fields with the WithoutNotify setters, so loading never raises an
 * edit event. Every edit handler first puts the stored value back into its control, then, if the
 * typed text parses, sends the new value to ProcedureDesign under the shared _cmdID. Later changes
 * come back through the public SetCmdData, SetPosition and SetBezierPointPosition, and these touch
 * the view only when their command ID matches the loaded one.
 */
using System;
using System.Linq;
using SolraDor.Design;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Color = UnityEngine.Color;

namespace SolraDor
{
    /// <summary>
    /// Holds one panel root Transform per command type plus that panel's inputs. LoadCommandForm
    /// activates one panel and never deactivates the others, so the others must already be hidden.
    /// ClearView hides them, and it runs from ReloadCommandForm and OnRecycle.
    /// </summary>
    public class CommandForm : FormBase
    {
        /// <summary>
        /// Format for the time fields and the circle plane angle: always exactly one decimal place,
        /// so 3 shows as "3.0" and 2.5 as "2.5". The RGB gradient range text uses the F1 specifier,
        /// which gives the same one-decimal output.
        /// </summary>
        private const string TIME_FORMAT = "0.0";

        /// <summary>
        /// Every field ending in Cmd is a panel root that LoadCommandForm activates for its command
        /// type. The typed SetCmdData overloads and SetPosition test that panel's IsActive state to
        /// decide whether to write into its inputs.
        /// </summary>
        private Transform _calCmd;
        private InputField _calTimeInput;
        private Transform _takeOffCmd;
        private InputField _takeOffTimeInput;
        private InputField _heightInput;
        private Transform _landCmd;
        private InputField _landTimeInput;
        private Transform _move3DCmd;
        private InputField _move3DTimeInput;
        private InputField _move3DXInput;
        private InputField _move3DYInput;
        private InputField _move3DZInput;
        private Transform _aroundCmd;
        private InputField _aroundTimeInput;
        private InputField _aroundXInput;
        private InputField _aroundYInput;
        /// <summary>
        /// Shows the number of half turns as stored. New values are parsed as integers and sent
        /// through SetAroundHalfNum.
        /// </summary>
        private InputField _halfAroundNumInput;
        private Toggle _aroundClockwiseTog;
        private Transform _aroundHCmd;
        private InputField _aroundHTimeInput;
        private InputField _aroundHXInput;
        private InputField _aroundHYInput;
        private InputField _aroundHHeightInput;
        private Toggle _aroundHClockwiseTog;
        private Transform _aroundDCmd;
        private InputField _aroundDTimeInput;
        private InputField _aroundDXInput;
        private InputField _aroundDYInput;
        private InputField _aroundDHeightInput;
        private InputField _degreeInput;
        private Toggle _aroundDClockwiseTog;
        private Transform _bezierCurveCmd;
        private InputField _bezierCurveTimeInput;
        private InputField _bezierXInput;
        private InputField _bezierYInput;
        private InputField _bezierZInput;
        /// <summary>
        /// Its options come from InitDropdown. The selected index is cast to and from
        /// BezierCurveType, so each index must equal the enum value of the option at that index.
        /// </summary>
        private Dropdown _bezierTypeDropdown;
        private InputField _ctrPoint1XInput;
        private InputField _ctrPoint1YInput;
        private InputField _ctrPoint1ZInput;
        /// <summary>
        /// Row for the second control point. It is shown only for Bezier4 curves and hidden for
        /// Bezier3, on both load and refresh.
        /// </summary>
        private Transform _controlPoint2;
        private InputField _ctrPoint2XInput;
        private InputField _ctrPoint2YInput;
        private InputField _ctrPoint2ZInput;
        /// <summary>
        /// Group that is toggled together with _controlPoint2: active for Bezier4 and inactive for
        /// Bezier3.
        /// </summary>
        private Transform _bezierCurve;
        private Toggle _bezierSymmetryTog;
        private Transform _rgbCmd;
        private InputField _rgbTimeInput;
        private InputField _rInput;
        private InputField _gInput;
        private InputField _bInput;
        private Image _colorImg;
        /// <summary>
        /// _colorPrefab, _rgbGradientPrefab and _hsvGradientPrefab are templates. InitColorItems
        /// clones each one under the template's own parent, once for every colour in the colour
        /// table, and activates the clone.
        /// </summary>
        private Transform _colorPrefab;
        private Transform _rgbGradientCmd;
        private InputField _rgbGradientTimeInput;
        /// <summary>
        /// Shows the allowed time range of the RGB gradient command as text such as "(0.5s~3.0s)".
        /// It is written on load and on refresh, never by an edit handler.
        /// </summary>
        private Text _rgbGradientTimeRangeTxt;
        private Toggle _rgbGradientFlickerTog;
        /// <summary>
        /// The row holding this input (its parent Transform) is active only while the stored
        /// flicker flag is on.
        /// </summary>
        private InputField _rgbGradientFlickerCountInput;
        private InputField _rgbGradientRInput;
        private InputField _rgbGradientGInput;
        private InputField _rgbGradientBInput;
        private Image _rgbGradientColorImg;
        private Transform _rgbGradientPrefab;
        private Transform _hsvGradientCmd;
        private InputField _hsvGradientTimeInput;
        private Toggle _hsvGradientFlickerTog;
        private InputField _hsvGradientFlickerCountInput;
        private InputField _hsvGradientHInput;
        private InputField _hsvGradientSInput;
        private InputField _hsvGradientVInput;
        private Image _hsvGradientColorImg;
        private Transform _hsvGradientPrefab;
        private Transform _circleCmd;
        private InputField _circleTimeInput;
        private InputField _centerXInput;
        private InputField _centerYInput;
        private InputField _centerZInput;
        private InputField _halfCircleNumInput;
        private InputField _planeAngleInput;
        private Toggle _circleClockwiseTog;

        /// <summary>
        /// The four controller fields are assigned on every OnOpenForm call. All edits go through
        /// _procedureDesign and all reads through _cmdController, so no handler or swatch can do
        /// its work before the first OnOpenForm.
        /// </summary>
        private ProcedureDesign _procedureDesign;
        private DataTableController _dataTableController;
        private CmdController _cmdController;
        /// <summary>
        /// Used only in OnOpenForm, to find which command is selected.
        /// </summary>
        private PickController _pickController;

        /// <summary>
        /// ID of the command shown in the form. It is empty after ClearView. Handlers and swatch
        /// lambdas read it when the event fires, not when they were set up. The public refresh
        /// methods compare against it to ignore changes to other commands.
        /// </summary>
        private string _cmdID;
        /// <summary>
        /// Guards the one-time building of the dropdown and the swatches. InitDropdown clears its
        /// options before adding, but InitColorItems does not. Without this flag, every OnOpenForm
        /// would clone another full set of swatches beside the existing ones.
        /// </summary>
        private bool _isLoaded;

        #region 缓存

        /// <summary>
        /// No other code in this class assigns the view fields, so this call on the form root is
        /// what fills them. Every other method uses those fields directly.
        /// </summary>
        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);

            TransformUtility.RecursionSetValue(root, this);
        }

        /// <summary>
        /// Hides every panel and clears _cmdID when the form is recycled. The next OnOpenForm then
        /// starts with no panel active before LoadCommandForm turns on the right one.
        /// </summary>
        protected override void OnRecycle()
        {
            base.OnRecycle();

            ClearView();
        }

        #endregion

        #region 事件

        /// <summary>
        /// Text inputs use onEndEdit, which fires once when the user finishes editing rather than
        /// on every keystroke, so each handler sends at most one change per edit. Toggles and the
        /// dropdown use onValueChanged. The form's own writes use the WithoutNotify setters, so
        /// refreshing the view never re-enters these handlers.
        /// </summary>
        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);

            _calTimeInput.onEndEdit.AddListener(OnEndEditCalTimeInputHandler);

            _takeOffTimeInput.onEndEdit.AddListener(OnEndEditTakeOffTimeInputHandler);
            _heightInput.onEndEdit.AddListener(OnEndEditHeightInputHandler);

            _landTimeInput.onEndEdit.AddListener(OnEndEditLandTimeInputHandler);

            _move3DTimeInput.onEndEdit.AddListener(OnEndEditMove3DTimeInputHandler);
            _move3DXInput.onEndEdit.AddListener(OnEndEditMove3DXInputHandler);
            _move3DYInput.onEndEdit.AddListener(OnEndEditMove3DYInputHandler);
            _move3DZInput.onEndEdit.AddListener(OnEndEditMove3DZInputHandler);

            _aroundTimeInput.onEndEdit.AddListener(OnEndEditAroundTimeInputHandler);
            _aroundXInput.onEndEdit.AddListener(OnEndEditAroundXInputHandler);
            _aroundYInput.onEndEdit.AddListener(OnEndEditAroundYInputHandler);
            _halfAroundNumInput.onEndEdit.AddListener(OnEndEditHalfAroundNumInputHandler);
            _aroundClockwiseTog.onValueChanged.AddListener(OnValueChangedAroundClockwiseTogHandler);

            _aroundHTimeInput.onEndEdit.AddListener(OnEndEditAroundHTimeInputHandler);
            _aroundHXInput.onEndEdit.AddListener(OnEndEditAroundHXInputHandler);
            _aroundHYInput.onEndEdit.AddListener(OnEndEditAroundHYInputHandler);
            // This handler's name differs from the OnEndEdit pattern of its neighbours, but it is
            // subscribed to onEndEdit like them.
            _aroundHHeightInput.onEndEdit.AddListener(OnAroundHHeightInputHandler);
            _aroundHClockwiseTog.onValueChanged.AddListener(OnValueChangedAroundHClockwiseTogHandler);

            _aroundDTimeInput.onEndEdit.AddListener(OnEndEditAroundDTimeInputHandler);
            _aroundDXInput.onEndEdit.AddListener(OnEndEditAroundDXInputHandler);
            _aroundDYInput.onEndEdit.AddListener(OnEndEditAroundDYInputHandler);
            _aroundDHeightInput.onEndEdit.AddListener(OnEndEditAroundDHeightInputHandler);
            _degreeInput.onEndEdit.AddListener(OnEndEditDegreeInputHandler);
            _aroundDClockwiseTog.onValueChanged.AddListener(OnValueChangedAroundDClockwiseTogHandler);

            _bezierCurveTimeInput.onEndEdit.AddListener(OnEndEditBezierCurveTimeInputHandler);
            _bezierXInput.onEndEdit.AddListener(OnEndEditBezierXInputHandler);
            _bezierYInput.onEndEdit.AddListener(OnEndEditBezierYInputHandler);
            _bezierZInput.onEndEdit.AddListener(OnEndEditBezierZInputHandler);
            _bezierTypeDropdown.onValueChanged.AddListener(OnValueChangedBezierTypeDropdownHandler);
            _ctrPoint1XInput.onEndEdit.AddListener(OnEndEditCtrPoint1XInputHandler);
            _ctrPoint1YInput.onEndEdit.AddListener(OnEndEditCtrPoint1YInputHandler);
            _ctrPoint1ZInput.onEndEdit.AddListener(OnEndEditCtrPoint1ZInputHandler);
            _ctrPoint2XInput.onEndEdit.AddListener(OnEndEditCtrPoint2XInputHandler);
            _ctrPoint2YInput.onEndEdit.AddListener(OnEndEditCtrPoint2YInputHandler);
            _ctrPoint2ZInput.onEndEdit.AddListener(OnEndEditCtrPoint2ZInputHandler);
            _bezierSymmetryTog.onValueChanged.AddListener(OnValueChangedBezierSymmetryTogHandler);

            _rgbTimeInput.onEndEdit.AddListener(OnEndEditRgbTimeInputHandler);
            _rInput.onEndEdit.AddListener(OnEndEditRInputHandler);
            _gInput.onEndEdit.AddListener(OnEndEditGInputHandler);
            _bInput.onEndEdit.AddListener(OnEndEditBInputHandler);

            _rgbGradientTimeInput.onEndEdit.AddListener(OnEndEditRgbGradientTimeInputHandler);
            _rgbGradientFlickerTog.onValueChanged.AddListener(OnValueChangedRgbGradientFlickerTogHandler);
            _rgbGradientFlickerCountInput.onEndEdit.AddListener(OnEndEditRgbGradientFlickerCountInputHandler);
            _rgbGradientRInput.onEndEdit.AddListener(OnEndEditRgbGradientRInputHandler);
            _rgbGradientGInput.onEndEdit.AddListener(OnEndEditRgbGradientGInputHandler);
            _rgbGradientBInput.onEndEdit.AddListener(OnEndEditRgbGradientBInputHandler);

            _hsvGradientTimeInput.onEndEdit.AddListener(OnEndEditHsvGradientTimeInputHandler);
            _hsvGradientFlickerTog.onValueChanged.AddListener(OnValueChangedHsvGradientFlickerTogHandler);
            _hsvGradientFlickerCountInput.onEndEdit.AddListener(OnEndEditHsvGradientFlickerCountInputHandler);
            _hsvGradientHInput.onEndEdit.AddListener(OnEndEditHsvGradientHInputHandler);
            _hsvGradientSInput.onEndEdit.AddListener(OnEndEditHsvGradientSInputHandler);
            _hsvGradientVInput.onEndEdit.AddListener(OnEndEditHsvGradientVInputHandler);

            _circleTimeInput.onEndEdit.AddListener(OnEndEditCircleTimeInputHandler);
            _centerXInput.onEndEdit.AddListener(OnEndEditCenterXInputHandler);
            _centerYInput.onEndEdit.AddListener(OnEndEditCenterYInputHandler);
            _centerZInput.onEndEdit.AddListener(OnEndEditCenterZInputHandler);
            _halfCircleNumInput.onEndEdit.AddListener(OnEndEditHalfCircleNumInputHandler);
            _planeAngleInput.onEndEdit.AddListener(OnEndEditPlaneAngleInputHandler);
            _circleClockwiseTog.onValueChanged.AddListener(OnValueChangedCircleClockwiseTogHandler);
        }

        /// <summary>
        /// RemoveAllListeners on a UnityEvent clears only listeners added from code, such as those
        /// added in AddListeners. Listeners set up in the inspector remain.
        /// </summary>
        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);

            _calTimeInput.onEndEdit.RemoveAllListeners();

            _takeOffTimeInput.onEndEdit.RemoveAllListeners();
            _heightInput.onEndEdit.RemoveAllListeners();

            _landTimeInput.onEndEdit.RemoveAllListeners();

            _move3DTimeInput.onEndEdit.RemoveAllListeners();
            _move3DXInput.onEndEdit.RemoveAllListeners();
            _move3DYInput.onEndEdit.RemoveAllListeners();
            _move3DZInput.onEndEdit.RemoveAllListeners();

            _aroundTimeInput.onEndEdit.RemoveAllListeners();
            _aroundXInput.onEndEdit.RemoveAllListeners();
            _aroundYInput.onEndEdit.RemoveAllListeners();
            _halfAroundNumInput.onEndEdit.RemoveAllListeners();
            _aroundClockwiseTog.onValueChanged.RemoveAllListeners();

            _aroundHTimeInput.onEndEdit.RemoveAllListeners();
            _aroundHXInput.onEndEdit.RemoveAllListeners();
            _aroundHYInput.onEndEdit.RemoveAllListeners();
            _aroundHHeightInput.onEndEdit.RemoveAllListeners();
            _aroundHClockwiseTog.onValueChanged.RemoveAllListeners();

            _aroundDTimeInput.onEndEdit.RemoveAllListeners();
            _aroundDXInput.onEndEdit.RemoveAllListeners();
            _aroundDYInput.onEndEdit.RemoveAllListeners();
            _aroundDHeightInput.onEndEdit.RemoveAllListeners();
            _degreeInput.onEndEdit.RemoveAllListeners();
            _aroundDClockwiseTog.onValueChanged.RemoveAllListeners();

            _bezierCurveTimeInput.onEndEdit.RemoveAllListeners();
            _bezierXInput.onEndEdit.RemoveAllListeners();
            _bezierYInput.onEndEdit.RemoveAllListeners();
            _bezierZInput.onEndEdit.RemoveAllListeners();
            _bezierTypeDropdown.onValueChanged.RemoveAllListeners();
            _ctrPoint1XInput.onEndEdit.RemoveAllListeners();
            _ctrPoint1YInput.onEndEdit.RemoveAllListeners();
            _ctrPoint1ZInput.onEndEdit.RemoveAllListeners();
            _ctrPoint2XInput.onEndEdit.RemoveAllListeners();
            _ctrPoint2YInput.onEndEdit.RemoveAllListeners();
            _ctrPoint2ZInput.onEndEdit.RemoveAllListeners();
            _bezierSymmetryTog.onValueChanged.RemoveAllListeners();

            _rgbTimeInput.onEndEdit.RemoveAllListeners();
            _rInput.onEndEdit.RemoveAllListeners();
            _gInput.onEndEdit.RemoveAllListeners();
            _bInput.onEndEdit.RemoveAllListeners();

            _rgbGradientTimeInput.onEndEdit.RemoveAllListeners();
            _rgbGradientFlickerTog.onValueChanged.RemoveAllListeners();
            _rgbGradientFlickerCountInput.onEndEdit.RemoveAllListeners();
            _rgbGradientRInput.onEndEdit.RemoveAllListeners();
            _rgbGradientGInput.onEndEdit.RemoveAllListeners();
            _rgbGradientBInput.onEndEdit.RemoveAllListeners();

            _hsvGradientTimeInput.onEndEdit.RemoveAllListeners();
            _hsvGradientFlickerTog.onValueChanged.RemoveAllListeners();
            _hsvGradientFlickerCountInput.onEndEdit.RemoveAllListeners();
            _hsvGradientHInput.onEndEdit.RemoveAllListeners();
            _hsvGradientSInput.onEndEdit.RemoveAllListeners();
            _hsvGradientVInput.onEndEdit.RemoveAllListeners();

            _circleTimeInput.onEndEdit.RemoveAllListeners();
            _centerXInput.onEndEdit.RemoveAllListeners();
            _centerYInput.onEndEdit.RemoveAllListeners();
            _centerZInput.onEndEdit.RemoveAllListeners();
            _halfCircleNumInput.onEndEdit.RemoveAllListeners();
            _planeAngleInput.onEndEdit.RemoveAllListeners();
            _circleClockwiseTog.onValueChanged.RemoveAllListeners();
        }

        /// <summary>
        /// Fills the dropdown with the BezierCurveType names. Enum.GetValues returns the values
        /// sorted by their numeric value, and the dropdown index is cast straight to
        /// BezierCurveType elsewhere. The two line up only while the enum's values run 0, 1, 2 and
        /// so on with no gaps. ClearOptions first makes a repeat call replace the list instead of
        /// appending to it.
        /// </summary>
        private void InitDropdown()
        {
            _bezierTypeDropdown.ClearOptions();

            // Only the names are added, with no images, so each option's label is exactly the enum
            // member's name.
            var options = Enum.GetValues(typeof(BezierCurveType)).Cast<BezierCurveType>()
                .Select(curveType => curveType.ToString()).ToList();

            _bezierTypeDropdown.AddOptions(options);
        }

        #endregion

        /// <summary>
        /// Empty. The view fields are filled by InitComponents and the controllers by OnOpenForm.
        /// </summary>
        public CommandForm()
        {
        }

        /// <summary>
        /// Builds three swatch lists from the colour table values, with one clone per colour in
        /// each list: fixed colour, RGB gradient and HSV gradient. The clones follow the
        /// dictionary's enumeration order. Each swatch applies its colour to the loaded command
        /// when the left button is pressed on it; other buttons do nothing.
        /// </summary>
        private void InitColorItems()
        {
            // The foreach variable is fresh in each iteration, so every lambda below captures its
            // own colour and not the last one in the table.
            foreach (Color color in _dataTableController.DevCmdColorDic.Values)
            {
                // The clone goes under the template's parent, next to it. The template itself is
                // left as it is, and only the clone is activated.
                Transform colorItem = Instantiate(_colorPrefab, _colorPrefab.parent);
                colorItem.SetActive(true);
                colorItem.Find("ColorImg").GetComponent<Image>().color = color;
                // Uses PointerDown, so the colour is applied as soon as the button goes down. The
                // event data is cast with as; anything that is not pointer data gives null and is
                // ignored.
                colorItem.AddEventTriggerHandler(EventTriggerType.PointerDown, delegate(BaseEventData eventData)
                {
                    PointerEventData pointerEventData = eventData as PointerEventData;
                    if (pointerEventData != null && pointerEventData.button == PointerEventData.InputButton.Left)
                    {
                        // _cmdID is read when the swatch is pressed, so the swatch acts on
                        // whichever command is loaded at that moment, not the one loaded when it
                        // was built.
                        _procedureDesign.SetIntDevColor(_cmdID, color);
                    }
                });

                Transform rgbGradientItem = Instantiate(_rgbGradientPrefab, _rgbGradientPrefab.parent);
                rgbGradientItem.SetActive(true);
                rgbGradientItem.Find("ColorImg").GetComponent<Image>().color = color;
                rgbGradientItem.AddEventTriggerHandler(EventTriggerType.PointerDown, delegate(BaseEventData eventData)
                {
                    PointerEventData pointerEventData = eventData as PointerEventData;
                    if (pointerEventData != null && pointerEventData.button == PointerEventData.InputButton.Left)
                    {
                        // Sends the Color unchanged. The gradient's R, G and B fields show the
                        // result only after the form is refreshed.
                        _procedureDesign.SetRGBGradientColor(_cmdID, color);
                    }
                });

                Transform hsvGradientItem = Instantiate(_hsvGradientPrefab, _hsvGradientPrefab.parent);
                hsvGradientItem.SetActive(true);
                hsvGradientItem.Find("ColorImg").GetComponent<Image>().color = color;
                hsvGradientItem.AddEventTriggerHandler(EventTriggerType.PointerDown, delegate(BaseEventData eventData)
                {
                    PointerEventData pointerEventData = eventData as PointerEventData;
                    if (pointerEventData != null && pointerEventData.button == PointerEventData.InputButton.Left)
                    {
                        (int, int, int) hsv = CommandUtility.RGBToHSV(color);
                        _procedureDesign.SetHSVGradientColor(_cmdID, hsv);
                    }
                });
            }
        }

        /// <summary>
        /// Records cmdID, then picks the panel that matches the command's runtime type, activates
        /// it and fills every field with WithoutNotify setters so no edit handler fires. It never
        /// hides other panels, so callers hide them first. For an unknown command type it throws
        /// ArgumentOutOfRangeException, after _cmdID has already been set and the time text
        /// computed.
        /// </summary>
        private void LoadCommandForm(string cmdID)
        {
            _cmdID = cmdID;
            BaseCmdData cmdData = _cmdController.GetCmdData(cmdID);
            // The default time text comes from DelayTime. The Around and Circle cases overwrite it
            // with their half-turn time, because their time field edits that value instead.
            var timeString = GameUtility.ToUnityTime(cmdData.DelayTime).ToString(TIME_FORMAT);
            switch (cmdData)
            {
                case CalCmdData calCmdData:
                    _calCmd.SetActive(true);
                    _calTimeInput.SetTextWithoutNotify(timeString);
                    break;
                case TakeOffCmdData takeOffCmdData:
                    _takeOffCmd.SetActive(true);
                    _takeOffTimeInput.SetTextWithoutNotify(timeString);
                    _heightInput.SetTextWithoutNotify(takeOffCmdData.TargetHeight.ToString());
                    break;
                case LandCmdData landCmdData:
                    _landCmd.SetActive(true);
                    _landTimeInput.SetTextWithoutNotify(timeString);
                    break;
                case Move3DCmdData move3DCmdData:
                    _move3DCmd.SetActive(true);
                    _move3DTimeInput.SetTextWithoutNotify(timeString);
                    _move3DXInput.SetTextWithoutNotify(move3DCmdData.TargetX.ToString());
                    _move3DYInput.SetTextWithoutNotify(move3DCmdData.TargetY.ToString());
                    _move3DZInput.SetTextWithoutNotify(move3DCmdData.TargetZ.ToString());
                    break;
                case AroundCmdData aroundCmdData:
                    _aroundCmd.SetActive(true);
                    timeString = GameUtility.ToUnityTime(aroundCmdData.HalfAroundTime).ToString(TIME_FORMAT);
                    _aroundTimeInput.SetTextWithoutNotify(timeString);
                    _aroundXInput.SetTextWithoutNotify(aroundCmdData.PointX.ToString());
                    _aroundYInput.SetTextWithoutNotify(aroundCmdData.PointY.ToString());
                    _halfAroundNumInput.SetTextWithoutNotify(aroundCmdData.HalfAroundNum.ToString());
                    // The toggle is set without notify so that loading does not send the same
                    // clockwise flag back to the design.
                    _aroundClockwiseTog.SetIsOnWithoutNotify(aroundCmdData.IsClockwise);
                    break;
                case AroundHCmdData aroundHCmdData:
                    _aroundHCmd.SetActive(true);
                    _aroundHTimeInput.SetTextWithoutNotify(timeString);
                    _aroundHXInput.SetTextWithoutNotify(aroundHCmdData.PointX.ToString());
                    _aroundHYInput.SetTextWithoutNotify(aroundHCmdData.PointY.ToString());
                    _aroundHHeightInput.SetTextWithoutNotify(aroundHCmdData.TargetHeight.ToString());
                    _aroundHClockwiseTog.SetIsOnWithoutNotify(aroundHCmdData.IsClockwise);
                    break;
                case AroundDCmdData aroundDCmdData:
                    _aroundDCmd.SetActive(true);
                    _aroundDTimeInput.SetTextWithoutNotify(timeString);
                    _aroundDXInput.SetTextWithoutNotify(aroundDCmdData.PointX.ToString());
                    _aroundDYInput.SetTextWithoutNotify(aroundDCmdData.PointY.ToString());
                    _aroundDHeightInput.SetTextWithoutNotify(aroundDCmdData.TargetHeight.ToString());
                    _degreeInput.SetTextWithoutNotify(aroundDCmdData.Degree.ToString());
                    _aroundDClockwiseTog.SetIsOnWithoutNotify(aroundDCmdData.IsClockwise);
                    break;
                case BezierCurveCmdData bezierCurveCmdData:
                    _bezierCurveCmd.SetActive(true);
                    _bezierCurveTimeInput.SetTextWithoutNotify(timeString);
                    _bezierXInput.SetTextWithoutNotify(bezierCurveCmdData.TargetX.ToString());
                    _bezierYInput.SetTextWithoutNotify(bezierCurveCmdData.TargetY.ToString());
                    _bezierZInput.SetTextWithoutNotify(bezierCurveCmdData.TargetZ.ToString());
                    BezierCurveType bezierCurveType = bezierCurveCmdData.BezierCurveType;
                    // The dropdown index is the enum's integer value, which matches the order
                    // InitDropdown added the names in.
                    _bezierTypeDropdown.SetValueWithoutNotify((int)bezierCurveType);
                    // Bezier3 stores its control point in the Bezier3Point1 fields and Bezier4 in
                    // separate Bezier4Point1 fields, so the type decides which stored point fills
                    // the point 1 inputs. Point 2 and the _bezierCurve group are used only for
                    // Bezier4. Any other type value throws.
                    switch (bezierCurveType)
                    {
                        case BezierCurveType.Bezier3:
                            _ctrPoint1XInput.SetTextWithoutNotify(bezierCurveCmdData.Bezier3Point1X.ToString());
                            _ctrPoint1YInput.SetTextWithoutNotify(bezierCurveCmdData.Bezier3Point1Y.ToString());
                            _ctrPoint1ZInput.SetTextWithoutNotify(bezierCurveCmdData.Bezier3Point1Z.ToString());
                            _controlPoint2.SetActive(false);
                            _bezierCurve.SetActive(false);
                            break;
                        case BezierCurveType.Bezier4:
                            _ctrPoint1XInput.SetTextWithoutNotify(bezierCurveCmdData.Bezier4Point1X.ToString());
                            _ctrPoint1YInput.SetTextWithoutNotify(bezierCurveCmdData.Bezier4Point1Y.ToString());
                            _ctrPoint1ZInput.SetTextWithoutNotify(bezierCurveCmdData.Bezier4Point1Z.ToString());
                            _controlPoint2.SetActive(true);
                            _ctrPoint2XInput.SetTextWithoutNotify(bezierCurveCmdData.Bezier4Point2X.ToString());
                            _ctrPoint2YInput.SetTextWithoutNotify(bezierCurveCmdData.Bezier4Point2Y.ToString());
                            _ctrPoint2ZInput.SetTextWithoutNotify(bezierCurveCmdData.Bezier4Point2Z.ToString());
                            _bezierCurve.SetActive(true);
                            break;
                        default:
                            throw new ArgumentOutOfRangeException();
                    }

                    _bezierSymmetryTog.SetIsOnWithoutNotify(bezierCurveCmdData.ISSymmetry);
                    break;
                case IntDevCmdData intDevCmdData:
                    _rgbCmd.SetActive(true);
                    _rgbTimeInput.SetTextWithoutNotify(timeString);
                    // Alpha is fixed at 255, so the preview swatch is always opaque whatever the
                    // stored channels are.
                    Color32 color32 = new Color32(intDevCmdData.R, intDevCmdData.G, intDevCmdData.B, 255);
                    _rInput.SetTextWithoutNotify(color32.r.ToString());
                    _gInput.SetTextWithoutNotify(color32.g.ToString());
                    _bInput.SetTextWithoutNotify(color32.b.ToString());
                    _colorImg.color = color32;
                    break;
                case RGBGradientCmdData rgbGradientCmdData:
                    _rgbGradientCmd.SetActive(true);
                    _rgbGradientTimeInput.SetTextWithoutNotify(timeString);
                    // The allowed range is requested from the command controller for this command
                    // ID. Both ends are converted with ToUnityTime and written with one decimal;
                    // for example, converted values 0.5 and 3 show as "(0.5s~3.0s)".
                    var (timeMin, timeMax) = _cmdController.GetRGBGradientTimeRange(cmdID);
                    var timeMinStr = $"{GameUtility.ToUnityTime(timeMin):F1}";
                    var timeMaxStr = $"{GameUtility.ToUnityTime(timeMax):F1}";
                    _rgbGradientTimeRangeTxt.text = $"({timeMinStr}s~{timeMaxStr}s)";
                    bool flicker = rgbGradientCmdData.Flicker;
                    _rgbGradientFlickerTog.SetIsOnWithoutNotify(flicker);
                    // The flicker count row (the input's parent) is visible only while flicker is
                    // on. The count is still filled in, so it is already correct when the row
                    // appears.
                    _rgbGradientFlickerCountInput.transform.parent.SetActive(flicker);
                    // Shows UIFlickerCount. When the user types a count n, the edit handler sends
                    // 2n+1 instead.
                    _rgbGradientFlickerCountInput.SetTextWithoutNotify(rgbGradientCmdData.UIFlickerCount.ToString());
                    Color32 rgbGradientColor32 = rgbGradientCmdData.Color32;
                    _rgbGradientRInput.SetTextWithoutNotify(rgbGradientColor32.r.ToString());
                    _rgbGradientGInput.SetTextWithoutNotify(rgbGradientColor32.g.ToString());
                    _rgbGradientBInput.SetTextWithoutNotify(rgbGradientColor32.b.ToString());
                    _rgbGradientColorImg.color = rgbGradientColor32;
                    break;
                case HSVGradientCmdData hsvGradientCmdData:
                    _hsvGradientCmd.SetActive(true);
                    _hsvGradientTimeInput.SetTextWithoutNotify(timeString);
                    // This panel does not toggle a count row with the flicker flag, and it shows
                    // FlickerCount exactly as stored.
                    _hsvGradientFlickerTog.SetIsOnWithoutNotify(hsvGradientCmdData.Flicker);
                    _hsvGradientFlickerCountInput.SetTextWithoutNotify(hsvGradientCmdData.FlickerCount.ToString());
                    _hsvGradientHInput.SetTextWithoutNotify(hsvGradientCmdData.H.ToString());
                    _hsvGradientSInput.SetTextWithoutNotify(hsvGradientCmdData.S.ToString());
                    _hsvGradientVInput.SetTextWithoutNotify(hsvGradientCmdData.V.ToString());
                    // The preview takes the data's Color directly; H, S and V are shown only as
                    // numbers.
                    _hsvGradientColorImg.color = hsvGradientCmdData.Color;
                    break;
                case CircleCmdData circleCmdData:
                    _circleCmd.SetActive(true);
                    timeString = GameUtility.ToUnityTime(circleCmdData.HalfCircleTime).ToString(TIME_FORMAT);
                    _circleTimeInput.SetTextWithoutNotify(timeString);
                    _centerXInput.SetTextWithoutNotify(circleCmdData.CenterX.ToString());
                    _centerYInput.SetTextWithoutNotify(circleCmdData.CenterY.ToString());
                    _centerZInput.SetTextWithoutNotify(circleCmdData.CenterZ.ToString());
                    _halfCircleNumInput.SetTextWithoutNotify(circleCmdData.HalfCircleNum.ToString());
                    // The plane angle also uses the one-decimal format, so 45 shows as "45.0".
                    _planeAngleInput.SetTextWithoutNotify(circleCmdData.PlaneAngle.ToString(TIME_FORMAT));
                    _circleClockwiseTog.SetIsOnWithoutNotify(circleCmdData.IsClockwise);
                    break;
                default:
                    // Reached only for a command type that has no panel here.
                    throw new ArgumentOutOfRangeException(nameof(cmdData));
            }
        }

        /// <summary>
        /// Hides every panel and forgets the loaded ID. Inputs keep their old text until
        /// LoadCommandForm rewrites the fields of the panel it shows. With _cmdID empty, the public
        /// refresh methods ignore any real command ID until the next load.
        /// </summary>
        private void ClearView()
        {
            _cmdID = string.Empty;

            _calCmd.SetActive(false);
            _takeOffCmd.SetActive(false);
            _landCmd.SetActive(false);
            _move3DCmd.SetActive(false);
            _aroundCmd.SetActive(false);
            _aroundHCmd.SetActive(false);
            _aroundDCmd.SetActive(false);
            _bezierCurveCmd.SetActive(false);
            _rgbCmd.SetActive(false);
            _rgbGradientCmd.SetActive(false);
            _hsvGradientCmd.SetActive(false);
            _circleCmd.SetActive(false);
        }

        #region 注册事件

        /// <summary>
        /// Each typed SetCmdData overload refreshes its panel from the latest data, and only while
        /// that panel is active. A refresh for a command whose panel is not showing therefore does
        /// nothing. The dispatcher SetCmdData(string) calls these overloads after matching the
        /// loaded ID.
        /// </summary>
        private void SetCmdData(CalCmdData calCmdData)
        {
            if (_calCmd.IsActive())
            {
                var timeString = GameUtility.ToUnityTime(calCmdData.DelayTime).ToString(TIME_FORMAT);
                _calTimeInput.SetTextWithoutNotify(timeString);
            }
        }

        /// <summary>
        /// Refreshes the delay and the target height. The height also follows SetPosition, which
        /// writes the z coordinate into the same field.
        /// </summary>
        private void SetCmdData(TakeOffCmdData takeOffCmdData)
        {
            if (_takeOffCmd.IsActive())
            {
                var timeString = GameUtility.ToUnityTime(takeOffCmdData.DelayTime).ToString(TIME_FORMAT);
                _takeOffTimeInput.SetTextWithoutNotify(timeString);
                int height = takeOffCmdData.TargetHeight;
                _heightInput.SetTextWithoutNotify(height.ToString());
            }
        }

        /// <summary>
        /// Landing has only a delay time to refresh.
        /// </summary>
        private void SetCmdData(LandCmdData landCmdData)
        {
            if (_landCmd.IsActive())
            {
                var timeString = GameUtility.ToUnityTime(landCmdData.DelayTime).ToString(TIME_FORMAT);
                _landTimeInput.SetTextWithoutNotify(timeString);
            }
        }

        /// <summary>
        /// This overload is public. When it is called directly, only the panel check applies and
        /// the command ID is not compared with _cmdID.
        /// </summary>
        public void SetCmdData(Move3DCmdData move3DCmdData)
        {
            if (_move3DCmd.IsActive())
            {
                var timeString = GameUtility.ToUnityTime(move3DCmdData.DelayTime).ToString(TIME_FORMAT);
                _move3DTimeInput.SetTextWithoutNotify(timeString);
                int x = move3DCmdData.TargetX, y = move3DCmdData.TargetY, z = move3DCmdData.TargetZ;
                _move3DXInput.SetTextWithoutNotify(x.ToString());
                _move3DYInput.SetTextWithoutNotify(y.ToString());
                _move3DZInput.SetTextWithoutNotify(z.ToString());
            }
        }

        /// <summary>
        /// Uses HalfAroundTime for the time field, matching LoadCommandForm and the Around time
        /// handler.
        /// </summary>
        public void SetCmdData(AroundCmdData aroundCmdData)
        {
            if (_aroundCmd.IsActive())
            {
                var timeString = GameUtility.ToUnityTime(aroundCmdData.HalfAroundTime).ToString(TIME_FORMAT);
                _aroundTimeInput.SetTextWithoutNotify(timeString);
                _aroundXInput.SetTextWithoutNotify(aroundCmdData.PointX.ToString());
                _aroundYInput.SetTextWithoutNotify(aroundCmdData.PointY.ToString());
                _halfAroundNumInput.SetTextWithoutNotify(aroundCmdData.HalfAroundNum.ToString());
                _aroundClockwiseTog.SetIsOnWithoutNotify(aroundCmdData.IsClockwise);
            }
        }

        /// <summary>
        /// Shows DelayTime, unlike the plain Around panel, which shows HalfAroundTime.
        /// </summary>
        public void SetCmdData(AroundHCmdData aroundHCmdData)
        {
            if (_aroundHCmd.IsActive())
            {
                var timeString = GameUtility.ToUnityTime(aroundHCmdData.DelayTime).ToString(TIME_FORMAT);
                _aroundHTimeInput.SetTextWithoutNotify(timeString);
                _aroundHXInput.SetTextWithoutNotify(aroundHCmdData.PointX.ToString());
                _aroundHYInput.SetTextWithoutNotify(aroundHCmdData.PointY.ToString());
                _aroundHHeightInput.SetTextWithoutNotify(aroundHCmdData.TargetHeight.ToString());
                _aroundHClockwiseTog.SetIsOnWithoutNotify(aroundHCmdData.IsClockwise);
            }
        }

        /// <summary>
        /// Refreshes the point, height, degree and clockwise flag. The degree is written as a whole
        /// number through ToString with no format.
        /// </summary>
        public void SetCmdData(AroundDCmdData aroundDCmdData)
        {
            if (_aroundDCmd.IsActive())
            {
                var timeString = GameUtility.ToUnityTime(aroundDCmdData.DelayTime).ToString(TIME_FORMAT);
                _aroundDTimeInput.SetTextWithoutNotify(timeString);
                _aroundDXInput.SetTextWithoutNotify(aroundDCmdData.PointX.ToString());
                _aroundDYInput.SetTextWithoutNotify(aroundDCmdData.PointY.ToString());
                _aroundDHeightInput.SetTextWithoutNotify(aroundDCmdData.TargetHeight.ToString());
                _degreeInput.SetTextWithoutNotify(aroundDCmdData.Degree.ToString());
                _aroundDClockwiseTog.SetIsOnWithoutNotify(aroundDCmdData.IsClockwise);
            }
        }

        /// <summary>
        /// Repeats the load logic, so a refresh after a type change shows or hides the second
        /// control point row and switches which stored point 1 is displayed. The dropdown is set
        /// without notify, so this does not send the type back to the design.
        /// </summary>
        public void SetCmdData(BezierCurveCmdData bezierCurveCmdData)
        {
            if (_bezierCurveCmd.IsActive())
            {
                var timeString = GameUtility.ToUnityTime(bezierCurveCmdData.DelayTime).ToString(TIME_FORMAT);
                _bezierCurveTimeInput.SetTextWithoutNotify(timeString);
                _bezierXInput.SetTextWithoutNotify(bezierCurveCmdData.TargetX.ToString());
                _bezierYInput.SetTextWithoutNotify(bezierCurveCmdData.TargetY.ToString());
                _bezierZInput.SetTextWithoutNotify(bezierCurveCmdData.TargetZ.ToString());
                BezierCurveType bezierCurveType = bezierCurveCmdData.BezierCurveType;
                _bezierTypeDropdown.SetValueWithoutNotify((int)bezierCurveType);
                switch (bezierCurveType)
                {
                    case BezierCurveType.Bezier3:
                        _ctrPoint1XInput.SetTextWithoutNotify(bezierCurveCmdData.Bezier3Point1X.ToString());
                        _ctrPoint1YInput.SetTextWithoutNotify(bezierCurveCmdData.Bezier3Point1Y.ToString());
                        _ctrPoint1ZInput.SetTextWithoutNotify(bezierCurveCmdData.Bezier3Point1Z.ToString());
                        _controlPoint2.SetActive(false);
                        _bezierCurve.SetActive(false);
                        break;
                    case BezierCurveType.Bezier4:
                        _ctrPoint1XInput.SetTextWithoutNotify(bezierCurveCmdData.Bezier4Point1X.ToString());
                        _ctrPoint1YInput.SetTextWithoutNotify(bezierCurveCmdData.Bezier4Point1Y.ToString());
                        _ctrPoint1ZInput.SetTextWithoutNotify(bezierCurveCmdData.Bezier4Point1Z.ToString());
                        _controlPoint2.SetActive(true);
                        _ctrPoint2XInput.SetTextWithoutNotify(bezierCurveCmdData.Bezier4Point2X.ToString());
                        _ctrPoint2YInput.SetTextWithoutNotify(bezierCurveCmdData.Bezier4Point2Y.ToString());
                        _ctrPoint2ZInput.SetTextWithoutNotify(bezierCurveCmdData.Bezier4Point2Z.ToString());
                        _bezierCurve.SetActive(true);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                _bezierSymmetryTog.SetIsOnWithoutNotify(bezierCurveCmdData.ISSymmetry);
            }
        }

        /// <summary>
        /// Reads the data's Color32 here, whereas LoadCommandForm builds one from R, G and B with
        /// alpha 255.
        /// </summary>
        private void SetCmdData(IntDevCmdData intDevCmdData)
        {
            if (_rgbCmd.IsActive())
            {
                var timeString = GameUtility.ToUnityTime(intDevCmdData.DelayTime).ToString(TIME_FORMAT);
                _rgbTimeInput.SetTextWithoutNotify(timeString);
                Color32 color32 = intDevCmdData.Color32;
                _rInput.SetTextWithoutNotify(color32.r.ToString());
                _gInput.SetTextWithoutNotify(color32.g.ToString());
                _bInput.SetTextWithoutNotify(color32.b.ToString());
                _colorImg.color = color32;
            }
        }

        /// <summary>
        /// Takes cmdID as well because the allowed time range is looked up per command. The range
        /// text is recomputed on every refresh.
        /// </summary>
        private void SetCmdData(RGBGradientCmdData rgbGradientCmdData, string cmdID)
        {
            if (_rgbGradientCmd.IsActive())
            {
                var timeString = GameUtility.ToUnityTime(rgbGradientCmdData.DelayTime).ToString(TIME_FORMAT);
                _rgbGradientTimeInput.SetTextWithoutNotify(timeString);
                var (timeMin, timeMax) = _cmdController.GetRGBGradientTimeRange(cmdID);
                var timeMinStr = $"{GameUtility.ToUnityTime(timeMin):F1}";
                var timeMaxStr = $"{GameUtility.ToUnityTime(timeMax):F1}";
                _rgbGradientTimeRangeTxt.text = $"({timeMinStr}s~{timeMaxStr}s)";
                bool flicker = rgbGradientCmdData.Flicker;
                _rgbGradientFlickerTog.SetIsOnWithoutNotify(flicker);
                _rgbGradientFlickerCountInput.transform.parent.SetActive(flicker);
                _rgbGradientFlickerCountInput.SetTextWithoutNotify(rgbGradientCmdData.UIFlickerCount.ToString());
                Color32 rgbGradientColor32 = rgbGradientCmdData.Color32;
                _rgbGradientRInput.SetTextWithoutNotify(rgbGradientColor32.r.ToString());
                _rgbGradientGInput.SetTextWithoutNotify(rgbGradientColor32.g.ToString());
                _rgbGradientBInput.SetTextWithoutNotify(rgbGradientColor32.b.ToString());
                _rgbGradientColorImg.color = rgbGradientColor32;
            }
        }

        /// <summary>
        /// Fills H, S and V as stored and sets the preview from the data's Color.
        /// </summary>
        private void SetCmdData(HSVGradientCmdData hsvGradientCmdData)
        {
            if (_hsvGradientCmd.IsActive())
            {
                var timeString = GameUtility.ToUnityTime(hsvGradientCmdData.DelayTime).ToString(TIME_FORMAT);
                _hsvGradientTimeInput.SetTextWithoutNotify(timeString);
                _hsvGradientFlickerTog.SetIsOnWithoutNotify(hsvGradientCmdData.Flicker);
                _hsvGradientFlickerCountInput.SetTextWithoutNotify(hsvGradientCmdData.FlickerCount.ToString());
                _hsvGradientHInput.SetTextWithoutNotify(hsvGradientCmdData.H.ToString());
                _hsvGradientSInput.SetTextWithoutNotify(hsvGradientCmdData.S.ToString());
                _hsvGradientVInput.SetTextWithoutNotify(hsvGradientCmdData.V.ToString());
                _hsvGradientColorImg.color = hsvGradientCmdData.Color;
            }
        }

        /// <summary>
        /// Shows the half-circle time, not DelayTime, in the time field, the same as on load.
        /// </summary>
        public void SetCmdData(CircleCmdData circleCmdData)
        {
            if (_circleCmd.IsActive())
            {
                var timeString = GameUtility.ToUnityTime(circleCmdData.HalfCircleTime).ToString(TIME_FORMAT);
                _circleTimeInput.SetTextWithoutNotify(timeString);
                _centerXInput.SetTextWithoutNotify(circleCmdData.CenterX.ToString());
                _centerYInput.SetTextWithoutNotify(circleCmdData.CenterY.ToString());
                _centerZInput.SetTextWithoutNotify(circleCmdData.CenterZ.ToString());
                _halfCircleNumInput.SetTextWithoutNotify(circleCmdData.HalfCircleNum.ToString());
                _planeAngleInput.SetTextWithoutNotify(circleCmdData.PlaneAngle.ToString(TIME_FORMAT));
                _circleClockwiseTog.SetIsOnWithoutNotify(circleCmdData.IsClockwise);
            }
        }

        /// <summary>
        /// Every edit handler follows the same order. It reads the stored value and puts it back
        /// into the field without notifying, then parses the typed text and, on success, sends it
        /// to ProcedureDesign. Text that does not parse leaves the stored value on screen, and a
        /// valid value appears only after the form is refreshed, for example through
        /// SetCmdData(string). The cast to CalCmdData throws if the loaded command is of another
        /// type.
        /// </summary>
        private void OnEndEditCalTimeInputHandler(string value)
        {
            var time = GameUtility.ToUnityTime(((CalCmdData)_cmdController.GetCmdData(_cmdID)).DelayTime)
                .ToString(TIME_FORMAT);
            _calTimeInput.SetTextWithoutNotify(time);
            if (GameUtility.TryToFloatWithCur(value, out var v))
            {
                // The time is sent as an integer ten times the typed seconds, rounded with
                // Mathf.RoundToInt. For example, 2.34 becomes 23 and 2.36 becomes 24. An exact
                // half goes to the even integer, so 0.25 becomes 2.
                var cmdTime = Mathf.RoundToInt(v * 10);
                _procedureDesign.SetCalDelayTime(_cmdID, cmdTime);
            }
        }

        private void OnEndEditTakeOffTimeInputHandler(string value)
        {
            var time = GameUtility.ToUnityTime(((TakeOffCmdData)_cmdController.GetCmdData(_cmdID)).DelayTime)
                .ToString(TIME_FORMAT);
            _takeOffTimeInput.SetTextWithoutNotify(time);
            if (GameUtility.TryToFloatWithCur(value, out var v))
            {
                var cmdTime = Mathf.RoundToInt(v * 10);
                _procedureDesign.SetTakeOffDelayTime(_cmdID, cmdTime);
            }
        }

        /// <summary>
        /// Integer fields use TryToIntWithCur. Text it rejects is dropped, and the stored height
        /// stays in the field.
        /// </summary>
        private void OnEndEditHeightInputHandler(string value)
        {
            var height = ((TakeOffCmdData)_cmdController.GetCmdData(_cmdID)).TargetHeight;
            _heightInput.SetTextWithoutNotify(height.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetTakeOffHeight(_cmdID, v);
            }
        }

        private void OnEndEditLandTimeInputHandler(string value)
        {
            var time = GameUtility.ToUnityTime(((LandCmdData)_cmdController.GetCmdData(_cmdID)).DelayTime)
                .ToString(TIME_FORMAT);
            _landTimeInput.SetTextWithoutNotify(time);
            if (GameUtility.TryToFloatWithCur(value, out var v))
            {
                var cmdTime = Mathf.RoundToInt(v * 10);
                _procedureDesign.SetLandDelayTime(_cmdID, cmdTime);
            }
        }

        private void OnEndEditMove3DTimeInputHandler(string value)
        {
            var time = GameUtility.ToUnityTime(((Move3DCmdData)_cmdController.GetCmdData(_cmdID)).DelayTime)
                .ToString(TIME_FORMAT);
            _move3DTimeInput.SetTextWithoutNotify(time);
            if (GameUtility.TryToFloatWithCur(value, out var v))
            {
                var cmdTime = Mathf.RoundToInt(v * 10);
                _procedureDesign.SetMove3DDelayTime(_cmdID, cmdTime);
            }
        }

        /// <summary>
        /// Each axis handler changes one coordinate. X is the first argument; the Y and Z handlers
        /// put null in the earlier positions, so only their own axis is given a value.
        /// </summary>
        private void OnEndEditMove3DXInputHandler(string value)
        {
            var x = ((Move3DCmdData)_cmdController.GetCmdData(_cmdID)).TargetX;
            _move3DXInput.SetTextWithoutNotify(x.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetMove3DTarget(_cmdID, v);
            }
        }

        private void OnEndEditMove3DYInputHandler(string value)
        {
            var y = ((Move3DCmdData)_cmdController.GetCmdData(_cmdID)).TargetY;
            _move3DYInput.SetTextWithoutNotify(y.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetMove3DTarget(_cmdID, null, v);
            }
        }

        private void OnEndEditMove3DZInputHandler(string value)
        {
            var z = ((Move3DCmdData)_cmdController.GetCmdData(_cmdID)).TargetZ;
            _move3DZInput.SetTextWithoutNotify(z.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetMove3DTarget(_cmdID, null, null, v);
            }
        }

        /// <summary>
        /// Edits the half-around time shown in this panel's time field, sending ten times the
        /// seconds as the delay-time handlers do.
        /// </summary>
        private void OnEndEditAroundTimeInputHandler(string value)
        {
            var time = GameUtility.ToUnityTime(((AroundCmdData)_cmdController.GetCmdData(_cmdID)).HalfAroundTime)
                .ToString(TIME_FORMAT);
            _aroundTimeInput.SetTextWithoutNotify(time);
            if (GameUtility.TryToFloatWithCur(value, out var v))
            {
                var cmdTime = Mathf.RoundToInt(v * 10);
                _procedureDesign.SetAroundHalfTime(_cmdID, cmdTime);
            }
        }

        private void OnEndEditAroundXInputHandler(string value)
        {
            var x = ((AroundCmdData)_cmdController.GetCmdData(_cmdID)).PointX;
            _aroundXInput.SetTextWithoutNotify(x.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetAroundPoint(_cmdID, v);
            }
        }

        private void OnEndEditAroundYInputHandler(string value)
        {
            var y = ((AroundCmdData)_cmdController.GetCmdData(_cmdID)).PointY;
            _aroundYInput.SetTextWithoutNotify(y.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetAroundPoint(_cmdID, null, v);
            }
        }

        /// <summary>
        /// The half-turn count is sent as parsed, with no clamping in this handler.
        /// </summary>
        private void OnEndEditHalfAroundNumInputHandler(string value)
        {
            var halfAroundNum = ((AroundCmdData)_cmdController.GetCmdData(_cmdID)).HalfAroundNum;
            _halfAroundNumInput.SetTextWithoutNotify(halfAroundNum.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetAroundHalfNum(_cmdID, v);
            }
        }

        /// <summary>
        /// The toggle is snapped back to the stored flag before the requested state is sent. The
        /// view therefore shows only what the data holds, and the new state appears after a
        /// refresh.
        /// </summary>
        private void OnValueChangedAroundClockwiseTogHandler(bool isOn)
        {
            var isChecked = ((AroundCmdData)_cmdController.GetCmdData(_cmdID)).IsClockwise;
            _aroundClockwiseTog.SetIsOnWithoutNotify(isChecked);
            _procedureDesign.SetAroundIsClockwise(_cmdID, isOn);
        }

        private void OnEndEditAroundHTimeInputHandler(string value)
        {
            var time = GameUtility.ToUnityTime(((AroundHCmdData)_cmdController.GetCmdData(_cmdID)).DelayTime)
                .ToString(TIME_FORMAT);
            _aroundHTimeInput.SetTextWithoutNotify(time);
            if (GameUtility.TryToFloatWithCur(value, out var v))
            {
                var cmdTime = Mathf.RoundToInt(v * 10);
                _procedureDesign.SetAroundHDelayTime(_cmdID, cmdTime);
            }
        }

        private void OnEndEditAroundHXInputHandler(string value)
        {
            var x = ((AroundHCmdData)_cmdController.GetCmdData(_cmdID)).PointX;
            _aroundHXInput.SetTextWithoutNotify(x.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetAroundHPoint(_cmdID, v);
            }
        }

        private void OnEndEditAroundHYInputHandler(string value)
        {
            var y = ((AroundHCmdData)_cmdController.GetCmdData(_cmdID)).PointY;
            _aroundHYInput.SetTextWithoutNotify(y.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetAroundHPoint(_cmdID, null, v);
            }
        }

        /// <summary>
        /// Height goes as the third argument of SetAroundHPoint, after X and Y, which are both
        /// passed as null.
        /// </summary>
        private void OnAroundHHeightInputHandler(string value)
        {
            var height = ((AroundHCmdData)_cmdController.GetCmdData(_cmdID)).TargetHeight;
            _aroundHHeightInput.SetTextWithoutNotify(height.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetAroundHPoint(_cmdID, null, null, v);
            }
        }

        /// <summary>
        /// Same snap-back order as the other toggles: restore the stored flag, then send the
        /// requested one.
        /// </summary>
        private void OnValueChangedAroundHClockwiseTogHandler(bool isOn)
        {
            var isChecked = ((AroundHCmdData)_cmdController.GetCmdData(_cmdID)).IsClockwise;
            _aroundHClockwiseTog.SetIsOnWithoutNotify(isChecked);
            _procedureDesign.SetAroundHIsClockwise(_cmdID, isOn);
        }

        /// <summary>
        /// Unlike the plain Around panel, this time field edits DelayTime through
        /// SetAroundDDelayTime.
        /// </summary>
        private void OnEndEditAroundDTimeInputHandler(string value)
        {
            var time = GameUtility.ToUnityTime(((AroundDCmdData)_cmdController.GetCmdData(_cmdID)).DelayTime)
                .ToString(TIME_FORMAT);
            _aroundDTimeInput.SetTextWithoutNotify(time);
            if (GameUtility.TryToFloatWithCur(value, out var v))
            {
                var cmdTime = Mathf.RoundToInt(v * 10);
                _procedureDesign.SetAroundDDelayTime(_cmdID, cmdTime);
            }
        }

        private void OnEndEditAroundDXInputHandler(string value)
        {
            var x = ((AroundDCmdData)_cmdController.GetCmdData(_cmdID)).PointX;
            _aroundDXInput.SetTextWithoutNotify(x.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetAroundDPoint(_cmdID, v);
            }
        }

        private void OnEndEditAroundDYInputHandler(string value)
        {
            var y = ((AroundDCmdData)_cmdController.GetCmdData(_cmdID)).PointY;
            _aroundDYInput.SetTextWithoutNotify(y.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetAroundDPoint(_cmdID, null, v);
            }
        }

        private void OnEndEditAroundDHeightInputHandler(string value)
        {
            var height = ((AroundDCmdData)_cmdController.GetCmdData(_cmdID)).TargetHeight;
            _aroundDHeightInput.SetTextWithoutNotify(height.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                // Height is the third argument of SetAroundDPoint, after null X and Y, mirroring
                // the AroundH height handler.
                _procedureDesign.SetAroundDPoint(_cmdID, null, null, v);
            }
        }

        /// <summary>
        /// The local named height holds the stored Degree, which is the value the field is restored
        /// to.
        /// </summary>
        private void OnEndEditDegreeInputHandler(string value)
        {
            var height = ((AroundDCmdData)_cmdController.GetCmdData(_cmdID)).Degree;
            _degreeInput.SetTextWithoutNotify(height.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetAroundDegree(_cmdID, v);
            }
        }

        private void OnValueChangedAroundDClockwiseTogHandler(bool isOn)
        {
            var isChecked = ((AroundDCmdData)_cmdController.GetCmdData(_cmdID)).IsClockwise;
            _aroundDClockwiseTog.SetIsOnWithoutNotify(isChecked);
            _procedureDesign.SetAroundDIsClockwise(_cmdID, isOn);
        }

        /// <summary>
        /// The Bezier time is sent through SetBezierCurveTime as ten times the typed seconds.
        /// </summary>
        private void OnEndEditBezierCurveTimeInputHandler(string value)
        {
            var time = GameUtility.ToUnityTime(((BezierCurveCmdData)_cmdController.GetCmdData(_cmdID)).DelayTime)
                .ToString(TIME_FORMAT);
            _bezierCurveTimeInput.SetTextWithoutNotify(time);
            if (GameUtility.TryToFloatWithCur(value, out var v))
            {
                var cmdTime = Mathf.RoundToInt(v * 10);
                _procedureDesign.SetBezierCurveTime(_cmdID, cmdTime);
            }
        }

        private void OnEndEditBezierXInputHandler(string value)
        {
            var x = ((BezierCurveCmdData)_cmdController.GetCmdData(_cmdID)).TargetX;
            _bezierXInput.SetTextWithoutNotify(x.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetBezierCurveTarget(_cmdID, v);
            }
        }

        private void OnEndEditBezierYInputHandler(string value)
        {
            var y = ((BezierCurveCmdData)_cmdController.GetCmdData(_cmdID)).TargetY;
            _bezierYInput.SetTextWithoutNotify(y.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetBezierCurveTarget(_cmdID, null, v);
            }
        }

        private void OnEndEditBezierZInputHandler(string value)
        {
            var z = ((BezierCurveCmdData)_cmdController.GetCmdData(_cmdID)).TargetZ;
            _bezierZInput.SetTextWithoutNotify(z.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetBezierCurveTarget(_cmdID, null, null, v);
            }
        }

        /// <summary>
        /// The requested index is cast to BezierCurveType, the dropdown is reset to the stored
        /// type, and then the requested type is sent. The control point rows change only when
        /// SetCmdData or a reload refreshes the panel.
        /// </summary>
        private void OnValueChangedBezierTypeDropdownHandler(int value)
        {
            var curveType = (BezierCurveType)value;
            var cmdData = (BezierCurveCmdData)_cmdController.GetCmdData(_cmdID);
            _bezierTypeDropdown.SetValueWithoutNotify((int)cmdData.BezierCurveType);
            _procedureDesign.SetBezierCurveType(_cmdID, curveType);
        }

        /// <summary>
        /// Rebuilds the whole stored control point 1 from the fields that belong to the current
        /// curve type, replaces one coordinate and sends the full point. For example, a stored
        /// Bezier4 point (10, 20, 30) with X typed as 5 sends (5, 20, 30). A curve type other than
        /// Bezier3 or Bezier4 throws before the field is restored.
        /// </summary>
        private void OnEndEditCtrPoint1XInputHandler(string value)
        {
            var cmdData = (BezierCurveCmdData)_cmdController.GetCmdData(_cmdID);
            Vector3Int point1;
            switch (cmdData.BezierCurveType)
            {
                case BezierCurveType.Bezier3:
                    point1 = new Vector3Int(cmdData.Bezier3Point1X, cmdData.Bezier3Point1Y, cmdData.Bezier3Point1Z);
                    break;
                case BezierCurveType.Bezier4:
                    point1 = new Vector3Int(cmdData.Bezier4Point1X, cmdData.Bezier4Point1Y, cmdData.Bezier4Point1Z);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            _ctrPoint1XInput.SetTextWithoutNotify(point1.x.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                point1.x = v;
                _procedureDesign.SetBezierCurvePoint1(_cmdID, point1);
            }
        }

        /// <summary>
        /// Same rebuild as the X handler, but the typed value replaces y; a stored (10, 20, 30)
        /// with 7 typed sends (10, 7, 30).
        /// </summary>
        private void OnEndEditCtrPoint1YInputHandler(string value)
        {
            var cmdData = (BezierCurveCmdData)_cmdController.GetCmdData(_cmdID);
            Vector3Int point1;
            switch (cmdData.BezierCurveType)
            {
                case BezierCurveType.Bezier3:
                    point1 = new Vector3Int(cmdData.Bezier3Point1X, cmdData.Bezier3Point1Y, cmdData.Bezier3Point1Z);
                    break;
                case BezierCurveType.Bezier4:
                    point1 = new Vector3Int(cmdData.Bezier4Point1X, cmdData.Bezier4Point1Y, cmdData.Bezier4Point1Z);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            _ctrPoint1YInput.SetTextWithoutNotify(point1.y.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                point1.y = v;
                _procedureDesign.SetBezierCurvePoint1(_cmdID, point1);
            }
        }

        /// <summary>
        /// Same rebuild again, replacing only z.
        /// </summary>
        private void OnEndEditCtrPoint1ZInputHandler(string value)
        {
            var cmdData = (BezierCurveCmdData)_cmdController.GetCmdData(_cmdID);
            Vector3Int point1;
            switch (cmdData.BezierCurveType)
            {
                case BezierCurveType.Bezier3:
                    point1 = new Vector3Int(cmdData.Bezier3Point1X, cmdData.Bezier3Point1Y, cmdData.Bezier3Point1Z);
                    break;
                case BezierCurveType.Bezier4:
                    point1 = new Vector3Int(cmdData.Bezier4Point1X, cmdData.Bezier4Point1Y, cmdData.Bezier4Point1Z);
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }

            _ctrPoint1ZInput.SetTextWithoutNotify(point1.z.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                point1.z = v;
                _procedureDesign.SetBezierCurvePoint1(_cmdID, point1);
            }
        }

        /// <summary>
        /// Point 2 is used only for Bezier4, so it is always built from the Bezier4Point2 fields
        /// with no type switch. Its row is hidden for Bezier3.
        /// </summary>
        private void OnEndEditCtrPoint2XInputHandler(string value)
        {
            var cmdData = (BezierCurveCmdData)_cmdController.GetCmdData(_cmdID);
            var point2 = new Vector3Int(cmdData.Bezier4Point2X, cmdData.Bezier4Point2Y, cmdData.Bezier4Point2Z);
            _ctrPoint2XInput.SetTextWithoutNotify(point2.x.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                point2.x = v;
                _procedureDesign.SetBezierCurvePoint2(_cmdID, point2);
            }
        }

        private void OnEndEditCtrPoint2YInputHandler(string value)
        {
            var cmdData = (BezierCurveCmdData)_cmdController.GetCmdData(_cmdID);
            var point2 = new Vector3Int(cmdData.Bezier4Point2X, cmdData.Bezier4Point2Y, cmdData.Bezier4Point2Z);
            _ctrPoint2YInput.SetTextWithoutNotify(point2.y.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                point2.y = v;
                _procedureDesign.SetBezierCurvePoint2(_cmdID, point2);
            }
        }

        private void OnEndEditCtrPoint2ZInputHandler(string value)
        {
            var cmdData = (BezierCurveCmdData)_cmdController.GetCmdData(_cmdID);
            var point2 = new Vector3Int(cmdData.Bezier4Point2X, cmdData.Bezier4Point2Y, cmdData.Bezier4Point2Z);
            _ctrPoint2ZInput.SetTextWithoutNotify(point2.z.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                point2.z = v;
                _procedureDesign.SetBezierCurvePoint2(_cmdID, point2);
            }
        }

        /// <summary>
        /// Restores the stored symmetry flag on the toggle, then sends the requested flag through
        /// SetBezierSymmetry with a trailing true.
        /// </summary>
        private void OnValueChangedBezierSymmetryTogHandler(bool value)
        {
            var isChecked = ((BezierCurveCmdData)_cmdController.GetCmdData(_cmdID)).ISSymmetry;
            _bezierSymmetryTog.SetIsOnWithoutNotify(isChecked);
            _procedureDesign.SetBezierSymmetry(_cmdID, value, true);
        }

        /// <summary>
        /// The fixed colour command's time goes through SetColorDelayTime, the same call both
        /// gradient time fields use.
        /// </summary>
        private void OnEndEditRgbTimeInputHandler(string value)
        {
            var time = GameUtility.ToUnityTime(((IntDevCmdData)_cmdController.GetCmdData(_cmdID)).DelayTime)
                .ToString(TIME_FORMAT);
            _rgbTimeInput.SetTextWithoutNotify(time);
            if (GameUtility.TryToFloatWithCur(value, out var v))
            {
                var cmdTime = Mathf.RoundToInt(v * 10);
                _procedureDesign.SetColorDelayTime(_cmdID, cmdTime);
            }
        }

        /// <summary>
        /// The red channel is sent as typed; this handler does not clamp it to a range.
        /// </summary>
        private void OnEndEditRInputHandler(string value)
        {
            var r = ((IntDevCmdData)_cmdController.GetCmdData(_cmdID)).R;
            _rInput.SetTextWithoutNotify(r.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetIntDevR(_cmdID, v);
            }
        }

        private void OnEndEditGInputHandler(string value)
        {
            var g = ((IntDevCmdData)_cmdController.GetCmdData(_cmdID)).G;
            _gInput.SetTextWithoutNotify(g.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetIntDevG(_cmdID, v);
            }
        }

        private void OnEndEditBInputHandler(string value)
        {
            var b = ((IntDevCmdData)_cmdController.GetCmdData(_cmdID)).B;
            _bInput.SetTextWithoutNotify(b.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetIntDevB(_cmdID, v);
            }
        }

        /// <summary>
        /// Reads DelayTime from the base command data with no cast, so this handler does not depend
        /// on the command's concrete type.
        /// </summary>
        private void OnEndEditRgbGradientTimeInputHandler(string value)
        {
            var time = GameUtility.ToUnityTime(_cmdController.GetCmdData(_cmdID).DelayTime)
                .ToString(TIME_FORMAT);
            _rgbGradientTimeInput.SetTextWithoutNotify(time);
            if (GameUtility.TryToFloatWithCur(value, out var v))
            {
                var cmdTime = Mathf.RoundToInt(v * 10);
                _procedureDesign.SetColorDelayTime(_cmdID, cmdTime);
            }
        }

        /// <summary>
        /// Restores both the toggle and the count row's visibility from the stored flag, then sends
        /// the requested flag. The row follows the new value only after a refresh re-reads the
        /// data.
        /// </summary>
        private void OnValueChangedRgbGradientFlickerTogHandler(bool isOn)
        {
            var isChecked = ((RGBGradientCmdData)_cmdController.GetCmdData(_cmdID)).Flicker;
            _rgbGradientFlickerTog.SetIsOnWithoutNotify(isChecked);
            _rgbGradientFlickerCountInput.transform.parent.SetActive(isChecked);
            _procedureDesign.SetRGBGradientFlicker(_cmdID, isOn, true);
        }

        /// <summary>
        /// The typed count n is clamped to 0..127 and sent as 2n+1, so the sent value is always odd
        /// and between 1 and 255. Typing 3 sends 7, typing -4 sends 1, and typing 200 sends 255.
        /// The field shows UIFlickerCount, the count before this mapping.
        /// </summary>
        private void OnEndEditRgbGradientFlickerCountInputHandler(string value)
        {
            var flickerCount = ((RGBGradientCmdData)_cmdController.GetCmdData(_cmdID)).UIFlickerCount;
            _rgbGradientFlickerCountInput.SetTextWithoutNotify(flickerCount.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                v = Mathf.Clamp(v, 0, 127);
                var cmdFlickerCount = v * 2 + 1;
                _procedureDesign.SetRGBGradientFlickerCount(_cmdID, cmdFlickerCount, true);
            }
        }

        /// <summary>
        /// Sent without clamping; the stored R is what the field shows until a refresh.
        /// </summary>
        private void OnEndEditRgbGradientRInputHandler(string value)
        {
            var r = ((RGBGradientCmdData)_cmdController.GetCmdData(_cmdID)).R;
            _rgbGradientRInput.SetTextWithoutNotify(r.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetRGBGradientR(_cmdID, v);
            }
        }

        private void OnEndEditRgbGradientGInputHandler(string value)
        {
            var g = ((RGBGradientCmdData)_cmdController.GetCmdData(_cmdID)).G;
            _rgbGradientGInput.SetTextWithoutNotify(g.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetRGBGradientG(_cmdID, v);
            }
        }

        private void OnEndEditRgbGradientBInputHandler(string value)
        {
            var b = ((RGBGradientCmdData)_cmdController.GetCmdData(_cmdID)).B;
            _rgbGradientBInput.SetTextWithoutNotify(b.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetRGBGradientB(_cmdID, v);
            }
        }

        /// <summary>
        /// Shares SetColorDelayTime with the other colour commands and reads DelayTime without a
        /// cast.
        /// </summary>
        private void OnEndEditHsvGradientTimeInputHandler(string value)
        {
            var time = GameUtility.ToUnityTime(_cmdController.GetCmdData(_cmdID).DelayTime)
                .ToString(TIME_FORMAT);
            _hsvGradientTimeInput.SetTextWithoutNotify(time);
            if (GameUtility.TryToFloatWithCur(value, out var v))
            {
                var cmdTime = Mathf.RoundToInt(v * 10);
                _procedureDesign.SetColorDelayTime(_cmdID, cmdTime);
            }
        }

        /// <summary>
        /// Only the toggle is restored here, because this panel has no count row that follows the
        /// flag.
        /// </summary>
        private void OnValueChangedHsvGradientFlickerTogHandler(bool isOn)
        {
            var isChecked = ((HSVGradientCmdData)_cmdController.GetCmdData(_cmdID)).Flicker;
            _hsvGradientFlickerTog.SetIsOnWithoutNotify(isChecked);
            _procedureDesign.SetHSVGradientFlicker(_cmdID, isOn, true);
        }

        /// <summary>
        /// The HSV count is clamped to 2..255 and sent as it is, with no 2n+1 mapping as in the RGB
        /// gradient. Typing 1 sends 2, and typing 300 sends 255.
        /// </summary>
        private void OnEndEditHsvGradientFlickerCountInputHandler(string value)
        {
            var flickerCount = ((HSVGradientCmdData)_cmdController.GetCmdData(_cmdID)).FlickerCount;
            _hsvGradientFlickerCountInput.SetTextWithoutNotify(flickerCount.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                v = Mathf.Clamp(v, 2, 255);
                _procedureDesign.SetHSVGradientFlickerCount(_cmdID, v, true);
            }
        }

        private void OnEndEditHsvGradientHInputHandler(string value)
        {
            var h = ((HSVGradientCmdData)_cmdController.GetCmdData(_cmdID)).H;
            _hsvGradientHInput.SetTextWithoutNotify(h.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetHSVGradientH(_cmdID, v);
            }
        }

        private void OnEndEditHsvGradientSInputHandler(string value)
        {
            var s = ((HSVGradientCmdData)_cmdController.GetCmdData(_cmdID)).S;
            _hsvGradientSInput.SetTextWithoutNotify(s.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetHSVGradientS(_cmdID, v);
            }
        }

        private void OnEndEditHsvGradientVInputHandler(string value)
        {
            // The stored value is named v, so the parsed text goes into v2.
            var v = ((HSVGradientCmdData)_cmdController.GetCmdData(_cmdID)).V;
            _hsvGradientVInput.SetTextWithoutNotify(v.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v2))
            {
                _procedureDesign.SetHSVGradientV(_cmdID, v2);
            }
        }

        /// <summary>
        /// The half-circle time is sent through SetCircleHalfTime as ten times the typed seconds.
        /// </summary>
        private void OnEndEditCircleTimeInputHandler(string value)
        {
            var time = GameUtility.ToUnityTime(((CircleCmdData)_cmdController.GetCmdData(_cmdID)).HalfCircleTime)
                .ToString(TIME_FORMAT);
            _circleTimeInput.SetTextWithoutNotify(time);
            if (GameUtility.TryToFloatWithCur(value, out var v))
            {
                var cmdTime = Mathf.RoundToInt(v * 10);
                _procedureDesign.SetCircleHalfTime(_cmdID, cmdTime);
            }
        }

        private void OnEndEditCenterXInputHandler(string value)
        {
            var x = ((CircleCmdData)_cmdController.GetCmdData(_cmdID)).CenterX;
            _centerXInput.SetTextWithoutNotify(x.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetCircleCenter(_cmdID, v);
            }
        }

        private void OnEndEditCenterYInputHandler(string value)
        {
            var y = ((CircleCmdData)_cmdController.GetCmdData(_cmdID)).CenterY;
            _centerYInput.SetTextWithoutNotify(y.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetCircleCenter(_cmdID, null, v);
            }
        }

        private void OnEndEditCenterZInputHandler(string value)
        {
            var z = ((CircleCmdData)_cmdController.GetCmdData(_cmdID)).CenterZ;
            _centerZInput.SetTextWithoutNotify(z.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetCircleCenter(_cmdID, null, null, v);
            }
        }

        /// <summary>
        /// The half-circle count is sent as parsed, with no clamping in this handler.
        /// </summary>
        private void OnEndEditHalfCircleNumInputHandler(string value)
        {
            var halfCircleNum = ((CircleCmdData)_cmdController.GetCmdData(_cmdID)).HalfCircleNum;
            _halfCircleNumInput.SetTextWithoutNotify(halfCircleNum.ToString());
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetHalfCircleNum(_cmdID, v);
            }
        }

        /// <summary>
        /// The angle is restored with one decimal, but new text is parsed with TryToIntWithCur like
        /// the other integer fields.
        /// </summary>
        private void OnEndEditPlaneAngleInputHandler(string value)
        {
            var planeAngle = ((CircleCmdData)_cmdController.GetCmdData(_cmdID)).PlaneAngle;
            _planeAngleInput.SetTextWithoutNotify(planeAngle.ToString(TIME_FORMAT));
            if (GameUtility.TryToIntWithCur(value, out var v))
            {
                _procedureDesign.SetCirclePlaneAngle(_cmdID, v);
            }
        }

        /// <summary>
        /// Restores the stored clockwise flag, then sends the requested one.
        /// </summary>
        private void OnValueChangedCircleClockwiseTogHandler(bool isOn)
        {
            var isChecked = ((CircleCmdData)_cmdController.GetCmdData(_cmdID)).IsClockwise;
            _circleClockwiseTog.SetIsOnWithoutNotify(isChecked);
            _procedureDesign.SetCircleIsClockwise(_cmdID, isOn);
        }

        #endregion

        #region 公用接口

        /// <summary>
        /// Takes the controllers from procedureDesign on every open, builds the dropdown and
        /// swatches only on the first open, then loads the last ID in the pick controller's
        /// selection. InitColorItems reads _dataTableController, so the assignments must come
        /// before it. The selection must hold at least one ID, because Last throws
        /// InvalidOperationException on an empty sequence. No ClearView runs here; the panels are
        /// expected to be hidden already, as OnRecycle leaves them.
        /// </summary>
        public void OnOpenForm(ProcedureDesign procedureDesign)
        {
            _procedureDesign = procedureDesign;
            _dataTableController = procedureDesign.DataTableController;
            _cmdController = procedureDesign.CmdController;
            _pickController = procedureDesign.PickController;
            if (!_isLoaded)
            {
                _isLoaded = true;
                InitDropdown();
                InitColorItems();
            }

            // When several commands are selected, the last one in the list is the one shown.
            var selectCmdID = _pickController.SelectedCmdIDList.Last();
            LoadCommandForm(selectCmdID);
        }

        /// <summary>
        /// Switches the form to another command or to a command whose type changed. ClearView hides
        /// the old panel first, which LoadCommandForm itself does not do.
        /// </summary>
        public void ReloadCommandForm(string cmdID)
        {
            ClearView();
            LoadCommandForm(cmdID);
        }

        /// <summary>
        /// Refreshes the form after command cmdID changed. Calls for any other command are ignored,
        /// including every call after ClearView has emptied _cmdID. The data's runtime type picks
        /// the overload, and each overload does nothing unless its own panel is active, so a change
        /// of command type does not show through this method; ReloadCommandForm handles that.
        /// </summary>
        public void SetCmdData(string cmdID)
        {
            if (_cmdID != cmdID)
            {
                return;
            }

            BaseCmdData cmdData = _cmdController.GetCmdData(cmdID);
            switch (cmdData)
            {
                case CalCmdData calCmdData:
                    SetCmdData(calCmdData);
                    break;
                case TakeOffCmdData takeOffCmdData:
                    SetCmdData(takeOffCmdData);
                    break;
                case LandCmdData landCmdData:
                    SetCmdData(landCmdData);
                    break;
                case Move3DCmdData move3DCmdData:
                    SetCmdData(move3DCmdData);
                    break;
                case AroundCmdData aroundCmdData:
                    SetCmdData(aroundCmdData);
                    break;
                case AroundHCmdData aroundHCmdData:
                    SetCmdData(aroundHCmdData);
                    break;
                case AroundDCmdData aroundDCmdData:
                    SetCmdData(aroundDCmdData);
                    break;
                case BezierCurveCmdData bezierCurveCmdData:
                    SetCmdData(bezierCurveCmdData);
                    break;
                case IntDevCmdData intDevCmdData:
                    SetCmdData(intDevCmdData);
                    break;
                case RGBGradientCmdData rgbGradientCmdData:
                    // The RGB gradient overload also takes the ID, so it can look up the allowed
                    // time range.
                    SetCmdData(rgbGradientCmdData, cmdID);
                    break;
                case HSVGradientCmdData hsvGradientCmdData:
                    SetCmdData(hsvGradientCmdData);
                    break;
                case CircleCmdData circleCmdData:
                    SetCmdData(circleCmdData);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(cmdData));
            }
        }

        /// <summary>
        /// Writes a position into the active panel's target fields only; nothing is sent to
        /// ProcedureDesign. Panels are tested in a fixed order and the first active one wins.
        /// Take-off uses only z, as its height, and the plain Around panel only x and y.
        /// Calibration, landing and colour panels take no position.
        /// </summary>
        public void SetPosition(string cmdID, Vector3Int posInt)
        {
            if (_cmdID != cmdID)
            {
                return;
            }

            if (_takeOffCmd.IsActive())
            {
                _heightInput.SetTextWithoutNotify(posInt.z.ToString());
                return;
            }

            if (_move3DCmd.IsActive())
            {
                _move3DXInput.SetTextWithoutNotify(posInt.x.ToString());
                _move3DYInput.SetTextWithoutNotify(posInt.y.ToString());
                _move3DZInput.SetTextWithoutNotify(posInt.z.ToString());
                return;
            }

            if (_aroundCmd.IsActive())
            {
                _aroundXInput.SetTextWithoutNotify(posInt.x.ToString());
                _aroundYInput.SetTextWithoutNotify(posInt.y.ToString());
                return;
            }

            if (_aroundHCmd.IsActive())
            {
                _aroundHXInput.SetTextWithoutNotify(posInt.x.ToString());
                _aroundHYInput.SetTextWithoutNotify(posInt.y.ToString());
                _aroundHHeightInput.SetTextWithoutNotify(posInt.z.ToString());
                return;
            }

            if (_aroundDCmd.IsActive())
            {
                _aroundDXInput.SetTextWithoutNotify(posInt.x.ToString());
                _aroundDYInput.SetTextWithoutNotify(posInt.y.ToString());
                _aroundDHeightInput.SetTextWithoutNotify(posInt.z.ToString());
                return;
            }

            if (_bezierCurveCmd.IsActive())
            {
                _bezierXInput.SetTextWithoutNotify(posInt.x.ToString());
                _bezierYInput.SetTextWithoutNotify(posInt.y.ToString());
                _bezierZInput.SetTextWithoutNotify(posInt.z.ToString());
                return;
            }

            if (_circleCmd.IsActive())
            {
                _centerXInput.SetTextWithoutNotify(posInt.x.ToString());
                _centerYInput.SetTextWithoutNotify(posInt.y.ToString());
                _centerZInput.SetTextWithoutNotify(posInt.z.ToString());
            }
        }

        /// <summary>
        /// Shows a moved control point in the Bezier panel's inputs, and only when the ID matches
        /// and that panel is active. Bezier3Point1 and Bezier4Point1 share the point 1 inputs,
        /// since the panel has one set for both types, and Bezier4Point2 goes to point 2. Any other
        /// point type throws.
        /// </summary>
        public void SetBezierPointPosition(string cmdID, BezierPointType bezierPointType, Vector3Int posInt)
        {
            if (_cmdID != cmdID)
            {
                return;
            }

            if (_bezierCurveCmd.IsActive())
            {
                switch (bezierPointType)
                {
                    case BezierPointType.Bezier3Point1 or BezierPointType.Bezier4Point1:
                        _ctrPoint1XInput.SetTextWithoutNotify(posInt.x.ToString());
                        _ctrPoint1YInput.SetTextWithoutNotify(posInt.y.ToString());
                        _ctrPoint1ZInput.SetTextWithoutNotify(posInt.z.ToString());
                        break;
                    case BezierPointType.Bezier4Point2:
                        _ctrPoint2XInput.SetTextWithoutNotify(posInt.x.ToString());
                        _ctrPoint2YInput.SetTextWithoutNotify(posInt.y.ToString());
                        _ctrPoint2ZInput.SetTextWithoutNotify(posInt.z.ToString());
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(bezierPointType), bezierPointType, null);
                }
            }
        }

        #endregion
    }
}
