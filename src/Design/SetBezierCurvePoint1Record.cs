/*
 * Records a Bezier curve command's first control point being moved. Undo passes the earlier point
 * and Redo the later one to SetBezierCurvePoint1 for the same command ID.
 */
using System;
using SyriLia.UndoRedoes;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置贝塞尔曲线点1的记录。
    /// </summary>
    public sealed class SetBezierCurvePoint1Record : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        /// <summary>
        /// No delta-move flag is stored; the setter gets only the command ID, the point and a fixed
        /// false. SetBezierCurvePointRecord handles both control points together.
        /// </summary>
        private readonly Vector3Int _prePoint1;
        private readonly Vector3Int _postPoint1;

        public SetBezierCurvePoint1Record(ProcedureDesign procedureDesign, string cmdID, Vector3Int prePoint1, Vector3Int postPoint1)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _prePoint1 = prePoint1;
            _postPoint1 = postPoint1;
        }

        public void Undo() => _procedureDesign.SetBezierCurvePoint1(_cmdID, _prePoint1, false);

        public void Redo() => _procedureDesign.SetBezierCurvePoint1(_cmdID, _postPoint1, false);

        public void OnRemove()
        {
        }

        public void OnException(Exception ex) => Log.Error($"Execute 'set bezier curve point1' failure, message: '{ex.Message}'.");
    }
}
