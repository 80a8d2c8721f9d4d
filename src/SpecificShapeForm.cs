/*
 * Builds an editor panel that shows one shape's name, position, rotation, scale and alpha, plus
 * ring size and arc count for circle rings, and sends edits to ProcedureDesign. OnOpenForm stores
 * the ProcedureDesign and its controllers, then loads the picked shape; every handler reads the
 * current shape data through ShapeController using _shapeID. Each input handler first resets its
 * field to the stored value and then, if the text parses, sends the change through
 * ProcedureDesign. The public Set* methods refresh the fields without firing handlers, and only
 * for the loaded shape. _shapeID is -1 between ClearView and the next load, so those refreshes are
 * then ignored.
 */
using GameFramework;
using System;
using UnityEngine;
using UnityEngine.UI;
using SyriLia.Common;
using SolraDor.Design;
using UnityEngine.EventSystems;

namespace SolraDor
{
    /// <summary>
    /// 特殊形状编辑界面
    /// </summary>
    public class SpecificShapeForm : FormBase
    {
        #region 常量

        /// <summary>
        /// Number format for every scale and ring-size field, one decimal place; the scale handlers
        /// also round typed values to it.
        /// </summary>
        private const string SCALE_FORMAT = "0.0";

        #endregion

        #region 字段

        private UnityEngine.UI.Text _nameTxt;

        private UnityEngine.UI.InputField _posXInput;

        private UnityEngine.UI.InputField _posYInput;

        private UnityEngine.UI.InputField _posZInput;

        private UnityEngine.UI.InputField _angleXInput;

        private UnityEngine.UI.InputField _angleYInput;

        private UnityEngine.UI.InputField _angleZInput;

        private UnityEngine.UI.InputField _scaleXInput;

        private UnityEngine.UI.InputField _scaleYInput;

        private UnityEngine.UI.InputField _scaleZInput;

        private UnityEngine.UI.Slider _alphaSlider;

        private UnityEngine.UI.Text _alphaTxt;

        /// <summary>
        /// Container for the ring-only inputs; LoadShapeForm shows it for a circle ring and
        /// ClearView hides it.
        /// </summary>
        private UnityEngine.Transform _circleRingShape;

        private UnityEngine.UI.InputField _ringSizeInput;

        private UnityEngine.UI.InputField _ringArcNumInput;

        private ProcedureDesign _procedureDesign;

        private ShapeController _shapeController;

        private PickController _pickController;

        /// <summary>
        /// Id of the loaded shape, or -1 when none is loaded; the Set* methods compare against it.
        /// </summary>
        private int _shapeID = -1;

        /// <summary>
        /// Slider value captured when a drag may begin, so OnEndDragAlphaSliderHandler can restore
        /// it before the final call.
        /// </summary>
        private int _preAlpha;
        #endregion

        #region 重写方法

        protected override void OnClose(bool isShutdown, object userData)
        {
            base.OnClose(isShutdown, userData);

            // Resets _shapeID and hides the ring group, so a later open starts from a blank state.
            ClearView();
        }

        /// <summary>
        /// 组件初始化
        /// </summary>
        /// <param name="root"></param>
        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);

