/*
 * Undo record for inserting several copied colour commands at once, each after a colour command in
 * its own pack. Each tuple holds an owner pack ID, a second ID passed through to the insert
 * unchanged, and the copied command. Undo turns the tuples into a batch removal and Redo into a
 * batch insert of fresh clones.
 */
using System;
using System.Linq;
using GameFramework;
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    public sealed class BatchInsertAfterColorCmdInPackRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly (string, string, ColorCmdCopied)[] _tuples;
        private readonly IRecord _selectRecord;

        public BatchInsertAfterColorCmdInPackRecord(ProcedureDesign procedureDesign, (string, string,
            ColorCmdCopied)[] tuples, IRecord selectRecord)
        {
            _procedureDesign = procedureDesign;
            _tuples = tuples;
            _selectRecord = selectRecord;
        }

        /// <summary>
        /// Builds one removal entry per tuple, holding the owner pack, an empty ordinary list and
        /// the single inserted colour ID. For example, tuples (P1, C1, A) and (P1, C2, B) become
        /// two entries for P1 that remove A's ID and B's ID. An empty tuple array yields an empty
        /// batch.
        /// </summary>
        public void Undo()
        {
            _selectRecord?.Undo();
            var removeTuples = _tuples.Select(item =>
            {
                string ownerPackID = item.Item1;
                string[] ordinaryCmdIDs = Array.Empty<string>();
                string[] colorCmdIDs = { item.Item3.ColorCmdTuple.Item1 };
                return (ownerPackID, ordinaryCmdIDs, colorCmdIDs);
            }).ToArray();

            _procedureDesign.BatchRemoveCmdsInPack(removeTuples, false, false);
        }

        /// <summary>
        /// Clones every stored copy and keeps the order and the two IDs of each tuple, so repeated
        /// redos start from unchanged snapshots; the selection is redone in the callback.
        /// </summary>
        public void Redo()
        {
            var insertedTuples = _tuples.Select(tuple =>
                (tuple.Item1, tuple.Item2, (ColorCmdCopied)tuple.Item3.Clone())).ToArray();
            _procedureDesign.BatchInsertAfterColorCmdInPack(insertedTuples, false, () =>
            {
                _selectRecord?.Redo();
            });
        }

        public void OnRemove()
        {
        }

        /// <summary>
        /// Only the message is logged, not which tuple failed.
        /// </summary>
        public void OnException(Exception ex)
        {
            Log.Error("Execute 'batch insert after color cmd in pack' failure, message: '{0}'.", ex.Message);
        }
    }
}
