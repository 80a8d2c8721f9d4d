/*
 * Switches a shape's pivot between two ShapePivot values captured around an edit. Undo passes the
 * earlier pivot to SetShapePivot and Redo passes the later one, with false as the last argument in
 * both. Only the ID and the two pivots are kept, with no reference to the shape object.
 */
using SyriLia.UndoRedoes;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置形状轴心的记录。
    /// </summary>
    public sealed class SetShapePivotRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        /// <summary>
        /// This pivot is from before the edit; together with _postShapePivot it is all the state
        /// this record restores.
        /// </summary>
        private readonly ShapePivot _preShapePivot;
        private readonly ShapePivot _postShapePivot;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="shapeID">形状对象唯一编号。</param>
        /// <param name="preShapePivot">之前的形状轴心枚举类型。</param>
        /// <param name="postShapePivot">之后的形状轴心枚举类型。</param>
        public SetShapePivotRecord(ProcedureDesign procedureDesign, int shapeID, ShapePivot preShapePivot, ShapePivot postShapePivot)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _preShapePivot = preShapePivot;
            _postShapePivot = postShapePivot;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            _procedureDesign.SetShapePivot(_shapeID, _preShapePivot, false);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Redo reapplies the pivot that the edit set.
            _procedureDesign.SetShapePivot(_shapeID, _postShapePivot, false);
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
            Log.Error($"Execute 'set shape pivot record' failure, message: '{ex.Message}'.");
        }
    }
}
