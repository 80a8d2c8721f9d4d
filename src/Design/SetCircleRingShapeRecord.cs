/*
 * Changes the number of arcs a ring shape is drawn with, and undoes that change. Undo calls
 * SetCircleRingShape with the count held before the edit, and Redo with the count after it, each
 * with false as the last argument. Only the count is stored; nothing else about the ring is saved
 * or restored by this record.
 */
using SyriLia.UndoRedoes;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置环形形状的记录。
    /// </summary>
    public sealed class SetCircleRingShapeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        /// <summary>
        /// The counts are plain ints passed on as stored, with no range check in this record. Going
        /// from 16 to 32 arcs makes Undo send 16 and Redo send 32.
        /// </summary>
        private readonly int _preArcNum;
        private readonly int _postArcNum;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="shapeID">形状对象唯一编号。</param>
        /// <param name="preArcNum">之前的环形形状的扇形绘制数量。</param>
        /// <param name="postArcNum">之后的环形形状的扇形绘制数量。</param>
        public SetCircleRingShapeRecord(ProcedureDesign procedureDesign, int shapeID, int preArcNum, int postArcNum)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _preArcNum = preArcNum;
            _postArcNum = postArcNum;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            _procedureDesign.SetCircleRingShape(_shapeID, _preArcNum, false);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            _procedureDesign.SetCircleRingShape(_shapeID, _postArcNum, false);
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
            Log.Error($"Execute 'set circle ring shape record' failure, message: '{ex.Message}'.");
        }
    }
}
