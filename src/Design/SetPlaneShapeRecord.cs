/*
 * Resizes a plane shape between two pairs of length and width counts. The record keeps both counts
 * from before and after the edit, and Undo or Redo passes one pair to SetPlaneShape with false
 * last. Length and width are always sent together, so undoing a change to one also resends the
 * other, which is unchanged in that case.
 */
using SyriLia.UndoRedoes;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置平面形状的记录。
    /// </summary>
    public sealed class SetPlaneShapeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        /// <summary>
        /// For example, a plane of 4 by 3 grown to 6 by 3 stores 4 and 3 here and 6 and 3 below, so
        /// Undo sends (4, 3) and Redo sends (6, 3).
        /// </summary>
        private readonly int _preLenNum;
        private readonly int _preWidthNum;
        private readonly int _postLenNum;
        private readonly int _postWidthNum;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="shapeID">形状对象唯一编号。</param>
        /// <param name="preLenNum">之前的平面形状的长度数量。</param>
        /// <param name="preWidthNum">之前的平面形状的宽度数量。</param>
        /// <param name="postLenNum">之后的平面形状的长度数量。</param>
        /// <param name="postWidthNum">之后的平面形状的宽度数量。</param>
        public SetPlaneShapeRecord(ProcedureDesign procedureDesign, int shapeID, int preLenNum, int preWidthNum, int postLenNum, int postWidthNum)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _preLenNum = preLenNum;
            _preWidthNum = preWidthNum;
            _postLenNum = postLenNum;
            _postWidthNum = postWidthNum;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            // Length comes before width, as in the constructor.
            _procedureDesign.SetPlaneShape(_shapeID, _preLenNum, _preWidthNum, false);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            _procedureDesign.SetPlaneShape(_shapeID, _postLenNum, _postWidthNum, false);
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
            Log.Error($"Execute 'set plane shape record' failure, message: '{ex.Message}'.");
        }
    }
}
