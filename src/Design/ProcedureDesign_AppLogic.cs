/*
 * Applies the design editor's drone and command edits: removing and duplicating drones, renaming
 * packs, and changing single fields of take-off, move, orbit, Bezier, circle and colour commands.
 * Nearly every setter follows the same order: it reads the old value from the command data, writes
 * the new one through _cmdController and, where a duration changed, recomputes the total time. It
 * then re-evaluates the owning drone's entity at _curTime, reloads its path and command entities
 * when geometry changed and refreshes the drone tree warnings. Finally it marks the project dirty
 * and, when isRecord is true, pushes a record holding old and new values onto _desRecordContainer.
 * Calls with isRecord false apply the same change but add no record. RemoveDrone is the only
 * asynchronous path, finishing its bookkeeping in the last continuation of a task chain, and
 * SetCmdPosition maps a world position onto whichever positional field a command type has.
 */
using System;
using GameFramework;
using GameFramework.Procedure;
using SyriLia;
using SyriLia.UndoRedoes;
using SyriLia.UnityTasks;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    public partial class ProcedureDesign : ProcedureBase
    {
        /// <summary>
        /// Removes a drone in stages: it refuses at or below the minimum count, optionally
        /// snapshots the drone for undo, hides it at once, then unloads its command entities and
        /// the drone entity one after the other before cleaning up path, UI and total time. With
        /// MinDroneCount 3, three drones only show the dialog and nothing changes; with four drones
        /// the removal proceeds.
        /// </summary>
        public void RemoveDrone(int droneID, bool isRecord)
        {
            int minCount = _constantComponent.MinDroneCount;
            if (_droneController.DroneDataDic.Count <= minCount)
            {
                _uiComponent.ShowConfirmDialog(MessageType.CannotDelDrone, minCount);
                return;
            }

            // 如果需要撤回，就创建这次删除要撤回的数据
            DroneCopied droneCopied = null;
            // Stays null when the drone was not selected, so the removal record only carries a
            // deselection when one actually took place.
            IRecord deselectRecord = null;
            if (isRecord)
            {
                // 构造删除无人机的数据
                droneCopied = GetDroneCopied(droneID);
                if (_pickController.IsSelectedDrone(droneID))
                {
                    // 如果无人机被选中，要删除这次选中的数据
                    deselectRecord = _pickController.GetDeselectDroneRecord(droneID);
                    // Redo applies the deselection immediately; the same record object is later
                    // handed to RemoveDroneRecord together with the snapshot.
                    deselectRecord.Redo();
                }
            }

            // The loading state opened here is closed only in the final continuation, after both
            // unloads have completed.
            StartLoading(MessageType.IsLoading);

            // 隐藏无人机实体和指令实体
            _droneController.SetEntityValues(droneID, Vector3Int.one * 10000, Color.black, false);

            // 卸载所有指令实体
            var cmdTask = _cmdController.UnloadAllCmdsTask(droneID);

            // 最后卸载无人机实体
            cmdTask
                .ContinueWith(_ => _droneController.UnloadDroneCor(droneID))
                .ContinueWith(_ =>
                {
                    EndLoading();

                    // 刷新总时长
                    int totalTime = _cmdController.GetTotalTime();
                    // Only a shorter total time is applied here: with 120 before and 90 after, the
                    // total becomes 90; if the result is 120 or more, _totalTime is left as it is.
                    if (totalTime < _totalTime)
                    {
                        SetTotalTime(totalTime);
                    }

                    // 移除事物
                    _designPathComponent.RemovePath(droneID);
                    // Path and drone tree entry are removed only after both entities are unloaded.
                    _uiController.RemoveDrone(droneID);

                    // 修改工程是否已修改
                    SetIsDirty(true);

                    // 提示
                    string tipMsg = _localizationComponent.GetString(MessageType.DelDroneSuccessful);
                    _uiController.ShowTipMsg(tipMsg);

                    // 如果需要撤回，就记录这次删除的数据
                    if (isRecord)
                    {
                        // The record is built inside the last continuation, so it is pushed only
                        // once the whole chain has reached this point.
                        var record = new RemoveDroneRecord(this, droneCopied, deselectRecord);
                        _desRecordContainer.Record(record);
                    }
                });
        }

        /// <summary>
        /// Finds the first candidate ground position that the drone controller accepts, walking
        /// candidate indices 0, 1, 2 and so on until one is accepted or the ground returns null. It
        /// fails with a dialog when the drone count has reached MaxDroneCount or when the
        /// candidates run out; validPos is then default, so callers must check the return value.
        /// Example: index 0 rejected by CanAddDrone, index 1 accepted, so validPos is candidate 1
        /// and the result is true.
        /// </summary>
        private bool TryGetValidPos(out Vector3 validPos)
        {
            int maxCount = _constantComponent.MaxDroneCount;
            // At or above the maximum, no search is done at all.
            if (_droneController.DroneDataDic.Count >= maxCount)
            {
                _uiComponent.ShowConfirmDialog(MessageType.AddDroneFail01, maxCount);
                validPos = default;
                return false;
            }

            int index = 0;
            while (true)
            {
                // index++ advances before the checks, so the continue below moves on to the next
                // candidate instead of retrying the same one.
                Vector3? position = _groundComponent.GetValidPosition(index++);
                if (position != null)
                {
                    if (!_droneController.CanAddDrone(position.Value))
                    {
                        continue;
                    }
                    validPos = position.Value;
                    return true;
                }
                // A null candidate ends the search and falls through to the second failure dialog.
                break;
            }
            
            _uiComponent.ShowConfirmDialog(MessageType.AddDroneFail02, null);
            validPos = default;
            return false;
        }

        /// <summary>
        /// Copies a drone's commands and packs onto a new drone placed at the first free ground
        /// position. Both the new ID and the new number come from the drone controller; the item
        /// content carries the new number and the free position and is passed to the four-argument
        /// DuplicateDrone with true and null. If no free position exists, nothing is created and
        /// the source is never moved.
        /// </summary>
        private void DuplicateDrone(int droneID)
        {
            if (!TryGetValidPos(out Vector3 validPos)) return;
            
            int newDroneID = _droneController.NewDroneID();
            // 临时把源无人机移到目标位置来生成指令内容，之后再还原
            _cmdController.SetForceDronePosition(droneID, validPos);
            // curPos is taken from droneData.originalPos and written back below once the contents
            // have been built.
            DroneData droneData = _droneController.GetDroneData(droneID);
            Vector3 curPos = droneData.originalPos;

            // 构建新机配置
            int newDroneNumber = _droneController.NewDroneNumber();
            var itemContent = new ItemContent
            {
                itemNumber = newDroneNumber,
                x = validPos.x,
                y = validPos.y,
                z = validPos.z
            };
            // Must stay between the two SetForceDronePosition calls, so the contents are produced
            // while the source sits at validPos.
            var (cmdContents, packageContents) = GetCmdAndPackContents(droneData.droneID);
            itemContent.cmdContents = cmdContents;
            itemContent.packageContents = packageContents;
            // Restores the source; without this call it would keep the forced position after the
            // copy.
            _cmdController.SetForceDronePosition(droneID, curPos);

            // 复制无人机
            DuplicateDrone(newDroneID, itemContent, true, null);
        }

        /// <summary>
        /// Renames a pack in the command data and in the drone tree of the drone that owns it. Null
        /// or empty names and an unchanged name return before any change, so neither marks the
        /// project dirty nor creates an undo record.
        /// </summary>
        public void SetPackName(string packID, string packName, bool isRecord)
        {
            if (string.IsNullOrEmpty(packName))
            {
                return;
            }

            Pack pack = _cmdController.GetPack(packID);
            string oldPackName = pack.PackData.PackName;
            if (oldPackName == packName)
            {
                return;
            }

            _cmdController.SetPackName(packID, packName);
            _uiController.SetPackName(pack.OwnerDroneID, packID, packName);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetPackNameRecord(this, packID, oldPackName, packName);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Changes a command's delay and then recomputes the show's total time, applying it
        /// whenever it differs. The owning drone is re-evaluated at the current playhead and its
        /// path reloaded.
        /// </summary>
        public void SetOrdinaryDelayTime(string cmdID, int delayTime, bool isRecord)
        {
            // The old value must be read before the controller call; read afterwards it would
            // already equal delayTime, and the record would hold the same value twice.
            int oldDelayTime = _cmdController.GetCmdData(cmdID).DelayTime;
            _cmdController.SetOrdinaryDelayTime(cmdID, delayTime);

            int totalTime = _cmdController.GetTotalTime();
            // Uses != rather than <, so unlike RemoveDrone a longer total time is applied as well
            // as a shorter one.
            if (totalTime != _totalTime)
            {
                SetTotalTime(totalTime);
            }

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetOrdinaryDelayTimeRecord(this, cmdID, oldDelayTime, delayTime);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Colour delays get a lighter refresh: no total time recalculation and no path reload,
        /// only the drone's entity values at _curTime and its tree warnings.
        /// </summary>
        public void SetColorDelayTime(string cmdID, int delayTime, bool isRecord)
        {
            int oldDelayTime = _cmdController.GetCmdData(cmdID).DelayTime;
            _cmdController.SetColorDelayTime(cmdID, delayTime);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetColorDelayTimeRecord(this, cmdID, oldDelayTime, delayTime);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// cmdID must name a take-off command; otherwise the as cast yields null and reading
        /// TargetHeight throws before anything changes. isDeltaMove goes to the controller and is
        /// also stored in the record next to the old and new heights.
        /// </summary>
        public void SetTakeOffHeight(string cmdID, int height, bool isDeltaMove, bool isRecord)
        {
            var takeOffData = _cmdController.GetCmdData(cmdID) as TakeOffCmdData;
            int oldHeight = takeOffData.TargetHeight;
            _cmdController.SetTakeOffHeight(cmdID, height, isDeltaMove);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetTakeOffHeightRecord(this, cmdID, oldHeight, height, isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// The old target is rebuilt from the three stored coordinates so the record holds it as
        /// one Vector3Int; the read, apply, refresh and record order matches SetTakeOffHeight.
        /// </summary>
        public void SetMove3DTarget(string cmdID, Vector3Int target, bool isDeltaMove, bool isRecord)
        {
            var move3DData = _cmdController.GetCmdData(cmdID) as Move3DCmdData;
            var oldTarget = new Vector3Int(move3DData.TargetX, move3DData.TargetY, move3DData.TargetZ);
            _cmdController.SetMove3DTarget(cmdID, target, isDeltaMove);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetMove3DTargetRecord(this, cmdID, oldTarget, target, isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Like SetOrdinaryDelayTime, this recomputes total time after the change; unlike the
        /// positional orbit setters it does not refresh the drone tree warnings.
        /// </summary>
        public void SetAroundHalfTime(string cmdID, int halfTime, bool isRecord)
        {
            var aroundData = _cmdController.GetCmdData(cmdID) as AroundCmdData;
            int oldHalfTime = aroundData.HalfAroundTime;
            _cmdController.SetAroundHalfTime(cmdID, halfTime);

            int totalTime = _cmdController.GetTotalTime();
            if (totalTime != _totalTime)
            {
                SetTotalTime(totalTime);
            }

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetAroundHalfTimeRecord(this, cmdID, oldHalfTime, halfTime);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// The orbit point is two-dimensional: only PointX and PointY are captured, and no total
        /// time recalculation follows.
        /// </summary>
        public void SetAroundPoint(string cmdID, Vector2Int point, bool isDeltaMove, bool isRecord)
        {
            var aroundData = _cmdController.GetCmdData(cmdID) as AroundCmdData;
            var oldPoint = new Vector2Int(aroundData.PointX, aroundData.PointY);
            _cmdController.SetAroundPoint(cmdID, point, isDeltaMove);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetAroundPointRecord(this, cmdID, oldPoint, point, isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Changing the number of half orbits needs both follow-ups: total time is recomputed and
        /// the drone tree warnings are refreshed.
        /// </summary>
        public void SetAroundHalfNum(string cmdID, int halfNum, bool isDeltaMove, bool isRecord)
        {
            var aroundData = _cmdController.GetCmdData(cmdID) as AroundCmdData;
            int oldHalfNum = aroundData.HalfAroundNum;
            _cmdController.SetAroundHalfNum(cmdID, halfNum, isDeltaMove);

            int totalTime = _cmdController.GetTotalTime();
            if (totalTime != _totalTime)
            {
                SetTotalTime(totalTime);
            }

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetAroundHalfNumRecord(this, cmdID, oldHalfNum, halfNum, isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// The old direction is taken as the negation of isClockwise rather than read from the
        /// command data, so the record always holds two opposite values.
        /// </summary>
        public void SetAroundIsClockwise(string cmdID, bool isClockwise, bool isRecord)
        {
            bool oldIsClockwise = !isClockwise;
            _cmdController.SetAroundIsClockwise(cmdID, isClockwise);
            
            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetAroundIsClockwiseRecord(this, cmdID, oldIsClockwise, isClockwise);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Moves the orbit point and the target height together; both old values are captured so
        /// that one record covers the pair.
        /// </summary>
        public void SetAroundHPoint(string cmdID, Vector2Int point, int height, bool isDeltaMove, bool isRecord)
        {
            var aroundHData = _cmdController.GetCmdData(cmdID) as AroundHCmdData;
            var oldPoint = new Vector2Int(aroundHData.PointX, aroundHData.PointY);
            int oldHeight = aroundHData.TargetHeight;
            _cmdController.SetAroundHPoint(cmdID, point, height, isDeltaMove);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetAroundHPointRecord(this, cmdID, oldPoint, point, oldHeight, height, isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Same shape as SetAroundIsClockwise: the old value is the negation of the new one.
        /// </summary>
        public void SetAroundHIsClockwise(string cmdID, bool isClockwise, bool isRecord)
        {
            bool oldIsClockwise = !isClockwise;
            _cmdController.SetAroundHIsClockwise(cmdID, isClockwise);
            
            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetAroundHIsClockwiseRecord(this, cmdID, oldIsClockwise, isClockwise);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Same sequence as SetAroundHPoint, applied to AroundDCmdData fields.
        /// </summary>
        public void SetAroundDPoint(string cmdID, Vector2Int point, int height, bool isDeltaMove, bool isRecord)
        {
            var aroundDData = _cmdController.GetCmdData(cmdID) as AroundDCmdData;
            var oldPoint = new Vector2Int(aroundDData.PointX, aroundDData.PointY);
            int oldHeight = aroundDData.TargetHeight;
            _cmdController.SetAroundDPoint(cmdID, point, height, isDeltaMove);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetAroundDPointRecord(this, cmdID, oldPoint, point, oldHeight, height,
                    isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Degree changes pass isDeltaMove through but, unlike the half-time and half-count
        /// setters, do not recompute total time.
        /// </summary>
        public void SetAroundDegree(string cmdID, int degree, bool isDeltaMove, bool isRecord)
        {
            var aroundDData = _cmdController.GetCmdData(cmdID) as AroundDCmdData;
            int oldDegree = aroundDData.Degree;
            _cmdController.SetAroundDegree(cmdID, degree, isDeltaMove);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetAroundDegreeRecord(this, cmdID, oldDegree, degree, isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Unlike the other two direction setters, this one also forwards isDeltaMove to the
        /// controller and into the record.
        /// </summary>
        public void SetAroundDIsClockwise(string cmdID, bool isClockwise, bool isDeltaMove, bool isRecord)
        {
            bool oldIsClockwise = !isClockwise;
            _cmdController.SetAroundDIsClockwise(cmdID, isClockwise, isDeltaMove);
            
            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetAroundDIsClockwiseRecord(this, cmdID, oldIsClockwise, isClockwise,
                    isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Moves the curve's end target; the old target is rebuilt from TargetX, TargetY and
        /// TargetZ before the change.
        /// </summary>
        public void SetBezierCurveTarget(string cmdID, Vector3Int target, bool isDeltaMove, bool isRecord)
        {
            var bezierData = _cmdController.GetCmdData(cmdID) as BezierCurveCmdData;
            var oldTarget = new Vector3Int(bezierData.TargetX, bezierData.TargetY, bezierData.TargetZ);
            _cmdController.SetBezierCurveTarget(cmdID, target, isDeltaMove);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetBezierCurveTargetRecord(this, cmdID, oldTarget, target, isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// isDeltaMove is not forwarded to _cmdController.SetBezierCurveType; it is only stored in
        /// the record.
        /// </summary>
        public void SetBezierCurveType(string cmdID, BezierCurveType bezierCurveType, bool isDeltaMove,
            bool isRecord)
        {
            var bezierData = _cmdController.GetCmdData(cmdID) as BezierCurveCmdData;
            BezierCurveType oldBezierCurveType = bezierData.BezierCurveType;
            _cmdController.SetBezierCurveType(cmdID, bezierCurveType);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetBezierCurveTypeRecord(this, cmdID, oldBezierCurveType, bezierCurveType,
                    isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }

        public void SetBezierCurvePoint1(string cmdID, Vector3Int point1, bool isRecord)
        {
            var bezierData = _cmdController.GetCmdData(cmdID) as BezierCurveCmdData;
            // Bezier3 and Bezier4 keep their first point in separate field sets, so the old value
            // comes from the set matching the current curve type. Any other type throws
            // ArgumentOutOfRangeException before the controller is touched.
            Vector3Int oldPoint1
                = bezierData.BezierCurveType switch
                {
                    BezierCurveType.Bezier3
                        => new Vector3Int(bezierData.Bezier3Point1X,
                            bezierData.Bezier3Point1Y,
                            bezierData.Bezier3Point1Z),
                    BezierCurveType.Bezier4
                        => new Vector3Int(bezierData.Bezier4Point1X,
                            bezierData.Bezier4Point1Y,
                            bezierData.Bezier4Point1Z),
                    _ => throw new ArgumentOutOfRangeException()
                };
            _cmdController.SetBezierCurvePoint1(cmdID, point1);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetBezierCurvePoint1Record(this, cmdID, oldPoint1, point1);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// The old value always comes from the Bezier4 field set, whatever the current
        /// BezierCurveType is.
        /// </summary>
        public void SetBezierCurvePoint2(string cmdID, Vector3Int point2, bool isRecord)
        {
            var bezierData = _cmdController.GetCmdData(cmdID) as BezierCurveCmdData;
            var oldPoint2 = new Vector3Int(bezierData.Bezier4Point2X, bezierData.Bezier4Point2Y,
                bezierData.Bezier4Point2Z);
            _cmdController.SetBezierCurvePoint2(cmdID, point2);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetBezierCurvePoint2Record(this, cmdID, oldPoint2, point2);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Sets both points in one controller call and one record; the old values are again read
        /// only from the Bezier4 field set.
        /// </summary>
        public void SetBezierCurvePoint(string cmdID, Vector3Int point1, Vector3Int point2, bool isRecord)
        {
            var bezierData = _cmdController.GetCmdData(cmdID) as BezierCurveCmdData;
            var oldPoint1 = new Vector3Int(bezierData.Bezier4Point1X, bezierData.Bezier4Point1Y,
                bezierData.Bezier4Point1Z);
            var oldPoint2 = new Vector3Int(bezierData.Bezier4Point2X, bezierData.Bezier4Point2Y,
                bezierData.Bezier4Point2Z);
            _cmdController.SetBezierCurvePoint(cmdID, point1, point2);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetBezierCurvePointRecord(this, cmdID, oldPoint1, oldPoint2, point1, point2);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Returns early when the value is unchanged, which makes !isSymmetry an exact old value.
        /// It marks the project dirty but refreshes neither the drone entity, the path nor the
        /// warnings.
        /// </summary>
        public void SetBezierSymmetry(string cmdID, bool isSymmetry, bool isRecord)
        {
            var bezierData = _cmdController.GetCmdData(cmdID) as BezierCurveCmdData;
            if (isSymmetry == bezierData.ISSymmetry)
            {
                return;
            }

            _cmdController.SetBezierSymmetry(cmdID, isSymmetry);

            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetBezierSymmetryRecord(this, cmdID, !isSymmetry, isSymmetry);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// The stored colour has only R, G and B, so the old colour's alpha is always 255; only the
        /// drone entity is refreshed, with no path reload.
        /// </summary>
        public void SetIntDevColor(string cmdID, Color32 color32, bool isRecord)
        {
            var intDevData = _cmdController.GetCmdData(cmdID) as IntDevCmdData;
            var oldColor32 = new Color32(intDevData.R, intDevData.G, intDevData.B, 255);
            _cmdController.SetIntDevColor(cmdID, color32);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetIntDevColorRecord(this, cmdID, oldColor32, color32);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Light-only change: the drone entity is re-evaluated at _curTime, with no path reload and
        /// no warning refresh.
        /// </summary>
        public void SetRGBGradientFlicker(string cmdID, bool flicker, bool isRecord)
        {
            var rgbGradientData = _cmdController.GetCmdData(cmdID) as RGBGradientCmdData;
            bool oldFlicker = rgbGradientData.Flicker;
            _cmdController.SetRGBGradientFlicker(cmdID, flicker);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetRGBGradientFlickerRecord(this, cmdID, oldFlicker, flicker);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Clamps the requested count against the length of the gradient's time range, raised to an
        /// odd number when even. A count that is unchanged after clamping returns with no dirty
        /// flag and no record.
        /// </summary>
        public void SetRGBGradientFlickerCount(string cmdID, int flickCount, bool isRecord)
        {
            var rgbGradientData = _cmdController.GetCmdData(cmdID) as RGBGradientCmdData;
            int oldFlickerCount = rgbGradientData.FlickerCount;
            var (startTime, endTime) = _cmdController.GetRGBGradientTimeRange(cmdID);
            int totalTime = endTime - startTime;
            // 需要保证总时长是奇数
            if (totalTime % 2 == 0)
            {
                totalTime++;
            }

            // Example: start 100 and end 110 give 10, raised to 11; a request of 15 becomes 11, -3
            // becomes 0 and 7 stays 7. An empty range of 0 becomes 1, so the count can be at most
            // 1.
            flickCount = Math.Clamp(flickCount, 0, totalTime);
            if (oldFlickerCount == flickCount)
            {
                return;
            }

            _cmdController.SetRGBGradientFlickerCount(cmdID, flickCount);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetRGBGradientFlickerCountRecord(this, cmdID, oldFlickerCount, flickCount);
                _desRecordContainer.Record(record);
            }
        }

        public void SetRGBGradientColor(string cmdID, Color32 color32, bool isRecord)
        {
            var rgbGradientData = _cmdController.GetCmdData(cmdID) as RGBGradientCmdData;
            Color32 oldColor32 = rgbGradientData.Color32;
            _cmdController.SetRGBGradientColor(cmdID, color32);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetRGBGradientColorRecord(this, cmdID, oldColor32, color32);
                _desRecordContainer.Record(record);
            }
        }

        public void SetHSVGradientFlicker(string cmdID, bool flicker, bool isRecord)
        {
            var hsvGradientData = _cmdController.GetCmdData(cmdID) as HSVGradientCmdData;
            bool oldFlicker = hsvGradientData.Flicker;
            _cmdController.SetHSVGradientFlicker(cmdID, flicker);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetHSVGradientFlickerRecord(this, cmdID, oldFlicker, flicker);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Unlike SetRGBGradientFlickerCount, the count is passed on without clamping and without
        /// an unchanged check, so repeating the same value still marks the project dirty and
        /// records.
        /// </summary>
        public void SetHSVGradientFlickerCount(string cmdID, int flickCount, bool isRecord)
        {
            var hsvGradientData = _cmdController.GetCmdData(cmdID) as HSVGradientCmdData;
            int oldFlickerCount = hsvGradientData.FlickerCount;
            _cmdController.SetHSVGradientFlickerCount(cmdID, flickCount);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetHSVGradientFlickerCountRecord(this, cmdID, oldFlickerCount, flickCount);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// The old HSV is captured as a tuple of the three stored components, matching the shape of
        /// the new value in the record.
        /// </summary>
        public void SetHSVGradientColor(string cmdID, (int h, int s, int v) hsv, bool isRecord)
        {
            var hsvGradientData = _cmdController.GetCmdData(cmdID) as HSVGradientCmdData;
            var oldHSV = (hsvGradientData.H, hsvGradientData.S, hsvGradientData.V);
            _cmdController.SetHSVGradientColor(cmdID, hsv);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetHSVGradientColorRecord(this, cmdID, oldHSV, hsv);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Half-circle time changes recompute total time and reload the path, but do not refresh
        /// the drone tree warnings.
        /// </summary>
        public void SetCircleHalfTime(string cmdID, int halfTime, bool isRecord)
        {
            var circleData = _cmdController.GetCmdData(cmdID) as CircleCmdData;
            int oldHalfTime = circleData.HalfCircleTime;
            _cmdController.SetCircleHalfTime(cmdID, halfTime);

            int totalTime = _cmdController.GetTotalTime();
            if (totalTime != _totalTime)
            {
                SetTotalTime(totalTime);
            }

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetCircleHalfTimeRecord(this, cmdID, oldHalfTime, halfTime);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// The circle centre is three-dimensional, and isDeltaMove is passed to both the controller
        /// and the record.
        /// </summary>
        public void SetCircleCenter(string cmdID, Vector3Int center, bool isDeltaMove, bool isRecord)
        {
            var circleData = _cmdController.GetCmdData(cmdID) as CircleCmdData;
            var oldCenter = new Vector3Int(circleData.CenterX, circleData.CenterY, circleData.CenterZ);
            _cmdController.SetCircleCenter(cmdID, center, isDeltaMove);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetCircleCenterRecord(this, cmdID, oldCenter, center, isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Changing the number of half circles both recomputes total time and refreshes the
        /// warnings.
        /// </summary>
        public void SetHalfCircleNum(string cmdID, int halfNum, bool isDeltaMove, bool isRecord)
        {
            var circleData = _cmdController.GetCmdData(cmdID) as CircleCmdData;
            int oldHalfNum = circleData.HalfCircleNum;
            _cmdController.SetHalfCircleNum(cmdID, halfNum, isDeltaMove);

            int totalTime = _cmdController.GetTotalTime();
            if (totalTime != _totalTime)
            {
                SetTotalTime(totalTime);
            }

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetHalfCircleNumRecord(this, cmdID, oldHalfNum, halfNum, isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// The plane angle is a float and, unlike most geometric setters here, takes no isDeltaMove
        /// flag.
        /// </summary>
        public void SetCirclePlaneAngle(string cmdID, float planeAngle, bool isRecord)
        {
            var circleData = _cmdController.GetCmdData(cmdID) as CircleCmdData;
            float oldPlaneAngle = circleData.PlaneAngle;
            _cmdController.SetCirclePlaneAngle(cmdID, planeAngle);

            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetCirclePlaneAngleRecord(this, cmdID, oldPlaneAngle, planeAngle);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// The old direction is the negation of isClockwise, as in the orbit direction setters.
        /// </summary>
        public void SetCircleIsClockwise(string cmdID, bool isClockwise, bool isRecord)
        {
            bool oldIsClockwise = !isClockwise;
            _cmdController.SetCircleIsClockwise(cmdID, isClockwise);
            
            int droneID = _cmdController.GetOwnerDroneIDOfCmd(cmdID);
            ResetDroneEntityValues(droneID, _curTime);
            ReloadPathAndCmdEntityActive(droneID, _curTime);
            _uiController.DroneTreeFormResetWarn(droneID);
            SetIsDirty(true);

            if (isRecord)
            {
                var record = new SetCircleIsClockwiseRecord(this, cmdID, oldIsClockwise, isClockwise);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// Converts a world position with ToCommandVector3Int and routes its components to the
        /// positional setter for the command's type; these calls use overloads taking separate
        /// integer components, not the Vector3Int-and-flag forms above. Null, CalCmd and LandCmd
        /// leave everything unchanged, and any unlisted type throws ArgumentOutOfRangeException.
        /// </summary>
        public void SetCmdPosition(string cmdID, Vector3 position)
        {
            Vector3Int cmdPosition = position.ToCommandVector3Int();

            OrdinaryCmd ordinaryCmd = _cmdController.GetOrdinaryCmd(cmdID);
            switch (ordinaryCmd)
            {
                case null:
                case CalCmd:
                    break;
                case TakeoffCmd:
                    // Only the z component is passed; x and y are dropped for take-off.
                    SetTakeOffHeight(cmdID, cmdPosition.z);
                    break;
                case LandCmd:
                    break;
                case Move3DCmd:
                    SetMove3DTarget(cmdID, cmdPosition.x, cmdPosition.y, cmdPosition.z);
                    break;
                case AroundCmd:
                    // Only x and y are passed, matching the two-dimensional orbit point.
                    SetAroundPoint(cmdID, cmdPosition.x, cmdPosition.y);
                    break;
                case AroundHCmd:
                    SetAroundHPoint(cmdID, cmdPosition.x, cmdPosition.y, cmdPosition.z);
                    break;
                case AroundDCmd:
                    SetAroundDPoint(cmdID, cmdPosition.x, cmdPosition.y, cmdPosition.z);
                    break;
                case BezierCurveCmd:
                    SetBezierCurveTarget(cmdID, cmdPosition.x, cmdPosition.y, cmdPosition.z);
                    break;
                case CircleCmd:
                    SetCircleCenter(cmdID, cmdPosition.x, cmdPosition.y, cmdPosition.z);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(ordinaryCmd));
            }
        }
    }
}
