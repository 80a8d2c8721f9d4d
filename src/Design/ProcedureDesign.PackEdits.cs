/*
 * Edits each drone's command groups (packs) in response to editor actions: removal, paste, insert
 * and batch insert. Public entry points check the option's CanDelete flag and forward to overloads
 * that change the model through _cmdController. The paste helpers clamp incoming values to ranges
 * that _cmdController reports for the target command, and they skip the write when the result
 * equals what is already there. Insert helpers build new copied data with fresh IDs from NewCmdID
 * and pass it to overloads keyed by IDs. The UIInsert methods then mirror those model changes into
 * the drone tree through _uiController, and batch removal pushes its undo entry to
 * _desRecordContainer.
 */
using DG.Tweening;
using DG.Tweening.Core;
using GameFramework;
using GameFramework.Event;
using GameFramework.Fsm;
using GameFramework.Localization;
using GameFramework.Procedure;
using GameFramework.Resource;
using SyriLia.UndoRedoes;
using SyriLia.UnityTasks;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityGameFramework.Runtime;
using Random = UnityEngine.Random;
using Task = System.Threading.Tasks.Task;

namespace SolraDor.Design
{
    public partial class ProcedureDesign : ProcedureBase
    {
        #region Remove Commands

        /// <summary>
        /// Removes ordinary and color commands from several packs in one pass; each tuple names a
        /// pack and the two ID sets to drop from it. The model change runs as the task from
        /// RemoveCmdsInPackTask. View refresh, the success tip and the undo record all happen in
        /// its continuation, after the removal has finished. With isRecord set, tuples must hold at
        /// least one entry, because tuples[0] is read before anything else.
        /// </summary>
        public void BatchRemoveCmdsInPack((string ownerPackID, string[] ordinaryCmdIDs, string[] intDevCmdIDs)[] tuples,
            bool isDeltaMove, bool isRecord)
        {
            // Stays null unless isRecord is true; when built, it is later passed into
            // BatchRemoveCmdsInPackRecord together with the removal data.
            ReduceCmdsInPackRecord deselectRecord = null;
            if (isRecord)
            {
                // Only the first tuple's pack is examined for the selection change; selected
                // commands in the packs of later tuples are not gathered here.
                var (ownerPackID, ordinaryCmdIDs, intDevCmdIDs) = tuples[0];
                // Takes the selected IDs that fall in this pack and keeps only those about to be
                // removed. Example: selection {a, b, x} in the pack, with ordinary removals {a}
                // and color removals {b}, yields [a, b].
                var removeSelCmdIDs = _cmdController.GetSelectedCmdIDsInPacks(_pickController.SelectedCmdIDList,
                        ownerPackID)
                    .Where(cmdID => ordinaryCmdIDs.Contains(cmdID) || intDevCmdIDs.Contains(cmdID)).ToArray();
                deselectRecord = _pickController.GetReduceCmdsInPackRecord(ownerPackID, removeSelCmdIDs);
                // Redo is applied at once, so the selection is reduced before the removal task
                // starts rather than when the record is pushed.
                deselectRecord.Redo();
            }

            // The loading state lasts until EndLoading runs at the start of the continuation.
            StartLoading(MessageType.IsLoading);
            
            _cmdController.RemoveCmdsInPackTask(tuples, isDeltaMove).ContinueWith(t =>
            {
                EndLoading();
                // Removal can shorten the show, so the total time is reread from the model and
                // passed to SetTotalTime only when it differs from the cached _totalTime.
                var totalTime = _cmdController.GetTotalTime();
                if (totalTime != _totalTime)
                    SetTotalTime(totalTime);
                // Every tuple's drone is refreshed at the current time; a drone that owns several
                // listed packs is refreshed once per pack.
                foreach ((var ownerPackID, string[] ordinaryCmdIDs, string[] intDevCmdIDs) in tuples)
                {
                    var droneID = _cmdController.GetOwnerDroneIDOfPack(ownerPackID);
                    ResetDroneEntityValues(droneID, _curTime);
                    ReloadPathAndCmdEntityActive(droneID, _curTime);
                    //删除相应的UIItem
                    _uiController.RemoveItems(ownerPackID,
                        intDevCmdIDs.Concat(ordinaryCmdIDs).ToArray());
                    // Pack data is reread from the model after the removal, so the tree shows the
                    // pack's new values; the drone's warnings are then recomputed.
                    _uiController.SetPackData(droneID, ownerPackID, _cmdController.GetPack(ownerPackID).PackData);
                    _uiController.DroneTreeFormResetWarn(droneID);
                }

                // Marks the design as having unsaved changes.
                SetIsDirty(true);
                var tip = _localizationComponent.GetString(MessageType.DelCmdSuccessful);
                _uiController.ShowTipMsg(tip);
                
                // The undo record is built from the task's result, so it is created only once
                // removal has finished and is pushed to _desRecordContainer as the last step.
                if (isRecord)
                {
                    var copiedTuples = t.Result;
                    
                    // Each pack's copied array is reversed before storing. Example: a task result
                    // of [c1, c2, c3] for a pack is stored in the record as [c3, c2, c1].
                    // Array.Reverse works in place, so the arrays inside t.Result are reversed as
                    // well.
                    copiedTuples = copiedTuples.Select(tuple =>
                    {
                        var ownerPackID = tuple.Item1;
                        var copiedArray = tuple.Item2;
                        Array.Reverse(copiedArray);
                        return (ownerPackID, copiedArray);
                    }).ToArray();
                    
                    // The record bundles the original ID tuples, the reversed copies and the
                    // deselection record built before the removal into one entry.
                    var record = new BatchRemoveCmdsInPackRecord(this, isDeltaMove, tuples, copiedTuples,
                        deselectRecord);
                    _desRecordContainer.Record(record);
                }
            });
        }

