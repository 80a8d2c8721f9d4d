/*
 * Defines a task type whose delegate and coroutine work is handed to UnityTaskScheduler instead of
 * being run inline, together with all of its factories and combinators. Every factory creates a
 * UnityTask<T> (UnityTask<int> when no result is needed), hooks an optional CancellationToken that
 * marks it canceled, and then posts the work to the scheduler. That work is either a plain
 * delegate or an IEnumerator coroutine, and the coroutine's completion callback sets the result.
 * Completion is recorded through SetResult, SetException and SetCanceled on UnityTask<T>, and the
 * properties here read the protected fields _isCompleted, _exception and _isCanceled. A
 * continuation registered before completion waits in _continuationActions, and one registered
 * afterwards is posted, so it never runs inside the registering call. WhenAll and WhenAny are
 * built on ContinueWith, and the Background variants move continuation bodies onto Task.Run.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

namespace SyriLia.UnityTasks
{
    /// <summary>
    /// Abstract base that holds completion state and registered continuations; the constructor is
    /// protected, so instances come only from derived types such as UnityTask&lt;T&gt;, which every
    /// factory here creates.
    /// </summary>
    public abstract class UnityTask
    {
        /// <summary>
        /// UnityTasks Id.
        /// </summary>
        internal string HashCode 
        { 
            // Assigned from the string that UnityTaskScheduler.Post returns, but only by the
            // coroutine-based Run and ContinueWith overloads; it stays null for every other kind
            // of task, and for a coroutine continuation it is set only once the source task has
            // completed.
            get => _hashCode; 
            set => _hashCode = value; 
        }
        
        /// <summary>
        /// Gets whether this Task has completed due to an unhandled exception.
        /// </summary>
        public bool IsFaulted => _exception != null;
        /// <summary>
        /// Storage for exceptions.
        /// </summary>
        public AggregateException Exception => _exception;

        /// <summary>
        /// Gets whether this Task has completed due to being Canceled.
        /// </summary>
        public bool IsCanceled => _isCanceled;

        /// <summary>
        /// Gets whether this Task has completed.
        /// </summary>
        public bool IsCompleted => _isCompleted;

        /// <summary>
        /// Continuations registered while the task is still incomplete, each an Action that takes
        /// the completed task; ContinueWith, ContinueToBackground and ContinueWithBackground append
        /// here only when _isCompleted is false and post through the scheduler otherwise.
        /// </summary>
        protected List<Action<UnityTask>> _continuationActions;
        /// <summary>
        /// Holds the stored failure; IsFaulted is simply whether this is non-null, so there is no
        /// separate faulted flag to keep in step with it.
        /// </summary>
        protected AggregateException _exception;
        /// <summary>
        /// Read through IsCanceled; every continuation wrapper below checks it on the task it
        /// returns, so that it can skip the continuation once the token has fired.
        /// </summary>
        protected bool _isCanceled;
        /// <summary>
        /// Checked at registration time to choose between queueing a continuation in
        /// _continuationActions and posting it right away.
        /// </summary>
        protected bool _isCompleted;
        /// <summary>
        /// Backing store for the internal HashCode property.
        /// </summary>
        protected string _hashCode;
      
        protected UnityTask()
        {
            // Starts with room for one continuation; the list grows if more are registered.
            _continuationActions = new List<Action<UnityTask>>(1);
        }

        /// <summary>
        /// Starts a new delay task in background.
        /// </summary>
        public static UnityTask DelayInBackground(int millisecondsDelay)
        {
            // Forwards unchanged to Delay, so this returns the same AsForeground-wrapped
            // Task.Delay as that overload and starts no other work.
            return Delay(millisecondsDelay);
        }

        /// <summary>
        /// Starts a new delay task in background.
        /// </summary>
        /// <param name="millisecondsDelay">Timeout specref="T:System.TimeSpan" /> that represents -1 milliseconds to wait indefinitely, or a timeout specref="T:System.TimeSpan" /> that represents 0 milliseconds to not wait.</param>
        public static UnityTask DelayInBackground(int millisecondsDelay, CancellationToken cancellationToken)
        {
            // Same forwarding as above, carrying the token into Task.Delay, which ends canceled if
            // the token fires before the delay has elapsed.
            return Delay(millisecondsDelay, cancellationToken);
        }

        /// <summary>
        /// Starts a new delay task in background.
        /// </summary>
        /// <param name="delay">Timeout specref="T:System.TimeSpan" /> that represents -1 milliseconds to wait indefinitely, or a timeout specref="T:System.TimeSpan" /> that represents 0 milliseconds to not wait.</param>
        public static UnityTask DelayInBackground(TimeSpan delay)
        {
            // TimeSpan form of the forwarding overload; Task.Delay throws
            // ArgumentOutOfRangeException synchronously for a span below -1 millisecond or above
            // int.MaxValue milliseconds, so that error leaves this call directly.
            return Delay(delay);
        }

        /// <summary>
        /// Starts a new delay task in background.
        /// </summary>
        /// <param name="delay">Timeout specref="T:System.TimeSpan" /> that represents -1 milliseconds to wait indefinitely, or a timeout specref="T:System.TimeSpan" /> that represents 0 milliseconds to not wait.</param>
        public static UnityTask DelayInBackground(TimeSpan delay, CancellationToken cancellationToken)
        {
            // TimeSpan and token form; validation and cancellation follow Task.Delay exactly as in
            // the overloads above.
            return Delay(delay, cancellationToken);
        }

        /// <summary>
        /// Starts a new delay task in foreground.
        /// </summary>
        public static UnityTask DelayInForeground(float seconds)
        {
            // Uses CancellationToken.None, so the returned task can end only by its coroutine
            // finishing, and the wait runs in unscaled real time because DelayCoroutine defaults
            // ignoreTimeScale to true.
            return DelayInForeground(seconds, CancellationToken.None);
        }

        /// <summary>
        /// Starts a new delay task in foreground.
        /// </summary>
        public static UnityTask DelayInForeground(float seconds, CancellationToken cancellationToken)
        {
            // The lambda is handed to Run, which calls it at once on the calling thread to create
            // the DelayCoroutine iterator and then posts that coroutine; the token goes to Run's
            // cancellation registration.
            return Run(() => DelayCoroutine(seconds), cancellationToken);
        }

        /// <summary>
        /// Starts a new delay task in foreground.
        /// </summary>
        public static UnityTask DelayInForeground(float seconds, bool ignoreTimeScale)
        {
            // Lets the caller choose between scaled and real time without supplying a token.
            return DelayInForeground(seconds, ignoreTimeScale, CancellationToken.None);
        }

        /// <summary>
        /// Starts a new delay task in foreground.
        /// </summary>
        public static UnityTask DelayInForeground(float seconds, bool ignoreTimeScale, CancellationToken cancellationToken)
        {
            // Example: seconds 2 with Time.timeScale at 0.5 takes 2 real seconds when
            // ignoreTimeScale is true, but 4 real seconds when it is false, because WaitForSeconds
            // counts scaled time.
            return Run(() => DelayCoroutine(seconds, ignoreTimeScale), cancellationToken);
        }

        /// <summary>
        /// Starts a new delay task in background.
        /// </summary>
        /// <param name="millisecondsDelay">Timeout specref="T:System.TimeSpan" /> that represents -1 milliseconds to wait indefinitely, or a timeout specref="T:System.TimeSpan" /> that represents 0 milliseconds to not wait.</param>
        public static UnityTask Delay(int millisecondsDelay)
        {
            // Task.Delay starts its timer as soon as it is created; -1 waits forever, 0 completes
            // at once, and any other negative value throws ArgumentOutOfRangeException before
            // AsForeground is reached.
            return Task.Delay(millisecondsDelay).AsForeground();
        }

        /// <summary>
        /// Starts a new delay task in background.
        /// </summary>
        /// <param name="millisecondsDelay">Timeout specref="T:System.TimeSpan" /> that represents -1 milliseconds to wait indefinitely, or a timeout specref="T:System.TimeSpan" /> that represents 0 milliseconds to not wait.</param>
        /// <param name="cancellationToken">The token to monitor for cancellation requests. The default value is None.</param>
        public static UnityTask Delay(int millisecondsDelay, CancellationToken cancellationToken)
        {
            // If the token is already canceled, Task.Delay returns an already-canceled Task; how
            // that outcome appears on the UnityTask is decided by AsForeground.
            return Task.Delay(millisecondsDelay, cancellationToken).AsForeground();
        }

        /// <summary>
        /// Starts a new delay task in background.
        /// </summary>
        /// <param name="delay">Timeout specref="T:System.TimeSpan" /> that represents -1 milliseconds to wait indefinitely, or a timeout specref="T:System.TimeSpan" /> that represents 0 milliseconds to not wait.</param>
        public static UnityTask Delay(TimeSpan delay)
        {
            // TimeSpan form of the timer delay; it follows the same range rules as the millisecond
            // overload, checked against TotalMilliseconds.
            return Task.Delay(delay).AsForeground();
        }

        /// <summary>
        /// Starts a new delay task in background.
        /// </summary>
        /// <param name="delay">Timeout specref="T:System.TimeSpan" /> that represents -1 milliseconds to wait indefinitely, or a timeout specref="T:System.TimeSpan" /> that represents 0 milliseconds to not wait.</param>
        /// <param name="cancellationToken">The token to monitor for cancellation requests. The default value is None.</param>
        public static UnityTask Delay(TimeSpan delay, CancellationToken cancellationToken)
        {
            // Combines the TimeSpan delay with cancellation, so the Task passed to AsForeground
            // can end either completed or canceled.
            return Task.Delay(delay, cancellationToken).AsForeground();
        }

        /// <summary>
        /// Starts a new delay task in foreground.
        /// </summary>
        public static UnityTask DelayFrames(int frameCount)
        {
            // Frame-based delay with no cancellation.
            return DelayFrames(frameCount, CancellationToken.None);
        }

        /// <summary>
        /// Starts a new delay task in foreground.
        /// </summary>
        public static UnityTask DelayFrames(int frameCount, CancellationToken cancellationToken)
        {
            // Counts end-of-frame points rather than time, so the real duration depends on the
            // frame rate and not on Time.timeScale.
            return Run(() => DelayFramesCoroutine(frameCount), cancellationToken);
        }
        
        /// <summary>
        /// Single-yield coroutine that hands one Unity wait instruction to whatever steps it;
        /// because the default is true, callers that omit the flag get real-time waiting.
        /// </summary>
        private static IEnumerator DelayCoroutine(float seconds, bool ignoreTimeScale = true)
        {
            if (ignoreTimeScale)
            {
                // WaitForSecondsRealtime measures unscaled time, so pausing the game by setting
                // Time.timeScale to 0 does not stretch this wait.
                yield return new WaitForSecondsRealtime(seconds);
            }
            else
            {
                // WaitForSeconds measures scaled time; while Time.timeScale is 0 it does not
                // finish until the scale is raised again.
                yield return new WaitForSeconds(seconds);
            }
        }

        /// <summary>
        /// Yields one WaitForEndOfFrame per requested frame; a frameCount of zero or less yields
        /// nothing, so the coroutine ends on its first step.
        /// </summary>
        private static IEnumerator DelayFramesCoroutine(int frameCount)
        {
            // Example: a frameCount of 3 produces three yields, so completion comes after the
            // third end-of-frame point after the coroutine starts.
            for (int i = 0; i < frameCount; i++)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// Create an instant completed UnityTask
        /// </summary>
        public static UnityTask<T> FromResult<T>(T result)
        {
            // Completes the task with the given result through SetResult before returning it; no
            // scheduler post or token is involved.
            var task = new UnityTask<T>();
            task.SetResult(result);
            return task;
        }

        /// <summary>
        /// Create an instant faulted UnityTask
        /// </summary>
        public static UnityTask FromException(Exception exception)
        {
            // The non-generic faulted task is a UnityTask<int> carrying the exception; callers see
            // it only through the base type, so the int is never exposed.
            return FromException<int>(exception);
        }

        /// <summary>
        /// Create an instant faulted UnityTask
        /// </summary>
        public static UnityTask<T> FromException<T>(Exception exception)
        {
            // The exception goes to SetException; afterwards IsFaulted is true and Exception
            // exposes the stored AggregateException.
            var task = new UnityTask<T>();
            task.SetException(exception);
            return task;
        }

        /// <summary>
        /// Create an instant canceled UnityTask
        /// </summary>
        public static UnityTask FromCanceled()
        {
            // Like FromException, this uses UnityTask<int> only as a carrier for the canceled
            // state.
            return FromCanceled<int>();
        }

        /// <summary>
        /// Create an instant canceled UnityTask
        /// </summary>
        public static UnityTask<T> FromCanceled<T>()
        {
            var task = new UnityTask<T>();
            // Cancels immediately, so no token and no scheduler post is involved.
            task.SetCanceled();
            return task;
        }

        /// <summary>
        /// Starts a new task that executes in the background.
        /// </summary>
        public static UnityTask Run(Action action)
        {
            // Passes CancellationToken.None to the token overload; registering on None never
            // invokes the callback, and disposing that registration does nothing.
            return Run(action, CancellationToken.None);
        }

        /// <summary>
        /// Starts a new task that executes in the background.
        /// </summary>
        public static UnityTask Run(Action action, CancellationToken cancellationToken)
        {
            // Work with no result still uses UnityTask<int>; the 0 set on success is only a
            // completion marker.
            UnityTask<int> unityTask = new UnityTask<int>();
            // Register runs the callback synchronously on the thread that calls Cancel, or right
            // here if the token is already canceled, so SetCanceled can happen even before the
            // work is posted.
            CancellationTokenRegistration register = 
                cancellationToken.Register(() =>
                {
                    // Cancellation that arrives on a background thread is routed through
                    // UnityTaskScheduler.Post; cancellation on any other thread is applied
                    // directly.
                    if (Thread.CurrentThread.IsBackground)
                    {
                        UnityTaskScheduler.Post(() => unityTask.SetCanceled());
                    }
                    else
                    {
                        unityTask.SetCanceled();
                    }
                });
            
            // The work is posted rather than run inline, so Run returns before action executes and
            // the caller can attach continuations first.
            UnityTaskScheduler.Post(() =>
            {
                try
                {
                    // SetResult sits inside the try, so an exception raised by SetResult itself
                    // also ends up in SetException.
                    action();
                    unityTask.SetResult(0);
                }
                catch (Exception e)
                {
                    // An exception from action becomes the task's fault instead of propagating
                    // into the scheduler.
                    unityTask.SetException(e);
                }
                finally
                {
                    // Disposing in finally drops the token callback once the work has ended in
                    // either state, so a later Cancel no longer reaches this task.
                    register.Dispose();
                }
            });

            // Returned at once; its state changes later, when the scheduler runs the posted
            // delegate or the token fires.
            return unityTask;
        }

        /// <summary>
        /// Starts a new task that executes in the background.
        /// </summary>
        public static UnityTask Run(Action<object> action, object arg)
        {
            // Object-argument form with no token; arg is captured by the posted lambda.
            return Run(action, arg, CancellationToken.None);
        }

        /// <summary>
        /// Starts a new task that executes in the background.
        /// </summary>
        public static UnityTask Run(Action<object> action, object arg, CancellationToken cancellationToken)
        {
            // Same cancellation and posting flow as Run(Action, CancellationToken), with arg
            // passed through to action.
            UnityTask<int> unityTask = new UnityTask<int>();
            CancellationTokenRegistration register = 
                cancellationToken.Register(() =>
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
            
            UnityTaskScheduler.Post(() =>
            {
                try
                {
                    // The captured arg reference is used only when the scheduler runs this
                    // delegate, so changes made to that object in the meantime are visible to
                    // action.
                    action(arg);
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
            });

            return unityTask;
        }

        /// <summary>
        /// Starts a new task that executes in the background.
        /// </summary>
        public static UnityTask Run<TArg>(Action<TArg> action, TArg arg)
        {
            // The generic single-argument form avoids the boxing that a value-type argument would
            // need with the object overload.
            return Run(action, arg, CancellationToken.None);
        }

        /// <summary>
        /// Starts a new task that executes in the background.
        /// </summary>
        public static UnityTask Run<TArg>(Action<TArg> action, TArg arg, CancellationToken cancellationToken)
        {
            // Same flow as the other action overloads; a value-type arg is copied into the closure
            // when this method is called.
            UnityTask<int> unityTask = new UnityTask<int>();
            CancellationTokenRegistration register =
                cancellationToken.Register(() =>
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

            UnityTaskScheduler.Post(() =>
            {
                try
                {
                    // A throw from action or from SetResult reaches SetException below.
                    action(arg);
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
            });

            return unityTask;
        }

        /// <summary>
        /// Starts a new task that executes in the background.
        /// </summary>
        public static UnityTask Run<TArg1, TArg2>(Action<TArg1, TArg2> action, TArg1 arg1, TArg2 arg2)
        {
            // Two-argument form with no token.
            return Run(action, arg1, arg2, CancellationToken.None);
        }

        /// <summary>
        /// Starts a new task that executes in the background.
        /// </summary>
        public static UnityTask Run<TArg1, TArg2>(Action<TArg1, TArg2> action, TArg1 arg1, TArg2 arg2, CancellationToken cancellationToken)
        {
            // Same pattern, with both arguments captured by the posted lambda.
            UnityTask<int> unityTask = new UnityTask<int>();
            CancellationTokenRegistration register =
                cancellationToken.Register(() =>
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
            UnityTaskScheduler.Post(() =>
            {
                try
                {
                    action(arg1, arg2);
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
            });

            return unityTask;
        }
        
        /// <summary>
        /// Starts a new task that executes in the background.
        /// </summary>
        public static UnityTask<T> Run<T>(Func<T> func)
        {
            // Form with a result and no token; T is inferred from func.
            return Run(func, CancellationToken.None);
        }

        /// <summary>
        /// Starts a new task that executes in the background.
        /// </summary>
        public static UnityTask<T> Run<T>(Func<T> func, CancellationToken cancellationToken)
        {
            // The value that func returns becomes the task's result directly, with no conversion
            // step in between.
            UnityTask<T> unityTask = new UnityTask<T>();
            CancellationTokenRegistration register =
                cancellationToken.Register(() =>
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
            UnityTaskScheduler.Post(() =>
            {
                try
                {
                    // func runs when the scheduler executes the posted delegate, not on the
                    // calling thread during Run.
                    T result = func();
                    unityTask.SetResult(result);
                }
                catch (Exception e)
                {
                    // A throw from func leaves the task faulted, and in that case SetResult is
                    // never reached.
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            });

            return unityTask;
        }

        /// <summary>
        /// Starts a new task that executes in the background.
        /// </summary>
        public static UnityTask<T> Run<T>(Func<object, T> func, object arg)
        {
            // Object-argument form with a result and no token.
            return Run(func, arg, CancellationToken.None);
        }

        /// <summary>
        /// Starts a new task that executes in the background.
        /// </summary>
        public static UnityTask<T> Run<T>(Func<object, T> func, object arg, CancellationToken cancellationToken)
        {
            // Same result flow as Run<T>(Func<T>, CancellationToken), with the object argument
            // captured for func.
            UnityTask<T> unityTask = new UnityTask<T>();
            CancellationTokenRegistration register =
                cancellationToken.Register(() =>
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
            UnityTaskScheduler.Post(() =>
            {
                try
                {
                    // func receives the captured arg only at execution time, inside the
                    // scheduler's call.
                    T result = func(arg);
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
            });

            return unityTask;
        }

        /// <summary>
        /// Starts a new task that executes in the background.
        /// </summary>
        public static UnityTask<T> Run<TArg, T>(Func<TArg, T> func, TArg arg)
        {
            // Generic-argument form with a result and no token; both type parameters are inferred
            // from func.
            return Run(func, arg, CancellationToken.None);
        }

        /// <summary>
        /// Starts a new task that executes in the background.
        /// </summary>
        public static UnityTask<T> Run<TArg, T>(Func<TArg, T> func, TArg arg, CancellationToken cancellationToken)
        {
            // Same flow, with a typed argument instead of object.
            UnityTask<T> unityTask = new UnityTask<T>();
            CancellationTokenRegistration register =
                cancellationToken.Register(() =>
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
            UnityTaskScheduler.Post(() =>
            {
                try
                {
                    // The result comes straight from func, and its exceptions are handled by the
                    // catch below.
                    T result = func(arg);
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
            });

            return unityTask;
        }

        /// <summary>
        /// Starts a new task that executes in the background.
        /// </summary>
        public static UnityTask<T> Run<TArg1, TArg2, T>(Func<TArg1, TArg2, T> func, TArg1 arg1, TArg2 arg2)
        {
            // Two-argument form with a result and no token.
            return Run(func, arg1, arg2, CancellationToken.None);
        }

        /// <summary>
        /// Starts a new task that executes in the background.
        /// </summary>
        public static UnityTask<T> Run<TArg1, TArg2, T>(Func<TArg1, TArg2, T> func, TArg1 arg1, TArg2 arg2, CancellationToken cancellationToken)
        {
            // Same flow, with two captured arguments.
            UnityTask<T> unityTask = new UnityTask<T>();
            CancellationTokenRegistration register = 
                cancellationToken.Register(() =>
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

            UnityTaskScheduler.Post(() =>
            {
                try
                {
                    // Both arguments are read from the closure when the scheduler runs this.
                    T result = func(arg1, arg2);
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
            });

            return unityTask;
        }

        /// <summary>
        /// Starts a new task that executes in the foreground.
        /// </summary>
        public static UnityTask Run(Func<IEnumerator> func)
        {
            // Coroutine form with no token.
            return Run(func, CancellationToken.None);
        }
        
        /// <summary>
        /// Starts a new task that executes in the foreground.
        /// </summary>
        public static UnityTask Run(Func<IEnumerator> func, CancellationToken cancellationToken)
        {
            // Unlike the delegate overloads, func is called right here on the calling thread to
            // create the enumerator; if func throws, the exception leaves Run instead of faulting
            // the task.
            UnityTask<int> unityTask = new UnityTask<int>();
            CancellationTokenRegistration register =
                cancellationToken.Register(() =>
                {
                    if (Thread.CurrentThread.IsBackground)
                    {
                        // Method-group form of the same background-thread routing that the
                        // delegate overloads use.
                        UnityTaskScheduler.Post(unityTask.SetCanceled);
                    }
                    else
                    {
                        unityTask.SetCanceled();
                    }
                });
            // Post takes the enumerator and a completion callback and returns a string, which is
            // stored as this task's HashCode; in this result-less form the callback's argument is
            // ignored.
            unityTask.HashCode = UnityTaskScheduler.Post(func(), (_) =>
            {
                // No try block is needed because nothing is converted; completion just records 0
                // and releases the token registration.
                unityTask.SetResult(0);
                register.Dispose();
            });
            return unityTask;
        }

        /// <summary>
        /// Starts a new task that executes in the foreground.
        /// </summary>
        public static UnityTask<T> Run<T>(Func<IEnumerator> func)
        {
            // Typed coroutine form with no token; T must be written out because it cannot be
            // inferred from Func<IEnumerator>.
            return Run<T>(func, CancellationToken.None);
        }

        /// <summary>
        /// Starts a new task that executes in the foreground.
        /// </summary>
        public static UnityTask<T> Run<T>(Func<IEnumerator> func, CancellationToken cancellationToken)
        {
            // Same flow as the result-less coroutine overload, except that the completion
            // callback's object argument is cast to T.
            UnityTask<T> unityTask = new UnityTask<T>();
            CancellationTokenRegistration register =
                cancellationToken.Register(() =>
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
            unityTask.HashCode = UnityTaskScheduler.Post(func(), (result) =>
            {
                try
                {
                    // Example: a callback value of boxed 5 with T = int succeeds, while T = string
                    // throws InvalidCastException; a null value with a value-type T throws
                    // NullReferenceException; both exceptions are caught and stored as the fault.
                    unityTask.SetResult((T)result);
                }
                catch (Exception e)
                {
                    unityTask.SetException(e);
                }
                finally
                {
                    // Runs whether or not the cast succeeded, so the token registration is always
                    // released once the coroutine reports completion.
                    register.Dispose();
                }
            });
            
            return unityTask;
        }

        /// <summary>
        /// Starts a new task that executes in the foreground.
        /// </summary>
        public static UnityTask Run(Func<object, IEnumerator> func, object arg)
        {
            // Coroutine form with an object argument and no token.
            return Run(func, arg, CancellationToken.None);
        }

        /// <summary>
        /// Starts a new task that executes in the foreground.
        /// </summary>
        public static UnityTask Run(Func<object, IEnumerator> func, object arg, CancellationToken cancellationToken)
        {
            // func(arg) is evaluated below on the calling thread before posting, so any work func
            // does before its first yield happens there.
            UnityTask<int> unityTask = new UnityTask<int>();
            CancellationTokenRegistration register =
                cancellationToken.Register(() =>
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
            // Same Post and HashCode handling as Run(Func<IEnumerator>, CancellationToken); the
            // coroutine's reported value is discarded.
            unityTask.HashCode = UnityTaskScheduler.Post(func(arg), (_) =>
            {
                unityTask.SetResult(0);
                register.Dispose();
            });
            
            return unityTask;
        }

        /// <summary>
        /// Starts a new task that executes in the foreground.
        /// </summary>
        public static UnityTask<T> Run<T>(Func<object, IEnumerator> func, object arg)
        {
            // Typed coroutine form with an object argument; T is given explicitly.
            return Run<T>(func, arg, CancellationToken.None);
        }

        /// <summary>
        /// Starts a new task that executes in the foreground.
        /// </summary>
        public static UnityTask<T> Run<T>(Func<object, IEnumerator> func, object arg, CancellationToken cancellationToken)
        {
            // Combines the object argument with the cast-to-T completion of the typed coroutine
            // overload.
            UnityTask<T> unityTask = new UnityTask<T>();
            CancellationTokenRegistration register =
                cancellationToken.Register(() =>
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
            // The enumerator is created from arg right away, and the completion callback converts
            // the reported object to T.
            unityTask.HashCode = UnityTaskScheduler.Post(func(arg), (result) =>
            {
                try
                {
                    unityTask.SetResult((T)result);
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
            
            return unityTask;
        }

        /// <summary>
        /// Starts a new task that executes in the foreground.
        /// </summary>
        public static UnityTask Run<TArg>(Func<TArg, IEnumerator> func, TArg arg)
        {
            // Generic-argument coroutine form with no token.
            return Run(func, arg, CancellationToken.None);
        }

        /// <summary>
        /// Starts a new task that executes in the foreground.
        /// </summary>
        public static UnityTask Run<TArg>(Func<TArg, IEnumerator> func, TArg arg, CancellationToken cancellationToken)
        {
            // Same as the object-argument coroutine overload, but a value-type argument is not
            // boxed.
            UnityTask<int> unityTask = new UnityTask<int>();
            CancellationTokenRegistration register =
                cancellationToken.Register(() =>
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
            // The coroutine's completion value is ignored and 0 is recorded.
            unityTask.HashCode = UnityTaskScheduler.Post(func(arg), (_) =>
            {
                unityTask.SetResult(0);
                register.Dispose();
            });
            
            return unityTask;
        }

        /// <summary>
        /// Starts a new task that executes in the foreground.
        /// </summary>
        public static UnityTask<T> Run<TArg, T>(Func<TArg, IEnumerator> func, TArg arg)
        {
            // Both type arguments are written out because T cannot be inferred from the delegate.
            return Run<TArg, T>(func, arg, CancellationToken.None);
        }

        /// <summary>
        /// Starts a new task that executes in the foreground.
        /// </summary>
        public static UnityTask<T> Run<TArg, T>(Func<TArg, IEnumerator> func, TArg arg, CancellationToken cancellationToken)
        {
            // Typed-argument coroutine form whose completion value is cast to T.
            UnityTask<T> unityTask = new UnityTask<T>();
            CancellationTokenRegistration register =
                cancellationToken.Register(() =>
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
            // If the cast in the callback fails, the task is faulted instead of completed.
            unityTask.HashCode = UnityTaskScheduler.Post(func(arg), (result) =>
            {
                try
                {
                    unityTask.SetResult((T)result);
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
            
            return unityTask;
        }

        /// <summary>
        /// Starts a new task that executes in the foreground.
        /// </summary>
        public static UnityTask Run<TArg1, TArg2>(Func<TArg1, TArg2, IEnumerator> func, TArg1 arg1, TArg2 arg2)
        {
            // Two-argument coroutine form with no token.
            return Run(func, arg1, arg2, CancellationToken.None);
        }

        /// <summary>
        /// Starts a new task that executes in the foreground.
        /// </summary>
        public static UnityTask Run<TArg1, TArg2>(Func<TArg1, TArg2, IEnumerator> func, TArg1 arg1, TArg2 arg2, CancellationToken cancellationToken)
        {
            // func(arg1, arg2) runs synchronously below to produce the enumerator that gets
            // posted.
            UnityTask<int> unityTask = new UnityTask<int>();
            CancellationTokenRegistration register =
                cancellationToken.Register(() =>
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
            // The callback parameter is named result but is unused, and completion records 0.
            unityTask.HashCode = UnityTaskScheduler.Post(func(arg1, arg2), (result) =>
            {
                unityTask.SetResult(0);
                register.Dispose();
            });
            
            return unityTask;
        }

        /// <summary>
        /// Starts a new task that executes in the foreground.
        /// </summary>
        public static UnityTask<T> Run<TArg1, TArg2, T>(Func<TArg1, TArg2, IEnumerator> func, TArg1 arg1, TArg2 arg2)
        {
            // Explicit type arguments are needed for the same reason as the other typed coroutine
            // overloads.
            return Run<TArg1, TArg2, T>(func, arg1, arg2, CancellationToken.None);
        }

        /// <summary>
        /// Starts a new task that executes in the foreground.
        /// </summary>
        public static UnityTask<T> Run<TArg1, TArg2, T>(Func<TArg1, TArg2, IEnumerator> func, TArg1 arg1, TArg2 arg2, CancellationToken cancellationToken)
        {
            // Two-argument coroutine form whose reported value is cast to T.
            UnityTask<T> unityTask = new UnityTask<T>();
            CancellationTokenRegistration register =
                cancellationToken.Register(() =>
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
            // The HashCode assignment and the cast-and-catch completion follow the same pattern as
            // the one-argument typed overloads.
            unityTask.HashCode = UnityTaskScheduler.Post(func(arg1, arg2), (result) =>
            {
                try
                {
                    unityTask.SetResult((T)result);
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
            
            return unityTask;
        }
        
        /// <summary>
        /// Creates a UnityTask that will complete when all of the	UnityTasks passed	in as arguments have completed.
        /// </summary>
        public static UnityTask WhenAll(IEnumerable<UnityTask> unityTasks)
        {
            // An array argument is redirected to the params overload, which does the null check
            // and filtering; a null reference fails the pattern and reaches the explicit check
            // below.
            if (unityTasks is UnityTask[] tasks1)
                return UnityTask.WhenAll(tasks1);
            if (unityTasks == null)
                throw new ArgumentNullException(nameof (unityTasks));
            // Null entries are dropped and the sequence is enumerated once into a new array; if
            // every entry was null, the returned task completes at once.
            UnityTask[] tasks2 = unityTasks.Where(t =>t != null).ToArray();
            return UnityTask.InternalWhenAll(tasks2);
        }

        /// <summary>
        /// Creates a UnityTask that will complete when all of the	UnityTasks passed	in as arguments have completed.
        /// </summary>
        public static UnityTask WhenAll(params UnityTask[] unityTasks)
        {
            // Null elements are filtered into a fresh array, so later changes to the caller's
            // array do not affect the wait.
            if (unityTasks == null)
                throw new ArgumentNullException(nameof (unityTasks));
            UnityTask[] tasks = unityTasks.Where(t => t != null).ToArray();
            return UnityTask.InternalWhenAll(tasks);
        }

        /// <summary>
        /// Creates a UnityTask that will complete when all of the	UnityTasks passed	in as arguments have completed.
        /// </summary>
        public static UnityTask<T[]> WhenAll<T>(IEnumerable<UnityTask<T>> unityTasks)
        {
            // Typed counterpart of the array redirect, producing a T[] result.
            if (unityTasks is UnityTask<T>[] tasks1)
                return UnityTask.WhenAll<T>(tasks1);
            if (unityTasks == null)
                throw new ArgumentNullException(nameof (unityTasks));
            // Enumerates the sequence once; if nulls are dropped, the input positions no longer
            // line up with anything in the result.
            UnityTask<T>[] tasks2 = unityTasks.Where(t => t != null).ToArray();
            return UnityTask.InternalWhenAll<T>(tasks2);
        }

        /// <summary>
        /// Creates a UnityTask that will complete when all of the	UnityTasks passed	in as arguments have completed.
        /// </summary>
        public static UnityTask<T[]> WhenAll<T>(params UnityTask<T>[] unityTasks)
        {
            // Typed params entry point, with the same null check and filtering.
            if (unityTasks == null)
                throw new ArgumentNullException(nameof (unityTasks));
            UnityTask<T>[] tasks = unityTasks.Where(t => t != null).ToArray();
            return UnityTask.InternalWhenAll<T>(tasks);
        }
  
        /// <summary>
        /// Counts down a counter shared by all callbacks, one step per input that reports, and
        /// settles the returned task when the last one has reported.
        /// </summary>
        private static UnityTask InternalWhenAll(IReadOnlyCollection<UnityTask> unityTasks)
        {
            // An empty set completes immediately through FromResult(0), without touching the
            // scheduler.
            if (unityTasks.Count == 0)
            {
                return FromResult(0);
            }
            
            UnityTask<int> unityTask = new UnityTask<int>();
            // count, exceptions and isCanceled are locals captured by every callback below, so all
            // inputs update one shared tally.
            int count = unityTasks.Count;
            List<Exception> exceptions = null;
            bool isCanceled = false;
            foreach (UnityTask t in unityTasks)
            {
                // ContinueWith fires for every outcome, faulted and canceled included; the
                // UnityTask it returns is not kept.
                t.ContinueWith(incompleteTask =>
                {
                    // A two-step decrement, equivalent to count-- on the shared counter.
                    int num = count;
                    count = num - 1;
                    // Faulted is checked before canceled, so each input is counted in at most one
                    // category.
                    if (incompleteTask.IsFaulted)
                    {
                        if (exceptions == null)
                        {
                            // Created lazily, so a run with no faults leaves exceptions null, and
                            // that null is what the final check tests.
                            exceptions = new List<Exception>();
                        }

                        // Inner exceptions are flattened into a single list rather than nesting
                        // each input's AggregateException.
                        exceptions.AddRange(incompleteTask.Exception.InnerExceptions);
                    }
                    else if (incompleteTask.IsCanceled)
                    {
                        // Only a flag is kept; which input was canceled is not recorded.
                        isCanceled = true;
                    }

                    // Priority once the last input reports: any fault wins, then any cancellation,
                    // otherwise success. Example: three inputs where one faults with two inner
                    // exceptions, one is canceled and one succeeds end faulted with an
                    // AggregateException holding those two exceptions.
                    if (count == 0)
                    {
                        if (exceptions != null)
                        {
                            unityTask.SetException(new AggregateException(exceptions));
                        }
                        else if (isCanceled)
                        {
                            unityTask.SetCanceled();
                        }
                        else
                        {
                            unityTask.SetResult(0);
                        }
                    }
                });
            }

            return unityTask;
        }

        /// <summary>
        /// Typed variant that also stores each successful value at its input's position in a shared array.
        /// </summary>
        private static UnityTask<T[]> InternalWhenAll<T>(IReadOnlyCollection<UnityTask<T>> unityTasks)
        {
            if (unityTasks.Count == 0)
            {
                // An empty input gives a completed task whose result is null, not an empty array.
                return FromResult<T[]>(null);
            }
            
            UnityTask<T[]> unityTask = new UnityTask<T[]>();
            int count = unityTasks.Count;
            // Sized to the input count; each entry is stored at its input's position.
            var result = new T[count];
            int nextIndex = 0;
            List<Exception> exceptions = null;
            bool isCanceled = false;
            foreach (UnityTask<T> t in unityTasks)
            {
                int position = nextIndex++;
                t.ContinueWith(incompleteTask =>
                {
                    int num = count;
                    count = num - 1;
                    if (incompleteTask.IsFaulted)
                    {
                        if (exceptions == null)
                        {
                            exceptions = new List<Exception>();
                        }

                        // Faults are gathered exactly as in the untyped version.
                        exceptions.AddRange(incompleteTask.Exception.InnerExceptions);
                    }
                    else if (incompleteTask.IsCanceled)
                    {
                        isCanceled = true;
                    }
                    else
                    {
                        // Only successful inputs store a value, at their input position. Example:
                        // inputs a→1, b→2, c→3 finishing b, c, a give [1, 2, 3] while count goes
                        // 3, 2, 1, 0.
                        result[position] = incompleteTask.Result;
                    }

                    if (count == 0)
                    {
                        if (exceptions != null)
                        {
                            unityTask.SetException(new AggregateException(exceptions));
                        }
                        else if (isCanceled)
                        {
                            unityTask.SetCanceled();
                        }
                        else
                        {
                            // ToArray copies the shared array, so the result array is independent
                            // of it.
                            unityTask.SetResult(result.ToArray());
                        }
                    }
                });
            }

            return unityTask;
        }

        /// <summary>
        /// Creates a UnityTask that will complete when any of the	UnityTasks passed	in as arguments have completed.
        /// </summary>
        public static UnityTask<UnityTask> WhenAny(IEnumerable<UnityTask> unityTasks)
        {
            // Same array redirect and null handling as WhenAll.
            if (unityTasks is UnityTask[] tasks1)
                return WhenAny(tasks1);
            if (unityTasks == null)
                throw new ArgumentNullException(nameof(unityTasks));
            // Nulls are dropped; if none remain, the result completes at once with null.
            UnityTask[] tasks2 = unityTasks.Where(t => t != null).ToArray();
            return InternalWhenAny(tasks2);
        }
        
        /// <summary>
        /// Creates a UnityTask that will complete when any of the	UnityTasks passed	in as arguments have completed.
        /// </summary>
        public static UnityTask<UnityTask> WhenAny(params UnityTask[] unityTasks)
        {
            // Params entry point that filters out null tasks before waiting.
            if (unityTasks == null)
                throw new ArgumentNullException(nameof(unityTasks));
            UnityTask[] tasks = unityTasks.Where(t => t != null).ToArray();
            return InternalWhenAny(tasks);
        }

        /// <summary>
        /// Creates a UnityTask that will complete when any of the	UnityTasks passed	in as arguments have completed.
        /// </summary>
        public static UnityTask<UnityTask<T>> WhenAny<T>(IEnumerable<UnityTask<T>> unityTasks)
        {
            // Typed array redirect for WhenAny.
            if (unityTasks is UnityTask<T>[] tasks1)
                return WhenAny<T>(tasks1);
            if (unityTasks == null)
                throw new ArgumentNullException(nameof(unityTasks));
            // Enumerates the sequence once into a filtered array.
            UnityTask<T>[] tasks2 = unityTasks.Where(t => t != null).ToArray();
            return InternalWhenAny<T>(tasks2);
        }

        /// <summary>
        /// Creates a UnityTask that will complete when any of the	UnityTasks passed	in as arguments have completed.
        /// </summary>
        public static UnityTask<UnityTask<T>> WhenAny<T>(params UnityTask<T>[] unityTasks)
        {
            // Typed params entry point with the same null filtering.
            if (unityTasks == null)
                throw new ArgumentNullException(nameof(unityTasks));
            UnityTask<T>[] tasks = unityTasks.Where(t => t != null).ToArray();
            return InternalWhenAny<T>(tasks);
        }

        /// <summary>
        /// Settles the returned task with whichever input reports first; faulted or canceled inputs
        /// count too, and the returned task itself succeeds with that input as its result.
        /// </summary>
        private static UnityTask<UnityTask> InternalWhenAny(IReadOnlyCollection<UnityTask> unityTasks)
        {
            if (unityTasks.Count == 0)
            {
                // Empty input yields an already-completed task whose result is null.
                return FromResult<UnityTask>(null);
            }
            
            UnityTask<UnityTask> unityTask = new UnityTask<UnityTask>();
            // Shared flag, set after the first SetResult so that later completions return early.
            bool isCompleted = false;
            
            foreach (UnityTask task in unityTasks)
            {
                // The lambda ignores its parameter and uses the captured loop variable task, which
                // C# 5 and later scope per iteration, so each callback refers to its own input.
                task.ContinueWith(currentTask =>
                {
                    if (isCompleted)
                    {
                        return;
                    }

                    // Example: for inputs A and B where B finishes first, the result is B; A's
                    // later callback sees isCompleted and returns.
                    unityTask.SetResult(task);
                    isCompleted = true;
                });
            }

            return unityTask;
        }

        /// <summary>
        /// Typed variant with the same first-one-wins logic; the result is the UnityTask&lt;T&gt;
        /// itself, so callers read its Result or state from it.
        /// </summary>
        private static UnityTask<UnityTask<T>> InternalWhenAny<T>(IReadOnlyCollection<UnityTask<T>> unityTasks)
        {
            if (unityTasks.Count == 0)
            {
                return FromResult<UnityTask<T>>(null);
            }
            
            UnityTask<UnityTask<T>> unityTask = new UnityTask<UnityTask<T>>();
            bool isCompleted = false;
            
            foreach (UnityTask<T> task in unityTasks)
            {
                task.ContinueWith(currentTask =>
                {
                    if (isCompleted)
                    {
                        return;
                    }

                    unityTask.SetResult(task);
                    isCompleted = true;
                });
            }

            return unityTask;
        }

        /// <summary>
        /// Creates a UnityTask that will complete when the delegate passed as an argument return true.
        /// </summary>
        public static UnityTask WaitUntil(Func<bool> predicate, CancellationToken cancellationToken)
        {
            // Runs a coroutine that yields one Unity WaitUntil, which evaluates predicate once per
            // frame until it returns true; predicate therefore runs wherever the coroutine is
            // stepped.
            return Run(() => WaitUntilCoroutine(predicate), cancellationToken);
        }

        /// <summary>
        /// Creates a UnityTask that will complete when the delegate passed as an argument return false.
        /// </summary>
        public static UnityTask WaitWhile(Func<bool> predicate, CancellationToken cancellationToken)
        {
            // Mirror of WaitUntil: completes on the first frame in which predicate returns false.
            return Run(() => WaitWhileCoroutine(predicate), cancellationToken);
        }
        
        /// <summary>
        /// Wraps the single WaitUntil yield so that Run can treat it as an ordinary coroutine.
        /// </summary>
        static IEnumerator WaitUntilCoroutine(Func<bool> predicate)
        {
            yield return new WaitUntil(predicate);
        }
        
        /// <summary>
        /// Wraps the single WaitWhile yield in the same way.
        /// </summary>
        static IEnumerator WaitWhileCoroutine(Func<bool> predicate)
        {
            yield return new WaitWhile(predicate);
        }
        
        /// <summary>
        /// ContinueToBackground with no token.
        /// </summary>
        public Task ContinueToBackground(Action<UnityTask> continuation)
        {
            return ContinueToBackground(continuation, CancellationToken.None);
        }

        /// <summary>
        /// Returns a plain System.Threading.Tasks.Task backed by a TaskCompletionSource, so the
        /// continuation's outcome is observed with await or the Task APIs rather than with
        /// UnityTask continuations.
        /// </summary>
        public Task ContinueToBackground(Action<UnityTask> continuation, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<int>();
            // An already-canceled token cancels tcs during this call; a later Cancel cancels it on
            // the thread that calls Cancel.
            var register = cancellationToken.Register(() => tcs.SetCanceled());
                
            // This wrapper is what gets queued or posted in place of the user continuation, and it
            // receives the completed UnityTask.
            Action<UnityTask> runContinuationInTask = (p_unityTask) =>
            {
                // If cancellation won before this task completed, the continuation is skipped and
                // the registration released.
                if (tcs.Task.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                // The continuation body runs on the thread pool; passing the token lets Task.Run
                // skip starting it if cancellation arrives before a pool thread picks it up.
                Task.Run(() =>
                {
                    try
                    {
                        continuation(p_unityTask);
                        // SetResult sits inside the try, so an exception it raises is passed to
                        // SetException.
                        tcs.SetResult(0);
                    }
                    catch (Exception e)
                    {
                        tcs.SetException(e);
                    }
                    finally
                    {
                        // Released after the pool work ends, so the token no longer holds a
                        // callback that targets tcs.
                        register.Dispose();
                    }
                }, cancellationToken);
            };

            // An already-completed task posts the wrapper instead of calling it inline, which
            // keeps the same asynchronous hand-off as the queued path.
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuationInTask(this));
            }
            else
            {
                // The queued wrapper is handed this task once it completes.
                _continuationActions.Add(runContinuationInTask);
            }
            
            // This Task completes from the pool thread, not from the scheduler.
            return tcs.Task;
        }
        
        /// <summary>
        /// Object-argument ContinueToBackground with no token.
        /// </summary>
        public Task ContinueToBackground(Action<UnityTask, object> continuation, object arg)
        {
            return ContinueToBackground(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same TaskCompletionSource and Task.Run flow, with arg passed along to the continuation.
        /// </summary>
        public Task ContinueToBackground(Action<UnityTask, object> continuation, object arg, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<int>();
            var register = cancellationToken.Register(() => tcs.SetCanceled());
                
            Action<UnityTask> runContinuationInTask = (p_unityTask) =>
            {
                if (tcs.Task.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                Task.Run(() =>
                {
                    try
                    {
                        // arg is the captured reference and is read on the pool thread.
                        continuation(p_unityTask, arg);
                        tcs.SetResult(0);
                    }
                    catch (Exception e)
                    {
                        tcs.SetException(e);
                    }
                    finally
                    {
                        register.Dispose();
                    }
                }, cancellationToken);
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuationInTask(this));
            }
            else
            {
                _continuationActions.Add(runContinuationInTask);
            }
            
            return tcs.Task;
        }

        /// <summary>
        /// Generic-argument ContinueToBackground with no token.
        /// </summary>
        public Task ContinueToBackground<TArg>(Action<UnityTask, TArg> continuation, TArg arg)
        {
            return ContinueToBackground(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same flow, with a typed argument that is not boxed.
        /// </summary>
        public Task ContinueToBackground<TArg>(Action<UnityTask, TArg> continuation, TArg arg, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<int>();
            var register = cancellationToken.Register(() => tcs.SetCanceled());
                
            Action<UnityTask> runContinuationInTask = (p_unityTask) =>
            {
                if (tcs.Task.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                Task.Run(() =>
                {
                    try
                    {
                        continuation(p_unityTask, arg);
                        tcs.SetResult(0);
                    }
                    catch (Exception e)
                    {
                        tcs.SetException(e);
                    }
                    finally
                    {
                        register.Dispose();
                    }
                }, cancellationToken);
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuationInTask(this));
            }
            else
            {
                _continuationActions.Add(runContinuationInTask);
            }
            
            return tcs.Task;
        }

        /// <summary>
        /// Two-argument ContinueToBackground with no token.
        /// </summary>
        public Task ContinueToBackground<TArg1, TArg2>(Action<UnityTask, TArg1, TArg2> continuation, TArg1 arg1, TArg2 arg2)
        {
            return ContinueToBackground(continuation, arg1, arg2, CancellationToken.None);
        }

        /// <summary>
        /// Same flow, with both arguments captured and passed on the pool thread.
        /// </summary>
        public Task ContinueToBackground<TArg1, TArg2>(Action<UnityTask, TArg1, TArg2> continuation, TArg1 arg1, TArg2 arg2, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<int>();
            var register = cancellationToken.Register(() => tcs.SetCanceled());
                
            Action<UnityTask> runContinuationInTask = (p_unityTask) =>
            {
                if (tcs.Task.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                Task.Run(() =>
                {
                    try
                    {
                        continuation(p_unityTask, arg1, arg2);
                        tcs.SetResult(0);
                    }
                    catch (Exception e)
                    {
                        tcs.SetException(e);
                    }
                    finally
                    {
                        register.Dispose();
                    }
                }, cancellationToken);
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuationInTask(this));
            }
            else
            {
                _continuationActions.Add(runContinuationInTask);
            }
            
            return tcs.Task;
        }

        /// <summary>
        /// ContinueToBackground with a result and no token; T is inferred from the continuation.
        /// </summary>
        public Task<T> ContinueToBackground<T>(Func<UnityTask, T> continuation)
        {
            return ContinueToBackground(continuation, CancellationToken.None);
        }

        /// <summary>
        /// TaskCompletionSource&lt;T&gt; carries the continuation's return value into the returned
        /// Task&lt;T&gt;.
        /// </summary>
        public Task<T> ContinueToBackground<T>(Func<UnityTask,T> continuation, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<T>();
            var register = cancellationToken.Register(() => tcs.SetCanceled());
                
            Action<UnityTask> runContinuationInTask = (p_unityTask) =>
            {
                if (tcs.Task.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                Task.Run(() =>
                {
                    try
                    {
                        T result = continuation(p_unityTask);
                        // The value computed on the pool thread completes the Task<T> directly.
                        tcs.SetResult(result);
                    }
                    catch (Exception e)
                    {
                        tcs.SetException(e);
                    }
                    finally
                    {
                        register.Dispose();
                    }
                }, cancellationToken);
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuationInTask(this));
            }
            else
            {
                _continuationActions.Add(runContinuationInTask);
            }
            
            return tcs.Task;
        }

        /// <summary>
        /// Object-argument ContinueToBackground with a result and no token.
        /// </summary>
        public Task<T> ContinueToBackground<T>(Func<UnityTask, object, T> continuation, object arg)
        {
            return ContinueToBackground(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same flow as the result-returning overload, with arg supplied to the continuation.
        /// </summary>
        public Task<T> ContinueToBackground<T>(Func<UnityTask, object, T> continuation, object arg, CancellationToken cancellationToken)
        {
            var tcs = new TaskCompletionSource<T>();
            var register = cancellationToken.Register(() => tcs.SetCanceled());
                
            Action<UnityTask> runContinuationInTask = (p_unityTask) =>
            {
                if (tcs.Task.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                Task.Run(() =>
                {
                    try
                    {
                        T result = continuation(p_unityTask, arg);
                        tcs.SetResult(result);
                    }
                    catch (Exception e)
                    {
                        tcs.SetException(e);
                    }
                    finally
                    {
                        register.Dispose();
                    }
                }, cancellationToken);
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuationInTask(this));
            }
            else
            {
                _continuationActions.Add(runContinuationInTask);
            }
            
            return tcs.Task;
        }

        /// <summary>
        /// ContinueWith with no token.
        /// </summary>
        public UnityTask ContinueWith(Action<UnityTask> continuation)
        {
            return ContinueWith(continuation, CancellationToken.None);
        }

        /// <summary>
        /// The continuation runs inside the wrapper on whichever thread invokes it, and its outcome
        /// is captured in a new UnityTask&lt;int&gt;.
        /// </summary>
        public UnityTask ContinueWith(Action<UnityTask> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
            // Same background-thread routing of SetCanceled as the Run overloads.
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                // A canceled returned task means the token fired before the source completed, so
                // the continuation is skipped.
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                try
                {
                    // The source task is passed in whatever state it ended in; the continuation
                    // must check IsFaulted or IsCanceled itself.
                    continuation(p_unityTask);
                    unityTask.SetResult(0);
                }
                catch (Exception e)
                {
                    // A throw from the continuation faults only the returned task, never the
                    // source.
                    unityTask.SetException(e);
                }
                finally
                {
                    register.Dispose();
                }
            };

            if (_isCompleted)
            {
                // Posting keeps late registrations asynchronous: the continuation runs when the
                // scheduler processes this delegate, not during ContinueWith.
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }

            // This is the task that WhenAll and WhenAny receive from their calls and discard.
            return unityTask;
        }

        /// <summary>
        /// Object-argument ContinueWith with no token.
        /// </summary>
        public UnityTask ContinueWith(Action<UnityTask, object> continuation, object arg)
        {
            return ContinueWith(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same wrapper flow as ContinueWith(Action&lt;UnityTask&gt;, CancellationToken), plus the
        /// captured arg.
        /// </summary>
        public UnityTask ContinueWith(Action<UnityTask, object> continuation, object arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                try
                {
                    continuation(p_unityTask, arg);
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
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }
            
            return unityTask;
        }

        /// <summary>
        /// Generic-argument ContinueWith with no token.
        /// </summary>
        public UnityTask ContinueWith<TArg> (Action<UnityTask, TArg> continuation, TArg arg)
        {
            return ContinueWith(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same flow, with a typed argument.
        /// </summary>
        public UnityTask ContinueWith<TArg>(Action<UnityTask, TArg> continuation, TArg arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                try
                {
                    continuation(p_unityTask, arg);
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
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }
            
            return unityTask;
        }
        
        /// <summary>
        /// Two-argument ContinueWith with no token.
        /// </summary>
        public UnityTask ContinueWith<TArg1, TArg2>(Action<UnityTask, TArg1, TArg2> continuation, TArg1 arg1, TArg2 arg2)
        {
            return ContinueWith(continuation, arg1, arg2, CancellationToken.None);
        }

        /// <summary>
        /// Same flow, with both arguments captured.
        /// </summary>
        public UnityTask ContinueWith<TArg1, TArg2>(Action<UnityTask, TArg1, TArg2> continuation, TArg1 arg1, TArg2 arg2, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                try
                {
                    continuation(p_unityTask, arg1, arg2);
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
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }
            
            return unityTask;
        }

        /// <summary>
        /// ContinueWith with a result and no token.
        /// </summary>
        public UnityTask<T> ContinueWith<T>(Func<UnityTask, T> continuation)
        {
            return ContinueWith(continuation, CancellationToken.None);
        }

        /// <summary>
        /// The continuation's return value becomes the result of the returned UnityTask&lt;T&gt;.
        /// </summary>
        public UnityTask<T> ContinueWith<T>(Func<UnityTask,T> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<T>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                try
                {
                    T result = continuation(p_unityTask);
                    // Set on whichever thread runs the wrapper, since no extra post happens here.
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
            };
            
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }

            return unityTask;
        }

        /// <summary>
        /// Object-argument result ContinueWith with no token.
        /// </summary>
        public UnityTask<T> ContinueWith<T>(Func<UnityTask, object, T> continuation, object arg)
        {
            return ContinueWith(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Result flow as above, with arg supplied.
        /// </summary>
        public UnityTask<T> ContinueWith<T>(Func<UnityTask, object, T> continuation, object arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<T>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                try
                {
                    T result = continuation(p_unityTask, arg);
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
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }
            
            return unityTask;
        }

        /// <summary>
        /// Task-returning ContinueWith with no token.
        /// </summary>
        public UnityTask<UnityTask> ContinueWith(Func<UnityTask, UnityTask> continuation)
        {
            return ContinueWith(continuation, CancellationToken.None);
        }

        /// <summary>
        /// Returns a task whose result is the UnityTask the continuation produces, so callers get a
        /// nested task.
        /// </summary>
        public UnityTask<UnityTask> ContinueWith(Func<UnityTask, UnityTask> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<UnityTask>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                try
                {
                    // Passes this instead of p_unityTask; both refer to the source task, because
                    // every call site of the wrapper supplies this.
                    UnityTask result = continuation(this);
                    // The outer task completes as soon as the continuation returns its UnityTask,
                    // not when that inner task finishes; the inner one must be awaited separately
                    // through Result.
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
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }
            
            return unityTask;
        }

        /// <summary>
        /// Object-argument form of the nested-task ContinueWith.
        /// </summary>
        public UnityTask<UnityTask> ContinueWith(Func<UnityTask, object, UnityTask> continuation, object arg)
        {
            return ContinueWith(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same nested result as above, with arg passed to the continuation.
        /// </summary>
        public UnityTask<UnityTask> ContinueWith(Func<UnityTask, object, UnityTask> continuation, object arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<UnityTask>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                try
                {
                    UnityTask result = continuation(p_unityTask, arg);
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
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }
            
            return unityTask;
        }

        /// <summary>
        /// Typed nested-task ContinueWith with no token.
        /// </summary>
        public UnityTask<UnityTask<T>> ContinueWith<T>(Func<UnityTask, UnityTask<T>> continuation)
        {
            return ContinueWith(continuation, CancellationToken.None);
        }

        /// <summary>
        /// The result is the UnityTask&lt;T&gt; the continuation returns, still unfinished at that
        /// point unless it was already complete.
        /// </summary>
        public UnityTask<UnityTask<T>> ContinueWith<T>(Func<UnityTask, UnityTask<T>> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<UnityTask<T>>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                try
                {
                    UnityTask<T> result = continuation(p_unityTask);
                    // Completion of the outer task does not depend on the inner task's state.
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
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }

            return unityTask;
        }

        /// <summary>
        /// Object-argument form of the typed nested-task ContinueWith.
        /// </summary>
        public UnityTask<UnityTask<T>> ContinueWith<T>(Func<UnityTask, object, UnityTask<T>> continuation, object arg)
        {
            return ContinueWith(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same flow, with arg passed to the continuation.
        /// </summary>
        public UnityTask<UnityTask<T>> ContinueWith<T>(Func<UnityTask, object, UnityTask<T>> continuation, object arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<UnityTask<T>>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                try
                {
                    UnityTask<T> result = continuation(p_unityTask, arg);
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
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }
            
            return unityTask;
        }
        
        /// <summary>
        /// Coroutine ContinueWith with no token.
        /// </summary>
        public UnityTask ContinueWith(Func<UnityTask, IEnumerator> continuation)
        {
            return ContinueWith(continuation, CancellationToken.None);
        }

        /// <summary>
        /// The continuation produces a coroutine, and the returned task completes when that
        /// coroutine finishes rather than when the continuation returns.
        /// </summary>
        public UnityTask ContinueWith(Func<UnityTask, IEnumerator> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

                // The coroutine is created inside the wrapper only after the source completes, so
                // this task's HashCode stays null until then; if creating it throws, the task
                // faults.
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
                unityTask.HashCode = UnityTaskScheduler.Post(routine, (_) =>
                {
                    // The reported value is ignored and 0 is recorded as the completion marker.
                    unityTask.SetResult(0);
                    register.Dispose();
                });
            };
            
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }
            
            return unityTask;
        }

        /// <summary>
        /// Object-argument coroutine ContinueWith with no token.
        /// </summary>
        public UnityTask ContinueWith(Func<UnityTask, object, IEnumerator> continuation, object arg)
        {
            return ContinueWith(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same deferred coroutine creation, with arg supplied to the continuation.
        /// </summary>
        public UnityTask ContinueWith(Func<UnityTask, object, IEnumerator> continuation, object arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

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
                unityTask.HashCode = UnityTaskScheduler.Post(routine, (_) =>
                {
                    unityTask.SetResult(0);
                    register.Dispose();
                });
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }
            
            return unityTask;
        }

        /// <summary>
        /// Typed coroutine ContinueWith with no token; T is written out explicitly.
        /// </summary>
        public UnityTask<T> ContinueWith<T>(Func<UnityTask, IEnumerator> continuation)
        {
            return ContinueWith<T>(continuation, CancellationToken.None);
        }

        /// <summary>
        /// Like the untyped coroutine continuation, but the value the coroutine reports is cast to
        /// T.
        /// </summary>
        public UnityTask<T> ContinueWith<T>(Func<UnityTask,IEnumerator> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<T>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }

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
                unityTask.HashCode = UnityTaskScheduler.Post(routine, (result) =>
                {
                    try
                    {
                        // The same cast rules as Run<T>(Func<IEnumerator>) apply: a mismatched
                        // type or a null value for a value-type T faults the task.
                        unityTask.SetResult((T)result);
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
            };
            
            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }

            return unityTask;
        }

        /// <summary>
        /// Object-argument typed coroutine ContinueWith with no token.
        /// </summary>
        public UnityTask<T> ContinueWith<T>(Func<UnityTask, object, IEnumerator> continuation, object arg)
        {
            return ContinueWith<T>(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Combines arg with the cast-to-T completion.
        /// </summary>
        public UnityTask<T> ContinueWith<T>(Func<UnityTask, object, IEnumerator> continuation, object arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<T>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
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
                unityTask.HashCode = UnityTaskScheduler.Post(routine, (result) =>
                {
                    try
                    {
                        unityTask.SetResult((T)result);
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
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }
            
            return unityTask;
        }

        /// <summary>
        /// ContinueWith returning a Task, with no token.
        /// </summary>
        public UnityTask<Task> ContinueWith(Func<UnityTask, Task> continuation)
        {
            return ContinueWith(continuation, CancellationToken.None);
        }

        /// <summary>
        /// Wraps the Task that the continuation returns as the result of a UnityTask&lt;Task&gt;.
        /// </summary>
        public UnityTask<Task> ContinueWith(Func<UnityTask, Task> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<Task>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                try
                {
                    Task result = continuation(p_unityTask);
                    // The Task is stored without being awaited, so the returned UnityTask
                    // completes as soon as the continuation returns, whatever the Task's own
                    // state.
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
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }

            return unityTask;
        }

        /// <summary>
        /// ContinueWith returning Task&lt;T&gt;, with no token.
        /// </summary>
        public UnityTask<Task<T>> ContinueWith<T>(Func<UnityTask, Task<T>> continuation)
        {
            return ContinueWith(continuation, CancellationToken.None);
        }

        /// <summary>
        /// Same wrapping as above, for a Task&lt;T&gt;.
        /// </summary>
        public UnityTask<Task<T>> ContinueWith<T>(Func<UnityTask, Task<T>> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<Task<T>>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                try
                {
                    Task<T> result = continuation(p_unityTask);
                    // The Task<T> is stored unawaited; its value is read from the stored Task
                    // itself.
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
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }

            return unityTask;
        }

        /// <summary>
        /// ContinueWithBackground with no token.
        /// </summary>
        public UnityTask ContinueWithBackground(Action<UnityTask> continuation)
        {
            return ContinueWithBackground(continuation, CancellationToken.None);
        }

        /// <summary>
        /// Runs the continuation on the thread pool but completes the returned UnityTask through
        /// the scheduler.
        /// </summary>
        public UnityTask ContinueWithBackground(Action<UnityTask> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                // Unlike ContinueToBackground, completion is posted back through
                // UnityTaskScheduler, so SetResult and SetException are called from the scheduler
                // and not from the pool thread; no token is passed to Task.Run here.
                Task.Run(() =>
                {
                    try
                    {
                        continuation(p_unityTask);
                        // Posting instead of setting directly keeps every state change of the
                        // returned task on the scheduler side.
                        UnityTaskScheduler.Post(() => unityTask.SetResult(0));
                    }
                    catch (Exception e)
                    {
                        // The exception is captured into the posted lambda and applied when the
                        // scheduler runs it.
                        UnityTaskScheduler.Post(() => unityTask.SetException(e));
                    }
                    finally
                    {
                        // Disposal happens on the pool thread right after posting, possibly before
                        // the posted completion has run.
                        register.Dispose();
                    }
                });
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }
            
            return unityTask;
        }

        /// <summary>
        /// Object-argument ContinueWithBackground with no token.
        /// </summary>
        public UnityTask ContinueWithBackground(Action<UnityTask, object> continuation, object arg)
        {
            return ContinueWithBackground(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same pool-then-post flow, with arg supplied to the continuation.
        /// </summary>
        public UnityTask ContinueWithBackground(Action<UnityTask, object> continuation, object arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                Task.Run(() =>
                {
                    try
                    {
                        continuation(p_unityTask, arg);
                        UnityTaskScheduler.Post(() => unityTask.SetResult(0));
                    }
                    catch (Exception e)
                    {
                        UnityTaskScheduler.Post(() => unityTask.SetException(e));
                    }
                    finally
                    {
                        register.Dispose();
                    }
                });
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }
            
            return unityTask;
        }

        /// <summary>
        /// Generic-argument ContinueWithBackground with no token.
        /// </summary>
        public UnityTask ContinueWithBackground<TArg>(Action<UnityTask, TArg> continuation, TArg arg)
        {
            return ContinueWithBackground(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same flow, with a typed argument.
        /// </summary>
        public UnityTask ContinueWithBackground<TArg>(Action<UnityTask, TArg> continuation, TArg arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                Task.Run(() =>
                {
                    try
                    {
                        continuation(p_unityTask, arg);
                        UnityTaskScheduler.Post(() => unityTask.SetResult(0));
                    }
                    catch (Exception e)
                    {
                        UnityTaskScheduler.Post(() => unityTask.SetException(e));
                    }
                    finally
                    {
                        register.Dispose();
                    }
                });
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }
            
            return unityTask;
        }
        
        /// <summary>
        /// Two-argument ContinueWithBackground with no token.
        /// </summary>
        public UnityTask ContinueWithBackground<TArg1, TArg2>(Action<UnityTask, TArg1, TArg2> continuation, TArg1 arg1, TArg2 arg2)
        {
            return ContinueWithBackground(continuation, arg1, arg2, CancellationToken.None);
        }

        /// <summary>
        /// Same flow, with both arguments passed on the pool thread.
        /// </summary>
        public UnityTask ContinueWithBackground<TArg1, TArg2>(Action<UnityTask, TArg1, TArg2> continuation, TArg1 arg1, TArg2 arg2, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<int>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                Task.Run(() =>
                {
                    try
                    {
                        continuation(p_unityTask, arg1, arg2);
                        UnityTaskScheduler.Post(() => unityTask.SetResult(0));
                    }
                    catch (Exception e)
                    {
                        UnityTaskScheduler.Post(() => unityTask.SetException(e));
                    }
                    finally
                    {
                        register.Dispose();
                    }
                });
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }
            
            return unityTask;
        }

        /// <summary>
        /// Result-returning ContinueWithBackground with no token.
        /// </summary>
        public UnityTask<T> ContinueWithBackground<T>(Func<UnityTask, T> continuation)
        {
            return ContinueWithBackground(continuation, CancellationToken.None);
        }

        /// <summary>
        /// The continuation computes its value on the pool thread, and the value is delivered to
        /// the returned task through the scheduler.
        /// </summary>
        public UnityTask<T> ContinueWithBackground<T>(Func<UnityTask,T> continuation, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<T>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                Task.Run(() =>
                {
                    try
                    {
                        T result = continuation(p_unityTask);
                        // The result is captured into the posted lambda, so the value from the
                        // pool thread reaches SetResult on the scheduler side.
                        UnityTaskScheduler.Post(() => unityTask.SetResult(result));
                    }
                    catch (Exception e)
                    {
                        UnityTaskScheduler.Post(() => unityTask.SetException(e));
                    }
                    finally
                    {
                        register.Dispose();
                    }
                });
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }

            return unityTask;
        }

        /// <summary>
        /// Object-argument, result-returning ContinueWithBackground with no token.
        /// </summary>
        public UnityTask<T> ContinueWithBackground<T>(Func<UnityTask, object, T> continuation, object arg)
        {
            return ContinueWithBackground(continuation, arg, CancellationToken.None);
        }

        /// <summary>
        /// Same pool-then-post result flow, with arg supplied to the continuation.
        /// </summary>
        public UnityTask<T> ContinueWithBackground<T>(Func<UnityTask, object, T> continuation, object arg, CancellationToken cancellationToken)
        {
            var unityTask = new UnityTask<T>();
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

            Action<UnityTask> runContinuation = (p_unityTask) =>
            {
                if (unityTask.IsCanceled)
                {
                    register.Dispose();
                    return;
                }
                
                Task.Run(() =>
                {
                    try
                    {
                        T result = continuation(p_unityTask, arg);
                        UnityTaskScheduler.Post(() => unityTask.SetResult(result));
                    }
                    catch (Exception e)
                    {
                        UnityTaskScheduler.Post(() => unityTask.SetException(e));
                    }
                    finally
                    {
                        register.Dispose();
                    }
                });
            };

            if (_isCompleted)
            {
                UnityTaskScheduler.Post(() => runContinuation(this));
            }
            else
            {
                _continuationActions.Add(runContinuation);
            }
            
            return unityTask;
        }
    }
}
