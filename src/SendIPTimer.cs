/*
 * Passes the same IP address buffer to subscribers on every tick while registered.
 */
using System;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class SendIPTimer : TimerBase
    {
        private readonly byte[] _ipBuff;
        private event Action<byte[]> _onCompleted;

        public SendIPTimer(System.Net.IPAddress ip, int intervalTime, int delayTime, TimerType timerType)
            : base(intervalTime, delayTime, timerType)
        {
            // The address is converted once here. Every tick passes this same array, so a
            // subscriber that changes it also changes what later ticks send.
            _ipBuff = MKLinkPilotUtility.GetIPBuff(ip);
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

            _onCompleted?.Invoke(_ipBuff);
        }

        protected override void ResetData()
        {
        }
    }
}
