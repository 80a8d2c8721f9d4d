/*
 * Holds two Bezier records: one toggles a curve command's symmetry, the other sets both control
 * points in one step. Each keeps the values from before and after the change and passes them, with
 * a fixed false, to the matching ProcedureDesign setter for the same command ID.
 */
using System;
using SyriLia.UndoRedoes;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置贝塞尔曲线的对称的记录。
    /// </summary>
    public sealed class SetBezierSymmetryRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        /// <summary>
        /// Undo passes this earlier flag to SetBezierSymmetry, and Redo passes the later one.
        /// </summary>
        private readonly bool _preIsSymmetry;
        private readonly bool _postIsSymmetry;

        public SetBezierSymmetryRecord(ProcedureDesign procedureDesign, string cmdID, bool preIsSymmetry, bool postIsSymmetry)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preIsSymmetry = preIsSymmetry;
            _postIsSymmetry = postIsSymmetry;
        }

        public void Undo() => _procedureDesign.SetBezierSymmetry(_cmdID, _preIsSymmetry, false);

        public void Redo() => _procedureDesign.SetBezierSymmetry(_cmdID, _postIsSymmetry, false);

        public void OnRemove()
        {
        }

        public void OnException(Exception ex) => Log.Error($"Execute 'set bezier curve symmetry' failure, message: '{ex.Message}'.");
    }
    
    /// <summary>
    /// 设置贝塞尔曲线点的记录。
    /// </summary>
    public sealed class SetBezierCurvePointRecord : IRecord
    {
        /// <summary>
        /// Keeps both control points together so that one undo step reverts them as a pair, unlike
        /// the single-point records.
        /// </summary>
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        private readonly Vector3Int _prePoint1;
        private readonly Vector3Int _prePoint2;
        private readonly Vector3Int _postPoint1;
        private readonly Vector3Int _postPoint2;

        public SetBezierCurvePointRecord(ProcedureDesign procedureDesign, string cmdID, Vector3Int prePoint1, Vector3Int prePoint2, Vector3Int postPoint1, Vector3Int postPoint2)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _prePoint1 = prePoint1;
            _prePoint2 = prePoint2;
            _postPoint1 = postPoint1;
            _postPoint2 = postPoint2;
        }

        /// <summary>
        /// Both earlier points go in one call here, and Redo sends both later points in the same
        /// order, first point then second.
        /// </summary>
        public void Undo() => _procedureDesign.SetBezierCurvePoint(_cmdID, _prePoint1, _prePoint2, false);

        public void Redo() => _procedureDesign.SetBezierCurvePoint(_cmdID, _postPoint1, _postPoint2, false);

        public void OnRemove()
        {
        }

        public void OnException(Exception ex) => Log.Error($"Execute 'set bezier curve point' failure, message: '{ex.Message}'.");
    }
}
