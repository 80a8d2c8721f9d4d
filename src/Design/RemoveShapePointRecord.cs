/*
 * Replays removing a key point from a shape, mirroring the add record. Redo runs the optional
 * deselect record and then removes the point by owner ID and the clone's ShapePointID. Undo adds a
 * fresh Clone() of the stored point to the owner shape. It then undoes the deselect step inside
 * the callback passed to AddShapePoint. Both uses go through ?., so the record works with or
 * without a deselect step.
 */
using SyriLia.UndoRedoes;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 移除形状关键点的记录。
    /// </summary>
    public sealed class RemoveShapePointRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _ownerShapeID;
        /// <summary>
        /// This is the snapshot of the removed point. ProcedureDesign never receives the field
        /// itself, only its Clone() and its ShapePointID.
        /// </summary>
        private readonly ShapePoint _cloneShapePoint;
        private readonly IRecord _deselectRecord;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="ownerShapeID">形状对象唯一编号。</param>
        /// <param name="cloneShapePoint">形状关键点的克隆对象。</param>
        /// <param name="deselectRecord">取消选中形状关键点的记录。</param>
        public RemoveShapePointRecord(ProcedureDesign procedureDesign, int ownerShapeID, ShapePoint cloneShapePoint, IRecord deselectRecord)
        {
            _procedureDesign = procedureDesign;
            _ownerShapeID = ownerShapeID;
            _cloneShapePoint = cloneShapePoint;
            _deselectRecord = deselectRecord;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            _procedureDesign.AddShapePoint(_ownerShapeID, _cloneShapePoint.Clone(), false, () =>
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
            _procedureDesign.RemoveShapePoint(_ownerShapeID, _cloneShapePoint.ShapePointID, false);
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
            Log.Error($"Execute 'remove shape point record' failure, message: '{ex.Message}'.");
        }
    }
}
