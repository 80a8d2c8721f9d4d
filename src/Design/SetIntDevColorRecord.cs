/*
 * Undo record for a command colour change: it keeps the Color32 from before and after the edit and
 * sends one of them back to ProcedureDesign.SetIntDevColor for the stored command ID.
 */
using System;
using GameFramework;
using SyriLia.UndoRedoes;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    public sealed class SetIntDevColorRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        /// <summary>
        /// Color32 is a struct, so these are stored copies that later colour edits cannot change.
        /// </summary>
        private readonly Color32 _preColor32;
        private readonly Color32 _postColor32;

        public SetIntDevColorRecord(ProcedureDesign procedureDesign, string cmdID, Color32 preColor32,
            Color32 postColor32)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preColor32 = preColor32;
            _postColor32 = postColor32;
        }

        /// <summary>
        /// Undo and Redo differ only in which stored colour they pass; both pass false as the last
        /// argument.
        /// </summary>
        public void Undo()
        {
            _procedureDesign.SetIntDevColor(_cmdID, _preColor32, false);
        }

        public void Redo()
        {
            _procedureDesign.SetIntDevColor(_cmdID, _postColor32, false);
        }

        public void OnRemove()
        {
        }

        /// <summary>
        /// Only the exception message is logged.
        /// </summary>
        public void OnException(Exception ex)
        {
            Log.Error("Execute 'set color' failure, message: '{0}'.", ex.Message);
        }
    }
}
