// Stand-in for UnityEngine.Camera: projection state and Unity's perspective/orthographic mapping
// between world, viewport and screen points (the screen is Screen.width x Screen.height pixels,
// the camera looks along its transform's forward axis, scale ignored). Nothing is rendered.
using System;

namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public sealed class Camera : Behaviour
    {
        private float? _aspect;

        public float fieldOfView { get; set; } = 60f;

        public bool orthographic { get; set; }

        public float orthographicSize { get; set; } = 5f;

        public float nearClipPlane { get; set; } = 0.3f;

        public float farClipPlane { get; set; } = 1000f;

        public float depth { get; set; }

        public int cullingMask { get; set; } = -1;

        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;

        public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);

        public RenderTexture targetTexture { get; set; }

        /// <summary>Normalized viewport rectangle on the screen.</summary>
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);

        public Rect pixelRect => new Rect(rect.x * Screen.width, rect.y * Screen.height, pixelWidth, pixelHeight);

        public int pixelWidth => Math.Max(1, (int)(rect.width * Screen.width));

        public int pixelHeight => Math.Max(1, (int)(rect.height * Screen.height));

        public float aspect
        {
            get => _aspect ?? (float)pixelWidth / pixelHeight;
            set => _aspect = value;
        }

        public void ResetAspect() => _aspect = null;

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

        public static Camera current => main;

        public static Camera[] allCameras =>
            Array.FindAll(FindObjectsByType<Camera>(FindObjectsSortMode.None), c => c.isActiveAndEnabled);

        public static int allCamerasCount => allCameras.Length;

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

        public Vector3 ScreenToWorldPoint(Vector3 position) => ViewportToWorldPoint(ScreenToViewportPoint(position));

        public Vector3 ScreenToViewportPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
        }

        public Vector3 ViewportToScreenPoint(Vector3 position)
        {
            var r = pixelRect;
            return new Vector3(r.x + position.x * r.width, r.y + position.y * r.height, position.z);
        }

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
