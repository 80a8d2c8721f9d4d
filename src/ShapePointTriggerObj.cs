/*
 * Shows a trigger volume that turns half-visible while it overlaps another
 * ShapePointTrigger-tagged object with the same OwnerShapeID, and turns invisible again when they
 * part. Awake sizes the volume and leaves it inactive. Callers then set the owner ID, range and
 * visibility, and call OnUnspawn to clear the highlight before reuse.
 */
using UnityEngine;
using UnityEngine.Rendering;

namespace SolraDor
{
    public class ShapePointTriggerObj : MonoBehaviour
    {
        private Transform _parent;
        private Transform _triggerTrans;
        private MeshRenderer _meshRenderer;
        private Material _material;

        private bool _isTrigger;

        /// <summary>
        /// Only triggers with equal IDs highlight each other; contacts from other shapes are
        /// ignored.
        /// </summary>
        public int OwnerShapeID { get; set; }

        private void Awake()
        {
            _triggerTrans = transform;
            _parent = _triggerTrans.parent;

            // Sets a default of 0.4 world units per axis. _parent must already be set, because
            // SetRange divides by its scale.
            SetRange(0.4f);

            _meshRenderer = _triggerTrans.GetComponent<MeshRenderer>();
            // Reading .material gives this renderer its own material instance, so alpha changes
            // here leave other triggers untouched.
            _material = _meshRenderer.material;

            SetEnable(false);
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!enabled)
                return;
            if (!other.CompareTag("ShapePointTrigger"))
                return;
            if (other.TryGetComponent<ShapePointTriggerObj>(out var component))
            {
                if (component.OwnerShapeID != OwnerShapeID)
                    return;

                var color = _material.color;
                color.a = 0.5f;
                _material.color = color;

                _material.renderQueue = (int)RenderQueue.Transparent - 100;
                _isTrigger = true;
            }
        }

        private void OnTriggerStay(Collider other)
        {
            if (!enabled)
                return;
            // Repeats the enter check on every physics step until a highlight is set, so an
            // overlap already in progress can still light up after _isTrigger was cleared.
            if (other.CompareTag("ShapePointTrigger") && !_isTrigger)
            {
                OnTriggerEnter(other);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (!enabled)
                return;
            if (!other.CompareTag("ShapePointTrigger"))
                return;
            if (other.TryGetComponent<ShapePointTriggerObj>(out var component))
            {
                if (component.OwnerShapeID != OwnerShapeID)
                    return;

                var color = _material.color;
                color.a = 0f;
                _material.color = color;

                _material.renderQueue = (int)RenderQueue.Transparent;
                _isTrigger = false;
            }
        }

        public void SetRange(float value)
        {
            var parentScale = _parent.lossyScale;
            // Divides by the parent's world scale so the volume ends up value units wide in world
            // space, e.g. 0.4 under a parent scaled 2 gives a local scale of 0.2.
            _triggerTrans.localScale = new Vector3(value / parentScale.x, value / parentScale.y, value / parentScale.z);
        }

        public void SetEnable(bool enable)
        {
            // Switching the whole GameObject off also stops its trigger callbacks.
            gameObject.SetActive(enable);
        }

        public void SetShowMeshRender(bool enable)
        {
            _meshRenderer.enabled = enable;
        }

        /// <summary>
        /// Resets alpha, render queue and flag without needing an exit event.
        /// </summary>
        public void OnUnspawn()
        {
            var color = _material.color;
            color.a = 0f;
            _material.color = color;

            _material.renderQueue = (int)RenderQueue.Transparent;

            _isTrigger = false;
        }
    }
}
