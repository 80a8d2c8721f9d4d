/*
 * Undo record for an aroundH point change: it keeps the grid point and height from before and
 * after the edit and replays a matching pair through ProcedureDesign.SetAroundHPoint.
 */
using System;
using GameFramework;
using SyriLia.UndoRedoes;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    public sealed class SetAroundHPointRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly Vector2Int _prePoint;
        private readonly Vector2Int _postPoint;
        /// <summary>
        /// Heights are stored next to the points and always sent with them, so an undo restores the
        /// point and its height together, never one without the other.
        /// </summary>
        private readonly int _preHeight;
        private readonly int _postHeight;
        /// <summary>
        /// Fixed when the record is built and passed unchanged in both directions.
        /// </summary>
        private readonly bool _isDeltaMove;

        public SetAroundHPointRecord(ProcedureDesign procedureDesign, string cmdID, Vector2Int prePoint,
            Vector2Int postPoint, int preHeight, int postHeight, bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _prePoint = prePoint;
            _postPoint = postPoint;
            _preHeight = preHeight;
            _postHeight = postHeight;
            _isDeltaMove = isDeltaMove;
        }

        /// <summary>
        /// Sends the earlier point and height as a pair with the same delta flag Redo uses.
        /// </summary>
        public void Undo()
        {
            _procedureDesign.SetAroundHPoint(_cmdID, _prePoint, _preHeight, _isDeltaMove, false);
        }

        public void Redo()
        {
            _procedureDesign.SetAroundHPoint(_cmdID, _postPoint, _postHeight, _isDeltaMove, false);
        }

        public void OnRemove()
        {
        }

        /// <summary>
        /// Logs only the message; nothing is rethrown.
        /// </summary>
        public void OnException(Exception ex)
        {
            Log.Error("Execute 'set aroundH point' failure, message: '{0}'.", ex.Message);
        }
    }
}
