/*
 * Binds a property panel to the design workflow for one shape at a time. OnOpenForm takes the
 * workflow's controllers, builds the dropdown options once and loads the picked shape.
 * LoadShapeForm then copies that shape's data into the fields, and ClearView hides the per-type
 * and key-point sections. Every edit handler follows one pattern: read the stored value, write it
 * back into its field without raising events, parse the input, and pass only a value that parsed
 * to ProcedureDesign. The public Set methods refresh single fields and drop updates for any shape
 * other than _shapeID, which is -1 while nothing is loaded.
 */
using System;
using System.Linq;
using SolraDor.Design;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using Object = UnityEngine.Object;

namespace SolraDor
{
    /// <summary>
    /// Panel whose own state is the loaded shape ID and, while a key point is shown, that point's
    /// ID. All other shape data is read back from ShapeController whenever a handler needs it
    /// rather than being cached in the form.
    /// </summary>
    public class ShapeForm : FormBase
    {
        // 缩放格式
        private const string SCALE_FORMAT = "0.0";
        // 贴图格式
        private const string TEX_FORMAT = "0.00";
        
        /// <summary>
        /// None of these UI references is assigned anywhere in this class except through the
        /// TransformUtility.RecursionSetValue call in InitComponents. AddListeners dereferences
        /// every one of them, so they must be set before listeners are added.
        /// </summary>
        private Text _nameTxt;
        private Dropdown _modeDropdown;
        private Dropdown _pivotDropdown;
        private InputField _posXInput;
        private InputField _posYInput;
        private InputField _posZInput;
        private InputField _angleXInput;
        private InputField _angleYInput;
        private InputField _angleZInput;
        private InputField _scaleXInput;
        private InputField _scaleYInput;
        private InputField _scaleZInput;
        /// <summary>
        /// One aisle field shared by all shape types; LoadShapeForm fills it from whichever shape
        /// subclass is loaded, and SetAisleNum writes it regardless of type.
        /// </summary>
        private InputField _aisleInput;

        /// <summary>
        /// Each shape type has its own grid-count section; LoadShapeForm and SetMode show the
        /// current type's section only when the shape is in Tile mode.
        /// </summary>
        private Transform _planeShape;
        private InputField _planeLInput;
        private InputField _planeWInput;

        private Transform _boxShape;
        private InputField _boxLInput;
        private InputField _boxWInput;
        private InputField _boxHInput;

        private Transform _cylinderShape;
        private InputField _cylinderArcInput;
        private InputField _cylinderHInput;

        private Transform _coneShape;
        private InputField _coneArcInput;
        private InputField _coneHInput;

        private Transform _frustumShape;
        private InputField _frustumArcInput;
        private InputField _frustumHInput;

        private Transform _sphereShape;
        private InputField _sphereLonInput;
        private InputField _sphereLatInput;

        
        /// <summary>
        /// The slider value is the alpha as a percentage; handlers truncate it with an int cast,
        /// and _alphaTxt shows it followed by a percent sign.
        /// </summary>
        private Slider _alphaSlider;
        private Text _alphaTxt;
        private Toggle _showKeyPointTog;

        private Button _texBtn;
        private Button _removeBtn;

        private InputField _tileXInput;
        private InputField _tileYInput;
        private InputField _offsetXInput;
        private InputField _offsetYInput;

        /// <summary>
        /// _pointPos holds the key-point coordinate fields; it becomes visible in ShowShapePoint
        /// and is hidden by HideShapePoint or ClearView.
        /// </summary>
        private Text _pointCountTxt;
        private Transform _pointPos;
        private InputField _pointPosXInput;
        private InputField _pointPosYInput;
        private InputField _pointPosZInput;


        /// <summary>
        /// -1 means no shape is loaded. ClearView resets it, and every public Set method ignores
        /// calls whose shape ID differs, so updates that arrive while the panel is empty are
        /// dropped.
        /// </summary>
        private int _shapeID = -1;
        /// <summary>
        /// -1 means no key point is shown; ShowShapePoint sets it, HideShapePoint resets it, and
        /// both SetShapePointPos overloads update the fields only when it matches.
        /// </summary>
        private int _shapePointID = -1;

        /// <summary>
        /// Assigned in OnOpenForm and used by every handler, so no handler may run before the form
        /// has been opened once.
        /// </summary>
        private ProcedureDesign _procedureDesign;
        private ShapeController _shapeController;
        private PickController _pickController;
        private LocalizationComponent _localizationComponent;

        # region 窗口逻辑
        /// <summary>
        /// Alpha captured when a drag may begin, so OnEndDragAlphaSliderHandler can restore it
        /// before sending the final value.
        /// </summary>
        private int _preAlpha;
        /// <summary>
        /// Set on the first open so the dropdown options are built once per form instance, not on
        /// every open.
        /// </summary>
        private bool _isLoaded;

