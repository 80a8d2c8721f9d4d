/*
 * Records clearing a drone selection, together with the waypoint and pack arrays and the Bezier
 * point pair that were cleared with it. Undo passes these values and a clone of the earlier option
 * to PickController. Redo passes the same values without an option. The two directions list the
 * values in reverse order. Fields are readonly and set once.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;
using SyriLia.UndoRedoes;

namespace SolraDor.Design
{
    /// <summary>
    /// 取消无人机历史记录。
    /// </summary>
    public sealed class DeselectDroneRecord : IRecord
    {
        private readonly PickController _pickController;
        private readonly (string, BezierPointType) _deselectedBezierPointTuple;
        /// <summary>
        /// Waypoint IDs cleared with the drone. The array is kept as given.
        /// </summary>
        private readonly string[] _deselectCmdIDs;
        /// <summary>
        /// Pack IDs cleared with the drone. The array is kept as given.
        /// </summary>
        private readonly string[] _deselectPackIDs;
        /// <summary>
        /// Drone whose selection was cleared.
        /// </summary>
        private readonly int _deselectDroneID;
        private readonly BaseOption _preOption;

        /// <summary>
        /// 构造函数初始化。
        /// </summary>
        /// <param name="pickController">拾取控制器。</param>
        /// <param name="deselectedBezierPointTuple">取消选择的贝塞尔点位元组。</param>
        /// <param name="deselectCmdIDs">取消选择的航点指令 ID 数组。</param>
        /// <param name="deselectPackIDs">取消选择的航点包 ID 数组。</param>
        /// <param name="deselectDroneID">取消选择的无人机 ID。</param>
        /// <param name="preOption">设计器操作之前的选项。</param>
        public DeselectDroneRecord(PickController pickController, (string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, string[] deselectPackIDs, int deselectDroneID, BaseOption preOption)
        {
            _pickController = pickController;
            _deselectedBezierPointTuple = deselectedBezierPointTuple;
            _deselectCmdIDs = deselectCmdIDs;
            _deselectPackIDs = deselectPackIDs;
            _deselectDroneID = deselectDroneID;
            _preOption = preOption;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            // Drone, then packs, then waypoints, Redo's order reversed, with a clone of the
            // pre-operation option.
            _pickController.DeselectDroneUndo(_deselectedBezierPointTuple, _deselectDroneID, _deselectPackIDs, _deselectCmdIDs, _preOption.Clone());
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Waypoints, packs, then drone. No option is passed in this direction.
            _pickController.DeselectDroneRedo(_deselectedBezierPointTuple, _deselectCmdIDs, _deselectPackIDs, _deselectDroneID);
        }

        public void OnRemove()
        {
            // 删除记录事件
        }

        public void OnException(Exception ex)
        {
            // Logs the exception message without rethrowing.
            Log.Error($"Execute 'deselect drone record' failure, message: '{ex.Message}'.");
        }
    }
}
