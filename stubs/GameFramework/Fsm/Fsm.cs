/*
 * Stand-in for GameFramework.Fsm: the FSM interface, the state base with its protected internal
 * hooks, and the machine that enters, updates and leaves states and keeps named variables.
 */
using System;
using System.Collections.Generic;

namespace GameFramework.Fsm
{
    public interface IFsm<T> where T : class
    {
        TData GetData<TData>(string name) where TData : Variable;
        void SetData<TData>(string name, TData data) where TData : Variable;
    }

    public abstract class FsmState<T> where T : class
    {
        protected internal virtual void OnInit(IFsm<T> fsm)
        {
        }

        protected internal virtual void OnEnter(IFsm<T> fsm)
        {
        }

        protected internal virtual void OnUpdate(IFsm<T> fsm, float elapseSeconds, float realElapseSeconds)
        {
        }

        protected internal virtual void OnLeave(IFsm<T> fsm, bool isShutdown)
        {
        }

        protected internal virtual void OnDestroy(IFsm<T> fsm)
        {
        }

        protected void ChangeState<TState>(IFsm<T> fsm) where TState : FsmState<T>
        {
            ChangeState(fsm, typeof(TState));
        }

        protected void ChangeState(IFsm<T> fsm, Type stateType)
        {
            ((Fsm<T>)fsm).ChangeState(stateType);
        }
    }

    /// <summary>The machine behind IFsm; its owner drives Start, Update and Shutdown.</summary>
    public sealed class Fsm<T> : IFsm<T> where T : class
    {
        private readonly Dictionary<Type, FsmState<T>> _states = new Dictionary<Type, FsmState<T>>();
        private readonly Dictionary<string, Variable> _data = new Dictionary<string, Variable>(StringComparer.Ordinal);

        public Fsm(params FsmState<T>[] states)
        {
            foreach (var state in states)
            {
                _states.Add(state.GetType(), state);
            }

            foreach (var state in states)
            {
                state.OnInit(this);
            }
        }

        public FsmState<T> CurrentState { get; private set; }

        public void Start(Type stateType)
        {
            CurrentState = _states[stateType];
            CurrentState.OnEnter(this);
        }

        public TData GetData<TData>(string name) where TData : Variable => _data.TryGetValue(name, out var data) ? (TData)data : null;

        public void SetData<TData>(string name, TData data) where TData : Variable => _data[name] = data;

        public void Update(float elapseSeconds, float realElapseSeconds)
        {
            if (CurrentState == null)
            {
                return;
            }

            CurrentState.OnUpdate(this, elapseSeconds, realElapseSeconds);
        }

        public void Shutdown()
        {
            CurrentState?.OnLeave(this, true);
            foreach (var state in _states.Values)
            {
                state.OnDestroy(this);
            }

            CurrentState = null;
            _states.Clear();
            _data.Clear();
        }

        internal void ChangeState(Type stateType)
        {
            // A state type not given to the constructor throws KeyNotFoundException here, and a
            // machine that was never started throws NullReferenceException on the next line.
            // GameFramework's Fsm throws GameFrameworkException in both cases.
            var state = _states[stateType];
            CurrentState.OnLeave(this, false);
            CurrentState = state;
            CurrentState.OnEnter(this);
        }
    }
}
