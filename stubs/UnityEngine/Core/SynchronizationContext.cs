// Part of the UnityEngine stand-in's player loop: the main thread's SynchronizationContext. Async
// continuations posted to it run on the main thread, once per frame, as in Unity.
using System.Collections.Concurrent;
using System.Threading;

namespace UnityEngine
{
    internal sealed class UnitySynchronizationContext : SynchronizationContext
    {
        private readonly ConcurrentQueue<(SendOrPostCallback callback, object state, ManualResetEventSlim done)> m_Queue =
            new ConcurrentQueue<(SendOrPostCallback, object, ManualResetEventSlim)>();
        internal UnitySynchronizationContext(int mainThreadId) => MainThreadId = mainThreadId;

        /// <summary>The thread that runs the frames (the player loop updates it if tests step from another thread).</summary>
        internal int MainThreadId { get; set; }

        public override void Post(SendOrPostCallback d, object state) => m_Queue.Enqueue((d, state, null));

        public override void Send(SendOrPostCallback d, object state)
        {
            if (Thread.CurrentThread.ManagedThreadId == MainThreadId)
            {
                d(state);
                return;
            }
            using (var done = new ManualResetEventSlim())
            {
                m_Queue.Enqueue((d, state, done));
                done.Wait();
            }
        }

        public override SynchronizationContext CreateCopy() => this;

        /// <summary>Runs the continuations queued before this call; those they queue run next frame.</summary>
        internal void Execute()
        {
            int count = m_Queue.Count;
            for (int i = 0; i < count && m_Queue.TryDequeue(out var item); i++)
            {
                try
                {
                    item.callback(item.state);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
                finally
                {
                    item.done?.Set();
                }
            }
        }
    }
}
