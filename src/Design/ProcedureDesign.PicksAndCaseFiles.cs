/*
 * Handles the editor's right-click picks, position edits, case file operations and undoable
 * command insertion and removal for the design procedure. A right-click on a drone, shape, command
 * or command group either reuses the current selection or makes that item the only selection. It
 * then pauses playback and opens the matching popup with the item's option and the clipboard's
 * paste flags. Position updates turn world Vector3 values into integer command positions before
 * passing them to the shape controller and the UI. Insert and remove run as loading tasks; when
 * they finish, total time, drone entities, paths, UI, the dirty flag and undo records are brought
 * in line, in that order. Opening, creating and leaving a case always save the current case first,
 * then clear it, and do the next step only in the clear-completion callback.
 */
using GameFramework.DataTable;
using GameFramework.Event;
using GameFramework.UI;
using GameFramework;
using GameFramework.Procedure;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using SyriLia.UnityTasks;
using UnityEngine.Events;
using UnityGameFramework.Runtime;
using SyriLia.Common;
using Debug = UnityEngine.Debug;
using Newtonsoft.Json;
using Sequence = DG.Tweening.Sequence;
using Object = UnityEngine.Object;
using Renderer = UnityEngine.Renderer;
using Shader = UnityEngine.Shader;
using System.Threading.Tasks;
using DG.Tweening;

namespace SolraDor.Design
{
    /// <summary>
    /// 设计流程（编辑器核心逻辑类）
    /// </summary>
    public partial class ProcedureDesign : ProcedureBase
    {
        #region 公共方法

        /// <summary>
        /// 右键拾取无人机
        /// </summary>
        /// <param name="droneID"></param>
        public void RightPickDrone(int droneID)
        {
            // An already-selected drone keeps the current selection and its option is looked up by
            // ID; otherwise the drone becomes the only selection first and the option is read from
            // _pickController.Option, so the popup always describes a selected drone and playback
            // is paused before it opens.
            var isSelectedDrone = _pickController.IsSelectedDrone(droneID);
            // 已选择
            if (isSelectedDrone)
            {
                // 获取选中的无人机配置
                var droneOption = _pickController.GetPickDroneOption(droneID);
                // 设置游戏暂停
                Pause();
                // 打开无人机弹框界面
                _uiController.OpenPopupForm(popupForm => { popupForm.ShowDronePopup(droneOption); });
            }
            // 没有选择
            else
            {
                // 单选无人机
                _pickController.SingleSelectDrone(droneID, true);
                // 获取选中的无人机配置
                DroneOption droneOption = _pickController.Option as DroneOption;
                // 设置游戏暂停
                Pause();
                // 打开无人机弹框界面
                _uiController.OpenPopupForm(popupForm => { popupForm.ShowDronePopup(droneOption); });
            }
        }

        /// <summary>
        /// 右键拾取形状
        /// </summary>
        /// <param name="shapeID"></param>
        public void RightPickShape(int shapeID)
        {
            // Same two-way flow as drones: a selected shape's option is fetched by ID, while an
            // unselected shape is single-selected first and its option taken from the pick
            // controller's current Option.
            var isSelectedShape = _pickController.IsSelectedShape(shapeID);

            // 已选择
            if (isSelectedShape)
            {
                // 获取选中的形状配置
                var shapeOption = _pickController.GetPickShapeOption(shapeID);
                // 设置游戏暂停
                Pause();
                // 打开形状弹框界面
                _uiController.OpenPopupForm(popupForm => { popupForm.ShowShapePopup(shapeOption); });
            }
            // 没有选择
            else
            {
                // 单选形状
                _pickController.SingleSelectShape(shapeID, true);
                // 获取选中的形状配置
                ShapeOption shapeOption = _pickController.Option as ShapeOption;
                // 设置游戏暂停
                Pause();
                // 打开形状弹框界面
                _uiController.OpenPopupForm(popupForm => { popupForm.ShowShapePopup(shapeOption); });
            }
        }

