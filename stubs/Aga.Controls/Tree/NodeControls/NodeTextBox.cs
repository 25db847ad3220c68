// Replacement of the Aga.Controls tree library (TreeViewAdv, see README, stubs/): the text
// column, with the selection highlight and in-place editing; written from this project's callers.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Aga.Controls.Tree.NodeControls
{
    public class LabelEventArgs : EventArgs
    {
        public object Subject { get; private set; }
        public string OldLabel { get; private set; }
        public string NewLabel { get; private set; }

        public LabelEventArgs(object subject, string oldLabel, string newLabel)
        {
            Subject = subject;
            OldLabel = oldLabel;
            NewLabel = newLabel;
        }
    }

    /// <summary>
    /// Shows DataPropertyName as text. With EditEnabled, BeginEdit (F2, or a second slow click on
    /// the selected node) puts a TextBox over it: Enter or leaving it writes the text back into the
    /// property and raises LabelChanged, Escape drops it.
    /// </summary>
    public class NodeTextBox : BindableControl
    {
        private Font font;
        private TextBox editor;
        private TreeNodeAdv editNode;

        public bool EditEnabled { get; set; }

        public Font Font
        {
            get { return font ?? Control.DefaultFont; }
            set
            {
                font = value;
                if (Parent != null)
                    Parent.UpdateView();
            }
        }

        public event EventHandler<LabelEventArgs> LabelChanged;

        internal string GetLabel(TreeNodeAdv node)
        {
            object value = GetValue(node);
            return value == null ? string.Empty : value.ToString();
        }

        internal override int MeasureWidth(TreeNodeAdv node)
        {
            return TextRenderer.MeasureText(GetLabel(node), Font).Width + 4;
        }

        internal override void Draw(TreeNodeAdv node, Graphics g, Rectangle bounds)
        {
            Color fore = Parent.ForeColor;
            if (node == Parent.SelectedNode)
            {
                bool active = Parent.ContainsFocus;
                using (Brush b = new SolidBrush(active ? SystemColors.Highlight : SystemColors.Control))
                    g.FillRectangle(b, bounds.X, bounds.Y + 1, bounds.Width, bounds.Height - 2);
                if (active)
                    fore = SystemColors.HighlightText;
            }
            TextRenderer.DrawText(g, GetLabel(node), Font, new Point(bounds.X + 2, bounds.Y + (bounds.Height - Font.Height) / 2), fore);
        }

        /// <summary>
        /// Starts editing the selected node's text.
        /// </summary>
        public void BeginEdit()
        {
            if (!EditEnabled || Parent == null || Parent.SelectedNode == null || GetProperty(Parent.SelectedNode) == null)
                return;
            if (editor != null)
            {
                if (editNode == Parent.SelectedNode)
                    return;
                EndEdit(true);
            }
            editNode = Parent.SelectedNode;
            Parent.ScrollTo(editNode);
            Rectangle r = Parent.GetControlBounds(editNode, this);
            editor = new TextBox();
            editor.Font = Font;
            editor.Text = GetLabel(editNode);
            editor.Bounds = new Rectangle(r.X, r.Y, Math.Max(r.Width + 20, 80), r.Height);
            editor.KeyDown += EditorKeyDown;
            editor.LostFocus += EditorLostFocus;
            Parent.Controls.Add(editor);
            editor.SelectAll();
            editor.Focus();
        }

        /// <summary>
        /// Ends editing; applyChanges writes the text into the node.
        /// </summary>
        public void EndEdit(bool applyChanges)
        {
            if (editor == null)
                return;
            TextBox box = editor;
            TreeNodeAdv node = editNode;
            TreeViewAdv tree = Parent;
            string newLabel = box.Text;
            editor = null;
            editNode = null;
            bool focused = box.Focused;
            tree.Controls.Remove(box);
            box.Dispose();
            if (focused)
                tree.Focus();

            string oldLabel = GetLabel(node);
            if (applyChanges && newLabel != oldLabel)
            {
                SetValue(node, newLabel);
                if (LabelChanged != null)
                    LabelChanged(this, new LabelEventArgs(node.Tag, oldLabel, newLabel));
            }
            tree.UpdateView();
        }

        private void EditorKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter || e.KeyCode == Keys.Escape)
            {
                e.Handled = true;
                e.SuppressKeyPress = true;
                EndEdit(e.KeyCode == Keys.Enter);
            }
        }

        private void EditorLostFocus(object sender, EventArgs e)
        {
            EndEdit(true);
        }

        internal override void MouseDown(TreeNodeAdv node, bool wasSelected)
        {
            if (wasSelected && EditEnabled && Parent != null)
                Parent.pendingEdit = this;
        }
    }
}
