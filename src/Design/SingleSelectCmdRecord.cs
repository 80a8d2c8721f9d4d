/*
 * Records selecting a single waypoint, with the pack and drone it is selected under and everything
 * the click cleared: a Bezier point pair, waypoint and pack arrays, a drone, a shape point and a
 * shape. Of the single-select records, this is the only one that stores options both before and
 * after, so Redo also sends an option. A SingleSelectBezierPointRecord can hold an instance of
 * this class and passes it to PickController. Fields are readonly and set once.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;
using SyriLia.UndoRedoes;

namespace SolraDor.Design
{
	/// <summary>
    /// 单选航点指令的历史记录。
	/// </summary>
	public sealed class SingleSelectCmdRecord : IRecord
	{
		private readonly PickController _pickController;
		private readonly (string, BezierPointType) _deselectedBezierPointTuple;
		/// <summary>
		/// Waypoints selected before this click. Stored without copying.
		/// </summary>
		private readonly string[] _deselectCmdIDs;
		private readonly string[] _deselectPackIDs;
        private readonly int _deselectDroneID;
        private readonly int _deselectShapePointID;
        private readonly int _deselectShapeID;
        /// <summary>
        /// Drone under which the pack and waypoint below are selected.
        /// </summary>
        private readonly int _selectDroneID;
		private readonly string _selectPackID;
		/// <summary>
		/// Waypoint chosen by this operation, paired with _selectPackID.
		/// </summary>
		private readonly string _selectCmdID;
		private readonly BaseOption _preOption;
		/// <summary>
		/// Options after the operation, used only by Redo.
		/// </summary>
		private readonly BaseOption _postOption;

		/// <summary>
		/// 构造函数
		/// </summary>
		/// <param name="pickController">拾取控制器。</param>
		/// <param name="deselectedBezierPointTuple">取消选择的贝塞尔点位</param>
		/// <param name="deselectCmdIDs">取消选择的航点指令 ID 数组。</param>
		/// <param name="deselectPackIDs">取消选择的航点包 ID 数组。</param>
        /// <param name="deselectDroneID">取消选择的无人机 ID。</param>
        /// <param name="deselectShapePointID">取消选择的无人机点位 ID。</param>
		/// <param name="deselectShapeID">取消选择的队形 ID。</param>
		/// <param name="selectDroneID">选择的无人机 ID</param>
		/// <param name="selectPackID">选择的航点包 ID。</param>
		/// <param name="selectCmdID">选择的航点指令 ID。</param>
		/// <param name="preOption">设计器操作之前的选项。</param>
		/// <param name="postOption">设计器操作之后的选项。</param>
		public SingleSelectCmdRecord(PickController pickController, (string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, string[] deselectPackIDs, int deselectDroneID, int deselectShapePointID, int deselectShapeID, int selectDroneID, string selectPackID, string selectCmdID, BaseOption preOption, BaseOption postOption)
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
			_selectCmdID = selectCmdID;
			_preOption = preOption;
			_postOption = postOption;
		}

		/// <summary>
		/// 撤销操作
		/// </summary>
		public void Undo()
		{
            // Waypoint, pack, drone, then cleared items from shape inward to the curve point. This
            // is Redo's order reversed. The controller gets a clone of the earlier option.
            _pickController.SingleSelectCmdUndo(_deselectedBezierPointTuple, _selectCmdID, _selectPackID, _selectDroneID, _deselectShapeID, _deselectShapePointID, _deselectDroneID, _deselectPackIDs, _deselectCmdIDs, _preOption.Clone());
		}

		/// <summary>
		/// 重做操作
		/// </summary>
		public void Redo()
		{
            // Cleared items from curve point out to shape, then drone, pack and waypoint, with a
            // clone of the later option.
            _pickController.SingleSelectCmdRedo(_deselectedBezierPointTuple, _deselectCmdIDs, _deselectPackIDs, _deselectDroneID, _deselectShapePointID, _deselectShapeID, _selectDroneID, _selectPackID, _selectCmdID, _postOption.Clone());
		}

		public void OnRemove()
		{
			// 删除记录事件
		}

		public void OnException(Exception ex)
		{
			// Logs only the exception message. Nothing is rethrown.
			Log.Error($"Execute 'single select cmd record' failure, message: '{ex.Message}'.");
		}
	}
}
