/*
 * Undo record for grouping commands into a pack, together with the selection changes made
 * alongside it. It keeps the new pack ID and data, the owning drone, the ordered command IDs, and
 * two optional selection records whose steps are wrapped around the pack and unpack calls.
 */
using System;
using GameFramework;
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    public sealed class PackageCmdsRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _newPackID;
        private readonly PackData _newPackData;
        private readonly int _ownerDroneID;
        private readonly string[] _sortedCmdIDs;
        private readonly IRecord _deselectRecord;
        private readonly IRecord _selectRecord;

        public PackageCmdsRecord(ProcedureDesign procedureDesign, string newPackID,
            PackData newPackData, int ownerDroneID, string[] sortedCmdIDs,
            IRecord deselectRecord, IRecord selectRecord)
        {
            _procedureDesign = procedureDesign;
            _newPackID = newPackID;
            _newPackData = newPackData;
            _ownerDroneID = ownerDroneID;
            _sortedCmdIDs = sortedCmdIDs;
            _deselectRecord = deselectRecord;
            _selectRecord = selectRecord;
        }

        /// <summary>
        /// Reverses Redo step by step: the selection made after packing is undone first, then the
        /// pack is broken up, and the deselection made before packing is undone in the callback
        /// given to UnpackCmds. Either selection record may be null and is then skipped.
        /// </summary>
        public void Undo()
        {
            _selectRecord?.Undo();
            _procedureDesign.UnpackCmds(_newPackID, false, () =>
            {
                _deselectRecord?.Undo();
            });
        }

        /// <summary>
        /// Clones the stored PackData on every redo, so whatever PackageCmds does with the data it
        /// receives never changes the snapshot kept here, and each redo starts from the same state.
        /// </summary>
        public void Redo()
        {
            _deselectRecord?.Redo();
            _procedureDesign.PackageCmds(_newPackID, _newPackData.Clone(),
                _ownerDroneID, _sortedCmdIDs, false, () =>
                {
                    _selectRecord?.Redo();
                });
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            Log.Error("Execute 'package cmds record' failure, message: '{0}'.", ex.Message);
        }
    }
}
