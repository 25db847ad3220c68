using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using IoBoard;
using TALVIDEX.VRI;
using TALVIDEX.VRI.ApplicationPlan;
using Xunit;
using Point = TALVIDEX.Common.GIS.Objects.Point;
using static Tests.TestHelpers;

namespace Tests
{
    /// <summary>
    /// The controller program (VRIController.exe: StateMachine over the I/O board, RemoteControl on
    /// TCP 15000) run on the demo pivot, with the board stand-in in here on a pseudo terminal linked
    /// at the /dev/ttyS device of the COM port settings.xml names (root only; a free one, no real
    /// device is touched). The StateMachine is not built in here: under the test host
    /// Assembly.GetEntryAssembly() is null (RtuRouter's constructor needs it).
    /// </summary>
    public class VriControllerTests
    {
        [Fact]
        public void StateMachineOverTheBoardReachesRunningAndSendsThePlansRates()
        {
            using (Rig rig = new Rig())
            {
                Assert.True(WaitFor(() => Request("GET STATDATA") == "STATDATA DemoPivot 3 3 North", 15), rig.Output);

                // All three nodes in the tables, but the running input (IN3) is off: Idle.
                Assert.True(WaitFor(() => Request("GET RUNTIME").StartsWith("RUNTIME Pivot Idle 3 "), 10), rig.Output);
                Thread.Sleep(1000);
                Assert.StartsWith("RUNTIME Pivot Idle ", Request("GET RUNTIME"));

                rig.Board.SetInput(2, 1);
                Assert.True(WaitFor(() => Request("GET RUNTIME").StartsWith("RUNTIME Pivot Running 3 "), 15), rig.Output);

                // The arm points north: the middle node is over the Exclude box.
                int[] expected;
                int duty;
                Expected(rig, "North", out expected, out duty);
                Assert.Equal(0, expected[1]);
                Assert.True(expected[0] > 0 && expected[2] > 0);

                Assert.True(WaitFor(() => rig.RatesAre(expected) && Math.Abs(rig.Board.SpeedDuty - duty) <= 10, 20),
                    "rates " + rig.RatesText() + ", speed " + rig.Board.SpeedDuty + "; expected " + string.Join(" ", expected) + ", speed " + duty);
                Assert.Equal("GPSNODES " + DemoStorage.NodeMacs[2] + " 140", Request("GET GPSNODES"));

                // SIGTERM stops it cleanly; the log has the lines the .vrl import reads.
                Assert.Equal(0, rig.Stop());
                string[] log = File.ReadAllLines(Path.Combine(rig.Storage, "VRIController.vrl"));
                Assert.Contains(log, l => System.Text.RegularExpressions.Regex.IsMatch(l, @"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d\.\d{3} SprinklerValues: " + expected[0] + "," + expected[1] + "," + expected[2] + ","));
                Assert.Contains(log, l => l.EndsWith(" VRIController stopping"));
            }
        }

        [Fact]
        public void RemoteControlAnswersAndChangesAndExtractsPlans()
        {
            using (Rig rig = new Rig())
            {
                rig.Board.SetInput(2, 1);
                Assert.True(WaitFor(() => Request("GET RUNTIME").StartsWith("RUNTIME Pivot Running "), 15), rig.Output);

                // Six fields, as LorviRex's status view splits them.
                string[] runtime = Request("GET RUNTIME").Split(' ');
                Assert.Equal(new[] { "RUNTIME", "Pivot", "Running", "3" }, runtime.Take(4).ToArray());
                Assert.Equal(6, runtime.Length);

                Assert.Equal("CHANGEPLAN UNKNOWN", Request("SET CHANGEPLAN Nowhere"));
                Assert.Equal("CHANGEPLAN OK", Request("SET CHANGEPLAN South"));
                Assert.True(WaitFor(() => Request("GET STATDATA") == "STATDATA DemoPivot 3 3 South", 10));

                // The new plan's rates reach the nodes once the machine is running again.
                int[] expected;
                int duty;
                Expected(rig, "South", out expected, out duty);
                Assert.True(WaitFor(() => rig.RatesAre(expected), 20),
                    "rates " + rig.RatesText() + "; expected " + string.Join(" ", expected));

                // A plan zip put in Plans (as LorviRex's direct upload does by FTP) is extracted.
                DirectoryInfo source = Directory.CreateDirectory(Path.Combine(rig.Storage, "upload", "East"));
                DemoStorage.WritePlan(source, 5, false);
                string zip = Path.Combine(rig.Storage, "Plans", "East.zip");
                new FastZip().CreateZip(zip, source.FullName, true, null);

                Assert.Equal("FINDEXTRACTPLANS OK", Request("SET FINDEXTRACTPLANS"));
                Assert.True(File.Exists(Path.Combine(rig.Storage, "Plans", "East", "plan.geojson")));
                Assert.False(File.Exists(zip));
                Assert.Equal("PLANSAVAILABLE East,Manual Mode,North,South,", SortedPlans(Request("GET PLANSAVAILABLE")));
            }
        }

