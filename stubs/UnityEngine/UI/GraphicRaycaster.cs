// Stand-in for Unity's UnityEngine.UI.GraphicRaycaster: finds the raycast-target graphics of its canvas whose
// rectangle holds the pointer, topmost (last drawn) first. CanvasGroups with blocksRaycasts off hide their graphics.
// Every canvas here is a screen-space overlay, so no camera takes part.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        private Canvas canvas => GetComponent<Canvas>();

        public override int sortOrderPriority => canvas != null ? canvas.sortingOrder : base.sortOrderPriority;

        public override int renderOrderPriority => canvas != null ? canvas.rootCanvas.renderOrder : base.renderOrderPriority;

        public override Camera eventCamera => null;

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var c = canvas;
            if (c == null) return;
            var graphics = c.GetComponentsInChildren<Graphic>();
            var hits = new List<(Graphic graphic, int depth)>();
            for (var i = 0; i < graphics.Length; i++)
            {
                var graphic = graphics[i];
                if (!graphic.raycastTarget || !graphic.IsActive() || graphic.canvas != c) continue;
                var rt = graphic.rectTransform;
                if (rt == null || rt.rect.width <= 0f || rt.rect.height <= 0f) continue;
                if (!CanvasGroup.Allows(graphic.transform, g => g.blocksRaycasts)) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(rt, eventData.position, null)) continue;
                // The depth is the graphic's place in GetComponentsInChildren order, where Unity
                // takes the canvas renderer's drawn depth, so here a later graphic in the
                // hierarchy counts as on top.
                hits.Add((graphic, i));
            }
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            foreach (var (graphic, depth) in hits)
            {
                RectTransformUtility.ScreenPointToWorldPointInRectangle(graphic.rectTransform, eventData.position, null, out var worldPoint);
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = graphic.gameObject,
                    module = this,
                    distance = 0f,
                    index = resultAppendList.Count,
                    depth = depth,
                    sortingOrder = c.sortingOrder,
                    worldPosition = worldPoint,
                    worldNormal = -graphic.transform.forward,
                    screenPosition = eventData.position
                });
            }
        }
    }
}