        /// <summary>
        /// Deletes the option's commands from a single pack through RemoveCmdsInPack, using the
        /// editor's current _isDeltaMove setting.
        /// </summary>
        public void RemoveCmds(CmdInPackOption cmdInPackOption)
        {
            if (!cmdInPackOption.CanDelete)
                return;
            var removeCmdIDs = cmdInPackOption.CmdIDs;
            var pack = _cmdController.GetPack(cmdInPackOption.OwnerPackID);
            // Refuses a removal that would leave the pack with no ordinary commands. Example: for
            // pack [a, b], removals [a, b] do nothing, while [a] proceeds. An empty
            // OrdinaryCmdIDList also makes All return true, so nothing is removed from such a
            // pack.
            if (pack.OrdinaryCmdIDList.All(cmdID => removeCmdIDs.Contains(cmdID)))
                return;
            RemoveCmdsInPack(pack.PackID, removeCmdIDs, _isDeltaMove);
        }

        /// <summary>
        /// Uses the same guard as RemoveCmds but forwards to the BatchRemoveCmdsInPack overload
        /// that takes one pack ID and an ID array instead of tuples.
        /// </summary>
        public void BatchRemoveCmds(CmdInPackOption cmdInPackOption)
        {
            if (!cmdInPackOption.CanDelete)
                return;
            var removeCmdIDs = cmdInPackOption.CmdIDs;
            var pack = _cmdController.GetPack(cmdInPackOption.OwnerPackID);
            if (pack.OrdinaryCmdIDList.All(cmdID => removeCmdIDs.Contains(cmdID)))
                return;
            BatchRemoveCmdsInPack(pack.PackID, removeCmdIDs, _isDeltaMove);
        }

        /// <summary>
        /// Handles a selection that spans whole packs and loose commands of one drone. There is no
        /// check here against emptying a pack; per-command filtering is left to RemoveCmdsOutPack.
        /// </summary>
        public void RemoveCmds(CmdAndPackOption cmdAndPackOption)
        {
            if (!cmdAndPackOption.CanDelete)
                return;
            var removePackIDs = cmdAndPackOption.PackIDs;
            var removeCmdIDs = cmdAndPackOption.CmdIDs;
            
            RemoveCmdsOutPack(cmdAndPackOption.OwnerDroneID, removePackIDs, removeCmdIDs, _isDeltaMove);
        }
        #endregion

        #region Paste Commands

        /// <summary>
        /// Copies pack data onto the pack unless the copied data already equals it, so an identical
        /// paste makes no change and never reaches the ID overload.
        /// </summary>
        private void PasteValue(Pack pack, PackCopiedData packCopiedData)
        {
            var copiedPackData = packCopiedData.CopiedPackData;
            if (copiedPackData.IsEquals(pack.PackData))
                return;
            PasteValue(pack.PackID, copiedPackData, true);
        }


