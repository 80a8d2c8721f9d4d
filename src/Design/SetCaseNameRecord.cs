/*
 * Undo record for a case-name change: it keeps the names from before and after the edit and hands
 * one of them back to ProcedureDesign.SetCaseName when the edit is undone or redone.
 */
using System;
using GameFramework;
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    public sealed class SetCaseNameRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _preCaseName;
        private readonly string _postCaseName;

        public SetCaseNameRecord(ProcedureDesign procedureDesign, string preCaseName, string postCaseName)
        {
            _procedureDesign = procedureDesign;
            _preCaseName = preCaseName;
            _postCaseName = postCaseName;
        }

        /// <summary>
        /// Both directions pass false as the second argument and replay the same stored strings, so
        /// undo and redo can alternate any number of times with the same result.
        /// </summary>
        public void Undo()
        {
            _procedureDesign.SetCaseName(_preCaseName, false);
        }

        public void Redo()
        {
            _procedureDesign.SetCaseName(_postCaseName, false);
        }

        /// <summary>
        /// Nothing to release, since the record holds only the owner reference and two strings.
        /// </summary>
        public void OnRemove()
        {
        }

        /// <summary>
        /// Only the exception message is logged; the stack trace is not.
        /// </summary>
        public void OnException(Exception ex)
        {
            Log.Error("Execute 'set case name record' failure, message: '{0}'.", ex.Message);
        }
    }
}
