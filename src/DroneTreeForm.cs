/*
 * Keeps a side-panel tree with two top-level rows, a drone home row with one child per drone and a
 * shape home row with one child per shape, and maps each ID to its row component through two
 * dictionaries. On open it takes the controllers from the current design procedure, builds tuples
 * of warning flags, localized shape names and visibility and lock flags, and appends the rows; on
 * recycle it empties the children and dictionaries but keeps both home rows for the next open.
 * Pointer events from rows drive hover colors and send selections to the pick controller. The
 * public Select, Deselect and Set methods recolor rows, show positions, refresh flags and scroll
 * the selected row into view. Hover color overrides selection color until the pointer leaves, when
 * the pick controller's state decides the color again.
 */
using System;
using System.Collections.Generic;
using SolraDor.Design;
using SolraDor.DroneTreeFormItem;
using SyriLia.Common;
using SuperTreeView;
using UnityEngine;
using UnityEngine.UI;
using Vector3 = UnityEngine.Vector3;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 无人机树界面
    /// </summary>
    public class DroneTreeForm : FormBase
    {
        #region 常量

        /// <summary>
        /// Prefab names handed to the tree view's AppendItem; the two home names create the
        /// top-level rows, the other two create the children under them.
        /// </summary>
        public const string DRONE_HOME_PREFAB_NAME = "DroneHomePrefab";

        public const string DRONE_PREFAB_NAME = "DronePrefab";

        public const string SHAPE_HOME_PREFAB_NAME = "ShapeHomePrefab";

        public const string SHAPE_PREFAB_NAME = "ShapePrefab";

        /// <summary>
        /// Row background colors: normal for idle rows, hover while the pointer is over a row, and
        /// selected for rows the pick controller reports as selected.
        /// </summary>
        public static readonly Color NORMAL_COLOR = new Color32(83, 83, 83, 255);

        public static readonly Color HOVER_COLOR = new Color32(120, 120, 120, 255);

        public static readonly Color SELECTED_COLOR = new Color32(61, 61, 61, 255);

        #endregion

        #region 控件变量

        /// <summary>
        /// None of these controls is assigned by hand in this class; the only place they can be set
        /// here is the RecursionSetValue call in InitComponents.
        /// </summary>
        private TreeView _treeView;

        private Button _deselectBtn;

        /// <summary>
        /// Holds the start and live position texts; it is active only while a drone row is
        /// selected.
        /// </summary>
        private Transform _bottomParent;

        private Text _startPosTxt;

        private Text _runtimePosTxt;

        private Scrollbar _verticalScrollbar;

        #endregion

        #region 成员变量

        /// <summary>
        /// Keyed by drone ID, holding rows under the drone home row; every lookup uses TryGetValue,
        /// so unknown IDs are silently ignored by the public methods.
        /// </summary>
        private readonly Dictionary<int, DroneItem> _droneItemDic = new Dictionary<int, DroneItem>();

        private readonly Dictionary<int, ShapeItem> _shapeItemDic = new Dictionary<int, ShapeItem>();

        /// <summary>
        /// Created on the first open only and reused after recycle; ClearForm empties their
        /// children but never removes the rows themselves.
        /// </summary>
        private DroneHomeItem _droneHomeItem;

        private ShapeHomeItem _shapeHomeItem;

        /// <summary>
        /// The single non-root row under the pointer, or null; the click handlers act only on this
        /// row.
        /// </summary>
        private BaseItem _hoverItem;

        private ProcedureDesign _procedureDesign;

        private ShapeController _shapeController;

        private CmdController _cmdController;

        private DroneController _droneController;

        private PickController _pickController;

        private LocalizationComponent _localizationComponent;

        #endregion

        #region 重写工具函数

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);
            // The view is set up once, before OnOpenForm appends any row.
            _treeView.InitView();
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // The cast requires the current procedure to be a ProcedureDesign; anything else
            // throws InvalidCastException before the form loads.
            var procedureDesign = (ProcedureDesign)GameEntry.ProcedureComponent.CurrentProcedure;
            OnOpenForm(procedureDesign);
        }

        protected override void OnRecycle()
        {
            base.OnRecycle();
            // Leaves the two home rows in place so the next open can reuse them.
            ClearForm();
        }

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);

            root.RecursionSetValue(this);
        }

        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);

            // Every callback hooked here is cleared again in RemoveListeners.
            _treeView.OnTreeListAddOneItem = OnTreeListAddOneItem;
            _treeView.OnTreeListDeleteOneItem = OnTreeListDeleteOneItem;
            _treeView.OnItemExpandBegin = OnItemExpandBegin;
            _treeView.OnItemCollapseBegin = OnItemCollapseBegin;
            _treeView.OnItemCustomEvent = OnItemCustomEvent;
            // Only asks the pick controller to clear the selection; rows change color only through
            // the Deselect methods.
            _deselectBtn.onClick.AddListener(() =>
            {
                _pickController.DeselectAll();
            });
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);

            _treeView.OnTreeListAddOneItem = null;
            _treeView.OnTreeListDeleteOneItem = null;
            _treeView.OnItemExpandBegin = null;
            _treeView.OnItemCollapseBegin = null;
            _treeView.OnItemCustomEvent = null;
            // RemoveAllListeners is used because the lambda added above has no reference that
            // RemoveListener could match.
            _deselectBtn.onClick.RemoveAllListeners();
        }

        #endregion

        #region 私有工具函数

        private void OnOpenForm(ProcedureDesign procedureDesign)
        {
            _procedureDesign = procedureDesign;
            _shapeController = procedureDesign.ShapeController;
            _cmdController = procedureDesign.CmdController;
            _droneController = procedureDesign.DroneController;
            _pickController = procedureDesign.PickController;
            _localizationComponent = GameEntry.LocalizationComponent;

            // Global shape toggle; each shape row is shown as active only when this flag and its
            // own IsShow are both set.
            var showShape = _procedureDesign.ShowShape;
            var droneDatas = _droneController.GetAllDroneDatas();
            var shapeDic = _shapeController.ShapeDic;
            var specificShapeDic = _shapeController.SpecificShapeDic;

            // Each drone is paired with the warning flag the command controller reports for it at
            // open time.
            var droneTuples = new List<(DroneData, bool)>();
            foreach (var droneData in droneDatas)
            {
                var isWarn = _cmdController.GetIsWarn(droneData.droneID);
                droneTuples.Add((droneData, isWarn));
            }

            // Tuple order is ID, localized name, global toggle, own visibility, lock; it matches
            // the parameter order of LoadShapeItems.
            var shapeTuples = new List<(int, string, bool, bool, bool)>();
            {
                // Regular shapes are added before specific shapes, so their rows come first; both
                // kinds share one ID dictionary, so an ID present in both gets two rows but the
                // dictionary keeps the later, specific one.
                foreach (var (shapeID, shape) in shapeDic)
                {
                    var shapeIDValue = shapeID;
                    var shapeValue = shape;
                    var showShapeValue = shapeIDValue;
                    var shapeValueVal = shapeValue;
                    // Regular shapes are named by ShapeType, specific shapes below by
                    // SpecificShapeType.
                    var shapeStr = _localizationComponent.GetString(shapeValueVal.ShapeType);
                    shapeTuples.Add((showShapeValue, shapeStr, showShape, shapeValueVal.IsShow, shapeValueVal.IsLocked));
                }

                foreach (var (shapeID, shape) in specificShapeDic)
                {
                    var shapeIDValue = shapeID;
                    var shapeValue = shape;
                    var showShapeValue = shapeIDValue;
                    var shapeValueVal = shapeValue;
                    var shapeStr = _localizationComponent.GetString(shapeValueVal.SpecificShapeType);
                    shapeTuples.Add((showShapeValue, shapeStr, showShape, shapeValueVal.IsShow, shapeValueVal.IsLocked));
                }
            }

            // The drone home row is appended before the shape home row, which puts the drone
            // branch on top; GetRatio counts rows in that order.
            if (_droneHomeItem == null)
            {
                _droneHomeItem = GenerateDroneHomeItem();
            }

            if (_shapeHomeItem == null)
            {
                _shapeHomeItem = GenerateShapeHomeItem(showShape);
            }
            else
            {
                // On reuse the shape home row has no children yet, so its expand button is hidden;
                // OnTreeListAddOneItem shows it again when the first shape row is appended.
                _shapeHomeItem.SetExpandBtnVisible(false);
                _shapeHomeItem.SetShowShape(showShape);
            }

            // Drones are loaded before shapes.
            LoadDroneItems(droneTuples.ToArray());
            LoadShapeItems(shapeTuples.ToArray());
        }

        private void ClearForm()
        {
            _droneHomeItem.TreeViewItem.Clear();
            _droneItemDic.Clear();
            _shapeHomeItem.TreeViewItem.Clear();
            _shapeItemDic.Clear();
            // A reused hover row is reset to the normal color and forgotten so it does not keep
            // the hover color into the next open.
            if (_hoverItem != null)
            {
                _hoverItem.SetColor(NORMAL_COLOR);
                _hoverItem = null;
            }

            // Hides the position panel and blanks both texts until a drone is selected again.
            _bottomParent.SetActive(false);
            _startPosTxt.text = string.Empty;
            _runtimePosTxt.text = string.Empty;
        }

        /// <summary>
        /// 重置这个txt的里面无人机数量统计文本的排序（保证1.2.3.4.5……的升序）
        /// </summary>
        private void ResetSiblingIndex()
        {
            // Orders drone rows by DroneNumber ascending, for example numbers 3, 1, 2 become 1, 2,
            // 3; called after every load, add or renumber.
            _droneHomeItem.TreeViewItem.ChildTree.Sort((viewItem1, viewItem2) =>
            {
                var num1 = viewItem1.GetComponent<DroneItem>().DroneNumber;
                var num2 = viewItem2.GetComponent<DroneItem>().DroneNumber;
                return num1.CompareTo(num2);
            });
        }

        private DroneHomeItem GenerateDroneHomeItem()
        {
            // Appended at the top level of the tree, not under another row.
            var item = _treeView.AppendItem(DRONE_HOME_PREFAB_NAME).GetComponentSafely<DroneHomeItem>();
            item.Init(_procedureDesign);
            return item;
        }

        private ShapeHomeItem GenerateShapeHomeItem(bool showShape)
        {
            var item = _treeView.AppendItem(SHAPE_HOME_PREFAB_NAME).GetComponentSafely<ShapeHomeItem>();
            item.Init(_procedureDesign, showShape);
            return item;
        }

        private void LoadDroneItems((DroneData droneData, bool isWarn)[] droneTuples)
        {
            // Assignment by indexer means a repeated drone ID replaces the dictionary entry while
            // the earlier row stays in the tree.
            foreach (var (droneData, isWarn) in droneTuples)
            {
                _droneItemDic[droneData.droneID] = GenerateDroneItem(droneData, isWarn);
            }

            // Sorted once after all rows are appended, rather than once per row.
            ResetSiblingIndex();
        }

        private DroneItem GenerateDroneItem(DroneData droneData, bool isWarn)
        {
            var item = _droneHomeItem.TreeViewItem.ChildTree.AppendItem(DRONE_PREFAB_NAME).GetComponentSafely<DroneItem>();
            item.Init(_procedureDesign, droneData.droneID, droneData.droneNumber, isWarn);
            return item;
        }

        private void LoadShapeItems((int shapeID, string shapeName, bool showAllShape, bool showShape, bool isLocked)[] shapeTuples)
        {
            foreach (var (shapeID, shapeName, showAllShape, showShape, isLocked) in shapeTuples)
            {
                _shapeItemDic[shapeID] = GenerateShapeItem(shapeID, shapeName, showAllShape, showShape, isLocked);
            }

            // With no shapes no child is appended, so the add callback never fires for this list
            // and the home row's TreeViewItem is initialized directly instead.
            if (shapeTuples.Length == 0)
            {
                _shapeHomeItem.TreeViewItem.Init();
            }
        }

        private ShapeItem GenerateShapeItem(int shapeID, string shapeName, bool showAllShape, bool showShape, bool isLocked)
        {
            var item = _shapeHomeItem.TreeViewItem.ChildTree.AppendItem(SHAPE_PREFAB_NAME).GetComponentSafely<ShapeItem>();
            item.Init(_procedureDesign, shapeID, showShape, isLocked);
            item.SetItemInfo(shapeName);
            // For example, global toggle on and own visibility off gives an inactive row, as does
            // global off with own on.
            item.SetState(showAllShape && showShape);
            return item;
        }

        /// <summary>
        /// Routes the four pointer events to their handlers; any other event value throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        private void OnItemCustomEvent(TreeViewItem treeViewItem, CustomEvent customEvent, object obj)
        {
            var baseItem = treeViewItem.GetComponent<BaseItem>();
            switch (customEvent)
            {
                case CustomEvent.ItemPointerEnter:
                    OnItemPointerEnter(baseItem);
                    break;
                case CustomEvent.ItemPointerExit:
                    OnItemPointerExit(baseItem);
                    break;
                case CustomEvent.ItemPointerLeftDown:
                    OnItemPointerLeftDown(baseItem);
                    break;
                case CustomEvent.ItemPointerRightDown:
                    OnItemPointerRightDown(baseItem);
                    break;
                default:
                    throw new ArgumentOutOfRangeException(nameof(customEvent), customEvent, null);
            }
        }

        private void OnItemPointerEnter(BaseItem viewItem)
        {
            // Home rows never take the hover color, and entering the already hovered row does
            // nothing.
            if (viewItem.IsRoot || viewItem == _hoverItem)
            {
                return;
            }

            // 如果有其他hover状态的item，要取消被hover的状态。然后设置目前hover的的颜色
            if (_hoverItem != null)
            {
                // The previous row goes back to selected or normal color before the new row turns
                // hover.
                CancelHover(_hoverItem);
            }

            viewItem.SetColor(HOVER_COLOR);
            _hoverItem = viewItem;
        }

        private void OnItemPointerExit(BaseItem viewItem)
        {
            // An exit from a row other than the hovered one is ignored, so a late exit from an old
            // row cannot clear the new hover.
            if (viewItem.IsRoot || viewItem != _hoverItem)
            {
                return;
            }

            CancelHover(viewItem);
            _hoverItem = null;
        }

        private void OnItemPointerLeftDown(BaseItem viewItem)
        {
            // Clicks count only on the hovered row; this handler selects through the pick
            // controller and does not recolor, since the selected color is set only by SelectDrone
            // and SelectShape.
            if (viewItem.IsRoot || viewItem != _hoverItem)
            {
                return;
            }

            switch (viewItem)
            {
                case DroneItem droneItem:
                    _pickController.SingleSelectDrone(droneItem.DroneID, true);
                    break;
                case ShapeItem shapeItem:
                    _pickController.SingleSelectShape(shapeItem.ShapeID, true);
                    break;
            }
        }

        private void OnItemPointerRightDown(BaseItem viewItem)
        {
            // Right clicks on the hovered row pass the drone or shape ID to the procedure's
            // RightPickDrone or RightPickShape.
            if (viewItem.IsRoot || viewItem != _hoverItem)
            {
                return;
            }

            switch (viewItem)
            {
                case DroneItem droneItem:
                    _procedureDesign.RightPickDrone(droneItem.DroneID);
                    break;
                case ShapeItem shapeItem:
                    _procedureDesign.RightPickShape(shapeItem.ShapeID);
                    break;
            }
        }

        /// <summary>
        /// The restored color comes from the pick controller's selection state; rows that are
        /// neither drone nor shape rows keep their color.
        /// </summary>
        private void CancelHover(BaseItem viewItem)
        {
            switch (viewItem)
            {
                case DroneItem droneItem:
                {
                    var isSelected = _pickController.IsSelectedDrone(droneItem.DroneID);
                    droneItem.SetColor(isSelected ? SELECTED_COLOR : NORMAL_COLOR);
                    break;
                }
                case ShapeItem shapeItem:
                {
                    var isSelected = _pickController.IsSelectedShape(shapeItem.ShapeID);
                    shapeItem.SetColor(isSelected ? SELECTED_COLOR : NORMAL_COLOR);
                    break;
                }
            }
        }

        /// <summary>
        /// Falls back to the first drone row when the ID has no row, so the drone list must have at
        /// least one row; with nothing selected, next then selects the second row and previous does
        /// nothing.
        /// </summary>
        private TreeViewItem GetSelectedDroneItem(int droneID)
        {
            if (_droneItemDic.TryGetValue(droneID, out var droneItem))
            {
                return droneItem.TreeViewItem;
            }

            // 这两种情况默认都是-1，无选中情况下就是home界面的Text组件设置光标居中
            return _droneHomeItem.TreeViewItem.ChildTree.TreeItemList[0];
        }

        /// <summary>
        /// Same fallback for shapes: the first shape row, which must exist.
        /// </summary>
        private TreeViewItem GetSelectedShapeItem(int shapeID)
        {
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                return shapeItem.TreeViewItem;
            }

            // 这两种情况默认都是-1，无选中情况下就是home界面的Text组件设置光标居中
            return _shapeHomeItem.TreeViewItem.ChildTree.TreeItemList[0];
        }

        /// <summary>
        /// Moves the selection to the sibling above through the pick controller; when GetPreItem
        /// returns the same row, as on the first row, nothing happens.
        /// </summary>
        private void SelectPreItem(TreeViewItem treeViewItem)
        {
            var preItem = GetPreItem(treeViewItem);
            if (preItem == treeViewItem)
            {
                return;
            }

            if (preItem.TryGetComponent<DroneItem>(out var droneItem))
            {
                _pickController.SingleSelectDrone(droneItem.DroneID, true);
            }
            else if (preItem.TryGetComponent<ShapeItem>(out var shapeItem))
            {
                _pickController.SingleSelectShape(shapeItem.ShapeID, true);
            }
        }

        private void SelectNextItem(TreeViewItem treeViewItem)
        {
            var nextItem = GetNextItem(treeViewItem);
            if (nextItem == treeViewItem)
            {
                return;
            }

            if (nextItem.TryGetComponent<DroneItem>(out var droneItem))
            {
                _pickController.SingleSelectDrone(droneItem.DroneID, true);
            }
            else if (nextItem.TryGetComponent<ShapeItem>(out var shapeItem))
            {
                _pickController.SingleSelectShape(shapeItem.ShapeID, true);
            }
        }

        /// <summary>
        /// Looks only among siblings under the same parent, so it never crosses from the shape
        /// branch into the drone branch; for example ItemIndex 0 returns the row itself.
        /// </summary>
        private static TreeViewItem GetPreItem(TreeViewItem treeViewItem)
        {
            var parentTreeItem = treeViewItem.ParentTreeItem;
            var preIndex = treeViewItem.ItemIndex - 1;
            if (preIndex >= 0)
            {
                return parentTreeItem.ChildTree.TreeItemList[preIndex];
            }

            return treeViewItem;
        }

        /// <summary>
        /// Returns the row itself when it is the last child, that is when ItemIndex + 1 equals the
        /// parent's ChildItemCount.
        /// </summary>
        private static TreeViewItem GetNextItem(TreeViewItem treeViewItem)
        {
            var parentTreeItem = treeViewItem.ParentTreeItem;
            var nextIndex = treeViewItem.ItemIndex + 1;
            if (nextIndex < parentTreeItem.ChildItemCount)
            {
                return parentTreeItem.ChildTree.TreeItemList[nextIndex];
            }

            return treeViewItem;
        }

        /// <summary>
        /// Scrolls only when the selected row lies outside the visible band, so a row already in
        /// view does not jump.
        /// </summary>
        private void ResetVerticalScrollbar()
        {
            // 该界面没有被显示，就不重置滚动条
            if (!_verticalScrollbar.IsActive())
            {
                return;
            }

            // 都没选中，不重置滚动条
            var selectedViewItem = GetSelectedViewItem();
            if (selectedViewItem == null)
            {
                return;
            }

            // Example: ratio 0.25 from the top gives tranRatio 0.75; with size 0.2 and value 0.5
            // the band is 0.4 to 0.6, so the value becomes 0.75, while with value 0.9 the band is
            // 0.72 to 0.92 and nothing moves.
            var positionRatio = GetRatio(selectedViewItem);
            var tranRatio = 1 - positionRatio;
            // 因为curPosition的位置是基于左下角的，ratio是基于左上角的。
            // 顺时针转90度，只能把ratio翻转成左下角的，匹配curPosition的方位
            var size = _verticalScrollbar.size;
            var value = _verticalScrollbar.value;
            // The handle can travel over 1 - size of the track, so the visible band starts at
            // value times that travel and spans size.
            var minPos = (1 - size) * value;
            var maxPos = minPos + size;
            if (tranRatio < minPos || tranRatio > maxPos)
            {
                _verticalScrollbar.value = tranRatio;
            }
        }

        /// <summary>
        /// Reads the pick controller's current IDs, not any argument; a selected drone takes
        /// precedence over a selected shape, and null is returned when neither ID has a row.
        /// </summary>
        private TreeViewItem GetSelectedViewItem()
        {
            var droneID = _pickController.SelectedDroneID;
            var shapeID = _pickController.SelectedShapeID;
            if (_droneItemDic.TryGetValue(droneID, out var droneItem))
            {
                return droneItem.TreeViewItem;
            }

            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                return shapeItem.TreeViewItem;
            }

            return null;
        }

        /// <summary>
        /// Returns the selected row's place among the visible rows as a fraction of their count,
        /// counted from the top; a row whose parent is neither home row yields 0 / 1 = 0.
        /// </summary>
        private float GetRatio(TreeViewItem selectedViewItem)
        {
            var positionNum = 0;
            var totalNum = 1;
            var parentViewItem = selectedViewItem.ParentTreeItem;
            if (parentViewItem == _droneHomeItem.TreeViewItem)
            {
                // 应该减去1，这里是因为从0开始算索引，应为index是以1开始算的，索引要+1
                positionNum = selectedViewItem.ItemIndex + 1;
                positionNum++;  // drone_homeItem
                // totalNum = 已经是0开始。所以+1个单位即可
                totalNum = _droneHomeItem.TreeViewItem.ChildItemCount + 1;
                totalNum++; // drone_homeItem
                if (_shapeHomeItem.TreeViewItem.IsExpand)
                {
                    totalNum += _shapeHomeItem.TreeViewItem.ChildItemCount;
                }
            }
            else if (parentViewItem == _shapeHomeItem.TreeViewItem)
            {
                // Shape example: drone branch expanded over 5 drones, shape ItemIndex 0, 3 shapes
                // gives position 1 + 5 + 1 + 0 + 1 = 8 and total 6 + 3 + 1 = 10, a ratio of 0.8.
                positionNum = 1;    // drone_homeItem
                if (_droneHomeItem.TreeViewItem.IsExpand)
                {
                    positionNum += _droneHomeItem.TreeViewItem.ChildItemCount;
                }

                totalNum = positionNum;
                positionNum += 1 + selectedViewItem.ItemIndex + 1;
                totalNum += _shapeHomeItem.TreeViewItem.ChildItemCount + 1;
            }

            var ratio = positionNum * 1f / totalNum;
            return ratio;
        }

        #endregion

        #region 树界面的监听函数

        /// <summary>
        /// Once a list under a row has children, that row shows its expand button and syncs the
        /// icon to its expand state; top-level lists have no parent row and are skipped.
        /// </summary>
        private static void OnTreeListAddOneItem(TreeList treeList)
        {
            var itemCount = treeList.ItemCount;
            var parentItem = treeList.ParentTreeItem;
            if (itemCount > 0 && parentItem != null)
            {
                var baseItem = parentItem.GetComponent<BaseItem>();
                baseItem.SetExpandBtnVisible(true);
                baseItem.SetExpandStatus(parentItem.IsExpand);
            }
        }

        /// <summary>
        /// Hides the parent row's expand button when its last child is removed.
        /// </summary>
        private static void OnTreeListDeleteOneItem(TreeList treeList)
        {
            var itemCount = treeList.ItemCount;
            var parentItem = treeList.ParentTreeItem;
            if (itemCount == 0 && parentItem != null)
            {
                var baseItem = parentItem.GetComponent<BaseItem>();
                baseItem.SetExpandBtnVisible(false);
            }
        }

        /// <summary>
        /// The expand icon is switched when expanding or collapsing begins.
        /// </summary>
        private static void OnItemExpandBegin(TreeViewItem treeViewItem)
        {
            var baseItem = treeViewItem.GetComponent<BaseItem>();
            baseItem.SetExpandStatus(true);
        }

        private static void OnItemCollapseBegin(TreeViewItem treeViewItem)
        {
            var baseItem = treeViewItem.GetComponent<BaseItem>();
            baseItem.SetExpandStatus(false);
        }

        #endregion

        #region 外部调用的函数

        /// <summary>
        /// Appends the new row at the end and re-sorts it into drone-number order.
        /// </summary>
        public void AddDrone(DroneData droneData, bool isWarn)
        {
            _droneItemDic[droneData.droneID] = GenerateDroneItem(droneData, isWarn);
            ResetSiblingIndex();
        }

        /// <summary>
        /// Clears the hover reference before deletion so later pointer events never compare against
        /// a deleted row; an unknown ID does nothing.
        /// </summary>
        public void RemoveDrone(int droneID)
        {
            if (_droneItemDic.TryGetValue(droneID, out var droneItem))
            {
                var removeTreeItem = droneItem.TreeViewItem;
                if (_hoverItem == droneItem)
                {
                    _hoverItem = null;
                }

                removeTreeItem.ParentTreeList.DeleteItem(removeTreeItem);
                _droneItemDic.Remove(droneID);
            }
        }

        /// <summary>
        /// Shape rows are not sorted, so a new shape always lands after the existing ones.
        /// </summary>
        public void AddShape(int shapeID, string shapeName, bool showAllShape, bool showShape, bool isLocked)
        {
            _shapeItemDic[shapeID] = GenerateShapeItem(shapeID, shapeName, showAllShape, showShape, isLocked);
        }

        public void RemoveShape(int shapeID)
        {
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                var removeTreeItem = shapeItem.TreeViewItem;
                if (_hoverItem == shapeItem)
                {
                    _hoverItem = null;
                }

                removeTreeItem.ParentTreeList.DeleteItem(removeTreeItem);
                _shapeItemDic.Remove(shapeID);
            }
        }

        /// <summary>
        /// Shows the position panel with the drone's original position and live position; the
        /// scroll step runs even for an unknown ID, since it reads the pick controller's selection.
        /// </summary>
        public void SelectDrone(int selectDroneID)
        {
            if (_droneItemDic.TryGetValue(selectDroneID, out var droneItem))
            {
                droneItem.SetColor(SELECTED_COLOR);
                _bottomParent.SetActive(true);
                SetStartPos(_droneController.GetDroneData(selectDroneID).originalPos);
                SetRuntimePos(_droneController.GetRuntimePos(selectDroneID));
            }

            ResetVerticalScrollbar();
        }

        /// <summary>
        /// Shapes get no position panel; only the row color and scroll position change.
        /// </summary>
        public void SelectShape(int selectShapeID)
        {
            if (_shapeItemDic.TryGetValue(selectShapeID, out var shapeItem))
            {
                shapeItem.SetColor(SELECTED_COLOR);
            }

            ResetVerticalScrollbar();
        }

        /// <summary>
        /// Hides the position panel only when the deselected ID has a row.
        /// </summary>
        public void DeselectDrone(int deselectDroneID)
        {
            if (_droneItemDic.TryGetValue(deselectDroneID, out var droneItem))
            {
                droneItem.SetColor(NORMAL_COLOR);
                _bottomParent.SetActive(false);
            }
        }

        public void DeselectShape(int deselectShapeID)
        {
            if (_shapeItemDic.TryGetValue(deselectShapeID, out var shapeItem))
            {
                shapeItem.SetColor(NORMAL_COLOR);
            }
        }

        /// <summary>
        /// A new number changes the row's place, so the drone rows are re-sorted.
        /// </summary>
        public void SetDroneNumber(int droneID, int newNumber)
        {
            if (_droneItemDic.TryGetValue(droneID, out var droneItem))
            {
                droneItem.SetNumber(newNumber);
                ResetSiblingIndex();
            }
        }

        /// <summary>
        /// The position is passed through ToRightHand and M2CM before being formatted with
        /// Vector3.ToString; SetRuntimePos below formats the live position the same way.
        /// </summary>
        public void SetStartPos(Vector3 position)
        {
            _startPosTxt.text = position.ToRightHand().M2CM().ToString();
        }

        public void SetRuntimePos(Vector3 runtimePos)
        {
            _runtimePosTxt.text = runtimePos.ToRightHand().M2CM().ToString();
        }

        /// <summary>
        /// Updates the home row first, then recomputes every shape row from the global flag and
        /// each shape's own visibility read from the shape controller.
        /// </summary>
        public void SetShowShape(bool showAllShape)
        {
            _shapeHomeItem.SetShowShape(showAllShape);
            foreach (var (shapeID, shapeItem) in _shapeItemDic)
            {
                var shapeIDVal = shapeID;
                var shapeItemVal = shapeItem;
                var showShape = _shapeController.GetShapeIsShow(shapeIDVal);
                shapeItemVal.SetState(showAllShape && showShape);
            }
        }

        /// <summary>
        /// Stores the row's own flag and recomputes its state against the procedure's current
        /// global toggle.
        /// </summary>
        public void SetShowShape(int shapeID, bool showShape)
        {
            var showAllShape = _procedureDesign.ShowShape;
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                shapeItem.SetShowShape(showShape);
                shapeItem.SetState(showAllShape && showShape);
            }
        }

        /// <summary>
        /// Re-reads the warning flag from the command controller rather than taking it as an
        /// argument.
        /// </summary>
        public void ResetWarn(int droneID)
        {
            if (_droneItemDic.TryGetValue(droneID, out var droneItem))
            {
                var isWarn = _cmdController.GetIsWarn(droneID);
                droneItem.SetIsWarn(isWarn);
            }
        }

        /// <summary>
        /// Refreshes every drone row's warning flag from the command controller.
        /// </summary>
        public void ResetAllWarn()
        {
            foreach (var (droneID, droneItem) in _droneItemDic)
            {
                var droneIDVal = droneID;
                var droneItemVal = droneItem;
                var isWarn = _cmdController.GetIsWarn(droneIDVal);
                droneItemVal.SetIsWarn(isWarn);
            }
        }

        /// <summary>
        /// Only the row display changes; an unknown shape ID is ignored.
        /// </summary>
        public void SetShapeIsLocked(int shapeID, bool isLocked)
        {
            if (_shapeItemDic.TryGetValue(shapeID, out var shapeItem))
            {
                shapeItem.SetIsLocked(isLocked);
            }
        }

        /// <summary>
        /// Starts from the row of the given ID, or the first drone row when there is none, and
        /// selects the sibling above it.
        /// </summary>
        public void SelectPreDroneItem(int droneID)
        {
            SelectPreItem(GetSelectedDroneItem(droneID));
        }

        public void SelectNextDroneItem(int droneID)
        {
            SelectNextItem(GetSelectedDroneItem(droneID));
        }

        public void SelectPreShapeItem(int shapeID)
        {
            SelectPreItem(GetSelectedShapeItem(shapeID));
        }

        public void SelectNextShapeItem(int shapeID)
        {
            SelectNextItem(GetSelectedShapeItem(shapeID));
        }

        #endregion

    }
}