        [Fact]
        public void ADefinitionThatCannotBeAppliedGivesWayToItsBackup()
        {
            // A new definition whose sprinklers name no group fails half way, after its name: the
            // controller loads the backup the save kept.
            using (Rig rig = new Rig(storage =>
            {
                string path = Path.Combine(storage, "Plans", "definition.vridef");
                string json = Encoding.ASCII.GetString(TALVIDEX.Common.Utilities.GetZippedFileContents(path, "definition.json"));
                json = System.Text.RegularExpressions.Regex.Replace(json.Replace("\"DemoPivot\"", "\"Broken\""), "\"sequence\":\"[^\"]*\"", "\"sequence\":\"\"");
                byte[] bytes = TALVIDEX.Common.Utilities.GetBytesForZippedFile("definition.json", json);
                bytes[0] = (byte)'S';
                TALVIDEX.Common.Utilities.WriteSafelyToFile(path, bytes, true);
            }))
            {
                Assert.True(WaitFor(() => Request("GET STATDATA") == "STATDATA DemoPivot 3 3 North", 15), rig.Output);
            }
        }

        /// <summary>
        /// The node duties and the speed duty the rate engine gives for the arm pointing north (as
        /// the board holds it) under the plan.
        /// </summary>
        private static void Expected(Rig rig, string planName, out int[] values, out int duty)
        {
            Irrigator ir = DemoStorage.MakeIrrigator();
            Assert.True(ir.ChangePlan(new JsonApplicationPlan(new DirectoryInfo(Path.Combine(rig.Storage, "Plans", planName)))));

            Point a = new Point();
            a.Latitude = DemoStorage.Latitude;
            a.Longitude = DemoStorage.Longitude;
            ir.coordinateSystem.CalculateEastNorth(a);
            ir.runtime.currentAPosition = a;
            ir.runtime.currentBPosition = new Point(a.Easting, a.Northing + DemoStorage.Length);
            ir.runtime.currentAngle = Math.PI / 2;

            Assert.True(ir.CalculateNewRates());
            ir.FindNewSpeed();
            Assert.True(ir.CalculateNewValues());

            values = ir.nodes.Select(n => (int)n.sprinklerGroups[0].ApplicationValue).ToArray();
            duty = (int)Math.Round(ir.runtime.currentBspeed * 10000);
        }

        private static string SortedPlans(string reply)
        {
            string[] parts = reply.Substring("PLANSAVAILABLE ".Length).TrimEnd(',').Split(',');
            return "PLANSAVAILABLE " + string.Join(",", parts.OrderBy(p => p, StringComparer.Ordinal)) + ",";
        }

