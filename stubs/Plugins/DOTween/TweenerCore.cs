/*
 * Stand-in for DOTween (DG.Tweening.Core): a tweener that drives one value through a getter and a
 * setter, from the value read at its start to the end value.
 */
using System;

namespace DG.Tweening.Core
{
    public class TweenerCore<T> : Tweener
    {
        private readonly DOGetter<T> _getter;
        private readonly DOSetter<T> _setter;
        private readonly T _endValue;
        private readonly Func<T, T, float, T> _lerp;
        private T _startValue;

        internal TweenerCore(DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp)
        {
            _getter = getter;
            _setter = setter;
            _endValue = endValue;
            _duration = duration;
            _lerp = lerp;
        }

        internal override void Startup()
        {
            _startValue = _getter();
        }

        internal override void Apply(float p)
        {
            _setter(p >= 1f ? _endValue : _lerp(_startValue, _endValue, p));
        }
    }
}
