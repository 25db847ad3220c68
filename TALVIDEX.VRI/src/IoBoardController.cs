using System;
using System.Collections.Generic;
using TALVIDEX.Common;
using TALVIDEX.VRI.RtuRouter;

namespace TALVIDEX.VRI
{
    /// <summary>
    /// Driver of the VRI I/O board, which is also the coordinator of the radio mesh of valve nodes,
    /// on a serial port (COM4 until ChangeComPort; 115200 baud, 8N1).
    ///
    /// Every frame, both ways, is Command.getBytes: AA AA len cmd data[len] (no check byte).
    /// To the board: the coordinator functions of Constants.ControllerFunctions, and
    /// COORD_FUNC_SEND (0x10) with data = the node's 8-byte MAC + the payload for the node
    /// (MAC of 8 zero bytes = every node). The board's I/O (pins as Constants.IOValues number them:
    /// OUT1..OUT8 = 8..15, IN1..IN7 = 0..6; ADC channels as Constants.ADCValues: AN0..AN3 = 3,2,1,0):
    ///   0x50 set output        [pin, 0|1]
    ///   0x51 set output PWM    [pin, period ms (32 bits), duty 0..10000 (16 bits)], big-endian;
    ///                          the travel speed, period 60000 ms (a percent timer)
    ///   0x58 get input         [pin]           -> 0x40 [pin, 0|1]
    ///   0x59 get input (16)    [pin]           -> 0x41 [pin, duty 0..10000 (16 bits)] (a PWM input)
    ///   0x60 set input mode    [pin, 1 PWM | 2 on/off]  (inputs are on/off until set)
    ///   0x5B get ADC           [channel]       -> 0x48 [channel, millivolts (16 bits)]
    ///   0x24 get version       []              -> 0x37 [4 bytes, shown "a.b.c.d"]
    /// Those replies, and the acks 0xA0 / 0xA1 [], are taken in here; every other frame from the
    /// board (0x30, 0x35, 0x36, 0x80, 0x81, 0x85, 0x91, ...) goes into the queue StateMachine
    /// drains. A frame whose len is over Constants.FunctionMaxDataLengths(cmd) is no frame: the
    /// reader moves on to the next AA AA.
    /// The getters send their request and answer from the last reply to it (before any reply:
    /// off, 0, Undefined).
    /// </summary>
    public class IoBoardController : IDisposable
    {
        private const int BaudRate = 115200;
        private const int AliveTimeout = 10000;
        private const int SpeedPeriod = 60000;
        private const byte Key = (byte)Constants.ControllerFunctions.REC_KEY;

        internal SerialPortManager serialPort = new SerialPortManager();
        private int comPort = 4;
        private bool disposed = false;

        private object replyLock = new object();
        private List<byte> received = new List<byte>();
        private Queue<Command> replies = new Queue<Command>();
        private DateTime lastFrame = DateTime.MinValue;

        // Last replies: input pin -> on, input pin -> 16-bit value, ADC channel -> millivolts.
        private Dictionary<int, bool> inputs = new Dictionary<int, bool>();
        private Dictionary<int, int> inputs16 = new Dictionary<int, int>();
        private Dictionary<int, int> analogs = new Dictionary<int, int>();
        private string version = "";

        private double travelSpeed = 0.0;