            // None of the private UI fields are assigned anywhere else in this class, so this call
            // must fill them before AddListeners uses them.
            TransformUtility.RecursionSetValue(root, this);
        }

        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);

            _posXInput.onEndEdit.AddListener(OnEndEditPosXInputHandler);
            _posYInput.onEndEdit.AddListener(OnEndEditPosYInputHandler);
            _posZInput.onEndEdit.AddListener(OnEndEditPosZInputHandler);
            _angleXInput.onEndEdit.AddListener(OnEndEditAngleXInputHandler);
            _angleYInput.onEndEdit.AddListener(OnEndEditAngleYInputHandler);
            _angleZInput.onEndEdit.AddListener(OnEndEditAngleZInputHandler);
            _scaleXInput.onEndEdit.AddListener(OnEndEditScaleXInputHandler);
            _scaleYInput.onEndEdit.AddListener(OnEndEditScaleYInputHandler);
            _scaleZInput.onEndEdit.AddListener(OnEndEditScaleZInputHandler);

            _alphaSlider.onValueChanged.AddListener(OnValueChangedAlphaSliderHandler);
            // Pointer-down on the slider records the starting alpha, and the end of the drag uses
            // it.
            _alphaSlider.AddEventTriggerHandler(EventTriggerType.InitializePotentialDrag, OnInitializePotentialDragAlphaSliderHandler);
            _alphaSlider.AddEventTriggerHandler(EventTriggerType.EndDrag, OnEndDragAlphaSliderHandler);

            _ringSizeInput.onEndEdit.AddListener(OnEndEditRingSizeInputHandler);
            _ringArcNumInput.onEndEdit.AddListener(OnEndEditRingArcNumInputHandler);
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);
            // RemoveAllListeners drops every listener on these events, including any that were not
            // added by AddListeners.
            _posXInput.onEndEdit.RemoveAllListeners();
            _posYInput.onEndEdit.RemoveAllListeners();
            _posZInput.onEndEdit.RemoveAllListeners();
            _angleXInput.onEndEdit.RemoveAllListeners();
            _angleYInput.onEndEdit.RemoveAllListeners();
            _angleZInput.onEndEdit.RemoveAllListeners();
            _scaleXInput.onEndEdit.RemoveAllListeners();
            _scaleYInput.onEndEdit.RemoveAllListeners();
            _scaleZInput.onEndEdit.RemoveAllListeners();

            _alphaSlider.onValueChanged.RemoveAllListeners();
            _alphaSlider.RemoveAllEventTriggerHandlers();

            _ringSizeInput.onEndEdit.RemoveAllListeners();
            _ringArcNumInput.onEndEdit.RemoveAllListeners();
        }
        #endregion

        #region 方法

        /// <summary>
        /// Fills every field from the stored shape without firing change events. Position goes
        /// through ToCommandVector3Int, angles through ToRightHand and then integers, and scale
        /// through ToRightHand.
        /// </summary>
        private void LoadShapeForm(int shapeID)
        {
            _shapeID = shapeID;
            BaseSpecificShape baseSpecificShape = _shapeController.GetShapeDatum(shapeID).Item2;
            Vector3Int commandPosition = GameUtility.ToCommandVector3Int(baseSpecificShape.Position);
            Vector3Int commandEulerAngle = baseSpecificShape.EulerAngle.ToRightHand().ToVector3Int();
            Vector3 scale = baseSpecificShape.Scale.ToRightHand();

            _nameTxt.text = GameEntry.LocalizationComponent.GetString(baseSpecificShape.SpecificShapeType);
            _posXInput.SetTextWithoutNotify(commandPosition.x.ToString());
            _posYInput.SetTextWithoutNotify(commandPosition.y.ToString());
            _posZInput.SetTextWithoutNotify(commandPosition.z.ToString());
            _angleXInput.SetTextWithoutNotify(commandEulerAngle.x.ToString());
            _angleYInput.SetTextWithoutNotify(commandEulerAngle.y.ToString());
            _angleZInput.SetTextWithoutNotify(commandEulerAngle.z.ToString());
            _scaleXInput.SetTextWithoutNotify(scale.x.ToString(SCALE_FORMAT));
            _scaleYInput.SetTextWithoutNotify(scale.y.ToString(SCALE_FORMAT));
            _scaleZInput.SetTextWithoutNotify(scale.z.ToString(SCALE_FORMAT));
            _alphaSlider.SetValueWithoutNotify(baseSpecificShape.Alpha);
            _alphaTxt.text = $"{baseSpecificShape.Alpha} %";
            // Only CircleRing is handled. Any other type, or a CircleRing type whose data is not a
            // CircleRingShape, throws after the common fields are already filled.
            switch (baseSpecificShape.SpecificShapeType)
            {
                case E_SpecificShapeType.CircleRing:
                    if (baseSpecificShape is CircleRingShape _circleRingShapeData)
                    {
                        _circleRingShape.SetActive(true);
                        // Ring size is shown as the X scale, which matches what
                        // OnEndEditRingSizeInputHandler writes to X and Y.
                        _ringSizeInput.SetTextWithoutNotify(scale.x.ToString(SCALE_FORMAT));
                        _ringArcNumInput.SetTextWithoutNotify(_circleRingShapeData.ArcNum.ToString());
                        return;
                    }
                    throw new ArgumentOutOfRangeException();
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        private void ClearView()
        {
            // -1 makes every public Set* call return early until LoadShapeForm sets a real id.
            _shapeID = -1;
            _circleRingShape.SetActive(false);
        }

        private void OnEndEditPosXInputHandler(string value)
        {
            // Starts from the stored position, so only X changes and Y and Z keep their stored
            // values.
            Vector3Int commandPosition = GameUtility.ToCommandVector3Int(_shapeController.GetShapeDatum(_shapeID).Item2.Position);
            // The field is reset to the stored value before parsing, so unparsable text reverts. A
            // new value shows only once SetPosition is called with it.
            _posXInput.SetTextWithoutNotify(commandPosition.x.ToString());
            // If parsing fails, nothing is sent and the field keeps the stored coordinate.
            if (GameUtility.TryToIntWithCur(value, out int num))
            {
                commandPosition.x = num;
                _procedureDesign.SetShapePosition(_shapeID, commandPosition);
            }
        }

        private void OnEndEditPosYInputHandler(string value)
        {
            Vector3Int commandPosition = GameUtility.ToCommandVector3Int(_shapeController.GetShapeDatum(_shapeID).Item2.Position);
            _posYInput.SetTextWithoutNotify(commandPosition.y.ToString());
            if (GameUtility.TryToIntWithCur(value, out int num))
            {
                commandPosition.y = num;
                _procedureDesign.SetShapePosition(_shapeID, commandPosition);
            }
        }

        private void OnEndEditPosZInputHandler(string value)
        {
            Vector3Int commandPosition = GameUtility.ToCommandVector3Int(_shapeController.GetShapeDatum(_shapeID).Item2.Position);
            _posZInput.SetTextWithoutNotify(commandPosition.z.ToString());
            if (GameUtility.TryToIntWithCur(value, out int num))
            {
                commandPosition.z = num;
                _procedureDesign.SetShapePosition(_shapeID, commandPosition);
            }
        }

        private void OnEndEditAngleXInputHandler(string value)
        {
            // Reads the stored angle converted the same way LoadShapeForm converts it, so
            // unchanged axes are sent back as the panel shows them.
            Vector3Int commandRotation = _shapeController.GetShapeDatum(_shapeID).Item2.EulerAngle.ToRightHand().ToVector3Int();
            _angleXInput.SetTextWithoutNotify(commandRotation.x.ToString());
            if (GameUtility.TryToIntWithCur(value, out int num))
            {
                commandRotation.x = num;
                _procedureDesign.SetShapeAngle(_shapeID, commandRotation);
            }
        }

        private void OnEndEditAngleYInputHandler(string value)
        {
            Vector3Int commandRotation = _shapeController.GetShapeDatum(_shapeID).Item2.EulerAngle.ToRightHand().ToVector3Int();
            _angleYInput.SetTextWithoutNotify(commandRotation.y.ToString());
            if (GameUtility.TryToIntWithCur(value, out int num))
            {
                commandRotation.y = num;
                _procedureDesign.SetShapeAngle(_shapeID, commandRotation);
            }
        }

        private void OnEndEditAngleZInputHandler(string value)
        {
            Vector3Int commandRotation = _shapeController.GetShapeDatum(_shapeID).Item2.EulerAngle.ToRightHand().ToVector3Int();
            _angleZInput.SetTextWithoutNotify(commandRotation.z.ToString());
            if (GameUtility.TryToIntWithCur(value, out int num))
            {
                commandRotation.z = num;
                _procedureDesign.SetShapeAngle(_shapeID, commandRotation);
            }
        }

        private void OnEndEditScaleXInputHandler(string value)
        {
            // Scale is kept as floats; only the edited axis is replaced and the other two keep
            // their stored values.
            Vector3 scale = _shapeController.GetShapeDatum(_shapeID).Item2.Scale.ToRightHand();
            _scaleXInput.SetTextWithoutNotify(scale.x.ToString(SCALE_FORMAT));
            if (GameUtility.TryToFloatWithCur(value, out float num))
            {
                // Rounds through SCALE_FORMAT, so 1.26 becomes "1.3" and is parsed back to 1.3.
                // The sent value then matches what the field can display.
                value = num.ToString(SCALE_FORMAT);
                num = GameUtility.ToFloatWithCur(value);
                scale.x = num;
                _procedureDesign.SetShapeScale(_shapeID, scale);
            }
        }

        private void OnEndEditScaleYInputHandler(string value)
        {
            Vector3 scale = _shapeController.GetShapeDatum(_shapeID).Item2.Scale.ToRightHand();
            _scaleYInput.SetTextWithoutNotify(scale.y.ToString(SCALE_FORMAT));
            if (GameUtility.TryToFloatWithCur(value, out float num))
            {
                value = num.ToString(SCALE_FORMAT);
                num = GameUtility.ToFloatWithCur(value);
                scale.y = num;
                _procedureDesign.SetShapeScale(_shapeID, scale);
            }
        }

        private void OnEndEditScaleZInputHandler(string value)
        {
            Vector3 scale = _shapeController.GetShapeDatum(_shapeID).Item2.Scale.ToRightHand();
            _scaleZInput.SetTextWithoutNotify(scale.z.ToString(SCALE_FORMAT));
            if (GameUtility.TryToFloatWithCur(value, out float num))
            {
                value = num.ToString(SCALE_FORMAT);
                num = GameUtility.ToFloatWithCur(value);
                scale.z = num;
                _procedureDesign.SetShapeScale(_shapeID, scale);
            }
        }

        #region 环

        private void OnEndEditRingSizeInputHandler(string value)
        {
            // The field is reset to the stored X scale, which is the value the ring size shows.
            Vector3 scale = _shapeController.GetShapeDatum(_shapeID).Item2.Scale.ToRightHand();
            _ringSizeInput.SetTextWithoutNotify(scale.x.ToString(SCALE_FORMAT));
            if (GameUtility.TryToFloatWithCur(value, out float num))
            {
                value = num.ToString(SCALE_FORMAT);
                num = GameUtility.ToFloatWithCur(value);
                scale.x = num;
                // Ring size drives X and Y together and leaves Z unchanged. For example, typing
                // 2.34 with stored scale (1, 1, 0.5) sends (2.3, 2.3, 0.5).
                scale.y = num;
                _procedureDesign.SetShapeScale(_shapeID, scale);
            }
        }

        private void OnEndEditRingArcNumInputHandler(string value)
        {
            // Returns early for shapes that are not circle rings, leaving the typed text in the
            // field.
            if (_shapeController.GetShapeDatum(_shapeID).Item2 is not CircleRingShape _circleRingShapeData)
            {
                return;
            }
            _ringArcNumInput.SetTextWithoutNotify(_circleRingShapeData.ArcNum.ToString());
            if (GameUtility.TryToIntWithCur(value, out int num))
            {
                // Sends only the parsed count; the field keeps the stored count until
                // SetCircleRingShape(int, int) is called.
                _procedureDesign.SetCircleRingShape(_shapeID, num);
            }
        }
        #endregion

        #region 通用

        #region 透明度
        private void OnValueChangedAlphaSliderHandler(float value)
        {
            // Fires on every slider step, always with false as the third argument. The percentage
            // text is not updated here, only in SetAlpha.
            _procedureDesign.SetShapeAlpha(_shapeID, (int)value, false);
        }
        private void OnInitializePotentialDragAlphaSliderHandler(BaseEventData eventData)
        {
            // Rounds down to an int, the same truncation used when sending values.
            _preAlpha = (int)_alphaSlider.value;
        }
        /// <summary>
        /// Ends a drag with exactly one call that uses the default third argument.
        /// </summary>
        private void OnEndDragAlphaSliderHandler(BaseEventData eventData)
        {
            int endDragAlpha = (int)_alphaSlider.value;
            // Puts the shape back to the pre-drag alpha with false, then applies the final value.
            // For example, a drag from 40 to 75 sends each step with false, then (40, false), then
            // (75).
            _procedureDesign.SetShapeAlpha(_shapeID, _preAlpha, false);
            _procedureDesign.SetShapeAlpha(_shapeID, endDragAlpha);
        }
        #endregion
        #endregion

        #endregion

        #region 外部方法

        /// <summary>
        /// The controllers must be stored before LoadShapeForm, because it and every handler read
        /// data through _shapeController. The shape loaded is the one PickController reports as
        /// selected.
        /// </summary>
        public void OnOpenForm(ProcedureDesign procedureDesign)
        {
            _procedureDesign = procedureDesign;
            _shapeController = procedureDesign.ShapeController;
            _pickController = procedureDesign.PickController;
            int selectedShapeID = _pickController.SelectedShapeID;
            LoadShapeForm(selectedShapeID);
        }

        public void ReloadShapeForm(int shapeID)
        {
            // Clearing first hides the ring group, so LoadShapeForm shows it again only if the new
            // shape is a ring.
            ClearView();
            LoadShapeForm(shapeID);
        }
        public void SetPosition(int shapeID, Vector3Int posInt)
        {
            // Ignores updates for shapes other than the loaded one, including every update while
            // _shapeID is -1.
            if (_shapeID != shapeID)
            {
                return;
            }
            _posXInput.SetTextWithoutNotify(posInt.x.ToString());
            _posYInput.SetTextWithoutNotify(posInt.y.ToString());
            _posZInput.SetTextWithoutNotify(posInt.z.ToString());
        }
        public void SetAngle(int shapeID, Vector3Int angleInt)
        {
            if (_shapeID != shapeID)
            {
                return;
            }
            _angleXInput.SetTextWithoutNotify(angleInt.x.ToString());
            _angleYInput.SetTextWithoutNotify(angleInt.y.ToString());
            _angleZInput.SetTextWithoutNotify(angleInt.z.ToString());
        }
        public void SetScale(int shapeID, Vector3 scale)
        {
            if (_shapeID != shapeID)
            {
                return;
            }
            _scaleXInput.SetTextWithoutNotify(scale.x.ToString(SCALE_FORMAT));
            _scaleYInput.SetTextWithoutNotify(scale.y.ToString(SCALE_FORMAT));
            _scaleZInput.SetTextWithoutNotify(scale.z.ToString(SCALE_FORMAT));

            // Looks up the type with the given shapeID, which equals _shapeID after the guard, so
            // the ring-size field stays in step with the X scale.
            switch (_procedureDesign.ShapeController.GetShapeDatum(shapeID).Item2.SpecificShapeType)
            {
                case E_SpecificShapeType.CircleRing:
                    _ringSizeInput.SetTextWithoutNotify(scale.x.ToString(SCALE_FORMAT));
                    break;
            }
        }
        /// <summary>
        /// The float overload updates ring size and the int overload updates arc count, so an int
        /// argument always selects the arc-count version.
        /// </summary>
        public void SetCircleRingShape(int shapeID, float ringSize)
        {
            if (_shapeID != shapeID)
            {
                return;
            }
            _ringSizeInput.SetTextWithoutNotify(ringSize.ToString(SCALE_FORMAT));
        }
        public void SetCircleRingShape(int shapeID, int arcNum)
        {
            if (_shapeID != shapeID)
            {
                return;
            }
            _ringArcNumInput.SetTextWithoutNotify(arcNum.ToString());
        }
        public void SetAlpha(int shapeID, int alpha)
        {
            if (_shapeID != shapeID)
            {
                return;
            }

            // Uses SetValueWithoutNotify so an outside update does not call
            // OnValueChangedAlphaSliderHandler and send the value back.
            _alphaSlider.SetValueWithoutNotify(alpha);
            _alphaTxt.text = $"{alpha} %";
        }

        #endregion
    }
}
