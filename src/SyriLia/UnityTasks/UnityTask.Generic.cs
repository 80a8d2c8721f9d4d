/*
 * Builds the result-holding task and the ways follow-up work is chained onto it. Each
 * ContinueWith, ContinueWithBackground or ContinueToBackground overload creates a new completion
 * object and ties a cancellation registration to it. If the source is still pending, it stores a
 * wrapper in the shared _continuationActions list; if the source has already completed, it posts
 * that wrapper through UnityTaskScheduler at once. The source completes only through the internal
 * SetResult, SetException and SetCanceled methods, which set _isCompleted first and then call
 * RunContinuations to drain the list. Each wrapper checks whether its own task was cancelled, runs
 * the user delegate inline, on the thread pool or as a scheduled coroutine, and moves the outcome
 * into the new task, disposing the registration on every finishing path.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SyriLia.UnityTasks
{
    /// <summary>
    /// 一个提供有返回值的异步任务的类型。
    /// </summary>
    /// <typeparam name="TResult">任务的返回值类型。</typeparam>
    public sealed class UnityTask<TResult> : UnityTask
    {
        /// <summary>
        /// Holds the value given to SetResult. It stays at default(TResult) when the task ends
        /// through SetException or SetCanceled, so reading Result alone gives no sign that the task
        /// failed or was cancelled.
        /// </summary>
        private TResult _result;

        /// <summary>
        /// Internal, so only code in this assembly can create tasks. Every overload below uses it
        /// to build the task it returns, and that task stays pending until one of the internal Set
        /// methods is called on it.
        /// </summary>
        internal UnityTask() { }

        #region 延续操作

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <returns>返回的异步任务将在当前任务继续完成后完成。</returns>
        public Task ContinueToBackground(Action<UnityTask<TResult>> continuation)
        {
            // Forwards with CancellationToken.None, which can never be cancelled. The returned
            // Task can then only end by the delegate returning or throwing.
            return ContinueToBackground(continuation, CancellationToken.None);
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。当指定线程取消时，将尝试取消延续操作。
        /// 需要注意取消此延续任务不会影响自身的执行。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <returns>返回的异步任务将在当前任务继续完成后完成。</returns>
        public Task ContinueToBackground(Action<UnityTask<TResult>> continuation, CancellationToken cancellationToken)
        {
            // This completion source backs the Task that is returned. It is completed on a pool
            // thread, not through the scheduler, which is what sets the ContinueToBackground
            // family apart from ContinueWithBackground.
            var task = new TaskCompletionSource<int>();
            // If the token is already cancelled, Register runs the callback at once. The returned
            // Task is then cancelled before this method returns, and the wrapper will later skip
            // the delegate.
            var register = cancellationToken.Register(() => task.SetCanceled());
            // When the source has already finished, the wrapper is posted instead of run inline,
            // so the delegate never runs before this method returns. Otherwise it waits in
            // _continuationActions until the source completes and RunContinuations drains it.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                // The cast back to UnityTask<TResult> always holds, because RunContinuations
                // passes this same instance to every stored wrapper.
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return task.Task;

            // Runs on whichever thread drains the source's continuations. Its only work there is
            // the cancellation check and handing the delegate to the thread pool, so the draining
            // thread is not held up by the delegate.
            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // If the returned Task was cancelled before the source finished, the delegate is
                // skipped and the registration is released. The Task already holds its cancelled
                // state from the Register callback.
                if (task.Task.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                // The token is also passed to Task.Run, so a cancellation that lands after the
                // check above but before the pool picks up the work also keeps the delegate from
                // starting.
                Task.Run(() =>
                {
                    try
                    {
                        // The delegate receives the source task itself, so it reads Result, or the
                        // source's failed or cancelled state, from the pool thread.
                        continuation(p_unityTask);
                        task.SetResult(0);
                    }
                    catch (Exception exception)
                    {
                        // An exception from the delegate faults the returned Task instead of
                        // escaping on the pool thread. The source UnityTask is left as it was.
                        task.SetException(exception);
                    }
                    finally
                    {
                        // Disposed in finally, so the token stops referring to this completion
                        // source on both the success path and the failure path.
                        register.Dispose();
                    }
                }, cancellationToken);
            }
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的异步任务将在当前任务继续完成后完成。</returns>
        public Task ContinueToBackground(Action<UnityTask<TResult>, object> continuation, object arg)
        {
            // Same as the single-delegate form, with one extra object passed to the delegate on
            // every call. A value-type argument is boxed when this overload is called.
            return ContinueToBackground(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。当指定线程取消时，将尝试取消延续操作。
        /// 需要注意取消此延续任务不会影响自身的执行。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的异步任务将在当前任务继续完成后完成。</returns>
        public Task ContinueToBackground(Action<UnityTask<TResult>, object> continuation, object arg, CancellationToken cancellationToken)
        {
            // Same setup as the Action overload: the completion source is the returned Task and
            // finishes on a pool thread.
            var task = new TaskCompletionSource<int>();
            // If the token is already cancelled, the callback runs now. The returned Task is
            // cancelled before it reaches the caller.
            var register = cancellationToken.Register(() => task.SetCanceled());
            // Whether the source has finished decides the path: post now, or store until the
            // source's Set method drains the list.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                // The stored wrapper captures continuation and arg along with the completion
                // source, keeping them alive until the source completes.
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return task.Task;

            // Invoked once per drain of the source, with the source task as its argument.
            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // A Task cancelled before the source finished never runs the delegate. The
                // registration is released on this early return too.
                if (task.Task.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                // The pool runs the delegate; the draining thread returns right after queuing it.
                Task.Run(() =>
                {
                    try
                    {
                        // arg is the same object the caller passed. The closure captures the
                        // reference, so changes made to it before the pool thread runs are visible
                        // to the delegate.
                        continuation(p_unityTask, arg);
                        task.SetResult(0);
                    }
                    catch (Exception exception)
                    {
                        // Delegate failures fault the returned Task; they are not rethrown to the
                        // thread that drained the source.
                        task.SetException(exception);
                    }
                    finally
                    {
                        register.Dispose();
                    }
                }, cancellationToken);
            }
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。
        /// </summary>
        /// <typeparam name="TArg">需要额外传递给延续操作的参数类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的异步任务将在当前任务继续完成后完成。</returns>
        public Task ContinueToBackground<TArg>(Action<UnityTask<TResult>, TArg> continuation, TArg arg)
        {
            // The generic argument type lets a value-type argument reach the delegate without the
            // boxing the object overload needs.
            return ContinueToBackground<TArg>(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。当指定线程取消时，将尝试取消延续操作。
        /// 需要注意取消此延续任务不会影响自身的执行。
        /// </summary>
        /// <typeparam name="TArg">需要额外传递给延续操作的参数类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的异步任务将在当前任务继续完成后完成。</returns>
        public Task ContinueToBackground<TArg>(Action<UnityTask<TResult>, TArg> continuation, TArg arg, CancellationToken cancellationToken)
        {
            // Completion source for the returned Task. Its outcome is set from the pool thread
            // once the delegate ends.
            var task = new TaskCompletionSource<int>();
            var register = cancellationToken.Register(() => task.SetCanceled());
            // Already-completed source: the wrapper is posted, so even then the delegate runs
            // later, not inside this call.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                // Stored until the source completes. Each stored wrapper runs once, because
                // RunContinuations clears the list after draining it.
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return task.Task;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // A cancelled Task means the delegate is skipped. The TArg value captured by the
                // closure is never used on this path.
                if (task.Task.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                Task.Run(() =>
                {
                    try
                    {
                        // The delegate receives the TArg value captured when this overload was
                        // called, not any later value of the caller's variable.
                        continuation(p_unityTask, arg);
                        task.SetResult(0);
                    }
                    catch (Exception exception)
                    {
                        task.SetException(exception);
                    }
                    finally
                    {
                        // Released whether the delegate returned or threw.
                        register.Dispose();
                    }
                }, cancellationToken);
            }
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。
        /// </summary>
        /// <typeparam name="TArg1">需要额外传递给延续操作的第一个参数的类型。</typeparam>
        /// <typeparam name="TArg2">需要额外传递给延续操作的第二个参数的类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="arg1">需要额外传递给延续操作的参数1。</param>
        /// <param name="arg2">需要额外传递给延续操作的参数2。</param>
        /// <returns>返回的异步任务将在当前任务继续完成后完成。</returns>
        public Task ContinueToBackground<TArg1, TArg2>(Action<UnityTask<TResult>, TArg1, TArg2> continuation, TArg1 arg1, TArg2 arg2)
        {
            // Two extra arguments are passed through unchanged; with CancellationToken.None the
            // returned Task cannot be cancelled.
            return ContinueToBackground<TArg1, TArg2>(continuation, arg1, arg2, CancellationToken.None);
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。当指定线程取消时，将尝试取消延续操作。
        /// 需要注意取消此延续任务不会影响自身的执行。
        /// </summary>
        /// <typeparam name="TArg1">需要额外传递给延续操作的第一个参数的类型。</typeparam>
        /// <typeparam name="TArg2">需要额外传递给延续操作的第二个参数的类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="arg1">需要额外传递给延续操作的参数1。</param>
        /// <param name="arg2">需要额外传递给延续操作的参数2。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <returns>返回的异步任务将在当前任务继续完成后完成。</returns>
        public Task ContinueToBackground<TArg1, TArg2>(Action<UnityTask<TResult>, TArg1, TArg2> continuation, TArg1 arg1, TArg2 arg2, CancellationToken cancellationToken)
        {
            // Same scheme as the single-argument overloads, with both arguments captured by the
            // closures below.
            var task = new TaskCompletionSource<int>();
            var register = cancellationToken.Register(() => task.SetCanceled());
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                // Held in the source's list until completion; the wrapper reads arg1 and arg2 from
                // the closure at run time.
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return task.Task;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // An early cancellation skips the delegate and leaves both captured arguments
                // unused.
                if (task.Task.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                Task.Run(() =>
                {
                    try
                    {
                        // Both arguments are passed in the order they were given.
                        continuation(p_unityTask, arg1, arg2);
                        task.SetResult(0);
                    }
                    catch (Exception exception)
                    {
                        // A thrown exception becomes the returned Task's fault.
                        task.SetException(exception);
                    }
                    finally
                    {
                        register.Dispose();
                    }
                }, cancellationToken);
            }
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。
        /// </summary>
        /// <typeparam name="T">延续操作返回值的类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <returns>返回的异步任务的结果将使用延续操作的返回值。</returns>
        public Task<T> ContinueToBackground<T>(Func<UnityTask<TResult>, T> continuation)
        {
            // The returned Task<T> carries the delegate's return value once the pool thread
            // finishes.
            return ContinueToBackground<T>(continuation, CancellationToken.None);
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。当指定线程取消时，将尝试取消延续操作。
        /// 需要注意取消返回的延续任务不会影响自身的执行。
        /// </summary>
        /// <typeparam name="T">延续操作返回的<see cref="UnityTask{T}"/>的结果类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <returns>
        /// 返回的异步任务将在当前任务继续完成后完成。
        /// 返回的异步任务的结果将使用延续操作的返回值。
        /// </returns>
        public Task<T> ContinueToBackground<T>(Func<UnityTask<TResult>, T> continuation, CancellationToken cancellationToken)
        {
            // TaskCompletionSource<T> holds the return value. For example, if the source completes
            // with 10 and the delegate is t => t.Result * 2, the returned Task<int> completes with
            // 20 on a pool thread.
            var task = new TaskCompletionSource<T>();
            // Cancelling the token before the source finishes cancels the returned Task<T>, and
            // awaiting it then throws TaskCanceledException.
            var register = cancellationToken.Register(() => task.SetCanceled());
            // Completed source: posted. Pending source: stored until the source drains its list.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return task.Task;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // A cancelled Task<T> skips the delegate, so no value is ever produced for it.
                if (task.Task.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                // Everything from the delegate call to setting the outcome happens on the pool
                // thread.
                Task.Run(() =>
                {
                    try
                    {
                        // The value is set directly on the completion source. Code awaiting the
                        // Task<T> may resume on the pool thread, depending on its own context.
                        T result = continuation(p_unityTask);
                        task.SetResult(result);
                    }
                    catch (Exception exception)
                    {
                        // Failures in the delegate fault the Task<T> and are not rethrown to the
                        // draining thread.
                        task.SetException(exception);
                    }
                    finally
                    {
                        register.Dispose();
                    }
                }, cancellationToken);
            }
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。
        /// </summary>
        /// <typeparam name="T">延续操作返回值的类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的异步任务的结果将使用延续操作的返回值。</returns>
        public Task<T> ContinueToBackground<T>(Func<UnityTask<TResult>, object, T> continuation, object arg)
        {
            // The object form of the result-returning pool continuation, forwarding with
            // CancellationToken.None.
            return ContinueToBackground<T>(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。当指定线程取消时，将尝试取消延续操作。
        /// 需要注意取消返回的延续任务不会影响自身的执行。
        /// </summary>
        /// <typeparam name="T">延续操作返回的<see cref="UnityTask{T}"/>的结果类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>
        /// 返回的异步任务将在当前任务继续完成后完成。
        /// 返回的异步任务的结果将使用延续操作的返回值。
        /// </returns>
        public Task<T> ContinueToBackground<T>(Func<UnityTask<TResult>, object, T> continuation, object arg, CancellationToken cancellationToken)
        {
            // Completion source carrying the delegate's return value for the returned Task<T>.
            var task = new TaskCompletionSource<T>();
            var register = cancellationToken.Register(() => task.SetCanceled());
            // Posting when already complete keeps the delegate from running synchronously inside
            // this call.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return task.Task;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // A Task<T> cancelled beforehand never runs the delegate.
                if (task.Task.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                Task.Run(() =>
                {
                    try
                    {
                        // The delegate's return value becomes the Task<T> result.
                        T result = continuation(p_unityTask, arg);
                        task.SetResult(result);
                    }
                    catch (Exception exception)
                    {
                        // The exception is stored on the Task<T>; it surfaces when the Task<T> is
                        // awaited or its Result is read.
                        task.SetException(exception);
                    }
                    finally
                    {
                        register.Dispose();
                    }
                }, cancellationToken);
            }
        }

        /// <summary>
        /// 在一个延续操作中执行分帧并发异步操作。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <returns>返回的任务将在延续操作完成后完成。</returns>
        public UnityTask ContinueWith(Action<UnityTask<TResult>> continuation)
        {
            // Runs the delegate on the thread that drains the source's continuations, with no
            // cancellation.
            return ContinueWith(continuation, CancellationToken.None);
        }

        /// <summary>
        /// 在一个延续操作中执行分帧并发异步操作。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <returns>返回的任务将在分帧并发操作合并后完成。</returns>
        public UnityTask ContinueWith(Action<UnityTask<TResult>> continuation, CancellationToken cancellationToken)
        {
            // Created as UnityTask<int> and returned as plain UnityTask, so callers only see
            // whether it completed, failed or was cancelled.
            var unityTask = new UnityTask<int>();
            // The callback runs on the thread that cancels the token. On a background thread,
            // SetCanceled is posted, so the new task's state and its own continuations change
            // through the scheduler instead of on the pool thread.
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(unityTask.SetCanceled);
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // When the source has already finished, the wrapper is posted. The returned task is
            // always handed back before the delegate runs.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                // A pending source keeps this wrapper until completion. The wrappers then run in
                // the order they were added.
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            // Unlike the background overloads, the delegate is called directly here, on the
            // draining thread, with no thread switch.
            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // If cancellation reached the task before the source finished, the delegate is
                // skipped and the registration is released.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                try
                {
                    // The delegate receives the source task and can read its Result or its failed
                    // or cancelled state.
                    continuation(p_unityTask);
                    // Completing the new task drains its own continuations at once. In
                    // a.ContinueWith(f).ContinueWith(g), with completion on the main thread, g
                    // runs right after f, in the same drain.
                    unityTask.SetResult(0);
                }
                catch (Exception exception)
                {
                    // SetException wraps the thrown exception in an AggregateException with one
                    // inner exception.
                    unityTask.SetException(exception);
                }
                finally
                {
                    // Disposed on the success path and the failure path alike, so the token no
                    // longer refers to the returned task.
                    register.Dispose();
                }
            }
        }

        /// <summary>
        /// 在一个延续操作中执行分帧并发异步操作。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的任务将在延续操作完成后完成。</returns>
        public UnityTask ContinueWith(Action<UnityTask<TResult>, object> continuation, object arg)
        {
            // The object-argument form of the inline continuation, forwarding with
            // CancellationToken.None.
            return ContinueWith(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// 在一个延续操作中执行分帧并发异步操作。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的任务将在分帧并发操作合并后完成。</returns>
        public UnityTask ContinueWith(Action<UnityTask<TResult>, object> continuation, object arg, CancellationToken cancellationToken)
        {
            // The new task is returned as plain UnityTask and completes after the delegate
            // returns.
            var unityTask = new UnityTask<int>();
            // Same thread test as the other ContinueWith overloads: a cancellation from a
            // background thread reaches SetCanceled through a post.
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(unityTask.SetCanceled);
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // A completed source posts the wrapper. A pending one stores it in
            // _continuationActions.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // A cancelled new task skips the delegate, and arg is never used.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                try
                {
                    // Called inline, so long work here runs on the draining thread before the next
                    // stored wrapper starts.
                    continuation(p_unityTask, arg);
                    unityTask.SetResult(0);
                }
                catch (Exception exception)
                {
                    // A delegate failure faults only the new task; the source's state is
                    // unchanged.
                    unityTask.SetException(exception);
                }
                finally
                {
                    register.Dispose();
                }
            }
        }

        /// <summary>
        /// 在一个延续操作中执行分帧并发异步操作。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的任务将在延续操作完成后完成。</returns>
        public UnityTask ContinueWith<TArg>(Action<UnityTask<TResult>, TArg> continuation, TArg arg)
        {
            // Generic form that passes a typed argument without boxing, forwarding with
            // CancellationToken.None.
            return ContinueWith<TArg>(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// 在一个延续操作中执行分帧并发异步操作。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的任务将在分帧并发操作合并后完成。</returns>
        public UnityTask ContinueWith<TArg>(Action<UnityTask<TResult>, TArg> continuation, TArg arg, CancellationToken cancellationToken)
        {
            // The task returned for the typed-argument form; it completes when the delegate
            // returns.
            var unityTask = new UnityTask<int>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    // Posted through a lambda rather than a method group; both forms post the same
                    // SetCanceled call.
                    UnityTaskScheduler.Post(() => unityTask.SetCanceled());
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // Already finished: posted. Pending: stored until the source completes.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // Cancelled beforehand means the delegate never runs.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                try
                {
                    // The typed argument is passed exactly as captured when the continuation was
                    // attached.
                    continuation(p_unityTask, arg);
                    unityTask.SetResult(0);
                }
                catch (Exception exception)
                {
                    // A failure ends up as the AggregateException on the new task.
                    unityTask.SetException(exception);
                }
                finally
                {
                    register.Dispose();
                }
            }
        }

        /// <summary>
        /// 在一个延续操作中执行分帧并发异步操作。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="arg1">需要额外传递给延续操作的参数1。</param>
        /// <param name="arg2">需要额外传递给延续操作的参数2。</param>
        /// <returns>返回的任务将在延续操作完成后完成。</returns>
        public UnityTask ContinueWith<TArg1, TArg2>(Action<UnityTask<TResult>, TArg1, TArg2> continuation, TArg1 arg1, TArg2 arg2)
        {
            // Two typed arguments, forwarded with CancellationToken.None.
            return ContinueWith<TArg1, TArg2>(continuation, arg1, arg2, CancellationToken.None);
        }

        /// <summary>
        /// 在一个延续操作中执行分帧并发异步操作。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <param name="arg1">需要额外传递给延续操作的参数1。</param>
        /// <param name="arg2">需要额外传递给延续操作的参数2。</param>
        /// <returns>返回的任务将在分帧并发操作合并后完成。</returns>
        public UnityTask ContinueWith<TArg1, TArg2>(Action<UnityTask<TResult>, TArg1, TArg2> continuation, TArg1 arg1, TArg2 arg2, CancellationToken cancellationToken)
        {
            // The new task tracks only whether the delegate ran to completion, failed or was
            // cancelled.
            var unityTask = new UnityTask<int>();
            // Cancelling from a pool thread is routed through the scheduler; cancelling from the
            // main thread completes the task directly.
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() => unityTask.SetCanceled());
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // The two paths differ only in timing. In both, the wrapper runs through the scheduler
            // or a drain, never inside this call.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // Early cancellation skips the delegate.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                try
                {
                    // Both captured arguments are passed in their declared order.
                    continuation(p_unityTask, arg1, arg2);
                    unityTask.SetResult(0);
                }
                catch (Exception exception)
                {
                    // The thrown exception is wrapped and stored on the new task.
                    unityTask.SetException(exception);
                }
                finally
                {
                    register.Dispose();
                }
            }
        }

        /// <summary>
        /// 在一个延续操作中执行获取异步结果操作。
        /// </summary>
        /// <typeparam name="T">延续操作返回值的类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <returns>返回的任务会使用延续操作的返回值作为任务结果。</returns>
        public UnityTask<T> ContinueWith<T>(Func<UnityTask<TResult>, T> continuation)
        {
            // Result-returning inline continuation, with no cancellation.
            return ContinueWith<T>(continuation, CancellationToken.None);
        }

        /// <summary>
        /// 在一个延续操作中执行获取异步结果操作。
        /// </summary>
        /// <typeparam name="T">延续操作返回的<see cref="UnityTask{T}"/>的结果类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <returns>返回的任务将在获取异步结果操作合并后完成，并且会使用延续操作的返回值作为任务结果。</returns>
        public UnityTask<T> ContinueWith<T>(Func<UnityTask<TResult>, T> continuation, CancellationToken cancellationToken)
        {
            // UnityTask<T> takes the delegate's return value as its Result.
            var unityTask = new UnityTask<T>();
            // On cancellation the new task completes with Result left at default(T).
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(unityTask.SetCanceled);
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // Posting for a completed source means the new task is still pending when the caller
            // receives it.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                // Stored wrappers see the source task as their argument, so the delegate can read
                // the source's Result.
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // A cancelled task never calls the delegate, so Result stays default(T).
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                try
                {
                    // For example, if the source completes with 3 and the delegate is t =>
                    // t.Result + 1, the wrapper runs inline and the new task's Result becomes 4.
                    T result = continuation(p_unityTask);
                    // SetResult also drains the new task's own continuations inline when called on
                    // the main thread.
                    unityTask.SetResult(result);
                }
                catch (Exception exception)
                {
                    // On failure the new task's Result stays default(T) and its exception holds
                    // the wrapped error.
                    unityTask.SetException(exception);
                }
                finally
                {
                    register.Dispose();
                }
            }
        }

        /// <summary>
        /// 在一个延续操作中执行获取异步结果操作。
        /// </summary>
        /// <typeparam name="T">延续操作返回值的类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的任务会使用延续操作的返回值作为任务结果。</returns>
        public UnityTask<T> ContinueWith<T>(Func<UnityTask<TResult>, object, T> continuation, object arg)
        {
            // Object-argument form of the result-returning inline continuation.
            return ContinueWith<T>(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// 在一个延续操作中执行获取异步结果操作。
        /// </summary>
        /// <typeparam name="T">延续操作返回的<see cref="UnityTask{T}"/>的结果类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的任务将在获取异步结果操作合并后完成，并且会使用延续操作的返回值作为任务结果。</returns>
        public UnityTask<T> ContinueWith<T>(Func<UnityTask<TResult>, object, T> continuation, object arg, CancellationToken cancellationToken)
        {
            // The new task gets the delegate's return value, computed with the extra argument.
            var unityTask = new UnityTask<T>();
            // The same cancellation routing as the other overloads; it does not touch the source
            // task.
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(unityTask.SetCanceled);
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // Completed source: post. Pending: store in the list.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // Cancellation seen before running skips the delegate.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                try
                {
                    // The delegate runs inline and its return value becomes the new task's Result.
                    T result = continuation(p_unityTask, arg);
                    unityTask.SetResult(result);
                }
                catch (Exception exception)
                {
                    // A thrown exception faults the new task, leaving Result at default(T).
                    unityTask.SetException(exception);
                }
                finally
                {
                    register.Dispose();
                }
            }
        }

        /// <summary>
        /// 在一个延续操作中执行分帧并发异步操作。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <returns>返回的任务将使用延续操作返回的任务作为任务结果。</returns>
        public UnityTask<UnityTask> ContinueWith(Func<UnityTask<TResult>, UnityTask> continuation)
        {
            // The delegate starts its own UnityTask, and this overload returns a task that carries
            // it.
            return ContinueWith(continuation, CancellationToken.None);
        }

        /// <summary>
        /// 在一个延续操作中执行分帧并发异步操作。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <returns>返回的任务将在分帧并发操作合并后完成。</returns>
        public UnityTask<UnityTask> ContinueWith(Func<UnityTask<TResult>, UnityTask> continuation, CancellationToken cancellationToken)
        {
            // The outer task's Result is the inner UnityTask. The outer task completes once the
            // delegate returns, not when the inner task finishes, so callers chain onto Result to
            // follow the inner work.
            var unityTask = new UnityTask<UnityTask>();
            // Cancelling only affects the outer task. An inner task already returned by the
            // delegate is not cancelled by this token.
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(unityTask.SetCanceled);
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // The completed-source path posts the wrapper, so the delegate always starts after
            // this method returns.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // If the outer task is already cancelled, the delegate is not called and no inner
                // task is created.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                try
                {
                    // If the delegate returns null, the outer task completes successfully with a
                    // null Result.
                    UnityTask result = continuation(p_unityTask);
                    // Stores the inner task as Result without waiting for it.
                    unityTask.SetResult(result);
                }
                catch (Exception exception)
                {
                    // Only a throw from the delegate call itself faults the outer task; a failure
                    // inside the inner task later does not.
                    unityTask.SetException(exception);
                }
                finally
                {
                    register.Dispose();
                }
            }
        }

        /// <summary>
        /// 在一个延续操作中执行分帧并发异步操作。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的任务将使用延续操作返回的任务作为任务结果。</returns>
        public UnityTask<UnityTask> ContinueWith(Func<UnityTask<TResult>, object, UnityTask> continuation, object arg)
        {
            // Object-argument form of the overload that returns an inner UnityTask.
            return ContinueWith(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// 在一个延续操作中执行分帧并发异步操作
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的任务将在分帧并发操作合并后完成。</returns>
        public UnityTask<UnityTask> ContinueWith(Func<UnityTask<TResult>, object, UnityTask> continuation, object arg, CancellationToken cancellationToken)
        {
            // The outer task holds the inner UnityTask the delegate returns.
            var unityTask = new UnityTask<UnityTask>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(unityTask.SetCanceled);
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // Posted or stored, as in the other overloads.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // A cancelled outer task skips creating the inner task.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                try
                {
                    // The inner task is stored as Result once the delegate returns, whatever the
                    // inner task's own state.
                    UnityTask result = continuation(p_unityTask, arg);
                    unityTask.SetResult(result);
                }
                catch (Exception exception)
                {
                    // Failures in the delegate call fault the outer task only.
                    unityTask.SetException(exception);
                }
                finally
                {
                    register.Dispose();
                }
            }
        }

        /// <summary>
        /// 在一个延续操作中执行分帧并发异步操作。
        /// </summary>
        /// <typeparam name="T">延续操作返回的<see cref="UnityTask{T}"/>的结果类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <returns>返回的任务将使用延续操作的返回值作为任务结果。</returns>
        public UnityTask<UnityTask<T>> ContinueWith<T>(Func<UnityTask<TResult>, UnityTask<T>> continuation)
        {
            // Like the plain UnityTask form, but the inner task carries a typed result.
            return ContinueWith<T>(continuation, CancellationToken.None);
        }

        /// <summary>
        /// 在一个延续操作中执行分帧并发异步操作。
        /// </summary>
        /// <typeparam name="T">延续操作返回的<see cref="UnityTask{T}"/>的结果类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <returns>返回的任务将在分帧并发操作合并后完成，并且将使用延续操作的返回值作为任务结果。</returns>
        public UnityTask<UnityTask<T>> ContinueWith<T>(Func<UnityTask<TResult>, UnityTask<T>> continuation, CancellationToken cancellationToken)
        {
            // The outer task's Result is the inner UnityTask<T>. The caller reaches T through
            // Result.Result after the inner task finishes.
            var unityTask = new UnityTask<UnityTask<T>>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(unityTask.SetCanceled);
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // The already-complete path posts, so the delegate never runs during this call.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // A cancelled outer task means the delegate is never called.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                try
                {
                    // The inner UnityTask<T> is captured as soon as the delegate returns it.
                    UnityTask<T> result = continuation(p_unityTask);
                    unityTask.SetResult(result);
                }
                catch (Exception exception)
                {
                    // A throw while creating the inner task faults the outer task.
                    unityTask.SetException(exception);
                }
                finally
                {
                    register.Dispose();
                }
            }
        }

        /// <summary>
        /// 在一个延续操作中执行分帧并发异步操作。
        /// </summary>
        /// <typeparam name="T">延续操作返回的<see cref="UnityTask{T}"/>的结果类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的任务将使用延续操作的返回值作为任务结果。</returns>
        public UnityTask<UnityTask<T>> ContinueWith<T>(Func<UnityTask<TResult>, object, UnityTask<T>> continuation, object arg)
        {
            // Object-argument form of the overload that returns an inner UnityTask<T>.
            return ContinueWith<T>(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// 在一个延续操作中执行分帧并发异步操作。
        /// </summary>
        /// <typeparam name="T">延续操作返回的<see cref="UnityTask{T}"/>的结果类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <returns>返回的任务将在分帧并发操作合并后完成，并且将使用延续操作的返回值作为任务结果。</returns>
        public UnityTask<UnityTask<T>> ContinueWith<T>(Func<UnityTask<TResult>, object, UnityTask<T>> continuation, object arg, CancellationToken cancellationToken)
        {
            // The outer task wraps the inner UnityTask<T>, as in the form without an argument.
            var unityTask = new UnityTask<UnityTask<T>>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(unityTask.SetCanceled);
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // Completed source: post. Pending: store.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // Skipped when the outer task is already cancelled.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                try
                {
                    // The extra argument goes to the delegate that builds the inner task.
                    UnityTask<T> result = continuation(p_unityTask, arg);
                    unityTask.SetResult(result);
                }
                catch (Exception exception)
                {
                    // Only the delegate's own throw is recorded here.
                    unityTask.SetException(exception);
                }
                finally
                {
                    register.Dispose();
                }
            }
        }

        /// <summary>
        /// 在一个延续操作中执行协程。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <returns>返回的任务将在协程运行结束后完成。</returns>
        public UnityTask ContinueWith(Func<UnityTask<TResult>, IEnumerator> continuation)
        {
            // A lambda that returns IEnumerator with no type argument binds here. C# prefers this
            // non-generic overload over ContinueWith<T>(Func<..., T>) with T inferred as
            // IEnumerator.
            return ContinueWith(continuation, CancellationToken.None);
        }

        /// <summary>
        /// 在一个延续操作中执行协程。
        /// 协程返回的<see cref="WaitForBackgroundThread"/>指令可以将协程保持在线程池中。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <returns>返回的任务将在协程运行结束后完成。</returns>
        public UnityTask ContinueWith(Func<UnityTask<TResult>, IEnumerator> continuation, CancellationToken cancellationToken)
        {
            // Returned as plain UnityTask. It completes when the scheduler reports that the
            // coroutine has ended.
            var unityTask = new UnityTask<int>();
            // The registration stays active while the coroutine runs, so cancelling mid-run still
            // reaches SetCanceled.
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(unityTask.SetCanceled);
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // When the source has finished, the wrapper is posted. The coroutine is created only
            // when that post runs.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // A task cancelled before the source finished never creates the coroutine.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                // Calling the delegate creates the enumerator on the draining thread, and Post
                // schedules it. The value Post returns is kept in HashCode. SetCanceled checks
                // _hashCode and, if it is not empty, cancels through UnityTaskScheduler.Cancel, so
                // cancelling the task also reaches the scheduled coroutine.
                IEnumerator routine;
                try
                {
                    routine = continuation(p_unityTask);
                }
                catch (Exception exception)
                {
                    unityTask.SetException(exception);
                    register.Dispose();
                    return;
                }
                unityTask.HashCode = UnityTaskScheduler.Post(routine, _ =>
                {
                    // The coroutine's result value is ignored; the task only records that the
                    // coroutine ended.
                    unityTask.SetResult(0);
                    // Released only when the coroutine ends, so the token stays registered for the
                    // whole run.
                    register.Dispose();
                });
            }
        }

        /// <summary>
        /// 在一个延续操作中执行协程。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的任务将在协程运行结束后完成。</returns>
        public UnityTask ContinueWith(Func<UnityTask<TResult>, object, IEnumerator> continuation, object arg)
        {
            // Object-argument form of the coroutine continuation.
            return ContinueWith(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// 在一个延续操作中执行协程。
        /// 协程返回的<see cref="WaitForBackgroundThread"/>指令可以将协程保持在线程池中。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的任务将在协程运行结束后完成。</returns>
        public UnityTask ContinueWith(Func<UnityTask<TResult>, object, IEnumerator> continuation, object arg, CancellationToken cancellationToken)
        {
            // Completes when the coroutine built with the extra argument finishes.
            var unityTask = new UnityTask<int>();
            // A cancellation from a background thread is posted, matching how the coroutine's own
            // completion reaches this task through the scheduler.
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(unityTask.SetCanceled);
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // Completed source: post. Pending: store.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // Early cancellation means the enumerator is never created.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                // The handle from Post is kept so SetCanceled can cancel this coroutine through
                // the scheduler.
                IEnumerator routine;
                try
                {
                    routine = continuation(p_unityTask, arg);
                }
                catch (Exception exception)
                {
                    unityTask.SetException(exception);
                    register.Dispose();
                    return;
                }
                unityTask.HashCode = UnityTaskScheduler.Post(routine, _ =>
                {
                    // The coroutine's end completes the task. The callback's object value is not
                    // used in this non-generic form.
                    unityTask.SetResult(0);
                    register.Dispose();
                });
            }
        }

        /// <summary>
        /// 在一个延续操作中执行协程。
        /// </summary>
        /// <typeparam name="T">协程结果的类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <returns>返回的任务将在协程运行结束后完成。</returns>
        public UnityTask<T> ContinueWith<T>(Func<UnityTask<TResult>, IEnumerator> continuation)
        {
            // T appears only in the return type, so it must be given explicitly, for example
            // ContinueWith<int>(t => Routine(t)).
            return ContinueWith<T>(continuation, CancellationToken.None);
        }

        /// <summary>
        /// 在一个延续操作中执行协程。
        /// 协程返回的<see cref="WaitForBackgroundThread"/>指令可以将协程保持在线程池中。
        /// </summary>
        /// <typeparam name="T">延续操作返回的<see cref="UnityTask{T}"/>的结果类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <returns>返回的任务将在协程运行结束后完成。</returns>
        public UnityTask<T> ContinueWith<T>(Func<UnityTask<TResult>, IEnumerator> continuation, CancellationToken cancellationToken)
        {
            // UnityTask<T> takes the coroutine's result object, cast to T, as its Result.
            var unityTask = new UnityTask<T>();
            // Cancelling the token completes the task with Result at default(T).
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(unityTask.SetCanceled);
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // Posted or stored, as in the other overloads.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // A cancelled task never starts the coroutine.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                // The scheduler hands the coroutine's result back as object, and the callback
                // converts it to T.
                IEnumerator routine;
                try
                {
                    routine = continuation(p_unityTask);
                }
                catch (Exception exception)
                {
                    unityTask.SetException(exception);
                    register.Dispose();
                    return;
                }
                unityTask.HashCode = UnityTaskScheduler.Post(routine, result =>
                {
                    try
                    {
                        // The cast can fail. A string result with T as int throws
                        // InvalidCastException, and a null result with a value-type T throws
                        // NullReferenceException when unboxed; either one becomes the task's
                        // exception.
                        unityTask.SetResult((T)result);
                    }
                    catch (Exception exception)
                    {
                        unityTask.SetException(exception);
                    }
                    finally
                    {
                        // Released in finally, whether the cast succeeded or not.
                        register.Dispose();
                    }
                });
            }
        }

        /// <summary>
        /// 在一个延续操作中执行协程。
        /// </summary>
        /// <typeparam name="T">协程结果的类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的任务将在协程运行结束后完成。</returns>
        public UnityTask<T> ContinueWith<T>(Func<UnityTask<TResult>, object, IEnumerator> continuation, object arg)
        {
            // Object-argument form of the typed coroutine continuation; T must still be given
            // explicitly.
            return ContinueWith<T>(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// 在一个延续操作中执行协程。
        /// 协程返回的<see cref="WaitForBackgroundThread"/>指令可以将协程保持在线程池中。
        /// </summary>
        /// <typeparam name="T">延续操作返回的<see cref="UnityTask{T}"/>的结果类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的任务将在协程运行结束后完成。</returns>
        public UnityTask<T> ContinueWith<T>(Func<UnityTask<TResult>, object, IEnumerator> continuation, object arg, CancellationToken cancellationToken)
        {
            // Typed result task for a coroutine built with an extra argument.
            var unityTask = new UnityTask<T>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(unityTask.SetCanceled);
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // Completed source: post. Pending: store.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // Early cancellation skips creating the enumerator.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                // The Post handle allows SetCanceled to cancel the coroutine later.
                IEnumerator routine;
                try
                {
                    routine = continuation(p_unityTask, arg);
                }
                catch (Exception exception)
                {
                    unityTask.SetException(exception);
                    register.Dispose();
                    return;
                }
                unityTask.HashCode = UnityTaskScheduler.Post(routine, result =>
                {
                    try
                    {
                        // The object result is cast to T. A mismatched type or a null value for a
                        // value-type T faults the task instead of completing it.
                        unityTask.SetResult((T)result);
                    }
                    catch (Exception exception)
                    {
                        unityTask.SetException(exception);
                    }
                    finally
                    {
                        register.Dispose();
                    }
                });
            }
        }

        /// <summary>
        /// 在一个延续操作中启动线程池异步操作。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <returns>返回的任务将使用延续操作的返回值作为任务结果。</returns>
        public UnityTask<Task> ContinueWith(Func<UnityTask<TResult>, Task> continuation)
        {
            // A lambda returning a Task, including an async lambda, binds here rather than to
            // ContinueWith<T> with T inferred as Task, because C# prefers the non-generic
            // overload.
            return ContinueWith(continuation, CancellationToken.None);
        }
        
        /// <summary>
        /// 在一个延续操作中启动线程池异步操作。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <returns>返回的任务将在延续操作完成后完成，并且将使用延续操作的返回值作为任务结果。</returns>
        public UnityTask<Task> ContinueWith(Func<UnityTask<TResult>, Task> continuation, CancellationToken cancellationToken)
        {
            // Result is the Task the delegate started. This UnityTask completes once the delegate
            // returns, not when that Task finishes.
            var unityTask = new UnityTask<Task>();
            // Cancelling the token cancels only this wrapper; it never reaches the Task the
            // delegate started.
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() => unityTask.SetCanceled());
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // Posted when the source has already finished, so the delegate starts after this
            // method returns.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // Skipped when already cancelled, so no Task is started.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                try
                {
                    // The delegate is called inline. An async lambda runs synchronously up to its
                    // first incomplete await before returning its Task.
                    Task result = continuation(p_unityTask);
                    // Stores the started Task as Result without awaiting it. Callers await Result
                    // to learn its outcome.
                    unityTask.SetResult(result);
                }
                catch (Exception exception)
                {
                    // Only a synchronous throw from the delegate lands here. A failure inside the
                    // returned Task stays in that Task.
                    unityTask.SetException(exception);
                }
                finally
                {
                    register.Dispose();
                }
            }
        }

        /// <summary>
        /// 在一个延续操作中启动线程池异步操作。
        /// </summary>
        /// <typeparam name="T">延续操作返回的<see cref="Task{T}"/>的结果类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <returns>返回的任务将使用延续操作的返回值作为任务结果。</returns>
        public UnityTask<Task<T>> ContinueWith<T>(Func<UnityTask<TResult>, Task<T>> continuation)
        {
            // Typed form of the Task-returning continuation; Result is the Task<T> the delegate
            // started.
            return ContinueWith<T>(continuation, CancellationToken.None);
        }

        /// <summary>
        /// 在一个延续操作中启动线程池异步操作。
        /// </summary>
        /// <typeparam name="T">延续操作返回的<see cref="Task{T}"/>的结果类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <returns>返回的任务将在延续操作完成后完成，并且将使用延续操作的返回值作为任务结果。</returns>
        public UnityTask<Task<T>> ContinueWith<T>(Func<UnityTask<TResult>, Task<T>> continuation, CancellationToken cancellationToken)
        {
            // Result is the Task<T> the delegate returned. For example, a delegate returning
            // Task.FromResult(5) makes Result a completed Task<int> holding 5.
            var unityTask = new UnityTask<Task<T>>();
            // Cancelling only affects this wrapper, not the Task<T> already started.
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() => unityTask.SetCanceled());
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // Posted or stored, as in the other overloads.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // A cancelled wrapper starts no Task<T>.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                try
                {
                    // The Task<T> is captured as soon as the delegate returns it, complete or not.
                    Task<T> result = continuation(p_unityTask);
                    unityTask.SetResult(result);
                }
                catch (Exception exception)
                {
                    // Only synchronous throws from the delegate fault this wrapper.
                    unityTask.SetException(exception);
                }
                finally
                {
                    register.Dispose();
                }
            }
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <returns>返回的异步任务将在当前任务继续完成后完成。</returns>
        public UnityTask ContinueWithBackground(Action<UnityTask<TResult>> continuation)
        {
            // The delegate runs on the pool, but the returned UnityTask changes state through the
            // scheduler. Forwards with CancellationToken.None.
            return ContinueWithBackground(continuation, CancellationToken.None);
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。当指定线程取消时，将尝试取消延续操作。
        /// 需要注意取消返回的延续任务不会影响自身的执行。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <returns>
        /// 返回的异步任务将在当前任务继续完成后完成。
        /// </returns>
        public UnityTask ContinueWithBackground(Action<UnityTask<TResult>> continuation, CancellationToken cancellationToken)
        {
            // Plain UnityTask completed by a posted SetResult or SetException after the pool work
            // ends.
            var unityTask = new UnityTask<int>();
            // Same cancellation routing as ContinueWith: a cancel from a pool thread is posted,
            // and one from the main thread applies directly.
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(unityTask.SetCanceled);
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // Completed source: post. Pending: store.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // A task cancelled before the source finished never queues pool work.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                // Unlike ContinueToBackground, the token is not passed to Task.Run. Once past this
                // check, the delegate is queued to run.
                Task.Run(() =>
                {
                    try
                    {
                        // Runs on a pool thread with the source task as argument; its Result can
                        // be read there.
                        continuation(p_unityTask);
                        // The outcome is posted, so this task and its continuations change state
                        // through the scheduler and not on the pool thread.
                        UnityTaskScheduler.Post(() => unityTask.SetResult(0));
                    }
                    catch (Exception exception)
                    {
                        // The exception is captured in the posted lambda and stored, wrapped, when
                        // the post runs.
                        UnityTaskScheduler.Post(() => unityTask.SetException(exception));
                    }
                    finally
                    {
                        // Runs on the pool thread right after posting, which can be before the
                        // posted SetResult or SetException has run.
                        register.Dispose();
                    }
                });
            }
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的异步任务将在当前任务继续完成后完成。</returns>
        public UnityTask ContinueWithBackground(Action<UnityTask<TResult>, object> continuation, object arg)
        {
            // Object-argument form of the pool continuation that reports back through the
            // scheduler.
            return ContinueWithBackground(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。当指定线程取消时，将尝试取消延续操作。
        /// 需要注意取消返回的延续任务不会影响自身的执行。
        /// </summary>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>
        /// 返回的异步任务将在当前任务继续完成后完成。
        /// </returns>
        public UnityTask ContinueWithBackground(Action<UnityTask<TResult>, object> continuation, object arg, CancellationToken cancellationToken)
        {
            // Returned as plain UnityTask and completed through a post once the pool work ends.
            var unityTask = new UnityTask<int>();
            // A cancel from a background thread is posted; from the main thread it applies at
            // once.
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(unityTask.SetCanceled);
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // Completed source: post. Pending: store.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // Already cancelled: no pool work is queued.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                // The delegate runs on the pool, and only its outcome returns through the
                // scheduler.
                Task.Run(() =>
                {
                    try
                    {
                        continuation(p_unityTask, arg);
                        // Success is posted rather than set on the pool thread.
                        UnityTaskScheduler.Post(() => unityTask.SetResult(0));
                    }
                    catch (Exception exception)
                    {
                        // Failure is posted and then wrapped in an AggregateException by
                        // SetException.
                        UnityTaskScheduler.Post(() => unityTask.SetException(exception));
                    }
                    finally
                    {
                        // Disposed on the pool thread after the outcome is posted.
                        register.Dispose();
                    }
                });
            }
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。
        /// </summary>
        /// <typeparam name="TArg">需要额外传递给延续操作的参数类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的异步任务将在当前任务继续完成后完成。</returns>
        public UnityTask ContinueWithBackground<TArg>(Action<UnityTask<TResult>, TArg> continuation, TArg arg)
        {
            // Typed-argument form of the pool continuation reported through the scheduler.
            return ContinueWithBackground<TArg>(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。当指定线程取消时，将尝试取消延续操作。
        /// 需要注意取消返回的延续任务不会影响自身的执行。
        /// </summary>
        /// <typeparam name="TArg">需要额外传递给延续操作的参数类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>
        /// 返回的异步任务将在当前任务继续完成后完成。
        /// </returns>
        public UnityTask ContinueWithBackground<TArg>(Action<UnityTask<TResult>, TArg> continuation, TArg arg, CancellationToken cancellationToken)
        {
            // The new task completes through a post after the delegate runs on the pool.
            var unityTask = new UnityTask<int>();
            // Routed the same way as the other overloads: posted from a background thread, direct
            // otherwise.
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(unityTask.SetCanceled);
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // Completed source: post. Pending: store.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // If cancelled already, the pool delegate is never queued.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                Task.Run(() =>
                {
                    try
                    {
                        // The typed argument captured at call time is handed to the delegate on
                        // the pool thread.
                        continuation(p_unityTask, arg);
                        UnityTaskScheduler.Post(() => unityTask.SetResult(0));
                    }
                    catch (Exception exception)
                    {
                        // The exception reaches the task only when the posted lambda runs.
                        UnityTaskScheduler.Post(() => unityTask.SetException(exception));
                    }
                    finally
                    {
                        register.Dispose();
                    }
                });
            }
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。
        /// </summary>
        /// <typeparam name="TArg1">需要额外传递给延续操作的第一个参数的类型。</typeparam>
        /// <typeparam name="TArg2">需要额外传递给延续操作的第二个参数的类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="arg1">需要额外传递给延续操作的参数1。</param>
        /// <param name="arg2">需要额外传递给延续操作的参数2。</param>
        /// <returns>返回的异步任务将在当前任务继续完成后完成。</returns>
        public UnityTask ContinueWithBackground<TArg1, TArg2>(Action<UnityTask<TResult>, TArg1, TArg2> continuation, TArg1 arg1, TArg2 arg2)
        {
            // Two-argument pool continuation; the outcome comes back through the scheduler.
            return ContinueWithBackground<TArg1, TArg2>(continuation, arg1, arg2, CancellationToken.None);
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。当指定线程取消时，将尝试取消延续操作。
        /// 需要注意取消返回的延续任务不会影响自身的执行。
        /// </summary>
        /// <typeparam name="TArg1">需要额外传递给延续操作的第一个参数的类型。</typeparam>
        /// <typeparam name="TArg2">需要额外传递给延续操作的第二个参数的类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="arg1">需要额外传递给延续操作的参数1。</param>
        /// <param name="arg2">需要额外传递给延续操作的参数2。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <returns>
        /// 返回的异步任务将在当前任务继续完成后完成。
        /// </returns>
        public UnityTask ContinueWithBackground<TArg1, TArg2>(Action<UnityTask<TResult>, TArg1, TArg2> continuation, TArg1 arg1, TArg2 arg2, CancellationToken cancellationToken)
        {
            // Completes via a post once the pool delegate returns or throws.
            var unityTask = new UnityTask<int>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(unityTask.SetCanceled);
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // Completed source: post. Pending: store.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // Skips the pool work when already cancelled.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                Task.Run(() =>
                {
                    try
                    {
                        // Both captured arguments go to the delegate on the pool thread.
                        continuation(p_unityTask, arg1, arg2);
                        UnityTaskScheduler.Post(() => unityTask.SetResult(0));
                    }
                    catch (Exception exception)
                    {
                        // A thrown exception is posted back and stored on the task.
                        UnityTaskScheduler.Post(() => unityTask.SetException(exception));
                    }
                    finally
                    {
                        register.Dispose();
                    }
                });
            }
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。
        /// </summary>
        /// <typeparam name="T">延续操作返回值的类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <returns>返回的异步任务的结果将使用延续操作的返回值。</returns>
        public UnityTask<T> ContinueWithBackground<T>(Func<UnityTask<TResult>, T> continuation)
        {
            // Result-returning pool continuation whose value reaches the UnityTask<T> through the
            // scheduler.
            return ContinueWithBackground<T>(continuation, CancellationToken.None);
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。当指定线程取消时，将尝试取消延续操作。
        /// 需要注意取消返回的延续任务不会影响自身的执行。
        /// </summary>
        /// <typeparam name="T">延续操作返回的<see cref="UnityTask{T}"/>的结果类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <returns>
        /// 返回的异步任务将在当前任务继续完成后完成。
        /// 返回的异步任务的结果将使用延续操作的返回值。
        /// </returns>
        public UnityTask<T> ContinueWithBackground<T>(Func<UnityTask<TResult>, T> continuation, CancellationToken cancellationToken)
        {
            // Result is set only when the posted SetResult runs. Until then it reads default(T),
            // even though the pool work has finished.
            var unityTask = new UnityTask<T>();
            // Cancelling the token completes the task with Result left at default(T).
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(unityTask.SetCanceled);
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // Completed source: post. Pending: store.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // A cancelled task never queues the computation.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                Task.Run(() =>
                {
                    try
                    {
                        // Computed on the pool thread from the source task.
                        T result = continuation(p_unityTask);
                        // The value is captured by the posted lambda. For example, a pool
                        // computation returning 7 becomes Result 7 only once the scheduler runs
                        // this post.
                        UnityTaskScheduler.Post(() => unityTask.SetResult(result));
                    }
                    catch (Exception exception)
                    {
                        // Failure is posted back; the task's Result stays default(T).
                        UnityTaskScheduler.Post(() => unityTask.SetException(exception));
                    }
                    finally
                    {
                        register.Dispose();
                    }
                });
            }
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。
        /// </summary>
        /// <typeparam name="T">延续操作返回值的类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>返回的异步任务的结果将使用延续操作的返回值。</returns>
        public UnityTask<T> ContinueWithBackground<T>(Func<UnityTask<TResult>, object, T> continuation, object arg)
        {
            // Object-argument form of the result-returning pool continuation.
            return ContinueWithBackground<T>(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// 为任务创建一个线程池中执行的延续操作。当指定线程取消时，将尝试取消延续操作。
        /// 需要注意取消返回的延续任务不会影响自身的执行。
        /// </summary>
        /// <typeparam name="T">延续操作返回的<see cref="UnityTask{T}"/>的结果类型。</typeparam>
        /// <param name="continuation">用于延续的操作。</param>
        /// <param name="cancellationToken">可用于取消延续操作的线程取消标记。</param>
        /// <param name="arg">需要额外传递给延续操作的参数。</param>
        /// <returns>
        /// 返回的异步任务将在当前任务继续完成后完成。
        /// 返回的异步任务的结果将使用延续操作的返回值。
        /// </returns>
        public UnityTask<T> ContinueWithBackground<T>(Func<UnityTask<TResult>, object, T> continuation, object arg, CancellationToken cancellationToken)
        {
            // Typed result task filled in by a post after the pool computation.
            var unityTask = new UnityTask<T>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(unityTask.SetCanceled);
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // Completed source: post. Pending: store.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => Continuation(this));
            }
            else
            {
                _continuationActions.Add(p_unityTask => Continuation((UnityTask<TResult>)p_unityTask));
            }
            return unityTask;

            void Continuation(UnityTask<TResult> p_unityTask)
            {
                // Skipped when already cancelled, so no pool thread is used.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                Task.Run(() =>
                {
                    try
                    {
                        // The extra argument is read on the pool thread, so the delegate sees the
                        // object's state at that moment.
                        T result = continuation(p_unityTask, arg);
                        UnityTaskScheduler.Post(() => unityTask.SetResult(result));
                    }
                    catch (Exception exception)
                    {
                        // The exception is posted back and stored once the scheduler runs the
                        // post.
                        UnityTaskScheduler.Post(() => unityTask.SetException(exception));
                    }
                    finally
                    {
                        register.Dispose();
                    }
                });
            }
        }
        #endregion

        /// <summary>
        /// 获取异步任务结果。
        /// </summary>
        public TResult Result { get { return _result; } }

        /// <summary>
        /// Reached from the cancellation callbacks, either directly or through a post. It completes
        /// the task as cancelled, with Result left at default.
        /// </summary>
        internal void SetCanceled()
        {
            // _hashCode is only set once a coroutine overload has posted a coroutine for this
            // task. Cancelling it here stops that scheduled coroutine along with the task.
            if (!string.IsNullOrEmpty(_hashCode))
            {
                UnityTaskScheduler.Cancel(_hashCode);
            }
            // _isCompleted is set before RunContinuations. A ContinueWith call made from inside a
            // running wrapper then takes the post branch and never adds to the list being
            // iterated.
            _isCompleted = true;
            _isCanceled = true;
            // Continuations still run on cancellation, so chained tasks see this task as cancelled
            // instead of waiting forever.
            RunContinuations();
        }

        /// <summary>
        /// Marks success and stores the value. _result is written before RunContinuations, so
        /// wrappers read the new Result.
        /// </summary>
        internal void SetResult(TResult result)
        {
            // Set before the continuations run, for the same reason as in SetCanceled: attaches
            // made during the drain are posted, not added to the list.
            _isCompleted = true;
            _result = result;
            RunContinuations();
        }

        /// <summary>
        /// Used by the continuation wrappers when a delegate throws.
        /// </summary>
        internal void SetException(Exception exception)
        {
            _isCompleted = true;
            // Wraps a single exception. For example, an InvalidOperationException from a delegate
            // becomes an AggregateException whose InnerExceptions holds that one entry.
            _exception = new AggregateException(exception);
            RunContinuations();
        }

        /// <summary>
        /// For callers that already hold an AggregateException. It is stored as given, not wrapped
        /// a second time.
        /// </summary>
        internal void SetException(AggregateException exception)
        {
            _isCompleted = true;
            _exception = exception;
            // Draining follows the same rule for every outcome, so wrappers see the fault and
            // forward it to their own tasks.
            RunContinuations();
        }

        /// <summary>
        /// Runs each stored wrapper once, in the order they were added, then empties the list so a
        /// later call finds nothing to rerun.
        /// </summary>
        private void RunContinuations()
        {
            // Thread-pool threads are background threads, so this branch covers completions set
            // from pool work. The wrappers are then posted instead of run on the pool thread.
            if (Thread.CurrentThread.IsBackground)
            {
                // A copy is needed because the list is cleared just below, before the posted
                // action runs. Without it, the post would find an empty list and no wrapper would
                // run.
                List<Action<UnityTask>> continueActions = _continuationActions.ToList();
                UnityTaskScheduler.Post(() =>
                {
                    // Each wrapper receives this task, which is why the casts to
                    // UnityTask<TResult> in the overloads succeed.
                    continueActions.ForEach(p => p.Invoke(this));
                });
                _continuationActions.Clear();
            }
            else
            {
                // On the main thread the wrappers run inline in registration order. With two
                // ContinueWith calls made before completion, the first delegate finishes, and its
                // own task's continuations drain, before the second starts.
                _continuationActions.ForEach(p => p.Invoke(this));
                // Clearing drops the references to the wrappers and their captured state once they
                // have all run.
                _continuationActions.Clear();
            }
        }
    }
}