        private IOsettings.OutputList speedOutput = IOsettings.OutputList.OUT8;
        private IOsettings.OutputList endgun1Output = IOsettings.OutputList.OUT7;
        private IOsettings.OutputList endgun2Output = IOsettings.OutputList.OUT6;
        private IOsettings.InputList directionInput = IOsettings.InputList.IN1;
        private IOsettings.InputList modeInput = IOsettings.InputList.IN2;
        private IOsettings.InputList runningInput = IOsettings.InputList.IN3;
        private IOsettings.InputList irrigatingInput = IOsettings.InputList.IN4;
        private IOsettings.InputList chemigateInput = IOsettings.InputList.IN1;
        private IOsettings.InputList effluentInput = IOsettings.InputList.IN1;
        private IOsettings.InputListDisable[] fieldPlusInputs = { IOsettings.InputListDisable.DISABLED, IOsettings.InputListDisable.DISABLED, IOsettings.InputListDisable.DISABLED, IOsettings.InputListDisable.DISABLED };
        private IOsettings.AnalogList pressureAnalog = IOsettings.AnalogList.AN0;
        private IOsettings.PressureSensorType pressureSensorType = IOsettings.PressureSensorType.Raw_Voltage;

        public IoBoardController()
        {
            SerialSettings settings = serialPort.CurrentSerialSettings;
            settings.PortName = "COM" + comPort;
            settings.BaudRate = BaudRate;
            settings.DataBits = 8;
            settings.Parity = System.IO.Ports.Parity.None;
            settings.StopBits = System.IO.Ports.StopBits.One;
            serialPort.NewSerialDataRecieved += new EventHandler<SerialDataEventArgs>(SerialDataReceived);
        }

        /// <summary>
        /// Opens the port and asks the board for its version. False if the port would not open
        /// (every send tries again).
        /// </summary>
        public bool Initialise()
        {
            if (!serialPort.IsListening)
            {
                serialPort.StartListening();
            }

            SendCommandController((byte)Constants.ControllerFunctions.COORD_FUNC_GETVERSION, 0, new byte[0]);

            return serialPort.IsListening;
        }

        public void Dispose()
        {
            disposed = true;
            serialPort.Dispose();
        }

        /// <summary>
        /// The port is open and the board sent a frame in the last AliveTimeout ms.
        /// </summary>
        public bool Available
        {
            get
            {
                lock (replyLock)
                {
                    return serialPort.IsListening && (DateTime.Now - lastFrame).TotalMilliseconds < AliveTimeout;
                }
            }
        }

        public int ComPort()
        {
            return comPort;
        }

        public void ChangeComPort(int comPort)
        {
            if (comPort != this.comPort)
            {
                this.comPort = comPort;
                serialPort.CurrentSerialSettings.PortName = "COM" + comPort;

                if (serialPort.IsListening)
                {
                    serialPort.StopListening();
                    serialPort.StartListening();
                }
            }
        }

        /// <summary>
        /// The board's firmware version, "" until it has told it.
        /// </summary>
        public string GetVersion()
        {
            if (version == "")
            {
                SendCommandController((byte)Constants.ControllerFunctions.COORD_FUNC_GETVERSION, 0, new byte[0]);
            }

            return version;
        }

        #region Frames

        public int GetDataQueueLength()
        {
            lock (replyLock)
            {
                return replies.Count;
            }
        }

        /// <summary>
        /// The oldest reply not taken yet; null if there is none.
        /// </summary>
        public Command GetDataQueueNext()
        {
            lock (replyLock)
            {
                return replies.Count > 0 ? replies.Dequeue() : null;
            }
        }

        /// <summary>
        /// Sends a coordinator function with the first length bytes of data.
        /// </summary>
        public void SendCommandController(byte command, int length, byte[] data)
        {
            Command c = new Command();
            c.command = command;
            c.data = new byte[length];
            Array.Copy(data, c.data, length);

            Send(c);
        }

        /// <summary>
        /// Sends the first length bytes of data to the node with that MAC, through the coordinator.
        /// </summary>
        public void SendCommandNetwork(byte[] mac, byte[] data, int length)
        {
            Command c = new Command();
            c.command = (byte)Constants.ControllerFunctions.COORD_FUNC_SEND;
            c.data = new byte[mac.Length + length];
            mac.CopyTo(c.data, 0);
            Array.Copy(data, 0, c.data, mac.Length, length);

            Send(c);
        }

