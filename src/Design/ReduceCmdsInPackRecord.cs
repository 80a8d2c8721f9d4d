/*
 * Records removing waypoints from the selection inside a pack. It keeps the cleared Bezier point
 * pair, the removed waypoint IDs, and the editor options from before and after. Undo and Redo call
 * the matching PickController methods with the same pair and IDs and differ only in which option
 * they send. That is how the editor settings switch along with the selection in both directions.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;
using SyriLia.UndoRedoes;

namespace SolraDor.Design
{
    /// <summary>
    /// 取消包内航点历史记录。
    /// </summary>
    public sealed class ReduceCmdsInPackRecord : IRecord
    {
        private readonly PickController _pickController;
        private readonly (string, BezierPointType) _deselectedBezierPointTuple;
        /// <summary>
        /// The same array instance is handed on for every undo and redo. It is stored without
        /// copying.
        /// </summary>
        private readonly string[] _deselectCmdIDs;
        private readonly BaseOption _preOption;
        /// <summary>
        /// Options after the operation. Only Redo reads it, through Clone.
        /// </summary>
        private readonly BaseOption _postOption;

        /// <summary>
        /// 构造函数初始化。
        /// </summary>
        /// <param name="pickController">拾取控制器。</param>
        /// <param name="deselectedBezierPointTuple">取消选择的贝塞尔点位元组。</param>
        /// <param name="deselectCmdIDs">取消选择的航点 ID 数组。</param>
        /// <param name="preOption">设计器操作之前的选项。</param>
        /// <param name="postOption">设计器操作之后的选项。</param>
        public ReduceCmdsInPackRecord(PickController pickController, (string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, BaseOption preOption, BaseOption postOption)
        {
            _pickController = pickController;
            _deselectedBezierPointTuple = deselectedBezierPointTuple;
            _deselectCmdIDs = deselectCmdIDs;
            _preOption = preOption;
            _postOption = postOption;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            // Sends a clone of the pre-operation option rather than the stored field, so this call
            // never hands out the field itself.
            _pickController.ReduceCmdsInPackUndo(_deselectedBezierPointTuple, _deselectCmdIDs, _preOption.Clone());
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Same pair and IDs as Undo. Only the cloned option differs, here taken from after the
            // operation.
            _pickController.ReduceCmdsInPackRedo(_deselectedBezierPointTuple, _deselectCmdIDs, _postOption.Clone());
        }

        public void OnRemove()
        {
            // 删除记录事件
        }

        public void OnException(Exception ex)
        {
            // Logs the exception message through the framework logger and does not rethrow it.
            Log.Error($"Execute 'increase packs record' failure, message: '{ex.Message}'.");
        }
    }
}
