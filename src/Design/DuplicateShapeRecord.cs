/*
 * Replays duplicating a shape. Undo first reverses the nested selection record and then removes
 * the copy by its ID. Redo calls DuplicateShape with a new Clone() of the stored copy and replays
 * the selection only inside the callback it passes. The two directions run in mirrored order.
 */
using SyriLia.UndoRedoes;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 复制形状的记录。
    /// </summary>
    public sealed class DuplicateShapeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        private readonly BaseShape _cloneShape;
        /// <summary>
        /// This field is called without a null check in Undo and in the Redo callback, so it must
        /// not be null for this record.
        /// </summary>
        private readonly IRecord _selectRecord;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="shapeID">形状对象唯一编号。</param>
        /// <param name="cloneShape">形状对象的克隆对象。</param>
        /// <param name="selectRecord">选中形状对象的记录。</param>
        public DuplicateShapeRecord(ProcedureDesign procedureDesign, int shapeID, BaseShape cloneShape, IRecord selectRecord)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _cloneShape = cloneShape;
            _selectRecord = selectRecord;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            _selectRecord.Undo();
            _procedureDesign.RemoveShape(_shapeID, false);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            _procedureDesign.DuplicateShape(_shapeID, _cloneShape.Clone(), false, () =>
            {
                _selectRecord.Redo();
            });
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
            Log.Error($"Execute 'duplicate shape record' failure, message: '{ex.Message}'.");
        }
    }
}
