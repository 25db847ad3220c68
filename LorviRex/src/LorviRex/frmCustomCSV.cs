/*
 * Parses free-form delimited text into rows, lets the user map columns to the two coordinates,
 * altitude and name, and builds a point layer from them. The constructor splits and cleans the
 * rows once and guesses the separator and whether there is a header. FillColumns lists the columns
 * in four combo boxes and is run again whenever the header box changes. getLayer then reads the
 * selections row by row. validateCSV stands apart and only tests for the logger's layout.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using TALVIDEX.Common.GIS;
using LorviRex.Layers;
using Point = TALVIDEX.Common.GIS.Objects.Point;

namespace LorviRex
{
	/// <summary>
	/// Reads a CSV of points that is not in the GPS logger's own format: the user picks the
	/// columns of the two coordinates (latitude/longitude in degrees, or easting/northing in the
	/// project's grid), and optionally of the altitude and the name, and whether the first row
	/// is a header. getLayer gives the points as a point layer.
	/// </summary>
	public class frmCustomCSV : System.Windows.Forms.Form
	{
		private DeviceInfo di;
		/// <summary>
		/// Cells of each non-empty line, trimmed of spaces and then of quotes; FillColumns and
		/// getLayer both read them.
		/// </summary>
		private List<string[]> rows = new List<string[]>();

		private System.Windows.Forms.TextBox txtPreview;
		private System.Windows.Forms.CheckBox chkHeader;
		private System.Windows.Forms.RadioButton rbLatLon;
		private System.Windows.Forms.RadioButton rbEastNorth;
		private System.Windows.Forms.Label lblX;
		private System.Windows.Forms.ComboBox cbX;
		private System.Windows.Forms.Label lblY;
		private System.Windows.Forms.ComboBox cbY;
		private System.Windows.Forms.Label lblAlt;
		private System.Windows.Forms.ComboBox cbAlt;
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.ComboBox cbName;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmCustomCSV(string text, DeviceInfo di)
		{
			InitializeComponent();
			this.di = di;

			string[] lines = text.Replace('\n', '\r').Split("\r".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			// Decided from the first line only: a semicolon or a tab is used when that line has no
			// comma. For example, "x;y;z" gives ';' but "x;y,z" gives ','.
			char separator = lines.Length > 0 && lines[0].Contains(";") && !lines[0].Contains(",") ? ';' : lines.Length > 0 && lines[0].Contains("\t") && !lines[0].Contains(",") ? '\t' : ',';
			foreach (string line in lines)
				rows.Add(line.Split(separator).Select(s => s.Trim().Trim('"')).ToArray());
			txtPreview.Lines = lines.Take(10).ToArray();

			// A first row without a number in it is taken for a header.
			chkHeader.Checked = rows.Count > 0 && !rows[0].Any(s => IsNumber(s));
			FillColumns();
			// Hooked after the first fill, so toggling the header rebuilds the lists and resets
			// any column choices already made.
			chkHeader.CheckedChanged += delegate { FillColumns(); };
			rbLatLon.Checked = true;
		}

		/// <summary>
		/// True when the text is in the GPS logger's format, which ImportFile reads itself: lines
		/// "preident,ident,lat,N|S,lon,E|W,alt[,...]".
		/// </summary>
		public bool validateCSV(string text)
		{
			string[] lines = text.Replace('\n', '\r').Split("\r".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
			foreach (string line in lines)
			{
				string tl = line.Replace(" ", "");
				string[] items = tl.Split(',');
				int n;
				// One matching line is enough. A line with fewer than seven fields fails the
				// length test before any item is indexed, so short lines are skipped.
				if (items.Length >= 7 && Char.IsNumber(tl[0]) && int.TryParse(items[0], out n) && int.TryParse(items[1], out n)
					&& (items[3].StartsWith("N") || items[3].StartsWith("S")) && (items[5].StartsWith("E") || items[5].StartsWith("W")))
					return true;
			}
			return false;
		}

		/// <summary>
		/// The rows' points in the chosen columns; rows whose coordinates are not numbers are left
		/// out.
		/// </summary>
		public Layer getLayer()
		{
			PointLayer layer = new PointLayer(di);
			for (int r = chkHeader.Checked ? 1 : 0; r < rows.Count; r++)
			{
				string[] row = rows[r];
				double x, y;
				if (!TryColumn(row, cbX, out x) || !TryColumn(row, cbY, out y))
					continue;
				Point pt;
				if (rbLatLon.Checked)
					pt = Functions.projectToGrid(y, x, di.coordSystem, di.version);
				else
				{
					pt = new Point();
					pt.Easting = x;
					pt.Northing = y;
				}
				double alt;
				if (TryColumn(row, cbAlt, out alt))
					pt.Altitude = alt;
				// Item 0 is the blank entry, so the column is SelectedIndex - 1. A row too short
				// to have that column simply gets no name.
				if (cbName.SelectedIndex > 0 && cbName.SelectedIndex - 1 < row.Length)
					pt.name = row[cbName.SelectedIndex - 1];
				layer.Add(pt);
			}
			return layer;
		}

		/// <summary>
		/// The number in the row's column chosen in cb (its first item, "", chooses none).
		/// </summary>
		private static bool TryColumn(string[] row, ComboBox cb, out double value)
		{
			value = 0;
			// Item 0 is the blank "none" entry, so SelectedIndex 3 reads column 2, and 0 gives -1,
			// which fails without parsing.
			int column = cb.SelectedIndex - 1;
			return column >= 0 && column < row.Length && double.TryParse(row[column], NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}

		private static bool IsNumber(string s)
		{
			double d;
			return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
		}

		private void FillColumns()
		{
			// The longest row sets how many columns are offered, so ragged rows still list every
			// column.
			int count = rows.Count == 0 ? 0 : rows.Max(r => r.Length);
			foreach (ComboBox cb in new ComboBox[] { cbX, cbY, cbAlt, cbName })
			{
				cb.Items.Clear();
				cb.Items.Add("");
				// With a header, the names come from row 0 where it has that column; otherwise
				// "Column n", counting from 1.
				for (int i = 0; i < count; i++)
					cb.Items.Add(chkHeader.Checked && i < rows[0].Length ? rows[0][i] : "Column " + (i + 1));
				cb.SelectedIndex = 0;
			}
			// The first two columns are the coordinates unless chosen otherwise.
			if (count >= 2)
			{
				// Item indices 1 and 2 are columns 0 and 1.
				cbX.SelectedIndex = 1;
				cbY.SelectedIndex = 2;
			}
		}

		private void InitializeComponent()
		{
			this.txtPreview = new System.Windows.Forms.TextBox();
			this.chkHeader = new System.Windows.Forms.CheckBox();
			this.rbLatLon = new System.Windows.Forms.RadioButton();
			this.rbEastNorth = new System.Windows.Forms.RadioButton();
			this.lblX = new System.Windows.Forms.Label();
			this.cbX = new System.Windows.Forms.ComboBox();
			this.lblY = new System.Windows.Forms.Label();
			this.cbY = new System.Windows.Forms.ComboBox();
			this.lblAlt = new System.Windows.Forms.Label();
			this.cbAlt = new System.Windows.Forms.ComboBox();
			this.lblName = new System.Windows.Forms.Label();
			this.cbName = new System.Windows.Forms.ComboBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// txtPreview
			// 
			this.txtPreview.Location = new System.Drawing.Point(12, 12);
			this.txtPreview.Multiline = true;
			this.txtPreview.Name = "txtPreview";
			this.txtPreview.ReadOnly = true;
			this.txtPreview.ScrollBars = System.Windows.Forms.ScrollBars.Both;
			this.txtPreview.Size = new System.Drawing.Size(400, 120);
			this.txtPreview.WordWrap = false;
			// 
			// chkHeader
			// 
			this.chkHeader.Location = new System.Drawing.Point(12, 140);
			this.chkHeader.Name = "chkHeader";
			this.chkHeader.Size = new System.Drawing.Size(200, 20);
			this.chkHeader.TabIndex = 0;
			this.chkHeader.Text = "First row is a header";
			// 
			// rbLatLon
			// 
			this.rbLatLon.Location = new System.Drawing.Point(12, 166);
			this.rbLatLon.Name = "rbLatLon";
			this.rbLatLon.Size = new System.Drawing.Size(190, 20);
			this.rbLatLon.TabIndex = 1;
			this.rbLatLon.Text = "Longitude / Latitude (WGS84)";
			// 
			// rbEastNorth
			// 
			this.rbEastNorth.Location = new System.Drawing.Point(210, 166);
			this.rbEastNorth.Name = "rbEastNorth";
			this.rbEastNorth.Size = new System.Drawing.Size(200, 20);
			this.rbEastNorth.TabIndex = 2;
			this.rbEastNorth.Text = "Easting / Northing";
			// 
			// lblX
			// 
			this.lblX.Location = new System.Drawing.Point(12, 197);
			this.lblX.Name = "lblX";
			this.lblX.Size = new System.Drawing.Size(150, 20);
			this.lblX.Text = "Longitude or easting";
			// 
			// cbX
			// 
			this.cbX.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbX.Location = new System.Drawing.Point(170, 194);
			this.cbX.Name = "cbX";
			this.cbX.Size = new System.Drawing.Size(242, 21);
			this.cbX.TabIndex = 3;
			// 
			// lblY
			// 
			this.lblY.Location = new System.Drawing.Point(12, 224);
			this.lblY.Name = "lblY";
			this.lblY.Size = new System.Drawing.Size(150, 20);
			this.lblY.Text = "Latitude or northing";
			// 
			// cbY
			// 
			this.cbY.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbY.Location = new System.Drawing.Point(170, 221);
			this.cbY.Name = "cbY";
			this.cbY.Size = new System.Drawing.Size(242, 21);
			this.cbY.TabIndex = 4;
			// 
			// lblAlt
			// 
			this.lblAlt.Location = new System.Drawing.Point(12, 251);
			this.lblAlt.Name = "lblAlt";
			this.lblAlt.Size = new System.Drawing.Size(150, 20);
			this.lblAlt.Text = "Altitude";
			// 
			// cbAlt
			// 
			this.cbAlt.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbAlt.Location = new System.Drawing.Point(170, 248);
			this.cbAlt.Name = "cbAlt";
			this.cbAlt.Size = new System.Drawing.Size(242, 21);
			this.cbAlt.TabIndex = 5;
			// 
			// lblName
			// 
			this.lblName.Location = new System.Drawing.Point(12, 278);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(150, 20);
			this.lblName.Text = "Name";
			// 
			// cbName
			// 
			this.cbName.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbName.Location = new System.Drawing.Point(170, 275);
			this.cbName.Name = "cbName";
			this.cbName.Size = new System.Drawing.Size(242, 21);
			this.cbName.TabIndex = 6;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(256, 310);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 7;
			this.btnOK.Text = "OK";
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(337, 310);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "Cancel";
			// 
			// frmCustomCSV
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(424, 345);
			this.Controls.Add(this.txtPreview);
			this.Controls.Add(this.chkHeader);
			this.Controls.Add(this.rbLatLon);
			this.Controls.Add(this.rbEastNorth);
			this.Controls.Add(this.lblX);
			this.Controls.Add(this.cbX);
			this.Controls.Add(this.lblY);
			this.Controls.Add(this.cbY);
			this.Controls.Add(this.lblAlt);
			this.Controls.Add(this.cbAlt);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.cbName);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmCustomCSV";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Import CSV";
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
