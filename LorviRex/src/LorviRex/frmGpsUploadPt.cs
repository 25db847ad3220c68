/*
 * Dialog that sends one point to a handheld GPS as a waypoint. The user picks a device type and
 * port and types a label and comment, then the upload button talks to the device through the
 * Waymex device classes, giving it the point's coordinates after recalcLatLonWGS84 with the
 * DeviceInfo's coordinate system and version. If no device answers, or the transfer throws, and
 * Garmin is selected, it looks for a Garmin flash disk through WMI instead and writes the point as
 * a GPX file into that disk's Garmin\GPX folder by way of a temporary PointLayer.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Management;
using System.Windows.Forms;
using TALVIDEX.Common.GIS.Objects;
using TALVIDEX.Common.Localiser;
using LorviRex.Layers;
using Waymex.Gps;
using TALVIDEX.Common.GIS;
using Point = System.Drawing.Point;

namespace LorviRex
{
    public class frmGpsUploadPt : Form
    {
        private Label label2;
        private ComboBox cmbPort;
        private Label label1;
        private ComboBox cmbType;
        private Button btnCancel;
        private Button btnInsertItems;
        private TextBox textBox1;
        private Label label3;

        /// <summary>
        /// Point to upload; the DeviceInfo-only constructor starts it as a new Point.
        /// </summary>
        private TALVIDEX.Common.GIS.Objects.Point upPt;
        private TextBox textBox2;
        private Label label4;
        private Container components;
        /// <summary>
        /// Gives the coordinate system and version for conversion, and is passed to the PointLayer
        /// in the flash-disk route.
        /// </summary>
        private DeviceInfo di;

        public frmGpsUploadPt(TALVIDEX.Common.GIS.Objects.Point pt, DeviceInfo deviceInfo)
        {
            this.InitializeComponent();
            di = deviceInfo;
            upPt = pt;
        }

        public frmGpsUploadPt(DeviceInfo deviceInfo)
        {
            this.InitializeComponent();
            di = deviceInfo;
            upPt = new TALVIDEX.Common.GIS.Objects.Point();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            label2 = new Label();
            cmbPort = new ComboBox();
            label1 = new Label();
            cmbType = new ComboBox();
            btnCancel = new Button();
            btnInsertItems = new Button();
            textBox1 = new TextBox();
            label3 = new Label();
            textBox2 = new TextBox();
            label4 = new Label();
            SuspendLayout();
            // 
            // label2
            // 
            label2.Location = new Point(176, 8);
            label2.Name = "label2";
            label2.Size = new Size(72, 16);
            label2.TabIndex = 10;
            label2.Text = "Gps Port";
            // 
            // cmbPort
            // 
            cmbPort.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            cmbPort.Items.AddRange(new object[] {
            "USB",
            "COM 1",
            "COM 2",
            "COM 3",
            "COM 4",
            "COM 5",
            "COM 6",
            "COM 7",
            "COM 8",
            "COM 9",
            "COM 10",
            "COM 11",
            "COM 12"});
            cmbPort.Location = new Point(168, 24);
            cmbPort.Name = "cmbPort";
            cmbPort.Size = new Size(80, 28);
            cmbPort.TabIndex = 1;
            cmbPort.Text = "USB";
            // 
            // label1
            // 
            label1.Location = new Point(48, 8);
            label1.Name = "label1";
            label1.Size = new Size(88, 16);
            label1.TabIndex = 8;
            label1.Text = "Gps Type";
            // 
            // cmbType
            // 
            cmbType.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            cmbType.Items.AddRange(new object[] {
            "Garmin",
            "Magellan"});
            cmbType.Location = new Point(48, 24);
            cmbType.Name = "cmbType";
            cmbType.Size = new Size(88, 28);
            cmbType.TabIndex = 0;
            cmbType.Text = "Garmin";
            // 
            // btnCancel
            // 
            btnCancel.Location = new Point(192, 176);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(80, 40);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Cancel";
            btnCancel.Click += new EventHandler(btnCancel_Click);
            // 
            // btnInsertItems
            // 
            btnInsertItems.Location = new Point(16, 176);
            btnInsertItems.Name = "btnInsertItems";
            btnInsertItems.Size = new Size(168, 40);
            btnInsertItems.TabIndex = 4;
            btnInsertItems.Text = "Upload Waypoint to GPS";
            btnInsertItems.Click += new EventHandler(btnInsertItems_Click);
            // 
            // textBox1
            // 
            textBox1.Font = new Font("Microsoft Sans Serif", 14.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(0)));
            textBox1.Location = new Point(32, 80);
            textBox1.Name = "textBox1";
            textBox1.Size = new Size(232, 29);
            textBox1.TabIndex = 2;
            // 
            // label3
            // 
            label3.Location = new Point(32, 64);
            label3.Name = "label3";
            label3.Size = new Size(232, 16);
            label3.TabIndex = 14;
            label3.Text = "Waypoint Label";
            label3.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // textBox2
            // 
            textBox2.Location = new Point(32, 128);
            textBox2.Multiline = true;
            textBox2.Name = "textBox2";
            textBox2.Size = new Size(232, 40);
            textBox2.TabIndex = 3;
            // 
            // label4
            // 
            label4.Location = new Point(28, 112);
            label4.Name = "label4";
            label4.Size = new Size(232, 16);
            label4.TabIndex = 16;
            label4.Text = "Waypoint Comment";
            label4.TextAlign = ContentAlignment.MiddleCenter;
            // 
            // frmGpsUploadPt
            // 
            AutoScaleBaseSize = new Size(5, 13);
            ClientSize = new Size(288, 222);
            Controls.Add(label4);
            Controls.Add(textBox2);
            Controls.Add(label3);
            Controls.Add(textBox1);
            Controls.Add(btnCancel);
            Controls.Add(btnInsertItems);
            Controls.Add(label2);
            Controls.Add(cmbPort);
            Controls.Add(label1);
            Controls.Add(cmbType);
            Name = "frmGpsUploadPt";
            ShowIcon = false;
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Upload Point to GPS";
            ResumeLayout(false);
            PerformLayout();
        }

        private void btnInsertItems_Click(object sender, EventArgs e)
        {
            DeviceBase device = null;
            bool gpsFound = false;
            try
            {
                // Index 0 is "Garmin" in the item list; any other index, including -1 when nothing
                // is selected, picks Magellan.
                if (cmbType.SelectedIndex == 0)
                {
                    device = new GarminDevice();
                }
                else
                {
                    device = new MagellanDevice();
                }

                // Index 0 is "USB", so no port is opened; otherwise the index equals the COM
                // number, e.g. "COM 3" is index 3 and calls OpenPort(3).
                if (cmbPort.SelectedIndex != 0)
                {
                    device.OpenPort(cmbPort.SelectedIndex);
                }
                var productInfo = device.GetProductInfo();
                // The device counts as found only when product info comes back and its name is not
                // empty.
                if (productInfo != null)
                {
                    if (productInfo.ProductName != "")
                    {
                        gpsFound = true;
                    }
                }
                // This message is shown before the waypoint is sent, whether or not a device was
                // found.
                MessageBox.Show(Localisation.frmGpsUploadPt_OK);
                if (gpsFound)
                {
                    var waypoint = new Waypoint();
                    TALVIDEX.Common.GIS.Functions.recalcLatLonWGS84(upPt, di.coordSystem, di.version);
                    waypoint.Longitude = upPt.Longitude;
                    waypoint.Latitude = upPt.Latitude;
                    waypoint.Altitude = (float)upPt.Altitude;
                    waypoint.Identifier = textBox1.Text;
                    waypoint.Comment = textBox2.Text;
                    device.SetWaypoint(waypoint);
                    MessageBox.Show(Localisation.frmGpsUploadPt_Successful);
                }

                Close();
            }
            catch (Exception)
            {
                // Any exception, including one from SetWaypoint after the device was found, clears
                // gpsFound so the Garmin flash-disk route below is tried.
                gpsFound = false;
            }
            finally
            {
                if (device != null)
                {
                    // Runs after success and after an exception alike, so the port is closed in
                    // both cases.
                    device.ClosePort();
                }
            }

            if (!gpsFound)
            {
                // Only Garmin has a second route; a Magellan that does not answer just closes the
                // dialog.
                if (cmbType.SelectedIndex == 0)
                {
                    if (checkUploadOregon())
                    {
                        MessageBox.Show(Localisation.frmGpsUploadPt_Successful);
                    }
                    else
                    {
                        MessageBox.Show(Localisation.frmGpsDownload_On, Localisation.frmGpsDownload_Found, MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    }
                }
            }

            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            Close();
        }

        /// <summary>
        /// Returns true only when a Garmin flash disk with a drive-letter volume is found and the
        /// GPX export has run.
        /// </summary>
        private bool checkUploadOregon()
        {
            new ArrayList().AddRange(DriveInfo.GetDrives());
            DriveInfo garminDrive = null;
            var managementClass = new ManagementClass("Win32_Diskdrive");
            
            foreach (ManagementObject instance in managementClass.GetInstances())
            {
                string text1 = "";
                string text2 = "";
                // A missing Caption or Model leaves an empty string, which never matches the tests
                // below.
                try
                {
                    text1 = instance["Caption"].ToString();
                    text2 = instance["Model"].ToString();
                }
                catch (Exception)
                {
                }
                // A disk is kept when either property equals the full Garmin flash name or
                // contains both "Garmin" and "Flash USB Device"; all others are skipped.
                if (!(text1 == "Garmin GARMIN Flash USB Device") && !(text2 == "Garmin GARMIN Flash USB Device") && (!text1.Contains("Garmin") || !text1.Contains("Flash USB Device")) && (!text2.Contains("Garmin") || !text2.Contains("Flash USB Device")))
                {
                    continue;
                }

                foreach (ManagementObject partition in instance.GetRelated("Win32_DiskPartition"))
                {
                    foreach (ManagementObject logicalDisk in partition.GetRelated("Win32_LogicalDisk"))
                    {
                        partition["Name"].ToString();
                        var str = logicalDisk["Name"].ToString();
                        // Keeps only names like "E:"; with several matching volumes, the last one
                        // seen wins.
                        if (str[1] == ':')
                        {
                            garminDrive = new DriveInfo(str);
                        }
                    }
                }
            }

            if (garminDrive != null)
            {
                // DriveInfo.Name ends in a backslash, so "E:\" gives "E:\Garmin\GPX\".
                var path = garminDrive.Name + "Garmin\\GPX\\";
                var location = Process.GetCurrentProcess().MainModule.FileName;
                var str = location.Substring(0, location.LastIndexOf("\\"));
                upPt.name = textBox1.Text;
                var pointLayer = new PointLayer(di);
                upPt = di.coordSystem.RecalcLatLonWGS84(upPt);
                pointLayer.AddPoint(upPt);
                // The name gets the current time, then '.' and ':' are replaced because ':' cannot
                // appear in a Windows file name, e.g. "Home 14:05:09" becomes "Home 14_05_09".
                pointLayer.Name = upPt.Name + " " + DateTime.Now.ToLongTimeString();
                pointLayer.Name = pointLayer.Name.Replace('.', '-');
                pointLayer.Name = pointLayer.Name.Replace(':', '_');
                pointLayer?.ExportGPX(path + pointLayer.Name.Trim() + ".gpx");
                // The layer exists only to write the file, so it is removed once the export has
                // run.
                pointLayer.Remove();
                return true;
            }

            return false;
        }
    }
}
