/*
 * Billboard for world-space labels such as TextMesh: after the camera has moved each frame, it
 * turns its object to the main camera's rotation, so the text faces the viewer from any angle.
 */
using UnityEngine;

namespace SyriLia.Common
{
    /// <summary>
    /// 始终朝向主相机
    /// </summary>
    public sealed class LookAtCameraComponent : MonoBehaviour
    {
        private void LateUpdate()
        {
            var mainCamera = Camera.main;
            if (mainCamera == null) return;

            transform.rotation = mainCamera.transform.rotation;
        }
    }
}
