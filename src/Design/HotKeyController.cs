/*
 * Turns per-frame hotkey and mouse input into calls on the design procedure. OnUpdate is the
 * single entry point and must be called every frame; it does nothing until EnableHotKey has been
 * called. It reads whether the pointer is over UI once per frame, and each key fires over UI only
 * if its own OverUI flag allows it. All hotkeys are fetched from the global HotKeyComponent once,
 * at construction. The timeline keys pair each key with a clone and a coroutine run by
 * MonoProcessor, so one press steps once and holding the key keeps stepping after a short delay.
 */
using System.Collections;
using UnityEngine;
using UnityGameFramework.Runtime;
using SyriLia;
using UnityEngine.Processor;

namespace SolraDor.Design
{
    public class HotKeyController
    {
        /// <summary>
        /// Receives every action; this class only decides when to call it and keeps no editor state
        /// of its own.
        /// </summary>
        private readonly ProcedureDesign _procedureDesign;
        private readonly HotKeyComponent _hotKeyComponent;
        
        private HotKey _toXAxisHotKey;
        private HotKey _toYAxisHotKey;
        private HotKey _toZAxisHotKey;
        private HotKey _toXYPlaneHotKey;
        private HotKey _toXZPlaneHotKey;
        private HotKey _toYZPlaneHotKey;
        
        private HotKey _packageHotKey;
        private HotKey _unpackHotKey;
        private HotKey _copyHotKey;
        private HotKey _pasteValueHotKey;
        private HotKey _pasteAsNewHotKey;
        private HotKey _duplicateHotKey;
        private HotKey _deleteHotKey;
        
        private HotKey _newCaseHotKey;
        private HotKey _openHotKey;
        private HotKey _saveHotKey;
        private HotKey _saveAsHotKey;
        private HotKey _importCaseHotKey;
        private HotKey _exportCaseHotKey;
        
        private HotKey _undoHotKey;
        private HotKey _redoHotKey;
        
        /// <summary>
        /// Each time key has a press twin cloned from it. The original starts a step on the first
        /// frame it is active. The twin is polled every frame, but only after the repeat delay has
        /// re-enabled it.
        /// </summary>
        private HotKey _timeIncrease;
        private HotKey _timeIncreasePress;
        private HotKey _timeDecrement;
        private HotKey _timeDecrementPress;
        /// <summary>
        /// Pending re-enable coroutines, one per direction. A new press removes the old one first,
        /// so only one timer per direction is ever queued.
        /// </summary>
        private IEnumerator _timeIncreasePressWait;
        private IEnumerator _timeDecrementPressWait;
        
        private HotKey _focusViewHotKey;
        private HotKey _selectPreItem;
        private HotKey _selectNextItem;
        private HotKey _quickHotKey;
        private HotKey _keyTimeHotKey;
        private HotKey _shapePointHotKey;
        private HotKey _projectionHotKey;
        private HotKey _pointCollisionHotKey;
        
        /// <summary>
        /// Starts false, so a new controller ignores all input until EnableHotKey is called.
        /// </summary>
        private bool _isEnable;
        
        /// <summary>
        /// GameEntry.HotKeyComponent must already be set up here, because InitHotKeys reads every
        /// key from it at once and never reads them again.
        /// </summary>
        public HotKeyController(ProcedureDesign procedureDesign)
        {
            _procedureDesign = procedureDesign;
            _hotKeyComponent = GameEntry.HotKeyComponent;
            InitHotKeys();
        }

