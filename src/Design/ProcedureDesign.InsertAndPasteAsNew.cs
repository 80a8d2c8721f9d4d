/*
 * Edits drone command timelines in the design procedure: it inserts generated copies after a
 * chosen command, pastes clipboard items as new commands, and removes commands from a pack. Every
 * edit follows the same path. StartLoading runs first, then an asynchronous task on _cmdController
 * changes the show data. A continuation then calls EndLoading, updates the show length when
 * GetTotalTime differs from _totalTime, rebuilds the affected drones and tree rows through
 * _uiController, marks the design dirty and shows a localized tip. When isRecord is true, the
 * continuation also applies a selection record from _pickController with Redo and stores an undo
 * record in _desRecordContainer that holds clones of the inserted data plus that selection record.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GameFramework.Event;
using GameFramework.Procedure;
using UnityEngine;
using UnityGameFramework.Runtime;
using Newtonsoft.Json.Linq;
using SyriLia.UndoRedoes;
using SyriLia.UnityTasks;

namespace SolraDor.Design
{
    public partial class ProcedureDesign : ProcedureBase
    {
        /// <summary>
        /// Inserts one colour command after an ordinary command in each listed pack; each tuple is
        /// (owning pack ID, ordinary command ID to insert after, colour copy). Unlike the
        /// ordinary-command overloads below, this one neither rechecks the total time nor resets
        /// pack data in the tree.
        /// </summary>
        public void BatchInsertAfterOrdinaryCmdInPack
            ((string, string, ColorCmdCopied)[] tuples, bool isRecord, Action selectAction = null)
        {
            // Loading is turned off only inside the continuation, so the loading state covers the
            // whole controller task.
            StartLoading(MessageType.IsLoading);

            _cmdController.InsertAfterOrdinaryCmdInPackTask(tuples, _showCmd)
                .ContinueWith(_ =>
                {
                    EndLoading();

                    // Each tuple may belong to a different pack and drone, so the owning drone is
                    // looked up and refreshed once per tuple; a drone that appears twice is
                    // refreshed twice.
                    foreach (var tuple in tuples)
                    {
                        string ownerPackID = tuple.Item1;
                        string ordinaryCmdID = tuple.Item2;
                        string colorCmdID = tuple.Item3.ColorCmdTuple.Item1;

                        int ownerDroneID = _cmdController.GetOwnerDroneIDOfPack(ownerPackID);

                        // Entity values and path/command visibility are re-evaluated at _curTime
                        // so the drone in the scene reflects the commands just inserted.
                        ResetDroneEntityValues(ownerDroneID, _curTime);
                        ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);

                        _uiController.DroneTreeFormResetWarn(ownerDroneID);

                        // The tree gets the new colour command placed after the ordinary command
                        // it was inserted behind.
                        _uiController.InsertAfterOrdinaryCmd(ownerPackID, ordinaryCmdID, new[] { colorCmdID });
                    }

                    SingleSelectCmdRecord record = null;

                    if (isRecord)
                    {
                        // Only the first tuple's colour command becomes the selection; with
                        // isRecord true, an empty tuples array throws here when indexing
                        // tuples[0].
                        string colorCmdID = tuples[0].Item3.ColorCmdTuple.Item1;
                        record = _pickController.GetSingleSelectCmdRecord(colorCmdID);
                        // Redo applies the selection change now, and the same record object is
                        // then passed into the undo record so the selection can be replayed
                        // together with the insertion.
                        record.Redo();
                    }

                    // selectAction runs after the selection record is applied, so any selection it
                    // makes is not part of the record.
                    selectAction?.Invoke();

                    SetIsDirty(true);

                    var insertCmdSuccessfulMsg = MessageType.InsertCmdSuccessful;
                    string toolTip = LocalizationExtension.GetString(_localizationComponent, insertCmdSuccessfulMsg, null);
                    _uiController.ShowTipMsg(toolTip);

                    // The record stores clones of the tuple payloads rather than the caller's
                    // ColorCmdCopied objects, so later changes to those objects do not alter what
                    // undo and redo replay.
                    if (isRecord)
                    {
                        (string, string, ColorCmdCopied)[] copiedTuples = tuples.Select(tuple =>
                                ( tuple.Item1, tuple.Item2, (ColorCmdCopied) tuple.Item3.Clone() ))
                            .ToArray();

                        BatchInsertAfterOrdinaryCmdInPackRecord recordImpl
                            = new BatchInsertAfterOrdinaryCmdInPackRecord(this, copiedTuples, record);
                        _desRecordContainer.Record(recordImpl);
                    }
                });
        }

        /// <summary>
        /// Inserts one ordinary command copy, with any colour commands it carries, after
        /// ordinaryCmdID inside ownerPackID; isDeltaMove is passed to the controller task and
        /// stored in the undo record so redo repeats the same mode.
        /// </summary>
        public void InsertAfterOrdinaryCmdInPack(string ownerPackID, string ordinaryCmdID,
            OrdinaryCmdCopied ordinaryCmdCopied, bool isDeltaMove, bool isRecord, Action selectAction = null)
        {
            StartLoading(MessageType.IsLoading);

            _cmdController
                .InsertAfterOrdinaryCmdInPackTask(ownerPackID, ordinaryCmdID, ordinaryCmdCopied, isDeltaMove, _showCmd)
                .ContinueWith(_ =>
                {
                    EndLoading();

                    // Despite its name, colorCmdID holds the ID of the inserted ordinary command
                    // taken from OrdinaryCmdTuple.
                    string colorCmdID = ordinaryCmdCopied.OrdinaryCmdTuple.Item1;

                    var totalTime = _cmdController.GetTotalTime();
                    // An insertion can lengthen the show, so the total time is pushed only when
                    // the controller's value differs from the cached _totalTime.
                    if (totalTime != _totalTime)
                    {
                        SetTotalTime(totalTime);
                    }

                    int ownerDroneID = _cmdController.GetOwnerDroneIDOfPack(ownerPackID);

                    ResetDroneEntityValues(ownerDroneID, _curTime);
                    ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);

                    _uiController.DroneTreeFormResetWarn(ownerDroneID);

                    _uiController.InsertAfterOrdinaryCmd(ownerPackID, ordinaryCmdID, new[] { colorCmdID });
                    // The pack's contents changed, so its row data in the tree is reset from the
                    // controller's current PackData.
                    _uiController.SetPackData(ownerDroneID, ownerPackID, _cmdController.GetPack(ownerPackID).PackData);

                    MultiCmdsInPackRecord record = null;

                    if (isRecord)
                    {
                        // The selection moves from the commands currently selected in this pack to
                        // the inserted ones. For example, if A is selected and ordinary command O
                        // with colours C1 and C2 is inserted, originCmdIDs is {A} and destCmdIDs
                        // is {O, C1, C2}.
                        string[] originCmdIDs =
                            _cmdController.GetSelectedCmdIDsInPacks(_pickController.SelectedCmdIDList,
                                new[] { ownerPackID });

                        List<string> selectCmdIDList = new List<string> { colorCmdID };

                        // When ColorCmdTupleList is null, only the ordinary command is selected.
                        ordinaryCmdCopied.ColorCmdTupleList?.ForEach(
                            tuple => { selectCmdIDList.Add(tuple.Item1); });

                        string[] destCmdIDs = selectCmdIDList.ToArray();

                        record = _pickController.GetMultiCmdsInPackRecord(ownerPackID, originCmdIDs, destCmdIDs);
                        record.Redo();
                    }

                    selectAction?.Invoke();

                    SetIsDirty(true);

                    var insertKeyFrameSuccessfulMsg = MessageType.InsertCmdSuccessful;
                    string toolTip = LocalizationExtension.GetString(_localizationComponent, insertKeyFrameSuccessfulMsg, null);
                    _uiController.ShowTipMsg(toolTip);

                    if (isRecord)
                    {
                        // The clone keeps the recorded insertion independent of the caller's
                        // ordinaryCmdCopied instance.
                        OrdinaryCmdCopied copiedData = (OrdinaryCmdCopied) ordinaryCmdCopied.Clone();
                        InsertAfterOrdinaryCmdInPackRecord recordImpl =
                            new InsertAfterOrdinaryCmdInPackRecord(this, ownerPackID, ordinaryCmdID, copiedData,
                                isDeltaMove, record);
                        _desRecordContainer.Record(recordImpl);
                    }
                });
        }

        /// <summary>
        /// Inserts one ordinary command copy per tuple, each after its own ordinary command in its
        /// own pack, with one shared isDeltaMove mode.
        /// </summary>
        public void BatchInsertAfterOrdinaryCmdInPack((string, string, OrdinaryCmdCopied)[] tuples, bool isDeltaMove,
            bool isRecord, Action selectAction = null)
        {
            StartLoading(MessageType.IsLoading);

            _cmdController.InsertAfterOrdinaryCmdInPackTask(tuples, isDeltaMove, _showCmd)
                .ContinueWith(_ =>
                {
                    EndLoading();

                    // The total time is checked once after the whole batch, not per tuple.
                    var totalTime = _cmdController.GetTotalTime();
                    if (totalTime != _totalTime)
                    {
                        SetTotalTime(totalTime);
                    }

                    // Each tuple refreshes its owning drone, adds the tree row after the anchor
                    // command and resets that pack's data.
                    foreach (var tuple in tuples)
                    {
                        string ownerPackID = tuple.Item1;
                        string ordinaryCmdID = tuple.Item2;
                        string colorCmdID = tuple.Item3.OrdinaryCmdTuple.Item1;

                        int ownerDroneID = _cmdController.GetOwnerDroneIDOfPack(ownerPackID);

                        ResetDroneEntityValues(ownerDroneID, _curTime);
                        ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);

                        _uiController.DroneTreeFormResetWarn(ownerDroneID);

                        _uiController.InsertAfterOrdinaryCmd(ownerPackID, ordinaryCmdID, new[] { colorCmdID });
                        _uiController.SetPackData(ownerDroneID, ownerPackID,
                            _cmdController.GetPack(ownerPackID).PackData);
                    }

                    MultiCmdsInPackRecord record = null;

                    if (isRecord)
                    {
                        // Only the first tuple's pack and its inserted commands drive the
                        // selection change; the other packs' new commands stay unselected. An
                        // empty tuples array throws here when isRecord is true.
                        var tuple = tuples[0];
                        string ownerPackID = tuple.Item1;
                        OrdinaryCmdCopied ordinaryCmdCopied = tuple.Item3;
                        string colorCmdID = ordinaryCmdCopied.OrdinaryCmdTuple.Item1;

                        string[] originCmdIDs =
                            _cmdController.GetSelectedCmdIDsInPacks(_pickController.SelectedCmdIDList,
                                new[] { ownerPackID });

                        List<string> selectCmdIDList = new List<string> { colorCmdID };

                        // Colour commands carried by the first copy are selected along with it; a
                        // null list adds nothing.
                        ordinaryCmdCopied.ColorCmdTupleList?.ForEach(
                            t => { selectCmdIDList.Add(t.Item1); });

                        string[] destCmdIDs = selectCmdIDList.ToArray();

                        record = _pickController.GetMultiCmdsInPackRecord(ownerPackID, originCmdIDs, destCmdIDs);
                        record.Redo();
                    }

                    selectAction?.Invoke();

                    SetIsDirty(true);

                    var insertKeyFrameSuccessfulMsg = MessageType.InsertCmdSuccessful;
                    string toolTip = LocalizationExtension.GetString(_localizationComponent, insertKeyFrameSuccessfulMsg, null);
                    _uiController.ShowTipMsg(toolTip);

                    if (isRecord)
                    {
                        (string, string, OrdinaryCmdCopied)[] copiedTuples = tuples.Select(tuple =>
                                (tuple.Item1, tuple.Item2, (OrdinaryCmdCopied) tuple.Item3.Clone()))
                            .ToArray();

                        BatchInsertAfterOrdinaryCmdInPackRecord recordImpl
                            = new BatchInsertAfterOrdinaryCmdInPackRecord(this, copiedTuples, isDeltaMove, record);
                        _desRecordContainer.Record(recordImpl);
                    }
                });
        }

        /// <summary>
        /// Inserts copies at drone level, outside any pack; each tuple is (ID to insert after,
        /// copy). Only ownerDroneID is refreshed, so all anchors are expected to belong to that
        /// drone.
        /// </summary>
        public void InsertAfterCmdOutPack(int ownerDroneID, (string, BaseCopied)[] tuples, bool isDeltaMove,
            bool isRecord, Action selectAction = null)
        {
            StartLoading(MessageType.IsLoading);

            _cmdController.InsertAfterCmdOutPackTask(tuples, isDeltaMove, _showCmd)
                .ContinueWith(_ =>
                {
                    EndLoading();

                    var totalTime = _cmdController.GetTotalTime();
                    if (totalTime != _totalTime)
                    {
                        SetTotalTime(totalTime);
                    }

                    ResetDroneEntityValues(ownerDroneID, _curTime);
                    ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);

                    _uiController.DroneTreeFormResetWarn(ownerDroneID);

                    // UIInsertAfterCmdOutPack updates the tree for the new items, and Insert2Pick
                    // handles selection and the selectAction callback for this path.
                    UIInsertAfterCmdOutPack(ownerDroneID, tuples);
                    var selectRecord = Insert2Pick(tuples, isRecord, selectAction);
                    SetIsDirty(true);

                    var insertCmdSuccessfulMsg = MessageType.InsertCmdSuccessful;
                    string toolTip = LocalizationExtension.GetString(_localizationComponent, insertCmdSuccessfulMsg, null);
                    _uiController.ShowTipMsg(toolTip);

                    if (isRecord)
                    {
                        (string, BaseCopied)[] copiedTuples = tuples.Select(tuple =>
                                (tuple.Item1, tuple.Item2.Clone()))
                            .ToArray();
                        InsertAfterCmdOutPackRecord recordImpl
                            = new InsertAfterCmdOutPackRecord(this, ownerDroneID, copiedTuples, isDeltaMove, selectRecord);
                        _desRecordContainer.Record(recordImpl);
                    }
                });
        }

        /// <summary>
        /// Inserts a mixed series of colour and ordinary command copies into one pack; each tuple
        /// names the command or new item it follows.
        /// </summary>
        public void InsertAfterCmdInPack(string ownerPackID, (string, BaseCopied)[] tuples, bool isDeltaMove,
            bool isRecord, Action selectAction = null)
        {
            StartLoading(MessageType.IsLoading);

            _cmdController.InsertAfterCmdInPackTask(ownerPackID, tuples, isDeltaMove, _showCmd)
                .ContinueWith(_ =>
                {
                    EndLoading();

                    var totalTime = _cmdController.GetTotalTime();
                    if (totalTime != _totalTime)
                    {
                        SetTotalTime(totalTime);
                    }

                    int ownerDroneID = _cmdController.GetOwnerDroneIDOfPack(ownerPackID);

                    ResetDroneEntityValues(ownerDroneID, _curTime);
                    ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);

                    _uiController.DroneTreeFormResetWarn(ownerDroneID);

                    // Pack data is reset before the tree rows are inserted, so the rows are added
                    // to a pack row that already shows the updated data.
                    _uiController.SetPackData(ownerDroneID, ownerPackID, _cmdController.GetPack(ownerPackID).PackData);
                    UIInsertAfterCmdInPack(ownerPackID, tuples);

                    MultiCmdsInPackRecord record = null;

                    if (isRecord)
                    {
                        // The previous selection is gathered across every selected pack, not just
                        // ownerPackID, so the selection change can clear commands selected in
                        // other packs.
                        string[] originCmdIDs =
                            _cmdController.GetSelectedCmdIDsInPacks(_pickController.SelectedCmdIDList,
                                _pickController.SelectedPackIDList.ToArray());

                        List<string> selectCmdIDList = new List<string>();

                        // Colour copies add their own ID, ordinary copies add their ID plus their
                        // colour commands, and any other copy type adds nothing to the new
                        // selection.
                        foreach (var tuple in tuples)
                        {
                            var copiedData = tuple.Item2;
                            if (copiedData is ColorCmdCopied copied)
                            {
                                string colorCmdID = copied.ColorCmdTuple.Item1;
                                selectCmdIDList.Add(colorCmdID);
                            }
                            else if (copiedData is OrdinaryCmdCopied copiedData1)
                            {
                                string ordinaryCmdID = copiedData1.OrdinaryCmdTuple.Item1;
                                selectCmdIDList.Add(ordinaryCmdID);
                                copiedData1.ColorCmdTupleList?.ForEach(item => { selectCmdIDList.Add(item.Item1); });
                            }
                        }

                        record = _pickController.GetMultiCmdsInPackRecord(ownerPackID, originCmdIDs,
                            selectCmdIDList.ToArray());
                        record.Redo();
                    }

                    selectAction?.Invoke();

                    SetIsDirty(true);

                    var insertKeyFrameSuccessfulMsg = MessageType.InsertCmdSuccessful;
                    string toolTip = LocalizationExtension.GetString(_localizationComponent, insertKeyFrameSuccessfulMsg, null);
                    _uiController.ShowTipMsg(toolTip);

                    if (isRecord)
                    {
                        (string, BaseCopied)[] copiedTuples = tuples.Select(item =>
                                (item.Item1, item.Item2.Clone()))
                            .ToArray();
                        InsertAfterCmdInPackRecord impl
                            = new InsertAfterCmdInPackRecord(this, ownerPackID, copiedTuples, isDeltaMove, record);
                        _desRecordContainer.Record(impl);
                    }
                });
        }

        /// <summary>
        /// Inserts a chain of copies into several packs; each outer tuple is (pack ID, list of
        /// (anchor ID, copy)). The tree update for all packs is done in a single
        /// UIInsertAfterCmdInPack call.
        /// </summary>
        public void BatchInsertAfterCmdInPack((string, (string, BaseCopied)[])[] copiedTuples,
            bool isDeltaMove,
            bool isRecord, Action selectAction = null)
        {
            StartLoading(MessageType.IsLoading);

            _cmdController.InsertAfterCmdInPackTask(copiedTuples, isDeltaMove, _showCmd)
                .ContinueWith(_ =>
                {
                    EndLoading();

                    var totalTime = _cmdController.GetTotalTime();
                    if (totalTime != _totalTime)
                    {
                        SetTotalTime(totalTime);
                    }

                    UIInsertAfterCmdInPack(copiedTuples);

                    MultiCmdsInPackRecord record = null;

                    if (isRecord)
                    {
                        // As in the single-pack version, the previous selection spans all selected
                        // packs.
                        string[] originCmdIDs =
                            _cmdController.GetSelectedCmdIDsInPacks(_pickController.SelectedCmdIDList,
                                _pickController.SelectedPackIDList.ToArray());

                        List<string> selectCmdIDList = new List<string>();

                        // Only the first pack's inserted commands become the new selection, and
                        // the selection record is tied to copiedTuples[0].Item1; an empty outer
                        // array throws here when isRecord is true.
                        foreach (var tuple in copiedTuples[0].Item2)
                        {
                            var copiedData = tuple.Item2;
                            if (copiedData is ColorCmdCopied copied)
                            {
                                string colorCmdID = copied.ColorCmdTuple.Item1;
                                selectCmdIDList.Add(colorCmdID);
                            }
                            else if (copiedData is OrdinaryCmdCopied copiedData1)
                            {
                                string ordinaryCmdID = copiedData1.OrdinaryCmdTuple.Item1;
                                selectCmdIDList.Add(ordinaryCmdID);
                                copiedData1.ColorCmdTupleList?.ForEach(item => { selectCmdIDList.Add(item.Item1); });
                            }
                        }

                        record = _pickController.GetMultiCmdsInPackRecord(copiedTuples[0].Item1, originCmdIDs,
                            selectCmdIDList.ToArray());
                        record.Redo();
                    }

                    selectAction?.Invoke();

                    SetIsDirty(true);

                    var insertKeyFrameSuccessfulMsg = MessageType.InsertCmdSuccessful;
                    string toolTip = LocalizationExtension.GetString(_localizationComponent, insertKeyFrameSuccessfulMsg, null);
                    _uiController.ShowTipMsg(toolTip);

                    if (isRecord)
                    {
                        (string, (string, BaseCopied)[])[] copiedTuples1 = copiedTuples.Select(item =>
                            {
                                string packID = item.Item1;
                                (string, BaseCopied)[] copiedTuples2 = item.Item2.Select(item1 =>
                                        (item1.Item1, item1.Item2.Clone()))
                                    .ToArray();
                                return (packID, copiedTuples2);
                            })
                            .ToArray();
                        BatchInsertAfterCmdInPackRecord recordImpl
                            = new BatchInsertAfterCmdInPackRecord(this, copiedTuples1, isDeltaMove, record);
                        _desRecordContainer.Record(recordImpl);
                    }
                });
        }

        /// <summary>
        /// Acts only when CanInsertCmdAfter allows it and exactly one command is selected in the
        /// pack; any other selection count falls through the switch and does nothing.
        /// </summary>
        public void InsertCmdAfter(CmdInPackOption cmdInPackOption, CmdType cmdType)
        {
            if (!CanInsertCmdAfter(cmdInPackOption, cmdType)) return;

            string[] sortedCmdIDs = cmdInPackOption.SortedCmdIDs;
            switch (sortedCmdIDs.Length)
            {
                case 1:
                {
                    string cmdID = sortedCmdIDs[0];
                    // The ID is tried as an ordinary command first and only then as a colour
                    // command; if neither lookup finds it, nothing is inserted.
                    OrdinaryCmd ordinaryCmd = _cmdController.GetOrdinaryCmd(cmdID);
                    if (ordinaryCmd != null)
                    {
                        InsertAfterOrdinaryCmdInPack(ordinaryCmd, cmdType, _isDeltaMove);
                    }
                    else
                    {
                        BaseCmd colorCmd = _cmdController.GetColorCmd(cmdID);
                        if (colorCmd != null)
                        {
                            InsertAfterColorCmdInPack(colorCmd, cmdType);
                        }
                    }
                }
                    break;
            }
        }

        /// <summary>
        /// Same single-selection dispatch as InsertCmdAfter, but it hands off to the batch inserts
        /// that also cover the other packs.
        /// </summary>
        public void BatchInsertCmdAfter(CmdInPackOption cmdInPackOption, CmdType cmdType)
        {
            if (!CanInsertCmdAfter(cmdInPackOption, cmdType)) return;

            string[] sortedCmdIDs = cmdInPackOption.SortedCmdIDs;
            switch (sortedCmdIDs.Length)
            {
                case 1:
                {
                    string cmdID = sortedCmdIDs[0];
                    OrdinaryCmd ordinaryCmd = _cmdController.GetOrdinaryCmd(cmdID);
                    if (ordinaryCmd != null)
                    {
                        BatchInsertAfterOrdinaryCmdInPack(ordinaryCmd, cmdType, _isDeltaMove);
                    }
                    else
                    {
                        BaseCmd colorCmd = _cmdController.GetColorCmd(cmdID);
                        if (colorCmd != null)
                        {
                            BatchInsertAfterColorCmdInPack(colorCmd, cmdType);
                        }
                    }
                }
                    break;
            }
        }

        /// <summary>
        /// For a drone-level selection, the single ID is resolved in order as a pack, an ordinary
        /// command, then a colour command, and the first match chooses the insert routine; an
        /// unknown ID does nothing.
        /// </summary>
        public void InsertCmdAfter(CmdAndPackOption cmdAndPackOption, CmdType cmdType)
        {
            if (!CanInsertCmdAfter(cmdAndPackOption, cmdType)) return;

            string[] sortedIDs = cmdAndPackOption.SortedIDs;
            switch (sortedIDs.Length)
            {
                case 1:
                {
                    Pack pack = _cmdController.GetPack(sortedIDs[0]);
                    if (pack != null)
                    {
                        InsertAfterPack(pack, cmdType, _isDeltaMove);
                    }
                    else
                    {
                        OrdinaryCmd ordinaryCmd = _cmdController.GetOrdinaryCmd(sortedIDs[0]);
                        if (ordinaryCmd != null)
                        {
                            InsertAfterOrdinaryCmdOutPack(ordinaryCmd, cmdType, _isDeltaMove);
                        }
                        else
                        {
                            BaseCmd colorCmd = _cmdController.GetColorCmd(sortedIDs[0]);
                            if (colorCmd != null)
                            {
                                InsertAfterColorCmdOutPack(colorCmd, cmdType);
                            }
                        }
                    }
                }
                    break;
            }
        }

        /// <summary>
        /// Pastes the clipboard as new items after one selected drone-level item; with zero or
        /// several selected items it returns without changes.
        /// </summary>
        public void PasteAsNew(CmdAndPackOption cmdAndPackOption)
        {
            string[] sortedIDs = cmdAndPackOption.SortedIDs;
            if (sortedIDs.Length != 1) return;
            int ownerDroneID = cmdAndPackOption.OwnerDroneID;
            var copiedDataList = _clipboardController.CopiedDataList;
            string colorCmdID = sortedIDs[0];
            // The time window comes from the originally selected command and is used to filter
            // pasted colour commands; the end of the window never changes.
            var (startTime, endTime) = _cmdController.GetColorTimeRange(colorCmdID);
            List<(string, BaseCopied)> tuples = new List<(string, BaseCopied)>();
            // Items are chained, with each accepted item inserted after the previous one. The
            // anchor starts as the selected ID and becomes the ID of each newly generated item, so
            // the order of the clipboard list is kept.
            foreach (var copiedData in copiedDataList)
            {
                // The variable named packID holds the anchor for this item, which can be a command
                // or pack ID.
                string packID = colorCmdID;
                BaseCopied copied = null;
                if (copiedData is ColorCmdCopiedData colorCmdCopiedData)
                {
                    int t = colorCmdCopiedData.CopiedCmdData.DelayTime;
                    // A colour command is kept only if its DelayTime lies between startTime and
                    // endTime, and startTime then moves up to it, so kept colours must have
                    // non-decreasing times. For example, with a window of 0 to 1000 and colours at
                    // 200, 100 and 500, the one at 200 is kept, 100 is skipped, and 500 is kept
                    // after 200. A skipped item does not move the anchor.
                    if (t >= startTime && t <= endTime)
                    {
                        ColorCmdCopied colorCmdCopied = ColorCmdCopied.Generate(colorCmdCopiedData,
                            _cmdController.NewCmdID);
                        colorCmdID = colorCmdCopied.ColorCmdTuple.Item1;
                        copied = colorCmdCopied;
                        startTime = t;
                    }
                }
                else if (copiedData is OrdinaryCmdCopiedData ordinaryCmdCopiedData)
                {
                    OrdinaryCmdCopied ordinaryCmdCopied = OrdinaryCmdCopied
                        .Generate(ordinaryCmdCopiedData, _cmdController.NewCmdID);
                    colorCmdID = ordinaryCmdCopied.OrdinaryCmdTuple.Item1;
                    copied = ordinaryCmdCopied;
                }
                else if (copiedData is PackCopiedData packCopiedData)
                {
                    // A pasted pack gets new pack and command IDs, and its pack ID becomes the
                    // anchor for the next item.
                    PackCopied packCopied = PackCopied
                        .Generate(packCopiedData, _cmdController.NewPackID, _cmdController.NewCmdID);
                    colorCmdID = packCopied.PackTuple.Item1;
                    copied = packCopied;
                }
                else throw new ArgumentOutOfRangeException(nameof(copiedData));

                if (copied != null)
                {
                    tuples.Add((packID, copied));
                }
            }

            // When every colour command falls outside the window, nothing is inserted and nothing
            // is recorded.
            if (tuples.Count == 0) return;
            InsertAfterCmdOutPack(ownerDroneID, tuples.ToArray(), _isDeltaMove, isRecord: true);
        }

        /// <summary>
        /// Pastes the clipboard after one selected command inside a pack, using the same chaining
        /// and time-window rules as the drone-level overload, but packs cannot be pasted into a
        /// pack.
        /// </summary>
        public void PasteAsNew(CmdInPackOption cmdInPackOption)
        {
            string[] sortedCmdIDs = cmdInPackOption.SortedCmdIDs;
            if (sortedCmdIDs.Length != 1) return;
            string ownerPackID = cmdInPackOption.OwnerPackID;
            var copiedDataList = _clipboardController.CopiedDataList;
            string cmdID = sortedCmdIDs[0];
            bool success = true;
            var (startTime, endTime) = _cmdController.GetColorTimeRange(cmdID);
            List<(string, BaseCopied)> tuples = new List<(string, BaseCopied)>();
            foreach (var copiedData in copiedDataList)
            {
                string packID = cmdID;
                BaseCopied copied = null;
                if (copiedData is ColorCmdCopiedData colorCmdCopiedData)
                {
                    int t = colorCmdCopiedData.CopiedCmdData.DelayTime;
                    if (t >= startTime && t <= endTime)
                    {
                        ColorCmdCopied colorCmdCopied = ColorCmdCopied.Generate(colorCmdCopiedData,
                            _cmdController.NewCmdID);
                        cmdID = colorCmdCopied.ColorCmdTuple.Item1;
                        copied = colorCmdCopied;
                        startTime = t;
                    }
                }
                else if (copiedData is OrdinaryCmdCopiedData ordinaryCmdCopiedData)
                {
                    OrdinaryCmdCopied ordinaryCmdCopied = OrdinaryCmdCopied
                        .Generate(ordinaryCmdCopiedData, _cmdController.NewCmdID);
                    cmdID = ordinaryCmdCopied.OrdinaryCmdTuple.Item1;
                    copied = ordinaryCmdCopied;
                }
                else if (copiedData is PackCopiedData)
                {
                    // A single pack on the clipboard cancels the whole paste, although the other
                    // entries are still generated during the loop.
                    success = false;
                }

                // Entries of unknown type leave copied null and are skipped silently, unlike the
                // drone-level overload, which throws.
                if (copied != null)
                {
                    tuples.Add((packID, copied));
                }
            }

            if (tuples.Count == 0) return;
            if (success)
            {
                InsertAfterCmdInPack(ownerPackID, tuples.ToArray(), _isDeltaMove, isRecord: true);
            }
        }

        /// <summary>
        /// Pastes the clipboard after the selected command in its pack and after each similar
        /// command in other packs, recording everything as one batch.
        /// </summary>
        public void BatchPasteAsNew(CmdInPackOption cmdInPackOption)
        {
            string[] sortedCmdIDs = cmdInPackOption.SortedCmdIDs;
            if (sortedCmdIDs.Length != 1) return;
            string ownerPackID = cmdInPackOption.OwnerPackID;
            var copiedDataList = _clipboardController.CopiedDataList;
            string cmdID = sortedCmdIDs[0];
            bool success = true;

            // The delegate captures cmdID and success; each call generates a fresh set of copies
            // starting from the current cmdID as anchor, so each pack gets its own generated
            // items.
            var tupleArrayFunc = new Func<(string, BaseCopied)[]>(() =>
            {
                return copiedDataList.Select(copiedData =>
                {
                    string packID = cmdID;
                    BaseCopied copied = null;
                    // No time-window filtering is applied here, so every colour command on the
                    // clipboard is generated.
                    if (copiedData is ColorCmdCopiedData colorCmdCopiedData)
                    {
                        ColorCmdCopied colorCmdCopied = ColorCmdCopied.Generate(colorCmdCopiedData
                            , _cmdController.NewCmdID);
                        cmdID = colorCmdCopied.ColorCmdTuple.Item1;
                        copied = colorCmdCopied;
                    }
                    else if (copiedData is OrdinaryCmdCopiedData ordinaryCmdCopiedData)
                    {
                        OrdinaryCmdCopied ordinaryCmdCopied = OrdinaryCmdCopied
                            .Generate(ordinaryCmdCopiedData, _cmdController.NewCmdID);
                        cmdID = ordinaryCmdCopied.OrdinaryCmdTuple.Item1;
                        copied = ordinaryCmdCopied;
                    }
                    else if (copiedData is PackCopiedData)
                    {
                        success = false;
                    }

                    // A pack entry yields a tuple with a null copy, but in that case success is
                    // false and the tuples are never inserted.
                    return (packID, copied);
                }).ToArray();
            });

            (string, BaseCopied)[] firstTuples = tupleArrayFunc();

            // success is read only after the first call; later calls use the same clipboard list
            // and so find the same entry types.
            if (success)
            {
                (string, (string, BaseCopied)[])[] copiedTuples = new[]
                {
                    (ownerPackID, firstTuples)
                };
                foreach (BaseCmd cmd in _cmdController.GetSimilarCmdInOtherPack(sortedCmdIDs[0]))
                {
                    // Resetting cmdID before each call restarts the chain at that pack's similar
                    // command instead of continuing from the previous pack's last item.
                    ownerPackID = cmd.OwnerPackID;
                    cmdID = cmd.CmdID;
                    (string, (string, BaseCopied)[]) tuple = (ownerPackID, tupleArrayFunc());
                    // Append plus ToArray builds a new array each time; the first entry stays the
                    // originally selected pack, which the batch insert uses for the selection
                    // record.
                    copiedTuples = copiedTuples.Append(tuple).ToArray();
                }

                BatchInsertAfterCmdInPack(copiedTuples, _isDeltaMove, isRecord: true);
            }
        }

        /// <summary>
        /// Removes ordinary and colour commands from one pack, with isDeltaMove passed to the
        /// controller task and stored in the undo record.
        /// </summary>
        public void RemoveCmdsInPack(string ownerPackID, string[] ordinaryCmdIDs, string[] colorCmdIDs,
            bool isDeltaMove, bool isRecord)
        {
            ReduceCmdsInPackRecord deselectRecord = null;
            // Deselection happens before removal starts, so the selection never refers to commands
            // that no longer exist.
            if (isRecord)
            {
                string[] originCmdIDs =
                    _cmdController.GetSelectedCmdIDsInPacks(_pickController.SelectedCmdIDList, new[] { ownerPackID });
                // Only selected commands that are about to be removed are deselected; other
                // selections in the pack stay.
                string[] temp = originCmdIDs.Where(cmdID =>
                        ordinaryCmdIDs.Contains(cmdID) || colorCmdIDs.Contains(cmdID))
                    .ToArray();
                deselectRecord = _pickController.GetReduceCmdsInPackRecord(ownerPackID, temp);
                deselectRecord.Redo();
            }

            StartLoading(MessageType.IsLoading);

            // The task's result holds copies of the removed commands, which the undo record needs
            // to put them back.
            _cmdController.RemoveCmdsInPackTask(ordinaryCmdIDs, colorCmdIDs, isDeltaMove)
                .ContinueWith(t =>
                {
                    EndLoading();

                    var totalTime = _cmdController.GetTotalTime();
                    if (totalTime != _totalTime)
                    {
                        SetTotalTime(totalTime);
                    }

                    int ownerDroneID = _cmdController.GetOwnerDroneIDOfPack(ownerPackID);

                    ResetDroneEntityValues(ownerDroneID, _curTime);
                    ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);

                    // Colour IDs are listed before ordinary IDs when the tree rows are removed.
                    _uiController.RemoveItems(ownerPackID, colorCmdIDs.Concat(ordinaryCmdIDs).ToArray());
                    _uiController.SetPackData(ownerDroneID, ownerPackID, _cmdController.GetPack(ownerPackID).PackData);

                    _uiController.DroneTreeFormResetWarn(ownerDroneID);

                    SetIsDirty(true);

                    var delKeyFrameSuccessfulMsg = MessageType.DelCmdSuccessful;
                    string toolTip = LocalizationExtension.GetString(_localizationComponent, delKeyFrameSuccessfulMsg, null);
                    _uiController.ShowTipMsg(toolTip);

                    if (isRecord)
                    {
                        (string, BaseCopied)[] copiedTuples = t.Result;
                        // Array.Reverse reorders t.Result in place, so the record receives the
                        // removed copies in the opposite order to the one the task returned.
                        Array.Reverse(copiedTuples);
                        // The deselection record is stored with the removal so undo and redo
                        // restore the selection together with the commands.
                        RemoveCmdsInPackRecord impl = new RemoveCmdsInPackRecord(this,
                            ownerPackID, ordinaryCmdIDs, colorCmdIDs, isDeltaMove, copiedTuples, deselectRecord);
                        _desRecordContainer.Record(impl);
                    }
                });
        }
    }
}
