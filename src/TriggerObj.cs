/*
 * Shows a flat trigger under its parent that turns half-visible and shows a number while it
 * overlaps any collider tagged Trigger, and hides again on exit. Awake sizes it, and Update resets
 * its height whenever the parent moves. SetEnable and SetShowMeshRender switch the effect off or
 * hide the mesh while keeping the number label in line with the highlight state.
 */
using SyriLia.Common;
using UnityEngine;
using UnityEngine.Rendering;

namespace SolraDor
{
    public class TriggerObj : MonoBehaviour
    {
        private Transform _parent;
        private Transform _triggerTrans;
        private MeshRenderer _meshRenderer;
        private Material _material;
        private TextMesh _triggerNum;

        private bool _isTrigger;
        
        private void Awake()
        {
            _triggerTrans = transform;
            _parent = _triggerTrans.parent;
            // SetRange overwrites this scale straight away with its own height.
            _triggerTrans.localScale = new Vector3(1, 0.02f / _parent.lossyScale.y, 1);

            SetRange(0.4f);

            _meshRenderer = _triggerTrans.GetComponent<MeshRenderer>();
            _material = _meshRenderer.material;

            // Passing true also finds the label while it is inactive.
            _triggerNum = _triggerTrans.GetComponentInChildren<TextMesh>(true);
        }

        private void Update()
        {
            if (_parent.hasChanged)
            {
                // Clearing hasChanged means the position is reset once per parent move, not on
                // every frame.
                _parent.hasChanged = false;
                _triggerTrans.SetPositionY(-0.1f);
            }
        }

        private void OnTriggerEnter(Collider other)
        {
            if (!enabled)
                return;
            if (other.CompareTag("Trigger"))
            {
                var color = _material.color;
                color.a = 0.5f;
                _material.color = color;

                _material.renderQueue = (int)RenderQueue.Transparent - 100;
                // The number appears only while the mesh is visible; SetShowMeshRender applies the
                // same rule later.
                if (_meshRenderer.enabled)
                {
                    _triggerNum.SetActive(true);
                }
                _isTrigger = true;
            }
        }

        private void OnTriggerStay(Collider other)
        {
            if (!enabled)
                return;
            if (other.CompareTag("Trigger") && !_isTrigger)
            {
                OnTriggerEnter(other);
            }
        }

        private void OnTriggerExit(Collider other)
        {
            if (!enabled)
                return;
            if (other.CompareTag("Trigger"))
            {
                var color = _material.color;
                color.a = 0f;
                _material.color = color;

                _material.renderQueue = (int)RenderQueue.Transparent;
                _triggerNum.SetActive(false);
                _isTrigger = false;
            }
        }

        public void SetRange(float value)
        {
            var parentScale = _parent.lossyScale;
            // Width and depth follow value in world units while height stays 0.05, each divided by
            // the parent's world scale, e.g. 0.4 under parent scale (2,1,2) gives (0.2, 0.05,
            // 0.2).
            _triggerTrans.localScale = new Vector3(value / parentScale.x, 0.05f / parentScale.y, value / parentScale.z);
        }

        public void SetNumber(int number)
        {
            _triggerNum.text = number.ToString();
        }

        public void SetEnable(bool enable)
        {
            // Trigger callbacks still arrive on a disabled component, which is why each one checks
            // enabled. A highlight that is still on is cleared here, because no exit will be
            // handled once disabled.
            this.enabled = enable;
            if (!enable && _isTrigger)
            {
                var color = _material.color;
                color.a = 0f;
                _material.color = color;

                _material.renderQueue = (int)RenderQueue.Transparent;
                _triggerNum.SetActive(false);
                _isTrigger = false;
            }
        }

        public void SetShowMeshRender(bool enable)
        {
            _meshRenderer.enabled = enable;
            // The label shows only when the mesh is visible and a highlight is active.
            _triggerNum.SetActive(enable && _isTrigger);
        }
    }
}
