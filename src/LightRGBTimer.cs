/*
 * Cycles a drone through the configured colour list, one colour per tick, for the configured
 * number of passes, then stops itself.
 */
using System;
using UnityEngine;

namespace SolraDor
{
    public sealed class LightRGBTimer : TimerBase
    {
        private int _index;
        private int _times;
        
        private Action<Color32> _onCompleted;

        public LightRGBTimer(int intervalTime, int delayTime, TimerType timerType)
            : base(intervalTime, delayTime, timerType)
        {
            _times = constantComponent.TimerRGBLoopTimes;
        }

        public void Subscribe(Action<Color32> onCompleted)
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
            
            // The colour list is read again on every tick, so each tick uses the constants as they
            // are at that moment.
            var colors = constantComponent.TimerRGBValues;

            _onCompleted?.Invoke(colors[_index]);

            _index++;

            // Example: three colours and two passes give c0, c1, c2, c0, c1, c2. At the end of the
            // second pass _times is 1 and the timer stops. A pass count of 1 or less gives exactly
            // one pass.
            if (_index >= colors.Length)
            {
                if (_times <= 1)
                {
                    DeregisterTimerInternal();
                    return;
                }

                _index = 0;
                _times--;
            }
        }

        protected override void ResetData()
        {
            _index = 0;
            _times = constantComponent.TimerRGBLoopTimes;
        }
    }
}
