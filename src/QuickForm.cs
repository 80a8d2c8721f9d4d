/*
 * Shows the right-click quick menu of the design procedure at the mouse, with a tick beside each
 * display option that is currently on. Opening reads the current procedure and places the menu
 * there. Hovering an entry paints its colour image darker, with only one entry tracked as hovered
 * at a time. Pressing an entry flips that display setting, while pressing the root backdrop only
 * closes the menu. Either press resumes the procedure and closes the form through the procedure's
 * UIController, so the ticks are read only when the form opens.
 */
using SyriLia.Common;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SolraDor
{
    public class QuickForm : FormBase
    {
        /// <summary>
        /// Each entry transform must have direct children with these names, because the helpers at
        /// the end look them up with Find.
        /// </summary>
        private const string TICK_NAME = "Tick";

        private const string COLOR_IMG_NAME = "ColorImg";

        private static readonly Color NORMAL_COLOR = new Color32(83, 83, 83, 255);

        /// <summary>
        /// The hover colour is the darker of the two greys.
        /// </summary>
        private static readonly Color HOVER_COLOR = new Color32(61, 61, 61, 255);

        private RectTransform _rootRectTrans = null;

        private RectTransform _menuRectTrans = null;

        private Transform _showNumItem = null;

        private Transform _showCmdItem = null;

        private Transform _showLenItem = null;

        private Transform _showDroneItem = null;

        private Transform _showShapeItem = null;

        private Transform _showTriggerItem = null;

        private Transform _showElectricFenceItem = null;

        /// <summary>
        /// The one entry currently painted in HOVER_COLOR, or null when none is.
        /// </summary>
        private Transform _hoverItem = null;

        private Design.ProcedureDesign _procedureDesign = null;

        private Design.UIController _uiController = null;

        protected override float showFadeTime
        {
            get { return 0.2f; }
        }

        protected override float hideFadeTime
        {
            get { return 0.2f; }
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            // The cast throws unless the current procedure is a Design.ProcedureDesign, so the
            // form may only be opened during that procedure.
            Design.ProcedureDesign procedureDesign = (Design.ProcedureDesign)GameEntry.ProcedureComponent.CurrentProcedure;

            OnOpenForm(procedureDesign);
        }

        protected override void OnRecycle()
        {
            base.OnRecycle();

            // Clears the hover highlight so a reused form does not open with a stale dark entry.
            ClearView();
        }

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);

            // The entry fields and _menuRectTrans are assigned nowhere else in this class.
            root.RecursionSetValue(this);
        }

        protected override void AddListeners(Transform root)
        {
            // This must be set before OnOpenForm, which converts the mouse position into this
            // rectangle.
            _rootRectTrans = CachedTransform.GetComponent<RectTransform>();

            base.AddListeners(root);

            // A press on the root closes the menu without changing any setting. _procedureDesign
            // is read at press time, so it is the one stored by the latest OnOpen.
            _rootRectTrans.AddEventTriggerHandler(EventTriggerType.PointerDown, _ =>
            {
                _procedureDesign.Resume();

                _uiController.CloseQuickForm();
            });

            // Each entry gets enter, exit and down handlers that pass its own transform, so the
            // shared handlers below tell entries apart by reference.
            _showNumItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => OnPointerEnterItem(_showNumItem));

            _showNumItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => OnPointerExitItem(_showNumItem));

            _showNumItem.AddEventTriggerHandler(EventTriggerType.PointerDown, _ => OnPointerDownItem(_showNumItem));

            _showCmdItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => OnPointerEnterItem(_showCmdItem));

            _showCmdItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => OnPointerExitItem(_showCmdItem));

            _showCmdItem.AddEventTriggerHandler(EventTriggerType.PointerDown, _ => OnPointerDownItem(_showCmdItem));

            _showLenItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => OnPointerEnterItem(_showLenItem));

            _showLenItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => OnPointerExitItem(_showLenItem));

            _showLenItem.AddEventTriggerHandler(EventTriggerType.PointerDown, _ => OnPointerDownItem(_showLenItem));

            _showDroneItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => OnPointerEnterItem(_showDroneItem));

            _showDroneItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => OnPointerExitItem(_showDroneItem));

            _showDroneItem.AddEventTriggerHandler(EventTriggerType.PointerDown, _ => OnPointerDownItem(_showDroneItem));

            _showTriggerItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => OnPointerEnterItem(_showTriggerItem));

            _showTriggerItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => OnPointerExitItem(_showTriggerItem));

            _showTriggerItem.AddEventTriggerHandler(EventTriggerType.PointerDown, _ => OnPointerDownItem(_showTriggerItem));

            _showShapeItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => OnPointerEnterItem(_showShapeItem));

            _showShapeItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => OnPointerExitItem(_showShapeItem));

            _showShapeItem.AddEventTriggerHandler(EventTriggerType.PointerDown, _ => OnPointerDownItem(_showShapeItem));

            _showElectricFenceItem.AddEventTriggerHandler(EventTriggerType.PointerEnter, _ => OnPointerEnterItem(_showElectricFenceItem));

            _showElectricFenceItem.AddEventTriggerHandler(EventTriggerType.PointerExit, _ => OnPointerExitItem(_showElectricFenceItem));

            _showElectricFenceItem.AddEventTriggerHandler(EventTriggerType.PointerDown, _ => OnPointerDownItem(_showElectricFenceItem));
        }

        protected override void RemoveListeners(Transform root)
        {
            base.RemoveListeners(root);

            // Removes every trigger handler on these transforms, not only the ones added in
            // AddListeners.
            _rootRectTrans.RemoveAllEventTriggerHandlers();

            _showNumItem.RemoveAllEventTriggerHandlers();

            _showCmdItem.RemoveAllEventTriggerHandlers();

            _showLenItem.RemoveAllEventTriggerHandlers();

            _showDroneItem.RemoveAllEventTriggerHandlers();

            _showTriggerItem.RemoveAllEventTriggerHandlers();

            _showShapeItem.RemoveAllEventTriggerHandlers();

            _showElectricFenceItem.RemoveAllEventTriggerHandlers();
        }

        private void OnOpenForm(Design.ProcedureDesign procedureDesign)
        {
            _procedureDesign = procedureDesign;

            _uiController = procedureDesign.UIController;

            // A null camera treats the screen point as lying on a Screen Space Overlay canvas. If
            // the conversion fails, the menu keeps its previous position.
            if (RectTransformUtility.ScreenPointToLocalPointInRectangle(_rootRectTrans, Input.mousePosition, null, out Vector2 localPos))
            {
                _menuRectTrans.anchoredPosition = localPos + new Vector2(0, 0);
            }

            // The ticks mirror the flags only at open time; every press closes the form, so they
            // never need refreshing while it is shown.
            SetTickActive(_showNumItem, _procedureDesign.ShowNum);

            SetTickActive(_showCmdItem, _procedureDesign.ShowCmd);

            SetTickActive(_showLenItem, _procedureDesign.ShowLen);

            SetTickActive(_showDroneItem, _procedureDesign.ShowDrone);

            SetTickActive(_showShapeItem, _procedureDesign.ShowShape);

            SetTickActive(_showTriggerItem, _procedureDesign.ShowTrigger);

            SetTickActive(_showElectricFenceItem, _procedureDesign.ShowElectricFence);
        }

        private void ClearView()
        {
            if (_hoverItem != null)
            {
                SetColor(_hoverItem, NORMAL_COLOR);
                _hoverItem = null;
            }
        }

        private void OnPointerEnterItem(Transform item)
        {
            // Re-entering the hovered entry changes nothing.
            if (item == _hoverItem)
            {
                return;
            }

            // Restores the previous entry first, so at most one entry is dark even if its exit
            // event never arrived.
            if (_hoverItem != null)
            {
                SetColor(_hoverItem, NORMAL_COLOR);
            }

            SetColor(item, HOVER_COLOR);
            _hoverItem = item;
        }

        private void OnPointerExitItem(Transform item)
        {
            // Ignores an exit from an entry that is no longer the hovered one. For example, an old
            // entry's exit arriving after the next entry's enter would otherwise clear the new
            // highlight.
            if (item != _hoverItem)
            {
                return;
            }

            SetColor(item, NORMAL_COLOR);
            _hoverItem = null;
        }

        /// <summary>
        /// Entries are matched by reference against the cached transforms.
        /// </summary>
        private void OnPointerDownItem(Object item)
        {
            if (item == _showNumItem)
            {
                _procedureDesign.SetShowNumTog();
            }
            else if (item == _showCmdItem)
            {
                _procedureDesign.SetShowCmdTog();
            }
            else if (item == _showLenItem)
            {
                _procedureDesign.SetShowLenTog();
            }
            else if (item == _showDroneItem)
            {
                _procedureDesign.SetShowDroneTog();
            }
            else if (item == _showTriggerItem)
            {
                _procedureDesign.SetShowTriggerTog();
            }
            else if (item == _showElectricFenceItem)
            {
                _procedureDesign.SetShowElectricFenceTog();
            }
            else if (item == _showShapeItem)
            {
                // Shapes have no toggle call here, so the negated ShowShape is passed to
                // SetShowAllShape together with true.
                _procedureDesign.SetShowAllShape(!_procedureDesign.ShowShape, true);
            }

            // Every press, matched or not, ends by resuming the procedure and closing the form,
            // just like a backdrop press.
            _procedureDesign.Resume();

            _uiController.CloseQuickForm();
        }

        private static void SetTickActive(Transform root, bool value)
        {
            // Shows the Tick child when value is true and hides it otherwise.
            root.Find(TICK_NAME).SetActive(value);
        }

        private static void SetColor(Transform root, Color color)
        {
            // Throws if the entry has no ColorImg child or if that child has no Image.
            root.Find(COLOR_IMG_NAME).GetComponent<Image>().color = color;
        }
    }
}
