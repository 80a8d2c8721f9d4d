/*
 * Records a Bezier curve command's second control point being moved. Undo passes the earlier point
 * and Redo the later one to SetBezierCurvePoint2 for the same command ID.
 */
using System;
using SyriLia.UndoRedoes;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置贝塞尔曲线点2的记录。
    /// </summary>
    public sealed class SetBezierCurvePoint2Record : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        /// <summary>
        /// No delta-move flag is stored; the setter gets only the command ID, the point and a fixed
        /// false. SetBezierCurvePointRecord handles both control points together.
        /// </summary>
        private readonly Vector3Int _prePoint2;
        private readonly Vector3Int _postPoint2;

        public SetBezierCurvePoint2Record(ProcedureDesign procedureDesign, string cmdID, Vector3Int prePoint2, Vector3Int postPoint2)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _prePoint2 = prePoint2;
            _postPoint2 = postPoint2;
        }

        public void Undo() => _procedureDesign.SetBezierCurvePoint2(_cmdID, _prePoint2, false);

        public void Redo() => _procedureDesign.SetBezierCurvePoint2(_cmdID, _postPoint2, false);

        public void OnRemove()
        {
        }

        public void OnException(Exception ex) => Log.Error($"Execute 'set bezier curve point2' failure, message: '{ex.Message}'.");
    }
}
