using System;
using System.ComponentModel;
using System.IO;

namespace FTP_ProgressBar
{
    public class FtpProgress : BackgroundWorker
    {
        private System.ComponentModel.IContainer components;

        #region "Constructors"

        public FtpProgress()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Adding itself to the container means disposing the container also disposes this worker.
        /// </summary>
        public FtpProgress(System.ComponentModel.IContainer container)
        {
            //Required for Windows.Forms Class Composition Designer support
            container.Add(this);
            InitializeComponent();
        }
        #endregion

        #region "Background Operation"
        /// <summary>
        /// Event Handler for upload starting. Accepts FtpSetting class and returns
        /// percent complete and bytes transferred via ProgressChanged event
        /// </summary>
        private void FtpProgress_DoWork(object sender, DoWorkEventArgs e)
        {
            bool retry = true;
            int tries = 0;
            FtpSettings settings = e.Argument as FtpSettings;

            // At most two attempts are made, because the outer catch only sets retry again while
            // tries is below 2.
            while (retry)
            {
                tries++;
                try
                {
                    var worker = sender as BackgroundWorker;
                    // Host "host", Port 21, TargetFolder "in" and SourceFile "C:\data\a.txt" give
                    // "host:21/in/a.txt". An empty TargetFolder gives "host:21/a.txt".
                    string url = string.Format(@"{0}:{1}/{2}{3}", settings.Host, settings.Port, settings.TargetFolder == "" ? "" : settings.TargetFolder + "/",  Path.GetFileName(settings.SourceFile));
                    if (!url.ToLower().StartsWith("ftp://")) url = "ftp://" + url;
                    System.Net.FtpWebRequest request = (System.Net.FtpWebRequest)System.Net.WebRequest.Create(url);
                    request.UseBinary = true;
                    request.UsePassive = settings.Passive;
                    request.Method = System.Net.WebRequestMethods.Ftp.UploadFile;
                    request.Credentials = new System.Net.NetworkCredential(settings.Username, settings.Password);

                    long fileSize = new FileInfo(settings.SourceFile).Length;
                    string ftpSize = GetFileSize(fileSize);

                    //buffer for reading file
                    int buffLength = 4096;
                    int failures = 0;
                    int maxFailures = 50;
                    long dataSent = 0;

                    byte[] buff = new byte[buffLength];

                    // All data is written and the request stream is closed before GetResponse is
                    // called below.
                    using (Stream rs = request.GetRequestStream())
                    {
                        using (FileStream fs = File.Open(settings.SourceFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            int read = fs.Read(buff, 0, buffLength);
                            while (read > 0)
                            {
                                try
                                {
                                    //if Cancellation Pending, exits background task.
                                    //no cleanup is done here.
                                    if (worker.CancellationPending)
                                        return;

                                    //Write Data into Stream
                                    rs.Write(buff, 0, read);

                                    dataSent += read;
                                    // dataSent 2048 of an 8192-byte file reports 25 percent. An
                                    // empty file never enters the loop, so nothing divides by a
                                    // zero fileSize.
                                    string transfer = string.Format("Transferred {0} / {1}", GetFileSize(dataSent), ftpSize);

                                    //Calculate percent complete and 
                                    //report with ReportProgress()
                                    worker.ReportProgress((int)(((decimal)dataSent / (decimal)fileSize) * 100), transfer);
                                }
                                catch (Exception ex)
                                {
                                    // The failure count covers the whole file, not each chunk.
                                    // Moving Position back by read makes the next Read return the
                                    // same bytes to write again. The 51st failure throws to the
                                    // outer catch.
                                    if (failures++ < maxFailures)
                                        fs.Position -= read;
                                    else
                                        throw new Exception(string.Format("Error occurred during upload, too many retries. \n{0}", ex));
                                }
                                read = fs.Read(buff, 0, buffLength);
                            }

                        }
                    }

                    // GetResponse completes the upload; the empty block only disposes the
                    // response.
                    using (System.Net.FtpWebResponse response = (System.Net.FtpWebResponse)request.GetResponse())
                    {
                        // Close Response Stream
                    }
                    retry = false;
                }
                catch (Exception)
                {
                    if (tries < 2)
                    {
                        // On the first failure the mode on the caller's settings is switched, and
                        // a new request restarts from the file's beginning.
                        settings.Passive = !settings.Passive;
                        retry = true;
                    }
                    else
                    {
                        // On the second failure the work is marked cancelled with Result false,
                        // and progress 0 is reported with a bool as user state instead of the
                        // usual string.
                        retry = false;
                        Console.WriteLine("Error occurred during ftp transfer");
                        e.Cancel = true;
                        e.Result = false;
                        var worker = sender as BackgroundWorker;
                        worker.CancelAsync();
                        worker.ReportProgress(0, false);
                    }
                }
            }
        }

        /// <summary>
        /// Thresholds are strict: 2097152 bytes gives "2.00 MB", but exactly 1048576 gives "1024
        /// KB". 1536 bytes rounds to "2 KB".
        /// </summary>
        public static string GetFileSize(long numBytes)
        {
            string output = "";
            if (numBytes > 1024L * 1024 * 1024)
            { //GB
                output += string.Format("{0:0.00} GB", numBytes / (1024.0 * 1024 * 1024));
            }
            else if (numBytes > 1024 * 1024)
            { //MB
                output += string.Format("{0:0.00} MB", numBytes / (1024.0 * 1024));
            }
            else
                output += string.Format("{0:0} KB", numBytes / 1024.0 );
            // Values under 512 bytes, including 0, round to "0 KB" and are shown as "1 KB".
            if (output == "0 KB") output = "1 KB";

            return output;
        }
        #endregion

        //Required by Designer
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Enabling WorkerReportsProgress and WorkerSupportsCancellation is what lets DoWork call
        /// ReportProgress and CancelAsync.
        /// </summary>
        private void InitializeComponent()
        {
            this.WorkerReportsProgress = true;
            this.WorkerSupportsCancellation = true;
            this.DoWork += new DoWorkEventHandler(FtpProgress_DoWork);
        }

    }

    public class FtpSettings
    {
        public string Host;
        public string Username;
        public string Password;
        public string TargetFolder;
        public string SourceFile;
        /// <summary>
        /// Port defaults to 21. DoWork may flip Passive during a retry.
        /// </summary>
        public int Port = 21;
        public bool Passive;
    }
}
