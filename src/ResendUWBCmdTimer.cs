/*
 * Resends a command on each tick until an acknowledgement arrives or the retry limit is passed. It
 * then reports failure and stops itself.
 */
using System;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class ResendUWBCmdTimer : TimerBase
    {
        private readonly int _maxTimes;
        private int _times;

        public Action ResendUWBCmd;
        public Action SendUWBFail;

        public ResendUWBCmdTimer(int maxTimes, int intervalTime, int delayTime, TimerType timerType)
            : base(intervalTime, delayTime, timerType)
        {
            _maxTimes = maxTimes;
            _times = 0;
        }

        public void ReceivedAckData()
        {
            // An acknowledgement zeroes the retry count and resets the processor's timed task, and
            // the timer stays registered.
            if (_isEnable) // 收到反馈之后，要重置计数器
            {
                _times = 0;
                ResetTimerInternal();
            }
        }

        protected override void Execute()
        {
            if (!_isEnable) return;

            _times++;
            // Example: with maxTimes 3, ticks 1 to 3 resend and tick 4 raises failure, so a
            // command gets three resends before it fails.
            if (_times > _maxTimes)
            {
                SendUWBFail?.Invoke();
                _times = 0;
                DeregisterTimerInternal();
                return;
            }

            Log.Error($"重新发送命令，times:{_times}");
            ResendUWBCmd?.Invoke();
        }

        protected override void ResetData()
        {
            _times = 0;
        }
    }
}