        private void InitHotKeys()
        {
            _toXAxisHotKey          = _hotKeyComponent.GetHotKey(HotKeyID.Design_ToXAxis);
            _toYAxisHotKey          = _hotKeyComponent.GetHotKey(HotKeyID.Design_ToYAxis);
            _toZAxisHotKey          = _hotKeyComponent.GetHotKey(HotKeyID.Design_ToZAxis);
            _toXYPlaneHotKey        = _hotKeyComponent.GetHotKey(HotKeyID.Design_ToXYPlane);
            _toXZPlaneHotKey        = _hotKeyComponent.GetHotKey(HotKeyID.Design_ToXZPlane);
            _toYZPlaneHotKey        = _hotKeyComponent.GetHotKey(HotKeyID.Design_ToYZPlane);
            
            _packageHotKey          = _hotKeyComponent.GetHotKey(HotKeyID.Design_Package);
            _unpackHotKey           = _hotKeyComponent.GetHotKey(HotKeyID.Design_Unpack);
            _copyHotKey             = _hotKeyComponent.GetHotKey(HotKeyID.Design_Copy);
            _pasteValueHotKey       = _hotKeyComponent.GetHotKey(HotKeyID.Design_PasteValue);
            _pasteAsNewHotKey       = _hotKeyComponent.GetHotKey(HotKeyID.Design_PasteAsNew);
            _duplicateHotKey        = _hotKeyComponent.GetHotKey(HotKeyID.Design_Duplicate);
            _deleteHotKey           = _hotKeyComponent.GetHotKey(HotKeyID.Design_Delete);
            
            _newCaseHotKey          = _hotKeyComponent.GetHotKey(HotKeyID.Design_NewCase);
            _openHotKey             = _hotKeyComponent.GetHotKey(HotKeyID.Design_Open);
            _saveHotKey             = _hotKeyComponent.GetHotKey(HotKeyID.Design_Save);
            _saveAsHotKey           = _hotKeyComponent.GetHotKey(HotKeyID.Design_SaveAs);
            _importCaseHotKey       = _hotKeyComponent.GetHotKey(HotKeyID.Design_ImportCase);
            _exportCaseHotKey       = _hotKeyComponent.GetHotKey(HotKeyID.Design_ExportCase);
            
            _undoHotKey             = _hotKeyComponent.GetHotKey(HotKeyID.Design_Undo);
            _redoHotKey             = _hotKeyComponent.GetHotKey(HotKeyID.Design_Redo);
            
            _timeIncrease           = _hotKeyComponent.GetHotKey(HotKeyID.Design_TimeIncrease);
            // The repeat behaviour is switched on and off through this clone, and TimeIncrease
            // never touches _timeIncrease's IsEnable.
            _timeIncreasePress      = HotKeyUtility.Clone(_timeIncrease);
            _timeDecrement          = _hotKeyComponent.GetHotKey(HotKeyID.Design_TimeDecrement);
            _timeDecrementPress     = HotKeyUtility.Clone(_timeDecrement);
            
            _focusViewHotKey        = _hotKeyComponent.GetHotKey(HotKeyID.Design_FocusView);
            _selectPreItem          = _hotKeyComponent.GetHotKey(HotKeyID.Design_SelectPreItem);
            _selectNextItem         = _hotKeyComponent.GetHotKey(HotKeyID.Design_SelectNextItem);
            _quickHotKey            = _hotKeyComponent.GetHotKey(HotKeyID.Design_Quick);
            _keyTimeHotKey          = _hotKeyComponent.GetHotKey(HotKeyID.Design_KeyTime);
            _shapePointHotKey       = _hotKeyComponent.GetHotKey(HotKeyID.Design_ShapePoint);
            _projectionHotKey       = _hotKeyComponent.GetHotKey(HotKeyID.Design_Projection);
            _pointCollisionHotKey   = _hotKeyComponent.GetHotKey(HotKeyID.Design_PointCollision);
        }
        
        /// <summary>
        /// Handles a left click on empty space. Only a click that is neither over UI nor on a
        /// hovered entity clears the selection, so clicking an entity or a panel leaves it as it
        /// is.
        /// </summary>
        private void PointerWhiteSpace(bool isOverUI)
        {
            if (isOverUI || _procedureDesign.PointerEntityController.IsHoverEntity)
                return;

            if (Input.GetMouseButtonDown(0))
                _procedureDesign.HotKeyDeselectAll();
        }

