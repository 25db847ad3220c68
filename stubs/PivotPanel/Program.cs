// Stand-in for the pivot control panel on the controller's RtuRouter serial line (see README,
// stubs/): a pseudo terminal that answers the router's autodetect probe and the ASCII-hex panel
// protocol. Written from this project's callers (RtuRouter, PacketGenerator, BossPivotController,
// BossRuntime, SerialPortManager).
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using Mono.Unix;
using Mono.Unix.Native;

namespace PivotPanel
{
    /// <summary>
    /// Makes a pty pair, links the slave end to the path given (RtuRouter opens "COMn" as
    /// /dev/ttyS(n-1), so e.g. /dev/ttyS40 for rtuRouterComPort 41) and speaks the panel's side:
    ///   packet  "/" AAAA LLLL HC DATA DC "\r" (hex; HC, DC = sum of the bytes modulo 256)
    ///   read    a write to 0x8000 with DATA = address LE16, count LE16: answered with a packet
    ///           from that address holding the bytes asked for
    ///   write   DATA stored at AAAA: answered with a packet from AAAA and no data
    ///   probe   "/*;" (RtuRouter's autodetect): answered with the status block
    /// The panel's memory is 0x0000-0x7FFF; the status block is at 0x0100, 13 bytes:
    ///   0 chemigate, 1 acc_1, 2 acc_2, 3 endgun1, 4 endgun2, 5 water (00/01), 6 direction
    ///   (LE16: 0x4000 stop, 0x3FFF forward, 0 reverse), 8 speed (LE16, 0.1 %), 10 pressure
    ///   device (0 none, 1 switch, 2 transducer), 11 pressure (LE16, 0.1 psi).
    /// The state is set by lines on stdin, or appended to the command file if one is given:
    ///   direction forward|reverse|stop, running on|off, water on|off, pressure PSI,
    ///   pressuredevice none|switch|transducer, speed PERCENT,
    ///   chemigate|acc1|acc2|endgun1|endgun2 on|off,
    ///   send TEXT (TEXT + "\r\n" written to the line, for the RTU server), status.
    /// </summary>
    public class Program
    {
        private const int StatusAddress = 0x0100;
        private const int StatusLength = 13;
        private const int ReadAddress = 0x8000;

        private static readonly string[] FlagNames = { "chemigate", "acc1", "acc2", "endgun1", "endgun2", "water" };

        private static byte[] memory = new byte[0x8000];
        private static object memoryLock = new object();
        private static object writeLock = new object();
        private static int master = -1;
        private static bool lastForward = true;

        [DllImport("libc", SetLastError = true)]
        private static extern int openpty(out int amaster, out int aslave, byte[] name, IntPtr termp, IntPtr winp);
        [DllImport("libc", SetLastError = true)]
        private static extern int tcgetattr(int fd, byte[] termios);
        [DllImport("libc", SetLastError = true)]
        private static extern int tcsetattr(int fd, int when, byte[] termios);
        [DllImport("libc")]
        private static extern void cfmakeraw(byte[] termios);
        [DllImport("libc", SetLastError = true)]
        private static extern int symlink(string target, string linkpath);
        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr readlink(string path, byte[] buffer, IntPtr size);
        [DllImport("libc", SetLastError = true)]
        private static extern int unlink(string path);
        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: PivotPanel.exe link-path [command file]");
                return 2;
            }
            string link = args[0];

            int slave;
            byte[] name = new byte[4096];
            if (openpty(out master, out slave, name, IntPtr.Zero, IntPtr.Zero) != 0)
            {
                Console.Error.WriteLine("openpty failed, errno " + Marshal.GetLastWin32Error());
                return 1;
            }
            string slaveName = Encoding.ASCII.GetString(name, 0, Array.IndexOf(name, (byte)0));

            // Raw, so that nothing the panel writes is echoed back before the router opens its end.
            // The slave stays open here too, so the master reads no hang-up while the router is away.
            byte[] termios = new byte[256];
            tcgetattr(slave, termios);
            cfmakeraw(termios);
            tcsetattr(slave, 0 /*TCSANOW*/, termios);

            // A link left by an earlier run is replaced; anything else at the path is left alone.
            if ((long)readlink(link, new byte[4096], (IntPtr)4096) >= 0)
            {
                unlink(link);
            }
            if (symlink(slaveName, link) != 0)
            {
                Console.Error.WriteLine("cannot link " + link + " to " + slaveName + ", errno " + Marshal.GetLastWin32Error());
                return 1;
            }

            lock (memoryLock)
            {
                SetDirection(0x4000);
                SetWord(8, 1000);
                memory[StatusAddress + 10] = 2;
            }

            Log("pivot panel stand-in on " + slaveName + ", linked from " + link);
            Log(Status());

            Thread reader = new Thread(ReadLine);
            reader.IsBackground = true;
            reader.Start();

