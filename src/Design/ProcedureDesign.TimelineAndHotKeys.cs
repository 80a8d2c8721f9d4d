/*
 * Drives the drone show design screen as a partial procedure class. Timeline state (_curTime,
 * _startTime, _endTime, _totalTime) is clamped by the "Only" setters, after which the public
 * setters re-pose drone entities, refresh path and command entity visibility, and reload the
 * timeline UI. Hotkey callbacks read the pick controller's current Option and dispatch by its type
 * to copy, paste, delete, duplicate, focus or selection-stepping helpers. Command removal first
 * expands a selection into ordinary and colour command ID arrays before handing them to the
 * removal overloads. SetOperation, Pause and Resume together decide when the camera and hotkeys
 * are live, and the hotkeys stay off during audio editing.
 */
using System;
using DG.Tweening;
using GameFramework.Event;
using GameFramework.Procedure;
using SyriLia.UndoRedoes;
using UnityEngine;
using UnityEngine.Networking;
using System.Linq;
using System.Transactions;
using UnityGameFramework.Runtime;
using Object = UnityEngine.Object;

namespace SolraDor.Design
{
    /// <summary>
    /// Procedure：设计界面
    /// </summary>
    public partial class ProcedureDesign : ProcedureBase
    {
        #region 删除包内命令

        /// <summary>
        /// Turns a raw selection of command IDs into the two ID arrays that the five-argument
        /// overload expects. Each ID that passes CanDelete is either an ordinary command, in which
        /// case it and every colour command attached to it are queued, or else it is looked up as a
        /// colour command and queued alone. The Contains checks keep each ID once. Example:
        /// selecting ordinary A (colours c1, c2) together with c1 yields ordinary [A] and colour
        /// [c1, c2].
        /// </summary>
        private void RemoveCmdsInPack(string ownerPackID, string[] removeCmdIDs, bool isDeltaMove)
        {
            var ordinaryCmdIDList = new System.Collections.Generic.List<string>();
            var colorCmdIDList = new System.Collections.Generic.List<string>();
            foreach (var removeCmdID in removeCmdIDs)
            {
                // Types rejected by CanDelete are skipped without notice, so both arrays may end
                // up empty.
                if (!GameUtility.CanDelete(_cmdController.GetCmdType(removeCmdID))) continue;
                var ordinaryCmd = _cmdController.GetOrdinaryCmd(removeCmdID);
                if (ordinaryCmd != null) // 普通指令 连同其颜色指令
                {
                    var ordinaryCmdID = ordinaryCmd.CmdID;
                    if (!ordinaryCmdIDList.Contains(ordinaryCmdID)) ordinaryCmdIDList.Add(ordinaryCmdID);
                    // A null ColorCmdList adds no colour IDs; the ordinary command is still
                    // queued.
                    ordinaryCmd.ColorCmdList?.ForEach(colorCmd =>
                    {
                        var colorCmdID = colorCmd.CmdID;
                        if (!colorCmdIDList.Contains(colorCmdID)) colorCmdIDList.Add(colorCmdID);
                    });
                }
                else // 颜色指令
                {
                    var colorCmdID = _cmdController.GetColorCmd(removeCmdID).CmdID;
                    if (!colorCmdIDList.Contains(colorCmdID)) colorCmdIDList.Add(colorCmdID);
                }
            }

            // Both arrays go out in a single call, and isDeltaMove is passed through unchanged.
            RemoveCmdsInPack(ownerPackID, ordinaryCmdIDList.ToArray(), colorCmdIDList.ToArray(), isDeltaMove, true);
        }

        /// <summary>
        /// Collects IDs exactly as RemoveCmdsInPack does, but wraps them as a (packID, ordinary
        /// IDs, colour IDs) tuple. It then appends the matching tuples that the command controller
        /// reports for other packs, so one batch call removes the selection and its counterparts
        /// together.
        /// </summary>
        private void BatchRemoveCmdsInPack(string ownerPackID, string[] removeCmdIDs, bool isDeltaMove)
        {
            var removeInfoList = new System.Collections.Generic.List<(string, string[], string[])>();
            var ordinaryCmdIDList = new System.Collections.Generic.List<string>();
            var colorCmdIDList = new System.Collections.Generic.List<string>();
            foreach (var removeCmdID in removeCmdIDs)
            {
                if (!GameUtility.CanDelete(_cmdController.GetCmdType(removeCmdID))) continue;
                var ordinaryCmd = _cmdController.GetOrdinaryCmd(removeCmdID);
                if (ordinaryCmd != null) // 普通指令 连同其颜色指令
                {
                    var ordinaryCmdID = ordinaryCmd.CmdID;
                    if (!ordinaryCmdIDList.Contains(ordinaryCmdID)) ordinaryCmdIDList.Add(ordinaryCmdID);
                    ordinaryCmd.ColorCmdList?.ForEach(colorCmd =>
                    {
                        var colorCmdID = colorCmd.CmdID;
                        if (!colorCmdIDList.Contains(colorCmdID)) colorCmdIDList.Add(colorCmdID);
                    });
                }
                else // 颜色指令
                {
                    var colorCmdID = _cmdController.GetColorCmd(removeCmdID).CmdID;
                    if (!colorCmdIDList.Contains(colorCmdID)) colorCmdIDList.Add(colorCmdID);
                }
            }

            // The owner pack's tuple always comes first, ahead of the tuples found in other packs.
            removeInfoList.Add((ownerPackID, ordinaryCmdIDList.ToArray(), colorCmdIDList.ToArray()));
            // 其他包内的相似指令一并删除
            removeInfoList.AddRange(_cmdController.GetSimilarRemoveCmdsInOtherPack(ownerPackID,
                ordinaryCmdIDList.ToArray(), colorCmdIDList.ToArray()));
            BatchRemoveCmdsInPack(removeInfoList.ToArray(), isDeltaMove, true);
        }