        /// <summary>
        /// The key named for the Y axis sets GLAxis.Z and the one named for Z sets GLAxis.Y. The
        /// plane keys are paired the same crossed way. Change these pairs together, or keys will
        /// pick different constraints. If several keys fire in one frame, the last matching line
        /// wins.
        /// </summary>
        private void TriggerAxisHotKeys(bool isOverUI)
        {
            if (IsActiveInFrame(isOverUI, _toXAxisHotKey))
                _procedureDesign.HotKeySetGLAxis(GLAxis.X);
            
            if (IsActiveInFrame(isOverUI, _toYAxisHotKey))
                _procedureDesign.HotKeySetGLAxis(GLAxis.Z);
            
            if (IsActiveInFrame(isOverUI, _toZAxisHotKey))
                _procedureDesign.HotKeySetGLAxis(GLAxis.Y);
            
            if (IsActiveInFrame(isOverUI, _toXYPlaneHotKey))
                _procedureDesign.HotKeySetGLAxis(GLAxis.XZ);
            
            if (IsActiveInFrame(isOverUI, _toYZPlaneHotKey))
                _procedureDesign.HotKeySetGLAxis(GLAxis.YZ);
            
            if (IsActiveInFrame(isOverUI, _toXZPlaneHotKey))
                _procedureDesign.HotKeySetGLAxis(GLAxis.XY);
        }
        
        private void TriggerEditHotKeys(bool isOverUI)
        {
            if (IsActiveInFrame(isOverUI, _packageHotKey))
                _procedureDesign.HotKeyPackage();
            
            if (IsActiveInFrame(isOverUI, _unpackHotKey))
                _procedureDesign.HotKeyUnpack();
            
            if (IsActiveInFrame(isOverUI, _copyHotKey))
                _procedureDesign.HotKeyCopy();
            
            if (IsActiveInFrame(isOverUI, _pasteValueHotKey))
                _procedureDesign.HotKeyPasteValue();
            
            if (IsActiveInFrame(isOverUI, _pasteAsNewHotKey))
                _procedureDesign.HotKeyPasteAsNew();
            
            if (IsActiveInFrame(isOverUI, _duplicateHotKey))
                _procedureDesign.HotKeyDuplicate();
            
            if (IsActiveInFrame(isOverUI, _deleteHotKey))
                _procedureDesign.HotKeyDelete();
        }
        
        private void TriggerFileHotKeys(bool isOverUI)
        {
            if (IsActiveInFrame(isOverUI, _newCaseHotKey))
                _procedureDesign.HotKeyNewCase();
            
            if (IsActiveInFrame(isOverUI, _openHotKey))
                _procedureDesign.HotKeyOpenCase();
            
            if (IsActiveInFrame(isOverUI, _saveHotKey))
                _procedureDesign.HotKeySaveCase();
            
            if (IsActiveInFrame(isOverUI, _saveAsHotKey))
                _procedureDesign.HotKeySaveAsNew();
            
            if (IsActiveInFrame(isOverUI, _importCaseHotKey))
                _procedureDesign.HotKeyImportCase();
            
            if (IsActiveInFrame(isOverUI, _exportCaseHotKey))
                _procedureDesign.HotKeyExportCase();
        }

        /// <summary>
        /// Each direction first passes the same over-UI gate as IsActiveInFrame. The else gives a
        /// first-frame press priority, so the press twin cannot add a second step in that same
        /// frame.
        /// </summary>
        private void TriggerTimeHotKeys(bool isOverUI)
        {
            if (!isOverUI || _timeIncrease.OverUI)
            {
                if (_timeIncrease.IsActiveInFrame())
                    TimeIncrease();
                
                else if (_timeIncreasePress.IsActive())
                    _procedureDesign.HotKeyDeltaTime(1);
            }
            
            if (!isOverUI || _timeDecrement.OverUI)
            {
                if (_timeDecrement.IsActiveInFrame())
                    TimeDecrement();
                
                else if (_timeDecrementPress.IsActive())
                    _procedureDesign.HotKeyDeltaTime(-1);
            }
        }

        /// <summary>
        /// Steps the time once and holds off repeat for 0.2 s. Example: press at t=0 gives one
        /// step, and the twin is disabled. Hold the key, and from t=0.2 the twin re-enables and
        /// gives one step per active frame. Release and press again at t=0.1, and the old timer is
        /// removed and a fresh 0.2 s wait starts, so no repeat starts early.
        /// </summary>
        private void TimeIncrease(int deltaTime = 1)
        {
            _timeIncreasePress.IsEnable = false;
            _procedureDesign.HotKeyDeltaTime(deltaTime);
            
            // Without this removal, an earlier timer could re-enable repeat before the new 0.2 s
            // has passed.
            if (_timeIncreasePressWait != null)
                MonoProcessor.RemoveEnumerator(_timeIncreasePressWait);
            
            _timeIncreasePressWait = WaitDoAction(0.2f, () =>
            {
                _timeIncreasePress.IsEnable = true;
            });
            
            MonoProcessor.AddEnumerator(_timeIncreasePressWait);
        }

