// Stand-in for Unity's UnityEngine.Canvas and CanvasGroup: sorting and group settings kept as state,
// read by the UI raycaster and by Selectable.
namespace UnityEngine
{
    public sealed class Canvas : Behaviour
    {
        public bool overrideSorting { get; set; }

        public int sortingOrder { get; set; }

        /// <summary>True when no Canvas sits above this one.</summary>
        public bool isRootCanvas => transform.parent == null || transform.parent.GetComponentInParent<Canvas>() == null;

        public Canvas rootCanvas
        {
            get
            {
                var root = this;
                for (var t = transform.parent; t != null; t = t.parent)
                {
                    var canvas = t.GetComponent<Canvas>();
                    if (canvas != null) root = canvas;
                }
                return root;
            }
        }

        /// <summary>The order this canvas sorts in: its own when it overrides sorting or is a root, else its root's.</summary>
        public int renderOrder => overrideSorting || isRootCanvas ? sortingOrder : rootCanvas.sortingOrder;
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField]
        private float m_Alpha = 1f;

        public float alpha
        {
            get => m_Alpha;
            set => m_Alpha = Mathf.Clamp01(value);
        }

        public bool interactable { get; set; } = true;

        public bool blocksRaycasts { get; set; } = true;

        public bool ignoreParentGroups { get; set; }

        /// <summary>False when an enabled group at or above t (up to one ignoring its parents) has the flag off.</summary>
        internal static bool Allows(Transform t, System.Func<CanvasGroup, bool> flag)
        {
            for (; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled) continue;
                if (!flag(group)) return false;
                if (group.ignoreParentGroups) break;
            }
            return true;
        }
    }
}
