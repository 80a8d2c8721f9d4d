/*
 * Records a Bezier curve command switching between two BezierCurveType values. Undo passes the
 * earlier type and Redo the later one to SetBezierCurveType for the same command ID, with the same
 * delta-move flag.
 */
using System;
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置贝塞尔曲线类型的记录。
    /// </summary>
    public sealed class SetBezierCurveTypeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        /// <summary>
        /// Only the type is stored. Control points and target are not captured here, so this record
        /// holds nothing else to pass back.
        /// </summary>
        private readonly BezierCurveType _preBezierCurveType;
        private readonly BezierCurveType _postBezierCurveType;
        private readonly bool _isDeltaMove;

        public SetBezierCurveTypeRecord(ProcedureDesign procedureDesign, string cmdID, BezierCurveType preBezierCurveType, BezierCurveType postBezierCurveType, bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preBezierCurveType = preBezierCurveType;
            _postBezierCurveType = postBezierCurveType;
            _isDeltaMove = isDeltaMove;
        }

        public void Undo() => _procedureDesign.SetBezierCurveType(_cmdID, _preBezierCurveType, _isDeltaMove, false);

        public void Redo() => _procedureDesign.SetBezierCurveType(_cmdID, _postBezierCurveType, _isDeltaMove, false);

        public void OnRemove()
        {
        }

        public void OnException(Exception ex) => Log.Error($"Execute 'set bezier curve type' failure, message: '{ex.Message}'.");
    }
}
