/*
 * Keeps every pending request in one sorted table keyed by the request's hash-code string;
 * Initialize hooks Execute onto UnityExecutor's per-frame update event. Each Execute pass steps
 * every unsuspended enumerator request once. When a request yields a YieldInstruction or
 * IEnumerator, Execute posts that value as a child request and suspends the parent, and the
 * child's completion callback resumes it. YieldInstruction requests are driven by UnitySyncContext
 * rather than by Execute, and Cancel follows the ChildHashCode links to remove a parent together
 * with its descendants.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SyriLia.UnityTasks
{
    internal static class UnityTaskScheduler
    {
        //============================================================================================================//

        //内部类
        internal class CorRequest
        {
            /// <summary>
            /// 是否挂起
            /// </summary>
            internal bool IsSuspend { get; set; }

            /// <summary>
            /// 处理完成回调
            /// </summary>
            internal Action<object> CallBack { get; }

            /// <summary>
            /// 外部传进来的序列
            /// </summary>
            internal IEnumerator Cor { get; }

            /// <summary>
            /// 被IsSuspend的子程的HashCode
            /// </summary>
            internal string ChildHashCode { get; set; }

            /// <summary>
            /// 由YieldInstruction转换成IEnumerator
            /// </summary>
            internal IEnumerator Routine { get; }
            /// <summary>
            /// True only for requests built from a YieldInstruction; Execute skips them because
            /// UnitySyncContext runs their Routine and the callback fires when it ends.
            /// </summary>
            internal bool IsRoutine { get; }

            /// <summary>
            /// 构造器 
            /// </summary>
            /// <param name="cor">执行序列</param>
            /// <param name="callBack">处理回调</param>
            internal CorRequest(IEnumerator cor, Action<object> callBack)
            {
                IsSuspend = false;
                Cor = cor;
                CallBack = callBack;
                ChildHashCode = string.Empty;
                Routine = null;
                IsRoutine = false;
            }
            internal CorRequest(YieldInstruction yieldInstruction, Action<object> callBack)
            {
                IsSuspend = false;
                Cor = null;
                CallBack = callBack;
                ChildHashCode = string.Empty;
                // The callback receives null because an engine wait produces no result value.
                Routine = ToRoutine(yieldInstruction, () => { callBack(null); });
                IsRoutine = true; 
            }
            static IEnumerator ToRoutine(YieldInstruction yieldInstruction, Action completed)
            {
                yield return yieldInstruction;
                completed();
            }
        }

        //============================================================================================================//

        private static UnitySyncContext _context;
        /// <summary>
        /// Entries are visited in key string order, not posting order, and posting under an
        /// existing key replaces the earlier request.
        /// </summary>
        private static SortedDictionary<string, CorRequest> _corRequestDic;


        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void Initialize()
        {
            _context = new UnitySyncContext();
            _corRequestDic = new SortedDictionary<string, CorRequest>();
            // Removing before adding leaves exactly one subscription if Initialize runs more than
            // once.
            UnityExecutor.Instance.UpdateEvent -= Execute;
            UnityExecutor.Instance.UpdateEvent += Execute;
            UnityExecutor.Instance.QuitEvent -= Exit;
            UnityExecutor.Instance.QuitEvent += Exit;
        }
        private static void Execute() => Execute(null);
        /// <summary>
        /// Steps every pending request once, or only the one under onlyKey.
        /// </summary>
        private static void Execute(string onlyKey)
        {
            var corRequestDic = _corRequestDic;
            // The keys are copied first because Post can add entries and completion can remove
            // them while the loop is running.
            var keys = onlyKey == null ? corRequestDic.Keys.ToList() : new List<string> { onlyKey };
            for (int i = 0; i < keys.Count; i++)
            {
                var key = keys[i];
                if (!corRequestDic.TryGetValue(key, out var request)) continue;
                if (!request.IsSuspend && !request.IsRoutine) //没有挂起时执行
                {
                    IEnumerator cor = request.Cor;
                    // The last yielded value is passed to the callback, and the entry is removed
                    // first so the callback may post new work.
                    if (!cor.MoveNext())
                    {
                        corRequestDic.Remove(key);
                        request.CallBack(cor.Current); //处理完成回调
                    }
                    else //对外部序列进行处理
                    {
                        switch (cor.Current)
                        {
                            //标准的协程形式 - 它挂起IEnumerator，返回内部的YieldInstruction重新执行
                            case YieldInstruction yieldInstruction:
                                {
                                    // The parent stays suspended until the child's callback clears
                                    // IsSuspend, so it is not stepped again in the meantime.
                                    request.IsSuspend = true;
                                    var hashCode = Post(yieldInstruction, (_) =>
                                    {
                                        // For a YieldInstruction child this removes the routine's
                                        // entry; for an enumerator child, Execute has already
                                        // removed the entry when it finished.
                                        corRequestDic.Remove(request.ChildHashCode);
                                        request.IsSuspend = false;
                                        request.ChildHashCode = string.Empty;
                                    });
                                    // Recording the child key lets Cancel reach the child from its
                                    // parent.
                                    request.ChildHashCode = hashCode;
                                    break;
                                }
                            //非协程，无特殊意义的IEnumerator - 它返回一个IEnumerator，挂起后续执行直到内部的IEnumerator结束
                            //并不标准，除非你想内嵌一个序列进来
                            case IEnumerator enumerator:
                                {
                                    request.IsSuspend = true;
                                    var hashCode = Post(enumerator, (_) =>
                                    {
                                        corRequestDic.Remove(request.ChildHashCode);
                                        request.IsSuspend = false;
                                        request.ChildHashCode = string.Empty;
                                    });
                                    request.ChildHashCode = hashCode;
                                    break;
                                }
                        }
                    }
                }
            }
        }
        private static void Exit()
        {
             // Pending requests are dropped without invoking their callbacks.
             _corRequestDic.Clear();
            UnityExecutor.Instance.UpdateEvent -= Execute;
            UnityExecutor.Instance.QuitEvent -= Exit;
        }
        //============================================================================================================//
        /*
         
        注意在3种Post重载中，YieldInstruction使用Context.Post，
        IEnumerator使用自身逻辑。
         
        */

        //加入到Post队列
        internal static string Post(IEnumerator cor, Action<object> callBack) 
        {
            CorRequest request = new CorRequest(cor, callBack);
            var hashCode = request.GetHashCode().ToString();
            _corRequestDic[hashCode] = request;
            // The new request takes its first step inside Post; the others keep to one step a frame.
            Execute(hashCode);//立即执行一次
            return hashCode;
        }
        internal static string Post(YieldInstruction yieldInstruction, Action<object> callBack)
        {
            CorRequest request = new CorRequest(yieldInstruction, callBack);
            var hashCode = request.GetHashCode().ToString();
            _corRequestDic[hashCode] = request;
            // UnitySyncContext drives the routine; the entry stays in the table only so that it
            // can be found and cancelled.
            _context.Post(request.Routine);
            return hashCode;
        }
        internal static void Post(Action action) =>
            _context.Post((_) => action(), default); //指不指定Null都可以
        /// <summary>
        /// Cancels one request and its chain of children, stopping any engine routine first; no
        /// callbacks run, and the walk ends at the first child key not in the table, such as the
        /// empty key of an unsuspended request.
        /// </summary>
        internal static void Cancel(string hashCode)
        {
            if (_corRequestDic.TryGetValue(hashCode, out var request))
            {
                if (request.IsRoutine)
                {
                    _context.CancelRoutine(request.Routine);
                }
                _corRequestDic.Remove(hashCode);
                var nextChild = request.ChildHashCode;
                while(_corRequestDic.TryGetValue(nextChild, out request)) //删除子代
                {
                    if (request.IsRoutine)
                    {
                        _context.CancelRoutine(request.Routine);
                    }
                    _corRequestDic.Remove(nextChild);
                    nextChild = request.ChildHashCode;
                }
            }
        }
    }
}
