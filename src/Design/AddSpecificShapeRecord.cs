/*
 * Replays adding a specific shape, which is tracked by its own ID and kept as a BaseSpecificShape
 * clone. Undo clears the selection through the nested record before RemoveSpecificShape takes the
 * shape away. Redo calls AddSpecificShape with a new Clone() of the stored copy and replays the
 * selection only inside the callback it passes. Since the field itself is never handed over, each
 * Redo calls Clone() on the same stored snapshot.
 */
using SyriLia.UndoRedoes;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 添加特定形状的记录。
    /// </summary>
    public sealed class AddSpecificShapeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _specificShapeID;
        private readonly BaseSpecificShape _cloneSpecificShape;
        /// <summary>
        /// This is used with no null check in Undo and in the Redo callback, so it must be
        /// supplied.
        /// </summary>
        private readonly IRecord _selectRecord;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="specificShapeID">特定形状对象唯一编号。</param>
        /// <param name="cloneSpecificShape">特定形状对象的克隆对象。</param>
        /// <param name="selectRecord">选中特定形状对象的记录。</param>
        public AddSpecificShapeRecord(ProcedureDesign procedureDesign, int specificShapeID, BaseSpecificShape cloneSpecificShape, IRecord selectRecord)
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
            _procedureDesign.RemoveSpecificShape(_specificShapeID, false);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            _procedureDesign.AddSpecificShape(_specificShapeID, _cloneSpecificShape.Clone(), false, () =>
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
            Log.Error($"Execute 'add specific shape record' failure, message: '{ex.Message}'.");
        }
    }
}
