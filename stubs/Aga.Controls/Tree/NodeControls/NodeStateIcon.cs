// Replacement of the Aga.Controls tree library (TreeViewAdv, see README, stubs/): an icon column
// bound to an Image or Icon property of the node; written from this project's callers.
using System;
using System.Drawing;

namespace Aga.Controls.Tree.NodeControls
{
    /// <summary>
    /// Draws DataPropertyName (an Image or an Icon) in a 16x16 box; nothing when it is null.
    /// </summary>
    public class NodeStateIcon : BindableControl
    {
        private const int BoxSize = 16;

        internal override int MeasureWidth(TreeNodeAdv node)
        {
            return BoxSize + 2;
        }

        internal override void Draw(TreeNodeAdv node, Graphics g, Rectangle bounds)
        {
            Rectangle r = new Rectangle(bounds.X + 1, bounds.Y + (bounds.Height - BoxSize) / 2, BoxSize, BoxSize);
            object value = GetValue(node);
            if (value is Image)
                g.DrawImage((Image)value, r);
            else if (value is Icon)
                g.DrawIcon((Icon)value, r);
        }
    }
}
