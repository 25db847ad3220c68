/*
 * A modal prompt for one text value. The caller passes the prompt, shows the dialog and, after OK,
 * reads getValue. Enter presses OK and Escape presses Cancel.
 */
using System;
using System.Windows.Forms;
using TALVIDEX.Common.Localiser;

namespace LorviRex
{
	/// <summary>
	/// Dialog asking for one value: a prompt, a text box, OK and Cancel.
	/// </summary>
	public class frm1ValueCancel : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblPrompt;
		private System.Windows.Forms.TextBox txtValue;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public frm1ValueCancel(string prompt)
		{
			InitializeComponent();
			lblPrompt.Text = prompt;
		}

		/// <summary>
		/// The text entered, without surrounding spaces.
		/// </summary>
		public string getValue()
		{
			// Trimming means input of only spaces comes back as an empty string.
			return txtValue.Text.Trim();
		}

		private void InitializeComponent()
		{
			this.lblPrompt = new System.Windows.Forms.Label();
			this.txtValue = new System.Windows.Forms.TextBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lblPrompt
			// 
			this.lblPrompt.Location = new System.Drawing.Point(12, 9);
			this.lblPrompt.Name = "lblPrompt";
			this.lblPrompt.Size = new System.Drawing.Size(300, 32);
			// 
			// txtValue
			// 
			this.txtValue.Location = new System.Drawing.Point(12, 44);
			this.txtValue.Name = "txtValue";
			this.txtValue.Size = new System.Drawing.Size(300, 20);
			this.txtValue.TabIndex = 0;
			// 
			// btnOK
			// 
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.btnOK.Location = new System.Drawing.Point(156, 74);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 1;
			this.btnOK.Text = Localisation.frm1Value_OK;
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(237, 74);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 2;
			this.btnCancel.Text = "Cancel";
			// 
			// frm1ValueCancel
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(324, 109);
			this.Controls.Add(this.lblPrompt);
			this.Controls.Add(this.txtValue);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frm1ValueCancel";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
