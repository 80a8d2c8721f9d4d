// Stand-in for Unity's UnityEngine.UI layout: LayoutGroup, GridLayoutGroup and LayoutRebuilder. The settings are
// kept; nothing is drawn, so rebuilding the layout does nothing.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract class LayoutGroup : UIBehaviour
    {
        public TextAnchor childAlignment { get; set; } = TextAnchor.UpperLeft;

        protected RectTransform rectTransform => transform as RectTransform;
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner
        {
            UpperLeft,
            UpperRight,
            LowerLeft,
            LowerRight
        }

        public enum Axis
        {
            Horizontal,
            Vertical
        }

        public enum Constraint
        {
            Flexible,
            FixedColumnCount,
            FixedRowCount
        }

        [SerializeField]
        protected Vector2 m_CellSize = new Vector2(100f, 100f);

        [SerializeField]
        protected Vector2 m_Spacing = Vector2.zero;

        public Vector2 cellSize
        {
            get => m_CellSize;
            set => m_CellSize = value;
        }

        public Vector2 spacing
        {
            get => m_Spacing;
            set => m_Spacing = value;
        }

        public Corner startCorner { get; set; } = Corner.UpperLeft;

        public Axis startAxis { get; set; } = Axis.Horizontal;

        public Constraint constraint { get; set; } = Constraint.Flexible;

        public int constraintCount { get; set; } = 2;
    }

    public static class LayoutRebuilder
    {
        public static void ForceRebuildLayoutImmediate(RectTransform layoutRoot) { }

        public static void MarkLayoutForRebuild(RectTransform rect) { }
    }
}
