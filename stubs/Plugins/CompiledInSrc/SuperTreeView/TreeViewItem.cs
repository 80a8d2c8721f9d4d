/*
 * Stand-in for SuperTreeView's TreeViewItem: the component on every row, knowing its place in the
 * tree (parent list and row, index, child list) and its expanded state. Expanding or collapsing
 * calls the view's begin hooks and shows or hides the rows below; RaiseCustomEvent hands a row
 * event to the view's custom-event hook. Compiled into src with TreeView.
 */
using UnityEngine;

namespace SuperTreeView
{
    public class TreeViewItem : MonoBehaviour
    {
        private TreeView _treeView;

        /// <summary>
        /// Set by ItemPool each time the row is handed out.
        /// </summary>
        public int ItemId { get; set; }

        /// <summary>
        /// The template's name, set by ItemPool on every copy; null on a template.
        /// </summary>
        public string ItemPrefabName { get; set; }

        public TreeList ChildTree { get; private set; }

        public TreeList ParentTreeList { get; private set; }

        public TreeViewItem ParentTreeItem => ParentTreeList?.ParentTreeItem;

        public int ItemIndex => ParentTreeList == null ? -1 : ParentTreeList.TreeItemList.IndexOf(this);

        public int ChildItemCount => ChildTree?.ItemCount ?? 0;

        public bool IsExpand { get; private set; }

        public bool IsCollapse => !IsExpand;

        internal void Setup(TreeView treeView, TreeList parentTreeList)
        {
            _treeView = treeView;
            ParentTreeList = parentTreeList;
            ChildTree = new TreeList(treeView, this);
            Init();
        }

        /// <summary>
        /// Puts the row back to its starting state: collapsed.
        /// </summary>
        public void Init()
        {
            IsExpand = false;
            _treeView?.Refresh();
        }

        public void Expand(bool immediately)
        {
            SetExpand(true);
            _treeView.Refresh();
        }

        public void Collapse(bool immediately)
        {
            SetExpand(false);
            _treeView.Refresh();
        }

        public void DoExpandOrCollapse()
        {
            if (IsExpand)
            {
                Collapse(false);
            }
            else
            {
                Expand(false);
            }
        }

        public void ExpandAll(bool immediately)
        {
            SetExpandAll(this, true);
            _treeView.Refresh();
        }

        public void CollapseAll(bool immediately)
        {
            SetExpandAll(this, false);
            _treeView.Refresh();
        }

        /// <summary>
        /// Deletes every row under this one.
        /// </summary>
        public void Clear()
        {
            ChildTree.Clear();
            _treeView.Refresh();
        }

        public void RaiseCustomEvent(CustomEvent customEvent, object param)
        {
            _treeView.OnItemCustomEvent?.Invoke(this, customEvent, param);
        }

        private void SetExpand(bool expand)
        {
            IsExpand = expand;
            if (expand)
            {
                _treeView.OnItemExpandBegin?.Invoke(this);
            }
            else
            {
                _treeView.OnItemCollapseBegin?.Invoke(this);
            }
        }

        private static void SetExpandAll(TreeViewItem item, bool expand)
        {
            item.SetExpand(expand);
            foreach (var child in item.ChildTree.TreeItemList)
            {
                SetExpandAll(child, expand);
            }
        }
    }
}
