using System;
using System.Windows.Forms;

namespace LorviRex
{
    /// <summary>
    /// The layer menu's operations on the current layer (issue "Layer operations" fills these).
    /// </summary>
    public partial class frmMain : Form
    {
        private void layerZoomLayer_Click(object sender, EventArgs e)
        {
            // Filled by issue "Layer operations".
        }

        private void mnuLayersRename_Click(object sender, EventArgs e)
        {
            // Filled by issue "Layer operations".
        }

        private void mnuLayerMoveLayer_Click(object sender, EventArgs e)
        {
            // Filled by issue "Layer operations".
        }

        private void mnuLayerMerge_Click(object sender, EventArgs e)
        {
            // Filled by issue "Layer operations".
        }

        private void mnuLayerCalculate3D_Click(object sender, EventArgs e)
        {
            // Filled by issue "Layer operations".
        }

        private void mnuLayerCreate3Dheightmap_Click(object sender, EventArgs e)
        {
            // Filled by issue "Layer operations".
        }

        private void mnuCreate3DHeightmap_Click(object sender, EventArgs e)
        {
            // Filled by issue "Layer operations".
        }

        private void mnuLayercalculateCornerArmGuidance_Click(object sender, EventArgs e)
        {
            // Filled by issue "Layer operations".
        }

        private void shiftTerralogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Filled by issue "Layer operations".
        }

        private void mnuLayerSendToGPS_Click(object sender, EventArgs e)
        {
            // Filled by issue "Layer operations".
        }
    }
}
