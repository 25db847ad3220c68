// Replacement of the Aga.Controls tree library (TreeViewAdv, see README, stubs/): a check box
// column bound to a bool or CheckState property of the node; written from this project's callers.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Aga.Controls.Tree.NodeControls
{
    /// <summary>
    /// Shows DataPropertyName (bool or CheckState) as a check box. A click on it, or Space on the
    /// selected node, writes the toggled value back and raises CheckStateChanged.
    /// </summary>
    public class NodeCheckBox : BindableControl
    {
        private const int BoxSize = 16;

        public bool EditEnabled { get; set; }

        public event EventHandler<TreeViewAdvEventArgs> CheckStateChanged;

        public NodeCheckBox()
        {
            EditEnabled = true;
        }

        public CheckState GetCheckState(TreeNodeAdv node)
        {
            object value = GetValue(node);
            if (value is CheckState)
                return (CheckState)value;
            return (value is bool && (bool)value) ? CheckState.Checked : CheckState.Unchecked;
        }

        public void SetCheckState(TreeNodeAdv node, CheckState state)
        {
            System.Reflection.PropertyInfo pi = GetProperty(node);
            if (pi == null)
                return;
            if (pi.PropertyType == typeof(CheckState))
                SetValue(node, state);
            else
                SetValue(node, state == CheckState.Checked);
            if (CheckStateChanged != null)
                CheckStateChanged(this, new TreeViewAdvEventArgs(node));
            if (Parent != null)
                Parent.Invalidate();
        }

        internal void Toggle(TreeNodeAdv node)
        {
            if (EditEnabled)
                SetCheckState(node, GetCheckState(node) == CheckState.Checked ? CheckState.Unchecked : CheckState.Checked);
        }

        internal override int MeasureWidth(TreeNodeAdv node)
        {
            return BoxSize;
        }

        internal override void Draw(TreeNodeAdv node, Graphics g, Rectangle bounds)
        {
            Rectangle r = new Rectangle(bounds.X + 1, bounds.Y + (bounds.Height - 13) / 2, 13, 13);
            CheckState state = GetCheckState(node);
            ButtonState bs = ButtonState.Flat;
            if (state == CheckState.Checked)
                bs |= ButtonState.Checked;
            else if (state == CheckState.Indeterminate)
                bs |= ButtonState.Checked | ButtonState.Inactive;
            ControlPaint.DrawCheckBox(g, r, bs);
        }

        internal override void MouseDown(TreeNodeAdv node, bool wasSelected)
        {
            Toggle(node);
        }
    }
}
