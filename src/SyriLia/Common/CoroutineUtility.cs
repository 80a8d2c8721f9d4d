/*
 * Extension methods that wrap an IEnumerator coroutine so it can stop early on a condition or be
 * chained to a follow-up step. YieldWhile and WaitUntil first pass the coroutine through Flatten,
 * which expands every nested IEnumerator it yields into single steps. This means the condition is
 * tested before every innermost step, not only between top-level yields. ContinueWith instead
 * yields the whole coroutine as one value, and the Unity coroutine runner finishes that nested
 * coroutine before the continuation runs.
 */
using System.Collections;
using JetBrains.Annotations;

namespace SyriLia.Common
{
    /// <summary>
    /// 协程实用工具，让协程更好玩
    /// </summary>
    public static class CoroutineUtility
    {

        /// <summary>
        /// <see cref="UnityEngine.Coroutine"/>进行中，期间条件持续满足
        /// </summary>
        /// <param name="condition">满足的条件</param>
        public static IEnumerator YieldWhile([NotNull] this IEnumerator coroutine, [NotNull] System.Func<bool> condition)
        {
            var flattened = coroutine.Flatten();
            // The condition is checked before MoveNext. If it is false at the start, none of the
            // coroutine runs, and once it turns false the remaining steps are left unfinished.
            while (condition() && flattened.MoveNext())
            {
                yield return flattened.Current;
            }
        }

        /// <summary>
        /// <see cref="UnityEngine.Coroutine"/>进行中，直到条件满足
        /// </summary>
        /// <param name="condition">满足的条件</param>
        public static IEnumerator WaitUntil([NotNull] this IEnumerator coroutine, [NotNull] System.Func<bool> condition)
        {
            var flattened = coroutine.Flatten();
            // Works the opposite way to YieldWhile: it stops as soon as the condition becomes
            // true, or earlier if the coroutine ends first.
            while (!condition() && flattened.MoveNext())
            {
                yield return flattened.Current;
            }
        }

        /// <summary>
        ///  <see cref="UnityEngine.Coroutine"/>完成后继续执行
        /// </summary>
        [NotNull]
        public static IEnumerator ContinueWith([NotNull] this IEnumerator coroutine, [NotNull] IEnumerator continuation)
        {
            yield return coroutine;
            yield return continuation;
        }
        /// <summary>
        ///  <see cref="UnityEngine.Coroutine"/>完成后继续执行
        /// </summary>
        [NotNull]
        public static IEnumerator ContinueWith([NotNull] this IEnumerator coroutine, [NotNull] System.Action continuation)
        {
            yield return coroutine;
            continuation();
        }

        [NotNull]
        private static IEnumerator Flatten([NotNull] this IEnumerator coroutine)
        {
            while (coroutine.MoveNext())
            {
                // Values that are not enumerators, such as null or a wait instruction, pass
                // through unchanged. Enumerators are recursed into, so any depth of nesting
                // becomes one flat sequence.
                if (coroutine.Current is IEnumerator nested)
                {
                    var sub = nested.Flatten();
                    while (sub.MoveNext())
                    {
                        yield return sub.Current;
                    }
                }
                else
                {
                    yield return coroutine.Current;
                }
            }
        }
    }
}
