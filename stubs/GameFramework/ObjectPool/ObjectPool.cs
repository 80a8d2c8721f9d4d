/*
 * Stand-in for GameFramework.ObjectPool and UnityGameFramework.Runtime's ObjectPoolComponent:
 * single-spawn pools of ObjectBase wrappers found by their target; Spawn hands out an idle one,
 * Unspawn returns it, and destroying the pool releases every object.
 */
using System.Collections.Generic;
using GameFramework;
using GameFramework.ObjectPool;

namespace GameFramework.ObjectPool
{
    public abstract class ObjectBase : IReference
    {
        public object Target { get; private set; }

        protected void Initialize(object target)
        {
            Target = target;
        }

        public virtual void Clear()
        {
            Target = null;
        }

        protected internal virtual void OnSpawn()
        {
        }

        protected internal virtual void OnUnspawn()
        {
        }

        protected internal abstract void Release(bool isShutdown);
    }

    public interface IObjectPool<T> where T : ObjectBase
    {
        void Register(T obj, bool spawned);
        bool CanSpawn();
        T Spawn();
        void Unspawn(object target);
    }

    internal sealed class ObjectPool<T> : IObjectPool<T> where T : ObjectBase
    {
        private sealed class Entry
        {
            public T Object;
            public bool Spawned;
        }

        private readonly List<Entry> _entries = new List<Entry>();

        public void Register(T obj, bool spawned)
        {
            _entries.Add(new Entry { Object = obj, Spawned = spawned });
            if (spawned)
            {
                obj.OnSpawn();
            }
        }

        public bool CanSpawn() => _entries.Exists(e => !e.Spawned);

        public T Spawn()
        {
            var entry = _entries.Find(e => !e.Spawned);
            if (entry == null)
            {
                return null;
            }

            entry.Spawned = true;
            entry.Object.OnSpawn();
            return entry.Object;
        }

        public void Unspawn(object target)
        {
            var entry = _entries.Find(e => e.Object.Target == target) ?? throw new GameFrameworkException("Can not find target in object pool.");
            entry.Spawned = false;
            entry.Object.OnUnspawn();
        }

        public void Shutdown()
        {
            foreach (var entry in _entries)
            {
                entry.Object.Release(true);
                ReferencePool.Release(entry.Object);
            }

            _entries.Clear();
        }
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed class ObjectPoolComponent : GameFrameworkComponent
    {
        /// <summary>
        /// The name and capacity are ignored and the component keeps no record of the pool. The
        /// framework's pools, by contrast, are found again by name and release idle objects beyond
        /// their capacity. Here, objects are released only when the pool is destroyed.
        /// </summary>
        public IObjectPool<T> CreateSingleSpawnObjectPool<T>(string name, int capacity) where T : ObjectBase => new ObjectPool<T>();

        public bool DestroyObjectPool<T>(IObjectPool<T> objectPool) where T : ObjectBase
        {
            if (objectPool == null)
            {
                return false;
            }

            ((ObjectPool<T>)objectPool).Shutdown();
            return true;
        }
    }
}
