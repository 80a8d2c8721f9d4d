/*
 * Records a multi-select of waypoints inside a pack, which replaces an earlier waypoint selection
 * and clears a Bezier point pair. It holds both the removed and the added waypoint IDs plus the
 * options before and after. Undo and Redo send both arrays to PickController in swapped order and
 * with different options. Together they let the selection switch between the old set and the new
 * set.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;
using SyriLia.UndoRedoes;

namespace SolraDor.Design
{
    /// <summary>
    /// 多选包内航点历史记录。
    /// </summary>
    public sealed class MultiCmdsInPackRecord : IRecord
    {
        private readonly PickController _pickController;
        private readonly (string, BezierPointType) _deselectedBezierPointTuple;
        /// <summary>
        /// Waypoints that were selected before and were dropped by this operation. Stored without
        /// copying.
        /// </summary>
        private readonly string[] _deselectCmdIDs;
        /// <summary>
        /// Waypoints added by this operation. Stored without copying.
        /// </summary>
        private readonly string[] _selectCmdIDs;
        private readonly BaseOption _preOption;
        private readonly BaseOption _postOption;

        /// <summary>
        /// 构造函数初始化。
        /// </summary>
        /// <param name="pickController">拾取控制器。</param>
        /// <param name="deselectedBezierPointTuple">取消选择的贝塞尔点位元组。</param>
        /// <param name="deselectCmdIDs">取消选择的航点 ID 数组。</param>
        /// <param name="selectCmdIDs">选择的航点 ID 数组。</param>
        /// <param name="preOption">设计器操作之前的选项。</param>
        /// <param name="postOption">设计器操作之后的选项。</param>
        public MultiCmdsInPackRecord(PickController pickController, (string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, string[] selectCmdIDs, BaseOption preOption, BaseOption postOption)
        {
            _pickController = pickController;
            _deselectedBezierPointTuple = deselectedBezierPointTuple;
            _deselectCmdIDs = deselectCmdIDs;
            _selectCmdIDs = selectCmdIDs;
            _preOption = preOption;
            _postOption = postOption;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            // The newly selected IDs come first, then the dropped ones, with a clone of the
            // pre-operation option. This is the mirror of Redo.
            _pickController.MultiCmdsInPackUndo(_deselectedBezierPointTuple, _selectCmdIDs, _deselectCmdIDs, _preOption.Clone());
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // The dropped IDs come first, then the newly selected ones, with a clone of the
            // post-operation option.
            _pickController.MultiCmdsInPackRedo(_deselectedBezierPointTuple, _deselectCmdIDs, _selectCmdIDs, _postOption.Clone());
        }

        public void OnRemove()
        {
            // 删除记录事件
        }

        public void OnException(Exception ex)
        {
            // Logs the exception message and does not rethrow.
            Log.Error($"Execute 'multi cmds in pack record' failure, message: '{ex.Message}'.");
        }
    }
}