        /// <summary>
        /// 右键拾取单个命令
        /// </summary>
        /// <param name="cmdID"></param>
        public void RightPickCmd(string cmdID)
        {
            // The paste flags come from different sources per branch: for an already-selected
            // command the clipboard controller is asked with that command's option, while after a
            // fresh single selection the general CanPasteValue and CanPasteAsNew properties are
            // read.
            var isSelectedCmd = _pickController.IsSelectedCmd(cmdID);

            // 已选择
            if (isSelectedCmd)
            {
                // 获取选中的单命令配置
                var cmdAndPackOption = _pickController.GetPickCmdAndPackOption(cmdID);
                // 获取剪切板配置
                var (canPasteValue, canPasteAsNew) = _clipboardController.GetClipboardOption(cmdAndPackOption);
                // 设置游戏暂停
                Pause();
                // 打开单命令或组合命令弹框界面
                _uiController.OpenPopupForm(popupForm => { popupForm.ShowCmdAndPackPopup(cmdAndPackOption, canPasteValue, canPasteAsNew); });
            }
            // 没有选择
            else
            {
                // 单选单命令
                _pickController.SingleSelectCmd(cmdID, true);
                // 获取选中的单命令配置
                CmdAndPackOption cmdAndPackOption = _pickController.Option as CmdAndPackOption;
                // 获取剪切板配置
                var canPasteValue = _clipboardController.CanPasteValue;
                // Both flags are captured before Pause and before the popup opens, so the popup
                // shows the clipboard state from the moment of the click.
                var canPasteAsNew = _clipboardController.CanPasteAsNew;
                // 设置游戏暂停
                Pause();
                // 打开单命令和组合命令弹框界面
                _uiController.OpenPopupForm(popupForm => { popupForm.ShowCmdAndPackPopup(cmdAndPackOption, canPasteValue, canPasteAsNew); });
            }
        }

        /// <summary>
        /// 右键拾取存在于组合命令内的单命令
        /// </summary>
        /// <param name="ownerPackID"></param>
        /// <param name="cmdID"></param>
        public void RightPickCmdInPack(string ownerPackID, string cmdID)
        {
            // ownerPackID is used only when the command is already selected; the other branch
            // selects by cmdID alone and relies on the pick controller's Option being a
            // CmdInPackOption, since an `as` cast yields null for any other option type.
            var isSelectedCmd = _pickController.IsSelectedCmd(cmdID);
            // 已选择
            if (isSelectedCmd)
            {
                // 获取选中的组合命令内单命令配置
                var cmdInPackOption = _pickController.GetPickCmdInPackOption(ownerPackID, cmdID);
                // 获取剪切板配置
                var (canPasteValue, canPasteAsNew) = _clipboardController.GetClipboardOption(cmdInPackOption);
                // 设置游戏暂停
                Pause();
                // 打开组合命令内单命令弹框界面
                _uiController.OpenPopupForm(popupForm => { popupForm.ShowCmdInPackPopup(cmdInPackOption, canPasteValue, canPasteAsNew); });
            }
            // 没有选择
            else
            {
                // 单选单命令
                _pickController.SingleSelectCmd(cmdID, true);
                // 获取选中的单命令配置
                CmdInPackOption cmdInPackOption = _pickController.Option as CmdInPackOption;
                // 获取剪切板配置
                var canPasteValue = _clipboardController.CanPasteValue;
                var canPasteAsNew = _clipboardController.CanPasteAsNew;
                // 设置游戏暂停
                Pause();
                // 打开单命令和组合命令弹框界面
                _uiController.OpenPopupForm(popupForm => { popupForm.ShowCmdInPackPopup(cmdInPackOption, canPasteValue, canPasteAsNew); });
            }
        }

