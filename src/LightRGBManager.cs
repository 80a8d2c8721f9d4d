/*
 * Keeps one colour-cycling timer per drone, created on first use. It passes each timer's colour
 * changes into a single event tagged with the drone ID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SolraDor
{
    public class LightRGBManager
    {
        private readonly Dictionary<int, LightRGBTimer> _timerDic;

        public LightRGBManager()
        {
            _timerDic = new Dictionary<int, LightRGBTimer>();
        }
        
        private event Action<int, Color32> _onCompleted;

        public void Subscribe(Action<int, Color32> onCompleted)
        {
            _onCompleted -= onCompleted;
            _onCompleted += onCompleted;
        }

        public void Execute(int droneId)
        {
            // A drone's timer is built once and reused. Calling Execute again restarts it from the
            // first colour, because RegisterTimer cancels and resets a live task.
            if (!_timerDic.TryGetValue(droneId, out var timer))
            {
                timer = GenerateTimer(droneId);
                _timerDic[droneId] = timer;
            }

            timer.RegisterTimer();
        }

        public void Clear()
        {
            // Stops and detaches every timer, then drops all subscribers. The next Execute builds
            // fresh timers.
            foreach (var timer in _timerDic.Values)
            {
                timer.DeregisterTimer();
                timer.Unsubscribe();
            }

            _timerDic.Clear();
            _onCompleted = null;
        }

        private LightRGBTimer GenerateTimer(int droneId)
        {
            var timer = new LightRGBTimer(GameEntry.ConstantComponent.TimerRGBInr, 0, TimerType.Foreground);
            // The lambda captures droneId, which is how the shared event tells drones apart.
            timer.Subscribe(color => _onCompleted?.Invoke(droneId, color));
            return timer;
        }
    }
}
