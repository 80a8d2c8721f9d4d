/*
 * Two kinds of message share this form: queued tips that play one at a time through an animation,
 * and a cursor tooltip that is shown and hidden on demand. Tips are enqueued under a lock.
 * OnUpdate starts the next tip only when none is playing, and a foreground delay clears the
 * playing flag once the animation has run.
 */
using System.Collections.Generic;
using SyriLia.Common;
using SyriLia.UnityTasks;
using UnityEngine;
using UnityEngine.UI;

namespace SolraDor
{
    public class TipShowForm : FormBase
    {
        public static TipShowForm Instance => (TipShowForm)GameEntry.UIComponent.GetUIForm(UIFormID.TipShowForm).Logic;

        private readonly Queue<string> _tipQueue = new Queue<string>();
        private float _animSpeed = 1.0f;

        private RectTransform _message;
        private Text _msgTxt;
        private Text _tipTxt;
        private Animation _tipAnim;

        /// <summary>
        /// True from ShowTips until its delay ends; while it is set, OnUpdate leaves queued tips
        /// waiting.
        /// </summary>
        private bool _isShowTips;

        public void AddTipMessage(string content)
        {
            lock (_tipQueue)
            {
                // Empty or null tips are never queued.
                if (!string.IsNullOrEmpty(content))
                {
                    _tipQueue.Enqueue(content);
                }
            }
        }

        public void ShowLocMessage(string msgKey)
        {
            string message = GameEntry.LocalizationComponent.GetString(msgKey);
            ShowMessage(message);
        }

        public void ShowMessage(string message)
        {
            var isOut = RectTransformUtility.ScreenPointToLocalPointInRectangle(transform as RectTransform,
                Input.mousePosition, null, out var localPos);
            // True when the cursor maps into this form's rectangle; the null camera suits a
            // screen-space overlay canvas. Otherwise the tooltip is left unchanged.
            if (isOut)
            {
                // The box is the text width plus 30 and sits 15 units right of and below the
                // cursor.
                float width = GameUtility.GetWidth(_msgTxt, message, 0) + 30.0f;
                _message.SetSizeDelta(width);
                _message.SetActive(true);
                _msgTxt.text = message;
                _message.anchoredPosition = localPos + new Vector2(15.0f, -15.0f);
            }
        }

        public void HideMessage()
        {
            _message.SetActive(false);
        }

        protected override void OnUpdate(float elapseSeconds, float realElapseSeconds)
        {
            base.OnUpdate(elapseSeconds, realElapseSeconds);
            lock (_tipQueue)
            {
                if (_tipQueue.Count > 0 && !_isShowTips)
                {
                    ShowTips(_tipQueue.Dequeue());
                }
            }
        }

        protected override void InitComponents(Transform root)
        {
            base.InitComponents(root);
            transform.RecursionSetValue(this);
            _tipTxt = GetComponentInChildren<Text>();
            _tipAnim = GetComponentInChildren<Animation>();
            _tipTxt.SetActive(false);
        }

        private void ShowTips(string msg)
        {
            foreach (AnimationState animationState in _tipAnim)
            {
                if (animationState.clip == _tipAnim.clip)
                {
                    // Speed grows with the backlog: if two tips are still queued after this one
                    // was dequeued, speed is 3, and a 1.5 s clip plays in 0.5 s, matching the
                    // delay below.
                    animationState.speed = _animSpeed = _tipQueue.Count + 1;
                }
            }

            _isShowTips = true;
            _tipTxt.SetActive(true);
            _tipTxt.text = msg;
            _tipAnim.Play();
            UnityTask.DelayInForeground(_tipAnim.clip.length / _animSpeed).ContinueWith(_ =>
            {
                _tipTxt.SetActive(_isShowTips = false);
            });
        }
    }
}
