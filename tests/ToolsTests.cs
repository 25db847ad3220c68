/*
 * Tests main window tools that need something outside the program: page setup against a private
 * CUPS scheduler, the unit options against saved settings, GPS download, and the licence client
 * against a separate server process. Each test runs the window through MainFormHarness.RunMainForm
 * with a job and a dialog handler that answers only the dialog it recognises and returns false for
 * the rest. PrivateCups and LicenceServerProcess start their process in the constructor, wait
 * until it answers, and stop it in Dispose, so they wrap the window run in using blocks.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Aga.Controls.Tree;
using LorviRex;
using LorviRex.Layers;
using LorviRex.Tree;
using TALVIDEX.Common.GIS;
using TALVIDEX.Units;
using Waymex.Gps;
using Xunit;
using Point = TALVIDEX.Common.GIS.Objects.Point;
using static Tests.MainFormHarness;
using static Tests.TestHelpers;

namespace Tests
{
    public class ToolsTests
    {
        /// <summary>
        /// Searches the dialog's whole control tree by name; Single throws unless exactly one
        /// control has that name.
        /// </summary>
        private static T Find<T>(Form dialog, string name) where T : Control
        {
            return (T)dialog.Controls.Find(name, true).Single();
        }

        [Fact]
        public void PageSetupWithNewMarginsAndLandscapeChangesPrintRatio()
        {
            double before = 0, after = 0;
            bool landscape = false;
            System.Drawing.Printing.Margins margins = null;
            // The scheduler runs for the whole window run, so that page setup has a printer to
            // work with.
            using (new PrivateCups())
            {
                RunMainForm(form =>
                {
                    Click(form, "mnuFileNewProject");
                    before = form.printRatio;
                    Click(form, "mnuFilePageSetup");
                    after = form.printRatio;
                    landscape = form.printLandscape;
                    margins = Field<System.Drawing.Printing.PrintDocument>(form, "printDocument").DefaultPageSettings.Margins;
                }, dialog =>
                {
                    // Only the dialog titled Page Setup is answered here.
                    if (dialog.Text != "Page Setup")
                        return false;
                    // A left margin of 5 and landscape are set before the dialog's accept button
                    // is pressed.
                    Find<TextBox>(dialog, "textbox_left").Text = "5";
                    Find<RadioButton>(dialog, "radio_landscape").Checked = true;
                    dialog.AcceptButton.PerformClick();
                    return true;
                });
            }

            // 5 mm is 20 hundredths of an inch; the printable area reads as empty under Mono.
            Assert.InRange(margins.Left, 19, 20);
            Assert.True(landscape);
            Assert.Equal(1.0, before);
            // printRatio must equal the horizontal margins over the vertical ones; e.g. 20 left
            // and right with 100 top and bottom gives 40 / 200 = 0.2.
            Assert.Equal((double)(margins.Left + margins.Right) / (margins.Top + margins.Bottom), after, 6);
        }

        [Fact]
        public void OptionsInFeetMakeThePropertyGridShowFeet()
        {
            LorviRex.Properties.Settings s = LorviRex.Properties.Settings.Default;
            // Reload reads the saved unit so that the finally block can save it back even when the
            // run fails.
            s.Reload();
            UnitConverter.LengthType length = s.LengthUnit;
            string shownBefore = null, shownAfter = null;
            try
            {
                // Metres are saved before the window starts, so the grid first shows metres.
                s.LengthUnit = UnitConverter.LengthType.ltMetre;
                s.Save();
                RunMainForm(form =>
                {
                    Click(form, "mnuFileNewProject");
                    Click(form, "menuNewPolylineLayer");
                    var line = (PolylineLayer)form.currentLayer;
                    // A line from (0, 0) to (1000, 0) has a TotalLength of 1000 m, and 1000 /
                    // 0.3048 = 3280.84 ft.
                    line.Add(new[] { new Point { Easting = 0, Northing = 0 }, new Point { Easting = 1000, Northing = 0 } }, true, "fence");
                    var grid = Field<PropertyGrid>(form, "propertyGrid1");
                    grid.Refresh();
                    shownBefore = Shown(grid, "TotalLength");
                    Click(form, "mnuEditOptions");
                    // Read from the same grid again after the options dialog has closed with feet
                    // chosen.
                    shownAfter = Shown(grid, "TotalLength");
                }, dialog =>
                {
                    if (!(dialog is frmOptions))
                        return false;
                    Find<RadioButton>(dialog, "rbLengthFeet").Checked = true;
                    Find<Button>(dialog, "btnOK").PerformClick();
                    return true;
                });
            }
            finally
            {
                s.LengthUnit = length;
                s.Save();
            }

            Assert.Equal("1000.00 m", shownBefore);
            Assert.Equal("3280.84 ft", shownAfter);
        }

        // The text the property grid shows for a property of the selected object.
        private static string Shown(PropertyGrid grid, string property)
        {
            GridItem root = grid.SelectedGridItem;
            while (root.Parent != null)
                root = root.Parent;
            Func<GridItem, IEnumerable<GridItem>> all = null;
            // Each item followed by all its descendants; all is assigned null first so the lambda
            // can call itself.
            all = item => new[] { item }.Concat(item.GridItems.Cast<GridItem>().SelectMany(all));
            GridItem found = all(root).First(i => i.PropertyDescriptor != null && i.PropertyDescriptor.Name == property);
            // The descriptor's converter produces the text with its unit, such as "1000.00 m".
            return found.PropertyDescriptor.Converter.ConvertToString(found.Value);
        }

        [Fact]
        public void DownloadFromGpsMakesAPointLayerAndALineLayerOfWhatTheGpsHolds()
        {
            string folder = Path.Combine(Path.GetTempPath(), "gps-" + Guid.NewGuid().ToString("N"));
            // The variable is pointed at a new folder for this test; the finally block puts the
            // old value back and deletes the folder.
            string oldFolder = Environment.GetEnvironmentVariable("WAYMEX_GPS_DIR");
            Environment.SetEnvironmentVariable("WAYMEX_GPS_DIR", folder);
            var layers = new List<Layer>();
            DeviceInfo di = null;
            try
            {
                var gps = new GarminDevice();
                var waypoints = new WaypointCollection();
                waypoints.Add(new Waypoint { Identifier = "TROUGH 1", Latitude = -43.50, Longitude = 172.60, Altitude = 20 });
                waypoints.Add(new Waypoint { Identifier = "GATE", Latitude = -43.51, Longitude = 172.61, Altitude = 21 });
                // Two waypoints and a three-point track are set on the device object before the
                // window downloads.
                gps.SetWaypoints(waypoints);
                var track = new Tracklog { Identifier = "FENCE" };
                track.Trackpoints.Add(new Trackpoint { Latitude = -43.50, Longitude = 172.60, Altitude = 20 });
                track.Trackpoints.Add(new Trackpoint { Latitude = -43.50, Longitude = 172.62, Altitude = 22 });
                track.Trackpoints.Add(new Trackpoint { Latitude = -43.52, Longitude = 172.62, Altitude = 23 });
                gps.SetTrackLog(track);

                RunMainForm(form =>
                {
                    Click(form, "mnuFileNewProject");
                    Click(form, "mnuToolDwnGPS");
                    di = Field<DeviceInfo>(form, "di");
                    var farm = (LayerTreeNode)Field<TreeModel>(form, "layerModel").Nodes[0];
                    // The farm is the first node of the layer model, and its layers are collected
                    // in tree order.
                    layers.AddRange(farm.Nodes.Cast<LayerTreeNode>().Select(n => n.Layer));
                }, dialog =>
                {
                    // Only dialogs with an accept button are answered, by pressing it.
                    if (dialog.AcceptButton == null)
                        return false;
                    dialog.AcceptButton.PerformClick();
                    return true;
                });
            }
            finally
            {
                Environment.SetEnvironmentVariable("WAYMEX_GPS_DIR", oldFolder);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }

            Assert.Equal(2, layers.Count);
            var points = Assert.IsType<PointLayer>(layers[0]);
            var lines = Assert.IsType<PolylineLayer>(layers[1]);
            Assert.Equal("GPS Points", points.Name);
            Assert.Equal("GPS Lines", lines.Name);
            // Waypoints keep their identifiers as names, in order.
            Assert.Equal(new[] { "TROUGH 1", "GATE" }, Enumerable.Range(0, points.PointCount).Select(i => points.GetPoint(i).name));
            Assert.Equal(1, lines.PolylineCount);
            Assert.Equal(3, lines.GetPolyline(0).PointCount);

            // The positions are in the project's grid.
            Point expected = Functions.projectToGrid(-43.51, 172.61, di.coordSystem, di.version);
            Assert.Equal(expected.Easting, points.GetPoint(1).Easting, 3);
            Assert.Equal(expected.Northing, points.GetPoint(1).Northing, 3);
            Assert.Equal(21, points.GetPoint(1).Altitude, 3);
        }

        [Fact]
        public void LicenceClientAgainstTheRefusingServerEndsWithNoLicenses()
        {
            // A port that was free a moment ago, handed to the server process.
            int port = FreePort();
            using (var server = new LicenceServerProcess(port))
            {
                var client = new NetworkClient { Address = "127.0.0.1", Port = port };
                client.GetLicense();
                // Polled for up to 15 s; the server's output goes into the failure message.
                Assert.True(WaitFor(() => client.status == NetworkClient.Status.NoLicenses, 15), "status " + client.status + "\n" + server.Output);
                Assert.False(client.licensed);

                // The window's licence timer asks the same when the licence server is in use, and
                // the window gives the licence back when it closes.
                NetworkClient.Status status = NetworkClient.Status.Licensed;
                RunMainForm(form =>
                {
                    // The private flag is set by reflection and the window's client pointed at
                    // this port, so the timer handler asks this server.
                    typeof(frmMain).GetField("useLicenseServer", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(form, true);
                    NetworkClient cl = Field<NetworkClient>(form, "cl");
                    cl.Port = port;
                    // The tick handler is called directly rather than waiting for the timer.
                    typeof(frmMain).GetMethod("licenseTimer_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                    WaitFor(() => cl.status == NetworkClient.Status.NoLicenses, 15);
                    status = cl.status;
                    Assert.True(Field<DeviceInfo>(form, "di").demo);
                }, dialog => false);
                Assert.Equal(NetworkClient.Status.NoLicenses, status);
                // Waited for, because the server's output is read asynchronously.
                Assert.True(WaitFor(() => server.Output.Contains("CheckIn"), 10), server.Output);
                // Exactly two GetLic requests answered Disable: one from the client made above and
                // one from the window's own client.
                Assert.Equal(2, server.Output.Split('\n').Count(l => l.StartsWith("GetLic,") && l.EndsWith("-> Disable")));
            }
        }

        /// <summary>
        /// The licence server stand-in (stubs/LicenceServer, built beside the tests) on a port.
        /// </summary>
        private sealed class LicenceServerProcess : IDisposable
        {
            private readonly Process process;
            /// <summary>
            /// Output lines are added on the process's reader thread, so every access locks this
            /// list.
            /// </summary>
            private readonly List<string> lines = new List<string>();

            public LicenceServerProcess(int port)
            {
                // tests/bin/configuration/net48 -> stubs/LicenceServer/bin/configuration/net48
                DirectoryInfo output = new FileInfo(new Uri(typeof(ToolsTests).Assembly.CodeBase).LocalPath).Directory;
                // Climbs from net48 through the configuration folder, bin and tests to their
                // parent, and reuses the configuration folder's name in the server's path.
                string root = output.Parent.Parent.Parent.Parent.FullName;
                string exe = Path.Combine(root, "stubs", "LicenceServer", "bin", output.Parent.Name, "net48", "LicenceServer.exe");
                Assert.True(File.Exists(exe), exe + " is not built");

                // Runs the server under mono with the port as its only argument; the path is
                // quoted in case it holds spaces.
                var psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + port);
                psi.UseShellExecute = false;
                psi.RedirectStandardOutput = true;
                process = Process.Start(psi);
                // The handler is attached before BeginOutputReadLine, so no line is missed.
                process.OutputDataReceived += (s, e) => { lock (lines) lines.Add(e.Data); };
                process.BeginOutputReadLine();
                // The constructor returns only after the server prints listening on, and fails
                // after 10 s otherwise.
                Assert.True(WaitFor(() => Output.Contains("listening on"), 10), Output);
            }

            public string Output
            {
                get { lock (lines) return string.Join("\n", lines); }
            }

            public void Dispose()
            {
                // Killed only if still running, then waited for before the handle is released.
                if (!process.HasExited)
                    process.Kill();
                process.WaitForExit();
                process.Dispose();
            }
        }

        /// <summary>
        /// A CUPS scheduler of the test's own (Debian's cups-daemon) with one PostScript printer
        /// writing to /dev/null, so that the program has a printer: Mono prints through CUPS.
        /// Dispose stops it and lets Mono find no printer again.
        /// </summary>
        private sealed class PrivateCups : IDisposable
        {
            private readonly Process cupsd;
            private readonly string root = Path.Combine(Path.GetTempPath(), "cups-" + Guid.NewGuid().ToString("N"));

            public PrivateCups()
            {
                // Fails at once if the cupsd binary is absent.
                Assert.True(File.Exists("/usr/sbin/cupsd"), "the page setup test needs Debian's cups-daemon");
                // Every directory the two configuration files name is made under a new temporary
                // root.
                foreach (string dir in new[] { "ppd", "spool", "cache", "state", "tmp", "log" })
                    Directory.CreateDirectory(Path.Combine(root, dir));
                int port = FreePort();
                // Listens only on loopback at a free port, with browsing off and no authentication
                // required.
                File.WriteAllText(Path.Combine(root, "cupsd.conf"),
                    "Listen 127.0.0.1:" + port + "\nBrowsing Off\nDefaultAuthType None\n<Location />\nOrder allow,deny\nAllow all\n</Location>\n");
                // FileDevice Yes permits the printer's file device URI below.
                File.WriteAllText(Path.Combine(root, "cups-files.conf"), string.Join("\n",
                    "ServerRoot " + root, "RequestRoot " + root + "/spool", "CacheDir " + root + "/cache",
                    "StateDir " + root + "/state", "TempDir " + root + "/tmp", "ServerBin /usr/lib/cups",
                    "DataDir /usr/share/cups", "AccessLog " + root + "/log/access_log", "ErrorLog " + root + "/log/error_log",
                    "PageLog " + root + "/log/page_log", "FileDevice Yes", ""));
                File.WriteAllText(Path.Combine(root, "printers.conf"),
                    "<DefaultPrinter Test>\nDeviceURI file:///dev/null\nState Idle\nAccepting Yes\n</DefaultPrinter>\n");
                // A minimal A4 description: a page of 595 x 842 points with an imageable area of
                // 18 18 577 824, i.e. 18-point margins on each side.
                File.WriteAllText(Path.Combine(root, "ppd", "Test.ppd"), string.Join("\n",
                    "*PPD-Adobe: \"4.3\"", "*FormatVersion: \"4.3\"", "*FileVersion: \"1.0\"", "*LanguageVersion: English",
                    "*LanguageEncoding: ISOLatin1", "*PCFileName: \"TEST.PPD\"", "*Manufacturer: \"Test\"", "*Product: \"(Test)\"",
                    "*ModelName: \"Test Printer\"", "*ShortNickName: \"Test Printer\"", "*NickName: \"Test Printer\"",
                    "*PSVersion: \"(3010.000) 0\"", "*LanguageLevel: \"3\"", "*ColorDevice: True",
                    "*OpenUI *PageSize: PickOne", "*DefaultPageSize: A4", "*PageSize A4/A4: \"<</PageSize[595 842]>>setpagedevice\"",
                    "*CloseUI: *PageSize", "*OpenUI *PageRegion: PickOne", "*DefaultPageRegion: A4",
                    "*PageRegion A4/A4: \"<</PageSize[595 842]>>setpagedevice\"", "*CloseUI: *PageRegion",
                    "*DefaultImageableArea: A4", "*ImageableArea A4/A4: \"18 18 577 824\"",
                    "*DefaultPaperDimension: A4", "*PaperDimension A4/A4: \"595 842\"", ""));

                // -f keeps cupsd in the foreground, so the Process handle is the daemon itself and
                // Kill stops it.
                var psi = new ProcessStartInfo("/usr/sbin/cupsd", "-f -c \"" + root + "/cupsd.conf\" -s \"" + root + "/cups-files.conf\"");
                psi.UseShellExecute = false;
                cupsd = Process.Start(psi);
                // libcups finds the scheduler through CUPS_SERVER (read once by each thread).
                Environment.SetEnvironmentVariable("CUPS_SERVER", "127.0.0.1:" + port);
                // Ready once a TCP connection to the port succeeds within 10 s.
                Assert.True(WaitFor(() =>
                {
                    try
                    {
                        using (new TcpClient("127.0.0.1", port))
                            return true;
                    }
                    catch (SocketException)
                    {
                        return false;
                    }
                }, 10), "cupsd did not start");
            }

            public void Dispose()
            {
                if (!cupsd.HasExited)
                    cupsd.Kill();
                cupsd.WaitForExit();
                cupsd.Dispose();
                // Cleared after the daemon has stopped.
                Environment.SetEnvironmentVariable("CUPS_SERVER", null);
                // Mono keeps the printers it found until it looks again, and the default printer's
                // name for good: both are put back as they were before (none).
                var ui = new Thread(() => { var none = System.Drawing.Printing.PrinterSettings.InstalledPrinters; });
                ui.Start();
                ui.Join();
                Type unix = typeof(System.Drawing.Printing.PrinterSettings).Assembly.GetType("System.Drawing.Printing.PrintingServicesUnix");
                // The default printer's name is reset through the private static field
                // default_printer of PrintingServicesUnix.
                unix.GetField("default_printer", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, "");
                // The temporary root with its configuration, spool and logs is removed last, after
                // the daemon has exited.
                Directory.Delete(root, true);
            }
        }
    }
}
