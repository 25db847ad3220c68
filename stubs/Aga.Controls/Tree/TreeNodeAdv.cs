// Replacement of the Aga.Controls tree library (TreeViewAdv, see README, stubs/): the view's own
// node over one model item, and the drop position of a drag; written from this project's callers.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Aga.Controls.Tree
{
    public enum NodePosition
    {
        Inside,
        Before,
        After
    }

    /// <summary>
    /// Where a drag over the tree would drop: before, after or inside Node (null over empty space).
    /// </summary>
    public struct DropPosition
    {
        public TreeNodeAdv Node { get; set; }
        public NodePosition Position { get; set; }
    }

    /// <summary>
    /// A row of a TreeViewAdv: Tag is the model item (a Node for a TreeModel). The tree's hidden
    /// root has no Tag, so the top-level rows have it as Parent.
    /// </summary>
    public class TreeNodeAdv
    {
        private TreeViewAdv tree;
        private bool isExpanded;
        internal List<TreeNodeAdv> children = new List<TreeNodeAdv>();

        public object Tag { get; private set; }
        public TreeNodeAdv Parent { get; internal set; }

        public ReadOnlyCollection<TreeNodeAdv> Children
        {
            get { return children.AsReadOnly(); }
        }

        public int Level
        {
            get { return Parent == null ? -1 : Parent.Level + 1; }
        }

        public int Index
        {
            get { return Parent == null ? -1 : Parent.children.IndexOf(this); }
        }

        public bool IsLeaf { get; internal set; }

        public bool IsExpanded
        {
            get { return isExpanded; }
            set
            {
                if (isExpanded != value)
                {
                    isExpanded = value;
                    if (tree != null)
                        tree.UpdateView();
                }
            }
        }

        internal TreeNodeAdv(TreeViewAdv tree, object tag)
        {
            this.tree = tree;
            Tag = tag;
        }
    }

    public class TreeViewAdvEventArgs : EventArgs
    {
        public TreeNodeAdv Node { get; private set; }

        public TreeViewAdvEventArgs(TreeNodeAdv node)
        {
            Node = node;
        }
    }
}