        #endregion

        #region 插入命令

        /// <summary>
        /// Decides whether a command of the given type may be inserted for a pack-level selection.
        /// Cal, TakeOff and Land are never insertable. Each flight type maps to its own flag on the
        /// option, and the three colour types share CanInsertColor. Any other type throws
        /// ArgumentOutOfRangeException, so a new CmdType must be added here.
        /// </summary>
        private static bool CanInsertCmdAfter(CmdAndPackOption cmdAndPackOption, CmdType cmdType)
        {
            switch (cmdType)
            {
                case CmdType.Cal:
                case CmdType.TakeOff:
                case CmdType.Land:
                    return false;
                case CmdType.Move3D:
                    return cmdAndPackOption.CanInsertMove3D;
                case CmdType.Around:
                    return cmdAndPackOption.CanInsertAround;
                case CmdType.AroundH:
                    return cmdAndPackOption.CanInsertAroundH;
                case CmdType.AroundD:
                    return cmdAndPackOption.CanInsertAroundD;
                case CmdType.BezierCurve:
                    return cmdAndPackOption.CanInsertBezierCurve;
                case CmdType.Circle:
                    return cmdAndPackOption.CanInsertCircle;
                case CmdType.RGBGradient:
                case CmdType.HSVGradient:
                case CmdType.IntDev:
                    return cmdAndPackOption.CanInsertColor;
                default:
                    throw new ArgumentOutOfRangeException(nameof(cmdType), cmdType, null);
            }
        }

        /// <summary>
        /// Same mapping as the CmdAndPackOption overload, applied to a selection inside one pack;
        /// the two switches must be kept in step.
        /// </summary>
        private static bool CanInsertCmdAfter(CmdInPackOption cmdInPackOption, CmdType cmdType)
        {
            switch (cmdType)
            {
                case CmdType.Cal:
                case CmdType.TakeOff:
                case CmdType.Land:
                    return false;
                case CmdType.Move3D:
                    return cmdInPackOption.CanInsertMove3D;
                case CmdType.Around:
                    return cmdInPackOption.CanInsertAround;
                case CmdType.AroundH:
                    return cmdInPackOption.CanInsertAroundH;
                case CmdType.AroundD:
                    return cmdInPackOption.CanInsertAroundD;
                case CmdType.BezierCurve:
                    return cmdInPackOption.CanInsertBezierCurve;
                case CmdType.Circle:
                    return cmdInPackOption.CanInsertCircle;
                case CmdType.RGBGradient:
                case CmdType.HSVGradient:
                case CmdType.IntDev:
                    return cmdInPackOption.CanInsertColor;
                default:
                    throw new ArgumentOutOfRangeException(nameof(cmdType), cmdType, null);
            }
        }

        /// <summary>
        /// Builds a new copied ordinary command of a flight type from that type's default content,
        /// starting at startVector3. The second vector depends on the type: Move3D gets zero, the
        /// three Around variants get (1, 0, 1), Circle gets (0, 0, 1), and BezierCurve takes none.
        /// Colour and other types throw, so only flight types may be passed.
        /// </summary>
        private static OrdinaryCmdCopied NewOrdinaryCmdCopied(string newCmdID, CmdType cmdType, Vector3 startVector3)
        {
            switch (cmdType)
            {
                case CmdType.Move3D:
                {
                    var content = DataUtility.GetDefaultMove3DCmdContent();
                    return CmdDataUtility.GenerateMove3DCmdCopied(newCmdID, startVector3, Vector3.zero, content);
                }
                case CmdType.Around:
                {
                    var content = DataUtility.GetDefaultAroundCmdContent();
                    return CmdDataUtility.GenerateAroundCmdCopied(newCmdID, startVector3, new Vector3(1f, 0f, 1f), content);
                }
                case CmdType.AroundH:
                {
                    var content = DataUtility.GetDefaultAroundHCmdContent();
                    return CmdDataUtility.GenerateAroundHCmdCopied(newCmdID, startVector3, new Vector3(1f, 0f, 1f), content);
                }
                case CmdType.AroundD:
                {
                    var content = DataUtility.GetDefaultAroundDCmdContent();
                    return CmdDataUtility.GenerateAroundDCmdCopied(newCmdID, startVector3, new Vector3(1f, 0f, 1f), content);
                }
                case CmdType.BezierCurve:
                {
                    var content = DataUtility.GetDefaultBezierCurveCmdContent();
                    return CmdDataUtility.GenerateBezierCurveCmdCopied(newCmdID, startVector3, content);
                }
                case CmdType.Circle:
                {
                    var content = DataUtility.GetDefaultCircleCmdContent();
                    return CmdDataUtility.GenerateCircleCmdCopied(newCmdID, startVector3, new Vector3(0f, 0f, 1f), content);
                }
                default:
                    throw new ArgumentOutOfRangeException(nameof(cmdType), cmdType, null);
            }
        }

        #endregion

        #region 模拟飞行时间信息

        /// <summary>
        /// Timeline values are integers in the same unit as command StartTime and EndTime. The
        /// setters below clamp them so the window [StartTime, EndTime] sits within [0, TotalTime]
        /// and CurTime falls inside that window.
        /// </summary>
        public int CurTime => _curTime;

