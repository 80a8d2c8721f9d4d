/*
 * Shows one drone's commands as a two-level tree under a single home row. Top-level rows are
 * ordinary commands or packs, and color commands hang beneath their ordinary command. OnOpenForm
 * wires in the design procedure's controllers and builds the rows from CmdController data. Two
 * dictionaries then map command and pack IDs to their rows, so the public methods can patch single
 * rows when the program changes instead of rebuilding. Selection lives in PickController: pointer
 * and keyboard handlers here only ask it to change, and it reports back through
 * SelectCmds/SelectPacks/Deselect*, which recolor rows and scroll the chosen row into view. Hover
 * is tracked separately, and leaving a row restores its color from the current selection state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SolraDor.CmdTreeViewItem;
using SolraDor.Design;
using SyriLia.Common;
using SyriLia.UnityTasks;
using SuperTreeView;
using UnityEngine;
using UnityEngine.UI;
using Extension = SyriLia.Common.Extension;
using Input = UnityEngine.Input;

namespace SolraDor
{
    /// <summary>
    /// The form keeps hover state locally but never stores selection itself; every color decision
    /// asks PickController.
    /// </summary>
    public class CmdTreeForm : FormBase
    {
        // 颜色配置
        public static Color NORMAL_COLOR = new Color32(82, 83, 82, 255);
        /// <summary>
        /// Row background colors: NORMAL for idle rows, HOVER while the pointer is over a row,
        /// SELECTED for rows PickController reports as selected. Hover temporarily overrides either
        /// of the other two.
        /// </summary>
        public static Color HOVER_COLOR = new Color32(120, 120, 120, 255);
        public static Color SELECTED_COLOR = new Color32(61, 61, 61, 255);

        // 条目配置
        public const string ITEM_PREFAB_NAME = "ItemPrefab";

        /// <summary>
        /// None of these view fields is assigned anywhere in this class other than through the
        /// RecursionSetValue call in InitComponents, and AddListeners dereferences them.
        /// </summary>
        private TreeView _treeView;
        private Button _deselectBtn;
        private Button _collapseAllBtn;
        private Button _expandAllBtn;
        private Scrollbar _verticalScrollbar;
        /// <summary>
        /// Created once by GenerateHomeItem and reused across reloads; ClearForm empties its
        /// children and label but keeps the row itself.
        /// </summary>
        private HomeItem _homeItem;

        /// <summary>
        /// The row currently under the pointer, painted HOVER_COLOR; null when the pointer is over
        /// no command or pack row. The home row is never stored here.
        /// </summary>
        private BaseItem _hoverItem;
        /// <summary>
        /// Keyed by CmdID and holding both top-level ordinary command rows and color command child
        /// rows. Commands that belong to a pack get no row and no entry, so lookups for them fail
        /// quietly.
        /// </summary>
        private Dictionary<string, CmdItem> _cmdItemDic;
        /// <summary>
        /// Keyed by PackID; each value is a top-level row with no children of its own in this form.
        /// </summary>
        private Dictionary<string, PackItem> _packItemDic;

        private ProcedureDesign _procedureDesign;

        private CmdController _cmdController;
        private DroneController _droneController;
        private PickController _pickController;

        private UnityGameFramework.Runtime.LocalizationComponent _localizationComponent;
        private LoadedComponent _loadedComponent;

        /// <summary>
        /// Drone whose program is on screen; almost every public method returns at once when called
        /// with a different drone ID.
        /// </summary>
        private int _ownerDroneID;

        /// <summary>
        /// 条目增加一个事件监听
        /// </summary>
        private static void OnTreeListAddOneItem(TreeList treeList)
        {
            // Runs after a row is added to any child list: once that list is non-empty, its parent
            // row shows the expand toggle and its icon is synced to the parent's real expand
            // state. Lists without a parent row, such as the tree's root list, are skipped.
            var itemCount = treeList.ItemCount;
            var parentTreeItem = treeList.ParentTreeItem;
            if (itemCount > 0 && parentTreeItem != null)
            {
                var baseItem = parentTreeItem.GetComponent<BaseItem>();
                baseItem.SetExpandBtnVisible(true);
                baseItem.SetExpandStatus(parentTreeItem.IsExpand);
            }
        }

        /// <summary>
        /// 条目删除一个事件监听
        /// </summary>
        private static void OnTreeListDeleteOneItem(TreeList treeList)
        {
            // Counterpart of the add hook: only when the last child has gone does the parent row
            // hide its expand toggle.
            var itemCount = treeList.ItemCount;
            var parentTreeItem = treeList.ParentTreeItem;
            if (itemCount == 0 && parentTreeItem != null)
            {
                var baseItem = parentTreeItem.GetComponent<BaseItem>();
                baseItem.SetExpandBtnVisible(false);
            }
        }

        /// <summary>
        /// 设置为展开状态
        /// </summary>
        private static void OnItemExpandBegin(TreeViewItem treeViewItem)
        {
            // Keeps the row's own expand icon in step with the TreeView, since the TreeView drives
            // expansion and the row only draws it.
            var baseItem = treeViewItem.GetComponent<BaseItem>();
            baseItem.SetExpandStatus(true);
        }

        /// <summary>
        /// 设置为折叠状态
        /// </summary>
        private static void OnItemCollapseBegin(TreeViewItem treeViewItem)
        {
            var baseItem = treeViewItem.GetComponent<BaseItem>();
            baseItem.SetExpandStatus(false);
        }

        /// <inheritdoc />
        protected override void OnInit(object userData)
        {
            // Both lookups are created before base.OnInit runs, and ClearForm later clears them
            // rather than replacing them.
            _cmdItemDic = new Dictionary<string, CmdItem>();
            _packItemDic = new Dictionary<string, PackItem>();
            base.OnInit(userData);
        }

        /// <summary>
        /// Empties the tree and lookups when the form is recycled, so a later OnOpenForm starts
        /// from an empty home row.
        /// </summary>
        protected override void OnRecycle()
        {
            base.OnRecycle();
            ClearForm();
        }

        /// <summary>
        /// Hands this form to the component tree under root via RecursionSetValue; the view fields
        /// above get no other assignment in this class.
        /// </summary>
        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);
            root.RecursionSetValue<CmdTreeForm>(this);
        }

        /// <summary>
        /// Hooks the TreeView's delegate slots, which take a single handler each (assigned, not
        /// added), plus the three toolbar buttons. The buttons act on the whole tree: clear the
        /// selection in PickController, or collapse or expand every row below home.
        /// </summary>
        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);

            // 给 TreeView 的添加一些事件
            _treeView.OnTreeListAddOneItem = OnTreeListAddOneItem;
            _treeView.OnTreeListDeleteOneItem = OnTreeListDeleteOneItem;
            _treeView.OnItemExpandBegin = OnItemExpandBegin;
            _treeView.OnItemCollapseBegin = OnItemCollapseBegin;
            // TreeViewItem 自定义事件监听
            _treeView.OnItemCustomEvent = OnItemCustomEvent;

            // 按钮绑定
            _deselectBtn.onClick.AddListener(() => { _pickController.DeselectAllCmdsAndPacks(); });
            _collapseAllBtn.onClick.AddListener(() => { _homeItem.TreeViewItem.CollapseAll(false); });
            _expandAllBtn.onClick.AddListener(() => { _homeItem.TreeViewItem.ExpandAll(false); });
        }

        /// <summary>
        /// Mirror of AddListeners: the delegate slots are nulled and the button listeners removed,
        /// so nothing calls back into a recycled form.
        /// </summary>
        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);

            _treeView.OnTreeListAddOneItem = null;
            _treeView.OnTreeListDeleteOneItem = null;
            _treeView.OnItemExpandBegin = null;
            _treeView.OnItemCollapseBegin = null;
            _treeView.OnItemCustomEvent = null;

            _deselectBtn.onClick.RemoveAllListeners();
            _collapseAllBtn.onClick.RemoveAllListeners();
            _expandAllBtn.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Records the drone before building rows, so that the ownerDroneID guards in the public
        /// methods match from here on. The home row is labelled with the localized title followed
        /// by the drone number.
        /// </summary>
        private void LoadTreeViewItems(int ownerDroneID)
        {
            _ownerDroneID = ownerDroneID;
            if (_homeItem == null)
            {
                _homeItem = GenerateHomeItem();
            }

            var droneNumber = _droneController.GetDroneData(ownerDroneID).droneNumber;
            var cmdTreeTitle = _localizationComponent.GetString("Other.CmdTreeTitle");
            _homeItem.SetLabel($"{cmdTreeTitle} {droneNumber}");

            LoadCmdAndPackItems(ownerDroneID);
        }

        /// <summary>
        /// Requires GenerateHomeItem to have run, since _homeItem is dereferenced without a check.
        /// Hover is cancelled last so the stale row stops being tracked.
        /// </summary>
        private void ClearForm()
        {
            _homeItem.SetLabel(string.Empty);
            _homeItem.TreeViewItem.Clear();
            _cmdItemDic.Clear();
            _packItemDic.Clear();

            if (_hoverItem != null)
            {
                CancelHover(_hoverItem);
                _hoverItem = null;
            }
        }

        /// <summary>
        /// InitView resets the TreeView and the first appended item becomes the root; every other
        /// row is created inside its ChildTree. The home row shows the drone sprite and an empty
        /// label until LoadTreeViewItems sets it.
        /// </summary>
        private HomeItem GenerateHomeItem()
        {
            _treeView.InitView();
            var viewItem = _treeView.AppendItem(ITEM_PREFAB_NAME).GetComponentSafely<HomeItem>();
            viewItem.Init();
            viewItem.SetItemInfo(_loadedComponent.DesignDroneSprite, string.Empty);
            return viewItem;
        }

        /// <summary>
        /// Walks the ordered ordinary commands once. A command with no OwnerPackID becomes its own
        /// row, with its color commands as children. A run of consecutive commands sharing an
        /// OwnerPackID collapses into a single pack row. Example: c1(P), c2(P), c3(no pack), c4(Q)
        /// yields rows P, c3, Q, and only c3 and its color commands enter _cmdItemDic.
        /// </summary>
        private void LoadCmdAndPackItems(int ownerDroneID)
        {
            // 每一个 Pack 随便取一个其 Cmd 的 OwnerPackID 作为标记，当 Cmd 的 OwnerPackID 改变的时候则重新获取 Pack
            var (ordinaryCmds, packs) = _cmdController.GetCmdAndPackDatas(ownerDroneID);
            // Pack ID of the previous command; it is reset on every loose command so the next
            // packed command always starts a new pack row.
            var cmdOwnerPackID = string.Empty;
            foreach (var ordinaryCmd in ordinaryCmds)
            {
                var ownerPackID = ordinaryCmd.OwnerPackID;
                if (string.IsNullOrEmpty(ownerPackID))
                {
                    cmdOwnerPackID = string.Empty;
                    var cmdItem = GenerateOrdinaryCmdItem(ordinaryCmd);
                    // Indexer assignment rather than Add, so a repeated ID replaces the earlier
                    // row reference instead of throwing.
                    _cmdItemDic[ordinaryCmd.CmdID] = cmdItem;

                    var colorCmds = ordinaryCmd.ColorCmdList;
                    if (colorCmds != null)
                    {
                        foreach (var colorCmd in colorCmds)
                        {
                            var colorCmdItem = GenerateColorCmdItem(cmdItem.TreeViewItem, colorCmd);
                            _cmdItemDic[colorCmd.CmdID] = colorCmdItem;
                        }

                        // The parent is expanded only when it has a color list, even an empty one;
                        // commands whose ColorCmdList is null stay collapsed.
                        cmdItem.TreeViewItem.Expand(false);
                    }
                }
                else if (cmdOwnerPackID != ownerPackID)
                {
                    // The pack is looked up from the same GetCmdAndPackDatas result, matched on
                    // the command's OwnerPackID.
                    var pack = packs.FirstOrDefault(pack => pack.PackID == ownerPackID);
                    var packItem = GeneratePackItem(pack);
                    _packItemDic[pack.PackID] = packItem;
                    cmdOwnerPackID = ownerPackID;
                }
            }

            // 默认展开一级条目
            _homeItem.TreeViewItem.Expand(false);
            // Scrolling to the selection is deferred through UnityTask.Delay(100), so
            // ResetVerticalScrollbar runs after this method has returned rather than during the
            // rebuild.
            UnityTask.Delay(100).ContinueWith(_ =>
            {
                ResetVerticalScrollbar();
            });
        }

        /// <summary>
        /// Appends a top-level ordinary command row. Its icon comes from the command type, its
        /// label from the time span, and its warn and lock flags come from the command. The
        /// starting color already reflects whether PickController has it selected.
        /// </summary>
        private CmdItem GenerateOrdinaryCmdItem(OrdinaryCmd ordinaryCmd)
        {
            var viewItem = _homeItem.TreeViewItem.ChildTree.AppendItem(ITEM_PREFAB_NAME).gameObject.AddComponent<CmdItem>();
            viewItem.Init(_procedureDesign, ordinaryCmd.CmdID);

            var sprite = GetCmdItemSprite(ordinaryCmd.CmdData.CmdType);
            viewItem.SetItemInfo(sprite, GetCmdItemLabel(ordinaryCmd), ordinaryCmd.IsWarn, GetCmdIsLocked(ordinaryCmd));
            var normalColor = _pickController.IsSelectedCmd(ordinaryCmd.CmdID) ? SELECTED_COLOR : NORMAL_COLOR;
            viewItem.SetColor(normalColor);
            return viewItem;
        }

        /// <summary>
        /// Same as the append overload but inserts at a given top-level index; used when the tree
        /// is patched in place by unpack and insert operations.
        /// </summary>
        private CmdItem GenerateOrdinaryCmdItem(int itemIndex, OrdinaryCmd ordinaryCmd)
        {
            var viewItem = _homeItem.TreeViewItem.ChildTree.InsertItem(itemIndex, ITEM_PREFAB_NAME).gameObject.AddComponent<CmdItem>();
            viewItem.Init(_procedureDesign, ordinaryCmd.CmdID);

            var sprite = GetCmdItemSprite(ordinaryCmd.CmdData.CmdType);
            viewItem.SetItemInfo(sprite, GetCmdItemLabel(ordinaryCmd), ordinaryCmd.IsWarn, GetCmdIsLocked(ordinaryCmd));
            var normalColor = _pickController.IsSelectedCmd(ordinaryCmd.CmdID) ? SELECTED_COLOR : NORMAL_COLOR;
            viewItem.SetColor(normalColor);
            return viewItem;
        }

        /// <summary>
        /// Appends a color command under an ordinary command row. It gets no lock flag, and its
        /// warn flag comes from CmdController rather than from the command object.
        /// </summary>
        private CmdItem GenerateColorCmdItem(TreeViewItem parentItem, BaseCmd colorCmd)
        {
            var viewItem = parentItem.ChildTree.AppendItem(ITEM_PREFAB_NAME).gameObject.AddComponent<CmdItem>();
            viewItem.Init(_procedureDesign, colorCmd.CmdID);

            var sprite = GetCmdItemSprite(colorCmd.CmdData.CmdType);
            viewItem.SetItemInfo(sprite, GetColorCmdItemLabel(colorCmd), _cmdController.GetColorCmdIsWarn(colorCmd));
            var normalColor = _pickController.IsSelectedCmd(colorCmd.CmdID) ? SELECTED_COLOR : NORMAL_COLOR;
            viewItem.SetColor(normalColor);
            return viewItem;
        }

        /// <summary>
        /// Inserting variant of the color row builder, placing the row at itemIndex inside
        /// parentItem's children.
        /// </summary>
        private CmdItem GenerateColorCmdItem(TreeViewItem parentItem, int itemIndex, BaseCmd colorCmd)
        {
            var viewItem = parentItem.ChildTree.InsertItem(itemIndex, ITEM_PREFAB_NAME).gameObject.AddComponent<CmdItem>();
            viewItem.Init(_procedureDesign, colorCmd.CmdID);

            var sprite = GetCmdItemSprite(colorCmd.CmdData.CmdType);
            viewItem.SetItemInfo(sprite, GetColorCmdItemLabel(colorCmd), _cmdController.GetColorCmdIsWarn(colorCmd));
            var normalColor = _pickController.IsSelectedCmd(colorCmd.CmdID) ? SELECTED_COLOR : NORMAL_COLOR;
            viewItem.SetColor(normalColor);
            return viewItem;
        }

        /// <summary>
        /// Appends a pack row with the shared package sprite. It is warned when any contained
        /// command or color command is warned, per PackIsWarn.
        /// </summary>
        private PackItem GeneratePackItem(Pack pack)
        {
            var viewItem = _homeItem.TreeViewItem.ChildTree.AppendItem(ITEM_PREFAB_NAME).gameObject.AddComponent<PackItem>();
            viewItem.Init(pack.PackID);

            var sprite = _loadedComponent.DesignPackageSprite;
            viewItem.SetItemInfo(sprite, GetPackItemLabel(pack));

            var isWarn = PackIsWarn(pack);
            viewItem.SetWarn(isWarn);
            var normalColor = _pickController.IsSelectedPack(pack.PackID) ? SELECTED_COLOR : NORMAL_COLOR;
            viewItem.SetColor(normalColor);
            return viewItem;
        }

        /// <summary>
        /// Inserting variant of the pack row builder; the index is a top-level position under home.
        /// </summary>
        private PackItem GeneratePackItem(int itemIndex, Pack pack)
        {
            var viewItem = _homeItem.TreeViewItem.ChildTree.InsertItem(itemIndex, ITEM_PREFAB_NAME).gameObject.AddComponent<PackItem>();
            viewItem.Init(pack.PackID);

            var sprite = _loadedComponent.DesignPackageSprite;
            viewItem.SetItemInfo(sprite, GetPackItemLabel(pack));

            var isWarn = PackIsWarn(pack);
            viewItem.SetWarn(isWarn);
            var normalColor = _pickController.IsSelectedPack(pack.PackID) ? SELECTED_COLOR : NORMAL_COLOR;
            viewItem.SetColor(normalColor);
            return viewItem;
        }

        /// <summary>
        /// Maps a command type to its tree icon. Several types share an icon: Circle uses the
        /// Bezier curve sprite, and IntDev, RGBGradient and HSVGradient share the RGB sprite. Any
        /// type not listed throws ArgumentOutOfRangeException, so a new CmdType needs a case here
        /// before its rows can be built.
        /// </summary>
        private Sprite GetCmdItemSprite(CmdType cmdType)
        {
            Sprite sprite;
            switch (cmdType)
            {
                case CmdType.Cal:
                    sprite = _loadedComponent.DesignCalSprite;
                    break;
                case CmdType.TakeOff:
                    sprite = _loadedComponent.DesignTakeOffSprite;
                    break;
                case CmdType.Land:
                    sprite = _loadedComponent.DesignLandSprite;
                    break;
                case CmdType.Move3D:
                    sprite = _loadedComponent.DesignMove3DSprite;
                    break;
                case CmdType.Around:
                    sprite = _loadedComponent.DesignAroundSprite;
                    break;
                case CmdType.AroundH:
                    sprite = _loadedComponent.DesignAroundHSprite;
                    break;
                case CmdType.AroundD:
                    sprite = _loadedComponent.DesignAroundDSprite;
                    break;
                case CmdType.BezierCurve:
                    sprite = _loadedComponent.DesignBezierCurveSprite;
                    break;
                case CmdType.Circle:
                    sprite = _loadedComponent.DesignBezierCurveSprite;
                    break;
                case CmdType.IntDev:
                    sprite = _loadedComponent.DesignRgbSprite;
                    break;
                case CmdType.RGBGradient:
                    sprite = _loadedComponent.DesignRgbSprite;
                    break;
                case CmdType.HSVGradient:
                    sprite = _loadedComponent.DesignRgbSprite;
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(cmdType), cmdType, null);
            }

            return sprite;
        }

        /// <summary>
        /// Label reads "&lt;localized type&gt; (start~end)" with both times converted by
        /// GameUtility.ToUnityTime and printed to one decimal. Example: converted times 2 and 4.5
        /// give "(2.0s~4.5s)".
        /// </summary>
        private string GetCmdItemLabel(OrdinaryCmd ordinaryCmd)
        {
            var cmdTypeStr = _localizationComponent.GetString(ordinaryCmd.CmdData.CmdType);
            var startTimeStr = $"{GameUtility.ToUnityTime(ordinaryCmd.StartTime):F1}";
            var endTimeStr = $"{GameUtility.ToUnityTime(ordinaryCmd.EndTime):F1}";
            return $"{cmdTypeStr} ({startTimeStr}s~{endTimeStr}s)";
        }

        /// <summary>
        /// Color command rows show only their converted end time, e.g. "(4.5s)".
        /// </summary>
        private string GetColorCmdItemLabel(BaseCmd colorCmd)
        {
            var cmdTypeStr = _localizationComponent.GetString(colorCmd.CmdData.CmdType);
            var endTimeStr = $"{GameUtility.ToUnityTime(colorCmd.EndTime):F1}";
            return $"{cmdTypeStr} ({endTimeStr}s)";
        }

        /// <summary>
        /// The pack's span runs from the start of its first ordinary command to the end of its
        /// last, in OrdinaryCmdIDList order. The list must be non-empty, since index 0 and ^1 are
        /// read directly.
        /// </summary>
        private string GetPackItemLabel(Pack pack)
        {
            var startOrdinaryCmdID = pack.OrdinaryCmdIDList[0];
            var lastOrdinaryCmdID = pack.OrdinaryCmdIDList[^1];
            var startOrdinaryCmd = _cmdController.GetOrdinaryCmd(startOrdinaryCmdID);
            var endOrdinaryCmd = _cmdController.GetOrdinaryCmd(lastOrdinaryCmdID);
            var startTimeStr = $"{GameUtility.ToUnityTime(startOrdinaryCmd.StartTime):F1}";
            var endTimeStr = $"{GameUtility.ToUnityTime(endOrdinaryCmd.EndTime):F1}";
            return $"{pack.PackData.PackName} ({startTimeStr}s~{endTimeStr}s)";
        }

        /// <summary>
        /// Checks each contained ordinary command in list order. The first warned ordinary command
        /// ends the scan immediately; otherwise that command's color commands are checked through
        /// CmdController.GetColorCmdIsWarn.
        /// </summary>
        private bool PackIsWarn(Pack pack)
        {
            var isWarn = false;
            foreach (var ordinaryCmdID in pack.OrdinaryCmdIDList)
            {
                // 逻辑顺序执行
                var ordinaryCmd = _cmdController.GetOrdinaryCmd(ordinaryCmdID);
                if (ordinaryCmd.IsWarn)
                {
                    isWarn = true;
                    break;
                }

                if (ordinaryCmd.ColorCmdList == null)
                {
                    continue;
                }

                foreach (var colorCmd in ordinaryCmd.ColorCmdList)
                {
                    if (_cmdController.GetColorCmdIsWarn(colorCmd))
                    {
                        isWarn = true;
                        break;
                    }
                }
            }

            return isWarn;
        }

        /// <summary>
        /// Advances the shared index before inserting, so repeated calls from one loop place rows
        /// consecutively after the anchor. Example: anchor at index 2 gives new rows at 3, 4, 5,
        /// and the caller's counter ends at 5. Color children are rebuilt from the command's list
        /// and the row is expanded with ExpandAll.
        /// </summary>
        private void InsertAfterItem(ref int itemIndex, OrdinaryCmd ordinaryCmd)
        {
            var cmdItem = GenerateOrdinaryCmdItem(++itemIndex, ordinaryCmd);
            _cmdItemDic[ordinaryCmd.CmdID] = cmdItem;

            var colorCmds = ordinaryCmd.ColorCmdList;
            if (colorCmds != null)
            {
                foreach (var colorCmd in colorCmds)
                {
                    var colorCmdItem = GenerateColorCmdItem(cmdItem.TreeViewItem, colorCmd);
                    _cmdItemDic[colorCmd.CmdID] = colorCmdItem;
                }

                cmdItem.TreeViewItem.ExpandAll(false);
            }
        }

        /// <summary>
        /// Picks the anchor for keyboard navigation. The last entry of the pack ID array wins over
        /// any command, and a command is used only when no pack anchor resolves. If neither
        /// resolves, the first top-level row is used. "Last" means last in the given array, not
        /// lowest in the tree.
        /// </summary>
        private TreeViewItem GetLastViewItem(string[] selectedPackIDs, string[] selectedCmdIDs)
        {
            if (selectedPackIDs.Length > 0)
            {
                if (_packItemDic.TryGetValue(selectedPackIDs[^1], out var packItem))
                {
                    return packItem.TreeViewItem;
                }
            }

            if (selectedCmdIDs.Length > 0)
            {
                if (_cmdItemDic.TryGetValue(selectedCmdIDs[^1], out var cmdItem))
                {
                    return cmdItem.TreeViewItem;
                }
            }

            return _homeItem.TreeViewItem.ChildTree.TreeItemList[0];
        }

        /// <summary>
        /// Moves the single selection one visible row up. When GetPreItem returns the same row, as
        /// for the first top-level row, nothing is selected.
        /// </summary>
        private void SelectPreItem(TreeViewItem treeViewItem)
        {
            // 此逻辑必须是前置的
            var preItem = GetPreItem(treeViewItem);
            if (preItem == treeViewItem)
            {
                return;
            }

            if (preItem.TryGetComponent<CmdItem>(out var cmdItem))
            {
                _pickController.SingleSelectCmd(cmdItem.CmdID);
            }
            else if (preItem.TryGetComponent<PackItem>(out var packItem))
            {
                _pickController.SingleSelectPack(packItem.PackID);
            }
        }

        /// <summary>
        /// Finds the row above in display order. For a top-level row whose previous sibling is
        /// expanded with children, the result is that sibling's last child. Example: rows A(a0,
        /// a1), B give B -&gt; a1, a1 -&gt; a0, a0 -&gt; A, and A at index 0 returns itself. If the
        /// home row or the row's parent is collapsed, it is expanded first and its first child is
        /// returned.
        /// </summary>
        private TreeViewItem GetPreItem(TreeViewItem treeViewItem)
        {
            var homeTreeViewItem = _homeItem.TreeViewItem;
            // 如果前一个的父条目是折叠的，那么重新展开，并取其子条目的第一个条目
            if (homeTreeViewItem.IsCollapse)
            {
                homeTreeViewItem.Expand(true);
                return homeTreeViewItem.ChildTree.TreeItemList.FirstOrDefault();
            }

            var parentTreeItem = treeViewItem.ParentTreeItem;
            // 选中的条目是第一层的情况
            if (parentTreeItem == homeTreeViewItem)
            {
                // Index of the previous sibling in the same top-level list; -1 means the row is
                // first.
                var preItemIndex = treeViewItem.ItemIndex - 1;
                // 如果是该层的第一个条目，则无视
                if (preItemIndex >= 0)
                {
                    var preTreeViewItem = parentTreeItem.ChildTree.TreeItemList[preItemIndex];
                    if (preTreeViewItem.IsExpand && preTreeViewItem.ChildTree.ItemCount > 0)
                    {
                        var list = preTreeViewItem.ChildTree.TreeItemList;
                        return list[^1];
                    }

                    return preTreeViewItem;
                }

                return treeViewItem;
            }

            // 如果前一个的父条目是折叠的，那么重新展开，并取其子条目的第一个条目
            if (parentTreeItem.IsCollapse)
            {
                parentTreeItem.Expand(true);
                return parentTreeItem.ChildTree.TreeItemList.FirstOrDefault();
            }

            // 如果父条目是展开的，那么继续判断
            if (parentTreeItem.IsExpand)
            {
                // For a child row, the previous sibling is returned as is. Color commands have no
                // children of their own, so there is nothing deeper to descend into.
                var preItemIndex = treeViewItem.ItemIndex - 1;
                // 如果是该层的第一个条目，则返回父条目
                if (preItemIndex >= 0)
                {
                    return parentTreeItem.ChildTree.TreeItemList[preItemIndex];
                }

                return parentTreeItem;
            }

            return parentTreeItem;
        }

        /// <summary>
        /// Moves the single selection one visible row down, expanding the home row and the target's
        /// parent first so the chosen row is shown. A same-row result, at the very end of the tree,
        /// leaves the selection alone.
        /// </summary>
        private void SelectNextItem(TreeViewItem treeViewItem)
        {
            var nextItem = GetNextItem(treeViewItem);
            if (nextItem == treeViewItem)
            {
                return;
            }

            var parentTreeItem = nextItem.ParentTreeItem;
            if (_homeItem.TreeViewItem.IsCollapse)
            {
                _homeItem.TreeViewItem.Expand(false);
            }

            if (parentTreeItem.IsCollapse)
            {
                parentTreeItem.Expand(false);
            }

            if (nextItem.TryGetComponent<CmdItem>(out var cmdItem))
            {
                _pickController.SingleSelectCmd(cmdItem.CmdID);
            }
            else if (nextItem.TryGetComponent<PackItem>(out var packItem))
            {
                _pickController.SingleSelectPack(packItem.PackID);
            }
        }

        /// <summary>
        /// Finds the row below in display order. An expanded top-level row with children steps into
        /// its first child; otherwise the next top-level sibling is used. A last child climbs to
        /// its parent's next sibling. Example: rows A(a0, a1), B give A -&gt; a0, a1 -&gt; B, and
        /// B, being last, returns itself.
        /// </summary>
        private TreeViewItem GetNextItem(TreeViewItem treeViewItem)
        {
            var homeTreeViewItem = _homeItem.TreeViewItem;
            // 如果前一个的父条目是折叠的，那么重新展开，并取其子条目的第一个条目
            if (homeTreeViewItem.IsCollapse)
            {
                homeTreeViewItem.Expand(true);
                return homeTreeViewItem.ChildTree.TreeItemList.FirstOrDefault();
            }

            var parentTreeItem = treeViewItem.ParentTreeItem;
            // 选中的条目是第一层的情况
            if (parentTreeItem == homeTreeViewItem)
            {
                // 如果选中的条目是展开的，则选择其第一个子条目，否则如果是该层的最后一个条目，则无视
                if (treeViewItem.IsExpand && treeViewItem.ChildTree.ItemCount > 0)
                {
                    return treeViewItem.ChildTree.TreeItemList.FirstOrDefault();
                }

                var nextItemIndex = treeViewItem.ItemIndex + 1;
                if (nextItemIndex < parentTreeItem.ChildItemCount)
                {
                    return parentTreeItem.ChildTree.TreeItemList[nextItemIndex];
                }

                return treeViewItem;
            }

            // 如果前一个的父条目是折叠的，那么重新展开，并取其子条目的第一个条目
            if (parentTreeItem.IsCollapse)
            {
                parentTreeItem.Expand(true);
                return parentTreeItem.ChildTree.TreeItemList.FirstOrDefault();
            }

            // 如果父条目是展开的，那么继续判断
            if (parentTreeItem.IsExpand)
            {
                var nextItemIndex = treeViewItem.ItemIndex + 1;
                // 如果下一个条目是该层的条目，则返回下一个条目
                if (nextItemIndex < parentTreeItem.ChildItemCount)
                {
                    return parentTreeItem.ChildTree.TreeItemList[nextItemIndex];
                }

                // 如果是该层的最后一个条目，那么选择父条目的下一个，与之前相同的逻辑
                nextItemIndex = parentTreeItem.ItemIndex + 1;
                parentTreeItem = parentTreeItem.ParentTreeItem;
                if (nextItemIndex < parentTreeItem.ChildItemCount)
                {
                    return parentTreeItem.ChildTree.TreeItemList[nextItemIndex];
                }

                return treeViewItem;
            }

            return parentTreeItem;
        }

        /// <summary>
        /// Single entry for row pointer events raised by TreeView items; any event kind not listed
        /// throws.
        /// </summary>
        private void OnItemCustomEvent(TreeViewItem treeViewItem, CustomEvent customEvent, object obj)
        {
            var item = treeViewItem.GetComponent<BaseItem>();
            switch (customEvent)
            {
                case CustomEvent.ItemPointerEnter:
                    OnItemPointerEnter(item);
                    break;
                case CustomEvent.ItemPointerExit:
                    OnItemPointerExit(item);
                    break;
                case CustomEvent.ItemPointerLeftDown:
                    OnItemPointerLeftDown(item);
                    break;
                case CustomEvent.ItemPointerRightDown:
                    OnItemPointerRightDown(item);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(customEvent), customEvent, null);
            }
        }

        /// <summary>
        /// Ignores the home row and repeats for the already-hovered row. The previous hover row
        /// gets its selection-based color back before the new row turns HOVER_COLOR.
        /// </summary>
        private void OnItemPointerEnter(BaseItem item)
        {
            if (item == _hoverItem || item == _homeItem)
            {
                return;
            }

            if (_hoverItem != null)
            {
                CancelHover(_hoverItem);
            }

            item.SetColor(HOVER_COLOR);
            _hoverItem = item;
        }

        /// <summary>
        /// Exits from rows other than the tracked hover row are ignored, so an out-of-order exit
        /// after a newer enter doesn't clear the new hover.
        /// </summary>
        private void OnItemPointerExit(BaseItem item)
        {
            if (item != _hoverItem)
            {
                return;
            }

            CancelHover(item);
            _hoverItem = null;
        }

        /// <summary>
        /// Left clicks count only on the hovered row, which also rules out the home row. Ctrl
        /// toggles one row, Shift extends a range, and a plain click selects one row. Ctrl is
        /// tested first, so Ctrl+Shift toggles.
        /// </summary>
        private void OnItemPointerLeftDown(BaseItem item)
        {
            if (item != _hoverItem)
            {
                return;
            }

            if (Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl))
            {
                if (item is CmdItem cmdItem)
                {
                    _pickController.ChangeSelectCmd(cmdItem.CmdID);
                }
                else if (item is PackItem packItem)
                {
                    _pickController.ChangeSelectPack(packItem.PackID);
                }
            }
            else if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
            {
                MultiSelect(item);
            }
            else
            {
                SingleSelect(item);
            }
        }

        /// <summary>
        /// Right clicks on the hovered row are passed to ProcedureDesign as a right pick of the
        /// command or pack; other rows are ignored.
        /// </summary>
        private void OnItemPointerRightDown(BaseItem item)
        {
            if (item != _hoverItem)
            {
                return;
            }

            if (item is CmdItem cmdItem)
            {
                var cmdID = cmdItem.CmdID;
                _procedureDesign.RightPickCmd(cmdID);
            }
            else if (item is PackItem packItem)
            {
                var packID = packItem.PackID;
                _procedureDesign.RightPickPack(packID);
            }
        }

        /// <summary>
        /// Shift-click range logic. It works on the first and last selected rows still visible in
        /// tree order. With nothing visible selected it falls back to a single select. With one
        /// visible end, clicking it does nothing and clicking elsewhere selects the span between.
        /// Clicking either end of a wider span drops just that row. Clicking before the first end
        /// selects clicked..first, after the last end last..clicked, and inside the span reselects
        /// first..last.
        /// </summary>
        private void MultiSelect(BaseItem item)
        {
            var selectedCmdIDs = _pickController.SelectedCmdIDList.ToArray();
            var selectedPackIDs = _pickController.SelectedPackIDList.ToArray();
            var (selectedItem1, selectedItem2) = GetSelectedViewItem(selectedCmdIDs, selectedPackIDs);
            // 如果都是未选中的，那么执行单选逻辑
            if (selectedItem1 == null && selectedItem2 == null)
            {
                SingleSelect(item);
                return;
            }

            // 如果选中了相同的，直接多选
            if (selectedItem1 == selectedItem2)
            {
                if (selectedItem1 == item)
                {
                    return;
                }

                MultiSelectBetween(selectedCmdIDs, selectedPackIDs, selectedItem1, item);
                return;
            }

            // 如果相同的条目直接取消选中
            if (selectedItem1 == item || selectedItem2 == item)
            {
                DeselectAllWithout(selectedCmdIDs, selectedPackIDs, item);
                return;
            }

            // 如果选中了不同的，判断要选中的条目，是在中间，还是在两边
            var (selected1SortFirst, selected1SortSecond) = GetViewItemSort(selectedItem1.TreeViewItem);
            var (selected2SortFirst, selected2SortSecond) = GetViewItemSort(selectedItem2.TreeViewItem);
            var (firstSortFirst, firstSortSecond) = GetViewItemSort(item.TreeViewItem);
            // Tree order compares the top-level index first and the child index second, so a
            // top-level row (child index -1) sorts before its own children.
            if ((firstSortFirst < selected1SortFirst) || (firstSortFirst == selected1SortFirst && firstSortSecond < selected1SortSecond))
            {
                MultiSelectBetween(selectedCmdIDs, selectedPackIDs, selectedItem1, item);
                return;
            }

            if ((firstSortFirst > selected2SortFirst) || (firstSortFirst == selected2SortFirst && firstSortSecond > selected2SortSecond))
            {
                MultiSelectBetween(selectedCmdIDs, selectedPackIDs, selectedItem2, item);
                return;
            }

            // 在中间就直接选中其中间的
            MultiSelectBetween(selectedCmdIDs, selectedPackIDs, selectedItem1, selectedItem2);
        }

        /// <summary>
        /// Removes only the clicked row's ID from the current selection and hands both full ID
        /// lists to ReduceCmdsAndPacks.
        /// </summary>
        private void DeselectAllWithout(string[] selectedCmdIDs, string[] selectedPackIDs, BaseItem item)
        {
            if (item is CmdItem cmdItem)
            {
                var newSelectedCmdIDs = selectedCmdIDs.Where(cmdID => cmdItem.CmdID != cmdID).ToArray();
                _pickController.ReduceCmdsAndPacks(newSelectedCmdIDs, selectedPackIDs);
            }
            else if (item is PackItem packItem)
            {
                var newSelectedPackIDs = selectedPackIDs.Where(packID => packItem.PackID != packID).ToArray();
                _pickController.ReduceCmdsAndPacks(selectedCmdIDs, newSelectedPackIDs);
            }
        }

        /// <summary>
        /// Turns a target range into a diff against the current selection. Rows outside the range
        /// are reduced and rows inside it but not yet selected are added. Example: selected {a, b},
        /// range {b, c} gives reduce {a} and select {c}. MultiCmdsAndPacks takes its four arrays in
        /// the order reduce commands, reduce packs, select packs, select commands.
        /// </summary>
        private void MultiSelectBetween(string[] selectedCmdIDs, string[] selectedPackIDs, BaseItem item1, BaseItem item2)
        {
            var (cmdIDs, packIDs) = GetSelectBetween(item1.TreeViewItem, item2.TreeViewItem);

            // 得到新选中的、取消的、要切换其子条目的ID数组，并调用选中方法
            selectedCmdIDs = _cmdController.GetSelectedCmdIDsOutPack(selectedCmdIDs);
            var reduceCmdIDs = selectedCmdIDs.Where(cmdID => !cmdIDs.Contains(cmdID)).ToArray();
            var reducePackIDs = selectedPackIDs.Where(packID => !packIDs.Contains(packID)).ToArray();
            var selectPackIDs = packIDs.Where(packID => !selectedPackIDs.Contains(packID)).ToArray();
            var selectCmdIDs = cmdIDs.Where(cmdID => !selectedCmdIDs.Contains(cmdID)).ToArray();
            _pickController.MultiCmdsAndPacks(reduceCmdIDs, reducePackIDs, selectPackIDs, selectCmdIDs);
        }

        /// <summary>
        /// Selected rows are sorted in tree order and then filtered to those whose parent is
        /// expanded. If the home row is collapsed, every row drops out and (null, null) is
        /// returned. Returns the first and last survivors, which are the same row when only one
        /// remains.
        /// </summary>
        private (BaseItem, BaseItem) GetSelectedViewItem(string[] selectedCmdIDs, string[] selectedPackIDs)
        {
            // 先按照顺序
            var sortViewItems = GetSortedViewItems(selectedCmdIDs, selectedPackIDs);
            // 筛选掉折叠条目内的
            sortViewItems = sortViewItems.Where(viewItem => viewItem.TreeViewItem.ParentTreeItem.IsExpand).ToArray();
            if (sortViewItems.Length == 0)
            {
                return (null, null);
            }

            return (sortViewItems[0], sortViewItems[^1]);
        }

        /// <summary>
        /// Replaces the whole selection with the one clicked command or pack. Other row kinds do
        /// nothing.
        /// </summary>
        private void SingleSelect(BaseItem item)
        {
            if (item is CmdItem cmdItem)
            {
                _pickController.SingleSelectCmd(cmdItem.CmdID);
            }
            else if (item is PackItem packItem)
            {
                _pickController.SingleSelectPack(packItem.PackID);
            }
        }

        /// <summary>
        /// Orders the two rows by tree position so the index-based overload always receives the
        /// earlier row first.
        /// </summary>
        private (string[], string[]) GetSelectBetween(TreeViewItem viewItem1, TreeViewItem viewItem2)
        {
            var (item1FirstIndex, item1SecondIndex) = GetViewItemSort(viewItem1);
            var (item2FirstIndex, item2SecondIndex) = GetViewItemSort(viewItem2);
            if ((item1FirstIndex > item2FirstIndex) || (item1FirstIndex == item2FirstIndex && item1SecondIndex > item2SecondIndex))
            {
                return GetSelectBetween(item2FirstIndex, item2SecondIndex, item1FirstIndex, item1SecondIndex);
            }

            return GetSelectBetween(item1FirstIndex, item1SecondIndex, item2FirstIndex, item2SecondIndex);
        }

        /// <summary>
        /// 获取一一对应的、处于两个排序状态之间的条目ID
        /// </summary>
        private (string[] cmdIDs, string[] packIDs) GetSelectBetween(int item1FirstIndex, int item1SecondIndex, int item2FirstIndex, int item2SecondIndex)
        {
            // Collects the IDs from the earlier row's position to the later one's. Within one
            // top-level row only its children in the child range are taken, and a top-level end
            // (-1) counts from child 0 without the parent's own ID. Across rows, a child start
            // first takes the rest of its siblings, then whole top-level rows up to the later one
            // are added, then the later row's children up to its child index.
            var viewItemCmdIDs = new List<string>();
            var viewItemPackIDs = new List<string>();
            if (item1FirstIndex == item2FirstIndex)
            {
                viewItemCmdIDs.AddRange(GetCmdIDs(item1FirstIndex, item1SecondIndex, item2SecondIndex));
            }
            else if (item1FirstIndex < item2FirstIndex)
            {
                // The start is a top-level row, so the walk over top-level rows begins at the row
                // itself.
                if (item1SecondIndex == -1)
                {
                    var (cmdIDs, packIDs) = GetCmdAndPackIDs(item1FirstIndex, item2FirstIndex);
                    viewItemCmdIDs.AddRange(cmdIDs);
                    viewItemPackIDs.AddRange(packIDs);
                    if (item2SecondIndex != -1)
                    {
                        viewItemCmdIDs.AddRange(GetCmdIDs(item2FirstIndex, 0, item2SecondIndex));
                    }
                }
                else
                {
                    var viewItems = _homeItem.TreeViewItem.ChildTree.TreeItemList;
                    // The start is a child, so its remaining siblings are taken and the top-level
                    // walk starts at the next row.
                    viewItemCmdIDs.AddRange(GetCmdIDs(item1FirstIndex, item1SecondIndex, viewItems[item1FirstIndex].ChildItemCount - 1));
                    var (cmdIDs, packIDs) = GetCmdAndPackIDs(item1FirstIndex + 1, item2FirstIndex);
                    viewItemCmdIDs.AddRange(cmdIDs);
                    viewItemPackIDs.AddRange(packIDs);
                    if (item2SecondIndex != -1)
                    {
                        viewItemCmdIDs.AddRange(GetCmdIDs(item2FirstIndex, 0, item2SecondIndex));
                    }
                }
            }

            return (viewItemCmdIDs.ToArray(), viewItemPackIDs.ToArray());
        }

        /// <summary>
        /// Reads child IDs from one top-level row over an inclusive child index range, treating -1
        /// as 0. An end below the start yields an empty array. Every child is expected to carry a
        /// CmdItem.
        /// </summary>
        private string[] GetCmdIDs(int firstIndex, int secondStartIndex, int secondEndIndex)
        {
            var viewItems = _homeItem.TreeViewItem.ChildTree.TreeItemList[firstIndex].ChildTree.TreeItemList;
            var index = secondStartIndex == -1 ? 0 : secondStartIndex;
            var cmdIDs = new List<string>();
            while (index <= secondEndIndex)
            {
                var cmdItem = viewItems[index++].GetComponent<CmdItem>();
                cmdIDs.Add(cmdItem.CmdID);
            }

            return cmdIDs.ToArray();
        }

        /// <summary>
        /// 这里涉及到第一层的条目，所以只能获取第二层条目手动测试
        /// </summary>
        private (string[] cmdIDs, string[] packIDs) GetCmdAndPackIDs(int firstStartIndex, int firstEndIndex)
        {
            // Adds every top-level row in the inclusive index range as a command or pack ID.
            // Children of expanded rows are added too, except for the last row, whose children the
            // caller adds itself up to the clicked child.
            var cmdIDs = new List<string>();
            var packIDs = new List<string>();
            var viewItems = _homeItem.TreeViewItem.ChildTree.TreeItemList;
            for (var i = firstStartIndex; i <= firstEndIndex; i++)
            {
                var viewItem = viewItems[i].GetComponent<BaseItem>();
                if (viewItem is CmdItem cmdItem)
                {
                    cmdIDs.Add(cmdItem.CmdID);
                }
                else if (viewItem is PackItem packItem)
                {
                    packIDs.Add(packItem.PackID);
                }

                if (i != firstEndIndex && viewItem.TreeViewItem.IsExpand)
                {
                    cmdIDs.AddRange(GetCmdIDs(i, 0, viewItem.TreeViewItem.ChildItemCount - 1));
                }
            }

            return (cmdIDs.ToArray(), packIDs.ToArray());
        }

        /// <summary>
        /// Scrolls only when the scrollbar is active and something selected has a row. The middle
        /// selected row's position is mapped to a scrollbar value. The scrollbar moves only if that
        /// value lies outside the visible window [(1 - size) * value, that + size]. Example: size
        /// 0.4, value 0.5 shows 0.3..0.7, so a goal of 0.333 leaves it still and a goal of 0.8
        /// jumps to 0.8.
        /// </summary>
        private void ResetVerticalScrollbar()
        {
            if (!_verticalScrollbar.IsActive())
            {
                return;
            }

            var selectedCmdIDs = _pickController.SelectedCmdIDList;
            var selectedPackIDs = _pickController.SelectedPackIDList;
            var midViewItem = GetMidViewItem(selectedCmdIDs, selectedPackIDs);
            if (midViewItem == null)
            {
                return;
            }

            var ratio = GetRatio(midViewItem);
            var goalRatio = 1f - ratio;
            var scrollbarSize = _verticalScrollbar.size;
            var current = (1f - scrollbarSize) * _verticalScrollbar.value;
            var end = current + scrollbarSize;
            if (goalRatio < current || goalRatio > end)
            {
                _verticalScrollbar.value = goalRatio;
            }
        }

        /// <summary>
        /// Uses the middle of the tree-sorted selected rows; with 4 rows that is index 2, the
        /// third.
        /// </summary>
        private TreeViewItem GetMidViewItem(IEnumerable<string> selectedCmdIDs, IEnumerable<string> selectedPackIDs)
        {
            var sortedViewItems = GetSortedViewItems(selectedCmdIDs, selectedPackIDs);
            if (sortedViewItems.Length == 0)
            {
                return null;
            }

            var midIndex = sortedViewItems.Length / 2;
            return sortedViewItems[midIndex].TreeViewItem;
        }

        /// <summary>
        /// Counts rows as displayed: each top-level row plus the children of expanded ones, with
        /// one extra slot for the home row. The selected row's 1-based position stops growing once
        /// it is passed. Example: A(expanded, 2 children), B, C with the target at A's child 1:
        /// position 3 of 5 rows gives (3 + 1) / (5 + 1) = 0.667. The caller uses 1 - ratio because
        /// the scrollbar runs the other way.
        /// </summary>
        private float GetRatio(TreeViewItem midViewItem)
        {
            var needAddSelectedIndex = true;
            var selectedIndex = 0;
            var maxItemCount = 0;

            // 为了兼容开头的 Home 占位
            foreach (var treeViewItem in _homeItem.TreeViewItem.ChildTree.TreeItemList)
            {
                maxItemCount++;
                if (needAddSelectedIndex)
                {
                    selectedIndex++;
                }

                if (treeViewItem == midViewItem)
                {
                    needAddSelectedIndex = false;
                }

                if (treeViewItem.IsExpand)
                {
                    maxItemCount += treeViewItem.ChildItemCount;
                    if (needAddSelectedIndex)
                    {
                        if (treeViewItem == midViewItem.ParentTreeItem)
                        {
                            selectedIndex += midViewItem.ItemIndex + 1;
                            needAddSelectedIndex = false;
                        }
                        else
                        {
                            selectedIndex += treeViewItem.ChildItemCount;
                        }
                    }
                }
                else if (treeViewItem == midViewItem.ParentTreeItem)
                {
                    needAddSelectedIndex = false;
                }
            }

            return (selectedIndex + 1) * 1f / (maxItemCount + 1);
        }

        /// <summary>
        /// Resolves IDs to rows, skipping IDs without rows such as commands inside packs. The rows
        /// are ordered by (top-level index, child index). Commands come before packs in the list
        /// only before sorting; the sort alone fixes the final order.
        /// </summary>
        private BaseItem[] GetSortedViewItems(IEnumerable<string> selectedCmdIDs, IEnumerable<string> selectedPackIDs)
        {
            // 顺序执行
            var viewItems = new List<(BaseItem, int, int)>();
            foreach (var selectedCmdID in selectedCmdIDs)
            {
                if (_cmdItemDic.TryGetValue(selectedCmdID, out var cmdItem))
                {
                    var (item1SortIndex, item2SortIndex) = GetViewItemSort(cmdItem.TreeViewItem);
                    viewItems.Add((cmdItem, item1SortIndex, item2SortIndex));
                }
            }

            foreach (var selectedPackID in selectedPackIDs)
            {
                if (_packItemDic.TryGetValue(selectedPackID, out var packItem))
                {
                    var (item1SortIndex, item2SortIndex) = GetViewItemSort(packItem.TreeViewItem);
                    viewItems.Add((packItem, item1SortIndex, item2SortIndex));
                }
            }

            viewItems.Sort(static (p1, p2) =>
            {
                return p1.Item2 != p2.Item2 ? p1.Item2.CompareTo(p2.Item2) : p1.Item3.CompareTo(p2.Item3);
            });
            return viewItems.Select(res => res.Item1).ToArray();
        }

        /// <summary>
        /// Sort key of a row: (its index, -1) at top level, or (parent's index, its index) for a
        /// child. The -1 puts a parent before its children.
        /// </summary>
        private (int, int) GetViewItemSort(TreeViewItem treeViewItem)
        {
            var parentTreeItem = treeViewItem.ParentTreeItem;
            if (parentTreeItem == _homeItem.TreeViewItem)
            {
                return (treeViewItem.ItemIndex, -1);
            }

            return (parentTreeItem.ItemIndex, treeViewItem.ItemIndex);
        }

        /// <summary>
        /// Restores a row's resting color from PickController's current selection. The home row
        /// matches neither branch, so it is left as it is.
        /// </summary>
        private void CancelHover(BaseItem item)
        {
            if (item is CmdItem cmdItem)
            {
                var isSelected = _pickController.IsSelectedCmd(cmdItem.CmdID);
                cmdItem.SetColor(isSelected ? SELECTED_COLOR : NORMAL_COLOR);
            }
            else if (item is PackItem packItem)
            {
                var isSelected = _pickController.IsSelectedPack(packItem.PackID);
                packItem.SetColor(isSelected ? SELECTED_COLOR : NORMAL_COLOR);
            }
        }

        /// <summary>
        /// Reads the lock flag from the command classes listed below; any other class yields null,
        /// which keeps "no lock flag" apart from an explicit false.
        /// </summary>
        private static bool? GetCmdIsLocked(OrdinaryCmd ordinaryCmd)
        {
            bool? isLocked = ordinaryCmd switch
            {
                AroundCmd aroundCmd => aroundCmd.AroundCmdData.IsLocked,
                AroundHCmd aroundHCmd => aroundHCmd.AroundHCmdData.IsLocked,
                AroundDCmd aroundDCmd => aroundDCmd.AroundDCmdData.IsLocked,
                Move3DCmd move3DCmd => move3DCmd.Move3DCmdData.IsLocked,
                BezierCurveCmd bezierCurveCmd => bezierCurveCmd.BezierCurveCmdData.IsLocked,
                CircleCmd circleCmd => circleCmd.CircleCmdData.IsLocked,
                _ => null
            };
            return isLocked;
        }

        /// <summary>
        /// Must run before any other public method, since it supplies the controllers every handler
        /// uses. It builds the tree for the drone PickController currently has selected.
        /// </summary>
        public void OnOpenForm(ProcedureDesign procedureDesign)
        {
            _procedureDesign = procedureDesign;
            _cmdController = procedureDesign.CmdController;
            _droneController = procedureDesign.DroneController;
            _pickController = procedureDesign.PickController;
            _localizationComponent = GameEntry.LocalizationComponent;
            _loadedComponent = GameEntry.LoadedComponent;
            LoadTreeViewItems(_pickController.SelectedDroneID);
        }

        /// <summary>
        /// Full rebuild for a given drone, which may differ from the one shown; the old rows,
        /// lookups and hover are dropped first.
        /// </summary>
        public void ReloadItems(int ownerDroneID)
        {
            ClearForm();
            LoadTreeViewItems(ownerDroneID);
        }

        /// <summary>
        /// Replaces a run of top-level command rows with one pack row at the first command's old
        /// position. The index is read before any deletion, because deleting shifts the later rows
        /// up to fill the gap. Each of the pack's commands must already have a row, or the
        /// dictionary indexer throws.
        /// </summary>
        public void PackageCmds(int ownerDroneID, string newPackID)
        {
            if (_ownerDroneID != ownerDroneID)
            {
                return;
            }

            var pack = _cmdController.GetPack(newPackID);
            var homeTreeViewItem = _homeItem.TreeViewItem;
            var cmdIDs = pack.OrdinaryCmdIDList;
            var firstItemIndex = _cmdItemDic[cmdIDs[0]].TreeViewItem.ItemIndex;
            foreach (var cmdID in cmdIDs)
            {
                foreach (var childItem in _cmdItemDic[cmdID].TreeViewItem.ChildTree.TreeItemList)
                {
                    _cmdItemDic.Remove(childItem.GetComponent<CmdItem>().CmdID);
                }

                homeTreeViewItem.ChildTree.DeleteItem(_cmdItemDic[cmdID].TreeViewItem);
                _cmdItemDic.Remove(cmdID);
            }

            var packItem = GeneratePackItem(firstItemIndex, pack);
            _packItemDic[newPackID] = packItem;
        }

        /// <summary>
        /// Reverses PackageCmds. The pack row's index is read and the row deleted, then the pack's
        /// commands are inserted at consecutive indices from there. Example: a pack at index 3 with
        /// two commands yields rows at 3 and 4. Each rebuilt command gets its color children
        /// expanded with ExpandAll.
        /// </summary>
        public void UnpackCmds(int ownerDroneID, string packID)
        {
            if (_ownerDroneID != ownerDroneID)
            {
                return;
            }

            var pack = _cmdController.GetPack(packID);
            var homeTreeViewItem = _homeItem.TreeViewItem;
            var packItem = _packItemDic[packID];
            var itemIndex = packItem.TreeViewItem.ItemIndex;
            homeTreeViewItem.ChildTree.DeleteItem(packItem.TreeViewItem);
            _packItemDic.Remove(packID);
            foreach (var cmdID in pack.OrdinaryCmdIDList)
            {
                var ordinaryCmd = _cmdController.GetOrdinaryCmd(cmdID);
                var cmdItem = GenerateOrdinaryCmdItem(itemIndex++, ordinaryCmd);
                _cmdItemDic[cmdID] = cmdItem;

                var colorCmds = ordinaryCmd.ColorCmdList;
                if (colorCmds != null)
                {
                    foreach (var colorCmd in colorCmds)
                    {
                        var colorCmdItem = GenerateColorCmdItem(cmdItem.TreeViewItem, colorCmd);
                        _cmdItemDic[colorCmd.CmdID] = colorCmdItem;
                    }

                    cmdItem.TreeViewItem.ExpandAll(false);
                }
            }
        }

        /// <summary>
        /// Updates the lock mark of an existing command row; IDs without a row are ignored.
        /// </summary>
        public void SetIsLocked(int ownerDroneID, string cmdID, bool isLocked)
        {
            if (_ownerDroneID != ownerDroneID)
            {
                return;
            }

            if (_cmdItemDic.TryGetValue(cmdID, out var cmdItem))
            {
                cmdItem.SetIsLocked(isLocked);
            }
        }

        /// <summary>
        /// Called when PickController drops a command from the selection; the row returns to
        /// NORMAL_COLOR even if it is the hovered row.
        /// </summary>
        public void DeselectCmd(int ownerDroneID, string deselectCmdID)
        {
            if (_ownerDroneID != ownerDroneID)
            {
                return;
            }

            if (_cmdItemDic.TryGetValue(deselectCmdID, out var cmdItem))
            {
                cmdItem.SetColor(NORMAL_COLOR);
            }
        }

        /// <summary>
        /// Pack counterpart of DeselectCmd, with the same direct NORMAL_COLOR reset.
        /// </summary>
        public void DeselectPack(int ownerDroneID, string deselectPackID)
        {
            if (_ownerDroneID != ownerDroneID)
            {
                return;
            }

            if (_packItemDic.TryGetValue(deselectPackID, out var packItem))
            {
                packItem.SetColor(NORMAL_COLOR);
            }
        }

        /// <summary>
        /// Paints each given pack row as selected and expands its parent if collapsed. Scrolling
        /// follows only when no row is hovered, so a click inside the tree doesn't jump the view
        /// while keyboard or external selection does.
        /// </summary>
        public void SelectPacks(int ownerDroneID, IEnumerable<string> selectPackIDs)
        {
            if (_ownerDroneID != ownerDroneID)
            {
                return;
            }

            foreach (var selectPackID in selectPackIDs)
            {
                if (_packItemDic.TryGetValue(selectPackID, out var packItem))
                {
                    packItem.SetColor(SELECTED_COLOR);
                    var parentTreeItem = packItem.TreeViewItem.ParentTreeItem;
                    // 折叠状态则自动展开
                    if (parentTreeItem.IsCollapse)
                    {
                        parentTreeItem.Expand(false);
                    }
                }
            }

            if (_hoverItem == null)
            {
                ResetVerticalScrollbar();
            }
        }

        /// <summary>
        /// Same as SelectPacks for command rows. A color command's parent ordinary row is expanded
        /// when it was collapsed, so the newly selected child is visible.
        /// </summary>
        public void SelectCmds(int ownerDroneID, IEnumerable<string> selectCmdIDs)
        {
            if (_ownerDroneID != ownerDroneID)
            {
                return;
            }

            foreach (var cmdID in selectCmdIDs)
            {
                if (_cmdItemDic.TryGetValue(cmdID, out var cmdItem))
                {
                    cmdItem.SetColor(SELECTED_COLOR);
                    var parentTreeItem = cmdItem.TreeViewItem.ParentTreeItem;
                    // 折叠状态则自动展开
                    if (parentTreeItem.IsCollapse)
                    {
                        parentTreeItem.Expand(false);
                    }
                }
            }

            if (_hoverItem == null)
            {
                ResetVerticalScrollbar();
            }
        }

        /// <summary>
        /// Refreshes a pack row's time span label and warn flag from the current pack data.
        /// </summary>
        public void SetPackData(int ownerDroneID, string packID)
        {
            if (_ownerDroneID != ownerDroneID)
            {
                return;
            }

            if (_packItemDic.TryGetValue(packID, out var packItem))
            {
                var pack = _cmdController.GetPack(packID);
                var label = GetPackItemLabel(pack);
                packItem.SetLabel(label);
                packItem.SetWarn(PackIsWarn(pack));
            }
        }

        /// <summary>
        /// The ID may name an ordinary or a color command. The ordinary lookup is tried first, and
        /// a color command refreshes with its end-time label and CmdController's warn flag.
        /// </summary>
        public void SetCmdData(int ownerDroneID, string cmdID)
        {
            if (_ownerDroneID != ownerDroneID)
            {
                return;
            }

            if (_cmdItemDic.TryGetValue(cmdID, out var cmdItem))
            {
                var ordinaryCmd = _cmdController.GetOrdinaryCmd(cmdID);
                if (ordinaryCmd != null)
                {
                    var label = GetCmdItemLabel(ordinaryCmd);
                    cmdItem.SetLabel(label);
                    cmdItem.SetWarn(ordinaryCmd.IsWarn);
                }
                else
                {
                    var colorCmd = _cmdController.GetColorCmd(cmdID);
                    if (colorCmd != null)
                    {
                        var label = GetColorCmdItemLabel(colorCmd);
                        cmdItem.SetLabel(label);
                        cmdItem.SetWarn(_cmdController.GetColorCmdIsWarn(colorCmd));
                    }
                }
            }
        }

        /// <summary>
        /// Inserts new top-level rows right after a pack row, in argument order. Each ID is tried
        /// as an ordinary command, then as a pack. IDs matching neither are skipped without moving
        /// the insertion point.
        /// </summary>
        public void InsertAfterPack(int ownerDroneID, string packID, params string[] ordinaryCmdAndPackIDs)
        {
            if (_ownerDroneID != ownerDroneID)
            {
                return;
            }

            if (_packItemDic.TryGetValue(packID, out var packItem))
            {
                var itemIndex = packItem.TreeViewItem.ItemIndex;
                foreach (var ordinaryCmdAndPackID in ordinaryCmdAndPackIDs)
                {
                    var ordinaryCmd = _cmdController.GetOrdinaryCmd(ordinaryCmdAndPackID);
                    if (ordinaryCmd != null)
                    {
                        InsertAfterItem(ref itemIndex, ordinaryCmd);
                        continue;
                    }

                    var pack = _cmdController.GetPack(ordinaryCmdAndPackID);
                    if (pack != null)
                    {
                        var item = GeneratePackItem(++itemIndex, pack);
                        _packItemDic[ordinaryCmdAndPackID] = item;
                    }
                }
            }
        }

        /// <summary>
        /// Inserts after an ordinary command row. Ordinary commands and packs go after it at top
        /// level, in order. Color command IDs instead become its children from index 0 upward,
        /// ahead of its existing children. The lookup order ordinary, then pack, then color decides
        /// where an ID lands.
        /// </summary>
        public void InsertAfterOrdinaryCmd(int ownerDroneID, string cmdID, params string[] ordinaryCmdAndPackIDs)
        {
            if (_ownerDroneID != ownerDroneID)
            {
                return;
            }

            if (_cmdItemDic.TryGetValue(cmdID, out var cmdItem))
            {
                var itemIndex = cmdItem.TreeViewItem.ItemIndex;
                var colorCmdsItemIndex = 0;
                foreach (var ordinaryCmdAndPackID in ordinaryCmdAndPackIDs)
                {
                    var ordinaryCmd = _cmdController.GetOrdinaryCmd(ordinaryCmdAndPackID);
                    if (ordinaryCmd != null)
                    {
                        InsertAfterItem(ref itemIndex, ordinaryCmd);
                        continue;
                    }

                    var pack = _cmdController.GetPack(ordinaryCmdAndPackID);
                    if (pack != null)
                    {
                        var item = GeneratePackItem(++itemIndex, pack);
                        _packItemDic[ordinaryCmdAndPackID] = item;
                        continue;
                    }

                    var colorCmd = _cmdController.GetColorCmd(ordinaryCmdAndPackID);
                    if (colorCmd != null)
                    {
                        var viewItem = GenerateColorCmdItem(cmdItem.TreeViewItem, colorCmdsItemIndex++, colorCmd);
                        _cmdItemDic[ordinaryCmdAndPackID] = viewItem;
                    }
                }
            }
        }

        /// <summary>
        /// The anchor must be a color command row. New color commands go after it, in order, under
        /// the same ordinary command parent, with the anchor's own child index as the starting
        /// point.
        /// </summary>
        public void InsertAfterColorCmd(int ownerDroneID, string cmdID, params string[] colorCmdIDs)
        {
            if (_ownerDroneID != ownerDroneID)
            {
                return;
            }

            if (_cmdItemDic.TryGetValue(cmdID, out var cmdItem))
            {
                var itemIndex = cmdItem.TreeViewItem.ItemIndex;
                foreach (var colorCmdID in colorCmdIDs)
                {
                    var colorCmd = _cmdController.GetColorCmd(colorCmdID);
                    if (colorCmd != null)
                    {
                        var ordinaryCmdItem = cmdItem.TreeViewItem.ParentTreeItem;
                        var viewItem = GenerateColorCmdItem(ordinaryCmdItem, ++itemIndex, colorCmd);
                        _cmdItemDic[colorCmdID] = viewItem;
                    }
                }
            }
        }

        /// <summary>
        /// Each ID is matched against command rows first, then pack rows, and deleted from
        /// whichever list holds the row, at either level. The hover reference is dropped first so a
        /// later CancelHover won't touch a deleted row.
        /// </summary>
        public void Remove(int ownerDroneID, params string[] cmdAndPackIDs)
        {
            if (_ownerDroneID != ownerDroneID)
            {
                return;
            }

            foreach (var cmdOrPackID in cmdAndPackIDs)
            {
                if (_cmdItemDic.TryGetValue(cmdOrPackID, out var cmdItem))
                {
                    if (_hoverItem == cmdItem)
                    {
                        _hoverItem = null;
                    }

                    var viewItem = cmdItem.TreeViewItem;
                    viewItem.ParentTreeList.DeleteItem(viewItem);
                    _cmdItemDic.Remove(cmdOrPackID);
                }
                else if (_packItemDic.TryGetValue(cmdOrPackID, out var packItem))
                {
                    if (_hoverItem == packItem)
                    {
                        _hoverItem = null;
                    }

                    var viewItem = packItem.TreeViewItem;
                    viewItem.ParentTreeList.DeleteItem(viewItem);
                    _packItemDic.Remove(cmdOrPackID);
                }
            }
        }

        /// <summary>
        /// Keyboard "up" entry; the anchor row comes from GetLastViewItem using the caller's
        /// selection arrays.
        /// </summary>
        public void SelectPreItem(int ownerDroneID, string[] selectedPackIDs, string[] selectedCmdIDs)
        {
            if (_ownerDroneID != ownerDroneID)
            {
                return;
            }

            var lastViewItem = GetLastViewItem(selectedPackIDs, selectedCmdIDs);
            SelectPreItem(lastViewItem);
        }

        /// <summary>
        /// Keyboard "down" entry, anchored the same way as SelectPreItem.
        /// </summary>
        public void SelectNextItem(int ownerDroneID, string[] selectedPackIDs, string[] selectedCmdIDs)
        {
            if (_ownerDroneID != ownerDroneID)
            {
                return;
            }

            var lastViewItem = GetLastViewItem(selectedPackIDs, selectedCmdIDs);
            SelectNextItem(lastViewItem);
        }

        /// <summary>
        /// Relabels and rewarns every row from current data, for example after times shift. Command
        /// entries that aren't ordinary commands are taken to be color commands. Packs are rebuilt
        /// from their contained commands' times.
        /// </summary>
        public void ResetItemInfos(int ownerDroneID)
        {
            if (_ownerDroneID != ownerDroneID)
            {
                return;
            }

            foreach (var kv in _cmdItemDic)
            {
                var cmdID = kv.Key;
                var cmdItem = kv.Value;
                var ordinaryCmd = _cmdController.GetOrdinaryCmd(cmdID);
                if (ordinaryCmd != null)
                {
                    var label = GetCmdItemLabel(ordinaryCmd);
                    cmdItem.SetLabel(label);
                    cmdItem.SetWarn(ordinaryCmd.IsWarn);
                    continue;
                }

                var colorCmd = _cmdController.GetColorCmd(cmdID);
                var colorLabel = GetColorCmdItemLabel(colorCmd);
                cmdItem.SetLabel(colorLabel);
                cmdItem.SetWarn(_cmdController.GetColorCmdIsWarn(colorCmd));
            }

            foreach (var kv in _packItemDic)
            {
                var packID = kv.Key;
                var packItem = kv.Value;
                var pack = _cmdController.GetPack(packID);
                var label = GetPackItemLabel(pack);
                packItem.SetLabel(label);
                packItem.SetWarn(PackIsWarn(pack));
            }
        }

        /// <summary>
        /// Like ResetItemInfos but touches only the warn flags, and skips command IDs that resolve
        /// to neither an ordinary nor a color command.
        /// </summary>
        public void ResetAllWarn(int ownerDroneID)
        {
            if (_ownerDroneID != ownerDroneID)
            {
                return;
            }

            foreach (var kv in _cmdItemDic)
            {
                var cmdID = kv.Key;
                var cmdItem = kv.Value;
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

            foreach (var kv in _packItemDic)
            {
                var packID = kv.Key;
                var packItem = kv.Value;
                var pack = _cmdController.GetPack(packID);
                packItem.SetWarn(PackIsWarn(pack));
            }
        }
    }
}
