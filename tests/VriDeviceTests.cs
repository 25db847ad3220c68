using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Management;
using System.Runtime.InteropServices;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using TALVIDEX.VRI;
using TALVIDEX.VRI.RtuRouter;
using Xunit;
using static Tests.TestHelpers;

namespace Tests
{
    public class VriDeviceTests
    {
        private static readonly byte[] NodeMac = { 0x00, 0x13, 0xA2, 0x00, 0x40, 0x8B, 0x2C, 0x11 };

        [Fact]
        public void IoBoardControllerFramesCommandsOnItsSerialPort()
        {
            using (Pty pty = new Pty())
            {
                IoBoardController board = new IoBoardController();
                board.serialPort.CurrentSerialSettings.PortName = pty.SlavePath;
                try
                {
                    Assert.True(board.Initialise());
                    // Initialise asks for the version.
                    Assert.Equal(new byte[] { 0xAA, 0xAA, 0x00, 0x24 }, pty.Read(4));

                    // To a node: COORD_FUNC_SEND, the MAC, then the first len bytes of the payload.
                    board.SendCommandNetwork(NodeMac, new byte[] { 0x40, 0x40, 0x99 }, 2);
                    Assert.Equal(new byte[] { 0xAA, 0xAA, 10, 0x10 }.Concat(NodeMac).Concat(new byte[] { 0x40, 0x40 }).ToArray(), pty.Read(14));

                    board.SendCommandController(0x21, 9, NodeMac.Concat(new byte[] { 0x00 }).ToArray());
                    Assert.Equal(new byte[] { 0xAA, 0xAA, 9, 0x21 }.Concat(NodeMac).Concat(new byte[] { 0x00 }).ToArray(), pty.Read(13));

                    // Speed on OUT8 (pin 15): period 60000 ms, duty 5000 of 10000.
                    board.SetSpeedOutput(IOsettings.OutputList.OUT8);
                    board.SetTravelSpeed(0.5);
                    Assert.Equal(new byte[] { 0xAA, 0xAA, 7, 0x51, 15, 0x00, 0x00, 0xEA, 0x60, 0x13, 0x88 }, pty.Read(11));
                    Assert.Equal(0.5, board.GetTravelSpeed());

                    board.SetEndgun1Output(IOsettings.OutputList.OUT7);
                    board.SetEndGun1(true);
                    Assert.Equal(new byte[] { 0xAA, 0xAA, 2, 0x50, 14, 1 }, pty.Read(6));

                    // Each garbage collection stops the threads with a signal, the port's reader too
                    // (its wait ends early): it goes on listening.
                    for (int i = 0; i < 5; i++)
                    {
                        GC.Collect();
                        Thread.Sleep(20);
                    }

                    // The board's frames come back through the port: an ack for the queue, the version
                    // taken in.
                    pty.Write(new byte[] { 0xAA, 0xAA, 8, 0x35 }.Concat(NodeMac).Concat(new byte[] { 0xAA, 0xAA, 4, 0x37, 1, 2, 0, 7 }).ToArray());
                    Assert.True(WaitFor(() => board.GetDataQueueLength() == 1 && board.GetVersion() == "1.2.0.7", 2));
                    Command ack = board.GetDataQueueNext();
                    Assert.Equal(0x35, ack.command);
                    Assert.Equal(NodeMac, ack.data);
                    Assert.True(board.Available);
                }
                finally
                {
                    board.Dispose();
                }
            }
        }