        public int TotalTime => _totalTime;

        public int StartTime => _startTime;

        public int EndTime => _endTime;

        public int AudioTime => _audioTime;

        /// <summary>
        /// In audio edit mode the audio controller's time is moved first, and applyTime is used
        /// only there. The new time is then clamped and may widen the window. After that every
        /// drone entity is re-posed, paths and command entities are refreshed only for drones whose
        /// active command changed, and the timeline UI is reloaded.
        /// </summary>
        public void SetCurTime(int time, bool applyTime = true)
        {
            if (_operation == Operation.AudioEdit)
            {
                _audioController.SetAudioCurTime(time, applyTime);
            }
            // preTime must be read before SetCurTimeOnly overwrites _curTime, because
            // ResetPathAndCmdEntityActive compares the old and new times.
            int preTime = _curTime;
            SetCurTimeOnly(time);
            ResetAllDroneEntities(_curTime);
            ResetPathAndCmdEntityActive(preTime, _curTime);
            _uiController.ReloadTimeline(_curTime, _totalTime, _startTime, _endTime);
        }

        /// <summary>
        /// Drones are re-posed only when clamping the start pulled the current time forward; the
        /// timeline UI is reloaded in every case.
        /// </summary>
        public void SetStartTime(int startTime)
        {
            int preTime = _curTime;
            if (SetStartTimeOnly(startTime))
            {
                ResetAllDroneEntities(_curTime);
                ResetPathAndCmdEntityActive(preTime, _curTime);
            }
            _uiController.ReloadTimeline(_curTime, _totalTime, _startTime, _endTime);
        }

        /// <summary>
        /// Mirror of SetStartTime: drones are re-posed only when the new end pulled the current
        /// time back.
        /// </summary>
        public void SetEndTime(int endTime)
        {
            int preTime = _curTime;
            if (SetEndTimeOnly(endTime))
            {
                ResetAllDroneEntities(_curTime);
                ResetPathAndCmdEntityActive(preTime, _curTime);
            }
            _uiController.ReloadTimeline(_curTime, _totalTime, _startTime, _endTime);
        }

        /// <summary>
        /// Narrows the window to a given span, as HotKeyKeyTime does for a selection's time range.
        /// Drones are re-posed only when the current time had to move inside the span.
        /// </summary>
        public void SetChildTime(int startTime, int endTime)
        {
            int preTime = _curTime;
            if (SetChildTimeOnly(startTime, endTime))
            {
                ResetAllDroneEntities(_curTime);
                ResetPathAndCmdEntityActive(preTime, _curTime);
            }
            _uiController.ReloadTimeline(_curTime, _totalTime, _startTime, _endTime);
        }
        
        /// <summary>
        /// Sets the window to the full show length reported by the command controller, with the
        /// playhead at 0. No UI reload happens here.
        /// </summary>
        private void InitTimeline()
        {
            _curTime = _startTime = 0;
            _totalTime = _endTime = _cmdController.GetTotalTime();
        }

        /// <summary>
        /// Shrinking the total pulls end, start and current time inside the new length, while
        /// growing it leaves the window as it was. Example: total 1000, end 1000, start 950 shrunk
        /// to 600 gives end 600 and start min(950, 600 − MIN_DELTA_TIME). The Max(0, …) keeps start
        /// non-negative when the new end is shorter than MIN_DELTA_TIME.
        /// </summary>
        private void SetTotalTime(int totalTime)
        {
            if (totalTime < _totalTime)
            {
                _endTime = Mathf.Min(_endTime, totalTime);
                int minEndTime = _endTime - MIN_DELTA_TIME;
                minEndTime = Mathf.Max(0, minEndTime);
                _startTime = Mathf.Min(_startTime, minEndTime);
                _curTime = Mathf.Min(_curTime, totalTime);
            }
            _totalTime = totalTime;
            _uiController.ReloadTimeline(_curTime, totalTime, _startTime, _endTime);
        }

        /// <summary>
        /// Clamps to [0, TotalTime], and a time outside the window stretches the window instead of
        /// being refused. Example: with window [100, 200], time 250 gives end 250 and current 250.
        /// No entities are updated here.
        /// </summary>
        private void SetCurTimeOnly(int time)
        {
            time = Mathf.Clamp(time, 0, _totalTime);
            if (time < _startTime)
            {
                _startTime = time;
            }
            if (time > _endTime)
            {
                _endTime = time;
            }
            _curTime = time;
        }

        /// <summary>
        /// The end is first raised to start + MIN_DELTA_TIME and then capped at TotalTime, so the
        /// cap wins when the start lies near the total. The current time is pulled to the nearer
        /// edge, and the return value tells callers whether drones must be re-posed.
        /// </summary>
        private bool SetChildTimeOnly(int startTime, int endTime)
        {
            var isSetCurTime = false;
            if(endTime < startTime + MIN_DELTA_TIME) endTime = startTime + MIN_DELTA_TIME;
            if(endTime > _totalTime) endTime = _totalTime;
            if (_curTime < startTime)
            {
                _curTime = startTime;
                isSetCurTime = true;
            }
            else if (_curTime > endTime)
            {
                _curTime = endTime;
                isSetCurTime = true;
            }
            _startTime = startTime;
            _endTime = endTime;
            return isSetCurTime;
        }

