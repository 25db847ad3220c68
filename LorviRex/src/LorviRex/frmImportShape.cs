/*
 * Collects the options for reading a shapefile. The caller passes the attribute names and whether
 * the features are polygons, shows the dialog, and reads the public fields after OK. The
 * constructor fills both attribute lists, fills the datum and grid lists from their enums, and
 * preselects the project's coordinate system. btnOK_Click copies every selection into the fields,
 * so after Cancel the fields keep their defaults.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using GpsToolsNET;
using TALVIDEX.Units;

namespace LorviRex
{
	/// <summary>
	/// Asks how to read a shapefile: the attribute that labels the features, the datum and grid the
	/// file's coordinates are in (the project's by default) and, for polygons, the attribute holding
	/// the application depth with its unit and whether holes come in as polygons.
	/// </summary>
	public class frmImportShape : System.Windows.Forms.Form
	{
		public string labelAttribute = "";
		public string vriAppAttribute = "";
		public Datum sourceDatum;
		public Grid sourceGrid;
		public bool importHolesPolygons = false;
		public UnitConverter.LengthType depthUnit = UnitConverter.LengthType.MM;

		private System.Windows.Forms.Label lblLabel;
		private System.Windows.Forms.ComboBox cbLabel;
		private System.Windows.Forms.Label lblDatum;
		private System.Windows.Forms.ComboBox cbDatum;
		private System.Windows.Forms.Label lblGrid;
		private System.Windows.Forms.ComboBox cbGrid;
		private System.Windows.Forms.Label lblVRIApp;
		private System.Windows.Forms.ComboBox cbVRIApp;
		private System.Windows.Forms.RadioButton rbMM;
		private System.Windows.Forms.RadioButton rbInch;
		private System.Windows.Forms.CheckBox chkHoles;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmImportShape(DeviceInfo di, List<string> names, bool polygonMode)
		{
			InitializeComponent();
			sourceDatum = di.coordSystem.Datum;
			sourceGrid = di.coordSystem.Grid;

			// A leading blank entry means no attribute; choosing it leaves the field as an empty
			// string.
			cbLabel.Items.Add("");
			cbVRIApp.Items.Add("");
			foreach (string name in names)
			{
				cbLabel.Items.Add(name);
				cbVRIApp.Items.Add(name);
			}
			cbLabel.SelectedIndex = 0;
			cbVRIApp.SelectedIndex = 0;
			foreach (Datum d in Enum.GetValues(typeof(Datum)))
				cbDatum.Items.Add(d);
			foreach (Grid g in Enum.GetValues(typeof(Grid)))
				cbGrid.Items.Add(g);
			cbDatum.SelectedItem = sourceDatum;
			cbGrid.SelectedItem = sourceGrid;

			// The depth attribute, its unit and the holes only mean something for polygons.
			cbVRIApp.Enabled = polygonMode;
			rbMM.Enabled = polygonMode;
			rbInch.Enabled = polygonMode;
			chkHoles.Enabled = polygonMode;
			// Disabled controls are still read on OK. Outside polygon mode the depth attribute
			// therefore stays blank, holes stay false and the unit stays millimetres.
			rbMM.Checked = true;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			// Runs before the form closes with its OK result, so the fields hold these values by
			// the time ShowDialog returns.
			labelAttribute = (string)cbLabel.SelectedItem;
			vriAppAttribute = (string)cbVRIApp.SelectedItem;
			sourceDatum = (Datum)cbDatum.SelectedItem;
			sourceGrid = (Grid)cbGrid.SelectedItem;
			importHolesPolygons = chkHoles.Checked;
			depthUnit = rbInch.Checked ? UnitConverter.LengthType.INCH : UnitConverter.LengthType.MM;
		}

		private void InitializeComponent()
		{
			this.lblLabel = new System.Windows.Forms.Label();
			this.cbLabel = new System.Windows.Forms.ComboBox();
			this.lblDatum = new System.Windows.Forms.Label();
			this.cbDatum = new System.Windows.Forms.ComboBox();
			this.lblGrid = new System.Windows.Forms.Label();
			this.cbGrid = new System.Windows.Forms.ComboBox();
			this.lblVRIApp = new System.Windows.Forms.Label();
			this.cbVRIApp = new System.Windows.Forms.ComboBox();
			this.rbMM = new System.Windows.Forms.RadioButton();
			this.rbInch = new System.Windows.Forms.RadioButton();
			this.chkHoles = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblLabel
			// 
			this.lblLabel.Location = new System.Drawing.Point(12, 15);
			this.lblLabel.Name = "lblLabel";
			this.lblLabel.Size = new System.Drawing.Size(120, 20);
			this.lblLabel.Text = "Label attribute";
			// 
			// cbLabel
			// 
			this.cbLabel.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbLabel.Location = new System.Drawing.Point(140, 12);
			this.cbLabel.Name = "cbLabel";
			this.cbLabel.Size = new System.Drawing.Size(200, 21);
			this.cbLabel.TabIndex = 0;
			// 
			// lblDatum
			// 
			this.lblDatum.Location = new System.Drawing.Point(12, 45);
			this.lblDatum.Name = "lblDatum";
			this.lblDatum.Size = new System.Drawing.Size(120, 20);
			this.lblDatum.Text = "Datum";
			// 
			// cbDatum
			// 
			this.cbDatum.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbDatum.Location = new System.Drawing.Point(140, 42);
			this.cbDatum.Name = "cbDatum";
			this.cbDatum.Size = new System.Drawing.Size(200, 21);
			this.cbDatum.TabIndex = 1;
			// 
			// lblGrid
			// 
			this.lblGrid.Location = new System.Drawing.Point(12, 75);
			this.lblGrid.Name = "lblGrid";
			this.lblGrid.Size = new System.Drawing.Size(120, 20);
			this.lblGrid.Text = "Grid";
			// 
			// cbGrid
			// 
			this.cbGrid.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbGrid.Location = new System.Drawing.Point(140, 72);
			this.cbGrid.Name = "cbGrid";
			this.cbGrid.Size = new System.Drawing.Size(200, 21);
			this.cbGrid.TabIndex = 2;
			// 
			// lblVRIApp
			// 
			this.lblVRIApp.Location = new System.Drawing.Point(12, 105);
			this.lblVRIApp.Name = "lblVRIApp";
			this.lblVRIApp.Size = new System.Drawing.Size(120, 20);
			this.lblVRIApp.Text = "Depth attribute";
			// 
			// cbVRIApp
			// 
			this.cbVRIApp.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbVRIApp.Location = new System.Drawing.Point(140, 102);
			this.cbVRIApp.Name = "cbVRIApp";
			this.cbVRIApp.Size = new System.Drawing.Size(200, 21);
			this.cbVRIApp.TabIndex = 3;
			// 
			// rbMM
			// 
			this.rbMM.Location = new System.Drawing.Point(140, 130);
			this.rbMM.Name = "rbMM";
			this.rbMM.Size = new System.Drawing.Size(60, 20);
			this.rbMM.TabIndex = 4;
			this.rbMM.Text = "mm";
			// 
			// rbInch
			// 
			this.rbInch.Location = new System.Drawing.Point(210, 130);
			this.rbInch.Name = "rbInch";
			this.rbInch.Size = new System.Drawing.Size(60, 20);
			this.rbInch.TabIndex = 5;
			this.rbInch.Text = "inch";
			// 
			// chkHoles
			// 
			this.chkHoles.Location = new System.Drawing.Point(140, 156);
			this.chkHoles.Name = "chkHoles";
			this.chkHoles.Size = new System.Drawing.Size(200, 20);
			this.chkHoles.TabIndex = 6;
			this.chkHoles.Text = "Import holes as polygons";
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(184, 190);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 7;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(265, 190);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "Cancel";
			// 
			// frmImportShape
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(352, 225);
			this.Controls.Add(this.lblLabel);
			this.Controls.Add(this.cbLabel);
			this.Controls.Add(this.lblDatum);
			this.Controls.Add(this.cbDatum);
			this.Controls.Add(this.lblGrid);
			this.Controls.Add(this.cbGrid);
			this.Controls.Add(this.lblVRIApp);
			this.Controls.Add(this.cbVRIApp);
			this.Controls.Add(this.rbMM);
			this.Controls.Add(this.rbInch);
			this.Controls.Add(this.chkHoles);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmImportShape";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Import Shapefile";
			this.ResumeLayout(false);
		}
	}
}
