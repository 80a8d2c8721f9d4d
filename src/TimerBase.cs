/*
 * Base for every periodic timer here. It registers Execute with either the foreground or the
 * background processor, using a fixed interval and initial delay. It keeps the returned key so the
 * task can later be cancelled or reset. A non-empty key together with _isEnable marks a live
 * registration. Deregistering always calls the subclass's ResetData, so restarting a running timer
 * through RegisterTimer also clears its counters and buffers.
 */
using System;
using SyriLia.Common;
using UnityEngine;
using UnityEngine.Processor;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public abstract class TimerBase
    {
        protected readonly ConstantComponent constantComponent;

        /// <summary>
        /// Empty means no task is registered. Every register, cancel and reset call checks this
        /// first.
        /// </summary>
        protected string _timerKey = string.Empty;
        /// <summary>
        /// Not readonly, so a subclass may change it before registering. The processor receives the
        /// value only at registration.
        /// </summary>
        protected int _intervalTime;
        protected readonly int _delayTime;

        protected readonly TimerType _timerType;
        protected bool _isEnable;

        protected TimerBase(int intervalTime, int delayTime, TimerType timerType)
        {
            constantComponent = GameEntry.ConstantComponent;
            _intervalTime = intervalTime;
            _delayTime = delayTime;
            _timerType = timerType;
        }

        public bool IsEnable => _isEnable;

        public void RegisterTimer()
        {
            // Restarts instead of stacking: a live task is cancelled, and its data reset, before a
            // new one is appended.
            if (_isEnable)
            {
                DeregisterTimerInternal();
            }

            RegisterTimerInternal();
        }

        public void DeregisterTimer()
        {
            DeregisterTimerInternal();
        }

        protected void RegisterTimerInternal()
        {
            // Returns at once when a task is already registered, so repeated calls keep a single
            // registration.
            if (!string.IsNullOrEmpty(_timerKey)) return;

            string timerKey;
            switch (_timerType)
            {
                default:
                    throw new ArgumentOutOfRangeException();
                case TimerType.Foreground:
                    timerKey = ForegroundProcessor.AppendAction(Execute, _intervalTime, -1, _delayTime);
                    break;
                case TimerType.Background:
                    timerKey = BackgroundProcessor.AppendAction(Execute, _intervalTime, -1, _delayTime);
                    break;
            }

            _timerKey = timerKey;
            _isEnable = true;
        }

        protected void DeregisterTimerInternal()
        {
            if (_timerKey.IsNullOrEmpty()) return;

            switch (_timerType)
            {
                default:
                    throw new ArgumentOutOfRangeException();
                case TimerType.Foreground:
                    ForegroundProcessor.CancelAction(_timerKey);
                    break;
                case TimerType.Background:
                    BackgroundProcessor.CancelAction(_timerKey);
                    break;
            }

            _timerKey = string.Empty;
            _isEnable = false;

            // Runs after the key is cleared, so subclass state is wiped on every stop, including
            // stops made from inside Execute.
            ResetData();
        }

        protected void ResetTimerInternal()
        {
            // Keeps the registration and only asks the processor to reset the timed task for the
            // current key. Does nothing when no task is registered.
            if (_timerKey.IsNullOrEmpty()) return;

            switch (_timerType)
            {
                default:
                    throw new ArgumentOutOfRangeException();
                case TimerType.Foreground:
                    ForegroundProcessor.ResetTimedTask(_timerKey);
                    break;
                case TimerType.Background:
                    BackgroundProcessor.ResetTimedTask(_timerKey);
                    break;
            }
        }

        /// <summary>
        /// 执行
        /// </summary>
        protected abstract void Execute();

        /// <summary>
        /// 重置数据
        /// </summary>
        protected abstract void ResetData();
    }
}
