/*
 * Records adding waypoints inside a pack to the current selection. It keeps the added IDs and the
 * editor options before and after. Undo passes the IDs with a clone of the earlier option, and
 * Redo passes the same IDs with a clone of the later one. Nothing was cleared by this operation,
 * so no Bezier pair or deselect arrays are stored.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;
using SyriLia.UndoRedoes;

namespace SolraDor.Design
{
    /// <summary>
    /// 选择包内航点的历史记录。
    /// </summary>
    public sealed class IncreaseCmdsInPackRecord : IRecord
    {
        private readonly PickController _pickController;
        /// <summary>
        /// Waypoints added to the selection. Stored by reference, so later changes by the caller
        /// reach both directions.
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
        /// <param name="selectCmdIDs">选择的航点 ID 数组。</param>
        /// <param name="preOption">设计器操作之前的选项。</param>
        /// <param name="postOption">设计器操作之后的选项。</param>
        public IncreaseCmdsInPackRecord(PickController pickController, string[] selectCmdIDs, BaseOption preOption, BaseOption postOption)
        {
            _pickController = pickController;
            _selectCmdIDs = selectCmdIDs;
            _preOption = preOption;
            _postOption = postOption;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            // Passes _preOption.Clone() so the stored field itself is never handed over.
            _pickController.IncreaseCmdsInPackUndo(_selectCmdIDs, _preOption.Clone());
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Same IDs as Undo. Only the option source changes.
            _pickController.IncreaseCmdsInPackRedo(_selectCmdIDs, _postOption.Clone());
        }

        public void OnRemove()
        {
            // 删除记录事件
        }

        public void OnException(Exception ex)
        {
            // Logs the exception message. It is not rethrown.
            Log.Error($"Execute 'increase cmds in pack record' failure, message: '{ex.Message}'.");
        }
    }
}