        /// <summary>
        /// Clearing on close resets _shapeID, so the next OnOpenForm starts from a view with all
        /// sections hidden, and late Set calls for the old shape are ignored.
        /// </summary>
        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);
            ClearView();
        }

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);
            // Passes this form to the recursive setter, which is the only place the UI fields can
            // receive their values; everything in AddListeners depends on this having run.
            TransformUtility.RecursionSetValue(root, this);
        }

        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);
            // Dropdowns report through onValueChanged; text fields use onEndEdit, so the workflow
            // gets one request when editing finishes, not one per keystroke.
            _modeDropdown.onValueChanged.AddListener(OnValueChangedModeDropdownHandler);
            _pivotDropdown.onValueChanged.AddListener(OnValueChangedPivotDropdownHandler);
            _aisleInput.onEndEdit.AddListener(OnEndEditAisleInputHandler);
            
            _posXInput.onEndEdit.AddListener(OnEndEditPosXInputHandler);
            _posYInput.onEndEdit.AddListener(OnEndEditPosYInputHandler);
            _posZInput.onEndEdit.AddListener(OnEndEditPosZInputHandler);

            _angleXInput.onEndEdit.AddListener(OnEndEditAngleXInputHandler);
            _angleYInput.onEndEdit.AddListener(OnEndEditAngleYInputHandler);
            _angleZInput.onEndEdit.AddListener(OnEndEditAngleZInputHandler);

            _scaleXInput.onEndEdit.AddListener(OnEndEditScaleXInputHandler);
            _scaleYInput.onEndEdit.AddListener(OnEndEditScaleYInputHandler);
            _scaleZInput.onEndEdit.AddListener(OnEndEditScaleZInputHandler);
            
            _planeLInput.onEndEdit.AddListener(OnEndEditPlaneLInputHandler);
            _planeWInput.onEndEdit.AddListener(OnEndEditPlaneWInputHandler);

            _boxLInput.onEndEdit.AddListener(OnEndEditBoxLInputHandler);
            _boxWInput.onEndEdit.AddListener(OnEndEditBoxWInputHandler);
            _boxHInput.onEndEdit.AddListener(OnEndEditBoxHInputHandler);

            _cylinderArcInput.onEndEdit.AddListener(OnEndEditCylinderArcInputHandler);
            _cylinderHInput.onEndEdit.AddListener(OnEndEditCylinderHInputHandler);
            
            _coneArcInput.onEndEdit.AddListener(OnEndEditConeArcInputHandler);
            _coneHInput.onEndEdit.AddListener(OnEndEditConeHInputHandler);
            
            _frustumArcInput.onEndEdit.AddListener(OnEndEditFrustumArcInputHandler);
            _frustumHInput.onEndEdit.AddListener(OnEndEditFrustumHInputHandler);
            
            _sphereLonInput.onEndEdit.AddListener(OnEndEditSphereLonInputHandler);
            _sphereLatInput.onEndEdit.AddListener(OnEndEditSphereLatInputHandler);
            
            // The slider has three hooks: onValueChanged sends live values,
            // InitializePotentialDrag records the starting alpha, and EndDrag restores the start
            // and commits the final value.
            _alphaSlider.onValueChanged.AddListener(OnValueChangedAlphaSliderHandler);
            _alphaSlider.AddEventTriggerHandler(EventTriggerType.InitializePotentialDrag, OnInitializePotentialDragAlphaSliderHandler);
            _alphaSlider.AddEventTriggerHandler(EventTriggerType.EndDrag, OnEndDragAlphaSliderHandler);
            
            _showKeyPointTog.onValueChanged.AddListener(OnValueChangedShowKeyPointTogHandler);

            _texBtn.onClick.AddListener(OnClickTexBtnHandler);
            _removeBtn.onClick.AddListener(OnClickRemoveBtnHandler);
            _tileXInput.onEndEdit.AddListener(OnEndEditTileXInputHandler);
            _tileYInput.onEndEdit.AddListener(OnEndEditTileYInputHandler);
            _offsetXInput.onEndEdit.AddListener(OnEndEditOffsetXInputHandler);
            _offsetYInput.onEndEdit.AddListener(OnEndEditOffsetYInputHandler);

            _pointPosXInput.onEndEdit.AddListener(OnEndPointPosXInputHandler);
            _pointPosYInput.onEndEdit.AddListener(OnEndPointPosYInputHandler);
            _pointPosZInput.onEndEdit.AddListener(OnEndPointPosZInputHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);
            // RemoveAllListeners clears every runtime listener on these events, not only the ones
            // AddListeners added; RemoveAllEventTriggerHandlers likewise drops both drag hooks on
            // the slider.
            _modeDropdown.onValueChanged.RemoveAllListeners();
            _pivotDropdown.onValueChanged.RemoveAllListeners();
            _aisleInput.onEndEdit.RemoveAllListeners();

            _posXInput.onEndEdit.RemoveAllListeners();
            _posYInput.onEndEdit.RemoveAllListeners();
            _posZInput.onEndEdit.RemoveAllListeners();

            _angleXInput.onEndEdit.RemoveAllListeners();
            _angleYInput.onEndEdit.RemoveAllListeners();
            _angleZInput.onEndEdit.RemoveAllListeners();

            _scaleXInput.onEndEdit.RemoveAllListeners();
            _scaleYInput.onEndEdit.RemoveAllListeners();
            _scaleZInput.onEndEdit.RemoveAllListeners();
            
            _planeLInput.onEndEdit.RemoveAllListeners();
            _planeWInput.onEndEdit.RemoveAllListeners();
            
            _boxLInput.onEndEdit.RemoveAllListeners();
            _boxWInput.onEndEdit.RemoveAllListeners();
            _boxHInput.onEndEdit.RemoveAllListeners();
            
            _cylinderArcInput.onEndEdit.RemoveAllListeners();
            _cylinderHInput.onEndEdit.RemoveAllListeners();
            
            _coneArcInput.onEndEdit.RemoveAllListeners();
            _coneHInput.onEndEdit.RemoveAllListeners();
            
            _frustumArcInput.onEndEdit.RemoveAllListeners();
            _frustumHInput.onEndEdit.RemoveAllListeners();
            
            _sphereLonInput.onEndEdit.RemoveAllListeners();
            _sphereLatInput.onEndEdit.RemoveAllListeners();
            
            _alphaSlider.onValueChanged.RemoveAllListeners();
            _alphaSlider.RemoveAllEventTriggerHandlers();
            
            _showKeyPointTog.onValueChanged.RemoveAllListeners();

            _texBtn.onClick.RemoveAllListeners();
            _removeBtn.onClick.RemoveAllListeners();
            _tileXInput.onEndEdit.RemoveAllListeners();
            _tileYInput.onEndEdit.RemoveAllListeners();
            _offsetXInput.onEndEdit.RemoveAllListeners();
            _offsetYInput.onEndEdit.RemoveAllListeners();

            _pointPosXInput.onEndEdit.RemoveAllListeners();
            _pointPosYInput.onEndEdit.RemoveAllListeners();
            _pointPosZInput.onEndEdit.RemoveAllListeners();
        }
        #region Dropdown Init
        /// <summary>
        /// 下拉菜单初始化
        /// </summary>
        private void InitDropdown()
        {
            // Options are cleared first so a rebuild cannot append duplicates. An option's index
            // is its enum value's position in Enum.GetValues order, which is sorted by value. The
            // dropdown handlers cast the index straight back to the enum, so this mapping holds
            // only while Mode and ShapePivot values run 0, 1, 2 and so on without gaps. For
            // example, with values 0, 1 and 3, picking the third option would be cast to 2.
            _modeDropdown.ClearOptions();
            // Each label is the localized string for its enum value, fetched through the component
            // set in OnOpenForm.
            var dropDownOptions = System.Enum.GetValues(typeof(Mode))
                .Cast<Mode>()
                .Select(mode => _localizationComponent.GetString(mode))
                .ToList();
            _modeDropdown.AddOptions(dropDownOptions);

            _pivotDropdown.ClearOptions();
            dropDownOptions = System.Enum.GetValues(typeof(ShapePivot))
                .Cast<ShapePivot>()
                .Select(pivot => _localizationComponent.GetString(pivot))
                .ToList();
            _pivotDropdown.AddOptions(dropDownOptions);
        }
        #endregion
        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="shapePointID"></param>
        private void LoadShapeForm(int shapeID, int shapePointID)
        {
            // The shape is loaded first because ShowShapePoint acts only when _shapeID already
            // equals the owner ID. A point ID of -1 means no point is picked, and then the point
            // section is left as ClearView or the previous state left it.
            LoadShapeForm(shapeID);
            if (shapePointID != -1)
            {
                ShowShapePoint(shapeID, shapePointID);
            }
        }
        /// <summary>
        /// 加载
        /// </summary>
        /// <param name="shapeID"></param>
        private void LoadShapeForm(int shapeID)
        {
            // _shapeID is set before any field is written; the first item of GetShapeDatum's tuple
            // is the shape object every later step reads.
            _shapeID = shapeID;
            var baseShape = _shapeController.GetShapeDatum(shapeID).Item1;
            var posInt = baseShape.Position.ToCommandVector3Int();
            // Angles are shown after ToRightHand conversion and conversion to integers; the angle
            // handlers repeat the same chain, so the two axes not being edited are sent back in
            // the form they were shown in.
            var angleInt = baseShape.EulerAngle.ToRightHand().ToVector3Int();
            // 修正缩放的显示值
            var scale =  baseShape.Scale.ToRightHand();
            // 基础数据
            _nameTxt.text = GameEntry.LocalizationComponent.GetString(baseShape.ShapeType);
            // The WithoutNotify setters keep loading from firing the edit handlers, which would
            // otherwise send every loaded value back to the workflow as an edit.
            _modeDropdown.SetValueWithoutNotify((int)baseShape.Mode);
            _pivotDropdown.SetValueWithoutNotify((int)baseShape.ShapePivot);
            _posXInput.SetTextWithoutNotify(posInt.x.ToString());
            _posYInput.SetTextWithoutNotify(posInt.y.ToString());
            _posZInput.SetTextWithoutNotify(posInt.z.ToString());
            _angleXInput.SetTextWithoutNotify(angleInt.x.ToString());
            _angleYInput.SetTextWithoutNotify(angleInt.y.ToString());
            _angleZInput.SetTextWithoutNotify(angleInt.z.ToString());
            _scaleXInput.SetTextWithoutNotify(scale.x.ToString(SCALE_FORMAT));
            _scaleYInput.SetTextWithoutNotify(scale.y.ToString(SCALE_FORMAT));
            _scaleZInput.SetTextWithoutNotify(scale.z.ToString(SCALE_FORMAT));
            // 透明度
            _alphaSlider.SetValueWithoutNotify(baseShape.Alpha);
            // An alpha of 40, for example, is shown as 40 %.
            _alphaTxt.text = $"{baseShape.Alpha} %";
            // The toggle means the key points are shown, so it holds the inverse of HideKeyPoint.
            _showKeyPointTog.SetIsOnWithoutNotify(!baseShape.HideKeyPoint);
            // 贴图
            var texture = baseShape.ShapeTexture;
            // The remove button is visible only while the shape has a non-empty texture ID.
            _removeBtn.SetActive(!string.IsNullOrEmpty(texture.TextureID));
            _tileXInput.SetTextWithoutNotify(texture.TilingX.ToString(TEX_FORMAT));
            _tileYInput.SetTextWithoutNotify(texture.TilingY.ToString(TEX_FORMAT));
            _offsetXInput.SetTextWithoutNotify(texture.OffsetX.ToString(TEX_FORMAT));
            _offsetYInput.SetTextWithoutNotify(texture.OffsetY.ToString(TEX_FORMAT));
            // 形状
            _pointCountTxt.text = baseShape.ShapePoints.Count.ToString();
            // Grid-count sections are visible only in Tile mode; in any other mode the current
            // type's section is hidden.
            var isMode = baseShape.Mode == Mode.Tile;
            // Each case fills its section and returns. A type not listed, or a ShapeType that
            // disagrees with the object's class, such as Plane on an object that is not a
            // PlaneShape, falls through to the throw below.
            switch (baseShape.ShapeType)
            {
                case ShapeType.Plane:
                    if (baseShape is PlaneShape plane)
                    {
                        _planeShape.SetActive(isMode);
                        _planeLInput.SetTextWithoutNotify(plane.LenNum.ToString());
                        _planeWInput.SetTextWithoutNotify(plane.WidthNum.ToString());
                        _aisleInput.SetTextWithoutNotify(plane.AisleNum.ToString());
                        return;
                    }
                    break;
                case ShapeType.Box:
                    if (baseShape is BoxShape box)
                    {
                        _boxShape.SetActive(isMode);
                        _boxLInput.SetTextWithoutNotify(box.LenNum.ToString());
                        _boxWInput.SetTextWithoutNotify(box.WidthNum.ToString());
                        _boxHInput.SetTextWithoutNotify(box.HeightNum.ToString());
                        _aisleInput.SetTextWithoutNotify(box.AisleNum.ToString());
                        return;
                    }
                    break;
                case ShapeType.Cylinder:
                    if (baseShape is CylinderShape cylinder)
                    {
                        _cylinderShape.SetActive(isMode);
                        _cylinderArcInput.SetTextWithoutNotify(cylinder.ArcNum.ToString());
                        _cylinderHInput.SetTextWithoutNotify(cylinder.HeightNum.ToString());
                        _aisleInput.SetTextWithoutNotify(cylinder.AisleNum.ToString());
                        return;
                    }
                    break;
                case ShapeType.Cone:
                    if (baseShape is ConeShape cone)
                    {
                        _coneShape.SetActive(isMode);
                        _coneArcInput.SetTextWithoutNotify(cone.ArcNum.ToString());
                        _coneHInput.SetTextWithoutNotify(cone.HeightNum.ToString());
                        _aisleInput.SetTextWithoutNotify(cone.AisleNum.ToString());
                        return;
                    }
                    break;
                case ShapeType.Frustum:
                    if (baseShape is FrustumShape frustum)
                    {
                        _frustumShape.SetActive(isMode);
                        _frustumArcInput.SetTextWithoutNotify(frustum.ArcNum.ToString());
                        _frustumHInput.SetTextWithoutNotify(frustum.HeightNum.ToString());
                        _aisleInput.SetTextWithoutNotify(frustum.AisleNum.ToString());
                        return;
                    }
                    break;
                case ShapeType.Sphere:
                    if (baseShape is SphereShape sphere)
                    {
                        _sphereShape.SetActive(isMode);
                        _sphereLonInput.SetTextWithoutNotify(sphere.Longitude.ToString());
                        _sphereLatInput.SetTextWithoutNotify(sphere.Latitude.ToString());
                        _aisleInput.SetTextWithoutNotify(sphere.AisleNum.ToString());
                        return;
                    }
                    break;
            }
            // Reached only when no case returned; by then _shapeID and all shared fields have
            // already been written.
            throw new ArgumentOutOfRangeException();
        }
        /// <summary>
        /// 清理显示
        /// </summary>
        private void ClearView()
        {
            // Only LoadShapeForm's matching case turns a section back on, so hiding all six here
            // stops the previous shape's section from lingering when the type changes. Field texts
            // are left as they are and overwritten by the next load.
            _shapeID = -1;
            _planeShape.SetActive(false);
            _boxShape.SetActive(false);
            _cylinderShape.SetActive(false);
            _coneShape.SetActive(false);
            _frustumShape.SetActive(false);
            _sphereShape.SetActive(false);
            _pointPos.SetActive(false);
        }
        #endregion
        #region 监听

        # region 基础数据
        /// <summary>
        /// 形状基础配置算法模式改变回调
        /// </summary>
        private void OnValueChangedModeDropdownHandler(int value)
        {
            // The dropdown is put back to the stored mode before the request, so it shows a new
            // mode only once SetMode writes it. The grid section's visibility also changes there,
            // not here.
            var mode = (Mode)value;
            var baseShape = _shapeController.GetShapeDatum(_shapeID).Item1;
            _modeDropdown.SetValueWithoutNotify((int)baseShape.Mode);
            _procedureDesign.SetShapeMode(_shapeID, mode);
        }
        /// <summary>
        /// 形状基础配置定位点改变回调
        /// </summary>
        private void OnValueChangedPivotDropdownHandler(int value)
        {
            // Reverted to the stored pivot before the request; SetPivot is what displays an
            // accepted pivot.
            var pivot = (ShapePivot)value;
            var baseShape = _shapeController.GetShapeDatum(_shapeID).Item1;
            _pivotDropdown.SetValueWithoutNotify((int)baseShape.ShapePivot);
            _procedureDesign.SetShapePivot(_shapeID, pivot);
        }
        /// <summary>
        /// 形状通道数量编辑缓存
        /// </summary>
        /// <param name="value"></param>
        private void OnEndEditAisleInputHandler(string value)
        {
            // The field reverts to the stored aisle count first, so unparsable text stops here and
            // leaves the stored value showing. A number that parses is passed on without any range
            // check here, so 0 or a negative count reaches SetShapeAisleNum as typed.
            var baseShape = _shapeController.GetShapeDatum(_shapeID).Item1;
            _aisleInput.SetTextWithoutNotify(baseShape.AisleNum.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            _procedureDesign.SetShapeAisleNum(_shapeID, num);
        }
        # endregion
        #region  形状数据
        /// <summary>
        /// 形状位移X坐标修改
        /// </summary>
        private void OnEndEditPosXInputHandler(string value)
        {
            // Position is read fresh so the two untouched axes come from the stored shape, not
            // from field text that may be stale; for example, a stored (3, 0, 5) with input 7
            // sends (7, 0, 5).
            var posInt = _shapeController.GetShapeDatum(_shapeID).Item1.Position.ToCommandVector3Int();
            // Reverting first means a rejected entry leaves the stored value showing; the new
            // value appears only when SetPosition or a reload rewrites the fields.
            _posXInput.SetTextWithoutNotify(posInt.x.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            posInt.x = num;
            _procedureDesign.SetShapePosition(_shapeID, posInt);
        }
        /// <summary>
        /// 形状位移Y坐标修改
        /// </summary>
        private void OnEndEditPosYInputHandler(string value)
        {
            // Same pattern as the X handler: only Y is replaced, and X and Z come from the stored
            // position.
            var posInt = _shapeController.GetShapeDatum(_shapeID).Item1.Position.ToCommandVector3Int();
            _posYInput.SetTextWithoutNotify(posInt.y.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            posInt.y = num;
            _procedureDesign.SetShapePosition(_shapeID, posInt);
        }
        /// <summary>
        /// 形状位移Z坐标修改
        /// </summary>
        private void OnEndEditPosZInputHandler(string value)
        {
            // Only Z is replaced; X and Y come from the stored position.
            var posInt = _shapeController.GetShapeDatum(_shapeID).Item1.Position.ToCommandVector3Int();
            _posZInput.SetTextWithoutNotify(posInt.z.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            posInt.z = num;
            _procedureDesign.SetShapePosition(_shapeID, posInt);
        }
        
        /// <summary>
        /// 形状角度X角度修改
        /// </summary>
        private void OnEndEditAngleXInputHandler(string value)
        {
            // Rebuilt in the displayed right-hand integer form, so the other two axes are sent
            // exactly as they were shown.
            var angleInt = _shapeController.GetShapeDatum(_shapeID).Item1.EulerAngle
                .ToRightHand().ToVector3Int();
            _angleXInput.SetTextWithoutNotify(angleInt.x.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            angleInt.x = num;
            _procedureDesign.SetShapeAngle(_shapeID, angleInt);
        }
        /// <summary>
        /// 形状角度Y角度修改
        /// </summary>
        private void OnEndEditAngleYInputHandler(string value)
        {
            // Same pattern as the X angle handler, replacing only the Y component.
            var angleInt = _shapeController.GetShapeDatum(_shapeID).Item1.EulerAngle
                .ToRightHand().ToVector3Int();
            _angleYInput.SetTextWithoutNotify(angleInt.y.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            angleInt.y = num;
            _procedureDesign.SetShapeAngle(_shapeID, angleInt);
        }
        /// <summary>
        /// 形状角度Z角度修改
        /// </summary>
        private void OnEndEditAngleZInputHandler(string value)
        {
            // Same pattern, replacing only the Z component.
            var angleInt = _shapeController.GetShapeDatum(_shapeID).Item1.EulerAngle
                .ToRightHand().ToVector3Int();
            _angleZInput.SetTextWithoutNotify(angleInt.z.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            angleInt.z = num;
            _procedureDesign.SetShapeAngle(_shapeID, angleInt);
        }
        
        /// <summary>
        /// 形状缩放X修改
        /// </summary>
        private void OnEndEditScaleXInputHandler(string value)
        {
            // Stored scale in the displayed right-hand form, used to supply the two axes that are
            // not being edited.
            var scale = _shapeController.GetShapeDatum(_shapeID).Item1.Scale.ToRightHand();
            _scaleXInput.SetTextWithoutNotify(scale.x.ToString(SCALE_FORMAT));
            if (!GameUtility.TryToFloatWithCur(value, out var num)) return;
            // Formatting with SCALE_FORMAT and parsing back rounds the input to one decimal,
            // matching what the field can show: 1.26 becomes 1.3, and 0.04 becomes 0.0 and is sent
            // as a zero scale.
            value = num.ToString(SCALE_FORMAT);
            num = GameUtility.ToFloatWithCur(value);
            scale.x = num;
            _procedureDesign.SetShapeScale(_shapeID, scale);
        }
        /// <summary>
        /// 形状缩放Y修改
        /// </summary>
        private void OnEndEditScaleYInputHandler(string value)
        {
            // Same rounding and pattern as the X handler, replacing only Y.
            var scale = _shapeController.GetShapeDatum(_shapeID).Item1.Scale.ToRightHand();
            _scaleYInput.SetTextWithoutNotify(scale.y.ToString(SCALE_FORMAT));
            if (!GameUtility.TryToFloatWithCur(value, out var num)) return;
            value = num.ToString(SCALE_FORMAT);
            num = GameUtility.ToFloatWithCur(value);
            scale.y = num;
            _procedureDesign.SetShapeScale(_shapeID, scale);
        }
        /// <summary>
        /// 形状缩放Z修改
        /// </summary>
        private void OnEndEditScaleZInputHandler(string value)
        {
            // Same rounding and pattern as the X handler, replacing only Z.
            var scale = _shapeController.GetShapeDatum(_shapeID).Item1.Scale.ToRightHand();
            _scaleZInput.SetTextWithoutNotify(scale.z.ToString(SCALE_FORMAT));
            if (!GameUtility.TryToFloatWithCur(value, out var num)) return;
            value = num.ToString(SCALE_FORMAT);
            num = GameUtility.ToFloatWithCur(value);
            scale.z = num;
            _procedureDesign.SetShapeScale(_shapeID, scale);
        }
        
        /// <summary>
        /// 矩阵长编辑回调
        /// </summary>
        private void OnEndEditPlaneLInputHandler(string value)
        {
            // Returns without touching the field when the loaded shape is not a plane. Otherwise
            // the stored width is kept and only the length changes; for example, a stored 4 by 6
            // with input 5 requests 5 by 6.
            if (!(_shapeController.GetShapeDatum(_shapeID).Item1 is PlaneShape plane)) return;
            _planeLInput.SetTextWithoutNotify(plane.LenNum.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            _procedureDesign.SetPlaneShape(_shapeID, num, plane.WidthNum);
        }
        /// <summary>
        /// 矩阵宽编辑回调
        /// </summary>
        private void OnEndEditPlaneWInputHandler(string value)
        {
            // Mirrors the length handler: the stored length is kept and only the width is
            // replaced.
            if (!(_shapeController.GetShapeDatum(_shapeID).Item1 is PlaneShape plane)) return;
            _planeWInput.SetTextWithoutNotify(plane.WidthNum.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            _procedureDesign.SetPlaneShape(_shapeID, plane.LenNum, num);
        }
        
        /// <summary>
        /// 长方体长编辑回调
        /// </summary>
        private void OnEndEditBoxLInputHandler(string value)
        {
            // The two counts not being edited come from the stored box, so SetBoxShape always
            // receives a full length, width and height triple.
            if (!(_shapeController.GetShapeDatum(_shapeID).Item1 is BoxShape box)) return;
            _boxLInput.SetTextWithoutNotify(box.LenNum.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            _procedureDesign.SetBoxShape(_shapeID, num, box.WidthNum, box.HeightNum);
        }
        /// <summary>
        /// 长方体宽编辑回调
        /// </summary>
        private void OnEndEditBoxWInputHandler(string value)
        {
            // Replaces only the width; length and height are passed through from the stored box.
            if (!(_shapeController.GetShapeDatum(_shapeID).Item1 is BoxShape box)) return;
            _boxWInput.SetTextWithoutNotify(box.WidthNum.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            _procedureDesign.SetBoxShape(_shapeID, box.LenNum, num, box.HeightNum);
        }
        /// <summary>
        /// 长方体高编辑回调
        /// </summary>
        private void OnEndEditBoxHInputHandler(string value)
        {
            // Replaces only the height; length and width are passed through from the stored box.
            if (!(_shapeController.GetShapeDatum(_shapeID).Item1 is BoxShape box)) return;
            _boxHInput.SetTextWithoutNotify(box.HeightNum.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            _procedureDesign.SetBoxShape(_shapeID, box.LenNum, box.WidthNum, num);
        }
        
        /// <summary>
        /// 圆柱体层数编辑回调
        /// </summary>
        private void OnEndEditCylinderArcInputHandler(string value)
        {
            // ArcNum and HeightNum are always sent together, with the unedited one taken from the
            // stored cylinder.
            if (!(_shapeController.GetShapeDatum(_shapeID).Item1 is CylinderShape cylinder)) return;
            _cylinderArcInput.SetTextWithoutNotify(cylinder.ArcNum.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            _procedureDesign.SetCylinderShape(_shapeID, num, cylinder.HeightNum);
        }
        /// <summary>
        /// 圆柱体列数编辑回调
        /// </summary>
        private void OnEndEditCylinderHInputHandler(string value)
        {
            // Replaces only HeightNum and keeps the stored ArcNum.
            if (!(_shapeController.GetShapeDatum(_shapeID).Item1 is CylinderShape cylinder)) return;
            _cylinderHInput.SetTextWithoutNotify(cylinder.HeightNum.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            _procedureDesign.SetCylinderShape(_shapeID, cylinder.ArcNum, num);
        }
        
        /// <summary>
        /// 圆锥体层数编辑回调
        /// </summary>
        private void OnEndEditConeArcInputHandler(string value)
        {
            // Same pair as the cylinder: the edited ArcNum is sent with the stored HeightNum.
            if (!(_shapeController.GetShapeDatum(_shapeID).Item1 is ConeShape cone)) return;
            _coneArcInput.SetTextWithoutNotify(cone.ArcNum.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            _procedureDesign.SetConeShape(_shapeID, num, cone.HeightNum);
        }
        /// <summary>
        /// 圆锥体列数编辑回调
        /// </summary>
        private void OnEndEditConeHInputHandler(string value)
        {
            // Replaces only HeightNum and keeps the stored ArcNum.
            if (!(_shapeController.GetShapeDatum(_shapeID).Item1 is ConeShape cone)) return;
            _coneHInput.SetTextWithoutNotify(cone.HeightNum.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            _procedureDesign.SetConeShape(_shapeID, cone.ArcNum, num);
        }
        
        /// <summary>
        /// 圆台层数编辑回调
        /// </summary>
        private void OnEndEditFrustumArcInputHandler(string value)
        {
            // The edited ArcNum is sent with the stored HeightNum of the frustum.
            if (!(_shapeController.GetShapeDatum(_shapeID).Item1 is FrustumShape frustum)) return;
            _frustumArcInput.SetTextWithoutNotify(frustum.ArcNum.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            _procedureDesign.SetFrustumShape(_shapeID, num, frustum.HeightNum);
        }
        /// <summary>
        /// 圆台列数编辑回调
        /// </summary>
        private void OnEndEditFrustumHInputHandler(string value)
        {
            // Replaces only HeightNum and keeps the stored ArcNum.
            if (!(_shapeController.GetShapeDatum(_shapeID).Item1 is FrustumShape frustum)) return;
            _frustumHInput.SetTextWithoutNotify(frustum.HeightNum.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            _procedureDesign.SetFrustumShape(_shapeID, frustum.ArcNum, num);
        }
        
        /// <summary>
        /// 球体经数编辑回
        /// </summary>
        private void OnEndEditSphereLonInputHandler(string value)
        {
            // Longitude goes first and latitude second, the same argument order the latitude
            // handler below uses.
            if (!(_shapeController.GetShapeDatum(_shapeID).Item1 is SphereShape sphere)) return;
            _sphereLonInput.SetTextWithoutNotify(sphere.Longitude.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            _procedureDesign.SetSphereShape(_shapeID, num, sphere.Latitude);
        }
        /// <summary>
        /// 球体纬度编辑回调
        /// </summary>
        private void OnEndEditSphereLatInputHandler(string value)
        {
            // Replaces only the latitude and keeps the stored longitude.
            if (!(_shapeController.GetShapeDatum(_shapeID).Item1 is SphereShape sphere)) return;
            _sphereLatInput.SetTextWithoutNotify(sphere.Latitude.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            _procedureDesign.SetSphereShape(_shapeID, sphere.Longitude, num);
        }
        #endregion
        #region 形状特性
        /// <summary>
        /// 透明度值改变回调
        /// </summary>
        private void OnValueChangedAlphaSliderHandler(float value)
        {
            // Fires on every change of the slider value, with the third argument false. The value
            // is truncated to an integer, so 42.7 becomes 42. _alphaTxt is not updated here;
            // SetAlpha does that.
            _procedureDesign.SetShapeAlpha(_shapeID, (int)value, false);
        }
        /// <summary>
        /// 准备拖拽透明度调节条回调
        /// </summary>
        private void OnInitializePotentialDragAlphaSliderHandler(BaseEventData eventData)
        {
            // Captured before the drag moves the slider, so it holds the alpha the drag started
            // from.
            _preAlpha = (int)_alphaSlider.value;
        }
        /// <summary>
        /// 结束拖拽透明度调节条回调
        /// </summary>
        private void OnEndDragAlphaSliderHandler(BaseEventData eventData)
        {
            // The final value is read first. Then the shape is set back to the starting alpha with
            // false, and the final alpha is sent once with the third argument left at its default.
            // For example, a drag from 30 to 70 ends with a call for 30 followed by one for 70,
            // whatever values were passed during the drag.
            var alpha = (int)_alphaSlider.value;
            _procedureDesign.SetShapeAlpha(_shapeID, _preAlpha, false);
            _procedureDesign.SetShapeAlpha(_shapeID, alpha);
        }
        /// <summary>
        /// 是否显示关键点改变回调
        /// </summary>
        private void OnValueChangedShowKeyPointTogHandler(bool isOn)
        {
            // The toggle shows visibility, so its state is inverted into the hide flag.
            _procedureDesign.SetHideKeyPoint(_shapeID, !isOn);
        }
        #endregion
        #region Texture
        /// <summary>
        /// 选择贴图按钮点击回调
        /// </summary>
        private void OnClickTexBtnHandler()
        {
            // The import is handed to ShapeController with the current shape ID. This panel
            // changes nothing itself; the remove button is updated only through SetShapeTexture or
            // a reload.
            _shapeController.ImportTexture(_shapeID);
        }
        /// <summary>
        /// 移除贴图按钮点击回调
        /// </summary>
        private void OnClickRemoveBtnHandler()
        {
            // An empty texture ID is what LoadShapeForm and SetShapeTexture treat as no texture,
            // and they hide this button for it.
            _procedureDesign.SetShapeTexture(_shapeID, string.Empty);
        }
        /// <summary>
        /// 贴图平铺X编辑结束回调
        /// </summary>
        private void OnEndEditTileXInputHandler(string value)
        {
            // The whole texture data is read so the Y tiling can be passed through unchanged.
            var texture = _shapeController.GetShapeDatum(_shapeID).Item1.ShapeTexture;
            _tileXInput.SetTextWithoutNotify(texture.TilingX.ToString(TEX_FORMAT));
            if (!GameUtility.TryToFloatWithCur(value, out var num)) return;
            // The round trip through TEX_FORMAT rounds to two decimals, the precision the field
            // shows; for example, 1.234 becomes 1.23.
            value = num.ToString(TEX_FORMAT);
            num = GameUtility.ToFloatWithCur(value);
            _procedureDesign.SetShapeTiling(_shapeID, num, texture.TilingY);
        }
        /// <summary>
        /// 贴图平铺Y编辑结束回调
        /// </summary>
        private void OnEndEditTileYInputHandler(string value)
        {
            // Same rounding as the X handler; the stored X tiling is passed through unchanged.
            var texture = _shapeController.GetShapeDatum(_shapeID).Item1.ShapeTexture;
            _tileYInput.SetTextWithoutNotify(texture.TilingY.ToString(TEX_FORMAT));
            if (!GameUtility.TryToFloatWithCur(value, out var num)) return;
            value = num.ToString(TEX_FORMAT);
            num = GameUtility.ToFloatWithCur(value);
            _procedureDesign.SetShapeTiling(_shapeID, texture.TilingX, num);
        }
        /// <summary>
        /// 贴图偏移X编辑结束回调
        /// </summary>
        private void OnEndEditOffsetXInputHandler(string value)
        {
            // Same rounding and pattern; only the X offset changes, and the stored Y offset is
            // kept.
            var texture = _shapeController.GetShapeDatum(_shapeID).Item1.ShapeTexture;
            _offsetXInput.SetTextWithoutNotify(texture.OffsetX.ToString(TEX_FORMAT));
            if (!GameUtility.TryToFloatWithCur(value, out var num)) return;
            value = num.ToString(TEX_FORMAT);
            num = GameUtility.ToFloatWithCur(value);
            _procedureDesign.SetShapeOffset(_shapeID, num, texture.OffsetY);
        }
        /// <summary>
        /// 贴图偏移Y编辑结束回调
        /// </summary>
        private void OnEndEditOffsetYInputHandler(string value)
        {
            // Same rounding and pattern; only the Y offset changes, and the stored X offset is
            // kept.
            var texture = _shapeController.GetShapeDatum(_shapeID).Item1.ShapeTexture;
            _offsetYInput.SetTextWithoutNotify(texture.OffsetY.ToString(TEX_FORMAT));
            if (!GameUtility.TryToFloatWithCur(value, out var num)) return;
            value = num.ToString(TEX_FORMAT);
            num = GameUtility.ToFloatWithCur(value);
            _procedureDesign.SetShapeOffset(_shapeID, texture.OffsetX, num);
        }
        #endregion
        #region 关键点
        /// <summary>
        /// 显示关键点
        /// </summary>
        /// <param name="ownerShapeID"></param>
        /// <param name="shapePointID"></param>
        public void ShowShapePoint(int ownerShapeID, int shapePointID)
        {
            // Ignored unless the point belongs to the loaded shape, so a point event for another
            // shape cannot open the section; -1 means there is no point to show.
            if (_shapeID != ownerShapeID || shapePointID == -1) return;
            _pointPos.SetActive(true);
            _shapePointID = shapePointID;
            // The point's position is converted with the same integer conversion used for the
            // shape position fields.
            var posInt = _shapeController.GetShapePointData(ownerShapeID,shapePointID).Position.ToCommandVector3Int();
            _pointPosXInput.SetTextWithoutNotify(posInt.x.ToString());
            _pointPosYInput.SetTextWithoutNotify(posInt.y.ToString());
            _pointPosZInput.SetTextWithoutNotify(posInt.z.ToString());
        }
        /// <summary>
        /// 隐藏关键点
        /// </summary>
        public void HideShapePoint()
        {
            // Hiding the section and clearing _shapePointID together means SetShapePointPos no
            // longer updates the fields for the old point.
            _pointPos.SetActive(false);
            _shapePointID = -1;
        }
        
        /// <summary>
        /// 关键点改变显示
        /// </summary>
        public void SetShapePointPos(int ownerShapeID, int shapePointID, Vector3 position)
        {
            // Both IDs must match the displayed point. The Vector3 is converted the same way as in
            // ShowShapePoint, while the Vector3Int overload below writes its values directly.
            if (_shapeID != ownerShapeID || _shapePointID != shapePointID) return;
            var posInt = position.ToCommandVector3Int();
            _pointPosXInput.SetTextWithoutNotify(posInt.x.ToString());
            _pointPosYInput.SetTextWithoutNotify(posInt.y.ToString());
            _pointPosZInput.SetTextWithoutNotify(posInt.z.ToString());
        }
        /// <summary>
        /// 关键点坐标编辑
        /// </summary>
        public void SetShapePointPos(int ownerShapeID, int shapePointID, Vector3Int posInt)
        {
            // Takes values already in the displayed integer form, so no conversion is applied.
            if (_shapeID != ownerShapeID || _shapePointID != shapePointID) return;
            _pointPosXInput.SetTextWithoutNotify(posInt.x.ToString());
            _pointPosYInput.SetTextWithoutNotify(posInt.y.ToString());
            _pointPosZInput.SetTextWithoutNotify(posInt.z.ToString());
        }
        /// <summary>
        /// 关键点X坐标修改
        /// </summary>
        private void OnEndPointPosXInputHandler(string value)
        {
            // Uses _shapeID and _shapePointID as they stand. The field is reverted to the stored
            // coordinate before parsing, and the two other axes come from the stored point.
            var posInt = _shapeController.GetShapePointData(_shapeID,_shapePointID).Position.ToCommandVector3Int();
            _pointPosXInput.SetTextWithoutNotify(posInt.x.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            posInt.x = num;
            _procedureDesign.SetShapePointPos(_shapeID, _shapePointID, posInt);
        }
        /// <summary>
        /// 关键点Y坐标修改
        /// </summary>
        private void OnEndPointPosYInputHandler(string value)
        {
            // Same pattern as the X handler, replacing only the point's Y coordinate.
            var posInt = _shapeController.GetShapePointData(_shapeID,_shapePointID).Position.ToCommandVector3Int();
            _pointPosYInput.SetTextWithoutNotify(posInt.y.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            posInt.y = num;
            _procedureDesign.SetShapePointPos(_shapeID, _shapePointID, posInt);
        }
        /// <summary>
        /// 关键点Z坐标修改
        /// </summary>
        private void OnEndPointPosZInputHandler(string value)
        {
            // Same pattern, replacing only the point's Z coordinate.
            var posInt = _shapeController.GetShapePointData(_shapeID,_shapePointID).Position.ToCommandVector3Int();
            _pointPosZInput.SetTextWithoutNotify(posInt.z.ToString());
            if (!GameUtility.TryToIntWithCur(value, out var num)) return;
            posInt.z = num;
            _procedureDesign.SetShapePointPos(_shapeID, _shapePointID, posInt);
        }
        #endregion

        #endregion
        #region 事件响应
        /// <summary>
        /// 窗口开启
        /// </summary>
        public void OnOpenForm(ProcedureDesign procedureDesign)
        {
            // References are refreshed on every open, before InitDropdown, because InitDropdown
            // reads _localizationComponent and the load that follows reads _shapeController and
            // _pickController.
            _procedureDesign = procedureDesign;
            _shapeController = procedureDesign.ShapeController;
            _pickController = procedureDesign.PickController;
            _localizationComponent = GameEntry.LocalizationComponent;
            
            if (!_isLoaded)
            {
                _isLoaded = true;
                InitDropdown();
            }
            // 开始加载形状窗口
            var shapeID = _pickController.SelectedShapeID;
            var shapePointID = _pickController.SelectedShapePointID;
            LoadShapeForm(shapeID, shapePointID);
        }
        /// <summary>
        /// 重载形状
        /// </summary>
        /// <param name="shapeID"></param>
        public void ReloadShapeForm(int shapeID)
        {
            // ClearView runs first so the previous type's section and the point section are hidden
            // before the new shape is loaded.
            ClearView();
            LoadShapeForm(shapeID);
        }
        /// <summary>
        /// 重载形状
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="shapePointID"></param>
        public void ReloadShapeForm(int shapeID, int shapePointID)
        {
            // Same as the overload above, then shows the given point if it is not -1.
            ClearView();
            LoadShapeForm(shapeID, shapePointID);
        }

        /// <summary>
        /// 模式改变窗口显示
        /// </summary>
        public void SetMode(int shapeID, Mode mode)
        {
            // Updates the dropdown without firing the mode handler, then picks the loaded type's
            // section. Only that section is toggled, and a type outside the six throws.
            if (_shapeID != shapeID) return;
            _modeDropdown.SetValueWithoutNotify((int)mode);
            var shapeTran = _shapeController.GetShapeDatum(shapeID).Item1.ShapeType switch
            {
                ShapeType.Plane => _planeShape,
                ShapeType.Box => _boxShape,
                ShapeType.Cylinder => _cylinderShape,
                ShapeType.Cone => _coneShape,
                ShapeType.Frustum => _frustumShape,
                ShapeType.Sphere => _sphereShape,
                _ => throw new ArgumentOutOfRangeException()
            };
            // Visible only in Tile mode, the same rule LoadShapeForm applies.
            shapeTran.SetActive(mode == Mode.Tile);
        }
        /// <summary>
        /// 定位点改变窗口显示
        /// </summary>
        public void SetPivot(int shapeID, ShapePivot shapePivot)
        {
            if (_shapeID != shapeID) return;
            // Written without notify so the pivot handler does not send this value back as an
            // edit.
            _pivotDropdown.SetValueWithoutNotify((int)shapePivot);
        }

        public void SetAisleNum(int shapeID, int aisleNum)
        {
            if (_shapeID != shapeID) return;
            // Writes the shared aisle field whatever the loaded shape's type is.
            _aisleInput.SetTextWithoutNotify(aisleNum.ToString());
        }

        /// <summary>
        /// 形状位移修改窗口表示
        /// </summary>
        public void SetPosition(int shapeID, Vector3Int posInt)
        {
            // Receives values already in the displayed integer form and writes them as they are.
            if (_shapeID != shapeID) return;
            _posXInput.SetTextWithoutNotify(posInt.x.ToString());
            _posYInput.SetTextWithoutNotify(posInt.y.ToString());
            _posZInput.SetTextWithoutNotify(posInt.z.ToString());
        }
        /// <summary>
        /// 形状角度修改窗口表示
        /// </summary>
        public void SetAngle(int shapeID, Vector3Int angleInt)
        {
            if (_shapeID != shapeID) return;
            _angleXInput.SetTextWithoutNotify(angleInt.x.ToString());
            _angleYInput.SetTextWithoutNotify(angleInt.y.ToString());
            _angleZInput.SetTextWithoutNotify(angleInt.z.ToString());
        }
        /// <summary>
        /// 形状缩放修改窗口表示
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="scale"></param>
        public void SetScale(int shapeID, Vector3 scale)
        {
            if (_shapeID != shapeID) return;
            // Formatted to one decimal, the same as on load; for example, 1.04 shows as 1.0.
            _scaleXInput.SetTextWithoutNotify(scale.x.ToString(SCALE_FORMAT));
            _scaleYInput.SetTextWithoutNotify(scale.y.ToString(SCALE_FORMAT));
            _scaleZInput.SetTextWithoutNotify(scale.z.ToString(SCALE_FORMAT));
        }
        
        /// <summary>
        /// 矩阵修改窗口修改
        /// </summary>
        public void SetPlaneShape(int shapeID, int lenNum, int widthNum)
        {
            // Only the shape ID is checked, so these fields are written even when the plane
            // section is hidden.
            if (_shapeID != shapeID) return;
            _planeLInput.SetTextWithoutNotify(lenNum.ToString());
            _planeWInput.SetTextWithoutNotify(widthNum.ToString());
        }
        /// <summary>
        /// 修改长方体显示
        /// </summary>
        public void SetBoxShape(int shapeID, int lenNum, int widthNum, int heightNum)
        {
            if (_shapeID != shapeID) return;
            _boxLInput.SetTextWithoutNotify(lenNum.ToString());
            _boxWInput.SetTextWithoutNotify(widthNum.ToString());
            _boxHInput.SetTextWithoutNotify(heightNum.ToString());
        }

        /// <summary>
        /// 修改圆柱体显示
        /// </summary>
        public void SetCylinderShape(int shapeID, int arcNum, int heightNum)
        {
            if (_shapeID != shapeID) return;
            _cylinderArcInput.SetTextWithoutNotify(arcNum.ToString());
            _cylinderHInput.SetTextWithoutNotify(heightNum.ToString());
        }

        /// <summary>
        /// 修改圆锥显示
        /// </summary>
        public void SetConeShape(int shapeID, int arcNum, int heightNum)
        {
            if (_shapeID != shapeID) return;
            _coneArcInput.SetTextWithoutNotify(arcNum.ToString());
            _coneHInput.SetTextWithoutNotify(heightNum.ToString());
        }
        /// <summary>
        /// 修改圆台显示
        /// </summary>
        public void SetFrustumShape(int shapeID, int arcNum, int heightNum)
        {
            if (_shapeID != shapeID) return;
            _frustumArcInput.SetTextWithoutNotify(arcNum.ToString());
            _frustumHInput.SetTextWithoutNotify(heightNum.ToString());
        }

        /// <summary>
        /// 修改球体显示
        /// </summary>
        public void SetSphereShape(int shapeID, int lon, int lat)
        {
            if (_shapeID != shapeID) return;
            _sphereLonInput.SetTextWithoutNotify(lon.ToString());
            _sphereLatInput.SetTextWithoutNotify(lat.ToString());
        }

        /// <summary>
        /// 透明度改变回调
        /// </summary>
        public void SetAlpha(int shapeID, int alpha)
        {
            if (_shapeID != shapeID) return;
            // Slider and label change together here, which the live slider handler does not do.
            _alphaSlider.SetValueWithoutNotify(alpha);
            _alphaTxt.text = $"{alpha} %";
        }
        /// <summary>
        /// 是否显示关键点表示
        /// </summary>
        public void SetHideKeyPoint(int shapeID, bool hideKeyPoint)
        {
            if (_shapeID != shapeID) return;
            // Inverted because the toggle means the key points are shown.
            _showKeyPointTog.SetIsOnWithoutNotify(!hideKeyPoint);
        }
        /// <summary>
        /// 形状贴图修改显示
        /// </summary>
        public void SetShapeTiling(int shapeID, float tilingX, float tilingY)
        {
            if (_shapeID != shapeID) return;
            // Shown with two decimals, the same TEX_FORMAT the tiling handlers round to.
            _tileXInput.SetTextWithoutNotify(tilingX.ToString(TEX_FORMAT));
            _tileYInput.SetTextWithoutNotify(tilingY.ToString(TEX_FORMAT));
        }
        /// <summary>
        /// 形状贴图修改显示
        /// </summary>
        public void SetShapeOffset(int shapeID, float offsetX, float offsetY)
        {
            if (_shapeID != shapeID) return;
            // Shown with two decimals, matching the rounding in the offset handlers.
            _offsetXInput.SetTextWithoutNotify(offsetX.ToString(TEX_FORMAT));
            _offsetYInput.SetTextWithoutNotify(offsetY.ToString(TEX_FORMAT));
        }
        /// <summary>
        /// 形状贴图更换显示
        /// </summary>
        public void SetShapeTexture(int shapeID, string textureID)
        {
            if (_shapeID != shapeID) return;
            // The same non-empty rule LoadShapeForm uses for the remove button.
            _removeBtn.SetActive(!string.IsNullOrEmpty(textureID));
        }
        
        /// <summary>
        /// 改变关键点个数显示
        /// </summary>
        /// <param name="shapeID"></param>
        public void ResetPointCount(int shapeID)
        {
            if (_shapeID != shapeID) return;
            // Reads the count from the shape rather than taking it as an argument, so the label
            // shows the current number of key points.
            var baseShape = _shapeController.GetShapeDatum(shapeID).Item1;
            _pointCountTxt.text = baseShape.ShapePoints.Count.ToString();
        }
        #endregion
    }  
}
