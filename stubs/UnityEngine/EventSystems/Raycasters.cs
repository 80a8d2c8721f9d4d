// Stand-in for Unity's UnityEngine.EventSystems raycasters: BaseRaycaster (registered with the event systems while
// enabled) and PhysicsRaycaster (the event camera and mask; the project's own subclass casts the ray).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public abstract class BaseRaycaster : UIBehaviour
    {
        internal static readonly List<BaseRaycaster> All = new List<BaseRaycaster>();

        public abstract void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList);

        public abstract Camera eventCamera { get; }

        public virtual int sortOrderPriority => int.MinValue;

        public virtual int renderOrderPriority => int.MinValue;

        /// <summary>The outermost raycaster above this one in the hierarchy, or this one.</summary>
        public BaseRaycaster rootRaycaster
        {
            get
            {
                BaseRaycaster root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var raycaster = t.GetComponent<BaseRaycaster>();
                    if (raycaster != null) root = raycaster;
                }
                return root;
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (!All.Contains(this)) All.Add(this);
        }

        protected override void OnDisable()
        {
            All.Remove(this);
            base.OnDisable();
        }
    }

    [RequireComponent(typeof(Camera))]
    public abstract class PhysicsRaycaster : BaseRaycaster
    {
        protected const int kNoEventMaskSet = -1;

        [SerializeField]
        protected int m_EventMask = kNoEventMaskSet;

        protected Camera m_EventCamera;

        public override Camera eventCamera
        {
            get
            {
                if (m_EventCamera == null) m_EventCamera = GetComponent<Camera>();
                return m_EventCamera != null ? m_EventCamera : Camera.main;
            }
        }

        public int finalEventMask => m_EventMask;
    }
}
