using System;
using System.Collections.Generic;
using System.Text;
using TALVIDEX.Common;

namespace TALVIDEX.VRI.RtuRouter
{
  /// <summary>
  /// Driver of the pivot panel that speaks the ASCII-hex protocol of PacketGenerator. Every
  /// PollInterval ms it writes the settings changed since the last poll, then reads the panel's
  /// status block; the getters answer from the last status block read (a BossRuntime), whoever
  /// asked for it. Available while the panel sent a whole packet in the last AliveTimeout ms.
  ///
  /// Wire (all hex upper case; header fields big-endian, data fields little-endian):
  ///   packet  "/" AAAA LLLL HC DATA DC "\r", HC = Packet.Checksum of AAAALLLL, DC = of DATA,
  ///           LLLL = number of data bytes; what this driver sends ends in "\r*".
  ///   read    a write to 0x8000 with DATA = address LE16, count LE16; the panel answers with a
  ///           packet from that address holding the bytes asked for.
  ///   write   DATA at the address; the panel answers with a packet from that address and no data.
  ///   probe   RtuRouter's "/*;\r\n"; the panel answers with any packet (e.g. its status block),
  ///           which Autodetect recognises.
  /// Status block at StatusAddress (StatusLength bytes), offsets:
  ///   0 chemigate, 1 acc_1, 2 acc_2, 3 endgun1, 4 endgun2, 5 water (each 00 or 01),
  ///   6 direction (16 bits, TravelDirection's values: 0x4000 stop, 0x3FFF forward, 0 reverse),
  ///   8 speed_proportion (16 bits, tenths of a percent, 1000 = full speed),
  ///   10 pressure_device (8 bits, PressureDevice), 11 pressure (16 bits, tenths of a psi).
  /// endgun1, endgun2 and speed_proportion are written at their own addresses (StatusAddress +
  /// offset).
  /// </summary>
  public class BossPivotController : IPivotController
  {
    private const int StatusAddress = 0x0100;
    private const int StatusLength = 13;
    private const int ChemigateOffset = 0;
    private const int Acc1Offset = 1;
    private const int Acc2Offset = 2;
    private const int Endgun1Offset = 3;
    private const int Endgun2Offset = 4;
    private const int WaterOffset = 5;
    private const int DirectionOffset = 6;
    private const int SpeedOffset = 8;
    private const int PressureDeviceOffset = 10;
    private const int PressureOffset = 11;

    // "/" + AAAA + LLLL + HC: the first data character.
    private const int DataStart = 11;

    private const int PollInterval = 1000;
    private const int AliveTimeout = 5000;

    private RtuRouter router = null;
    private System.Threading.Timer pollTimer = null;
    private object stateLock = new object();

    // The panel's state as last read, and the settings asked for since the last poll.
    private BossRuntime runtime = new BossRuntime();
    private BossRuntime changes = null;

    // Addresses of the requests sent and not answered yet: their answers are not passed on.
    private HashSet<int> awaited = new HashSet<int>();
    private StringBuilder held = new StringBuilder();
    private DateTime lastPacket = DateTime.MinValue;

    public BossPivotController()
    {
    }

    public RtuRouter RtuRouter
    {
      set { this.router = value; }
    }

    public void Start()
    {
      lock (stateLock)
      {
        if (pollTimer == null)
          pollTimer = new System.Threading.Timer(Poll, null, 0, PollInterval);
        else
          pollTimer.Change(0, PollInterval);
      }
    }

    public void Stop()
    {
      lock (stateLock)
      {
        if (pollTimer != null)
          pollTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

        awaited.Clear();
        held.Length = 0;
        changes = null;
        lastPacket = DateTime.MinValue;
      }
    }

    public bool Autodetect(byte[] data)
    {
      string text = ToText(data);

      for (int start = text.IndexOf('/'); start >= 0; start = text.IndexOf('/', start + 1))
      {
        int end = text.IndexOf('\r', start);
        if (end < 0)
          break;

        int address, length;
        if (ReadPacket(text.Substring(start, end - start), out address, out length))
          return true;
      }

      return false;
    }

