/*
 * Shows a context menu for the design editor and sends each chosen entry to the matching
 * ProcedureDesign action. Which entries appear depends on the kind of item clicked. On the first
 * open, the form builds its command entries, one single and one batch copy per command type. It
 * also builds one shape entry per ShapeType and SpecificShapeType value, and later opens reuse all
 * of these. A caller opens the form, then calls one Show*Popup method, which stores the option in
 * _option, shows and enables entries, and places the menu beside the pointer. Every enabled entry,
 * and any press on the form's root, calls Resume and then ClosePopupForm; the hovered entry is
 * tracked in _hoverItem and reset on recycle.
 */
using System.Collections.Generic;
using SolraDor.Design;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    /// <summary>
    /// 执行指令菜单表单
    /// </summary>
    public class PopupForm : FormBase
    {
        /// <summary>
        /// Entry background colors: NORMAL_COLOR for idle entries and HOVER_COLOR, a slightly
        /// darker gray, for the entry under the pointer; ClearView and OnPointerExit restore
        /// NORMAL_COLOR.
        /// </summary>
        private static readonly Color NORMAL_COLOR = new Color32(238, 238, 238, 255);
        private static readonly Color HOVER_COLOR = new Color32(210, 209, 209, 255);

        /// <summary>
        /// 用于计算在Canvas局部坐标系，鼠标位置
        /// </summary>
        private RectTransform _rootRectTrans;
        /// <summary>
        /// 菜单Rect
        /// </summary>
        private RectTransform _menuRectTrans;
        /// <summary>
        /// 基本指令菜单
        /// </summary>
        private RectTransform _cmdMenu;
        /// <summary>
        /// 基本指令条目（用于实例化）
        /// </summary>
        private Transform _cmdItemPrefab;
        /// <summary>
        /// 选项菜单
        /// </summary>
        private RectTransform _optionMenu;
        /// <summary>
        /// 打包条目
        /// </summary>
        private Transform _packageItem;
        /// <summary>
        /// 解包条目
        /// </summary>
        private Transform _unpackItem;
        /// <summary>
        /// 复制条目
        /// </summary>
        private Transform _copyItem;
        /// <summary>
        /// 粘贴新指令条目
        /// </summary>
        private Transform _pasteAsNewItem;
        /// <summary>
        /// 批量粘贴新指令条目
        /// </summary>
        private Transform _batPasteAsNewItem;
        /// <summary>
        /// 粘贴值条目
        /// </summary>
        private Transform _pasteValueItem;
        /// <summary>
        /// 复制条目
        /// </summary>
        private Transform _duplicateItem;
        /// <summary>
        /// 导出条目
        /// </summary>
        private Transform _exportItem;
        /// <summary>
        /// 删除条目
        /// </summary>
        private Transform _deleteItem;
        /// <summary>
        /// 批量删除条目
        /// </summary>
        private Transform _batDeleteItem;
        /// <summary>
        /// 形状菜单
        /// </summary>
        private RectTransform _shapeMenu;
        /// <summary>
        /// 形状条目（用于实例化）
        /// </summary>
        private Transform _shapeItemPrefab;
        /// <summary>
        /// 基本指令条目字典
        /// </summary>
        private Dictionary<CmdType, PopupItem> _cmdItemDic;
        /// <summary>
        /// 批量基本指令条目字典
        /// </summary>
        private Dictionary<CmdType, PopupItem> _batchCmdItemDic;

        /// <summary>
        /// Reassigned on every open by OnOpenForm, so each open works against the procedure that
        /// was current at that time.
        /// </summary>
        private ProcedureDesign _procedureDesign;
        private UIController _uiController;
        private LocalizationComponent _localizationComponent;
        private LoadedComponent _loadedComponent;
        /// <summary>
        /// The entry currently drawn in HOVER_COLOR, or null; at most one entry is highlighted at a
        /// time.
        /// </summary>
        private PopupItem _hoverItem;

        /// <summary>
        /// The option passed to the most recent ShowDronePopup, ShowShapePopup, ShowCmdAndPackPopup
        /// or ShowCmdInPackPopup call; the pointer-down handlers pattern-match it at press time to
        /// choose which ProcedureDesign overload to call.
        /// </summary>
        private BaseOption _option;
        /// <summary>
        /// Set on the first open so the dictionaries and generated entries are built once per form
        /// instance and reused on every later open.
        /// </summary>
        private bool _isLoaded;

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // The direct cast throws if the current procedure is not a ProcedureDesign, so the
            // form can only open during the design procedure.
            var procedureDesign = (ProcedureDesign)GameEntry.ProcedureComponent.CurrentProcedure;
            OnOpenForm(procedureDesign);
        }

        protected override void OnRecycle()
        {
            base.OnRecycle();

            // Resets any highlighted entry so a reused form does not reopen with a stale hover
            // color.
            ClearView();
        }

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);

            root.RecursionSetValue(this);
        }

        protected override void AddListeners(Transform root)
        {
            base.AddListeners(root);

            // Cached here because RebuildLayout converts the mouse position into this rect's local
            // space.
            _rootRectTrans = CachedTransform.GetComponent<RectTransform>();
            // A press on the root rect dismisses the menu without running any action, using the
            // same Resume-then-close sequence as the entries.
            _rootRectTrans.AddEventTriggerHandler(EventTriggerType.PointerDown, _ =>
            {
                _procedureDesign.Resume();
                _uiController.ClosePopupForm();
            });

            // Each fixed entry gets the form through Init plus a handler; the handlers read
            // _option when pressed, so the same entries serve every menu variant.
            var packageItem = _packageItem.GetComponentSafely<PopupItem>();
            packageItem.Init(this);
            packageItem.PointerDownCallback = OnPointerDownPackageItem;

            var unpackItem = _unpackItem.GetComponentSafely<PopupItem>();
            unpackItem.Init(this);
            unpackItem.PointerDownCallback = OnPointerDownUnpackItem;

            var copyItem = _copyItem.GetComponentSafely<PopupItem>();
            copyItem.Init(this);
            copyItem.PointerDownCallback = OnPointerDownCopyItem;

            var pasteAsNewItem = _pasteAsNewItem.GetComponentSafely<PopupItem>();
            pasteAsNewItem.Init(this);
            pasteAsNewItem.PointerDownCallback = OnPointerDownPasteAsNewItem;

            var batPasteAsNewItem = _batPasteAsNewItem.GetComponentSafely<PopupItem>();
            batPasteAsNewItem.Init(this);
            batPasteAsNewItem.PointerDownCallback = OnPointerDownBatPasteAsNewItem;

            var pasteValueItem = _pasteValueItem.GetComponentSafely<PopupItem>();
            pasteValueItem.Init(this);
            pasteValueItem.PointerDownCallback = OnPointerDownPasteValueItem;

            var duplicateItem = _duplicateItem.GetComponentSafely<PopupItem>();
            duplicateItem.Init(this);
            duplicateItem.PointerDownCallback = OnPointerDownDuplicateItem;

            var exportItem = _exportItem.GetComponentSafely<PopupItem>();
            exportItem.Init(this);
            exportItem.PointerDownCallback = OnPointerDownDExportItem;

            var deleteItem = _deleteItem.GetComponentSafely<PopupItem>();
            deleteItem.Init(this);
            deleteItem.PointerDownCallback = OnPointerDownDeleteItem;

            var batDeleteItem = _batDeleteItem.GetComponentSafely<PopupItem>();
            batDeleteItem.Init(this);
            batDeleteItem.PointerDownCallback = OnPointerDownBatDeleteItem;
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);

            // Drops the root press handler registered in AddListeners and clears the entry
            // callbacks listed below.
            _rootRectTrans.RemoveAllEventTriggerHandlers();

            _packageItem.GetComponent<PopupItem>().PointerDownCallback = null;
            _unpackItem.GetComponent<PopupItem>().PointerDownCallback = null;
            _copyItem.GetComponent<PopupItem>().PointerDownCallback = null;
            _pasteAsNewItem.GetComponent<PopupItem>().PointerDownCallback = null;
            _batPasteAsNewItem.GetComponent<PopupItem>().PointerDownCallback = null;
            _pasteValueItem.GetComponent<PopupItem>().PointerDownCallback = null;
            _duplicateItem.GetComponent<PopupItem>().PointerDownCallback = null;
            _deleteItem.GetComponent<PopupItem>().PointerDownCallback = null;
        }

        private void OnOpenForm(ProcedureDesign procedureDesign)
        {
            _procedureDesign = procedureDesign;
            _uiController = procedureDesign.UIController;
            _localizationComponent = GameEntry.LocalizationComponent;
            _loadedComponent = GameEntry.LoadedComponent;

            // The dictionaries are created just before InitViewData because InitCmdItemDic fills
            // them; every Show* method indexes them, so no Show* call may come before the first
            // open.
            if (!_isLoaded)
            {
                _isLoaded = true;
                _cmdItemDic = new Dictionary<CmdType, PopupItem>();
                _batchCmdItemDic = new Dictionary<CmdType, PopupItem>();
                InitViewData();
            }
        }

        private void ClearView()
        {
            if (_hoverItem != null)
            {
                _hoverItem.SetColor(NORMAL_COLOR);
                _hoverItem = null;
            }
        }

        /// <summary>
        /// Drone menu: only duplicate, export and delete are shown. Export is always enabled, while
        /// duplicate and delete follow the option's CanDuplicate and CanDelete flags.
        /// </summary>
        private void ShowDroneOption(DroneOption droneOption)
        {
            _cmdMenu.SetActive(false);
            _optionMenu.SetActive(true);
            _packageItem.SetActive(false);
            _unpackItem.SetActive(false);
            _copyItem.SetActive(false);
            _pasteAsNewItem.SetActive(false);
            _batPasteAsNewItem.SetActive(false);
            _pasteValueItem.SetActive(false);

            _duplicateItem.SetActive(true);
            _duplicateItem.GetComponent<PopupItem>().Disable = !droneOption.CanDuplicate;

            _exportItem.SetActive(true);
            _exportItem.GetComponent<PopupItem>().Disable = false;

            _deleteItem.SetActive(true);
            _deleteItem.GetComponent<PopupItem>().Disable = !droneOption.CanDelete;
            _batDeleteItem.SetActive(false);

            _shapeMenu.SetActive(false);
        }

        /// <summary>
        /// Shape menu: like the drone menu but without export, so only duplicate and delete are
        /// shown, each gated by the option's flags.
        /// </summary>
        private void ShowShapeOption(ShapeOption shapeOption)
        {
            _cmdMenu.SetActive(false);
            _optionMenu.SetActive(true);
            _packageItem.SetActive(false);
            _unpackItem.SetActive(false);
            _copyItem.SetActive(false);
            _pasteAsNewItem.SetActive(false);
            _batPasteAsNewItem.SetActive(false);
            _pasteValueItem.SetActive(false);

            _duplicateItem.SetActive(true);
            _duplicateItem.GetComponent<PopupItem>().Disable = !shapeOption.CanDuplicate;

            _exportItem.SetActive(false);

            _deleteItem.SetActive(true);
            _deleteItem.GetComponent<PopupItem>().Disable = !shapeOption.CanDelete;
            _batDeleteItem.SetActive(false);

            _shapeMenu.SetActive(false);
        }

        /// <summary>
        /// Command-or-pack menu: shows the insert-command list plus package, unpack, copy,
        /// paste-as-new, paste-value and delete. Each entry is enabled from the option or from the
        /// two paste flags supplied by the caller.
        /// </summary>
        private void ShowCmdAndPackOption(CmdAndPackOption cmdAndPackOption, bool canPasteValue, bool canPasteAsNew)
        {
            _cmdMenu.SetActive(true);

            _cmdItemDic[CmdType.Move3D].Disable = !cmdAndPackOption.CanInsertMove3D;
            _cmdItemDic[CmdType.Around].Disable = !cmdAndPackOption.CanInsertAround;
            _cmdItemDic[CmdType.AroundD].Disable = !cmdAndPackOption.CanInsertAroundD;
            _cmdItemDic[CmdType.BezierCurve].Disable = !cmdAndPackOption.CanInsertBezierCurve;
            _cmdItemDic[CmdType.Circle].Disable = !cmdAndPackOption.CanInsertCircle;
            // IntDev and RGBGradient are both gated by the single CanInsertColor flag.
            _cmdItemDic[CmdType.IntDev].Disable = !cmdAndPackOption.CanInsertColor;
            _cmdItemDic[CmdType.RGBGradient].Disable = !cmdAndPackOption.CanInsertColor;

            // Batch command entries are hidden and also disabled, so OnPointerDownCmdItem would
            // ignore them even if they became visible.
            SetBatchItemsActive(false);
            SetBatchItemsDisable(true);

            _optionMenu.SetActive(true);
            _packageItem.SetActive(true);
            _packageItem.GetComponent<PopupItem>().Disable = !cmdAndPackOption.CanPackage;
            _unpackItem.SetActive(true);
            _unpackItem.GetComponent<PopupItem>().Disable = !cmdAndPackOption.CanUnpack;

            _copyItem.SetActive(true);
            _copyItem.GetComponent<PopupItem>().Disable = !cmdAndPackOption.CanCopy;

            _pasteAsNewItem.SetActive(true);
            _pasteAsNewItem.GetComponent<PopupItem>().Disable = !canPasteAsNew;

            _batPasteAsNewItem.SetActive(false);

            _pasteValueItem.SetActive(true);
            _pasteValueItem.GetComponent<PopupItem>().Disable = !canPasteValue;

            _duplicateItem.SetActive(false);

            _exportItem.SetActive(false);

            _deleteItem.SetActive(true);
            _deleteItem.GetComponent<PopupItem>().Disable = !cmdAndPackOption.CanDelete;
            _batDeleteItem.SetActive(false);

            _shapeMenu.SetActive(false);
        }

        /// <summary>
        /// Command-in-pack menu: no package or unpack, but the batch paste-as-new and batch delete
        /// entries appear, mirroring canPasteAsNew and CanDelete.
        /// </summary>
        private void ShowCmdInPackOption(CmdInPackOption cmdInPackOption, bool canPasteValue, bool canPasteAsNew)
        {
            _cmdMenu.SetActive(true);

            _cmdItemDic[CmdType.Move3D].Disable = !cmdInPackOption.CanInsertMove3D;
            _cmdItemDic[CmdType.Around].Disable = !cmdInPackOption.CanInsertAround;
            _cmdItemDic[CmdType.AroundD].Disable = !cmdInPackOption.CanInsertAroundD;
            _cmdItemDic[CmdType.BezierCurve].Disable = !cmdInPackOption.CanInsertBezierCurve;
            _cmdItemDic[CmdType.Circle].Disable = !cmdInPackOption.CanInsertCircle;
            _cmdItemDic[CmdType.IntDev].Disable = !cmdInPackOption.CanInsertColor;
            _cmdItemDic[CmdType.RGBGradient].Disable = !cmdInPackOption.CanInsertColor;

            // The batch command entries are shown here, enabled from the same Can* values as the
            // single entries.
            SetBatchItemsActive(true);

            _batchCmdItemDic[CmdType.Move3D].Disable = !cmdInPackOption.CanInsertMove3D;
            _batchCmdItemDic[CmdType.Around].Disable = !cmdInPackOption.CanInsertAround;
            _batchCmdItemDic[CmdType.AroundD].Disable = !cmdInPackOption.CanInsertAroundD;
            _batchCmdItemDic[CmdType.BezierCurve].Disable = !cmdInPackOption.CanInsertBezierCurve;
            _batchCmdItemDic[CmdType.Circle].Disable = !cmdInPackOption.CanInsertCircle;
            _batchCmdItemDic[CmdType.IntDev].Disable = !cmdInPackOption.CanInsertColor;
            _batchCmdItemDic[CmdType.RGBGradient].Disable = !cmdInPackOption.CanInsertColor;

            _optionMenu.SetActive(true);
            _packageItem.SetActive(false);
            _unpackItem.SetActive(false);

            _copyItem.SetActive(true);
            _copyItem.GetComponent<PopupItem>().Disable = !cmdInPackOption.CanCopy;

            _pasteAsNewItem.SetActive(true);
            _pasteAsNewItem.GetComponent<PopupItem>().Disable = !canPasteAsNew;

            _batPasteAsNewItem.SetActive(true);
            _batPasteAsNewItem.GetComponent<PopupItem>().Disable = !canPasteAsNew;

            _pasteValueItem.SetActive(true);
            _pasteValueItem.GetComponent<PopupItem>().Disable = !canPasteValue;

            _duplicateItem.SetActive(false);

            _exportItem.SetActive(false);

            _deleteItem.SetActive(true);
            _deleteItem.GetComponent<PopupItem>().Disable = !cmdInPackOption.CanDelete;
            _batDeleteItem.SetActive(true);
            _batDeleteItem.GetComponent<PopupItem>().Disable = !cmdInPackOption.CanDelete;

            _shapeMenu.SetActive(false);
        }

        /// <summary>
        /// Shows only the shape list and hides both other menus; the Disable state of the shape
        /// entries is not touched here.
        /// </summary>
        private void ShowAddShapeOption()
        {
            _cmdMenu.SetActive(false);
            _optionMenu.SetActive(false);
            _shapeMenu.SetActive(true);
        }

        /// <summary>
        /// Places the menu next to the pointer after refreshing layouts. The three sub-menus are
        /// rebuilt before _menuRectTrans so the container's sizeDelta.y reflects the entries just
        /// shown or hidden.
        /// </summary>
        private void RebuildLayout()
        {
            LayoutRebuilder.ForceRebuildLayoutImmediate(_cmdMenu);
            LayoutRebuilder.ForceRebuildLayoutImmediate(_optionMenu);
            LayoutRebuilder.ForceRebuildLayoutImmediate(_shapeMenu);
            LayoutRebuilder.ForceRebuildLayoutImmediate(_menuRectTrans);

            // With a null camera, the screen point is converted as for an overlay canvas. If the
            // conversion returns false, anchoredPosition is left as it was from the previous show.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_rootRectTrans, Input.mousePosition, null, out Vector2 localPointPos))
            {
                var v = _menuRectTrans;

                var menuHeight = v.sizeDelta.y;

                // By default the menu sits 20 units right of and 20 units below the pointer; only
                // the vertical position is ever flipped.
                var menuX = localPointPos.x + 20f;

                var menuY = localPointPos.y - 20f;

                // 显示上方
                if (menuY - menuHeight < -490f)
                {
                    // Example: pointer at local y -300 with menu height 250 gives menuY -320; -320
                    // - 250 = -570 is below -490, so menuY becomes -300 + 20 + 250 = -30 and the
                    // menu moves above the pointer. With the pointer at y 0, 0 - 20 - 250 = -270
                    // passes the check and menuY stays -20.
                    menuY = localPointPos.y + 20f + menuHeight;
                }

                v.anchoredPosition = new Vector2(menuX, menuY);
            }
        }

        /// <summary>
        /// This helper and SetBatchItemsDisable touch exactly the seven command types built in
        /// InitCmdItemDic; indexing any other CmdType would throw KeyNotFoundException.
        /// </summary>
        private void SetBatchItemsActive(bool isActive)
        {
            var batchCmdItemDic = _batchCmdItemDic;
            batchCmdItemDic[CmdType.Move3D].SetActive(isActive);
            batchCmdItemDic[CmdType.Around].SetActive(isActive);
            batchCmdItemDic[CmdType.AroundD].SetActive(isActive);
            batchCmdItemDic[CmdType.BezierCurve].SetActive(isActive);
            batchCmdItemDic[CmdType.Circle].SetActive(isActive);
            batchCmdItemDic[CmdType.IntDev].SetActive(isActive);
            batchCmdItemDic[CmdType.RGBGradient].SetActive(isActive);
        }

        private void SetBatchItemsDisable(bool disable)
        {
            var batchCmdItemDic = _batchCmdItemDic;
            batchCmdItemDic[CmdType.Move3D].Disable = disable;
            batchCmdItemDic[CmdType.Around].Disable = disable;
            batchCmdItemDic[CmdType.AroundD].Disable = disable;
            batchCmdItemDic[CmdType.BezierCurve].Disable = disable;
            batchCmdItemDic[CmdType.Circle].Disable = disable;
            batchCmdItemDic[CmdType.IntDev].Disable = disable;
            batchCmdItemDic[CmdType.RGBGradient].Disable = disable;
        }

        /// <summary>
        /// Builds all entries once; the final rebuild lets the menu container size itself to its
        /// new children.
        /// </summary>
        private void InitViewData()
        {
            InitCmdItemDic();
            InitShapeItemDic();
            LayoutRebuilder.ForceRebuildLayoutImmediate(_menuRectTrans);
        }

        /// <summary>
        /// Each command type gets two entries under the prefab's parent, a single one and a batch
        /// one. They are added in pairs, so single and batch entries alternate in sibling order.
        /// </summary>
        private void InitCmdItemDic()
        {
            var root = _cmdItemPrefab.parent;
            var itemDic = _cmdItemDic;
            var batchItemDic = _batchCmdItemDic;

            itemDic[CmdType.Move3D] = GenerateCmdItem(root, CmdType.Move3D, false);
            batchItemDic[CmdType.Move3D] = GenerateCmdItem(root, CmdType.Move3D, true);

            itemDic[CmdType.Around] = GenerateCmdItem(root, CmdType.Around, false);
            batchItemDic[CmdType.Around] = GenerateCmdItem(root, CmdType.Around, true);

            itemDic[CmdType.AroundD] = GenerateCmdItem(root, CmdType.AroundD, false);
            batchItemDic[CmdType.AroundD] = GenerateCmdItem(root, CmdType.AroundD, true);

            itemDic[CmdType.BezierCurve] = GenerateCmdItem(root, CmdType.BezierCurve, false);
            batchItemDic[CmdType.BezierCurve] = GenerateCmdItem(root, CmdType.BezierCurve, true);

            itemDic[CmdType.Circle] = GenerateCmdItem(root, CmdType.Circle, false);
            batchItemDic[CmdType.Circle] = GenerateCmdItem(root, CmdType.Circle, true);

            itemDic[CmdType.IntDev] = GenerateCmdItem(root, CmdType.IntDev, false);
            batchItemDic[CmdType.IntDev] = GenerateCmdItem(root, CmdType.IntDev, true);

            itemDic[CmdType.RGBGradient] = GenerateCmdItem(root, CmdType.RGBGradient, false);
            batchItemDic[CmdType.RGBGradient] = GenerateCmdItem(root, CmdType.RGBGradient, true);

            // Rebuilt here so the command menu already has its full size before the first
            // RebuildLayout.
            LayoutRebuilder.ForceRebuildLayoutImmediate(_cmdMenu);
        }

        /// <summary>
        /// Clones the command prefab, activates the clone and labels it with the localized command
        /// name, with "(bat)" appended for batch entries. For example, a Move3D batch entry shows
        /// the Move3D string followed by "(bat)". The lambda captures cmdType and isBatch per call,
        /// so each entry reports its own command and mode to OnPointerDownCmdItem.
        /// </summary>
        private PopupItem GenerateCmdItem(Transform parent, CmdType cmdType, bool isBatch)
        {
            var trans = Instantiate(_cmdItemPrefab, parent, true).transform;
            trans.SetActive(true);
            trans.LocalIdentity();

            var popupItem = trans.GetComponentSafely<PopupItem>();
            var itemName = _localizationComponent.GetString(cmdType);
            if (isBatch)
            {
                itemName += "(bat)";
            }
            popupItem.Init(this, itemName, _loadedComponent.DesignMove3DSprite);
            popupItem.PointerDownCallback = (p) => OnPointerDownCmdItem(p, cmdType, isBatch);

            return popupItem;
        }

        /// <summary>
        /// Adds one entry per ShapeType value, then one per SpecificShapeType value, in the order
        /// Enum.GetValues returns them. The foreach variable is fresh on each iteration, so each
        /// lambda keeps its own shape type. The argument's static type picks which
        /// OnPointerDownShapeItem overload runs.
        /// </summary>
        private void InitShapeItemDic()
        {
            foreach (ShapeType shapeType in ShapeType.GetValues(typeof(ShapeType)))
            {
                var trans = Instantiate(_shapeItemPrefab, _shapeItemPrefab.parent, true).transform;
                trans.SetActive(true);
                trans.LocalIdentity();

                var popupItem = trans.GetComponentSafely<PopupItem>();
                popupItem.Init(this, _localizationComponent.GetString(shapeType), _loadedComponent.DesignShapeSprite);
                popupItem.PointerDownCallback = (p) => OnPointerDownShapeItem(p, shapeType);
            }

            foreach (SpecificShapeType specificShapeType in SpecificShapeType.GetValues(typeof(SpecificShapeType)))
            {
                var trans = Instantiate(_shapeItemPrefab, _shapeItemPrefab.parent, true).transform;
                trans.SetActive(true);
                trans.LocalIdentity();

                var popupItem = trans.GetComponentSafely<PopupItem>();
                popupItem.Init(this, _localizationComponent.GetString(specificShapeType), _loadedComponent.DesignShapeSprite);
                popupItem.PointerDownCallback = (p) => OnPointerDownShapeItem(p, specificShapeType);
            }

            LayoutRebuilder.ForceRebuildLayoutImmediate(_shapeMenu);
        }

        /// <summary>
        /// Every handler below follows one pattern. A disabled entry returns without closing,
        /// leaving the menu open. Otherwise the action runs only if _option has a matching type,
        /// and Resume then ClosePopupForm run either way.
        /// </summary>
        private void OnPointerDownPackageItem(PopupItem popupItem)
        {
            if (popupItem.Disable) return;

            // Packaging handles only CmdAndPackOption, the one menu that shows this entry; unpack
            // below works the same way.
            if (_option is CmdAndPackOption cmdAndPackOption)
            {
                _procedureDesign.PackageCmds(cmdAndPackOption);
            }

            _procedureDesign.Resume();
            _uiController.ClosePopupForm();
        }

        private void OnPointerDownUnpackItem(PopupItem popupItem)
        {
            if (popupItem.Disable) return;

            if (_option is CmdAndPackOption cmdAndPackOption)
            {
                _procedureDesign.UnpackCmds(cmdAndPackOption);
            }

            _procedureDesign.Resume();
            _uiController.ClosePopupForm();
        }

        private void OnPointerDownCopyItem(PopupItem popupItem)
        {
            if (popupItem.Disable) return;

            // Copy, paste-value and paste-as-new accept either command option type and call the
            // matching ProcedureDesign overload.
            if (_option is CmdAndPackOption cmdAndPackOption)
            {
                _procedureDesign.CopyCmds(cmdAndPackOption);
            }
            else if (_option is CmdInPackOption cmdInPackOption)
            {
                _procedureDesign.CopyCmds(cmdInPackOption);
            }

            _procedureDesign.Resume();
            _uiController.ClosePopupForm();
        }

        private void OnPointerDownPasteValueItem(PopupItem popupItem)
        {
            if (popupItem.Disable) return;

            if (_option is CmdAndPackOption cmdAndPackOption)
            {
                _procedureDesign.PasteValue(cmdAndPackOption);
            }
            else if (_option is CmdInPackOption cmdInPackOption)
            {
                _procedureDesign.PasteValue(cmdInPackOption);
            }

            _procedureDesign.Resume();
            _uiController.ClosePopupForm();
        }

        private void OnPointerDownPasteAsNewItem(PopupItem popupItem)
        {
            if (popupItem.Disable) return;

            if (_option is CmdAndPackOption cmdAndPackOption)
            {
                _procedureDesign.PasteAsNew(cmdAndPackOption);
            }
            else if (_option is CmdInPackOption cmdInPackOption)
            {
                _procedureDesign.PasteAsNew(cmdInPackOption);
            }

            _procedureDesign.Resume();
            _uiController.ClosePopupForm();
        }

        private void OnPointerDownBatPasteAsNewItem(PopupItem popupItem)
        {
            if (popupItem.Disable) return;

            // Batch paste is shown only in the command-in-pack menu, so only CmdInPackOption is
            // handled.
            if (_option is CmdInPackOption cmdInPackOption)
            {
                _procedureDesign.BatchPasteAsNew(cmdInPackOption);
            }

            _procedureDesign.Resume();
            _uiController.ClosePopupForm();
        }

        private void OnPointerDownDuplicateItem(PopupItem popupItem)
        {
            if (popupItem.Disable) return;

            // The ProcedureDesign call is chosen by the option's runtime type: drone, shape or
            // shape point.
            if (_option is DroneOption droneOption)
            {
                _procedureDesign.DuplicateDrone(droneOption);
            }
            else if (_option is ShapeOption shapeOption)
            {
                _procedureDesign.DuplicateShape(shapeOption);
            }
            else if (_option is ShapePointOption shapePointOption)
            {
                _procedureDesign.DuplicateShapePoint(shapePointOption);
            }

            _procedureDesign.Resume();
            _uiController.ClosePopupForm();
        }

        private void OnPointerDownDExportItem(PopupItem popupItem)
        {
            if (popupItem.Disable) return;

            if (_option is DroneOption droneOption)
            {
                _procedureDesign.ExportDrone(droneOption);
            }

            _procedureDesign.Resume();
            _uiController.ClosePopupForm();
        }

        /// <summary>
        /// Delete covers every option type the form dispatches on. The first matching type test
        /// wins, so the order of the tests would matter only if one option type derived from
        /// another.
        /// </summary>
        private void OnPointerDownDeleteItem(PopupItem popupItem)
        {
            if (popupItem.Disable) return;

            if (_option is DroneOption droneOption)
            {
                _procedureDesign.RemoveDrone(droneOption);
            }
            else if (_option is ShapeOption shapeOption)
            {
                _procedureDesign.RemoveShape(shapeOption);
            }
            else if (_option is ShapePointOption shapePointOption)
            {
                _procedureDesign.RemoveShapePoint(shapePointOption);
            }
            else if (_option is CmdAndPackOption cmdAndPackOption)
            {
                _procedureDesign.RemoveCmds(cmdAndPackOption);
            }
            else if (_option is CmdInPackOption cmdInPackOption)
            {
                _procedureDesign.RemoveCmds(cmdInPackOption);
            }

            _procedureDesign.Resume();
            _uiController.ClosePopupForm();
        }

        private void OnPointerDownBatDeleteItem(PopupItem popupItem)
        {
            if (popupItem.Disable) return;

            // Batch delete appears only in the command-in-pack menu, so only CmdInPackOption is
            // acted on.
            if (_option is CmdInPackOption cmdInPackOption)
            {
                _procedureDesign.BatchRemoveCmds(cmdInPackOption);
            }

            _procedureDesign.Resume();
            _uiController.ClosePopupForm();
        }

        /// <summary>
        /// A batch entry pressed while _option is a CmdAndPackOption only closes the menu. That
        /// menu keeps batch entries disabled, so the Disable check normally returns first. In the
        /// command-in-pack menu, isBatch selects BatchInsertCmdAfter over InsertCmdAfter.
        /// </summary>
        private void OnPointerDownCmdItem(PopupItem popupItem, CmdType cmdType, bool isBatch)
        {
            if (popupItem.Disable) return;

            if (_option is CmdAndPackOption cmdAndPackOption)
            {
                if (!isBatch)
                {
                    _procedureDesign.InsertCmdAfter(cmdAndPackOption, cmdType);
                }
            }
            else if (_option is CmdInPackOption cmdInPackOption)
            {
                if (isBatch)
                {
                    _procedureDesign.BatchInsertCmdAfter(cmdInPackOption, cmdType);
                }
                else
                {
                    _procedureDesign.InsertCmdAfter(cmdInPackOption, cmdType);
                }
            }

            _procedureDesign.Resume();
            _uiController.ClosePopupForm();
        }

        /// <summary>
        /// Shape entries ignore _option and add a new shape of the chosen type; the
        /// SpecificShapeType overload below does the same through AddSpecificShape.
        /// </summary>
        private void OnPointerDownShapeItem(PopupItem popupItem, ShapeType shapeType)
        {
            if (popupItem.Disable) return;

            _procedureDesign.AddShape(shapeType);

            _procedureDesign.Resume();
            _uiController.ClosePopupForm();
        }

        private void OnPointerDownShapeItem(PopupItem popupItem, SpecificShapeType specificShapeType)
        {
            if (popupItem.Disable) return;

            _procedureDesign.AddSpecificShape(specificShapeType);

            _procedureDesign.Resume();
            _uiController.ClosePopupForm();
        }

        /// <summary>
        /// 显示Dorne菜单
        /// </summary>
        public void ShowDronePopup(DroneOption droneOption)
        {
            // The option is stored before the view is configured, so the handlers see it when an
            // entry is pressed. RebuildLayout runs last because the menu size depends on which
            // entries were just activated.
            _option = droneOption;
            ShowDroneOption(droneOption);
            RebuildLayout();
        }

        /// <summary>
        /// 显示形状菜单
        /// </summary>
        public void ShowShapePopup(ShapeOption shapeOption)
        {
            _option = shapeOption;
            ShowShapeOption(shapeOption);
            RebuildLayout();
        }

        /// <summary>
        /// 显示指令菜单
        /// </summary>
        public void ShowCmdAndPackPopup(CmdAndPackOption cmdAndPackOption, bool canPasteValue, bool canPasteAsNew)
        {
            _option = cmdAndPackOption;
            ShowCmdAndPackOption(cmdAndPackOption, canPasteValue, canPasteAsNew);
            RebuildLayout();
        }

        /// <summary>
        /// 显示指令包参数条菜单
        /// </summary>
        public void ShowCmdInPackPopup(CmdInPackOption cmdInPackOption, bool canPasteValue, bool canPasteAsNew)
        {
            _option = cmdInPackOption;
            ShowCmdInPackOption(cmdInPackOption, canPasteValue, canPasteAsNew);
            RebuildLayout();
        }

        /// <summary>
        /// 显示添加形状菜单
        /// </summary>
        public void ShowAddShapePopup()
        {
            // _option is not replaced here, and the shape entries never read it.
            ShowAddShapeOption();
            RebuildLayout();
        }

        /// <summary>
        /// 指针进入菜单条目
        /// </summary>
        public void OnPointerEnter(PopupItem popupItem)
        {
            // Re-entering the highlighted entry does nothing; entering another entry first returns
            // the previous one to NORMAL_COLOR. Example: enter A, then enter B without leaving A,
            // and A is reset while B becomes _hoverItem.
            if (popupItem == _hoverItem)
            {
                return;
            }
            if (_hoverItem != null)
            {
                _hoverItem.SetColor(NORMAL_COLOR);
            }
            popupItem.SetColor(HOVER_COLOR);
            _hoverItem = popupItem;
        }

        /// <summary>
        /// 指针退出菜单条目
        /// </summary>
        public void OnPointerExit(PopupItem popupItem)
        {
            // An exit from an entry that is no longer highlighted is ignored, so a late exit from
            // A after entering B leaves B highlighted.
            if (popupItem != _hoverItem)
            {
                return;
            }

            popupItem.SetColor(NORMAL_COLOR);
            _hoverItem = null;
        }
    }
}
