/*
 * Records selecting a single waypoint pack, along with the drone it is selected under and
 * everything the click cleared: a Bezier point pair, waypoint and pack arrays, a drone, a shape
 * point and a shape. Undo and Redo pass these values to PickController. Only the pre-operation
 * option exists, so Redo sends IDs only. All values are fixed at construction.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;
using SyriLia.UndoRedoes;

namespace SolraDor.Design
{
    /// <summary>
    /// 单选航点包历史记录。
    /// </summary>
    public sealed class SingleSelectPackRecord : IRecord
    {
        private readonly PickController _pickController;
        private readonly (string, BezierPointType) _deselectedBezierPointTuple;
        private readonly string[] _deselectCmdIDs;
        /// <summary>
        /// Packs that were selected before this click. The array is stored by reference.
        /// </summary>
        private readonly string[] _deselectPackIDs;
        private readonly int _deselectDroneID;
        private readonly int _deselectShapePointID;
        private readonly int _deselectShapeID;
        /// <summary>
        /// Drone passed with the selected pack in both directions.
        /// </summary>
        private readonly int _selectDroneID;
        /// <summary>
        /// Pack chosen by this operation. It is a single ID, unlike the cleared pack array.
        /// </summary>
        private readonly string _selectPackID;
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
        /// <param name="selectPackID">选择的航点包 ID。</param>
        /// <param name="preOption">设计器操作之前的选项。</param>
        public SingleSelectPackRecord(PickController pickController, (string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, string[] deselectPackIDs, int deselectDroneID, int deselectShapePointID, int deselectShapeID, int selectDroneID, string selectPackID, BaseOption preOption)
        {
            _pickController = pickController;
            _deselectedBezierPointTuple = deselectedBezierPointTuple;
            _deselectCmdIDs = deselectCmdIDs;
            _deselectPackIDs = deselectPackIDs;
            _deselectDroneID = deselectDroneID;
            _deselectShapePointID = deselectShapePointID;
            _deselectShapeID = deselectShapeID;
            _selectDroneID = selectDroneID;
            _selectPackID = selectPackID;
            _preOption = preOption;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            // Order: selected pack, its drone, then cleared items from shape inward to the curve
            // point. This reverses Redo's list. The controller gets a clone of the earlier option.
            _pickController.SingleSelectPackUndo(_deselectedBezierPointTuple, _selectPackID, _selectDroneID, _deselectShapeID, _deselectShapePointID, _deselectDroneID, _deselectPackIDs, _deselectCmdIDs, _preOption.Clone());
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Cleared items from curve point out to shape, then drone and pack. No option is
            // passed.
            _pickController.SingleSelectPackRedo(_deselectedBezierPointTuple, _deselectCmdIDs, _deselectPackIDs, _deselectDroneID, _deselectShapePointID, _deselectShapeID, _selectDroneID, _selectPackID);
        }

        public void OnRemove()
        {
            // 删除记录事件
        }

        public void OnException(Exception ex)
        {
            // Writes the exception message to the log without rethrowing.
            Log.Error($"Execute 'single select pack record' failure, message: '{ex.Message}'.");
        }
    }
}
