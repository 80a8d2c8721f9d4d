/*
 * Drives one drone's visuals from a PreviewDroneData. OnInit looks up the child objects named
 * Color, Range and Number once, and SetEntityData applies every data field to them. Each setter
 * then changes one visual and writes the same value back into the data, so the two stay in step.
 * SetEntityData must run before any setter, since the setters write into the stored data.
 */
using SyriLia.Common;
using UnityEngine;

namespace SolraDor
{
    public class PreviewDroneLogic : EntityLogic
    {
        private Material _colorMat;
        private Transform _range;
        private TextMesh _number;
        private PreviewDroneData _previewDroneData;

        public PreviewDroneData PreviewDroneData => _previewDroneData;

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);

            // Reading .material gives each drone its own colour instance, so changing one drone's
            // colour leaves the others unchanged.
            _colorMat = CachedTransform.Find("Color").GetComponent<MeshRenderer>().material;
            _range = CachedTransform.Find("Range");
            _number = CachedTransform.Find("Number").GetComponent<TextMesh>();
            _number.GetComponentSafely<LookAtCameraComponent>();
        }

        public void SetEntityData(PreviewDroneData entityData)
        {
            // Both fields hold the same object, so the base ID comes from the drone data.
            _entityData = entityData;
            _previewDroneData = entityData;

            _number.text = _previewDroneData.Identity.ToString();
            CachedTransform.position = _previewDroneData.Position;
            _colorMat.color = _previewDroneData.Color;
            // The range object's scale is ten times the collide range, e.g. 0.3 gives 3 on each
            // axis.
            _range.localScale = Vector3.one * (_previewDroneData.CollideRange * 10);

            _range.SetActive(_previewDroneData.ShowRange);
            _number.SetActive(_previewDroneData.ShowNum);
        }
        
        public void SetValue(Vector3 position)
        {
            CachedTransform.position = position;
            _previewDroneData.Position = position;
        }
        
        public void SetValue(Color32 color)
        {
            _colorMat.color = color;
            _previewDroneData.Color = color;
        }
        
        public void SetCollideRange(float collideRange)
        {
            _range.localScale = Vector3.one * (collideRange * 10);
            _previewDroneData.CollideRange = collideRange;
        }
        
        public void SetShowRange(bool showRange)
        {
            _range.SetActive(showRange);
            _previewDroneData.ShowRange = showRange;
        }
        
        public void SetShowNum(bool showNum)
        {
            _number.SetActive(showNum);
            _previewDroneData.ShowNum = showNum;
        }
    }
}
