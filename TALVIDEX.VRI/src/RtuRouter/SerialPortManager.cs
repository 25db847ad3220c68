using System;
using System.IO;
using System.IO.Ports;
using System.Runtime.InteropServices;
using System.Threading;
using TALVIDEX.Common;

namespace TALVIDEX.VRI.RtuRouter
{
  /// <summary>
  /// One serial port, opened with CurrentSerialSettings. While listening, a background thread reads
  /// the port and raises NewSerialDataRecieved with each chunk read, in order (Mono's SerialPort
  /// raises no DataReceived event, so the port is read this way everywhere). If the device goes
  /// away the manager stops listening; StartListening opens it again.
  /// </summary>
  public class SerialPortManager : IDisposable
  {
    private const int ReadWait = 200;

    private SerialSettings currentSerialSettings = new SerialSettings();
    private SerialPort serialPort = null;
    private Stream stream = null;
    private object portLock = new object();
    private object writeLock = new object();
    private string lastOpenError = null;

    public event EventHandler<SerialDataEventArgs> NewSerialDataRecieved;

    public SerialSettings CurrentSerialSettings
    {
      get { return currentSerialSettings; }
    }

    public bool IsListening
    {
      get { return stream != null; }
    }

    /// <summary>
    /// Opens the port (again, if it was open). A port that cannot be opened is logged once and
    /// leaves the manager not listening.
    /// </summary>
    public void StartListening()
    {
      lock (portLock)
      {
        Close();

        string device = DeviceName(currentSerialSettings.PortName);
        try
        {
          // Mono sets the modem lines when it opens a port, which a pseudo terminal refuses.
          if (Environment.OSVersion.Platform == PlatformID.Unix && PseudoTerminalStream.IsPseudoTerminal(device))
          {
            stream = PseudoTerminalStream.Open(device, currentSerialSettings.BaudRate);
          }
          else
          {
            serialPort = new SerialPort(device, currentSerialSettings.BaudRate, currentSerialSettings.Parity, currentSerialSettings.DataBits, currentSerialSettings.StopBits);
            serialPort.ReadTimeout = ReadWait;
            serialPort.Open();
            stream = serialPort.BaseStream;
          }
        }
        catch (Exception ex)
        {
          serialPort = null;
          stream = null;

          string error = "Cannot open serial port " + device + ": " + ex.Message;
          if (error != lastOpenError)
            Logger.Add(error, LoggingTraceListener.LogLevel.Error);
          lastOpenError = error;
          return;
        }

        lastOpenError = null;

        Thread reader = new Thread(new ParameterizedThreadStart(ReadPort));
        reader.IsBackground = true;
        reader.Start(stream);
      }
    }

    public void StopListening()
    {
      lock (portLock)
      {
        Close();
      }
    }

    public void SendData(byte[] data)
    {
      SendData(data, data.Length);
    }

    public void SendData(byte[] data, int count)
    {
      Stream s = stream;
      if (s == null)
        throw new InvalidOperationException("Serial port " + currentSerialSettings.PortName + " is not open.");

      lock (writeLock)
      {
        s.Write(data, 0, count);
      }
    }

    public void Dispose()
    {
      StopListening();
    }

    /// <summary>
    /// On Linux "COMn" stands for /dev/ttyS(n-1), as Wine and DOSBox map them; any other name is
    /// taken as the device's path. Elsewhere the name is used as it is.
    /// </summary>
    internal static string DeviceName(string portName)
    {
      int number;
      if (Environment.OSVersion.Platform == PlatformID.Unix && portName.StartsWith("COM") && int.TryParse(portName.Substring(3), out number))
        return "/dev/ttyS" + (number - 1);

      return portName;
    }

    private void Close()
    {
      if (serialPort != null)
        serialPort.Close();
      else if (stream != null)
        stream.Dispose();

      serialPort = null;
      stream = null;
    }

    private void ReadPort(object state)
    {
      Stream s = (Stream)state;
      byte[] buffer = new byte[1024];

      while (true)
      {
        int count;
        try
        {
          count = s.Read(buffer, 0, buffer.Length);
        }
        catch (TimeoutException)
        {
          continue;
        }
        catch (Exception)
        {
          break;
        }

        if (count <= 0)
          break;

        byte[] data = new byte[count];
        Array.Copy(buffer, data, count);

        try
        {
          EventHandler<SerialDataEventArgs> handler = NewSerialDataRecieved;
          if (handler != null)
            handler(this, new SerialDataEventArgs(data));
        }
        catch (Exception ex)
        {
          Logger.Add("Error handling serial data from " + currentSerialSettings.PortName + ": " + ex.Message, LoggingTraceListener.LogLevel.Error);
        }
      }

      // Closed by StopListening, or the device went away.
      lock (portLock)
      {
        if (stream == s)
          Close();
      }
    }