        /// <summary>
        /// Same as TimeIncrease, but it passes a negated delta and uses the decrement twin and its
        /// own timer, so the two directions never cancel each other's delay.
        /// </summary>
        private void TimeDecrement(int deltaTime = 1)
        {
            _timeDecrementPress.IsEnable = false;
            _procedureDesign.HotKeyDeltaTime(-deltaTime);
            
            if (_timeDecrementPressWait != null)
                MonoProcessor.RemoveEnumerator(_timeDecrementPressWait);
            
            _timeDecrementPressWait = WaitDoAction(0.2f, () =>
            {
                _timeDecrementPress.IsEnable = true;
            });
            
            MonoProcessor.AddEnumerator(_timeDecrementPressWait);
        }
        
        /// <summary>
        /// Waits the given time in seconds before running the action. A null action is allowed and
        /// just ends the coroutine. It only runs if something like MonoProcessor advances it.
        /// </summary>
        private static IEnumerator WaitDoAction(float second, System.Action action)
        {
            yield return new WaitForSeconds(second);
            action?.Invoke();
        }

        /// <summary>
        /// Fires only on the frame the key activates. When the pointer is over UI, the key must
        /// also have OverUI set.
        /// </summary>
        private static bool IsActiveInFrame(bool isOverUI, HotKey hotKey)
        {
            return (!isOverUI || hotKey.OverUI) && hotKey.IsActiveInFrame();
        }
        
        public void OnUpdate()
        {
            // Returning here skips everything, including the empty-space deselect click and the
            // time repeat polling. A held time key therefore steps nothing while disabled or while
            // a UI element is selected.
            if (!_isEnable || GameUtility.IsSelectedUI())
                return;
            
            // Computed once so every key this frame judges the same pointer state.
            var isOverUI = GameUtility.IsPointerOverUI();
            // Runs before the hotkeys, so in a frame with a click on empty space, the deselect
            // happens before any selection-based action below.
            PointerWhiteSpace(isOverUI);
            
            TriggerAxisHotKeys(isOverUI);
            TriggerEditHotKeys(isOverUI);
            TriggerFileHotKeys(isOverUI);
            
            if (IsActiveInFrame(isOverUI, _undoHotKey))
                _procedureDesign.HotKeyUndo();
            
            if (IsActiveInFrame(isOverUI, _redoHotKey))
                _procedureDesign.HotKeyRedo();
            
            TriggerTimeHotKeys(isOverUI);
            
            if (IsActiveInFrame(isOverUI, _focusViewHotKey))
                _procedureDesign.HotKeyFocusView();

            if (IsActiveInFrame(isOverUI, _selectPreItem))
                _procedureDesign.HotKeySelectPreItem();
            
            if (IsActiveInFrame(isOverUI, _selectNextItem))
                _procedureDesign.HotKeySelectNextItem();

            if (IsActiveInFrame(isOverUI, _quickHotKey))
                _procedureDesign.HotKeyQuick();

            if (IsActiveInFrame(isOverUI, _keyTimeHotKey))
                _procedureDesign.HotKeyKeyTime();

            // Uses IsActive instead of IsActiveInFrame, so HotKeyShapePoint is called on every
            // frame the key reports active, not once per press.
            if ((!isOverUI || _shapePointHotKey.OverUI) && _shapePointHotKey.IsActive())
                _procedureDesign.HotKeyShapePoint();
            
            if (IsActiveInFrame(isOverUI, _projectionHotKey))
                _procedureDesign.HotKeyProjection();

            // This key calls SetShapePointShowTriggerTog rather than a HotKey-prefixed method.
            if (IsActiveInFrame(isOverUI, _pointCollisionHotKey))
                _procedureDesign.SetShapePointShowTriggerTog();
        }

        /// <summary>
        /// The time-repeat timers are left alone here and in DisableHotKey, so a pending timer can
        /// still re-enable its twin while hotkeys are off.
        /// </summary>
        public void EnableHotKey()
        {
            _isEnable = true;
        }

        public void DisableHotKey()
        {
            _isEnable = false;
        }
    }
}
