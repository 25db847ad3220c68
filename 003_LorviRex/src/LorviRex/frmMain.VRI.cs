using System;
using System.Windows.Forms;

namespace LorviRex
{
    /// <summary>
    /// The irrigation (VRI) jobs of the window (issue "VRI in LorviRex" fills these).
    /// </summary>
    public partial class frmMain : Form
    {
        private void mnuNewIrrigation_Click(object sender, EventArgs e)
        {
            // Filled by issue "VRI in LorviRex".
        }

        private void tsVRIcalcApplication_Click(object sender, EventArgs e)
        {
            // Filled by issue "VRI in LorviRex".
        }

        private void tsVRIviewStatus_Click(object sender, EventArgs e)
        {
            // Filled by issue "VRI in LorviRex".
        }

        private void tsVRIsetLateralBase_Click(object sender, EventArgs e)
        {
            // Filled by issue "VRI in LorviRex".
        }
    }
}
