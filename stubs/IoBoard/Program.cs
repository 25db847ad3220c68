// Device stand-in for the VRI I/O board and its radio mesh (see README, stubs/): the console program
// started by the README's run, written from this project's callers. Not the board's own code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using Mono.Unix;
using Mono.Unix.Native;
using TALVIDEX.Common;
using TALVIDEX.VRI;

namespace IoBoard
{
    public class Program
    {
        private const string Usage =
            "IoBoard.exe PORT STORAGE [--inputs FILE] [--angle DEG] [--time-scale X]\n" +
            "    answers VRIController on a pseudo terminal linked at PORT (a path, or COMn for\n" +
            "    /dev/ttyS(n-1) as the controller maps it); the nodes are those of\n" +
            "    STORAGE/Plans/definition.vridef. FILE holds lines IN1..IN7=0|1|duty, AN0..AN3=mV,\n" +
            "    <node MAC>=0|1 and is read again whenever it changes. DEG: the arm's start bearing,\n" +
            "    anticlockwise from east (90). X: speeds the arm up (1; 0 holds it still).\n" +
            "IoBoard.exe --make-storage STORAGE [--com N] [--rtu-com N] [--api-port P] [--rtu-port P]\n" +
            "    writes a demo pivot there (definition, plans North and South, settings.xml naming the\n" +
            "    I/O board on COM N (50) and the pivot panel on COM N (51)); FieldNET on 127.0.0.1,\n" +
            "    the API on http port P (7002), the RTU server on port P (7000).";

        public static int Main(string[] args)
        {
            List<string> positional = new List<string>();
            Dictionary<string, string> options = new Dictionary<string, string>();
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--make-storage")
                {
                    options[args[i]] = "";
                }
                else if (args[i].StartsWith("--") && i + 1 < args.Length)
                {
                    options[args[i]] = args[++i];
                }
                else
                {
                    positional.Add(args[i]);
                }
            }

            if (options.ContainsKey("--make-storage") && positional.Count == 1)
            {
                DemoStorage.Write(positional[0], Option(options, "--com", 50), Option(options, "--rtu-com", 51), Option(options, "--api-port", 7002), Option(options, "--rtu-port", 7000));
                Console.WriteLine("Demo pivot written to " + Path.GetFullPath(positional[0]));
                return 0;
            }
            if (positional.Count != 2)
            {
                Console.Error.WriteLine(Usage);
                return 2;
            }

            string link = positional[0];
            int com;
            if (link.StartsWith("COM") && int.TryParse(link.Substring(3), out com))
            {
                link = "/dev/ttyS" + (com - 1);
            }

            Definition definition = ReadDefinition(positional[1]);
            if (definition == null)
            {
                Console.Error.WriteLine("No definition in " + positional[1]);
                return 1;
            }

            using (PseudoTerminal pty = new PseudoTerminal())
            {
                pty.Link(link);
                Board board = new Board(pty, definition, Option(options, "--angle", 90.0), Option(options, "--time-scale", 1.0));
                board.Log = line => Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + line);
                board.Start();

                Console.WriteLine("I/O board stand-in on " + link + " (" + pty.SlavePath + "), nodes:");
                foreach (JsonNode n in definition.Nodes)
                {
                    Console.WriteLine("  " + n.mac_address + " at " + n.ToNode().DistanceFromA + " m");
                }

                string inputs;
                Thread poller = null;
                if (options.TryGetValue("--inputs", out inputs))
                {
                    poller = new Thread(() => PollInputs(inputs, board));
                    poller.IsBackground = true;
                    poller.Start();
                }

                UnixSignal.WaitAny(new UnixSignal[] { new UnixSignal(Signum.SIGINT), new UnixSignal(Signum.SIGTERM) });
                board.Dispose();
            }
            return 0;
        }

        /// <summary>
        /// STORAGE/Plans/definition.vridef, read as DefinitionManager reads it; null without one.
        /// </summary>
        public static Definition ReadDefinition(string storagePath)
        {
            string path = Path.Combine(Path.Combine(storagePath, "Plans"), "definition.vridef");
            if (!File.Exists(path))
            {
                return null;
            }
            byte[] json = Utilities.GetZippedFileContents(path, "definition.json");
            Definition definition = new Definition();
            return json != null && definition.LoadFromJSON(System.Text.Encoding.ASCII.GetString(json)) ? definition : null;
        }

        /// <summary>
        /// Applies the inputs file whenever its time stamp changes.
        /// </summary>
        private static void PollInputs(string file, Board board)
        {
            DateTime seen = DateTime.MinValue;
            while (true)
            {
                try
                {
                    if (File.Exists(file) && File.GetLastWriteTime(file) != seen)
                    {
                        seen = File.GetLastWriteTime(file);
                        foreach (string raw in File.ReadAllLines(file))
                        {
                            string line = raw.Trim();
                            int eq = line.IndexOf('=');
                            if (line.StartsWith("#") || eq < 0)
                            {
                                continue;
                            }
                            string name = line.Substring(0, eq).Trim().ToUpper();
                            int value = int.Parse(line.Substring(eq + 1).Trim());

                            if (name.StartsWith("IN") && name.Length == 3)
                            {
                                board.SetInput(name[2] - '1', value);
                            }
                            else if (name.StartsWith("AN") && name.Length == 3)
                            {
                                // Constants.ADCValues: AN0..AN3 are channels 3..0.
                                board.SetAnalog(3 - (name[2] - '0'), value);
                            }
                            else
                            {
                                board.SetNodeAvailable(name, value != 0);
                            }
                            Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " input " + name + " = " + value);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine("inputs file " + file + ": " + ex.Message);
                }
                Thread.Sleep(500);
            }
        }

        private static int Option(Dictionary<string, string> options, string name, int fallback)
        {
            string v;
            return options.TryGetValue(name, out v) ? int.Parse(v) : fallback;
        }

        private static double Option(Dictionary<string, string> options, string name, double fallback)
        {
            string v;
            return options.TryGetValue(name, out v) ? double.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : fallback;
        }
    }
}
