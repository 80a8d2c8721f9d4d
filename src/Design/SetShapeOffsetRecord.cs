/*
 * Moves a shape's offset on X and Y back or forward between two captured pairs. Undo calls
 * SetShapeOffset with the pair from before the edit, and Redo with the pair from after it, both
 * followed by false. The four floats are readonly and set once in the constructor, so every replay
 * applies the same numbers however often the history steps back and forth.
 */
using SyriLia.UndoRedoes;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置形状偏移的记录。
    /// </summary>
    public sealed class SetShapeOffsetRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        /// <summary>
        /// Each pair is passed whole. An edit from (0, 0.5) to (0.25, 0.5) makes Undo send (0, 0.5)
        /// and Redo send (0.25, 0.5).
        /// </summary>
        private readonly float _preOffsetX;
        private readonly float _preOffsetY;
        private readonly float _postOffsetX;
        private readonly float _postOffsetY;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="shapeID">形状对象唯一编号。</param>
        /// <param name="preOffsetX">之前的 X 轴偏移。</param>
        /// <param name="preOffsetY">之前的 Y 轴偏移。</param>
        /// <param name="postOffsetX">之后的 X 轴偏移。</param>
        /// <param name="postOffsetY">之后的 Y 轴偏移。</param>
        public SetShapeOffsetRecord(ProcedureDesign procedureDesign, int shapeID, float preOffsetX, float preOffsetY, float postOffsetX, float postOffsetY)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _preOffsetX = preOffsetX;
            _preOffsetY = preOffsetY;
            _postOffsetX = postOffsetX;
            _postOffsetY = postOffsetY;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            // X is passed before Y, matching the constructor's parameter order.
            _procedureDesign.SetShapeOffset(_shapeID, _preOffsetX, _preOffsetY, false);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            _procedureDesign.SetShapeOffset(_shapeID, _postOffsetX, _postOffsetY, false);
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
            Log.Error($"Execute 'set shape offset record' failure, message: '{ex.Message}'.");
        }
    }
}
