/*
 * The timed actions of one processor, keyed by a string that AppendAction hands out. An action
 * first runs once its delay has passed and then once per interval, all in milliseconds, until its
 * repeat count is used up; a count of -1 repeats until the action is cancelled. Resetting restarts
 * the wait for the next run from now. Every member is thread-safe; RunDue runs the actions on the
 * calling thread and logs an action's exception instead of passing it on.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;

namespace UnityEngine.Processor
{
    internal sealed class TimedActions
    {
        private sealed class TimedAction
        {
            internal Action Action;
            internal long Interval;
            internal int RepeatCount;
            internal long DueTime;
            internal bool IsCancelled;
        }

        private static readonly Stopwatch _clock = Stopwatch.StartNew();
        private static long _lastKey;

        private readonly Dictionary<string, TimedAction> _actions = new Dictionary<string, TimedAction>();

        internal string Append(Action action, int interval, int repeatCount, int delayTime)
        {
            var key = Interlocked.Increment(ref _lastKey).ToString();
            lock (_actions)
            {
                _actions.Add(key, new TimedAction
                {
                    Action = action,
                    Interval = interval,
                    RepeatCount = repeatCount,
                    DueTime = _clock.ElapsedMilliseconds + delayTime
                });
                // Wakes a worker waiting in WaitForDue, as this action may be due before the others.
                Monitor.PulseAll(_actions);
            }

            return key;
        }

        internal void Cancel(string key)
        {
            lock (_actions)
            {
                if (key == null || !_actions.Remove(key, out var timedAction)) return;
                timedAction.IsCancelled = true;
            }
        }

        internal void Reset(string key)
        {
            lock (_actions)
            {
                if (_actions.TryGetValue(key, out var timedAction))
                    timedAction.DueTime = _clock.ElapsedMilliseconds + timedAction.Interval;
            }
        }

        internal void RunDue()
        {
            TimedAction[] dueActions;
            lock (_actions)
            {
                var now = _clock.ElapsedMilliseconds;
                var due = _actions.Where(pair => pair.Value.DueTime <= now).ToArray();
                foreach (var (key, timedAction) in due)
                {
                    timedAction.DueTime = now + timedAction.Interval;
                    if (timedAction.RepeatCount > 0 && --timedAction.RepeatCount == 0) _actions.Remove(key);
                }

                dueActions = due.Select(pair => pair.Value).ToArray();
            }

            foreach (var timedAction in dueActions)
            {
                // An earlier action of this round may have cancelled a later one.
                if (timedAction.IsCancelled) continue;
                try
                {
                    timedAction.Action();
                }
                catch (Exception exception)
                {
                    Debug.LogException(exception);
                }
            }
        }

        /// <summary>
        /// Blocks until the earliest action is due, or until an action is appended.
        /// </summary>
        internal void WaitForDue()
        {
            lock (_actions)
            {
                var wait = _actions.Count == 0
                    ? Timeout.Infinite
                    : Math.Max(0, _actions.Values.Min(timedAction => timedAction.DueTime) - _clock.ElapsedMilliseconds);
                if (wait != 0) Monitor.Wait(_actions, (int)wait);
            }
        }
    }
}
