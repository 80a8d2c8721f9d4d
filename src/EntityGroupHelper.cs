/*
 * Group helper that hides or shows a whole entity group by switching its GameObject on or off, and
 * keeps that choice in SelfActive.
 */
using UnityEngine;
using UnityGameFramework.Runtime;

namespace SolraDor
{
    public sealed class EntityGroupHelper : EntityGroupHelperBase
    {
        private bool _selfActive = true;
        public bool SelfActive => _selfActive;
        
        public void SetSelfActive(bool value)
        {
            _selfActive = value;
            gameObject.SetActive(value);
        }

    }
}
