/*
 * Moves a shape between two whole-number positions stored around an edit. Undo calls
 * SetShapePosition with the earlier position and Redo with the later one, each with false. The
 * positions are Vector3Int values, so any conversion from a float position is done before the
 * record is built, not here.
 */
using SyriLia.UndoRedoes;
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置形状位置的记录。
    /// </summary>
    public sealed class SetShapePositionRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        /// <summary>
        /// For example, dragging a shape from (0, 0, 0) to (5, 0, -2) stores those two values, so
        /// Undo sends (0, 0, 0) and Redo sends (5, 0, -2).
        /// </summary>
        private readonly Vector3Int _prePosInt;
        private readonly Vector3Int _postPosInt;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="shapeID">形状对象唯一编号。</param>
        /// <param name="prePosInt">之前的形状位置（整数）。</param>
        /// <param name="postPosInt">之后的形状位置（整数）。</param>
        public SetShapePositionRecord(ProcedureDesign procedureDesign, int shapeID, Vector3Int prePosInt, Vector3Int postPosInt)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _prePosInt = prePosInt;
            _postPosInt = postPosInt;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            _procedureDesign.SetShapePosition(_shapeID, _prePosInt, false);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Redo puts the shape back at the position the move ended on.
            _procedureDesign.SetShapePosition(_shapeID, _postPosInt, false);
        }

        /// <summary>
        /// 移除操作。
        /// </summary>
        public void OnRemove()
        {
        }

        /// <summary>
        /// 异常操作。
        /// </summary>
        /// <param name="ex">异常。</param>
        public void OnException(Exception ex)
        {
            Log.Error($"Execute 'set shape position record' failure, message: '{ex.Message}'.");
        }
    }
}