        /// <summary>
        /// Dispatches on the target command's runtime type and pastes only when the copied data has
        /// the matching data type. A mismatch, such as Move3D data onto a Land command, falls
        /// through with no effect. DeltaVector3 and isDeltaMove go only to the overloads that
        /// accept them; CalCmd and LandCmd take the data alone.
        /// </summary>
        private void PasteValue(OrdinaryCmd ordinaryCmd, OrdinaryCmdCopiedData ordinaryCmdCopiedData,
            bool isDeltaMove)
        {
            var copiedCmdData = ordinaryCmdCopiedData.CopiedCmdData;
            var deltaVector3 = ordinaryCmdCopiedData.DeltaVector3;

            switch (ordinaryCmd)
            {
                #region CalCmd

                case CalCmd calCmd:
                    if (copiedCmdData is CalCmdData calCmdData)
                        PasteValue(calCmd, calCmdData);
                    break;
                #endregion

                #region Takeoff

                case TakeoffCmd takeoffCmd:
                    if (copiedCmdData is TakeOffCmdData takeOffCmdData)
                        PasteValue(takeoffCmd, takeOffCmdData, deltaVector3, isDeltaMove);
                    break;

                #endregion

                #region Land

                case LandCmd landCmd:
                    if (copiedCmdData is LandCmdData landCmdData)
                        PasteValue(landCmd, landCmdData);
                    break;

                #endregion

                #region Move3D

                case Move3DCmd move3DCmd:
                    if (copiedCmdData is Move3DCmdData move3DCmdData)
                        PasteValue(move3DCmd, move3DCmdData, deltaVector3, isDeltaMove);
                    break;

                #endregion

                #region AroundCmd

                case AroundCmd aroundCmd:
                    if (copiedCmdData is AroundCmdData aroundCmdData)
                        PasteValue(aroundCmd, aroundCmdData, deltaVector3, isDeltaMove);
                    break;

                case AroundHCmd aroundHCmd:
                    if (copiedCmdData is AroundHCmdData aroundHCmdData)
                        PasteValue(aroundHCmd, aroundHCmdData, deltaVector3, isDeltaMove);
                    break;

                case AroundDCmd aroundDCmd:
                    if (copiedCmdData is AroundDCmdData aroundDCmdData)
                        PasteValue(aroundDCmd, aroundDCmdData, deltaVector3, isDeltaMove);
                    break;

                #endregion

                #region Bezier

                case BezierCurveCmd bezierCmd:
                    if (copiedCmdData is BezierCurveCmdData bezierCmdData)
                        PasteValue(bezierCmd, bezierCmdData, deltaVector3, isDeltaMove);
                    break;

                #endregion

                #region CircleCmd

                case CircleCmd circleCmd:
                    if (copiedCmdData is CircleCmdData circleCmdData)
                        PasteValue(circleCmd, circleCmdData, deltaVector3, isDeltaMove);
                    break;

                    #endregion
            }
        }

        /// <summary>
        /// Clamps the pasted delay into the range _cmdController allows for this command before
        /// comparing. Example: a delay of 12 with range (0, 10) becomes 10, and if the command's
        /// data already equals the clamped result, nothing is written.
        /// </summary>
        private void PasteValue(CalCmd calCmd, CalCmdData calCmdData)
        {
            var cmdID = calCmd.CmdID;
            var (min, max) = _cmdController.GetRangeOfCalDelayTime(cmdID);
            calCmdData.DelayTime = Mathf.Clamp(calCmdData.DelayTime, min, max);
            if (calCmdData.IsEquals(calCmd.CalCmdData))
                return;
            PasteValue(cmdID, calCmdData, true);
        }

        /// <summary>
        /// Clamps the delay with the ordinary-command range. In delta mode it then adjusts the data
        /// from the previous ordinary command and the copied offset. Both steps come before the
        /// equality check, so the comparison sees the final values.
        /// </summary>
        private void PasteValue(TakeoffCmd takeoffCmd, TakeOffCmdData takeOffCmdData, Vector3 deltaVector3,
            bool isDeltaMove)
        {
            var cmdID = takeoffCmd.CmdID;
            var (min, max) = _cmdController.GetRangeOfOrdinaryDelayTime(cmdID);
            takeOffCmdData.DelayTime = Mathf.Clamp(takeOffCmdData.DelayTime, min, max);
            var prevOrdinaryCmd = _cmdController.GetPreOrdinaryCmd(cmdID);
            if (isDeltaMove)
            {
                // AppendDeltaVector3 takes a ref to a base-typed local that points at the same
                // object. Its edits reach takeOffCmdData only by changing that object; rebinding
                // the local would leave takeOffCmdData as it was.
                BaseCmdData cmdData = takeOffCmdData;
                CmdDataUtility.AppendDeltaVector3(prevOrdinaryCmd, deltaVector3, ref cmdData);
            }

            if (takeOffCmdData.IsEquals(takeoffCmd.TakeOffCmdData))
                return;
            PasteValue(cmdID, takeOffCmdData, isDeltaMove, true);
        }

        /// <summary>
        /// Land data gets no offset: only the delay is clamped before the equality check.
        /// </summary>
        private void PasteValue(LandCmd landCmd, LandCmdData landCmdData)
        {
            var cmdID = landCmd.CmdID;
            var (min, max) = _cmdController.GetRangeOfOrdinaryDelayTime(cmdID);
            landCmdData.DelayTime = Mathf.Clamp(landCmdData.DelayTime, min, max);

            if (landCmdData.IsEquals(landCmd.LandCmdData))
                return;
            PasteValue(cmdID, landCmdData, true);
        }

        /// <summary>
        /// Follows the same clamp, delta and compare steps as the takeoff paste, using the ordinary
        /// delay range.
        /// </summary>
        private void PasteValue(Move3DCmd move3DCmd, Move3DCmdData move3DCmdData, Vector3 deltaVector3,
            bool isDeltaMove)
        {
            var cmdID = move3DCmd.CmdID;
            var (min, max) = _cmdController.GetRangeOfOrdinaryDelayTime(cmdID);
            move3DCmdData.DelayTime = Mathf.Clamp(move3DCmdData.DelayTime, min, max);
            var prevOrdinaryCmd = _cmdController.GetPreOrdinaryCmd(cmdID);
            if (isDeltaMove)
            {
                BaseCmdData cmdData = move3DCmdData;
                CmdDataUtility.AppendDeltaVector3(prevOrdinaryCmd, deltaVector3, ref cmdData);
            }

            if (move3DCmdData.IsEquals(move3DCmd.Move3DCmdData))
                return;
            PasteValue(cmdID, move3DCmdData, isDeltaMove, true);
        }

