/*
 * Records one deselection that removes both waypoints and packs from the selection and also clears
 * a Bezier point pair. It stores the option from before and after the change. Undo calls
 * PickController with the packs listed first and a clone of the earlier option. Redo lists the
 * waypoints first and uses a clone of the later option. The same arrays serve both directions on
 * every call.
 */
using System;
using UnityEngine;
using UnityGameFramework.Runtime;
using SyriLia.UndoRedoes;

namespace SolraDor.Design
{
    /// <summary>
    /// 取消航点和包历史记录。
    /// </summary>
    public sealed class ReduceCmdsAndPacksRecord : IRecord
    {
        private readonly PickController _pickController;
        private readonly (string, BezierPointType) _deselectedBezierPointTuple;
        /// <summary>
        /// Waypoint IDs removed by the operation. The array reference is kept as given.
        /// </summary>
        private readonly string[] _deselectCmdIDs;
        /// <summary>
        /// Pack IDs removed by the operation. The array reference is kept as given.
        /// </summary>
        private readonly string[] _deselectPackIDs;
        private readonly BaseOption _preOption;
        private readonly BaseOption _postOption;

        /// <summary>
        /// 构造函数初始化。
        /// </summary>
        /// <param name="pickController">拾取控制器。</param>
        /// <param name="deselectedBezierPointTuple">取消选择的贝塞尔点位元组。</param>
        /// <param name="deselectCmdIDs">取消选择的航点 ID 数组。</param>
        /// <param name="deselectPackIDs">取消选择的航点包 ID 数组。</param>
        /// <param name="preOption">设计器操作之前的选项。</param>
        /// <param name="postOption">设计器操作之后的选项。</param>
        public ReduceCmdsAndPacksRecord(PickController pickController, (string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, string[] deselectPackIDs, BaseOption preOption, BaseOption postOption)
        {
            _pickController = pickController;
            _deselectedBezierPointTuple = deselectedBezierPointTuple;
            _deselectCmdIDs = deselectCmdIDs;
            _deselectPackIDs = deselectPackIDs;
            _preOption = preOption;
            _postOption = postOption;
        }

        /// <summary>
        /// 撤销操作。
        /// </summary>
        public void Undo()
        {
            // Packs before waypoints, the reverse of Redo's order. The controller gets
            // _preOption.Clone() rather than the field.
            _pickController.ReduceCmdsAndPacksUndo(_deselectedBezierPointTuple, _deselectPackIDs, _deselectCmdIDs, _preOption.Clone());
        }

        /// <summary>
        /// 重做操作。
        /// </summary>
        public void Redo()
        {
            // Waypoints before packs, with a clone of the option from after the operation.
            _pickController.ReduceCmdsAndPacksRedo(_deselectedBezierPointTuple, _deselectCmdIDs, _deselectPackIDs, _postOption.Clone());
        }

        public void OnRemove()
        {
            // 删除记录事件
        }

        public void OnException(Exception ex)
        {
            // Logs the exception message only. Nothing is rethrown.
            Log.Error($"Execute 'reduce cmds and packs record' failure, message: '{ex.Message}'.");
        }
    }
}
