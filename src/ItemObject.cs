/*
 * Base for scene items that are shown only while both their own flag and their group flag are on.
 * Each setter changes one flag and reapplies the combined state, so hiding a group keeps each
 * item's own choice.
 */
using UnityEngine;

namespace SolraDor
{
    public abstract class ItemObject: MonoBehaviour
    {
        public bool IsActive => _selfActive && _groupActive;
        
        public bool SelfActive => _selfActive;

        protected bool _selfActive = true;
        protected bool _groupActive = true;

        public virtual void SetSelfActive(bool isActive)
        {
            _selfActive = isActive;
            gameObject.SetActive(IsActive);
        }
        
        public virtual void SetGroupActive(bool isActive)
        {
            _groupActive = isActive;
            gameObject.SetActive(IsActive);
        }
    }
}