        /// <summary>
        /// Around data is clamped on HalfAroundTime and HalfAroundNum rather than on a delay, each
        /// against its own range from _cmdController. The delta offset is then applied as for the
        /// other moving kinds.
        /// </summary>
        private void PasteValue(AroundCmd aroundCmd, AroundCmdData aroundCmdData, Vector3 deltaVector3,
            bool isDeltaMove)
        {
            var cmdID = aroundCmd.CmdID;
            var (halfTimeMin, halfTimeMax) = _cmdController.GetRangeOfHalfTime(cmdID);
            var (halfNumMin, halfNumMax) = _cmdController.GetRangeOfHalfNum(cmdID);
            aroundCmdData.HalfAroundTime = Mathf.Clamp(aroundCmdData.HalfAroundTime, halfTimeMin, halfTimeMax);
            aroundCmdData.HalfAroundNum = Mathf.Clamp(aroundCmdData.HalfAroundNum, halfNumMin, halfNumMax);
            var prevOrdinaryCmd = _cmdController.GetPreOrdinaryCmd(cmdID);
            if (isDeltaMove)
            {
                BaseCmdData cmdData = aroundCmdData;
                CmdDataUtility.AppendDeltaVector3(prevOrdinaryCmd, deltaVector3, ref cmdData);
            }

            if (aroundCmdData.IsEquals(aroundCmd.AroundCmdData))
                return;
            PasteValue(cmdID, aroundCmdData, isDeltaMove, true);
        }

        /// <summary>
        /// Unlike AroundCmd, this kind clamps DelayTime with the ordinary range; apart from the
        /// delta offset, its other values stay as pasted and are only compared.
        /// </summary>
        private void PasteValue(AroundHCmd aroundHCmd, AroundHCmdData aroundHCmdData, Vector3 deltaVector3,
            bool isDeltaMove)
        {
            var cmdID = aroundHCmd.CmdID;
            var (min, max) = _cmdController.GetRangeOfOrdinaryDelayTime(cmdID);
            aroundHCmdData.DelayTime = Mathf.Clamp(aroundHCmdData.DelayTime, min, max);
            var prevOrdinaryCmd = _cmdController.GetPreOrdinaryCmd(cmdID);
            if (isDeltaMove)
            {
                BaseCmdData cmdData = aroundHCmdData;
                CmdDataUtility.AppendDeltaVector3(prevOrdinaryCmd, deltaVector3, ref cmdData);
            }
            if (aroundHCmdData.IsEquals(aroundHCmd.AroundHCmdData))
                return;
            PasteValue(cmdID, aroundHCmdData, isDeltaMove, true);
        }

        /// <summary>
        /// Same steps as the AroundHCmd paste: ordinary delay clamp, optional delta offset, then
        /// the equality check.
        /// </summary>
        private void PasteValue(AroundDCmd aroundDCmd, AroundDCmdData aroundDCmdData, Vector3 deltaVector3,
            bool isDeltaMove)
        {
            var cmdID = aroundDCmd.CmdID;
            var (min, max) = _cmdController.GetRangeOfOrdinaryDelayTime(cmdID);
            aroundDCmdData.DelayTime = Mathf.Clamp(aroundDCmdData.DelayTime, min, max);
            var prevOrdinaryCmd = _cmdController.GetPreOrdinaryCmd(cmdID);
            if (isDeltaMove)
            {
                BaseCmdData cmdData = aroundDCmdData;
                CmdDataUtility.AppendDeltaVector3(prevOrdinaryCmd, deltaVector3, ref cmdData);
            }

            if (aroundDCmdData.IsEquals(aroundDCmd.AroundDCmdData))
                return;
            PasteValue(cmdID, aroundDCmdData, isDeltaMove, true);
        }

        /// <summary>
        /// Bezier data gets the same delay clamp and delta offset; its other values are only
        /// compared, not clamped.
        /// </summary>
        private void PasteValue(BezierCurveCmd bezierCurveCmd, BezierCurveCmdData bezierCurveCmdData,
            Vector3 deltaVector3, bool isDeltaMove)
        {
            var cmdID = bezierCurveCmd.CmdID;
            var (min, max) = _cmdController.GetRangeOfOrdinaryDelayTime(cmdID);
            bezierCurveCmdData.DelayTime = Mathf.Clamp(bezierCurveCmdData.DelayTime, min, max);
            var prevOrdinaryCmd = _cmdController.GetPreOrdinaryCmd(cmdID);
            if (isDeltaMove)
            {
                BaseCmdData cmdData = bezierCurveCmdData;
                CmdDataUtility.AppendDeltaVector3(prevOrdinaryCmd, deltaVector3, ref cmdData);
            }

            if (bezierCurveCmdData.IsEquals(bezierCurveCmd.BezierCurveCmdData))
                return;
            PasteValue(cmdID, bezierCurveCmdData, isDeltaMove, true);
        }

