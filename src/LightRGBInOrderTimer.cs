/*
 * Sends one colour to a list of drones, one drone per tick in the given order, then reports
 * completion and stops itself.
 */
using System;
using UnityEngine;

namespace SolraDor
{
    public sealed class LightRGBInOrderTimer : TimerBase
    {
        private const int INTERVAL_TIME = 200;
        
        private int[] _sortedDroneIDs;
        private int _curIndex;

        private Color32 _color32;
        private Action<int, Color32> _onSendCmd;
        private Action _onCompleted;

        public LightRGBInOrderTimer(int intervalTime = INTERVAL_TIME, int delayTime = 0, TimerType timerType = TimerType.Foreground)
            : base(intervalTime, delayTime, timerType)
        {
        }

        public void Subscribe(Action<int, Color32> onSendCmd, Action onCompleted)
        {
            // Adds without removing first, so subscribing the same handler twice makes it run
            // twice per step.
            _onSendCmd += onSendCmd;
            _onCompleted += onCompleted;
        }

        public void Unsubscribe()
        {
            _onSendCmd = null;
            _onCompleted = null;
        }

        public void StartTimer(int[] sortedDroneIDs, int intervalTime, Color32 color32)
        {
            // The interval must be set before RegisterTimer, which passes it to the processor.
            // Starting while already running restarts from the first drone.
            _intervalTime = intervalTime;
            _color32 = color32;
            _sortedDroneIDs = sortedDroneIDs;
            _curIndex = 0;
            RegisterTimer();
        }

        public void StopTimer()
        {
            DeregisterTimer();
        }

        protected override void Execute()
        {
            if (!_isEnable) return;
            
            _onSendCmd?.Invoke(_sortedDroneIDs[_curIndex++], _color32);

            // Example: IDs [3, 1, 7] are sent to 3, 1 and 7 on three ticks. After the third tick
            // _curIndex equals 3, the timer stops, and ResetData returns the index to zero.
            if (_curIndex == _sortedDroneIDs.Length)
            {
                _onCompleted?.Invoke();
                DeregisterTimerInternal();
            }
        }

        protected override void ResetData()
        {
            _curIndex = 0;
        }
    }
}
