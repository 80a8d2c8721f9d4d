/*
 * Switches a shape between two Mode values captured around an edit. Undo hands SetShapeMode the
 * earlier mode and Redo the later one, each together with false. The record does not read the
 * shape's current mode, so a replay applies the stored value whatever the shape holds at that
 * moment.
 */
using SyriLia.UndoRedoes;
using System;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// 设置形状模式的记录。
    /// </summary>
    public sealed class SetShapeModeRecord : IRecord
    {
        private readonly ProcedureDesign _procedureDesign;
        private readonly int _shapeID;
        private readonly Mode _preMode;
        private readonly Mode _postMode;

        /// <summary>
        /// 构造方法。
        /// </summary>
        /// <param name="procedureDesign">设计流程对象。</param>
        /// <param name="shapeID">形状对象唯一编号。</param>
        /// <param name="preMode">之前的形状模式类型。</param>
        /// <param name="postMode">之后的形状模式类型。</param>
        public SetShapeModeRecord(ProcedureDesign procedureDesign, int shapeID, Mode preMode, Mode postMode)
        {
            _procedureDesign = procedureDesign;
            _shapeID = shapeID;
            _preMode = preMode;
            _postMode = postMode;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            // Undo sends _preMode and Redo sends _postMode; nothing else differs between the two
            // calls.
            _procedureDesign.SetShapeMode(_shapeID, _preMode, false);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            _procedureDesign.SetShapeMode(_shapeID, _postMode, false);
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
            Log.Error($"Execute 'set shape mode record' failure, message: '{ex.Message}'.");
        }
    }
}
