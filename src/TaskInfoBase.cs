/*
 * Completion flags shared by pooled task records: a record is pending while IsCompleted is false,
 * and once it is true IsSuccess tells the outcome.
 */
using GameFramework;

namespace SolraDor
{
    public abstract class TaskInfoBase : IReference
    {
        /// <summary>
        /// 任务是否完成。
        /// </summary>
        public bool IsCompleted { get; protected set; }

        /// <summary>
        /// 任务是否成功。
        /// </summary>
        public bool IsSuccess { get; protected set; }


        public abstract void Clear();
    }
}
