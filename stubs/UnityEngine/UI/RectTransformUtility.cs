// Stand-in for Unity's UnityEngine.RectTransformUtility: maps screen points onto a RectTransform's plane. With no
// camera (a screen-space overlay canvas) the screen point is taken as a world point, as on such a canvas.
namespace UnityEngine
{
    public static class RectTransformUtility
    {
        /// <summary>Where the pointer's ray meets the rectangle's plane; false when it runs parallel to it.</summary>
        public static bool ScreenPointToWorldPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector3 worldPoint)
        {
            worldPoint = Vector3.zero;
            var ray = cam != null
                ? cam.ScreenPointToRay(screenPoint)
                : new Ray(new Vector3(screenPoint.x, screenPoint.y, rect.position.z - 1000f), Vector3.forward);
            var plane = new Plane(rect.rotation * Vector3.back, rect.position);
            if (!plane.Raycast(ray, out var distance)) return false;
            worldPoint = ray.GetPoint(distance);
            return true;
        }

        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (!ScreenPointToWorldPointInRectangle(rect, screenPoint, cam, out var worldPoint)) return false;
            localPoint = rect.InverseTransformPoint(worldPoint);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint) => RectangleContainsScreenPoint(rect, screenPoint, null);

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            return ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out var localPoint) && rect.rect.Contains(localPoint);
        }
    }
}
