/*
 * Records clearing the selection of one shape point. It keeps only that point's ID and the editor
 * options from before. Undo hands the ID and a clone of those options to PickController. Redo
 * sends the ID alone. No Bezier pair, waypoints, packs or drone are involved.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;
using SyriLia.UndoRedoes;

namespace SolraDor.Design
{
    /// <summary>
    /// 取消选择队形点位的历史记录。
    /// </summary>
    public sealed class DeselectShapePointRecord : IRecord
    {
        private readonly PickController _pickController;
        /// <summary>
        /// The one shape point this record restores or clears again.
        /// </summary>
        private readonly int _deselectShapePointID;
        /// <summary>
        /// Options from before the operation. Only Undo uses it.
        /// </summary>
        private readonly BaseOption _preOption;

        /// <summary>
        /// 构造函数初始化。
        /// </summary>
        /// <param name="pickController">拾取控制器。</param>
        /// <param name="deselectShapePointID">取消选择的队形点位 ID。</param>
        /// <param name="preOption">设计器操作之前的选项。</param>
        public DeselectShapePointRecord(PickController pickController, int deselectShapePointID, BaseOption preOption)
        {
            _pickController = pickController;
            _deselectShapePointID = deselectShapePointID;
            _preOption = preOption;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            // Passes a clone of the earlier option, never the stored field.
            _pickController.DeselectShapePointUndo(_deselectShapePointID, _preOption.Clone());
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Passes only the point ID. No option is given in this direction.
            _pickController.DeselectShapePointRedo(_deselectShapePointID);
        }

        public void OnRemove()
        {
            // 删除记录事件
        }

        public void OnException(Exception ex)
        {
            // Logs the exception message and rethrows nothing.
            Log.Error($"Execute 'deselect shape point record' failure, message: '{ex.Message}'.");
        }
    }
}
