// Replacement of the Aga.Controls tree library (TreeViewAdv, see README, stubs/): the model
// interface a TreeViewAdv shows, with the path and event types it uses; written from this
// project's callers.
using System;
using System.Collections;

namespace Aga.Controls.Tree
{
    /// <summary>
    /// What a TreeViewAdv asks of its model: the children under a path (the empty path is the
    /// root) and whether a path is a leaf. The events tell the view to read the model again.
    /// </summary>
    public interface ITreeModel
    {
        IEnumerable GetChildren(TreePath treePath);
        bool IsLeaf(TreePath treePath);

        event EventHandler<TreeModelEventArgs> NodesChanged;
        event EventHandler<TreeModelEventArgs> NodesInserted;
        event EventHandler<TreeModelEventArgs> NodesRemoved;
        event EventHandler<TreePathEventArgs> StructureChanged;
    }

    /// <summary>
    /// The model objects from the top of the tree down to one item.
    /// </summary>
    public class TreePath
    {
        public static readonly TreePath Empty = new TreePath();

        private object[] path;

        public object[] FullPath
        {
            get { return path; }
        }

        public object LastNode
        {
            get { return path.Length > 0 ? path[path.Length - 1] : null; }
        }

        public TreePath()
        {
            path = new object[0];
        }

        public TreePath(object[] path)
        {
            this.path = path;
        }

        public TreePath(TreePath parent, object node)
        {
            path = new object[parent.path.Length + 1];
            parent.path.CopyTo(path, 0);
            path[path.Length - 1] = node;
        }

        public bool IsEmpty()
        {
            return path.Length == 0;
        }
    }

    public class TreePathEventArgs : EventArgs
    {
        public TreePath Path { get; private set; }

        public TreePathEventArgs(TreePath path)
        {
            Path = path;
        }
    }

    /// <summary>
    /// Children (and their indices) under Path that were changed, inserted or removed.
    /// </summary>
    public class TreeModelEventArgs : TreePathEventArgs
    {
        public object[] Children { get; private set; }
        public int[] Indices { get; private set; }

        public TreeModelEventArgs(TreePath parent, int[] indices, object[] children)
            : base(parent)
        {
            Indices = indices;
            Children = children;
        }
    }
}
