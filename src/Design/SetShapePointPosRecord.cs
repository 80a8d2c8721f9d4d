/*
 * Moves one key point of a shape between two stored positions. The point is named by two IDs, the
 * owner shape's ID and its own. Both are passed with a position to SetShapePointPos on each
 * replay, with false last. Positions are held as Vector3Int, so only whole-number coordinates are
 * kept, and any conversion from floats happens before the record is built.
 */
using SyriLia.UndoRedoes;
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置形状关键点位置的记录。
    /// </summary>
    public sealed class SetShapePointPosRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _ownerShapeID;
        /// <summary>
        /// This identifies the point within its owner; SetShapePointPos always receives it paired
        /// with _ownerShapeID.
        /// </summary>
        private readonly int _shapePointID;
        /// <summary>
        /// These are the positions before and after the edit. Moving a point from (2, 0, 3) to (4,
        /// 0, 3) makes Undo send (2, 0, 3) and Redo send (4, 0, 3).
        /// </summary>
        private readonly Vector3Int _prePosInt;
        private readonly Vector3Int _postPosInt;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="ownerShapeID">形状对象唯一编号。</param>
        /// <param name="shapePointID">形状关键点唯一编号。</param>
        /// <param name="prePosInt">之前的位置（整数）。</param>
        /// <param name="postPosInt">之后的位置（整数）。</param>
        public SetShapePointPosRecord(ProcedureDesign procedureDesign, int ownerShapeID, int shapePointID, Vector3Int prePosInt, Vector3Int postPosInt)
        {
            _procedureDesign = procedureDesign;
            _ownerShapeID = ownerShapeID;
            _shapePointID = shapePointID;
            _prePosInt = prePosInt;
            _postPosInt = postPosInt;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            _procedureDesign.SetShapePointPos(_ownerShapeID, _shapePointID, _prePosInt, false);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            _procedureDesign.SetShapePointPos(_ownerShapeID, _shapePointID, _postPosInt, false);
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
            Log.Error($"Execute 'set shape point position record' failure, message: '{ex.Message}'.");
        }
    }
}
