/*
 * Bridges a serial-attached pivot controller and a TCP server. Serial bytes are kept in a rolling
 * buffer and matched against every discovered IPivotController implementation. Once one claims
 * them, its parsed output is wrapped with the uid and code "0004" and sent over TCP. TCP bytes are
 * collected until two ';' bytes have arrived, then split on ';' and dispatched by a four-character
 * code, either to the serial port or answered directly. Start must follow construction to connect,
 * listen and arm three timers: a one-second autodetect probe, a five-second keepalive that
 * reconnects TCP and falls back to detection when serial data stops, and a half-hourly signal
 * report.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using ICSharpCode.SharpZipLib.Zip;
using TALVIDEX.Common;
using System.Management;
using System.Reflection;
using System.Timers;

namespace TALVIDEX.VRI.RtuRouter
{
  public class RtuRouter : IPhysicalController, IDisposable
  {
    /// <summary>
    /// Set by Dispose on either path; once true, later Dispose calls skip the release block.
    /// </summary>
    private bool _disposed = false;

    private SocketClient tcp_client = null;
    private SerialPortManager sp_manager = null;

    /// <summary>
    /// Only the number is kept; the constructors build the "COM" + number port name from it, and
    /// ChangeSerialPort parses it back out of a name.
    /// </summary>
    private int serial_port_number = 1;
    private int serial_port_baudrate = 9600;

    /// <summary>
    /// Read once from the entry assembly when the router is built; sent under code "FFFF" on every
    /// TCP connect and in reply to a "wr+info" request.
    /// </summary>
    private string version = "VRIRTU\nVersion:" + Assembly.GetEntryAssembly().GetName().Version;
    /// <summary>
    /// The constructor replaces this with "M" plus the upper-cased MAC digits. A 12-digit MAC gives
    /// 13 characters, the length AddToBuffer strips from incoming packets that start with 'M'.
    /// </summary>
    public string uid = "M123456ABCDEF";

    /// <summary>
    /// The controller claimed by autodetection or passed to Start. It is null while detecting, and
    /// most IPhysicalController members fall back to defaults in that case.
    /// </summary>
    public IPivotController controller = null;

    private string tcp_host;
    private int tcp_port;

    private System.Threading.Timer autodetectTimer = null;
    private System.Threading.Timer keepaliveTimer = null;
    private System.Threading.Timer signalStrengthTimer = null;

    /// <summary>
    /// All three values are in milliseconds. Each keepalive tick adds 5000 to
    /// controllerAliveCounter, so the counter reads 5000, 10000, 15000, and the third tick with no
    /// serial data (about 15 s) exceeds 12000 and restarts autodetection.
    /// </summary>
    private const int ControllerAliveTimeout = 12000;
    private const int KeepAliveTimeout = 5000;
    private const int AutodetectTimeout = 1000;

    /// <summary>
    /// Milliseconds since the last serial data, counted in keepalive steps; every serial chunk
    /// resets it to 0, and so does the trip itself.
    /// </summary>
    private int controllerAliveCounter = 0;

    /// <summary>
    /// Built once per router, before the constructor body runs. Every type in every loaded assembly
    /// that implements IPivotController and has a public parameterless constructor gets one
    /// instance. CheckAutodetectPacket probes these same instances and assigns one to
    /// this.controller, so a controller's state carries over if it is detected again.
    /// </summary>
    private List<IPivotController> availableControllers = AppDomain.CurrentDomain.GetAssemblies()
                                                                                  .SelectMany(assembly => assembly.GetTypes())
                                                                                  .Select(t => new { assembly = t.Assembly, t = t})
                                                                                  .Where(b => b.t.GetInterfaces().Contains(typeof(IPivotController) )
                                                                                      && b.t.GetConstructor(Type.EmptyTypes) != null)
                                                                                  .Select(b =>
                                                                                      (IPivotController)Activator.CreateInstance(b.t) )
                                                                                  .ToList();


    public List<IPivotController> AvailableControllers { get { return this.availableControllers; } }

    public int ComPort { get { return serial_port_number; } }
    public bool Running { get; set; }

    /// <summary>
    /// These locks keep the autodetect and keepalive callbacks from overlapping themselves: a tick
    /// that finds its lock held is skipped, not queued.
    /// </summary>
    private object autodetectLock = new object();
    private object keepaliveLock = new object();

    /// <summary>
    /// Wires the TCP callbacks and the serial data handler, and sets the serial port to COM1 at
    /// 9600 baud, 8 data bits, no parity, one stop bit. It derives uid from a network adapter and
    /// leaves every timer idle until Start.
    /// </summary>
    public RtuRouter()
    {
      tcp_client = new SocketClient();
      tcp_client.delMessageReceived = new SocketClient.MessageReceivedDelegate(TCPMessageReceived);
      tcp_client.delMessageSent = new SocketClient.MessageSentDelegate(TCPMessageSent);
      tcp_client.delConnected = new SocketClient.ConnectedDelegate(TCPConnected);

      sp_manager = new SerialPortManager();
      SerialSettings mySerialSettings = sp_manager.CurrentSerialSettings;
      mySerialSettings.PortName = "COM" + serial_port_number;
      mySerialSettings.BaudRate = serial_port_baudrate;
      mySerialSettings.DataBits = 8;
      mySerialSettings.Parity = System.IO.Ports.Parity.None;
      mySerialSettings.StopBits = System.IO.Ports.StopBits.One;
      sp_manager.NewSerialDataRecieved += new EventHandler<SerialDataEventArgs>(sp_manager_NewSerialDataRecieved);

      // Only adapters whose plug-and-play ID contains "PCI\" count, and if several match, the last
      // one enumerated decides the uid. With no match, mac stays "00" and uid becomes "M00".
      var nics = new ManagementObjectSearcher("Select MACAddress,PNPDeviceID FROM Win32_NetworkAdapter WHERE MACAddress IS NOT NULL AND PNPDeviceID IS NOT NULL");

      string mac = "00";

      foreach (ManagementObject nic in nics.Get())
      {
        if (nic["PNPDeviceID"].ToString().Contains(@"PCI\"))
        {
          mac = nic["MACAddress"].ToString().Replace(":", string.Empty);
        }
      }

      uid = "M" + mac.ToUpper();

      // Infinite due time and period mean this timer never fires until Start calls Change.
      keepaliveTimer = new System.Threading.Timer(keepalive_Tick, null, System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);

      this.Running = false;
    }


    /// <summary>
    /// Runs the parameterless constructor first. The port name must be rebuilt here because that
    /// constructor has already written COM1 from the default number.
    /// </summary>
    public RtuRouter(string tcp_host, int tcp_port, int serial_port_number, int serial_baud_rate) : this() {

      this.tcp_host = tcp_host;
      this.tcp_port = tcp_port;

      this.serial_port_number = serial_port_number;
      this.serial_port_baudrate = serial_baud_rate;

      sp_manager.CurrentSerialSettings.PortName = "COM" + serial_port_number;
      sp_manager.CurrentSerialSettings.BaudRate = serial_baud_rate;
    }



    ~RtuRouter()
    {
      // Do not re-create Dispose clean-up code here.
      // Calling Dispose(false) is optimal in terms of
      // readability and maintainability.
      Dispose(false);
    }

    public void Dispose()
    {
      Dispose(true);
      // Use SupressFinalize in case a subclass 
      // of this type implements a finalizer.
      GC.SuppressFinalize(this);
    }

    /// <summary>
    /// With disposing false, as from the finalizer, nothing is released and only the flag is set.
    /// With true, the controller is stopped, and the TCP client, serial manager and all three
    /// timers are disposed and nulled; the null checks in Stop rely on that.
    /// </summary>
    protected virtual void Dispose(bool disposing)
    {
      // If you need thread safety, use a lock around these  
      // operations, as well as in your methods that use the resource. 
      if (!_disposed)
      {
        if (disposing)
        {
          // Dispose managed resources.
          if (controller != null)
            controller.Stop();

          if (tcp_client != null)
          {
            tcp_client.Dispose();
            tcp_client = null;
          }

          if (sp_manager != null)
          {
            sp_manager.Dispose();
            sp_manager = null;
          }

          if (keepaliveTimer != null)
          {
            keepaliveTimer.Dispose();
            keepaliveTimer = null;
          }

          if(autodetectTimer != null)
          {
            autodetectTimer.Dispose();
            autodetectTimer = null;
          }

          if (signalStrengthTimer != null)
          {
            signalStrengthTimer.Dispose();
            signalStrengthTimer = null;
          }
        }
      }

      _disposed = true;
    }

    /// <summary>
    /// Pauses keepalive and autodetect with infinite periods so Start can re-arm them. It disposes
    /// the signal-strength timer, so the next Start recreates it with its 1 s first delay. The
    /// current controller stays assigned and is not stopped.
    /// </summary>
    public void Stop()
    {
      if (tcp_client != null)
      {
        tcp_client.Disconnect();
      }

      if (keepaliveTimer != null)
      {
        keepaliveTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
      }

      if (autodetectTimer != null)
      {
        autodetectTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
        this.autodetectRunning = false;
      }

      if (signalStrengthTimer != null)
      {
        signalStrengthTimer.Dispose();
        signalStrengthTimer = null;
      }

      if (sp_manager != null)
      {
        sp_manager.StopListening();
      }

      this.Running = false;
    }

    /// <summary>
    /// Applies the new address through a full Stop. Only if the router was Running does it then
    /// call Start, which reconnects TCP to the new address and goes back into detection mode.
    /// </summary>
    public void SetAddress(string tcp_host, int tcp_port)
    {
      this.tcp_host = tcp_host;
      this.tcp_port = tcp_port;

      bool should_restart = false;

      if ( (keepaliveTimer != null) && Running )
        should_restart = true;

      this.Stop();

      if (should_restart)
        this.Start();
    }

    public void Start()
    {
      this.Start(null);
    }

    /// <summary>
    /// TCP connect and the keepalive timer are handled on every call. With null, this enters
    /// detection mode: it listens on serial, re-arms the 1 s probe, and creates the signal timer
    /// (first report after 1000 ms, then every 1,800,000 ms, which is 30 minutes). With a
    /// controller, it adopts the controller, gives it a back-reference, starts it and listens. The
    /// probe timer is not touched in that case, so CheckAutodetectPacket halts it before calling
    /// this.
    /// </summary>
    public void Start(IPivotController controller)
    {
      // Connects only when not already connected; keepalive_Tick repeats this check every 5 s.
      if (!tcp_client.IsConnected)
        tcp_client.Connect(tcp_host, tcp_port);

      if (keepaliveTimer == null)
        keepaliveTimer = new System.Threading.Timer(keepalive_Tick, null, RtuRouter.KeepAliveTimeout, RtuRouter.KeepAliveTimeout);
      else
        keepaliveTimer.Change(RtuRouter.KeepAliveTimeout, RtuRouter.KeepAliveTimeout);

      this.Running = true;

      if (controller == null)
      {
        if (!sp_manager.IsListening)
          sp_manager.StartListening();

        // autodetectRunning records whether the probe timer is armed, since System.Threading.Timer
        // cannot report that itself.
        if (autodetectTimer == null)
        {
          autodetectTimer = new System.Threading.Timer(autodetect_Callback, null, AutodetectTimeout, AutodetectTimeout);
          this.autodetectRunning = true;
        }
        else
        {
          if(!this.autodetectRunning)
          {
            autodetectTimer.Change(AutodetectTimeout, AutodetectTimeout);
            this.autodetectRunning = true;
          }
        }

        if (signalStrengthTimer == null)
        {
          signalStrengthTimer = new System.Threading.Timer(signalStrength_Callback, null, AutodetectTimeout, 1800000);
        }
        else
        {
          if (!this.autodetectRunning)
            signalStrengthTimer.Change(AutodetectTimeout, AutodetectTimeout);
        }
      }
      else
      {
        this.controller = controller;
        controller.RtuRouter = this;
        controller.Start();

        if (!sp_manager.IsListening)
          sp_manager.StartListening();
      }
    }

    /// <summary>
    /// Expects a name such as "COM3": "COM" is removed and 3 is stored. int.Parse throws
    /// FormatException for other names before anything changes. The port is only reconfigured if
    /// the name differs, and listening resumes only if it was on.
    /// </summary>
    public void ChangeSerialPort(string portName)
    {
      serial_port_number = int.Parse(portName.Replace("COM", ""));

      if (sp_manager.CurrentSerialSettings.PortName != portName)
      {
        bool was_listening = false;
        
        if(sp_manager.IsListening)
        {
          sp_manager.StopListening();
          was_listening = true;
        }

        sp_manager.CurrentSerialSettings.PortName = portName;

        if (was_listening)
          sp_manager.StartListening();
      }
    }

    //
    // The following methods are used to autodetect the pivot controller
    // 

    private void autodetect_Callback(object sender)
    {
      // Writes the probe packet to serial each second. Replies arrive in
      // sp_manager_NewSerialDataRecieved, which passes them to CheckAutodetectPacket. Errors are
      // logged so the timer keeps firing.
      if (System.Threading.Monitor.TryEnter(autodetectLock))
      {
        try
        {
          SendPacketToSerial(new Packet("/*;\r\n"));
        }
        catch (Exception ex)
        {
          Logger.Add("Error in RtuRouter autodetect: " + ex.Message, LoggingTraceListener.LogLevel.ERROR);
        }
        finally
        {
          System.Threading.Monitor.Exit(autodetectLock);
        }
      }
    }

    private void keepalive_Tick(object sender)
    {
      if (System.Threading.Monitor.TryEnter(keepaliveLock))
      {
        try
        {
          // Serial data resets this counter, so it only grows while the controller is silent.
          this.controllerAliveCounter += RtuRouter.KeepAliveTimeout;
          if (this.controllerAliveCounter > RtuRouter.ControllerAliveTimeout)
          {
            this.controllerAliveCounter = 0;
            if (controller != null)
            {
              controller.Stop();
              controller = null;
            }
            // Dropping the controller and calling Start(null) re-enters detection mode, so any
            // controller type can be claimed again.
            this.Start(null);
          }

          // Runs on every tick, whether or not the controller timed out, so a dropped TCP link is
          // retried every 5 s.
          if (!tcp_client.IsConnected)
            tcp_client.Connect(tcp_host, tcp_port);
        }
        catch (Exception ex)
        {
          Logger.Add("Error in RtuRouter keepalive: " + ex.Message, LoggingTraceListener.LogLevel.ERROR);
        }
        finally
        {
          System.Threading.Monitor.Exit(keepaliveLock);
        }
      }
    }

    private void signalStrength_Callback(object sender)
    {
      SendSignalStrength();
    }

    /// <summary>
    /// 99 is both the start value and the reading that suppresses the report, so nothing is sent
    /// for it or while TCP is down. A reading of 23 sends ';' + uid + "000F23,99|0,1\r\n".
    /// </summary>
    public void SendSignalStrength()
    {
      NetcommRDB rdb_obj = new NetcommRDB();
      int rssi = 99;

      if (tcp_client.IsConnected)
      {
        if ((rssi = rdb_obj.GetSignal()) != 99)
        {
          string signal_strength_report = ";" + this.uid + "000F" + rssi +",99|0,1\r\n";
          tcp_client.Send(signal_strength_report);
        }
      }
    }

    /// <summary>
    /// Offers the buffered bytes to each discovered controller in list order; the loop variable
    /// hides the controller field, hence this.controller below. Any match halts the probe timer. A
    /// match of a new type stops the old controller and starts the new one. A match of the current
    /// type changes nothing, and the loop goes on to later candidates.
    /// </summary>
    public void CheckAutodetectPacket(byte[] data)
    {
      foreach (IPivotController controller in this.AvailableControllers)
      {
        if (controller.Autodetect(data))
        {
          if (autodetectTimer != null)
            autodetectTimer.Change(System.Threading.Timeout.Infinite, System.Threading.Timeout.Infinite);
          this.autodetectRunning = false;

          if (this.controller == null || controller.GetType() != this.controller.GetType())
          {
            if (this.controller != null)
              this.controller.Stop();

            this.controller = controller;

            this.Start(this.controller);
            return;
          }
        }
      }
    }

    //
    // The format of the packets received through the tcp channel is ';UID0004;PACKET' followed by ';UID0006;'
    //
    private Queue<byte> autodetectBuffer = new Queue<byte>();
    /// <summary>
    /// Raw TCP bytes waiting for a complete ';'-delimited packet; AddToBuffer appends to it and
    /// trims it from the front.
    /// </summary>
    List<byte> tcp_rec_buffer = new List<byte>();
    private bool autodetectRunning = false;

    /// <summary>
    /// Runs for each serial chunk, and any data counts as controller activity. The last 100 bytes
    /// are kept (after 130 bytes, the oldest 30 are gone) and re-checked for detection on every
    /// chunk, so a swap to another controller type can happen at any time. The chunk is parsed and
    /// forwarded only when no probe was running on entry, so the chunk that ends detection is not
    /// forwarded.
    /// </summary>
    private void sp_manager_NewSerialDataRecieved(object sender, SerialDataEventArgs e)
    {
      this.controllerAliveCounter = 0;

      byte[] data = e.Data;

      foreach (byte b in data)
      {
        this.autodetectBuffer.Enqueue(b);
        if (this.autodetectBuffer.Count > 100)
        {
          this.autodetectBuffer.Dequeue();
        }
      }
      if (this.autodetectRunning)
      {
        CheckAutodetectPacket(this.autodetectBuffer.ToArray());
      }
      else
      {
        CheckAutodetectPacket(this.autodetectBuffer.ToArray());

        if (controller != null)
        {
          // Parses only the new chunk, not the rolling buffer; an empty result sends nothing.
          data = controller.Parse(e.Data);
          if (data.Length > 0)
          {
            // A new thread lets the serial handler return without waiting on the TCP send.
            Thread thread = new Thread(new ParameterizedThreadStart(SendPacketToTCP));
            thread.Start(data);
          }
        }
      }
    }

    /// <summary>
    /// Takes object so it can run as a ParameterizedThreadStart. With a 13-character uid, the
    /// header ';' + uid + "0004" is 18 bytes; a 3-byte payload makes send_bytes 18 + 3 + 1 = 22
    /// bytes, and the assignments inside CopyTo move offset to 18, then 21.
    /// </summary>
    public void SendPacketToTCP(object data)
    {
      byte[] bytes = (byte[])data;

      byte[] byte_start = System.Text.UTF8Encoding.UTF8.GetBytes(";" + uid + "0004");
      byte[] byte_end = System.Text.UTF8Encoding.UTF8.GetBytes(";");

      byte[] send_bytes = new byte[byte_start.Length + bytes.Length + byte_end.Length];

      int offset = 0;
      byte_start.CopyTo(send_bytes, offset);
      bytes.CopyTo(send_bytes, offset = offset + byte_start.Length);
      byte_end.CopyTo(send_bytes, offset = offset + bytes.Length);

      tcp_client.Send(send_bytes);
    }


    /// <summary>
    /// SocketClient callback; only the first length bytes of request are valid.
    /// </summary>
    public void TCPMessageReceived(byte[] request, int length)
    {
      AddToBuffer(request, length); //The socket layer will inform us when we have data to handle, so just instantly add to our buffer
    }

    public void TCPMessageSent(string error)
    {

    }

    /// <summary>
    /// Announces the device on each connect: first a "0006" packet, then the version under "FFFF".
    /// </summary>
    public void TCPConnected()
    {
      if (tcp_client.IsConnected)
      {
        tcp_client.Send(";" + uid + "0006;");

        tcp_client.Send(";" + uid + "FFFF" + version + "\r\n*;");
      }
    }

    /// <summary>
    /// Appends the new bytes, then acts only once at least two ';' bytes are buffered. Each body
    /// between an opening and a closing ';' loses its uid prefix and is dispatched on its first
    /// four characters. Bytes up to the last closing ';' handled are then dropped.
    /// </summary>
    private void AddToBuffer(byte[] newData, int length)
    {
      for (int i = 0; i < length; i++)
        tcp_rec_buffer.Add(newData[i]);

      //If we find 2 packets' end bytes, we treat the bytes that make up the two packets
      //as an individual request to handle
      if(tcp_rec_buffer.FindAll((s) => s.Equals((byte)';')).Count >= 2)
      {
        byte[] bytes = tcp_rec_buffer.ToArray();

        int ignore_count = 0;
        int end_index = 0;

        List<byte> receivedPacket = new List<byte>();

        try
        {
          // Bytes after an opening ';' are collected, and the next ';' closes the packet. Only a
          // recognised code resets ignore_count to 0, which lets a later ';' open another packet.
          for(int i = 0; i < bytes.Length; i++)
          {
            byte b = bytes[i];
            
            if(b==';')
            ignore_count++;
            
            
            else if (ignore_count == 1)
            receivedPacket.Add(b);
            

            if (ignore_count == 2)
            {
              // The trim below cuts through this index, so a partial packet after it stays
              // buffered for the next call.
              end_index = i;

              byte[] p = receivedPacket.ToArray();

              // A 19-byte body made of a 13-character uid starting with 'M', then "0004", then 2
              // payload bytes, loses 13 bytes here. Bodies not starting with 'M' but longer than
              // 12 bytes lose 8 instead.
              if (p[0] == 'M' & p.Length>=17 )
                {
                  receivedPacket.RemoveRange(0, 13);
                  p = receivedPacket.ToArray();
                }
              else if (p.Length > 12)
              {
                receivedPacket.RemoveRange(0, 8);
                p = receivedPacket.ToArray();
              }

              // For "0004", the code is removed and the remaining bytes are written to the serial
              // port.
              if (p[0] == '0' && p[1] == '0' && p[2] == '0' && p[3] == '4')
              {
                ignore_count = 0;
                receivedPacket.RemoveRange(0, 4);

                sp_manager.SendData(receivedPacket.ToArray(), receivedPacket.Count);
              }

              if (p[0] == 'F' && p[1] == 'F' && p[2] == 'F' && p[3] == 'F')
              {
                  ignore_count = 0;
                  receivedPacket.RemoveRange(0, 4);
                  // Decoded with the platform default encoding; only a body containing "wr+info"
                  // gets the version reply.
                  if(System.Text.Encoding.Default.GetString(receivedPacket.ToArray()).Contains("wr+info"))
                    tcp_client.Send(";" + uid + "FFFF" + version + "\r\n*;");
              }

              if (p[0] == '0' && p[1] == '0' && p[2] == '0' && p[3] == 'F')
              {
                ignore_count = 0;
                this.SendSignalStrength();
              }

              // For "0011", the reply carries the bare assembly version, without the "VRIRTU"
              // prefix that version holds.
              if (p[0] == '0' && p[1] == '0' && p[2] == '1' && p[3] == '1')
              {
                ignore_count = 0;
                tcp_client.Send(";" + uid + "0011" + Assembly.GetEntryAssembly().GetName().Version + "\r\n");
              }

              receivedPacket.Clear();
            }
          }
        }
        catch (Exception e) { }

        // Any exception while inspecting a packet, for example one under four bytes, is swallowed,
        // and the buffer is still trimmed through end_index.
        tcp_rec_buffer.RemoveRange(0, end_index + 1);   
      }
    }

    object SendingDataLock = new object();
    /// <summary>
    /// The lock keeps probe writes and other sends from interleaving. Listening starts first so a
    /// reply to the written bytes is captured.
    /// </summary>
    public void SendPacketToSerial(Packet p)
    {
      lock (SendingDataLock)
      {
        if (sp_manager != null && !sp_manager.IsListening)
          sp_manager.StartListening();

        sp_manager.SendData(p.GetBytes());
      }
    }

    #region IPhysicalController interface methods

    /// <summary>
    /// Available and ControllerAvailable return the same value: false until a controller is set,
    /// then whatever that controller reports.
    /// </summary>
    public bool Available
    {
      get { return (this.controller != null) && this.controller.Available; }
    }

    public bool ControllerAvailable
    {
      get { return (this.controller != null) && this.controller.Available; }
    }

    public bool Initialise()
    {
      // Unlike the other members here, this forwards without a null check, so a controller must
      // already be set.
      return this.controller.Initialise();
    }

    /// <summary>
    /// The setters are dropped silently while no controller is set.
    /// </summary>
    public void SetTravelSpeed(double speed_proportion)
    {
      if (this.controller != null)
        this.controller.SetTravelSpeed(speed_proportion);
    }

    public void SetEndGun1(bool state)
    {
      if (this.controller != null)
        this.controller.SetEndGun1(state);
    }

    public void SetEndGun2(bool state)
    {
      if (this.controller != null)
        this.controller.SetEndGun2(state);
    }

    /// <summary>
    /// The getters return fixed defaults without a controller: 0, TravelDirection.Stop,
    /// IrrigatorMode.Pivot or false.
    /// </summary>
    public double GetTravelSpeed()
    {
      if (this.controller != null)
        return this.controller.GetTravelSpeed();
      else
        return 0;
    }

    public TravelDirection GetTravelDirection()
    {
      if (this.controller != null)
        return this.controller.GetTravelDirection();
      else
        return TravelDirection.Stop;
    }


    public IrrigatorMode GetIrrigatorMode()
    {
      if (this.controller != null)
        return this.controller.GetIrrigatorMode();
      else
        return IrrigatorMode.Pivot;
    }

    public bool GetIrrigatingStatus()
    {
      if (this.controller != null)
        return this.controller.GetIrrigatingStatus();
      else
        return false;
    }

    public bool GetRunningStatus()
    {
      if (this.controller != null)
        return this.controller.GetRunningStatus();
      else
        return false;
    }

    public double GetPressureValue()
    {
      if (this.controller != null)
        return this.controller.GetPressureValue();
      else
        return 0;
    }

    public bool GetChemigating()
    {
      if (this.controller != null)
        return this.controller.GetChemigating();
      else
        return false;
    }

    public bool GetACC1()
    {
      if (this.controller != null)
        return this.controller.GetACC1();
      else
        return false;
    }

    public bool GetACC2()
    {
      if (this.controller != null)
        return this.controller.GetACC2();
      else
        return false;
    }

    #endregion
  }
}