        /// <summary>
        /// Circle data is clamped like Around data: HalfCircleTime and HalfCircleNum use the
        /// half-time and half-number ranges, and there is no delay clamp.
        /// </summary>
        private void PasteValue(CircleCmd circleCmd, CircleCmdData circleCmdData, Vector3 deltaVector3,
            bool isDeltaMove)
        {
            var cmdID = circleCmd.CmdID;
            var (halfTimeMin, halfTimeMax) = _cmdController.GetRangeOfHalfTime(cmdID);
            var (halfNumMin, halfNumMax) = _cmdController.GetRangeOfHalfNum(cmdID);
            circleCmdData.HalfCircleTime = Mathf.Clamp(circleCmdData.HalfCircleTime, halfTimeMin, halfTimeMax);
            circleCmdData.HalfCircleNum = Mathf.Clamp(circleCmdData.HalfCircleNum, halfNumMin, halfNumMax);
            var prevOrdinaryCmd = _cmdController.GetPreOrdinaryCmd(cmdID);
            if (isDeltaMove)
            {
                BaseCmdData cmdData = circleCmdData;
                CmdDataUtility.AppendDeltaVector3(prevOrdinaryCmd, deltaVector3, ref cmdData);
            }

            if (circleCmdData.IsEquals(circleCmd.CircleCmdData))
                return;
            PasteValue(cmdID, circleCmdData, isDeltaMove, true);
        }

        #endregion

        #region Paste Hues

        /// <summary>
        /// Color commands use their own delay range from GetRangeOfColorDelayTime. After clamping,
        /// a paste equal to the command's current data is skipped.
        /// </summary>
        private void PasteValue(BaseCmd cmd, ColorCmdCopiedData colorCmdCopiedData)
        {
            var cmdData = colorCmdCopiedData.CopiedCmdData;
            var (min, max) = _cmdController.GetRangeOfColorDelayTime(cmd.CmdID);
            cmdData.DelayTime = Mathf.Clamp(cmdData.DelayTime, min, max);
            if (cmdData.IsEquals(cmd.CmdData))
                return;
            PasteValue(cmd.CmdID, cmdData, true);
        }

        #endregion

        #region Insert Commands

        /// <summary>
        /// Adds a new ordinary command of cmdType after the pack, starting from the end position of
        /// the pack's last ordinary command. Static kinds and the three color kinds produce no
        /// insert. The pack must hold at least one ordinary command; otherwise Count - 1 is -1 and
        /// the list indexer throws.
        /// </summary>
        private void InsertAfterPack(Pack pack, CmdType cmdType, bool isDeltaMove)
        {
            if (GameUtility.IsStaticCmd(cmdType))
                return;
            var cmdID = _cmdController.NewCmdID();
            if (cmdType != CmdType.IntDev && cmdType != CmdType.RGBGradient && cmdType != CmdType.HSVGradient)
            {
                var endVector3 = _cmdController
                    .GetOrdinaryCmd(pack.OrdinaryCmdIDList[pack.OrdinaryCmdIDList.Count - 1])
                    .EndVector3;
                var copied = NewOrdinaryCmdCopied(cmdID, cmdType, endVector3);
                InsertAfterPack(pack.OwnerDroneID, pack.PackID, copied, isDeltaMove, true, null);
            }
        }

        /// <summary>
        /// Inserts a default color command after another color command outside any pack, addressed
        /// by drone ID. The new command copies the anchor's delay, and kinds other than the three
        /// color kinds are ignored.
        /// </summary>
        private void InsertAfterColorCmdOutPack(BaseCmd colorCmd, CmdType cmdType)
        {
            if (cmdType != CmdType.IntDev && cmdType != CmdType.RGBGradient && cmdType != CmdType.HSVGradient) return;
            var cmdID = _cmdController.NewCmdID();
            var content = DataUtility.GetDefaultColorCmdContent(cmdType);
            content.delayTime = colorCmd.CmdData.DelayTime;
            var copied = CmdDataUtility.GenerateColorCmdCopied(cmdID, content);
            InsertAfterColorCmdOutPack(colorCmd.OwnerDroneID, colorCmd.CmdID, copied, true, null);
        }


        /// <summary>
        /// Color kinds get default content, including its default delay. Ordinary kinds start at
        /// the anchor's EndVector3 and take isDeltaMove. Both go through the out-pack overloads
        /// keyed by the anchor's drone ID.
        /// </summary>
        private void InsertAfterOrdinaryCmdOutPack(OrdinaryCmd ordinaryCmd, CmdType cmdType, bool isDeltaMove)
        {
            if (GameUtility.IsStaticCmd(cmdType))
                return;
            var cmdID = _cmdController.NewCmdID();
            if (cmdType == CmdType.IntDev || cmdType == CmdType.RGBGradient || cmdType == CmdType.HSVGradient)
            {
                var content = DataUtility.GetDefaultColorCmdContent(cmdType);
                var copied = CmdDataUtility.GenerateColorCmdCopied(cmdID, content);
                InsertAfterOrdinaryCmdOutPack(ordinaryCmd.OwnerDroneID, ordinaryCmd.CmdID, copied, true, null);
            }
            else
            {
                var endVector3 = ordinaryCmd.EndVector3;
                var copied = NewOrdinaryCmdCopied(cmdID, cmdType, endVector3);
                InsertAfterOrdinaryCmdOutPack(ordinaryCmd.OwnerDroneID, ordinaryCmd.CmdID, copied, isDeltaMove, true, null);
            }
        }