        /// <summary>
        /// Written at once; a port that is not open is opened first. With no board the frame is lost.
        /// </summary>
        private void Send(Command command)
        {
            if (disposed)
            {
                return;
            }

            try
            {
                if (!serialPort.IsListening)
                {
                    serialPort.StartListening();
                }

                if (serialPort.IsListening)
                {
                    serialPort.SendData(command.getBytes());
                }
            }
            catch (Exception ex)
            {
                Logger.Add("Error sending to the I/O board: " + ex.Message, LoggingTraceListener.LogLevel.Error);
            }
        }

        /// <summary>
        /// Bytes read from the port, in order; a frame may come in several pieces.
        /// </summary>
        internal void SerialDataReceived(object sender, SerialDataEventArgs e)
        {
            lock (replyLock)
            {
                received.AddRange(e.Data);

                while (true)
                {
                    while (received.Count >= 2 && !(received[0] == Key && received[1] == Key))
                    {
                        received.RemoveAt(0);
                    }

                    if (received.Count < 4)
                    {
                        break;
                    }

                    byte length = received[2];
                    byte command = received[3];

                    if (length > Constants.FunctionMaxDataLengths(command))
                    {
                        received.RemoveAt(0);
                        continue;
                    }

                    if (received.Count < 4 + length)
                    {
                        break;
                    }

                    Command reply = new Command();
                    reply.command = command;
                    reply.data = received.GetRange(4, length).ToArray();
                    received.RemoveRange(0, 4 + length);

                    lastFrame = DateTime.Now;
                    TakeReply(reply);
                }
            }
        }

        private void TakeReply(Command reply)
        {
            byte[] data = reply.data;

            switch (reply.command)
            {
                case (byte)Constants.ControllerFunctions.COORD_REPLY_VERSION:
                    version = string.Join(".", data);
                    break;
                case (byte)Constants.ControllerFunctions.COORD_REPLY_IO_INPUT:
                    if (data.Length == 2)
                    {
                        inputs[data[0]] = data[1] != 0;
                    }
                    break;
                case (byte)Constants.ControllerFunctions.COORD_REPLY_IO_INPUT16:
                    if (data.Length == 3)
                    {
                        inputs16[data[0]] = data[1] * 256 + data[2];
                    }
                    break;
                case (byte)Constants.ControllerFunctions.COORD_REPLY_ADC_VALUE:
                    if (data.Length == 3)
                    {
                        analogs[data[0]] = data[1] * 256 + data[2];
                    }
                    break;
                case (byte)Constants.ControllerFunctions.REPLY_ACK_OK:
                    break;
                case (byte)Constants.ControllerFunctions.REPLY_ACK_FAIL:
                    Logger.Add("The I/O board refused a command", LoggingTraceListener.LogLevel.Debug);
                    break;
                default:
                    replies.Enqueue(reply);
                    break;
            }
        }

        #endregion

        #region I/O

        private static byte Pin(IOsettings.OutputList output)
        {
            return (byte)((int)Constants.IOValues.OUTPUT_1 + (int)output);
        }

        private static byte Pin(IOsettings.InputList input)
        {
            return (byte)((int)Constants.IOValues.INPUT_1 + (int)input);
        }

        private static byte Channel(IOsettings.AnalogList analog)
        {
            switch (analog)
            {
                case IOsettings.AnalogList.AN0:
                    return (byte)Constants.ADCValues.ADC_AIN0;
                case IOsettings.AnalogList.AN1:
                    return (byte)Constants.ADCValues.ADC_AIN1;
                case IOsettings.AnalogList.AN2:
                    return (byte)Constants.ADCValues.ADC_AIN2;
                default:
                    return (byte)Constants.ADCValues.ADC_AIN3;
            }
        }

        private void SetOutput(IOsettings.OutputList output, bool state)
        {
            SendCommandController((byte)Constants.ControllerFunctions.COMMAND_I2CIO_SETOUTPUT, 2, new byte[] { Pin(output), (byte)(state ? 1 : 0) });
        }

