// Device stand-in for the VRI I/O board and its radio mesh (see README, stubs/): answers the frames
// IoBoardController and StateMachine send, written from this project's callers (IoBoardController,
// StateMachine.ProcessReplyData, Constants). Not the board's own firmware.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using GpsToolsNET;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.GIS.Objects;
using TALVIDEX.VRI;

namespace IoBoard
{
    /// <summary>
    /// The board on the master end of a pseudo terminal. Frames both ways are AA AA len cmd
    /// data[len]. The board's own functions:
    ///   24 []                 -> 37 [4 bytes] version
    ///   20 []                 -> 85 [routing table size BE16, neighbour table size]: the first
    ///                            node answering is the coordinator's neighbour, the others are
    ///                            routed through it, so the two add up to the nodes answering
    ///   21 [MAC8, 0]          -> 30 [0x80 if the node answers, MAC8]
    ///   50 [pin, 0|1]         -> A0; 51 [pin, period BE32, duty BE16] -> A0 (the travel speed)
    ///   58 [pin]              -> 40 [pin, 0|1]; 59 [pin] -> 41 [pin, duty BE16]
    ///   60 [pin, mode]        -> A0; 5B [channel] -> 48 [channel, mV BE16]
    ///   10 [MAC8, payload]    -> A0, then from the node (8 zero bytes: every node, no answers):
    ///     20 r1..r4 20 (rates) / 21 p 21 (period) / 22 22 (randomise) -> 35 [MAC8] (ack)
    ///     40 40 (GPS)         -> 91 [lat BE double rad, lon BE double rad, quality, MAC8]
    ///     71 (voltage)        -> 81 [MAC8, volts*100 BE16]
    ///   anything else         -> A1
    /// The nodes are those of the definition. They stand on a straight arm from the pivot centre,
    /// at their distance from A, and the arm turns at the speed the travel-speed output asks for
    /// (duty of the machine's maximum tower speed at the end of the last span), clockwise while
    /// IN1 (the direction input) is on, anticlockwise while it is off; timeScale speeds that up
    /// (0 holds the arm still).
    /// </summary>
    public class Board : IDisposable
    {
        private const byte Key = 0xAA;
        private static readonly byte[] Version = { 1, 0, 0, 1 };
        private const byte GpsQuality = 4;

        private class SimNode
        {
            public MAC mac;
            public double distance;
            public bool available = true;
            public ushort[] rates;
            public int period = -1;
            public double voltage;
        }

        private PseudoTerminal port;
        private List<SimNode> nodes = new List<SimNode>();
        private CoordinateSystem coordinateSystem;
        private Point centre;
        private double radius;
        private double maxTowerSpeed;
        private double timeScale;

        private object stateLock = new object();
        private double angle;
        private DateTime lastMove = DateTime.Now;
        private int speedDuty = 0;
        private Dictionary<int, int> inputs = new Dictionary<int, int>();
        private Dictionary<int, int> inputModes = new Dictionary<int, int>();
        private Dictionary<int, int> analogs = new Dictionary<int, int>();
        private Dictionary<int, bool> outputs = new Dictionary<int, bool>();
        private Dictionary<int, int> pwmOutputs = new Dictionary<int, int>();

        private Thread reader;
        private volatile bool stopping = false;
        private List<byte> received = new List<byte>();

        /// <summary>
        /// Lines telling what the controller changed (rates, outputs, speed) and the GPS fixes
        /// sent; null for none.
        /// </summary>
        public Action<string> Log;

