/*
 * Undo record for inserting a copied colour command after another colour command inside a pack.
 * Undo removes the inserted command by its ID, and Redo inserts a fresh clone of the stored copy,
 * with an optional selection record wrapped around both.
 */
using System;
using GameFramework;
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    public sealed class InsertAfterColorCmdInPackRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _ownerPackID;
        private readonly string _colorCmdID;
        private readonly ColorCmdCopied _colorCmdCopied;
        private readonly IRecord _selectRecord;

        public InsertAfterColorCmdInPackRecord(ProcedureDesign procedureDesign, string ownerPackID,
            string colorCmdID, ColorCmdCopied colorCmdCopied, IRecord selectRecord)
        {
            _procedureDesign = procedureDesign;
            _ownerPackID = ownerPackID;
            _colorCmdID = colorCmdID;
            _colorCmdCopied = colorCmdCopied;
            _selectRecord = selectRecord;
        }

        /// <summary>
        /// Undoes the selection first, then removes the inserted colour command from the owner
        /// pack, passing an empty ordinary-command list. The command is found by Item1 of the
        /// stored copy, so the insert must keep that ID.
        /// </summary>
        public void Undo()
        {
            _selectRecord?.Undo();
            string insertedColorCmdID = _colorCmdCopied.ColorCmdTuple.Item1;
            _procedureDesign.RemoveCmdsInPack(_ownerPackID, Array.Empty<string>(), new[] { insertedColorCmdID }, false,
                false);
        }

        /// <summary>
        /// Clones the stored copy for each redo so that InsertAfterColorCmdInPack never receives
        /// the snapshot itself; the selection is redone in the callback, after the insert call.
        /// </summary>
        public void Redo()
        {
            ColorCmdCopied colorCmdCopied = (ColorCmdCopied)_colorCmdCopied.Clone();
            _procedureDesign.InsertAfterColorCmdInPack(_ownerPackID, _colorCmdID, colorCmdCopied, false, () =>
            {
                _selectRecord?.Redo();
            });
        }

        public void OnRemove()
        {
        }

        public void OnException(Exception ex)
        {
            Log.Error("Execute 'insert after color cmd in pack' failure, message: '{0}'.", ex.Message);
        }
    }
}
