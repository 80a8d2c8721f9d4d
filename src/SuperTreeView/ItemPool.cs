/*
 * Keeps hidden copies of one template item and hands them out for reuse. Init must run first: it
 * hides the template, then builds the starting number of copies and parks them inactive in a list.
 * GetItem reuses the last parked copy or builds a new one, stamping a fresh id; RecycleItem hides
 * an item and parks it again.
 */
using System.Collections.Generic;
using UnityEngine;


namespace SuperTreeView
{
    public class ItemPool
    {
        /// <summary>
        /// Static, so ids keep rising across every pool; the first item handed out gets 1.
        /// </summary>
        private static int _curItemIdCount = 0;

        private readonly GameObject _prefabObj;

        private readonly string _prefabName;

        private readonly int _initCreateCount;

        private readonly List<TreeViewItem> _pooledItemList = new List<TreeViewItem>();


        public ItemPool(GameObject prefabObj, int createCount)
        {
            _prefabObj = prefabObj;
            _prefabName = _prefabObj.name;
            _initCreateCount = createCount;
        }

        public void Init()
        {
            _prefabObj.SetActive(false);

            // 初始化创建
            for (int i = 0; i < _initCreateCount; i++)
            {
                TreeViewItem item = CreateItem();
                RecycleItem(item);
            }
        }

        public TreeViewItem GetItem()
        {
            _curItemIdCount++;

            TreeViewItem item;
            int count = _pooledItemList.Count;
            if (count == 0)
            {
                item = CreateItem();
            }
            else
            {
                // Takes from the end so removal shifts no elements.
                item = _pooledItemList[count -1];
                _pooledItemList.RemoveAt(count -1);
                item.gameObject.SetActive(true);
            }
            // Reused and new items alike get the id here; CreateItem alone sets none.
            item.ItemId = _curItemIdCount;

            return item;
        }

        public TreeViewItem CreateItem()
        {
            GameObject itemObj = Object.Instantiate(_prefabObj) as GameObject;
            itemObj.SetActive(true);
            TreeViewItem item = itemObj.GetComponent<TreeViewItem>();
            item.ItemPrefabName = _prefabName;

            return item;
        }

        public void RecycleItem(TreeViewItem item)
        {
            item.gameObject.SetActive(false);
            _pooledItemList.Add(item);
        }

    }
}
