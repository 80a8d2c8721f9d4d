/*
 * Records a change to a shape's aisle count and replays it. Undo hands SetShapeAisleNum the count
 * from before the edit, and Redo the count after it, both with false last. The counts are stored
 * as given, so zero or negative values reach SetShapeAisleNum unchanged.
 */
using SyriLia.UndoRedoes;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置形状走道数量的记录。
    /// </summary>
    public sealed class SetShapeAisleNumRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        /// <summary>
        /// For example, raising a shape from 2 aisles to 3 stores 2 here and 3 in _postAisleNum, so
        /// Undo sends 2 and Redo sends 3.
        /// </summary>
        private readonly int _preAisleNum;
        private readonly int _postAisleNum;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="shapeID">形状对象唯一编号。</param>
        /// <param name="preAisleNum">之前的形状走道数量。</param>
        /// <param name="postAisleNum">之后的形状走道数量。</param>
        public SetShapeAisleNumRecord(ProcedureDesign procedureDesign, int shapeID, int preAisleNum, int postAisleNum)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _preAisleNum = preAisleNum;
            _postAisleNum = postAisleNum;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            // Only the count differs between Undo and Redo; the shape ID and the flag are the
            // same.
            _procedureDesign.SetShapeAisleNum(_shapeID, _preAisleNum, false);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            _procedureDesign.SetShapeAisleNum(_shapeID, _postAisleNum, false);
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
            Log.Error($"Execute 'set shape aisle num record' failure, message: '{ex.Message}'.");
        }
    }
}
