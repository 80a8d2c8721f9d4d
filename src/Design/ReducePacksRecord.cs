/*
 * Records removing whole waypoint packs from the selection, along with the waypoints and the
 * Bezier point pair that were cleared at the same time. Undo and Redo hand these to PickController
 * together with the option from before or after the operation. The two directions list the ID
 * arrays in opposite orders. All fields are readonly and set once in the constructor.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;
using SyriLia.UndoRedoes;

namespace SolraDor.Design
{
    /// <summary>
    /// 取消航点包历史记录。
    /// </summary>
    public sealed class ReducePacksRecord : IRecord
    {
        private readonly PickController _pickController;
        private readonly (string, BezierPointType) _deselectedBezierPointTuple;
        /// <summary>
        /// Waypoint IDs cleared along with the packs. The name is used as it stands, and the array
        /// is stored without copying.
        /// </summary>
        private readonly string[] _deselectCmdsIDs;
        /// <summary>
        /// Pack IDs removed from the selection, held by reference as given.
        /// </summary>
        private readonly string[] _deselectPackIDs;
        private readonly BaseOption _preOption;
        /// <summary>
        /// Options after the operation, used only by Redo.
        /// </summary>
        private readonly BaseOption _postOption;

        /// <summary>
        /// 构造函数初始化。
        /// </summary>
        /// <param name="pickController">拾取控制器。</param>
        /// <param name="deselectedBezierPointTuple">取消选择的贝塞尔点位元组。</param>
        /// <param name="deselectCmdsIDs">取消选择的航点 ID 数组。</param>
        /// <param name="deselectPackIDs">取消选择的航点包 ID 数组。</param>
        /// <param name="preOption">设计器操作之前的选项。</param>
        /// <param name="postOption">设计器操作之后的选项。</param>
        public ReducePacksRecord(PickController pickController, (string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdsIDs, string[] deselectPackIDs, BaseOption preOption, BaseOption postOption)
        {
            _pickController = pickController;
            _deselectedBezierPointTuple = deselectedBezierPointTuple;
            _deselectCmdsIDs = deselectCmdsIDs;
            _deselectPackIDs = deselectPackIDs;
            _preOption = preOption;
            _postOption = postOption;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            // Pack IDs come before waypoint IDs, the reverse of Redo. The option passed is
            // _preOption itself.
            _pickController.ReducePacksUndo(_deselectedBezierPointTuple, _deselectPackIDs, _deselectCmdsIDs, _preOption);
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Waypoint IDs come before pack IDs here. The option passed is _postOption itself.
            _pickController.ReducePacksRedo(_deselectedBezierPointTuple, _deselectCmdsIDs, _deselectPackIDs, _postOption);
        }

        public void OnRemove()
        {
            // 删除记录事件
        }

        public void OnException(Exception ex)
        {
            // Writes the exception message to the log without rethrowing.
            Log.Error($"Execute 'reduce packs record' failure, message: '{ex.Message}'.");
        }
    }
}
