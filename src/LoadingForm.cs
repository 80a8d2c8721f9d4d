/*
 * Loading overlay that cycles a set of sprites as an animation and sizes its background to the tip
 * text.
 */
using UnityEngine;
using System.Linq;
using SyriLia.Common;
using UnityEngine.UI;

namespace SolraDor
{
    public class LoadingForm : FormBase
    {
        private const float INTERVAL_TIME = 0.1f;

        private RectTransform _bgImg;
        private Image _loadingImg;
        private Text _tipTxt;

        private float _timer;
        private int _index;
        private Sprite[] _loadingSprites;

        private void Update()
        {
            if (_loadingSprites.IsNullOrEmpty())
            {
                return;
            }
            
            // Unscaled time keeps the animation running when Time.timeScale is 0. One frame
            // advances every 0.1 s, and the index wraps to 0 after the last sprite.
            _timer += Time.unscaledDeltaTime;
            if (_timer >= INTERVAL_TIME)
            {
                _timer = 0;
                _index++;
                if (_index >= _loadingSprites.Length)
                {
                    _index = 0;
                }
                _loadingImg.sprite = _loadingSprites[_index];
            }
        }
        
        protected override void OnOpen(object userData)
        {
            base.OnOpen(userData);
            if (_loadingSprites.IsNullOrEmpty())
            {
                // Sprites are fetched once and ordered by name, so frame order follows the sprite
                // names; if none are available, Update does nothing.
                _loadingSprites = GameEntry.LoadedComponent.LoadingSprites?.OrderBy(sprite => sprite.name).ToArray();
            }
            if (_loadingSprites.IsNotNullOrEmpty())
            {
                _loadingImg.sprite = _loadingSprites[0];
                _timer = 0;
                _index = 0;
            }
        }

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);
            root.RecursionSetValue(this);
        }

        public void ShowMessage(string message)
        {
            _tipTxt.text = message;
            // The background is 100 units wider than the measured text.
            var width = GameUtility.GetWidth(_tipTxt, message, 0) + 100;
            _bgImg.SetSizeDelta(width);
        }
    }
}
