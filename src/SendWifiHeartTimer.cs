/*
 * Sends a Wi-Fi heartbeat on each tick, building a new command around a counter that rises by one
 * per tick.
 */
using System;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class SendWifiHeartTimer : TimerBase
    {
        private byte _heartIndex;
        private Action<byte[]> _onCompleted;

        public SendWifiHeartTimer(int intervalTime, int delayTime, TimerType timerType)
            : base(intervalTime, delayTime, timerType)
        {
        }

        public void Subscribe(Action<byte[]> onCompleted)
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

            // The post-increment uses 0 on the first tick. In the default unchecked context the
            // byte wraps from 255 to 0, and stopping resets it to 0.
            var heartBuff = MKLinkPilotUtility.GetWifiHeartCmd(_heartIndex++);
            _onCompleted?.Invoke(heartBuff);
        }

        protected override void ResetData()
        {
            _heartIndex = 0;
        }
    }
}
