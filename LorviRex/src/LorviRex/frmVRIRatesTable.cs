using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using TALVIDEX.Common;
using TALVIDEX.Common.GIS.Objects;
using TALVIDEX.Units;

namespace LorviRex
{
	/// <summary>
	/// The rates of a set of polygons as a table: a row per rate in use (lowest first) with how
	/// many polygons have it and their names. Editing a row's rate gives every polygon of that row
	/// the new rate: OK leaves one EditedValue per changed row in editedValues. Rates are
	/// percentages, or depths shown in the user's depth unit and given back in millimetres.
	/// </summary>
	public class frmVRIRatesTable : System.Windows.Forms.Form
	{
		public class EditedValue
		{
			public List<int> polygonIndices = new List<int>();
			public double newValue;
		}

		public List<EditedValue> editedValues = new List<EditedValue>();

		private List<double> rates = new List<double>();
		private List<List<int>> rows = new List<List<int>>();
		// System value of one user unit (1 for percentages).
		private double factor;

		private System.Windows.Forms.DataGridView grid;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmVRIRatesTable(List<Polygon> polygons, DeviceInfo di, bool percentage)
		{
			InitializeComponent();
			factor = percentage ? 1 : di.getSystemValue(UnitConverter.UnitType.DEPTH, 1);
			string unit = "%";
			if (!percentage)
			{
				string sample = di.getUserValueString(UnitConverter.UnitType.DEPTH, 0, 0);
				unit = sample.Substring(sample.IndexOf(' ') + 1);
			}
			grid.Columns[0].HeaderText = (percentage ? "Rate (" : "Depth (") + unit + ")";

			for (int i = 0; i < polygons.Count; i++)
			{
				int row = rates.IndexOf(polygons[i].dValue);
				if (row < 0)
				{
					rates.Add(polygons[i].dValue);
					rows.Add(new List<int>());
					row = rates.Count - 1;
				}
				rows[row].Add(i);
			}
			double[] keys = rates.ToArray();
			List<int>[] values = rows.ToArray();
			Array.Sort(keys, values);
			rates = new List<double>(keys);
			rows = new List<List<int>>(values);

			for (int r = 0; r < rates.Count; r++)
			{
				List<string> names = new List<string>();
				foreach (int i in rows[r])
					if (!string.IsNullOrEmpty(polygons[i].name))
						names.Add(polygons[i].name);
				grid.Rows.Add((rates[r] / factor).ToString("0.##", CultureInfo.CurrentCulture), rows[r].Count, string.Join(", ", names.ToArray()));
			}
		}

		/// <summary>
		/// A rate that is not a number leaves its row as it was.
		/// </summary>
		private void btnOK_Click(object sender, EventArgs e)
		{
			grid.EndEdit();
			editedValues.Clear();
			for (int r = 0; r < rates.Count; r++)
			{
				double v;
				object cell = grid.Rows[r].Cells[0].Value;
				if (cell == null || !Utilities.GetDoubleFromString(cell.ToString(), out v))
					continue;
				// The table shows rates rounded, so a row counts as edited when its text changed.
				if (cell.ToString() != (rates[r] / factor).ToString("0.##", CultureInfo.CurrentCulture))
				{
					EditedValue ev = new EditedValue();
					ev.polygonIndices.AddRange(rows[r]);
					ev.newValue = v * factor;
					editedValues.Add(ev);
				}
			}
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			this.grid = new System.Windows.Forms.DataGridView();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.grid)).BeginInit();
			this.SuspendLayout();
			// 
			// grid
			// 
			this.grid.AllowUserToAddRows = false;
			this.grid.AllowUserToDeleteRows = false;
			this.grid.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
			this.grid.Columns.Add("rate", "Rate");
			this.grid.Columns.Add("count", "Polygons");
			this.grid.Columns.Add("names", "Names");
			this.grid.Columns[1].ReadOnly = true;
			this.grid.Columns[2].ReadOnly = true;
			this.grid.Columns[2].AutoSizeMode = System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
			this.grid.Location = new System.Drawing.Point(12, 12);
			this.grid.Name = "grid";
			this.grid.RowHeadersVisible = false;
			this.grid.Size = new System.Drawing.Size(400, 250);
			this.grid.TabIndex = 0;
			// 
			// btnOK
			// 
			this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnOK.Location = new System.Drawing.Point(256, 272);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(337, 272);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// frmVRIRatesTable
			// 
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(424, 307);
			this.Controls.Add(this.grid);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.MinimizeBox = false;
			this.Name = "frmVRIRatesTable";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Rate Table";
			((System.ComponentModel.ISupportInitialize)(this.grid)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
