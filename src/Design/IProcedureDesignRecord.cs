/*
 * Undo and redo records, one class per editing action, each implementing IRecord through Undo,
 * Redo, OnRemove and OnException. Every record holds the ProcedureDesign it acts on and a snapshot
 * taken when the action happened: command IDs, the owning pack or drone, and copied command data,
 * which is cloned afresh on every replay so the snapshot itself is never handed over and stays
 * reusable. Undo calls the ProcedureDesign operation that reverses the action, Redo the one that
 * repeats it, each passing false for its final bool flag. Optional nested selection records are
 * undone before commands are removed and reapplied in the completion callback of an insert, pack
 * or unpack, once the commands exist again. Records with several shapes pick one constructor,
 * which stores a type code that Undo and Redo switch on.
 */
namespace SolraDor.Design
{
    using System;
    using System.Linq;
    using UnityEngine;
    using SyriLia.UndoRedoes;
    using UnityGameFramework.Runtime;

    /// <summary>
    /// 批量插入包内指令记录。
    /// </summary>
    public sealed class BatchInsertAfterOrdinaryCmdInPackRecord : IRecord
    {
        /// <summary>
        /// Type codes stored in _insertType; each constructor sets exactly one, and Undo and Redo
        /// switch on it, doing nothing for any other value.
        /// </summary>
        private const int INSERT_COLOR_CMD = 1;
        private const int INSERT_ORDINARY_CMD = 2;

        private readonly ProcedureDesign _procedureDesign;
        /// <summary>
        /// Entries for color inserts: Item1 is the pack ID, Item2 is passed to the insert as
        /// preOrdinaryCmdID, Item3 is the copied color command whose ColorCmdTuple.Item1 is its ID.
        /// Null when the ordinary-command constructor was used.
        /// </summary>
        private readonly (string packID, string preOrdinaryCmdID, ColorCmdCopied colorCmdCopied)[] _colorCmdTuples;
        /// <summary>
        /// Same layout as _colorCmdTuples but with copied ordinary commands, whose
        /// OrdinaryCmdTuple.Item1 is the ID; null when the color constructor was used.
        /// </summary>
        private readonly (string packID, string preOrdinaryCmdID, OrdinaryCmdCopied ordinaryCmdCopied)[] _ordinaryCmdTuples;
        /// <summary>
        /// Set only by the ordinary-command constructor; color inserts leave it false and pass a
        /// literal false instead.
        /// </summary>
        private readonly bool _isDeltaMove;
        /// <summary>
        /// May be null; every use goes through ?. so a record without a selection step still
        /// replays the insert.
        /// </summary>
        private readonly IRecord _selectRecord;
        private readonly int _insertType;

        /// <summary>
        /// 初始化批量插入包内指令记录的新实例。
        /// </summary>
        public BatchInsertAfterOrdinaryCmdInPackRecord(ProcedureDesign procedureDesign, (string, string, ColorCmdCopied)[] colorCmdTuples, IRecord selectRecord)
        {
            // The unnamed tuple parameter converts to the named field type because tuple names do
            // not affect assignment; _ordinaryCmdTuples stays null and is never read for this type
            // code.
            _procedureDesign = procedureDesign;
            _colorCmdTuples = colorCmdTuples;
            _selectRecord = selectRecord;
            _insertType = INSERT_COLOR_CMD;
        }

        /// <summary>
        /// 初始化批量插入包内指令记录的新实例。
        /// </summary>
        public BatchInsertAfterOrdinaryCmdInPackRecord(ProcedureDesign procedureDesign, (string, string, OrdinaryCmdCopied)[] ordinaryCmdTuples, bool isDeltaMove, IRecord selectRecord)
        {
            // _colorCmdTuples stays null here and is never read for INSERT_ORDINARY_CMD.
            _procedureDesign = procedureDesign;
            _ordinaryCmdTuples = ordinaryCmdTuples;
            _isDeltaMove = isDeltaMove;
            _selectRecord = selectRecord;
            _insertType = INSERT_ORDINARY_CMD;
        }

