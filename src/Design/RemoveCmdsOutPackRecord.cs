/*
 * Records packs, ordinary commands and color commands removed outside any pack for a drone. Redo
 * repeats the removal from the stored ID arrays, while Undo reinserts from the stored copy pairs,
 * so the two must describe the same removed items. Redo reapplies the deselect record before
 * removing, and Undo passes the deselect revert as a callback to the reinsertion.
 */
using System;
using System.Linq;
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 移除命令外包裹后的记录。
    /// </summary>
    public sealed class RemoveCmdsOutPackRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _ownerDroneID;
        private readonly string[] _packIDs;
        private readonly string[] _ordinaryCmdIDs;
        private readonly string[] _colorCmdIDs;
        private readonly bool _isDeltaMove;
        /// <summary>
        /// Pairs of a string and a command copy, captured at removal. Undo reinserts clones of
        /// these and never the stored copies themselves.
        /// </summary>
        private readonly (string, BaseCopied)[] _tuples;
        private readonly IRecord _deselectRecord;

        public RemoveCmdsOutPackRecord(ProcedureDesign procedureDesign, int ownerDroneID, string[] packIDs, string[] ordinaryCmdIDs, string[] colorCmdIDs, bool isDeltaMove, (string, BaseCopied)[] tuples, IRecord deselectRecord)
        {
            _procedureDesign = procedureDesign;
            _ownerDroneID = ownerDroneID;
            _packIDs = packIDs;
            _ordinaryCmdIDs = ordinaryCmdIDs;
            _colorCmdIDs = colorCmdIDs;
            _isDeltaMove = isDeltaMove;
            _tuples = tuples;
            _deselectRecord = deselectRecord;
        }

        public void Undo()
        {
            (string, BaseCopied)[] cmdCopiedTuples = _tuples.Select(tuple => (tuple.Item1, tuple.Item2.Clone())).ToArray(); // 克隆元组中所有命令数据拷贝实例。
            _procedureDesign.InsertAfterCmdOutPack(_ownerDroneID, cmdCopiedTuples, _isDeltaMove, false, () => _deselectRecord?.Undo());
        }

        public void Redo()
        {
            // Deselection runs before the removal, which mirrors Undo, where the deselect record
            // is only passed along as a callback.
            _deselectRecord?.Redo();
            _procedureDesign.RemoveCmdsOutPack(_ownerDroneID, _packIDs, _ordinaryCmdIDs, _colorCmdIDs, _isDeltaMove, false);
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex) => Log.Error($"Execute 'remove cmds out pack' failure, message: '{ex.Message}'.");
    }
}
