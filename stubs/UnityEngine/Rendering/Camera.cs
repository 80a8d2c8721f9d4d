// Stand-in for UnityEngine.Camera: projection state and Unity's perspective/orthographic mapping
// between world, viewport and screen points (the screen is Screen.width x Screen.height pixels,
// the camera looks along its transform's forward axis, scale ignored). Nothing is rendered.
using System;

namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        private float? _aspect;

        public float fieldOfView { get; set; } = 60f;

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public int pixelWidth => Math.Max(1, Screen.width);

        public int pixelHeight => Math.Max(1, Screen.height);

        /// <summary>Width over height: the screen's unless set.</summary>
        public float aspect
        {
            get => _aspect ?? (float)pixelWidth / pixelHeight;
            set => _aspect = value;
        }

        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var camera in allCameras)
                {
                    if (camera.CompareTag("MainCamera"))
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        public static Camera[] allCameras =>
            Array.FindAll(FindObjectsByType<Camera>(FindObjectsSortMode.None), c => c.isActiveAndEnabled);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            var (halfWidth, halfHeight) = HalfExtents(local.z);
            return new Vector3(0.5f + 0.5f * local.x / halfWidth, 0.5f + 0.5f * local.y / halfHeight, local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var (halfWidth, halfHeight) = HalfExtents(position.z);
            var local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position) => ViewportToScreenPoint(WorldToViewportPoint(position));

        public Vector3 ScreenToViewportPoint(Vector3 position) =>
            new Vector3(position.x / pixelWidth, position.y / pixelHeight, position.z);

        public Vector3 ViewportToScreenPoint(Vector3 position) =>
            new Vector3(position.x * pixelWidth, position.y * pixelHeight, position.z);

        /// <summary>A ray from the near plane through the viewport point.</summary>
        public Ray ViewportPointToRay(Vector3 position)
        {
            var origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            var direction = orthographic ? transform.forward : (origin - transform.position).normalized;
            return new Ray(origin, direction);
        }

        public Ray ScreenPointToRay(Vector3 position) => ViewportPointToRay(ScreenToViewportPoint(position));

        /// <summary>Half the width and height of the view at the given distance in front of the camera.</summary>
        private (float, float) HalfExtents(float distance)
        {
            float halfHeight = orthographic
                ? orthographicSize
                : distance * Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            return (halfHeight * aspect, halfHeight);
        }
    }
}
