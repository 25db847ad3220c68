/*
 * Shows a fixed-size About dialog: a name label, the executing assembly's version, and demo or
 * full licence text taken from DeviceInfo. The single OK button both accepts and cancels.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using TALVIDEX.Common.Localiser;

namespace LorviRex
{
	/// <summary>
	/// Help > About: the program's name, version and licence level.
	/// </summary>
	public class AboutBox : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Label lblLicence;
		private System.Windows.Forms.Button btnOK;

		public AboutBox(DeviceInfo di)
		{
			InitializeComponent();
			lblName.Text = "FieldMAP";
			lblVersion.Text = Localisation.AboutBox_Version + " " + Assembly.GetExecutingAssembly().GetName().Version;
			// Nothing licenses the program, so it shows as the demo.
			lblLicence.Text = di.demo ? Localisation.AboutBox_DemoVersion : Localisation.AboutBox_FullVersion;
		}

		/// <summary>
		/// Lays out the controls; captions come from Localisation except the name.
		/// </summary>
		private void InitializeComponent()
		{
			this.lblName = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.lblLicence = new System.Windows.Forms.Label();
			this.btnOK = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblName
			// 
			this.lblName.Font = new System.Drawing.Font(System.Drawing.SystemFonts.DefaultFont.FontFamily, 12F, System.Drawing.FontStyle.Bold);
			this.lblName.Location = new System.Drawing.Point(12, 12);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(260, 24);
			// 
			// lblVersion
			// 
			this.lblVersion.Location = new System.Drawing.Point(12, 44);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(260, 20);
			// 
			// lblLicence
			// 
			this.lblLicence.Location = new System.Drawing.Point(12, 68);
			this.lblLicence.Name = "lblLicence";
			this.lblLicence.Size = new System.Drawing.Size(260, 20);
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(197, 100);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 0;
			this.btnOK.Text = Localisation.AboutBox_OK;
			// 
			// AboutBox
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnOK;
			this.ClientSize = new System.Drawing.Size(284, 135);
			this.Controls.Add(this.lblName);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblLicence);
			this.Controls.Add(this.btnOK);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "AboutBox";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = Localisation.AboutBox_About;
			this.ResumeLayout(false);
		}
	}
}