    /// <summary>
    /// A pseudo terminal (a device stand-in's end of a pty pair), which Mono's SerialPort cannot
    /// open, opened raw through libc at the given speed, 8 data bits, no parity. Reads wait
    /// ReadWait ms, then throw TimeoutException as SerialPort does.
    /// </summary>
    private class PseudoTerminalStream : Stream
    {
      private const int O_RDWR = 2;
      private const int O_NOCTTY = 0x100;
      private const short POLLIN = 1;
      private const int EINTR = 4;

      [StructLayout(LayoutKind.Sequential)]
      private struct PollFd
      {
        public int fd;
        public short events;
        public short revents;
      }

      [DllImport("libc", SetLastError = true)]
      private static extern IntPtr realpath(string path, byte[] resolved);
      [DllImport("libc", SetLastError = true)]
      private static extern int open(string path, int flags);
      [DllImport("libc", SetLastError = true)]
      private static extern int close(int fd);
      [DllImport("libc", SetLastError = true)]
      private static extern int tcgetattr(int fd, byte[] termios);
      [DllImport("libc", SetLastError = true)]
      private static extern int tcsetattr(int fd, int when, byte[] termios);
      [DllImport("libc")]
      private static extern void cfmakeraw(byte[] termios);
      [DllImport("libc")]
      private static extern int cfsetspeed(byte[] termios, uint speed);
      [DllImport("libc", SetLastError = true)]
      private static extern int poll(ref PollFd fds, uint count, int timeout);
      [DllImport("libc", SetLastError = true)]
      private static extern IntPtr read(int fd, byte[] buffer, IntPtr count);
      [DllImport("libc", SetLastError = true)]
      private static extern IntPtr write(int fd, byte[] buffer, IntPtr count);

      private volatile int fd;

      private PseudoTerminalStream(int fd)
      {
        this.fd = fd;
      }

      /// <summary>
      /// True if the device (or what it links to) is a /dev/pts/ terminal.
      /// </summary>
      public static bool IsPseudoTerminal(string device)
      {
        byte[] resolved = new byte[4096];
        if (realpath(device, resolved) == IntPtr.Zero)
          return false;

        int length = Array.IndexOf(resolved, (byte)0);
        return System.Text.Encoding.UTF8.GetString(resolved, 0, length).StartsWith("/dev/pts/");
      }

      public static PseudoTerminalStream Open(string device, int baudRate)
      {
        int fd = open(device, O_RDWR | O_NOCTTY);
        if (fd < 0)
          throw Error("open " + device);

        byte[] termios = new byte[256];
        if (tcgetattr(fd, termios) != 0)
        {
          IOException ex = Error("tcgetattr " + device);
          close(fd);
          throw ex;
        }
        cfmakeraw(termios);
        cfsetspeed(termios, (uint)baudRate);
        tcsetattr(fd, 0 /*TCSANOW*/, termios);

        return new PseudoTerminalStream(fd);
      }

      private static IOException Error(string call)
      {
        return new IOException(call + " failed, errno " + Marshal.GetLastWin32Error());
      }

      public override int Read(byte[] buffer, int offset, int count)
      {
        int f = fd;
        if (f < 0)
          throw new ObjectDisposedException("PseudoTerminalStream");

        PollFd p = new PollFd();
        p.fd = f;
        p.events = POLLIN;
        // A signal (Mono stops the threads with one for each garbage collection) ends the wait early.
        int ready = poll(ref p, 1, ReadWait);
        if (ready < 0 && Marshal.GetLastWin32Error() == EINTR)
          throw new TimeoutException();
        if (ready < 0)
          throw Error("poll");
        if (ready == 0)
          throw new TimeoutException();
        if (fd != f)
          throw new ObjectDisposedException("PseudoTerminalStream");

        byte[] temp = new byte[count];
        long n = (long)read(f, temp, (IntPtr)count);
        if (n < 0 && Marshal.GetLastWin32Error() == EINTR)
          throw new TimeoutException();
        if (n < 0)
          throw Error("read");

        Array.Copy(temp, 0, buffer, offset, n);
        return (int)n;
      }

      public override void Write(byte[] buffer, int offset, int count)
      {
        int done = 0;
        while (done < count)
        {
          int f = fd;
          if (f < 0)
            throw new ObjectDisposedException("PseudoTerminalStream");

          byte[] part = new byte[count - done];
          Array.Copy(buffer, offset + done, part, 0, part.Length);

          long n = (long)write(f, part, (IntPtr)part.Length);
          if (n < 0)
            throw Error("write");
          done += (int)n;
        }
      }

      protected override void Dispose(bool disposing)
      {
        int f = fd;
        fd = -1;
        if (f >= 0)
          close(f);
        base.Dispose(disposing);
      }

      public override bool CanRead { get { return true; } }
      public override bool CanSeek { get { return false; } }
      public override bool CanWrite { get { return true; } }
      public override long Length { get { throw new NotSupportedException(); } }
      public override long Position { get { throw new NotSupportedException(); } set { throw new NotSupportedException(); } }
      public override void Flush() { }
      public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
      public override void SetLength(long value) { throw new NotSupportedException(); }
    }
  }
}
