/*
 * UI tests that drive the planning program's main form and its VRI plan dialogs through
 * MainFormHarness.RunUi, with one callback working on the main form and another inspecting each
 * dialog that appears. The tests share results with their assertions through captured locals set
 * inside those callbacks and checked after RunUi returns. Two tests skip the file and upload
 * prompts by filling a calculation job by hand and wiring it to the upload dialog's private
 * handlers. The last test runs a pyftpdlib server from a Python script and a TCP listener standing
 * in for the controller, so the plan can travel end to end.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Aga.Controls.Tree;
using LorviRex;
using LorviRex.Layers;
using LorviRex.Tree;
using TALVIDEX.Common;
using TALVIDEX.Common.GIS;
using TALVIDEX.VRI;
using TALVIDEX.VRI.ApplicationPlan;
using Xunit;
using GisPoint = TALVIDEX.Common.GIS.Objects.Point;
using static Tests.MainFormHarness;
using static Tests.TestHelpers;

namespace Tests
{
    public class VriUiTests
    {
        /// <summary>
        /// Binds a delegate of the given type to an instance method of owner found by name, so that
        /// dialog handlers the tests cannot name directly can be handed to a calculation job; a
        /// wrong name or signature throws here rather than when the job calls it.
        /// </summary>
        private static Delegate Method(object owner, string name, Type delegateType)
        {
            return Delegate.CreateDelegate(delegateType, owner, name);
        }

        [Fact]
        public void NewIrrigationLayerShowsInVriModeAndItsRateTableEditSetsThePlanRate()
        {
            // These stay null or false unless the callbacks reach the step that sets them, so a
            // dialog that never opened shows up as a failed assertion after RunUi.
            IrrigatorLayer layer = null;
            GisPoint centre = null;
            List<string> vriTree = null, shownRates = null;
            object reopened = null;
            bool calcDialogFor = false;
            RunUi(() => new frmMain(), main =>
            {
                frmMain form = (frmMain)main;
                Click(form, "mnuFileNewProject");
                CanterburyProject(Field<DeviceInfo>(form, "di"), out centre);
                Click(form, "mnuNewIrrigation");
                layer = (IrrigatorLayer)form.currentLayer;
                // A new irrigation layer must hold exactly two child nodes, its application layer
                // and then its avoid layer, in that order.
                Assert.Equal(new[] { layer.ApplicationLayer, layer.AvoidLayer }, ((LayerTreeNode)form.currentNode.Tag).Nodes.Cast<LayerTreeNode>().Select(n => n.Layer));
                // The 60 given here is the rate the table dialog is expected to list as "60 x1".
                MakePivot(layer, layer.GetIrrigator(0), centre, 60);

                Click(form, "tsVRIMode");
                var tree = Field<TreeViewAdv>(form, "layers");
                Assert.True(Field<ToolStrip>(form, "toolstripVRI").Visible);
                vriTree = new List<string>();
                // Records each top-level node as "LayerType:child names", so the outer assertion
                // can check that VRI mode lists only the irrigator layer with its two children.
                foreach (LayerTreeNode nd in ((TreeModel)tree.Model).Nodes)
                    vriTree.Add(nd.Layer.LayerType + ":" + string.Join(",", nd.Nodes.Cast<LayerTreeNode>().Select(c => c.Layer.Name)));
                Assert.Same(layer, form.currentLayer);

                // A double click on the irrigator's row opens its machine again.
                Point at = Point.Empty;
                // Scans the tree downwards at x = 20 for the first pixel row holding the selected
                // node, then aims 2 pixels lower so that the click lands inside that row.
                for (int y = 0; y < tree.Height && at == Point.Empty; y++)
                    if (tree.GetNodeAt(new Point(20, y)) == tree.SelectedNode)
                        at = new Point(20, y + 2);
                // The handler is private, so it is invoked by reflection with a two-click
                // left-button event at the found point rather than through a real double click.
                typeof(frmMain).GetMethod("layers_MouseDoubleClick", BindingFlags.NonPublic | BindingFlags.Instance)
                    .Invoke(form, new object[] { tree, new MouseEventArgs(MouseButtons.Left, 2, at.X, at.Y, 0) });

                Click(form, "tsVRIRateTable");
                Click(form, "tsVRIcalcApplication");
                Click(form, "tsEditMode");
                // Going back to edit mode must restore the editor's own layer model in the tree
                // and keep the same layer selected.
                Assert.Same(Field<TreeModel>(form, "layerModel"), tree.Model);
                Assert.Same(layer, form.currentLayer);
            }, dialog =>
            {
                // An irrigator dialog also opens during mnuNewIrrigation, while layer is still
                // null, so only the later one, opened by the double click, is recorded.
                if (dialog is frmIrrigator && layer != null)
                {
                    reopened = Field<Irrigator>(dialog, "ir");
                    return false;
                }
                if (dialog is frmVRIRatesTable)
                {
                    DataGridView grid = Field<DataGridView>(dialog, "grid");
                    // Each row reads as "value xcount" from its first two cells; the value of the
                    // first row is then set to 80 and confirmed, and the outer assertion expects
                    // polygon 0 of the application layer to carry 80.
                    shownRates = grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + " x" + r.Cells[1].Value).ToList();
                    grid.Rows[0].Cells[0].Value = "80";
                    Field<Button>(dialog, "btnOK").PerformClick();
                    return true;
                }
                if (dialog is frmUploadVRIPlan)
                    calcDialogFor = Field<IrrigatorLayer>(dialog, "irLayer") == layer;
                return false;
            });

            Assert.Equal(new[] { "IrrigatorLayer:" + layer.ApplicationLayer.Name + "," + layer.AvoidLayer.Name }, vriTree);
            Assert.Same(layer.GetIrrigator(0), reopened);
            Assert.Equal(new[] { "60 x1" }, shownRates);
            Assert.True(calcDialogFor);
            Assert.Equal(80, layer.ApplicationLayer.GetPolygon(0).dValue);
        }

        [Fact]
        public void NewIrrigationLayersExportedDefinitionHasItsAPosition()
        {
            GisPoint expected = null;
            Definition definition = new Definition();
            RunUi(() => new frmMain(), main =>
            {
                frmMain form = (frmMain)main;
                Click(form, "mnuFileNewProject");
                Click(form, "mnuNewIrrigation");
                Irrigator ir = ((IrrigatorLayer)form.currentLayer).GetIrrigator(0);
                // As the irrigator dialog's Export Definition makes it.
                definition.LoadFromIrrigator(ir);
                DeviceInfo di = Field<DeviceInfo>(form, "di");
                GisPoint a = ir.runtime.currentAPosition;
                // The expected A position is the irrigator's runtime position, converted from the
                // project's coordinate system to WGS84 latitude and longitude.
                expected = Functions.recalcLatLonWGS84(new GisPoint(a.Easting, a.Northing), di.coordSystem, di.version);
            });
            // A nonzero latitude keeps an unset, all-zero position from passing the comparisons,
            // which are made to 9 decimal places.
            Assert.NotEqual(0, expected.Latitude);
            Assert.Equal(expected.Latitude, definition.DefaultAposition.latitude, 9);
            Assert.Equal(expected.Longitude, definition.DefaultAposition.longitude, 9);
        }

        [Fact]
        public void CalculateWithoutAnIrrigatorOpensNoPlanDialog()
        {
            var seen = new List<string>();
            RunUi(() => new frmMain(), main =>
            {
                frmMain form = (frmMain)main;
                Click(form, "mnuFileNewProject");
                Click(form, "mnuNewIrrigation");
                IrrigatorLayer layer = (IrrigatorLayer)form.currentLayer;
                // The irrigator dialog added its machine; a layer can lose it (undo, clear).
                layer.Clear();
                Click(form, "tsVRIMode");
                Click(form, "tsVRIcalcApplication");
            }, dialog =>
            {
                // A message box (Mono's MessageBoxForm) by its text.
                seen.Add(dialog.GetType().Name == "MessageBoxForm" ? Field<string>(dialog, "msgbox_text") : dialog.GetType().Name);
                return false;
            });
            // The user is told how to define one instead.
            Assert.Equal(new[] { "frmIrrigator", "The layer has no irrigator: double-click it to define one" }, seen);
        }

        [Fact]
        public void PlanSavedToDiskLoadsBackThroughJsonApplicationPlan()
        {
            IrrigatorLayer layer = PivotLayer(45, out _);
            string dir = NewTempDir();
            string vri = Path.Combine(dir, "North.vri");
            int progress = -1;
            RunUi(null, main =>
            {
                // What Save to Disk runs once its file is chosen: the calculation with its progress,
                // then the zipped plan.
                var upload = new frmUploadVRIPlan(layer);
                upload.Show();
                // The file prompt is skipped, so the dialog's private target path is set directly
                // by reflection.
                typeof(frmUploadVRIPlan).GetField("savePath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(upload, vri);
                var job = new IrrigatorLayer.calcAppMapThreadObject();
                job.savePath = Path.Combine(dir, "work", "North") + "\\";
                job.enableProgressImage = true;
                // Progress and completion go to the dialog's own handlers, the same ones a real
                // Save to Disk would use.
                job.progressUpdate = (IrrigatorLayer.progressUpdate)Method(upload, "updateProgressCalc", typeof(IrrigatorLayer.progressUpdate));
                job.callback = (Action<string>)Method(upload, "finishSaveCallback", typeof(Action<string>));
                layer.calculateApplicationMapThreaded(job);
                // The bar is read straight after the calculation call, and the outer assertion
                // expects it at 100.
                progress = Field<ProgressBar>(upload, "progressCalc").Value;
                upload.Close();
            });

            Assert.Equal(100, progress);
            Assert.Equal((byte)'Q', File.ReadAllBytes(vri)[0]);
            string outDir = Path.Combine(dir, "North");
            Utilities.ExtractZipFile(vri, outDir, "");
            JsonApplicationPlan plan = new JsonApplicationPlan(new DirectoryInfo(outDir));
            Assert.True(plan.Load());
            Assert.Equal(ApplicationType.VRI_Percent_Based, plan.ApplicationType);
            // The centre of the plan's bounds must fall in the zone named "east" at depth 45,
            // while a point 50 units left of minX lies outside the plan and reads as -1.
            double middleX = (plan.plan.bounds.minX + plan.plan.bounds.maxX) / 2, middleY = (plan.plan.bounds.minY + plan.plan.bounds.maxY) / 2;
            Assert.Equal(45, plan.GetDepth(new GisPoint(middleX, middleY)));
            Assert.Equal("east", plan.GetName(new GisPoint(middleX, middleY)));
            Assert.Equal(-1, plan.GetDepth(new GisPoint(plan.plan.bounds.minX - 50, middleY)));
        }

        [Fact]
        public void DirectUploadLandsThePlanOnTheControllersFtpServer()
        {
            string home = NewTempDir();
            Directory.CreateDirectory(Path.Combine(home, "Plans"));
            // tests/ftp_any_login.py, found above the test binaries.
            string script = AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(script, "ftp_any_login.py")))
                script = Path.GetDirectoryName(script.TrimEnd('/'));
            // The script gets the FTP home folder and port 0, and prints the port it actually took
            // as its first line of standard output.
            ProcessStartInfo psi = new ProcessStartInfo("/usr/bin/python3", "\"" + Path.Combine(script, "ftp_any_login.py") + "\" \"" + home + "\" 0");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.RedirectStandardError = true;
            Process ftp = Process.Start(psi);

            // The controller's RemoteControl, as far as the upload asks it: one request a connection.
            TcpListener controller = new TcpListener(IPAddress.Loopback, 0);
            controller.Start();
            var requests = new List<string>();
            var answering = new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        using (TcpClient c = controller.AcceptTcpClient())
                        {
                            byte[] buf = new byte[256];
                            // A single read of up to 256 bytes is taken as the whole request,
                            // since each connection carries one request.
                            string request = Encoding.ASCII.GetString(buf, 0, c.GetStream().Read(buf, 0, buf.Length));
                            lock (requests)
                                requests.Add(request);
                            // "GET PLANSAVAILABLE" gets the list "North,", and any other request
                            // is echoed from its fifth character with " OK" appended, so "SET X"
                            // is answered with "X OK".
                            byte[] reply = Encoding.ASCII.GetBytes(request == "GET PLANSAVAILABLE" ? "PLANSAVAILABLE North," : request.Substring(4) + " OK");
                            c.GetStream().Write(reply, 0, reply.Length);
                        }
                    }
                }
                catch (Exception) { }
            });
            // As a background thread, it cannot keep the test process alive after the test ends.
            answering.IsBackground = true;
            answering.Start();
            try
            {
                var ftpErrors = new StringBuilder();
                // The FTP server writes its transfer log to standard error, and the stored check
                // below searches that log for the completed STOR line.
                ftp.ErrorDataReceived += (s, e) => { lock (ftpErrors) ftpErrors.AppendLine(e.Data); };
                ftp.BeginErrorReadLine();
                string portLine = ftp.StandardOutput.ReadLine();
                // A null first line means the script exited without ever reporting a port.
                Assert.True(portLine != null, "python3-pyftpdlib is needed for this test");

                IrrigatorLayer layer = PivotLayer(70, out _);
                Irrigator ir = layer.GetIrrigator(0);
                ir.Hostname = "127.0.0.1";
                ir.TcpPort = ((IPEndPoint)controller.LocalEndpoint).Port;
                ir.FtpPort = int.Parse(portLine);
                string zip = Path.Combine(home, "Plans", "South.zip");
                Func<bool> stored = () => { lock (ftpErrors) return ftpErrors.ToString().Contains("STOR " + zip + " completed=1"); };
                RunUi(null, main =>
                {
                    // What Upload Directly runs once the controller answered: the calculation,
                    // then the zip sent by FTP to the controller's Plans folder.
                    var upload = new frmUploadVRIPlan(layer);
                    upload.Show();
                    var job = new IrrigatorLayer.calcAppMapThreadObject();
                    job.savePath = Path.Combine(NewTempDir(), "South") + "\\";
                    job.callback = (Action<string>)Method(upload, "finishUploadDirect", typeof(Action<string>));
                    layer.calculateApplicationMapThreaded(job);
                    // The transfer runs on in the background until the server has the file.
                    Stopwatch sw = Stopwatch.StartNew();
                    // Keeps pumping the UI message loop for up to 30 seconds, because the transfer
                    // finishes in the background while this callback still holds the UI thread.
                    while (sw.ElapsedMilliseconds < 30000 && !stored())
                    {
                        Application.DoEvents();
                        Thread.Sleep(50);
                    }
                    // With no controller answering, nothing is sent and the dialog says so.
                    TcpListener gone = new TcpListener(IPAddress.Loopback, 0);
                    gone.Start();
                    ir.TcpPort = ((IPEndPoint)gone.LocalEndpoint).Port;
                    gone.Stop();
                    job.callback(job.savePath);
                    Assert.Equal("Upload Failed", Field<string>(upload, "eventsText"));
                    upload.Close();
                });

                Assert.True(stored(), "the server did not store the plan: " + ftpErrors);
                // The upload must ask the controller which plans it has before it sends anything.
                Assert.Equal("GET PLANSAVAILABLE", requests[0]);
                string outDir = Path.Combine(home, "South");
                Utilities.ExtractZipFile(zip, outDir, "");
                Assert.True(new JsonApplicationPlan(new DirectoryInfo(outDir)).Load());
            }
            finally
            {
                controller.Stop();
                // Kills the FTP server if it is still running, then waits so its process has ended
                // before the test returns.
                if (!ftp.HasExited)
                    ftp.Kill();
                ftp.WaitForExit();
            }
        }
    }
}
