/*
 * Records selecting a single point of a shape, together with what that click cleared: a Bezier
 * point pair, waypoint and pack arrays, a drone, an earlier shape point and an earlier shape. It
 * also stores the shape that the new point belongs to. Undo and Redo forward these fixed values to
 * PickController. Only the option from before the operation is kept, so Redo sends IDs without any
 * option. Fields are readonly and set once in the constructor.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;
using SyriLia.UndoRedoes;

namespace SolraDor.Design
{
	/// <summary>
    /// 单选队形点位的历史记录。
	/// </summary>
	public sealed class SingleSelectShapePointRecord : IRecord
	{
        private readonly PickController _pickController;
        private readonly (string, BezierPointType) _deselectedBezierPointTuple;
        /// <summary>
        /// Waypoint IDs cleared by the click. The array is stored without copying.
        /// </summary>
        private readonly string[] _deselectCmdIDs;
        private readonly string[] _deselectPackIDs;
        private readonly int _deselectDroneID;
        /// <summary>
        /// Shape point that was selected before and was cleared.
        /// </summary>
        private readonly int _deselectShapePointID;
        private readonly int _deselectShapeID;
        private readonly int _selectShapeID;
        /// <summary>
        /// Shape point chosen by this operation. It is paired with _selectShapeID above.
        /// </summary>
        private readonly int _selectShapePointID;
        /// <summary>
        /// Options from before the operation. Undo is the only reader.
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
        /// <param name="selectShapePointID">选择的队形点位 ID。</param>
        /// <param name="preOption">设计器操作之前的选项。</param>
        public SingleSelectShapePointRecord(PickController pickController, (string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, string[] deselectPackIDs, int deselectDroneID, int deselectShapePointID, int deselectShapeID, int selectShapeID, int selectShapePointID, BaseOption preOption)
        {
            _pickController = pickController;
            _deselectedBezierPointTuple = deselectedBezierPointTuple;
            _deselectCmdIDs = deselectCmdIDs;
            _deselectPackIDs = deselectPackIDs;
            _deselectDroneID = deselectDroneID;
            _deselectShapePointID = deselectShapePointID;
            _deselectShapeID = deselectShapeID;
            _selectShapeID = selectShapeID;
            _selectShapePointID = selectShapePointID;
            _preOption = preOption;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            // The new point and its shape come first, then the cleared items in the reverse of
            // Redo's order. The controller receives _preOption.Clone(), not the field.
            _pickController.SingleSelectShapePointUndo(_deselectedBezierPointTuple, _selectShapePointID, _selectShapeID, _deselectShapeID, _deselectShapePointID, _deselectDroneID, _deselectPackIDs, _deselectCmdIDs, _preOption.Clone());
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Cleared items run from the curve point out to the old shape, then the shape and
            // point to select. No option is passed.
            _pickController.SingleSelectShapePointRedo(_deselectedBezierPointTuple, _deselectCmdIDs, _deselectPackIDs, _deselectDroneID, _deselectShapePointID, _deselectShapeID, _selectShapeID, _selectShapePointID);
        }

        public void OnRemove()
        {
            // 删除记录事件
        }

        public void OnException(Exception ex)
        {
            // Only the exception message is logged. It is not rethrown.
            Log.Error($"Execute 'single select shape point record' failure, message: '{ex.Message}'.");
        }
	}
}