        /// <summary>
        /// 右键拾取组合命令
        /// </summary>
        /// <param name="packID"></param>
        public void RightPickPack(string packID)
        {
            // Command groups share the command popup: a selected pack's option comes from
            // GetPickCmdAndPackOption with the pack ID, the same call used for single commands.
            var isSelectedPack = _pickController.IsSelectedPack(packID);
            // 已选择
            if (isSelectedPack)
            {
                // 获取选中的组合命令配置
                var cmdAndPackOption = _pickController.GetPickCmdAndPackOption(packID);
                // 获取剪切板配置
                var (canPasteValue, canPasteAsNew) = _clipboardController.GetClipboardOption(cmdAndPackOption);
                // 设置游戏暂停
                Pause();
                // 打开单命令或组合命令弹框界面
                _uiController.OpenPopupForm(popupForm => { popupForm.ShowCmdAndPackPopup(cmdAndPackOption, canPasteValue, canPasteAsNew); });
            }
            // 没有选择
            else
            {
                // 单选组合命令
                _pickController.SingleSelectPack(packID, true);
                // 获取选中的组合命令配置
                CmdAndPackOption cmdAndPackOption = _pickController.Option as CmdAndPackOption;
                // 获取剪切板配置
                var canPasteValue = _clipboardController.CanPasteValue;
                var canPasteAsNew = _clipboardController.CanPasteAsNew;
                // 设置游戏暂停
                Pause();
                // 打开单命令和组合命令弹框界面
                _uiController.OpenPopupForm(popupForm => { popupForm.ShowCmdAndPackPopup(cmdAndPackOption, canPasteValue, canPasteAsNew); });
            }
        }

        /// <summary>
        /// 更新无人机位置
        /// </summary>
        /// <param name="position"></param>
        public void UpdateDronePosition(Vector3 position)
        {
            // Unlike shape and command updates, the drone position is passed to the UI as the raw
            // Vector3 with no conversion to a command position.
            _uiController.SetDroneStartPos(position);
        }

        /// <summary>
        /// 更新形状位置
        /// </summary>
        /// <param name="shapeID"></param>
        /// <param name="position"></param>
        public void UpdateShapePosition(int shapeID, Vector3 position)
        {
            // 转为命令的Vector3Int
            var commandPos = position.ToCommandVector3Int();

            // 设置形状位置
            _shapeController.SetShapePosition(shapeID, commandPos);

            // 设置形状的UI位置
            _uiController.SetShapePosition(shapeID, commandPos);

            // 如果有选中形状点
            var selectedShapePointID = _pickController.SelectedShapePointID;
            // -1 means no shape point is selected, so only the shape itself moves; with a point
            // selected, its UI marker must be moved too so it follows the shape.
            if (selectedShapePointID != -1)
            {
                // 通知UI实体设置形状点的位置
                var shapePointData = _shapeController.GetShapePointData(shapeID, selectedShapePointID);
                // The point's position is read back from the shape data after SetShapePosition has
                // run, not derived from the incoming vector, so the marker matches what the shape
                // controller now holds.
                _uiController.SetShapePointPos(shapeID, selectedShapePointID, shapePointData.Position);
            }
        }

        /// <summary>
        /// 更新形状点的位置
        /// </summary>
        /// <param name="shapePointID"></param>
        /// <param name="position"></param>
        public void UpdateShapePointPos(int shapePointID, Vector3 position)
        {
            // The shape is taken from the current pick state, so this only affects points of the
            // selected shape; the logic side gets the integer command position while the UI gets
            // the raw Vector3.
            var selectedShapeID = _pickController.SelectedShapeID;

            // 转为命令的Vector3Int
            var commandPos = position.ToCommandVector3Int();

            // 通知逻辑实体设置选中的形状点的位置
            _shapeController.SetShapePointPos(selectedShapeID, shapePointID, commandPos);

            // 通知UI实体设置形状点的位置
            _uiController.SetShapePointPos(selectedShapeID, shapePointID, position);
        }

        /// <summary>
        /// 更新命令位置
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="position"></param>
        public void UpdateCmdPosition(string cmdID, Vector3 position)
        {
            // 转为命令的Vector3Int
            var commandPos = position.ToCommandVector3Int();

            // 通知UI实体设置命令的位置
            _uiController.SetCmdPosition(cmdID, commandPos);
        }

