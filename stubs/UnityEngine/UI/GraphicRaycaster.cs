// Stand-in for Unity's UnityEngine.UI.GraphicRaycaster: finds the raycast-target graphics of its canvas whose
// rectangle holds the pointer, topmost (last drawn) first. CanvasGroups with blocksRaycasts off hide their graphics.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : BaseRaycaster
    {
        public enum BlockingObjects
        {
            None = 0,
            TwoD = 1,
            ThreeD = 2,
            All = 3
        }

        public bool ignoreReversedGraphics { get; set; } = true;

        public BlockingObjects blockingObjects { get; set; } = BlockingObjects.None;

        private Canvas canvas => GetComponent<Canvas>();

        public override int sortOrderPriority => canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.sortingOrder : base.sortOrderPriority;

        public override int renderOrderPriority => canvas != null && canvas.renderMode == RenderMode.ScreenSpaceOverlay ? canvas.rootCanvas.renderOrder : base.renderOrderPriority;

        public override Camera eventCamera
        {
            get
            {
                var c = canvas;
                if (c == null || c.renderMode == RenderMode.ScreenSpaceOverlay || (c.renderMode == RenderMode.ScreenSpaceCamera && c.worldCamera == null)) return null;
                return c.worldCamera != null ? c.worldCamera : Camera.main;
            }
        }

        public override void Raycast(PointerEventData eventData, List<RaycastResult> resultAppendList)
        {
            var c = canvas;
            if (c == null) return;
            var cam = eventCamera;
            var graphics = c.GetComponentsInChildren<Graphic>();
            var hits = new List<(Graphic graphic, int depth)>();
            for (var i = 0; i < graphics.Length; i++)
            {
                var graphic = graphics[i];
                if (!graphic.raycastTarget || !graphic.IsActive() || graphic.canvas != c) continue;
                var rt = graphic.rectTransform;
                if (rt == null || rt.rect.width <= 0f || rt.rect.height <= 0f) continue;
                if (!BlocksRaycasts(graphic.transform)) continue;
                if (!RectTransformUtility.RectangleContainsScreenPoint(rt, eventData.position, cam)) continue;
                hits.Add((graphic, i));
            }
            hits.Sort((a, b) => b.depth.CompareTo(a.depth));
            foreach (var (graphic, depth) in hits)
            {
                RectTransformUtility.ScreenPointToWorldPointInRectangle(graphic.rectTransform, eventData.position, cam, out var worldPoint);
                resultAppendList.Add(new RaycastResult
                {
                    gameObject = graphic.gameObject,
                    module = this,
                    distance = cam != null ? Vector3.Distance(cam.transform.position, worldPoint) : 0f,
                    index = resultAppendList.Count,
                    depth = depth,
                    sortingLayer = c.sortingLayerID,
                    sortingOrder = c.sortingOrder,
                    worldPosition = worldPoint,
                    worldNormal = -graphic.transform.forward,
                    screenPosition = eventData.position
                });
            }
        }

        /// <summary>False when a CanvasGroup above (up to one ignoring its parents) lets raycasts through.</summary>
        private static bool BlocksRaycasts(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                var group = t.GetComponent<CanvasGroup>();
                if (group == null || !group.enabled) continue;
                if (!group.blocksRaycasts) return false;
                if (group.ignoreParentGroups) break;
            }
            return true;
        }
    }
}
