/*
 * Swaps a shape's texture between two texture IDs held as strings. Undo passes the ID in use
 * before the edit to SetShapeTexture, and Redo passes the one set by the edit, each with false as
 * the last argument. The record holds only the two strings and no texture object.
 */
using SyriLia.UndoRedoes;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置形状纹理的记录。
    /// </summary>
    public sealed class SetShapeTextureRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        /// <summary>
        /// The ID is stored exactly as given and passed on unchecked by this record.
        /// </summary>
        private readonly string _preTextureID;
        private readonly string _postTextureID;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="shapeID">形状对象唯一编号。</param>
        /// <param name="preTextureID">之前的纹理编号。</param>
        /// <param name="postTextureID">之后的纹理编号。</param>
        public SetShapeTextureRecord(ProcedureDesign procedureDesign, int shapeID, string preTextureID, string postTextureID)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _preTextureID = preTextureID;
            _postTextureID = postTextureID;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            _procedureDesign.SetShapeTexture(_shapeID, _preTextureID, false);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Redo reapplies _postTextureID, the counterpart of what Undo restores.
            _procedureDesign.SetShapeTexture(_shapeID, _postTextureID, false);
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
            Log.Error($"Execute 'set shape texture record' failure, message: '{ex.Message}'.");
        }
    }
}