        [Fact]
        public void IoBoardControllerParsesRepliesSplitAcrossReads()
        {
            IoBoardController board = new IoBoardController();
            board.serialPort.CurrentSerialSettings.PortName = "/nonexistent/tty";   // requests go nowhere

            // 0x91 with 25 bytes (lat, lon, quality, MAC); key bytes inside the data are data.
            byte[] gps = Enumerable.Range(0, 25).Select(i => (byte)(i * 3)).ToArray();
            gps[3] = 0xAA;
            gps[4] = 0xAA;
            byte[] stream = new byte[] { 0x13, 0x00 }                                     // noise
                .Concat(new byte[] { 0xAA, 0xAA, 0x30, 0x35, 0x01 })                        // len 48 > 8: no frame
                .Concat(new byte[] { 0xAA, 0xAA, 25, 0x91 }).Concat(gps)
                .Concat(new byte[] { 0xAA, 0xAA, 2, 0x40, 3, 1 })                           // IN4 is on
                .Concat(new byte[] { 0xAA, 0xAA, 3, 0x48, 3, 0x07, 0xD0 })                  // AN0: 2000 mV
                .Concat(new byte[] { 0xAA, 0xAA, 3, 0x85, 0x01, 0x2C, 0x07 })
                .ToArray();

            int[] cuts = { 3, 4, 9, 20, 37, 41, stream.Length };
            int from = 0;
            foreach (int cut in cuts)
            {
                board.SerialDataReceived(null, new SerialDataEventArgs(stream.Skip(from).Take(cut - from).ToArray()));
                from = cut;
            }

            Assert.Equal(2, board.GetDataQueueLength());
            Command first = board.GetDataQueueNext();
            Assert.Equal(0x91, first.command);
            Assert.Equal(gps, first.data);
            Command second = board.GetDataQueueNext();
            Assert.Equal(0x85, second.command);
            Assert.Equal(new byte[] { 0x01, 0x2C, 0x07 }, second.data);
            Assert.Null(board.GetDataQueueNext());

            // The I/O replies answer the getters.
            board.SetIrrigatingInput(IOsettings.InputList.IN4);
            Assert.True(board.GetIrrigatingStatus());
            board.SetRunningInput(IOsettings.InputList.IN3);
            Assert.False(board.GetRunningStatus());
            Assert.Equal(2000.0, board.GetAnalog(IOsettings.AnalogList.AN0));
            board.SetPressureAnalogInput(IOsettings.AnalogList.AN0);
            board.SetPressureAnalogSensorType(IOsettings.PressureSensorType.Setra_200PSI);
            Assert.Equal(75.0, board.GetPressureValue(), 6);
            board.Dispose();
        }

        [Fact]
        public void PivotDriverReadsAPanelReply()
        {
            // The read the driver sends for the status block: a write to 0x8000 of [0x0100 LE, 13 LE].
            Assert.Equal("/800000048400010D000E\r*", PacketGenerator.make_request_packet(0x0100, 13).String);

            BossPivotController panel = new BossPivotController();

            // Status block: chemigate on, ACC1 off, ACC2 on, end gun 1 on, end gun 2 off, water on,
            // forward (0x3FFF), speed 75.5 %, transducer, 42.5 psi.
            string status = "/0100000D0E" + "010001010001" + "FF3F" + "F302" + "02" + "A901" + "E3" + "\r";
            Assert.True(panel.Autodetect(Encoding.ASCII.GetBytes("/*;\r\n*" + status)));
            Assert.False(panel.Autodetect(Encoding.ASCII.GetBytes(status.Replace("E3\r", "E4\r"))));

            // In pieces, between a prompt and a packet of another address; nothing was asked by this
            // driver, so everything goes on to the RTU server.
            string other = "/020000010301" + "01" + "\r";
            byte[] all = Encoding.ASCII.GetBytes("*" + status + other);
            List<byte> passedOn = new List<byte>();
            passedOn.AddRange(panel.Parse(all.Take(7).ToArray()));
            passedOn.AddRange(panel.Parse(all.Skip(7).Take(25).ToArray()));
            passedOn.AddRange(panel.Parse(all.Skip(32).ToArray()));
            Assert.Equal(all, passedOn.ToArray());

            Assert.True(panel.Available);
            Assert.Equal(TravelDirection.Forward, panel.GetTravelDirection());
            Assert.True(panel.GetRunningStatus());
            Assert.Equal(0.755, panel.GetTravelSpeed(), 6);
            Assert.Equal(42.5, panel.GetPressureValue(), 6);
            Assert.True(panel.GetIrrigatingStatus());
            Assert.True(panel.GetChemigating());
            Assert.False(panel.GetACC1());
            Assert.True(panel.GetACC2());

            // A reply whose data check is wrong changes nothing: stopped (0x4000) with a bad check.
            panel.Parse(Encoding.ASCII.GetBytes("/0100000D0E" + "010001010001" + "0040" + "F302" + "02" + "A901" + "00" + "\r"));
            Assert.Equal(TravelDirection.Forward, panel.GetTravelDirection());
        }