        /// <summary>
        /// 更新贝塞尔控制点的位置
        /// </summary>
        /// <param name="cmdID"></param>
        /// <param name="bezierPointType"></param>
        /// <param name="position"></param>
        public void UpdateBezierPointPosition(string cmdID, BezierPointType bezierPointType, Vector3 position)
        {
            // 转为命令的Vector3Int
            var commandPos = position.ToCommandVector3Int();

            // 通知UI实体设置命令的贝塞尔控制点位置
            _uiController.SetBezierPointPosition(cmdID, bezierPointType, commandPos);
        }

        #endregion

        #region 文件操作

        /// <summary>
        /// Parameterless overload used for "save as new": it calls SaveAsNewOnly and then shows the
        /// save-as-new success tip, unlike the public NewCase overload, which builds a fresh case.
        /// </summary>
        private void NewCase()
        {
            SaveAsNewOnly();

            var tipMessage = _localizationComponent.GetString(MessageType.SaveCaseAsNewSuccessful, null);
            // 提示信息
            TipShowForm.Instance.AddTipMessage(tipMessage);
        }

        /// <summary>
        /// Opens a file dialog limited to zbin and bin files; a null or empty path counts as a
        /// cancel and only shows a tip.
        /// </summary>
        private void ImportAndOpenCaseOnly()
        {
            var title = _localizationComponent.GetString("Other.Windows.DialogTitle.ImportCase");
            var extensions = new string[]
            {
                "zbin","bin"
            };

            // Whatever non-empty path the dialog returns goes straight to ImportAndOpenCaseOnly,
            // which both imports and opens the case.
            var path = FileDialogForWindows.OpenFileDialog(title, extensions);

            // 没有选择
            if (string.IsNullOrEmpty(path))
            {
                var tipMessage = _localizationComponent.GetString(MessageType.CancelImportCase, null);
                TipShowForm.Instance.AddTipMessage(tipMessage);
            }
            else
            {
                // 导入并打开用例
                ImportAndOpenCaseOnly(path);
            }
        }

        /// <summary>
        /// Export suggests Application.dataPath and the current case name as defaults; the cancel
        /// tip here goes through _uiController.ShowTipMsg, while import uses TipShowForm directly.
        /// </summary>
        private void ExportCaseOnly()
        {
            var title = _localizationComponent.GetString("Other.Windows.DialogTitle.ExportCase");
            var extensions = new string[]
            {
                "zbin", "bin"
            };

            // The dialog offers the same zbin and bin extensions as import, so an exported file
            // can be read back by ImportCase.
            var path = FileDialogForWindows.SaveFileDialog(title, Application.dataPath,
                _caseName, extensions);

            // 没有选择
            if (string.IsNullOrEmpty(path))
            {
                var tipMessage = _localizationComponent.GetString(MessageType.CancelExportCase, null);
                _uiController.ShowTipMsg(tipMessage);
            }
            else
            {
                // 注意：用例没有保存时，导出的信息不是最新的
                ExportCaseOnly(path);
            }
        }

        /// <summary>
        /// Exports the case as commands to a json file, using the same default folder and name as
        /// ExportCase; a null or empty path shows the cancel tip instead.
        /// </summary>
        private void ExportAsCmdOnly()
        {
            var path = FileDialogForWindows.SaveFileDialog(_localizationComponent.GetString("Other.Windows.DialogTitle.ExportAsCmd"),
                Application.dataPath, _caseName, new[] { "json" });

            // 没有选择
            if (string.IsNullOrEmpty(path))
            {
                var tipMessage = _localizationComponent.GetString(MessageType.CancelExportAsCmd, null);
                _uiController.ShowTipMsg(tipMessage);
            }
            else
            {
                ExportAsCmdOnly(path);
            }
        }

        #endregion

        #region UI拾取事件

