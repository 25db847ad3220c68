/*
 * Draws a progress bar that fills from the bottom up with visual-style renderer parts.
 * CreateParams adds a native style bit, the constructor switches to user painting, and OnPaint
 * scales the value to a pixel height and draws it as chunks.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace TALVIDEX.Common
{
    public class VerticalProgressBar : ProgressBar
    {
        protected override System.Windows.Forms.CreateParams CreateParams
        {
            get
            {
                System.Security.Permissions.SecurityPermission unmanagedCodePermission =
                    new System.Security.Permissions.SecurityPermission(System.Security.Permissions.SecurityPermissionFlag.UnmanagedCode);
                // Demand throws a SecurityException when a caller lacks unmanaged-code permission,
                // before any style is read.
                unmanagedCodePermission.Demand();

                System.Windows.Forms.CreateParams cp = base.CreateParams;

                cp.Style |= 0x04;
                return cp;
            }
        }

        public VerticalProgressBar()
            : base()
        {
            // With UserPaint set, OnPaint below draws the bar instead of the native control.
            SetStyle(ControlStyles.UserPaint, true);
        }

        protected override void OnPaint(System.Windows.Forms.PaintEventArgs e)
        {
            if (ProgressBarRenderer.IsSupported)
            {
                ProgressBarRenderer.DrawVerticalBar(e.Graphics, ClientRectangle);

                // An empty range would divide by zero below; these returns also skip base.OnPaint,
                // so Paint handlers are not raised.
                if (Minimum == Maximum)
                    return;
                if ((Value - Minimum) == 0 || Height < 4 || Width < 4)
                    return;

                // Integer scaling, so Minimum 0, Maximum 100, Value 50 and Height 200 give 100
                // pixels; the cap keeps a 6-pixel margin.
                int stepHeight = ((((this.Value - this.Minimum) * this.Height) / (this.Maximum - this.Minimum)));
                stepHeight = Math.Min(stepHeight, this.Height - 6);
                int blockWidth = this.Width - 9;
                if (RightToLeftLayout && RightToLeft == RightToLeft.No)
                    ProgressBarRenderer.DrawVerticalChunks(e.Graphics, new Rectangle(3, 2, blockWidth, stepHeight));
                else
                {
                    int blockHeight = 10;
                    // Whole 10-pixel blocks sit at the bottom with the remainder just above them;
                    // stepHeight 95 at Height 200 gives 90 pixels at y 108 and 5 at y 103.
                    int wholeBlocksHeight = (stepHeight / blockHeight) * blockHeight;
                    int topPos = Height - wholeBlocksHeight - 2;
                    int remainder = stepHeight % blockHeight;
                    int topPos2 = Height - stepHeight - 2;
                    ProgressBarRenderer.DrawVerticalChunks(e.Graphics, new Rectangle(3, topPos, blockWidth, wholeBlocksHeight));
                    ProgressBarRenderer.DrawVerticalChunks(e.Graphics, new Rectangle(3, topPos2, blockWidth, remainder));
                }

            }
            base.OnPaint(e);
        }
    }
}
