using System;
using System.IO.Ports;

namespace TALVIDEX.VRI.RtuRouter
{
  /// <summary>
  /// Settings of a serial line: the port name ("COM1"; on Linux COMn stands for /dev/ttyS(n-1), any
  /// other name is a device path) and its framing. Read each time the port is opened.
  /// </summary>
  public class SerialSettings
  {
    public string PortName { get; set; }
    public int BaudRate { get; set; }
    public int DataBits { get; set; }
    public Parity Parity { get; set; }
    public StopBits StopBits { get; set; }

    public SerialSettings()
    {
      PortName = "COM1";
      BaudRate = 9600;
      DataBits = 8;
      Parity = Parity.None;
      StopBits = StopBits.One;
    }
  }
}
