/*
 * Lets any thread queue callbacks and coroutines, which run on the main thread during the
 * executor's Update. Producers append to the queues under one lock. Each frame the consumer moves
 * the whole queue into a per-frame list while holding the lock, then runs that list after
 * releasing it. Work queued by a running callback therefore lands in the next frame. Send blocks
 * its caller until the callback has run, while both Post overloads return at once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;

namespace SyriLia.UnityTasks
{
    internal sealed class UnitySyncContext
    {
        private const int kAwqInitialCapacity = 20;

        /// <summary>
        /// The lock is static, so every instance shares it even though each instance has its own
        /// queues.
        /// </summary>
        private static readonly object Locker = new object();
        private readonly List<WorkRequest> _asyncWorkQueue;
        private readonly List<IEnumerator> _asyncRoutineQueue;

        private readonly List<WorkRequest> _curFrameWork = new List<WorkRequest>(kAwqInitialCapacity);
        private readonly List<IEnumerator> _curRoutines = new List<IEnumerator>();

        private readonly int _mainThreadId;
        private bool _exited;

        internal UnitySyncContext()
        {
            _asyncWorkQueue   = new List<WorkRequest>(kAwqInitialCapacity);
            _asyncRoutineQueue = new List<IEnumerator>();
            _mainThreadId = Thread.CurrentThread.ManagedThreadId;

            // Each handler is removed before it is added, so it is registered only once. Reading
            // Instance here may create the executor object.
            UnityExecutor.Instance.UpdateEvent -= ExecuteWork;
            UnityExecutor.Instance.UpdateEvent += ExecuteWork;

            UnityExecutor.Instance.UpdateEvent -= ExecuteRoutine;
            UnityExecutor.Instance.UpdateEvent += ExecuteRoutine;

            UnityExecutor.Instance.QuitEvent -= Exit;
            UnityExecutor.Instance.QuitEvent += Exit;
        }

        internal void Send(SendOrPostCallback callback, object state)
        {
            using (ManualResetEvent done = new ManualResetEvent(false))
            {
                bool runHere = Thread.CurrentThread.ManagedThreadId == _mainThreadId;
                lock (Locker)
                {
                    runHere |= _exited;
                    if (!runHere)
                        _asyncWorkQueue.Add(new WorkRequest(callback, state, done));
                }

                if (runHere)
                {
                    callback(state);
                    return;
                }

                // The wait ends when WorkRequest.Invoke sets the handle. That happens even if the
                // callback throws, but the exception is raised on the main thread, not here.
                done.WaitOne();
            }
        }

        internal void Post(SendOrPostCallback callback, object state)
        {
            lock (Locker)
            {
                _asyncWorkQueue.Add(new WorkRequest(callback, state));
            }
        }

        internal void Post(IEnumerator routine)
        {
            lock (Locker)
            {
                _asyncRoutineQueue.Add(routine);
            }
        }

        /// <summary>
        /// Cancelling checks three places in order. A routine still queued is dropped. One in the
        /// per-frame list is dropped before it starts. Otherwise it is treated as started and its
        /// coroutine is stopped.
        /// </summary>
        internal void CancelRoutine(IEnumerator routine)
        {
            lock (Locker)
            {
                if (_asyncRoutineQueue.Contains(routine))
                {
                    _asyncRoutineQueue.Remove(routine);
                    return;
                }
            }

            if (_curRoutines.Contains(routine))
            {
                _curRoutines.Remove(routine);
                return;
            }

            UnityExecutor.Instance.StopCoroutine(routine);
        }


        private void ExecuteWork()
        {
            lock (Locker)
            {
                if (_asyncWorkQueue.Count == 0)
                    return;

                // Taking a snapshot keeps the lock short and lets callbacks enqueue more work
                // without contending for it.
                _curFrameWork.AddRange(_asyncWorkQueue);
                _asyncWorkQueue.Clear();
            }

            while (_curFrameWork.Count > 0)
            {
                WorkRequest workRequest = _curFrameWork[0];
                // The request is removed before it runs, so a callback that throws is not invoked
                // again.
                _curFrameWork.RemoveAt(0);
                workRequest.Invoke();
            }
        }

        private void ExecuteRoutine()
        {
            lock (Locker)
            {
                if (_asyncRoutineQueue.Count == 0)
                    return;

                _curRoutines.AddRange(_asyncRoutineQueue);
                _asyncRoutineQueue.Clear();
            }

            while (_curRoutines.Count > 0)
            {
                IEnumerator frameRoutine = _curRoutines[0];
                _curRoutines.RemoveAt(0);
                // Each routine becomes a Unity coroutine on the executor instance.
                UnityExecutor.Instance.StartCoroutine(frameRoutine);
            }
        }

        /// <summary>
        /// This runs when the executor is destroyed. It unhooks the handlers, and anything still
        /// queued is never run.
        /// </summary>
        private void Exit()
        {
            lock (Locker)
            {
                _exited = true;
            }
            UnityExecutor.Instance.UpdateEvent -= ExecuteWork;
            UnityExecutor.Instance.UpdateEvent -= ExecuteRoutine;
            UnityExecutor.Instance.QuitEvent   -= Exit;
        }

        private readonly struct WorkRequest
        {
            private readonly SendOrPostCallback _callback;
            private readonly object _state;
            /// <summary>
            /// The handle is null for posted work and set only for Send.
            /// </summary>
            private readonly ManualResetEvent _waitHandle;

            internal WorkRequest(SendOrPostCallback callback, object state, ManualResetEvent waitHandle = null)
            {
                _callback = callback;
                _state = state;
                _waitHandle = waitHandle;
            }

            internal void Invoke()
            {
                try { _callback(_state); }
                finally { _waitHandle?.Set(); }
            }
        }
    }
}
