using System;
using System.Drawing.Imaging;
using System.Windows.Forms;
using Format = Microsoft.DirectX.Direct3D.Format;

namespace LorviRex
{
    /// <summary>
    /// Printing, options, help, the GPS download, ads and the licence (issue "Printing, options,
    /// help, GPS, ads and licence" fills the handlers).
    /// </summary>
    public partial class frmMain : Form
    {
        /// <summary>
        /// Bytes per pixel of a surface format, for copying a render target into a bitmap.
        /// </summary>
        private int getPixelWidth(Format format)
        {
            switch (format)
            {
                case Format.R8G8B8:
                    return 3;
                case Format.R5G6B5:
                case Format.X1R5G5B5:
                case Format.A1R5G5B5:
                    return 2;
                default:
                    return 4;
            }
        }

        /// <summary>
        /// The bitmap pixel format with the same layout as a surface format.
        /// </summary>
        private PixelFormat getPixelFormat(Format format)
        {
            switch (format)
            {
                case Format.R8G8B8:
                    return PixelFormat.Format24bppRgb;
                case Format.A8R8G8B8:
                    return PixelFormat.Format32bppArgb;
                case Format.R5G6B5:
                    return PixelFormat.Format16bppRgb565;
                case Format.X1R5G5B5:
                    return PixelFormat.Format16bppRgb555;
                case Format.A1R5G5B5:
                    return PixelFormat.Format16bppArgb1555;
                default:
                    return PixelFormat.Format32bppRgb;
            }
        }

        private void mnuFilePageSetup_Click(object sender, EventArgs e)
        {
            // Filled by issue "Printing, options, help, GPS, ads and licence".
        }

        private void mnuEditOptions_Click(object sender, EventArgs e)
        {
            // Filled by issue "Printing, options, help, GPS, ads and licence".
        }

        private void mnuToolDwnGPS_Click(object sender, EventArgs e)
        {
            // Filled by issue "Printing, options, help, GPS, ads and licence".
        }

        private void timer1_Tick(object sender, EventArgs e)
        {
            // Filled by issue "Printing, options, help, GPS, ads and licence".
        }

        private void pbSmallAd_Click(object sender, EventArgs e)
        {
            // Filled by issue "Printing, options, help, GPS, ads and licence".
        }

        private void pbMainAd_Click(object sender, EventArgs e)
        {
            // Filled by issue "Printing, options, help, GPS, ads and licence".
        }

        private void licenseTimer_Tick(object sender, EventArgs e)
        {
            // Filled by issue "Printing, options, help, GPS, ads and licence".
        }

        private void mnuFileTest_Click(object sender, EventArgs e)
        {
            // Filled by issue "Printing, options, help, GPS, ads and licence".
        }

        private void mnuFileOpenDemoMap_Click(object sender, EventArgs e)
        {
            // Filled by issue "Printing, options, help, GPS, ads and licence".
        }

        private void mnuEditUploadWebmap_Click(object sender, EventArgs e)
        {
            // Filled by issue "Printing, options, help, GPS, ads and licence".
        }
    }
}