        /// <summary>
        /// One request on its own connection, as LorviRex sends them; the reply up to the close.
        /// </summary>
        private static string Request(string request)
        {
            DateTime end = DateTime.Now.AddSeconds(5);
            while (true)
            {
                try
                {
                    using (TcpClient client = new TcpClient("127.0.0.1", 15000))
                    {
                        NetworkStream stream = client.GetStream();
                        stream.ReadTimeout = 3000;
                        byte[] data = Encoding.ASCII.GetBytes(request);
                        stream.Write(data, 0, data.Length);

                        MemoryStream reply = new MemoryStream();
                        byte[] buffer = new byte[256];
                        int n;
                        while ((n = stream.Read(buffer, 0, buffer.Length)) > 0)
                        {
                            reply.Write(buffer, 0, n);
                        }
                        return Encoding.ASCII.GetString(reply.ToArray());
                    }
                }
                catch (SocketException)
                {
                    // The program may not be listening yet.
                    if (DateTime.Now > end)
                    {
                        throw new TimeoutException("No answer on TCP 15000 to " + request);
                    }
                    Thread.Sleep(100);
                }
            }
        }

        /// <summary>
        /// The demo storage, the board stand-in (arm held still, pointing north) and the controller
        /// program started on them.
        /// </summary>
        private sealed class Rig : IDisposable
        {
            public readonly string Storage;
            public readonly Board Board;
            private readonly PseudoTerminal pty;
            private readonly Process controller;
            private readonly StringBuilder output = new StringBuilder();

            public Rig(Action<string> beforeStart = null)
            {
                Storage = Path.Combine(Path.GetTempPath(), "vricontroller" + Guid.NewGuid().ToString("N"));

                // The first COM port from 200 whose /dev/ttyS is no device; the pivot panel's COM99
                // is no device either, and no FieldNET server answers.
                int com = 200;
                while (File.Exists("/dev/ttyS" + (com - 1)) || Directory.Exists("/dev/ttyS" + (com - 1)))
                {
                    com++;
                }
                DemoStorage.Write(Storage, com, 99, FreePort(), FreePort());

                pty = new PseudoTerminal();
                pty.Link("/dev/ttyS" + (com - 1));
                Board = new Board(pty, IoBoard.Program.ReadDefinition(Storage), 90, 0);
                Board.Start();
                if (beforeStart != null)
                {
                    beforeStart(Storage);
                }

                ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + new Uri(typeof(VRIController.Program).Assembly.CodeBase).LocalPath + "\" \"" + Storage + "\"");
                start.UseShellExecute = false;
                start.RedirectStandardOutput = true;
                start.RedirectStandardError = true;
                start.EnvironmentVariables["MONO_IOMAP"] = "all";
                controller = Process.Start(start);
                controller.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                controller.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
                controller.BeginOutputReadLine();
                controller.BeginErrorReadLine();
            }

            /// <summary>
            /// SIGTERM, as a service manager stops it; its exit code (-1 when it did not stop).
            /// </summary>
            public int Stop()
            {
                Process.Start("kill", "-TERM " + controller.Id).WaitForExit();
                if (!controller.WaitForExit(10000))
                {
                    return -1;
                }
                controller.WaitForExit();
                return controller.ExitCode;
            }

            /// <summary>
            /// What the program printed so far.
            /// </summary>
            public string Output
            {
                get
                {
                    lock (output)
                    {
                        return output.ToString();
                    }
                }
            }

            public bool RatesAre(int[] expected)
            {
                for (int i = 0; i < expected.Length; i++)
                {
                    ushort[] rates = Board.GetRates(DemoStorage.NodeMacs[i]);
                    if (rates == null || Math.Abs(rates[0] - expected[i]) > 10)
                    {
                        return false;
                    }
                }
                return true;
            }

            public string RatesText()
            {
                return string.Join(" ", DemoStorage.NodeMacs.Select(m => Board.GetRates(m) == null ? "-" : Board.GetRates(m)[0].ToString()));
            }

            public void Dispose()
            {
                if (!controller.HasExited && Stop() == -1)
                {
                    controller.Kill();
                }
                Board.Dispose();
                pty.Dispose();
                try
                {
                    Directory.Delete(Storage, true);
                }
                catch (IOException)
                {
                }
            }
        }
    }
}
