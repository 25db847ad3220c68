using System;
using System.Diagnostics;
using System.Drawing.Imaging;
using System.Windows.Forms;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.Localiser;
using LorviRex.Layers;
using Waymex.Gps;
using Format = Microsoft.DirectX.Direct3D.Format;
using Point = TALVIDEX.Common.GIS.Objects.Point;

namespace LorviRex
{
    /// <summary>
    /// Printing (page setup and the surface copy of printDocument_PrintPage), options, the GPS
    /// download, the ads, the licence server's timer and the hidden items of the menus.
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

        /// <summary>
        /// The ads shown now (AdGetter keeps each for 20 minutes): their links open on a click.
        /// </summary>
        private AdGetter.AdImage smallAd = null;
        private AdGetter.AdImage mainAd = null;

        #region Printing

        /// <summary>
        /// The page dialog (bound to printDocument); the page's shape is then taken for the print
        /// frame.
        /// </summary>
        private void mnuFilePageSetup_Click(object sender, EventArgs e)
        {
            dlgPageSetup.ShowDialog();
            TakePageShape();
            d3dControl_Paint(this, null);
        }

        /// <summary>
        /// The print frame takes the shape (printable width over height inside the margins) and
        /// orientation of printDocument's page, as menuFilePrint_Click does; nothing without a
        /// valid printer.
        /// </summary>
        private void TakePageShape()
        {
            if (printDocument.PrinterSettings.IsValid)
            {
                printRatio = (double)(printDocument.DefaultPageSettings.PrintableArea.Width - printDocument.DefaultPageSettings.Margins.Left - printDocument.DefaultPageSettings.Margins.Right) / (double)(printDocument.DefaultPageSettings.PrintableArea.Height - printDocument.DefaultPageSettings.Margins.Top - printDocument.DefaultPageSettings.Margins.Bottom);
                printLandscape = printDocument.DefaultPageSettings.Landscape;
            }
        }

        #endregion

        #region Options

        /// <summary>
        /// The options dialog; after OK its units are the ones the layers show.
        /// </summary>
        private void mnuEditOptions_Click(object sender, EventArgs e)
        {
            using (frmOptions options = new frmOptions())
                if (options.ShowDialog(this) != DialogResult.OK)
                    return;
            frmOptions.setUserUnitsFromSettings(di.units);
            updateNodeBuffers(layers);
            propertyGrid1.Refresh();
            d3dControl_Paint(this, null);
        }

        #endregion

        #region GPS