        /// <summary>
        /// The start is capped at end − MIN_DELTA_TIME and then floored at 0, and the floor,
        /// applied last, prevails when the end is shorter than MIN_DELTA_TIME. Only current &lt;
        /// start is checked, since the current time already lies at or before the end.
        /// </summary>
        private bool SetStartTimeOnly(int startTime)
        {
            var isSetCurTime = false;
            if (startTime > _endTime - MIN_DELTA_TIME) startTime = _endTime - MIN_DELTA_TIME;
            if (startTime < 0) startTime = 0;
            if (_curTime < startTime)
            {
                _curTime = startTime;
                isSetCurTime = true;
            }
            _startTime = startTime;
            return isSetCurTime;
        }

        /// <summary>
        /// Mirror of SetStartTimeOnly: the end is raised to start + MIN_DELTA_TIME first, and the
        /// TotalTime cap, applied last, prevails.
        /// </summary>
        private bool SetEndTimeOnly(int endTime)
        {
            var isSetCurTime = false;
            if (endTime < _startTime + MIN_DELTA_TIME) endTime = _startTime + MIN_DELTA_TIME;
            if (endTime > _totalTime) endTime = _totalTime;
            if (_curTime > endTime)
            {
                _curTime = endTime;
                isSetCurTime = true;
            }
            _endTime = endTime;
            return isSetCurTime;
        }
        #endregion

        #region HotKey回调

        public void HotKeyDeselectAll()
        {
            _pickController.DeselectAll();
        }

        /// <summary>
        /// A selected shape always receives the axis. If a Bezier point is selected the command
        /// axes are left alone; otherwise every selected command receives the axis.
        /// </summary>
        public void HotKeySetGLAxis(GLAxis glAxis)
        {
            SetShapeGLAxis(glAxis);
            var isSetBezierPointGLAxis = SetBezierPointGLAxis(glAxis);
            if (isSetBezierPointGLAxis) return;
            SetCmdGLAxis(glAxis);
        }

        /// <summary>
        /// Packing and unpacking act only on a pack-level selection; other selection types do
        /// nothing.
        /// </summary>
        public void HotKeyPackage()
        {
            if (_pickController.Option is CmdAndPackOption cmdAndPackOption) PackageCmds(cmdAndPackOption);
        }

        public void HotKeyUnpack()
        {
            if (_pickController.Option is CmdAndPackOption cmdAndPackOption) UnpackCmds(cmdAndPackOption);
        }

        /// <summary>
        /// Copy and the two paste hotkeys pass the selection to the overload matching its option
        /// type and ignore every other type.
        /// </summary>
        public void HotKeyCopy()
        {
            var option = _pickController.Option;
            if (option is CmdAndPackOption cmdAndPackOption)
            {
                CopyCmds(cmdAndPackOption);
            }
            else if (option is CmdInPackOption cmdInPackOption)
            {
                CopyCmds(cmdInPackOption);
            }
        }
        public void HotKeyPasteValue()
        {
            var option = _pickController.Option;
            if (option is CmdAndPackOption cmdAndPackOption)
            {
                PasteValue(cmdAndPackOption);
            }
            else if (option is CmdInPackOption cmdInPackOption)
            {
                PasteValue(cmdInPackOption);
            }
        }
        public void HotKeyPasteAsNew()
        {
            var option = _pickController.Option;
            if (option is CmdAndPackOption cmdAndPackOption)
            {
                PasteAsNew(cmdAndPackOption);
            }
            else if (option is CmdInPackOption cmdInPackOption)
            {
                PasteAsNew(cmdInPackOption);
            }
        }

        /// <summary>
        /// Each option's CanDuplicate flag gates the action. Command and pack selections are not
        /// duplicated by this key.
        /// </summary>
        public void HotKeyDuplicate()
        {
            var option = _pickController.Option;
            if (option is ShapePointOption shapePointOption)
            {
                if (!shapePointOption.CanDuplicate) return;
                DuplicateShapePoint(shapePointOption.OwnerShapeID, shapePointOption.ShapePointID);
            }
            else if (option is ShapeOption shapeOption)
            {
                if (!shapeOption.CanDuplicate) return;
                DuplicateShape(shapeOption.ShapeID);
            }
            else if (option is DroneOption droneOption)
            {
                if (!droneOption.CanDuplicate) return;
                DuplicateDrone(droneOption.DroneID);
            }
        }

        /// <summary>
        /// Shape point, shape and drone deletions are gated by the option's CanDelete flag, while
        /// command selections go straight to RemoveCmds with no gate at this level.
        /// </summary>
        public void HotKeyDelete()
        {
            var option = _pickController.Option;
            if (option is ShapePointOption shapePointOption)
            {
                if (!shapePointOption.CanDelete) return;
                RemoveShapePoint(shapePointOption.OwnerShapeID, shapePointOption.ShapePointID, true); // 快捷键删除形状点
            }
            else if (option is ShapeOption shapeOption)
            {
                if (!shapeOption.CanDelete) return;
                RemoveShape(shapeOption); // 快捷键删除形状
            }
            else if (option is DroneOption droneOption)
            {
                if (!droneOption.CanDelete) return;
                RemoveDrone(droneOption.DroneID, true); // 快捷键删除无人机
            }
            else if (option is CmdAndPackOption cmdAndPackOption)
            {
                RemoveCmds(cmdAndPackOption); // 快捷键删除命令 包含包
            }
            else if (option is CmdInPackOption cmdInPackOption)
            {
                RemoveCmds(cmdInPackOption); // 快捷键删除命令 相同包内
            }
        }

        /// <summary>
        /// Pauses the camera and hotkeys before opening the form.
        /// </summary>
        public void HotKeyNewCase()
        {
            Pause();
            _uiController.OpenNewCaseForm(null);
        }

