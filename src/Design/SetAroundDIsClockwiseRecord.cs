/*
 * Records a change to whether an orbit command turns clockwise by keeping both flags. Undo passes
 * the earlier flag and Redo the later one to SetAroundDIsClockwise for the same command ID.
 */
using System;
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置环绕D是否是顺时针的记录。
    /// </summary>
    public sealed class SetAroundDIsClockwiseRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly string _cmdID;
        /// <summary>
        /// The two flags may be equal, in which case Undo and Redo pass the same value.
        /// </summary>
        private readonly bool _preIsClockwise;
        private readonly bool _postIsClockwise;
        /// <summary>
        /// Captured once and passed unchanged to both Undo and Redo.
        /// </summary>
        private readonly bool _isDeltaMove;

        public SetAroundDIsClockwiseRecord(ProcedureDesign procedureDesign, string cmdID, bool preIsClockwise, bool postIsClockwise, bool isDeltaMove)
        {
            _procedureDesign = procedureDesign;
            _cmdID = cmdID;
            _preIsClockwise = preIsClockwise;
            _postIsClockwise = postIsClockwise;
            _isDeltaMove = isDeltaMove;
        }

        public void Undo() => _procedureDesign.SetAroundDIsClockwise(_cmdID, _preIsClockwise, _isDeltaMove, false);

        public void Redo() => _procedureDesign.SetAroundDIsClockwise(_cmdID, _postIsClockwise, _isDeltaMove, false);

        public void OnRemove()
        {
        }

        public void OnException(Exception ex) => Log.Error($"Execute 'set aroundD is clockwise' failure, message: '{ex.Message}'.");
    }
}