        /// <summary>
        /// startAngleDegrees: the arm's bearing on the grid, anticlockwise from east (90 = north).
        /// </summary>
        public Board(PseudoTerminal port, Definition definition, double startAngleDegrees, double timeScale)
        {
            this.port = port;
            this.timeScale = timeScale;
            this.angle = startAngleDegrees * Math.PI / 180.0;
            this.maxTowerSpeed = definition.MaxTowerSpeed;

            // The grid the controller projects the fixes to (Irrigator.ChangePlan).
            centre = new Point();
            centre.Latitude = definition.DefaultAposition.latitude;
            centre.Longitude = definition.DefaultAposition.longitude;
            Grid grid = centre.Latitude > 0 ? Grid.Default_Grid : Grid.Grid_South;
            string zone = Functions.getZone(centre.Longitude, new CoordinateSystem(Datum.WGS84, grid, ""));
            coordinateSystem = new CoordinateSystem(Datum.WGS84, grid, zone);
            coordinateSystem.CalculateEastNorth(centre);

            int i = 0;
            foreach (JsonNode jn in definition.Nodes)
            {
                SimNode n = new SimNode();
                n.mac = new MAC(jn.mac_address);
                n.distance = jn.ToNode().DistanceFromA;
                n.voltage = 12.4 + 0.1 * i++;
                nodes.Add(n);
            }

            foreach (JsonSpan s in definition.Spans)
            {
                if (s.ToSpan().Type == SpanType.Normal && s.distance > radius)
                {
                    radius = s.distance;
                }
            }
            if (radius <= 0)
            {
                radius = nodes.Count > 0 ? nodes.Max(n => n.distance) : 1.0;
            }
        }

        public void Start()
        {
            reader = new Thread(ReadPort);
            reader.IsBackground = true;
            reader.Name = "IoBoard";
            reader.Start();
        }

        public void Dispose()
        {
            stopping = true;
            if (reader != null)
            {
                reader.Join(2000);
            }
        }

        #region Settable state

        /// <summary>
        /// An input pin (IN1..IN7 = 0..6): 0/1, or the duty 0..10000 of a PWM input.
        /// </summary>
        public void SetInput(int pin, int value)
        {
            lock (stateLock)
            {
                inputs[pin] = value;
            }
        }

        /// <summary>
        /// An ADC channel (AN0..AN3 = 3, 2, 1, 0) in millivolts.
        /// </summary>
        public void SetAnalog(int channel, int millivolts)
        {
            lock (stateLock)
            {
                analogs[channel] = millivolts;
            }
        }

        /// <summary>
        /// A node that is off answers nothing (not in the tables, no acks, no fixes).
        /// </summary>
        public void SetNodeAvailable(string mac, bool available)
        {
            lock (stateLock)
            {
                SimNode n = Find(new MAC(mac));
                if (n != null)
                {
                    n.available = available;
                }
            }
        }

        /// <summary>
        /// The last rates sent to the node (four duties 0..10000), null before any.
        /// </summary>
        public ushort[] GetRates(string mac)
        {
            lock (stateLock)
            {
                SimNode n = Find(new MAC(mac));
                return n == null || n.rates == null ? null : (ushort[])n.rates.Clone();
            }
        }

        /// <summary>
        /// The duty 0..10000 last put on the travel-speed output, -1 before any.
        /// </summary>
        public int SpeedDuty
        {
            get
            {
                lock (stateLock)
                {
                    return pwmOutputs.Count == 0 ? -1 : speedDuty;
                }
            }
        }

        /// <summary>
        /// The arm's bearing now, degrees anticlockwise from grid east.
        /// </summary>
        public double AngleDegrees
        {
            get
            {
                lock (stateLock)
                {
                    Move();
                    return angle * 180.0 / Math.PI;
                }
            }
        }

        #endregion

        private void ReadPort()
        {
            byte[] buffer = new byte[1024];
            while (!stopping)
            {
                int count;
                try
                {
                    count = port.Read(buffer, 200);
                }
                catch (Exception ex)
                {
                    Write("port: " + ex.Message);
                    Thread.Sleep(200);
                    continue;
                }

                for (int i = 0; i < count; i++)
                {
                    received.Add(buffer[i]);
                }

                while (true)
                {
                    while (received.Count >= 2 && !(received[0] == Key && received[1] == Key))
                    {
                        received.RemoveAt(0);
                    }
                    if (received.Count < 4 || received.Count < 4 + received[2])
                    {
                        break;
                    }

                    byte command = received[3];
                    byte[] data = received.GetRange(4, received[2]).ToArray();
                    received.RemoveRange(0, 4 + data.Length);

                    try
                    {
                        Handle(command, data);
                    }
                    catch (Exception ex)
                    {
                        Write("frame " + command.ToString("X2") + ": " + ex.Message);
                    }
                }
            }
        }

