/*
 * Completion flags for pooled task records that report back by callback; each subclass resets them
 * in Clear.
 */
using GameFramework;

namespace SolraDor
{
    public abstract class SyncTaskInfoBase : IReference
    {
        public bool IsCompleted { get; protected set; }

        public bool IsSuccess { get; protected set; }

        public abstract void Clear();
    }
}
