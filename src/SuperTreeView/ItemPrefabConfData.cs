/*
 * Pairs an item template with how many copies to pre-create.
 */
using System;
using UnityEngine;


namespace SuperTreeView
{
    [Serializable]
    public class ItemPrefabConfData
    {
        public GameObject mItemPrefab;

        public int mInitCreateCount;
    }
}
