/*
 * Stand-in for DOTween (DG.Tweening): the tween base. A tween starts at its first tick (OnStart
 * runs and the start value is read then), moves by the time each tick hands it, eased, and at its
 * duration (at once for a zero duration) applies the end value and runs OnComplete.
 */
using System;

namespace DG.Tweening
{
    public abstract class Tween
    {
        internal object _target;
        internal float _duration;
        internal Ease _ease = Ease.OutQuad;
        internal TweenCallback _onStart;
        internal TweenCallback _onComplete;
        internal bool _active = true;

        private float _elapsed;
        private bool _started;
        private bool _complete;

        /// <summary>
        /// Reads the start value(s); called once, at the first tick.
        /// </summary>
        internal virtual void Startup()
        {
        }

        /// <summary>
        /// Sets the value at eased progress p.
        /// </summary>
        internal abstract void Apply(float p);

        /// <summary>
        /// Advances a top-level tween by dt; it leaves the active list once complete.
        /// </summary>
        internal void Step(float dt)
        {
            _elapsed += dt;
            if (Goto(_elapsed))
            {
                _active = false;
            }
        }

        /// <summary>
        /// Moves the tween to the given time since its start; returns true once it has completed.
        /// </summary>
        internal bool Goto(float time)
        {
            if (_complete)
            {
                return true;
            }

            if (!_started)
            {
                _started = true;
                Startup();
                _onStart?.Invoke();
            }

            float p = _duration > 0f ? Math.Min(1f, time / _duration) : 1f;
            Apply(Evaluate(_ease, p));
            if (p < 1f)
            {
                return false;
            }

            _complete = true;
            _onComplete?.Invoke();
            return true;
        }

        private static float Evaluate(Ease ease, float p)
        {
            switch (ease)
            {
                case Ease.Linear:
                    return p;
                default:
                    return p * (2f - p);
            }
        }
    }

    public abstract class Tweener : Tween
    {
    }
}