        private int _pathColorID = -1;
        private int _envID = -1;

        #endregion

        #region 其他用户界面事件

        /// <summary>
        /// 插入命令列表
        /// </summary>
        /// <param name="ownerDroneID"></param>
        /// <param name="tuples"></param>
        /// <param name="isRecord">是否记录</param>
        /// <param name="selectAction">选中命令时（UI更新后）的回调</param>
        /// <param name="isDeltaMove">是否增量叠加位移，false设置位移</param>
        public void InsertAfterCmdOutPack(int ownerDroneID, (string id,BaseCopied copied)[] tuples,
            bool isRecord = true,Action selectAction = null,bool isDeltaMove = true)
        {
            // All follow-up work runs inside the UnityTask handed to BeginLoading, and EndLoading
            // is its first step so the loading state closes before the entity and UI updates
            // start.
            BeginLoading(UnityTask.Run(() =>
            {
                EndLoading();

                // 实际时间
                var actualTime = _cmdController.GetTotalTime();
                // 逻辑实体表现时间不对应
                if (actualTime != _totalTime)
                {
                    // Total time is recomputed from the command controller and only pushed when it
                    // changed, e.g. an insert that makes GetTotalTime return 150 while _totalTime
                    // is 120 calls SetTotalTime(150); this runs before the drone reset so entities
                    // are rebuilt against the new length.
                    SetTotalTime(actualTime);
                }

                // 根据时间重置无人机位置
                ResetDroneEntityValues(ownerDroneID, _curTime);
                // 根据时间更新路径和命令可见
                ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);

                // UI界面更新
                _uiController.DroneTreeFormResetWarn(ownerDroneID);
                // UI items for the inserted tuples are created before the selection record is
                // built, because the record's Redo and the selectAction callback select those new
                // items.
                UIInsertAfterCmdOutPack(ownerDroneID, tuples);

                // record stays null when isRecord is false; in that case no insert record is
                // created either, so the null is never stored.
                MultiCmdsAndPacksRecord record = null;
                if (isRecord)
                {
                    // 选中的命令Id
                    string[] selectedCmdIDs = _cmdController.GetSelectedCmdIDsOutPack(_pickController.SelectedCmdIDList);
                    // 选中的组合命令Id
                    string[] selectedPackIDs = _pickController.SelectedPackIDList.ToArray();
                    // insertPackIDList gathers inserted command-group IDs and selectCmdIDList
                    // gathers inserted command IDs; both are treated as selected, since inserted
                    // items become the selection.
                    List<string> insertPackIDList = new List<string>();
                    // 插入后会被自动选中，因此对于插入的命令数据，包括组合命令和命令都是可以看做是选中过的
                    List<string> selectCmdIDList = new List<string>();

                    // 对于单命令没有子命令数据特殊处理
                    foreach (var (id, copied) in tuples)
                    {
                        // IDs come from the copied payloads, not from the tuple's id: a colour
                        // command adds its own ID, an ordinary command adds its ID plus any
                        // attached colour command IDs, and a pack adds only its pack ID. For
                        // example, ordinary A with colours c1 and c2 plus pack P gives commands
                        // [A, c1, c2] and packs [P]. Any other payload type throws inside the
                        // task.
                        switch (copied)
                        {
                            case ColorCmdCopied data:
                                var colorCmdID = data.ColorCmdTuple.Item1;
                                selectCmdIDList.Add(colorCmdID);
                                break;
                            case OrdinaryCmdCopied data:
                                var ordinaryCmdID = data.OrdinaryCmdTuple.Item1;
                                selectCmdIDList.Add(ordinaryCmdID);
                                data.ColorCmdTupleList?.ForEach(item => selectCmdIDList.Add(item.Item1));
                                break;
                            case PackCopied data:
                                var packID = data.PackTuple.Item1;
                                insertPackIDList.Add(packID);
                                break;
                            default:
                                throw new ArgumentOutOfRangeException(nameof(copied));
                        }
                    }

                    // 存储当前组合命令和命令选择状态
                    record = _pickController.GetMultiCmdsAndPacksRecord(
                        selectedCmdIDs, selectedPackIDs,
                        insertPackIDList.ToArray(), selectCmdIDList.ToArray());
                    // 为了设置选中，需要执行记录的Redo方法
                    record.Redo();
                }
                // UI更新后选中命令
                selectAction?.Invoke();

                // Marks the case as changed so later save logic treats it as having unsaved edits.
                SetIsDirty(true);

                // The success tip is shown whether or not the insert is recorded for undo.
                var tipMessage = _localizationComponent.GetString(MessageType.InsertCmdSuccessful, null);
                _uiController.ShowTipMsg(tipMessage);

                // The undo record holds a copy produced by Clone() for each payload, paired with
                // the original ids, together with isDeltaMove and the selection record, so undo
                // can remove the items and restore the earlier selection.
                if (isRecord)
                {
                    // 实际克隆命令数据
                    (string id, BaseCopied copied)[] cloneItems =
                        tuples.Select(item => (item.id, item.copied.Clone())).ToArray();
                    // 记录
                    InsertAfterCmdOutPackRecord insertRecord = new InsertAfterCmdOutPackRecord(this, ownerDroneID, cloneItems, isDeltaMove, record);
                    _desRecordContainer.Record(insertRecord);
                }
            }));
        }

