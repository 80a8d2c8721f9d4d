/*
 * Turns a shape between two whole-number angles recorded around a rotation. Undo calls
 * SetShapeAngle with the earlier angle and Redo with the later one, both with false. Angles are
 * stored per axis as Vector3Int. The record applies them exactly as stored, without wrapping or
 * normalising.
 */
using SyriLia.UndoRedoes;
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置形状角度的记录。
    /// </summary>
    public sealed class SetShapeAngleRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        /// <summary>
        /// For example, turning from (0, 90, 0) to (0, 180, 0) makes Undo send (0, 90, 0) and Redo
        /// send (0, 180, 0).
        /// </summary>
        private readonly Vector3Int _preAngleInt;
        private readonly Vector3Int _postAngleInt;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="shapeID">形状对象唯一编号。</param>
        /// <param name="preAngleInt">之前的形状角度（整数）。</param>
        /// <param name="postAngleInt">之后的形状角度（整数）。</param>
        public SetShapeAngleRecord(ProcedureDesign procedureDesign, int shapeID, Vector3Int preAngleInt, Vector3Int postAngleInt)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _preAngleInt = preAngleInt;
            _postAngleInt = postAngleInt;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            _procedureDesign.SetShapeAngle(_shapeID, _preAngleInt, false);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Redo reapplies the angle the rotation ended at.
            _procedureDesign.SetShapeAngle(_shapeID, _postAngleInt, false);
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
            Log.Error($"Execute 'set shape angle record' failure, message: '{ex.Message}'.");
        }
    }
}
