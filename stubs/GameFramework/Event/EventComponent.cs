/*
 * Stand-in for GameFramework's GameEventArgs and UnityGameFramework.Runtime's EventComponent.
 * Fire queues an event, and the queue is delivered in the component's Update, so a handler never
 * runs inside the call that fired it. Fire may be called from any thread.
 */
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Event;

namespace GameFramework.Event
{
    public abstract class GameEventArgs : EventArgs, IReference
    {
        public abstract int Id { get; }

        public virtual void Clear()
        {
        }
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed class EventComponent : GameFrameworkComponent
    {
        private readonly Dictionary<int, List<EventHandler<GameEventArgs>>> _handlers = new Dictionary<int, List<EventHandler<GameEventArgs>>>();
        private readonly Queue<(object Sender, GameEventArgs Args)> _events = new Queue<(object, GameEventArgs)>();

        public void Subscribe(int id, EventHandler<GameEventArgs> handler)
        {
            if (!_handlers.TryGetValue(id, out var list))
            {
                list = new List<EventHandler<GameEventArgs>>();
                _handlers.Add(id, list);
            }

            list.Add(handler);
        }

        public void Fire(object sender, GameEventArgs e)
        {
            lock (_events)
            {
                _events.Enqueue((sender, e));
            }
        }

        private void Update()
        {
            while (true)
            {
                (object Sender, GameEventArgs Args) item;
                lock (_events)
                {
                    if (_events.Count == 0)
                    {
                        return;
                    }

                    item = _events.Dequeue();
                }

                HandleEvent(item.Sender, item.Args);
            }
        }

        private void HandleEvent(object sender, GameEventArgs e)
        {
            if (!_handlers.TryGetValue(e.Id, out var list))
            {
                return;
            }

            foreach (var handler in list.ToArray())
            {
                handler(sender, e);
            }
        }

        /// <summary>Fires through the registered event component; used by the other components.</summary>
        internal static void FireEvent(object sender, GameEventArgs e)
        {
            GameEntry.GetComponent<EventComponent>()?.Fire(sender, e);
        }
    }
}
