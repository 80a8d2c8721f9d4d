/*
 * Records a Bezier curve command's target being moved, the target being an integer 3D point. Undo
 * passes the earlier target and Redo the later one to SetBezierCurveTarget for the same command
 * ID.
 */
using System;
using SyriLia.UndoRedoes;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置贝塞尔曲线目标点的记录。
    /// </summary>
    public sealed class SetBezierCurveTargetRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        /// <summary>
        /// Vector3Int is a value type, so the stored targets are the record's own values and the
        /// caller cannot change them later.
        /// </summary>
        private readonly Vector3Int _preTarget;
        private readonly Vector3Int _postTarget;
        /// <summary>
        /// Unlike the control point records, a target change carries a delta-move flag, which is
        /// passed unchanged in both directions.
        /// </summary>
        private readonly bool _isDeltaMove;

        public SetBezierCurveTargetRecord(ProcedureDesign procedureDesign, string cmdID, Vector3Int preTarget, Vector3Int postTarget, bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preTarget = preTarget;
            _postTarget = postTarget;
            _isDeltaMove = isDeltaMove;
        }

        public void Undo() => _procedureDesign.SetBezierCurveTarget(_cmdID, _preTarget, _isDeltaMove, false);

        public void Redo() => _procedureDesign.SetBezierCurveTarget(_cmdID, _postTarget, _isDeltaMove, false);

        public void OnRemove()
        {
        }

        public void OnException(Exception ex) => Log.Error($"Execute 'set bezier curve target' failure, message: '{ex.Message}'.");
    }
}
