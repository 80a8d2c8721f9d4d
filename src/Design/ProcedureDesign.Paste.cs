/*
 * Applies clipboard values to one existing command and inserts copied commands after a pack, a
 * colour command or a flight command, either inside or outside a pack. Every value paste follows
 * the same order: clone the current data for undo, write the new data through _cmdController,
 * update the total time if it changed, redraw the owner drone at _curTime, mark the project dirty,
 * show a tip, and optionally push a record onto _desRecordContainer. The two option-based
 * PasteValue entry points pick the target by ID lookup and pass a clone of the single clipboard
 * item to type-specific overloads. Insert methods run an asynchronous controller task behind a
 * loading indicator and do the refresh, selection change and recording in its continuation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine.Events;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    public partial class ProcedureDesign
    {
        /// <summary>
        /// 粘贴:
        /// 1. 重设无人机当前时间的实体数据
        /// 2. 刷新路径
        /// 3. 刷新指令实体
        /// 4. 提示粘贴成功
        /// </summary>
        /// <param name="isRecord">是否记录该操作</param>
        public void PasteValue(string calCmdID, CalCmdData newCalCmdData, bool isRecord)
        {
            // The ID must name a CalCmd. If it names nothing, or a command of another type, the
            // as-cast yields null and the Clone call on the next line throws before anything has
            // changed.
            CalCmd calCmd = _cmdController.GetOrdinaryCmd(calCmdID) as CalCmd;
            // The old data is cloned before SetCalCmdData runs. This way the undo record keeps the
            // values from before this paste, not whatever the command holds afterwards.
            CalCmdData oldCalCmdData = (CalCmdData) calCmd.CalCmdData.Clone();

            //计算指令数据赋值
            _cmdController.SetCalCmdData(calCmdID, newCalCmdData);

            //刷新总时间
            int totalTime = _cmdController.GetTotalTime();
            // The total time is read only after the new data is written, because pasted values can
            // change the command's duration. SetTotalTime is skipped when the total is unchanged.
            if (totalTime != _totalTime)
            {
                SetTotalTime(totalTime);
            }

            //刷新指令所属无人机的数据
            int ownerDroneID = _cmdController.GetOwnerDroneIDOfCmd(calCmdID);

            //重设无人机当前时间的实体坐标、姿态数据
            ResetDroneEntityValues(ownerDroneID, _curTime);

            //重设路径实体
            ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);

            // The project is marked changed even when isRecord is false. Applying data without a
            // new undo step still counts as an edit.
            SetIsDirty(true);

            // The tip text is looked up by message key, so every value-paste overload shows the
            // same localized message.
            string pasteSuccessfulMsg = _localizationComponent.GetString(MessageType.PasteCmdValueSuccessful);
            _uiController.ShowTipMsg(pasteSuccessfulMsg);

            // Passing false applies the data without adding an undo step. Passing true pushes a
            // PasteValueRecord holding this command ID with its old and new data.
            if (isRecord)
            {
                // The record receives the object returned by Clone, not the caller's
                // newCalCmdData, so the record and the caller hold different objects.
                CalCmdData newCalCmdDataClone = (CalCmdData) newCalCmdData.Clone();
                PasteValueRecord record =
                    new PasteValueRecord(this, calCmdID, oldCalCmdData, newCalCmdDataClone);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 粘贴:
        /// 1. 重设无人机当前时间的实体数据
        /// 2. 刷新路径
        /// 3. 刷新指令实体
        /// 4. 刷新无人机树警告
        /// 5. 刷新卡包数据
        /// 6. 提示粘贴成功
        /// </summary>
        /// <param name="isDeltaMove">坐标数据是否相对于无人机起始位置</param>
        /// <param name="isRecord">是否记录该操作</param>
        public void PasteValue(string takeOffCmdID, TakeOffCmdData newTakeOffCmdData, bool isDeltaMove,
            bool isRecord)
        {
            // The ID must name a TakeoffCmd, or the Clone call on the next line throws on a null
            // reference. isDeltaMove is passed unchanged to SetTakeOffCmdData and later to the
            // record, so the record carries the same coordinate mode the paste used.
            TakeoffCmd takeoffCmd = _cmdController.GetOrdinaryCmd(takeOffCmdID) as TakeoffCmd;
            // The pre-paste takeoff data is captured here, before the setter below replaces it.
            TakeOffCmdData oldTakeOffCmdData = (TakeOffCmdData) takeoffCmd.TakeOffCmdData.Clone();

            //起飞指令数据赋值
            _cmdController.SetTakeOffCmdData(takeOffCmdID, newTakeOffCmdData, isDeltaMove);

            //刷新总时间
            int totalTime = _cmdController.GetTotalTime();
            // Only a changed total triggers SetTotalTime. For example, if the paste leaves the
            // total at its previous value, the timeline length is not reset.
            if (totalTime != _totalTime)
            {
                SetTotalTime(totalTime);
            }

            //刷新指令所属无人机的数据
            int ownerDroneID = _cmdController.GetOwnerDroneIDOfCmd(takeOffCmdID);

            //重设无人机当前时间的实体坐标、姿态数据
            ResetDroneEntityValues(ownerDroneID, _curTime);

            //重设路径实体
            ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);

            // Tree warnings for the owner drone are reset after its entity and path state have
            // been rebuilt at _curTime.
            _uiController.DroneTreeFormResetWarn(ownerDroneID);

            var takeOffCmd = takeoffCmd as TakeoffCmd;
            // A command inside a pack has a non-empty OwnerPackID. In that case the pack's current
            // PackData, read after the paste, is pushed to the UI for that drone and pack.
            // Commands outside packs skip this step.
            string ownerPackID = takeOffCmd.OwnerPackID;
            if (!string.IsNullOrEmpty(ownerPackID))
            {
                // GetPack must find the pack named by OwnerPackID; otherwise reading PackData
                // throws.
                PackData packData = _cmdController.GetPack(ownerPackID).PackData;
                _uiController.SetPackData(ownerDroneID, ownerPackID, packData);
            }
            
            // Marking dirty, the tip and the record all come after every refresh, so they run only
            // if the refreshes above did not throw.
            SetIsDirty(true);

            string pasteSuccessfulMsg = _localizationComponent.GetString(MessageType.PasteCmdValueSuccessful);
            _uiController.ShowTipMsg(pasteSuccessfulMsg);

            if (isRecord)
            {
                // The record stores isDeltaMove alongside the cloned old and new takeoff data.
                TakeOffCmdData newTakeOffCmdDataClone = (TakeOffCmdData) newTakeOffCmdData.Clone();
                PasteValueRecord record =
                    new PasteValueRecord(this, takeOffCmdID, oldTakeOffCmdData, newTakeOffCmdDataClone, isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 粘贴:
        /// 1. 重设无人机当前时间的实体数据
        /// 2. 刷新路径
        /// 3. 刷新指令实体
        /// 4. 提示粘贴成功
        /// </summary>
        /// <param name="isRecord">是否记录该操作</param>
        public void PasteValue(string landCmdID, LandCmdData newLandCmdData, bool isRecord)
        {
            // The ID must name a LandCmd. Unlike the takeoff and flight overloads, this one takes
            // no isDeltaMove and neither resets tree warnings nor refreshes pack data.
            LandCmd landCmd = _cmdController.GetOrdinaryCmd(landCmdID) as LandCmd;
            // The clone taken here becomes the record's old data and reflects the command before
            // SetLandCmdData.
            LandCmdData oldLandCmdData = (LandCmdData) landCmd.LandCmdData.Clone();

            //降落指令数据赋值
            _cmdController.SetLandCmdData(landCmdID, newLandCmdData);

            //刷新总时间
            int totalTime = _cmdController.GetTotalTime();
            // Landing data can change the timeline length, so the total is compared against
            // _totalTime after the setter.
            if (totalTime != _totalTime)
            {
                SetTotalTime(totalTime);
            }

            //刷新指令所属无人机的数据
            int ownerDroneID = _cmdController.GetOwnerDroneIDOfCmd(landCmdID);

            //重设无人机当前时间的实体坐标、姿态数据
            ResetDroneEntityValues(ownerDroneID, _curTime);

            //重设路径实体
            ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);

            // The dirty flag is set whether or not an undo record follows.
            SetIsDirty(true);

            string pasteSuccessfulMsg = _localizationComponent.GetString(MessageType.PasteCmdValueSuccessful);
            _uiController.ShowTipMsg(pasteSuccessfulMsg);

            if (isRecord)
            {
                // The record gets its own clone of the pasted landing data. Its constructor is the
                // three-argument form, without a coordinate mode.
                LandCmdData newLandCmdDataClone = (LandCmdData) newLandCmdData.Clone();
                PasteValueRecord record =
                    new PasteValueRecord(this, landCmdID, oldLandCmdData, newLandCmdDataClone);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 粘贴:
        /// 1. 重设无人机当前时间的实体数据
        /// 2. 刷新路径
        /// 3. 刷新指令实体
        /// 4. 刷新无人机树警告
        /// 5. 刷新卡包数据
        /// 6. 提示粘贴成功
        /// </summary>
        /// <param name="isDeltaMove">坐标数据是否相对于无人机起始位置</param>
        /// <param name="isRecord">是否记录该操作</param>
        public void PasteValue(string move3DCmdID, Move3DCmdData newMove3DCmdData, bool isDeltaMove,
            bool isRecord)
        {
            // The ID must name a Move3DCmd, or the Clone call on the next line throws. The steps
            // below match the takeoff overload, with Move3D data and setter.
            Move3DCmd move3DCmd = _cmdController.GetOrdinaryCmd(move3DCmdID) as Move3DCmd;
            // The old data is cloned before SetMove3DCmdData, keeping pre-paste values for undo.
            Move3DCmdData oldMove3DCmdData = (Move3DCmdData) move3DCmd.Move3DCmdData.Clone();

            //3D移动指令数据赋值
            _cmdController.SetMove3DCmdData(move3DCmdID, newMove3DCmdData, isDeltaMove);

            //刷新总时间
            int totalTime = _cmdController.GetTotalTime();
            // The total time is refreshed only when the new move data changes it.
            if (totalTime != _totalTime)
            {
                SetTotalTime(totalTime);
            }

            //刷新指令所属无人机的数据
            int ownerDroneID = _cmdController.GetOwnerDroneIDOfCmd(move3DCmdID);

            //重设无人机当前时间的实体坐标、姿态数据
            ResetDroneEntityValues(ownerDroneID, _curTime);

            //重设路径实体
            ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);

            // Warnings are reset for the drone that owns the move command, as found by
            // GetOwnerDroneIDOfCmd.
            _uiController.DroneTreeFormResetWarn(ownerDroneID);

            var move3D = move3DCmd as Move3DCmd;
            // An empty or null OwnerPackID means the move command is outside any pack, so no pack
            // data is sent.
            string ownerPackID = move3D.OwnerPackID;
            if (!string.IsNullOrEmpty(ownerPackID))
            {
                // PackData is fetched after the paste, so the UI receives the pack as it now
                // stands.
                PackData packData = _cmdController.GetPack(ownerPackID).PackData;
                _uiController.SetPackData(ownerDroneID, ownerPackID, packData);
            }
            
            // Dirty is set after the pack refresh and before the tip.
            SetIsDirty(true);

            string pasteSuccessfulMsg = _localizationComponent.GetString(MessageType.PasteCmdValueSuccessful);
            _uiController.ShowTipMsg(pasteSuccessfulMsg);

            if (isRecord)
            {
                // Both data copies and isDeltaMove go into the record, so undo and redo can use
                // the same coordinate mode.
                Move3DCmdData newMove3DCmdDataClone = (Move3DCmdData) newMove3DCmdData.Clone();
                PasteValueRecord record =
                    new PasteValueRecord(this, move3DCmdID, oldMove3DCmdData, newMove3DCmdDataClone, isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 粘贴:
        /// 1. 重设无人机当前时间的实体数据
        /// 2. 刷新路径
        /// 3. 刷新指令实体
        /// 4. 刷新无人机树警告
        /// 5. 刷新卡包数据
        /// 6. 提示粘贴成功
        /// </summary>
        /// <param name="isDeltaMove">坐标数据是否相对于无人机起始位置</param>
        /// <param name="isRecord">是否记录该操作</param>
        public void PasteValue(string aroundCmdID, AroundCmdData newAroundCmdData, bool isDeltaMove,
            bool isRecord)
        {
            // The ID must name an AroundCmd, or the Clone call on the next line throws.
            AroundCmd aroundCmd = _cmdController.GetOrdinaryCmd(aroundCmdID) as AroundCmd;
            // The pre-paste AroundCmdData is cloned for the undo record.
            AroundCmdData oldAroundCmdData = (AroundCmdData) aroundCmd.AroundCmdData.Clone();

            //环绕指令数据赋值
            _cmdController.SetAroundCmdData(aroundCmdID, newAroundCmdData, isDeltaMove);

            //刷新总时间
            int totalTime = _cmdController.GetTotalTime();
            // The total time is read after SetAroundCmdData so it includes the new values.
            if (totalTime != _totalTime)
            {
                SetTotalTime(totalTime);
            }

            //刷新指令所属无人机的数据
            int ownerDroneID = _cmdController.GetOwnerDroneIDOfCmd(aroundCmdID);

            //重设无人机当前时间的实体坐标、姿态数据
            ResetDroneEntityValues(ownerDroneID, _curTime);

            //重设路径实体
            ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);

            // Tree warnings are reset after the drone's path entities are reloaded.
            _uiController.DroneTreeFormResetWarn(ownerDroneID);

            var aroundCmd1 = aroundCmd as AroundCmd;
            // Pack data is refreshed only for commands that have an owner pack.
            string ownerPackID = aroundCmd1.OwnerPackID;
            if (!string.IsNullOrEmpty(ownerPackID))
            {
                // GetPack must succeed for the non-empty OwnerPackID read above.
                PackData packData = _cmdController.GetPack(ownerPackID).PackData;
                _uiController.SetPackData(ownerDroneID, ownerPackID, packData);
            }
            
            // The project is marked changed after all view updates.
            SetIsDirty(true);

            string pasteSuccessfulMsg = _localizationComponent.GetString(MessageType.PasteCmdValueSuccessful);
            _uiController.ShowTipMsg(pasteSuccessfulMsg);

            if (isRecord)
            {
                // The record receives a clone of the pasted data, not the caller's object.
                AroundCmdData newAroundCmdDataClone = (AroundCmdData) newAroundCmdData.Clone();
                PasteValueRecord record =
                    new PasteValueRecord(this, aroundCmdID, oldAroundCmdData, newAroundCmdDataClone, isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 粘贴:
        /// 1. 重设无人机当前时间的实体数据
        /// 2. 刷新路径
        /// 3. 刷新指令实体
        /// 4. 刷新无人机树警告
        /// 5. 刷新卡包数据
        /// 6. 提示粘贴成功
        /// </summary>
        /// <param name="isDeltaMove">坐标数据是否相对于无人机起始位置</param>
        /// <param name="isRecord">是否记录该操作</param>
        public void PasteValue(string aroundHCmdID, AroundHCmdData newAroundHCmdData, bool isDeltaMove,
            bool isRecord)
        {
            // The ID must name an AroundHCmd. The flow is the same as the other flight overloads,
            // using SetAroundHCmdData.
            AroundHCmd aroundHCmd = _cmdController.GetOrdinaryCmd(aroundHCmdID) as AroundHCmd;
            // The clone is taken before the setter so the record keeps the old values.
            AroundHCmdData oldAroundHCmdData = (AroundHCmdData) aroundHCmd.AroundHCmdData.Clone();

            //绕h指令数据赋值
            _cmdController.SetAroundHCmdData(aroundHCmdID, newAroundHCmdData, isDeltaMove);

            //刷新总时间
            int totalTime = _cmdController.GetTotalTime();
            // SetTotalTime runs only on a changed total.
            if (totalTime != _totalTime)
            {
                SetTotalTime(totalTime);
            }

            //刷新指令所属无人机的数据
            int ownerDroneID = _cmdController.GetOwnerDroneIDOfCmd(aroundHCmdID);

            //重设无人机当前时间的实体坐标、姿态数据
            ResetDroneEntityValues(ownerDroneID, _curTime);

            //重设路径实体
            ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);

            // Warnings for the owning drone are reset once its entity values and paths match the
            // new data.
            _uiController.DroneTreeFormResetWarn(ownerDroneID);

            var aroundHCmd1 = aroundHCmd as AroundHCmd;
            // A command with no owner pack skips the pack UI update.
            string ownerPackID = aroundHCmd1.OwnerPackID;
            if (!string.IsNullOrEmpty(ownerPackID))
            {
                // The UI receives the PackData of the pack named by OwnerPackID, read after the
                // paste.
                PackData packData = _cmdController.GetPack(ownerPackID).PackData;
                _uiController.SetPackData(ownerDroneID, ownerPackID, packData);
            }
            
            // The dirty flag is raised regardless of isRecord.
            SetIsDirty(true);

            string pasteSuccessfulMsg = _localizationComponent.GetString(MessageType.PasteCmdValueSuccessful);
            _uiController.ShowTipMsg(pasteSuccessfulMsg);

            if (isRecord)
            {
                // The cloned new data and isDeltaMove are stored with the old clone in the record.
                AroundHCmdData newAroundHCmdDataClone = (AroundHCmdData) newAroundHCmdData.Clone();
                PasteValueRecord record =
                    new PasteValueRecord(this, aroundHCmdID, oldAroundHCmdData, newAroundHCmdDataClone, isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 粘贴:
        /// 1. 重设无人机当前时间的实体数据
        /// 2. 刷新路径
        /// 3. 刷新指令实体
        /// 4. 刷新无人机树警告
        /// 5. 刷新卡包数据
        /// 6. 提示粘贴成功
        /// </summary>
        /// <param name="isDeltaMove">坐标数据是否相对于无人机起始位置</param>
        /// <param name="isRecord">是否记录该操作</param>
        public void PasteValue(string aroundDCmdID, AroundDCmdData newAroundDCmdData, bool isDeltaMove,
            bool isRecord)
        {
            // The ID must name an AroundDCmd, or the Clone call on the next line throws.
            AroundDCmd aroundDCmd = _cmdController.GetOrdinaryCmd(aroundDCmdID) as AroundDCmd;
            // The pre-paste AroundDCmdData is kept as a clone for the record.
            AroundDCmdData oldAroundDCmdData = (AroundDCmdData) aroundDCmd.AroundDCmdData.Clone();

            //绕d指令数据赋值
            _cmdController.SetAroundDCmdData(aroundDCmdID, newAroundDCmdData, isDeltaMove);

            //刷新总时间
            int totalTime = _cmdController.GetTotalTime();
            // The total time is checked after SetAroundDCmdData.
            if (totalTime != _totalTime)
            {
                SetTotalTime(totalTime);
            }

            //刷新指令所属无人机的数据
            int ownerDroneID = _cmdController.GetOwnerDroneIDOfCmd(aroundDCmdID);

            //重设无人机当前时间的实体坐标、姿态数据
            ResetDroneEntityValues(ownerDroneID, _curTime);

            //重设路径实体
            ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);

            // Tree warnings are reset for the command's owner drone.
            _uiController.DroneTreeFormResetWarn(ownerDroneID);

            var aroundDCmd1 = aroundDCmd as AroundDCmd;
            // Only pack-owned commands trigger a pack data refresh.
            string ownerPackID = aroundDCmd1.OwnerPackID;
            if (!string.IsNullOrEmpty(ownerPackID))
            {
                // PackData is read from the controller after the paste.
                PackData packData = _cmdController.GetPack(ownerPackID).PackData;
                _uiController.SetPackData(ownerDroneID, ownerPackID, packData);
            }
            
            // Dirty is set after every refresh.
            SetIsDirty(true);

            string pasteSuccessfulMsg = _localizationComponent.GetString(MessageType.PasteCmdValueSuccessful);
            _uiController.ShowTipMsg(pasteSuccessfulMsg);

            if (isRecord)
            {
                // The record receives a clone of the new data plus the isDeltaMove flag.
                AroundDCmdData newAroundDCmdDataClone = (AroundDCmdData) newAroundDCmdData.Clone();
                PasteValueRecord record =
                    new PasteValueRecord(this, aroundDCmdID, oldAroundDCmdData, newAroundDCmdDataClone, isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 粘贴:
        /// 1. 重设无人机当前时间的实体数据
        /// 2. 刷新路径
        /// 3. 刷新指令实体
        /// 4. 刷新无人机树警告
        /// 5. 刷新卡包数据
        /// 6. 提示粘贴成功
        /// </summary>
        /// <param name="isDeltaMove">坐标数据是否相对于无人机起始位置</param>
        /// <param name="isRecord">是否记录该操作</param>
        public void PasteValue(string bezierCurveCmdID, BezierCurveCmdData newBezierCurveCmdData, bool isDeltaMove,
            bool isRecord)
        {
            // The ID must name a BezierCurveCmd, or the Clone call on the next line throws.
            BezierCurveCmd bezierCurveCmd = _cmdController.GetOrdinaryCmd(bezierCurveCmdID) as BezierCurveCmd;
            // The old curve data is cloned before SetBezierCurveCmdData replaces it.
            BezierCurveCmdData oldBezierCurveCmdData = (BezierCurveCmdData) bezierCurveCmd.BezierCurveCmdData.Clone();

            //贝塞尔曲线指令数据赋值
            _cmdController.SetBezierCurveCmdData(bezierCurveCmdID, newBezierCurveCmdData, isDeltaMove);

            //刷新总时间
            int totalTime = _cmdController.GetTotalTime();
            // Curve data can change the timeline total, so it is compared after the setter.
            if (totalTime != _totalTime)
            {
                SetTotalTime(totalTime);
            }

            //刷新指令所属无人机的数据
            int ownerDroneID = _cmdController.GetOwnerDroneIDOfCmd(bezierCurveCmdID);

            //重设无人机当前时间的实体坐标、姿态数据
            ResetDroneEntityValues(ownerDroneID, _curTime);

            //重设路径实体
            ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);

            // Warnings for the owner drone are reset after path reload.
            _uiController.DroneTreeFormResetWarn(ownerDroneID);

            var bezierCurveCmd1 = bezierCurveCmd as BezierCurveCmd;
            // Curves outside packs have an empty OwnerPackID and skip the pack update.
            string ownerPackID = bezierCurveCmd1.OwnerPackID;
            if (!string.IsNullOrEmpty(ownerPackID))
            {
                // The pack's current data is sent to the UI for this drone and pack.
                PackData packData = _cmdController.GetPack(ownerPackID).PackData;
                _uiController.SetPackData(ownerDroneID, ownerPackID, packData);
            }
            
            // Dirty is raised before the tip is shown.
            SetIsDirty(true);

            string pasteSuccessfulMsg = _localizationComponent.GetString(MessageType.PasteCmdValueSuccessful);
            _uiController.ShowTipMsg(pasteSuccessfulMsg);

            if (isRecord)
            {
                // The record holds a clone of the pasted curve data along with the old clone and
                // isDeltaMove.
                BezierCurveCmdData newBezierCurveCmdDataClone = (BezierCurveCmdData) newBezierCurveCmdData.Clone();
                PasteValueRecord record =
                    new PasteValueRecord(this, bezierCurveCmdID, oldBezierCurveCmdData, newBezierCurveCmdDataClone,
                        isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 粘贴:
        /// 1. 重设无人机当前时间的实体数据
        /// 2. 刷新路径
        /// 3. 刷新指令实体
        /// 4. 刷新无人机树警告
        /// 5. 刷新卡包数据
        /// 6. 提示粘贴成功
        /// </summary>
        /// <param name="isDeltaMove">坐标数据是否相对于无人机起始位置</param>
        /// <param name="isRecord">是否记录该操作</param>
        public void PasteValue(string circleCmdID, CircleCmdData newCircleCmdData, bool isDeltaMove,
            bool isRecord)
        {
            // The ID must name a CircleCmd, or the Clone call on the next line throws.
            CircleCmd circleCmd = _cmdController.GetOrdinaryCmd(circleCmdID) as CircleCmd;
            // The pre-paste circle data is cloned for the undo record.
            CircleCmdData oldCircleCmdData = (CircleCmdData) circleCmd.CircleCmdData.Clone();

            //圆周指令数据赋值
            _cmdController.SetCircleCmdData(circleCmdID, newCircleCmdData, isDeltaMove);

            //刷新总时间
            int totalTime = _cmdController.GetTotalTime();
            // The total time is updated only when the circle data changes it.
            if (totalTime != _totalTime)
            {
                SetTotalTime(totalTime);
            }

            //刷新指令所属无人机的数据
            int ownerDroneID = _cmdController.GetOwnerDroneIDOfCmd(circleCmdID);

            //重设无人机当前时间的实体坐标、姿态数据
            ResetDroneEntityValues(ownerDroneID, _curTime);

            //重设路径实体
            ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);

            // Tree warnings are reset for the drone owning the circle command.
            _uiController.DroneTreeFormResetWarn(ownerDroneID);

            var circleCmd1 = circleCmd as CircleCmd;
            // A null or empty OwnerPackID skips the pack refresh.
            string ownerPackID = circleCmd1.OwnerPackID;
            if (!string.IsNullOrEmpty(ownerPackID))
            {
                // PackData is read after the paste and passed to the UI.
                PackData packData = _cmdController.GetPack(ownerPackID).PackData;
                _uiController.SetPackData(ownerDroneID, ownerPackID, packData);
            }
            
            // Dirty is set regardless of recording.
            SetIsDirty(true);

            string pasteSuccessfulMsg = _localizationComponent.GetString(MessageType.PasteCmdValueSuccessful);
            _uiController.ShowTipMsg(pasteSuccessfulMsg);

            if (isRecord)
            {
                // The record stores clones of the old and new circle data together with
                // isDeltaMove.
                CircleCmdData newCircleCmdDataClone = (CircleCmdData) newCircleCmdData.Clone();
                PasteValueRecord record =
                    new PasteValueRecord(this, circleCmdID, oldCircleCmdData, newCircleCmdDataClone, isDeltaMove);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 粘贴:
        /// 1. 重设无人机当前时间的实体数据
        /// 2. 提示粘贴成功
        /// </summary>
        /// <param name="isRecord">是否记录该操作</param>
        public void PasteValue(string colorCmdID, BaseCmdData newCmdData, bool isRecord)
        {
            // Colour commands are found with GetColorCmd, not GetOrdinaryCmd. An unknown ID makes
            // the CmdData access throw before any change is made.
            BaseCmdData oldCmdData = _cmdController.GetColorCmd(colorCmdID).CmdData;

            //颜色指令数据赋值
            _cmdController.SetColorCmdData(colorCmdID, newCmdData);

            //刷新指令所属无人机的数据
            int ownerDroneID = _cmdController.GetOwnerDroneIDOfCmd(colorCmdID);

            //重设无人机当前时间的实体坐标、姿态数据
            ResetDroneEntityValues(ownerDroneID, _curTime);
            
            // This overload neither rechecks the total time nor reloads path entities. Only the
            // drone's entity values at _curTime and its tree warnings are refreshed.
            _uiController.DroneTreeFormResetWarn(ownerDroneID);

            // Dirty is raised as in every other paste overload.
            SetIsDirty(true);

            string pasteSuccessfulMsg = _localizationComponent.GetString(MessageType.PasteCmdValueSuccessful);
            _uiController.ShowTipMsg(pasteSuccessfulMsg);

            // When recording, the record pairs the CmdData read before SetColorCmdData with a
            // clone of the pasted data.
            if (isRecord)
            {
                // BaseCmdData.Clone returns BaseCmdData, so no cast is needed here.
                BaseCmdData newCmdDataClone = newCmdData.Clone();
                PasteValueRecord record =
                    new PasteValueRecord(this, colorCmdID, oldCmdData, newCmdDataClone);
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 粘贴
        /// </summary>
        public void PasteValue(CmdAndPackOption cmdAndPackOption)
        {
            // This overload acts only when exactly one ID is selected and the clipboard holds
            // exactly one item. With 0 or 2+ selected IDs, or an empty or multi-item clipboard, it
            // returns without a tip or record. For example, selecting one pack and one command
            // gives SortedIDs.Length 2, so nothing is pasted.
            string[] sortedIDs = cmdAndPackOption.SortedIDs; //排序的id
            if (sortedIDs.Length != 1)
            {
                return;
            }

            //从剪贴板获得复制的数据
            List<BaseCopiedData> copiedDataList = _clipboardController.CopiedDataList;
            // The clipboard list is read from _clipboardController at call time. The check
            // requires exactly one copied item.
            if (copiedDataList.Count != 1)
            {
                return;
            }

            //顺序执行，找到第一个有效目标后，即退出
            Pack pack = _cmdController.GetPack(sortedIDs[0]);
            if (pack != null)
            {
                // The pack overload receives a Clone of the clipboard entry, not the entry itself,
                // so the pasted object and the clipboard item are different objects.
                if (copiedDataList[0] is PackCopiedData packCopiedData) //卡包数据
                {
                    PasteValue(pack, (PackCopiedData) packCopiedData.Clone());
                }

                // This return ends the method once the ID is known to be a pack, whether or not
                // the clipboard item matched.
                return;
            }

            // Reached only when the ID is not a pack.
            OrdinaryCmd ordinaryCmd = _cmdController.GetOrdinaryCmd(sortedIDs[0]);
            if (ordinaryCmd != null)
            {
                if (copiedDataList[0] is OrdinaryCmdCopiedData ordinaryCmdCopiedData)
                {
                    // The field _isDeltaMove, not a parameter, chooses the coordinate mode for
                    // pasting an ordinary command.
                    PasteValue(ordinaryCmd, (OrdinaryCmdCopiedData) ordinaryCmdCopiedData.Clone(), _isDeltaMove);
                }

                return;
            }

            // Tried last, after both pack and ordinary command lookups found nothing.
            BaseCmd colorCmd = _cmdController.GetColorCmd(sortedIDs[0]);
            if (colorCmd != null)
            {
                if (copiedDataList[0] is ColorCmdCopiedData colorCmdCopiedData)
                {
                    PasteValue(colorCmd, (ColorCmdCopiedData) colorCmdCopiedData.Clone());
                }
                return;
            }
        }

        /// <summary>
        /// 粘贴
        /// </summary>
        public void PasteValue(CmdInPackOption cmdInPackOption)
        {
            // This overload applies the same single-target and single-item checks as the
            // CmdAndPackOption overload. The selection here holds only command IDs, so there is no
            // pack lookup: ordinary command first, then colour command.
            string[] sortedCmdIDs = cmdInPackOption.SortedCmdIDs; //排序的指令id
            if (sortedCmdIDs.Length != 1)
            {
                return;
            }

            //从剪贴板获得复制的数据
            List<BaseCopiedData> copiedDataList = _clipboardController.CopiedDataList;
            // With zero or several clipboard items, nothing is pasted.
            if (copiedDataList.Count != 1)
            {
                return;
            }

            // A found ordinary command ends the method even when the clipboard item is a colour
            // copy.
            OrdinaryCmd ordinaryCmd = _cmdController.GetOrdinaryCmd(sortedCmdIDs[0]);
            if (ordinaryCmd != null)
            {
                if (copiedDataList[0] is OrdinaryCmdCopiedData ordinaryCmdCopiedData)
                {
                    // The clipboard entry is cloned before pasting, and the coordinate mode comes
                    // from _isDeltaMove.
                    PasteValue(ordinaryCmd, (OrdinaryCmdCopiedData) ordinaryCmdCopiedData.Clone(), _isDeltaMove);
                }

                return;
            }

            // Colour lookup runs only when no ordinary command has this ID.
            BaseCmd colorCmd = _cmdController.GetColorCmd(sortedCmdIDs[0]);
            if (colorCmd != null)
            {
                if (copiedDataList[0] is ColorCmdCopiedData colorCmdCopiedData)
                {
                    PasteValue(colorCmd, (ColorCmdCopiedData) colorCmdCopiedData.Clone());
                }
            }
        }

        /// <summary>
        /// Inserts a copied flight command after pack packID on drone ownerDroneID. StartLoading
        /// runs before the controller task starts, and EndLoading is the first call in the
        /// continuation, so the indicator covers the whole insert. The new command's ID is read
        /// from OrdinaryCmdTuple.Item1 of the copied object rather than asked of the controller.
        /// </summary>
        public void InsertAfterPack(int ownerDroneID, string packID, OrdinaryCmdCopied ordinaryCmdCopied,
            bool isDeltaMove, bool isRecord, Action selectAction = null)
        {
            StartLoading(MessageType.IsLoading);
            _cmdController.InsertAfterPackTask(packID, ordinaryCmdCopied, isDeltaMove, _showCmd).ContinueWith(t =>
            {
                EndLoading();

                //刷新总时间
                string newCmdID = ordinaryCmdCopied.OrdinaryCmdTuple.Item1;
                // The total is read after the task completes, so it includes the inserted
                // command's duration.
                int totalTime = _cmdController.GetTotalTime();
                if (totalTime != _totalTime)
                {
                    SetTotalTime(totalTime);
                }

                //重设无人机当前时间的实体坐标、姿态数据
                ResetDroneEntityValues(ownerDroneID, _curTime);

                //重设路径实体
                ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);
                _uiController.DroneTreeFormResetWarn(ownerDroneID);
                // The UI insert receives an array containing only the new flight command's ID.
                _uiController.InsertAfterPack(ownerDroneID, packID, new[] {newCmdID});

                //插入指令记录
                MultiCmdsAndPacksRecord multiCmdsAndPacksRecord = null;
                if (isRecord)
                {
                    // Before the selection changes, the current selection is captured: out-of-pack
                    // command IDs filtered by the controller from the picked list, the selected
                    // pack IDs, and an empty in-pack list.
                    string[] selectCmdIDsOutPack = _cmdController.GetSelectedCmdIDsOutPack(_pickController.SelectedCmdIDList);
                    string[] selectPackIDs = _pickController.SelectedPackIDList.ToArray();
                    string[] selectCmdIDsInPack = Array.Empty<string>();
                    // The new selection is the inserted command followed by each colour command ID
                    // in ColorCmdTupleList. A null list adds nothing. For example, one copied
                    // command with two colour tuples gives three IDs.
                    List<string> selectCmdIDList = new List<string>
                    {
                        newCmdID
                    };
                    ordinaryCmdCopied.ColorCmdTupleList?.ForEach(tuple =>
                    {
                        selectCmdIDList.Add(tuple.Item1);
                    });
                    // The record is built from the captured old selection and the new ID list.
                    // Redo then applies the selection switch immediately, and the same record is
                    // passed into InsertAfterPackRecord.
                    multiCmdsAndPacksRecord = _pickController.GetMultiCmdsAndPacksRecord(selectCmdIDsOutPack,
                        selectPackIDs, selectCmdIDsInPack, selectCmdIDList.ToArray());
                    //执行记录的Redo方法，切换选中的指令
                    multiCmdsAndPacksRecord.Redo();
                }
                // selectAction runs whether or not a record was made, after any selection switch.
                selectAction?.Invoke();

                SetIsDirty(true);

                string insertSuccessfulMsg = _localizationComponent.GetString(MessageType.InsertCmdSuccessful);
                _uiController.ShowTipMsg(insertSuccessfulMsg);

                if (isRecord)
                {
                    // multiCmdsAndPacksRecord is always non-null here, since it is built under the
                    // same isRecord condition. The copied object is cloned so the record holds its
                    // own instance.
                    OrdinaryCmdCopied newOrdinaryCmdCopiedClone = (OrdinaryCmdCopied) ordinaryCmdCopied.Clone();
                    InsertAfterPackRecord record =
                        new InsertAfterPackRecord(this, ownerDroneID, packID, newOrdinaryCmdCopiedClone, isDeltaMove,
                            multiCmdsAndPacksRecord);
                    _desRecordContainer.Record(record);
                }
            });
        }

        /// <summary>
        /// Inserts one copied colour command after colour command colorCmdID outside any pack.
        /// Loading is shown until the controller task finishes, and the continuation takes the new
        /// command's ID from ColorCmdTuple.Item1.
        /// </summary>
        public void InsertAfterColorCmdOutPack(int ownerDroneID, string colorCmdID, ColorCmdCopied colorCmdCopied,
            bool isRecord, Action selectAction = null)
        {
            StartLoading(MessageType.IsLoading);
            _cmdController.InsertAfterColorCmdOutPackTask(colorCmdID, colorCmdCopied, _showCmd).ContinueWith(t =>
            {
                EndLoading();

                string newCmdID = colorCmdCopied.ColorCmdTuple.Item1;
                //重设无人机当前时间的实体坐标、姿态数据
                ResetDroneEntityValues(ownerDroneID, _curTime);
                // No total-time update or path reload follows a colour insert outside a pack. Only
                // entity values at _curTime and tree warnings are refreshed.
                _uiController.DroneTreeFormResetWarn(ownerDroneID);
                // The UI is told to place the new colour command after colorCmdID in the owner
                // drone's list.
                _uiController.InsertAfterColorCmd(ownerDroneID, colorCmdID, new[] {newCmdID});

                //插入指令记录
                SingleSelectCmdRecord singleSelectCmdRecord = null;
                if (isRecord)
                {
                    // The selection becomes just the new colour command through a
                    // SingleSelectCmdRecord. Redo applies it now, and the same record is stored in
                    // the insert record.
                    singleSelectCmdRecord = _pickController.GetSingleSelectCmdRecord(newCmdID);
                    //执行记录的Redo方法，切换选中的指令
                    singleSelectCmdRecord.Redo();
                }
                // The optional callback runs after any selection switch, with or without
                // recording.
                selectAction?.Invoke();

                SetIsDirty(true);

                string insertSuccessfulMsg = _localizationComponent.GetString(MessageType.InsertCmdSuccessful);
                _uiController.ShowTipMsg(insertSuccessfulMsg);

                if (isRecord)
                {
                    // The copied colour command is cloned for the record, and the selection record
                    // goes with it.
                    ColorCmdCopied newColorCmdCopiedClone = (ColorCmdCopied) colorCmdCopied.Clone();
                    InsertAfterColorCmdOutPackRecord record =
                        new InsertAfterColorCmdOutPackRecord(this, ownerDroneID, colorCmdID, newColorCmdCopiedClone,
                            singleSelectCmdRecord);
                    _desRecordContainer.Record(record);
                }
            });
        }

        /// <summary>
        /// Inserts a copied colour command after ordinary command ordinaryCmdID outside any pack.
        /// The overload with an OrdinaryCmdCopied parameter handles flight commands instead.
        /// </summary>
        public void InsertAfterOrdinaryCmdOutPack(int ownerDroneID, string ordinaryCmdID, ColorCmdCopied colorCmdCopied,
            bool isRecord, Action selectAction = null)
        {
            StartLoading(MessageType.IsLoading);
            _cmdController.InsertAfterOrdinaryCmdOutPackTask(ordinaryCmdID, colorCmdCopied, _showCmd).ContinueWith(t =>
            {
                EndLoading();

                string newCmdID = colorCmdCopied.ColorCmdTuple.Item1;
                ResetDroneEntityValues(ownerDroneID, _curTime);
                // As with other colour inserts outside packs, there is no total-time update or
                // path reload.
                _uiController.DroneTreeFormResetWarn(ownerDroneID);
                _uiController.InsertAfterOrdinaryCmd(ownerDroneID, ordinaryCmdID, new[] {newCmdID});

                //插入指令记录
                SingleSelectCmdRecord singleSelectCmdRecord = null;
                if (isRecord)
                {
                    // Only the new colour command ends up selected.
                    singleSelectCmdRecord = _pickController.GetSingleSelectCmdRecord(newCmdID);
                    //执行记录的Redo方法，切换选中的指令
                    singleSelectCmdRecord.Redo();
                }
                selectAction?.Invoke();

                SetIsDirty(true);

                string insertSuccessfulMsg = _localizationComponent.GetString(MessageType.InsertCmdSuccessful);
                _uiController.ShowTipMsg(insertSuccessfulMsg);

                if (isRecord)
                {
                    // The record receives a clone of the copied colour command and the selection
                    // record, which is non-null in this branch.
                    ColorCmdCopied newColorCmdCopiedClone = (ColorCmdCopied) colorCmdCopied.Clone();
                    InsertAfterOrdinaryCmdOutPackRecord record =
                        new InsertAfterOrdinaryCmdOutPackRecord(this, ownerDroneID, ordinaryCmdID,
                            newColorCmdCopiedClone, singleSelectCmdRecord);
                    _desRecordContainer.Record(record);
                }
            });
        }

        /// <summary>
        /// Inserts a copied flight command after ordinary command ordinaryCmdID outside any pack.
        /// isDeltaMove is passed to the controller task and to the record.
        /// </summary>
        public void InsertAfterOrdinaryCmdOutPack(int ownerDroneID, string ordinaryCmdID, OrdinaryCmdCopied ordinaryCmdCopied,
            bool isDeltaMove,bool isRecord, Action selectAction = null)
        {
            StartLoading(MessageType.IsLoading);
            _cmdController.InsertAfterOrdinaryCmdOutPackTask(ordinaryCmdID, ordinaryCmdCopied, isDeltaMove, _showCmd).ContinueWith(t =>
            {
                EndLoading();

                //刷新总时间
                string newCmdID = ordinaryCmdCopied.OrdinaryCmdTuple.Item1;
                // Total time is refreshed after the insert because a new flight command adds to
                // the timeline.
                int totalTime = _cmdController.GetTotalTime();
                if (totalTime != _totalTime)
                {
                    SetTotalTime(totalTime);
                }

                //重设无人机当前时间的实体坐标、姿态数据
                ResetDroneEntityValues(ownerDroneID, _curTime);

                //重设路径实体
                ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);
                _uiController.DroneTreeFormResetWarn(ownerDroneID);
                // The UI insert places only the new flight command's ID after ordinaryCmdID.
                _uiController.InsertAfterOrdinaryCmd(ownerDroneID, ordinaryCmdID, new[] {newCmdID});

                //插入指令记录
                MultiCmdsAndPacksRecord multiCmdsAndPacksRecord = null;
                if (isRecord)
                {
                    // As in InsertAfterPack, the old selection is captured before Redo switches it
                    // to the new command and its colour commands.
                    string[] selectCmdIDsOutPack = _cmdController.GetSelectedCmdIDsOutPack(_pickController.SelectedCmdIDList);
                    string[] selectPackIDs = _pickController.SelectedPackIDList.ToArray();
                    string[] selectCmdIDsInPack = Array.Empty<string>();
                    List<string> selectCmdIDList = new List<string>
                    {
                        newCmdID
                    };
                    // Each colour tuple's Item1 is added after the flight command's ID. A null
                    // ColorCmdTupleList leaves only the flight command.
                    ordinaryCmdCopied.ColorCmdTupleList?.ForEach(tuple =>
                    {
                        selectCmdIDList.Add(tuple.Item1);
                    });
                    multiCmdsAndPacksRecord = _pickController.GetMultiCmdsAndPacksRecord(selectCmdIDsOutPack,
                        selectPackIDs, selectCmdIDsInPack, selectCmdIDList.ToArray());
                    //执行记录的Redo方法，切换选中的指令
                    multiCmdsAndPacksRecord.Redo();
                }
                selectAction?.Invoke();

                SetIsDirty(true);

                string insertSuccessfulMsg = _localizationComponent.GetString(MessageType.InsertCmdSuccessful);
                _uiController.ShowTipMsg(insertSuccessfulMsg);

                if (isRecord)
                {
                    // The record holds a clone of the copied flight command, isDeltaMove and the
                    // selection record.
                    OrdinaryCmdCopied newOrdinaryCmdCopiedClone = (OrdinaryCmdCopied) ordinaryCmdCopied.Clone();
                    InsertAfterOrdinaryCmdOutPackRecord record =
                        new InsertAfterOrdinaryCmdOutPackRecord(this, ownerDroneID, ordinaryCmdID, newOrdinaryCmdCopiedClone,
                            isDeltaMove, multiCmdsAndPacksRecord);
                    _desRecordContainer.Record(record);
                }
            });
        }
        
        /// <summary>
        /// Inserts a copied colour command after colorCmdID inside pack ownerPackID. Unlike the
        /// out-of-pack colour insert, this one reloads path entities too, and the UI call is keyed
        /// by pack ID.
        /// </summary>
        public void InsertAfterColorCmdInPack(string ownerPackID, string colorCmdID, ColorCmdCopied colorCmdCopied,
            bool isRecord, Action selectAction = null)
        {
            StartLoading(MessageType.IsLoading);
            _cmdController.InsertAfterColorCmdInPackTask(ownerPackID, colorCmdID, colorCmdCopied, _showCmd).ContinueWith(t =>
            {
                EndLoading();

                string newCmdID = colorCmdCopied.ColorCmdTuple.Item1;
                // The owning drone is resolved from the pack, since no drone ID is passed in.
                int ownerDroneID = _cmdController.GetOwnerDroneIDOfPack(ownerPackID);
                ResetDroneEntityValues(ownerDroneID, _curTime);
                ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);
                _uiController.DroneTreeFormResetWarn(ownerDroneID);
                _uiController.InsertAfterColorCmd(ownerPackID, colorCmdID, new[] {newCmdID});

                //插入指令记录
                SingleSelectCmdRecord singleSelectCmdRecord = null;
                if (isRecord)
                {
                    // The selection switches to the single new colour command, applied at once by
                    // Redo.
                    singleSelectCmdRecord = _pickController.GetSingleSelectCmdRecord(newCmdID);
                    //执行记录的Redo方法，切换选中的指令
                    singleSelectCmdRecord.Redo();
                }
                selectAction?.Invoke();

                SetIsDirty(true);

                string insertSuccessfulMsg = _localizationComponent.GetString(MessageType.InsertCmdSuccessful);
                _uiController.ShowTipMsg(insertSuccessfulMsg);

                if (isRecord)
                {
                    // The record stores the pack ID, the anchor colour command ID, a clone of the
                    // copied data and the selection record.
                    ColorCmdCopied newColorCmdCopiedClone = (ColorCmdCopied) colorCmdCopied.Clone();
                    InsertAfterColorCmdInPackRecord record =
                        new InsertAfterColorCmdInPackRecord(this, ownerPackID, colorCmdID, newColorCmdCopiedClone,
                            singleSelectCmdRecord);
                    _desRecordContainer.Record(record);
                }
            });
        }

        /// <summary>
        /// 批量在卡包内的颜色指令后插入复制的指令
        /// </summary>
        public void BatchInsertAfterColorCmdInPack(ValueTuple<string, string, ColorCmdCopied>[] tuples, bool isRecord,
            Action selectAction = null)
        {
            // Each tuple holds an owner pack ID, a colour command ID to insert after, and a copied
            // colour command. One controller task inserts them all, and the continuation then
            // refreshes each tuple's drone and UI row in array order. A drone reached by several
            // tuples is refreshed once per tuple; for example, two tuples on packs of drone 3
            // reset drone 3 twice.
            StartLoading(MessageType.IsLoading);
            _cmdController.InsertAfterColorCmdInPackTask(tuples, _showCmd).ContinueWith(t =>
            {
                EndLoading();
                foreach (var tuple in tuples)
                {
                    string ownerPackID = tuple.Item1;
                    string colorCmdID = tuple.Item2;
                    string newCmdID = tuple.Item3.ColorCmdTuple.Item1;
                    // The drone is looked up per tuple from its pack.
                    int ownerDroneID = _cmdController.GetOwnerDroneIDOfPack(ownerPackID);
                    ResetDroneEntityValues(ownerDroneID, _curTime);
                    ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);
                    _uiController.DroneTreeFormResetWarn(ownerDroneID);
                    _uiController.InsertAfterColorCmd(ownerPackID, colorCmdID, new[] {newCmdID});
                }

                //插入指令记录
                SingleSelectCmdRecord singleSelectCmdRecord = null;
                if (isRecord)
                {
                    // Only the first tuple's new command is selected, so tuples must contain at
                    // least one element when isRecord is true.
                    string newCmdID = tuples[0].Item3.ColorCmdTuple.Item1;
                    singleSelectCmdRecord = _pickController.GetSingleSelectCmdRecord(newCmdID);
                    //执行记录的Redo方法，切换选中的指令
                    singleSelectCmdRecord.Redo();
                }
                selectAction?.Invoke();

                SetIsDirty(true);

                string insertSuccessfulMsg = _localizationComponent.GetString(MessageType.InsertCmdSuccessful);
                _uiController.ShowTipMsg(insertSuccessfulMsg);

                if (isRecord)
                {
                    // The record gets a new array whose tuples keep the same pack and command IDs
                    // but carry a Clone of each ColorCmdCopied.
                    var newTuples = tuples.Select(tuple =>
                    {
                        return new ValueTuple<string, string, ColorCmdCopied>(tuple.Item1, tuple.Item2,
                            (ColorCmdCopied) tuple.Item3.Clone());
                    }).ToArray();
                    BatchInsertAfterColorCmdInPackRecord record =
                        new BatchInsertAfterColorCmdInPackRecord(this, newTuples, singleSelectCmdRecord);
                    _desRecordContainer.Record(record);
                }
            });
        }
        
        /// <summary>
        /// Inserts a copied colour command after ordinary command ordinaryCmdID inside pack
        /// ownerPackID. The drone is found from the pack, and both entity values and paths are
        /// refreshed.
        /// </summary>
        public void InsertAfterOrdinaryCmdInPack(string ownerPackID, string ordinaryCmdID, ColorCmdCopied colorCmdCopied,
            bool isRecord, Action selectAction = null)
        {
            StartLoading(MessageType.IsLoading);
            _cmdController.InsertAfterOrdinaryCmdInPackTask(ownerPackID, ordinaryCmdID, colorCmdCopied, _showCmd).ContinueWith(t =>
            {
                EndLoading();

                string newCmdID = colorCmdCopied.ColorCmdTuple.Item1;
                int ownerDroneID = _cmdController.GetOwnerDroneIDOfPack(ownerPackID);
                ResetDroneEntityValues(ownerDroneID, _curTime);
                ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);
                _uiController.DroneTreeFormResetWarn(ownerDroneID);
                // The UI insert is keyed by the pack ID and the anchor ordinary command.
                _uiController.InsertAfterOrdinaryCmd(ownerPackID, ordinaryCmdID, new[] {newCmdID});

                //插入指令记录
                SingleSelectCmdRecord singleSelectCmdRecord = null;
                if (isRecord)
                {
                    // The selection becomes the single new colour command, and the record is
                    // applied immediately by Redo.
                    singleSelectCmdRecord = _pickController.GetSingleSelectCmdRecord(newCmdID);
                    //执行记录的Redo方法，切换选中的指令
                    singleSelectCmdRecord.Redo();
                }
                selectAction?.Invoke();

                SetIsDirty(true);

                string insertSuccessfulMsg = _localizationComponent.GetString(MessageType.InsertCmdSuccessful);
                _uiController.ShowTipMsg(insertSuccessfulMsg);

                if (isRecord)
                {
                    // The record holds the pack ID, anchor command ID, a clone of the copied
                    // colour command and the selection record.
                    ColorCmdCopied newColorCmdCopiedClone = (ColorCmdCopied) colorCmdCopied.Clone();
                    InsertAfterOrdinaryCmdInPackRecord record =
                        new InsertAfterOrdinaryCmdInPackRecord(this, ownerPackID, ordinaryCmdID,
                            newColorCmdCopiedClone, singleSelectCmdRecord);
                    _desRecordContainer.Record(record);
                }
            });
        }
    }
}
