/*
 * Records a click that selects a single drone and clears any earlier selection: a Bezier point
 * pair, waypoint and pack arrays, a drone, a shape point and a shape. Undo and Redo hand these
 * values unchanged to PickController. The record keeps only the option from before the operation,
 * so Redo passes IDs alone. Every field is readonly and is set once in the constructor.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;
using SyriLia.UndoRedoes;

namespace SolraDor.Design
{
    /// <summary>
    /// 单选无人机历史记录。
    /// </summary>
    public sealed class SingleSelectDroneRecord : IRecord
    {
        private readonly PickController _pickController;
        private readonly (string, BezierPointType) _deselectedBezierPointTuple;
        /// <summary>
        /// Waypoint IDs cleared by the click. The array reference is kept as given.
        /// </summary>
        private readonly string[] _deselectCmdIDs;
        /// <summary>
        /// Pack IDs cleared by the click. Stored without copying.
        /// </summary>
        private readonly string[] _deselectPackIDs;
        private readonly int _deselectDroneID;
        private readonly int _deselectShapePointID;
        private readonly int _deselectShapeID;
        /// <summary>
        /// Drone chosen by this operation. _deselectDroneID above is the drone it replaced.
        /// </summary>
        private readonly int _selectDroneID;
        private readonly BaseOption _preOption;

        /// <summary>
        /// 构造函数初始化。
        /// </summary>
        /// <param name="pickController">拾取控制器。</param>
        /// <param name="deselectedBezierPointTuple">取消选择的贝塞尔点位元组。</param>
        /// <param name="deselectCmdIDs">取消选择的航点指令 ID 数组。</param>
        /// <param name="deselectPackIDs">取消选择的航点包 ID 数组。</param>
        /// <param name="deselectDroneID">取消选择的无人机 ID。</param>
        /// <param name="deselectShapePointID">取消选择的无人机点位 ID。</param>
        /// <param name="deselectShapeID">取消选择的队形 ID。</param>
        /// <param name="selectDroneID">选择的无人机 ID。</param>
        /// <param name="preOption">设计器操作之前的选项。</param>
        public SingleSelectDroneRecord(PickController pickController, (string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, string[] deselectPackIDs, int deselectDroneID, int deselectShapePointID, int deselectShapeID, int selectDroneID, BaseOption preOption)
        {
            _pickController = pickController;
            _deselectedBezierPointTuple = deselectedBezierPointTuple;
            _deselectCmdIDs = deselectCmdIDs;
            _deselectPackIDs = deselectPackIDs;
            _deselectDroneID = deselectDroneID;
            _deselectShapePointID = deselectShapePointID;
            _deselectShapeID = deselectShapeID;
            _selectDroneID = selectDroneID;
            _preOption = preOption;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            // The newly selected drone comes first, then the cleared items from shape inward to
            // the curve point, the reverse of Redo. The controller gets _preOption.Clone().
            _pickController.SingleSelectDroneUndo(_deselectedBezierPointTuple, _selectDroneID, _deselectShapeID, _deselectShapePointID, _deselectDroneID, _deselectPackIDs, _deselectCmdIDs, _preOption.Clone());
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Cleared items from curve point out to shape, then the drone to select. No option is
            // sent.
            _pickController.SingleSelectDroneRedo(_deselectedBezierPointTuple, _deselectCmdIDs, _deselectPackIDs, _deselectDroneID, _deselectShapePointID, _deselectShapeID, _selectDroneID);
        }

        public void OnRemove()
        {
            // 删除记录事件
        }

        public void OnException(Exception ex)
        {
            // Logs the exception message. It is not rethrown.
            Log.Error($"Execute 'single select drone record' failure, message: '{ex.Message}'.");
        }
    }
}
