// Stand-in for Unity's UnityEngine.EventSystems raycasters: BaseRaycaster (registered with the event systems while
// enabled) and PhysicsRaycaster (a ray from the event camera through the pointer against the colliders).
using System;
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
    public class PhysicsRaycaster : BaseRaycaster
    {
        protected const int kNoEventMaskSet = -1;

        [SerializeField]
        protected int m_EventMask = kNoEventMaskSet;

        [SerializeField]
        protected int m_MaxRayIntersections;

        protected Camera m_EventCamera;

        public override Camera eventCamera
        {
            get
            {
                if (m_EventCamera == null) m_EventCamera = GetComponent<Camera>();
                return m_EventCamera != null ? m_EventCamera : Camera.main;
            }
        }

        public virtual int depth => 0;

        public int finalEventMask => m_EventMask;

        public int maxRayIntersections
        {
            get => m_MaxRayIntersections;
            set => m_MaxRayIntersections = value;
        }

        /// <summary>Appends the colliders under the pointer, nearest first.</summary>
        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            if (eventCamera == null) return;
            var ray = eventCamera.ScreenPointToRay(eventData.position);
            var hits = Physics.RaycastAll(ray, eventCamera.farClipPlane - eventCamera.nearClipPlane, finalEventMask);
            Array.Sort(hits, (r1, r2) => r1.distance.CompareTo(r2.distance));
            foreach (var hit in hits)
            {
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = hit.collider.gameObject,
                    module = this,
                    distance = hit.distance,
                    worldPosition = hit.point,
                    worldNormal = hit.normal,
                    screenPosition = eventData.position,
                    index = resultAppendList.Count
                });
            }
        }
    }
}