            if (args.Length > 1)
            {
                Thread file = new Thread(() => FollowCommandFile(args[1]));
                file.IsBackground = true;
                file.Start();
            }

            // SIGINT or SIGTERM takes the link away, as the I/O board stand-in does.
            Thread stop = new Thread(() =>
            {
                UnixSignal.WaitAny(new UnixSignal[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });
                unlink(link);
                Environment.Exit(0);
            });
            stop.IsBackground = true;
            stop.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                Command(line);
            }

            // No more input (started in the background): go on answering until killed.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        /// <summary>
        /// Runs the lines appended to the file (made empty if missing), checked twice a second.
        /// </summary>
        private static void FollowCommandFile(string path)
        {
            if (!File.Exists(path))
            {
                File.WriteAllText(path, "");
            }
            long position = new FileInfo(path).Length;
            string partial = "";

            while (true)
            {
                Thread.Sleep(500);
                long length = new FileInfo(path).Length;
                if (length < position)
                {
                    position = 0;
                }
                if (length == position)
                {
                    continue;
                }

                using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                {
                    fs.Seek(position, SeekOrigin.Begin);
                    byte[] bytes = new byte[length - position];
                    int n = fs.Read(bytes, 0, bytes.Length);
                    position += n;
                    partial += Encoding.UTF8.GetString(bytes, 0, n);
                }

                int end;
                while ((end = partial.IndexOf('\n')) >= 0)
                {
                    Command(partial.Substring(0, end));
                    partial = partial.Substring(end + 1);
                }
            }
        }

        private static void Command(string line)
        {
            string[] words = line.Trim().Split(new char[] { ' ' }, 2, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return;
            }
            string verb = words[0].ToLower();
            string value = words.Length > 1 ? words[1].Trim() : "";

            try
            {
                lock (memoryLock)
                {
                    int flag = Array.IndexOf(FlagNames, verb);
                    if (flag >= 0)
                    {
                        memory[StatusAddress + flag] = (byte)(OnOff(value) ? 1 : 0);
                    }
                    else if (verb == "direction")
                    {
                        switch (value.ToLower())
                        {
                            case "forward": SetDirection(0x3FFF); break;
                            case "reverse": SetDirection(0); break;
                            case "stop": SetDirection(0x4000); break;
                            default: throw new FormatException("direction is forward, reverse or stop");
                        }
                    }
                    else if (verb == "running")
                    {
                        SetDirection(OnOff(value) ? (lastForward ? 0x3FFF : 0) : 0x4000);
                    }
                    else if (verb == "pressure")
                    {
                        SetWord(11, (int)Math.Round(double.Parse(value, System.Globalization.CultureInfo.InvariantCulture) * 10.0));
                    }
                    else if (verb == "pressuredevice")
                    {
                        switch (value.ToLower())
                        {
                            case "none": memory[StatusAddress + 10] = 0; break;
                            case "switch": memory[StatusAddress + 10] = 1; break;
                            case "transducer": memory[StatusAddress + 10] = 2; break;
                            default: throw new FormatException("pressure device is none, switch or transducer");
                        }
                    }
                    else if (verb == "speed")
                    {
                        SetWord(8, (int)Math.Round(double.Parse(value, System.Globalization.CultureInfo.InvariantCulture) * 10.0));
                    }
                    else if (verb == "send")
                    {
                        Send(value + "\r\n");
                        return;
                    }
                    else if (verb != "status")
                    {
                        throw new FormatException("unknown command " + verb);
                    }
                }
                Log(Status());
            }
            catch (Exception ex)
            {
                Log("command \"" + line + "\" not done: " + ex.Message);
            }
        }

        private static bool OnOff(string value)
        {
            switch (value.ToLower())
            {
                case "on": return true;
                case "off": return false;
                default: throw new FormatException("expected on or off");
            }
        }

        private static void SetDirection(int direction)
        {
            if (direction == 0x3FFF)
            {
                lastForward = true;
            }
            else if (direction == 0)
            {
                lastForward = false;
            }
            SetWord(6, direction);
        }

        private static void SetWord(int offset, int value)
        {
            memory[StatusAddress + offset] = (byte)(value & 0xFF);
            memory[StatusAddress + offset + 1] = (byte)((value >> 8) & 0xFF);
        }

        private static int Word(int offset)
        {
            return memory[StatusAddress + offset] | (memory[StatusAddress + offset + 1] << 8);
        }

        private static string Status()
        {
            lock (memoryLock)
            {
                int direction = Word(6);
                string dir = direction == 0x4000 ? "stop" : direction == 0x3FFF ? "forward" : direction == 0 ? "reverse" : "0x" + direction.ToString("X4");
                string[] devices = { "none", "switch", "transducer" };
                int device = memory[StatusAddress + 10];

                StringBuilder s = new StringBuilder("state: direction " + dir);
                for (int i = 0; i < FlagNames.Length; i++)
                {
                    s.Append(", " + FlagNames[i] + " " + (memory[StatusAddress + i] != 0 ? "on" : "off"));
                }
                s.Append(", speed " + (Word(8) / 10.0).ToString(System.Globalization.CultureInfo.InvariantCulture) + " %");
                s.Append(", pressure device " + (device < devices.Length ? devices[device] : device.ToString()));
                s.Append(", pressure " + (Word(11) / 10.0).ToString(System.Globalization.CultureInfo.InvariantCulture) + " psi");
                return s.ToString();
            }
        }

        /// <summary>
        /// Reads the line; a packet starts at '/' and ends at '\r'. Bytes between packets (the "*"
        /// and "\n" after them) are dropped.
        /// </summary>
        private static void ReadLine()
        {
            byte[] buffer = new byte[1024];
            StringBuilder packet = null;

            while (true)
            {
                long n = (long)read(master, buffer, (IntPtr)buffer.Length);
                if (n <= 0)
                {
                    Log("read failed, errno " + Marshal.GetLastWin32Error());
                    Thread.Sleep(500);
                    continue;
                }

                for (int i = 0; i < n; i++)
                {
                    char c = (char)buffer[i];
                    if (c == '/')
                    {
                        if (packet != null)
                        {
                            Log("dropped unfinished " + Escape(packet.ToString()));
                        }
                        packet = new StringBuilder("/");
                    }
                    else if (packet != null)
                    {
                        if (c == '\r')
                        {
                            Answer(packet.ToString());
                            packet = null;
                        }
                        else
                        {
                            packet.Append(c);
                        }
                    }
                }
            }
        }

        private static void Answer(string text)
        {
            if (text.StartsWith("/*"))
            {
                Log("received probe " + Escape(text));
                Send(StatusPacket());
                return;
            }

            int address, length;
            string data;
            if (!Parse(text, out address, out length, out data))
            {
                Log("received bad packet " + Escape(text) + ": not answered");
                return;
            }

            if (address == ReadAddress && length == 4)
            {
                int from = Convert.ToInt32(data.Substring(2, 2) + data.Substring(0, 2), 16);
                int count = Convert.ToInt32(data.Substring(6, 2) + data.Substring(4, 2), 16);
                Log("received read of " + count + " bytes at " + from.ToString("X4"));
                StringBuilder hex = new StringBuilder();
                lock (memoryLock)
                {
                    for (int i = 0; i < count; i++)
                    {
                        hex.Append(memory[(from + i) % memory.Length].ToString("X2"));
                    }
                }
                Send(Packet(from, hex.ToString()) + "\r");
            }
            else
            {
                Log("received write at " + address.ToString("X4") + ": " + data);
                lock (memoryLock)
                {
                    for (int i = 0; i < length; i++)
                    {
                        memory[(address + i) % memory.Length] = Convert.ToByte(data.Substring(2 * i, 2), 16);
                    }
                }
                Send(Packet(address, "") + "\r");
                Log(Status());
            }
        }

        private static string StatusPacket()
        {
            StringBuilder hex = new StringBuilder();
            lock (memoryLock)
            {
                for (int i = 0; i < StatusLength; i++)
                {
                    hex.Append(memory[StatusAddress + i].ToString("X2"));
                }
            }
            return Packet(StatusAddress, hex.ToString()) + "\r";
        }

        private static bool Parse(string text, out int address, out int length, out string data)
        {
            address = 0;
            length = 0;
            data = null;
            try
            {
                string header = text.Substring(1, 8);
                if (Check(header) != text.Substring(9, 2).ToUpper())
                {
                    return false;
                }
                address = Convert.ToInt32(header.Substring(0, 4), 16);
                length = Convert.ToInt32(header.Substring(4, 4), 16);
                data = text.Substring(11, 2 * length).ToUpper();
                return Check(data) == text.Substring(11 + 2 * length, 2).ToUpper();
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static string Packet(int address, string data)
        {
            string header = address.ToString("X4") + (data.Length / 2).ToString("X4");
            return "/" + header + Check(header) + data + Check(data);
        }

        private static string Check(string hex)
        {
            int sum = 0;
            for (int i = 0; i + 1 < hex.Length; i += 2)
            {
                sum += Convert.ToByte(hex.Substring(i, 2), 16);
            }
            return (sum & 0xFF).ToString("X2");
        }

        private static void Send(string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            lock (writeLock)
            {
                write(master, bytes, (IntPtr)bytes.Length);
            }
            Log("sent " + Escape(text));
        }

        private static string Escape(string text)
        {
            return text.Replace("\r", "\\r").Replace("\n", "\\n");
        }

        private static void Log(string message)
        {
            Console.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message);
        }
    }
}