        /// <summary>
        /// Pack-scoped twin of InsertAfterColorCmdOutPack: the new command is addressed by the
        /// anchor's OwnerPackID instead of its drone.
        /// </summary>
        private void InsertAfterColorCmdInPack(BaseCmd colorCmd, CmdType cmdType)
        {
            if (cmdType != CmdType.IntDev && cmdType != CmdType.RGBGradient && cmdType != CmdType.HSVGradient) return;
            var cmdID = _cmdController.NewCmdID();
            var content = DataUtility.GetDefaultColorCmdContent(cmdType);
            content.delayTime = colorCmd.CmdData.DelayTime;
            var copied = CmdDataUtility.GenerateColorCmdCopied(cmdID, content);
            InsertAfterColorCmdInPack(colorCmd.OwnerPackID, colorCmd.CmdID, copied, true, null);
        }


        /// <summary>
        /// Builds one insert for the chosen color command and one for each similar color command
        /// that GetSimilarColorCmdInOtherPack finds in other packs. Each insert gets a fresh ID and
        /// copies its own anchor's delay. Example: anchors in packs A, B and C give three tuples
        /// with three new IDs, applied in a single batch call.
        /// </summary>
        private void BatchInsertAfterColorCmdInPack(BaseCmd colorCmd, CmdType cmdType)
        {
            if (cmdType != CmdType.IntDev && cmdType != CmdType.RGBGradient && cmdType != CmdType.HSVGradient) return;
            var ownerPackID = colorCmd.OwnerPackID;
            var tupleList = new List<(string ownerPackID, string cmdID, ColorCmdCopied copied)>();
            var cmdID = _cmdController.NewCmdID();
            var content = DataUtility.GetDefaultColorCmdContent(cmdType);
            content.delayTime = colorCmd.CmdData.DelayTime;
            var copied = CmdDataUtility.GenerateColorCmdCopied(cmdID, content);
            tupleList.Add(new ValueTuple<string, string, ColorCmdCopied>(ownerPackID, colorCmd.CmdID, copied));
            var similarSource = _cmdController.GetSimilarColorCmdInOtherPack(colorCmd);
            foreach (BaseCmd cmdSource in similarSource)
            {
                cmdID = _cmdController.NewCmdID();
                content = DataUtility.GetDefaultColorCmdContent(cmdType);
                content.delayTime = cmdSource.CmdData.DelayTime;
                copied = CmdDataUtility.GenerateColorCmdCopied(cmdID, content);
                tupleList.Add(new ValueTuple<string, string, ColorCmdCopied>(cmdSource.OwnerPackID, cmdSource.CmdID,
                    copied));
            }

            BatchInsertAfterColorCmdInPack(tupleList.ToArray(), true, null);
        }

        /// <summary>
        /// Pack-scoped counterpart of InsertAfterOrdinaryCmdOutPack, with the anchor addressed by
        /// its OwnerPackID.
        /// </summary>
        private void InsertAfterOrdinaryCmdInPack(OrdinaryCmd ordinaryCmd, CmdType cmdType, bool isDeltaMove)
        {
            if (GameUtility.IsStaticCmd(cmdType))
                return;
            var cmdID = _cmdController.NewCmdID();
            if (cmdType == CmdType.IntDev || cmdType == CmdType.RGBGradient || cmdType == CmdType.HSVGradient)
            {
                var content = DataUtility.GetDefaultColorCmdContent(cmdType);
                var copied = CmdDataUtility.GenerateColorCmdCopied(cmdID, content);
                InsertAfterOrdinaryCmdInPack(ordinaryCmd.OwnerPackID, ordinaryCmd.CmdID, copied, true, null);
            }
            else
            {
                var endVector3 = ordinaryCmd.EndVector3;
                var copied = NewOrdinaryCmdCopied(cmdID, cmdType, endVector3);
                InsertAfterOrdinaryCmdInPack(ordinaryCmd.OwnerPackID, ordinaryCmd.CmdID, copied, isDeltaMove, true, null);
            }
        }


