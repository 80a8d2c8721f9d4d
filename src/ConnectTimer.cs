/*
 * Tracks link quality for each drone by counting packets received between ticks. Receive adds a
 * drone on its first packet, starts the timer when the table goes from empty to one entry, and
 * increments its count. Each tick turns every count into a signal quality, reports it and zeroes
 * the count. Drones that sent nothing during the whole interval are reported as disconnected and
 * dropped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public class ConnectTimer : TimerBase
    {
        /// <summary>
        /// Packets received per drone since the last tick. A drone is present only while it counts
        /// as connected.
        /// </summary>
        private readonly Dictionary<int, int> _sigQualityDic;
        private readonly int _hz;
        private Action<int> _onDisconnected;
        private Action<int, SignalQuality, int> _onSigQuality;

        public ConnectTimer(int hz, int intervalTime, int delayTime, TimerType timerType)
            : base(intervalTime, delayTime, timerType)
        {
            _hz = hz;
            _sigQualityDic = new Dictionary<int, int>();
        }

        public void Subscribe(Action<int> onDisconnected, Action<int, SignalQuality, int> onSigQuality)
        {
            _onDisconnected -= onDisconnected;
            _onDisconnected += onDisconnected;

            _onSigQuality -= onSigQuality;
            _onSigQuality += onSigQuality;
        }

        public void Unsubscribe()
        {
            _onDisconnected = null;
            _onSigQuality = null;
        }

        public void Receive(int droneId)
        {
            if (!_sigQualityDic.TryGetValue(droneId, out _))
            {
                _sigQualityDic[droneId] = 0;

                // When a task is already registered this call does nothing, so only the first
                // registration takes effect.
                if (_sigQualityDic.Count == 1) // 接收到连接后启动计时器
                {
                    RegisterTimerInternal();
                }
            }

            // Also runs for a new drone, so its first packet counts as 1.
            _sigQualityDic[droneId]++;
        }

        protected override void Execute()
        {
            if (!_isEnable) return;

            if (_sigQualityDic.Count == 0)
            {
                return;
            }

            try
            {
                // ToList takes a snapshot of the keys because the loop both overwrites and removes
                // entries.
                foreach (var droneId in _sigQualityDic.Keys.ToList())
                {
                    var times = _sigQualityDic[droneId];

                    var sigQuality = GameUtility.GetSignalQuality(times, _intervalTime, _hz);
                    _onSigQuality?.Invoke(droneId, sigQuality, times);
                    
                    _sigQualityDic[droneId] = 0;
                    // Example: 8 packets in one interval are reported with times 8. If none arrive
                    // before the next tick, that tick reports times 0, raises disconnected and
                    // removes the drone. A later packet then adds it again as new.
                    if (times <= 0)
                    {
                        _onDisconnected?.Invoke(droneId);
                        _sigQualityDic.Remove(droneId);
                    }
                }
            }
            catch (Exception e)
            {
                Log.Error("Timer execute failure, message :" + e.Message + ".");
            }
        }

        protected override void ResetData()
        {
            _sigQualityDic.Clear();
        }
    }
}