    public byte[] Parse(byte[] data)
    {
      StringBuilder passOn = new StringBuilder();

      lock (stateLock)
      {
        foreach (byte b in data)
        {
          char c = (char)b;
          if (c == '/')
          {
            // What was held did not end as a packet.
            passOn.Append(held);
            held.Length = 0;
            held.Append(c);
          }
          else if (held.Length > 0)
          {
            held.Append(c);
            if (c == '\r')
            {
              if (!TakeAnswer(held.ToString()))
                passOn.Append(held);
              held.Length = 0;
            }
          }
          else
          {
            passOn.Append(c);
          }
        }
      }

      byte[] bytes = new byte[passOn.Length];
      for (int i = 0; i < passOn.Length; i++)
        bytes[i] = (byte)passOn[i];
      return bytes;
    }

    public bool Available
    {
      get
      {
        lock (stateLock)
        {
          return (DateTime.Now - lastPacket).TotalMilliseconds < AliveTimeout;
        }
      }
    }

    /// <summary>
    /// Asks the panel for its status now.
    /// </summary>
    public bool Initialise()
    {
      Poll(null);
      return this.Available;
    }

    public void SetTravelSpeed(double speed_proportion)
    {
      lock (stateLock)
      {
        Changes().speed_proportion = Math.Max(0.0, Math.Min(1.0, speed_proportion));
      }
    }

    public void SetEndGun1(bool state)
    {
      lock (stateLock)
      {
        Changes().endgun1 = state;
      }
    }

    public void SetEndGun2(bool state)
    {
      lock (stateLock)
      {
        Changes().endgun2 = state;
      }
    }

    public double GetTravelSpeed()
    {
      lock (stateLock) { return runtime.speed_proportion; }
    }

    public TravelDirection GetTravelDirection()
    {
      lock (stateLock) { return runtime.direction; }
    }

    /// <summary>
    /// The panel drives a pivot; it reports no other mode.
    /// </summary>
    public IrrigatorMode GetIrrigatorMode()
    {
      return IrrigatorMode.Pivot;
    }

    public bool GetIrrigatingStatus()
    {
      lock (stateLock) { return runtime.water; }
    }

    public bool GetRunningStatus()
    {
      lock (stateLock) { return runtime.direction == TravelDirection.Forward || runtime.direction == TravelDirection.Reverse; }
    }

    /// <summary>
    /// psi; 0 unless the panel has a transducer.
    /// </summary>
    public double GetPressureValue()
    {
      lock (stateLock) { return runtime.pressure_device == PressureDevice.Transducer ? runtime.pressure : 0.0; }
    }

    public bool GetChemigating()
    {
      lock (stateLock) { return runtime.chemigate; }
    }

    public bool GetACC1()
    {
      lock (stateLock) { return runtime.acc_1; }
    }

    public bool GetACC2()
    {
      lock (stateLock) { return runtime.acc_2; }
    }

    /// <summary>
    /// The settings asked for, started from the panel's state so that a value the panel already
    /// has raises no change.
    /// </summary>
    private BossRuntime Changes()
    {
      if (changes == null)
      {
        changes = runtime.ShallowCopy();
        changes.ClearModified();
      }
      return changes;
    }

    private void Poll(object state)
    {
      lock (stateLock)
      {
        if (router == null)
          return;

        try
        {
          if (changes != null && changes.Modified)
          {
            if (changes.endgun1_changed)
              Write(StatusAddress + Endgun1Offset, PacketGenerator.compose8(changes.endgun1 ? 1 : 0));
            if (changes.endgun2_changed)
              Write(StatusAddress + Endgun2Offset, PacketGenerator.compose8(changes.endgun2 ? 1 : 0));
            if (changes.speed_proportion_changed)
              Write(StatusAddress + SpeedOffset, PacketGenerator.compose16((uint)Math.Round(changes.speed_proportion * 1000.0)));
          }
          changes = null;

          awaited.Add(StatusAddress);
          router.SendPacketToSerial(PacketGenerator.make_request_packet(StatusAddress, StatusLength));
        }
        catch (Exception ex)
        {
          Logger.Add("Error polling the pivot panel: " + ex.Message, LoggingTraceListener.LogLevel.Error);
        }
      }
    }

