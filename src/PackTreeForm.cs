/*
 * Shows the commands of one pack as a two-level tree under a home row, as CmdTreeForm does for a
 * drone: top-level rows are the pack's ordinary commands in order, and color commands hang beneath
 * their ordinary command. OnOpenForm wires in the design procedure's controllers and builds the
 * rows for the pack PickController has selected; a dictionary then maps command IDs to rows, so
 * the public methods patch single rows when the pack changes. Selection lives in PickController:
 * pointer and keyboard handlers only ask it to change, and it reports back through SelectCmds and
 * DeselectCmd, which recolor rows. Every public method ignores calls for another pack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SolraDor.CmdTreeViewItem;
using SolraDor.Design;
using SyriLia.Common;
using SuperTreeView;
using UnityEngine;
using UnityEngine.UI;
using Input = UnityEngine.Input;

namespace SolraDor
{
    public class PackTreeForm : FormBase
    {
        /// <summary>
        /// The colors and the prefab name come from CmdTreeForm, so rows in this tree look like the
        /// rows in the drone tree and are built from the same prefab.
        /// </summary>
        private static readonly Color NORMAL_COLOR = CmdTreeForm.NORMAL_COLOR;
        private static readonly Color HOVER_COLOR = CmdTreeForm.HOVER_COLOR;
        private static readonly Color SELECTED_COLOR = CmdTreeForm.SELECTED_COLOR;
        private const string ITEM_PREFAB_NAME = CmdTreeForm.ITEM_PREFAB_NAME;

        private TreeView _treeView;
        private Button _deselectBtn;
        private Button _collapseAllBtn;
        private Button _expandAllBtn;

        private HomeItem _homeItem;
        /// <summary>
        /// This is the row under the pointer, shown in HOVER_COLOR, or null when the pointer is on
        /// no command row. Left and right clicks only count on this row. ClearForm and Remove reset
        /// it, so it never refers to a row that has been deleted.
        /// </summary>
        private BaseItem _hoverItem;
        /// <summary>
        /// Maps ordinary and color command IDs alike to their rows. The Insert methods fill it,
        /// Remove takes entries out and ClearForm empties it. A public method ignores any ID that
        /// has no entry here. Dictionary order is not display order, which is why GetRowsInOrder
        /// walks the tree instead.
        /// </summary>
        private Dictionary<string, CmdItem> _cmdItemDic;

        private ProcedureDesign _procedureDesign;
        private CmdController _cmdController;
        private PickController _pickController;
        private UnityGameFramework.Runtime.LocalizationComponent _localizationComponent;
        private LoadedComponent _loadedComponent;

        /// <summary>
        /// Pack whose commands are on screen.
        /// </summary>
        private string _ownerPackID;

        /// <summary>
        /// This runs after a child list gains an item. The list's parent row shows its expand
        /// button, and the arrow is synced with the parent's current expand state. The root list
        /// has no parent row, so it is skipped.
        /// </summary>
        private static void OnTreeListAddOneItem(TreeList treeList)
        {
            var parentTreeItem = treeList.ParentTreeItem;
            if (treeList.ItemCount > 0 && parentTreeItem != null)
            {
                var baseItem = parentTreeItem.GetComponent<BaseItem>();
                baseItem.SetExpandBtnVisible(true);
                baseItem.SetExpandStatus(parentTreeItem.IsExpand);
            }
        }

        /// <summary>
        /// Once the last child of a row is deleted, that row's expand button is hidden again. The
        /// root list has no parent row and is skipped.
        /// </summary>
        private static void OnTreeListDeleteOneItem(TreeList treeList)
        {
            var parentTreeItem = treeList.ParentTreeItem;
            if (treeList.ItemCount == 0 && parentTreeItem != null)
            {
                parentTreeItem.GetComponent<BaseItem>().SetExpandBtnVisible(false);
            }
        }

        /// <summary>
        /// Flips the arrow when expanding starts, so the icon matches the new state while the tree
        /// is still changing.
        /// </summary>
        private static void OnItemExpandBegin(TreeViewItem treeViewItem)
        {
            treeViewItem.GetComponent<BaseItem>().SetExpandStatus(true);
        }

        private static void OnItemCollapseBegin(TreeViewItem treeViewItem)
        {
            treeViewItem.GetComponent<BaseItem>().SetExpandStatus(false);
        }

        protected override void OnInit(object userData)
        {
            // The dictionary lives as long as the form does. ClearForm only empties it, so later
            // lookups never meet a null dictionary.
            _cmdItemDic = new Dictionary<string, CmdItem>();
            base.OnInit(userData);
        }

        protected override void OnRecycle()
        {
            base.OnRecycle();
            // ClearForm drops every row below home but keeps the home row itself. A reopened form
            // therefore reuses it, because LoadTreeViewItems only builds home while _homeItem is
            // null.
            ClearForm();
        }

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);
            root.RecursionSetValue<PackTreeForm>(this);
        }

        /// <summary>
        /// The deselect button drops only this pack's selected commands; collapse and expand act on
        /// every row below home.
        /// </summary>
        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);

            // All five tree callbacks are set to null again in RemoveListeners.
            _treeView.OnTreeListAddOneItem = OnTreeListAddOneItem;
            _treeView.OnTreeListDeleteOneItem = OnTreeListDeleteOneItem;
            _treeView.OnItemExpandBegin = OnItemExpandBegin;
            _treeView.OnItemCollapseBegin = OnItemCollapseBegin;
            _treeView.OnItemCustomEvent = OnItemCustomEvent;

            _deselectBtn.onClick.AddListener(() =>
            {
                // The IDs are limited to rows in this tree and come in display order. The call is
                // skipped when nothing here is selected.
                var deselectCmdIDs = GetSelectedCmdIDs();
                if (deselectCmdIDs.Length > 0)
                {
                    _pickController.ReduceCmdsInPack(_ownerPackID, deselectCmdIDs, true);
                }
            });
            _collapseAllBtn.onClick.AddListener(() => { _homeItem.TreeViewItem.CollapseAll(false); });
            _expandAllBtn.onClick.AddListener(() => { _homeItem.TreeViewItem.ExpandAll(false); });
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);

            _treeView.OnTreeListAddOneItem = null;
            _treeView.OnTreeListDeleteOneItem = null;
            _treeView.OnItemExpandBegin = null;
            _treeView.OnItemCollapseBegin = null;
            _treeView.OnItemCustomEvent = null;

            // RemoveAllListeners clears every listener on these buttons, not only the lambdas
            // added in AddListeners.
            _deselectBtn.onClick.RemoveAllListeners();
            _collapseAllBtn.onClick.RemoveAllListeners();
            _expandAllBtn.onClick.RemoveAllListeners();
        }

        #region Private

        private void LoadTreeViewItems(string ownerPackID)
        {
            // The owner ID is stored before the pack is looked up. An ID with no pack still
            // becomes the owner, and the tree simply stays empty below home.
            _ownerPackID = ownerPackID;
            if (_homeItem == null)
            {
                // The view and the home row are built only on the first load. Later loads, after
                // ClearForm, reuse them.
                _treeView.InitView();
                _homeItem = _treeView.AppendItem(ITEM_PREFAB_NAME).GetComponentSafely<HomeItem>();
                _homeItem.Init();
                // The home label is filled in further down from the pack name.
                _homeItem.SetItemInfo(_loadedComponent.DesignPackageSprite, string.Empty);
            }

            var pack = _cmdController.GetPack(ownerPackID);
            if (pack == null)
            {
                // With no pack, the home row keeps the label it already had, which after ClearForm
                // is the empty string.
                return;
            }

            _homeItem.SetLabel(pack.PackData.PackName);
            foreach (var ordinaryCmdID in pack.OrdinaryCmdIDList)
            {
                // Inserting at the current child count appends each row, so rows follow pack
                // order. For ordinary commands A, B and C the indices are 0, 1 and 2.
                var index = _homeItem.TreeViewItem.ChildItemCount;
                InsertOrdinaryCmdItem(index, _cmdController.GetOrdinaryCmd(ordinaryCmdID));
            }

            _homeItem.TreeViewItem.Expand(false);
        }

        private void ClearForm()
        {
            if (_homeItem != null)
            {
                _homeItem.SetLabel(string.Empty);
                // Clearing home's children removes the color rows hanging beneath them as well.
                _homeItem.TreeViewItem.Clear();
            }

            _cmdItemDic.Clear();
            _hoverItem = null;
        }

        /// <summary>
        /// Inserts an ordinary command row at a top-level index, with its color commands beneath.
        /// </summary>
        private void InsertOrdinaryCmdItem(int itemIndex, OrdinaryCmd ordinaryCmd)
        {
            // Each row is a prefab instance with a CmdItem component added at runtime. The
            // dictionary is written with the indexer, so a repeated ID maps to the newest row.
            var cmdItem = _homeItem.TreeViewItem.ChildTree.InsertItem(itemIndex, ITEM_PREFAB_NAME).gameObject.AddComponent<CmdItem>();
            cmdItem.Init(_procedureDesign, ordinaryCmd.CmdID);
            cmdItem.SetItemInfo(GetCmdItemSprite(ordinaryCmd.CmdData.CmdType), GetCmdItemLabel(ordinaryCmd), ordinaryCmd.IsWarn, GetCmdIsLocked(ordinaryCmd));
            // The starting color comes from PickController, so a command that is already selected
            // shows as selected as soon as its row appears.
            cmdItem.SetColor(_pickController.IsSelectedCmd(ordinaryCmd.CmdID) ? SELECTED_COLOR : NORMAL_COLOR);
            _cmdItemDic[ordinaryCmd.CmdID] = cmdItem;

            var colorCmds = ordinaryCmd.ColorCmdList;
            // A null list gives the row no children and leaves it unexpanded. An empty list adds
            // nothing but still expands the row.
            if (colorCmds != null)
            {
                for (var i = 0; i < colorCmds.Count; i++)
                {
                    // Child index i keeps the color commands in list order under their ordinary
                    // command.
                    InsertColorCmdItem(cmdItem.TreeViewItem, i, colorCmds[i]);
                }

                cmdItem.TreeViewItem.Expand(false);
            }
        }

        private void InsertColorCmdItem(TreeViewItem parentItem, int itemIndex, BaseCmd colorCmd)
        {
            var cmdItem = parentItem.ChildTree.InsertItem(itemIndex, ITEM_PREFAB_NAME).gameObject.AddComponent<CmdItem>();
            cmdItem.Init(_procedureDesign, colorCmd.CmdID);
            // Color rows get no lock flag, and their warn state is computed by CmdController
            // instead of read from the command.
            cmdItem.SetItemInfo(GetCmdItemSprite(colorCmd.CmdData.CmdType), GetColorCmdItemLabel(colorCmd), _cmdController.GetColorCmdIsWarn(colorCmd));
            cmdItem.SetColor(_pickController.IsSelectedCmd(colorCmd.CmdID) ? SELECTED_COLOR : NORMAL_COLOR);
            _cmdItemDic[colorCmd.CmdID] = cmdItem;
        }

        /// <summary>
        /// Same icons as the drone's command tree.
        /// </summary>
        private Sprite GetCmdItemSprite(CmdType cmdType)
        {
            // Circle shares the Bezier curve icon, and IntDev and both gradient types share the
            // RGB icon. Any other type throws, so a row cannot be built for a command type this
            // switch does not list.
            return cmdType switch
            {
                CmdType.Cal => _loadedComponent.DesignCalSprite,
                CmdType.TakeOff => _loadedComponent.DesignTakeOffSprite,
                CmdType.Land => _loadedComponent.DesignLandSprite,
                CmdType.Move3D => _loadedComponent.DesignMove3DSprite,
                CmdType.Around => _loadedComponent.DesignAroundSprite,
                CmdType.AroundH => _loadedComponent.DesignAroundHSprite,
                CmdType.AroundD => _loadedComponent.DesignAroundDSprite,
                CmdType.BezierCurve => _loadedComponent.DesignBezierCurveSprite,
                CmdType.Circle => _loadedComponent.DesignBezierCurveSprite,
                CmdType.IntDev => _loadedComponent.DesignRgbSprite,
                CmdType.RGBGradient => _loadedComponent.DesignRgbSprite,
                CmdType.HSVGradient => _loadedComponent.DesignRgbSprite,
                _ => throw new ArgumentOutOfRangeException(nameof(cmdType), cmdType, null),
            };
        }

        private string GetCmdItemLabel(OrdinaryCmd ordinaryCmd)
        {
            var cmdTypeStr = _localizationComponent.GetString(ordinaryCmd.CmdData.CmdType);
            // The localized type name is followed by start and end times, each passed through
            // ToUnityTime and shown with one decimal. Values 1.24 and 3 give "(1.2s~3.0s)".
            return $"{cmdTypeStr} ({GameUtility.ToUnityTime(ordinaryCmd.StartTime):F1}s~{GameUtility.ToUnityTime(ordinaryCmd.EndTime):F1}s)";
        }

        private string GetColorCmdItemLabel(BaseCmd colorCmd)
        {
            var cmdTypeStr = _localizationComponent.GetString(colorCmd.CmdData.CmdType);
            // A color command's label shows only its end time, for example "(3.0s)".
            return $"{cmdTypeStr} ({GameUtility.ToUnityTime(colorCmd.EndTime):F1}s)";
        }

        private static bool? GetCmdIsLocked(OrdinaryCmd ordinaryCmd)
        {
            // Null marks a command type with no lock flag. SetCmdData then leaves that row's lock
            // state as it is.
            return ordinaryCmd switch
            {
                AroundCmd aroundCmd => aroundCmd.AroundCmdData.IsLocked,
                AroundHCmd aroundHCmd => aroundHCmd.AroundHCmdData.IsLocked,
                AroundDCmd aroundDCmd => aroundDCmd.AroundDCmdData.IsLocked,
                Move3DCmd move3DCmd => move3DCmd.Move3DCmdData.IsLocked,
                BezierCurveCmd bezierCurveCmd => bezierCurveCmd.BezierCurveCmdData.IsLocked,
                CircleCmd circleCmd => circleCmd.CircleCmdData.IsLocked,
                _ => null
            };
        }

        /// <summary>
        /// Selected commands that have a row here, in display order.
        /// </summary>
        private string[] GetSelectedCmdIDs()
        {
            // The filter keeps only IDs PickController reports as selected, and the order is
            // display order, not the order of selection. Shift-click relies on this, because it
            // takes element 0 as its anchor.
            return GetRowsInOrder().Select(item => item.CmdID).Where(_pickController.IsSelectedCmd).ToArray();
        }

        /// <summary>
        /// Every row in display order: each ordinary command followed by its color commands.
        /// </summary>
        private List<CmdItem> GetRowsInOrder()
        {
            var rows = new List<CmdItem>();
            // Before the first load there is no home row and so no rows.
            if (_homeItem == null)
            {
                return rows;
            }

            // The tree is walked two levels deep, each ordinary row followed by its color rows,
            // because color rows have no children of their own here.
            foreach (var viewItem in _homeItem.TreeViewItem.ChildTree.TreeItemList)
            {
                rows.Add(viewItem.GetComponent<CmdItem>());
                foreach (var childItem in viewItem.ChildTree.TreeItemList)
                {
                    rows.Add(childItem.GetComponent<CmdItem>());
                }
            }

            return rows;
        }

        /// <summary>
        /// Pointer events arrive here from the tree. Hover is tracked first, and clicks are
        /// accepted only on the tracked row, so the home row, which is never hovered, never reacts.
        /// </summary>
        private void OnItemCustomEvent(TreeViewItem treeViewItem, CustomEvent customEvent, object obj)
        {
            var item = treeViewItem.GetComponent<BaseItem>();
            switch (customEvent)
            {
                case CustomEvent.ItemPointerEnter:
                    // The home row is never hovered or recolored, and re-entering the current row
                    // changes nothing.
                    if (item == _hoverItem || item == _homeItem)
                    {
                        return;
                    }

                    if (_hoverItem != null)
                    {
                        // The previous row gets its selection color back before the new row takes
                        // HOVER_COLOR.
                        CancelHover(_hoverItem);
                    }

                    item.SetColor(HOVER_COLOR);
                    _hoverItem = item;
                    break;
                case CustomEvent.ItemPointerExit:
                    if (item == _hoverItem)
                    {
                        // The color is restored from PickController, so a row selected while the
                        // pointer was on it turns SELECTED_COLOR on exit.
                        CancelHover(item);
                        _hoverItem = null;
                    }
                    break;
                case CustomEvent.ItemPointerLeftDown:
                    if (item == _hoverItem && item is CmdItem cmdItem)
                    {
                        OnItemPointerLeftDown(cmdItem);
                    }
                    break;
                case CustomEvent.ItemPointerRightDown:
                    if (item == _hoverItem && item is CmdItem rightCmdItem)
                    {
                        // A right click goes to ProcedureDesign together with the owner pack, not
                        // to PickController.
                        _procedureDesign.RightPickCmdInPack(_ownerPackID, rightCmdItem.CmdID);
                    }
                    break;
                default:
                    // Any other custom event throws, so this tree must raise only these four.
                    throw new ArgumentOutOfRangeException(nameof(customEvent), customEvent, null);
            }
        }

        /// <summary>
        /// Ctrl toggles one row, Shift selects the rows between the first selected row and this
        /// one, and a plain click selects this row alone.
        /// </summary>
        private void OnItemPointerLeftDown(CmdItem cmdItem)
        {
            // Ctrl is tested before Shift, so Ctrl+Shift toggles a single row.
            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                _pickController.ChangeSelectCmd(cmdItem.CmdID);
            }
            else if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                var rows = GetRowsInOrder();
                var selectedCmdIDs = GetSelectedCmdIDs();
                // With nothing selected among this tree's rows, Shift-click acts as a plain click.
                if (selectedCmdIDs.Length == 0)
                {
                    _pickController.SingleSelectCmd(cmdItem.CmdID, true);
                    return;
                }

                // The anchor is the first selected row in display order, not the row clicked last.
                // Take rows A to E with B and E selected and a Shift-click on D: the anchor is 1
                // and the item is 3.
                var anchorIndex = rows.FindIndex(row => row.CmdID == selectedCmdIDs[0]);
                var itemIndex = rows.IndexOf(cmdItem);
                // Ordering the two indices lets the range be cut the same way whether the clicked
                // row is above or below the anchor.
                var (from, to) = anchorIndex <= itemIndex ? (anchorIndex, itemIndex) : (itemIndex, anchorIndex);
                // Take(to - from + 1) makes the range inclusive. In the example this gives B, C
                // and D.
                var rangeCmdIDs = rows.Skip(from).Take(to - from + 1).Select(row => row.CmdID).ToArray();
                // In the example E falls outside the range and is deselected, while C and D are
                // newly selected. B stays selected.
                var deselectCmdIDs = selectedCmdIDs.Except(rangeCmdIDs).ToArray();
                var selectCmdIDs = rangeCmdIDs.Except(selectedCmdIDs).ToArray();
                // Both lists come only from this tree's rows, so selections in other packs are
                // left as they were.
                _pickController.MultiCmdsInPack(_ownerPackID, deselectCmdIDs, selectCmdIDs, true);
            }
            else
            {
                _pickController.SingleSelectCmd(cmdItem.CmdID, true);
            }
        }

        private void CancelHover(BaseItem item)
        {
            // The home row has no selection state and keeps its color.
            if (item is CmdItem cmdItem)
            {
                cmdItem.SetColor(_pickController.IsSelectedCmd(cmdItem.CmdID) ? SELECTED_COLOR : NORMAL_COLOR);
            }
        }

        /// <summary>
        /// Selects the row a step before (-1) or after (+1) the last selected row in display
        /// order; at either end nothing changes. With no selected row the first row is selected.
        /// </summary>
        private void SelectStepItem(string[] selectedCmdIDs, int step)
        {
            var rows = GetRowsInOrder();
            if (rows.Count == 0)
            {
                return;
            }

            // Only IDs that have a row here count. The last of them in the caller's order is the
            // starting point.
            var lastCmdID = selectedCmdIDs.LastOrDefault(cmdID => _cmdItemDic.ContainsKey(cmdID));
            // With no such ID the first row is chosen and the step is ignored. With rows A, B and
            // C, C selected and step +1, the index is 3, which is out of range, so nothing
            // happens.
            var index = lastCmdID == null ? 0 : rows.FindIndex(row => row.CmdID == lastCmdID) + step;
            // Stepping past either end, or landing on the row that is already selected, leaves the
            // selection as it is.
            if (index < 0 || index >= rows.Count || rows[index].CmdID == lastCmdID)
            {
                return;
            }

            var parentTreeItem = rows[index].TreeViewItem.ParentTreeItem;
            // A color row's parent is expanded so the new selection can be seen. For an ordinary
            // row the parent is home.
            if (parentTreeItem.IsCollapse)
            {
                parentTreeItem.Expand(false);
            }

            // Selection moves to this single row, dropping the others.
            _pickController.SingleSelectCmd(rows[index].CmdID, true);
        }

        #endregion

        /// <summary>
        /// Must run before any other public method; builds the tree for the pack PickController has
        /// selected last.
        /// </summary>
        public void OnOpenForm(ProcedureDesign procedureDesign)
        {
            // The controllers and components are stored first, because LoadTreeViewItems and every
            // later public method use them.
            _procedureDesign = procedureDesign;
            _cmdController = procedureDesign.CmdController;
            _pickController = procedureDesign.PickController;
            _localizationComponent = GameEntry.LocalizationComponent;
            _loadedComponent = GameEntry.LoadedComponent;
            // With no selected pack, LastOrDefault gives null, which is passed on as the owner ID.
            LoadTreeViewItems(_pickController.SelectedPackIDList.LastOrDefault());
        }

        /// <summary>
        /// Full rebuild for a given pack, which may differ from the one shown.
        /// </summary>
        public void ReloadItems(string ownerPackID)
        {
            // The home row survives ClearForm, so the rebuild only swaps its label and the rows
            // beneath it.
            ClearForm();
            LoadTreeViewItems(ownerPackID);
        }

        /// <summary>
        /// Refreshes the home row's label from the pack name.
        /// </summary>
        public void SetPackData(string packID)
        {
            // Calls for a pack that is not shown are ignored, as in the public methods below.
            if (_ownerPackID != packID)
            {
                return;
            }

            var pack = _cmdController.GetPack(packID);
            if (pack != null)
            {
                _homeItem.SetLabel(pack.PackData.PackName);
            }
        }

        /// <summary>
        /// Refreshes one row's label, warn and lock flags from the current command data.
        /// </summary>
        public void SetCmdData(string ownerPackID, string cmdID)
        {
            // IDs with no row here are ignored.
            if (_ownerPackID != ownerPackID || !_cmdItemDic.TryGetValue(cmdID, out var cmdItem))
            {
                return;
            }

            // The ID is tried as an ordinary command first, then as a color command. The return
            // stops an ordinary command from also being handled as a color command.
            var ordinaryCmd = _cmdController.GetOrdinaryCmd(cmdID);
            if (ordinaryCmd != null)
            {
                cmdItem.SetLabel(GetCmdItemLabel(ordinaryCmd));
                cmdItem.SetWarn(ordinaryCmd.IsWarn);
                var isLocked = GetCmdIsLocked(ordinaryCmd);
                // Only command types that have a lock flag update it.
                if (isLocked != null)
                {
                    cmdItem.SetIsLocked(isLocked.Value);
                }
                return;
            }

            var colorCmd = _cmdController.GetColorCmd(cmdID);
            if (colorCmd != null)
            {
                cmdItem.SetLabel(GetColorCmdItemLabel(colorCmd));
                cmdItem.SetWarn(_cmdController.GetColorCmdIsWarn(colorCmd));
            }
        }

        public void DeselectCmd(string ownerPackID, string deselectCmdID)
        {
            if (_ownerPackID == ownerPackID && _cmdItemDic.TryGetValue(deselectCmdID, out var cmdItem))
            {
                // NORMAL_COLOR is set even on the hovered row, which only turns HOVER_COLOR again
                // when the pointer re-enters it.
                cmdItem.SetColor(NORMAL_COLOR);
            }
        }

        /// <summary>
        /// Colors the rows as selected, expanding a collapsed parent so a selected color command
        /// shows.
        /// </summary>
        public void SelectCmds(string ownerPackID, IEnumerable<string> selectCmdIDs)
        {
            if (_ownerPackID != ownerPackID)
            {
                return;
            }

            foreach (var cmdID in selectCmdIDs)
            {
                // IDs without a row here, such as commands of other packs, are skipped.
                if (_cmdItemDic.TryGetValue(cmdID, out var cmdItem))
                {
                    cmdItem.SetColor(SELECTED_COLOR);
                    var parentTreeItem = cmdItem.TreeViewItem.ParentTreeItem;
                    // For an ordinary row the parent is home, so a collapsed home is expanded as
                    // well.
                    if (parentTreeItem.IsCollapse)
                    {
                        parentTreeItem.Expand(false);
                    }
                }
            }
        }

        public void SelectPreItem(string ownerPackID, string[] selectedCmdIDs)
        {
            if (_ownerPackID == ownerPackID)
            {
                SelectStepItem(selectedCmdIDs, -1);
            }
        }

        public void SelectNextItem(string ownerPackID, string[] selectedCmdIDs)
        {
            if (_ownerPackID == ownerPackID)
            {
                SelectStepItem(selectedCmdIDs, 1);
            }
        }

        /// <summary>
        /// New color commands go after the anchor color command, in order, under the same parent.
        /// </summary>
        public void InsertAfterColorCmd(string ownerPackID, string colorCmdID, params string[] colorCmdIDs)
        {
            if (_ownerPackID != ownerPackID || !_cmdItemDic.TryGetValue(colorCmdID, out var cmdItem))
            {
                return;
            }

            var parentItem = cmdItem.TreeViewItem.ParentTreeItem;
            // Pre-incrementing puts the first new row right after the anchor. With the anchor at
            // index 2 and IDs X and Y, X lands at 3 and Y at 4. IDs that CmdController cannot find
            // use up no index.
            var itemIndex = cmdItem.TreeViewItem.ItemIndex;
            foreach (var id in colorCmdIDs)
            {
                var colorCmd = _cmdController.GetColorCmd(id);
                if (colorCmd != null)
                {
                    InsertColorCmdItem(parentItem, ++itemIndex, colorCmd);
                }
            }
        }

        /// <summary>
        /// The ordinary command becomes the pack's first row.
        /// </summary>
        public void InsertAtFirst(string ownerPackID, string ordinaryCmdID)
        {
            if (_ownerPackID != ownerPackID)
            {
                return;
            }

            var ordinaryCmd = _cmdController.GetOrdinaryCmd(ordinaryCmdID);
            if (ordinaryCmd != null)
            {
                // Index 0 puts the row above all others, and its color commands are inserted
                // beneath it too.
                InsertOrdinaryCmdItem(0, ordinaryCmd);
            }
        }

        /// <summary>
        /// Ordinary commands go after the anchor row, in order; color commands become the anchor's
        /// children from index 0 upward.
        /// </summary>
        public void InsertAfterOrdinaryCmd(string ownerPackID, string ordinaryCmdID, params string[] cmdIDs)
        {
            if (_ownerPackID != ownerPackID || !_cmdItemDic.TryGetValue(ordinaryCmdID, out var cmdItem))
            {
                return;
            }

            // Ordinary commands follow the anchor at top level, and color commands go in as the
            // anchor's children ahead of any children it already has. With the anchor at 1 and IDs
            // O1, C1, O2 and C2, O1 lands at 2 and O2 at 3, while C1 is child 0 and C2 child 1.
            var itemIndex = cmdItem.TreeViewItem.ItemIndex;
            var colorCmdsItemIndex = 0;
            foreach (var cmdID in cmdIDs)
            {
                var ordinaryCmd = _cmdController.GetOrdinaryCmd(cmdID);
                if (ordinaryCmd != null)
                {
                    InsertOrdinaryCmdItem(++itemIndex, ordinaryCmd);
                    continue;
                }

                var colorCmd = _cmdController.GetColorCmd(cmdID);
                if (colorCmd != null)
                {
                    InsertColorCmdItem(cmdItem.TreeViewItem, colorCmdsItemIndex++, colorCmd);
                    // The anchor is expanded after each color insert so the new children can be
                    // seen.
                    cmdItem.TreeViewItem.Expand(false);
                }
            }
        }

        public void Remove(string ownerPackID, params string[] cmdIDs)
        {
            if (_ownerPackID != ownerPackID)
            {
                return;
            }

            foreach (var cmdID in cmdIDs)
            {
                // Only IDs that have a row are deleted. The hover reference is dropped with the
                // row so later pointer events do not match a deleted item.
                if (_cmdItemDic.Remove(cmdID, out var cmdItem))
                {
                    if (_hoverItem == cmdItem)
                    {
                        _hoverItem = null;
                    }

                    var viewItem = cmdItem.TreeViewItem;
                    viewItem.ParentTreeList.DeleteItem(viewItem);
                }
            }
        }

        /// <summary>
        /// Recomputes the warn flag of every row.
        /// </summary>
        public void ResetAllWarn(string ownerPackID)
        {
            if (_ownerPackID != ownerPackID)
            {
                return;
            }

            // Every row is checked, in dictionary order. As in SetCmdData, an ID is tried as an
            // ordinary command first and then as a color command, and a row that matches neither
            // keeps its warn flag.
            foreach (var (cmdID, cmdItem) in _cmdItemDic)
            {
                var ordinaryCmd = _cmdController.GetOrdinaryCmd(cmdID);
                if (ordinaryCmd != null)
                {
                    cmdItem.SetWarn(ordinaryCmd.IsWarn);
                    continue;
                }

                var colorCmd = _cmdController.GetColorCmd(cmdID);
                if (colorCmd != null)
                {
                    cmdItem.SetWarn(_cmdController.GetColorCmdIsWarn(colorCmd));
                }
            }
        }
    }
}
