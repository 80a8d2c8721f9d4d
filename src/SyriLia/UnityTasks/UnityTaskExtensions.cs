/*
 * Converts between the main-thread UnityTask type and ordinary .NET Tasks, collapses a task whose
 * result is itself a task into a single task, and runs follow-up work (actions, functions, nested
 * tasks or coroutines) through UnityTaskScheduler once a Task finishes. Every method has the same
 * shape: it creates a fresh result object (a UnityTask or a TaskCompletionSource), hooks a
 * continuation onto the source, and later completes the result with the source's fault,
 * cancellation or value, checked in that order. Whenever a UnityTask is completed from a Task
 * continuation, which may run on a pool thread, the completion first goes through
 * UnityTaskScheduler.Post. The ContinueToForeground methods return nested tasks that the Unwrap
 * overloads at the top can flatten, and they share one cancellation scheme built on a token
 * registration that is disposed once the work ends.
 */
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;

namespace SyriLia.UnityTasks
{
    /// <summary>
    /// Static extension class with no fields, so the only state is what each call creates and
    /// captures in its closures, and calls on different tasks never share anything.
    /// </summary>
    public static class UnityTaskExtensions
    {
        /// <summary>
        /// Returns one task that finishes only after both the outer UnityTask and the inner
        /// UnityTask it yields have finished. The proxy takes the outcome of the first stage that
        /// fails or is cancelled. Example: if the outer task succeeds with an inner task that later
        /// faults, the proxy faults with the inner exception. If the outer task is cancelled, the
        /// inner one is never looked at and the proxy is cancelled straight away.
        /// </summary>
        public static UnityTask Unwrap(this UnityTask<UnityTask> p_unityTask)
        {
            // The proxy is a UnityTask<int> that is completed with 0 on success and returned
            // through its UnityTask type, so callers observe only whether it succeeded, faulted or
            // was cancelled.
            var proxyUnityTask = new UnityTask<int>();
            p_unityTask.ContinueWith(t =>
            {
                // Fault is tested first, then cancellation. Only the last branch reads t.Result,
                // so the inner task is never requested from an outer task that did not succeed.
                if (t.IsFaulted)
                {
                    proxyUnityTask.SetException(t.Exception);
                }
                else if (t.IsCanceled)
                {
                    proxyUnityTask.SetCanceled();
                }
                else
                {
                    // The inner task only exists once the outer one has succeeded, so its
                    // continuation can only be attached here, inside the outer continuation. Both
                    // sides are UnityTasks, so no Post is made between the two stages.
                    t.Result.ContinueWith(inner =>
                    {
                        if (inner.IsFaulted)
                        {
                            proxyUnityTask.SetException(inner.Exception);
                        }
                        else if (inner.IsCanceled)
                        {
                            proxyUnityTask.SetCanceled();
                        }
                        else
                        {
                            // The inner task's success carries no value, so the proxy is completed
                            // with 0.
                            proxyUnityTask.SetResult(0);
                        }
                    });
                }

            });

            return proxyUnityTask;
        }

