/*
 * Records an orbit command's point being moved, kept as a 2D integer point plus a separate integer
 * height. Undo gives the earlier point and height back to SetAroundDPoint, and Redo the later
 * ones, both for the same command ID.
 */
using System;
using SyriLia.UndoRedoes;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置环绕D点的记录。
    /// </summary>
    public sealed class SetAroundDPointRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly Vector2Int _prePoint;
        private readonly Vector2Int _postPoint;
        /// <summary>
        /// The height goes along with the point in every call, so a change that only moves the
        /// point still passes back the height it had.
        /// </summary>
        private readonly int _preHeight;
        private readonly int _postHeight;
        /// <summary>
        /// The same delta-move flag is passed in both directions.
        /// </summary>
        private readonly bool _isDeltaMove;

        public SetAroundDPointRecord(ProcedureDesign procedureDesign, string cmdID, Vector2Int prePoint, Vector2Int postPoint, int preHeight, int postHeight, bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _prePoint = prePoint;
            _postPoint = postPoint;
            _preHeight = preHeight;
            _postHeight = postHeight;
            _isDeltaMove = isDeltaMove;
        }

        public void Undo() => _procedureDesign.SetAroundDPoint(_cmdID, _prePoint, _preHeight, _isDeltaMove, false);

        public void Redo() => _procedureDesign.SetAroundDPoint(_cmdID, _postPoint, _postHeight, _isDeltaMove, false);

        public void OnRemove()
        {
        }

        public void OnException(Exception ex) => Log.Error($"Execute 'set aroundD point' failure, message: '{ex.Message}'.");
    }
}
