/*
 * Sends a rising time count on each tick, starting again from 0 after every start.
 */
using System;

namespace SolraDor
{
    public class TimeSynTimer : TimerBase
    {
        private uint _timeCount;
        private Action<uint> _onCompleted;

        /// <summary>
        /// Holds the value the next tick will send, not the last value sent.
        /// </summary>
        public uint TimeCount => _timeCount;

        public TimeSynTimer(int intervalTime, int delayTime, TimerType timerType)
            : base(intervalTime, delayTime, timerType)
        {
        }

        public void Subscribe(Action<uint> onCompleted)
        {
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

            // The post-increment sends 0, 1, 2 and so on.
            _onCompleted?.Invoke(_timeCount++);
        }

        protected override void ResetData()
        {
            _timeCount = 0;
        }
    }
}
