/*
 * Base entity behaviour over the framework's entity logic, showing the object only when both its
 * own flag and its group flag are on. Showing sets the own flag and hiding clears it. Recycling
 * moves the object to 10000 on every axis.
 */
using SyriLia.Common;
using UnityEngine;

namespace SolraDor
{
    public abstract class EntityLogic : UnityGameFramework.Runtime.EntityLogic
    {
        protected EntityData _entityData;
        protected bool _selfActive = true;
        protected bool _groupActive = true;

        /// <summary>
        /// _entityData must be set before this is read, e.g. by a subclass's data setter.
        /// </summary>
        public int ID => _entityData.ID;

        /// <summary>
        /// Both flags must be true, e.g. self on and group off keeps the object hidden, and each
        /// setter reapplies this combined state.
        /// </summary>
        public bool IsActive => _selfActive && _groupActive;
        public bool SelfActive => _selfActive;

        protected override void OnShow(object userData)
        {
            base.OnShow(userData);
            _selfActive = true;
        }

        protected override void OnRecycle()
        {
            base.OnRecycle();
            CachedTransform.position = Vector3.one * 10000f;
        }

        protected override void OnHide(bool isShutdown, object userData)
        {
            base.OnHide(isShutdown, userData);
            _selfActive = false;
        }

        public virtual void SetSelfActive(bool isActive)
        {
            _selfActive = isActive;
            CachedTransform.SetActive(IsActive);
        }
        
        public virtual void SetGroupActive(bool isActive)
        {
            _groupActive = isActive;
            CachedTransform.SetActive(IsActive);
        }
    }
}
