/*
 * Records a change to whether a shape is locked and replays it. Undo passes the stored flag from
 * before the edit to SetShapeIsLock, and Redo passes the flag from after it, each followed by
 * false. The record keeps no reference to the shape object, so each replay names the shape by its
 * ID alone.
 */
using SyriLia.UndoRedoes;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置形状是否被锁定的记录。
    /// </summary>
    public sealed class SetShapeIsLockRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        /// <summary>
        /// This flag is captured before the edit. When it matches _postIsLocked, the record replays
        /// the same flag in both directions.
        /// </summary>
        private readonly bool _preIsLocked;
        private readonly bool _postIsLocked;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="shapeID">形状对象唯一编号。</param>
        /// <param name="preIsLocked">之前的形状是否被锁定。</param>
        /// <param name="postIsLocked">之后的形状是否被锁定。</param>
        public SetShapeIsLockRecord(ProcedureDesign procedureDesign, int shapeID, bool preIsLocked, bool postIsLocked)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _preIsLocked = preIsLocked;
            _postIsLocked = postIsLocked;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            _procedureDesign.SetShapeIsLock(_shapeID, _preIsLocked, false);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Redo reapplies the lock state that the edit produced.
            _procedureDesign.SetShapeIsLock(_shapeID, _postIsLocked, false);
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
            Log.Error($"Execute 'set shape is locked' failure, message: '{ex.Message}'.");
        }
    }
}
