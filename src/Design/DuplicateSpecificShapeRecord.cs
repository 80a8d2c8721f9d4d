/*
 * Replays duplicating a specific shape. It follows the same steps as the add record, except that
 * Redo goes through DuplicateSpecificShape rather than AddSpecificShape. Undo still uses
 * RemoveSpecificShape. Undo reverses the selection record first and then removes the copy by its
 * ID. Redo passes a fresh Clone() of the stored copy and runs the selection's Redo from the
 * callback.
 */
using SyriLia.UndoRedoes;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 复制特定形状的记录。
    /// </summary>
    public sealed class DuplicateSpecificShapeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _specificShapeID;
        /// <summary>
        /// This is read only through Clone() in Redo; Undo needs just the ID.
        /// </summary>
        private readonly BaseSpecificShape _cloneSpecificShape;
        /// <summary>
        /// This is required: Undo calls it directly and so does Redo's callback, so a null would
        /// throw NullReferenceException.
        /// </summary>
        private readonly IRecord _selectRecord;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="specificShapeID">特定形状对象唯一编号。</param>
        /// <param name="cloneSpecificShape">特定形状对象的克隆对象。</param>
        /// <param name="selectRecord">选中特定形状对象的记录。</param>
        public DuplicateSpecificShapeRecord(ProcedureDesign procedureDesign, int specificShapeID, BaseSpecificShape cloneSpecificShape, IRecord selectRecord)
        {
            _procedureDesign = procedureDesign;
            _specificShapeID = specificShapeID;
            _cloneSpecificShape = cloneSpecificShape;
            _selectRecord = selectRecord;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            _selectRecord.Undo();
            // Removal comes after the selection is undone, the reverse of the order Redo uses.
            _procedureDesign.RemoveSpecificShape(_specificShapeID, false);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            _procedureDesign.DuplicateSpecificShape(_specificShapeID, _cloneSpecificShape.Clone(), false, () =>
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
            Log.Error($"Execute 'duplicate specific shape record' failure, message: '{ex.Message}'.");
        }
    }
}
