/*
 * Records one command inserted after an ordinary command outside any pack for a drone, so that
 * undo can remove it and redo can put it back. The constructor that runs decides, through
 * _insertType, whether a color command copy or an ordinary command copy is stored, and the other
 * copy field stays null. Undo first reverts the selection record and then removes the inserted
 * command by the ID held in its copy. Redo reinserts a fresh clone and passes the selection redo
 * to ProcedureDesign as a callback.
 */
using System;
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 插入命令外包裹后的记录。
    /// </summary>
    public sealed class InsertAfterOrdinaryCmdOutPackRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _ownerDroneID;
        private readonly string _ordinaryCmdID;
        private readonly ColorCmdCopied _colorCmdCopied;
        private readonly OrdinaryCmdCopied _ordinaryCmdCopied;
        /// <summary>
        /// Only the ordinary-command constructor sets this. For a color command it stays false and
        /// is never passed on.
        /// </summary>
        private readonly bool _isDeltaMove;
        private readonly IRecord _selectRecord;
        /// <summary>
        /// Only the two constants below are ever assigned, so the default branches in Undo and Redo
        /// do nothing.
        /// </summary>
        private readonly int _insertType;
        private const int INSERT_COLOR_CMD = 1;
        private const int INSERT_ORDINARY_CMD = 2;

        public InsertAfterOrdinaryCmdOutPackRecord(ProcedureDesign procedureDesign, int ownerDroneID, string ordinaryCmdID, ColorCmdCopied colorCmdCopied, IRecord selectRecord)
        {
            _procedureDesign = procedureDesign;
            _ownerDroneID = ownerDroneID;
            _ordinaryCmdID = ordinaryCmdID;
            _colorCmdCopied = colorCmdCopied;
            _selectRecord = selectRecord;
            _insertType = INSERT_COLOR_CMD;
        }

        public InsertAfterOrdinaryCmdOutPackRecord(ProcedureDesign procedureDesign, int ownerDroneID, string ordinaryCmdID, OrdinaryCmdCopied ordinaryCmdCopied, bool isDeltaMove, IRecord selectRecord)
        {
            _procedureDesign = procedureDesign;
            _ownerDroneID = ownerDroneID;
            _ordinaryCmdID = ordinaryCmdID;
            _ordinaryCmdCopied = ordinaryCmdCopied;
            _isDeltaMove = isDeltaMove;
            _selectRecord = selectRecord;
            _insertType = INSERT_ORDINARY_CMD;
        }

        public void Undo()
        {
            // The selection is reverted before the removal. Redo does not call the selection
            // record itself and only hands it over as a callback.
            _selectRecord?.Undo();
            switch (_insertType)
            {
                case INSERT_COLOR_CMD:
                    // The ID to remove comes from the stored copy, not from _ordinaryCmdID, which
                    // names the command the new one was inserted after.
                    string colorCmdID = _colorCmdCopied.ColorCmdTuple.Item1;
                    // The delta-move argument is always false for a color command.
                    _procedureDesign.RemoveCmdsOutPack(_ownerDroneID, Array.Empty<string>(), Array.Empty<string>(), new[] { colorCmdID }, false, false);
                    break;
                case INSERT_ORDINARY_CMD:
                    string ordinaryCmdID = _ordinaryCmdCopied.OrdinaryCmdTuple.Item1;
                    _procedureDesign.RemoveCmdsOutPack(_ownerDroneID, Array.Empty<string>(), new[] { ordinaryCmdID }, Array.Empty<string>(), _isDeltaMove, false);
                    break;
                default:
                    break;
            }
        }

        public void Redo()
        {
            switch (_insertType)
            {
                case INSERT_COLOR_CMD:
                    // A clone is passed instead of the stored copy, so the record keeps its own
                    // instance for later redos.
                    ColorCmdCopied colorCmdCopied = (ColorCmdCopied)_colorCmdCopied.Clone();
                    _procedureDesign.InsertAfterOrdinaryCmdOutPack(_ownerDroneID, _ordinaryCmdID, colorCmdCopied, false, () => _selectRecord?.Redo());
                    break;
                case INSERT_ORDINARY_CMD:
                    OrdinaryCmdCopied ordinaryCmdCopied = (OrdinaryCmdCopied)_ordinaryCmdCopied.Clone();
                    _procedureDesign.InsertAfterOrdinaryCmdOutPack(_ownerDroneID, _ordinaryCmdID, ordinaryCmdCopied, _isDeltaMove, false, () => _selectRecord?.Redo());
                    break;
                default:
                    break;
            }
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex) => Log.Error($"Execute 'insert after ordinary cmd out pack' failure, message: '{ex.Message}'.");
    }
}