        public void HotKeyOpenCase()
        {
            Pause();
            _uiController.OpenCaseListForm(null);
        }

        public void HotKeySaveCase()
        {
            SaveCase();
        }

        public void HotKeySaveAsNew()
        {
            SaveAsNew();
        }

        public void HotKeyImportCase()
        {
            ImportAndOpenCase();
        }

        public void HotKeyExportCase()
        {
            ExportCase();
        }

        /// <summary>
        /// Undo and redo go to the design record container.
        /// </summary>
        public void HotKeyUndo()
        {
            _desRecordContainer.Undo();
        }

        public void HotKeyRedo()
        {
            _desRecordContainer.Redo();
        }

        /// <summary>
        /// Steps the playhead by deltaTime, and a negative value steps back. SetCurTime clamps the
        /// result to [0, TotalTime] and widens the window if needed.
        /// </summary>
        public void HotKeyDeltaTime(int deltaTime)
        {
            SetCurTime(_curTime + deltaTime);
        }

        /// <summary>
        /// Works out an optional focus point from the selection, where -1 IDs mean nothing is
        /// picked. For a pack-level selection the last selected command wins; when only packs are
        /// selected, the last ordinary command of the last pack is used. The camera moves only when
        /// a position was found, and an unknown option type throws.
        /// </summary>
        public void HotKeyFocusView()
        {
            Vector3? position = null;
            var option = _pickController.Option;
            if (!(option is NoneOption)) // 选中对象时
            {
                switch (option)
                {
                    case ShapeOption shapeOption: // 选中形状时
                        int shapeID = shapeOption.ShapeID;
                        if (shapeID != -1) position = _shapeController.GetShapePosition(shapeID);
                        break;
                    case ShapePointOption shapePointOption: // 选中形状点时
                        int ownerShapeID = shapePointOption.OwnerShapeID;
                        int shapePointID = shapePointOption.ShapePointID;
                        if (ownerShapeID != -1 && shapePointID != -1)
                            position = _shapeController.GetShapePointData(ownerShapeID, shapePointID).Position;
                        break;
                    case DroneOption droneOption: // 选中无人机时
                        int droneID = droneOption.DroneID;
                        if (droneID != -1) position = _droneController.GetDroneData(droneID).originalPos;
                        break;
                    case CmdAndPackOption cmdAndPackOption:
                    {
                        // 选中包和命令时
                        var packIDArr = cmdAndPackOption.PackIDs;
                        var cmdIDArr = cmdAndPackOption.CmdIDs;
                        // An empty string marks that no command was found, which leaves position
                        // null.
                        var lastCmdID = string.Empty;
                        if (cmdIDArr.Length > 0)
                        {
                            lastCmdID = cmdIDArr[^1];
                        }
                        else if (packIDArr.Length > 0)
                        {
                            var lastPackID = packIDArr[^1];
                            var cmdList = _cmdController.GetPack(lastPackID).OrdinaryCmdIDList;
                            lastCmdID = cmdList[^1];
                        }

                        if (!string.IsNullOrEmpty(lastCmdID))
                        {
                            position = _cmdController.GetCmdEntityPos(lastCmdID);
                        }

                        break;
                    }
                    case CmdInPackOption cmdInPackOption:
                    {
                        // 选中包内命令时
                        var cmdIDArr = cmdInPackOption.CmdIDs;
                        // For a selection inside a pack the last command ID in the option is
                        // focused.
                        var lastCmdID = cmdIDArr[^1];
                        if (!string.IsNullOrEmpty(lastCmdID))
                        {
                            position = _cmdController.GetCmdEntityPos(lastCmdID);
                        }

                        break;
                    }
                    default:
                        throw new ArgumentOutOfRangeException(nameof(option));
                }
            }

            if (position.HasValue)
            {
                _cameraComponent.FocusView(position.Value);
            }
        }
        
