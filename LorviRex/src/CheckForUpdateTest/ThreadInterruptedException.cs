using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;


namespace CheckForUpdateTest
{
  internal class ThreadInterruptedException : ApplicationException
  {
    public ThreadInterruptedException( string problem ) : base( problem ) { }
  }

    public class Form1 : Form
    {
        private Thread m_WorkerThread = null;
        private readonly System.Threading.ManualResetEvent stopThread;
        private Button button1;
        private readonly System.Threading.ManualResetEvent threadStopped;

        private void SaveFilePathToDelete(string filePath)
        {
        }

        private string GetPathToDelete()
        {
            return null;
        }

        private bool CheckForNewVersion()
        {
            return true;
        }

        private string DownloadInstaller()
        {
            string tmpfile = Path.Combine(Path.GetTempPath(), "OurApp.msi");
            return tmpfile;
        }

        public Form1()
        {
            InitializeComponent();

            string pathToDelete = GetPathToDelete();
            if (!string.IsNullOrEmpty(pathToDelete))
            {
                try
                {
                    File.Delete(pathToDelete);
                    SaveFilePathToDelete(null);
                }
                catch { }
            }
            stopThread = new ManualResetEvent(false);
            threadStopped = new ManualResetEvent(false);
        }

        private delegate bool DelegateAfterChecking(bool foundNewVersion);

        private delegate void DelegateAfterDownloading(bool downloaded, string filePath);

        private void checkForUpdatesButton_Click(object sender, EventArgs e)
        {
            
        }

        private void WorkerThread()
        {
            try 
            {
                bool foundNewVersion = CheckForNewVersion();
                if (!(bool)Invoke(new DelegateAfterChecking(OnCheckingFinished), new object[] { foundNewVersion }))
                    return;

                string filePath ;
                bool downloaded = true;
                try
                {
                    filePath = DownloadInstaller();
                }
                catch
                {
                    filePath = null;
                    downloaded = false;
                }

                BeginInvoke(new DelegateAfterDownloading(OnDownloadFinished), new object[] { downloaded, filePath });
            }
            catch (ThreadInterruptedException) { }
        }

        private bool OnCheckingFinished(bool foundNewVersion)
        {
            if (!foundNewVersion)
            {
                MessageBox.Show("No updates available", "Check for update");
                return false;
            }

            return DialogResult.Yes == MessageBox.Show("Download new version?", "Check for update",
              MessageBoxButtons.YesNo, MessageBoxIcon.Question);
        }

        private void OnDownloadFinished(bool downloaded, string filePath)
        {
            if (!downloaded)
            {
                MessageBox.Show("download error", "Downloading new version");
                return;
            }

            if (DialogResult.Yes == MessageBox.Show("Install new version?", "Check for update",
            MessageBoxButtons.YesNo, MessageBoxIcon.Question))
            {
                try
                {
                    System.Diagnostics.Process.Start(filePath);
                    //to delete the file when the installer finishes
                    SaveFilePathToDelete(filePath);
                    Application.Exit();
                }
                catch (Exception)
                {
                    try
                    {
                        File.Delete(filePath);
                    }
                    catch { }
                    MessageBox.Show("Error executing the installer");
                }
            }
        }


        #region ManualResetEvent and Mutex utility method

        //
        // The ShouldStop() method calls on the WaitOne() method of the 
        // stopEvent manual-reset event. The (0) is in milliseconds.
        // In other words, the main thread may send a ping to this event
        // to wait no more than a certain amount (0) of time. 
        // If the main thread doesn't send a ping in less than the 0,
        // then this thread resumes. Since we don't want the main thread
        // to nag this event, we specify 0. The main thread has
        // 0 milliseconds to stop bothering us.
        //   If this thread gets a ping, it stops. If it doesn't get
        // the <param>true</param> ping, it continues.
        //
        private bool ShouldStop()
        {
            if (stopThread.WaitOne(0, true))
            {
                threadStopped.Set();
                return true;
            }
            return false;
        }

        //
        // This method is used to stop the 2nd thread. When the 2nd
        // thread notices that the main thread wants to nag about 
        // its waiting time, the 2ndThread stops. This method is 
        // used to stop the 2ndThread. First, the main thread sets
        // the reset-manual event, especially its ping can be sent.
        // Second, the "while" loop is used to ensure that the
        // thread can stop before the main thread can. 
        // The purpose is to make sure the 2ndThread has been shut down
        // all the way before the main thead can resume. In other
        // words, the main thread won't close until the 2ndThread has
        // been notice to stop, but then it stays around until
        // the 2ndThread stops all the way. This way the 2ndThread
        // won't be left hanging.
        // 
        public void StopThread()
        {
            if (m_WorkerThread == null) return;
            if (!m_WorkerThread.IsAlive)
                return;

            stopThread.Set();      // signal the thread to stop!
            while (m_WorkerThread.IsAlive)
            {
                WaitHandle[] handles = { threadStopped };
                if (WaitHandle.WaitAll(handles, 100, true))
                    break;
                Application.DoEvents();
            }
        }

        //
        // Assuming the thread hasn't stopped on its own, the
        // StopThread() will have to be called when the application
        // is closing. 
        //
        private void Form1_FormClosing(object sender, FormClosingEventArgs e)
        {
            StopThread();
        }
        #endregion

        #region Design generated code
        private void InitializeComponent()
        {
            this.button1 = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // button1
            // 
            this.button1.Location = new System.Drawing.Point(91, 68);
            this.button1.Name = "button1";
            this.button1.Size = new System.Drawing.Size(75, 23);
            this.button1.TabIndex = 0;
            this.button1.Text = "button1";
            this.button1.UseVisualStyleBackColor = true;
            this.button1.Click += new System.EventHandler(this.button1_Click);
            // 
            // Form1
            // 
            this.ClientSize = new System.Drawing.Size(292, 266);
            this.Controls.Add(this.button1);
            this.Name = "Form1";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.Form1_FormClosing);
            this.ResumeLayout(false);
        }
        #endregion

        private void button1_Click(object sender, EventArgs e)
        {
            if (m_WorkerThread != null && m_WorkerThread.IsAlive)
                return;

            m_WorkerThread = new Thread(WorkerThread);
            stopThread.Reset();
            threadStopped.Reset();

            m_WorkerThread.Start();
        }
    }
}
