/*
 * Calls the completion handler on every tick while registered. It keeps no state and never stops
 * itself, so the caller decides when to deregister it.
 */
using System;

namespace SolraDor
{
    public class OneKeyCalTimer : TimerBase
    {
        private Action _onCompleted;

        public OneKeyCalTimer(int intervalTime, int delayTime, TimerType timerType)
            : base(intervalTime, delayTime, timerType)
        {
        }

        public void Subscribe(Action onCompleted)
        {
            // Removing before adding keeps a single copy of a repeated handler.
            _onCompleted -= onCompleted;
            _onCompleted += onCompleted;
        }

        public void Unsubscribe()
        {
            _onCompleted = null;
        }

        protected override void Execute()
        {
            if (!_isEnable) return;

            _onCompleted?.Invoke();
        }

        protected override void ResetData()
        {
        }
    }
}
