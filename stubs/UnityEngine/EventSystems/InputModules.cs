// Stand-in for Unity's UnityEngine.EventSystems input modules: BaseInputModule (pointer enter/exit bookkeeping),
// PointerInputModule (per-pointer event data, moves and drags) and StandaloneInputModule (the mouse, read from
// Input each frame, raycast through the event system and sent as pointer events).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    [RequireComponent(typeof(EventSystem))]
    public abstract class BaseInputModule : UIBehaviour
    {
        protected List<RaycastResult> m_RaycastResultCache = new List<RaycastResult>();

        private EventSystem _eventSystem;
        private BaseEventData _baseEventData;

        protected EventSystem eventSystem => _eventSystem != null ? _eventSystem : _eventSystem = GetComponent<EventSystem>();

        protected override void OnEnable()
        {
            base.OnEnable();
            if (eventSystem != null) eventSystem.UpdateModules();
        }

        protected override void OnDisable()
        {
            if (eventSystem != null) eventSystem.UpdateModules();
            base.OnDisable();
        }

        public abstract void Process();

        protected static RaycastResult FindFirstRaycast(List<RaycastResult> candidates)
        {
            foreach (var candidate in candidates)
            {
                if (candidate.gameObject != null) return candidate;
            }
            return new RaycastResult();
        }

        protected virtual BaseEventData GetBaseEventData()
        {
            _baseEventData ??= new BaseEventData(eventSystem);
            _baseEventData.Reset();
            return _baseEventData;
        }

        /// <summary>Sends exit to the objects the pointer left and enter to those it reached, below their common parent.</summary>
        protected void HandlePointerExitAndEnter(PointerEventData currentPointerData, GameObject newEnterTarget)
        {
            if (newEnterTarget == null || currentPointerData.pointerEnter == null)
            {
                foreach (var hovered in currentPointerData.hovered.ToArray())
                {
                    ExecuteEvents.Execute(hovered, currentPointerData, ExecuteEvents.pointerExitHandler);
                }
                currentPointerData.hovered.Clear();
                if (newEnterTarget == null)
                {
                    currentPointerData.pointerEnter = null;
                    return;
                }
            }
            if (currentPointerData.pointerEnter == newEnterTarget && newEnterTarget) return;

            var commonRoot = FindCommonRoot(currentPointerData.pointerEnter, newEnterTarget);
            if (currentPointerData.pointerEnter != null)
            {
                for (var t = currentPointerData.pointerEnter.transform; t != null; t = t.parent)
                {
                    if (commonRoot != null && commonRoot.transform == t) break;
                    ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerExitHandler);
                    currentPointerData.hovered.Remove(t.gameObject);
                }
            }
            currentPointerData.pointerEnter = newEnterTarget;
            for (var t = newEnterTarget.transform; t != null && t.gameObject != commonRoot; t = t.parent)
            {
                ExecuteEvents.Execute(t.gameObject, currentPointerData, ExecuteEvents.pointerEnterHandler);
                currentPointerData.hovered.Add(t.gameObject);
            }
        }

        protected static GameObject FindCommonRoot(GameObject g1, GameObject g2)
        {
            if (g1 == null || g2 == null) return null;
            for (var t1 = g1.transform; t1 != null; t1 = t1.parent)
            {
                for (var t2 = g2.transform; t2 != null; t2 = t2.parent)
                {
                    if (t1 == t2) return t1.gameObject;
                }
            }
            return null;
        }

        public virtual bool IsPointerOverGameObject(int pointerId) => false;

        public virtual bool ShouldActivateModule() => enabled && gameObject.activeInHierarchy;

        public virtual void DeactivateModule() { }

        public virtual void ActivateModule() { }

        public virtual void UpdateModule() { }

        public virtual bool IsModuleSupported() => true;
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        public const int kMouseLeftId = -1;
        public const int kMouseRightId = -2;
        public const int kMouseMiddleId = -3;

        protected Dictionary<int, PointerEventData> m_PointerData = new Dictionary<int, PointerEventData>();

        protected bool GetPointerData(int id, out PointerEventData data, bool create)
        {
            if (m_PointerData.TryGetValue(id, out data) || !create) return false;
            data = new PointerEventData(eventSystem) { pointerId = id };
            m_PointerData.Add(id, data);
            return true;
        }

        protected void RemovePointerData(PointerEventData data) => m_PointerData.Remove(data.pointerId);

        protected PointerEventData GetLastPointerEventData(int id)
        {
            GetPointerData(id, out var data, false);
            return data;
        }

        public override bool IsPointerOverGameObject(int pointerId)
        {
            var last = GetLastPointerEventData(pointerId);
            return last != null && last.pointerEnter != null;
        }

        /// <summary>
        /// The cursor lock state is ignored here. Unity's PointerInputModule passes null as the
        /// enter target while Cursor.lockState is Locked, so a locked cursor exits everything it
        /// hovered; this stub keeps entering whatever the raycast hits.
        /// </summary>
        protected virtual void ProcessMove(PointerEventData pointerEvent)
        {
            HandlePointerExitAndEnter(pointerEvent, pointerEvent.pointerCurrentRaycast.gameObject);
        }

        private static bool ShouldStartDrag(Vector2 pressPos, Vector2 currentPos, float threshold, bool useDragThreshold)
        {
            return !useDragThreshold || (pressPos - currentPos).sqrMagnitude >= threshold * threshold;
        }

        /// <summary>Starts a drag once the pointer moved past the threshold, then sends drag events.</summary>
        protected virtual void ProcessDrag(PointerEventData pointerEvent)
        {
            // Unity also returns here while Cursor.lockState is Locked. This stub starts and
            // continues drags with a locked cursor.
            if (!pointerEvent.IsPointerMoving() || pointerEvent.pointerDrag == null) return;
            if (!pointerEvent.dragging && ShouldStartDrag(pointerEvent.pressPosition, pointerEvent.position,
                    eventSystem.pixelDragThreshold, pointerEvent.useDragThreshold))
            {
                ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.beginDragHandler);
                pointerEvent.dragging = true;
            }
            if (!pointerEvent.dragging) return;
            if (pointerEvent.pointerPress != pointerEvent.pointerDrag)
            {
                ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
                pointerEvent.eligibleForClick = false;
                pointerEvent.pointerPress = null;
                pointerEvent.rawPointerPress = null;
            }
            ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.dragHandler);
        }

        protected void DeselectIfSelectionChanged(GameObject currentOverGo, BaseEventData pointerEvent)
        {
            var selectHandlerGo = ExecuteEvents.GetEventHandler<ISelectHandler>(currentOverGo);
            if (selectHandlerGo != eventSystem.currentSelectedGameObject) eventSystem.SetSelectedGameObject(null, pointerEvent);
        }

        protected void ClearSelection()
        {
            var baseEventData = GetBaseEventData();
            foreach (var pointer in m_PointerData.Values) HandlePointerExitAndEnter(pointer, null);
            m_PointerData.Clear();
            eventSystem.SetSelectedGameObject(null, baseEventData);
        }

        /// <summary>Sends down (and a potential drag) on a press, and up, click, drop and end drag on a release.</summary>
        protected void ProcessPointerPress(PointerEventData pointerEvent, bool pressed, bool released)
        {
            var currentOverGo = pointerEvent.pointerCurrentRaycast.gameObject;
            if (pressed)
            {
                pointerEvent.eligibleForClick = true;
                pointerEvent.delta = Vector2.zero;
                pointerEvent.dragging = false;
                pointerEvent.useDragThreshold = true;
                pointerEvent.pressPosition = pointerEvent.position;
                pointerEvent.pointerPressRaycast = pointerEvent.pointerCurrentRaycast;
                DeselectIfSelectionChanged(currentOverGo, pointerEvent);

                var newPressed = ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.pointerDownHandler);
                var newClick = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
                if (newPressed == null) newPressed = newClick;

                var time = Time.unscaledTime;
                if (newPressed == pointerEvent.lastPress && time - pointerEvent.clickTime < 0.3f) ++pointerEvent.clickCount;
                else pointerEvent.clickCount = 1;
                pointerEvent.clickTime = time;

                pointerEvent.pointerPress = newPressed;
                pointerEvent.rawPointerPress = currentOverGo;
                pointerEvent.pointerClick = newClick;
                pointerEvent.pointerDrag = ExecuteEvents.GetEventHandler<IDragHandler>(currentOverGo);
                if (pointerEvent.pointerDrag != null)
                    ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.initializePotentialDrag);
            }

            if (released)
            {
                ExecuteEvents.Execute(pointerEvent.pointerPress, pointerEvent, ExecuteEvents.pointerUpHandler);
                var clickHandler = ExecuteEvents.GetEventHandler<IPointerClickHandler>(currentOverGo);
                if (pointerEvent.pointerClick == clickHandler && pointerEvent.eligibleForClick)
                    ExecuteEvents.Execute(pointerEvent.pointerClick, pointerEvent, ExecuteEvents.pointerClickHandler);
                if (pointerEvent.pointerDrag != null && pointerEvent.dragging)
                    ExecuteEvents.ExecuteHierarchy(currentOverGo, pointerEvent, ExecuteEvents.dropHandler);

                pointerEvent.eligibleForClick = false;
                pointerEvent.pointerPress = null;
                pointerEvent.rawPointerPress = null;
                pointerEvent.pointerClick = null;

                if (pointerEvent.pointerDrag != null && pointerEvent.dragging)
                    ExecuteEvents.Execute(pointerEvent.pointerDrag, pointerEvent, ExecuteEvents.endDragHandler);
                pointerEvent.dragging = false;
                pointerEvent.pointerDrag = null;

                if (currentOverGo != pointerEvent.pointerEnter)
                {
                    HandlePointerExitAndEnter(pointerEvent, null);
                    HandlePointerExitAndEnter(pointerEvent, currentOverGo);
                }
            }
        }
    }

    /// <summary>
    /// Unlike Unity's StandaloneInputModule, this stub handles only the mouse: no touches, no
    /// scroll wheel, no move, submit or cancel navigation, and no skipping while the application
    /// lacks focus. It also keeps the base ShouldActivateModule, so it counts as active whenever it
    /// is enabled on an active object. Unity's version additionally requires forceModuleActive or
    /// fresh input such as a mouse move, button press or touch.
    /// </summary>
    public class StandaloneInputModule : PointerInputModule
    {
        private static readonly (int id, PointerEventData.InputButton button)[] _buttons =
        {
            (kMouseLeftId, PointerEventData.InputButton.Left),
            (kMouseRightId, PointerEventData.InputButton.Right),
            (kMouseMiddleId, PointerEventData.InputButton.Middle)
        };

        public override void Process()
        {
            if (eventSystem.currentSelectedGameObject != null)
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, GetBaseEventData(), ExecuteEvents.updateSelectedHandler);
            ProcessMouseEvent();
        }

        public override void DeactivateModule()
        {
            base.DeactivateModule();
            ClearSelection();
        }

        /// <summary>Reads the mouse from Input, raycasts once and sends the pointer events of the three buttons.</summary>
        protected void ProcessMouseEvent()
        {
            // The mouse position is read straight from Input and used even with a locked cursor.
            // Unity reads it through its overridable BaseInput and, while the cursor is locked,
            // sets position to (-1, -1) and delta to zero. Unity also fills scrollDelta, which
            // this stub never sets.
            Vector2 position = Input.mousePosition;
            var created = GetPointerData(kMouseLeftId, out var leftData, true);
            leftData.Reset();
            leftData.delta = created ? Vector2.zero : position - leftData.position;
            leftData.position = position;
            leftData.button = PointerEventData.InputButton.Left;
            eventSystem.RaycastAll(leftData, m_RaycastResultCache);
            leftData.pointerCurrentRaycast = FindFirstRaycast(m_RaycastResultCache);
            m_RaycastResultCache.Clear();

            foreach (var (id, button) in _buttons)
            {
                GetPointerData(id, out var data, true);
                if (data != leftData)
                {
                    data.Reset();
                    data.delta = leftData.delta;
                    data.position = leftData.position;
                    data.pointerCurrentRaycast = leftData.pointerCurrentRaycast;
                    data.button = button;
                }
                ProcessPointerPress(data, Input.GetMouseButtonDown((int)button), Input.GetMouseButtonUp((int)button));
                if (id == kMouseLeftId) ProcessMove(data);
                if (Input.GetMouseButton((int)button) || data.dragging) ProcessDrag(data);
            }
        }
    }
}
