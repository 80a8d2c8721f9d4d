/*
 * Stand-in for DOTween (DG.Tweening): creates tweens and runs the active ones. A hidden object,
 * made on first use and kept across scenes, ticks them each frame with Time.deltaTime; a tween
 * whose target object has been destroyed is killed, as DOTween's safe mode does.
 */
using System;
using System.Collections.Generic;
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class DOTween
    {
        private static readonly List<Tween> _tweens = new List<Tween>();
        private static DOTweenTicker _ticker;

        public static TweenerCore<string> To(DOGetter<string> getter, DOSetter<string> setter, string endValue, float duration)
        {
            return Add(new TweenerCore<string>(getter, setter, endValue, duration, LerpString));
        }

        public static Sequence Sequence()
        {
            return Add(new Sequence());
        }

        internal static T Add<T>(T tween) where T : Tween
        {
            if (_ticker == null)
            {
                // Restart destroys every object, so the ticker is made again when needed and the
                // tweens of the old scene go with it.
                _tweens.Clear();
                var go = new GameObject("[DOTween]") { hideFlags = HideFlags.HideInHierarchy };
                UnityEngine.Object.DontDestroyOnLoad(go);
                _ticker = go.AddComponent<DOTweenTicker>();
            }

            _tweens.Add(tween);
            return tween;
        }

        internal static void Remove(Tween tween)
        {
            _tweens.Remove(tween);
        }

        internal static int Kill(object target)
        {
            int count = 0;
            foreach (var tween in _tweens)
            {
                if (tween._active && Equals(tween._target, target))
                {
                    tween._active = false;
                    count++;
                }
            }

            return count;
        }

        internal static void Tick(float dt)
        {
            // Callbacks may create or kill tweens, so the run goes over a copy.
            foreach (var tween in _tweens.ToArray())
            {
                if (tween._target is UnityEngine.Object target && target == null)
                {
                    tween._active = false;
                }

                if (tween._active)
                {
                    tween.Step(dt);
                }
            }

            _tweens.RemoveAll(tween => !tween._active);
        }

        internal static float LerpFloat(float a, float b, float p) => a + (b - a) * p;

        internal static Vector3 LerpVector3(Vector3 a, Vector3 b, float p) => a + (b - a) * p;

        /// <summary>
        /// The end text overwrites the start text one character at a time from the left.
        /// </summary>
        private static string LerpString(string a, string b, float p)
        {
            a ??= string.Empty;
            b ??= string.Empty;
            int count = (int)Math.Round(Math.Max(a.Length, b.Length) * p);
            return b.Substring(0, Math.Min(count, b.Length)) + (count < a.Length ? a.Substring(count) : string.Empty);
        }
    }

    internal sealed class DOTweenTicker : MonoBehaviour
    {
        private void Update()
        {
            DOTween.Tick(Time.deltaTime);
        }
    }
}