        private void Handle(byte command, byte[] data)
        {
            lock (stateLock)
            {
                switch (command)
                {
                    case 0x24:
                        Reply(0x37, Version);
                        break;
                    case 0x20:
                        {
                            int answering = nodes.Count(n => n.available);
                            int neighbours = Math.Min(answering, 1);
                            int routes = answering - neighbours;
                            Reply(0x85, new byte[] { (byte)(routes >> 8), (byte)routes, (byte)neighbours });
                        }
                        break;
                    case 0x21:
                        if (data.Length >= 8)
                        {
                            SimNode n = Find(Mac(data, 0));
                            byte flag = (byte)(n != null && n.available ? 0x80 : 0x00);
                            Reply(0x30, new byte[] { flag }.Concat(data.Take(8)).ToArray());
                        }
                        break;
                    case 0x50:
                        if (data.Length == 2)
                        {
                            bool on = data[1] != 0;
                            bool was;
                            if (!outputs.TryGetValue(data[0], out was) || was != on)
                            {
                                Write("output " + OutputName(data[0]) + " " + (on ? "on" : "off"));
                            }
                            outputs[data[0]] = on;
                        }
                        Reply(0xA0, new byte[0]);
                        break;
                    case 0x51:
                        if (data.Length == 7)
                        {
                            int duty = data[5] * 256 + data[6];
                            Move();
                            int was;
                            if (!pwmOutputs.TryGetValue(data[0], out was) || was != duty)
                            {
                                Write("speed " + OutputName(data[0]) + " duty " + duty + " of 10000 (period " + ((data[1] << 24) | (data[2] << 16) | (data[3] << 8) | data[4]) + " ms)");
                            }
                            pwmOutputs[data[0]] = duty;
                            speedDuty = duty;
                        }
                        Reply(0xA0, new byte[0]);
                        break;
                    case 0x58:
                        if (data.Length == 1)
                        {
                            Reply(0x40, new byte[] { data[0], (byte)(Input(data[0]) != 0 ? 1 : 0) });
                        }
                        break;
                    case 0x59:
                        if (data.Length == 1)
                        {
                            int v = Input(data[0]);
                            Reply(0x41, new byte[] { data[0], (byte)(v >> 8), (byte)v });
                        }
                        break;
                    case 0x60:
                        if (data.Length == 2)
                        {
                            inputModes[data[0]] = data[1];
                        }
                        Reply(0xA0, new byte[0]);
                        break;
                    case 0x5B:
                        if (data.Length == 1)
                        {
                            int mv;
                            analogs.TryGetValue(data[0], out mv);
                            Reply(0x48, new byte[] { data[0], (byte)(mv >> 8), (byte)mv });
                        }
                        break;
                    case 0x10:
                        if (data.Length >= 8)
                        {
                            Reply(0xA0, new byte[0]);
                            ToNodes(Mac(data, 0), data.Skip(8).ToArray());
                        }
                        break;
                    default:
                        Reply(0xA1, new byte[0]);
                        break;
                }
            }
        }

