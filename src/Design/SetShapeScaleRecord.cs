/*
 * Scales a shape between two stored Vector3 values. Unlike the position and angle records, scale
 * is kept as a floating-point Vector3, so fractional factors such as 0.5 are replayed exactly as
 * captured. Undo calls SetShapeScale with the earlier scale and Redo with the later one, each with
 * false last.
 */
using SyriLia.UndoRedoes;
using System;
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置形状缩放的记录。
    /// </summary>
    public sealed class SetShapeScaleRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        /// <summary>
        /// For example, shrinking from (1, 1, 1) to (0.5, 1, 1) makes Undo send (1, 1, 1) and Redo
        /// send (0.5, 1, 1).
        /// </summary>
        private readonly Vector3 _preScale;
        private readonly Vector3 _postScale;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="shapeID">形状对象唯一编号。</param>
        /// <param name="preScale">之前的形状缩放。</param>
        /// <param name="postScale">之后的形状缩放。</param>
        public SetShapeScaleRecord(ProcedureDesign procedureDesign, int shapeID, Vector3 preScale, Vector3 postScale)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _preScale = preScale;
            _postScale = postScale;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            _procedureDesign.SetShapeScale(_shapeID, _preScale, false);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Redo reapplies the scale the edit ended at.
            _procedureDesign.SetShapeScale(_shapeID, _postScale, false);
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
            Log.Error($"Execute 'set shape scale record' failure, message: '{ex.Message}'.");
        }
    }
}
