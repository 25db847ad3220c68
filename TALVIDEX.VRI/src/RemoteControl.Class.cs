/*
 * Exposes a text command interface for a StateMachine's irrigator over a TCP socket server on port
 * 15000. StartSocketListener creates and starts the server, then attaches SocketProcessGet and
 * SocketProcessSet as its GET and SET handlers. GET requests return space-separated status lines
 * built from the irrigator's runtime data, node list and available plans. SET requests change
 * broadcast frequency and rate, pause state or the normal plan, or unpack plan zip archives found
 * in the storage Plans folder. Each reply starts with the request keyword so the client can match
 * it to its request.
 */
using System;
using System.IO;
using ICSharpCode.SharpZipLib.Zip;
using TALVIDEX.Common.GIS.Objects;
using TALVIDEX.VRI.SocketServe;
using TALVIDEX.Common;
using System.Text;

namespace TALVIDEX.VRI
{
    public class RemoteControl
    {
        /// <summary>
        /// Supplies the irrigator, plan lookup, storage path and broadcast and pause controls used
        /// by both handlers. It is set once, by the constructor.
        /// </summary>
        private StateMachine stateMachine;
        /// <summary>
        /// Stays null until StartSocketListener runs; the finalizer and StopSocketListener both
        /// check for null before stopping it.
        /// </summary>
        private SocketServe.SocketServer ss;

        public RemoteControl(StateMachine s)
        {
            stateMachine = s;
        }

        /// <summary>
        /// When the object is collected, the finalizer stops a server that was started, so the
        /// listener does not keep running after this object is gone.
        /// </summary>
        ~RemoteControl()
        {
            stateMachine = null;

            if (ss != null)
            {
                ss.stopServer();
                ss = null;
            }
        }

