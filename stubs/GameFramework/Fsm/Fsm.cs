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
        string Name { get; }
        T Owner { get; }
        int FsmStateCount { get; }
        bool IsRunning { get; }
        FsmState<T> CurrentState { get; }
        float CurrentStateTime { get; }
        bool HasState<TState>() where TState : FsmState<T>;
        TState GetState<TState>() where TState : FsmState<T>;
        FsmState<T> GetState(Type stateType);
        bool HasData(string name);
        TData GetData<TData>(string name) where TData : Variable;
        Variable GetData(string name);
        void SetData<TData>(string name, TData data) where TData : Variable;
        void SetData(string name, Variable data);
        bool RemoveData(string name);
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
            if (!(fsm is Fsm<T> fsmImplement))
            {
                throw new GameFrameworkException("FSM is invalid.");
            }

            fsmImplement.ChangeState(stateType);
        }
    }

    /// <summary>The machine behind IFsm; its owner drives Start, Update and Shutdown.</summary>
    public sealed class Fsm<T> : IFsm<T> where T : class
    {
        private readonly Dictionary<Type, FsmState<T>> _states = new Dictionary<Type, FsmState<T>>();
        private readonly Dictionary<string, Variable> _data = new Dictionary<string, Variable>(StringComparer.Ordinal);

        public Fsm(string name, T owner, params FsmState<T>[] states)
        {
            Name = name ?? string.Empty;
            Owner = owner;
            foreach (var state in states)
            {
                if (state == null || _states.ContainsKey(state.GetType()))
                {
                    throw new GameFrameworkException("FSM states are invalid.");
                }

                _states.Add(state.GetType(), state);
            }

            foreach (var state in states)
            {
                state.OnInit(this);
            }
        }

        public string Name { get; }
        public T Owner { get; }
        public int FsmStateCount => _states.Count;
        public bool IsRunning => CurrentState != null;
        public FsmState<T> CurrentState { get; private set; }
        public float CurrentStateTime { get; private set; }

        public void Start(Type stateType)
        {
            if (IsRunning)
            {
                throw new GameFrameworkException("FSM is running, can not start again.");
            }

            var state = GetState(stateType) ?? throw new GameFrameworkException("FSM can not start state '" + stateType + "' which is not exist.");
            CurrentStateTime = 0f;
            CurrentState = state;
            state.OnEnter(this);
        }

        public bool HasState<TState>() where TState : FsmState<T> => _states.ContainsKey(typeof(TState));

        public TState GetState<TState>() where TState : FsmState<T> => (TState)GetState(typeof(TState));

        public FsmState<T> GetState(Type stateType)
        {
            return stateType != null && _states.TryGetValue(stateType, out var state) ? state : null;
        }

        public bool HasData(string name) => _data.ContainsKey(name);

        public TData GetData<TData>(string name) where TData : Variable => (TData)GetData(name);

        public Variable GetData(string name) => _data.TryGetValue(name, out var data) ? data : null;

        public void SetData<TData>(string name, TData data) where TData : Variable => _data[name] = data;

        public void SetData(string name, Variable data) => _data[name] = data;

        public bool RemoveData(string name) => _data.Remove(name);

        public void Update(float elapseSeconds, float realElapseSeconds)
        {
            if (CurrentState == null)
            {
                return;
            }

            CurrentStateTime += elapseSeconds;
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
            if (CurrentState == null)
            {
                throw new GameFrameworkException("Current state is invalid.");
            }

            var state = GetState(stateType) ?? throw new GameFrameworkException("FSM can not change state to '" + stateType + "' which is not exist.");
            CurrentState.OnLeave(this, false);
            CurrentStateTime = 0f;
            CurrentState = state;
            CurrentState.OnEnter(this);
        }
    }
}
