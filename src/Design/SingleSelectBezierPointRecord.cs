/*
 * Records selecting a single Bezier curve point. It holds the pair that was active before and the
 * pair chosen after, plus the waypoint single-select record that belongs to the same click. Both
 * directions pass all three to PickController in the same argument order. Only the method called
 * tells undo from redo. This record stores no editor options of its own.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;
using SyriLia.UndoRedoes;

namespace SolraDor.Design
{
	/// <summary>
	/// 单选贝塞尔点位的历史记录
	/// </summary>
	public sealed class SingleSelectBezierPointRecord : IRecord
	{
		/// <summary>
		/// 拾取点组件
		/// </summary>
		private readonly PickController _pickController;

		/// <summary>
		/// 航点指令
		/// </summary>
		private readonly SingleSelectCmdRecord _singleSelectCmdRecord;

		/// <summary>
		/// 操作前的贝塞尔点类型
		/// </summary>
		private readonly (string, BezierPointType) _preBezierPointTuple;

		/// <summary>
		/// 操作后的贝塞尔点类型
		/// </summary>
		private readonly (string, BezierPointType) _postBezierPointTuple;

		/// <summary>
		/// 构造函数
		/// </summary>
        public SingleSelectBezierPointRecord(PickController pickController, SingleSelectCmdRecord singleSelectCmdRecord, (string, BezierPointType) preBezierPointTuple, (string, BezierPointType) postBezierPointTuple)
		{
			_pickController = pickController;
			// Another history record held by reference. Its own Undo and Redo are not called from
			// here; it is only passed to the controller.
			_singleSelectCmdRecord = singleSelectCmdRecord;
			_preBezierPointTuple = preBezierPointTuple;
			_postBezierPointTuple = postBezierPointTuple;
		}

		/// <summary>
		/// 撤销操作
		/// </summary>
		public void Undo()
		{
            // Pre-pair, then post-pair, the same order Redo uses. The controller method alone
            // decides which pair to return to.
            _pickController.SingleSelectBezierPointUndo(_singleSelectCmdRecord, _preBezierPointTuple, _postBezierPointTuple);
		}

		/// <summary>
		/// 重做操作
		/// </summary>
		public void Redo()
		{
            // Same three arguments as Undo, in the same order.
            _pickController.SingleSelectBezierPointRedo(_singleSelectCmdRecord, _preBezierPointTuple, _postBezierPointTuple);
		}

		public void OnRemove()
		{
			// 删除记录事件
		}

		public void OnException(Exception ex)
		{
            // Logs the exception message only.
            Log.Error($"Execute 'single select bezier point record' failure, message: '{ex.Message}'.");
		}
	}
}
