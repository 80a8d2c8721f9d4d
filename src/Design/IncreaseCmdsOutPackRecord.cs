/*
 * Records adding waypoints outside a pack to the current selection. It holds the added IDs and the
 * options before and after. Undo and Redo both pass the same ID array to PickController, with a
 * clone of the earlier or the later option. No cleared items are stored, since this operation only
 * adds to the selection.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;
using SyriLia.UndoRedoes;

namespace SolraDor.Design
{
    /// <summary>
    /// 选择包外航点的历史记录。
    /// </summary>
    public sealed class IncreaseCmdsOutPackRecord : IRecord
    {
        private readonly PickController _pickController;
        /// <summary>
        /// Waypoints added by the operation. The array reference is kept without copying.
        /// </summary>
        private readonly string[] _selectCmdIDs;
        /// <summary>
        /// Options before the operation, read only by Undo.
        /// </summary>
        private readonly BaseOption _preOption;
        private readonly BaseOption _postOption;

        /// <summary>
        /// 构造函数初始化。
        /// </summary>
        /// <param name="pickController">拾取控制器。</param>
        /// <param name="selectCmdIDs">选择的航点 ID 数组。</param>
        /// <param name="preOption">设计器操作之前的选项。</param>
        /// <param name="postOption">设计器操作之后的选项。</param>
        public IncreaseCmdsOutPackRecord(PickController pickController, string[] selectCmdIDs, BaseOption preOption, BaseOption postOption)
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
            // The controller receives a clone of the pre-operation option, not the field.
            _pickController.IncreaseCmdsOutPackUndo(_selectCmdIDs, _preOption.Clone());
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Same IDs, with a clone of the post-operation option.
            _pickController.IncreaseCmdsOutPackRedo(_selectCmdIDs, _postOption.Clone());
        }

        public void OnRemove()
        {
            // 删除记录事件
        }

        public void OnException(Exception ex)
        {
            // Logs the exception message only.
            Log.Error($"Execute 'increase cmds out pack record' failure, message: '{ex.Message}'.");
        }
    }
}
