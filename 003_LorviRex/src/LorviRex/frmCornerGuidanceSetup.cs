using System;
using System.Windows.Forms;
using TALVIDEX.Common.Localiser;

namespace LorviRex
{
	/// <summary>
	/// Setup of a corner arm's guidance: whether the arm trails the pivot (lagging) or runs ahead
	/// of it (leading). OK keeps the choice in directionLagging.
	/// </summary>
	public class frmCornerGuidanceSetup : System.Windows.Forms.Form
	{
		public bool directionLagging = true;

		private System.Windows.Forms.RadioButton rbLagging;
		private System.Windows.Forms.RadioButton rbLeading;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frmCornerGuidanceSetup()
		{
			InitializeComponent();
			rbLagging.Checked = directionLagging;
			rbLeading.Checked = !directionLagging;
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			directionLagging = rbLagging.Checked;
		}

		private void InitializeComponent()
		{
			this.rbLagging = new System.Windows.Forms.RadioButton();
			this.rbLeading = new System.Windows.Forms.RadioButton();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// rbLagging
			// 
			this.rbLagging.Location = new System.Drawing.Point(12, 12);
			this.rbLagging.Name = "rbLagging";
			this.rbLagging.Size = new System.Drawing.Size(200, 20);
			this.rbLagging.TabIndex = 0;
			this.rbLagging.Text = Localisation.CornerGuidanceSetup_Lagging;
			// 
			// rbLeading
			// 
			this.rbLeading.Location = new System.Drawing.Point(12, 38);
			this.rbLeading.Name = "rbLeading";
			this.rbLeading.Size = new System.Drawing.Size(200, 20);
			this.rbLeading.TabIndex = 1;
			this.rbLeading.Text = Localisation.CornerGuidanceSetup_Leading;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(56, 70);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(137, 70);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// frmCornerGuidanceSetup
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(224, 105);
			this.Controls.Add(this.rbLagging);
			this.Controls.Add(this.rbLeading);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmCornerGuidanceSetup";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = Localisation.CornerGuidanceSetup_Setup;
			this.ResumeLayout(false);
		}
	}
}
