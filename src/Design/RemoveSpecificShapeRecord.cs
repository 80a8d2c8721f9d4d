/*
 * Replays removing a specific shape. Redo deselects it through the optional nested record and then
 * calls RemoveSpecificShape with its ID. Undo hands AddSpecificShape a fresh Clone() of the stored
 * snapshot and undoes the deselect step from the callback. Undo goes through AddSpecificShape
 * rather than a duplicate call, so the shape is added back under the same ID it was removed with.
 */
using SyriLia.UndoRedoes;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 移除特定形状的记录。
    /// </summary>
    public sealed class RemoveSpecificShapeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _specificShapeID;
        private readonly BaseSpecificShape _cloneSpecificShape;
        /// <summary>
        /// This is optional: both uses go through ?., so passing null leaves the selection
        /// untouched by this record.
        /// </summary>
        private readonly IRecord _deselectRecord;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="specificShapeID">特定形状对象唯一编号。</param>
        /// <param name="cloneSpecificShape">特定形状对象的克隆对象。</param>
        /// <param name="deselectRecord">取消选中特定形状对象的记录。</param>
        public RemoveSpecificShapeRecord(ProcedureDesign procedureDesign, int specificShapeID, BaseSpecificShape cloneSpecificShape, IRecord deselectRecord)
        {
            _procedureDesign = procedureDesign;
            _specificShapeID = specificShapeID;
            _cloneSpecificShape = cloneSpecificShape;
            _deselectRecord = deselectRecord;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            _procedureDesign.AddSpecificShape(_specificShapeID, _cloneSpecificShape.Clone(), false, () =>
            {
                _deselectRecord?.Undo();
            });
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Deselecting runs before RemoveSpecificShape here, while in Undo it runs later,
            // inside the callback.
            _deselectRecord?.Redo();
            _procedureDesign.RemoveSpecificShape(_specificShapeID, false);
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
            Log.Error($"Execute 'remove specific shape record' failure, message: '{ex.Message}'.");
        }
    }
}
