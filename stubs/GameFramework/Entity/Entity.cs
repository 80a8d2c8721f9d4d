/*
 * Stand-in for GameFramework.Entity and UnityGameFramework.Runtime's Entity, EntityLogic, entity
 * group helpers and EntityComponent. The launcher sets the entity groups and the group helper type
 * name. ShowEntity loads the prefab through the resource component, instantiates it into its group
 * in a later frame, adds the given EntityLogic type and runs OnInit/OnShow; HideEntity runs OnHide
 * and keeps the instance for the next show of the same asset. Results are reported with
 * ShowEntitySuccess/Failure and HideEntityComplete events.
 */
using System;
using System.Collections.Generic;
using GameFramework;
using GameFramework.Entity;
using GameFramework.Resource;
using UnityEngine;

namespace GameFramework.Entity
{
    public interface IEntityGroup
    {
    }
}

namespace UnityGameFramework.Runtime
{
    public abstract class EntityGroupHelperBase : MonoBehaviour
    {
    }

    public class DefaultEntityGroupHelper : EntityGroupHelperBase
    {
    }

    public sealed class Entity : MonoBehaviour
    {
        public int Id { get; private set; }
        public string EntityAssetName { get; private set; }
        public IEntityGroup EntityGroup { get; private set; }
        public EntityLogic Logic { get; private set; }

        internal void OnInit(int entityId, string entityAssetName, IEntityGroup entityGroup, Type entityLogicType, object userData)
        {
            Id = entityId;
            EntityAssetName = entityAssetName;
            EntityGroup = entityGroup;
            if (Logic != null)
            {
                if (Logic.GetType() == entityLogicType)
                {
                    Logic.enabled = true;
                    return;
                }

                Destroy(Logic);
            }

            Logic = gameObject.AddComponent(entityLogicType) as EntityLogic
                ?? throw new GameFrameworkException(Utility.Text.Format("Entity '{0}' can not add entity logic.", entityAssetName));
            Logic.OnInit(userData);
        }

        internal void OnRecycle()
        {
            Logic.OnRecycle();
            Logic.enabled = false;
            Id = 0;
        }
    }

    public abstract class EntityLogic : MonoBehaviour
    {
        public Transform CachedTransform { get; private set; }

        protected internal virtual void OnInit(object userData)
        {
            CachedTransform = transform;
        }

        protected internal virtual void OnRecycle()
        {
        }

        protected internal virtual void OnShow(object userData)
        {
            gameObject.SetActive(true);
        }

        protected internal virtual void OnHide(bool isShutdown, object userData)
        {
            gameObject.SetActive(false);
        }
    }

    public sealed class EntityComponent : GameFrameworkComponent
    {
        [Serializable]
        public sealed class EntityGroupSetting
        {
            public string Name;

            public EntityGroupSetting()
            {
            }

            public EntityGroupSetting(string name)
            {
                Name = name;
            }
        }

        private sealed class EntityGroup : IEntityGroup
        {
            public readonly List<Entity> Entities = new List<Entity>();
            /// <summary>
            /// Free instances stay here without limit or expiry, while the Unity framework keeps
            /// them in an object pool with capacity and expiry settings.
            /// </summary>
            public readonly Dictionary<string, List<GameObject>> FreeInstances = new Dictionary<string, List<GameObject>>(StringComparer.Ordinal);

            public EntityGroup(string name, EntityGroupHelperBase helper)
            {
                Name = name;
                Helper = helper;
            }

            public string Name { get; }
            public EntityGroupHelperBase Helper { get; }
        }

        private sealed class ShowInfo
        {
            public int EntityId;
            public Type EntityLogicType;
            public EntityGroup EntityGroup;
            public object UserData;
        }

        public List<EntityGroupSetting> EntityGroups = new List<EntityGroupSetting>();
        public string EntityGroupHelperTypeName = "UnityGameFramework.Runtime.DefaultEntityGroupHelper";

        private readonly Dictionary<string, EntityGroup> _entityGroups = new Dictionary<string, EntityGroup>(StringComparer.Ordinal);
        private readonly Dictionary<int, string> _entitiesBeingLoaded = new Dictionary<int, string>();
        private readonly HashSet<int> _entitiesToReleaseOnLoad = new HashSet<int>();

        private void Start()
        {
            var instanceRoot = new GameObject("Entity Instances").transform;
            instanceRoot.SetParent(transform);
            var helperType = GameEntry.FindType(EntityGroupHelperTypeName) ?? throw new GameFrameworkException(Utility.Text.Format("Can not find helper type '{0}'.", EntityGroupHelperTypeName));
            foreach (var setting in EntityGroups)
            {
                var groupObject = new GameObject("Entity Group - " + setting.Name);
                groupObject.transform.SetParent(instanceRoot);
                _entityGroups.Add(setting.Name, new EntityGroup(setting.Name, (EntityGroupHelperBase)groupObject.AddComponent(helperType)));
            }
        }

        private Entity GetEntity(int entityId)
        {
            foreach (var entityGroup in _entityGroups.Values)
            {
                var entity = entityGroup.Entities.Find(e => e.Id == entityId);
                if (entity != null)
                {
                    return entity;
                }
            }

            return null;
        }

        public void ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName, object userData) =>
            ShowEntity(entityId, entityLogicType, entityAssetName, entityGroupName, 0, userData);

