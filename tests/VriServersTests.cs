using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using IoBoard;
using Newtonsoft.Json.Linq;
using Xunit;
using static Tests.TestHelpers;

namespace Tests
{
    /// <summary>
    /// The controller program (VRIController.exe) on the demo pivot, with the stand-in programs of
    /// stubs/ (built with the solution) on 127.0.0.1, free ports and pseudo terminals linked at free
    /// /dev/ttyS devices (root only): the I/O board, the FieldNET API, the FieldNET RTU server and
    /// the pivot panel. The demo's settings.xml points the controller at them; its definition names
    /// no FieldNET server of its own.
    /// </summary>
    public class VriServersTests
    {
        [Fact]
        public void StatusUpdatesAndTheDefinitionReachFieldNETAndAQueuedCommandRuns()
        {
            using (Rig rig = new Rig())
            {
                Assert.True(WaitFor(() => Request("GET STATDATA") == "STATDATA DemoPivot 3 3 North", 20), rig.Output);
                rig.Api.Send("SWITCH_PLAN plan_name=South");

                Assert.True(WaitFor(() => Request("GET STATDATA") == "STATDATA DemoPivot 3 3 South", 30), rig.Output);

                // The updates report the new plan; the first regular one also sends the definition.
                string status = Path.Combine(rig.Store, "status.jsonl");
                Assert.True(WaitFor(() => File.Exists(status) && File.ReadLines(status).Any(l => l.Contains("\"plan_name\":\"South\"")), 30), rig.Output);
                Assert.True(rig.Api.WaitFor(l => l.Contains("stored definition.json"), 30), rig.Output);
                JObject sent = JObject.Parse(File.ReadAllText(Path.Combine(rig.Store, "definition.json")));
                Assert.Equal("DemoPivot", (string)sent["name"]);
                Assert.Equal("127.0.0.1", (string)sent["fieldnet_server"]["domain"]);
            }
        }

        [Fact]
        public void RouterFindsThePanelAndTunnelsItToTheRtuServer()
        {
            using (Rig rig = new Rig())
            {
                // Autodetected: the panel driver reads the status block; the router has connected.
                Assert.True(rig.Panel.WaitFor(l => l.Contains("received read of 13 bytes at 0100"), 20), rig.Output);
                Assert.True(rig.Rtu.WaitFor(l => l.Contains(" 0006 (connect)"), 10), rig.Output);

                // The panel's own bytes go up; a write from the server goes down and its answer up.
                rig.Panel.Send("send HELLO");
                Assert.True(rig.Rtu.WaitFor(l => l.Contains(" 0004 (panel data) HELLO\\r\\n"), 10), rig.Output);
                rig.Rtu.Send("write 0200 BEEF");
                Assert.True(rig.Rtu.WaitFor(l => l.Contains(" 0004 (panel data) /020000000200\\r"), 10), rig.Output);
            }

            // The router's link, once disconnected, stays closed.
            TcpListener server = new TcpListener(System.Net.IPAddress.Loopback, 0);
            server.Start();
            TALVIDEX.VRI.SocketClient link = new TALVIDEX.VRI.SocketClient();
            link.Connect("127.0.0.1", ((System.Net.IPEndPoint)server.LocalEndpoint).Port);
            using (Socket accepted = server.AcceptSocket())
            {
                Assert.True(WaitFor(() => link.IsConnected, 5));
                link.Disconnect();
                Thread.Sleep(4500);
                Assert.False(server.Pending());
            }
            link.Dispose();
            server.Stop();
        }

        /// <summary>
        /// One request to RemoteControl (TCP 15000) on its own connection; the reply up to the close.
        /// </summary>
        private static string Request(string request)
        {
            using (TcpClient client = new TcpClient("127.0.0.1", 15000))
            {
                NetworkStream stream = client.GetStream();
                stream.ReadTimeout = 3000;
                byte[] data = Encoding.ASCII.GetBytes(request);
                stream.Write(data, 0, data.Length);
                return new StreamReader(stream, Encoding.ASCII).ReadToEnd();
            }
        }

        /// <summary>
        /// The demo storage and the stand-ins, then the controller started on them; all stopped by
        /// Dispose.
        /// </summary>
        private sealed class Rig : IDisposable
        {
            public readonly string Storage = Path.Combine(Path.GetTempPath(), "vristorage" + Guid.NewGuid().ToString("N"));
            public readonly string Store = Path.Combine(Path.GetTempPath(), "fieldnetapi" + Guid.NewGuid().ToString("N"));
            public readonly StandIn Api, Rtu, Panel;
            private readonly string panelLink;
            private readonly List<StandIn> started = new List<StandIn>();

