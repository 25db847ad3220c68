using System;
using System.Windows.Forms;

namespace LorviRex
{
    /// <summary>
    /// Editing the map with the mouse and the tools (issue "Map editing" fills these).
    /// </summary>
    public partial class frmMain : Form
    {
        /// <summary>
        /// Whether an arc is being drawn while adding a polygon or line; drawing starts without one.
        /// </summary>
        public enum ArcDrawStatus
        {
            DISABLED
        }

        private void panel1_MouseDown(object sender, MouseEventArgs e)
        {
            // Filled by issue "Map editing".
        }

        private void panel1_MouseMove(object sender, MouseEventArgs e)
        {
            // Filled by issue "Map editing".
        }

        private void panel1_MouseWheel(object sender, MouseEventArgs e)
        {
            // Filled by issue "Map editing".
        }

        private void panel1_MouseLeave(object sender, EventArgs e)
        {
            // Filled by issue "Map editing".
        }

        private void mnuEditUndo_Click(object sender, EventArgs e)
        {
            // Filled by issue "Map editing".
        }

        private void buttonYes_Click_1(object sender, EventArgs e)
        {
            // Filled by issue "Map editing".
        }

        private void buttonNo_Click_1(object sender, EventArgs e)
        {
            // Filled by issue "Map editing".
        }

        private void buttonParallel_Click(object sender, EventArgs e)
        {
            // Filled by issue "Map editing".
        }

        private void btnParallelMultiple_Click(object sender, EventArgs e)
        {
            // Filled by issue "Map editing".
        }

        private void btnPolygonArc_Click(object sender, EventArgs e)
        {
            // Filled by issue "Map editing".
        }
    }
}
