/*
 * Stand-in for SuperTreeView's TreeList: the ordered rows under one parent row (or under the view
 * itself for the root list). Adding and deleting a row calls the view's add and delete hooks with
 * this list. Compiled into src with TreeView.
 */
using System;
using System.Collections.Generic;

namespace SuperTreeView
{
    public class TreeList
    {
        private readonly TreeView _treeView;
        private readonly List<TreeViewItem> _treeItemList = new List<TreeViewItem>();

        internal TreeList(TreeView treeView, TreeViewItem parentTreeItem)
        {
            _treeView = treeView;
            ParentTreeItem = parentTreeItem;
        }

        public List<TreeViewItem> TreeItemList => _treeItemList;

        public int ItemCount => _treeItemList.Count;

        /// <summary>
        /// Null for the view's root list.
        /// </summary>
        public TreeViewItem ParentTreeItem { get; }

        public TreeViewItem AppendItem(string prefabName) => InsertItem(_treeItemList.Count, prefabName);

        public TreeViewItem InsertItem(int index, string prefabName)
        {
            var item = _treeView.GetItem(prefabName);
            _treeItemList.Insert(index, item);
            item.Setup(_treeView, this);
            _treeView.Refresh();
            _treeView.OnTreeListAddOneItem?.Invoke(this);
            return item;
        }

        public void DeleteItem(TreeViewItem item)
        {
            if (!_treeItemList.Remove(item))
            {
                return;
            }

            Recycle(item);
            _treeView.Refresh();
            _treeView.OnTreeListDeleteOneItem?.Invoke(this);
        }

        public void Sort(Comparison<TreeViewItem> comparison)
        {
            _treeItemList.Sort(comparison);
            _treeView.Refresh();
        }

        /// <summary>
        /// Deletes every row of the list, and the rows under them, without calling the hooks.
        /// </summary>
        public void Clear()
        {
            foreach (var item in _treeItemList)
            {
                Recycle(item);
            }

            _treeItemList.Clear();
        }

        private void Recycle(TreeViewItem item)
        {
            item.ChildTree.Clear();
            _treeView.RecycleItem(item);
        }
    }
}
