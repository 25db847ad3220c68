namespace LorviRex
{
    partial class frmOptions
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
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
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.lblUSunits = new System.Windows.Forms.Label();
            this.lblMetricUnits = new System.Windows.Forms.Label();
            this.rbUnitsUS = new System.Windows.Forms.RadioButton();
            this.rbUnitsMetric = new System.Windows.Forms.RadioButton();
            this.cbLanguage = new System.Windows.Forms.ComboBox();
            this.label1 = new System.Windows.Forms.Label();
            this.btnOK = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.rbTempFahr = new System.Windows.Forms.RadioButton();
            this.rbTempCelc = new System.Windows.Forms.RadioButton();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.rbLengthMetres = new System.Windows.Forms.RadioButton();
            this.rbLengthFeet = new System.Windows.Forms.RadioButton();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.rbAreaM2 = new System.Windows.Forms.RadioButton();
            this.rbAreaAcre = new System.Windows.Forms.RadioButton();
            this.rbAreaHect = new System.Windows.Forms.RadioButton();
            this.groupBox3 = new System.Windows.Forms.GroupBox();
            this.rbSpeedFPM = new System.Windows.Forms.RadioButton();
            this.rbSpeedMPH = new System.Windows.Forms.RadioButton();
            this.rbSpeedMPS = new System.Windows.Forms.RadioButton();
            this.rbSpeedKPH = new System.Windows.Forms.RadioButton();
            this.groupBox6 = new System.Windows.Forms.GroupBox();
            this.rbPressurePSI = new System.Windows.Forms.RadioButton();
            this.rbPressureBar = new System.Windows.Forms.RadioButton();
            this.rbPressureKPA = new System.Windows.Forms.RadioButton();
            this.groupBox7 = new System.Windows.Forms.GroupBox();
            this.rbFlowGPM = new System.Windows.Forms.RadioButton();
            this.rbFlowM3PS = new System.Windows.Forms.RadioButton();
            this.rbFlowLPM = new System.Windows.Forms.RadioButton();
            this.rbFlowLPS = new System.Windows.Forms.RadioButton();
            this.txtAPIKey = new System.Windows.Forms.TextBox();
            this.label2 = new System.Windows.Forms.Label();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox3.SuspendLayout();
            this.groupBox6.SuspendLayout();
            this.groupBox7.SuspendLayout();
            this.SuspendLayout();
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.lblUSunits);
            this.groupBox1.Controls.Add(this.lblMetricUnits);
            this.groupBox1.Controls.Add(this.rbUnitsUS);
            this.groupBox1.Controls.Add(this.rbUnitsMetric);
            this.groupBox1.Location = new System.Drawing.Point(12, 12);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(432, 72);
            this.groupBox1.TabIndex = 2;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Standard Unit Groups (will reset individual options)";
            // 
            // lblUSunits
            // 
            this.lblUSunits.AutoSize = true;
            this.lblUSunits.Location = new System.Drawing.Point(184, 48);
            this.lblUSunits.Name = "lblUSunits";
            this.lblUSunits.Size = new System.Drawing.Size(144, 13);
            this.lblUSunits.TabIndex = 3;
            this.lblUSunits.Text = "(feet, acres, US gallons, etc.)";
            // 
            // lblMetricUnits
            // 
            this.lblMetricUnits.AutoSize = true;
            this.lblMetricUnits.Location = new System.Drawing.Point(184, 25);
            this.lblMetricUnits.Name = "lblMetricUnits";
            this.lblMetricUnits.Size = new System.Drawing.Size(142, 13);
            this.lblMetricUnits.TabIndex = 2;
            this.lblMetricUnits.Text = "(metres, hectares, litres, etc.)";
            // 
            // rbUnitsUS
            // 
            this.rbUnitsUS.AutoSize = true;
            this.rbUnitsUS.Location = new System.Drawing.Point(94, 46);
            this.rbUnitsUS.Name = "rbUnitsUS";
            this.rbUnitsUS.Size = new System.Drawing.Size(87, 17);
            this.rbUnitsUS.TabIndex = 1;
            this.rbUnitsUS.Text = "US / Imperial";
            this.rbUnitsUS.UseVisualStyleBackColor = true;
            this.rbUnitsUS.CheckedChanged += new System.EventHandler(this.rbUnitsUS_CheckedChanged);
            // 
            // rbUnitsMetric
            // 
            this.rbUnitsMetric.AutoSize = true;
            this.rbUnitsMetric.Checked = true;
            this.rbUnitsMetric.Location = new System.Drawing.Point(94, 23);
            this.rbUnitsMetric.Name = "rbUnitsMetric";
            this.rbUnitsMetric.Size = new System.Drawing.Size(54, 17);
            this.rbUnitsMetric.TabIndex = 0;
            this.rbUnitsMetric.TabStop = true;
            this.rbUnitsMetric.Text = "Metric";
            this.rbUnitsMetric.UseVisualStyleBackColor = true;
            this.rbUnitsMetric.CheckedChanged += new System.EventHandler(this.rbUnitsMetric_CheckedChanged);
            // 
            // cbLanguage
            // 
            this.cbLanguage.FormattingEnabled = true;
            this.cbLanguage.Location = new System.Drawing.Point(107, 318);
            this.cbLanguage.Name = "cbLanguage";
            this.cbLanguage.Size = new System.Drawing.Size(243, 21);
            this.cbLanguage.TabIndex = 1;
            this.cbLanguage.Visible = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(35, 321);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(55, 13);
            this.label1.TabIndex = 2;
            this.label1.Text = "Language";
            this.label1.Visible = true;
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Location = new System.Drawing.Point(106, 359);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(113, 31);
            this.btnOK.TabIndex = 0;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(238, 359);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(113, 31);
            this.btnCancel.TabIndex = 1;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.rbTempFahr);
            this.groupBox2.Controls.Add(this.rbTempCelc);
            this.groupBox2.Location = new System.Drawing.Point(304, 90);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(140, 90);
            this.groupBox2.TabIndex = 5;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Temperature Units";
            // 
            // rbTempFahr
            // 
            this.rbTempFahr.AutoSize = true;
            this.rbTempFahr.Location = new System.Drawing.Point(25, 50);
            this.rbTempFahr.Name = "rbTempFahr";
            this.rbTempFahr.Size = new System.Drawing.Size(75, 17);
            this.rbTempFahr.TabIndex = 1;
            this.rbTempFahr.Text = "Fahrenheit";
            this.rbTempFahr.UseVisualStyleBackColor = true;
            // 
            // rbTempCelc
            // 
            this.rbTempCelc.AutoSize = true;
            this.rbTempCelc.Checked = true;
            this.rbTempCelc.Location = new System.Drawing.Point(25, 27);
            this.rbTempCelc.Name = "rbTempCelc";
            this.rbTempCelc.Size = new System.Drawing.Size(59, 17);
            this.rbTempCelc.TabIndex = 0;
            this.rbTempCelc.TabStop = true;
            this.rbTempCelc.Text = "Celcius";
            this.rbTempCelc.UseVisualStyleBackColor = true;
            this.rbTempCelc.CheckedChanged += new System.EventHandler(this.rbTempCelc_CheckedChanged);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.rbLengthMetres);
            this.groupBox4.Controls.Add(this.rbLengthFeet);
            this.groupBox4.Location = new System.Drawing.Point(158, 90);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(140, 90);
            this.groupBox4.TabIndex = 4;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "Length Units";
            // 
            // rbLengthMetres
            // 
            this.rbLengthMetres.AutoSize = true;
            this.rbLengthMetres.Checked = true;
            this.rbLengthMetres.Location = new System.Drawing.Point(16, 28);
            this.rbLengthMetres.Name = "rbLengthMetres";
            this.rbLengthMetres.Size = new System.Drawing.Size(110, 17);
            this.rbLengthMetres.TabIndex = 0;
            this.rbLengthMetres.TabStop = true;
            this.rbLengthMetres.Text = "Metres, millimetres";
            this.rbLengthMetres.UseVisualStyleBackColor = true;
            this.rbLengthMetres.CheckedChanged += new System.EventHandler(this.rbLengthMetres_CheckedChanged);
            // 
            // rbLengthFeet
            // 
            this.rbLengthFeet.AutoSize = true;
            this.rbLengthFeet.Location = new System.Drawing.Point(16, 51);
            this.rbLengthFeet.Name = "rbLengthFeet";
            this.rbLengthFeet.Size = new System.Drawing.Size(83, 17);
            this.rbLengthFeet.TabIndex = 1;
            this.rbLengthFeet.Text = "Feet, inches";
            this.rbLengthFeet.UseVisualStyleBackColor = true;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.rbAreaM2);
            this.groupBox5.Controls.Add(this.rbAreaAcre);
            this.groupBox5.Controls.Add(this.rbAreaHect);
            this.groupBox5.Location = new System.Drawing.Point(12, 90);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(140, 90);
            this.groupBox5.TabIndex = 3;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "Area Units";
            // 
            // rbAreaM2
            // 
            this.rbAreaM2.AutoSize = true;
            this.rbAreaM2.Location = new System.Drawing.Point(26, 66);
            this.rbAreaM2.Name = "rbAreaM2";
            this.rbAreaM2.Size = new System.Drawing.Size(93, 17);
            this.rbAreaM2.TabIndex = 2;
            this.rbAreaM2.Text = "Square metres";
            this.rbAreaM2.UseVisualStyleBackColor = true;
            // 
            // rbAreaAcre
            // 
            this.rbAreaAcre.AutoSize = true;
            this.rbAreaAcre.Location = new System.Drawing.Point(26, 45);
            this.rbAreaAcre.Name = "rbAreaAcre";
            this.rbAreaAcre.Size = new System.Drawing.Size(52, 17);
            this.rbAreaAcre.TabIndex = 1;
            this.rbAreaAcre.Text = "Acres";
            this.rbAreaAcre.UseVisualStyleBackColor = true;
            // 
            // rbAreaHect
            // 
            this.rbAreaHect.AutoSize = true;
            this.rbAreaHect.Checked = true;
            this.rbAreaHect.Location = new System.Drawing.Point(26, 23);
            this.rbAreaHect.Name = "rbAreaHect";
            this.rbAreaHect.Size = new System.Drawing.Size(68, 17);
            this.rbAreaHect.TabIndex = 0;
            this.rbAreaHect.TabStop = true;
            this.rbAreaHect.Text = "Hectares";
            this.rbAreaHect.UseVisualStyleBackColor = true;
            this.rbAreaHect.CheckedChanged += new System.EventHandler(this.rbAreaHect_CheckedChanged);
            // 
            // groupBox3
            // 
            this.groupBox3.Controls.Add(this.rbSpeedFPM);
            this.groupBox3.Controls.Add(this.rbSpeedMPH);
            this.groupBox3.Controls.Add(this.rbSpeedMPS);
            this.groupBox3.Controls.Add(this.rbSpeedKPH);
            this.groupBox3.Location = new System.Drawing.Point(304, 186);
            this.groupBox3.Name = "groupBox3";
            this.groupBox3.Size = new System.Drawing.Size(140, 119);
            this.groupBox3.TabIndex = 8;
            this.groupBox3.TabStop = false;
            this.groupBox3.Text = "Speed Units";
            // 
            // rbSpeedFPM
            // 
            this.rbSpeedFPM.AutoSize = true;
            this.rbSpeedFPM.Location = new System.Drawing.Point(14, 45);
            this.rbSpeedFPM.Name = "rbSpeedFPM";
            this.rbSpeedFPM.Size = new System.Drawing.Size(98, 17);
            this.rbSpeedFPM.TabIndex = 3;
            this.rbSpeedFPM.Text = "Feet per minute";
            this.rbSpeedFPM.UseVisualStyleBackColor = true;
            // 
            // rbSpeedMPH
            // 
            this.rbSpeedMPH.AutoSize = true;
            this.rbSpeedMPH.Location = new System.Drawing.Point(14, 87);
            this.rbSpeedMPH.Name = "rbSpeedMPH";
            this.rbSpeedMPH.Size = new System.Drawing.Size(91, 17);
            this.rbSpeedMPH.TabIndex = 2;
            this.rbSpeedMPH.Text = "Miles per hour";
            this.rbSpeedMPH.UseVisualStyleBackColor = true;
            // 
            // rbSpeedMPS
            // 
            this.rbSpeedMPS.AutoSize = true;
            this.rbSpeedMPS.Checked = true;
            this.rbSpeedMPS.Location = new System.Drawing.Point(14, 25);
            this.rbSpeedMPS.Name = "rbSpeedMPS";
            this.rbSpeedMPS.Size = new System.Drawing.Size(113, 17);
            this.rbSpeedMPS.TabIndex = 0;
            this.rbSpeedMPS.TabStop = true;
            this.rbSpeedMPS.Text = "Metres per second";
            this.rbSpeedMPS.UseVisualStyleBackColor = true;
            this.rbSpeedMPS.CheckedChanged += new System.EventHandler(this.rbSpeedMPS_CheckedChanged);
            // 
            // rbSpeedKPH
            // 
            this.rbSpeedKPH.AutoSize = true;
            this.rbSpeedKPH.Location = new System.Drawing.Point(14, 66);
            this.rbSpeedKPH.Name = "rbSpeedKPH";
            this.rbSpeedKPH.Size = new System.Drawing.Size(115, 17);
            this.rbSpeedKPH.TabIndex = 1;
            this.rbSpeedKPH.Text = "Kilometres per hour";
            this.rbSpeedKPH.UseVisualStyleBackColor = true;
            // 
            // groupBox6
            // 
            this.groupBox6.Controls.Add(this.rbPressurePSI);
            this.groupBox6.Controls.Add(this.rbPressureBar);
            this.groupBox6.Controls.Add(this.rbPressureKPA);
            this.groupBox6.Location = new System.Drawing.Point(158, 186);
            this.groupBox6.Name = "groupBox6";
            this.groupBox6.Size = new System.Drawing.Size(140, 119);
            this.groupBox6.TabIndex = 7;
            this.groupBox6.TabStop = false;
            this.groupBox6.Text = "Pressure Units";
            // 
            // rbPressurePSI
            // 
            this.rbPressurePSI.AutoSize = true;
            this.rbPressurePSI.Location = new System.Drawing.Point(23, 74);
            this.rbPressurePSI.Name = "rbPressurePSI";
            this.rbPressurePSI.Size = new System.Drawing.Size(42, 17);
            this.rbPressurePSI.TabIndex = 2;
            this.rbPressurePSI.Text = "PSI";
            this.rbPressurePSI.UseVisualStyleBackColor = true;
            // 
            // rbPressureBar
            // 
            this.rbPressureBar.AutoSize = true;
            this.rbPressureBar.Location = new System.Drawing.Point(23, 51);
            this.rbPressureBar.Name = "rbPressureBar";
            this.rbPressureBar.Size = new System.Drawing.Size(41, 17);
            this.rbPressureBar.TabIndex = 1;
            this.rbPressureBar.Text = "Bar";
            this.rbPressureBar.UseVisualStyleBackColor = true;
            // 
            // rbPressureKPA
            // 
            this.rbPressureKPA.AutoSize = true;
            this.rbPressureKPA.Checked = true;
            this.rbPressureKPA.Location = new System.Drawing.Point(23, 28);
            this.rbPressureKPA.Name = "rbPressureKPA";
            this.rbPressureKPA.Size = new System.Drawing.Size(101, 17);
            this.rbPressureKPA.TabIndex = 0;
            this.rbPressureKPA.TabStop = true;
            this.rbPressureKPA.Text = "Kilopascal (kPa)";
            this.rbPressureKPA.UseVisualStyleBackColor = true;
            this.rbPressureKPA.CheckedChanged += new System.EventHandler(this.rbPressureKPA_CheckedChanged);
            // 
            // groupBox7
            // 
            this.groupBox7.Controls.Add(this.rbFlowGPM);
            this.groupBox7.Controls.Add(this.rbFlowM3PS);
            this.groupBox7.Controls.Add(this.rbFlowLPM);
            this.groupBox7.Controls.Add(this.rbFlowLPS);
            this.groupBox7.Location = new System.Drawing.Point(12, 186);
            this.groupBox7.Name = "groupBox7";
            this.groupBox7.Size = new System.Drawing.Size(140, 119);
            this.groupBox7.TabIndex = 6;
            this.groupBox7.TabStop = false;
            this.groupBox7.Text = "Flow Units";
            // 
            // rbFlowGPM
            // 
            this.rbFlowGPM.AutoSize = true;
            this.rbFlowGPM.Location = new System.Drawing.Point(11, 85);
            this.rbFlowGPM.Name = "rbFlowGPM";
            this.rbFlowGPM.Size = new System.Drawing.Size(112, 17);
            this.rbFlowGPM.TabIndex = 3;
            this.rbFlowGPM.Text = "Gallons per minute";
            this.rbFlowGPM.UseVisualStyleBackColor = true;
            // 
            // rbFlowM3PS
            // 
            this.rbFlowM3PS.AutoSize = true;
            this.rbFlowM3PS.Location = new System.Drawing.Point(11, 64);
            this.rbFlowM3PS.Name = "rbFlowM3PS";
            this.rbFlowM3PS.Size = new System.Drawing.Size(126, 17);
            this.rbFlowM3PS.TabIndex = 2;
            this.rbFlowM3PS.Text = "Cubic-metres/second";
            this.rbFlowM3PS.UseVisualStyleBackColor = true;
            // 
            // rbFlowLPM
            // 
            this.rbFlowLPM.AutoSize = true;
            this.rbFlowLPM.Location = new System.Drawing.Point(11, 43);
            this.rbFlowLPM.Name = "rbFlowLPM";
            this.rbFlowLPM.Size = new System.Drawing.Size(102, 17);
            this.rbFlowLPM.TabIndex = 1;
            this.rbFlowLPM.Text = "Litres per minute";
            this.rbFlowLPM.UseVisualStyleBackColor = true;
            // 
            // rbFlowLPS
            // 
            this.rbFlowLPS.AutoSize = true;
            this.rbFlowLPS.Checked = true;
            this.rbFlowLPS.Location = new System.Drawing.Point(11, 23);
            this.rbFlowLPS.Name = "rbFlowLPS";
            this.rbFlowLPS.Size = new System.Drawing.Size(106, 17);
            this.rbFlowLPS.TabIndex = 0;
            this.rbFlowLPS.TabStop = true;
            this.rbFlowLPS.Text = "Litres per second";
            this.rbFlowLPS.UseVisualStyleBackColor = true;
            this.rbFlowLPS.CheckedChanged += new System.EventHandler(this.rbFlowLPS_CheckedChanged);
            // 
            // txtAPIKey
            // 
            this.txtAPIKey.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.txtAPIKey.Location = new System.Drawing.Point(152, 323);
            this.txtAPIKey.Name = "txtAPIKey";
            this.txtAPIKey.Size = new System.Drawing.Size(292, 24);
            this.txtAPIKey.TabIndex = 10;
            this.txtAPIKey.Visible = false;
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 329);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(126, 13);
            this.label2.TabIndex = 11;
            this.label2.Text = "FieldMAP Online API Key";
            this.label2.Visible = false;
            // 
            // frmOptions
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(456, 406);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.txtAPIKey);
            this.Controls.Add(this.groupBox3);
            this.Controls.Add(this.groupBox5);
            this.Controls.Add(this.groupBox6);
            this.Controls.Add(this.groupBox4);
            this.Controls.Add(this.groupBox7);
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOK);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.cbLanguage);
            this.Controls.Add(this.groupBox1);
            this.Name = "frmOptions";
            this.ShowIcon = false;
            this.Text = "User Options";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox3.ResumeLayout(false);
            this.groupBox3.PerformLayout();
            this.groupBox6.ResumeLayout(false);
            this.groupBox6.PerformLayout();
            this.groupBox7.ResumeLayout(false);
            this.groupBox7.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.GroupBox groupBox1;
        private System.Windows.Forms.Label lblUSunits;
        private System.Windows.Forms.Label lblMetricUnits;
        private System.Windows.Forms.RadioButton rbUnitsUS;
        private System.Windows.Forms.RadioButton rbUnitsMetric;
        private System.Windows.Forms.ComboBox cbLanguage;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private System.Windows.Forms.GroupBox groupBox2;
        private System.Windows.Forms.RadioButton rbTempFahr;
        private System.Windows.Forms.RadioButton rbTempCelc;
        private System.Windows.Forms.GroupBox groupBox4;
        private System.Windows.Forms.RadioButton rbLengthFeet;
        private System.Windows.Forms.RadioButton rbLengthMetres;
        private System.Windows.Forms.GroupBox groupBox5;
        private System.Windows.Forms.RadioButton rbAreaAcre;
        private System.Windows.Forms.RadioButton rbAreaHect;
        private System.Windows.Forms.GroupBox groupBox3;
        private System.Windows.Forms.RadioButton rbSpeedKPH;
        private System.Windows.Forms.RadioButton rbSpeedMPS;
        private System.Windows.Forms.GroupBox groupBox6;
        private System.Windows.Forms.RadioButton rbPressureBar;
        private System.Windows.Forms.RadioButton rbPressureKPA;
        private System.Windows.Forms.GroupBox groupBox7;
        private System.Windows.Forms.RadioButton rbFlowLPM;
        private System.Windows.Forms.RadioButton rbFlowLPS;
        private System.Windows.Forms.RadioButton rbFlowGPM;
        private System.Windows.Forms.RadioButton rbFlowM3PS;
        private System.Windows.Forms.RadioButton rbPressurePSI;
        private System.Windows.Forms.RadioButton rbSpeedFPM;
        private System.Windows.Forms.RadioButton rbSpeedMPH;
        private System.Windows.Forms.RadioButton rbAreaM2;
        private System.Windows.Forms.TextBox txtAPIKey;
        private System.Windows.Forms.Label label2;
    }
}
