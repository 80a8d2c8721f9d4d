// Stand-in for Unity's UnityEngine.EventSystems.EventSystem: keeps the selected object, asks the raycasters what
// is under the pointer and lets its input module process input every frame.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> _systems = new List<EventSystem>();

        private readonly List<BaseInputModule> _modules = new List<BaseInputModule>();
        private BaseInputModule _currentInputModule;
        private GameObject _currentSelected;
        private bool _selecting;

        [SerializeField]
        private int m_DragThreshold = 10;

        /// <summary>The first enabled event system; setting one puts it first.</summary>
        public static EventSystem current
        {
            get => _systems.Count > 0 ? _systems[0] : null;
            set
            {
                if (value == null || !_systems.Remove(value)) return;
                _systems.Insert(0, value);
            }
        }

        public int pixelDragThreshold
        {
            get => m_DragThreshold;
            set => m_DragThreshold = value;
        }

        public BaseInputModule currentInputModule => _currentInputModule;

        public GameObject currentSelectedGameObject => _currentSelected;

        public bool alreadySelecting => _selecting;

        /// <summary>
        /// Always true here, whereas Unity's value follows whether the application has focus.
        /// </summary>
        public bool isFocused => true;

        public void UpdateModules()
        {
            _modules.Clear();
            foreach (var module in GetComponents<BaseInputModule>())
            {
                if (module.IsActive()) _modules.Add(module);
            }
        }

        /// <summary>Deselects the old object and selects the new one, sending them the events.</summary>
        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            // A call made while a selection is in progress is dropped silently here, where Unity
            // logs an error before returning.
            if (_selecting || selected == _currentSelected) return;
            _selecting = true;
            ExecuteEvents.Execute(_currentSelected, pointer, ExecuteEvents.deselectHandler);
            _currentSelected = selected;
            ExecuteEvents.Execute(_currentSelected, pointer, ExecuteEvents.selectHandler);
            _selecting = false;
        }

        public void SetSelectedGameObject(GameObject selected) => SetSelectedGameObject(selected, new BaseEventData(this));

        /// <summary>Asks every active raycaster and sorts the hits, the frontmost first.</summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            foreach (var raycaster in BaseRaycaster.All.ToArray())
            {
                if (raycaster != null && raycaster.IsActive()) raycaster.Raycast(eventData, raycastResults);
            }
            raycastResults.Sort(CompareResults);
        }

        private static int CompareResults(RaycastResult a, RaycastResult b)
        {
            if (a.module != b.module)
            {
                if (a.module.sortOrderPriority != b.module.sortOrderPriority) return b.module.sortOrderPriority.CompareTo(a.module.sortOrderPriority);
                if (a.module.renderOrderPriority != b.module.renderOrderPriority) return b.module.renderOrderPriority.CompareTo(a.module.renderOrderPriority);
            }
            if (a.sortingLayer != b.sortingLayer) return b.sortingLayer.CompareTo(a.sortingLayer);
            if (a.sortingOrder != b.sortingOrder) return b.sortingOrder.CompareTo(a.sortingOrder);
            if (a.depth != b.depth && a.module != null && a.module.rootRaycaster == (b.module != null ? b.module.rootRaycaster : null))
                return b.depth.CompareTo(a.depth);
            if (a.distance != b.distance) return a.distance.CompareTo(b.distance);
            return a.index.CompareTo(b.index);
        }

        public bool IsPointerOverGameObject() => IsPointerOverGameObject(PointerInputModule.kMouseLeftId);

        public bool IsPointerOverGameObject(int pointerId) => _currentInputModule != null && _currentInputModule.IsPointerOverGameObject(pointerId);

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!_systems.Contains(this)) _systems.Add(this);
        }

        protected override void OnDisable()
        {
            if (_currentInputModule != null)
            {
                _currentInputModule.DeactivateModule();
                _currentInputModule = null;
            }
            _systems.Remove(this);
            base.OnDisable();
        }

        /// <summary>Activates the first module that wants to run, then lets it process this frame's input.</summary>
        protected virtual void Update()
        {
            if (current != this) return;
            UpdateModules();
            foreach (var module in _modules) module.UpdateModule();
            BaseInputModule next = null;
            foreach (var module in _modules)
            {
                if (module.IsModuleSupported() && module.ShouldActivateModule())
                {
                    next = module;
                    break;
                }
            }
            // When no module wants to run, the current one is deactivated and cleared, whereas
            // Unity keeps it or falls back to the first supported module. Process also runs on the
            // frame the module changes, a frame on which Unity skips it.
            if (next != _currentInputModule)
            {
                _currentInputModule?.DeactivateModule();
                _currentInputModule = next;
                _currentInputModule?.ActivateModule();
            }
            _currentInputModule?.Process();
        }
    }
}
