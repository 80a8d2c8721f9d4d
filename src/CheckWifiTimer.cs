/*
 * Calls the subscribed Wi-Fi status check once per interval while registered. It keeps no state,
 * so stopping it resets nothing.
 */
using System;

namespace SolraDor
{
    public sealed class CheckWifiTimer : TimerBase
    {
        private Action _onCheckWifiStatus;

        public CheckWifiTimer(int intervalTime, int delayTime, TimerType timerType)
            : base(intervalTime, delayTime, timerType)
        {
        }

        public void Subscribe(Action onCheckWifiStatus)
        {
            // Removing before adding keeps a single copy of a handler that is subscribed twice.
            _onCheckWifiStatus -= onCheckWifiStatus;
            _onCheckWifiStatus += onCheckWifiStatus;
        }

        public void Unsubscribe()
        {
            _onCheckWifiStatus = null;
        }

        protected override void Execute()
        {
            if (!_isEnable) return;

            _onCheckWifiStatus?.Invoke();
        }

        protected override void ResetData()
        {
        }
    }
}
