/*
 * Stand-in for DOTween (DG.Tweening): a sequence. Append places a tween after everything already
 * in it, Join places it at the start of the last appended one; the sequence's own ease maps its
 * time before the children get theirs.
 */
using System.Collections.Generic;

namespace DG.Tweening
{
    public sealed class Sequence : Tween
    {
        private readonly List<(Tween tween, float position)> _children = new List<(Tween, float)>();
        private float _lastPosition;

        internal Sequence()
        {
            _ease = Ease.Linear;
        }

        public Sequence Append(Tween t)
        {
            _lastPosition = _duration;
            return Insert(t, _lastPosition);
        }

        public Sequence Join(Tween t)
        {
            return Insert(t, _lastPosition);
        }

        private Sequence Insert(Tween t, float position)
        {
            // A nested tween is run by the sequence only.
            DOTween.Remove(t);
            _children.Add((t, position));
            if (position + t._duration > _duration)
            {
                _duration = position + t._duration;
            }

            return this;
        }

        internal override void Apply(float p)
        {
            float time = p * _duration;
            foreach (var (tween, position) in _children)
            {
                if (time >= position)
                {
                    tween.Goto(time - position);
                }
            }
        }
    }
}