        /// <summary>
        /// Socket on 15000
        /// </summary>
        /// <param name="s"></param>
        /// <param name="request"></param>
        private void SocketProcessGet(SocketServer s, string request)
        {
            // Every exception is caught here without a reply. A null irrigator, a null current
            // plan or a send failure therefore leaves the client with no answer.
            try
            {
                // Read once per request; every case below reports from this same irrigator.
                Irrigator irrigator = stateMachine.Irrigator;
                // process incoming request

                if (request != null && request.Length > 0)
                {
                    Logger.Add(String.Format("TCP COMMAND RCVD: GET {0}", request), TALVIDEX.Common.LoggingTraceListener.LogLevel.Debug);

                    string reply = "";

                    // String matching in a switch is exact and case-sensitive, so "statdata" or
                    // "STATDATA " gets the unknown-request reply.
                    switch (request)
                    {
                        case ("STATDATA"):

                            // Fields come in a fixed order: name, span count, node count, current
                            // plan name. A name containing spaces adds extra tokens for a client
                            // that splits the reply on spaces.
                            reply = String.Format("STATDATA {0} {1} {2} {3}",
                                irrigator.Name,
                                irrigator.spans.Count,
                                irrigator.nodes.Count,
                                irrigator.currentPlan.Name
                                );
                            s.sendData(reply);
                            break;

                        case ("RUNTIME"):

                            // The five fields are mode, state, network size (neighbour plus
                            // routing table sizes), average flow rate and pressure. String.Format
                            // without a provider formats the numbers with the current culture.
                            reply = String.Format("RUNTIME {0} {1} {2} {3} {4}",
                                irrigator.runtime.mode,
                                irrigator.runtime.state,
                                irrigator.runtime.NetworkSize,
                                irrigator.runtime.currentAverageFlowRate,
                                irrigator.runtime.currentPressure
                                );
                            s.sendData(reply);
                            break;

                        case ("POSITION"):

                            // Each position goes through the coordinate system's RecalcLatLonWGS84
                            // before its Latitude and Longitude are formatted into the reply.
                            Point aPos = irrigator.runtime.currentAPosition;
                            irrigator.coordinateSystem.RecalcLatLonWGS84(aPos);
                            Point bPos = irrigator.runtime.currentBPosition;
                            irrigator.coordinateSystem.RecalcLatLonWGS84(bPos);

                            // The reply gives latitude, longitude and speed for A, then the same
                            // three values for B.
                            reply = String.Format("POSITION {0} {1} {2} {3} {4} {5}",
                                aPos.Latitude,
                                aPos.Longitude,
                                irrigator.runtime.currentAspeed,
                                bPos.Latitude,
                                bPos.Longitude,
                                irrigator.runtime.currentBspeed
                                );
                            s.sendData(reply);

                            break;

                        case ("GPSNODES"):

                            // On a non-pivot irrigator, the first GPS node becomes A and each
                            // later GPS node overwrites B, so B ends as the last GPS node. On a
                            // pivot, A stays null and B is the last GPS node. For example, GPS
                            // nodes N1, N2 and N3 on a linear give A=N1 and B=N3.
                            Node a = null;
                            Node b = null;
                            bool singleNode = irrigator.Type == TALVIDEX.VRI.IrrigatorType.Pivot;

                            // Look at nodelist and pick out two GPS Nodes linear
                            foreach (Node n in irrigator.getNodes())
                            {
                                if (n.FindFeature(NodeFeature.GPS))
                                {
                                    // single node is pivot
                                    if (a == null && !singleNode)  // Looking for node A
                                    {
                                        a = n;
                                    }
                                    else
                                    {
                                        b = n;
                                    }
                                }
                            }

                            // The reply carries zero, one or two MAC/distance pairs. The client
                            // can tell which nodes were found only by counting tokens; on a pivot,
                            // a single pair belongs to node B.
                            StringBuilder sb = new StringBuilder("GPSNODES");
                            if (a != null)
                            {
                                // found the A node - send MAC distance
                                sb.Append(String.Format(" {0} {1}", a.MAC, a.DistanceFromA));
                            }
                            if (b != null)
                            {
                                // found the B node - send MAC distance
                                sb.Append(String.Format(" {0} {1}", b.MAC, b.DistanceFromA));
                            }

                            // send dat back to requesting TCP channel 
                            s.sendData(sb.ToString());
                            break;

                        case "PLANSAVAILABLE":
                            StringBuilder planStr = new StringBuilder("PLANSAVAILABLE");
                            planStr.Append(" ");
                            // Refreshes the state machine's plan list before reading it, so plans
                            // added since the last refresh are included.
                            stateMachine.UpdateAvailablePlans();
                            // Each name is followed by a comma. Plans P1 and P2 give
                            // "PLANSAVAILABLE P1,P2,", and with no plans the reply is
                            // "PLANSAVAILABLE " with a trailing space.
                            foreach (var plan in stateMachine.availablePlans)
                            {
                                planStr.Append(plan.Name);
                                planStr.Append(",");
                            }
                            s.sendData(planStr.ToString());
                            break;

                        default:
                            s.sendData("Unknown GET Request");
                            break;
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// Socket on 15000
        /// </summary>
        /// <param name="s"></param>
        /// <param name="request"></param>
        private void SocketProcessSet(SocketServer s, string request)
        {
            // The request is the text after SET. Its first space-separated token selects the
            // command and the second is the argument; any further tokens are ignored.
            try
            {
                // process incoming request

                if (request != null)
                {
                    // Split always returns at least one element, so the length check below passes
                    // for any non-null request; an empty request yields cmd "" and the
                    // unknown-command reply. Splitting on single spaces keeps empty tokens: "PAUSE
                    // ON" gives an empty second token and takes the PAUSE failure branch.
                    String[] tokens = request.Split(' ');

                    if (tokens.Length > 0)
                    {
                        Logger.Add(String.Format("TCP COMMAND RCVD: SET {0}", request), TALVIDEX.Common.LoggingTraceListener.LogLevel.Debug);

                        string cmd = tokens[0];

                        switch (cmd)
                        {
                            case ("BROADCASTFREQ"):
                                // Without an argument, no reply is sent at all; the same holds for
                                // BROADCASTRATE, PAUSE and CHANGEPLAN.
                                if (tokens.Length > 1)
                                {
                                    try
                                    {
                                        int value = Int32.Parse(tokens[1]);
                                        // Only a non-numeric or out-of-int-range argument reaches
                                        // FAIL. In the default unchecked context, the ushort cast
                                        // wraps other values: 70000 becomes 4464 and -1 becomes
                                        // 65535.
                                        stateMachine.BroadcastSetFreq((ushort)value);
                                        s.sendData("BROADCASTFREQ OK");
                                    }
                                    catch (Exception ex)
                                    {
                                        s.sendData("BROADCASTFREQ FAIL");
                                    }
                                }
                                break;

                            case ("BROADCASTRATE"):
                                if (tokens.Length > 1)
                                {
                                    try
                                    {
                                        int value = Int32.Parse(tokens[1]);

                                        // The one parsed value is passed for all four rate
                                        // arguments of BroadcastSetRate.
                                        stateMachine.BroadcastSetRate((ushort)value,
                                            (ushort)value,
                                            (ushort)value,
                                            (ushort)value
                                            );
                                        s.sendData("BROADCASTRATE OK");
                                    }
                                    catch (Exception ex)
                                    {
                                        s.sendData("BROADCASTRATE FAIL");
                                    }
                                }
                                break;

                            case ("SENDUPDATE"):
                                // Acknowledged without calling anything on the state machine.
                                s.sendData("SENDUPDATE OK");
                                break;

                            case ("PAUSE"):
                                if (tokens.Length > 1)
                                {
                                    try
                                    {
                                        if (tokens[1] == "ON")
                                        {
                                            stateMachine.Paused = true;
                                            s.sendData("PAUSE ON OK");
                                        }
                                        else if (tokens[1] == "OFF")
                                        {
                                            stateMachine.Paused = false;
                                            s.sendData("PAUSE OFF OK");
                                        }
                                        else
                                        {
                                            // Any argument other than exactly "ON" or "OFF"
                                            // unpauses and reports failure, so a malformed PAUSE
                                            // leaves the machine running rather than keeping its
                                            // previous pause state.
                                            stateMachine.Paused = false;
                                            s.sendData("PAUSE OFF FAIL");
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        stateMachine.Paused = false;
                                        s.sendData("PAUSE OFF FAIL");
                                    }
                                }
                                break;

                            case ("CHANGEPLAN"):
                                if (tokens.Length > 1)
                                {
                                    string reply = "UNKNOWN";
                                    string PlanName = tokens[1];
                                    // Only a plan that the state machine resolves by name is
                                    // installed as normalPlan. An unknown name replies "CHANGEPLAN
                                    // UNKNOWN" and keeps the current plan; since only tokens[1] is
                                    // used, a name must be a single token.
                                    ApplicationPlan.BaseApplicationPlan plan = stateMachine.GetApplicationPlan(PlanName);

                                    if (plan != null)
                                    {
                                        stateMachine.normalPlan = plan;
                                        reply = "OK";
                                    }

                                    s.sendData(string.Format("CHANGEPLAN {0}", reply));
                                }
                                break;

                            case ("FINDEXTRACTPLANS"):
                                try
                                {
                                    // Passes true, so every zip replaces an already extracted
                                    // folder of the same name. A failure while moving an old
                                    // folder aside reaches the catch below and replies FAIL.
                                    FindExtractPlans(true);
                                    s.sendData("FINDEXTRACTPLANS OK");
                                }
                                catch (Exception ex)
                                {
                                    s.sendData("FINDEXTRACTPLANS FAIL");
                                }
                                break;

                            default:
                                s.sendData("Unknown SET Command");
                                break;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
            }
        }

        /// <summary>
        /// The server is created and started before the delegates are attached. If a
        /// SocketException is thrown, for example because the port is in use, ss stays assigned but
        /// has no handlers.
        /// </summary>
        public void StartSocketListener()
        {
            try
            {
                // create sockets on 15000
                ss = new SocketServer();
                ss.startServer(15000);

                // set delegate
                ss.processGetFunction = SocketProcessGet;
                ss.processSetFunction = SocketProcessSet;
            }
            catch (System.Net.Sockets.SocketException ex)
            {
            }
        }

        /// <summary>
        /// Stops the server but leaves ss set, so a later finalizer run calls stopServer on it
        /// again.
        /// </summary>
        public void StopSocketListener()
        {
            if (ss != null)
            {
                ss.stopServer();
            }
        }

        private void FindExtractPlans(bool overwriteExisting)
        {
            // The path is StoragePath with "Plans\" appended directly, so StoragePath must end in
            // a path separator.
            DirectoryInfo plansPath = new DirectoryInfo(stateMachine.StoragePath + @"Plans\");

            if (plansPath.Exists)
            {
                FileInfo[] findFiles;
                DirectoryInfo[] findDirs;

                findFiles = plansPath.GetFiles();
                findDirs = plansPath.GetDirectories();

                // look for zip file
                foreach (FileInfo fZip in findFiles)
                {
                    // The extension test ignores case. The target folder is the zip name minus its
                    // last four characters, so Field7.ZIP extracts into Plans\Field7.
                    if (fZip.Extension.ToLower() == ".zip")
                    {
                        DirectoryInfo dirPlan = new DirectoryInfo(plansPath.FullName + fZip.Name.Substring(0, fZip.Name.Length - 4));

                        // An existing folder is skipped unless overwriteExisting is true. When
                        // overwriting, the old folder is first renamed to a _tmp1234 sibling,
                        // after deleting any stale one, so it can be restored if extraction fails.
                        if (!dirPlan.Exists || overwriteExisting)
                        {
                            // make a copy of the old directory first
                            string dirPlanName_tmp1234 = dirPlan.FullName + "_tmp1234";

                            if (dirPlan.Exists)
                            {
                                if (Directory.Exists(dirPlanName_tmp1234))
                                {
                                    Directory.Delete(dirPlanName_tmp1234, true);
                                }
                                DirectoryInfo di = new DirectoryInfo(dirPlan.FullName);
                                di.MoveTo(dirPlanName_tmp1234);
                            }

                            try
                            {
                                FastZip z = new FastZip();
                                // A null file filter extracts every entry in the archive.
                                z.ExtractZip(fZip.FullName, dirPlan.FullName, null);
                                Logger.Add(String.Format("Plan {0} found and extracted successfully", dirPlan.FullName), TALVIDEX.Common.LoggingTraceListener.LogLevel.Debug);

                                // delete the temporary name
                                if (Directory.Exists(dirPlanName_tmp1234))
                                {
                                    // The backup and the zip are deleted only after a successful
                                    // extraction, so a zip that failed stays in place and is tried
                                    // again on the next FINDEXTRACTPLANS.
                                    Directory.Delete(dirPlanName_tmp1234, true);
                                }
                                if (fZip.Exists)
                                {
                                    fZip.Delete();
                                }
                            }
                            catch (Exception ex)
                            {
                                // Rollback removes the partly extracted folder and moves the
                                // backup back. With no backup, as on a first extraction, the
                                // partial folder stays; the exception is not rethrown, so the
                                // caller still replies OK.
                                if (Directory.Exists(dirPlanName_tmp1234))
                                {
                                    if (Directory.Exists(dirPlan.FullName))
                                    {
                                        Directory.Delete(dirPlan.FullName, true);
                                    }
                                    Directory.Move(dirPlanName_tmp1234, dirPlan.FullName);
                                }
                            }

                            
                        }
                    }
                }
            }
        }


    }   // class RemoteControl
}
