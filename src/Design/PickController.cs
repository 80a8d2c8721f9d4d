/*
 * Holds the editor's current selection and keeps the drone, shape and command controllers, the
 * editing forms and the edit option in step with it. The selection is one drone, one shape, one
 * shape point, lists of command and pack IDs, and one curve control point. Each public change
 * first builds a record through its Get...Record method, which snapshots the prior state and
 * returns null when nothing would change. The change is then applied by calling the record's Redo,
 * and the record is optionally stored in the shared record container. Redo and Undo methods replay
 * it through private ...Only helpers and end by storing an option and passing it to
 * ResetEditOptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyriLia.UndoRedoes;
using UnityGameFramework.Runtime;

namespace SolraDor.Design
{
    /// <summary>
    /// A plain class with no base type. It is built with the design procedure, which supplies every
    /// controller it drives, and with the record container that receives its undoable steps. All
    /// scene and form effects of a selection change go through those controllers, never directly.
    /// </summary>
    public class PickController
    {
        #region 字段 & 属性

        /// <summary>
        /// Source of the drone, shape and command controllers, the UI controller and
        /// ResetEditOptions. Every visible effect of a selection change, such as highlighting,
        /// opening forms and refreshing the edit panel, is reached through this reference.
        /// </summary>
        private readonly ProcedureDesign _procedureDesign;
        /// <summary>
        /// Undo history that the public operations push records into when isRecord is true. A
        /// record that is built and applied but not passed here changes the selection without
        /// becoming an undo step.
        /// </summary>
        private readonly RecordContainer _desRecordContainer;
        /// <summary>
        /// The value -1 means no drone is selected. Only one drone can be selected at a time, and
        /// every drone check in this class compares against this sentinel.
        /// </summary>
        private int _selectedDroneID;
        /// <summary>
        /// The value -1 means no shape is selected. Releasing a shape also releases its point in
        /// every path that deselects a shape.
        /// </summary>
        private int _selectedShapeID;
        /// <summary>
        /// The value -1 means no shape point is selected. A point is always shown together with its
        /// owner shape ID, which callers pass in beside it.
        /// </summary>
        private int _selectedShapePointID;
        /// <summary>
        /// Selected commands both inside and outside packs share this one list. The CmdController
        /// helpers GetSelectedCmdIDsInPacks and GetSelectedCmdIDsOutPack split it when options are
        /// built. Select paths append with AddRange and no duplicate check, while deselect paths
        /// remove one occurrence per ID.
        /// </summary>
        private readonly List<string> _selectedCmdIDList;
        /// <summary>
        /// Selected pack IDs, in the order they were added. Like the command list, adding does not
        /// check for duplicates, and removing drops one occurrence per ID.
        /// </summary>
        private readonly List<string> _selectedPackIDList;
        /// <summary>
        /// Command ID and control point type of the single selected curve handle. The default
        /// (null, None) means no handle is selected, and every release or restore step tests for
        /// that pair first.
        /// </summary>
        private (string, BezierPointType) _selectedBezierPoint;
        /// <summary>
        /// The edit-panel option last passed to ResetEditOptions. Record builders store a Clone of
        /// it so an undo can put the panel back exactly as it was before the change.
        /// </summary>
        private BaseOption _option;

        public int SelectedDroneID => _selectedDroneID;

        public int SelectedShapeID => _selectedShapeID;

        public int SelectedShapePointID => _selectedShapePointID;

        /// <summary>
        /// Exposes the live list itself, not a copy. The record builders in this class snapshot it
        /// with ToArray before the selection changes.
        /// </summary>
        public List<string> SelectedCmdIDList => _selectedCmdIDList;

        /// <summary>
        /// The live pack list itself. Record builders take ToArray snapshots of it before applying
        /// a change.
        /// </summary>
        public List<string> SelectedPackIDList => _selectedPackIDList;

        public (string, BezierPointType) SelectedBezierPoint => _selectedBezierPoint;

        public BaseOption Option => _option;

        #endregion

        #region 构造

        /// <summary>
        /// Starts with nothing selected: all IDs are -1, the lists are empty and the curve handle
        /// is at its default. A NoneOption is set so that Clone is callable on _option before the
        /// first selection is made.
        /// </summary>
        public PickController(ProcedureDesign procedureDesign, RecordContainer desRecordContainer)
        {
            _procedureDesign = procedureDesign;
            _desRecordContainer = desRecordContainer;
            _selectedDroneID = -1;
            _selectedShapeID = -1;
            _selectedShapePointID = -1;
            _selectedCmdIDList = new List<string>();
            _selectedPackIDList = new List<string>();
            _option = new NoneOption();
        }

        #endregion

        #region 取消选中操作

        /// <summary>
        /// 取消选中指令，但不更新提示
        /// </summary>
        /// <param name="deselectCmdIDs">取消选中的指令ID</param>
        private void DeselectCmdsOnly(IReadOnlyCollection<string> deselectCmdIDs)
        {
            // An empty input returns at once. Without this, the count check below could open or
            // close the command form even though nothing changed.
            if (deselectCmdIDs.Count == 0)
            {
                return;
            }

            List<string> selectedCmdIDList = _selectedCmdIDList;
            // IDs that are not in the list are logged and skipped, so one stale ID does not stop
            // the rest from being released. List.Remove drops only the first match of each ID.
            foreach (string deselectCmdID in deselectCmdIDs)
            {
                if (selectedCmdIDList.Contains(deselectCmdID))
                {
                    selectedCmdIDList.Remove(deselectCmdID);
                    _procedureDesign.CmdController.DeselectCmdOnly(deselectCmdID);
                }
                else
                {
                    Log.Warning($"Deselect cmd entity: '{deselectCmdID}' failure, not find selected cmd entity.");
                }
            }

            // The command form follows the count left after removal. A count of 0 closes an open
            // form, and exactly 1 opens a closed one. For example, three selected with two removed
            // leaves one, which opens the form if it was closed. Counts above one leave the form
            // as it is.
            bool commandFormIsOpened = _procedureDesign.UIController.CommandFormIsOpened();
            if (selectedCmdIDList.Count == 0 && commandFormIsOpened)
            {
                _procedureDesign.UIController.CloseCommandForm();
            }
            else if (selectedCmdIDList.Count == 1 && !commandFormIsOpened)
            {
                _procedureDesign.UIController.OpenCommandForm();
            }
        }

        /// <summary>
        /// 取消选中包，但不更新提示
        /// </summary>
        /// <param name="deselectPackIDs">取消选中的包ID</param>
        private void DeselectPacksOnly(IReadOnlyCollection<string> deselectPackIDs)
        {
            // An empty input returns at once, so the package and tree forms are left untouched.
            if (deselectPackIDs.Count == 0)
            {
                return;
            }

            List<string> selectedPackIDList = _selectedPackIDList;
            // Unknown IDs are logged and skipped. Each known ID is removed from the list before
            // the controller is told to drop its highlight.
            foreach (string deselectPackID in deselectPackIDs)
            {
                if (selectedPackIDList.Contains(deselectPackID))
                {
                    selectedPackIDList.Remove(deselectPackID);
                    _procedureDesign.CmdController.DeselectPackOnly(deselectPackID);
                }
                else
                {
                    Log.Warning($"Deselect pack '{deselectPackID}' failure, not find selected package.");
                }
            }

            // The package form and the pack tree form always move together. A count of 0 closes
            // both, and exactly 1 opens both if the package form was closed.
            bool packFormIsOpened = _procedureDesign.UIController.PackageFormIsOpened();
            if (selectedPackIDList.Count == 0 && packFormIsOpened)
            {
                _procedureDesign.UIController.ClosePackageForm();
                _procedureDesign.UIController.ClosePackTreeForm();
            }
            else if (selectedPackIDList.Count == 1 && !packFormIsOpened)
            {
                _procedureDesign.UIController.OpenPackageForm();
                _procedureDesign.UIController.OpenPackTreeForm();
            }
        }

        /// <summary>
        /// 取消选中无人机，但不更新提示
        /// </summary>
        /// <param name="deselectDroneID">取消选中的无人机ID</param>
        private void DeselectDroneOnly(int deselectDroneID)
        {
            // -1 is the no-drone sentinel, so there is nothing to release and the command tree
            // form is left alone.
            if (deselectDroneID == -1)
            {
                return;
            }

            // Only the currently selected drone is cleared. A different ID is logged, but the
            // command tree form below is still closed either way.
            if (deselectDroneID == _selectedDroneID)
            {
                _selectedDroneID = -1;
                _procedureDesign.DroneController.DeselectDroneOnly(deselectDroneID);
            }
            else
            {
                Log.Warning($"Deselect drone entity '{deselectDroneID}' failure, not find selected drone entity.");
            }

            // 取消选中无人机，无人机指令树窗体就必须关闭
            if (_procedureDesign.UIController.CmdTreeFormIsOpened())
            {
                _procedureDesign.UIController.CloseCmdTreeForm();
            }
        }

        /// <summary>
        /// 取消选中形状点，但不更新提示
        /// </summary>
        /// <param name="deselectShapePointID">取消选中的形状点ID</param>
        private void DeselectShapePointOnly(int deselectShapePointID)
        {
            // -1 means no point, so the point display is not hidden and nothing is released.
            if (deselectShapePointID == -1)
            {
                return;
            }

            // The stored point is cleared only when it matches the one passed in. A mismatch is
            // logged instead.
            if (deselectShapePointID == _selectedShapePointID)
            {
                _selectedShapePointID = -1;
                _procedureDesign.ShapeController.DeselectShapePointOnly(deselectShapePointID);
            }
            else
            {
                Log.Warning($"Deselect shape point entity '{deselectShapePointID}' failure, not find selected shape entity.");
            }


            // The point display is hidden whether or not the ID matched the stored point.
            _procedureDesign.UIController.HideShapePoint();
        }

        /// <summary>
        /// 取消选中形状，但不更新提示
        /// </summary>
        /// <param name="deselectShapeID">取消选中的形状ID</param>
        private void DeselectShapeOnly(int deselectShapeID)
        {
            // -1 means no shape, so the shape form is left untouched.
            if (deselectShapeID == -1)
            {
                return;
            }

            // Only the stored shape is cleared. Any other ID is logged, and the shape form is
            // still closed below.
            if (deselectShapeID == _selectedShapeID)
            {
                _selectedShapeID = -1;
                _procedureDesign.ShapeController.DeselectShapeOnly(deselectShapeID);
            }
            else
            {
                Log.Warning($"Deselect shape entity '{deselectShapeID}' failure, not find selected shape entity.");
            }

            // The shape form closes in both branches, so after this call no shape form is showing.
            _procedureDesign.UIController.CloseShapeForm();
        }

        #endregion

        #region 取消选中并且选中操作

        /// <summary>
        /// 取消选中并选中形状点，但不更新提示
        /// </summary>
        /// <param name="ownerShapeID">取消选中或者选中的点归属形状ID</param>
        /// <param name="deselectShapePointID">取消选中的点ID</param>
        /// <param name="selectShapePointID">选中的点ID</param>
        private void DeselectAndSelectShapePointOnly(int ownerShapeID, int deselectShapePointID, int selectShapePointID)
        {
            // Returns only when both IDs are -1. Either ID alone is enough to drive the update and
            // the point display refresh.
            if (deselectShapePointID == -1 && selectShapePointID == -1)
            {
                return;
            }

            // Release runs before select, so the controller drops the old highlight before the new
            // one is drawn. If the passed ID is not the stored point, the stored point is left and
            // simply overwritten below.
            if (_selectedShapePointID == deselectShapePointID)
            {
                _selectedShapePointID = -1;
                _procedureDesign.ShapeController.DeselectShapePointOnly(deselectShapePointID);
            }

            if (selectShapePointID != -1)
            {
                _selectedShapePointID = selectShapePointID;
                _procedureDesign.ShapeController.SelectShapePointOnly(selectShapePointID);
            }

            // The point display is refreshed with the select ID even when that ID is -1 and only a
            // release happened.
            _procedureDesign.UIController.ShowShapePoint(ownerShapeID, selectShapePointID);
        }

        /// <summary>
        /// 取消选中并选中形状，但不更新提示
        /// </summary>
        /// <param name="deselectShapeID">取消选中的形状ID</param>
        /// <param name="selectShapeID">选中的形状ID</param>
        private void DeselectAndSelectShapeOnly(int deselectShapeID, int selectShapeID)
        {
            // Nothing to do when both IDs are -1, so the shape form is left as it is.
            if (deselectShapeID == -1 && selectShapeID == -1)
            {
                return;
            }

            // openedFormShapeID tracks what the shape form ends on. It starts as the current
            // shape, turns -1 if that shape is released, and becomes the new shape if one is
            // selected. For example, current 4, release 4 and select 7 gives 7, so the form opens
            // on 7. Current 4, release 4 and select -1 gives -1, so the form closes.
            int openedFormShapeID = _selectedShapeID;
            if (openedFormShapeID == deselectShapeID)
            {
                // The chained assignment clears both the field and the local, so a later select
                // that is -1 leaves the form to close.
                openedFormShapeID = _selectedShapeID = -1;
                _procedureDesign.ShapeController.DeselectShapeOnly(deselectShapeID);
            }

            if (selectShapeID != -1)
            {
                openedFormShapeID = _selectedShapeID = selectShapeID;
                _procedureDesign.ShapeController.SelectShapeOnly(selectShapeID);
            }

            // The shape form is opened on the final shape or closed, never left showing the
            // released one.
            if (openedFormShapeID == -1)
            {
                _procedureDesign.UIController.CloseShapeForm();
            }
            else
            {
                _procedureDesign.UIController.OpenShapeForm(openedFormShapeID);
            }
        }

        /// <summary>
        /// 取消选中并选中无人机，但不更新提示
        /// </summary>
        /// <param name="deselectDroneID">取消选中的无人机ID</param>
        /// <param name="selectDroneID">选中的无人机ID</param>
        private void DeselectAndSelectDroneOnly(int deselectDroneID, int selectDroneID)
        {
            // Nothing to do when both IDs are -1, so the command tree form keeps its state.
            if (deselectDroneID == -1 && selectDroneID == -1)
            {
                return;
            }

            // openedFormDroneID tracks which drone the command tree form ends on, using the same
            // release-then-select tracing as the shape version above. For example, current 2,
            // release 2 and select 5 gives 5.
            int openedFormDroneID = _selectedDroneID;
            if (openedFormDroneID == deselectDroneID)
            {
                openedFormDroneID = _selectedDroneID = -1;
                _procedureDesign.DroneController.DeselectDroneOnly(deselectDroneID);
            }

            if (selectDroneID != -1)
            {
                openedFormDroneID = _selectedDroneID = selectDroneID;
                _procedureDesign.DroneController.SelectDroneOnly(selectDroneID);
            }

            // An open tree form is reloaded for the resulting drone rather than closed and
            // reopened, and it is closed only when no drone remains. A closed tree form is opened
            // only when a drone ends up selected.
            if (_procedureDesign.UIController.CmdTreeFormIsOpened())
            {
                if (openedFormDroneID == -1)
                {
                    _procedureDesign.UIController.CloseCmdTreeForm();
                }
                else
                {
                    _procedureDesign.UIController.CmdTreeFormReloadItems(openedFormDroneID);
                }
            }
            else
            {
                if (openedFormDroneID != -1)
                {
                    _procedureDesign.UIController.OpenCmdTreeForm();
                }
            }
        }

        #endregion

        #region 选中操作

        /// <summary>
        /// 选中形状点，但不更新提示
        /// </summary>
        /// <param name="ownerShapeID">选中的点归属形状ID</param>
        /// <param name="selectShapePointID">选中的点ID</param>
        private void SelectShapePointOnly(int ownerShapeID, int selectShapePointID)
        {
            // -1 means nothing to select, so the point display is not touched.
            if (selectShapePointID == -1)
            {
                return;
            }

            // Reselecting the stored point is logged, but the display below is still refreshed for
            // it.
            if (selectShapePointID != _selectedShapePointID)
            {
                _selectedShapePointID = selectShapePointID;
                _procedureDesign.ShapeController.SelectShapePointOnly(selectShapePointID);
            }
            else
            {
                Log.Warning($"Select shape point '{selectShapePointID}' failure, it's selected.");
            }

            // The point display always shows the point under the given owner shape, whichever
            // branch ran.
            _procedureDesign.UIController.ShowShapePoint(ownerShapeID, selectShapePointID);
        }

        /// <summary>
        /// 选中形状，但不更新提示
        /// </summary>
        /// <param name="selectShapeID">选中的形状ID</param>
        private void SelectShapeOnly(int selectShapeID)
        {
            // -1 leaves the shape selection and the shape form as they are.
            if (selectShapeID == -1)
            {
                return;
            }

            // The shape form below is opened on the ID even when that shape was already selected
            // and only a warning was logged.
            int shapeID = _selectedShapeID;
            if (selectShapeID != shapeID)
            {
                _selectedShapeID = selectShapeID;
                _procedureDesign.ShapeController.SelectShapeOnly(selectShapeID);
            }
            else
            {
                Log.Warning($"Select shape '{selectShapeID}' failure, it's selected.");
            }

            _procedureDesign.UIController.OpenShapeForm(selectShapeID);
        }

        /// <summary>
        /// 选中无人机，但不更新提示
        /// </summary>
        /// <param name="selectDroneID">选中的无人机ID</param>
        private void SelectDroneOnly(int selectDroneID)
        {
            // -1 means no drone, so the command tree form is not opened or reloaded.
            if (selectDroneID == -1)
            {
                return;
            }

            // A repeated drone ID is logged and not re-highlighted, but the tree form below is
            // still refreshed.
            if (_selectedDroneID != selectDroneID)
            {
                _selectedDroneID = selectDroneID;
                _procedureDesign.DroneController.SelectDroneOnly(selectDroneID);
            }
            else
            {
                Log.Warning($"Select drone '{selectDroneID}' failure, it's selected.");
            }

            // An open command tree form is reloaded for this drone. A closed one is opened.
            if (_procedureDesign.UIController.CmdTreeFormIsOpened())
            {
                _procedureDesign.UIController.CmdTreeFormReloadItems(selectDroneID);
            }
            else
            {
                _procedureDesign.UIController.OpenCmdTreeForm();
            }
        }

        /// <summary>
        /// 选中包，但不更新提示
        /// </summary>
        /// <param name="selectPackIDs">选中的包ID</param>
        private void SelectPacksOnly(string[] selectPackIDs)
        {
            // An empty array returns at once, so the controller and forms are untouched.
            if (selectPackIDs.Length == 0)
            {
                return;
            }

            List<string> selectedPackIDList = _selectedPackIDList;
            // The IDs are appended without a duplicate check, then the controller highlights all
            // of them in one call.
            selectedPackIDList.AddRange(selectPackIDs);
            _procedureDesign.CmdController.SelectPacksOnly(selectPackIDs);

            if (_procedureDesign.UIController.PackageFormIsOpened())
            {
                _procedureDesign.UIController.ClosePackageForm();
                _procedureDesign.UIController.ClosePackTreeForm();
            }
            else if (selectedPackIDList.Count == 1)
            {
                _procedureDesign.UIController.OpenPackageForm();
                _procedureDesign.UIController.OpenPackTreeForm();
            }
        }

        /// <summary>
        /// 选中指令，但不更新提示
        /// </summary>
        /// <param name="selectCmdIDs">选中的指令ID</param>
        private void SelectCmdsOnly(string[] selectCmdIDs)
        {
            // An empty array returns before any list or form change.
            if (selectCmdIDs.Length == 0)
            {
                return;
            }

            List<string> selectedCmdIDList = _selectedCmdIDList;
            // The IDs are appended in the order given, and the controller then highlights the
            // whole batch at once.
            selectedCmdIDList.AddRange(selectCmdIDs);
            _procedureDesign.CmdController.SelectCmdsOnly(selectCmdIDs);

            if (_procedureDesign.UIController.CommandFormIsOpened())
            {
                _procedureDesign.UIController.CloseCommandForm();
            }
            else if (selectedCmdIDList.Count == 1)
            {
                _procedureDesign.UIController.OpenCommandForm();
            }
        }

        #endregion

        #region 取消选中多种类型并选中多种类型

        /// <summary>
        /// 取消选中指令并且选中指令，但不更新提示
        /// </summary>
        /// <param name="deselectCmdIDs">取消选中的指令ID</param>
        /// <param name="selectCmdIDs">选中的指令ID</param>
        private void DeselectAndSelectCmdsOnly(string[] deselectCmdIDs, string[] selectCmdIDs)
        {
            // Returns only when both arrays are empty. Either side alone is enough to refresh the
            // command form.
            if (deselectCmdIDs.Length == 0 && selectCmdIDs.Length == 0)
            {
                return;
            }

            List<string> selectedCmdIDList = _selectedCmdIDList;
            // Release runs before append, so an ID in both arrays ends up selected, removed once
            // and then added again. Unknown release IDs are logged and skipped.
            foreach (string deselectCmdID in deselectCmdIDs)
            {
                if (selectedCmdIDList.Contains(deselectCmdID))
                {
                    selectedCmdIDList.Remove(deselectCmdID);
                    _procedureDesign.CmdController.DeselectCmdOnly(deselectCmdID);
                }
                else
                {
                    Log.Warning($"Deselect cmd entity: '{deselectCmdID}' failure, not find selected cmd entity.");
                }
            }

            // New IDs are appended after the removals, so the list keeps the survivors' order with
            // the new IDs at the end.
            selectedCmdIDList.AddRange(selectCmdIDs);
            _procedureDesign.CmdController.SelectCmdsOnly(selectCmdIDs);

            // With the command form open, exactly one selection reloads it for that command and
            // any other count closes it. With the form closed, it opens only for exactly one. For
            // example, {a, b} released and {c} selected leaves [c], so an open form reloads on c.
            if (_procedureDesign.UIController.CommandFormIsOpened())
            {
                if (selectedCmdIDList.Count == 1)
                {
                    _procedureDesign.UIController.ReloadCommandForm(selectedCmdIDList[0]);
                }
                else
                {
                    _procedureDesign.UIController.CloseCommandForm();
                }
            }
            else if (selectedCmdIDList.Count == 1)
            {
                _procedureDesign.UIController.OpenCommandForm();
            }
        }

        /// <summary>
        /// 取消选中指令和包并且选中指令和包，但不更新提示
        /// </summary>
        /// <param name="deselectCmdIDs">取消选中的指令ID</param>
        /// <param name="deselectPackIDs">取消选中的包ID</param>
        /// <param name="selectPackIDs">选中的包ID</param>
        /// <param name="selectCmdIDs">选中的指令ID</param>
        private void DeselectAndSelectOnly(string[] deselectCmdIDs, string[] deselectPackIDs, string[] selectPackIDs, string[] selectCmdIDs)
        {
            // Returns only when all four arrays are empty.
            if (deselectCmdIDs.Length == 0 && deselectPackIDs.Length == 0 && selectPackIDs.Length == 0 && selectCmdIDs.Length == 0)
            {
                return;
            }

            // Commands are handled fully, release then append, before packs are touched, so the
            // form updates below see the final command and pack lists.
            List<string> selectedCmdIDList = _selectedCmdIDList;
            foreach (string deselectCmdID in deselectCmdIDs)
            {
                if (selectedCmdIDList.Contains(deselectCmdID))
                {
                    selectedCmdIDList.Remove(deselectCmdID);
                    _procedureDesign.CmdController.DeselectCmdOnly(deselectCmdID);
                }
                else
                {
                    Log.Warning($"Deselect cmd: '{deselectCmdID}' failure, not find selected cmd entity.");
                }
            }


            // Selected commands are appended after removals, in the order given.
            selectedCmdIDList.AddRange(selectCmdIDs);
            _procedureDesign.CmdController.SelectCmdsOnly(selectCmdIDs);

            // Packs follow the same release-then-append order as commands.
            List<string> selectedPackIDList = _selectedPackIDList;

            foreach (string deselectPackID in deselectPackIDs)
            {
                if (selectedPackIDList.Contains(deselectPackID))
                {
                    selectedPackIDList.Remove(deselectPackID);
                    _procedureDesign.CmdController.DeselectPackOnly(deselectPackID);
                }
                else
                {
                    Log.Warning($"Deselect pack: '{deselectPackID}' failure, not find selected cmd entity.");
                }
            }

            // New packs are appended and highlighted as one batch.
            selectedPackIDList.AddRange(selectPackIDs);
            _procedureDesign.CmdController.SelectPacksOnly(selectPackIDs);

            // Command form rule: open and exactly one command reloads it on that command, open
            // with any other count closes it, and closed opens it only for exactly one.
            if (_procedureDesign.UIController.CommandFormIsOpened())
            {
                if (selectedCmdIDList.Count == 1)
                {
                    _procedureDesign.UIController.ReloadCommandForm(selectedCmdIDList[0]);
                }
                else
                {
                    _procedureDesign.UIController.CloseCommandForm();
                }
            }
            else if (selectedCmdIDList.Count == 1)
            {
                _procedureDesign.UIController.OpenCommandForm();
            }

            // The package form and pack tree form are reloaded together on the single remaining
            // pack, or closed together otherwise. When closed, they open together only for exactly
            // one pack.
            if (_procedureDesign.UIController.PackageFormIsOpened())
            {
                if (selectedPackIDList.Count == 1)
                {
                    _procedureDesign.UIController.ReloadPackForm(selectedPackIDList[0]);
                    _procedureDesign.UIController.PackTreeFormReloadItems(selectedPackIDList[0]);
                }
                else
                {
                    _procedureDesign.UIController.ClosePackageForm();
                    _procedureDesign.UIController.ClosePackTreeForm();
                }
            }
            else if (selectedPackIDList.Count == 1)
            {
                _procedureDesign.UIController.OpenPackageForm();
                _procedureDesign.UIController.OpenPackTreeForm();
            }
        }

        #endregion

        #region 数据

        /// <summary>
        /// 获取单选形状点数据
        /// </summary>
        /// <param name="ownerShapeID">归属形状ID</param>
        /// <param name="shapePointID">形状点ID</param>
        /// <returns>形状点数据</returns>
        private ShapePointOption GetSingleSelectShapePointOption(int ownerShapeID, int shapePointID)
        {
            // A pure factory that reads no selection state. The redo paths call it with IDs that
            // have just been written to the fields.
            return new ShapePointOption(ownerShapeID, shapePointID, true, true);
        }

        /// <summary>
        /// 获取单选形状数据
        /// </summary>
        /// <param name="shapeID">形状ID</param>
        /// <returns>形状数据</returns>
        private ShapeOption GetSingleSelectShapeOption(int shapeID)
        {
            // Reads no state, so it returns the same option for any shape ID, including -1.
            return new ShapeOption(shapeID, true, true);
        }

        /// <summary>
        /// 获取单选无人机数据
        /// </summary>
        /// <param name="droneID">无人机ID</param>
        /// <returns>无人机数据</returns>
        private DroneOption GetSingleSelectDroneOption(int droneID)
        {
            // Also used when commands or packs are fully released, so the panel falls back to the
            // drone option; the drone ID there may be -1.
            return new DroneOption(droneID, true, true);
        }

        /// <summary>
        /// 获取单选指令数据
        /// </summary>
        /// <param name="packID">归属包ID</param>
        /// <param name="cmdID">指令ID</param>
        /// <returns>指令数据</returns>
        private CmdInPackOption GetSingleSelectCmdInPackOption(string packID, string cmdID)
        {
            // With one command, the selected and sorted arrays are the same single ID, so no call
            // to GetSortedIDs is needed.
            string[] selectedCmdIDs = {cmdID};
            string[] sortedSelectedCmdIDs = {cmdID};
            // Which delete, copy, move and insert buttons show is decided by GameUtility from the
            // command's type alone.
            CmdType cmdType = _procedureDesign.CmdController.GetCmdType(cmdID);
            (bool deleteIsShow, bool copyIsShow, bool upIsShow, bool downIsShow, bool innerInsertBeforeIsShow, bool innerInsertAfterIsShow, bool outerInsertBeforeIsShow) =
                GameUtility.GetInsertCmdOption(cmdType);
            // Paste shows unless the command type is static.
            bool pasteIsShow = !GameUtility.IsStaticCmd(cmdType);
            return new CmdInPackOption(packID, selectedCmdIDs, sortedSelectedCmdIDs, deleteIsShow, copyIsShow, upIsShow, downIsShow,
                innerInsertBeforeIsShow, innerInsertAfterIsShow, outerInsertBeforeIsShow, true, pasteIsShow);
        }

        /// <summary>
        /// 获取指令多选指令数据，这里说的指令不包括包内置指令
        /// </summary>
        /// <param name="packID">包ID</param>
        /// <param name="cmdIDs">选中指令ID</param>
        /// <returns>指令数据</returns>
        private CmdInPackOption GetSelectCmdsInPackOption(string packID, string[] cmdIDs)
        {
            // The pack's owner drone scopes GetSortedIDs, which orders IDs within a drone. No pack
            // IDs are passed, so only the command IDs are sorted.
            int ownerDroneID = _procedureDesign.CmdController.GetOwnerDroneIDOfPack(packID);
            string[] sortedCmdIDs = _procedureDesign.CmdController.GetSortedIDs(ownerDroneID, Array.Empty<string>(), cmdIDs);

            // All buttons start hidden. Only a single selected command gets type-based buttons and
            // paste.
            bool deleteIsShow = false;
            bool copyIsShow = false;
            bool upIsShow = false;
            bool downIsShow = false;
            bool innerInsertBeforeIsShow = false;
            bool innerInsertAfterIsShow = false;
            bool outerInsertBeforeIsShow = false;
            bool pasteIsShow = false;
            // Exactly one command: the buttons come from its type and paste is forced on. With two
            // or more commands, every button stays hidden.
            if (cmdIDs.Length == 1)
            {
                (deleteIsShow, copyIsShow, upIsShow, downIsShow, innerInsertBeforeIsShow, innerInsertAfterIsShow, outerInsertBeforeIsShow) =
                    GameUtility.GetInsertCmdOption(_procedureDesign.CmdController.GetCmdType(cmdIDs[0]));
                pasteIsShow = true;
            }

            // Paste also shows whenever GetSortedIDs returned at least one ID, so a
            // multi-selection shows it unless sorting dropped every ID.
            pasteIsShow = pasteIsShow || sortedCmdIDs.Length != 0;

            // Paste-with-buffer is active when at least one command is not static. Any on an empty
            // array gives false.
            bool pasteIsActiveWithBuffer = cmdIDs.Any(cmdID => !GameUtility.IsStaticCmd(_procedureDesign.CmdController.GetCmdType(cmdID)));
            return new CmdInPackOption(packID, cmdIDs, sortedCmdIDs, deleteIsShow, copyIsShow, upIsShow, downIsShow, innerInsertBeforeIsShow,
                innerInsertAfterIsShow, outerInsertBeforeIsShow, pasteIsShow, pasteIsActiveWithBuffer);
        }

        /// <summary>
        /// 获取单选指令数据
        /// </summary>
        /// <param name="cmdID">指令ID</param>
        /// <returns>指令数据</returns>
        private CmdAndPackOption GetSingleSelectCmdOption(string cmdID)
        {
            // A command outside any pack is scoped to its own owner drone, which is read directly
            // from the command.
            int ownerDroneID = _procedureDesign.CmdController.GetOwnerDroneIDOfCmd(cmdID);
            // No packs in a single-command option: packIDs is empty and both ID arrays hold just
            // the one command.
            string[] packIDs = Array.Empty<string>();
            string[] selectedCmdIDs = {cmdID};
            string[] sortedCmdPackIDs = {cmdID};
            CmdType cmdType = _procedureDesign.CmdController.GetCmdType(cmdID);
            (bool deleteIsShow, bool copyIsShow, bool upIsShow, bool downIsShow, bool innerInsertBeforeIsShow, bool innerInsertAfterIsShow, bool outerInsertBeforeIsShow) =
                GameUtility.GetInsertCmdOption(cmdType);
            // Paste shows unless the type is static. The pack section is hidden and the command
            // section shown.
            bool pasteIsShow = !GameUtility.IsStaticCmd(cmdType);
            bool packIsShow = false;
            bool cmdIsShow = true;
            // Deletability comes from GameUtility.CanDelete, separate from the deleteIsShow flag
            // given by GetInsertCmdOption.
            bool cmdIsCanDelete = GameUtility.CanDelete(cmdType);
            return new CmdAndPackOption(ownerDroneID, packIDs, selectedCmdIDs, sortedCmdPackIDs, deleteIsShow, copyIsShow, upIsShow, downIsShow,
                innerInsertBeforeIsShow, innerInsertAfterIsShow, outerInsertBeforeIsShow, pasteIsShow, packIsShow, cmdIsShow, cmdIsCanDelete);
        }

        /// <summary>
        /// 获取单选包数据
        /// </summary>
        /// <param name="packID">包ID</param>
        /// <returns>包数据</returns>
        private CmdAndPackOption GetSingleSelectPackOption(string packID)
        {
            // Both the pack list and the sorted list hold just this pack, and no commands are
            // passed as selected.
            int ownerDroneID = _procedureDesign.CmdController.GetOwnerDroneIDOfPack(packID);
            string[] packIDs = {packID};
            string[] sortedCmdPackIDs = {packID};
            // The pack's buttons follow the type of its last ordinary command. Last throws when
            // OrdinaryCmdIDList is empty, so the pack must hold at least one ordinary command.
            string lastCmdID = _procedureDesign.CmdController.GetPack(packID).OrdinaryCmdIDList.Last();
            (bool deleteIsShow, bool copyIsShow, bool upIsShow, bool downIsShow, bool innerInsertBeforeIsShow, bool innerInsertAfterIsShow, bool outerInsertBeforeIsShow) =
                GameUtility.GetInsertCmdOption(_procedureDesign.CmdController.GetCmdType(lastCmdID));
            string[] selectedCmdIDs = Array.Empty<string>();
            // Paste is hidden for a single pack, while both the pack and command sections show and
            // the pack counts as deletable.
            bool pasteIsShow = false;
            bool packIsShow = true;
            bool cmdIsShow = true;
            bool cmdIsCanDelete = true;
            return new CmdAndPackOption(ownerDroneID, packIDs, selectedCmdIDs, sortedCmdPackIDs, deleteIsShow, copyIsShow, upIsShow,
                downIsShow, innerInsertBeforeIsShow, innerInsertAfterIsShow, outerInsertBeforeIsShow, pasteIsShow, packIsShow, cmdIsShow, cmdIsCanDelete);
        }

        /// <summary>
        /// 获取多选指令或者多选包数据，这里说的指令包括包内置指令
        /// </summary>
        /// <param name="packIDs">选择的包ID</param>
        /// <param name="cmdIDs">选择的指令ID</param>
        /// <returns>指令数据</returns>
        private CmdAndPackOption GetSelectCmdAndPackOption(string[] packIDs, string[] cmdIDs)
        {
            // The owner drone is taken from the first pack if any, else the first command. With
            // both arrays empty it stays -1 and is passed to GetSortedIDs as is.
            int ownerDroneID = -1;
            if (packIDs.Length != 0)
            {
                ownerDroneID = _procedureDesign.CmdController.GetOwnerDroneIDOfPack(packIDs[0]);
            }
            else if (cmdIDs.Length != 0)
            {
                ownerDroneID = _procedureDesign.CmdController.GetOwnerDroneIDOfCmd(cmdIDs[0]);
            }

            string[] sortedCmdPackIDs = _procedureDesign.CmdController.GetSortedIDs(ownerDroneID, packIDs, cmdIDs);
            // Paste shows when anything survived sorting. The two single-item cases below force it
            // on.
            bool pasteIsShow = sortedCmdPackIDs.Length != 0;

            bool deleteIsShow = false;
            bool copyIsShow = false;
            bool upIsShow = false;
            bool downIsShow = false;
            bool innerInsertBeforeIsShow = false;
            bool innerInsertAfterIsShow = false;
            bool outerInsertBeforeIsShow = false;

            // One command and no packs: the buttons follow that command's type. One pack and no
            // commands: they follow the pack's last ordinary command, the outer-insert flag is
            // discarded and stays false, and Last needs a non-empty list. Any mix or larger count
            // keeps every button hidden.
            if (packIDs.Length == 0 && cmdIDs.Length == 1)
            {
                (deleteIsShow, copyIsShow, upIsShow, downIsShow, innerInsertBeforeIsShow, innerInsertAfterIsShow, outerInsertBeforeIsShow) =
                    GameUtility.GetInsertCmdOption(_procedureDesign.CmdController.GetCmdType(cmdIDs[0]));
                pasteIsShow = true;
            }
            else if (packIDs.Length == 1 && cmdIDs.Length == 0)
            {
                Pack pack = _procedureDesign.CmdController.GetPack(packIDs[0]);
                (deleteIsShow, copyIsShow, upIsShow, downIsShow, innerInsertBeforeIsShow, innerInsertAfterIsShow, _) =
                    GameUtility.GetInsertCmdOption(_procedureDesign.CmdController.GetCmdType(pack.OrdinaryCmdIDList.Last()));
                pasteIsShow = true;
            }

            // Copy is active only when there is at least one sorted ID and every one is a command.
            // GetPack returns non-null for packs. The command's type must also not be IntDev,
            // RGBGradient, HSVGradient or static. For example, [ordinary command, pack] gives
            // false at the pack.
            bool copyIsActive = sortedCmdPackIDs.Length != 0 && sortedCmdPackIDs.All(sortedID =>
            {
                // 包不能拷贝
                if (_procedureDesign.CmdController.GetPack(sortedID) != null)
                {
                    return false;
                }

                CmdType cmdType = _procedureDesign.CmdController.GetCmdType(sortedID);
                return cmdType != CmdType.IntDev && cmdType != CmdType.RGBGradient && cmdType != CmdType.HSVGradient && !GameUtility.IsStaticCmd(cmdType);
            });

            // Paste is active only in the single-pack, no-command case.
            bool pasteIsActive = packIDs.Length == 1 && cmdIDs.Length == 0;

            // Any selected pack makes byte-buffer paste active. Otherwise a single non-static
            // command is enough.
            bool packIsShow = packIDs.Length != 0;
            bool pasteIsActiveWithByteBuffer = packIsShow || cmdIDs.Any(cmdID => !GameUtility.IsStaticCmd(_procedureDesign.CmdController.GetCmdType(cmdID)));
            return new CmdAndPackOption(ownerDroneID, packIDs, cmdIDs, sortedCmdPackIDs, deleteIsShow, copyIsShow, upIsShow, downIsShow,
                innerInsertBeforeIsShow, innerInsertAfterIsShow, outerInsertBeforeIsShow, copyIsActive, pasteIsActive, pasteIsShow, pasteIsActiveWithByteBuffer);
        }

        /// <summary>
        /// 根据点ID判断是否选中
        /// </summary>
        /// <param name="shapePointID">点ID</param>
        /// <returns>true表示选中，false表示没选中</returns>
        public bool IsSelectedShapePoint(int shapePointID)
        {
            // -1 is never reported as selected. Without this check, -1 == -1 would return true
            // when nothing is selected.
            if (shapePointID == -1)
            {
                return false;
            }

            return shapePointID == _selectedShapePointID;
        }

        /// <summary>
        /// 根据形状ID判断是否选中
        /// </summary>
        /// <param name="shapeID">形状ID</param>
        /// <returns>true表示选中，false表示没选中</returns>
        public bool IsSelectedShape(int shapeID)
        {
            // Guards the -1 sentinel the same way, so an unset shape ID never matches an empty
            // selection.
            if (shapeID == -1)
            {
                return false;
            }

            return shapeID == _selectedShapeID;
        }

        /// <summary>
        /// 根据无人机ID判断是否选中
        /// </summary>
        /// <param name="droneID">无人机ID</param>
        /// <returns>true表示选中，false表示没选中</returns>
        public bool IsSelectedDrone(int droneID)
        {
            // Same sentinel guard, so asking about -1 gives false even with no drone selected.
            if (droneID == -1)
            {
                return false;
            }

            return droneID == _selectedDroneID;
        }

        /// <summary>
        /// 根据指令ID判断是否选中
        /// </summary>
        /// <param name="cmdID">指令id</param>
        /// <returns>true表示选中，false表示没选中</returns>
        public bool IsSelectedCmd(string cmdID)
        {
            // Null or empty IDs return false before the list is searched.
            if (string.IsNullOrEmpty(cmdID))
            {
                return false;
            }

            return _selectedCmdIDList.Contains(cmdID);
        }

        /// <summary>
        /// 根据包ID判断是否选中
        /// </summary>
        /// <param name="packID">包id</param>
        /// <returns>true表示选中，false表示没选中</returns>
        public bool IsSelectedPack(string packID)
        {
            // Null or empty IDs return false without searching the pack list.
            if (string.IsNullOrEmpty(packID))
            {
                return false;
            }

            return _selectedPackIDList.Contains(packID);
        }

        /// <summary>
        /// 根据贝塞尔点ID判断是否选中
        /// </summary>
        /// <param name="cmdID">指令ID</param>
        /// <param name="bezierPointType">贝塞尔类型</param>
        /// <returns>true表示选中，false表示没选中</returns>
        public bool IsSelectedBezierPoint(string cmdID, BezierPointType bezierPointType)
        {
            // Null or empty command IDs can never match a selected handle.
            if (string.IsNullOrEmpty(cmdID))
            {
                return false;
            }

            (string bpCmdID, BezierPointType bpType) = _selectedBezierPoint;
            // (null, None) is the no-handle state, so no handle matches.
            if (bpCmdID == null && bpType == BezierPointType.None)
            {
                return false;
            }

            // Both the command ID and the control point type must match the stored handle.
            return _selectedBezierPoint.Item1 == cmdID && _selectedBezierPoint.Item2 == bezierPointType;
        }

        /// <summary>
        /// 点选无人机生成数据
        /// </summary>
        /// <param name="droneID">无人机id</param>
        /// <returns>无人机选项</returns>
        public DroneOption GetPickDroneOption(int droneID)
        {
            // Builds the same option as the private single-drone factory, without reading or
            // changing the selection.
            return new DroneOption(droneID, true, true);
        }

        /// <summary>
        /// 点选形状生成数据
        /// </summary>
        /// <param name="shapeID">形状id</param>
        /// <returns>形状选项</returns>
        public ShapeOption GetPickShapeOption(int shapeID)
        {
            // Same as the private single-shape factory. The selection is not read or changed.
            return new ShapeOption(shapeID, true, true);
        }

        /// <summary>
        /// 点选指令或者包生成数据
        /// </summary>
        /// <param name="cmdOrPackID">指令或者包id</param>
        /// <returns>点选指令和数据</returns>
        public CmdAndPackOption GetPickCmdAndPackOption(string cmdOrPackID)
        {
            // 得到所有选中指令ID（不在包里）
            string[] selectCmdIDs = _procedureDesign.CmdController.GetSelectedCmdIDsOutPack(_selectedCmdIDList);
            // 得到所有选中包ID
            string[] selectPackIDs = _selectedPackIDList.ToArray();
            // 判断鼠标点选的指令在不在选中指令列表里，如果不在则排除
            if (!selectCmdIDs.Contains(cmdOrPackID) && !selectPackIDs.Contains(cmdOrPackID))
            {
                // Null tells the caller that the clicked item is not part of the current
                // outside-pack selection, so no option is built.
                return null;
            }

            // The option describes the whole current outside-pack selection plus all selected
            // packs, not only the clicked item.
            return GetSelectCmdAndPackOption(selectPackIDs, selectCmdIDs);
        }

        /// <summary>
        /// 点选指令或者包生成数据
        /// </summary>
        /// <param name="packID">包id</param>
        /// <param name="cmdID">指令id</param>
        /// <returns>点击指令和包数据</returns>
        public CmdInPackOption GetPickCmdInPackOption(string packID, string cmdID)
        {
            // 得到所有选中指令ID（在这个包里）
            string[] selectCmdIDs = _procedureDesign.CmdController.GetSelectedCmdIDsInPacks(_selectedCmdIDList, new[] {packID});
            // 判断鼠标点选的指令在不在选中指令列表里，如果不在则排除
            if (!selectCmdIDs.Contains(cmdID))
            {
                // Null when the clicked command is not among this pack's selected commands.
                return null;
            }

            // 是否只选中一条指令
            int ownerDroneID = _selectedDroneID;
            // The commands are sorted within the selected drone. A single result switches to the
            // single-command option with its type-based buttons.
            string[] sortedCmdIDs = _procedureDesign.CmdController.GetSortedIDs(ownerDroneID, Array.Empty<string>(), selectCmdIDs);
            if (sortedCmdIDs.Length == 1)
            {
                return GetSingleSelectCmdInPackOption(packID, sortedCmdIDs[0]);
            }

            // Several commands get every button hidden. multiSelect is true only when more than
            // one ID survived sorting.
            bool multiSelect = sortedCmdIDs.Length > 1;
            // Paste-with-buffer is active if any selected command in the pack is not static.
            bool pasteIsActiveWithBuffer = selectCmdIDs.Any(id => !GameUtility.IsStaticCmd(_procedureDesign.CmdController.GetCmdType(id)));
            return new CmdInPackOption(packID, selectCmdIDs, sortedCmdIDs, false, false, false, false, false, false, false, multiSelect,
                pasteIsActiveWithBuffer);
        }

        #endregion

        #region 数据控制操作

        /// <summary>
        /// 单选形状点操作
        /// </summary>
        /// <param name="ownerShapeID">归属形状id</param>
        /// <param name="selectShapePointID">选中的形状点id</param>
        /// <param name="isRecord">是否加入操作记录器</param>
        public void SingleSelectShapePoint(int ownerShapeID, int selectShapePointID, bool isRecord)
        {
            // The record is built first. Null means the point is already selected or is -1, and
            // then nothing is applied or recorded.
            SingleSelectShapePointRecord record = GetSingleSelectShapePointRecord(ownerShapeID, selectShapePointID);
            if (record == null)
            {
                return;
            }

            // The change is applied by running the record's own Redo, so the first application
            // goes through the record that is kept for undo.
            record.Redo();

            // When isRecord is false the change is applied but not added to the undo history.
            if (isRecord)
            {
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 得到单选形状点操作记录
        /// </summary>
        /// <param name="ownerShapeID">归属形状id</param>
        /// <param name="selectShapePointID">选中的形状点id</param>
        /// <returns>记录</returns>
        public SingleSelectShapePointRecord GetSingleSelectShapePointRecord(int ownerShapeID, int selectShapePointID)
        {
            // 如果选中的点与之前选中的点相同
            if (_selectedShapePointID == selectShapePointID || selectShapePointID == -1)
            {
                return null;
            }

            (string id, BezierPointType type) bezierPointTuple = (null, BezierPointType.None);
            (string bpCmdID, BezierPointType bpType) = _selectedBezierPoint;
            // The current curve handle is captured only when one is set, so the record knows
            // whether there is a handle to release and later restore.
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                bezierPointTuple = new ValueTuple<string, BezierPointType>(_selectedBezierPoint.Item1, _selectedBezierPoint.Item2);
            }

            // ToArray snapshots the lists, so later selection changes do not alter what the record
            // restores.
            string[] selectCmdIDs = _selectedCmdIDList.ToArray();
            string[] selectedPackIDs = _selectedPackIDList.ToArray();
            // The current drone, point and shape become the release side of the record. The new
            // point and its owner shape are the select side.
            int selectedDroneID = _selectedDroneID;
            int selectedShapePointID = _selectedShapePointID;
            int selectedShapeID = _selectedShapeID;

            // 原来选中的指令包、形状、形状点、无人机、指令也要一起保存
            return new SingleSelectShapePointRecord(this,
                bezierPointTuple, selectCmdIDs, selectedPackIDs, selectedDroneID, selectedShapePointID, selectedShapeID,
                ownerShapeID, selectShapePointID, _option.Clone());
        }

        /// <summary>
        /// 单选形状点操作 - 重做
        /// </summary>
        /// <param name="deselectedBezierPointTuple">贝塞尔点id</param>
        /// <param name="deselectCmdIDs">取消选中的指令</param>
        /// <param name="deselectPackIDs">取消选中的包</param>
        /// <param name="deselectDroneID">取消选中的无人机id</param>
        /// <param name="deselectShapePointID">取消选中的形状点id</param>
        /// <param name="deselectShapeID">取消选中的形状id</param>
        /// <param name="selectShapeID">选中的形状id</param>
        /// <param name="selectShapePointID">选中的形状点id</param>
        public void SingleSelectShapePointRedo(
            (string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, string[] deselectPackIDs,
            int deselectDroneID, int deselectShapePointID, int deselectShapeID, int selectShapeID, int selectShapePointID)
        {
            // 取消贝塞尔点选中
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                // The field is reset to default (null, None) before the controller is told, which
                // is the same no-handle pair tested elsewhere.
                _selectedBezierPoint = default;
                _procedureDesign.CmdController.DeselectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            // Commands, then packs, then the drone are released first, which closes the command,
            // package and tree forms before the shape side is set up.
            DeselectCmdsOnly(deselectCmdIDs);
            DeselectPacksOnly(deselectPackIDs);
            DeselectDroneOnly(deselectDroneID);
            // Same shape before and after: only the point changes and the shape form stays as it
            // is. Different shapes: the old point is cleared, the shape is swapped, which opens or
            // closes the shape form, and then the new point is selected and shown. For example,
            // shape 2 point 5 to shape 3 point 9 takes the second path.
            if (deselectShapeID == selectShapeID)
            {
                DeselectAndSelectShapePointOnly(selectShapeID, deselectShapePointID, selectShapePointID);
            }
            else
            {
                DeselectShapePointOnly(deselectShapePointID);
                DeselectAndSelectShapeOnly(deselectShapeID, selectShapeID);
                SelectShapePointOnly(selectShapeID, selectShapePointID);
            }

            // The option is rebuilt from the new shape and point IDs rather than read from the
            // record.
            ShapePointOption singleSelectShapePointOption = GetSingleSelectShapePointOption(selectShapeID, selectShapePointID);
            _option = singleSelectShapePointOption;
            _procedureDesign.ResetEditOptions(singleSelectShapePointOption);
        }

        /// <summary>
        /// 单选形状点操作 - 还原
        /// </summary>
        /// <param name="deselectedBezierPointTuple">贝塞尔点id</param>
        /// <param name="selectShapePointID">选中的形状点id</param>
        /// <param name="selectShapeID">选中的形状id</param>
        /// <param name="deselectShapeID">取消选中的形状id</param>
        /// <param name="deselectShapePointID">取消选中的形状点id</param>
        /// <param name="deselectDroneID">取消选中的无人机id</param>
        /// <param name="deselectPackIDs">取消选中的包id</param>
        /// <param name="deselectCmdIDs">取消选中的指令id</param>
        /// <param name="preOption">之前的操作</param>
        public void SingleSelectShapePointUndo(
            (string, BezierPointType) deselectedBezierPointTuple, int selectShapePointID, int selectShapeID, int deselectShapeID,
            int deselectShapePointID, int deselectDroneID, string[] deselectPackIDs, string[] deselectCmdIDs, BaseOption preOption)
        {
            // The redo steps run in reverse. The select and release IDs are swapped in the shape
            // calls, the drone, packs and commands are reselected, and the handle comes last,
            // after its command is selected again.
            if (selectShapeID == deselectShapeID)
            {
                DeselectAndSelectShapePointOnly(selectShapeID, selectShapePointID, deselectShapePointID);
            }
            else
            {
                DeselectShapePointOnly(selectShapePointID);
                DeselectAndSelectShapeOnly(selectShapeID, deselectShapeID);
                SelectShapePointOnly(deselectShapeID, deselectShapePointID);
            }

            // Each of these returns early on -1 or an empty array, so only the parts that were
            // selected before come back.
            SelectDroneOnly(deselectDroneID);
            SelectPacksOnly(deselectPackIDs);
            SelectCmdsOnly(deselectCmdIDs);

            // 选中贝塞尔点
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = new ValueTuple<string, BezierPointType>(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
                _procedureDesign.CmdController.SelectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            // The option saved when the record was built is restored, not rebuilt from the
            // restored IDs.
            _option = preOption;
            _procedureDesign.ResetEditOptions(preOption);
        }


        /// <summary>
        /// 单选形状操作
        /// </summary>
        /// <param name="selectShapeID">选中的形状id</param>
        /// <param name="isRecord">是否加入操作记录器</param>
        public void SingleSelectShape(int selectShapeID, bool isRecord)
        {
            // Null when the shape is already selected or is -1, and then nothing changes.
            SingleSelectShapeRecord record = GetSingleSelectShapeRecord(selectShapeID);
            if (record == null)
            {
                return;
            }

            // Applied through the record, then stored in the history only if isRecord is true.
            record.Redo();
            if (isRecord)
            {
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 得到单选形状操作记录
        /// </summary>
        /// <param name="selectShapeID">选中的形状id</param>
        /// <returns>记录</returns>
        public SingleSelectShapeRecord GetSingleSelectShapeRecord(int selectShapeID)
        {
            // 如果选中的形状与之前选中的形状相同
            if (_selectedShapeID == selectShapeID || selectShapeID == -1)
            {
                return null;
            }

            (string id, BezierPointType type) bezierPointTuple = (null, BezierPointType.None);
            (string bpCmdID, BezierPointType bpType) = _selectedBezierPoint;
            // The handle is saved whenever one is set, because selecting a shape releases every
            // command and so every handle.
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                bezierPointTuple = new ValueTuple<string, BezierPointType>(_selectedBezierPoint.Item1, _selectedBezierPoint.Item2);
            }

            // Snapshots of the whole selection, all of which the redo releases.
            string[] selectCmdIDs = _selectedCmdIDList.ToArray();
            string[] selectedPackIDs = _selectedPackIDList.ToArray();
            int selectedDroneID = _selectedDroneID;
            int selectedShapePointID = _selectedShapePointID;
            int selectedShapeID = _selectedShapeID;

            // 原来选中的指令包、形状、形状点、无人机、指令也要一起保存
            return new SingleSelectShapeRecord(this,
                bezierPointTuple, selectCmdIDs, selectedPackIDs, selectedDroneID, selectedShapePointID, selectedShapeID,
                selectShapeID, _option.Clone());
        }

        /// <summary>
        /// 单选形状操作 - 重做
        /// </summary>
        /// <param name="deselectedBezierPointTuple">贝塞尔点id</param>
        /// <param name="deselectCmdIDs">取消选中的指令</param>
        /// <param name="deselectPackIDs">取消选中的包</param>
        /// <param name="deselectDroneID">取消选中的无人机id</param>
        /// <param name="deselectShapePointID">取消选中的形状点id</param>
        /// <param name="deselectShapeID">取消选中的形状id</param>
        /// <param name="selectShapeID">选中的形状id</param>
        public void SingleSelectShapeRedo(
            (string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, string[] deselectPackIDs,
            int deselectDroneID, int deselectShapePointID, int deselectShapeID, int selectShapeID)
        {
            // 取消贝塞尔点选中
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = default;
                _procedureDesign.CmdController.DeselectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            // Commands, packs and the drone are released before the shape side changes.
            DeselectCmdsOnly(deselectCmdIDs);
            DeselectPacksOnly(deselectPackIDs);
            DeselectDroneOnly(deselectDroneID);
            // The old point is cleared before the shape swap, since a point belongs to its shape.
            // Unlike the point variant, no point is selected afterwards.
            DeselectShapePointOnly(deselectShapePointID);
            DeselectAndSelectShapeOnly(deselectShapeID, selectShapeID);

            // The panel switches to a plain option for the new shape.
            ShapeOption singleSelectShapeOption = GetSingleSelectShapeOption(selectShapeID);
            _option = singleSelectShapeOption;
            _procedureDesign.ResetEditOptions(singleSelectShapeOption);
        }

        /// <summary>
        /// 单选形状操作 - 还原
        /// </summary>
        /// <param name="selectShapeID">选中的形状id</param>
        /// <param name="deselectedBezierPointTuple">贝塞尔点id</param>
        /// <param name="deselectShapeID">取消选中的形状id</param>
        /// <param name="deselectShapePointID">取消选中的形状点id</param>
        /// <param name="deselectDroneID">取消选中的无人机id</param>
        /// <param name="deselectPackIDs">取消选中的包id</param>
        /// <param name="deselectCmdIDs">取消选中的指令id</param>
        /// <param name="preOption">之前的操作</param>
        public void SingleSelectShapeUndo(
            (string, BezierPointType) deselectedBezierPointTuple, int selectShapeID, int deselectShapeID,
            int deselectShapePointID, int deselectDroneID, string[] deselectPackIDs, string[] deselectCmdIDs, BaseOption preOption)
        {
            // The shapes are swapped back and then the old point is reselected. -1 values for the
            // point or the drone make those calls return early.
            DeselectAndSelectShapeOnly(selectShapeID, deselectShapeID);
            SelectShapePointOnly(deselectShapeID, deselectShapePointID);
            SelectDroneOnly(deselectDroneID);

            // Packs are restored before commands, and the handle comes after both.
            SelectPacksOnly(deselectPackIDs);
            SelectCmdsOnly(deselectCmdIDs);

            // 选中贝塞尔点
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = new ValueTuple<string, BezierPointType>(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
                _procedureDesign.CmdController.SelectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            // The option is put back from the clone stored in the record.
            _option = preOption;
            _procedureDesign.ResetEditOptions(preOption);
        }

        /// <summary>
        /// 单选无人机操作
        /// </summary>
        /// <param name="selectDroneID">选中的无人机id</param>
        /// <param name="isRecord">是否加入操作记录器</param>
        public void SingleSelectDrone(int selectDroneID, bool isRecord)
        {
            // Null when this drone is already selected or the ID is -1.
            SingleSelectDroneRecord record = GetSingleSelectDroneRecord(selectDroneID);
            if (record == null)
            {
                return;
            }

            // Applied through the record's Redo, and recorded only when asked.
            record.Redo();
            if (isRecord)
            {
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 得到单选无人机操作记录
        /// </summary>
        /// <param name="selectDroneID">选中的无人机id</param>
        /// <returns>记录</returns>
        public SingleSelectDroneRecord GetSingleSelectDroneRecord(int selectDroneID)
        {
            // 如果选中的无人机与之前选中的无人机相同
            if (_selectedDroneID == selectDroneID || selectDroneID == -1)
            {
                return null;
            }

            // 选中的贝塞尔点
            (string id, BezierPointType type) bezierPointTuple = (null, BezierPointType.None);
            (string bpCmdID, BezierPointType bpType) = _selectedBezierPoint;
            // Any set handle is saved, since every selected command is released with the drone
            // change.
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                bezierPointTuple = new ValueTuple<string, BezierPointType>(_selectedBezierPoint.Item1, _selectedBezierPoint.Item2);
            }

            // 选中的指令和包列表
            string[] selectCmdIDs = _selectedCmdIDList.ToArray();
            // The current drone, point and shape are saved with the command and pack snapshots as
            // the release side.
            string[] selectedPackIDs = _selectedPackIDList.ToArray();
            int selectedDroneID = _selectedDroneID;
            int selectedShapePointID = _selectedShapePointID;
            int selectedShapeID = _selectedShapeID;

            // 原来选中的指令包、形状、形状点、无人机、指令也要一起保存
            return new SingleSelectDroneRecord(this,
                bezierPointTuple, selectCmdIDs, selectedPackIDs, selectedDroneID, selectedShapePointID, selectedShapeID,
                selectDroneID, _option.Clone());
        }

        /// <summary>
        /// 单选无人机操作 - 重做
        /// </summary>
        /// <param name="deselectedBezierPointTuple">贝塞尔点id</param>
        /// <param name="deselectCmdIDs">取消选中的指令</param>
        /// <param name="deselectPackIDs">取消选中的包</param>
        /// <param name="deselectDroneID">取消选中的无人机id</param>
        /// <param name="deselectShapePointID">取消选中的形状点id</param>
        /// <param name="deselectShapeID">取消选中的形状id</param>
        /// <param name="selectDroneID">选中的无人机id</param>
        public void SingleSelectDroneRedo(
            (string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, string[] deselectPackIDs,
            int deselectDroneID, int deselectShapePointID, int deselectShapeID, int selectDroneID)
        {
            // 取消贝塞尔点选中
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = default;
                _procedureDesign.CmdController.DeselectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            // 取消选中指令和包
            DeselectCmdsOnly(deselectCmdIDs);
            // Packs, then the point, then the shape are released before the drone swap, since a
            // selected drone leaves no shape selected.
            DeselectPacksOnly(deselectPackIDs);
            DeselectShapePointOnly(deselectShapePointID);
            DeselectShapeOnly(deselectShapeID);
            // The drone swap runs last, so the command tree form ends reloaded or opened for the
            // new drone.
            DeselectAndSelectDroneOnly(deselectDroneID, selectDroneID);

            // The panel shows the plain option for the newly selected drone.
            DroneOption singleSelectDroneOption = GetSingleSelectDroneOption(selectDroneID);
            _option = singleSelectDroneOption;
            _procedureDesign.ResetEditOptions(singleSelectDroneOption);
        }

        /// <summary>
        /// 单选无人机操作 - 还原
        /// </summary>
        /// <param name="selectDroneID">选中的无人机id</param>
        /// <param name="deselectedBezierPointTuple">贝塞尔点id</param>
        /// <param name="deselectShapeID">取消选中的形状id</param>
        /// <param name="deselectShapePointID">取消选中的形状点id</param>
        /// <param name="deselectDroneID">取消选中的无人机id</param>
        /// <param name="deselectPackIDs">取消选中的包id</param>
        /// <param name="deselectCmdIDs">取消选中的指令id</param>
        /// <param name="preOption">之前的操作</param>
        public void SingleSelectDroneUndo(
            (string, BezierPointType) deselectedBezierPointTuple, int selectDroneID, int deselectShapeID,
            int deselectShapePointID, int deselectDroneID, string[] deselectPackIDs, string[] deselectCmdIDs, BaseOption preOption)
        {
            // 选中的无人机处理
            DeselectAndSelectDroneOnly(selectDroneID, deselectDroneID);
            // The old drone is already back from the swapped call above, so the old shape and its
            // point are reselected next, and calls with -1 return early.
            SelectShapeOnly(deselectShapeID);
            SelectShapePointOnly(deselectShapeID, deselectShapePointID);

            // Packs before commands, then the handle, matching the reverse of redo.
            SelectPacksOnly(deselectPackIDs);
            SelectCmdsOnly(deselectCmdIDs);

            // 选中贝塞尔点
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = new ValueTuple<string, BezierPointType>(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
                _procedureDesign.CmdController.SelectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            // The saved option replaces the drone option that the redo set.
            _option = preOption;
            _procedureDesign.ResetEditOptions(preOption);
        }

        /// <summary>
        /// 单选包操作
        /// </summary>
        /// <param name="selectPackID">选中的包id</param>
        /// <param name="isRecord">是否加入操作记录器</param>
        public void SingleSelectPack(string selectPackID, bool isRecord = true)
        {
            // Null for an empty pack ID, or when this pack is already the only selection with no
            // outside commands selected.
            SingleSelectPackRecord record = GetSingleSelectPackRecord(selectPackID);
            if (record == null)
            {
                return;
            }

            // Runs the record's Redo, then adds it to the history only if isRecord is true.
            record.Redo();
            if (isRecord)
            {
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 得到单选包操作记录
        /// </summary>
        /// <param name="selectPackID">选中的包id</param>
        /// <returns>记录</returns>
        public SingleSelectPackRecord GetSingleSelectPackRecord(string selectPackID)
        {
            // Null or empty pack IDs produce no record.
            if (string.IsNullOrEmpty(selectPackID))
            {
                return null;
            }

            // 选中的指令和包列表
            string[] selectCmdIDs = _selectedCmdIDList.ToArray();
            string[] selectedPackIDs = _selectedPackIDList.ToArray();

            // 只选中了本身包
            if (selectedPackIDs.Length == 1 && selectedPackIDs[0] == selectPackID)
            {
                // When this pack is already the only selected pack, only the outside-pack commands
                // count. With none selected the click changes nothing and null is returned.
                // Otherwise those commands alone become the set to release.
                selectCmdIDs = _procedureDesign.CmdController.GetSelectedCmdIDsOutPack(_selectedCmdIDList);
                if (selectCmdIDs.Length == 0)
                {
                    // 设计自动选中包时，不会出现空包情况，这种情况只可能时先选中一个空包
                    // 然后代码直接调用singleSelectPack，但是这种情况很少，可以不考虑
                    return null;
                }
            }

            // 选中的贝塞尔点
            (string id, BezierPointType type) bezierPointTuple = (null, BezierPointType.None);
            (string bpCmdID, BezierPointType bpType) = _selectedBezierPoint;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                // The handle is kept for release only if its command is among the commands being
                // released.
                if (selectCmdIDs.Contains(_selectedBezierPoint.Item1))
                {
                    bezierPointTuple = new ValueTuple<string, BezierPointType>(_selectedBezierPoint.Item1, _selectedBezierPoint.Item2);
                }
            }

            int selectedDroneID = _selectedDroneID;
            int selectedShapePointID = _selectedShapePointID;
            int selectedShapeID = _selectedShapeID;
            // If the pack's owner drone is already selected, both drone IDs become -1, so redo
            // neither releases nor reselects it and the command tree form is left alone. For
            // example, drone 3 selected with a pack on drone 3 gives -1 for both. Drone 1 selected
            // with a pack on drone 3 releases 1 and selects 3.
            int selectPackOwnerDroneID = _procedureDesign.CmdController.GetOwnerDroneIDOfPack(selectPackID);
            if (selectedDroneID == selectPackOwnerDroneID)
            {
                selectedDroneID = selectPackOwnerDroneID = -1;
            }

            // 原来选中的指令包、形状、形状点、无人机、指令也要一起保存
            return new SingleSelectPackRecord(this,
                bezierPointTuple, selectCmdIDs, selectedPackIDs, selectedDroneID, selectedShapePointID, selectedShapeID,
                selectPackOwnerDroneID, selectPackID, _option.Clone());
        }

        /// <summary>
        /// 单选包操作 - 重做
        /// </summary>
        /// <param name="deselectedBezierPointTuple">贝塞尔点id</param>
        /// <param name="deselectCmdIDs">取消选中的指令</param>
        /// <param name="deselectPackIDs">取消选中的包</param>
        /// <param name="deselectDroneID">取消选中的无人机id</param>
        /// <param name="deselectShapePointID">取消选中的形状点id</param>
        /// <param name="deselectShapeID">取消选中的形状id</param>
        /// <param name="selectDroneID">选中的无人机id</param>
        /// <param name="selectPackID">选中的包id</param>
        public void SingleSelectPackRedo(
            (string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, string[] deselectPackIDs,
            int deselectDroneID, int deselectShapePointID, int deselectShapeID, int selectDroneID, string selectPackID)
        {
            // 取消贝塞尔点选中
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            // A handle is released only if the record captured one.
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = default;
                _procedureDesign.CmdController.DeselectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            // 取消选中的指令包、形状、形状点、无人机
            DeselectCmdsOnly(deselectCmdIDs);
            DeselectPacksOnly(deselectPackIDs);
            DeselectDroneOnly(deselectDroneID);
            DeselectShapePointOnly(deselectShapePointID);
            DeselectShapeOnly(deselectShapeID);

            // 选中包
            SelectDroneOnly(selectDroneID);
            // SelectDroneOnly just above returns at once for -1, which the record stores when the
            // pack's drone was already selected.
            SelectPacksOnly(new[] {selectPackID});

            // The pack option takes its buttons from the pack's last ordinary command.
            CmdAndPackOption singleSelectPackOption = GetSingleSelectPackOption(selectPackID);
            _option = singleSelectPackOption;
            _procedureDesign.ResetEditOptions(singleSelectPackOption);
        }

        /// <summary>
        /// 单选包操作 - 还原
        /// </summary>
        /// <param name="selectPackID">选中的包id</param>
        /// <param name="deselectedBezierPointTuple">贝塞尔点id</param>
        /// <param name="selectDroneID">选中的无人机id</param>
        /// <param name="deselectShapeID">取消选中的形状id</param>
        /// <param name="deselectShapePointID">取消选中的形状点id</param>
        /// <param name="deselectDroneID">取消选中的无人机id</param>
        /// <param name="deselectPackIDs">取消选中的包id</param>
        /// <param name="deselectCmdIDs">取消选中的指令id</param>
        /// <param name="preOption">之前的操作</param>
        public void SingleSelectPackUndo(
            (string, BezierPointType) deselectedBezierPointTuple, string selectPackID, int selectDroneID, int deselectShapeID,
            int deselectShapePointID, int deselectDroneID, string[] deselectPackIDs, string[] deselectCmdIDs, BaseOption preOption)
        {
            // The new pack and its drone are released first, and -1 skips the drone. Then the
            // shape, point, old drone, packs and commands are restored in that order.
            DeselectPacksOnly(new[] {selectPackID});
            DeselectDroneOnly(selectDroneID);
            SelectShapeOnly(deselectShapeID);
            SelectShapePointOnly(deselectShapeID, deselectShapePointID);
            SelectDroneOnly(deselectDroneID);

            SelectPacksOnly(deselectPackIDs);
            SelectCmdsOnly(deselectCmdIDs);

            // 选中贝塞尔点
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = new ValueTuple<string, BezierPointType>(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
                _procedureDesign.CmdController.SelectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            // The option saved before the pack was selected is restored.
            _option = preOption;
            _procedureDesign.ResetEditOptions(preOption);
        }

        /// <summary>
        /// 单选指令操作
        /// </summary>
        /// <param name="selectCmdID">选中的指令id</param>
        /// <param name="isRecord">是否加入操作记录器</param>
        public void SingleSelectCmd(string selectCmdID, bool isRecord = true)
        {
            // Null when the command is empty or is already the only selected command in its group.
            SingleSelectCmdRecord record = GetSingleSelectCmdRecord(selectCmdID);
            if (record == null)
            {
                return;
            }

            // Applied by the record's Redo, and recorded only when isRecord is true.
            record.Redo();

            if (isRecord)
            {
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 得到单选指令操作记录
        /// </summary>
        /// <param name="selectCmdID">选中的指令id</param>
        /// <returns>记录</returns>
        public SingleSelectCmdRecord GetSingleSelectCmdRecord(string selectCmdID)
        {
            // Null or empty command IDs produce no record.
            if (string.IsNullOrEmpty(selectCmdID))
            {
                return null;
            }

            // Commands inside a pack and commands outside any pack take separate paths. An empty
            // owner pack ID means the command is outside any pack.
            string selectCmdOwnerPackID = _procedureDesign.CmdController.GetOwnerPackIDOfCmd(selectCmdID);
            if (!string.IsNullOrEmpty(selectCmdOwnerPackID))
            {
                // 只选中了本身指令
                string[] inSelectCmdIDs = _procedureDesign.CmdController.GetSelectedCmdIDsInPacks(_selectedCmdIDList, new[] {selectCmdOwnerPackID});
                // inSelectCmdIDs holds only the selected commands of this pack. A lone match with
                // the clicked ID means nothing would change, so null is returned.
                if (inSelectCmdIDs.Length == 1 && inSelectCmdIDs[0] == selectCmdID)
                {
                    return null;
                }

                // 选中的贝塞尔点
                (string id, BezierPointType type) inPackBezierPointTuple = (null, BezierPointType.None);
                (string bpCmdID, BezierPointType bpType) = _selectedBezierPoint;
                if (bpCmdID != null || bpType != BezierPointType.None)
                {
                    // The handle is kept only if its command is one of this pack's selected
                    // commands.
                    if (inSelectCmdIDs.Contains(_selectedBezierPoint.Item1))
                    {
                        inPackBezierPointTuple = new ValueTuple<string, BezierPointType>(_selectedBezierPoint.Item1, _selectedBezierPoint.Item2);
                    }
                }

                // Snapshot of the packs, used both for the only-pack test and as the release list.
                string[] selectedPackIDs = _selectedPackIDList.ToArray();
                
                // 只选中了包
                if (selectedPackIDs.Length == 1 && selectedPackIDs[0] == selectCmdOwnerPackID)
                {
                    // 选中的新指令操作面板
                    CmdInPackOption inPackOption = GetSingleSelectCmdInPackOption(selectCmdOwnerPackID, selectCmdID);
                    // Only the owner pack is selected. The record lists just this pack's selected
                    // commands to release, with no packs, -1 for the drone, point, shape and
                    // select drone, and an empty select pack ID, so the pack stays selected.
                    return new SingleSelectCmdRecord(this, inPackBezierPointTuple, inSelectCmdIDs, Array.Empty<string>(), -1, -1, -1, -1, string.Empty,
                        selectCmdID, _option.Clone(), inPackOption);
                }

                // 选中的指令和包列表
                string[] selectCmdIDs = _selectedCmdIDList.ToArray();

                int selectedDroneID = _selectedDroneID;
                int selectedShapePointID = _selectedShapePointID;
                int selectedShapeID = _selectedShapeID;
                // The same owner-drone collapse as in the pack record: an already selected owner
                // drone gives -1 on both sides.
                int selectCmdPackOwnerDroneID = _procedureDesign.CmdController.GetOwnerDroneIDOfPack(selectCmdOwnerPackID);
                if (selectedDroneID == selectCmdPackOwnerDroneID)
                {
                    selectedDroneID = selectCmdPackOwnerDroneID = -1;
                }

                (string id, BezierPointType type) bezierPointTuple = (null, BezierPointType.None);
                (bpCmdID, bpType) = _selectedBezierPoint;
                // The handle test runs again against the full command list, since every selected
                // command is released on this path.
                if (bpCmdID != null || bpType != BezierPointType.None)
                {
                    if (selectCmdIDs.Contains(_selectedBezierPoint.Item1))
                    {
                        bezierPointTuple = new ValueTuple<string, BezierPointType>(_selectedBezierPoint.Item1, _selectedBezierPoint.Item2);
                    }
                }

                // 选中的新指令操作面板
                CmdInPackOption cmdInPackOption = GetSingleSelectCmdInPackOption(selectCmdOwnerPackID, selectCmdID);
                // The in-pack option built just above becomes the option the record applies on
                // redo.
                return new SingleSelectCmdRecord(this, bezierPointTuple, selectCmdIDs, selectedPackIDs,
                    selectedDroneID, selectedShapePointID, selectedShapeID, selectCmdPackOwnerDroneID,
                    selectCmdOwnerPackID, selectCmdID, _option.Clone(), cmdInPackOption);
            }
            else
            {
                // 只选中了本身指令
                string[] outSelectCmdIDs = _procedureDesign.CmdController.GetSelectedCmdIDsOutPack(_selectedCmdIDList);
                // Only the clicked outside-pack command is selected already, so null is returned.
                if (outSelectCmdIDs.Length == 1 && outSelectCmdIDs[0] == selectCmdID)
                {
                    return null;
                }

                // 选中的指令和包列表
                string[] selectCmdIDs = _selectedCmdIDList.ToArray();
                string[] selectedPackIDs = _selectedPackIDList.ToArray();

                int selectedDroneID = _selectedDroneID;
                int selectedShapePointID = _selectedShapePointID;
                int selectedShapeID = _selectedShapeID;
                // The drone comes straight from the command, since it has no pack. The same -1
                // collapse applies when that drone is already selected.
                int selectCmdDroneID = _procedureDesign.CmdController.GetOwnerDroneIDOfCmd(selectCmdID);
                if (selectedDroneID == selectCmdDroneID)
                {
                    selectedDroneID = selectCmdDroneID = -1;
                }

                (string id, BezierPointType type) bezierPointTuple = (null, BezierPointType.None);
                (string bpCmdID, BezierPointType bpType) = _selectedBezierPoint;
                // The handle is kept only if its command is among the selected commands being
                // released.
                if (bpCmdID != null || bpType != BezierPointType.None)
                {
                    if (selectCmdIDs.Contains(_selectedBezierPoint.Item1))
                    {
                        bezierPointTuple = new ValueTuple<string, BezierPointType>(_selectedBezierPoint.Item1, _selectedBezierPoint.Item2);
                    }
                }

                // 选中的新指令操作面板
                CmdAndPackOption outPackOption = GetSingleSelectCmdOption(selectCmdID);
                // The empty select pack ID stops redo from selecting a pack for an outside
                // command.
                return new SingleSelectCmdRecord(this, bezierPointTuple, selectCmdIDs, selectedPackIDs,
                    selectedDroneID, selectedShapePointID, selectedShapeID, selectCmdDroneID,
                    string.Empty, selectCmdID, _option.Clone(), outPackOption);
            }
        }

        /// <summary>
        /// 单选指令操作 - 重做
        /// </summary>
        /// <param name="deselectedBezierPointTuple">贝塞尔点id</param>
        /// <param name="deselectCmdIDs">取消选中的指令</param>
        /// <param name="deselectPackIDs">取消选中的包</param>
        /// <param name="deselectDroneID">取消选中的无人机id</param>
        /// <param name="deselectShapePointID">取消选中的形状点id</param>
        /// <param name="deselectShapeID">取消选中的形状id</param>
        /// <param name="selectDroneID">选中的无人机id</param>
        /// <param name="selectPackID">选中的包id</param>
        /// <param name="selectCmdID">选中的指令id</param>
        /// <param name="postOption">之后的操作</param>
        public void SingleSelectCmdRedo(
            (string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, string[] deselectPackIDs,
            int deselectDroneID, int deselectShapePointID, int deselectShapeID, int selectDroneID, string selectPackID, string selectCmdID,
            BaseOption postOption)
        {
            // 取消贝塞尔点选中
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = default;
                _procedureDesign.CmdController.DeselectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            // 取消选中的包、形状、形状点、无人机
            DeselectPacksOnly(deselectPackIDs);
            // The drone, point and shape are released after packs. The commands are not released
            // here but swapped in one step at the end.
            DeselectDroneOnly(deselectDroneID);
            DeselectShapePointOnly(deselectShapePointID);
            DeselectShapeOnly(deselectShapeID);

            // 选中包
            SelectDroneOnly(selectDroneID);
            // An empty pack ID, for an outside command or the only-pack case, skips pack
            // selection.
            if (!string.IsNullOrEmpty(selectPackID))
            {
                SelectPacksOnly(new[] {selectPackID});
            }

            // The commands are swapped last in one call, so the command form ends reloaded or
            // opened for the new command instead of closing and reopening.
            DeselectAndSelectCmdsOnly(deselectCmdIDs, new[] {selectCmdID});

            // postOption was built from the target IDs when the record was made, before the
            // change.
            _option = postOption;
            _procedureDesign.ResetEditOptions(postOption);
        }

        /// <summary>
        /// 单选指令操作 - 还原
        /// </summary>
        /// <param name="selectCmdID">选中的指令id</param>
        /// <param name="deselectedBezierPointTuple">贝塞尔点id</param>
        /// <param name="selectPackID">选中的包id</param>
        /// <param name="selectDroneID">选中的无人机id</param>
        /// <param name="deselectShapeID">取消选中的形状id</param>
        /// <param name="deselectShapePointID">取消选中的形状点id</param>
        /// <param name="deselectDroneID">取消选中的无人机id</param>
        /// <param name="deselectPackIDs">取消选中的包id</param>
        /// <param name="deselectCmdIDs">取消选中的指令id</param>
        /// <param name="preOption">之前的操作</param>
        public void SingleSelectCmdUndo(
            (string, BezierPointType) deselectedBezierPointTuple, string selectCmdID, string selectPackID, int selectDroneID, int deselectShapeID,
            int deselectShapePointID, int deselectDroneID, string[] deselectPackIDs, string[] deselectCmdIDs, BaseOption preOption)
        {
            // The pack selected by redo is released only when redo selected one.
            if (!string.IsNullOrEmpty(selectPackID))
            {
                DeselectPacksOnly(new[] {selectPackID});
            }

            // -1 makes this return early, in which case the original drone was never swapped.
            DeselectDroneOnly(selectDroneID);
            SelectShapeOnly(deselectShapeID);
            SelectShapePointOnly(deselectShapeID, deselectShapePointID);
            SelectDroneOnly(deselectDroneID);

            SelectPacksOnly(deselectPackIDs);
            // Reverse swap: the new command is released and the old commands are reselected in a
            // single step, so the command form settles once.
            DeselectAndSelectCmdsOnly(new[] {selectCmdID}, deselectCmdIDs);

            // 选中贝塞尔点
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = new ValueTuple<string, BezierPointType>(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
                _procedureDesign.CmdController.SelectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            // The option cloned at record time is restored.
            _option = preOption;
            _procedureDesign.ResetEditOptions(preOption);
        }

        /// <summary>
        /// 单选贝塞尔点操作
        /// </summary>
        /// <param name="cmdID">指令id</param>
        /// <param name="bezierPointType">贝塞尔类型</param>
        /// <param name="isRecord">是否加入操作记录器</param>
        public void SingleSelectBezierPoint(string cmdID, BezierPointType bezierPointType, bool isRecord)
        {
            // Always builds a record for a non-empty command, because the handle record has no
            // same-handle check.
            SingleSelectBezierPointRecord record = GetSingleSelectBezierPointRecord(cmdID, bezierPointType);
            if (record == null)
            {
                return;
            }

            // The record's Redo applies it, and isRecord decides whether it enters the history.
            record.Redo();
            if (isRecord)
            {
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 得到单选贝塞尔点操作记录
        /// </summary>
        /// <param name="cmdID">指令id</param>
        /// <param name="bezierPointType">贝塞尔类型</param>
        /// <returns>记录</returns>
        public SingleSelectBezierPointRecord GetSingleSelectBezierPointRecord(string cmdID, BezierPointType bezierPointType)
        {
            // 如果选点的指令没有被选中，就选中指令
            SingleSelectCmdRecord singleSelectCmdRecord = null;
            // A handle on an unselected command needs that command selected first, so a
            // single-select command record is nested. It stays null when the command is already
            // selected.
            if (!IsSelectedCmd(cmdID))
            {
                singleSelectCmdRecord = GetSingleSelectCmdRecord(cmdID);
            }
            

            // 选中的原先贝塞尔点
            (string id, BezierPointType type) preBezierPointTuple = (null, BezierPointType.None);
            // With a nested command record the previous handle is not captured here. The nested
            // record covers any handle among the commands it releases.
            if (singleSelectCmdRecord == null)
            {
                (string bpCmdID, BezierPointType bpType) = _selectedBezierPoint;
                if (bpCmdID != null || bpType != BezierPointType.None)
                {
                    preBezierPointTuple = new ValueTuple<string, BezierPointType>(_selectedBezierPoint.Item1, _selectedBezierPoint.Item2);
                }
            }

            // 现在选中的点
            (string id, BezierPointType type) posBezierPointTuple = new ValueTuple<string, BezierPointType>(cmdID, bezierPointType);

            // A record is returned even when the same handle is clicked again.
            return new SingleSelectBezierPointRecord(this, singleSelectCmdRecord, preBezierPointTuple, posBezierPointTuple);
        }

        /// <summary>
        /// 单选贝塞尔点操作 - 重做
        /// </summary>
        /// <param name="selectCmdRecord">单选指令记录</param>
        /// <param name="preBezierPointTuple">原先选中的贝塞尔点</param>
        /// <param name="posBezierPointTuple">现在选中的贝塞尔点</param>
        public void SingleSelectBezierPointRedo(
            SingleSelectCmdRecord selectCmdRecord, (string, BezierPointType) preBezierPointTuple, (string, BezierPointType) posBezierPointTuple)
        {
            // 这里选中指令和包
            selectCmdRecord?.Redo();

            // 取消选中原先的贝塞尔点
            (string preCmdID, BezierPointType preType) = preBezierPointTuple;
            // Only a real previous handle is released; (null, None) skips it.
            if (preCmdID != null || preType != BezierPointType.None)
            {
                _procedureDesign.CmdController.DeselectBezierPointOnly(preBezierPointTuple.Item1, preBezierPointTuple.Item2);
            }

            // 选择控制的点
            _selectedBezierPoint = new ValueTuple<string, BezierPointType>(posBezierPointTuple.Item1, posBezierPointTuple.Item2);
            // The field is set before the controller call. The nested command redo above ran
            // first, so the handle's command is already selected.
            _procedureDesign.CmdController.SelectBezierPointOnly(posBezierPointTuple.Item1, posBezierPointTuple.Item2);
        }

        /// <summary>
        /// 单选贝塞尔点操作 - 还原
        /// </summary>
        /// <param name="selectCmdRecord">单选指令记录</param>
        /// <param name="preBezierPointTuple">原先选中的贝塞尔点</param>
        /// <param name="posBezierPointTuple">现在选中的贝塞尔点</param>
        public void SingleSelectBezierPointUndo(
            SingleSelectCmdRecord selectCmdRecord, (string, BezierPointType) preBezierPointTuple, (string, BezierPointType) posBezierPointTuple)
        {
            // 取消贝塞尔点选中
            _selectedBezierPoint = default;
            _procedureDesign.CmdController.DeselectBezierPointOnly(posBezierPointTuple.Item1, posBezierPointTuple.Item2);

            // 选中贝塞尔点
            (string preCommandID, BezierPointType preType) = preBezierPointTuple;
            // The previous handle is restored only when one existed.
            if (preCommandID != null || preType != BezierPointType.None)
            {
                _procedureDesign.CmdController.SelectBezierPointOnly(preBezierPointTuple.Item1, preBezierPointTuple.Item2);
                // The field is updated after the controller call. The nested command undo below
                // runs last, the mirror of redo where it ran first.
                _selectedBezierPoint = new ValueTuple<string, BezierPointType>(preBezierPointTuple.Item1, preBezierPointTuple.Item2);
            }

            // 这里选中指令和包
            selectCmdRecord?.Undo();
        }


        /// <summary>
        /// 改变点击指令选中状态操作
        /// </summary>
        /// <param name="cmdID">指令id</param>
        public void ChangeSelectCmd(string cmdID)
        {
            // The owner pack decides which reduce or increase path runs, since in-pack and outside
            // selections build different option types. Every toggle is recorded.
            string ownerPackID = _procedureDesign.CmdController.GetOwnerPackIDOfCmd(cmdID);
            // A selected command is removed from the selection and an unselected one is added.
            if (_selectedCmdIDList.Contains(cmdID))
            {
                if (string.IsNullOrEmpty(ownerPackID))
                {
                    // 不在包内置指令，直接减少一条指令
                    ReduceCmdsOutPack(new[] {cmdID}, true);
                }
                else
                {
                    // 在包内置指令，直接减少一条指令
                    ReduceCmdsInPack(ownerPackID, new[] {cmdID}, true);
                }
            }
            else
            {
                if (string.IsNullOrEmpty(ownerPackID))
                {
                    // 不在包内置指令，增加一条指令
                    IncreaseCmdsOutPack(new[] {cmdID}, true);
                }
                else
                {
                    // 在包内置指令，增加一条指令
                    IncreaseCmdsInPack(ownerPackID, new[] {cmdID}, true);
                }
            }
        }

        /// <summary>
        /// 改变点击包选中状态操作
        /// </summary>
        /// <param name="packID">包id</param>
        public void ChangeSelectPack(string packID)
        {
            // Toggles the pack: reduce if selected, increase otherwise, and both are always
            // recorded.
            if (_selectedPackIDList.Contains(packID))
            {
                ReducePacks(new[] {packID}, true);
            }
            else
            {
                IncreasePacks(new[] {packID}, true);
            }
        }

        /// <summary>
        /// 增加包内置指令选中操作
        /// </summary>
        /// <param name="ownerPackID">包id</param>
        /// <param name="selectCmdIDs">选中的指令id列表</param>
        /// <param name="isRecord">是否加入操作记录器</param>
        public void IncreaseCmdsInPack(string ownerPackID, string[] selectCmdIDs, bool isRecord)
        {
            // Null for an empty array. Otherwise the record is applied and optionally stored.
            IncreaseCmdsInPackRecord record = GetIncreaseCmdsInPackRecord(ownerPackID, selectCmdIDs);
            if (record == null)
            {
                return;
            }

            // Applied via the record, which holds the added IDs and both options.
            record.Redo();

            if (isRecord)
            {
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 得到增加包内置指令选中操作记录
        /// </summary>
        /// <param name="ownerPackID">归属包id</param>
        /// <param name="selectCmdIDs">选中的指令id列表</param>
        /// <returns>记录</returns>
        public IncreaseCmdsInPackRecord GetIncreaseCmdsInPackRecord(string ownerPackID, string[] selectCmdIDs)
        {
            // An empty array yields no record.
            if (selectCmdIDs.Length == 0)
            {
                return null;
            }

            // The option is cloned before anything changes so undo can restore the panel.
            BaseOption preOption = _option.Clone();
            // The post option is built from this pack's already selected commands plus the new
            // ones. For example, a selected with b and c added gives an option over [a, b, c].
            string[] selectCmdIDsInThisPack = _procedureDesign.CmdController.GetSelectedCmdIDsInPacks(_selectedCmdIDList, new[] {ownerPackID});
            CmdInPackOption postOption = GetSelectCmdsInPackOption(ownerPackID, selectCmdIDsInThisPack.Concat(selectCmdIDs).ToArray());
            return new IncreaseCmdsInPackRecord(this, selectCmdIDs, preOption, postOption);
        }

        /// <summary>
        /// 增加包内置指令选中操作 - 重做
        /// </summary>
        /// <param name="selectCmdIDs">选中的指令id列表</param>
        /// <param name="postOption">增加选中后的操作界面选项</param>
        public void IncreaseCmdsInPackRedo(string[] selectCmdIDs, BaseOption postOption)
        {
            // SelectCmdsOnly appends the IDs. The option was computed when the record was built.
            SelectCmdsOnly(selectCmdIDs);
            _option = postOption;
            _procedureDesign.ResetEditOptions(postOption);
        }

        /// <summary>
        /// 增加包内置指令选中操作 - 还原
        /// </summary>
        /// <param name="selectCmdIDs">选中的指令id列表</param>
        /// <param name="preOption">增加选中前的操作界面选项</param>
        public void IncreaseCmdsInPackUndo(string[] selectCmdIDs, BaseOption preOption)
        {
            // Undo releases exactly the IDs that redo added and restores the earlier option.
            DeselectCmdsOnly(selectCmdIDs);
            _option = preOption;
            _procedureDesign.ResetEditOptions(preOption);
        }

        /// <summary>
        /// 增加包外部指令选中操作
        /// </summary>
        /// <param name="selectCmdIDs">选中的指令id列表</param>
        /// <param name="isRecord">是否加入操作记录器</param>
        public void IncreaseCmdsOutPack(string[] selectCmdIDs, bool isRecord)
        {
            // Null for an empty array, and then nothing is applied.
            IncreaseCmdsOutPackRecord record = GetIncreaseCmdsOutPackRecord(selectCmdIDs);
            if (record == null)
            {
                return;
            }

            // Applied by the record's Redo. History is optional.
            record.Redo();

            if (isRecord)
            {
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 得到增加包外部指令选中操作记录
        /// </summary>
        /// <param name="selectCmdIDs">选中的指令id列表</param>
        /// <returns>记录</returns>
        public IncreaseCmdsOutPackRecord GetIncreaseCmdsOutPackRecord(string[] selectCmdIDs)
        {
            // An empty array gives no record.
            if (selectCmdIDs.Length == 0)
            {
                return null;
            }

            BaseOption preOption = _option.Clone();
            // The post option covers the selected outside-pack commands, the new ones and every
            // selected pack.
            string[] selectCmdIDsInThisPack = _procedureDesign.CmdController.GetSelectedCmdIDsOutPack(_selectedCmdIDList);
            CmdAndPackOption postOption = GetSelectCmdAndPackOption(_selectedPackIDList.ToArray(), selectCmdIDsInThisPack.Concat(selectCmdIDs).ToArray());
            return new IncreaseCmdsOutPackRecord(this, selectCmdIDs, preOption, postOption);
        }

        /// <summary>
        /// 增加包外部指令选中操作 - 重做
        /// </summary>
        /// <param name="selectCmdIDs">选中的指令id列表</param>
        /// <param name="postOption">增加选中后的操作界面选项</param>
        public void IncreaseCmdsOutPackRedo(string[] selectCmdIDs, BaseOption postOption)
        {
            // The new commands are appended and the prepared option is applied.
            SelectCmdsOnly(selectCmdIDs);
            _option = postOption;
            _procedureDesign.ResetEditOptions(postOption);
        }

        /// <summary>
        /// 增加包外部指令选中操作 - 还原
        /// </summary>
        /// <param name="selectCmdIDs">选中的指令id列表</param>
        /// <param name="preOption">增加选中前的操作界面选项</param>
        public void IncreaseCmdsOutPackUndo(string[] selectCmdIDs, BaseOption preOption)
        {
            // Releases the added commands and restores the option from before the add.
            DeselectCmdsOnly(selectCmdIDs);
            _option = preOption;
            _procedureDesign.ResetEditOptions(preOption);
        }

        /// <summary>
        /// 增加包选中操作
        /// </summary>
        /// <param name="selectPackIDs">选中的包id列表</param>
        /// <param name="isRecord">是否加入操作记录器</param>
        public void IncreasePacks(string[] selectPackIDs, bool isRecord)
        {
            // Null for an empty array.
            IncreasePacksRecord record = GetIncreasePacksRecord(selectPackIDs);
            if (record == null)
            {
                return;
            }

            // Applied through the record, and recorded when isRecord is true.
            record.Redo();

            if (isRecord)
            {
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 得到增加包操作记录
        /// </summary>
        /// <param name="selectPackIDs">选中的包id列表</param>
        /// <returns>记录</returns>
        public IncreasePacksRecord GetIncreasePacksRecord(string[] selectPackIDs)
        {
            // An empty array gives no record.
            if (selectPackIDs.Length == 0)
            {
                return null;
            }

            BaseOption preOption = _option.Clone();
            // The post option covers every selected pack plus the new ones, with the current
            // outside-pack commands unchanged.
            string[] selectCmdIDsInThisPack = _procedureDesign.CmdController.GetSelectedCmdIDsOutPack(_selectedCmdIDList);
            List<string> currentSelectPackIDs = new List<string>();
            currentSelectPackIDs.AddRange(_selectedPackIDList);
            currentSelectPackIDs.AddRange(selectPackIDs);
            CmdAndPackOption postOption = GetSelectCmdAndPackOption(currentSelectPackIDs.ToArray(), selectCmdIDsInThisPack);
            return new IncreasePacksRecord(this, selectPackIDs, preOption, postOption);
        }

        /// <summary>
        /// 增加包操作 - 重做
        /// </summary>
        /// <param name="selectPackIDs">选中的包id列表</param>
        /// <param name="postOption">增加选中后的操作界面选项</param>
        public void IncreasePacksRedo(string[] selectPackIDs, BaseOption postOption)
        {
            // The packs are appended and highlighted, then the prepared option is applied.
            SelectPacksOnly(selectPackIDs);
            _option = postOption;
            _procedureDesign.ResetEditOptions(postOption);
        }

        /// <summary>
        /// 增加包操作 - 还原
        /// </summary>
        /// <param name="selectPackIDs">选中的包id列表</param>
        /// <param name="preOption">增加选中前的操作界面选项</param>
        public void IncreasePacksUndo(string[] selectPackIDs, BaseOption preOption)
        {
            // Releases only the packs this record added.
            DeselectPacksOnly(selectPackIDs);
            _option = preOption;
            _procedureDesign.ResetEditOptions(preOption);
        }

        /// <summary>
        /// 减少包内置指令选中操作
        /// </summary>
        /// <param name="ownerPackID">包id</param>
        /// <param name="deselectCmdIDs">取消选中的指令id列表</param>
        /// <param name="isRecord">是否加入操作记录器</param>
        public void ReduceCmdsInPack(string ownerPackID, string[] deselectCmdIDs, bool isRecord)
        {
            // Null for an empty array.
            ReduceCmdsInPackRecord record = GetReduceCmdsInPackRecord(ownerPackID, deselectCmdIDs);
            if (record == null)
            {
                return;
            }

            // Applied by the record's Redo, and optionally recorded.
            record.Redo();
            if (isRecord)
            {
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 得到减少包内置指令选中操作记录
        /// </summary>
        /// <param name="ownerPackID">归属包id</param>
        /// <param name="deselectCmdIDs">取消选中的指令id列表</param>
        /// <returns>记录</returns>
        public ReduceCmdsInPackRecord GetReduceCmdsInPackRecord(string ownerPackID, string[] deselectCmdIDs)
        {
            // An empty array yields no record.
            if (deselectCmdIDs.Length == 0)
            {
                return null;
            }

            BaseOption preOption = _option.Clone();
            // This is the remaining selection in this pack after removal, and Where keeps the
            // order. For example, [a, b, c] minus [b] gives [a, c].
            string[] selectCmdIDsInThisPack = _procedureDesign.CmdController.GetSelectedCmdIDsInPacks(_selectedCmdIDList, new[] {ownerPackID});
            string[] selectCmdIDsInThisPackReduce = selectCmdIDsInThisPack.Where(cmdID => !deselectCmdIDs.Contains(cmdID)).ToArray();
            BaseOption postOption = null;
            // If commands remain in this pack, the option stays in-pack. If none remain, it falls
            // back to the outside-pack commands and packs. If those are empty too, postOption
            // stays null and is passed on as is.
            if (selectCmdIDsInThisPackReduce.Length != 0)
            {
                postOption = GetSelectCmdsInPackOption(ownerPackID, selectCmdIDsInThisPackReduce);
            }
            else
            {
                selectCmdIDsInThisPack = _procedureDesign.CmdController.GetSelectedCmdIDsOutPack(_selectedCmdIDList);
                string[] selectPackIDs = _selectedPackIDList.ToArray();
                if (selectCmdIDsInThisPack.Length != 0 || selectPackIDs.Length != 0)
                {
                    postOption = GetSelectCmdAndPackOption(selectPackIDs, selectCmdIDsInThisPack);
                }
            }

            // 处理贝塞尔点取消选中
            (string id, BezierPointType type) deselectedBezierPointTuple = (null, BezierPointType.None);
            (string bpCmdID, BezierPointType bpType) = _selectedBezierPoint;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                // The handle is released only when its command is among those being deselected.
                if (deselectCmdIDs.Contains(_selectedBezierPoint.Item1))
                {
                    deselectedBezierPointTuple = new ValueTuple<string, BezierPointType>(_selectedBezierPoint.Item1, _selectedBezierPoint.Item2);
                }
            }

            return new ReduceCmdsInPackRecord(this, deselectedBezierPointTuple, deselectCmdIDs, preOption, postOption);
        }

        /// <summary>
        /// 减少包内置指令选中操作 - 重做
        /// </summary>
        /// <param name="deselectedBezierPointTuple">选中的贝塞尔点</param>
        /// <param name="deselectCmdIDs">取消选中的指令id列表</param>
        /// <param name="postOption">减少选中后的操作界面选项</param>
        public void ReduceCmdsInPackRedo((string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, BaseOption postOption)
        {
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            // The handle is released before the commands, while its command is still selected.
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = default;
                _procedureDesign.CmdController.DeselectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            // Then the commands are released and the prepared option applied.
            DeselectCmdsOnly(deselectCmdIDs);
            _option = postOption;
            _procedureDesign.ResetEditOptions(postOption);
        }

        /// <summary>
        /// 减少包内置指令选中操作 - 还原
        /// </summary>
        /// <param name="deselectedBezierPointTuple">选中的贝塞尔点</param>
        /// <param name="deselectCmdIDs">取消选中的指令id列表</param>
        /// <param name="preOption">减少选中前的操作界面选项</param>
        public void ReduceCmdsInPackUndo((string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, BaseOption preOption)
        {
            // The commands are reselected before the handle is restored, the reverse of redo.
            SelectCmdsOnly(deselectCmdIDs);
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = new ValueTuple<string, BezierPointType>(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
                _procedureDesign.CmdController.SelectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            // The option cloned before the reduce is restored.
            _option = preOption;
            _procedureDesign.ResetEditOptions(preOption);
        }

        /// <summary>
        /// 减少包外部指令选中操作
        /// </summary>
        /// <param name="deselectCmdIDs">取消选中的指令id列表</param>
        /// <param name="isRecord">是否加入操作记录器</param>
        public void ReduceCmdsOutPack(string[] deselectCmdIDs, bool isRecord)
        {
            // Null for an empty array.
            ReduceCmdsOutPackRecord record = GetReduceCmdsOutPackRecord(deselectCmdIDs);
            if (record == null)
            {
                return;
            }

            // Applied by the record, and recorded when asked.
            record.Redo();
            if (isRecord)
            {
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 得到减少包外部指令选中操作记录
        /// </summary>
        /// <param name="deselectCmdIDs">取消选中的指令id列表</param>
        /// <returns>记录</returns>
        public ReduceCmdsOutPackRecord GetReduceCmdsOutPackRecord(string[] deselectCmdIDs)
        {
            // An empty array yields no record.
            if (deselectCmdIDs.Length == 0)
            {
                return null;
            }

            BaseOption preOption = _option.Clone();
            string[] selectCmdIDsInThisPack = _procedureDesign.CmdController.GetSelectedCmdIDsOutPack(_selectedCmdIDList);
            // The outside-pack selection after removal, in order. For example, [x, y] minus [y]
            // gives [x].
            string[] selectCmdIDsInThisPackReduce = selectCmdIDsInThisPack.Where(cmdID => !deselectCmdIDs.Contains(cmdID)).ToArray();
            string[] selectPackIDs = _selectedPackIDList.ToArray();
            BaseOption postOption;
            // The option stays a command and pack option while anything remains. Otherwise it
            // falls back to the selected drone's option, and the drone may be -1.
            if (selectCmdIDsInThisPackReduce.Length != 0 || selectPackIDs.Length != 0)
            {
                postOption = GetSelectCmdAndPackOption(selectPackIDs, selectCmdIDsInThisPackReduce);
            }
            else
            {
                postOption = GetSingleSelectDroneOption(_selectedDroneID);
            }

            // 处理贝塞尔点取消选中
            (string id, BezierPointType type) deselectedBezierPointTuple = (null, BezierPointType.None);
            (string bpCmdID, BezierPointType bpType) = _selectedBezierPoint;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                // The handle is released only when its command is one of those deselected.
                if (deselectCmdIDs.Contains(_selectedBezierPoint.Item1))
                {
                    deselectedBezierPointTuple = new ValueTuple<string, BezierPointType>(_selectedBezierPoint.Item1, _selectedBezierPoint.Item2);
                }
            }

            return new ReduceCmdsOutPackRecord(this, deselectedBezierPointTuple, deselectCmdIDs, preOption, postOption);
        }

        /// <summary>
        /// 减少包外部指令选中操作 - 重做
        /// </summary>
        /// <param name="deselectedBezierPointTuple">选中的贝塞尔点</param>
        /// <param name="deselectCmdIDs">取消选中的指令id列表</param>
        /// <param name="postOption">减少选中后的操作界面选项</param>
        public void ReduceCmdsOutPackRedo((string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, BaseOption postOption)
        {
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            // The handle is released first, then the commands, then the option is applied.
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = default;
                _procedureDesign.CmdController.DeselectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            DeselectCmdsOnly(deselectCmdIDs);
            _option = postOption;
            _procedureDesign.ResetEditOptions(postOption);
        }

        /// <summary>
        /// 减少包外部指令选中操作 - 还原
        /// </summary>
        /// <param name="deselectedBezierPointTuple">选中的贝塞尔点</param>
        /// <param name="deselectCmdIDs">取消选中的指令id列表</param>
        /// <param name="preOption">减少选中前的操作界面选项</param>
        public void ReduceCmdsOutPackUndo((string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, BaseOption preOption)
        {
            // The commands are reselected, then the handle, then the saved option is applied.
            SelectCmdsOnly(deselectCmdIDs);
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = new ValueTuple<string, BezierPointType>(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
                _procedureDesign.CmdController.SelectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            _option = preOption;
            _procedureDesign.ResetEditOptions(preOption);
        }

        /// <summary>
        /// 减少包选中操作
        /// </summary>
        /// <param name="deselectPackIDs">取消选中的包id列表</param>
        /// <param name="isRecord">是否加入操作记录器</param>
        public void ReducePacks(string[] deselectPackIDs, bool isRecord)
        {
            // Null for an empty array.
            ReducePacksRecord record = GetReducePacksRecord(deselectPackIDs);
            if (record == null)
            {
                return;
            }

            // Applied by the record's Redo, and optionally recorded.
            record.Redo();
            if (isRecord)
            {
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 得到减少包选中操作记录
        /// </summary>
        /// <param name="deselectPackIDs">取消选中的包id列表</param>
        /// <returns>记录</returns>
        public ReducePacksRecord GetReducePacksRecord(string[] deselectPackIDs)
        {
            // An empty array gives no record.
            if (deselectPackIDs.Length == 0)
            {
                return null;
            }

            BaseOption preOption = _option.Clone();
            // Selected commands inside the released packs are gathered so they are deselected
            // along with their packs.
            string[] selectCmdIDsInPack = _procedureDesign.CmdController.GetSelectedCmdIDsInPacks(_selectedCmdIDList, deselectPackIDs);

            string[] selectCmdIDsOutPack = _procedureDesign.CmdController.GetSelectedCmdIDsOutPack(_selectedCmdIDList);
            // The packs left after removal, combined with the outside commands, decide the post
            // option.
            string[] selectPackIDs = _selectedPackIDList.Where(packID => !deselectPackIDs.Contains(packID)).ToArray();
            BaseOption postOption;
            // Anything left gives a command and pack option. Nothing left falls back to the
            // selected drone's option.
            if (selectCmdIDsOutPack.Length != 0 || selectPackIDs.Length != 0)
            {
                postOption = GetSelectCmdAndPackOption(selectPackIDs, selectCmdIDsOutPack);
            }
            else
            {
                postOption = GetSingleSelectDroneOption(_selectedDroneID);
            }

            (string id, BezierPointType type) deselectedBezierPointTuple = (null, BezierPointType.None);
            (string bpCmdID, BezierPointType bpType) = _selectedBezierPoint;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                // The handle is kept only if its command sits in one of the released packs.
                if (selectCmdIDsInPack.Contains(_selectedBezierPoint.Item1))
                {
                    deselectedBezierPointTuple = new ValueTuple<string, BezierPointType>(_selectedBezierPoint.Item1, _selectedBezierPoint.Item2);
                }
            }

            return new ReducePacksRecord(this, deselectedBezierPointTuple, selectCmdIDsInPack, deselectPackIDs, preOption, postOption);
        }

        /// <summary>
        /// 减少包选中操作 - 重做
        /// </summary>
        /// <param name="deselectedBezierPointTuple">取消选中的贝塞尔点</param>
        /// <param name="deselectCmdIDs">取消选中的指令</param>
        /// <param name="deselectPackIDs">取消选中的包</param>
        /// <param name="postOption">减少选中后的操作界面选项</param>
        public void ReducePacksRedo((string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, string[] deselectPackIDs, BaseOption postOption)
        {
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = default;
                _procedureDesign.CmdController.DeselectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            // The inner commands are released before their packs, so the command form count
            // settles before the package form updates.
            DeselectCmdsOnly(deselectCmdIDs);
            DeselectPacksOnly(deselectPackIDs);
            _option = postOption;
            _procedureDesign.ResetEditOptions(postOption);
        }

        /// <summary>
        /// 减少包选中操作 - 还原
        /// </summary>
        /// <param name="deselectedBezierPointTuple">选中的贝塞尔点</param>
        /// <param name="deselectPackIDs">取消选中的包id列表</param>
        /// <param name="deselectCmdIDs">取消选中的指令id列表</param>
        /// <param name="preOption">减少选中前的操作界面选项</param>
        public void ReducePacksUndo((string, BezierPointType) deselectedBezierPointTuple, string[] deselectPackIDs, string[] deselectCmdIDs, BaseOption preOption)
        {
            // The packs are restored before their inner commands, then the handle and the option.
            SelectPacksOnly(deselectPackIDs);
            SelectCmdsOnly(deselectCmdIDs);
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = new ValueTuple<string, BezierPointType>(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
                _procedureDesign.CmdController.SelectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            _option = preOption;
            _procedureDesign.ResetEditOptions(preOption);
        }

        /// <summary>
        /// 减少指令和包选中操作
        /// </summary>
        /// <param name="deselectCmdIDs">取消选中的指令id列表</param>
        /// <param name="deselectPackIDs">取消选中的包id列表</param>
        /// <param name="isRecord">是否加入操作记录器</param>
        public void ReduceCmdsAndPacks(string[] deselectCmdIDs, string[] deselectPackIDs, bool isRecord = true)
        {
            // Null when both arrays are empty.
            ReduceCmdsAndPacksRecord record = GetReduceCmdsAndPacksRecord(deselectCmdIDs, deselectPackIDs);
            if (record == null)
            {
                return;
            }

            // Applied through the record, and optionally stored for undo.
            record.Redo();
            if (isRecord)
            {
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 得到减少指令和包选中操作
        /// </summary>
        /// <param name="deselectCmdIDs">取消选中的指令id列表</param>
        /// <param name="deselectPackIDs">取消选中的包id列表</param>
        /// <returns>记录</returns>
        public ReduceCmdsAndPacksRecord GetReduceCmdsAndPacksRecord(string[] deselectCmdIDs, string[] deselectPackIDs)
        {
            // Returns null only when both arrays are empty.
            if (deselectCmdIDs.Length == 0 && deselectPackIDs.Length == 0)
            {
                return null;
            }

            // Selected commands inside the packs being released are collected so they leave with
            // their packs.
            string[] selectCmdIDsInPack = _procedureDesign.CmdController.GetSelectedCmdIDsInPacks(_selectedCmdIDList, deselectPackIDs);

            string[] selectCmdIDsOutPack = _procedureDesign.CmdController.GetSelectedCmdIDsOutPack(_selectedCmdIDList);
            // The post option is computed from what remains after removing the released commands
            // and packs.
            selectCmdIDsOutPack = selectCmdIDsOutPack.Where(cmdID => !deselectCmdIDs.Contains(cmdID)).ToArray();
            string[] selectPackIDs = _selectedPackIDList.Where(packID => !deselectPackIDs.Contains(packID)).ToArray();
            BaseOption postOption;
            // Anything remaining gives a command and pack option. Otherwise the panel falls back
            // to the selected drone's option.
            if (selectCmdIDsOutPack.Length != 0 || selectPackIDs.Length != 0)
            {
                postOption = GetSelectCmdAndPackOption(selectPackIDs, selectCmdIDsOutPack);
            }
            else
            {
                postOption = GetSingleSelectDroneOption(_selectedDroneID);
            }

            BaseOption preOption = _option.Clone();

            // The release list is extended with selected commands inside released packs, so they
            // are freed with their packs and the handle test covers them. For example, releasing
            // [x] with pack p holding selected y gives [x, y].
            string[] givenDeselectCmdIDs = deselectCmdIDs;
            deselectCmdIDs = deselectCmdIDs.Concat(selectCmdIDsInPack.Where(cmdID => !givenDeselectCmdIDs.Contains(cmdID))).ToArray();
            (string id, BezierPointType type) deselectedBezierPointTuple = (null, BezierPointType.None);
            (string bpCmdID, BezierPointType bpType) = _selectedBezierPoint;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                if (deselectCmdIDs.Contains(_selectedBezierPoint.Item1))
                {
                    deselectedBezierPointTuple = new ValueTuple<string, BezierPointType>(_selectedBezierPoint.Item1, _selectedBezierPoint.Item2);
                }
            }

            return new ReduceCmdsAndPacksRecord(this, deselectedBezierPointTuple, deselectCmdIDs, deselectPackIDs, preOption, postOption);
        }

        /// <summary>
        /// 减少指令和包选中操作 - 重做
        /// </summary>
        /// <param name="deselectedBezierPointTuple">取消选中的贝塞尔点</param>
        /// <param name="deselectCmdIDs">取消选中的指令</param>
        /// <param name="deselectPackIDs">取消选中的包</param>
        /// <param name="postOption">减少选中后的操作界面选项</param>
        public void ReduceCmdsAndPacksRedo(
            (string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs,
            string[] deselectPackIDs, BaseOption postOption)
        {
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = default;
                _procedureDesign.CmdController.DeselectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            // The commands and packs are released after the handle, so its command is still
            // selected when the handle is dropped.
            DeselectCmdsOnly(deselectCmdIDs);
            DeselectPacksOnly(deselectPackIDs);


            // 因为可能会把包选中指令给取消选中，因此需要选中一次
            bpCmdID = deselectedBezierPointTuple.Item1;
            bpType = deselectedBezierPointTuple.Item2;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = new ValueTuple<string, BezierPointType>(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
                _procedureDesign.CmdController.SelectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            _option = postOption;
            _procedureDesign.ResetEditOptions(postOption);
        }

        /// <summary>
        /// 减少指令和包选中操作 - 还原
        /// </summary>
        /// <param name="deselectedBezierPointTuple">选中的贝塞尔点</param>
        /// <param name="deselectPackIDs">取消选中的包id列表</param>
        /// <param name="deselectCmdIDs">取消选中的指令id列表</param>
        /// <param name="preOption">减少选中前的操作界面选项</param>
        public void ReduceCmdsAndPacksUndo((string, BezierPointType) deselectedBezierPointTuple, string[] deselectPackIDs, string[] deselectCmdIDs, BaseOption preOption)
        {
            // Packs are restored first, then commands, then the saved option.
            SelectPacksOnly(deselectPackIDs);
            SelectCmdsOnly(deselectCmdIDs);
            _option = preOption;
            _procedureDesign.ResetEditOptions(preOption);
        }


        /// <summary>
        /// 取消选中形状点操作
        /// </summary>
        /// <param name="deselectShapePointID">取消选中的形状点id</param>
        /// <param name="isRecord">是否加入操作记录器</param>
        public void DeselectShapePoint(int deselectShapePointID, bool isRecord)
        {
            // Null only for -1.
            DeselectShapePointRecord record = GetDeselectShapePointRecord(deselectShapePointID);
            if (record == null)
            {
                return;
            }

            // Applied by the record, and stored when isRecord is true.
            record.Redo();

            if (isRecord)
            {
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 得到取消选中形状点操作记录
        /// </summary>
        /// <param name="deselectShapePointID">取消选中的形状点id</param>
        /// <returns>记录</returns>
        public DeselectShapePointRecord GetDeselectShapePointRecord(int deselectShapePointID)
        {
            // Only -1 returns null. The ID is not compared with the current point, so a record is
            // built even for an unselected point.
            if (deselectShapePointID == -1)
            {
                return null;
            }

            // Only the point ID and the option clone are stored. The owner shape is read from the
            // field on undo.
            return new DeselectShapePointRecord(this, deselectShapePointID, _option.Clone());
        }

        /// <summary>
        /// 取消选中形状点操作 - 重做
        /// </summary>
        /// <param name="deselectShapePointID">取消选中的形状点id</param>
        public void DeselectShapePointRedo(int deselectShapePointID)
        {
            // After the point is released, the panel shows the option for the shape that is still
            // selected.
            DeselectShapePointOnly(deselectShapePointID);
            ShapeOption shapeOption = new ShapeOption(_selectedShapeID, true, true);
            _option = shapeOption;
            _procedureDesign.ResetEditOptions(shapeOption);
        }

        /// <summary>
        /// 取消选中形状点操作 - 还原
        /// </summary>
        /// <param name="deselectShapePointID">取消选中的形状点id</param>
        /// <param name="preOption">之前的操作</param>
        public void DeselectShapePointUndo(int deselectShapePointID, BaseOption preOption)
        {
            // The point is reselected under whichever shape is selected at undo time.
            SelectShapePointOnly(_selectedShapeID, deselectShapePointID);

            _option = preOption;
            _procedureDesign.ResetEditOptions(preOption);
        }

        /// <summary>
        /// 取消选中形状操作
        /// </summary>
        /// <param name="deselectShapeID">取消选中的形状id</param>
        /// <param name="isRecord">是否加入操作记录器</param>
        public void DeselectShape(int deselectShapeID, bool isRecord)
        {
            // Null only for -1.
            DeselectShapeRecord record = GetDeselectShapeRecord(deselectShapeID);
            if (record == null)
            {
                return;
            }

            // Applied through the record, and recorded only when asked.
            record.Redo();
            if (isRecord)
            {
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 得到取消选中形状操作记录
        /// </summary>
        /// <param name="deselectShapeID">取消选中的形状id</param>
        /// <returns>记录</returns>
        public DeselectShapeRecord GetDeselectShapeRecord(int deselectShapeID)
        {
            if (deselectShapeID == -1)
            {
                return null;
            }

            // The current point is stored too, since releasing a shape also releases its point.
            return new DeselectShapeRecord(this, _selectedShapePointID, deselectShapeID, _option.Clone());
        }

        /// <summary>
        /// 取消选中形状操作 - 重做
        /// </summary>
        /// <param name="deselectShapePointID">取消选中的形状点id</param>
        /// <param name="deselectShapeID">取消选中的形状id</param>
        public void DeselectShapeRedo(int deselectShapePointID, int deselectShapeID)
        {
            // The point is released first, then the shape, and the panel is then cleared with a
            // NoneOption.
            DeselectShapePointOnly(deselectShapePointID);
            DeselectShapeOnly(deselectShapeID);
            NoneOption noneOption = new NoneOption();
            _option = noneOption;
            _procedureDesign.ResetEditOptions(noneOption);
        }

        /// <summary>
        /// 取消选中形状操作 - 还原
        /// </summary>
        /// <param name="deselectShapeID">取消选中的形状id</param>
        /// <param name="deselectShapePointID">取消选中的形状点id</param>
        /// <param name="preOption">之前的操作</param>
        public void DeselectShapeUndo(int deselectShapeID, int deselectShapePointID, BaseOption preOption)
        {
            // The shape comes back before its point, so the point display has its owner shape
            // again.
            SelectShapeOnly(deselectShapeID);
            SelectShapePointOnly(deselectShapeID, deselectShapePointID);

            _option = preOption;
            _procedureDesign.ResetEditOptions(preOption);
        }

        /// <summary>
        /// 取消选中无人机操作
        /// </summary>
        /// <param name="deselectDroneID">取消选中的无人机id</param>
        /// <param name="isRecord">是否加入操作记录器</param>
        public void DeselectDrone(int deselectDroneID, bool isRecord)
        {
            // Null only for -1.
            DeselectDroneRecord record = GetDeselectDroneRecord(deselectDroneID);
            if (record == null)
            {
                return;
            }

            // Applied via the record's Redo, and optionally recorded.
            record.Redo();

            if (isRecord)
            {
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 得到取消选中无人机操作记录
        /// </summary>
        /// <param name="deselectDroneID">取消选中的无人机id</param>
        /// <returns>记录</returns>
        public DeselectDroneRecord GetDeselectDroneRecord(int deselectDroneID)
        {
            // -1 yields no record.
            if (deselectDroneID == -1)
            {
                return null;
            }

            (string id, BezierPointType type) deselectedBezierPointTuple = (null, BezierPointType.None);
            (string bpCmdID, BezierPointType bpType) = _selectedBezierPoint;
            // Any set handle is saved, since the drone's commands are released with it.
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                deselectedBezierPointTuple = new ValueTuple<string, BezierPointType>(_selectedBezierPoint.Item1, _selectedBezierPoint.Item2);
            }

            (string[] cmdIDs, string[] packIDs) = _procedureDesign.CmdController.GetSelectedIDsInDrone(_selectedCmdIDList, _selectedPackIDList, deselectDroneID);

            // The selected commands and packs that GetSelectedIDsInDrone finds for this drone go
            // into the record, so releasing the drone frees them too.
            return new DeselectDroneRecord(this, deselectedBezierPointTuple, cmdIDs, packIDs, deselectDroneID, _option.Clone());
        }

        /// <summary>
        /// 取消选中无人机操作 - 重做
        /// </summary>
        /// <param name="deselectedBezierPointTuple">选中的贝塞尔点id</param>
        /// <param name="deselectCmdIDs">取消选中的指令</param>
        /// <param name="deselectPackIDs">取消选中的包id列表</param>
        /// <param name="deselectDroneID">取消选中的无人机id</param>
        public void DeselectDroneRedo((string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, string[] deselectPackIDs, int deselectDroneID)
        {
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = default;
                _procedureDesign.CmdController.DeselectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            // Commands and packs are released before the drone. Releasing the drone last closes
            // the command tree form.
            DeselectCmdsOnly(deselectCmdIDs);
            DeselectPacksOnly(deselectPackIDs);
            DeselectDroneOnly(deselectDroneID);
            // With the drone gone, the panel is cleared to a NoneOption.
            NoneOption noneOption = new NoneOption();
            _option = noneOption;
            _procedureDesign.ResetEditOptions(noneOption);
        }

        /// <summary>
        /// 取消选中无人机操作 - 还原
        /// </summary>
        /// <param name="deselectedBezierPointTuple">选中的贝塞尔点id</param>
        /// <param name="deselectDroneID">取消选中的无人机id</param>
        /// <param name="deselectPackIDs">取消选中的包id列表</param>
        /// <param name="deselectCmdIDs">取消选中的指令</param>
        /// <param name="preOption">之前的操作</param>
        public void DeselectDroneUndo((string, BezierPointType) deselectedBezierPointTuple, int deselectDroneID, string[] deselectPackIDs, string[] deselectCmdIDs, BaseOption preOption)
        {
            // The drone comes back first, then packs, commands and the handle, the reverse of
            // redo.
            SelectDroneOnly(deselectDroneID);
            SelectPacksOnly(deselectPackIDs);
            SelectCmdsOnly(deselectCmdIDs);
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = new ValueTuple<string, BezierPointType>(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
                _procedureDesign.CmdController.SelectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            _option = preOption;
            _procedureDesign.ResetEditOptions(preOption);
        }

        /// <summary>
        /// 取消包内置指令选择并选中指令
        /// </summary>
        /// <param name="ownerPackID">包id</param>
        /// <param name="deselectCmdIDs">取消选中的指令</param>
        /// <param name="selectCmdIDs">选中的指令</param>
        /// <param name="isRecord">是否加入操作记录器</param>
        public void MultiCmdsInPack(string ownerPackID, string[] deselectCmdIDs, string[] selectCmdIDs, bool isRecord)
        {
            // Null when both arrays are empty.
            MultiCmdsInPackRecord record = GetMultiCmdsInPackRecord(ownerPackID, deselectCmdIDs, selectCmdIDs);
            if (record == null)
            {
                return;
            }

            // Applied through the record's Redo, and recorded when isRecord is true.
            record.Redo();

            if (isRecord)
            {
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 得到取消包内置指令选择并选中指令记录
        /// </summary>
        /// <param name="ownerPackID">归属包id</param>
        /// <param name="deselectCmdIDs">取消选中的指令</param>
        /// <param name="selectCmdIDs">选中的指令</param>
        /// <returns>记录</returns>
        public MultiCmdsInPackRecord GetMultiCmdsInPackRecord(string ownerPackID, string[] deselectCmdIDs, string[] selectCmdIDs)
        {
            // Returns null only when both arrays are empty.
            if (deselectCmdIDs.Length == 0 && selectCmdIDs.Length == 0)
            {
                return null;
            }

            BaseOption preOption = _option.Clone();
            BaseOption postOption = null;
            // The resulting in-pack selection is the current commands of this pack, minus those
            // released, plus those selected. For example, [a, b] minus [a] plus [c] gives [b, c].
            string[] selectCmdIDsInThisPack = _procedureDesign.CmdController.GetSelectedCmdIDsInPacks(_selectedCmdIDList, new[] {ownerPackID});
            selectCmdIDsInThisPack = selectCmdIDsInThisPack.Where(cmdID => !deselectCmdIDs.Contains(cmdID)).ToArray();
            selectCmdIDsInThisPack = selectCmdIDsInThisPack.Concat(selectCmdIDs).ToArray();
            // Commands left in the pack keep an in-pack option. Otherwise the option falls back to
            // outside commands and packs, and postOption stays null when those are empty too.
            if (selectCmdIDsInThisPack.Length != 0)
            {
                postOption = GetSelectCmdsInPackOption(ownerPackID, selectCmdIDsInThisPack);
            }
            else
            {
                selectCmdIDsInThisPack = _procedureDesign.CmdController.GetSelectedCmdIDsOutPack(_selectedCmdIDList);
                string[] selectPackIDs = _selectedPackIDList.ToArray();
                if (selectCmdIDsInThisPack.Length != 0 || selectPackIDs.Length != 0)
                {
                    postOption = GetSelectCmdAndPackOption(selectPackIDs, selectCmdIDsInThisPack);
                }
            }

            // 处理贝塞尔点取消选中
            (string id, BezierPointType type) deselectedBezierPointTuple = (null, BezierPointType.None);
            (string bpCmdID, BezierPointType bpType) = _selectedBezierPoint;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                // The handle is released only if its command is among those deselected.
                if (deselectCmdIDs.Contains(_selectedBezierPoint.Item1))
                {
                    deselectedBezierPointTuple = new ValueTuple<string, BezierPointType>(_selectedBezierPoint.Item1, _selectedBezierPoint.Item2);
                }
            }

            return new MultiCmdsInPackRecord(this, deselectedBezierPointTuple, deselectCmdIDs, selectCmdIDs, preOption, postOption);
        }

        /// <summary>
        /// 取消包内置指令选择并选中指令 - 重做
        /// </summary>
        /// <param name="deselectedBezierPointTuple">选择的贝塞尔点</param>
        /// <param name="deselectCmdIDs">取消选中的指令</param>
        /// <param name="selectCmdIDs">选中的指令</param>
        /// <param name="postOption">取消选中并且选中指令后的操作面板</param>
        public void MultiCmdsInPackRedo((string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, string[] selectCmdIDs, BaseOption postOption)
        {
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = default;
                _procedureDesign.CmdController.DeselectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            // The swap runs in one call, so the command form updates once from the final count.
            DeselectAndSelectCmdsOnly(deselectCmdIDs, selectCmdIDs);
            _option = postOption;
            _procedureDesign.ResetEditOptions(postOption);
        }

        /// <summary>
        /// 取消包内置指令选择并选中指令 - 还原
        /// </summary>
        /// <param name="deselectedBezierPointTuple">选中的贝塞尔点</param>
        /// <param name="selectCmdIDs">选中的指令</param>
        /// <param name="deselectCmdIDs">取消选中的指令</param>
        /// <param name="preOption">取消选中并且选中指令前的操作面板</param>
        public void MultiCmdsInPackUndo((string, BezierPointType) deselectedBezierPointTuple, string[] selectCmdIDs, string[] deselectCmdIDs, BaseOption preOption)
        {
            // The arguments are swapped, so the commands redo selected are released and those it
            // released are reselected.
            DeselectAndSelectCmdsOnly(selectCmdIDs, deselectCmdIDs);
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = new ValueTuple<string, BezierPointType>(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
                _procedureDesign.CmdController.SelectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            _option = preOption;
            _procedureDesign.ResetEditOptions(preOption);
        }


        /// <summary>
        /// 多选指令和包选中操作
        /// </summary>
        /// <param name="deselectCmdIDs">取消选中的指令id列表</param>
        /// <param name="deselectPackIDs">取消选中的包id列表</param>
        /// <param name="selectPackIDs">选中的包id列表</param>
        /// <param name="selectCmdIDs">选中的指令id列表</param>
        /// <param name="isRecord">是否加入操作记录器</param>
        public void MultiCmdsAndPacks(string[] deselectCmdIDs, string[] deselectPackIDs, string[] selectPackIDs, string[] selectCmdIDs, bool isRecord = true)
        {
            // 得到点击选择记录
            MultiCmdsAndPacksRecord record = GetMultiCmdsAndPacksRecord(deselectCmdIDs, deselectPackIDs, selectPackIDs, selectCmdIDs);
            // Null when all four arrays are empty.
            if (record == null)
            {
                return;
            }

            // Applied by the record's Redo, and stored when isRecord is true.
            record.Redo();
            if (isRecord)
            {
                _desRecordContainer.Record(record);
            }
        }

        /// <summary>
        /// 得到多选指令和包选中记录
        /// </summary>
        /// <param name="deselectCmdIDs">取消选中的指令id列表</param>
        /// <param name="deselectPackIDs">取消选中的包id列表</param>
        /// <param name="selectPackIDs">选中的包id列表</param>
        /// <param name="selectCmdIDs">选中的指令id列表</param>
        /// <returns>记录</returns>
        public MultiCmdsAndPacksRecord GetMultiCmdsAndPacksRecord(string[] deselectCmdIDs, string[] deselectPackIDs, string[] selectPackIDs, string[] selectCmdIDs)
        {
            // Returns null only when every array is empty.
            if (deselectCmdIDs.Length == 0 && deselectPackIDs.Length == 0 && selectPackIDs.Length == 0 && selectCmdIDs.Length == 0)
            {
                return null;
            }

            // Selected commands inside released packs are collected so they are freed with their
            // packs.
            string[] selectCmdIDsInPack = _procedureDesign.CmdController.GetSelectedCmdIDsInPacks(_selectedCmdIDList, deselectPackIDs);
            string[] selectCmdIDsOutPack = _procedureDesign.CmdController.GetSelectedCmdIDsOutPack(_selectedCmdIDList);
            // The post state is the outside commands minus those released plus those selected, and
            // the packs minus those released plus those selected.
            selectCmdIDsOutPack = selectCmdIDsOutPack.Where(cmdID => !deselectCmdIDs.Contains(cmdID)).ToArray();
            selectCmdIDsOutPack =  selectCmdIDsOutPack.Concat(selectCmdIDs).ToArray();
            
            string[] selectPackIDsTmp = _selectedPackIDList.Where(packID => !deselectPackIDs.Contains(packID)).ToArray();
            selectPackIDsTmp = selectPackIDsTmp.Concat(selectPackIDs).ToArray();
            BaseOption postOption;
            // Anything left gives a command and pack option. An empty result falls back to the
            // selected drone's option.
            if (selectCmdIDsOutPack.Length != 0 || selectPackIDsTmp.Length != 0)
            {
                postOption = GetSelectCmdAndPackOption(selectPackIDsTmp, selectCmdIDsOutPack);
            }
            else
            {
                postOption = GetSingleSelectDroneOption(_selectedDroneID);
            }

            BaseOption preOption = _option.Clone();

            // The release list is extended with the inner commands of released packs before the
            // handle test.
            deselectCmdIDs = deselectCmdIDs.Concat(selectCmdIDsInPack).ToArray();
            (string id, BezierPointType type) deselectedBezierPointTuple = (null, BezierPointType.None);
            (string bpCmdID, BezierPointType bpType) = _selectedBezierPoint;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                if (deselectCmdIDs.Contains(_selectedBezierPoint.Item1))
                {
                    deselectedBezierPointTuple = new ValueTuple<string, BezierPointType>(_selectedBezierPoint.Item1, _selectedBezierPoint.Item2);
                }
            }

            // The record stores the extended release list but the select arrays as given.
            return new MultiCmdsAndPacksRecord(this,
                deselectedBezierPointTuple, deselectCmdIDs, deselectPackIDs, selectPackIDs, selectCmdIDs, preOption, postOption);
        }

        /// <summary>
        /// 取消选中和选中指令包操作 - 重做
        /// </summary>
        /// <param name="deselectedBezierPointTuple">取消选中的贝塞尔点</param>
        /// <param name="deselectCmdIDs">取消选中的指令id列表</param>
        /// <param name="deselectPackIDs">取消选中的包id列表</param>
        /// <param name="selectPackIDs">选中的包id列表</param>
        /// <param name="selectCmdIDs">选中的指令id列表</param>
        /// <param name="postOption">减少选中后的操作界面选项</param>
        public void MultiCmdsAndPacksRedo(
            (string, BezierPointType) deselectedBezierPointTuple, string[] deselectCmdIDs, string[] deselectPackIDs, 
            string[] selectPackIDs, string[] selectCmdIDs, BaseOption postOption)
        {
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = default;
                _procedureDesign.CmdController.DeselectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            // One call handles both kinds, so each form is updated once from the final counts.
            DeselectAndSelectOnly(deselectCmdIDs, deselectPackIDs, selectPackIDs, selectCmdIDs);
            _option = postOption;
            _procedureDesign.ResetEditOptions(postOption);
        }

        /// <summary>
        /// 取消选中和选中指令包操作 - 还原
        /// </summary>
        /// <param name="deselectedBezierPointTuple">取消选中的贝塞尔点</param>
        /// <param name="selectCmdIDs">选中的指令id列表</param>
        /// <param name="selectPackIDs">选中的包id列表</param>
        /// <param name="deselectPackIDs">取消选中的包id列表</param>
        /// <param name="deselectCmdIDs">取消选中的指令id列表</param>
        /// <param name="preOption">减少选中前的操作界面选项</param>
        public void MultiCmdsAndPacksUndo(
            (string, BezierPointType) deselectedBezierPointTuple, string[] selectCmdIDs, string[] selectPackIDs, 
            string[] deselectPackIDs,  string[] deselectCmdIDs, BaseOption preOption)
        {
            // The select and release lists are swapped so undo reverses both commands and packs in
            // one call.
            DeselectAndSelectOnly(selectCmdIDs, selectPackIDs, deselectPackIDs, deselectCmdIDs);
            (string bpCmdID, BezierPointType bpType) = deselectedBezierPointTuple;
            if (bpCmdID != null || bpType != BezierPointType.None)
            {
                _selectedBezierPoint = new ValueTuple<string, BezierPointType>(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
                _procedureDesign.CmdController.SelectBezierPointOnly(deselectedBezierPointTuple.Item1, deselectedBezierPointTuple.Item2);
            }

            _option = preOption;
            _procedureDesign.ResetEditOptions(preOption);
        }


        /// <summary>
        /// 取消所有选择
        /// </summary>
        public void DeselectAll()
        {
            // A selected drone takes priority: its release is recorded, and the method returns
            // without touching the shape.
            if (_selectedDroneID != -1)
            {
                DeselectDrone(_selectedDroneID, true);
                return;
            }

            // With no drone, only the shape is released together with its point, as one recorded
            // step.
            if (_selectedShapeID != -1)
            {
                DeselectShape(_selectedShapeID, true);
            }
        }

        /// <summary>
        /// 取消选中所有指令和包操作
        /// </summary>
        public void DeselectAllCmdsAndPacks()
        {
            // Snapshots of both lists, since the reduce below changes them.
            string[] selectedCmdIDs = _selectedCmdIDList.ToArray();
            string[] selectedPackIDs = _selectedPackIDList.ToArray();

            // Nothing is selected, so no record is made.
            if (selectedCmdIDs.Length == 0 && selectedPackIDs.Length == 0)
            {
                return;
            }

            // The full lists, including in-pack commands, are passed as one recorded step.
            ReduceCmdsAndPacks(selectedCmdIDs, selectedPackIDs, true);
        }

        /// <summary>
        /// 取消选中指定包内置指令
        /// </summary>
        /// <param name="ownerPackID">包id</param>
        public void DeselectAllCmdsInPack(string ownerPackID)
        {
            // Only the selected commands that belong to this pack are gathered.
            string[] cmdIDs = _procedureDesign.CmdController.GetSelectedCmdIDsInPacks(_selectedCmdIDList, new[] {ownerPackID});
            if (cmdIDs.Length == 0)
            {
                return;
            }

            // They are released as one recorded reduce, whose option falls back when none remain
            // in the pack.
            ReduceCmdsInPack(ownerPackID, cmdIDs, true);
        }

        #endregion
    }
}
