/*
 * Passes a heartbeat buffer, built once at construction, to subscribers on every tick while
 * registered.
 */
using System;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class SendUWBHeartTimer : TimerBase
    {
        private readonly byte[] heartBuff;
        private Action<byte[]> _onCompleted;

        public SendUWBHeartTimer(int intervalTime, int delayTime, TimerType timerType)
            : base(intervalTime, delayTime, timerType)
        {
            // Built once, so every tick passes the same array instance and nothing is recomputed
            // per tick.
            heartBuff = MKLinkPilotUtility.GetUWBHeartCmd(118);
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