        /// <summary>
        /// 移除命令列表
        /// </summary>
        /// <param name="ownerDroneID"></param>
        /// <param name="packIDs"></param>
        /// <param name="ordinaryCmdIDs"></param>
        /// <param name="colorCmdIDs"></param>
        /// <param name="isRecord">是否记录</param>
        /// <param name="isDeltaMove">是否增量叠加位移，false设置位移</param>
        public void RemoveCmdsOutPack(int ownerDroneID,
            string[] packIDs, string[] ordinaryCmdIDs, string[] colorCmdIDs,
            bool isDeltaMove = true, bool isRecord = true)
        {
            // Deselection happens right away and only when recording: the packs to drop are those
            // both removed and selected, and the commands to drop are selected out-of-pack
            // commands found in either removed list. For example, selected [a, b] with removed
            // ordinary [b, x] deselects only b.
            ReduceCmdsAndPacksRecord deselectRecord;

            // 从UI上取消选择
            if (isRecord)
            {
                // 选中的命令Id
                var selectedCmdIDs = _cmdController.GetSelectedCmdIDsOutPack(_pickController.SelectedCmdIDList);
                // 选中的组合命令Id
                var selectedPackIDs = _pickController.SelectedPackIDList.ToArray();
                string[] deselectPackIDs = packIDs.Intersect(selectedPackIDs).ToArray();
                string[] deselectCmdIDs = selectedCmdIDs.Where(cmdID => ordinaryCmdIDs.Contains(cmdID) || colorCmdIDs.Contains(cmdID)).ToArray();
                // 取消选择和记录
                deselectRecord = _pickController.GetReduceCmdsAndPacksRecord(deselectCmdIDs, deselectPackIDs);
                deselectRecord?.Redo();
            }
            else
            {
                // Without recording nothing is deselected here, and the removal record that would
                // carry this value is never built.
                deselectRecord = null;
            }

            // The command controller's task yields copied tuples for the removed items; the same
            // task drives the loading display, and the continuation below runs once it finishes.
            var task = _cmdController.RemoveCmdsOutPackTask(packIDs, ordinaryCmdIDs, colorCmdIDs, isDeltaMove);
            BeginLoading(task);
            // 加载记录 ↓
            task.ContinueWith(t =>
            {
                EndLoading();

                // 实际时间
                int actualTime = _cmdController.GetTotalTime();
                // 逻辑实体表现时间不对应
                if (actualTime != _totalTime)
                {
                    SetTotalTime(actualTime);
                }

                // 根据时间重置无人机位置
                ResetDroneEntityValues(ownerDroneID, _curTime);
                // 根据时间更新路径和命令可见
                ReloadPathAndCmdEntityActive(ownerDroneID, _curTime);

                // UI界面更新
                string[] removeIDs = packIDs.Concat(colorCmdIDs).Concat(ordinaryCmdIDs).ToArray();
                // Packs, colour commands and ordinary commands are removed from the drone's UI
                // tree in one call, after the entities were reset for the current time.
                _uiController.RemoveItems(ownerDroneID, removeIDs);
                _uiController.DroneTreeFormResetWarn(ownerDroneID);

                SetIsDirty(true);

                var tipMessage = _localizationComponent.GetString(MessageType.DelCmdSuccessful, null);
                _uiController.ShowTipMsg(tipMessage);

                // 需要记录
                if (isRecord)
                {
                    // 注意：从剪切板移除后，需要倒序粘贴
                    var tuples = t.Result;
                    // Array.Reverse reorders the result array in place, e.g. [t1, t2, t3] becomes
                    // [t3, t2, t1], so undo re-pastes the removed items in reverse order.
                    Array.Reverse(tuples);
                    // 记录
                    RemoveCmdsOutPackRecord removeRecord = new RemoveCmdsOutPackRecord(this, ownerDroneID, packIDs, ordinaryCmdIDs, colorCmdIDs,
                        isDeltaMove, tuples, deselectRecord);
                    _desRecordContainer.Record(removeRecord);
                }
            });
        }