        /// <summary>
        /// Stepping to the previous or next list item is left to the UI controller. A shape point
        /// selection steps by its owner shape, and an unknown option type throws.
        /// </summary>
        public void HotKeySelectPreItem()
        {
            var option = _pickController.Option;
            if (!(option is NoneOption)) // 选中对象时
            {
                switch (option)
                {
                    case DroneOption droneOption: // 选中无人机时
                        _uiController.SelectPreDroneItem(droneOption.DroneID);
                        break;
                    case ShapeOption shapeOption: // 选中形状时
                        _uiController.SelectPreShapeItem(shapeOption.ShapeID);
                        break;
                    case ShapePointOption shapePointOption: // 选中形状点时
                        _uiController.SelectPreShapeItem(shapePointOption.OwnerShapeID);
                        break;
                    case CmdAndPackOption cmdAndPackOption: // 选中包和命令时
                        _uiController.SelectPreItem(cmdAndPackOption.OwnerDroneID,
                            cmdAndPackOption.PackIDs, cmdAndPackOption.CmdIDs);
                        break;
                    case CmdInPackOption cmdInPackOption: // 选中包内命令时
                        _uiController.SelectPreItem(cmdInPackOption.OwnerPackID, cmdInPackOption.CmdIDs);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        public void HotKeySelectNextItem()
        {
            var option = _pickController.Option;
            if (!(option is NoneOption)) // 选中对象时
            {
                switch (option)
                {
                    case DroneOption droneOption: // 选中无人机时
                        _uiController.SelectNextDroneItem(droneOption.DroneID);
                        break;
                    case ShapeOption shapeOption: // 选中形状时
                        _uiController.SelectNextShapeItem(shapeOption.ShapeID);
                        break;
                    case ShapePointOption shapePointOption: // 选中形状点时
                        _uiController.SelectNextShapeItem(shapePointOption.OwnerShapeID);
                        break;
                    case CmdAndPackOption cmdAndPackOption: // 选中包和命令时
                        _uiController.SelectNextItem(cmdAndPackOption.OwnerDroneID,
                            cmdAndPackOption.PackIDs, cmdAndPackOption.CmdIDs);
                        break;
                    case CmdInPackOption cmdInPackOption: // 选中包内命令时
                        _uiController.SelectNextItem(cmdInPackOption.OwnerPackID, cmdInPackOption.CmdIDs);
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            }
        }

        /// <summary>
        /// Pauses before opening the quick form, as the case forms do.
        /// </summary>
        public void HotKeyQuick()
        {
            Pause();
            _uiController.OpenQuickForm();
        }

        /// <summary>
        /// Fits the window to the time span of the current command selection, and does nothing when
        /// TryGetTime fails or another selection type is active.
        /// </summary>
        public void HotKeyKeyTime()
        {
            var option = _pickController.Option;
            if (option is CmdAndPackOption cmdAndPackOption)
            {
                if (TryGetTime(cmdAndPackOption, out var startTime, out var endTime)) SetChildTime(startTime, endTime);
            }
            else if (option is CmdInPackOption cmdInPackOption)
            {
                if (TryGetTime(cmdInPackOption, out var startTime, out var endTime)) SetChildTime(startTime, endTime);
            }
        }

        /// <summary>
        /// Only raises two flags; no action is taken in this method.
        /// </summary>
        public void HotKeyShapePoint()
        {
            _pressShapePointHotKey = true;
            _isUpdateShapePointHotKey = true;
        }

        public void HotKeyProjection()
        {
            _cameraComponent.SwitchProjection();
        }

        #endregion
        #region HotKey调用内部函数
        private void SetShapeGLAxis(GLAxis glAxis)
        {
            // -1 means no shape is selected.
            var shapeID = _pickController.SelectedShapeID;
            if (shapeID == -1) return;
            _shapeController.SetGLAxis(shapeID, glAxis);
        }

        private void SetCmdGLAxis(GLAxis glAxis)
        {
            // Iterates a copy of the selected ID list; an empty selection returns without calls.
            var selectedCmdIDArr = _pickController.SelectedCmdIDList.ToArray();
            if (selectedCmdIDArr.Length == 0) return;
            foreach (var cmdID in selectedCmdIDArr)
            {
                _cmdController.SetGLAxis(cmdID, glAxis);
            }
        }

        /// <summary>
        /// Returns true when a Bezier point is treated as selected, which stops HotKeySetGLAxis
        /// from also changing command axes. A null command ID together with BezierPointType.None
        /// signals that none is selected.
        /// </summary>
        private bool SetBezierPointGLAxis(GLAxis glAxis)
        {
            var (bezierCmdID, bezierPointType) = _pickController.SelectedBezierPoint;
            if (bezierCmdID == null && bezierPointType == BezierPointType.None) return false;
            _cmdController.SetGLAxis(bezierCmdID, bezierPointType, glAxis);
            return true;
        }

        /// <summary>
        /// Uses the first and last of SortedIDs, each of which may be a pack or a command. A pack
        /// contributes the start of its first ordinary command or the end of its last. Example:
        /// sorted [P, C], where P's first command starts at 100 and C ends at 400, gives (100,
        /// 400). It returns false when the list is empty or an end ID resolves to neither a pack
        /// nor an ordinary command.
        /// </summary>
        public bool TryGetTime(CmdAndPackOption cmdAndPackOption, out int startTime, out int endTime)
        {
            startTime = 0;
            endTime = 0;
            var sortedIDs = cmdAndPackOption.SortedIDs;
            if (sortedIDs.Length == 0) return false;
            var pack = _cmdController.GetPack(sortedIDs[0]);
            if (pack != null) // 第一个ID对应的是包
            {
                startTime = _cmdController.GetOrdinaryCmd(pack.OrdinaryCmdIDList[0]).StartTime;
            }
            else
            {
                var cmd = _cmdController.GetOrdinaryCmd(sortedIDs[0]);
                if (cmd != null)
                {
                    startTime = cmd.StartTime;
                }
                else
                {
                    // On a false return the outputs may already hold partial values, so callers
                    // use them only when true is returned.
                    return false;
                }
            }

            pack = _cmdController.GetPack(sortedIDs[^1]);
            if (pack != null) // 最后一个ID对应的是包
            {
                endTime = _cmdController.GetOrdinaryCmd(pack.OrdinaryCmdIDList[^1]).EndTime;
            }
            else
            {
                var cmd = _cmdController.GetOrdinaryCmd(sortedIDs[^1]);
                if (cmd != null)
                {
                    endTime = cmd.EndTime;
                }
                else
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Same idea for a selection inside one pack: the start of the first sorted command and the
        /// end of the last, or false if either is not an ordinary command.
        /// </summary>
        public bool TryGetTime(CmdInPackOption cmdInPackOption, out int startTime, out int endTime)
        {
            startTime = 0;
            endTime = 0;
            var cmdIDList = cmdInPackOption.SortedCmdIDs;
            if (cmdIDList.Length == 0) return false;
            var firstCmd = _cmdController.GetOrdinaryCmd(cmdIDList[0]);
            if (firstCmd != null)
            {
                startTime = firstCmd.StartTime;
            }
            else
            {
                return false;
            }

            var lastCmd = _cmdController.GetOrdinaryCmd(cmdIDList[^1]);
            if (lastCmd != null)
            {
                endTime = lastCmd.EndTime;
            }
            else
            {
                return false;
            }

            return true;
        }
        #endregion

        /// <summary>
        /// Keeps _isDirty and the UI's unsaved indicator in step; ExitModule reads _isDirty to
        /// decide whether to ask about saving.
        /// </summary>
        private void SetIsDirty(bool isDirty)
        {
            _isDirty = isDirty;
            _uiController.SetIsDirty(isDirty);
        }

        /// <summary>
        /// Audio edit disables hotkeys on entry, and Resume checks the operation so they stay off
        /// until ExitAudioEdit enables them again.
        /// </summary>
        private void EnterAudioEdit()
        {
            _hotKeyController.DisableHotKey();
            _uiController.EnterAudioEdit();
            _audioController.EnterAudioEdit();
        }

        private void ExitAudioEdit()
        {
            _hotKeyController.EnableHotKey();
            _uiController.ExitAudioEdit();
            _audioController.ExitAudioEdit();
        }

        /// <summary>
        /// Builds a copy of one drone: cloned drone data plus its commands grouped into packs by
        /// GetCmdAndPackCopiedList.
        /// </summary>
        private DroneCopied GetDroneCopied(int droneID)
        {
            var drone = _droneController.GetDroneData(droneID).Clone();
            var cmdAndPackCopiedList = GetCmdAndPackCopiedList(droneID);
            var copied = new DroneCopied()
            {
                DroneData = drone, CmdAndPackCopiedList = cmdAndPackCopiedList
            };
            return copied;
        }
        
        /// <summary>
        /// Walks the drone's ordinary commands in the order returned. Loose commands are copied one
        /// by one, while the first command of a pack triggers a copy of the whole pack with every
        /// command sharing its OwnerPackID. currentPackID remembers only the latest pack, so a
        /// pack's commands are expected to be consecutive. Example: [a, p1, p1, b] yields a, P1 (2
        /// commands), b.
        /// </summary>
        private System.Collections.Generic.List<BaseCopied> GetCmdAndPackCopiedList(int droneID)
        {
            var copiedList = new System.Collections.Generic.List<BaseCopied>();
            var (srcCmdArr, srcPackArr) = _cmdController.GetCmdAndPackDatas(droneID); // 获取要复制的Cmd和Pack
            var currentPackID = string.Empty;
            foreach (var ordinaryCmd in srcCmdArr) // 生成需要深拷贝的包和指令信息
            {
                var ownerPackID = ordinaryCmd.OwnerPackID;
                if (string.IsNullOrEmpty(ownerPackID)) // 处理指令
                {
                    // A loose command ends the current pack run, so a later command of the same
                    // pack starts a new pack copy.
                    currentPackID = string.Empty;
                    copiedList.Add(OrdinaryCmdCopied.Generate(ordinaryCmd));
                }
                else // 处理包
                {
                    if (currentPackID == ownerPackID) continue;
                    currentPackID = ownerPackID;
                    var pack = srcPackArr.FirstOrDefault(pack => pack.PackID == ownerPackID);
                    var cmdArr = srcCmdArr.Where(cmd => cmd.OwnerPackID == ownerPackID).ToArray();
                    copiedList.Add(PackCopied.Generate(pack, cmdArr));
                }
            }

            return copiedList;
        }

        /// <summary>
        /// Poses every drone entity at the given time.
        /// </summary>
        private void ResetAllDroneEntities(int time)
        {
            var allDroneData = _droneController.GetAllDroneDatas();
            foreach (var drone in allDroneData)
            {
                var droneID = drone.droneID;
                ResetDroneEntityValues(droneID, time);
            }
        }

        /// <summary>
        /// Position, colour and active state come from the command controller's evaluation at that
        /// time. The runtime position panel is updated only for the selected drone.
        /// </summary>
        private void ResetDroneEntityValues(int droneID, int time)
        {
            var (position, color32, isActive) = _cmdController.GetEntityValuesAtTime(droneID, time);
            _droneController.SetEntityValues(droneID, position, color32, isActive);
            if (_pickController.IsSelectedDrone(droneID)) // 展示数据面板上的运行时坐标
            {
                _uiController.SetDroneRuntimePos(position);
            }
        }

        /// <summary>
        /// Rebuilds path and command entity visibility for every drone with no change check; time
        /// defaults to 0.
        /// </summary>
        private void ReloadPathAndCmdEntityActive(int curTime = 0)
        {
            var allDroneData = _droneController.GetAllDroneDatas();
            foreach (var drone in allDroneData)
            {
                var droneID = drone.droneID;
                ReloadPathAndCmdEntityActive(droneID, curTime);
            }
        }
        
        /// <summary>
        /// _preCmdCount and _nextCmdCount bound how many commands before and after curTime are used
        /// for the path and entity visibility. The path is drawn when all paths are shown, or when
        /// single-path mode is on and this drone is selected.
        /// </summary>
        private void ReloadPathAndCmdEntityActive(int droneID, int curTime)
        {
            var pathData = _cmdController.GetPathData(droneID, curTime, _preCmdCount, _nextCmdCount);
            _cmdController.SetCmdEntityActive(droneID, curTime, _preCmdCount, _nextCmdCount);
            var showPath = _showAllPath || (_showOnePath && _pickController.IsSelectedDrone(droneID));
            _designPathComponent.ShowPath(droneID, pathData, _showLen, showPath);
        }

        /// <summary>
        /// Incremental form of ReloadPathAndCmdEntityActive. When both counts are -1 nothing is
        /// refreshed. Drones whose old and new time lie within the same command are skipped,
        /// because their path window is unchanged.
        /// </summary>
        private void ResetPathAndCmdEntityActive(int preTime, int postTime)
        {
            if (_preCmdCount == -1 && _nextCmdCount == -1) return;
            var allDroneData = _droneController.GetAllDroneDatas();
            foreach (var drone in allDroneData)
            {
                var droneID = drone.droneID;
                var inSameCmd = _cmdController.InSameCmd(droneID, preTime, postTime);
                if (inSameCmd) continue; // 在同一个命令下 跳过
                ReloadPathAndCmdEntityActive(droneID, postTime);
            }
        }

        /// <summary>
        /// 切换操作
        /// </summary>
        /// <param name="toOperation">要切换的操作</param>
        public void SetOperation(Operation toOperation)
        {
            // Entering a moving operation from None pauses the camera and hotkeys, and moving a
            // drone also activates the ground block. Audio edit enters audio mode instead of
            // pausing.
            void NoneOperationTo(Operation _toOperation)
            {
                switch (_toOperation)
                {
                    case Operation.MovingDrone:
                        Pause();
                        _groundComponent.SetBlockActive(true);
                        break;
                    case Operation.MovingCmd:
                        Pause();
                        break;
                    case Operation.MovingShape:
                        Pause();
                        break;
                    case Operation.MovingShapePoint:
                        Pause();
                        break;
                    case Operation.MovingBezierPoint:
                        Pause();
                        break;
                    case Operation.AudioEdit:
                        EnterAudioEdit();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(toOperation), toOperation, null);
                }
            }

            // Reverses NoneOperationTo: moving operations resume, the drone move also deactivates
            // the ground block, and audio edit exits audio mode.
            void ToNoneOperation(Operation _fromOperation)
            {
                switch (_fromOperation)
                {
                    case Operation.MovingDrone:
                        _groundComponent.SetBlockActive(false);
                        Resume();
                        break;
                    case Operation.MovingCmd:
                        Resume();
                        break;
                    case Operation.MovingShape:
                        Resume();
                        break;
                    case Operation.MovingShapePoint:
                        Resume();
                        break;
                    case Operation.MovingBezierPoint:
                        Resume();
                        break;
                    case Operation.AudioEdit:
                        ExitAudioEdit();
                        break;
                    default:
                        throw new ArgumentOutOfRangeException(nameof(_fromOperation), _fromOperation, null);
                }
            }
            
            // Enter and exit work runs only for transitions to or from None. A switch directly
            // between two non-None operations only changes _operation and the label, and the early
            // return keeps None from reaching the helpers' throwing default.
            if (_operation == toOperation) return; // 相同操作 不用切换
            if (_operation == Operation.None) NoneOperationTo(toOperation);
            else if (toOperation == Operation.None) ToNoneOperation(_operation);

            _operation = toOperation;
            // The operation label shown in the UI is looked up by localization from the new
            // operation.
            var operationText = _localizationComponent.GetString(toOperation);
            _uiController.SetOperation(operationText);
        }

        #region 对外接口

        /// <summary>
        /// 退出编辑接口
        /// </summary>
        /// <param name="onStart">开始编辑的回调</param>
        public void ExitModule(Action onStart = null)
        {
            // When nothing is unsaved the module is left at once. Otherwise a yes/no/cancel dialog
            // appears: yes saves and leaves from the save callback, no leaves without saving, and
            // cancel (null) stays. onStart may be null.
            if (!_isDirty)
            {
                SwitchModeToStart();
                onStart?.Invoke();
                return;
            }

            _uiComponent.ShowYesNoCancelDialog(MessageType.WhetherSaveCase, null,
                () => // 【是】：保存正在编辑的案例
                {
                    SaveCase(() =>
                    {
                        SwitchModeToStart();
                        onStart?.Invoke();
                    });
                },
                () => // 【否】：不保存
                {
                    SwitchModeToStart();
                    onStart?.Invoke();
                },
                null);
        }

        /// <summary>
        /// Shows the loading overlay with a localized message and pauses the camera and hotkeys;
        /// EndLoading hides it and resumes, so the two calls should be paired.
        /// </summary>
        public void StartLoading(MessageType messageType = MessageType.IsLoading)
        {
            var message = _localizationComponent.GetString(messageType, null);
            _uiComponent.ShowLoading(message);
            Pause();
        }

        public void EndLoading()
        {
            _uiComponent.EndLoading();
            Resume();
        }

        #endregion

        #region 暂停和恢复

        public void Pause()
        {
            // Disables camera control and hotkeys together.
            _cameraComponent.IsEnable = false;
            _hotKeyController.DisableHotKey();
        }

        public void Resume()
        {
            _cameraComponent.IsEnable = true;
            // Hotkeys stay disabled in audio edit, because EnterAudioEdit turned them off and only
            // ExitAudioEdit restores them.
            if(_operation != Operation.AudioEdit) _hotKeyController.EnableHotKey();
        }
        #endregion

        public void ResetEditOptions(BaseOption option)
        {
            // The option is applied to the clipboard controller first, so CanPasteValue and
            // CanPasteAsNew reflect the new selection before the UI edit options are set.
            _clipboardController.ApplyToClipboard(option);
            var canPasteValue = _clipboardController.CanPasteValue;
            var canPasteAsNew = _clipboardController.CanPasteAsNew;
            _uiController.SetEditOptions(option, canPasteValue, canPasteAsNew);
        }
    }
}
