/*
 * Builds a variable-rate irrigation plan for the layer's first irrigator and then saves it to
 * disk, uploads it through FieldNETVRIUpload, or sends it to the irrigator controller over FTP.
 * Each route checks the plan name and runs IrrigatorLayer.calculateApplicationMapThreaded on a new
 * thread, passing a progress delegate and a completion callback. That callback then zips, copies
 * or uploads the folder the calculation wrote. The saving and uploadingDirect flags block re-entry
 * and confirm closing while work runs, and FTPrunning allows one FTP transfer at a time.
 * Controller status comes from short text commands over TCP, which ProcessResponse parses into
 * shared fields, and a timer copies those fields and eventsText onto the controls.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Windows.Forms;

namespace LorviRex
{
	public partial class frmUploadVRIPlan : Form
	{
		/// <summary>
		/// Source of the irrigator and of the application-map calculation that every route starts.
		/// </summary>
		private LorviRex.Layers.IrrigatorLayer irLayer;
		private TALVIDEX.VRI.Irrigator irrigator;
		/// <summary>
		/// Set by StartFTPTransfer and cleared in ftpProgress1_RunWorkerCompleted, so a second
		/// transfer is refused while one is running.
		/// </summary>
		private bool FTPrunning;
		/// <summary>
		/// Result of the most recent Connect call; UpdateDisplay empties the plan list while it is
		/// false.
		/// </summary>
		private bool IrrigatorFound;
		private Image progressImageFieldNet;
		/// <summary>
		/// Guards both the disk-save route and the upload-through-FieldNETVRIUpload route, so only
		/// one of the two can run at a time.
		/// </summary>
		private bool saving;
		private Image progressImage;
		private bool uploadingDirect;

		/// <summary>
		/// Only irrigator 0 is used. When it is null the form closes straight away, and when it has
		/// an empty hostname the direct-upload tab is hidden because Connect would have no host to
		/// reach.
		/// </summary>
		public frmUploadVRIPlan(LorviRex.Layers.IrrigatorLayer ir)
		{
			this.InitializeComponent();
			this.irLayer = ir;
			this.irrigator = this.irLayer.GetIrrigator(0);
			if (this.irrigator == null)
			{
				MessageBox.Show("Supplied Irrigator is null");
				base.Close();
				return;
			}
			if (this.irrigator.Hostname == "")
			{
				this.tabUploadDirect.Hide();
			}
			// The timer drives UpdateDisplay, which is how text set on worker threads reaches the
			// controls.
			this.timer1.Enabled = true;
			this.ftpProgress1.ProgressChanged += this.ftpProgress1_ProgressChanged;
			this.ftpProgress1.RunWorkerCompleted += this.ftpProgress1_RunWorkerCompleted;
		}
		private void frmUploadVRIPlan_FormClosing(object sender, FormClosingEventArgs e)
		{
			// Asking only while a flag is set lets an idle form close without a prompt; answering
			// No cancels the close.
			if ((this.saving || this.uploadingDirect) && MessageBox.Show("Uploading or saving still in progress. Are you sure you want to cancel this operation?", "Stop?", MessageBoxButtons.YesNo) == DialogResult.No)
			{
				e.Cancel = true;
			}
		}
		private void btnUploadFieldNET_Click(object sender, EventArgs e)
		{
			// Unique temporary root for this run, so repeated runs never write into the same
			// folder.
			string tempPath = Path.GetTempPath() + Path.GetRandomFileName() + "\\";
			if (this.irLayer.ApplicationLayer == null)
			{
				MessageBox.Show("No Application Layer is defined for the VRI layer");
				return;
			}
			// The flag is checked before it is set, so a second click during a calculation is
			// ignored silently.
			if (this.saving)
			{
				return;
			}
			this.saving = true;
			string newPlanName = this.txtPlanName.Text.Trim();
			if (newPlanName.Length == 0)
			{
				MessageBox.Show("Please enter a name for the plan");
				this.saving = false;
				return;
			}
			if (newPlanName.StartsWith("."))
			{
				MessageBox.Show("The plan name cannot start with a . symbol");
				this.saving = false;
				return;
			}
			// Invalid file-name characters are swapped rather than rejected, so a name like A/B
			// becomes A-B, and the 60-character limit is checked after the swap.
			foreach (char c in Path.GetInvalidFileNameChars())
			{
				newPlanName = newPlanName.Replace(c, '-');
			}
			if (newPlanName.Length > 60)
			{
				MessageBox.Show("Please keep plan name length 60 characters or fewer");
				this.updateProgressCalc(new LorviRex.Layers.IrrigatorLayer.progress(0, this.progressImage));
				this.saving = false;
				return;
			}
			this.eventsText = "Calculation Started...";
			// The worker receives the thread object and later calls finishUploadFieldNetCallback
			// with the folder it wrote, which that callback treats as failed when it is an empty
			// string.
			Thread workerThread = new Thread(new ParameterizedThreadStart(this.irLayer.calculateApplicationMapThreaded));
			LorviRex.Layers.IrrigatorLayer.calcAppMapThreadObject appMapObject = new LorviRex.Layers.IrrigatorLayer.calcAppMapThreadObject();
			appMapObject.savePath = tempPath + newPlanName + "\\";
			appMapObject.progressUpdate = new LorviRex.Layers.IrrigatorLayer.progressUpdate(this.updateProgressCalcFieldNET);
			appMapObject.enableProgressImage = true;
			appMapObject.callback = new Action<string>(this.finishUploadFieldNetCallback);
			workerThread.Start(appMapObject);
		}
		private void finishUploadFieldNetCallback(string path)
		{
			if (path == "")
			{
				this.eventsText = "Plan Creation Failed";
				this.updateProgressCalc(new LorviRex.Layers.IrrigatorLayer.progress(0, this.progressImage));
				this.saving = false;
				return;
			}
			// The zip takes the folder's own name, so a folder named Plan.vri gives a zip named
			// Plan.vri and an upload name of Plan. Replace removes every occurrence of .vri, not
			// only a trailing one.
			DirectoryInfo di = new DirectoryInfo(path);
			string name = di.Name;
			string tempPath = Path.GetTempPath() + Path.GetRandomFileName() + "\\";
			Directory.CreateDirectory(tempPath);
			string zipName = tempPath + name;
			bool returnVal = false;
			if (TALVIDEX.Common.Utilities.ZipDirectory(di.FullName, zipName, ""))
			{
				name = name.Replace(".vri", "");
				returnVal = TALVIDEX.VRI.FieldNETVRIUpload.UploadVRIPlanToFieldNET(zipName, name);
			}
			if (returnVal)
			{
				this.eventsText = "Upload Complete";
				MessageBox.Show("Plan uploaded successfully");
			}
			else
			{
				this.eventsText = "Upload Failed";
			}
			this.saving = false;
		}
		private void updateProgressCalcFieldNET(LorviRex.Layers.IrrigatorLayer.progress p)
		{
			try
			{
				// BeginInvoke queues the update on the UI thread without waiting, so the
				// calculation thread is not held up. Any exception, such as from a closed form, is
				// swallowed.
				this.progressCalcFieldNET.BeginInvoke(new MethodInvoker(delegate ()
				{
					this.progressCalcFieldNET.Value = p.value;
					this.progressCalcFieldNET.Refresh();
				}));
				this.pnlUploadFieldNet.BeginInvoke(new MethodInvoker(delegate ()
				{
					if (p.preview != null)
					{
						this.progressImageFieldNet = p.preview;
					}
					this.pnlUploadFieldNet.Invalidate();
					this.pnlUploadFieldNet.Refresh();
					this.pnlUploadFieldNet.Refresh();
					Application.DoEvents();
				}));
			}
			catch (Exception)
			{
			}
		}
		private void pnlUploadFieldNet_Paint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			if (this.progressImageFieldNet != null)
			{
				int width = this.pnlUploadFieldNet.Width;
				// Fits the preview into the panel while keeping its aspect ratio. For a 400x300
				// panel and a 200x100 image: height 100*400/200=200, so it is drawn at
				// y=(300-200)/2=50. For a 100x200 image the height would be 800, which exceeds
				// 300, so the code switches to fitting the height instead: width 100*300/200=150,
				// drawn at x=(400-150)/2=125.
				int height = this.progressImageFieldNet.Height * width / this.progressImageFieldNet.Width;
				int xStart = 0;
				int yStart = (this.pnlUploadFieldNet.Height - this.progressImageFieldNet.Height * width / this.progressImageFieldNet.Width) / 2;
				if (height > this.pnlUploadFieldNet.Height)
				{
					height = this.pnlUploadFieldNet.Height;
					width = this.progressImageFieldNet.Width * height / this.progressImageFieldNet.Height;
					yStart = 0;
					xStart = (this.pnlUploadFieldNet.Width - this.progressImageFieldNet.Width * height / this.progressImageFieldNet.Height) / 2;
				}
				g.DrawImage(this.progressImageFieldNet, xStart, yStart, width, height);
			}
		}
		private void btnCalculateSave_Click(object sender, EventArgs e)
		{
			string tempPath = Path.GetTempPath() + Path.GetRandomFileName() + "\\";
			if (this.irLayer.ApplicationLayer == null)
			{
				MessageBox.Show("No Application Layer is defined for the VRI layer");
				return;
			}
			if (this.saving)
			{
				return;
			}
			this.saving = true;
			// Unlike the other two routes, this name is not trimmed.
			string newPlanName = this.txtPlanName.Text;
			if (newPlanName.Length == 0)
			{
				MessageBox.Show("Please enter a name for the plan");
				this.saving = false;
				return;
			}
			if (newPlanName.StartsWith("."))
			{
				MessageBox.Show("The plan name cannot start with a . symbol");
				this.saving = false;
				return;
			}
			foreach (char c in Path.GetInvalidFileNameChars())
			{
				newPlanName = newPlanName.Replace(c, '-');
			}
			SaveFileDialog sfd = new SaveFileDialog();
			// When cbOldFolderPlan is checked the plan is saved as a plain folder; otherwise it is
			// saved as a single .vri file.
			if (this.cbOldFolderPlan.Checked)
			{
				sfd.Filter = "Plan File|*";
				sfd.FileName = newPlanName;
			}
			else
			{
				sfd.Filter = "VRI Plan File|*.vri";
				sfd.FileName = newPlanName + ".vri";
			}
			if (sfd.ShowDialog() != DialogResult.OK)
			{
				this.updateProgressCalc(new LorviRex.Layers.IrrigatorLayer.progress(0, this.progressImage));
				this.saving = false;
				return;
			}
			// finishSaveCallback reads savePath to decide where and how the calculated folder is
			// written.
			this.savePath = sfd.FileName;
			// The name is taken again from whatever the user typed in the dialog, so the length
			// and leading-dot checks are repeated on it.
			newPlanName = Path.GetFileNameWithoutExtension(this.savePath);
			if (newPlanName.Length > 60)
			{
				MessageBox.Show("Please keep plan name length 60 characters or fewer");
				this.updateProgressCalc(new LorviRex.Layers.IrrigatorLayer.progress(0, this.progressImage));
				this.saving = false;
				return;
			}
			if (newPlanName.StartsWith("."))
			{
				MessageBox.Show("The plan name cannot start with a . symbol");
				this.updateProgressCalc(new LorviRex.Layers.IrrigatorLayer.progress(0, this.progressImage));
				this.saving = false;
				return;
			}
			this.eventsText = "Calculation Started...";
			Thread workerThread = new Thread(new ParameterizedThreadStart(this.irLayer.calculateApplicationMapThreaded));
			LorviRex.Layers.IrrigatorLayer.calcAppMapThreadObject appMapObject = new LorviRex.Layers.IrrigatorLayer.calcAppMapThreadObject();
			appMapObject.savePath = tempPath + newPlanName + "\\";
			appMapObject.progressUpdate = new LorviRex.Layers.IrrigatorLayer.progressUpdate(this.updateProgressCalc);
			appMapObject.enableProgressImage = true;
			appMapObject.callback = new Action<string>(this.finishSaveCallback);
			workerThread.Start(appMapObject);
		}
		private void finishSaveCallback(string path)
		{
			if (path == "")
			{
				this.eventsText = "Saving Failed";
				this.updateProgressCalc(new LorviRex.Layers.IrrigatorLayer.progress(0, this.progressImage));
				this.saving = false;
				return;
			}
			// A .vri target is zipped into one file; every other case copies the folder's files to
			// savePath.
			if (this.savePath.EndsWith(".vri") && !this.cbOldFolderPlan.Checked)
			{
				if (!TALVIDEX.Common.Utilities.ZipDirectory(path, this.savePath, ""))
				{
					this.eventsText = "Saving Failed";
					this.updateProgressCalc(new LorviRex.Layers.IrrigatorLayer.progress(0, this.progressImage));
					this.saving = false;
					return;
				}
				// After zipping, the first byte of the saved file is replaced with a fixed value,
				// so the result no longer starts with the zip's own first byte.
				using (BinaryWriter bw = new BinaryWriter(File.Open(this.savePath, FileMode.Open)))
				{
					bw.BaseStream.Position = 0L;
					bw.Write((byte)81);
				}
			}
			else
			{
				TALVIDEX.Common.Utilities.CopyAllFiles(path, this.savePath, true);
			}
			this.eventsText = "Save Completed";
			MessageBox.Show("Plan saved successfully");
			this.saving = false;
		}
		private void updateProgressCalc(LorviRex.Layers.IrrigatorLayer.progress p)
		{
			try
			{
				// Invoke waits until the UI thread has applied the update, which makes the
				// calculation thread stop at each progress report. When called from the UI thread
				// itself, the delegate runs directly.
				this.progressCalc.Invoke(new MethodInvoker(delegate ()
				{
					this.progressCalc.Value = p.value;
					this.progressCalc.Refresh();
				}));
				this.panelSaveDisk.Invoke(new MethodInvoker(delegate ()
				{
					if (p.preview != null)
					{
						this.progressImage = p.preview;
					}
					this.panelSaveDisk.Invalidate();
					this.panelSaveDisk.Refresh();
					this.panelSaveDisk.Refresh();
					Application.DoEvents();
				}));
			}
			catch (Exception)
			{
			}
		}
		private void panelSaveDisk_Paint(object sender, PaintEventArgs e)
		{
			Graphics g = e.Graphics;
			// ObjectDisposedException is ignored so that a paint arriving after the preview image
			// has been disposed does not throw.
			try
			{
				if (this.progressImage != null)
				{
					int width = this.panelSaveDisk.Width;
					int height = this.progressImage.Height * width / this.progressImage.Width;
					int xStart = 0;
					int yStart = (this.panelSaveDisk.Height - this.progressImage.Height * width / this.progressImage.Width) / 2;
					if (height > this.panelSaveDisk.Height)
					{
						height = this.panelSaveDisk.Height;
						width = this.progressImage.Width * height / this.progressImage.Height;
						yStart = 0;
						xStart = (this.panelSaveDisk.Width - this.progressImage.Width * height / this.progressImage.Height) / 2;
					}
					g.DrawImage(this.progressImage, xStart, yStart, width, height);
				}
			}
			catch (ObjectDisposedException)
			{
			}
		}
		/// <summary>
		/// The parameter exists only to match ParameterizedThreadStart. The other three queries are
		/// sent only if STATDATA got a reply, and each query uses its own TCP connection.
		/// </summary>
		private void updateStatus_Tick(object info)
		{
			if (this.Connect(this.irrigator.Hostname, this.irrigator.TcpPort, "GET STATDATA"))
			{
				this.Connect(this.irrigator.Hostname, this.irrigator.TcpPort, "GET RUNTIME");
				this.Connect(this.irrigator.Hostname, this.irrigator.TcpPort, "GET POSITION");
				this.Connect(this.irrigator.Hostname, this.irrigator.TcpPort, "GET PLANSAVAILABLE");
			}
		}
		private void updateProgressCalcUploadDirect(LorviRex.Layers.IrrigatorLayer.progress p)
		{
			// Unlike the other progress helpers, this one has no try/catch, so a failure from
			// BeginInvoke propagates to the caller.
			this.progressCalcUploadDirect.BeginInvoke(new MethodInvoker(delegate ()
			{
				this.progressCalcUploadDirect.Value = p.value;
				this.progressCalcUploadDirect.Refresh();
			}));
		}
		private void btnCalculateUpload_Click(object sender, EventArgs e)
		{
			if (this.uploadingDirect)
			{
				return;
			}
			if (this.irLayer.ApplicationLayer == null)
			{
				MessageBox.Show("No Application Layer is defined for the VRI layer");
				return;
			}
			// The flag is set before the name checks, so every early return below has to clear it
			// again.
			this.uploadingDirect = true;
			this.eventsText = "Calculation Started...";
			// The trimmed name is written back into the text box, and the rest of the method reads
			// the name from there.
			this.txtPlanName.Text = this.txtPlanName.Text.Trim();
			string tempPath = Path.GetTempPath() + Path.GetRandomFileName() + "\\";
			if (this.txtPlanName.Text.Length == 0)
			{
				MessageBox.Show("Please enter a name for the plan");
				this.eventsText = "";
				this.uploadingDirect = false;
				return;
			}
			if (this.txtPlanName.Text.StartsWith("."))
			{
				MessageBox.Show("The plan name cannot start with a . symbol");
				this.eventsText = "";
				this.uploadingDirect = false;
				return;
			}
			// This call refreshes plansAvailable through ProcessResponse, so the overwrite check
			// below compares against the controller's current list using an exact match.
			if (!this.Connect(this.irrigator.Hostname, this.irrigator.TcpPort, "GET PLANSAVAILABLE"))
			{
				this.eventsText = "Direct Connection Failed";
				this.uploadingDirect = false;
				return;
			}
			if (this.plansAvailable.Contains(this.txtPlanName.Text) && MessageBox.Show("Plan name already exists. Do you wish to overwrite this plan?", "Overwrite", MessageBoxButtons.YesNo) != DialogResult.Yes)
			{
				this.uploadingDirect = false;
				this.eventsText = "";
				return;
			}
			Thread workerThread = new Thread(new ParameterizedThreadStart(this.irLayer.calculateApplicationMapThreaded));
			LorviRex.Layers.IrrigatorLayer.calcAppMapThreadObject appMapObject = new LorviRex.Layers.IrrigatorLayer.calcAppMapThreadObject();
			appMapObject.savePath = tempPath + this.txtPlanName.Text + "\\";
			appMapObject.progressUpdate = new LorviRex.Layers.IrrigatorLayer.progressUpdate(this.updateProgressCalcUploadDirect);
			// No preview image is produced here because this tab has only a progress bar.
			appMapObject.enableProgressImage = false;
			appMapObject.callback = new Action<string>(this.finishUploadDirect);
			workerThread.Start(appMapObject);
		}
		private void finishUploadDirect(string path)
		{
			if (path == "")
			{
				this.eventsText = "Calculation Failed";
				this.uploadingDirect = false;
				return;
			}
			// Removing the trailing separator makes the zip a sibling of the folder, so a folder
			// ending in Plan\ is zipped to Plan.zip beside it.
			path = path.TrimEnd(new char[]
			{
				'\\'
			});
			ICSharpCode.SharpZipLib.Zip.FastZip ft = new ICSharpCode.SharpZipLib.Zip.FastZip();
			string fileFilter = null;
			string zipName = path + ".zip";
			try
			{
				ft.CreateZip(zipName, path, true, fileFilter);
			}
			catch (Exception)
			{
				this.eventsText = "Upload Failed";
				this.uploadingDirect = false;
				return;
			}
			bool started = false;
			// This query both refreshes the plan list and confirms the controller is reachable
			// before FTP is attempted.
			if (this.Connect(this.irrigator.Hostname, this.irrigator.TcpPort, "GET PLANSAVAILABLE"))
			{
				FTP_ProgressBar.FtpSettings settings = new FTP_ProgressBar.FtpSettings();
				settings.Host = this.irrigator.Hostname;
				settings.Port = this.irrigator.FtpPort;
				settings.Username = "DQs4czxlRTs6PQ7gFFImky3CZZxcIRxDYKQ7MZE9zdFd3W2Z80v88JuqurhAAdY";
				settings.Password = "3vBJOOjKWivwB4K6jxitow4uybm73zfpxxa3jz0rA2Ayfa8zonGDG8oNGpCRIFb";
				settings.TargetFolder = "Plans";
				settings.SourceFile = zipName;
				settings.Passive = true;
				int count = 0;
				this.eventsText = "Upload Started";
				// StartFTPTransfer fails only while another transfer is running. The loop makes up
				// to six attempts with five 400 ms pauses between them, about 2 seconds in total.
				while (!(started = this.StartFTPTransfer(settings)) && count < 5)
				{
					count++;
					Thread.Sleep(400);
				}
			}
			// This runs once the transfer has been handed to the background worker, not after it
			// ends. ftpProgress1_RunWorkerCompleted reports the final result and asks the
			// controller to pick up the new plan.
			if (!started)
			{
				this.eventsText = "Upload Failed";
			}
			this.uploadingDirect = false;
		}
		private void btnFindIrrigator_Click(object sender, EventArgs e)
		{
			// Connect blocks for up to the socket timeout on each command, so the queries run on a
			// separate thread.
			new Thread(new ParameterizedThreadStart(this.updateStatus_Tick)).Start();
		}
		private void btnSwitchPlan_Click(object sender, EventArgs e)
		{
			// Connect returns true whenever any reply is read, whatever the reply says.
			if (this.Connect(this.irrigator.Hostname, this.irrigator.TcpPort, "SET CHANGEPLAN " + this.txtPlanName.Text))
			{
				MessageBox.Show("Plan changed to " + this.txtPlanName.Text);
				return;
			}
			MessageBox.Show("Incorret plan name or irrigator not available");
		}
		private void lstPlans_MouseClick(object sender, MouseEventArgs e)
		{
			if (this.lstPlans.SelectedItem != null && this.lstPlans.SelectedIndex != -1)
			{
				this.txtPlanName.Text = this.lstPlans.SelectedItem.ToString();
			}
		}
		/// <summary>
		/// Replies are space-separated with the command word first. Unknown commands, and replies
		/// whose token count differs from what each case expects, are ignored and leave the fields
		/// unchanged.
		/// </summary>
		private void ProcessResponse(string data)
		{
			string[] atlData = data.Split(" ".ToCharArray());
			if (atlData.Length == 0)
			{
				return;
			}
			string command = atlData[0];
			if (!(command == "STATDATA"))
			{
				if (!(command == "RUNTIME"))
				{
					if (!(command == "POSITION"))
					{
						if (!(command == "PLANSAVAILABLE"))
						{
							return;
						}
						if (atlData.Length > 1)
						{
							this.plansAvailable.Clear();
							// Plan names are separated by commas, so names containing spaces stay
							// whole: PLANSAVAILABLE North,South Field gives North and South Field.
							string[] plans = data.Replace("PLANSAVAILABLE ", "").Split(",".ToCharArray());
							for (int i = 0; i < plans.Length; i++)
							{
								this.plansAvailable.Add(plans[i]);
							}
							return;
						}
					}
					else
					{
						// Seven tokens are required: the command plus three values for point A and
						// three for point B.
						if (atlData.Length != 7)
						{
							return;
						}
						this.txtAPos = string.Format("Nth:{0:0.6} East:{1:0.6} Spd:{2:0.1}%", atlData[1], atlData[2], atlData[3]);
						this.txtBPos = string.Format("Nth:{0:0.6} East:{1:0.6} Spd:{2:0.1}%", atlData[4], atlData[5], atlData[6]);
						return;
					}
				}
				else
				{
					if (atlData.Length != 6)
					{
						return;
					}
					this.txtMode = atlData[1];
					this.txtState = atlData[2];
					this.txtNodes = atlData[3];
					this.txtFlow = atlData[4];
					this.txtPres = atlData[5];
					return;
				}
			}
			else
			{
				// The current plan name is every token from the fifth onward, joined again with
				// single spaces, so a plan name can contain spaces.
				if (atlData.Length < 5)
				{
					return;
				}
				this.txtCurPlan = "";
				for (int i = 4; i < atlData.Length; i++)
				{
					this.txtCurPlan = this.txtCurPlan + atlData[i] + " ";
				}
				this.txtCurPlan = this.txtCurPlan.TrimEnd(" ".ToCharArray());
			}
		}
		/// <summary>
		/// Opens a new connection for each message, sends it as ASCII, and reads one reply of at
		/// most 256 bytes with a 1.5 second timeout. A timeout or refused connection lands in the
		/// catch blocks, which make it return false and clear IrrigatorFound.
		/// </summary>
		private bool Connect(string server, int port, string message)
		{
			TcpClient client = null;
			try
			{
				client = new TcpClient(server, port);
				this.txtEvents.ScrollBars = ScrollBars.Vertical;
				Byte[] data = Encoding.ASCII.GetBytes(message);
				NetworkStream stream = client.GetStream();
				stream.Write(data, 0, data.Length);
				data = new Byte[256];
				stream.ReadTimeout = 1500;
				int bytes = stream.Read(data, 0, data.Length);
				string responseData = Encoding.ASCII.GetString(data, 0, bytes);
				this.ProcessResponse(responseData);
				this.IrrigatorFound = true;
				client.Close();
				return true;
			}
			catch (ArgumentNullException)
			{
			}
			catch (SocketException)
			{
			}
			catch (Exception)
			{
				if (client != null && client.Connected)
				{
					client.Close();
				}
			}
			this.IrrigatorFound = false;
			return false;
		}
		/// <summary>
		/// RunWorkerAsync starts the transfer on the BackgroundWorker and returns at once, so true
		/// means the transfer started, not that it finished.
		/// </summary>
		private bool StartFTPTransfer(FTP_ProgressBar.FtpSettings settings)
		{
			if (this.FTPrunning)
			{
				return false;
			}
			this.FTPrunning = true;
			this.ftpProgress1.RunWorkerAsync(settings);
			return true;
		}
		private void ftpProgress1_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
		{
			this.FTPrunning = false;
			// Resets the direct-upload bar whatever the outcome. FTPrunning is cleared first so
			// that a new transfer can start even after an error.
			this.updateProgressCalcUploadDirect(new LorviRex.Layers.IrrigatorLayer.progress());
			if (e.Error != null)
			{
				MessageBox.Show(e.Error.ToString(), "FTP error");
				return;
			}
			if (e.Cancelled)
			{
				this.eventsText = "Upload Cancelled";
				return;
			}
			// Only a transfer that succeeded asks the controller to pick up the new plan and then
			// re-reads the list so the new plan appears.
			this.Connect(this.irrigator.Hostname, this.irrigator.TcpPort, "SET FINDEXTRACTPLANS");
			this.Connect(this.irrigator.Hostname, this.irrigator.TcpPort, "GET PLANSAVAILABLE");
			this.eventsText = "Upload Complete";
			MessageBox.Show("Plan uploaded successfully");
		}
		private void ftpProgress1_ProgressChanged(object sender, ProgressChangedEventArgs e)
		{
			if (this.FTPrunning)
			{
				this.eventsText = e.UserState.ToString();
				// The percentage is capped at the progress bar's maximum. UserState supplies the
				// status text.
				this.updateProgressCalcUploadDirect(new LorviRex.Layers.IrrigatorLayer.progress(Math.Min(this.progressUploadDirect.Maximum, e.ProgressPercentage), null));
			}
		}
		/// <summary>
		/// Lets the user pick any local file, lists the FTP root and the Plans folder, and then
		/// starts a background transfer of the chosen file into the root target folder.
		/// </summary>
		private void button1_Click(object sender, EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			if (ofd.ShowDialog() != DialogResult.OK)
			{
				return;
			}
			FileInfo fileInfo = new FileInfo(ofd.FileName);
			MessageBox.Show("Start");
			TALVIDEX.Common.FTPClient.FTPConnection ftp = new TALVIDEX.Common.FTPClient.FTPConnection();
			ftp.Open("192.168.1.248", 21, "DQs4czxlRTs6PQ7gFFImky3CZZxcIRxDYKQ7MZE9zdFd3W2Z80v88JuqurhAAdY", "3vBJOOjKWivwB4K6jxitow4uybm73zfpxxa3jz0rA2Ayfa8zonGDG8oNGpCRIFb", TALVIDEX.Common.FTPClient.FTPMode.Active);
			foreach (DirectoryInfo directoryInfo in this.GetFtpDirectories(ftp))
			{
				if (directoryInfo.Name == "Plans")
				{
					ftp.SetCurrentDirectory("Plans");
					this.GetFtpDirectories(ftp);
				}
			}
			ftp.Close();
			MessageBox.Show("Test");
			FTP_ProgressBar.FtpSettings settings = new FTP_ProgressBar.FtpSettings();
			settings.Host = "192.168.1.248";
			settings.Port = 21;
			settings.Username = "CQs4czxlRTs6PQ7gFFImky3CZZxcIRxDYKQ7MZE9zdFd3W2Z80v88JuqurhAAdY";
			settings.Password = "3vBJOOjKWivwB4K6jxitow4uybm73zfpxxa3jz0rA2Ayfa8zonGDG8oNGpCRIFb";
			settings.TargetFolder = "";
			settings.SourceFile = fileInfo.FullName;
			settings.Passive = true;
			this.ftpProgress1.RunWorkerAsync(settings);
		}
		private List<DirectoryInfo> GetFtpDirectories(TALVIDEX.Common.FTPClient.FTPConnection ftp)
		{
			// Each entry is an ArrayList of tokens. The name is rebuilt from the ninth token
			// onward so names with spaces survive, and the . and .. entries are dropped.
			ArrayList directories = ftp.XDir("0", 4);
			List<DirectoryInfo> folders = new List<DirectoryInfo>();
			foreach (object obj in directories)
			{
				ArrayList subDirs = (ArrayList)obj;
				string result = "";
				for (int index = 8; index < subDirs.Count; index++)
				{
					result = result + (string)subDirs[index] + " ";
				}
				if (result.Length > 0 && result != ". " && result != ".. ")
				{
					result = result.Remove(result.Length - 1);
					folders.Add(new DirectoryInfo(result));
				}
			}
			return folders;
		}
		private void sftp_OnTransferStart(string src, string dst, int transferredBytes, int totalBytes, string message)
		{
		}
		private void sftp_OnTransferProgress(string src, string dst, int transferredBytes, int totalBytes, string message)
		{
			// Maximum is set before Value so that Value never exceeds the current maximum.
			this.progressUploadDirect.Maximum = totalBytes;
			this.progressUploadDirect.Value = transferredBytes;
			base.Refresh();
		}
		private void sftp_OnTransferEnd(string src, string dst, int transferredBytes, int totalBytes, string message)
		{
		}
		public string FormatBytes(long bytes)
		{
			string[] Suffix = new string[]
			{
				"TB",
				"GB",
				"MB",
				"KB",
				"Bytes"
			};
			// Starts at 1024^4, the TB unit, and divides by 1024 for each smaller suffix. For 1536
			// bytes the first unit exceeded is 1024, giving 1.5 KB. Values that never exceed the
			// current unit, such as 0, fall through to 0 Bytes.
			long unit = (long)Math.Pow(1024.0, Suffix.Length - 1);
			foreach (string suffix in Suffix)
			{
				if (bytes > unit)
				{
					return string.Format("{0:##.##} {1}", decimal.Divide(bytes, unit), suffix);
				}
				unit /= 1024L;
			}
			return "0 Bytes";
		}
		private void SendPing(string host, int timeoutMs)
		{
			Ping pingSender = new Ping();
			pingSender.PingCompleted += this.pingSender_PingCompleted;
			string data = "................................";
			byte[] buffer = Encoding.ASCII.GetBytes(data);
			// Sets a TTL of 50 with the don't-fragment flag on. The result arrives in
			// pingSender_PingCompleted.
			PingOptions options = new PingOptions(50, true);
			pingSender.SendAsync(host, timeoutMs, buffer, options, null);
		}
		private void pingSender_PingCompleted(object sender, PingCompletedEventArgs e)
		{
			this.txtEvents.Text += string.Format("Irrigator Response: {0}\r\n", e.Reply.Status);
			this.txtEvents.ScrollToCaret();
		}
		private void timer1_Tick(object sender, EventArgs e)
		{
			this.UpdateDisplay();
		}
		private void UpdateDisplay()
		{
			// eventsText may be written from any thread. Copying it here on each timer tick is how
			// that status text reaches the control.
			this.txtEvents.Text = this.eventsText;
			this.txtEvents.Update();
			if (!this.IrrigatorFound)
			{
				this.txtOverviewCurPlan.Text = "";
				this.lstPlans.Items.Clear();
				return;
			}
			int prevIndex = this.lstPlans.SelectedIndex;
			this.lstPlans.Items.Clear();
			foreach (string plan in this.plansAvailable)
			{
				this.lstPlans.Items.Add(plan);
			}
			// If the reported name is not in the list, its first space-separated word is dropped
			// and the rest is tried instead, so A North Field is matched as North Field.
			if (!this.plansAvailable.Contains(this.txtCurPlan))
			{
				string[] split = this.txtCurPlan.Split(new char[]
				{
					' '
				});
				string newName = "";
				for (int i = 1; i < split.Length; i++)
				{
					newName = newName + split[i] + " ";
				}
				newName = newName.TrimEnd(new char[]
				{
					' '
				});
				if (this.plansAvailable.Contains(newName))
				{
					this.txtOverviewCurPlan.Text = newName;
				}
			}
			else
			{
				this.txtOverviewCurPlan.Text = this.txtCurPlan;
			}
			// The list is rebuilt on every tick, so the earlier selection is restored by index
			// when that index is still in range.
			if (prevIndex >= 0 && prevIndex < this.lstPlans.Items.Count)
			{
				this.lstPlans.SelectedIndex = prevIndex;
			}
		}
		private void txtPlanName_TextChanged(object sender, EventArgs e)
		{
			// Warns once the box reaches its MaxLength, which blocks further typing.
			if (this.txtPlanName.TextLength == this.txtPlanName.MaxLength)
			{
				MessageBox.Show("Please keep plan name length 60 characters or fewer");
			}
		}
		private void button1_Click_1(object sender, EventArgs e)
		{
			base.Close();
		}
	}
}