        /// <summary>
        /// 返回模块菜单
        /// </summary>
        /// <param name="onStart"></param>
        public void BackModuleMenu(Action onStart)
        {
            // The current case is saved before the confirm dialog appears, so it is saved even if
            // the user cancels; Callback runs only on confirmation and switches scenes only after
            // ClearCaseOnly reports completion.
            void Callback()
            {
                onStart?.Invoke();
                ClearCaseOnly(() =>
                {
                    // The module-menu transition is set on the procedure owner before the state
                    // change to ProcedureChangeScene, which then carries it out.
                    GameUtility.FromDesignToModuleMenu(_procedureOwner);
                    ChangeState<ProcedureChangeScene>(_procedureOwner);
                });
            }

            SaveCaseOnly();
            _uiComponent.ShowConfirmCancelDialog(MessageType.WhetherExitModule, null, Callback);
        }

        /// <summary>
        /// 新建用例
        /// </summary>
        /// <param name="onStart"></param>
        /// <param name="caseName"></param>
        /// <param name="droneCount"></param>
        /// <param name="gridX"></param>
        /// <param name="gridZ"></param>
        public void NewCase(Action onStart, string caseName, int droneCount, int gridX, int gridZ)
        {
            // Unlike leaving the module, creating a case asks for no confirmation: it saves, then
            // runs Callback at once, and the new case is built only after the old one is cleared.
            void Callback()
            {
                onStart?.Invoke();
                // 清理用例
                ClearCaseOnly(() =>
                {
                    // 新建用例
                    NewAndOpenCaseOnly(caseName, droneCount, gridX, gridZ);

                    var tipMessage = _localizationComponent.GetString(MessageType.NewCaseSuccessful, null);
                    TipShowForm.Instance.AddTipMessage(tipMessage);
                });
            }

            SaveCaseOnly();
            Callback();
        }

        /// <summary>
        /// Same flow as NewCase, but the grid is given by gridDataID rather than explicit gridX and
        /// gridZ, using the other NewAndOpenCaseOnly overload.
        /// </summary>
        public void NewEndReset(Action onStart, string caseName, int droneCount, int gridDataID)
        {
            void Callback()
            {
                onStart?.Invoke();
                // 清理用例
                ClearCaseOnly(() =>
                {
                    // 新建用例
                    NewAndOpenCaseOnly(caseName, droneCount, gridDataID);

                    var tipMessage = _localizationComponent.GetString(MessageType.NewCaseSuccessful, null);
                    TipShowForm.Instance.AddTipMessage(tipMessage);
                });
            }

            SaveCaseOnly();
            Callback();
        }

