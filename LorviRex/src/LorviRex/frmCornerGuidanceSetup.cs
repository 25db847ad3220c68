/*
 * A reusable setup dialog. The caller sets the public fields, shows it and reads them back after
 * OK. Each time the window becomes visible, the fields are copied into the controls. OK parses all
 * four numbers first and only then writes every field, so a failed parse changes nothing and keeps
 * the window open.
 */
using System;
using System.Windows.Forms;
using TALVIDEX.Common.Localiser;

namespace LorviRex
{
	/// <summary>
	/// Setup of a corner arm's guidance: the radius of the pivot it hangs from, the arm's span
	/// (size) and overhang, its start angle in degrees, whether it trails the pivot (lagging) or
	/// runs ahead of it (leading), and whether an existing set of guidance points is simulated
	/// instead of calculating new ones. The window shows the values held in the fields; OK keeps
	/// the ones entered (a value that is no number keeps the window open).
	/// </summary>
	public class frmCornerGuidanceSetup : System.Windows.Forms.Form
	{
		public bool directionLagging = true;
		public double radius;
		public double spanLength;
		public double overhangLength;
		public double startAngle;
		public bool existing = false;

		private System.Windows.Forms.Label lblRadius;
		private System.Windows.Forms.Label lblSize;
		private System.Windows.Forms.Label lblOverhang;
		private System.Windows.Forms.Label lblStart;
		private System.Windows.Forms.TextBox txtRadius;
		private System.Windows.Forms.TextBox txtSize;
		private System.Windows.Forms.TextBox txtOverhang;
		private System.Windows.Forms.TextBox txtStart;
		private System.Windows.Forms.RadioButton rbLagging;
		private System.Windows.Forms.RadioButton rbLeading;
		private System.Windows.Forms.CheckBox cbExisting;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmCornerGuidanceSetup()
		{
			InitializeComponent();
		}

		/// <summary>
		/// The window is kept between uses: each time it shows, it shows the fields.
		/// </summary>
		private void frmCornerGuidanceSetup_VisibleChanged(object sender, EventArgs e)
		{
			if (!Visible)
				return;
			// Written with the current culture, which is the same culture TryParse in btnOK_Click
			// reads with, so a shown value parses back unchanged.
			txtRadius.Text = radius.ToString();
			txtSize.Text = spanLength.ToString();
			txtOverhang.Text = overhangLength.ToString();
			txtStart.Text = startAngle.ToString();
			// Both buttons are set, because unchecking rbLagging in code would not check
			// rbLeading, and neither would be checked.
			rbLagging.Checked = directionLagging;
			rbLeading.Checked = !directionLagging;
			cbExisting.Checked = existing;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			double r, size, overhang, start;
			if (!double.TryParse(txtRadius.Text, out r) || !double.TryParse(txtSize.Text, out size) || !double.TryParse(txtOverhang.Text, out overhang) || !double.TryParse(txtStart.Text, out start))
			{
				// None stops the close that btnOK's OK result would cause, so the user can correct
				// the entry; no field has been written yet.
				DialogResult = DialogResult.None;
				return;
			}
			radius = r;
			spanLength = size;
			overhangLength = overhang;
			startAngle = start;
			// Only rbLagging is read: leading is stored as not lagging.
			directionLagging = rbLagging.Checked;
			existing = cbExisting.Checked;
		}

