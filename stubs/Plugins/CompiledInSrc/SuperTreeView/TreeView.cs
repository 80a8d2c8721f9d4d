/*
 * Stand-in for SuperTreeView's TreeView: a component holding the root list of rows and one
 * ItemPool per row template. Templates are the view's own children that carry a TreeViewItem;
 * AppendItem takes a new copy of the template of that name from its pool; a deleted row is destroyed. Rows are kept as children of the view in tree order, and a row is active only while
 * every row above it is expanded. The callers' hooks are single delegates, assigned, not added.
 * Compiled into src, since it uses src/SuperTreeView's ItemPool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SuperTreeView
{
    public class TreeView : MonoBehaviour
    {
        public Action<TreeList> OnTreeListAddOneItem;
        public Action<TreeList> OnTreeListDeleteOneItem;
        public Action<TreeViewItem> OnItemExpandBegin;
        public Action<TreeViewItem> OnItemCollapseBegin;
        public Action<TreeViewItem, CustomEvent, object> OnItemCustomEvent;

        private readonly Dictionary<string, ItemPool> _itemPoolDic = new Dictionary<string, ItemPool>();
        private TreeList _treeList;

        /// <summary>
        /// Makes the pools on the first call and empties the root list.
        /// </summary>
        public void InitView()
        {
            // A copy handed out by a pool has its prefab name set; a template has none.
            foreach (var item in GetComponentsInChildren<TreeViewItem>(true))
            {
                if (item.transform.parent == transform && item.ItemPrefabName == null)
                {
                    AddPool(item.gameObject);
                }
            }

            _treeList?.Clear();
            _treeList = new TreeList(this, null);
        }

        public TreeViewItem AppendItem(string prefabName) => _treeList.AppendItem(prefabName);

        internal TreeViewItem GetItem(string prefabName)
        {
            var item = _itemPoolDic[prefabName].GetItem();
            item.transform.SetParent(transform, false);
            return item;
        }

        /// <summary>
        /// A deleted row is destroyed, not handed out again: callers add their row scripts to every
        /// row they append (CmdTreeForm adds a CmdItem or a PackItem), so a reused row would keep
        /// the script of its last use.
        /// </summary>
        internal void RecycleItem(TreeViewItem item)
        {
            item.gameObject.SetActive(false);
            Destroy(item.gameObject);
        }

        /// <summary>
        /// Puts the rows back in tree order and shows only those under expanded rows.
        /// </summary>
        internal void Refresh()
        {
            Refresh(_treeList, true);
        }

        private void AddPool(GameObject prefab)
        {
            if (_itemPoolDic.ContainsKey(prefab.name))
            {
                return;
            }

            var pool = new ItemPool(prefab, 0);
            pool.Init();
            _itemPoolDic.Add(prefab.name, pool);
        }

        private static void Refresh(TreeList treeList, bool shown)
        {
            foreach (var item in treeList.TreeItemList)
            {
                item.transform.SetAsLastSibling();
                item.gameObject.SetActive(shown);
                Refresh(item.ChildTree, shown && item.IsExpand);
            }
        }
    }
}
