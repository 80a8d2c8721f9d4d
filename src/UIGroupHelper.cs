/*
 * Keeps a UI group's Canvas sorted by group depth: sorting is overridden and the order is set to
 * depth × GROUP_DEPTH_FACTOR in Awake, in Start and on every SetDepth call. Example: depth 2 gives
 * sortingOrder 2000.
 */
using SyriLia.Common;
using UnityEngine;
using UnityEngine.UI;

namespace SolraDor
{
    public class UIGroupHelper : UnityGameFramework.Runtime.UIGroupHelperBase
    {
        public const int GROUP_DEPTH_FACTOR = 1000;
        public const int FORM_DEPTH_FACTOR = 100;

        private int _depth;
        private Canvas _canvas;
        private void Awake()
        {
            _canvas = gameObject.GetComponentSafely<Canvas>();
            _canvas.overrideSorting = true;
            _canvas.sortingOrder = GROUP_DEPTH_FACTOR * _depth;
            gameObject.GetComponentSafely<GraphicRaycaster>();
        }

        private void Start()
        {
            _canvas.overrideSorting = true;
            _canvas.sortingOrder = GROUP_DEPTH_FACTOR * _depth;

            GetComponent<RectTransform>().Identity();
        }

        public override void SetDepth(int depth)
        {
            _depth = depth;
            _canvas.overrideSorting = true;
            _canvas.sortingOrder = GROUP_DEPTH_FACTOR * depth;
        }
    }
}
