/*
 * Stand-in for GameFramework.ObjectPool and UnityGameFramework.Runtime's ObjectPoolComponent:
 * single-spawn pools of ObjectBase wrappers found by their target; Spawn hands out an idle one,
 * Unspawn returns it, and destroying the pool releases every object.
 */
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.ObjectPool;

namespace GameFramework.ObjectPool
{
    public abstract class ObjectBase : IReference
    {
        public string Name { get; private set; }
        public object Target { get; private set; }
        public bool Locked { get; set; }
        public int Priority { get; set; }
        public DateTime LastUseTime { get; internal set; }
        public virtual bool CustomCanReleaseFlag => true;

        protected void Initialize(object target)
        {
            Initialize(null, target, false, 0);
        }

        protected void Initialize(string name, object target)
        {
            Initialize(name, target, false, 0);
        }

        protected void Initialize(string name, object target, bool locked, int priority)
        {
            Name = name ?? string.Empty;
            Target = target ?? throw new GameFrameworkException("Target is invalid.");
            Locked = locked;
            Priority = priority;
            LastUseTime = DateTime.UtcNow;
        }

        public virtual void Clear()
        {
            Name = null;
            Target = null;
            Locked = false;
            Priority = 0;
            LastUseTime = default;
        }

        protected internal virtual void OnSpawn()
        {
        }

        protected internal virtual void OnUnspawn()
        {
        }

        protected internal abstract void Release(bool isShutdown);
    }

    public interface IObjectPoolBase
    {
        string Name { get; }
        Type ObjectType { get; }
        int Count { get; }
        int Capacity { get; set; }
        void ReleaseAllUnused();
        void Shutdown();
    }

    public interface IObjectPool<T> : IObjectPoolBase where T : ObjectBase
    {
        void Register(T obj, bool spawned);
        bool CanSpawn();
        bool CanSpawn(string name);
        T Spawn();
        T Spawn(string name);
        void Unspawn(T obj);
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

        public ObjectPool(string name, int capacity)
        {
            Name = name ?? string.Empty;
            Capacity = capacity;
        }

        public string Name { get; }
        public Type ObjectType => typeof(T);
        public int Count => _entries.Count;
        public int Capacity { get; set; }

        public void Register(T obj, bool spawned)
        {
            if (obj == null)
            {
                throw new GameFrameworkException("Object is invalid.");
            }

            _entries.Add(new Entry { Object = obj, Spawned = spawned });
            if (spawned)
            {
                obj.OnSpawn();
            }
        }

        public bool CanSpawn() => CanSpawn(string.Empty);

        public bool CanSpawn(string name) => Find(name) != null;

        public T Spawn() => Spawn(string.Empty);

        public T Spawn(string name)
        {
            var entry = Find(name);
            if (entry == null)
            {
                return null;
            }

            entry.Spawned = true;
            entry.Object.LastUseTime = DateTime.UtcNow;
            entry.Object.OnSpawn();
            return entry.Object;
        }

        public void Unspawn(T obj)
        {
            Unspawn(obj?.Target);
        }

        public void Unspawn(object target)
        {
            if (target == null)
            {
                throw new GameFrameworkException("Target is invalid.");
            }

            foreach (var entry in _entries)
            {
                if (entry.Object.Target == target)
                {
                    if (!entry.Spawned)
                    {
                        throw new GameFrameworkException("Object '" + entry.Object.Name + "' spawn count is less than 0.");
                    }

                    entry.Spawned = false;
                    entry.Object.LastUseTime = DateTime.UtcNow;
                    entry.Object.OnUnspawn();
                    return;
                }
            }

            throw new GameFrameworkException("Can not find target in object pool '" + Name + "'.");
        }

        public void ReleaseAllUnused()
        {
            for (int i = _entries.Count - 1; i >= 0; i--)
            {
                var entry = _entries[i];
                if (!entry.Spawned && !entry.Object.Locked && entry.Object.CustomCanReleaseFlag)
                {
                    _entries.RemoveAt(i);
                    entry.Object.Release(false);
                    ReferencePool.Release(entry.Object);
                }
            }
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

        private Entry Find(string name)
        {
            foreach (var entry in _entries)
            {
                if (!entry.Spawned && entry.Object.Name == (name ?? string.Empty))
                {
                    return entry;
                }
            }

            return null;
        }
    }
}

namespace UnityGameFramework.Runtime
{
    public sealed class ObjectPoolComponent : GameFrameworkComponent
    {
        private readonly List<IObjectPoolBase> _objectPools = new List<IObjectPoolBase>();

        public int Count => _objectPools.Count;

        public IObjectPool<T> CreateSingleSpawnObjectPool<T>(string name, int capacity) where T : ObjectBase
        {
            if (HasObjectPool<T>(name))
            {
                throw new GameFrameworkException("Already exist object pool '" + name + "'.");
            }

            var objectPool = new ObjectPool<T>(name, capacity);
            _objectPools.Add(objectPool);
            return objectPool;
        }

        public bool HasObjectPool<T>(string name) where T : ObjectBase => GetObjectPool<T>(name) != null;

        public IObjectPool<T> GetObjectPool<T>(string name) where T : ObjectBase
        {
            foreach (var objectPool in _objectPools)
            {
                if (objectPool.ObjectType == typeof(T) && objectPool.Name == (name ?? string.Empty))
                {
                    return (IObjectPool<T>)objectPool;
                }
            }

            return null;
        }

        public bool DestroyObjectPool<T>(IObjectPool<T> objectPool) where T : ObjectBase
        {
            if (objectPool == null || !_objectPools.Remove(objectPool))
            {
                return false;
            }

            objectPool.Shutdown();
            return true;
        }
    }
}
