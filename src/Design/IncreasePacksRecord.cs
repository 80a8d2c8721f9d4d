/*
 * Records adding whole waypoint packs to the current selection. It keeps the added pack IDs and
 * the editor options before and after. Undo sends the IDs with a clone of the earlier option to
 * PickController. Redo sends the same IDs with a clone of the later option. No waypoint or Bezier
 * point values are stored.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;
using SyriLia.UndoRedoes;

namespace SolraDor.Design
{
    /// <summary>
    /// 选择航点包历史记录。
    /// </summary>
    public sealed class IncreasePacksRecord : IRecord
    {
        private readonly PickController _pickController;
        /// <summary>
        /// Packs added to the selection. Stored as given, without copying.
        /// </summary>
        private readonly string[] _selectPackIDs;
        private readonly BaseOption _preOption;
        /// <summary>
        /// Options after the operation. Only Redo reads it.
        /// </summary>
        private readonly BaseOption _postOption;

        /// <summary>
        /// 构造函数初始化。
        /// </summary>
        /// <param name="pickController">拾取控制器。</param>
        /// <param name="selectPackIDs">选择的航点包 ID 数组。</param>
        /// <param name="preOption">设计器操作之前的选项。</param>
        /// <param name="postOption">设计器操作之后的选项。</param>
        public IncreasePacksRecord(PickController pickController, string[] selectPackIDs, BaseOption preOption, BaseOption postOption)
        {
            _pickController = pickController;
            _selectPackIDs = selectPackIDs;
            _preOption = preOption;
            _postOption = postOption;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            // Passes _preOption.Clone(), never the stored field.
            _pickController.IncreasePacksUndo(_selectPackIDs, _preOption.Clone());
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Same pack IDs as Undo, with the later option cloned.
            _pickController.IncreasePacksRedo(_selectPackIDs, _postOption.Clone());
        }

        public void OnRemove()
        {
            // 删除记录事件
        }

        public void OnException(Exception ex)
        {
            // Logs the exception message and does not rethrow.
            Log.Error($"Execute 'increase packs record' failure, message: '{ex.Message}'.");
        }
    }
}
