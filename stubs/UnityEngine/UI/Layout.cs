// Stand-in for Unity's UnityEngine.UI layout: LayoutGroup, GridLayoutGroup and LayoutRebuilder. The settings are
// kept; nothing is drawn, so rebuilding the layout does nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
    }

    public class GridLayoutGroup : LayoutGroup
    {
        [SerializeField]
        protected Vector2 m_CellSize = new Vector2(100f, 100f);

        public Vector2 cellSize
        {
            get => m_CellSize;
            set => m_CellSize = value;
        }
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }
    }
}
