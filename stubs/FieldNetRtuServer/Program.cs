// Stand-in for the FieldNET RTU server (see README, stubs/): the TCP server to which the
// controller's RtuRouter tunnels the pivot panel's serial line. Written from this project's callers
// (RtuRouter: StateMachine.RtuSocketAddress:RtuSocketPort, the frames of RtuRouter.cs).
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace FieldNetRtuServer
{
    /// <summary>
    /// Listens on 127.0.0.1:port, takes the router's connection and logs every frame it sends
    /// (to stdout and, if given, a log file), one line each:
    ///   time uid type (name) payload
    /// Frames as RtuRouter writes them: ";" uid type payload, uid = "M" + 12 hex digits:
    ///   0006 connect (";uid0006;"), FFFF info (";uidFFFF" VRIRTU version "\r\n*;"),
    ///   0004 panel data (";uid0004" bytes ";"), 000F signal (";uid000F" rssi ",99|0,1\r\n"),
    ///   0011 version (";uid0011" version "\r\n").
    /// Lines typed on stdin go down to the panel in a frame ";uid0004" bytes ";":
    ///   read AAAA N         a panel read of N bytes at hex address AAAA (PacketGenerator's form)
    ///   write AAAA HEX      a panel write of the hex bytes at AAAA
    ///   !TYPE [text]        a frame of another type, e.g. "!FFFF wr+info", "!000F", "!0011"
    ///   anything else       the line itself, followed by "\r"
    /// </summary>
    public class Program
    {
        private static readonly Encoding Latin1 = Encoding.GetEncoding(28591);

        private static object logLock = new object();
        private static StreamWriter logFile = null;

        private static object clientLock = new object();
        private static TcpClient client = null;
        private static string uid = null;

        public static int Main(string[] args)
        {
            if (args.Length < 1)
            {
                Console.Error.WriteLine("usage: FieldNetRtuServer.exe port [log file]");
                return 2;
            }

            int port = int.Parse(args[0]);
            if (args.Length > 1)
            {
                logFile = new StreamWriter(args[1], true, Latin1);
                logFile.AutoFlush = true;
            }

            TcpListener listener = new TcpListener(IPAddress.Loopback, port);
            listener.Start();
            Log("FieldNET RTU server stand-in listening on 127.0.0.1:" + port);

            Thread accept = new Thread(() => Accept(listener));
            accept.IsBackground = true;
            accept.Start();

            string line;
            while ((line = Console.ReadLine()) != null)
            {
                SendDown(line);
            }

            // No more input (started in the background): go on serving until killed.
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }

        private static void Accept(TcpListener listener)
        {
            while (true)
            {
                TcpClient c = listener.AcceptTcpClient();
                Log("router connected from " + c.Client.RemoteEndPoint);
                lock (clientLock)
                {
                    // The router reconnects when its link drops: the newest connection is the one.
                    client = c;
                }

                Thread reader = new Thread(() => Read(c));
                reader.IsBackground = true;
                reader.Start();
            }
        }

        private static void Read(TcpClient c)
        {
            NetworkStream stream = c.GetStream();
            byte[] buffer = new byte[4096];
            StringBuilder pending = new StringBuilder();

            while (true)
            {
                int n;
                try
                {
                    n = stream.Read(buffer, 0, buffer.Length);
                }
                catch (Exception)
                {
                    n = 0;
                }
                if (n <= 0)
                {
                    break;
                }

                pending.Append(Latin1.GetString(buffer, 0, n));
                TakeFrames(pending);
            }

            if (pending.Length > 0)
            {
                LogFrame(pending.ToString());
            }
            Log("router disconnected");
            c.Close();
        }

        /// <summary>
        /// A frame runs from a ';' to the next ';' (those of 0006, FFFF and 0004 end in one, the
        /// others end where the next begins). 000F and 0011 frames, which end in "\r\n" without a
        /// ';', are also taken at their "\r\n".
        /// </summary>
        private static void TakeFrames(StringBuilder pending)
        {
            while (true)
            {
                string text = pending.ToString();
                int start = text.IndexOf(';');
                if (start < 0)
                {
                    if (text.Length > 0 && text.Trim().Length > 0)
                    {
                        Log("bytes outside a frame: " + Escape(text));
                    }
                    pending.Length = 0;
                    return;
                }
                if (start > 0 && text.Substring(0, start).Trim().Length > 0)
                {
                    Log("bytes outside a frame: " + Escape(text.Substring(0, start)));
                }

                int end = text.IndexOf(';', start + 1);
                if (end < 0)
                {
                    string body = text.Substring(start + 1);
                    string type = body.Length >= 17 && body[0] == 'M' ? body.Substring(13, 4) : null;
                    if ((type == "000F" || type == "0011") && body.EndsWith("\r\n"))
                    {
                        LogFrame(body);
                        pending.Length = 0;
                    }
                    else
                    {
                        pending.Remove(0, start);
                    }
                    return;
                }

                string frame = text.Substring(start + 1, end - start - 1);
                if (frame.Length > 0)
                {
                    LogFrame(frame);
                    pending.Remove(0, end + 1);
                }
                else
                {
                    // ";;": the end of one frame and the start of the next.
                    pending.Remove(0, end);
                }
            }
        }

        private static void LogFrame(string frame)
        {
            if (frame.Length >= 17 && frame[0] == 'M')
            {
                string frameUid = frame.Substring(0, 13);
                string type = frame.Substring(13, 4);
                lock (clientLock)
                {
                    uid = frameUid;
                }
                Log(frameUid + " " + type + " (" + TypeName(type) + ") " + Escape(frame.Substring(17)));
            }
            else
            {
                Log("frame without uid: " + Escape(frame));
            }
        }

        private static string TypeName(string type)
        {
            switch (type)
            {
                case "0006": return "connect";
                case "FFFF": return "info";
                case "0004": return "panel data";
                case "000F": return "signal";
                case "0011": return "version";
                default: return "unknown";
            }
        }

        private static void SendDown(string line)
        {
            string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            string type = "0004";
            string payload;

            try
            {
                if (words.Length == 3 && words[0] == "read")
                {
                    int address = Convert.ToInt32(words[1], 16);
                    int count = int.Parse(words[2]);
                    payload = PanelPacket(0x8000, LittleEndian(address) + LittleEndian(count)) + "\r";
                }
                else if (words.Length == 3 && words[0] == "write")
                {
                    payload = PanelPacket(Convert.ToInt32(words[1], 16), words[2].ToUpper()) + "\r";
                }
                else if (line.StartsWith("!") && line.Length >= 5)
                {
                    type = line.Substring(1, 4);
                    payload = line.Substring(5).TrimStart();
                }
                else
                {
                    payload = line + "\r";
                }
            }
            catch (FormatException ex)
            {
                Log("not sent: " + ex.Message);
                return;
            }

            TcpClient c;
            string u;
            lock (clientLock)
            {
                c = client;
                u = uid;
            }
            if (c == null || u == null)
            {
                Log("not sent: no router has connected yet");
                return;
            }

            byte[] bytes = Latin1.GetBytes(";" + u + type + payload + ";");
            try
            {
                c.GetStream().Write(bytes, 0, bytes.Length);
                Log("sent " + u + " " + type + " (" + TypeName(type) + ") " + Escape(payload));
            }
            catch (Exception ex)
            {
                Log("not sent: " + ex.Message);
            }
        }

        /// <summary>
        /// "/" AAAA LLLL HC DATA DC: address and length as 4 hex digits, each check the sum of its
        /// bytes modulo 256.
        /// </summary>
        private static string PanelPacket(int address, string data)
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

        private static string LittleEndian(int value)
        {
            return (value & 0xFF).ToString("X2") + ((value >> 8) & 0xFF).ToString("X2");
        }

        private static string Escape(string text)
        {
            StringBuilder s = new StringBuilder();
            foreach (char c in text)
            {
                if (c == '\r')
                {
                    s.Append("\\r");
                }
                else if (c == '\n')
                {
                    s.Append("\\n");
                }
                else if (c < 32 || c > 126)
                {
                    s.Append("\\x" + ((int)c).ToString("X2"));
                }
                else
                {
                    s.Append(c);
                }
            }
            return s.ToString();
        }

        private static void Log(string message)
        {
            string line = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + message;
            lock (logLock)
            {
                Console.WriteLine(line);
                if (logFile != null)
                {
                    logFile.WriteLine(line);
                }
            }
        }
    }
}