        /// <summary>
        /// Repeats the insert after the chosen ordinary command and after every similar command
        /// from GetSimilarCmdInOtherPack, each with a fresh ID. For color kinds every new command
        /// gets default content. For ordinary kinds each new command starts at its own anchor's
        /// EndVector3, not at the chosen command's.
        /// </summary>
        private void BatchInsertAfterOrdinaryCmdInPack(OrdinaryCmd ordinaryCmd, CmdType cmdType, bool isDeltaMove)
        {
            if (GameUtility.IsStaticCmd(cmdType))
                return;
            var cmdID = _cmdController.NewCmdID();
            if (cmdType == CmdType.IntDev || cmdType == CmdType.RGBGradient || cmdType == CmdType.HSVGradient)
            {
                var tupleList = new List<(string ownerPackID, string cmdID, ColorCmdCopied copied)>();
                BaseCmdContent content = DataUtility.GetDefaultColorCmdContent(cmdType);
                ColorCmdCopied copied = CmdDataUtility.GenerateColorCmdCopied(cmdID, content);
                tupleList.Add(new ValueTuple<string, string, ColorCmdCopied>(ordinaryCmd.OwnerPackID,
                    ordinaryCmd.CmdID, copied));
                foreach (OrdinaryCmd cmdSource in _cmdController.GetSimilarCmdInOtherPack(ordinaryCmd))
                {
                    cmdID = _cmdController.NewCmdID();
                    content = DataUtility.GetDefaultColorCmdContent(cmdType);
                    copied = CmdDataUtility.GenerateColorCmdCopied(cmdID, content);
                    tupleList.Add(new ValueTuple<string, string, ColorCmdCopied>(cmdSource.OwnerPackID,
                        cmdSource.CmdID, copied));
                }

                // The color batch overload takes no isDeltaMove, so that flag only affects the
                // ordinary branch.
                BatchInsertAfterOrdinaryCmdInPack(tupleList.ToArray(), true, null);
            }
            else
            {
                var tupleList = new List<(string ownerPackID, string cmdID, OrdinaryCmdCopied copied)>();
                Vector3 endVector3 = ordinaryCmd.EndVector3;
                OrdinaryCmdCopied copied = NewOrdinaryCmdCopied(cmdID, cmdType, endVector3);
                tupleList.Add(new ValueTuple<string, string, OrdinaryCmdCopied>(ordinaryCmd.OwnerPackID,
                    ordinaryCmd.CmdID, copied));
                foreach (OrdinaryCmd cmdSource in _cmdController.GetSimilarCmdInOtherPack(ordinaryCmd))
                {
                    cmdID = _cmdController.NewCmdID();
                    endVector3 = cmdSource.EndVector3;
                    copied = NewOrdinaryCmdCopied(cmdID, cmdType, endVector3);
                    tupleList.Add(new ValueTuple<string, string, OrdinaryCmdCopied>(cmdSource.OwnerPackID,
                        cmdSource.CmdID, copied));
                }

                BatchInsertAfterOrdinaryCmdInPack(tupleList.ToArray(), isDeltaMove, true, null);
            }

        }

        #endregion

        #region UIInsert