        [Fact]
        public void HardwareKeyComesFromThePciNetworkCard()
        {
            string root = Path.Combine(Path.GetTempPath(), "sysfs-" + Guid.NewGuid().ToString("N"));
            string savedRoot = NetworkAdapters.SysRoot;
            try
            {
                Interface(root, "eth1", "pci0000:00/0000:00:02.0/net/eth1", 2, "52:54:00:12:34:56");
                Interface(root, "eth0", "pci0000:00/0000:00:03.0/virtio1/net/eth0", 3, "02:fc:00:00:00:01");
                Interface(root, "lo", "virtual/net/lo", 1, "00:00:00:00:00:00");
                Interface(root, "usb0", "pci0000:00/0000:00:14.0/usb1/1-1/1-1:1.0/net/usb0", 4, "0a:1b:2c:3d:4e:5f");
                File.WriteAllText(root + "/devices/pci0000:00/0000:00:02.0/vendor", "0x8086\n");
                File.WriteAllText(root + "/devices/pci0000:00/0000:00:02.0/device", "0x100e\n");
                File.WriteAllText(root + "/devices/pci0000:00/0000:00:03.0/vendor", "0x1af4\n");
                File.WriteAllText(root + "/devices/pci0000:00/0000:00:03.0/device", "0x1000\n");
                Link("../../../../../bus/usb", root + "/devices/pci0000:00/0000:00:14.0/usb1/1-1/1-1:1.0/subsystem");
                NetworkAdapters.SysRoot = root;

                // The hardware key the controller sends FieldNET is the MD5 of the last PCI card's
                // MAC, not the loopback's or the USB adapter's. (A StateMachine is not built here:
                // its RtuRouter reads the version of the entry assembly, which a test run lacks.)
                StateMachine sm = (StateMachine)FormatterServices.GetUninitializedObject(typeof(StateMachine));
                Assert.Equal("cb66d956f96e6ef14cd7bac32f34f790", sm.GetHardwareKey(""));
            }
            finally
            {
                NetworkAdapters.SysRoot = savedRoot;
                if (Directory.Exists(root))
                {
                    Directory.Delete(root, true);
                }
            }
        }

        private static void Interface(string root, string name, string devicePath, int index, string address)
        {
            string directory = root + "/devices/" + devicePath;
            Directory.CreateDirectory(directory);
            File.WriteAllText(directory + "/ifindex", index + "\n");
            File.WriteAllText(directory + "/address", address + "\n");
            Directory.CreateDirectory(root + "/class/net");
            Link("../../devices/" + devicePath, root + "/class/net/" + name);
        }

        private static void Link(string target, string link)
        {
            using (Process ln = Process.Start(new ProcessStartInfo("ln", "-s " + target + " " + link) { UseShellExecute = false }))
            {
                ln.WaitForExit();
                Assert.Equal(0, ln.ExitCode);
            }
        }

        /// <summary>
        /// A pseudo terminal pair: the code under test opens SlavePath, the test reads and writes the
        /// master end (a device stand-in).
        /// </summary>
        private sealed class Pty : IDisposable
        {
            [StructLayout(LayoutKind.Sequential)]
            private struct PollFd
            {
                public int fd;
                public short events;
                public short revents;
            }

            [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
            [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
            [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
            [DllImport("libc")] private static extern IntPtr ptsname(int fd);
            [DllImport("libc", SetLastError = true)] private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
            [DllImport("libc", SetLastError = true)] private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);
            [DllImport("libc", SetLastError = true)] private static extern int poll(ref PollFd fds, uint count, int timeout);
            [DllImport("libc")] private static extern int close(int fd);

            private readonly int master;

            public Pty()
            {
                master = posix_openpt(2 | 0x100);   // O_RDWR | O_NOCTTY
                Assert.True(master >= 0 && grantpt(master) == 0 && unlockpt(master) == 0);
                SlavePath = Marshal.PtrToStringAnsi(ptsname(master));
            }

            public string SlavePath { get; private set; }

            /// <summary>
            /// The next count bytes the code wrote (fails after 2 s).
            /// </summary>
            public byte[] Read(int count)
            {
                List<byte> got = new List<byte>();
                byte[] buffer = new byte[count];
                while (got.Count < count)
                {
                    PollFd p = new PollFd { fd = master, events = 1 };
                    int ready;
                    // EINTR (4): a garbage collection's signal ended the wait early.
                    while ((ready = poll(ref p, 1, 2000)) < 0 && Marshal.GetLastWin32Error() == 4)
                    {
                    }
                    Assert.True(ready > 0, "nothing written to the port");
                    long n = (long)read(master, buffer, (IntPtr)(count - got.Count));
                    Assert.True(n > 0);
                    got.AddRange(buffer.Take((int)n));
                }
                return got.ToArray();
            }

            public void Write(byte[] data)
            {
                Assert.Equal(data.Length, (long)write(master, data, (IntPtr)data.Length));
            }

            public void Dispose()
            {
                close(master);
            }
        }
    }
}
