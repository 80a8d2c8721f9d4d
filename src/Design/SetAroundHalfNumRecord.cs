/*
 * Undo record for a change to a command's around half number: it keeps the values from before and
 * after the edit and replays one of them through ProcedureDesign.SetAroundHalfNum.
 */
using System;
using GameFramework;
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    public sealed class SetAroundHalfNumRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly int _preHalfNum;
        private readonly int _postHalfNum;
        /// <summary>
        /// Fixed when the record is built and passed unchanged in both directions, so undo and redo
        /// interpret the value the same way.
        /// </summary>
        private readonly bool _isDeltaMove;

        public SetAroundHalfNumRecord(ProcedureDesign procedureDesign, string cmdID, int preHalfNum,
            int postHalfNum, bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preHalfNum = preHalfNum;
            _postHalfNum = postHalfNum;
            _isDeltaMove = isDeltaMove;
        }

        /// <summary>
        /// Restores the earlier number for the same command ID; if that ID no longer matches a
        /// command, the outcome depends on SetAroundHalfNum.
        /// </summary>
        public void Undo()
        {
            _procedureDesign.SetAroundHalfNum(_cmdID, _preHalfNum, _isDeltaMove, false);
        }

        public void Redo()
        {
            _procedureDesign.SetAroundHalfNum(_cmdID, _postHalfNum, _isDeltaMove, false);
        }

        public void OnRemove()
        {
        }

        /// <summary>
        /// Logs only the message; the exception is not rethrown.
        /// </summary>
        public void OnException(Exception ex)
        {
            Log.Error("Execute 'set around half num' failure, message: '{0}'.", ex.Message);
        }
    }
}
