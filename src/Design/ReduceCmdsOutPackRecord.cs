/*
 * Records removing waypoints that lie outside a pack from the selection. It holds the cleared
 * Bezier point pair, the removed waypoint IDs, and the editor options before and after the change.
 * Undo passes the IDs with a clone of the earlier option. Redo passes the same IDs with a clone of
 * the later option. PickController does the actual work in both directions.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;
using SyriLia.UndoRedoes;

namespace SolraDor.Design
{
    /// <summary>
    /// 取消包外航点历史记录。
    /// </summary>
    public sealed class ReduceCmdsOutPackRecord : IRecord
    {
        private readonly PickController _pickController;
        private readonly (string, BezierPointType) _deselectedBezierPointTuple;
        /// <summary>
        /// Kept by reference as the caller supplied it. Later changes to that array show up in undo
        /// and redo.
        /// </summary>
        private readonly string[] _deselectCmdIDs;
        /// <summary>
        /// Options before the operation, read only by Undo.
        /// </summary>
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
        /// <param name="preOption">设计器操作之前的选项。</param>
        /// <param name="postOption">设计器操作之后的选项。</param>
        public ReduceCmdsOutPackRecord(PickController pickController, (string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, BaseOption preOption, BaseOption postOption)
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
            // The controller receives _preOption.Clone(), so the stored field is never passed
            // directly.
            _pickController.ReduceCmdsOutPackUndo(_deselectedBezierPointTuple, _deselectCmdIDs, _preOption.Clone());
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Mirrors Undo with the same pair and IDs, but clones the post-operation option.
            _pickController.ReduceCmdsOutPackRedo(_deselectedBezierPointTuple, _deselectCmdIDs, _postOption.Clone());
        }

        public void OnRemove()
        {
            // 删除记录事件
        }

        public void OnException(Exception ex)
        {
            // Logs the message text only. The exception goes no further from here.
            Log.Error($"Execute 'reduce cmds out pack record' failure, message: '{ex.Message}'.");
        }
    }
}
