/*
 * Undo record for the clockwise flag on a command's around setting: it keeps the flag from before
 * and after the edit and passes one of them back to ProcedureDesign.SetAroundIsClockwise for that
 * command ID.
 */
using System;
using GameFramework;
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    public sealed class SetAroundIsClockwiseRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly bool _preIsClockwise;
        private readonly bool _postIsClockwise;

        public SetAroundIsClockwiseRecord(ProcedureDesign procedureDesign, string cmdID, bool preIsClockwise,
            bool postIsClockwise)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preIsClockwise = preIsClockwise;
            _postIsClockwise = postIsClockwise;
        }

        /// <summary>
        /// Undo and Redo differ only in which stored flag they send; both pass false as the last
        /// argument.
        /// </summary>
        public void Undo()
        {
            _procedureDesign.SetAroundIsClockwise(_cmdID, _preIsClockwise, false);
        }

        public void Redo()
        {
            _procedureDesign.SetAroundIsClockwise(_cmdID, _postIsClockwise, false);
        }

        /// <summary>
        /// Nothing to release, since the record holds only IDs and flags.
        /// </summary>
        public void OnRemove()
        {
        }

        /// <summary>
        /// Only the message is logged.
        /// </summary>
        public void OnException(Exception ex)
        {
            Log.Error("Execute 'set around is clockwise' failure, message: '{0}'.", ex.Message);
        }
    }
}
