/*
 * Serves as the base for the game's UI forms and hooks into the framework's form lifecycle. OnInit
 * resets the root RectTransform and runs InitComponents. It then records the authored text of
 * every non-blank Text as its localization key, replaces the labels found in the localization
 * table, and calls AddListeners last. Opening fades the form in, derived forms fade out through
 * DoHideFade, and depth changes recompute the canvas sorting order; OnDestroy drops the key table
 * and calls RemoveListeners.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.UI;
using UnityGameFramework.Runtime;
using Extension = SyriLia.Common.Extension;

namespace SolraDor
{
    public abstract class FormBase : UIFormLogic
    {
        protected Canvas _canvas;
        protected CanvasGroup _canvasGroup;
        
        /// <summary>
        /// Sorting order authored on the canvas, kept as an offset for OnDepthChanged.
        /// </summary>
        protected int _originalDepth;
        
        /// <summary>
        /// Maps each label to its authored text, which serves as its localization key.
        /// </summary>
        protected Dictionary<Text, string> _labelKeyDictionary;

        public CanvasGroup CanvasGroup => _canvasGroup;

        void OnDestroy()
        {
            _labelKeyDictionary.Clear();
            RemoveListeners(CachedTransform);
        }

        protected override void OnInit(object userData)
        {
            base.OnInit(userData);

            CachedTransform.GetComponent<RectTransform>().Identity();
            
            InitComponents(CachedTransform);
            // Must run before ApplyLocalization, which overwrites the authored text that this step
            // reads as keys.
            InitLabelKeyDictionary(CachedTransform);
            ApplyLocalization();
            AddListeners(CachedTransform);
        }

        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);

            DoShowFade();
        }

        protected override void OnPause() {}

        protected override void OnResume() {}

        /// <summary>
        /// oldDepth cancels out, so the canvas gets 1000 per group depth, plus 100 per depth in the
        /// group, plus its authored order; for example group 2, position 3 and authored 5 give
        /// 2305.
        /// </summary>
        protected override void OnDepthChanged(int uiGroupDepth, int depthInUIGroup)
        {
            var oldDepth = _canvas.sortingOrder;
            base.OnDepthChanged(uiGroupDepth, depthInUIGroup);
            
            var uiGroupDepthDelta = 1000 * uiGroupDepth;
            var depthInUIGroupDelta = 100 * depthInUIGroup;
            var finalDepth = uiGroupDepthDelta + depthInUIGroupDelta - oldDepth + _originalDepth;
            
            _canvas.sortingOrder = oldDepth + finalDepth;
        }

        protected void InitLabelKeyDictionary(Transform root)
        {
            _labelKeyDictionary = new Dictionary<Text, string>();
            
            foreach (var txt in root.GetComponentsInChildren<Text>(true))
            {
                // Blank labels have no key and are left out; inactive children are included.
                if (txt.text.IsNullOrWhiteSpace()) continue;
                
                _labelKeyDictionary[txt] = txt.text;
            }
        }

        protected void ApplyLocalization()
        {
            foreach (var kv in _labelKeyDictionary)
            {
                var key = kv.Value;
                // Labels with no entry keep their authored text.
                if (GameEntry.LocalizationComponent.HasRawString(key))
                {
                    kv.Key.text = GameEntry.LocalizationComponent.GetString(kv.Value);
                }
            }
        }

        /// <summary>
        /// Starts from alpha 0 and runs onComplete when the tween ends; with a zero fade time, the
        /// default, it calls back at once and leaves alpha untouched.
        /// </summary>
        protected void DoShowFade(Action onComplete = null)
        {
            if (showFadeTime > 0f)
            {
                _canvasGroup.alpha = 0f;
                _canvasGroup.FadeToAlpha(1f, showFadeTime).OnComplete(() => onComplete?.Invoke());
            }
            else
            {
                onComplete?.Invoke();
            }
        }
        
        /// <summary>
        /// Mirror of DoShowFade, fading from 1 to 0.
        /// </summary>
        protected void DoHideFade(Action onComplete = null)
        {
            if (hideFadeTime > 0f)
            {
                _canvasGroup.alpha = 1f;
                _canvasGroup.FadeToAlpha(0f, hideFadeTime).OnComplete(() => onComplete?.Invoke());
            }
            else
            {
                onComplete?.Invoke();
            }
        }

        protected virtual float showFadeTime => 0f;
        
        protected virtual float hideFadeTime => 0f;

        protected virtual void InitComponents(Transform root)
        {
            // Sorting is overridden so the sortingOrder set in OnDepthChanged applies to this
            // canvas.
            _canvas = root.GetComponentSafely<Canvas>();
            _canvas.overrideSorting = true;
            _originalDepth = _canvas.sortingOrder;
            
            _canvasGroup = root.GetComponentSafely<CanvasGroup>();
            // Resets the form to fully visible and interactive, whatever the prefab held.
            _canvasGroup.alpha = 1f;
            _canvasGroup.interactable = true;
            _canvasGroup.blocksRaycasts = true;
            _canvasGroup.ignoreParentGroups = false;
            
            root.GetComponentSafely<GraphicRaycaster>();
        }

        protected virtual void AddListeners(Transform root) {}
        
        protected virtual void RemoveListeners(Transform root) {}
    }
}
