/*
 * Records a waypoint multi-select that spans several packs. It keeps the waypoints and packs that
 * were dropped, the waypoints and packs that were added, the cleared Bezier point pair, and the
 * options before and after. Undo and Redo pass all four arrays to PickController in exactly
 * mirrored order. Redo goes from dropped waypoints to dropped packs to added packs to added
 * waypoints, and Undo walks the same list backwards. The mirroring should be kept if a new array
 * is added.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;
using SyriLia.UndoRedoes;

namespace SolraDor.Design
{
    /// <summary>
    /// 跨包多选航点历史记录。
    /// </summary>
    public sealed class MultiCmdsAndPacksRecord : IRecord
    {
        private readonly PickController _pickController;
        private readonly (string, BezierPointType) _deselectedBezierPointTuple;
        private readonly string[] _deselectCmdIDs;
        private readonly string[] _deselectPackIDs;
        /// <summary>
        /// Packs added to the selection. Stored by reference as given.
        /// </summary>
        private readonly string[] _selectPackIDs;
        /// <summary>
        /// Waypoints added to the selection. Stored by reference as given.
        /// </summary>
        private readonly string[] _selectCmdIDs;
        private readonly BaseOption _preOption;
        /// <summary>
        /// Options after the operation, read only by Redo.
        /// </summary>
        private readonly BaseOption _postOption;

        /// <summary>
        /// 构造函数初始化。
        /// </summary>
        /// <param name="pickController">拾取控制器。</param>
        /// <param name="deselectedBezierPointTuple">取消选择的贝塞尔点位元组。</param>
        /// <param name="deselectCmdIDs">取消选择的航点 ID 数组。</param>
        /// <param name="deselectPackIDs">取消选择的航点包 ID 数组。</param>
        /// <param name="selectPackIDs">选择的航点包 ID 数组。</param>
        /// <param name="selectCmdIDs">选择的航点 ID 数组。</param>
        /// <param name="preOption">设计器操作之前的选项。</param>
        /// <param name="postOption">设计器操作之后的选项。</param>
        public MultiCmdsAndPacksRecord(PickController pickController, (string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, string[] deselectPackIDs, string[] selectPackIDs, string[] selectCmdIDs, BaseOption preOption, BaseOption postOption)
        {
            _pickController = pickController;
            _deselectedBezierPointTuple = deselectedBezierPointTuple;
            _deselectCmdIDs = deselectCmdIDs;
            _deselectPackIDs = deselectPackIDs;
            _selectPackIDs = selectPackIDs;
            _selectCmdIDs = selectCmdIDs;
            _preOption = preOption;
            _postOption = postOption;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            // Order: added waypoints, added packs, dropped packs, dropped waypoints. This is
            // Redo's order reversed. The controller gets a clone of the earlier option.
            _pickController.MultiCmdsAndPacksUndo(_deselectedBezierPointTuple, _selectCmdIDs, _selectPackIDs, _deselectPackIDs, _deselectCmdIDs, _preOption.Clone());
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Order: dropped waypoints, dropped packs, added packs, added waypoints, with a clone
            // of the later option.
            _pickController.MultiCmdsAndPacksRedo(_deselectedBezierPointTuple, _deselectCmdIDs, _deselectPackIDs, _selectPackIDs, _selectCmdIDs, _postOption.Clone());
        }

        public void OnRemove()
        {
            // 删除记录事件
        }

        public void OnException(Exception ex)
        {
            // Logs the exception message. The exception is not rethrown.
            Log.Error($"Execute 'multi cmds and packs record' failure, message: '{ex.Message}'.");
        }
    }
}
