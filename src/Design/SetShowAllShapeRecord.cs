/*
 * Undo record for the switch that shows or hides all shapes: it keeps the flag from before and
 * after the edit and passes one of them back to ProcedureDesign.SetShowAllShape.
 */
using System;
using GameFramework;
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    public sealed class SetShowAllShapeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly bool _preShowShape;
        private readonly bool _postShowShape;

        public SetShowAllShapeRecord(ProcedureDesign procedureDesign, bool preShowShape, bool postShowShape)
        {
            _procedureDesign = procedureDesign;
            _preShowShape = preShowShape;
            _postShowShape = postShowShape;
        }

        /// <summary>
        /// Restores the earlier flag and passes false as the second argument, the same value Redo
        /// uses, so both directions call SetShowAllShape the same way.
        /// </summary>
        public void Undo()
        {
            _procedureDesign.SetShowAllShape(_preShowShape, false);
        }

        public void Redo()
        {
            _procedureDesign.SetShowAllShape(_postShowShape, false);
        }

        /// <summary>
        /// Nothing to release, since the record holds only the owner reference and two flags.
        /// </summary>
        public void OnRemove()
        {
        }

        /// <summary>
        /// Logs the message only; the exception is not rethrown from here.
        /// </summary>
        public void OnException(Exception ex)
        {
            Log.Error("Execute 'set show all shape record' failure, message: '{0}'.", ex.Message);
        }
    }
}
