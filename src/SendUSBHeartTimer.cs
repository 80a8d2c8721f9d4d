/*
 * Passes a fixed three-byte heartbeat to subscribers on every tick while registered.
 */
using System;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class SendUSBHeartTimer : TimerBase
    {
        private Action<byte[]> _onCompleted;
        /// <summary>
        /// One array is shared by every tick. Subscribers receive this instance, so changing it
        /// changes every later heartbeat.
        /// </summary>
        private readonly byte[] heartBuff = { 0, 3, 1 };

        public SendUSBHeartTimer(int intervalTime, int delayTime, TimerType timerType)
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

            _onCompleted?.Invoke(heartBuff);
        }

        protected override void ResetData()
        {
        }
    }
}