		private void InitializeComponent()
		{
			this.lblRadius = new System.Windows.Forms.Label();
			this.lblSize = new System.Windows.Forms.Label();
			this.lblOverhang = new System.Windows.Forms.Label();
			this.lblStart = new System.Windows.Forms.Label();
			this.txtRadius = new System.Windows.Forms.TextBox();
			this.txtSize = new System.Windows.Forms.TextBox();
			this.txtOverhang = new System.Windows.Forms.TextBox();
			this.txtStart = new System.Windows.Forms.TextBox();
			this.rbLagging = new System.Windows.Forms.RadioButton();
			this.rbLeading = new System.Windows.Forms.RadioButton();
			this.cbExisting = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblRadius
			// 
			this.lblRadius.Location = new System.Drawing.Point(12, 15);
			this.lblRadius.Name = "lblRadius";
			this.lblRadius.Size = new System.Drawing.Size(100, 20);
			this.lblRadius.Text = Localisation.CornerGuidanceSetup_Radius;
			// 
			// txtRadius
			// 
			this.txtRadius.Location = new System.Drawing.Point(118, 12);
			this.txtRadius.Name = "txtRadius";
			this.txtRadius.Size = new System.Drawing.Size(94, 20);
			this.txtRadius.TabIndex = 0;
			// 
			// lblSize
			// 
			this.lblSize.Location = new System.Drawing.Point(12, 41);
			this.lblSize.Name = "lblSize";
			this.lblSize.Size = new System.Drawing.Size(100, 20);
			this.lblSize.Text = Localisation.CornerGuidanceSetup_Size;
			// 
			// txtSize
			// 
			this.txtSize.Location = new System.Drawing.Point(118, 38);
			this.txtSize.Name = "txtSize";
			this.txtSize.Size = new System.Drawing.Size(94, 20);
			this.txtSize.TabIndex = 1;
			// 
			// lblOverhang
			// 
			this.lblOverhang.Location = new System.Drawing.Point(12, 67);
			this.lblOverhang.Name = "lblOverhang";
			this.lblOverhang.Size = new System.Drawing.Size(100, 20);
			this.lblOverhang.Text = Localisation.CornerGuidanceSetup_OverhangSize;
			// 
			// txtOverhang
			// 
			this.txtOverhang.Location = new System.Drawing.Point(118, 64);
			this.txtOverhang.Name = "txtOverhang";
			this.txtOverhang.Size = new System.Drawing.Size(94, 20);
			this.txtOverhang.TabIndex = 2;
			// 
			// lblStart
			// 
			this.lblStart.Location = new System.Drawing.Point(12, 93);
			this.lblStart.Name = "lblStart";
			this.lblStart.Size = new System.Drawing.Size(100, 20);
			this.lblStart.Text = Localisation.CornerGuidanceSetup_Start;
			// 
			// txtStart
			// 
			this.txtStart.Location = new System.Drawing.Point(118, 90);
			this.txtStart.Name = "txtStart";
			this.txtStart.Size = new System.Drawing.Size(94, 20);
			this.txtStart.TabIndex = 3;
			// 
			// rbLagging
			// 
			this.rbLagging.Location = new System.Drawing.Point(12, 118);
			this.rbLagging.Name = "rbLagging";
			this.rbLagging.Size = new System.Drawing.Size(200, 20);
			this.rbLagging.TabIndex = 4;
			this.rbLagging.Text = Localisation.CornerGuidanceSetup_Lagging;
			// 
			// rbLeading
			// 
			this.rbLeading.Location = new System.Drawing.Point(12, 140);
			this.rbLeading.Name = "rbLeading";
			this.rbLeading.Size = new System.Drawing.Size(200, 20);
			this.rbLeading.TabIndex = 5;
			this.rbLeading.Text = Localisation.CornerGuidanceSetup_Leading;
			// 
			// cbExisting
			// 
			this.cbExisting.Location = new System.Drawing.Point(12, 164);
			this.cbExisting.Name = "cbExisting";
			this.cbExisting.Size = new System.Drawing.Size(200, 20);
			this.cbExisting.TabIndex = 6;
			this.cbExisting.Text = Localisation.CornerGuidanceSetup_Existing;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(56, 194);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 7;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(137, 194);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 8;
			this.btnCancel.Text = "Cancel";
			// 
			// frmCornerGuidanceSetup
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(224, 229);
			this.Controls.Add(this.lblRadius);
			this.Controls.Add(this.txtRadius);
			this.Controls.Add(this.lblSize);
			this.Controls.Add(this.txtSize);
			this.Controls.Add(this.lblOverhang);
			this.Controls.Add(this.txtOverhang);
			this.Controls.Add(this.lblStart);
			this.Controls.Add(this.txtStart);
			this.Controls.Add(this.rbLagging);
			this.Controls.Add(this.rbLeading);
			this.Controls.Add(this.cbExisting);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmCornerGuidanceSetup";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = Localisation.CornerGuidanceSetup_Setup;
			this.VisibleChanged += new System.EventHandler(this.frmCornerGuidanceSetup_VisibleChanged);
			this.ResumeLayout(false);
		}
	}
}