        /// <summary>
        /// 打开用例
        /// </summary>
        /// <param name="onStart"></param>
        /// <param name="caseID"></param>
        public void OpenCase(Action onStart, string caseID)
        {
            // The case content is fetched by caseID only inside the clear-completion callback,
            // after the current case has been saved and cleared.
            void Callback()
            {
                onStart?.Invoke();
                // 清理用例
                ClearCaseOnly(() =>
                {
                    // 打开用例
                    var content = _designCaseComponent.GetCaseContent(caseID);
                    OpenCaseOnly(content);

                    var tipMessage = _localizationComponent.GetString(MessageType.OpenCaseSuccessful, null);
                    TipShowForm.Instance.AddTipMessage(tipMessage);
                });
            }

            SaveCaseOnly();
            Callback();
        }

        /// <summary>
        /// 另存为新文件
        /// </summary>
        public void SaveCaseAs()
        {
            // The default name is the case name plus localized punctuation and a copy label, e.g.
            // with "(", "Copy" and ")" a case named Show is offered as "Show(Copy)".
            var title = _localizationComponent.GetString("Other.Windows.DialogTitle.SaveCaseAs");
            // 默认新用例的名字为：用例名+(复印)
            var newName = _localizationComponent.GetString("Message.Punctuation.LeftParen") +
                          _localizationComponent.GetString("Other.Copy") +
                          _localizationComponent.GetString("Message.Punctuation.RightParen");
            var defaultName = _caseName + newName;
            // 支持的扩展名
            var extensions = new[] { "zbin", "bin" };
            var newPath = FileDialogForWindows.SaveFileDialog(title, Application.dataPath, defaultName, extensions);

            // 取消了保存
            if (string.IsNullOrEmpty(newPath))
            {
                // Cancelling returns silently, with no tip, unlike the import and export dialogs.
                return;
            }

            // Only the extension (with its leading dot, such as ".zbin") and the file name without
            // extension are passed on; the chosen folder is not used beyond this point.
            var fileExtension = Path.GetExtension(newPath);
            var newCaseName = Path.GetFileNameWithoutExtension(newPath);

            // 保存到目标路径
            var task = _designCaseComponent.TrySaveAndGetSimpleCopyCaseTask(_caseID, fileExtension, newCaseName);
            BeginLoading(task);
            task.ContinueToForeground(ContinueCallback);

            // On a faulted task the error is logged and the method returns, leaving _caseID,
            // _caseName, the audio list and the dirty flag unchanged.
            void ContinueCallback(Task<(string id, (string, Audio)[] requiredAudios)> t)
            {
                // 完成加载
                EndLoading();

                // 出现异常
                if (t.IsFaulted)
                {
                    Log.Error($"Save as new case failure, message: {t.Exception.Message}.");
                    return;
                }

                // 另存为的文件Id
                (string id, (string, Audio)[] requiredAudios) = t.Result;
                // 保存纹理
                var texture2Ds = _shapeController.GetAllTexture2Ds();
                // Saving textures is not awaited: only a failure is logged, and the case ID and
                // name switch to the new copy without waiting for the textures to finish.
                _designCaseComponent.SaveTexturesTask(id, texture2Ds).ContinueWith(p =>
                {
                    if (p.IsFaulted)
                    {
                        Log.Error($"Save textures fail, message:{p.Exception.Message}");
                    }
                });

                // 更新数据
                _caseName = newCaseName;
                // From here on _caseID points to the new copy, so later saves go to it rather than
                // to the case it was copied from.
                _caseID = id;
                // The audio controller receives the audio list returned for the new copy.
                _audioController.SetNewAudio(requiredAudios);

                // 界面访问用例名（更新用例名）
                _uiController.SetCaseName(newCaseName);

                // 设置为无变化
                SetIsDirty(false);
            }
        }

        #endregion
    }
}