        public void ShowEntity(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName, int priority, object userData)
        {
            // An unknown group name throws KeyNotFoundException here, while the Unity framework
            // throws GameFrameworkException for a group that does not exist.
            var entityGroup = _entityGroups[entityGroupName];
            if (entityGroup.FreeInstances.TryGetValue(entityAssetName, out var instances) && instances.Count > 0)
            {
                var instance = instances[instances.Count - 1];
                instances.RemoveAt(instances.Count - 1);
                InternalShowEntity(entityId, entityLogicType, entityAssetName, entityGroup, instance, 0f, userData);
                return;
            }

            // Showing an id that is already loading throws ArgumentException from the dictionary,
            // and an id that is already shown is not checked. The Unity framework throws
            // GameFrameworkException in both cases.
            _entitiesBeingLoaded.Add(entityId, entityAssetName);
            var showInfo = new ShowInfo { EntityId = entityId, EntityLogicType = entityLogicType, EntityGroup = entityGroup, UserData = userData };
            GameEntry.GetComponent<ResourceComponent>().LoadAsset(entityAssetName, null, priority,
                new LoadAssetCallbacks(OnLoadAssetSuccess, OnLoadAssetFailure), showInfo);
        }

        public void HideEntity(int entityId, object userData)
        {
            if (_entitiesBeingLoaded.Remove(entityId))
            {
                _entitiesToReleaseOnLoad.Add(entityId);
                return;
            }

            var entity = GetEntity(entityId) ?? throw new GameFrameworkException(Utility.Text.Format("Can not find entity '{0}'.", entityId));
            HideEntity(entity, userData);
        }

        public void HideEntity(Entity entity, object userData)
        {
            var entityGroup = (EntityGroup)entity.EntityGroup;
            int entityId = entity.Id;
            string entityAssetName = entity.EntityAssetName;
            entity.Logic.OnHide(false, userData);
            entityGroup.Entities.Remove(entity);
            EventComponent.FireEvent(this, new HideEntityCompleteEventArgs
            {
                EntityId = entityId, EntityAssetName = entityAssetName, EntityGroup = entityGroup, UserData = userData
            });
            // The instance is recycled and put back on the free list within this call, while the
            // Unity framework queues hidden entities and recycles them on its next update.
            entity.OnRecycle();
            if (!entityGroup.FreeInstances.TryGetValue(entityAssetName, out var instances))
            {
                instances = new List<GameObject>();
                entityGroup.FreeInstances.Add(entityAssetName, instances);
            }

            instances.Add(entity.gameObject);
        }

        private void OnLoadAssetSuccess(string entityAssetName, object entityAsset, float duration, object userData)
        {
            var showInfo = (ShowInfo)userData;
            if (_entitiesToReleaseOnLoad.Remove(showInfo.EntityId))
            {
                return;
            }

            _entitiesBeingLoaded.Remove(showInfo.EntityId);
            var instance = Instantiate((GameObject)entityAsset);
            instance.SetActive(true);
            InternalShowEntity(showInfo.EntityId, showInfo.EntityLogicType, entityAssetName, showInfo.EntityGroup, instance, duration, showInfo.UserData);
        }

        private void OnLoadAssetFailure(string entityAssetName, LoadResourceStatus status, string errorMessage, object userData)
        {
            var showInfo = (ShowInfo)userData;
            if (_entitiesToReleaseOnLoad.Remove(showInfo.EntityId))
            {
                return;
            }

            _entitiesBeingLoaded.Remove(showInfo.EntityId);
            FireShowFailure(showInfo.EntityId, showInfo.EntityLogicType, entityAssetName, showInfo.EntityGroup.Name,
                Utility.Text.Format("Load entity failure, asset name '{0}', status '{1}', error message '{2}'.", entityAssetName, status, errorMessage), showInfo.UserData);
        }

        private void InternalShowEntity(int entityId, Type entityLogicType, string entityAssetName, EntityGroup entityGroup, GameObject instance,
            float duration, object userData)
        {
            try
            {
                instance.transform.SetParent(entityGroup.Helper.transform);
                var entity = instance.GetComponent<Entity>() ?? instance.AddComponent<Entity>();
                entity.OnInit(entityId, entityAssetName, entityGroup, entityLogicType, userData);
                entityGroup.Entities.Add(entity);
                entity.Logic.OnShow(userData);
                EventComponent.FireEvent(this, new ShowEntitySuccessEventArgs { Entity = entity, EntityLogicType = entityLogicType, Duration = duration, UserData = userData });
            }
            catch (Exception exception)
            {
                FireShowFailure(entityId, entityLogicType, entityAssetName, entityGroup.Name, exception.ToString(), userData);
            }
        }

        private void FireShowFailure(int entityId, Type entityLogicType, string entityAssetName, string entityGroupName, string errorMessage, object userData)
        {
            Log.Warning("Show entity failure, asset name '{0}', error message '{1}'.", entityAssetName, errorMessage);
            EventComponent.FireEvent(this, new ShowEntityFailureEventArgs
            {
                EntityId = entityId, EntityLogicType = entityLogicType, EntityAssetName = entityAssetName,
                EntityGroupName = entityGroupName, ErrorMessage = errorMessage, UserData = userData
            });
        }
    }
}
