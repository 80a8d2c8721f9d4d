/*
 * Stand-in for GameFramework (core): the exception type, the action delegates, the log front end
 * with its pluggable helper, the reference pool and the variable base types. Written from the
 * project's callers.
 */
using System;
using System.Collections.Generic;

namespace GameFramework
{
    public class GameFrameworkException : Exception
    {
        public GameFrameworkException() { }
        public GameFrameworkException(string message) : base(message) { }
        public GameFrameworkException(string message, Exception innerException) : base(message, innerException) { }
    }

    public delegate void GameFrameworkAction<in T>(T obj);

    public enum GameFrameworkLogLevel : byte
    {
        Debug = 0,
        Info,
        Warning,
        Error,
        Fatal
    }

    /// <summary>Log front end; messages go to the helper set by BaseComponent.</summary>
    public static class GameFrameworkLog
    {
        public interface ILogHelper
        {
            void Log(GameFrameworkLogLevel level, object message);
        }

        private static ILogHelper s_LogHelper;

        public static void SetLogHelper(ILogHelper logHelper)
        {
            s_LogHelper = logHelper;
        }

        public static void Write(GameFrameworkLogLevel level, object message)
        {
            if (s_LogHelper != null)
            {
                s_LogHelper.Log(level, message);
            }
            else if (level >= GameFrameworkLogLevel.Warning)
            {
                // With no helper set, this stub still prints warnings and worse to the standard
                // error stream, while GameFramework's log drops every message until a helper is
                // set.
                Console.Error.WriteLine("[" + level + "] " + message);
            }
        }

        public static void Info(object message) => Write(GameFrameworkLogLevel.Info, message);
        public static void Warning(object message) => Write(GameFrameworkLogLevel.Warning, message);
        public static void Error(object message) => Write(GameFrameworkLogLevel.Error, message);
    }

    public interface IReference
    {
        void Clear();
    }

    /// <summary>Per-type free lists of reusable objects.</summary>
    public static class ReferencePool
    {
        private static readonly Dictionary<Type, Stack<IReference>> s_Pools = new Dictionary<Type, Stack<IReference>>();

        public static T Acquire<T>() where T : class, IReference, new()
        {
            lock (s_Pools)
            {
                if (s_Pools.TryGetValue(typeof(T), out var stack) && stack.Count > 0)
                {
                    return (T)stack.Pop();
                }
            }

            return new T();
        }

        public static void Release(IReference reference)
        {
            if (reference == null)
            {
                throw new GameFrameworkException("Reference is invalid.");
            }

            reference.Clear();
            lock (s_Pools)
            {
                if (!s_Pools.TryGetValue(reference.GetType(), out var stack))
                {
                    stack = new Stack<IReference>();
                    s_Pools.Add(reference.GetType(), stack);
                }

                // A reference released twice is stored once and the second release passes
                // silently, while GameFramework queues it again or, with strict checking on,
                // throws.
                if (!stack.Contains(reference))
                {
                    stack.Push(reference);
                }
            }
        }

        public static void ClearAll()
        {
            lock (s_Pools)
            {
                s_Pools.Clear();
            }
        }
    }

    /// <summary>A boxed value kept in FSM data.</summary>
    public abstract class Variable : IReference
    {
        public abstract void Clear();
    }

    public abstract class Variable<T> : Variable
    {
        private T m_Value;

        public T Value
        {
            get => m_Value;
            set => m_Value = value;
        }

        public override void Clear()
        {
            m_Value = default;
        }

        public override string ToString()
        {
            return m_Value != null ? m_Value.ToString() : "<Null>";
        }
    }
}
