/*
 * Stand-in for DOTween (DG.Tweening): the shortcut extensions on Unity components and the chained
 * settings of a tween.
 */
using DG.Tweening.Core;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static TweenerCore<float> DOFade(this CanvasGroup target, float endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<float>(() => target.alpha, value => target.alpha = value, endValue, duration, DOTween.LerpFloat)).SetTarget(target);
        }

        public static TweenerCore<Vector3> DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return DOTween.Add(new TweenerCore<Vector3>(() => target.position, value => target.position = value, endValue, duration, DOTween.LerpVector3)).SetTarget(target);
        }

        /// <summary>
        /// Turns the transform to face the point, with the direction taken from where it is now.
        /// </summary>
        public static TweenerCore<Quaternion> DOLookAt(this Transform target, Vector3 towards, float duration)
        {
            var endValue = Quaternion.LookRotation(towards - target.position, Vector3.up);
            return DOTween.Add(new TweenerCore<Quaternion>(() => target.rotation, value => target.rotation = value, endValue, duration, Quaternion.Slerp)).SetTarget(target);
        }

        /// <summary>
        /// Kills the running tweens whose target is this component, without completing them.
        /// </summary>
        public static int DOKill(this Component target)
        {
            return DOTween.Kill(target);
        }
    }

    public static class TweenSettingsExtensions
    {
        public static T SetTarget<T>(this T t, object target) where T : Tween
        {
            t._target = target;
            return t;
        }

        public static T SetEase<T>(this T t, Ease ease) where T : Tween
        {
            t._ease = ease;
            return t;
        }

        public static T SetAutoKill<T>(this T t, bool autoKillOnCompletion = true) where T : Tween
        {
            return t;
        }

        public static T OnStart<T>(this T t, TweenCallback action) where T : Tween
        {
            t._onStart = action;
            return t;
        }

        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
        {
            t._onComplete = action;
            return t;
        }

        public static TweenerCore<string> SetOptions(this TweenerCore<string> t, bool richTextEnabled)
        {
            return t;
        }
    }
}