        /// <summary>
        /// 撤销。
        /// </summary>
        public void Undo()
        {
            // Selection is undone first, while the inserted commands still exist to be deselected.
            _selectRecord?.Undo();
            
            switch (_insertType)
            {
                case INSERT_COLOR_CMD:
                    // Each entry becomes (pack ID, no ordinary IDs, the inserted color command's
                    // ID). Example: ("P1", "O3", copy whose ColorCmdTuple.Item1 is "C9") gives
                    // ("P1", [], ["C9"]); Item2 is dropped because removal needs only the inserted
                    // IDs.
                    var removeColorTuples = _colorCmdTuples.Select(item => (item.Item1, new string[] { }, new string[] { item.Item3.ColorCmdTuple.Item1 })).ToArray();
                    // isDeltaMove is false here, matching the color branch of Redo, which never
                    // passes it.
                    _procedureDesign.BatchRemoveCmdsInPack(removeColorTuples, false, false);
                    break;
                case INSERT_ORDINARY_CMD:
                    // Mirror of the color case: the inserted ordinary command's ID goes in the
                    // second slot and the third is empty.
                    var removeOrdinaryTuples = _ordinaryCmdTuples.Select(item => (item.Item1, new string[] { item.Item3.OrdinaryCmdTuple.Item1 }, new string[] { })).ToArray();
                    // Uses the same _isDeltaMove as Redo so the removal reverses the insert under
                    // the same setting.
                    _procedureDesign.BatchRemoveCmdsInPack(removeOrdinaryTuples, _isDeltaMove, false);
                    break;
            }
        }

        /// <summary>
        /// 重做。
        /// </summary>
        public void Redo()
        {
            switch (_insertType)
            {
                case INSERT_COLOR_CMD:
                    // Each copy is cloned, so the stored tuples are never given to the design and
                    // Redo can run again after a later Undo.
                    var insertColorTuples = _colorCmdTuples.Select((tuple) =>
                    {
                        return (tuple.Item1, tuple.Item2, (ColorCmdCopied)tuple.Item3.Clone());
                    }).ToArray();
                    // Selection is redone inside the completion callback, after the commands have
                    // been inserted, rather than before the call when they would not exist yet.
                    _procedureDesign.BatchInsertAfterOrdinaryCmdInPack(insertColorTuples, false, () =>
                    {
                        _selectRecord?.Redo();
                    });
                    break;
                case INSERT_ORDINARY_CMD:
                    var insertOrdinaryTuples = _ordinaryCmdTuples.Select((tuple) =>
                    {
                        return (tuple.Item1, tuple.Item2, (OrdinaryCmdCopied)tuple.Item3.Clone());
                    }).ToArray();
                    // The ordinary-command overload also takes _isDeltaMove ahead of the trailing
                    // false.
                    _procedureDesign.BatchInsertAfterOrdinaryCmdInPack(insertOrdinaryTuples, _isDeltaMove, false, () =>
                    {
                        _selectRecord?.Redo();
                    });
                    break;
            }
        }

        /// <summary>
        /// Nothing to release; the record only holds references.
        /// </summary>
        public void OnRemove()
        {
        }

