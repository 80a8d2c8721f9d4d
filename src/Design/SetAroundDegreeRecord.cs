/*
 * Records a change to how many degrees an orbit command turns through. Undo passes the earlier
 * whole-degree value and Redo the later one to SetAroundDegree for the same command ID, with the
 * same delta-move flag both times.
 */
using System;
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置环绕度数的记录。
    /// </summary>
    public sealed class SetAroundDegreeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        /// <summary>
        /// Whole degrees stored as int with no range check here, so any value reaches
        /// SetAroundDegree as given.
        /// </summary>
        private readonly int _preDegree;
        private readonly int _postDegree;
        private readonly bool _isDeltaMove;

        public SetAroundDegreeRecord(ProcedureDesign procedureDesign, string cmdID, int preDegree, int postDegree, bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preDegree = preDegree;
            _postDegree = postDegree;
            _isDeltaMove = isDeltaMove;
        }

        public void Undo() => _procedureDesign.SetAroundDegree(_cmdID, _preDegree, _isDeltaMove, false);

        public void Redo() => _procedureDesign.SetAroundDegree(_cmdID, _postDegree, _isDeltaMove, false);

        public void OnRemove()
        {
        }

        public void OnException(Exception ex) => Log.Error($"Execute 'set aroundD degree' failure, message: '{ex.Message}'.");
    }
}
