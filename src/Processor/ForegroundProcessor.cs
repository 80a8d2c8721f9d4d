/*
 * Timed actions on Unity's main loop: MonoProcessor checks them once a frame, so an action runs
 * on the first frame after it is due. AppendAction returns the key that CancelAction and
 * ResetTimedTask take; see TimedActions for the timing.
 */
using System;

namespace UnityEngine.Processor
{
    public static class ForegroundProcessor
    {
        private static readonly TimedActions _timedActions = new TimedActions();

        /// <summary>
        /// Runs action after delayTime, then every interval (milliseconds), repeatCount times in
        /// all, or until cancelled when repeatCount is -1.
        /// </summary>
        public static string AppendAction(Action action, int interval, int repeatCount = -1, int delayTime = 0)
        {
            _ = MonoProcessor.Instance;
            return _timedActions.Append(action, interval, repeatCount, delayTime);
        }

        public static void CancelAction(string key) => _timedActions.Cancel(key);

        /// <summary>
        /// The next run of the action comes one full interval from now.
        /// </summary>
        public static void ResetTimedTask(string key) => _timedActions.Reset(key);

        internal static void RunDueActions() => _timedActions.RunDue();
    }
}
