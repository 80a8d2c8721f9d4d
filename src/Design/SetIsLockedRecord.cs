/*
 * Undo record for locking or unlocking a command: it keeps the lock flag from before and after the
 * edit and passes one of them back to ProcedureDesign.SetIsLocked for the stored command ID.
 */
using System;
using GameFramework;
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    public sealed class SetIsLockedRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly bool _preIsLocked;
        private readonly bool _postIsLocked;

        public SetIsLockedRecord(ProcedureDesign procedureDesign, string cmdID, bool preIsLocked,
            bool postIsLocked)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preIsLocked = preIsLocked;
            _postIsLocked = postIsLocked;
        }

        /// <summary>
        /// Undo and Redo differ only in which stored flag they send; both pass false as the last
        /// argument.
        /// </summary>
        public void Undo()
        {
            _procedureDesign.SetIsLocked(_cmdID, _preIsLocked, false);
        }

        public void Redo()
        {
            _procedureDesign.SetIsLocked(_cmdID, _postIsLocked, false);
        }

        /// <summary>
        /// Nothing to release, since the record holds only an ID and two flags.
        /// </summary>
        public void OnRemove()
        {
        }

        /// <summary>
        /// Only the exception message is logged.
        /// </summary>
        public void OnException(Exception ex)
        {
            Log.Error("Execute 'set is locked' failure, message: '{0}'.", ex.Message);
        }
    }
}