        /// <summary>
        /// Asks for the input; answers with its last reply, false before any.
        /// </summary>
        private bool GetInput(IOsettings.InputList input)
        {
            byte pin = Pin(input);
            SendCommandController((byte)Constants.ControllerFunctions.COMMAND_I2CIO_GETINPUT, 1, new byte[] { pin });

            lock (replyLock)
            {
                bool on;
                return inputs.TryGetValue(pin, out on) && on;
            }
        }

        public void SetSpeedOutput(IOsettings.OutputList output)
        {
            speedOutput = output;
        }

        /// <summary>
        /// Drives the speed output as a percent timer: on for speed_proportion of every 60 s.
        /// </summary>
        public void SetTravelSpeed(double speed_proportion)
        {
            int duty = (int)Math.Round(speed_proportion * 10000.0);
            if (duty > 10000)
            {
                duty = 10000;
            }
            if (duty < 0)
            {
                duty = 0;
            }

            travelSpeed = duty / 10000.0;

            byte[] data = new byte[7];
            data[0] = Pin(speedOutput);
            data[1] = (byte)(SpeedPeriod >> 24);
            data[2] = (byte)(SpeedPeriod >> 16);
            data[3] = (byte)(SpeedPeriod >> 8);
            data[4] = (byte)(SpeedPeriod & 0xFF);
            data[5] = (byte)(duty >> 8);
            data[6] = (byte)duty;

            SendCommandController((byte)Constants.ControllerFunctions.COMMAND_I2CIO_SETOUTPUTPWM, 7, data);
        }

        /// <summary>
        /// The speed last put on the speed output.
        /// </summary>
        public double GetTravelSpeed()
        {
            return travelSpeed;
        }

        public void SetInputMode(IOsettings.InputList input, IOsettings.InputMode mode)
        {
            byte m = (byte)(mode == IOsettings.InputMode.PWM ? Constants.InputModes.I2C_INPUTMODE_PWM : Constants.InputModes.I2C_INPUTMODE_ONOFF);
            SendCommandController((byte)Constants.ControllerFunctions.COMMAND_I2CIO_SETINPUTMODE, 2, new byte[] { Pin(input), m });
        }

        /// <summary>
        /// The duty of a PWM input, 0 to 1.
        /// </summary>
        public double GetInputPwm(IOsettings.InputList input)
        {
            byte pin = Pin(input);
            SendCommandController((byte)Constants.ControllerFunctions.COMMAND_I2CIO_GETINPUT16, 1, new byte[] { pin });

            lock (replyLock)
            {
                int value;
                return inputs16.TryGetValue(pin, out value) ? value / 10000.0 : 0.0;
            }
        }

        public void SetEndgun1Output(IOsettings.OutputList output)
        {
            endgun1Output = output;
        }

        public void SetEndGun1(bool state)
        {
            SetOutput(endgun1Output, state);
        }

        public void SetEndgun2Output(IOsettings.OutputList output)
        {
            endgun2Output = output;
        }

        public void SetEndGun2(bool state)
        {
            SetOutput(endgun2Output, state);
        }

        public void SetDirectionInput(IOsettings.InputList input)
        {
            directionInput = input;
        }

        /// <summary>
        /// Direction input on: Forward; off: Reverse; no reply yet: Undefined.
        /// </summary>
        public TravelDirection GetTravelDirection()
        {
            byte pin = Pin(directionInput);
            GetInput(directionInput);

            lock (replyLock)
            {
                bool on;
                if (!inputs.TryGetValue(pin, out on))
                {
                    return TravelDirection.Undefined;
                }
                return on ? TravelDirection.Forward : TravelDirection.Reverse;
            }
        }

        public void SetModeInput(IOsettings.InputList input)
        {
            modeInput = input;
        }

