/*
 * Uploads one map layer to a handheld GPS unit through the Waymex.Gps device classes: points
 * become waypoints, and each polyline or polygon becomes its own track log. Each constructor sets
 * only one of the three layer fields, and both the upload handler and the GPX export branch on
 * whichever is non-null, checked in point, polyline, polygon order. The device type and port come
 * from the two combo boxes. If talking to the first device type fails before the upload stage
 * begins, checkForOregon searches WMI for a matching USB flash drive and writes the layer there as
 * a GPX file instead.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.IO;
using System.Management;

using TALVIDEX.Common;
using TALVIDEX.VRI;
using TALVIDEX.Common.GIS.Objects;
using TALVIDEX.Common.Localiser;

using Waymex.Gps;

namespace LorviRex.Layers
{
	/// <summary>
	/// Summary description for frmGpsUploadLayer.
	/// </summary>
	public class frmGpsUploadLayer : System.Windows.Forms.Form
	{
        /// <summary>
        /// Only one of these is set, by whichever constructor ran, and the other two stay null.
        /// </summary>
        private PointLayer ptLy;
        private PolylineLayer pllLy;
        private PolygonLayer plgLy;


		private System.Windows.Forms.Button btnCancel;
		private System.Windows.Forms.Button btnInsertItems;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.ComboBox cmbPort;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cmbType;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public frmGpsUploadLayer(PointLayer ly)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			this.ptLy = ly;

		}

        public frmGpsUploadLayer(PolylineLayer ly)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.pllLy = ly;

        }

        public frmGpsUploadLayer(PolygonLayer ly)
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();
            this.plgLy = ly;

        }

		private void btnInsertItems_Click(object sender, System.EventArgs e)
		{
			DeviceBase Device = null;
			bool foundDevice = false;

			try
			{
				// Index 0 is the first cmbType item and selects GarminDevice. Any other index,
				// including -1 when nothing is selected, selects MagellanDevice.
				if (cmbType.SelectedIndex == 0)
				{
					Device = new GarminDevice();
				}
				else
				{
					Device = new MagellanDevice();
				}


				ProductInfo productInfo;

				
				// Item 0 of cmbPort is "USB", so no port is opened for it. Any other index equals
				// its COM number, so "COM 3" at index 3 passes 3 to OpenPort.
				if (cmbPort.SelectedIndex != 0)
				{
					Device.OpenPort(cmbPort.SelectedIndex);
				}

				// If this throws, control goes to the outer catch with foundDevice still false,
				// and that is what lets the drive fallback run.
				productInfo = Device.GetProductInfo();


				if (productInfo != null)
				{
					// foundDevice becomes true only for a non-null product with a non-empty name.
					// Only the outer catch reads it.
					if (productInfo.ProductName != "")
					{
						foundDevice = true;
					}
				}
					

				 
				// From here on, errors go to the inner catch, which only closes the port. The
				// drive fallback is therefore never tried once this stage has started.
				try
				{
					
					// MessageBox.Show is modal, so the upload starts only after the user dismisses
					// this prompt.
					MessageBox.Show(Localisation.frmGpsDownload_OK);

					if (ptLy != null)
					{
						WaypointCollection waypoints = new WaypointCollection();
						
						// Counts only unnamed points, which are labelled "PT 000", "PT 001" and so
						// on with three-digit padding. The tenth unnamed point becomes "PT 009".
						int zeroplaceIndex = 0;

						for (int i = 0; i < ptLy.PointCount; i++)
						{
							TALVIDEX.Common.GIS.Objects.Point point = ptLy.GetPoint(i);
							Waypoint waypoint = new Waypoint();

							// Longitude and latitude are read only after this call, which is given
							// the layer's coordinate system and version.
							TALVIDEX.Common.GIS.Functions.recalcLatLonWGS84(point,
								ptLy.di.coordSystem, ptLy.di.version);

							waypoint.Longitude = point.Longitude;
							waypoint.Latitude = point.Latitude;
							waypoint.Altitude = (float)point.Altitude;
							waypoint.Identifier = point.Name;
							waypoint.Comment = point.Name;

							// An empty name replaces the Identifier and Comment just assigned with
							// the generated label.
							if (point.name == "")
							{
								waypoint.Identifier = "PT " + zeroplaceIndex.ToString("000");
								waypoint.Comment = waypoint.Identifier;
								zeroplaceIndex++;
							}

							waypoints.Add(waypoint);
						}

						// Upload the waypoints.
						Device.SetWaypoints(waypoints);
					}
					else if(pllLy != null)
					{
						for (int i = 0; i < pllLy.PolylineCount; i++)
						{
							// A new collection is created for each polyline, so each polyline is
							// uploaded as a separate track log.
							TrackpointCollection tracks = new TrackpointCollection();

							TALVIDEX.Common.GIS.Objects.Polyline ply = pllLy.GetPolyline(i);

							for (int j = 0; j < ply.PointCount; j++)
							{
								// ply.points holds references that the layer's GetPoint turns into
								// the actual points.
								TALVIDEX.Common.GIS.Objects.Point point = pllLy.GetPoint(ply.points[j]);
								Trackpoint track = new Trackpoint();

								TALVIDEX.Common.GIS.Functions.recalcLatLonWGS84(point,
									pllLy.di.coordSystem, pllLy.di.version);

								track.Longitude = point.Longitude;
								track.Latitude = point.Latitude;
								track.Altitude = (float)point.Altitude;
								track.Name = point.Name;
								tracks.Add(track);
							}


							Tracklog tl = new Tracklog();

							// Every track log from this layer carries the layer's name. The
							// polygon branch instead names each log after its own polygon.
							tl.Identifier = pllLy.Name;
							tl.Trackpoints = tracks;

							// Upload the tracks.
							Device.SetTrackLog(tl);
						}
					}
					else if (plgLy != null)
					{
						for (int i = 0; i < plgLy.PolygonCount; i++)
						{
							TrackpointCollection tracks = new TrackpointCollection();

							TALVIDEX.Common.GIS.Objects.Polygon ply = plgLy.GetPolygon(i);

							for (int j = 0; j < ply.PointCount; j++)
							{
								TALVIDEX.Common.GIS.Objects.Point point = plgLy.GetPoint(ply.points[j]);
								Trackpoint track = new Trackpoint();

								TALVIDEX.Common.GIS.Functions.recalcLatLonWGS84(point,
									plgLy.di.coordSystem, plgLy.di.version);

								track.Longitude = point.Longitude;
								track.Latitude = point.Latitude;
								track.Altitude = (float)point.Altitude;
								track.Name = point.Name;
								tracks.Add(track);
							}


							Tracklog tl = new Tracklog();

							tl.Identifier = ply.name;
							tl.Trackpoints = tracks;

							// Upload the tracks.
							Device.SetTrackLog(tl);
						}
					}

					// Reached only when every SetWaypoints or SetTrackLog call returned without
					// throwing. The port is closed before the form is.
					MessageBox.Show(Localisation.frmGpsUploadPt_Successful);
					Device.ClosePort();
					this.Close();
				}
				catch(Exception)
				{
					Device.ClosePort();
				}
			}
			catch (Exception)
			{
				// Failures from ClosePort are ignored so that the fallback below still runs.
				if (Device != null)
				{
					try
					{
						Device.ClosePort();
					}
					catch(Exception)
					{
					}
				}

				// The fallback applies only to the first device type, and only when no product
				// name was read.
				if (!foundDevice && cmbType.SelectedIndex == 0)
				{
					if (!checkForOregon())
					{
						MessageBox.Show(Localisation.frmGpsDownload_On, Localisation.frmGpsDownload_Found,
							MessageBoxButtons.OK, MessageBoxIcon.Warning);
					}
					else
					{
						MessageBox.Show(Localisation.frmGpsUploadPt_Successful);
						this.Close();
					}
				}
			}
		}

		/// <summary>
		/// Returns true once the layer's ExportGPX has been called on a matching drive, and false
		/// if no drive matched.
		/// </summary>
		private bool checkForOregon()
		{
			DriveInfo garminDrive = null;

			ManagementClass mgmt = new ManagementClass("Win32_Diskdrive");  

			foreach (ManagementObject item in mgmt.GetInstances())  
			{  
				string caption = "";
				string model = "";
				try
				{
					// If either property read throws, the strings keep their earlier values (both
					// empty, or just the caption if Model fails), so the checks below never see
					// null.
					caption = item["Caption"].ToString();
					model = item["Model"].ToString();
				}
				catch(Exception)
				{
				}

				// A drive matches on the exact text, or on a caption or model that contains both
				// fragments.
				if (caption == "Garmin GARMIN Flash USB Device" || model == "Garmin GARMIN Flash USB Device" ||
					(caption.Contains("Garmin") && caption.Contains("Flash USB Device") ||
					(model.Contains("Garmin") && model.Contains("Flash USB Device"))))
				{
					foreach (ManagementObject o in item.GetRelated("Win32_DiskPartition"))
					{
						foreach (ManagementObject obj in o.GetRelated("Win32_LogicalDisk"))
						{
							// Only names with a colon at index 1, such as "E:", are kept. If
							// several logical disks match, the last one found wins.
							string k = obj["Name"].ToString();

							if (k[1] == ':')
							{
								garminDrive = new DriveInfo(k);
							}
						}
					}
				}


			}

			if (garminDrive != null)
			{
				// DriveInfo.Name ends with a backslash, so "E:" gives "E:\Garmin\GPX\". A layer
				// named "Field 1 " is then written there as "Field 1.gpx".
				String exportPath = garminDrive.Name + "Garmin\\GPX\\";

				if (ptLy != null)
				{
					ptLy.ExportGPX(exportPath + ptLy.Name.Trim() + ".gpx");
				}
				else if(pllLy != null)
				{
					pllLy.ExportGPX(exportPath + pllLy.Name.Trim() + ".gpx");
				}
				else if(plgLy != null)
				{
					plgLy.ExportGPX(exportPath + plgLy.Name.Trim() + ".gpx");
				}

				return true;
			}
			else
			{
				return false;
			}
		}

        private void btnCancel_Click(object sender, System.EventArgs e)
        {
            Close();
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.btnCancel = new System.Windows.Forms.Button();
			this.btnInsertItems = new System.Windows.Forms.Button();
			this.label2 = new System.Windows.Forms.Label();
			this.cmbPort = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.cmbType = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(181, 69);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(80, 40);
			this.btnCancel.TabIndex = 22;
			this.btnCancel.Text = "Cancel";
			// 
			// btnInsertItems
			// 
			this.btnInsertItems.Location = new System.Drawing.Point(7, 69);
			this.btnInsertItems.Name = "btnInsertItems";
			this.btnInsertItems.Size = new System.Drawing.Size(168, 40);
			this.btnInsertItems.TabIndex = 21;
			this.btnInsertItems.Text = "Upload Layer to GPS";
			this.btnInsertItems.Click += new System.EventHandler(this.btnInsertItems_Click);
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(166, 9);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(53, 16);
			this.label2.TabIndex = 24;
			this.label2.Text = "Gps Port";
			// 
			// cmbPort
			// 
			this.cmbPort.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cmbPort.Items.AddRange(new object[] {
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
			this.cmbPort.Location = new System.Drawing.Point(151, 25);
			this.cmbPort.Name = "cmbPort";
			this.cmbPort.Size = new System.Drawing.Size(80, 28);
			this.cmbPort.TabIndex = 18;
			this.cmbPort.Text = "USB";
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(46, 9);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(58, 16);
			this.label1.TabIndex = 23;
			this.label1.Text = "Gps Type";
			// 
			// cmbType
			// 
			this.cmbType.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.cmbType.Items.AddRange(new object[] {
			"Garmin",
			"Magellan"});
			this.cmbType.Location = new System.Drawing.Point(31, 25);
			this.cmbType.Name = "cmbType";
			this.cmbType.Size = new System.Drawing.Size(88, 28);
			this.cmbType.TabIndex = 17;
			this.cmbType.Text = "Garmin";
			// 
			// frmGpsUploadLayer
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(268, 117);
			this.Controls.Add(this.btnCancel);
			this.Controls.Add(this.btnInsertItems);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.cmbPort);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.cmbType);
			this.Name = "frmGpsUploadLayer";
			this.ShowIcon = false;
			this.Text = "Upload Layer to GPS";
			this.ResumeLayout(false);

		}
		#endregion


	}
}