            public Rig()
            {
                int com = FreeCom(200);
                int panelCom = FreeCom(com + 1);
                int apiPort = FreePort();
                int rtuPort = FreePort();
                panelLink = "/dev/ttyS" + (panelCom - 1);
                DemoStorage.Write(Storage, com, panelCom, apiPort, rtuPort);

                try
                {
                    Api = Start(Stub("FieldNetApi"), apiPort + " \"" + Store + "\"", "FieldNET API stand-in on");
                    Rtu = Start(Stub("FieldNetRtuServer"), rtuPort.ToString(), "listening on");
                    Panel = Start(Stub("PivotPanel"), panelLink, "pivot panel stand-in on");
                    Start(Exe(typeof(IoBoard.Program)), "/dev/ttyS" + (com - 1) + " \"" + Storage + "\" --time-scale 0", "I/O board stand-in on");
                    Start(Exe(typeof(VRIController.Program)), "\"" + Storage + "\"", null);
                }
                catch
                {
                    Dispose();
                    throw;
                }
            }

            private StandIn Start(string exe, string arguments, string ready)
            {
                StandIn s = new StandIn(exe, arguments);
                started.Add(s);
                Assert.True(ready == null || s.WaitFor(l => l.Contains(ready), 10), Output);
                return s;
            }

            /// <summary>
            /// What every program printed, in start order.
            /// </summary>
            public string Output
            {
                get { return string.Join("\n", started.Select(s => s.Output)); }
            }

            public void Dispose()
            {
                // The controller first, then the stand-ins, each by SIGTERM.
                for (int i = started.Count - 1; i >= 0; i--)
                {
                    started[i].Dispose();
                }
                // The panel stand-in leaves its link.
                File.Delete(panelLink);
                foreach (string dir in new[] { Storage, Store })
                {
                    if (Directory.Exists(dir))
                    {
                        Directory.Delete(dir, true);
                    }
                }
            }

            private static int FreeCom(int from)
            {
                while (File.Exists("/dev/ttyS" + (from - 1)) || Directory.Exists("/dev/ttyS" + (from - 1)))
                {
                    from++;
                }
                return from;
            }

            private static string Exe(Type type)
            {
                return new Uri(type.Assembly.CodeBase).LocalPath;
            }

            /// <summary>
            /// tests/bin/configuration/net48 -> stubs/name/bin/configuration/net48/name.exe
            /// </summary>
            private static string Stub(string name)
            {
                DirectoryInfo output = new FileInfo(Exe(typeof(Rig))).Directory;
                string root = output.Parent.Parent.Parent.Parent.FullName;
                return Path.Combine(root, "stubs", name, "bin", output.Parent.Name, "net48", name + ".exe");
            }
        }

        /// <summary>
        /// A program run under mono: its stdin to send, its output lines kept.
        /// </summary>
        private sealed class StandIn : IDisposable
        {
            private readonly Process process;
            private readonly List<string> lines = new List<string>();

            public StandIn(string exe, string arguments)
            {
                ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + arguments);
                psi.UseShellExecute = false;
                psi.RedirectStandardInput = true;
                psi.RedirectStandardOutput = true;
                psi.RedirectStandardError = true;
                psi.EnvironmentVariables["MONO_IOMAP"] = "all";
                process = Process.Start(psi);
                DataReceivedEventHandler keep = (s, e) =>
                {
                    lock (lines)
                    {
                        lines.Add(e.Data);
                    }
                };
                process.OutputDataReceived += keep;
                process.ErrorDataReceived += keep;
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
            }

            public string Output
            {
                get
                {
                    lock (lines)
                    {
                        return Path.GetFileName(process.StartInfo.Arguments.Split('"')[1]) + ":\n" + string.Join("\n", lines);
                    }
                }
            }

            public void Send(string line)
            {
                process.StandardInput.WriteLine(line);
                process.StandardInput.Flush();
            }

            /// <summary>
            /// True once a line of the output meets the condition (false after the time).
            /// </summary>
            public bool WaitFor(Func<string, bool> condition, int seconds)
            {
                return TestHelpers.WaitFor(() =>
                {
                    lock (lines)
                    {
                        return lines.Any(l => l != null && condition(l));
                    }
                }, seconds);
            }

            public void Dispose()
            {
                if (!process.HasExited)
                {
                    Process.Start("kill", "-TERM " + process.Id).WaitForExit();
                    if (!process.WaitForExit(10000))
                    {
                        process.Kill();
                    }
                }
                process.WaitForExit();
                process.Dispose();
            }
        }
    }
}