        /// <summary>
        /// Reads the waypoints and tracks held by a GPS into a new point layer and a new line
        /// layer (one line per track) in the folder new layers go into.
        /// </summary>
        private void mnuToolDwnGPS_Click(object sender, EventArgs e)
        {
            if (GetFolderNode() == null)
                return;
            int type, port;
            if (!ChooseGps(out type, out port))
                return;

            // Item 0 of the type list is Garmin, of the port list USB (no port to open); item n
            // of the port list is COM n, as in the upload forms.
            DeviceBase device = type == 0 ? (DeviceBase)new GarminDevice() : new MagellanDevice();
            WaypointCollection waypoints;
            TracklogCollection tracklogs;
            try
            {
                if (port != 0)
                    device.OpenPort(port);
                waypoints = device.GetWaypoints();
                tracklogs = device.GetTrackLogs();
            }
            catch (Exception)
            {
                MessageBox.Show(Localisation.frmGpsDownload_On, Localisation.frmGpsDownload_Found, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            finally
            {
                device.ClosePort();
            }

            if (waypoints.Count > 0)
            {
                PointLayer pointLayer = new PointLayer(di);
                pointLayer.Name = Localisation.frmMain_GPSPoints;
                pointLayer.showNames = true;
                foreach (Waypoint waypoint in waypoints)
                    pointLayer.Add(GpsPoint(waypoint.Latitude, waypoint.Longitude, waypoint.Altitude, waypoint.Identifier));
                AddNewLayer(pointLayer);
            }

            if (tracklogs.Count > 0)
            {
                PolylineLayer lineLayer = new PolylineLayer(di);
                lineLayer.Name = Localisation.frmMain_GPSLines;
                lineLayer.showNames = true;
                foreach (Tracklog tracklog in tracklogs)
                {
                    Point[] pts = new Point[tracklog.Trackpoints.Count];
                    for (int i = 0; i < pts.Length; i++)
                    {
                        Trackpoint tp = tracklog.Trackpoints[i];
                        pts[i] = GpsPoint(tp.Latitude, tp.Longitude, tp.Altitude, tp.Name);
                    }
                    lineLayer.Add(pts, false, tracklog.Identifier ?? "");
                }
                AddNewLayer(lineLayer);
            }
        }

        /// <summary>
        /// A point of the project's grid from a WGS84 position read from the GPS.
        /// </summary>
        private Point GpsPoint(double latitude, double longitude, double altitude, string name)
        {
            Point pt = new Point();
            pt.Latitude = latitude;
            pt.Longitude = longitude;
            pt.Altitude = altitude;
            pt.name = name ?? "";
            Functions.projectToGrid(pt, di.coordSystem, di.version);
            return pt;
        }

        /// <summary>
        /// Asks for the GPS type (0 Garmin, 1 Magellan) and its port (0 USB, n COM n); false when
        /// cancelled.
        /// </summary>
        private bool ChooseGps(out int type, out int port)
        {
            Label lblType = new Label();
            lblType.Text = Localisation.frmGpsDownload_GpsType;
            lblType.SetBounds(10, 10, 120, 16);
            ComboBox cmbType = new ComboBox();
            cmbType.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbType.Items.AddRange(new object[] { "Garmin", "Magellan" });
            cmbType.SelectedIndex = 0;
            cmbType.SetBounds(10, 28, 120, 24);
            Label lblPort = new Label();
            lblPort.Text = Localisation.frmGpsDownload_GpsPort;
            lblPort.SetBounds(150, 10, 120, 16);
            ComboBox cmbPort = new ComboBox();
            cmbPort.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbPort.Items.Add("USB");
            for (int i = 1; i <= 12; i++)
                cmbPort.Items.Add("COM " + i);
            cmbPort.SelectedIndex = 0;
            cmbPort.SetBounds(150, 28, 120, 24);
            using (Form dlg = InputDialog(mnuToolDwnGPS.Text, 280, 110, Localisation.frmGpsDownload_Download, lblType, cmbType, lblPort, cmbPort))
            {
                bool chosen = dlg.ShowDialog(this) == DialogResult.OK;
                type = cmbType.SelectedIndex;
                port = cmbPort.SelectedIndex;
                return chosen;
            }
        }

        /// <summary>
        /// A small fixed dialog titled title, width x height inside, holding controls above its
        /// OK (okText) and Cancel buttons at the bottom right.
        /// </summary>
        private static Form InputDialog(string title, int width, int height, string okText, params Control[] controls)
        {
            Form dlg = new Form();
            dlg.Text = title;
            dlg.FormBorderStyle = FormBorderStyle.FixedDialog;
            dlg.StartPosition = FormStartPosition.CenterParent;
            dlg.ClientSize = new System.Drawing.Size(width, height);
            dlg.MinimizeBox = false;
            dlg.MaximizeBox = false;
            dlg.ShowInTaskbar = false;
            Button ok = new Button();
            ok.Text = okText;
            ok.DialogResult = DialogResult.OK;
            ok.SetBounds(width - 170, height - 38, 75, 26);
            Button cancel = new Button();
            cancel.Text = "Cancel";
            cancel.DialogResult = DialogResult.Cancel;
            cancel.SetBounds(width - 85, height - 38, 75, 26);
            dlg.Controls.AddRange(controls);
            dlg.Controls.Add(ok);
            dlg.Controls.Add(cancel);
            dlg.AcceptButton = ok;
            dlg.CancelButton = cancel;
            return dlg;
        }

        #endregion

        #region Ads

        /// <summary>
        /// Shows the small ad under the tree and, while no project is open, the large one over
        /// the empty map. The timer waits while the ads are fetched; an ad that cannot be had
        /// (neither from the ad server nor from the resources folder) leaves the box as it was.
        /// </summary>
        private async void timer1_Tick(object sender, EventArgs e)
        {
            adTimer.Stop();
            try
            {
                smallAd = await adgetter.GetSmallAd(pbSmallAd.Width);
                pbSmallAd.Image = smallAd.image;
                if (layerModel == null || layerModel.Nodes.Count == 0)
                {
                    mainAd = await adgetter.GetLargeAd(pnlRender.Width);
                    pbMainAd.Image = mainAd.image;
                }
            }
            catch (Exception)
            {
            }
            if (isClosing)
                return;
            pbMainAd.Visible = layerModel == null || layerModel.Nodes.Count == 0;
            adTimer.Start();
        }

        private void pbSmallAd_Click(object sender, EventArgs e)
        {
            if (smallAd != null && smallAd.linkURL != null)
                Process.Start(smallAd.linkURL);
        }

        private void pbMainAd_Click(object sender, EventArgs e)
        {
            if (mainAd != null && mainAd.linkURL != null)
                Process.Start(mainAd.linkURL);
        }

        #endregion

        #region Licence

        /// <summary>
        /// With the licence server in use: a licence held is renewed, else one is asked for again.
        /// Nothing here licenses the program (di.demo stays true).
        /// </summary>
        private void licenseTimer_Tick(object sender, EventArgs e)
        {
            if (!useLicenseServer)
                return;
            if (cl.status == NetworkClient.Status.Licensed)
                cl.ResetLicense();
            else
                cl.GetLicense();
        }

        #endregion

        #region Hidden items

        private void mnuFileTest_Click(object sender, EventArgs e)
        {
            // The hidden developer item: nothing in the code says what it ran.
        }

        /// <summary>
        /// Opens the demo map shipped beside the program (none ships: then nothing opens).
        /// </summary>
        private void mnuFileOpenDemoMap_Click(object sender, EventArgs e)
        {
            if (!AskToSave())
                return;
            OpenProject(AppPath() + "DemoMap.wml");
        }

        private void mnuEditUploadWebmap_Click(object sender, EventArgs e)
        {
            // The hidden item names the site only: nothing in the code gives its upload address,
            // account or format, so there is nothing to send.
        }

        #endregion
    }
}
