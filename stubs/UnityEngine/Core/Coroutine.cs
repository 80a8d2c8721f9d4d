// Stand-in for UnityEngine.Coroutine and the yield instructions: a coroutine is a stack of IEnumerators
// (a yielded IEnumerator runs nested) resumed by the player loop after Update, or at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float m_Seconds;

        public WaitForSeconds(float seconds) => m_Seconds = seconds;
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    /// <summary>
    /// This has no special handling when resumed: it falls to the default case in Ready, so the
    /// coroutine resumes on the next frame after Update, as after yield null, not after the physics
    /// step as in Unity.
    /// </summary>
    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }

        public object Current => null;

        public bool MoveNext() => keepWaiting;

        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private float m_WaitUntilTime = -1f;

        public WaitForSecondsRealtime(float time) => waitTime = time;

        public float waitTime { get; set; }

        public override bool keepWaiting
        {
            get
            {
                if (m_WaitUntilTime < 0f) m_WaitUntilTime = Time.realtimeSinceStartup + waitTime;
                bool wait = Time.realtimeSinceStartup < m_WaitUntilTime;
                if (!wait) Reset();
                return wait;
            }
        }

        public override void Reset() => m_WaitUntilTime = -1f;
    }

    public sealed class WaitUntil : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitUntil(Func<bool> predicate) => m_Predicate = predicate;

        public override bool keepWaiting => !m_Predicate();
    }

    public sealed class WaitWhile : CustomYieldInstruction
    {
        private readonly Func<bool> m_Predicate;

        public WaitWhile(Func<bool> predicate) => m_Predicate = predicate;

        public override bool keepWaiting => m_Predicate();
    }

    public sealed class Coroutine : YieldInstruction
    {
        private static readonly List<Coroutine> s_Running = new List<Coroutine>();

        internal readonly MonoBehaviour m_Owner;
        internal readonly IEnumerator m_Routine;
        private readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        private object m_Wait;
        private float m_ResumeTime;
        private int m_WaitFrame;
        private bool m_WaitedInEndOfFrame;
        private static bool s_InEndOfFrame;
        internal bool m_Done;

        private Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Routine = routine;
            m_Stack.Push(routine);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine(owner, routine);
            owner.m_Coroutines.Add(co);
            s_Running.Add(co);
            co.Advance();
            return co;
        }

        internal void Stop()
        {
            if (m_Done) return;
            m_Done = true;
            m_Stack.Clear();
            m_Owner.m_Coroutines.Remove(this);
        }

        /// <summary>Runs the coroutine until it yields something to wait for, or ends.</summary>
        private void Advance()
        {
            while (!m_Done)
            {
                if (m_Stack.Count == 0 || m_Owner.m_Destroyed)
                {
                    Stop();
                    return;
                }
                IEnumerator top = m_Stack.Peek();
                bool moved;
                try
                {
                    moved = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e, m_Owner);
                    Stop();
                    return;
                }
                if (m_Done) return;
                if (!moved)
                {
                    m_Stack.Pop();
                    continue;
                }
                object current = top.Current;
                if (current is IEnumerator nested)
                {
                    m_Stack.Push(nested);
                    continue;
                }
                if (current is Coroutine other && other.m_Done) continue;
                m_Wait = current;
                m_WaitFrame = Time.frameCount;
                m_WaitedInEndOfFrame = s_InEndOfFrame;
                if (current is WaitForSeconds seconds) m_ResumeTime = Time.time + seconds.m_Seconds;
                return;
            }
        }

        private bool Ready(bool endOfFrame)
        {
            if (m_Wait is WaitForEndOfFrame)
                return endOfFrame && !(m_WaitFrame == Time.frameCount && m_WaitedInEndOfFrame);
            if (endOfFrame || m_WaitFrame >= Time.frameCount) return false;
            switch (m_Wait)
            {
                case WaitForSeconds _: return Time.time >= m_ResumeTime;
                case Coroutine other: return other.m_Done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        private static void Run(bool endOfFrame)
        {
            s_Running.RemoveAll(c => c.m_Done);
            foreach (Coroutine co in s_Running.ToArray())
            {
                if (co.m_Done) continue;
                if (co.m_Owner.m_Destroyed)
                {
                    co.Stop();
                    continue;
                }
                if (co.Ready(endOfFrame))
                {
                    co.m_Wait = null;
                    co.Advance();
                }
            }
        }

        /// <summary>After Update: resumes coroutines waiting for a frame, seconds, another coroutine or an operation.</summary>
        internal static void RunFrame() => Run(false);

        /// <summary>End of the frame: resumes coroutines waiting for WaitForEndOfFrame.</summary>
        internal static void RunEndOfFrame()
        {
            s_InEndOfFrame = true;
            try
            {
                Run(true);
            }
            finally
            {
                s_InEndOfFrame = false;
            }
        }

        internal static void StopAll()
        {
            foreach (Coroutine co in s_Running.ToArray()) co.Stop();
            s_Running.Clear();
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; private set; }

        /// <summary>
        /// Only 0 or 1 is ever reported here, with nothing in between; Unity reports partial
        /// progress while the operation runs.
        /// </summary>
        public float progress => isDone ? 1f : 0f;

        protected internal void SetDone() => isDone = true;
    }
}