    private void Write(int address, string hex)
    {
      Packet data = new Packet();
      data.Add(hex);

      awaited.Add(address);
      router.SendPacketToSerial(PacketGenerator.make_write_packet(address, data));
    }

    /// <summary>
    /// Reads a packet from the panel; true if it answers one of this driver's requests (it is
    /// not passed on).
    /// </summary>
    private bool TakeAnswer(string text)
    {
      int address, length;
      if (!ReadPacket(text, out address, out length))
        return false;

      lastPacket = DateTime.Now;

      // The status block is the panel's state whoever asked for it.
      if (address == StatusAddress && length == StatusLength)
      {
        Packet p = new Packet(text);
        runtime.chemigate = PacketGenerator.parse8(p, DataStart + 2 * ChemigateOffset) != 0;
        runtime.acc_1 = PacketGenerator.parse8(p, DataStart + 2 * Acc1Offset) != 0;
        runtime.acc_2 = PacketGenerator.parse8(p, DataStart + 2 * Acc2Offset) != 0;
        runtime.endgun1 = PacketGenerator.parse8(p, DataStart + 2 * Endgun1Offset) != 0;
        runtime.endgun2 = PacketGenerator.parse8(p, DataStart + 2 * Endgun2Offset) != 0;
        runtime.water = PacketGenerator.parse8(p, DataStart + 2 * WaterOffset) != 0;

        short direction = (short)PacketGenerator.parse16(p, DataStart + 2 * DirectionOffset);
        runtime.direction = Enum.IsDefined(typeof(TravelDirection), direction) ? (TravelDirection)direction : TravelDirection.Undefined;

        runtime.speed_proportion = PacketGenerator.parse16(p, DataStart + 2 * SpeedOffset) / 1000.0;
        runtime.pressure_device = (PressureDevice)PacketGenerator.parse8(p, DataStart + 2 * PressureDeviceOffset);
        runtime.pressure = PacketGenerator.parse16(p, DataStart + 2 * PressureOffset) / 10.0;
        runtime.ClearModified();
      }

      return awaited.Remove(address);
    }

    /// <summary>
    /// True if text (without the "\r") is a whole packet with right checks.
    /// </summary>
    private static bool ReadPacket(string text, out int address, out int length)
    {
      address = 0;
      length = 0;

      if (text.Length < DataStart + 2 || text[0] != '/')
        return false;

      string header = text.Substring(1, 8);
      if (!IsHex(header) || !string.Equals(new Packet(header).Checksum, text.Substring(9, 2), StringComparison.OrdinalIgnoreCase))
        return false;

      address = Convert.ToInt32(text.Substring(1, 4), 16);
      length = Convert.ToInt32(text.Substring(5, 4), 16);
      if (text.Length < DataStart + 2 * length + 2)
        return false;

      string data = text.Substring(DataStart, 2 * length);
      return IsHex(data) && string.Equals(new Packet(data).Checksum, text.Substring(DataStart + 2 * length, 2), StringComparison.OrdinalIgnoreCase);
    }

    private static bool IsHex(string text)
    {
      foreach (char c in text)
      {
        if (!Uri.IsHexDigit(c))
          return false;
      }
      return true;
    }

    private static string ToText(byte[] data)
    {
      StringBuilder text = new StringBuilder(data.Length);
      foreach (byte b in data)
        text.Append((char)b);
      return text.ToString();
    }
  }
}
