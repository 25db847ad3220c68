using System;
using System.Windows.Forms;

namespace TALVIDEX.Common
{
    /// <summary>
    /// Panel painted through a back buffer, so frequent repaints (progress drawing) do not flicker.
    /// </summary>
    public class DoubleBufferPanel : Panel
    {
        public DoubleBufferPanel()
            : base()
        {
            this.DoubleBuffered = true;
            this.ResizeRedraw = true;
        }
    }
}
