/*
 * Replays adding a key point to a shape. Undo first reverses the nested selection record. It then
 * removes the point, found by the owner shape's ID and the ShapePointID read from the stored
 * clone. Redo adds a new Clone() of that point back and replays the selection from the callback it
 * gives AddShapePoint. Because removal reads the ID from the clone, that clone must carry the ID
 * the point had when it was added.
 */
using SyriLia.UndoRedoes;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 添加形状关键点的记录。
    /// </summary>
    public sealed class AddShapePointRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _ownerShapeID;
        private readonly ShapePoint _cloneShapePoint;
        /// <summary>
        /// This is dereferenced directly in Undo and in Redo's callback, so null is not allowed
        /// here.
        /// </summary>
        private readonly IRecord _selectRecord;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="ownerShapeID">形状对象唯一编号。</param>
        /// <param name="cloneShapePoint">形状关键点的克隆对象。</param>
        /// <param name="selectRecord">选中形状关键点的记录。</param>
        public AddShapePointRecord(ProcedureDesign procedureDesign, int ownerShapeID, ShapePoint cloneShapePoint, IRecord selectRecord)
        {
            _procedureDesign = procedureDesign;
            _ownerShapeID = ownerShapeID;
            _cloneShapePoint = cloneShapePoint;
            _selectRecord = selectRecord;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            _selectRecord.Undo();
            _procedureDesign.RemoveShapePoint(_ownerShapeID, _cloneShapePoint.ShapePointID, false);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            _procedureDesign.AddShapePoint(_ownerShapeID, _cloneShapePoint.Clone(), false, () =>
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
            Log.Error($"Execute 'add shape point record' failure, message: '{ex.Message}'.");
        }
    }
}