        /// <summary>
        /// Only the exception message is logged, not its stack trace.
        /// </summary>
        public void OnException(Exception ex)
        {
            Log.Error($"Execute 'batch insert after ordinary cmd in pack' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// 解包记录。
    /// </summary>
    public sealed class UnpackCmdsRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _packID;
        /// <summary>
        /// Snapshot of the pack, cloned on every Undo to rebuild it.
        /// </summary>
        private readonly PackData _packData;
        private readonly int _ownerDroneID;
        /// <summary>
        /// Ordinary command IDs regrouped into the pack by Undo.
        /// </summary>
        private readonly string[] _ordinaryCmdIDs;
        /// <summary>
        /// Both nested records may be null. _deselectRecord is redone before unpacking and undone
        /// after repacking; _selectRecord is redone after unpacking and undone before repacking.
        /// </summary>
        private readonly IRecord _deselectRecord;
        private readonly IRecord _selectRecord;

        /// <summary>
        /// 初始化解包记录的新实例。
        /// </summary>
        public UnpackCmdsRecord(ProcedureDesign procedureDesign, string packID, PackData packData, int ownerDroneID, string[] ordinaryCmdIDs, IRecord deselectRecord, IRecord selectRecord)
        {
            _procedureDesign = procedureDesign;
            _packID = packID;
            _packData = packData;
            _ownerDroneID = ownerDroneID;
            _ordinaryCmdIDs = ordinaryCmdIDs;
            _deselectRecord = deselectRecord;
            _selectRecord = selectRecord;
        }

        /// <summary>
        /// 撤销。
        /// </summary>
        public void Undo()
        {
            // Undo runs Redo's steps in reverse: drop the selection made after unpacking, regroup,
            // then restore the earlier selection in the callback once the pack exists again.
            _selectRecord?.Undo();
            // The same _packID is reused, so a following Redo calling UnpackCmds(_packID)
            // addresses the rebuilt pack.
            _procedureDesign.PackageCmds(_packID, _packData.Clone(), _ownerDroneID, _ordinaryCmdIDs, false, () =>
            {
                _deselectRecord?.Undo();
            });
        }

        /// <summary>
        /// 重做。
        /// </summary>
        public void Redo()
        {
            // The deselect step is redone before unpacking; the select step waits for the
            // callback, when the unpacked commands are in place.
            _deselectRecord?.Redo();
            _procedureDesign.UnpackCmds(_packID, false, () =>
            {
                _selectRecord?.Redo();
            });
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            Log.Error($"Execute 'package cmds record' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// 移除包内指令记录。
    /// </summary>
    public sealed class RemoveCmdsInPackRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _ownerPackID;
        /// <summary>
        /// IDs removed on Redo, split by kind into ordinary and color commands.
        /// </summary>
        private readonly string[] _ordinaryCmdIDs;
        private readonly string[] _colorCmdIDs;
        private readonly bool _isDeltaMove;
        /// <summary>
        /// Removed commands as (string, copy) pairs, reinserted on Undo; Redo does not read them
        /// and works from the ID arrays instead.
        /// </summary>
        private readonly (string, BaseCopied)[] _tuples;
        private readonly IRecord _deselectRecord;

        /// <summary>
        /// 初始化移除包内指令记录的新实例。
        /// </summary>
        public RemoveCmdsInPackRecord(ProcedureDesign procedureDesign, string ownerPackID, string[] ordinaryCmdIDs, string[] colorCmdIDs, bool isDeltaMove, (string, BaseCopied)[] tuples, IRecord deselectRecord)
        {
            _procedureDesign = procedureDesign;
            _ownerPackID = ownerPackID;
            _ordinaryCmdIDs = ordinaryCmdIDs;
            _colorCmdIDs = colorCmdIDs;
            _isDeltaMove = isDeltaMove;
            _tuples = tuples;
            _deselectRecord = deselectRecord;
        }

        /// <summary>
        /// 撤销。
        /// </summary>
        public void Undo()
        {
            // Each copy is cloned while Item1 and the stored array order are kept as they are.
            var orderedTuples = _tuples.Select(tuple => (tuple.Item1, tuple.Item2.Clone())).ToArray();
            // Deselection is undone in the callback, once the reinserted commands can be selected
            // again.
            _procedureDesign.InsertAfterCmdInPack(_ownerPackID, orderedTuples, _isDeltaMove, false, () =>
            {
                _deselectRecord?.Undo();
            });
        }

        /// <summary>
        /// 重做。
        /// </summary>
        public void Redo()
        {
            // Deselection is redone before the removal, the reverse of Undo, which restores it
            // only after reinserting.
            _deselectRecord?.Redo();
            _procedureDesign.RemoveCmdsInPack(_ownerPackID, _ordinaryCmdIDs, _colorCmdIDs, _isDeltaMove, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            Log.Error($"Execute 'remove cmds in pack' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// 批量移除包内指令记录。
    /// </summary>
    public sealed class BatchRemoveCmdsInPackRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly bool _isDeltaMove;
        /// <summary>
        /// One entry per pack: (pack ID, ordinary IDs, color IDs), the shape BatchRemoveCmdsInPack
        /// takes; used only by Redo.
        /// </summary>
        private readonly (string, string[], string[])[] _removeTuples;
        /// <summary>
        /// One entry per pack: (pack ID, removed (string, copy) pairs); used only by Undo.
        /// </summary>
        private readonly (string, (string, BaseCopied)[])[] _copiedTuples;
        private readonly IRecord _deselectRecord;

        /// <summary>
        /// 初始化批量移除包内指令记录的新实例。
        /// </summary>
        public BatchRemoveCmdsInPackRecord(ProcedureDesign procedureDesign, bool isDeltaMove, (string, string[], string[])[] removeTuples, (string, (string, BaseCopied)[])[] copiedTuples, IRecord deselectRecord)
        {
            _procedureDesign = procedureDesign;
            _isDeltaMove = isDeltaMove;
            _removeTuples = removeTuples;
            _copiedTuples = copiedTuples;
            _deselectRecord = deselectRecord;
        }

        /// <summary>
        /// 撤销。
        /// </summary>
        public void Undo()
        {
            // Clones every copy inside every pack entry, keeping both the outer and inner order;
            // an empty outer array yields an empty batch insert.
            var orderedCopiedTuples = _copiedTuples.Select(tuple => (tuple.Item1, tuple.Item2.Select((item) =>
            {
                return (item.Item1, item.Item2.Clone());
            }).ToArray())).ToArray();
            // Deselection is undone in the callback, after all packs have had their commands
            // reinserted.
            _procedureDesign.BatchInsertAfterCmdInPack(orderedCopiedTuples, _isDeltaMove, false, () =>
            {
                _deselectRecord?.Undo();
            });
        }

        /// <summary>
        /// 重做。
        /// </summary>
        public void Redo()
        {
            // Deselection is redone before the batch removal, the reverse order of Undo.
            _deselectRecord?.Redo();
            _procedureDesign.BatchRemoveCmdsInPack(_removeTuples, _isDeltaMove, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            Log.Error($"Execute 'remove cmds in pack' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// 粘贴值目标记录。
    /// </summary>
    public sealed class PasteValueRecord : IRecord
    {
        /// <summary>
        /// Type codes for _pasteType, one per constructor. Values are not in declaration order
        /// (PASTE_COLOR_VALUE is 8, circle is 11); only equality is used.
        /// </summary>
        private const int PASTE_PACK_VALUE = 1;
        private const int PASTE_CAL_CMD_VALUE = 2;
        private const int PASTE_TAKEOFF_CMD_VALUE = 3;
        private const int PASTE_LAND_CMD_VALUE = 4;
        private const int PASTE_MOVE3D_CMD_VALUE = 5;
        private const int PASTE_AROUND_CMD_VALUE = 6;
        private const int PASTE_AROUNDH_CMD_VALUE = 7;
        private const int PASTE_COLOR_VALUE = 8;
        private const int PASTE_AROUNDD_CMD_VALUE = 9;
        private const int PASTE_BEZIERCURVE_CMD_VALUE = 10;
        private const int PASTE_CIRCLE_CMD_VALUE = 11;

        /// <summary>
        /// Each paste type uses one ID field and its pre/post pair; every other ID and data field
        /// stays null.
        /// </summary>
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _packID;
        /// <summary>
        /// The pre field holds the value applied by Undo, the post field the value applied by Redo;
        /// the same pairing holds for every type below.
        /// </summary>
        private readonly PackData _prePackData;
        private readonly PackData _postPackData;
        private readonly string _calCmdID;
        private readonly CalCmdData _preCalCmdData;
        private readonly CalCmdData _postCalCmdData;
        private readonly string _takeOffCmdID;
        private readonly TakeOffCmdData _preTakeOffCmdData;
        private readonly TakeOffCmdData _postTakeOffCmdData;
        private readonly string _landCmdID;
        private readonly LandCmdData _preLandCmdData;
        private readonly LandCmdData _postLandCmdData;
        private readonly string _move3DCmdID;
        private readonly Move3DCmdData _preMove3DCmdData;
        private readonly Move3DCmdData _postMove3DCmdData;
        private readonly string _aroundCmdID;
        private readonly AroundCmdData _preAroundCmdData;
        private readonly AroundCmdData _postAroundCmdData;
        private readonly string _aroundHCmdID;
        private readonly AroundHCmdData _preAroundHCmdData;
        private readonly AroundHCmdData _postAroundHCmdData;
        private readonly string _aroundDCmdID;
        private readonly AroundDCmdData _preAroundDCmdData;
        private readonly AroundDCmdData _postAroundDCmdData;
        private readonly string _bezierCurveCmdID;
        private readonly BezierCurveCmdData _preBezierCurveCmdData;
        private readonly BezierCurveCmdData _postBezierCurveCmdData;
        private readonly string _circleCmdID;
        private readonly CircleCmdData _preCircleCmdData;
        private readonly CircleCmdData _postCircleCmdData;
        /// <summary>
        /// Set only by the take-off, move3D, around, aroundH, aroundD, bezier and circle
        /// constructors; pack, cal, land and color pastes leave it false and never pass it on.
        /// </summary>
        private readonly bool _isDeltaMove;
        private readonly string _intDevCmdID;
        /// <summary>
        /// Color values are held as BaseCmdData and cloned without a cast.
        /// </summary>
        private readonly BaseCmdData _preColorCmdData;
        private readonly BaseCmdData _postColorCmdData;
        private readonly int _pasteType;

        /// <summary>
        /// 初始化粘贴值目标记录的新实例。
        /// </summary>
        public PasteValueRecord(ProcedureDesign procedureDesign, string packID, PackData prePackData, PackData postPackData)
        {
            _procedureDesign = procedureDesign;
            _packID = packID;
            _prePackData = prePackData;
            _postPackData = postPackData;
            _pasteType = PASTE_PACK_VALUE;
        }

        /// <summary>
        /// 初始化粘贴值目标记录的新实例。
        /// </summary>
        public PasteValueRecord(ProcedureDesign procedureDesign, string calCmdID, CalCmdData preCalCmdData, CalCmdData postCalCmdData)
        {
            _procedureDesign = procedureDesign;
            _calCmdID = calCmdID;
            _preCalCmdData = preCalCmdData;
            _postCalCmdData = postCalCmdData;
            _pasteType = PASTE_CAL_CMD_VALUE;
        }

        /// <summary>
        /// 初始化粘贴值目标记录的新实例。
        /// </summary>
        public PasteValueRecord(ProcedureDesign procedureDesign, string takeOffCmdID, TakeOffCmdData preTakeOffCmdData, TakeOffCmdData postTakeOffCmdData, bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _takeOffCmdID = takeOffCmdID;
            _preTakeOffCmdData = preTakeOffCmdData;
            _postTakeOffCmdData = postTakeOffCmdData;
            _isDeltaMove = isDeltaMove;
            _pasteType = PASTE_TAKEOFF_CMD_VALUE;
        }

        /// <summary>
        /// 初始化粘贴值目标记录的新实例。
        /// </summary>
        public PasteValueRecord(ProcedureDesign procedureDesign, string landCmdID, LandCmdData preLandCmdData, LandCmdData postLandCmdData)
        {
            _procedureDesign = procedureDesign;
            _landCmdID = landCmdID;
            _preLandCmdData = preLandCmdData;
            _postLandCmdData = postLandCmdData;
            _pasteType = PASTE_LAND_CMD_VALUE;
        }

        /// <summary>
        /// 初始化粘贴值目标记录的新实例。
        /// </summary>
        public PasteValueRecord(ProcedureDesign procedureDesign, string move3DCmdID, Move3DCmdData preMove3DCmdData, Move3DCmdData postMove3DCmdData, bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _move3DCmdID = move3DCmdID;
            _preMove3DCmdData = preMove3DCmdData;
            _postMove3DCmdData = postMove3DCmdData;
            _isDeltaMove = isDeltaMove;
            _pasteType = PASTE_MOVE3D_CMD_VALUE;
        }

        /// <summary>
        /// 初始化粘贴值目标记录的新实例。
        /// </summary>
        public PasteValueRecord(ProcedureDesign procedureDesign, string aroundCmdID, AroundCmdData preAroundCmdData, AroundCmdData postAroundCmdData, bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _aroundCmdID = aroundCmdID;
            _preAroundCmdData = preAroundCmdData;
            _postAroundCmdData = postAroundCmdData;
            _isDeltaMove = isDeltaMove;
            _pasteType = PASTE_AROUND_CMD_VALUE;
        }

        /// <summary>
        /// 初始化粘贴值目标记录的新实例。
        /// </summary>
        public PasteValueRecord(ProcedureDesign procedureDesign, string aroundHCmdID, AroundHCmdData preAroundHCmdData, AroundHCmdData postAroundHCmdData, bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _aroundHCmdID = aroundHCmdID;
            _preAroundHCmdData = preAroundHCmdData;
            _postAroundHCmdData = postAroundHCmdData;
            _isDeltaMove = isDeltaMove;
            _pasteType = PASTE_AROUNDH_CMD_VALUE;
        }

        /// <summary>
        /// 初始化粘贴值目标记录的新实例。
        /// </summary>
        public PasteValueRecord(ProcedureDesign procedureDesign, string aroundDCmdID, AroundDCmdData preAroundDCmdData, AroundDCmdData postAroundDCmdData, bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _aroundDCmdID = aroundDCmdID;
            _preAroundDCmdData = preAroundDCmdData;
            _postAroundDCmdData = postAroundDCmdData;
            _isDeltaMove = isDeltaMove;
            _pasteType = PASTE_AROUNDD_CMD_VALUE;
        }

        /// <summary>
        /// 初始化粘贴值目标记录的新实例。
        /// </summary>
        public PasteValueRecord(ProcedureDesign procedureDesign, string bezierCurveCmdID, BezierCurveCmdData preBezierCurveCmdData, BezierCurveCmdData postBezierCurveCmdData, bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _bezierCurveCmdID = bezierCurveCmdID;
            _preBezierCurveCmdData = preBezierCurveCmdData;
            _postBezierCurveCmdData = postBezierCurveCmdData;
            _isDeltaMove = isDeltaMove;
            _pasteType = PASTE_BEZIERCURVE_CMD_VALUE;
        }

        /// <summary>
        /// 初始化粘贴值目标记录的新实例。
        /// </summary>
        public PasteValueRecord(ProcedureDesign procedureDesign, string intDevCmdID, BaseCmdData preColorCmdData, BaseCmdData postColorCmdData)
        {
            _procedureDesign = procedureDesign;
            // C# picks the overload by the static types of the data arguments, so data typed only
            // as BaseCmdData lands in this constructor and the color case.
            _intDevCmdID = intDevCmdID;
            _preColorCmdData = preColorCmdData;
            _postColorCmdData = postColorCmdData;
            _pasteType = PASTE_COLOR_VALUE;
        }

        /// <summary>
        /// 初始化粘贴值目标记录的新实例。
        /// </summary>
        public PasteValueRecord(ProcedureDesign procedureDesign, string circleCmdID, CircleCmdData preCircleCmdData, CircleCmdData postCircleCmdData, bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _circleCmdID = circleCmdID;
            _preCircleCmdData = preCircleCmdData;
            _postCircleCmdData = postCircleCmdData;
            _isDeltaMove = isDeltaMove;
            _pasteType = PASTE_CIRCLE_CMD_VALUE;
        }

        /// <summary>
        /// 撤销。
        /// </summary>
        public void Undo()
        {
            // Undo pastes a clone of the pre snapshot back; an unrecognised _pasteType does
            // nothing.
            switch (_pasteType)
            {
                case PASTE_PACK_VALUE:
                    // PackData.Clone is used without a cast, unlike the command cases below.
                    var packData = _prePackData.Clone();
                    _procedureDesign.PasteValue(_packID, packData, false);
                    break;
                case PASTE_CAL_CMD_VALUE:
                    // The clone is cast back to the specific data type before being pasted.
                    var calCmdData = (CalCmdData)_preCalCmdData.Clone();
                    _procedureDesign.PasteValue(_calCmdID, calCmdData, false);
                    break;
                case PASTE_TAKEOFF_CMD_VALUE:
                    var takeoffCmdData = (TakeOffCmdData)_preTakeOffCmdData.Clone();
                    // Take-off and the path commands also pass _isDeltaMove, the value captured
                    // when the paste was recorded.
                    _procedureDesign.PasteValue(_takeOffCmdID, takeoffCmdData, _isDeltaMove, false);
                    break;
                case PASTE_LAND_CMD_VALUE:
                    var landCmdData = (LandCmdData)_preLandCmdData.Clone();
                    _procedureDesign.PasteValue(_landCmdID, landCmdData, false);
                    break;
                case PASTE_MOVE3D_CMD_VALUE:
                    var move3DCmdData = (Move3DCmdData)_preMove3DCmdData.Clone();
                    _procedureDesign.PasteValue(_move3DCmdID, move3DCmdData, _isDeltaMove, false);
                    break;
                case PASTE_AROUND_CMD_VALUE:
                    var aroundCmdData = (AroundCmdData)_preAroundCmdData.Clone();
                    _procedureDesign.PasteValue(_aroundCmdID, aroundCmdData, _isDeltaMove, false);
                    break;
                case PASTE_AROUNDH_CMD_VALUE:
                    var aroundHCmdData = (AroundHCmdData)_preAroundHCmdData.Clone();
                    _procedureDesign.PasteValue(_aroundHCmdID, aroundHCmdData, _isDeltaMove, false);
                    break;
                case PASTE_AROUNDD_CMD_VALUE:
                    var aroundDCmdData = (AroundDCmdData)_preAroundDCmdData.Clone();
                    _procedureDesign.PasteValue(_aroundDCmdID, aroundDCmdData, _isDeltaMove, false);
                    break;
                case PASTE_BEZIERCURVE_CMD_VALUE:
                    var bezierCurveCmdData = (BezierCurveCmdData)_preBezierCurveCmdData.Clone();
                    _procedureDesign.PasteValue(_bezierCurveCmdID, bezierCurveCmdData, _isDeltaMove, false);
                    break;
                case PASTE_CIRCLE_CMD_VALUE:
                    var circleCmdData = (CircleCmdData)_preCircleCmdData.Clone();
                    _procedureDesign.PasteValue(_circleCmdID, circleCmdData, _isDeltaMove, false);
                    break;
                case PASTE_COLOR_VALUE:
                    // The color value is pasted through _intDevCmdID with no _isDeltaMove, the
                    // same call shape as pack, cal and land.
                    var colorCmdData = _preColorCmdData.Clone();
                    _procedureDesign.PasteValue(_intDevCmdID, colorCmdData, false);
                    break;
            }
        }

        /// <summary>
        /// 重做。
        /// </summary>
        public void Redo()
        {
            // Same switch as Undo with post snapshots instead of pre; a case added to one must be
            // added to the other with the same ID field and _isDeltaMove use.
            switch (_pasteType)
            {
                case PASTE_PACK_VALUE:
                    var packData = _postPackData.Clone();
                    _procedureDesign.PasteValue(_packID, packData, false);
                    break;
                case PASTE_CAL_CMD_VALUE:
                    var calCmdData = (CalCmdData)_postCalCmdData.Clone();
                    _procedureDesign.PasteValue(_calCmdID, calCmdData, false);
                    break;
                case PASTE_TAKEOFF_CMD_VALUE:
                    var takeoffCmdData = (TakeOffCmdData)_postTakeOffCmdData.Clone();
                    _procedureDesign.PasteValue(_takeOffCmdID, takeoffCmdData, _isDeltaMove, false);
                    break;
                case PASTE_LAND_CMD_VALUE:
                    var landCmdData = (LandCmdData)_postLandCmdData.Clone();
                    _procedureDesign.PasteValue(_landCmdID, landCmdData, false);
                    break;
                case PASTE_MOVE3D_CMD_VALUE:
                    var move3DCmdData = (Move3DCmdData)_postMove3DCmdData.Clone();
                    _procedureDesign.PasteValue(_move3DCmdID, move3DCmdData, _isDeltaMove, false);
                    break;
                case PASTE_AROUND_CMD_VALUE:
                    var aroundCmdData = (AroundCmdData)_postAroundCmdData.Clone();
                    _procedureDesign.PasteValue(_aroundCmdID, aroundCmdData, _isDeltaMove, false);
                    break;
                case PASTE_AROUNDH_CMD_VALUE:
                    var aroundHCmdData = (AroundHCmdData)_postAroundHCmdData.Clone();
                    _procedureDesign.PasteValue(_aroundHCmdID, aroundHCmdData, _isDeltaMove, false);
                    break;
                case PASTE_AROUNDD_CMD_VALUE:
                    var aroundDCmdData = (AroundDCmdData)_postAroundDCmdData.Clone();
                    _procedureDesign.PasteValue(_aroundDCmdID, aroundDCmdData, _isDeltaMove, false);
                    break;
                case PASTE_BEZIERCURVE_CMD_VALUE:
                    var bezierCurveCmdData = (BezierCurveCmdData)_postBezierCurveCmdData.Clone();
                    _procedureDesign.PasteValue(_bezierCurveCmdID, bezierCurveCmdData, _isDeltaMove, false);
                    break;
                case PASTE_CIRCLE_CMD_VALUE:
                    var circleCmdData = (CircleCmdData)_postCircleCmdData.Clone();
                    _procedureDesign.PasteValue(_circleCmdID, circleCmdData, _isDeltaMove, false);
                    break;
                case PASTE_COLOR_VALUE:
                    var colorCmdData = _postColorCmdData.Clone();
                    _procedureDesign.PasteValue(_intDevCmdID, colorCmdData, false);
                    break;
            }
        }

        /// <summary>
        /// Nothing to release; the record only holds references.
        /// </summary>
        public void OnRemove()
        {
        }

        /// <summary>
        /// Only the exception message is logged.
        /// </summary>
        public void OnException(Exception ex)
        {
            Log.Error($"Execute 'paste value out pack' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// 插入指令记录。
    /// </summary>
    public sealed class InsertAfterPackRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _ownerDroneID;
        private readonly string _packID;
        /// <summary>
        /// Copy of the inserted command; its OrdinaryCmdTuple.Item1 is the ID that Undo removes.
        /// </summary>
        private readonly OrdinaryCmdCopied _ordinaryCmdCopied;
        private readonly bool _isDeltaMove;
        private readonly IRecord _selectRecord;

        /// <summary>
        /// 初始化插入指令记录的新实例。
        /// </summary>
        public InsertAfterPackRecord(ProcedureDesign procedureDesign, int ownerDroneID, string packID, OrdinaryCmdCopied ordinaryCmdCopied, bool isDeltaMove, IRecord selectRecord)
        {
            _procedureDesign = procedureDesign;
            _ownerDroneID = ownerDroneID;
            _packID = packID;
            _ordinaryCmdCopied = ordinaryCmdCopied;
            _isDeltaMove = isDeltaMove;
            _selectRecord = selectRecord;
        }

        /// <summary>
        /// 撤销。
        /// </summary>
        public void Undo()
        {
            // Selection is undone before the command is removed.
            _selectRecord?.Undo();
            var cmdID = _ordinaryCmdCopied.OrdinaryCmdTuple.Item1;
            // The ID goes in the second of the three ID arrays, the slot the color record leaves
            // empty, with the same _isDeltaMove as the insert.
            _procedureDesign.RemoveCmdsOutPack(_ownerDroneID, new string[] { }, new string[] { cmdID }, new string[] { }, _isDeltaMove, false);
        }

        /// <summary>
        /// 重做。
        /// </summary>
        public void Redo()
        {
            // A fresh clone is inserted each time so the stored copy can be replayed after later
            // Undos.
            var ordinaryCmdCopied = (OrdinaryCmdCopied)_ordinaryCmdCopied.Clone();
            // Inserts relative to _packID on drone _ownerDroneID; selection is reapplied in the
            // callback once the command exists.
            _procedureDesign.InsertAfterPack(_ownerDroneID, _packID, ordinaryCmdCopied, _isDeltaMove, false, () =>
            {
                _selectRecord?.Redo();
            });
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            Log.Error($"Execute 'insert after pack' failure, message: '{ex.Message}'.");
        }
    }

    /// <summary>
    /// 插入颜色指令记录。
    /// </summary>
    public sealed class InsertAfterColorCmdOutPackRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _ownerDroneID;
        /// <summary>
        /// Passed to InsertAfterColorCmdOutPack on Redo; Undo removes the copy's own ID instead,
        /// not this one.
        /// </summary>
        private readonly string _colorCmdID;
        /// <summary>
        /// Copy of the inserted color command; ColorCmdTuple.Item1 is its ID.
        /// </summary>
        private readonly ColorCmdCopied _colorCmdCopied;
        private readonly IRecord _selectRecord;

        /// <summary>
        /// 初始化插入颜色指令记录的新实例。
        /// </summary>
        public InsertAfterColorCmdOutPackRecord(ProcedureDesign procedureDesign, int ownerDroneID, string colorCmdID, ColorCmdCopied colorCmdCopied, IRecord selectRecord)
        {
            _procedureDesign = procedureDesign;
            _ownerDroneID = ownerDroneID;
            _colorCmdID = colorCmdID;
            _colorCmdCopied = colorCmdCopied;
            _selectRecord = selectRecord;
        }

        /// <summary>
        /// 撤销。
        /// </summary>
        public void Undo()
        {
            // Selection is undone while the inserted color command still exists.
            _selectRecord?.Undo();
            var cmdID = _colorCmdCopied.ColorCmdTuple.Item1;
            // The ID goes in the third array; isDeltaMove is false because the color insert in
            // Redo takes no such value.
            _procedureDesign.RemoveCmdsOutPack(_ownerDroneID, new string[] { }, new string[] { }, new string[] { cmdID }, false, false);
        }

        /// <summary>
        /// 重做。
        /// </summary>
        public void Redo()
        {
            // Clone the stored copy so it is never handed over and stays reusable.
            var colorCmdCopied = (ColorCmdCopied)_colorCmdCopied.Clone();
            _procedureDesign.InsertAfterColorCmdOutPack(_ownerDroneID, _colorCmdID, colorCmdCopied, false, () =>
            {
                // Selection is redone only after the color command is back in place.
                _selectRecord?.Redo();
            });
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            // Only the exception message is logged.
            Log.Error($"Execute 'insert after color cmd out pack' failure, message: '{ex.Message}'.");
        }
    }
}
