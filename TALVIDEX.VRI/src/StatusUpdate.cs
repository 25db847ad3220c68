/*
 * Takes a snapshot of an irrigator's live state from a StateMachine and stores it as plain
 * JSON-shaped objects: a StatusJO holding one UpdateJO, which nests positions, endguns and a
 * MetadataJO. It can also save or load a whole StatusUpdate with DataContractSerializer.
 * LoadFromStateMachine calls BuildStatus, then tags that update with two flags: whether static
 * metadata goes out, and whether the packet is out of band. When Newtonsoft.Json writes the
 * update, the ShouldSerialize methods read those flags and the global logging level. Binary
 * per-sprinkler and per-node data are packed into byte streams and carried as lowercase hex
 * strings. BuildStatus also changes shared state: it recalculates latitude and longitude on the
 * irrigator's current A and B positions and junctions, and it sets datetime.
 */
namespace TALVIDEX.VRI
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Runtime.Serialization;
    using System.Text;
    using TALVIDEX.Common;
    using Newtonsoft.Json;
    using System.Reflection;

    [Serializable()]
    public class StatusUpdate
    {
        /// <summary>
        /// Top-level payload; BuildStatus adds exactly one UpdateJO to updates.
        /// </summary>
        [Serializable()]
        public class StatusJO
        {
            public List<UpdateJO> updates = new List<UpdateJO>();
        }

        [Serializable()]
        public class UpdateJO
        {
            public int timestamp;
            public String state;
            public String plan_name;
            public bool is_chemigation_on;
            public bool is_effluent_on;
            public String direction;
            public String mode;
            public double flowrate;
            public int connected_nodes;
            public String node_data;     //b/w null,0 and 255.  1-127 is percent, 128-255 indicates connected
            public String sprinkler_status;    //power for each sprinkler pos
            public double system_speed;
            public List<JunctionJO> position = new List<JunctionJO>();
            public List<EndgunJO> endguns = new List<EndgunJO>();
            public MetadataJO metadata;
            public Boolean archived;
            public Boolean is_out_of_band;        //if this packet was sent out of band ie the prime datagram
            [JsonIgnore]
            public Boolean sendStaticData;
            /// <summary>
            /// Newtonsoft.Json finds ShouldSerialize plus the field name by convention, so metadata
            /// is left out of the JSON unless static data was requested.
            /// </summary>
            public bool ShouldSerializemetadata()
            {
                return sendStaticData;
            }
            /// <summary>
            /// Out-of-band packets leave out the per-sprinkler status string.
            /// </summary>
            public bool ShouldSerializesprinkler_status()
            {
                return !is_out_of_band;
            }
            /// <summary>
            /// Written only when the logging level is DEBUG or later in that enum's order, the same
            /// test BuildStatus uses before it builds node_data.
            /// </summary>
            public bool ShouldSerializenode_data()
            {
                return LoggingTraceListener.Level >= LoggingTraceListener.LogLevel.DEBUG;
            }
        }

        [Serializable()]
        public class JunctionJO
        {
            /// <summary>
            /// Nullable so that junctions whose latitude and longitude both come out as 0 serialize
            /// as null; see BuildStatus.
            /// </summary>
            public double? latitude;
            public double? longitude;
            public double speed;
        }

        [Serializable()]
        public class EndgunJO
        {
            public Boolean on;
        }

        [Serializable()]
        public class MetaEndgunJO
        {
            public Boolean enabled = false;
            public double flowrate = 0d;
            public double x_offset = 0d;
            public double y_offset = 0;
            public Boolean default_state = false;
        }

        [Serializable()]
        public class ProductsJO
        {
            public String type;
            public double concentration;
        }

        /// <summary>
        /// Static data, sent from time to time
        /// </summary>
        [Serializable()]
        public class MetadataJO
        {
            public double machine_length;
            public double application_depth_100;
            public int node_count;
            public double max_speed;
            public String type;
            public List<MetaJunctionJO> junctions = new List<MetaJunctionJO>();
            public String sprinkler_data;
            public String software_version;
            public String firmware_version;
            public List<MetaEndgunJO> endguns = new List<MetaEndgunJO>();
            public Boolean is_definition_supported = true;
            public String normal_plan;
            public String effluent_plan;
            public String chemigation_plan;
            public Int32 logging_level;
            public Boolean reporting_mode;
            public Boolean force_conserve_data;
            public Boolean user_conserve_data;
        }

        [Serializable()]
        public class MetaJunctionJO
        {
            public String type;
            public double distance;
        }

        /// <summary>
        /// Set by BuildStatus to local time; the timestamp is derived from its UTC form.
        /// </summary>
        public DateTime datetime;
        public StatusJO status;
        public Boolean disableArchive;

        /// <summary>
        /// Builds a status update from the state machine.
        /// </summary>
        public bool LoadFromStateMachine(StateMachine sm, bool send_static, bool out_of_band)
        {
            try
            {
                status = BuildStatus(sm);
                if (status != null)
                {
                    // BuildStatus adds exactly one update, so the flags land on that single entry.
                    if (status.updates.Count > 0)
                    {
                        status.updates[0].sendStaticData = send_static;
                        status.updates[0].is_out_of_band = out_of_band;
                    }
                    return true;
                }
                return false;
            }
            catch (Exception ex)
            {
                // If BuildStatus throws, status is never reassigned and keeps any value from an
                // earlier call, while the method returns false.
                Logger.Add("Error in Status Update build: " + ex.Message, LoggingTraceListener.LogLevel.ERROR);
                return false;
            }
        }

        public static bool Serialize(StatusUpdate wd, string fileName)
        {
            try
            {
                // Open a file and serialize the object into it.
                Stream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write, FileShare.Write);
                // Writes XML through DataContractSerializer, not JSON, so the ShouldSerialize
                // methods and JsonIgnore play no part in saved files.
                DataContractSerializer serializer = new DataContractSerializer(typeof(StatusUpdate));
                serializer.WriteObject(stream, wd);
                stream.Close();
                return true;
            }
            catch (Exception)
            {
                // Any failure, such as a path that cannot be created, gives false with nothing
                // logged.
                return false;
            }
        }

        /// <summary>
        /// Loads status update from file
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns>null if failed, else StatusUpdate</returns>
        public static StatusUpdate DeSerialize(string fileName)
        {
            try
            {
                // FileMode.Open throws for a missing file, which the catch turns into null.
                Stream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read);
                DataContractSerializer serializer = new DataContractSerializer(typeof(StatusUpdate));
                StatusUpdate su = (StatusUpdate)serializer.ReadObject(stream);
                stream.Close();
                return su;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Reads the irrigator, IO matrix and plans from the state machine and fills one UpdateJO
        /// with live values plus one MetadataJO with static values. It returns them wrapped in a
        /// new StatusJO.
        /// </summary>
        public StatusJO BuildStatus(StateMachine s)
        {
            StatusJO js = new StatusJO();
            UpdateJO ju = new UpdateJO();
            MetadataJO jm = new MetadataJO();

            // Junctions run between the current A and B positions; the loop near the end emits one
            // metadata junction and one position entry per junction, at matching indexes.
            List<Junction> junctions = s.Irrigator.GetJunctions(s.Irrigator.runtime.currentAPosition, s.Irrigator.runtime.currentBPosition);

            foreach (Junction j in junctions)
            {
                // Later reads of j.position.Latitude and Longitude rely on this recalculation from
                // the junction's grid position.
                s.Irrigator.coordinateSystem.RecalcLatLonWGS84(j.position);
            }
            // Rounded to 5 decimals; these rounded speeds feed future junctions, system_speed and
            // the percent-based sprinkler rates below.
            double apos_speed = Math.Round(s.GetApositionTravelSpeed(), 5);
            double bpos_speed = Math.Round(s.GetBpositionTravelSpeed(), 5);
            List<Junction> futureJunctions = s.Irrigator.GetFutureJunctions(junctions, apos_speed, bpos_speed);

            ju.system_speed = Math.Max(apos_speed, bpos_speed);

            datetime = DateTime.Now;
            // Seconds since the Unix epoch in UTC, truncated to int.
            TimeSpan span = datetime.ToUniversalTime() - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            ju.timestamp = (int)span.TotalSeconds;


            s.Irrigator.coordinateSystem.RecalcLatLonWGS84(s.Irrigator.runtime.currentAPosition);
            s.Irrigator.coordinateSystem.RecalcLatLonWGS84(s.Irrigator.runtime.currentBPosition);


            // A position with zero easting and northing counts as unset, so its latitude and
            // longitude are forced to 0, replacing whatever the recalculation produced.
            if (s.Irrigator.runtime.currentAPosition.Easting == 0 && s.Irrigator.runtime.currentAPosition.Northing == 0)
            {
                s.Irrigator.runtime.currentAPosition.Latitude = 0;
                s.Irrigator.runtime.currentAPosition.Longitude = 0;
            }
            if (s.Irrigator.runtime.currentBPosition.Easting == 0 && s.Irrigator.runtime.currentBPosition.Northing == 0)
            {
                s.Irrigator.runtime.currentBPosition.Latitude = 0;
                s.Irrigator.runtime.currentBPosition.Longitude = 0;
            }

            ju.connected_nodes = s.Irrigator.runtime.NetworkSize;
            // Flow rate is reported only while irrigating, rounded to 4 decimals; otherwise it is
            // 0.
            if (s.iomatrix.GetIrrigatingStatus())
            {
                ju.flowrate = Math.Round(s.Irrigator.runtime.currentAverageFlowRate, 4);
            }
            else
            {
                ju.flowrate = 0;
            }
            // Enum name in upper case.
            ju.direction = s.iomatrix.GetTravelDirection().ToString().ToUpper();
            // Each endgun adds one entry to both metadata and update lists in the same order, so
            // index i matches across them; if only endGun2 exists it sits at index 0.
            if (s.Irrigator.endGun1 != null)
            {
                MetaEndgunJO jme = new MetaEndgunJO();
                jme.default_state = s.Irrigator.endGun1.DefaultState;
                jme.enabled = s.Irrigator.endGun1.Enabled;
                jme.flowrate = s.Irrigator.endGun1.FlowRate;
                jme.x_offset = s.Irrigator.endGun1.XOffset;
                jme.y_offset = s.Irrigator.endGun1.YOffset;
                jm.endguns.Add(jme);

                EndgunJO jue = new EndgunJO();
                jue.on = s.Irrigator.endGun1.OutputOn;
                ju.endguns.Add(jue);
            }
            if (s.Irrigator.endGun2 != null)
            {
                MetaEndgunJO jme = new MetaEndgunJO();
                jme.default_state = s.Irrigator.endGun2.DefaultState;
                jme.enabled = s.Irrigator.endGun2.Enabled;
                jme.flowrate = s.Irrigator.endGun2.FlowRate;
                jme.x_offset = s.Irrigator.endGun2.XOffset;
                jme.y_offset = s.Irrigator.endGun2.YOffset;
                jm.endguns.Add(jme);

                EndgunJO jue = new EndgunJO();
                jue.on = s.Irrigator.endGun2.OutputOn;
                ju.endguns.Add(jue);
            }
            ju.mode = s.Irrigator.runtime.mode.ToString();
            // FieldPlus mode is reported as Pivot.
            if (ju.mode == "FieldPlus")
            {
                ju.mode = "Pivot";
            }
            // cfm gets 8 bytes per sprinkler group (XOffset and SprayRadius as floats); sstm gets
            // 4 bytes per group (status float). Both are written only for groups with sprinklers,
            // so group i is at offset 8*i in one and 4*i in the other. BitConverter uses the
            // machine's byte order.
            MemoryStream cfm = new MemoryStream();
            MemoryStream sstm = new MemoryStream();
            foreach (Node n in s.Irrigator.nodes)
            {
                // Null nodes are skipped and add no bytes.
                if (n != null)
                {
                    foreach (SprinklerGroup g in n.sprinklerGroups)
                    {
                        if (g.sprinklers.Count > 0)
                        {
                            byte[] b;

                            // X offset and radius, both floats
                            b = BitConverter.GetBytes((float)g.XOffset);
                            cfm.Write(b, 0, b.Length);
                            b = BitConverter.GetBytes((float)g.SprayRadius);
                            cfm.Write(b, 0, b.Length);
                            // next byte array is float status for sprinkler
                            float status = 0;
                            // Status stays 0 for every group when not irrigating.
                            if (s.iomatrix.GetIrrigatingStatus())
                            {
                                double status_d = g.ApplicationRate;
                                // Percent-based plans turn the group's percent into a
                                // depth-per-speed figure: rate 50, ApplicationDepth100 12 and
                                // speed 2 give 0.5 * 12 / 2 = 3. Zero speed gives 0 instead of
                                // dividing by zero.
                                if (s.Irrigator.currentPlan.ApplicationType == ApplicationType.VRI_Percent_Based)
                                {
                                    if (Math.Max(apos_speed, bpos_speed) > 0)
                                    {
                                        status_d = (g.ApplicationRate / 100d) * (s.Irrigator.ApplicationDepth100 / Math.Max(apos_speed, bpos_speed));
                                    }
                                    else
                                    {
                                        status_d = 0;
                                    }
                                }
                                status = (float)status_d;
                            }
                            b = BitConverter.GetBytes(status);
                            sstm.Write(b, 0, b.Length);
                        }
                    }
                }
            }
            // Hex doubles the length: each 8-byte group entry becomes 16 characters.
            jm.sprinkler_data = ByteArrayToString(cfm.ToArray());
            ju.sprinkler_status = ByteArrayToString(sstm.ToArray());
            // node data
            if (LoggingTraceListener.Level >= LoggingTraceListener.LogLevel.DEBUG)
            {
                MemoryStream nds = new MemoryStream();
                foreach (Node n in s.Irrigator.nodes)
                {
                    if (n != null)
                    {
                        byte ndb = 0;   //quick and dirty
                        if (n.PacketsTotal > 0)
                        {
                            ndb = (byte)(((double)n.PacketsAcked / (double)n.PacketsTotal) * 100d); //(percentage of packets or null)
                        }
                        if (ndb > 127)
                        {
                            ndb = 127;
                        }
                        if (n.Available)
                        {
                            ndb += 128; //Node available flag
                        }
                        nds.WriteByte(ndb);
                    }
                }
                ju.node_data = ByteArrayToString(nds.ToArray());
            }
            else
            {
                // Null here, and ShouldSerializenode_data also omits the field at this level.
                ju.node_data = null;
            }

            // plan_name stays null when no plan is running.
            if (s.CurrentRunningPlan != null)
                ju.plan_name = s.CurrentRunningPlan.Name;

            ju.is_chemigation_on = false;
            ju.is_effluent_on = false;
            // At most one of the two flags is true; any other plan mode leaves both false.
            if (s.planMode == PlanMode.Chemigate)
            {
                ju.is_chemigation_on = true;
            }
            else if (s.planMode == PlanMode.Effluent)
            {
                ju.is_effluent_on = true;
            }
            ju.state = s.Irrigator.runtime.state.ToString();
            jm.application_depth_100 = s.Irrigator.ApplicationDepth100;
            jm.firmware_version = s.IOControl.GetVersion();
            // A version read from IO control that is unavailable is discarded as null.
            if (!s.IOControl.Available)
            {
                jm.firmware_version = null;
            }

            // Version of the process's entry assembly, not of this library.
            jm.software_version = Assembly.GetEntryAssembly().GetName().Version.ToString();
            foreach (Junction j in junctions)
            {
                // Extra junction data
                MetaJunctionJO jmj = new MetaJunctionJO();
                jmj.distance = j.distance;
                // These are separate ifs, so later matches overwrite earlier ones. An EndSystem
                // junction becomes ENDCORNER with a corner arm, but ENDZOUTER wins if a Z corner
                // is also present. Types not listed leave type null.
                if (j.type == JunctionType.Start)
                {
                    jmj.type = "START";
                }
                if (j.type == JunctionType.FieldPlus1)
                {
                    jmj.type = "FIELDPLUS";
                }
                if (j.type == JunctionType.FieldPlus2)
                {
                    jmj.type = "FIELDPLUS";
                }
                if (j.type == JunctionType.FieldPlus3)
                {
                    jmj.type = "FIELDPLUS";
                }
                if (j.type == JunctionType.FieldPlus4)
                {
                    jmj.type = "FIELDPLUS";
                }
                if (j.type == JunctionType.EndMain)
                {
                    jmj.type = "ENDMAIN";
                }
                if (j.type == JunctionType.EndZInner)
                {
                    jmj.type = "ENDZINNER";
                }
                if (j.type == JunctionType.EndSystem)
                {
                    jmj.type = "ENDSYSTEM";
                }
                if (j.type == JunctionType.EndSystem && s.Irrigator.HasCornerArm)
                {
                    jmj.type = "ENDCORNER";
                }
                if (j.type == JunctionType.EndSystem && s.Irrigator.HasZCorner)
                {
                    jmj.type = "ENDZOUTER";
                }
                jm.junctions.Add(jmj);

                // Live position for the same junction; its index in ju.position matches
                // jm.junctions.
                JunctionJO jj = new JunctionJO();
                jj.latitude = j.position.Latitude;
                jj.longitude = j.position.Longitude;
                // Latitude and longitude both 0, including positions zeroed above, are sent as
                // null.
                if (jj.latitude == 0 && jj.longitude == 0)
                {
                    jj.latitude = null;
                    jj.longitude = null;
                }

                // A one-sprinkler group at the junction's distance lets GetSprinklerTravel give
                // the travel speed at that junction from the current and future junctions.
                SprinklerGeneric sp = new SprinklerGeneric();
                sp.XOffset = jmj.distance;
                SprinklerGroup sg = new SprinklerGroup();
                sg.Add(sp);

                double travel = s.Irrigator.GetSprinklerTravel(sg, junctions, futureJunctions);
                // NaN, and any value below 0.00001 including all negatives, is reported as 0.
                if (Double.IsNaN(travel))
                    travel = 0;

                if (travel < 0.00001)
                    travel = 0;

                jj.speed = Math.Abs(travel);

                ju.position.Add(jj);
            }
            // Machine length is the last span's DistanceFromA; with no spans it stays 0.
            if (s.Irrigator.spans.Count > 0)
            {
                jm.machine_length = s.Irrigator.spans[s.Irrigator.spans.Count - 1].DistanceFromA;
            }
            jm.max_speed = s.Irrigator.MaxTowerSpeed;
            jm.node_count = s.Irrigator.nodes.Count;
            jm.type = s.Irrigator.Type.ToString();

            // The enum value minus one is sent: a Level whose integer is 3 goes out as 2.
            jm.logging_level = ((int)LoggingTraceListener.Level) - 1; // different enums, Serilog matches python
            jm.reporting_mode = s.enableReporting;
            jm.force_conserve_data = s.conserveDataForce;
            jm.user_conserve_data = s.conserveDataUser;

            // Each plan name is null when that plan is not set.
            jm.normal_plan = (s.normalPlan != null ? s.normalPlan.Name : null);
            jm.effluent_plan = (s.effluentPlan != null ? s.effluentPlan.Name : null);
            jm.chemigation_plan = (s.chemigationPlan != null ? s.chemigationPlan.Name : null);

            ju.metadata = jm;
            js.updates.Add(ju);
            return js;
        }

        /// <summary>
        /// Two lowercase hex digits per byte, in order: bytes 0x0A, 0xFF give "0aff".
        /// </summary>
        public static String ByteArrayToString(byte[] ba)
        {
            StringBuilder hex = new StringBuilder(ba.Length * 2);
            foreach (byte b in ba)
                hex.AppendFormat("{0:x2}", b);
            return hex.ToString();
        }

        /// <summary>
        /// True when any non-null update has sendStaticData set. It needs status to be set, for
        /// example by a successful LoadFromStateMachine.
        /// </summary>
        public Boolean ContainsStatic
        {
            get
            {
                foreach (UpdateJO u in this.status.updates)
                {
                    if (u != null && u.sendStaticData == true)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
    }
}
