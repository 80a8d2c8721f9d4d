/*
 * Replays removing a shape. Redo runs the optional deselect record and then removes the shape by
 * ID. Undo adds a fresh Clone() of the stored shape back under the same ID. The deselect step is
 * undone only when AddShape invokes the callback it is given, so the order is the reverse of Redo.
 */
using SyriLia.UndoRedoes;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 移除形状的记录。
    /// </summary>
    public sealed class RemoveShapeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        private readonly BaseShape _cloneShape;
        /// <summary>
        /// This may be null, because every use goes through ?.; a record built without one simply
        /// skips the selection steps in both directions.
        /// </summary>
        private readonly IRecord _deselectRecord;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="shapeID">形状对象唯一编号。</param>
        /// <param name="cloneShape">形状对象的克隆对象。</param>
        /// <param name="deselectRecord">取消选中形状对象的记录。</param>
        public RemoveShapeRecord(ProcedureDesign procedureDesign, int shapeID, BaseShape cloneShape, IRecord deselectRecord)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _cloneShape = cloneShape;
            _deselectRecord = deselectRecord;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            _procedureDesign.AddShape(_shapeID, _cloneShape.Clone(), false, () =>
            {
                _deselectRecord?.Undo();
            });
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            _deselectRecord?.Redo();
            _procedureDesign.RemoveShape(_shapeID, false);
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
            Log.Error($"Execute 'remove shape record' failure, message: '{ex.Message}'.");
        }
    }
}
