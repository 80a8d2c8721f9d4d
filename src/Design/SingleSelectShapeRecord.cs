/*
 * Records one click that selects a single shape, together with everything that click cleared: a
 * Bezier point pair, waypoint and pack ID arrays, a drone, a shape point and a previously selected
 * shape. Undo and Redo pass these stored values unchanged to PickController, which restores or
 * reapplies the selection. The record itself only holds the values between calls. Only the option
 * from before the operation is kept, so Redo sends IDs alone. Every field is readonly and is set
 * once in the constructor.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;
using SyriLia.UndoRedoes;

namespace SolraDor.Design
{
    /// <summary>
    /// 单选队形历史记录。
    /// </summary>
    public sealed class SingleSelectShapeRecord : IRecord
    {
        private readonly PickController _pickController;
        /// <summary>
        /// Pair of a string and a BezierPointType that the click cleared. It is passed as one value
        /// to both directions.
        /// </summary>
        private readonly (string, BezierPointType) _deselectedBezierPointTuple;
        /// <summary>
        /// The arrays are stored as given and are not copied. If the caller later changes them,
        /// undo and redo pass those changes on.
        /// </summary>
        private readonly string[] _deselectCmdIDs;
        private readonly string[] _deselectPackIDs;
        private readonly int _deselectDroneID;
        private readonly int _deselectShapePointID;
        private readonly int _deselectShapeID;
        private readonly int _selectShapeID;
        /// <summary>
        /// Editor options from before the operation. Only Undo reads it, and always through Clone.
        /// </summary>
        private readonly BaseOption _preOption;

        /// <summary>
        /// 构造函数初始化。
        /// </summary>
        /// <param name="pickController">拾取控制器。</param>
        /// <param name="deselectedBezierPointTuple">取消选择的贝塞尔点位元组。</param>
        /// <param name="deselectCmdIDs">取消选择的航点指令 ID。</param>
        /// <param name="deselectPackIDs">取消选择的航点包 ID。</param>
        /// <param name="deselectDroneID">取消选择的无人机 ID。</param>
        /// <param name="deselectShapePointID">取消选择的无人机点位 ID。</param>
        /// <param name="deselectShapeID">取消选择的队形 ID。</param>
        /// <param name="selectShapeID">选择的队形 ID。</param>
        /// <param name="preOption">设计器操作之前的选项。</param>
        public SingleSelectShapeRecord(PickController pickController, (string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, string[] deselectPackIDs, int deselectDroneID, int deselectShapePointID, int deselectShapeID, int selectShapeID, BaseOption preOption)
        {
            // Nothing is checked here. Null arrays or a null option are stored as they are and
            // reach the controller, or Clone, later.
            _pickController = pickController;
            _deselectedBezierPointTuple = deselectedBezierPointTuple;
            _deselectCmdIDs = deselectCmdIDs;
            _deselectPackIDs = deselectPackIDs;
            _deselectDroneID = deselectDroneID;
            _deselectShapePointID = deselectShapePointID;
            _deselectShapeID = deselectShapeID;
            _selectShapeID = selectShapeID;
            _preOption = preOption;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            // The newly selected shape comes first, then the cleared items in the reverse of
            // Redo's order. The controller gets _preOption.Clone(), never the field itself.
            _pickController.SingleSelectShapeUndo(_deselectedBezierPointTuple, _selectShapeID, _deselectShapeID, _deselectShapePointID, _deselectDroneID, _deselectPackIDs, _deselectCmdIDs, _preOption.Clone());
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Cleared items run from the curve point out to the old shape, then the shape to
            // select. No option is passed in this direction.
            _pickController.SingleSelectShapeRedo(_deselectedBezierPointTuple, _deselectCmdIDs, _deselectPackIDs, _deselectDroneID, _deselectShapePointID, _deselectShapeID, _selectShapeID);
        }

        public void OnRemove()
        {
            // 删除记录事件
        }

        public void OnException(Exception ex)
        {
            // Only the exception message is logged. Nothing is rethrown from here.
            Log.Error($"Execute 'single select shape record' failure, message: '{ex.Message}'.");
        }
    }
}
