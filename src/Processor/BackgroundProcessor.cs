/*
 * Timed actions on one worker thread, started with the first action, so they keep their timing
 * whatever the frame rate. Actions must not touch Unity objects. AppendAction returns the key that
 * CancelAction and ResetTimedTask take; see TimedActions for the timing.
 */
using System;
using System.Threading;

namespace UnityEngine.Processor
{
    public static class BackgroundProcessor
    {
        private static readonly TimedActions _timedActions = new TimedActions();

        static BackgroundProcessor()
        {
            new Thread(() =>
            {
                while (true)
                {
                    _timedActions.RunDue();
                    _timedActions.WaitForDue();
                }
            }) { IsBackground = true, Name = nameof(BackgroundProcessor) }.Start();
        }

        /// <summary>
        /// Runs action after delayTime, then every interval (milliseconds), repeatCount times in
        /// all, or until cancelled when repeatCount is -1.
        /// </summary>
        public static string AppendAction(Action action, int interval, int repeatCount = -1, int delayTime = 0)
        {
            return _timedActions.Append(action, interval, repeatCount, delayTime);
        }

        public static void CancelAction(string key) => _timedActions.Cancel(key);

        /// <summary>
        /// The next run of the action comes one full interval from now.
        /// </summary>
        public static void ResetTimedTask(string key) => _timedActions.Reset(key);
    }
}
