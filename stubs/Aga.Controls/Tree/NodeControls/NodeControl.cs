// Replacement of the Aga.Controls tree library (TreeViewAdv, see README, stubs/): the parts a
// TreeViewAdv row is drawn from, left to right, and their collection; written from this
// project's callers.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Reflection;

namespace Aga.Controls.Tree.NodeControls
{
    /// <summary>
    /// One column of every row: it measures, draws and takes mouse clicks for a node.
    /// </summary>
    public abstract class NodeControl
    {
        public TreeViewAdv Parent { get; internal set; }

        internal abstract int MeasureWidth(TreeNodeAdv node);

        internal abstract void Draw(TreeNodeAdv node, Graphics g, Rectangle bounds);

        /// <summary>
        /// A left click on this control of an already selected (wasSelected) or newly selected node.
        /// </summary>
        internal virtual void MouseDown(TreeNodeAdv node, bool wasSelected)
        {
        }
    }

    /// <summary>
    /// A control showing the property DataPropertyName of the node's Tag, read and written by reflection.
    /// </summary>
    public abstract class BindableControl : NodeControl
    {
        public string DataPropertyName { get; set; }

        public virtual object GetValue(TreeNodeAdv node)
        {
            PropertyInfo pi = GetProperty(node);
            return pi == null ? null : pi.GetValue(node.Tag, null);
        }

        public virtual void SetValue(TreeNodeAdv node, object value)
        {
            PropertyInfo pi = GetProperty(node);
            if (pi != null && pi.CanWrite)
                pi.SetValue(node.Tag, value, null);
        }

        internal PropertyInfo GetProperty(TreeNodeAdv node)
        {
            if (node.Tag == null || string.IsNullOrEmpty(DataPropertyName))
                return null;
            // The most derived declaration wins, so a subclass's "new" property hides its base's.
            for (Type t = node.Tag.GetType(); t != null; t = t.BaseType)
            {
                PropertyInfo pi = t.GetProperty(DataPropertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
                if (pi != null)
                    return pi;
            }
            return null;
        }
    }

    public class NodeControlsCollection : Collection<NodeControl>
    {
        private TreeViewAdv tree;

        internal NodeControlsCollection(TreeViewAdv tree)
        {
            this.tree = tree;
        }

        protected override void InsertItem(int index, NodeControl item)
        {
            base.InsertItem(index, item);
            item.Parent = tree;
            tree.UpdateView();
        }

        protected override void RemoveItem(int index)
        {
            this[index].Parent = null;
            base.RemoveItem(index);
            tree.UpdateView();
        }

        protected override void SetItem(int index, NodeControl item)
        {
            this[index].Parent = null;
            base.SetItem(index, item);
            item.Parent = tree;
            tree.UpdateView();
        }

        protected override void ClearItems()
        {
            foreach (NodeControl item in this)
                item.Parent = null;
            base.ClearItems();
            tree.UpdateView();
        }
    }
}
