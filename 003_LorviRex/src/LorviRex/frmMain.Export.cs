using System;
using System.Windows.Forms;

namespace LorviRex
{
    /// <summary>
    /// Exporting layers and the view (issue "Export" fills these).
    /// </summary>
    public partial class frmMain : Form
    {
        private void mnuLayerExportShapefile_Click(object sender, EventArgs e)
        {
            // Filled by issue "Export".
        }

        private void mnuLayerExportShapeLatLong_Click(object sender, EventArgs e)
        {
            // Filled by issue "Export".
        }

        private void mnuLayerExportShapeEastNorth_Click(object sender, EventArgs e)
        {
            // Filled by issue "Export".
        }

        private void mnuLayerExportGPX_Click_1(object sender, EventArgs e)
        {
            // Filled by issue "Export".
        }

        private void mnuLayerExportDXFLat_Click(object sender, EventArgs e)
        {
            // Filled by issue "Export".
        }

        private void mnuLayerExportDXFEast_Click(object sender, EventArgs e)
        {
            // Filled by issue "Export".
        }

        private void menuLayerExportZeroedEN_Click(object sender, EventArgs e)
        {
            // Filled by issue "Export".
        }

        private void mnuLayerExportTSC1_Click(object sender, EventArgs e)
        {
            // Filled by issue "Export".
        }

        private void mnuLayerExportTSC1EN_Click(object sender, EventArgs e)
        {
            // Filled by issue "Export".
        }

        private void mnuLayerExportTSC1LatLon_Click(object sender, EventArgs e)
        {
            // Filled by issue "Export".
        }

        private void mnuLayerExportGEDirect_Click(object sender, EventArgs e)
        {
            // Filled by issue "Export".
        }

        private void mnuLayerViewGoogleEarth_Click(object sender, EventArgs e)
        {
            // Filled by issue "Export".
        }

        private void mnuLayerExportTracMap_Click(object sender, EventArgs e)
        {
            // Filled by issue "Export".
        }

        private void mnuLayerExportTrimbleGuid_Click(object sender, EventArgs e)
        {
            // Filled by issue "Export".
        }

        private void menuFileSaveToImage_Click(object sender, EventArgs e)
        {
            // Filled by issue "Export".
        }
    }
}
