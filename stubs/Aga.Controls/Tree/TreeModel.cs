// Replacement of the Aga.Controls tree library (TreeViewAdv, see README, stubs/): a model that
// holds Node objects itself and tells its views when they change; written from this project's
// callers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// Holds a tree of Node objects under an invisible Root; Nodes are the top-level nodes.
    /// Adding, removing or changing a node anywhere below Root raises the ITreeModel events.
    /// </summary>
    public class TreeModel : ITreeModel
    {
        private Node root;

        public Node Root
        {
            get { return root; }
        }

        public Collection<Node> Nodes
        {
            get { return root.Nodes; }
        }

        public event EventHandler<TreeModelEventArgs> NodesChanged;
        public event EventHandler<TreeModelEventArgs> NodesInserted;
        public event EventHandler<TreeModelEventArgs> NodesRemoved;
        public event EventHandler<TreePathEventArgs> StructureChanged;

        public TreeModel()
        {
            root = new Node();
            root.Model = this;
        }

        /// <summary>
        /// The path from the top-level node down to node; empty for Root or a node outside this model.
        /// </summary>
        public TreePath GetPath(Node node)
        {
            if (node == root)
                return TreePath.Empty;
            List<object> list = new List<object>();
            while (node != root && node != null)
            {
                list.Insert(0, node);
                node = node.Parent;
            }
            return node == root ? new TreePath(list.ToArray()) : TreePath.Empty;
        }

        public Node FindNode(TreePath path)
        {
            return path.IsEmpty() ? root : path.LastNode as Node;
        }

        public IEnumerable GetChildren(TreePath treePath)
        {
            Node node = FindNode(treePath);
            if (node != null)
            {
                foreach (Node child in node.Nodes)
                    yield return child;
            }
        }

        public bool IsLeaf(TreePath treePath)
        {
            Node node = FindNode(treePath);
            return node == null || node.IsLeaf;
        }

        internal void OnNodesChanged(Node parent, int index, Node node)
        {
            if (NodesChanged != null)
                NodesChanged(this, new TreeModelEventArgs(GetPath(parent), new int[] { index }, new object[] { node }));
        }

        internal void OnNodesInserted(Node parent, int index, Node node)
        {
            if (NodesInserted != null)
                NodesInserted(this, new TreeModelEventArgs(GetPath(parent), new int[] { index }, new object[] { node }));
        }

        internal void OnNodesRemoved(Node parent, int index, Node node)
        {
            if (NodesRemoved != null)
                NodesRemoved(this, new TreeModelEventArgs(GetPath(parent), new int[] { index }, new object[] { node }));
        }

        internal void OnStructureChanged(Node node)
        {
            if (StructureChanged != null)
                StructureChanged(this, new TreePathEventArgs(GetPath(node)));
        }
    }

    /// <summary>
    /// An item of a TreeModel. Adding a node to another's Nodes sets its Parent (taking it out of
    /// its old parent first), removing clears it; setting Parent moves the node to the end of the
    /// new parent's Nodes (setting the parent it already has does nothing).
    /// </summary>
    public class Node
    {
        private NodeCollection nodes;
        private Node parent;
        private string text;
        private bool isChecked;

        internal TreeModel Model;

        public Collection<Node> Nodes
        {
            get { return nodes; }
        }

        public Node Parent
        {
            get { return parent; }
            set
            {
                if (value == parent)
                    return;
                if (parent != null)
                    parent.Nodes.Remove(this);
                if (value != null)
                    value.Nodes.Add(this);
            }
        }

        public int Index
        {
            get { return parent == null ? -1 : parent.Nodes.IndexOf(this); }
        }

        public object Tag { get; set; }

        public virtual string Text
        {
            get { return text; }
            set
            {
                if (text != value)
                {
                    text = value;
                    NotifyModel();
                }
            }
        }

        public virtual bool IsChecked
        {
            get { return isChecked; }
            set
            {
                if (isChecked != value)
                {
                    isChecked = value;
                    NotifyModel();
                }
            }
        }

        public virtual bool IsLeaf
        {
            get { return false; }
        }

        public Node()
            : this(string.Empty)
        {
        }

        public Node(string text)
        {
            this.text = text;
            nodes = new NodeCollection(this);
        }

        public override string ToString()
        {
            return Text;
        }

        /// <summary>
        /// The model this node is in, found through the root above it; null while it is in none.
        /// </summary>
        protected TreeModel FindModel()
        {
            Node node = this;
            while (node.parent != null)
                node = node.parent;
            return node.Model;
        }

        /// <summary>
        /// Tells the views that this node's shown values changed (a subclass calls it from its own setters).
        /// </summary>
        protected void NotifyModel()
        {
            TreeModel model = FindModel();
            if (model != null && parent != null)
                model.OnNodesChanged(parent, Index, this);
        }

        private class NodeCollection : Collection<Node>
        {
            private Node owner;

            public NodeCollection(Node owner)
            {
                this.owner = owner;
            }

            protected override void InsertItem(int index, Node item)
            {
                if (item.parent != null)
                {
                    if (item.parent == owner && IndexOf(item) < index)
                        index--;
                    item.parent.Nodes.Remove(item);
                }
                base.InsertItem(index, item);
                item.parent = owner;
                TreeModel model = owner.FindModel();
                if (model != null)
                    model.OnNodesInserted(owner, index, item);
            }

            protected override void RemoveItem(int index)
            {
                Node item = this[index];
                base.RemoveItem(index);
                item.parent = null;
                TreeModel model = owner.FindModel();
                if (model != null)
                    model.OnNodesRemoved(owner, index, item);
            }

            protected override void SetItem(int index, Node item)
            {
                RemoveItem(index);
                InsertItem(index, item);
            }

            protected override void ClearItems()
            {
                foreach (Node item in this)
                    item.parent = null;
                base.ClearItems();
                TreeModel model = owner.FindModel();
                if (model != null)
                    model.OnStructureChanged(owner);
            }
        }
    }
}
