/*
 * Records clearing a shape selection together with the shape point that was selected inside it.
 * Undo sends both IDs and a clone of the earlier option to PickController. Redo sends the two IDs
 * alone and in the opposite order. No Bezier pair, waypoints, packs or drone are stored.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;
using SyriLia.UndoRedoes;

namespace SolraDor.Design
{
    /// <summary>
    /// 取消选择队形的历史记录。
    /// </summary>
    public sealed class DeselectShapeRecord : IRecord
    {
        private readonly PickController _pickController;
        /// <summary>
        /// Shape point cleared together with the shape.
        /// </summary>
        private readonly int _deselectShapePointID;
        /// <summary>
        /// Shape cleared by this operation.
        /// </summary>
        private readonly int _deselectShapeID;
        /// <summary>
        /// Options from before the operation. Only Undo uses it.
        /// </summary>
        private readonly BaseOption _preOption;

        /// <summary>
        /// 构造函数初始化。
        /// </summary>
        /// <param name="pickController">拾取控制器。</param>
        /// <param name="deselectShapePointID">取消选择的无人机点位 ID。</param>
        /// <param name="deselectShapeID">取消选择的队形 ID。</param>
        /// <param name="preOption">设计器操作之前的选项。</param>
        public DeselectShapeRecord(PickController pickController, int deselectShapePointID, int deselectShapeID, BaseOption preOption)
        {
            _pickController = pickController;
            _deselectShapePointID = deselectShapePointID;
            _deselectShapeID = deselectShapeID;
            _preOption = preOption;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            // Shape before point, the reverse of Redo. The controller gets _preOption.Clone(), not
            // the field.
            _pickController.DeselectShapeUndo(_deselectShapeID, _deselectShapePointID, _preOption.Clone());
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Point before shape. No option is passed.
            _pickController.DeselectShapeRedo(_deselectShapePointID, _deselectShapeID);
        }

        public void OnRemove()
        {
            // 删除记录事件
        }

        public void OnException(Exception ex)
        {
            // Logs the exception message only.
            Log.Error($"Execute 'deselect shape record' failure, message: '{ex.Message}'.");
        }
    }
}
