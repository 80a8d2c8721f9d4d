using System;
using GameFramework;
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// Undo record for inserting a copied command after an ordinary command in a pack, where the
    /// inserted command is either a colour command or an ordinary one. The constructor used decides
    /// the kind, stored in _insertType, and both Undo and Redo branch on it. Only the copy field
    /// that matches that kind is set; the other stays null. Selection is undone before removal and
    /// redone in the insert callback.
    /// </summary>
    public sealed class InsertAfterOrdinaryCmdInPackRecord : IRecord
    {
        /// <summary>
        /// Tags for the two constructors; _insertType only ever holds one of these two values, so
        /// each switch below always takes one branch.
        /// </summary>
        private const int INSERT_COLOR_CMD = 1;
        private const int INSERT_ORDINARY_CMD = 2;

        private readonly ProcedureDesign _procedureDesign;
        private readonly string _ownerPackID;
        private readonly string _ordinaryCmdID;
        private readonly ColorCmdCopied _colorCmdCopied;
        private readonly OrdinaryCmdCopied _ordinaryCmdCopied;
        /// <summary>
        /// Only the ordinary-command constructor sets this; in the colour case it stays false.
        /// </summary>
        private readonly bool _isDeltaMove;
        private readonly IRecord _selectRecord;
        private readonly int _insertType;

        /// <summary>
        /// Colour-command form: leaves _ordinaryCmdCopied null and _isDeltaMove false.
        /// </summary>
        public InsertAfterOrdinaryCmdInPackRecord(ProcedureDesign procedureDesign, string ownerPackID,
            string ordinaryCmdID, ColorCmdCopied colorCmdCopied, IRecord selectRecord)
        {
            _procedureDesign = procedureDesign;
            _ownerPackID = ownerPackID;
            _ordinaryCmdID = ordinaryCmdID;
            _colorCmdCopied = colorCmdCopied;
            _selectRecord = selectRecord;
            _insertType = INSERT_COLOR_CMD;
        }

        /// <summary>
        /// Ordinary-command form: leaves _colorCmdCopied null and records whether the insert moved
        /// later commands by delta.
        /// </summary>
        public InsertAfterOrdinaryCmdInPackRecord(ProcedureDesign procedureDesign, string ownerPackID,
            string ordinaryCmdID, OrdinaryCmdCopied ordinaryCmdCopied, bool isDeltaMove, IRecord selectRecord)
        {
            _procedureDesign = procedureDesign;
            _ownerPackID = ownerPackID;
            _ordinaryCmdID = ordinaryCmdID;
            _ordinaryCmdCopied = ordinaryCmdCopied;
            _isDeltaMove = isDeltaMove;
            _selectRecord = selectRecord;
            _insertType = INSERT_ORDINARY_CMD;
        }

        /// <summary>
        /// Undoes the selection before removing the inserted command. The colour case passes its ID
        /// in the colour list with false for the delta flag, while the ordinary case passes its ID
        /// in the ordinary list with the stored _isDeltaMove, so removal shifts commands the same
        /// way the insert did.
        /// </summary>
        public void Undo()
        {
            _selectRecord?.Undo();
            switch (_insertType)
            {
                case INSERT_COLOR_CMD:
                {
                    string insertedColorCmdID = _colorCmdCopied.ColorCmdTuple.Item1;
                    _procedureDesign.RemoveCmdsInPack(_ownerPackID, Array.Empty<string>(),
                        new[] { insertedColorCmdID }, false, false);
                    break;
                }
                case INSERT_ORDINARY_CMD:
                {
                    string insertedOrdinaryCmdID = _ordinaryCmdCopied.OrdinaryCmdTuple.Item1;
                    _procedureDesign.RemoveCmdsInPack(_ownerPackID, new[] { insertedOrdinaryCmdID },
                        Array.Empty<string>(), _isDeltaMove, false);
                    break;
                }
            }
        }

        /// <summary>
        /// Clones the stored copy each time so the snapshot stays unchanged across repeated redos;
        /// the colour case calls the overload without a delta flag, and the ordinary case passes
        /// _isDeltaMove.
        /// </summary>
        public void Redo()
        {
            switch (_insertType)
            {
                case INSERT_COLOR_CMD:
                {
                    ColorCmdCopied colorCmdCopied = (ColorCmdCopied)_colorCmdCopied.Clone();
                    _procedureDesign.InsertAfterOrdinaryCmdInPack(_ownerPackID, _ordinaryCmdID, colorCmdCopied,
                        false, () =>
                        {
                            _selectRecord?.Redo();
                        });
                    break;
                }
                case INSERT_ORDINARY_CMD:
                {
                    OrdinaryCmdCopied ordinaryCmdCopied = (OrdinaryCmdCopied)_ordinaryCmdCopied.Clone();
                    _procedureDesign.InsertAfterOrdinaryCmdInPack(_ownerPackID, _ordinaryCmdID,
                        ordinaryCmdCopied, _isDeltaMove, false, () =>
                        {
                            _selectRecord?.Redo();
                        });
                    break;
                }
            }
        }

        public void OnRemove()
        {
        }

        /// <summary>
        /// Logs only the message, whichever insert kind failed.
        /// </summary>
        public void OnException(Exception ex)
        {
            Log.Error("Execute 'insert after ordinary cmd in pack' failure, message: '{0}'.", ex.Message);
        }
    }
}