        /// <summary>
        /// Same two-stage chain as the non-generic Unwrap, but the inner task's value becomes the
        /// proxy's result. For example, an outer task that yields an inner task completing with 42
        /// gives a proxy that completes with 42.
        /// </summary>
        public static UnityTask<T> Unwrap<T>(this UnityTask<UnityTask<T>> p_unityTask)
        {
            var proxyUnityTask = new UnityTask<T>();
            p_unityTask.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    proxyUnityTask.SetException(t.Exception);
                }
                else if (t.IsCanceled)
                {
                    proxyUnityTask.SetCanceled();
                }
                else
                {
                    t.Result.ContinueWith(inner =>
                    {
                        if (inner.IsFaulted)
                        {
                            proxyUnityTask.SetException(inner.Exception);
                        }
                        else if (inner.IsCanceled)
                        {
                            proxyUnityTask.SetCanceled();
                        }
                        else
                        {
                            // This line is reached only after both the faulted and the cancelled
                            // checks on the inner task have failed, so inner.Result is read only
                            // from a successful task.
                            proxyUnityTask.SetResult(inner.Result);
                        }
                    });
                }
            });

            return proxyUnityTask;
        }

        /// <summary>
        /// Flattens a UnityTask whose result is an ordinary Task, such as the UnityTask&lt;Task&gt;
        /// returned by the ContinueToForeground overloads that take a Func returning Task, into a
        /// single Task that finishes when the inner Task does.
        /// </summary>
        public static Task Unwrap(this UnityTask<Task> p_unityTask)
        {
            // A TaskCompletionSource<int> supplies the returned Task. Its Task<int> is handed back
            // as a plain Task, and its setters may be called from whichever thread the
            // continuations happen to run on.
            var tcs = new TaskCompletionSource<int>();
            p_unityTask.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    tcs.SetException(t.Exception);
                }
                else if (t.IsCanceled)
                {
                    tcs.SetCanceled();
                }
                else
                {
                    // The second stage is an ordinary Task continuation. No
                    // UnityTaskScheduler.Post is needed here, because what is completed is a
                    // TaskCompletionSource, not a UnityTask.
                    t.Result.ContinueWith(inner =>
                    {
                        if (inner.IsFaulted)
                        {
                            tcs.SetException(inner.Exception);
                        }
                        else if (inner.IsCanceled)
                        {
                            tcs.SetCanceled();
                        }
                        else
                        {
                            tcs.SetResult(0);
                        }
                    });
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// Typed form of the previous overload: it forwards inner.Result, so the returned
        /// Task&lt;T&gt; yields the value of the Task&lt;T&gt; that the UnityTask produced.
        /// </summary>
        public static Task<T> Unwrap<T>(this UnityTask<Task<T>> p_unityTask)
        {
            var tcs = new TaskCompletionSource<T>();
            p_unityTask.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    tcs.SetException(t.Exception);
                }
                else if (t.IsCanceled)
                {
                    tcs.SetCanceled();
                }
                else
                {
                    t.Result.ContinueWith(inner =>
                    {
                        if (inner.IsFaulted)
                        {
                            tcs.SetException(inner.Exception);
                        }
                        else if (inner.IsCanceled)
                        {
                            tcs.SetCanceled();
                        }
                        else
                        {
                            // Task.ContinueWith runs this only once inner has finished, and the
                            // fault and cancellation cases were handled above, so reading
                            // inner.Result here cannot block.
                            tcs.SetResult(inner.Result);
                        }
                    });
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// Flattens a background Task whose result is a UnityTask. The outer continuation runs
        /// wherever the Task library schedules it, so all work on the proxy and on the inner
        /// UnityTask is moved inside UnityTaskScheduler.Post.
        /// </summary>
        public static UnityTask Unwrap(this Task<UnityTask> p_task)
        {
            var proxyUnityTask = new UnityTask<int>();
            p_task.ContinueWith(t =>
            {
                // Posting before either UnityTask is touched means the proxy's SetException and
                // SetCanceled, as well as the inner ContinueWith, are all issued from the posted
                // action and never directly from the Task continuation's thread.
                UnityTaskScheduler.Post(() =>
                {
                    if (t.IsFaulted)
                    {
                        proxyUnityTask.SetException(t.Exception);
                    }
                    else if (t.IsCanceled)
                    {
                        proxyUnityTask.SetCanceled();
                    }
                    else
                    {
                        // The inner continuation is registered from within the posted action. The
                        // captured outer Task t is already complete at this point, so reading
                        // t.Result does not wait.
                        t.Result.ContinueWith(inner =>
                        {
                            if (inner.IsFaulted)
                            {
                                proxyUnityTask.SetException(inner.Exception);
                            }
                            else if (inner.IsCanceled)
                            {
                                proxyUnityTask.SetCanceled();
                            }
                            else
                            {
                                proxyUnityTask.SetResult(0);
                            }
                        });
                    }
                });
            });
            return proxyUnityTask;
        }

        /// <summary>
        /// Typed form of the previous overload that passes the inner UnityTask's value through. For
        /// example, a Task that yields a UnityTask&lt;string&gt; completing with "ok" produces a
        /// proxy that completes with "ok".
        /// </summary>
        public static UnityTask<T> Unwrap<T>(this Task<UnityTask<T>> p_task)
        {
            var proxyUnityTask = new UnityTask<T>();
            p_task.ContinueWith(t =>
            {
                UnityTaskScheduler.Post(() =>
                {
                    if (t.IsFaulted)
                    {
                        proxyUnityTask.SetException(t.Exception);
                    }
                    else if (t.IsCanceled)
                    {
                        proxyUnityTask.SetCanceled();
                    }
                    else
                    {
                        t.Result.ContinueWith(inner =>
                        {
                            if (inner.IsFaulted)
                            {
                                proxyUnityTask.SetException(inner.Exception);
                            }
                            else if (inner.IsCanceled)
                            {
                                proxyUnityTask.SetCanceled();
                            }
                            else
                            {
                                proxyUnityTask.SetResult(inner.Result);
                            }
                        });
                    }
                });
            });
            return proxyUnityTask;
        }

        /// <summary>
        /// Exposes a UnityTask as an ordinary Task so it can be awaited or combined with Task APIs.
        /// No Post is made: the UnityTask continuation only completes a TaskCompletionSource, which
        /// accepts completion from any thread.
        /// </summary>
        public static Task AsBackground(this UnityTask unityTask)
        {
            // The completion source's Task<int> is returned as a plain Task, and its int value is
            // always 0.
            var tcs = new TaskCompletionSource<int>();
            unityTask.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    tcs.SetException(t.Exception);
                }
                else if (t.IsCanceled)
                {
                    tcs.SetCanceled();
                }
                else
                {
                    tcs.SetResult(0);
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// Typed form: the UnityTask's Result is passed to the returned Task&lt;T&gt; only after
        /// fault and cancellation have been ruled out.
        /// </summary>
        public static Task<T> AsBackground<T>(this UnityTask<T> unityTask)
        {
            var tcs = new TaskCompletionSource<T>();
            unityTask.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    tcs.SetException(t.Exception);
                }
                else if (t.IsCanceled)
                {
                    tcs.SetCanceled();
                }
                else
                {
                    tcs.SetResult(t.Result);
                }
            });
            return tcs.Task;
        }

        /// <summary>
        /// Turns a background Task into a UnityTask whose completion is always set through
        /// UnityTaskScheduler.Post, whatever thread the Task continuation runs on.
        /// </summary>
        public static UnityTask AsForeground(this Task task)
        {
            var unityTask = new UnityTask<int>();
            // The Task continuation decides the outcome right away, but each branch posts its own
            // completion, so the UnityTask is only ever completed from a posted action. A Task
            // that has already finished still goes through ContinueWith and Post.
            task.ContinueWith(t =>
            {
                // The Exception of a faulted Task is an AggregateException, and that whole
                // wrapper, not the exception inside it, is what the UnityTask receives.
                if (t.IsFaulted)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetException(t.Exception);
                    });
                }
                else if (t.IsCanceled)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetResult(0);
                    });
                }
            });
            return unityTask;
        }

        /// <summary>
        /// Typed form. t.Result is read inside the posted action. t is captured and has already
        /// finished at that point, so the read returns at once.
        /// </summary>
        public static UnityTask<T> AsForeground<T>(this Task<T> task)
        {
            var unityTask = new UnityTask<T>();
            task.ContinueWith(t =>
            {
                if (t.IsFaulted)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetException(t.Exception);
                    });
                }
                else if (t.IsCanceled)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetResult(t.Result);
                    });
                }
            });
            return unityTask;
        }

        /// <summary>
        /// Token-less form that passes CancellationToken.None. That token never fires its
        /// registration, so the result can only succeed or fault.
        /// </summary>
        public static UnityTask ContinueToForeground(this Task task, Action<Task> continuation)
        {
            return ContinueToForeground(task, continuation, CancellationToken.None);
        }

        /// <summary>
        /// Runs continuation with the finished task through UnityTaskScheduler.Post and returns a
        /// UnityTask. That UnityTask succeeds when continuation returns, faults with whatever
        /// continuation throws, or is cancelled by the token. The source task's own fault or
        /// cancellation does not flow into the result; continuation receives the finished task and
        /// decides what to do with it. The other ContinueToForeground overloads below repeat these
        /// steps and differ only in the continuation's arguments and in how its return value
        /// becomes the result.
        /// </summary>
        public static UnityTask ContinueToForeground(this Task task, Action<Task> continuation, CancellationToken cancellationToken)
        {
            // Completed with 0 on success and handed back as a plain UnityTask.
            var unityTask = new UnityTask<int>();
            // The callback runs on the thread that cancels the token, or during Register itself
            // when the token is already cancelled. From a background thread it posts SetCanceled;
            // from any other thread it cancels unityTask directly. Example: a token cancelled by a
            // pool thread after two seconds leads to a posted cancellation, while a token that is
            // already cancelled when this method is called from the main thread cancels unityTask
            // before Register returns.
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // An already-finished task skips ContinueWith but is still routed through Post rather
            // than calling Do inline. Do therefore runs only where the scheduler runs posted
            // actions.
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                // This Task continuation runs on whatever thread the Task library picks, so it
                // does nothing except post Do.
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            // Local function shared by both paths. It captures unityTask, register and
            // continuation, and it is only ever called from posted actions. Because of this, every
            // completion of unityTask here comes from the scheduler.
            void Do(Task p_task)
            {
                // A cancellation that happened before Do ran takes precedence: continuation is
                // skipped, the result stays cancelled, and the registration is released. Without
                // this check, SetResult would be called on a task that is already cancelled.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                try
                {
                    // If continuation throws, SetResult is skipped and the catch faults unityTask
                    // with the thrown exception instead.
                    continuation(p_task);
                    unityTask.SetResult(0);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    // The registration is disposed on every path out of Do. After the continuation
                    // has ended, a later Cancel on the token no longer reaches unityTask.
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Token-less form of the overload for a typed Task with an Action continuation.
        /// </summary>
        public static UnityTask ContinueToForeground<TResult>(this Task<TResult> task, Action<Task<TResult>> continuation)
        {
            return ContinueToForeground(task, continuation, CancellationToken.None);
        }

        /// <summary>
        /// Same scheme as the Task action overload above. Here continuation receives the
        /// Task&lt;TResult&gt;, so it can read the value, fault or cancellation of the finished
        /// source itself.
        /// </summary>
        public static UnityTask ContinueToForeground<TResult>(this Task<TResult> task, Action<Task<TResult>> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            // Whether the source has finished or not, Do is reached only through a posted action.
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            // Do is typed on Task<TResult>, so continuation receives the original typed task
            // rather than a base Task.
            void Do(Task<TResult> p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                try
                {
                    // On success the result is 0 whatever the source task's value was; the TResult
                    // value is visible only to continuation.
                    continuation(p_task);
                    unityTask.SetResult(0);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Object-state form. arg is captured by the closure and passed unchanged to continuation
        /// when Do runs.
        /// </summary>
        public static UnityTask ContinueToForeground(this Task task, Action<Task, object> continuation, object arg)
        {
            return ContinueToForeground(task, continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same scheme as the plain Action overload; the only difference is the extra arg handed to
        /// continuation.
        /// </summary>
        public static UnityTask ContinueToForeground(this Task task, Action<Task, object> continuation, object arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // arg was captured when this method was called. If it refers to a mutable
                    // object, continuation sees that object as it is when Do runs, not as it was
                    // at the call.
                    continuation(p_task, arg);
                    unityTask.SetResult(0);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Token-less form of the typed-task overload that takes an object argument.
        /// </summary>
        public static UnityTask ContinueToForeground<TResult>(this Task<TResult> task, Action<Task<TResult>, object> continuation, object arg)
        {
            return ContinueToForeground(task, continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same cancellation and posting scheme, with a typed source task and an object argument.
        /// </summary>
        public static UnityTask ContinueToForeground<TResult>(this Task<TResult> task, Action<Task<TResult>, object> continuation, object arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task<TResult> p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // A throw here, for example from a failed cast of arg inside continuation,
                    // faults unityTask through the catch below.
                    continuation(p_task, arg);
                    unityTask.SetResult(0);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Typed-argument form. TArg lets a value type reach continuation without the boxing that
        /// the object overloads require.
        /// </summary>
        public static UnityTask ContinueToForeground<TArg>(this Task task, Action<Task, TArg> continuation, TArg arg)
        {
            return ContinueToForeground(task, continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same scheme as the object-argument overload. arg keeps its static type TArg through the
        /// closure.
        /// </summary>
        public static UnityTask ContinueToForeground<TArg>(this Task task, Action<Task, TArg> continuation, TArg arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // continuation gets the finished task and arg. Their completion state and
                    // value are read by continuation, not by this method.
                    continuation(p_task, arg);
                    unityTask.SetResult(0);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Token-less form for a typed source task with one typed argument.
        /// </summary>
        public static UnityTask ContinueToForeground<TResult, TArg>(this Task<TResult> task, Action<Task<TResult>, TArg> continuation, TArg arg)
        {
            return ContinueToForeground(task, continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same scheme again; both the source task and the argument keep their static types.
        /// </summary>
        public static UnityTask ContinueToForeground<TResult, TArg>(this Task<TResult> task, Action<Task<TResult>, TArg> continuation, TArg arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task<TResult> p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // Success sets 0 regardless of p_task's outcome. A faulted source yields a
                    // faulted result only if continuation throws.
                    continuation(p_task, arg);
                    unityTask.SetResult(0);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Two-argument form. Both arguments are captured at the call and passed in order to
        /// continuation.
        /// </summary>
        public static UnityTask ContinueToForeground<TArg1, TArg2>(this Task task, Action<Task, TArg1, TArg2> continuation, TArg1 arg1, TArg2 arg2)
        {
            return ContinueToForeground(task, continuation, arg1, arg2, CancellationToken.None);
        }

        /// <summary>
        /// Same cancellation and posting scheme as the other Action overloads, with two typed
        /// arguments.
        /// </summary>
        public static UnityTask ContinueToForeground<TArg1, TArg2>(this Task task, Action<Task, TArg1, TArg2> continuation, TArg1 arg1, TArg2 arg2, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // arg1 and arg2 reach continuation in the same order they were given to this
                    // method.
                    continuation(p_task, arg1, arg2);
                    unityTask.SetResult(0);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Token-less form for a typed source task with two typed arguments.
        /// </summary>
        public static UnityTask ContinueToForeground<TResult, TArg1, TArg2>(this Task<TResult> task, Action<Task<TResult>, TArg1, TArg2> continuation, TArg1 arg1, TArg2 arg2)
        {
            return ContinueToForeground(task, continuation, arg1, arg2, CancellationToken.None);
        }

        /// <summary>
        /// Same scheme, with a typed source task and two typed arguments.
        /// </summary>
        public static UnityTask ContinueToForeground<TResult, TArg1, TArg2>(this Task<TResult> task, Action<Task<TResult>, TArg1, TArg2> continuation, TArg1 arg1, TArg2 arg2, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task<TResult> p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // If continuation throws, the exception becomes unityTask's fault and the
                    // finally still releases the registration.
                    continuation(p_task, arg1, arg2);
                    unityTask.SetResult(0);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Function form: the continuation's return value becomes the result of the returned
        /// UnityTask&lt;TNewResult&gt;.
        /// </summary>
        public static UnityTask<TNewResult> ContinueToForeground<TNewResult>(this Task task, Func<Task, TNewResult> continuation)
        {
            return ContinueToForeground(task, continuation, CancellationToken.None);
        }

        /// <summary>
        /// Same scheme as the Action overloads, except that unityTask is typed by the
        /// continuation's return type and completed with that returned value.
        /// </summary>
        public static UnityTask<TNewResult> ContinueToForeground<TNewResult>(this Task task, Func<Task, TNewResult> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<TNewResult>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // If continuation returns 7, unityTask completes with 7. If it throws, no
                    // result is set and the catch records the exception.
                    var result = continuation(p_task);
                    unityTask.SetResult(result);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Token-less form of the function overload for a typed source task.
        /// </summary>
        public static UnityTask<TNewResult> ContinueToForeground<TResult, TNewResult>(this Task<TResult> task, Func<Task<TResult>, TNewResult> continuation)
        {
            return ContinueToForeground(task, continuation, CancellationToken.None);
        }

        /// <summary>
        /// Same scheme. continuation can turn the TResult of the finished task into a value of a
        /// different type.
        /// </summary>
        public static UnityTask<TNewResult> ContinueToForeground<TResult, TNewResult>(this Task<TResult> task, Func<Task<TResult>, TNewResult> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<TNewResult>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task<TResult> p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // For example, a Task<int> finishing with 3 and a continuation returning
                    // t.Result.ToString() give a UnityTask<string> completing with "3".
                    var result = continuation(p_task);
                    unityTask.SetResult(result);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Function form with an object argument.
        /// </summary>
        public static UnityTask<TNewResult> ContinueToForeground<TNewResult>(this Task task, Func<Task, object, TNewResult> continuation, object arg)
        {
            return ContinueToForeground(task, continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same scheme as the function overload, with arg captured and passed through to
        /// continuation.
        /// </summary>
        public static UnityTask<TNewResult> ContinueToForeground<TNewResult>(this Task task, Func<Task, object, TNewResult> continuation, object arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<TNewResult>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // The returned value becomes unityTask's result. A null return is stored as it
                    // is.
                    var result = continuation(p_task, arg);
                    unityTask.SetResult(result);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Token-less form of the typed function overload with an object argument.
        /// </summary>
        public static UnityTask<TNewResult> ContinueToForeground<TResult, TNewResult>(this Task<TResult> task, Func<Task<TResult>, object, TNewResult> continuation, object arg)
        {
            return ContinueToForeground(task, continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same scheme, with a typed source task, an object argument and a typed result.
        /// </summary>
        public static UnityTask<TNewResult> ContinueToForeground<TResult, TNewResult>(this Task<TResult> task, Func<Task<TResult>, object, TNewResult> continuation, object arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<TNewResult>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task<TResult> p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // continuation's return value is set only if continuation returns normally.
                    // Any exception goes to SetException instead.
                    var result = continuation(p_task, arg);
                    unityTask.SetResult(result);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// The continuation starts more main-thread work and returns its UnityTask. The outer
        /// result completes as soon as continuation returns that inner task, not when the inner
        /// task finishes. Calling Unwrap on the result gives one UnityTask that waits for both.
        /// </summary>
        public static UnityTask<UnityTask> ContinueToForeground(this Task task, Func<Task, UnityTask> continuation)
        {
            return ContinueToForeground(task, continuation, CancellationToken.None);
        }

        /// <summary>
        /// Same scheme as the function overloads. Here the value stored is the inner UnityTask
        /// itself.
        /// </summary>
        public static UnityTask<UnityTask> ContinueToForeground(this Task task, Func<Task, UnityTask> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<UnityTask>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    var result = continuation(p_task);
                    // After this SetResult, a later fault or cancellation of the inner UnityTask
                    // does not change unityTask. Only Unwrap links the two.
                    unityTask.SetResult(result);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Typed-source form returning the inner UnityTask. The token decides cancellation of the
        /// outer result only.
        /// </summary>
        public static UnityTask<UnityTask> ContinueToForeground<TResult>(this Task<TResult> task, Func<Task<TResult>, UnityTask> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<UnityTask>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task<TResult> p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // continuation runs while posted, so any UnityTask it creates is created from
                    // the scheduler's context.
                    var result = continuation(p_task);
                    unityTask.SetResult(result);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Object-argument form returning an inner UnityTask, with a token.
        /// </summary>
        public static UnityTask<UnityTask> ContinueToForeground(this Task task, Func<Task, object, UnityTask> continuation, object arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<UnityTask>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // The inner UnityTask returned with arg becomes the value of unityTask; its
                    // completion is not awaited here.
                    var result = continuation(p_task, arg);
                    unityTask.SetResult(result);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Token-less form of the typed-source overload that takes an object argument and returns
        /// an inner UnityTask.
        /// </summary>
        public static UnityTask<UnityTask> ContinueToForeground<TResult>(this Task<TResult> task, Func<Task<TResult>, object, UnityTask> continuation, object arg)
        {
            return ContinueToForeground(task, continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same scheme, with a typed source task and an object argument. The result holds the inner
        /// UnityTask.
        /// </summary>
        public static UnityTask<UnityTask> ContinueToForeground<TResult>(this Task<TResult> task, Func<Task<TResult>, object, UnityTask> continuation, object arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<UnityTask>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task<TResult> p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // Cancelling the token after this point leaves unityTask as it is, because the
                    // registration is disposed in the finally.
                    var result = continuation(p_task, arg);
                    unityTask.SetResult(result);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Typed inner-task form. Unwrap&lt;T&gt; on the result gives a UnityTask&lt;T&gt; that
        /// carries the inner task's value.
        /// </summary>
        public static UnityTask<UnityTask<T>> ContinueToForeground<T>(this Task task, Func<Task, UnityTask<T>> continuation)
        {
            return ContinueToForeground(task, continuation, CancellationToken.None);
        }

        /// <summary>
        /// Same scheme. unityTask holds the UnityTask&lt;T&gt; that continuation returns.
        /// </summary>
        public static UnityTask<UnityTask<T>> ContinueToForeground<T>(this Task task, Func<Task, UnityTask<T>> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<UnityTask<T>>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // A null inner task would be stored as the result. Unwrap on such a result
                    // would then read a null Result.
                    var result = continuation(p_task);
                    unityTask.SetResult(result);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Token-less form for a typed source task whose continuation returns a UnityTask&lt;T&gt;.
        /// Both type arguments are given explicitly in the call.
        /// </summary>
        public static UnityTask<UnityTask<T>> ContinueToForeground<TResult, T>(this Task<TResult> task, Func<Task<TResult>, UnityTask<T>> continuation)
        {
            return ContinueToForeground<TResult, T>(task, continuation, CancellationToken.None);
        }

        /// <summary>
        /// Same scheme, with a typed source task and a typed inner UnityTask.
        /// </summary>
        public static UnityTask<UnityTask<T>> ContinueToForeground<TResult, T>(this Task<TResult> task, Func<Task<TResult>, UnityTask<T>> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<UnityTask<T>>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task<TResult> p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // The inner UnityTask<T> becomes the outer result as soon as continuation
                    // returns it.
                    var result = continuation(p_task);
                    unityTask.SetResult(result);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Object-argument form returning a typed inner UnityTask.
        /// </summary>
        public static UnityTask<UnityTask<T>> ContinueToForeground<T>(this Task task, Func<Task, object, UnityTask<T>> continuation, object arg)
        {
            return ContinueToForeground(task, continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same scheme, with arg captured for continuation and a UnityTask&lt;T&gt; as the stored
        /// value.
        /// </summary>
        public static UnityTask<UnityTask<T>> ContinueToForeground<T>(this Task task, Func<Task, object, UnityTask<T>> continuation, object arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<UnityTask<T>>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // Only continuation's return or throw matters here. What the inner task later
                    // does is left to the caller or to Unwrap<T>.
                    var result = continuation(p_task, arg);
                    unityTask.SetResult(result);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Coroutine form. continuation builds an IEnumerator that is handed to
        /// UnityTaskScheduler.Post together with a completion callback. The returned UnityTask
        /// succeeds when that callback is invoked, not when continuation returns.
        /// </summary>
        public static UnityTask ContinueToForeground(this Task task, Func<Task, IEnumerator> continuation)
        {
            return ContinueToForeground(task, continuation, CancellationToken.None);
        }

        /// <summary>
        /// Same cancellation and posting scheme, but completion is deferred to the coroutine's
        /// callback.
        /// </summary>
        public static UnityTask ContinueToForeground(this Task task, Func<Task, IEnumerator> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task p_task)
            {
                // A cancellation that arrived before Do ran skips building and posting the
                // coroutine altogether.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                // continuation(p_task) runs first to build the enumerator; Post then receives it
                // with the callback, and whatever Post returns is kept in unityTask.HashCode. The
                // callback ignores its argument, completes unityTask with 0 and disposes the
                // registration. This callback is the only place the registration is released on
                // the success path.
                IEnumerator coroutine;
                try
                {
                    coroutine = continuation(p_task);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                    register.Dispose();
                    return;
                }
                unityTask.HashCode = UnityTaskScheduler.Post(coroutine, (_) =>
                {
                    unityTask.SetResult(0);
                    register.Dispose();
                });
            }

            return unityTask;
        }

        /// <summary>
        /// Token-less coroutine form for a typed source task.
        /// </summary>
        public static UnityTask ContinueToForeground<TResult>(this Task<TResult> task, Func<Task<TResult>, IEnumerator> continuation)
        {
            return ContinueToForeground(task, continuation, CancellationToken.None);
        }

        /// <summary>
        /// Same coroutine scheme, with continuation receiving the typed Task&lt;TResult&gt;.
        /// </summary>
        public static UnityTask ContinueToForeground<TResult>(this Task<TResult> task, Func<Task<TResult>, IEnumerator> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task<TResult> p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                // The enumerator is created when Do runs, not when this method is called. Any work
                // continuation does before returning the enumerator happens inside the posted
                // action.
                IEnumerator coroutine;
                try
                {
                    coroutine = continuation(p_task);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                    register.Dispose();
                    return;
                }
                unityTask.HashCode = UnityTaskScheduler.Post(coroutine, (_) =>
                {
                    unityTask.SetResult(0);
                    register.Dispose();
                });
            }

            return unityTask;
        }

        /// <summary>
        /// Coroutine form with an object argument.
        /// </summary>
        public static UnityTask ContinueToForeground(this Task task, Func<Task, object, IEnumerator> continuation, object arg)
        {
            return ContinueToForeground(task, continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same coroutine scheme, with arg passed to the continuation that builds the enumerator.
        /// </summary>
        public static UnityTask ContinueToForeground(this Task task, Func<Task, object, IEnumerator> continuation, object arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                // The value returned by Post is stored on unityTask in the same way as in the
                // argument-free coroutine overloads.
                IEnumerator coroutine;
                try
                {
                    coroutine = continuation(p_task, arg);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                    register.Dispose();
                    return;
                }
                unityTask.HashCode = UnityTaskScheduler.Post(coroutine, (_) =>
                {
                    unityTask.SetResult(0);
                    register.Dispose();
                });
            }

            return unityTask;
        }

        /// <summary>
        /// Token-less coroutine form for a typed source task with an object argument.
        /// </summary>
        public static UnityTask ContinueToForeground<TResult>(this Task<TResult> task, Func<Task<TResult>, object, IEnumerator> continuation, object arg)
        {
            return ContinueToForeground(task, continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same coroutine scheme, with a typed source task and an object argument.
        /// </summary>
        public static UnityTask ContinueToForeground<TResult>(this Task<TResult> task, Func<Task<TResult>, object, IEnumerator> continuation, object arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task<TResult> p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                // unityTask succeeds with 0 only when the callback runs; until then it can still
                // be cancelled through the token.
                IEnumerator coroutine;
                try
                {
                    coroutine = continuation(p_task, arg);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                    register.Dispose();
                    return;
                }
                unityTask.HashCode = UnityTaskScheduler.Post(coroutine, (_) =>
                {
                    unityTask.SetResult(0);
                    register.Dispose();
                });
            }

            return unityTask;
        }

        /// <summary>
        /// Coroutine form with a result: the value the scheduler hands to the completion callback
        /// becomes the result.
        /// </summary>
        public static UnityTask<TNewResult> ContinueToForeground<TNewResult>(this Task task, Func<Task, IEnumerator> continuation)
        {
            // The explicit type argument is needed. TNewResult appears only in the return type, so
            // without it the call would bind to the IEnumerator overload that returns a plain
            // UnityTask.
            return ContinueToForeground<TNewResult>(task, continuation, CancellationToken.None);
        }

        /// <summary>
        /// Same coroutine scheme, but the callback's argument is cast to TNewResult and set as the
        /// result instead of 0.
        /// </summary>
        public static UnityTask<TNewResult> ContinueToForeground<TNewResult>(this Task task, Func<Task, IEnumerator> continuation, CancellationToken cancellationToken)
        {

            var unityTask = new UnityTask<TNewResult>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                IEnumerator coroutine;
                try
                {
                    coroutine = continuation(p_task);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                    register.Dispose();
                    return;
                }
                unityTask.HashCode = UnityTaskScheduler.Post(coroutine, result =>
                {
                    try
                    {
                        // The cast either unboxes or converts a reference. A boxed int with
                        // TNewResult int gives that int. A boxed int with TNewResult long throws
                        // InvalidCastException, and null with a value-type TNewResult throws
                        // NullReferenceException; in both cases the catch faults unityTask
                        // instead. For a reference type, null passes through as the result.
                        unityTask.SetResult((TNewResult) result);
                    }
                    catch (Exception e)
                    {
                        unityTask.SetException(e);
                    }
                    finally
                    {
                        // The finally releases the registration whether or not the cast succeeded.
                        register.Dispose();
                    }
                });
            }

            return unityTask;
        }

        /// <summary>
        /// Token-less form; both type arguments are given because TNewResult cannot be inferred
        /// from the arguments.
        /// </summary>
        public static UnityTask<TNewResult> ContinueToForeground<TResult, TNewResult>(this Task<TResult> task, Func<Task<TResult>, IEnumerator> continuation)
        {
            return ContinueToForeground<TResult, TNewResult>(task, continuation, CancellationToken.None);
        }

        /// <summary>
        /// Same result-bearing coroutine scheme, with continuation receiving the typed source task.
        /// </summary>
        public static UnityTask<TNewResult> ContinueToForeground<TResult, TNewResult>(this Task<TResult> task, Func<Task<TResult>, IEnumerator> continuation, CancellationToken cancellationToken)
        {

            var unityTask = new UnityTask<TNewResult>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task<TResult> p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                // The callback's value, not the source task's TResult, is what is cast to
                // TNewResult.
                IEnumerator coroutine;
                try
                {
                    coroutine = continuation(p_task);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                    register.Dispose();
                    return;
                }
                unityTask.HashCode = UnityTaskScheduler.Post(coroutine, result =>
                {
                    try
                    {
                        unityTask.SetResult((TNewResult) result);
                    }
                    catch (Exception e)
                    {
                        unityTask.SetException(e);
                    }
                    finally
                    {
                        register.Dispose();
                    }
                });
            }

            return unityTask;
        }

        /// <summary>
        /// Token-less form of the result-bearing coroutine overload with an object argument; the
        /// explicit TNewResult chooses this overload.
        /// </summary>
        public static UnityTask<TNewResult> ContinueToForeground<TNewResult>(this Task task, Func<Task, object, IEnumerator> continuation, object arg)
        {
            return ContinueToForeground<TNewResult>(task, continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same result-bearing coroutine scheme, with arg passed to the continuation that builds
        /// the enumerator.
        /// </summary>
        public static UnityTask<TNewResult> ContinueToForeground<TNewResult>(this Task task, Func<Task, object, IEnumerator> continuation, object arg, CancellationToken cancellationToken)
        {

            var unityTask = new UnityTask<TNewResult>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                // A failed cast inside the callback faults unityTask, and so does a failure while
                // building the enumerator, before Post is called.
                IEnumerator coroutine;
                try
                {
                    coroutine = continuation(p_task, arg);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                    register.Dispose();
                    return;
                }
                unityTask.HashCode = UnityTaskScheduler.Post(coroutine, result =>
                {
                    try
                    {
                        unityTask.SetResult((TNewResult) result);
                    }
                    catch (Exception e)
                    {
                        unityTask.SetException(e);
                    }
                    finally
                    {
                        register.Dispose();
                    }
                });
            }

            return unityTask;
        }

        /// <summary>
        /// Background-task form. continuation is run through the scheduler and returns a Task,
        /// which becomes unityTask's value as soon as continuation returns.
        /// Unwrap(UnityTask&lt;Task&gt;) turns the result into one Task that also waits for the
        /// returned Task.
        /// </summary>
        public static UnityTask<Task> ContinueToForeground(this Task task, Func<Task, Task> continuation)
        {
            return ContinueToForeground(task, continuation, CancellationToken.None);
        }

        /// <summary>
        /// Same scheme as the function overloads, with an ordinary Task as the stored value.
        /// </summary>
        public static UnityTask<Task> ContinueToForeground(this Task task, Func<Task, Task> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<Task>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // The returned Task is stored as it is; whether it has finished does not
                    // matter to unityTask.
                    var proxycontinuation = continuation(p_task);
                    unityTask.SetResult(proxycontinuation);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Token-less form for a typed source task whose continuation returns a Task.
        /// </summary>
        public static UnityTask<Task> ContinueToForeground<TResult>(this Task<TResult> task, Func<Task<TResult>, Task> continuation)
        {
            return ContinueToForeground(task, continuation, CancellationToken.None);
        }

        /// <summary>
        /// Same scheme, with the typed source task passed to continuation and a Task stored as the
        /// result.
        /// </summary>
        public static UnityTask<Task> ContinueToForeground<TResult>(this Task<TResult> task, Func<Task<TResult>, Task> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<Task>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task<TResult> p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // The Task returned by continuation may run on any thread. Only the reference
                    // to it is stored, from the posted action.
                    var proxycontinuation = continuation(p_task);
                    unityTask.SetResult(proxycontinuation);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Typed background-task form. Unwrap&lt;T&gt;(UnityTask&lt;Task&lt;T&gt;&gt;) on the
        /// result gives a Task&lt;T&gt; carrying the inner value.
        /// </summary>
        public static UnityTask<Task<T>> ContinueToForeground<T>(this Task task, Func<Task, Task<T>> continuation)
        {
            return ContinueToForeground(task, continuation, CancellationToken.None);
        }

        /// <summary>
        /// Same scheme, with a Task&lt;T&gt; stored as the result.
        /// </summary>
        public static UnityTask<Task<T>> ContinueToForeground<T>(this Task task, Func<Task, Task<T>> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<Task<T>>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // A continuation that throws before returning its Task faults unityTask. A
                    // Task that faults later is seen only through Unwrap.
                    var proxycontinuation = continuation(p_task);
                    unityTask.SetResult(proxycontinuation);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }

        /// <summary>
        /// Typed source task with a continuation returning Task&lt;T&gt;, cancelled through the
        /// given token.
        /// </summary>
        public static UnityTask<Task<T>> ContinueToForeground<TResult, T>(this Task<TResult> task, Func<Task<TResult>, Task<T>> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<Task<T>>();
            var register = cancellationToken.Register(() =>
            {
                if (Thread.CurrentThread.IsBackground)
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        unityTask.SetCanceled();
                    });
                }
                else
                {
                    unityTask.SetCanceled();
                }
            });
            if (task.IsCompleted)
            {
                UnityTaskScheduler.Post(() =>
                {
                    Do(task);
                });
            }
            else
            {
                task.ContinueWith(p_task =>
                {
                    UnityTaskScheduler.Post(() =>
                    {
                        Do(p_task);
                    });
                });
            }
            void Do(Task<TResult> p_task)
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    // unityTask completes with the Task<T> as soon as continuation returns it, and
                    // the finally then detaches the token.
                    var proxycontinuation = continuation(p_task);
                    unityTask.SetResult(proxycontinuation);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            }

            return unityTask;
        }
    }
}
