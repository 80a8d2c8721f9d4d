/*
 * Switches whether a shape's key points are hidden between two stored flags. Undo passes the flag
 * from before the edit to SetHideKeyPoint, and Redo passes the flag from after it. Both calls use
 * the same trailing false argument. Each call passes a stored value rather than negating the
 * current one, so the record never reads the shape's present state.
 */
using SyriLia.UndoRedoes;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置隐藏关键点的记录。
    /// </summary>
    public sealed class SetHideKeyPointRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        /// <summary>
        /// This is the state captured before the edit. If it equals _postHideKeyPoint, Undo and
        /// Redo apply the same value.
        /// </summary>
        private readonly bool _preHideKeyPoint;
        private readonly bool _postHideKeyPoint;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="shapeID">形状对象唯一编号。</param>
        /// <param name="preHideKeyPoint">之前是否隐藏形状的关键点。</param>
        /// <param name="postHideKeyPoint">之后是否隐藏形状的关键点。</param>
        public SetHideKeyPointRecord(ProcedureDesign procedureDesign, int shapeID, bool preHideKeyPoint, bool postHideKeyPoint)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _preHideKeyPoint = preHideKeyPoint;
            _postHideKeyPoint = postHideKeyPoint;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            _procedureDesign.SetHideKeyPoint(_shapeID, _preHideKeyPoint, false);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            _procedureDesign.SetHideKeyPoint(_shapeID, _postHideKeyPoint, false);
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
            Log.Error($"Execute 'set hide key point record' failure, message: '{ex.Message}'.");
        }
    }
}