        /// <summary>
        /// Mirrors inserts into the drone tree without touching the model. Each tuple's first item
        /// is an anchor ID, tried as a pack, then as an ordinary command, then as a color command.
        /// The first kind found decides how the copied data is shown.
        /// </summary>
        private void UIInsertAfterCmdOutPack(int ownerDroneID, (string, BaseCopied)[] tuples)
        {
            foreach ((string cmdID, BaseCopied baseCopied) in tuples)
            {
                var pack = _cmdController.GetPack(cmdID);
                if (pack != null)
                {
                    if (baseCopied is PackCopied packCopied)
                    {
                        // The pack row is built with its commands from the model, under the ID
                        // the copy carries.
                        var newPackID = packCopied.PackTuple.PackID;
                        _uiController.InsertAfterPack(ownerDroneID, cmdID, newPackID);
                    }
                    else if (baseCopied is OrdinaryCmdCopied ordinaryCmdCopied)
                    {
                        _uiController.InsertAfterPack(ownerDroneID, cmdID, ordinaryCmdCopied.OrdinaryCmdTuple.Item1);
                    }
                }
                else
                {
                    var cmd = _cmdController.GetOrdinaryCmd(cmdID);
                    if (cmd != null)
                    {
                        if (baseCopied is ColorCmdCopied colorCmdCopied)
                        {
                            var newColorCmdID = colorCmdCopied.ColorCmdTuple.Item1;
                            _uiController.InsertAfterOrdinaryCmd(ownerDroneID, cmdID, newColorCmdID);
                        }
                        else if (baseCopied is OrdinaryCmdCopied ordinaryCmdCopiedData)
                        {
                            var newOrdinaryCmdID = ordinaryCmdCopiedData.OrdinaryCmdTuple.Item1;
                            _uiController.InsertAfterOrdinaryCmd(ownerDroneID, cmdID, newOrdinaryCmdID);
                        }
                        else if (baseCopied is PackCopied packCopied)
                        {
                            _uiController.InsertAfterOrdinaryCmd(ownerDroneID, cmdID, packCopied.PackTuple.PackID);
                        }
                    }
                    else
                    {
                        BaseCmd colorCmd = _cmdController.GetColorCmd(cmdID);
                        if (colorCmd != null)
                        {
                            if (baseCopied is ColorCmdCopied colorCmdCopied)
                            {
                                var newColorCmdID = colorCmdCopied.ColorCmdTuple.Item1;
                                _uiController.InsertAfterColorCmd(ownerDroneID, cmdID, newColorCmdID);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Uses the same anchor lookup as the out-pack variant but without the pack case, placing
        /// every new item under ownerPackID.
        /// </summary>
        private void UIInsertAfterCmdInPack(string ownerPackID, (string, BaseCopied)[] tuples)
        {
            foreach ((string cmdID, BaseCopied baseCopied) in tuples)
            {
                OrdinaryCmd cmd = _cmdController.GetOrdinaryCmd(cmdID);
                if (cmd != null)
                {
                    if (baseCopied is ColorCmdCopied colorCmdCopiedData)
                    {
                        var newColorCmdID = colorCmdCopiedData.ColorCmdTuple.Item1;
                        _uiController.InsertAfterOrdinaryCmd(ownerPackID, cmdID, newColorCmdID);
                    }
                    else if (baseCopied is OrdinaryCmdCopied ordinaryCmdCopiedData)
                    {
                        var newOrdinaryCmdID = ordinaryCmdCopiedData.OrdinaryCmdTuple.Item1;
                        // When the anchor ordinary command belongs to a pack other than
                        // ownerPackID, the new command is placed first in ownerPackID instead of
                        // after the anchor.
                        if (cmd.OwnerPackID == ownerPackID)
                            //向ownerPackID的pack插入
                            _uiController.InsertAfterOrdinaryCmd(ownerPackID, cmdID, newOrdinaryCmdID);
                        else
                            _uiController.InsertAtFirst(ownerPackID, newOrdinaryCmdID);
                    }
                }
                else
                {
                    BaseCmd colorCmd = _cmdController.GetColorCmd(cmdID);
                    if (colorCmd != null)
                    {
                        if (baseCopied is ColorCmdCopied colorCmdCopied)
                        {
                            string newColorCmdID = colorCmdCopied.ColorCmdTuple.Item1;
                            _uiController.InsertAfterColorCmd(ownerPackID, cmdID, newColorCmdID);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Refreshes every pack in the batch. The drone's entity values and path are reset at
        /// _curTime, and the pack data and warnings are redrawn, before the new items are inserted
        /// into the tree.
        /// </summary>
        private void UIInsertAfterCmdInPack((string, (string, BaseCopied)[])[] copiedTuples)
        {
            foreach ((string ownerPackID, (string, BaseCopied)[] tuples) in copiedTuples)
            {
                var droneID = _cmdController.GetOwnerDroneIDOfPack(ownerPackID);
                ResetDroneEntityValues(droneID, _curTime);
                ReloadPathAndCmdEntityActive(droneID, _curTime);
                _uiController.SetPackData(droneID, ownerPackID, _cmdController.GetPack(ownerPackID).PackData);
                _uiController.DroneTreeFormResetWarn(droneID);
                UIInsertAfterCmdInPack(ownerPackID, tuples);
            }
        }
        #endregion

        #region other

        /// <summary>
        /// Turns a mixed selection into the two ID lists the lower overload expects, skipping kinds
        /// that GameUtility.CanDelete rejects. An ordinary command adds its own ID to packIDList
        /// and pulls in all of its color commands; a color command adds only itself. Both lists
        /// keep first-seen order without duplicates, and removePackIDs passes through unchanged.
        /// </summary>
        private void RemoveCmdsOutPack(int ownerDroneID, string[] removePackIDs, string[] removeCmdIDs, bool isDeltaMove)
        {
            var packIDList = new List<string>();
            var colorCmdIDList = new List<string>();
            // Example: removing ordinary o1, which has colors c1 and c2, together with c1 on its
            // own yields packIDList [o1] and colorCmdIDList [c1, c2].
            foreach (var removeCmdID in removeCmdIDs)
            {
                if (!GameUtility.CanDelete(_cmdController.GetCmdType(removeCmdID)))
                    continue;
                var ordinaryCmd = _cmdController.GetOrdinaryCmd(removeCmdID);
                if (ordinaryCmd != null)
                {
                    var packID = ordinaryCmd.CmdID;
                    if (!packIDList.Contains(packID))
                        packIDList.Add(packID);
                    // A null ColorCmdList is skipped by the null-conditional call, so an ordinary
                    // command without color commands adds nothing to colorCmdIDList.
                    ordinaryCmd.ColorCmdList?.ForEach(colorCmd =>
                    {
                        var colorCmdID = colorCmd.CmdID;
                        if (!colorCmdIDList.Contains(colorCmdID))
                            colorCmdIDList.Add(colorCmdID);
                    });
                }
                else
                {
                    var colorCmdID = _cmdController.GetColorCmd(removeCmdID).CmdID;
                    if (!colorCmdIDList.Contains(colorCmdID))
                        colorCmdIDList.Add(colorCmdID);
                }
            }

            RemoveCmdsOutPack(ownerDroneID, removePackIDs, packIDList.ToArray(), colorCmdIDList.ToArray(),
                isDeltaMove, true);
        }

        #endregion
    }
}