        /// <summary>
        /// A payload sent over the mesh; the broadcast address reaches every node answering, and
        /// none of them replies to it.
        /// </summary>
        private void ToNodes(MAC mac, byte[] payload)
        {
            bool broadcast = mac.MACbytes.All(b => b == 0);
            foreach (SimNode n in nodes)
            {
                if (!n.available || !(broadcast || n.mac.Equals(mac)) || payload.Length == 0)
                {
                    continue;
                }

                bool ack = true;
                switch (payload[0])
                {
                    case 0x20:
                        if (payload.Length >= 9)
                        {
                            ushort[] rates = new ushort[4];
                            for (int i = 0; i < 4; i++)
                            {
                                rates[i] = (ushort)(payload[1 + 2 * i] * 256 + payload[2 + 2 * i]);
                            }
                            if (n.rates == null || !n.rates.SequenceEqual(rates))
                            {
                                Write("rates " + n.mac + ": " + string.Join(" ", rates));
                            }
                            n.rates = rates;
                        }
                        break;
                    case 0x21:
                        if (payload.Length >= 3)
                        {
                            int period = payload[1] * 256 + payload[2];
                            if (n.period != period)
                            {
                                Write("period " + n.mac + ": " + (period / 10.0) + " s");
                            }
                            n.period = period;
                        }
                        break;
                    case 0x22:
                        break;
                    case 0x40:
                        ack = false;
                        if (!broadcast)
                        {
                            SendFix(n);
                        }
                        break;
                    case 0x71:
                        ack = false;
                        if (!broadcast)
                        {
                            int v = (int)Math.Round(n.voltage * 100);
                            Reply(0x81, n.mac.MACbytes.Concat(new byte[] { (byte)(v >> 8), (byte)v }).ToArray());
                        }
                        break;
                    default:
                        ack = false;
                        break;
                }

                if (ack && !broadcast)
                {
                    Reply(0x35, n.mac.MACbytes);
                }
            }
        }

        /// <summary>
        /// The node's place on the arm now, as WGS84 latitude and longitude in radians.
        /// </summary>
        private void SendFix(SimNode n)
        {
            Move();
            Point p = new Point(centre.Easting + n.distance * Math.Cos(angle), centre.Northing + n.distance * Math.Sin(angle));
            coordinateSystem.RecalcLatLonWGS84(p);

            byte[] data = new byte[25];
            BigEndian(p.Latitude * Math.PI / 180.0).CopyTo(data, 0);
            BigEndian(p.Longitude * Math.PI / 180.0).CopyTo(data, 8);
            data[16] = GpsQuality;
            n.mac.MACbytes.CopyTo(data, 17);
            Reply(0x91, data);

            Write("gps " + n.mac + ": " + p.Latitude.ToString("0.000000") + " " + p.Longitude.ToString("0.000000") + " (arm at " + (angle * 180.0 / Math.PI).ToString("0.00") + " deg)");
        }

        /// <summary>
        /// Turns the arm for the time since the last call at the speed output's duty.
        /// </summary>
        private void Move()
        {
            DateTime now = DateTime.Now;
            double minutes = (now - lastMove).TotalMinutes * timeScale;
            lastMove = now;

            double radiansPerMinute = speedDuty / 10000.0 * maxTowerSpeed / radius;
            double direction = Input(0) != 0 ? -1.0 : 1.0;
            angle += direction * radiansPerMinute * minutes;
            angle = Math.Atan2(Math.Sin(angle), Math.Cos(angle));
        }

        private int Input(int pin)
        {
            int v;
            return inputs.TryGetValue(pin, out v) ? v : 0;
        }

        private SimNode Find(MAC mac)
        {
            return nodes.FirstOrDefault(n => n.mac.Equals(mac));
        }

        private static MAC Mac(byte[] data, int offset)
        {
            MAC m = new MAC();
            m.MACbytes = data.Skip(offset).Take(8).ToArray();
            return m;
        }

        private static byte[] BigEndian(double value)
        {
            byte[] b = BitConverter.GetBytes(value);
            if (BitConverter.IsLittleEndian)
            {
                Array.Reverse(b);
            }
            return b;
        }

        private static string OutputName(int pin)
        {
            return pin >= 8 && pin <= 15 ? "OUT" + (pin - 7) : "pin " + pin;
        }

        private void Reply(byte command, byte[] data)
        {
            byte[] frame = new byte[4 + data.Length];
            frame[0] = Key;
            frame[1] = Key;
            frame[2] = (byte)data.Length;
            frame[3] = command;
            data.CopyTo(frame, 4);
            port.Write(frame);
        }

        private void Write(string line)
        {
            Action<string> log = Log;
            if (log != null)
            {
                log(line);
            }
        }
    }
}
