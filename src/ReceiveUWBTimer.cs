/*
 * Turns a stream of received packets into connected and disconnected changes. Receive raises true
 * on the first packet after a disconnect. A tick with no packet since the previous tick raises
 * false. Only changes are reported, never repeats.
 */
using System;

namespace SolraDor
{
    public class ReceiveUWBTimer : TimerBase
    {
        private bool _connected;
        private bool _received;
        private Action<bool> _onChanged;

        public ReceiveUWBTimer(int intervalTime, int delayTime, TimerType timerType)
            : base(intervalTime, delayTime, timerType)
        {
        }

        public void Subscribe(Action<bool> onChanged)
        {
            _onChanged -= onChanged;
            _onChanged += onChanged;
        }

        public void Unsubscribe()
        {
            _onChanged = null;
        }

        public void Receive()
        {
            _received = true;
            if (!_connected)
            {
                _connected = true;
                _onChanged?.Invoke(_connected);
            }
        }

        protected override void Execute()
        {
            // 一个周期内，如果一直接收不到数据
            if (_received == false)
            {
                if (_connected)
                {
                    _connected = false;
                    _onChanged?.Invoke(_connected);
                }
            }
            else
            {
                // Clearing the flag opens the next window. After the last packet, the next tick
                // clears it and the tick after raises false, so a drop is reported one to two
                // intervals later.
                _received = false;
            }
        }

        protected override void ResetData()
        {
            // Stopping clears both flags without raising a change, so subscribers are not told of
            // a disconnect caused by stopping.
            _connected = false;
            _received = false;
        }
    }
}
