/*
 * Resizes a box shape between two sets of length, width and height counts. The constructor takes
 * all six counts, first the three from before the edit and then the three from after it. Undo or
 * Redo passes one set of three to SetBoxShape with false last. All three dimensions are always
 * sent together, so a change to only the height still resends the unchanged length and width. The
 * counts are stored as given, with no range check here.
 */
using SyriLia.UndoRedoes;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置盒子形状的记录。
    /// </summary>
    public sealed class SetBoxShapeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        /// <summary>
        /// For example, a 2 by 2 by 1 box raised to 2 by 2 by 3 stores 2, 2, 1 here and 2, 2, 3
        /// below, so Undo sends (2, 2, 1) and Redo sends (2, 2, 3).
        /// </summary>
        private readonly int _preLenNum;
        private readonly int _preWidthNum;
        private readonly int _preHeightNum;
        private readonly int _postLenNum;
        private readonly int _postWidthNum;
        private readonly int _postHeightNum;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="shapeID">形状对象唯一编号。</param>
        /// <param name="preLenNum">之前的盒子形状的长度数量。</param>
        /// <param name="preWidthNum">之前的盒子形状的宽度数量。</param>
        /// <param name="preHeightNum">之前的盒子形状的高度数量。</param>
        /// <param name="postLenNum">之后的盒子形状的长度数量。</param>
        /// <param name="postWidthNum">之后的盒子形状的宽度数量。</param>
        /// <param name="postHeightNum">之后的盒子形状的高度数量。</param>
        public SetBoxShapeRecord(ProcedureDesign procedureDesign, int shapeID, int preLenNum, int preWidthNum, int preHeightNum, int postLenNum, int postWidthNum, int postHeightNum)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _preLenNum = preLenNum;
            _preWidthNum = preWidthNum;
            _preHeightNum = preHeightNum;
            _postLenNum = postLenNum;
            _postWidthNum = postWidthNum;
            _postHeightNum = postHeightNum;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            // The order is length, width, height, matching the constructor.
            _procedureDesign.SetBoxShape(_shapeID, _preLenNum, _preWidthNum, _preHeightNum, false);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            _procedureDesign.SetBoxShape(_shapeID, _postLenNum, _postWidthNum, _postHeightNum, false);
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
            Log.Error($"Execute 'set box shape record' failure, message: '{ex.Message}'.");
        }
    }
}
