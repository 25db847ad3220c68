/*
 * Lets the user pick a local file, lists the FTP server's root, and steps into "Plans" if it is
 * listed, then hands the file to an FtpProgress worker that uploads it in the background. The
 * worker's ProgressChanged and RunWorkerCompleted events, wired in the constructor, update
 * textBox1 and progressBar1. FormatBytes turns byte counts into text with binary units for the
 * sftp_ progress handlers, which drive progressBar2.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;
using TALVIDEX.Common.FTPClient;
using FTP_ProgressBar;
using System.Collections;

namespace LorviRex.forms
{
    public partial class frmUploadVriFtp : Form
    {
        FtpProgress ftpProgress1 = new FtpProgress();

        public frmUploadVriFtp()
        {
            InitializeComponent();

            // The handlers must be attached before RunWorkerAsync is called in button1_Click, so
            // the constructor wires them once for the life of the form.
            ftpProgress1.ProgressChanged += new ProgressChangedEventHandler(ftpProgress1_ProgressChanged);
            ftpProgress1.RunWorkerCompleted += new RunWorkerCompletedEventHandler(ftpProgress1_RunWorkerCompleted);
        }

        private void ftpProgress1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Error != null)
            {
                // An error shows the full exception text. In every outcome, progressBar1 is reset
                // to 0 afterwards.
                MessageBox.Show(e.Error.ToString(), "FTP error");
            }
            else if (e.Cancelled)
            {
                this.textBox1.Text = "Upload Cancelled";
            }
            else
            {
                this.textBox1.Text = "Upload Complete";

            }

            this.progressBar1.Visible = true;
            this.progressBar1.Value = 0;
        }

        private void ftpProgress1_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            this.textBox1.Text = e.UserState.ToString();
            // The value is clamped to Maximum (100 by default), so a reported 130 shows as 100
            // instead of throwing.
            this.progressBar1.Value = Math.Min(progressBar1.Maximum, e.ProgressPercentage);
        }

        private void button1_Click(object sender, EventArgs e)
        {

            OpenFileDialog OpenFileDialog1 = new OpenFileDialog();

            if (OpenFileDialog1.ShowDialog() == DialogResult.OK)
            {


                FileInfo fileInfo = new FileInfo(OpenFileDialog1.FileName);

                MessageBox.Show("Start");
                FTPConnection ftp = new FTPConnection();

                // This connection is only used to list directories. The upload itself is driven by
                // the settings passed to the worker below.
                ftp.Open("192.168.1.248", 21, "<ftp-browse-username>", "<ftp-password>", FTPMode.PASV);

                List<DirectoryInfo> rootDis = GetFtpDirectories(ftp);

                foreach (DirectoryInfo dirInfo in rootDis)
                {
                    if (dirInfo.Name == "Plans")
                    {
                        ftp.SetCurrentDirectory("Plans");


                        GetFtpDirectories(ftp);
                    }

                }

                ftp.Close();



                MessageBox.Show("Test");

                FtpSettings settings = new FtpSettings();

                settings.Host = "192.168.1.248";

                settings.Port = 21;
                settings.Username = "<ftp-upload-username>";
                settings.Password = "<ftp-password>";
                settings.TargetFolder = "";
                settings.SourceFile = fileInfo.FullName;
                settings.Passive = true;


                // Returns at once. Progress and completion arrive through the handlers wired in
                // the constructor.
                ftpProgress1.RunWorkerAsync(settings);



            }


        }

        private List<DirectoryInfo> GetFtpDirectories(FTPConnection ftp)
        {
            // Each row is read as an ArrayList of tokens, with the entry name starting at index 8.
            // Tokens from there on are rejoined with single spaces, so names that contain spaces
            // are kept whole.
            ArrayList dirList = ftp.XDir("0", 4);
            List<DirectoryInfo> foundDirectories = new List<DirectoryInfo>();

            foreach (ArrayList s in dirList)
            {
                string filename = "";

                for (int i = 8; i < s.Count; i++)
                {
                    filename += (string)s[i] + " ";
                }

                // Rows with fewer than nine tokens give an empty name and are skipped. "." and
                // ".." are compared while the trailing space is still attached.
                if (filename.Length > 0)
                {
                    if ((filename != ". ") && (filename != ".. "))
                    {

                        // Drops the trailing space added by the join. Every other entry is
                        // returned without any check of its type.
                        filename = filename.Remove(filename.Length - 1);
                        foundDirectories.Add(new DirectoryInfo(filename));

                    }
                }
            }

            return foundDirectories;
        }

        private void sftp_OnTransferStart(string src, string dst, int transferredBytes, int totalBytes, string message)
        {
            textBox1.Text = "";
        }

        private void sftp_OnTransferProgress(string src, string dst, int transferredBytes, int totalBytes, string message)
        {
            // Maximum is set before Value so the new value stays in range. Refresh repaints the
            // form immediately.
            progressBar2.Maximum = totalBytes;
            progressBar2.Value = transferredBytes;
            textBox1.Text = string.Format("Transferred {0} of {1}",
                 FormatBytes(transferredBytes), FormatBytes(totalBytes));
            Refresh();
        }

        private void sftp_OnTransferEnd(string src, string dst, int transferredBytes, int totalBytes, string message)
        {
            textBox1.Text = "Transfer Completed";
            progressBar2.Value = 0;
        }

        public string FormatBytes(long bytes)
        {
            // Starts at 1024^4 and divides by 1024 for each suffix, returning at the first unit
            // strictly below bytes. For example, 1536 gives "1.5 KB", exactly 1024 gives "1024
            // Bytes", and 0 or 1 falls through to "0 Bytes".
            const long KB = 1024;
            string[] suffix = { "TB", "GB", "MB", "KB", "Bytes" };
            long unit = (long)Math.Pow(KB, suffix.Length - 1);
            foreach (string suf in suffix)
            {
                if (bytes > unit)
                {
                    return String.Format("{0:##.##} {1}", decimal.Divide(bytes, unit), suf);
                }

                unit /= KB;
            }
            return "0 Bytes";
        }

    }
}
