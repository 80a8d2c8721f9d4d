/*
 * Restores a shape's texture tiling on both axes. The record keeps the X and Y tiling from before
 * and after the edit. Undo or Redo passes one pair to SetShapeTiling along with a false flag. X
 * and Y always travel together, so undoing a change that touched only X also resends the old Y,
 * which equals the current Y in that case.
 */
using SyriLia.UndoRedoes;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置形状纹理平铺的记录。
    /// </summary>
    public sealed class SetShapeTilingRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        /// <summary>
        /// This is the pair from before the edit. For example, tiling changed from 1 by 1 to 2 by 1
        /// stores 1 and 1 here and 2 and 1 below, so Undo sends (1, 1) and Redo sends (2, 1).
        /// </summary>
        private readonly float _preTilingX;
        private readonly float _preTilingY;
        private readonly float _postTilingX;
        private readonly float _postTilingY;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="shapeID">形状对象唯一编号。</param>
        /// <param name="preTilingX">之前的 X 轴的纹理平铺。</param>
        /// <param name="preTilingY">之前的 Y 轴的纹理平铺。</param>
        /// <param name="postTilingX">之后的 X 轴的纹理平铺。</param>
        /// <param name="postTilingY">之后的 Y 轴的纹理平铺。</param>
        public SetShapeTilingRecord(ProcedureDesign procedureDesign, int shapeID, float preTilingX, float preTilingY, float postTilingX, float postTilingY)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _preTilingX = preTilingX;
            _preTilingY = preTilingY;
            _postTilingX = postTilingX;
            _postTilingY = postTilingY;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            _procedureDesign.SetShapeTiling(_shapeID, _preTilingX, _preTilingY, false);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            _procedureDesign.SetShapeTiling(_shapeID, _postTilingX, _postTilingY, false);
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
            Log.Error($"Execute 'set shape key tiling record' failure, message: '{ex.Message}'.");
        }
    }
}
