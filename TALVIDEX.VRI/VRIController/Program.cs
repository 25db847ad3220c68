using System;
using System.Diagnostics;
using System.IO;
using System.Xml;
using Mono.Unix;
using Mono.Unix.Native;
using TALVIDEX.Common;
using TALVIDEX.VRI;

namespace VRIController
{
    /// <summary>
    /// The controller program on the irrigator's PC. Its storage folder (the first argument, else the
    /// current folder) holds Plans\definition.vridef, Plans\settings.xml and the plan folders; the
    /// log ("yyyy-MM-dd HH:mm:ss.fff message" lines, as the .vrl import reads them) goes to
    /// VRIController.vrl there. It runs until SIGINT (Ctrl+C) or SIGTERM.
    /// </summary>
    public class Program
    {
        public static int Main(string[] args)
        {
            string storagePath = Path.GetFullPath(args.Length > 0 ? args[0] : Directory.GetCurrentDirectory());
            if (!storagePath.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                storagePath += Path.DirectorySeparatorChar;
            }

            Trace.Listeners.Add(new LoggingTraceListener(storagePath + "VRIController.vrl", LoggingTraceListener.LogLevel.Debug));
            Trace.AutoFlush = true;
            Logger.Add("VRIController starting in " + storagePath, LoggingTraceListener.LogLevel.Warning);

            string settingsPath = storagePath + "Plans\\settings.xml";

            // The board is opened on the COM port settings.xml names, COM4 without one, as
            // StateMachine.LoadFromXmlDoc reads it.
            IoBoardController ioControl = new IoBoardController();
            ioControl.ChangeComPort(ComPort(settingsPath));

            StateMachine stateMachine = new StateMachine(storagePath, ioControl);

            // The state machine keeps a second copy of its settings.
            if (!stateMachine.LoadSettings(settingsPath))
            {
                stateMachine.LoadSettings(storagePath + "Plans\\settingsBackup.xml");
            }

            RemoteControl remoteControl = new RemoteControl(stateMachine);
            remoteControl.StartSocketListener();

            stateMachine.Start();

            Console.WriteLine("VRIController: storage " + storagePath + ", I/O board COM" + ioControl.ComPort() + ", plan " + (stateMachine.CurrentRunningPlan != null ? stateMachine.CurrentRunningPlan.Name : "none") + ", remote control on TCP 15000. Ctrl+C stops.");

            UnixSignal.WaitAny(new UnixSignal[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });

            Logger.Add("VRIController stopping", LoggingTraceListener.LogLevel.Warning);
            remoteControl.StopSocketListener();
            stateMachine.Dispose();
            Trace.Flush();

            return 0;
        }

        private static int ComPort(string settingsPath)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(settingsPath);
                XmlNode item = doc.SelectSingleNode("stateData/comPort");
                if (item != null)
                {
                    return int.Parse(item.InnerText);
                }
            }
            catch (Exception ex)
            {
                Logger.Add("No settings in " + settingsPath + ": " + ex.Message, LoggingTraceListener.LogLevel.Warning);
            }

            return 4;
        }
    }
}