        /// <summary>
        /// Pivot/lateral input on: Lateral; otherwise Pivot.
        /// </summary>
        public IrrigatorMode GetIrrigatorMode()
        {
            return GetInput(modeInput) ? IrrigatorMode.Lateral : IrrigatorMode.Pivot;
        }

        public void SetIrrigatingInput(IOsettings.InputList input)
        {
            irrigatingInput = input;
        }

        public bool GetIrrigatingStatus()
        {
            return GetInput(irrigatingInput);
        }

        /// <summary>
        /// The analog input in millivolts.
        /// </summary>
        public double GetAnalog(IOsettings.AnalogList analog)
        {
            byte channel = Channel(analog);
            SendCommandController((byte)Constants.ControllerFunctions.COMMAND_ADC_GETADC, 1, new byte[] { channel });

            lock (replyLock)
            {
                int value;
                return analogs.TryGetValue(channel, out value) ? value : 0.0;
            }
        }

        public void SetPressureAnalogInput(IOsettings.AnalogList analog)
        {
            pressureAnalog = analog;
        }

        public void SetPressureAnalogSensorType(IOsettings.PressureSensorType type)
        {
            pressureSensorType = type;
        }

        /// <summary>
        /// Raw_Voltage: volts. The transducers give 0.5 V at 0 and 4.5 V at their full scale (150 or
        /// 200 psi): psi.
        /// </summary>
        public double GetPressureValue()
        {
            double volts = GetAnalog(pressureAnalog) / 1000.0;

            switch (pressureSensorType)
            {
                case IOsettings.PressureSensorType.Span_150PSI:
                case IOsettings.PressureSensorType.Setra_150PSI:
                case IOsettings.PressureSensorType.Ashcroft_150PSI:
                    return (volts - 0.5) / 4.0 * 150.0;
                case IOsettings.PressureSensorType.Setra_200PSI:
                case IOsettings.PressureSensorType.Data_Instruments_200PSI:
                    return (volts - 0.5) / 4.0 * 200.0;
                default:
                    return volts;
            }
        }

        public void SetRunningInput(IOsettings.InputList input)
        {
            runningInput = input;
        }

        public bool GetRunningStatus()
        {
            return GetInput(runningInput);
        }

        public void SetChemigateInput(IOsettings.InputList input)
        {
            chemigateInput = input;
        }

        public bool GetChemigate()
        {
            return GetInput(chemigateInput);
        }

        public void SetEffluentInput(IOsettings.InputList input)
        {
            effluentInput = input;
        }

        public bool GetEffluent()
        {
            return GetInput(effluentInput);
        }

        public void SetFieldPlus1Input(IOsettings.InputListDisable input)
        {
            fieldPlusInputs[0] = input;
        }

        public void SetFieldPlus2Input(IOsettings.InputListDisable input)
        {
            fieldPlusInputs[1] = input;
        }

        public void SetFieldPlus3Input(IOsettings.InputListDisable input)
        {
            fieldPlusInputs[2] = input;
        }

        public void SetFieldPlus4Input(IOsettings.InputListDisable input)
        {
            fieldPlusInputs[3] = input;
        }

        public InputState GetFieldPlus1()
        {
            return GetFieldPlus(0);
        }

        public InputState GetFieldPlus2()
        {
            return GetFieldPlus(1);
        }

        public InputState GetFieldPlus3()
        {
            return GetFieldPlus(2);
        }

        public InputState GetFieldPlus4()
        {
            return GetFieldPlus(3);
        }

        /// <summary>
        /// IN1..IN7 of InputListDisable are InputList's values.
        /// </summary>
        private InputState GetFieldPlus(int index)
        {
            if (fieldPlusInputs[index] == IOsettings.InputListDisable.DISABLED)
            {
                return InputState.Disabled;
            }

            return GetInput((IOsettings.InputList)fieldPlusInputs[index]) ? InputState.On : InputState.Off;
        }

        #endregion
    }
}
