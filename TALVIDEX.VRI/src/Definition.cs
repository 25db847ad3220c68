/*
 * Maps an irrigator's configuration between a running state machine and a JSON definition
 * document, in both directions. Definition holds the document's top-level fields, and
 * JsonPosition, JsonNode, JsonNodeFeature and JsonSprinkler carry the nested parts, each
 * converting to and from its runtime counterpart. A Definition is filled from JSON text with
 * LoadFromJSON, or from live objects with LoadFromStateMachine or LoadFromIrrigator, and is
 * compared by value through Equals and GetHashCode. WriteToStateMachine pushes it back into a
 * StateMachine: it pauses the machine, sets the coordinate system first, and then rebuilds nodes,
 * spans, corner angles and areas in that frame. ToJSON serialises the current state as compact
 * JSON.
 */
using System;
using System.Collections.Generic;
using RestSharp;
using RestSharp.Deserializers;
using Newtonsoft.Json;
using System.Linq;

namespace TALVIDEX.VRI
{
    /// <summary>
    /// Field names come from JsonProperty for Newtonsoft and from DeserializeAs for RestSharp, so
    /// both libraries read the same snake_case keys; a renamed key has to be changed in both
    /// attributes together.
    /// </summary>
    public class Definition
    {
        [JsonProperty(PropertyName = "definition_version")]
        [DeserializeAs(Name = "definition_version")]
        public int Version { get; set; }
        [JsonProperty(PropertyName = "name")]
        [DeserializeAs(Name = "name")]
        public string Name { get; set; }
        /// <summary>
        /// StringEnumConverter makes this read and write as the enum member name rather than its
        /// number.
        /// </summary>
        [JsonProperty(PropertyName = "type"), JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))]
        [DeserializeAs(Name = "type")]
        public IrrigatorType Type { get; set; }
        [JsonProperty(PropertyName = "max_end_tower_speed")]
        [DeserializeAs(Name = "max_end_tower_speed")]
        public double MaxTowerSpeed { get; set; }
        [JsonProperty(PropertyName = "application_depth_100")]
        [DeserializeAs(Name = "application_depth_100")]
        public double ApplicationDepth100 { get; set; }
        [JsonProperty(PropertyName = "max_flowrate")]
        [DeserializeAs(Name = "max_flowrate")]
        public double MaxTotalFlow { get; set; }
        [JsonProperty(PropertyName = "min_flowrate")]
        [DeserializeAs(Name = "min_flowrate")]
        public double MinTotalFlow { get; set; }
        /// <summary>
        /// When the definition is written to a state machine, only latitude and longitude are used.
        /// The latitude's sign can pick the grid hemisphere, and the longitude picks the zone.
        /// </summary>
        [JsonProperty(PropertyName = "default_a_position")]
        [DeserializeAs(Name = "default_a_position")]
        public JsonPosition DefaultAposition { get; set; }
        [JsonProperty(PropertyName = "lateral_base_position")]
        [DeserializeAs(Name = "lateral_base_position")]
        public JsonPosition LateralBasePosition { get; set; }
        [JsonProperty(PropertyName = "nodes")]
        [DeserializeAs(Name = "nodes")]
        public List<JsonNode> Nodes { get; set; }
        [JsonProperty(PropertyName = "spans")]
        [DeserializeAs(Name = "spans")]
        public List<JsonSpan> Spans { get; set; }
        [JsonProperty(PropertyName = "corner_definition")]
        [DeserializeAs(Name = "corner_definition")]
        public List<JsonCornerAngle> CornerDefinition { get; set; }
        [JsonProperty(PropertyName = "end_gun_1")]
        [DeserializeAs(Name = "end_gun_1")]
        public JsonEndGun EndGun1 { get; set; }
        [JsonProperty(PropertyName = "end_gun_2")]
        [DeserializeAs(Name = "end_gun_2")]
        public JsonEndGun EndGun2 { get; set; }
        /// <summary>
        /// GeoJSON areas are kept here as stored. WriteToStateMachine always converts the avoid
        /// areas to easting/northing, but converts the irrigated area only when it looks like
        /// lat/long.
        /// </summary>
        [JsonProperty(PropertyName = "endgun_avoid_areas")]
		[DeserializeAs(Name = "endgun_avoid_areas")]
		public TALVIDEX.Common.GIS.GeoJSON.FeatureCollection EndGunAvoidAreas { get; set; }
		[JsonProperty(PropertyName = "irrigated_area")]
        [DeserializeAs(Name = "irrigated_area")]
        public TALVIDEX.Common.GIS.GeoJSON.FeatureCollection IrrigatedArea { get; set; }

        /// <summary>
        /// These lists have no JsonProperty, so the JSON keys are the property names themselves.
        /// They are built from the state machine's IO settings and written back to them.
        /// </summary>
        public List<JsonIODefinition> inputs { get; set; }
        public List<JsonIODefinition> outputs { get; set; }

        [JsonProperty(PropertyName = "fieldnet_server")]
        [DeserializeAs(Name = "fieldnet_server")]
        public JsonServer FieldnetServer{ get; set; }
        [JsonProperty(PropertyName = "fieldplus_1")]
        [DeserializeAs(Name = "fieldplus_1")]
        public JsonFieldPlus FieldPlus1 { get; set; }
        [JsonProperty(PropertyName = "fieldplus_2")]
        [DeserializeAs(Name = "fieldplus_2")]
        public JsonFieldPlus FieldPlus2 { get; set; }
        [JsonProperty(PropertyName = "fieldplus_3")]
        [DeserializeAs(Name = "fieldplus_3")]
        public JsonFieldPlus FieldPlus3 { get; set; }
        [JsonProperty(PropertyName = "fieldplus_4")]
        [DeserializeAs(Name = "fieldplus_4")]
        public JsonFieldPlus FieldPlus4 { get; set; }
        /// <summary>
        /// Marked JsonIgnore and left out of Equals and GetHashCode. Each load method sets it to
        /// false; LoadFromJSON does so only when parsing succeeds.
        /// </summary>
        [JsonIgnore]
        public bool IsEmpty { get; set; }

        /// <summary>
        /// Equals, GetHashCode and WriteToStateMachine call members on these objects, so they rely
        /// on them being non-null. Because LoadFromJSON ignores nulls, a JSON null leaves these
        /// defaults in place.
        /// </summary>
        public Definition()
        {
			//objects here need to be initialised for serialisation across editor ui,
            DefaultAposition = new JsonPosition(new TALVIDEX.Common.GIS.Objects.Point());
            LateralBasePosition = new JsonPosition(new TALVIDEX.Common.GIS.Objects.Point());
            Nodes = new List<JsonNode>();
            Spans = new List<JsonSpan>();
            CornerDefinition = new List<JsonCornerAngle>();
            EndGun1 = new JsonEndGun(new EndGun());
            EndGun2 = new JsonEndGun(new EndGun());
            inputs = new List<JsonIODefinition>();
            outputs = new List<JsonIODefinition>();
            FieldnetServer = new JsonServer();
            FieldPlus1 = new JsonFieldPlus();
            FieldPlus2 = new JsonFieldPlus();
            FieldPlus3 = new JsonFieldPlus();
            FieldPlus4 = new JsonFieldPlus();

            EndGunAvoidAreas = new TALVIDEX.Common.GIS.GeoJSON.FeatureCollection();
            IrrigatedArea = new TALVIDEX.Common.GIS.GeoJSON.FeatureCollection();
        }
        /// <summary>
        /// Folds each field into a running hash that starts at 19 and multiplies by 31 at each
        /// step; int arithmetic wraps on overflow in the default unchecked context. List fields add
        /// only their counts. This keeps the hash consistent with Equals, because lists that
        /// compare equal element by element always have the same count.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 19;
            hash = 31 * hash + Version;
            hash = 31 * hash + Name.GetHashCode();
            hash = 31 * hash + Type.GetHashCode();
            hash = 31 * hash + MaxTowerSpeed.GetHashCode();
            hash = 31 * hash + ApplicationDepth100.GetHashCode();
            hash = 31 * hash + MaxTotalFlow.GetHashCode();
            hash = 31 * hash + MinTotalFlow.GetHashCode();

            hash = 31 * hash + DefaultAposition.GetHashCode();
            hash = 31 * hash + LateralBasePosition.GetHashCode();

            hash = 31 * hash + Nodes.Count;
            hash = 31 * hash + Spans.Count;
            hash = 31 * hash + CornerDefinition.Count;
            hash = 31 * hash + EndGun1.GetHashCode();
            hash = 31 * hash + EndGun2.GetHashCode();

            hash = 31 * hash + inputs.Count;
            hash = 31 * hash + outputs.Count;

            hash = 31 * hash + FieldnetServer.GetHashCode();

            hash = 31 * hash + FieldPlus1.GetHashCode();
            hash = 31 * hash + FieldPlus2.GetHashCode();
            hash = 31 * hash + FieldPlus3.GetHashCode();
            hash = 31 * hash + FieldPlus4.GetHashCode();

            hash = 31 * hash + EndGunAvoidAreas.GetHashCode();
            hash = 31 * hash + IrrigatedArea.GetHashCode();
            return hash;
        }
        /// <summary>
        /// Routes through the typed overload; a null or a non-Definition argument gives false.
        /// </summary>
        public override bool Equals(object obj)
        {
            return Equals(obj as Definition);
        }
        /// <summary>
        /// Compares every serialised field in declaration order and returns at the first
        /// difference; IsEmpty is not compared. Doubles use exact equality, so 1.0 and 1.0000001
        /// count as different.
        /// </summary>
        public bool Equals(Definition d)
        {
            if (d == null)
                return false;

            if (ReferenceEquals(this, d))
                return true;

            if (this.Version != d.Version)
                return false;

            if (this.Name != d.Name)
                return false;

            if (this.Type != d.Type)
                return false;

            if (this.MaxTowerSpeed != d.MaxTowerSpeed)
                return false;

            if (this.ApplicationDepth100 != d.ApplicationDepth100)
                return false;

            if (this.MaxTotalFlow != d.MaxTotalFlow)
                return false;

            if (this.MinTotalFlow != d.MinTotalFlow)
                return false;

			if (!this.DefaultAposition.Equals(d.DefaultAposition))
				return false;

			if (!this.LateralBasePosition.Equals(d.LateralBasePosition))
				return false;

            // SequenceEqual uses each element's overridden Equals, so order matters: the same
            // nodes in a different order make the definitions unequal.
            if (!this.Nodes.SequenceEqual(d.Nodes))
                return false;

            if (!this.Spans.SequenceEqual(d.Spans))
                return false;

            if (!this.CornerDefinition.SequenceEqual(d.CornerDefinition))
                return false;

            if (!this.EndGun1.Equals(d.EndGun1))
                return false;

            if (!this.EndGun2.Equals(d.EndGun2))
                return false;

            if (!this.inputs.SequenceEqual(d.inputs))
                return false;

            if (!this.outputs.SequenceEqual(d.outputs))
                return false;

            if (!this.FieldnetServer.Equals(d.FieldnetServer))
                return false;

            if (!this.FieldPlus1.Equals(d.FieldPlus1))
                return false;

            if (!this.FieldPlus2.Equals(d.FieldPlus2))
                return false;

            if (!this.FieldPlus3.Equals(d.FieldPlus3))
                return false;

            if (!this.FieldPlus4.Equals(d.FieldPlus4))
                return false;

            if (!this.EndGunAvoidAreas.Equals(d.EndGunAvoidAreas))
                return false;

            if (!this.IrrigatedArea.Equals(d.IrrigatedArea))
                return false;

            return true;
        }
        /// <summary>
        /// Copies the live irrigator, IO settings and server settings into this object, replacing
        /// each list wholesale. An exception is logged, not thrown. Fields assigned before the
        /// failure then hold new values and later ones keep their old values, and IsEmpty is still
        /// set to false in finally.
        /// </summary>
        public void LoadFromStateMachine(StateMachine s)
        {
            try
            {
                this.Version = s.Irrigator.DefinitionVersion;
                this.Name = s.Irrigator.Name;
                this.Type = s.Irrigator.Type;
                this.MaxTowerSpeed = s.Irrigator.MaxTowerSpeed;
                this.ApplicationDepth100 = s.Irrigator.ApplicationDepth100;
                this.MaxTotalFlow = s.Irrigator.MaxTotalFlow;
                this.MinTotalFlow = s.Irrigator.MinTotalFlow;
                // The default A position saved here is the irrigator's current runtime A position,
                // not a separately stored default.
                this.DefaultAposition = new JsonPosition(s.Irrigator.runtime.currentAPosition);
				this.LateralBasePosition = new JsonPosition(s.Irrigator.LateralBasePosition);

                this.Nodes = new List<JsonNode>();
                foreach (VRI.Node node in s.Irrigator.nodes)
                {
                    this.Nodes.Add(new JsonNode(node));
                }
                this.Spans = new List<JsonSpan>();
                foreach (VRI.Span span in s.Irrigator.spans)
                {
                    this.Spans.Add(new JsonSpan(span));
                }
                this.CornerDefinition = new List<JsonCornerAngle>();
                foreach (var ca in s.Irrigator.cornerDefinition.cornerAngles)
                {
                    this.CornerDefinition.Add(new JsonCornerAngle(ca));
                }
                EndGun1 = new JsonEndGun(s.Irrigator.endGun1);
                EndGun2 = new JsonEndGun(s.Irrigator.endGun2);

                inputs = JsonIODefinition.GetInputList(s.iosettings);
                outputs = JsonIODefinition.GetOutputList(s.iosettings);

                // A fresh JsonServer is created here, so server values loaded earlier are
                // discarded before the address is parsed.
                FieldnetServer = new JsonServer();
                FieldnetServer.rtu_port = s.RtuSocketPort;
                FieldnetServer.domain = s.RtuSocketAddress;
                string[] toks = s.FieldNETApiAddress.Split(":".ToCharArray());
                // Only addresses that contain a colon and whose first token starts with h are
                // parsed. Otherwise vri_protocol and vri_port keep the values a new JsonServer
                // starts with.
                if (toks.Length > 1 && toks[0].ToLower().StartsWith("h"))
                {
                    FieldnetServer.vri_protocol = toks[0] + "://";
                    int p = toks[0].ToLower() == "https" ? 443 : 80;
                    if (toks.Length > 2)
                        int.TryParse(toks[2].Split('/')[0], out p);
                    FieldnetServer.vri_port = p;
                }

                FieldPlus1 = new JsonFieldPlus(s.Irrigator.fieldPlus1);
                FieldPlus2 = new JsonFieldPlus(s.Irrigator.fieldPlus2);
                FieldPlus3 = new JsonFieldPlus(s.Irrigator.fieldPlus3);
                FieldPlus4 = new JsonFieldPlus(s.Irrigator.fieldPlus4);

                // The areas are assigned directly, not wrapped in a Json type like the other
                // members.
                this.EndGunAvoidAreas = s.Irrigator.EndGunAvoidAreas;
                this.IrrigatedArea = s.Irrigator.IrrigatedArea;
            }
            catch (Exception ex)
            {
                Logger.Add("Exception loading Definition from json" + ex.Message, Common.LoggingTraceListener.LogLevel.Error);
            }
            finally
            {
                IsEmpty = false;
            }
        }

        /// <summary>
        /// Copies only the irrigator's own fields. Inputs, outputs, FieldnetServer,
        /// EndGunAvoidAreas and IrrigatedArea keep whatever values this object already holds. As in
        /// LoadFromStateMachine, exceptions are logged and swallowed, and IsEmpty is set to false
        /// either way.
        /// </summary>
        public void LoadFromIrrigator(Irrigator ir)
        {
            try
            {
                this.Version = ir.DefinitionVersion;
                this.Name = ir.Name;
                this.Type = ir.Type;
				this.MaxTowerSpeed = ir.MaxTowerSpeed;
                this.ApplicationDepth100 = ir.ApplicationDepth100;
				this.MaxTotalFlow = ir.MaxTotalFlow;
				this.MinTotalFlow = ir.MinTotalFlow;
				this.DefaultAposition = new JsonPosition(ir.runtime.currentAPosition);
				this.LateralBasePosition = new JsonPosition(ir.LateralBasePosition);
				this.Nodes = new List<JsonNode>();
				
                foreach (VRI.Node node in ir.nodes)
                {
                    this.Nodes.Add(new JsonNode(node));
                }
                this.Spans = new List<JsonSpan>();
                foreach (VRI.Span span in ir.spans)
                {
                    this.Spans.Add(new JsonSpan(span));
                }
                this.CornerDefinition = new List<JsonCornerAngle>();
                foreach (var ca in ir.cornerDefinition.cornerAngles)
                {
                    this.CornerDefinition.Add(new JsonCornerAngle(ca));
                }
                EndGun1 = new JsonEndGun(ir.endGun1);
                EndGun2 = new JsonEndGun(ir.endGun2);
                FieldPlus1 = new JsonFieldPlus(ir.fieldPlus1);
                FieldPlus2 = new JsonFieldPlus(ir.fieldPlus2);
                FieldPlus3 = new JsonFieldPlus(ir.fieldPlus3);
                FieldPlus4 = new JsonFieldPlus(ir.fieldPlus4);
            }
            catch (Exception ex)
            {
                Logger.Add("Exception loading Definition from json" + ex.Message, Common.LoggingTraceListener.LogLevel.Error);
            }
            finally
            {
                IsEmpty = false;
            }
        }

        /// <summary>
        /// Merges the JSON into this existing object instead of building a new one, so keys missing
        /// from the text leave current values untouched. Returns false for an empty string, or when
        /// parsing throws, in which case the error is logged.
        /// </summary>
        public bool LoadFromJSON(string json)
        {
            if (json != "")
            {
                try
                {
                    JsonSerializerSettings settings = new JsonSerializerSettings();
                    // Explicit nulls in the JSON are skipped rather than overwriting the
                    // constructor's default objects.
                    settings.NullValueHandling = NullValueHandling.Ignore;
                    // Under Newtonsoft's default object reuse, a list property that already holds
                    // items is appended to rather than replaced. Populating an instance that
                    // already has nodes or spans therefore adds the JSON's entries after them.
                    JsonConvert.PopulateObject(json, this, settings);
                    IsEmpty = false;
                    return true;
                }
                catch (Exception e)
                {
                    Logger.Add("Error loading definition from json string: " + e.Message, Common.LoggingTraceListener.LogLevel.Error);
                }
            }
            return false;
        }

        /// <summary>
        /// Serialises on one line using the property names above; IsEmpty is left out by
        /// JsonIgnore.
        /// </summary>
        public string ToJSON()
        {
            return JsonConvert.SerializeObject(this, Formatting.None);
        }

        /// <summary>
        /// Per-instance lock: it serialises concurrent WriteToStateMachine calls on this Definition
        /// only, not writes from different Definition objects to the same state machine.
        /// </summary>
        object writeToSMlock = new object();
        /// <summary>
        /// Pushes this definition into the state machine; a null machine is ignored. The machine
        /// stays paused for the whole write and is unpaused in finally, even when an exception is
        /// rethrown.
        /// </summary>
        public void WriteToStateMachine(StateMachine s)
        {
            lock (writeToSMlock)
            {
                if (s != null)
                {
                    try
                    {
                        s.Paused = true; //pause the system while we re-write the irrigator definition, coordinate system, node details

                        s.Irrigator.DefinitionVersion = this.Version;
                        s.Irrigator.Name = this.Name;
                        s.Irrigator.Type = this.Type;
                        s.Irrigator.MaxTowerSpeed = this.MaxTowerSpeed;
                        s.Irrigator.ApplicationDepth100 = this.ApplicationDepth100;
                        s.Irrigator.MaxTotalFlow = this.MaxTotalFlow;
                        s.Irrigator.MinTotalFlow = this.MinTotalFlow;

                        // When the current plan is a TgaApplicationPlan, the existing coordinate
                        // system is kept. Otherwise it is rebuilt from the default A position.
                        if (s.Irrigator.currentPlan == null || s.Irrigator.currentPlan.GetType() != typeof(ApplicationPlan.TgaApplicationPlan))
                        {
                            //set the state machine coordinate system before setting locations
                            if (this.DefaultAposition.latitude > 0)
                            {
                                // A latitude of exactly 0 falls to the south grid, because only
                                // values above 0 select north.
                                s.Irrigator.coordinateSystem.Grid = GpsToolsNET.Grid.NORTH_GRID;
                            }
                            else
                            {
                                s.Irrigator.coordinateSystem.Grid = GpsToolsNET.Grid.SOUTH_GRID;
                            }
                            s.Irrigator.coordinateSystem.Datum = GpsToolsNET.Datum.WGS84;
                            // The zone comes from the A position's longitude, so every later
                            // CalculateEastNorth call in this method projects into that zone.
                            s.Irrigator.coordinateSystem.Zone = Common.GIS.Functions.getZone(this.DefaultAposition.longitude, s.Irrigator.coordinateSystem);
                        }

                        //calculate position objects and set along with runtime position
                        Common.GIS.Objects.Point pt = new Common.GIS.Objects.Point();
                        pt.Latitude = this.DefaultAposition.latitude;
                        pt.Longitude = this.DefaultAposition.longitude;
                        // Fills the point's easting and northing from its lat/long using the
                        // coordinate system set just above, which is why that step has to come
                        // first.
                        s.Irrigator.coordinateSystem.CalculateEastNorth(pt);
                        s.Irrigator.runtime.currentAPosition = pt;

                        pt = new Common.GIS.Objects.Point();
                        pt.Latitude = this.LateralBasePosition.latitude;
                        pt.Longitude = this.LateralBasePosition.longitude;
                        s.Irrigator.coordinateSystem.CalculateEastNorth(pt);
                        s.Irrigator.LateralBasePosition = pt;

                        //add nodes - need to add empty nodes manually
                        List<Node> newNodes = new List<Node>();
                        int i = 1; //RB3 node number for first node on lateral
                        foreach (JsonNode jsonnode in this.Nodes)
                        {
                            Node n = jsonnode.ToNode();
                            // The number comes from the node's place in the JSON list and advances
                            // even for skipped duplicates. If the second of three entries is a
                            // duplicate, the kept nodes are numbered 1 and 3.
                            n.Number = i;

							//add a check for duplicate nodes before adding this is in case definition.json has duplicate node positions
							bool duplicate = false;
							// A node counts as a duplicate only when both DistanceFromA and MAC
							// match exactly; the same MAC at a different distance is kept as a
							// separate node.
							foreach (Node ex in newNodes)
							{
								if (ex.DistanceFromA == n.DistanceFromA
									&& ex.MAC == n.MAC)
								{
									//duplicate
									duplicate = true;
									break;
								}
							}
							if (!duplicate)
							{
								newNodes.Add(n);
								
							}
							i++; //assuming nodes sequential in definition.json, may not be required..
                        }
                        // All nodes are replaced in one call with the filtered list instead of
                        // being edited in place.
                        s.Irrigator.replaceNodes(newNodes);

                        //add spans
                        s.Irrigator.spans = new List<Span>();
                        foreach (JsonSpan jspan in this.Spans)
                        {
							//check for duplicates
							bool duplicate = false;
							// Each span is checked against the spans already added, so the first
							// span at a distance wins. A span at 10.0005 that follows one at 10.0
							// is dropped, since they differ by less than 0.001.
							foreach (Span ex in s.Irrigator.spans)
							{
								if (Math.Abs(ex.DistanceFromA - jspan.distance) < 0.001) //if same distance from ref as another span, it is a duplicate
								{
									duplicate = true;
									break;
								}
							}
							if (!duplicate)
							{
								s.Irrigator.spans.Add(jspan.ToSpan());
							}
                        }

                        //add corner angles
                        s.Irrigator.cornerDefinition = new CornerDefinition();
                        foreach (var ca in this.CornerDefinition)
                        {
							//check for duplicates
							bool duplicate = false;
							foreach (var ex in s.Irrigator.cornerDefinition.cornerAngles)
							{
								// Corner angles follow the same rule: an angle within 0.001 of one
								// already added is dropped, and the first is kept.
								if (Math.Abs(ex.systemAngle - ca.system_angle) < 0.001)
								{
									duplicate = true;
									break;
								}
							}
							if (!duplicate)
							{
								s.Irrigator.cornerDefinition.cornerAngles.Add(ca.ToCornerAngle());
							}
                        }

                        //create end guns
                        if (EndGun1 != null)
                        {
                            // End guns are replaced only when present, so a null end gun leaves
                            // the irrigator's current one in place.
                            s.Irrigator.endGun1 = EndGun1.ToEndGun();
                        }
                        if (EndGun2 != null)
                        {
                            s.Irrigator.endGun2 = EndGun2.ToEndGun();
                        }

                        JsonIODefinition.WriteIOSettings(s.iosettings, inputs, outputs);

                        if (FieldnetServer != null)
                        {
                            string newaddress = FieldnetServer.vri_protocol + FieldnetServer.domain + ":" + FieldnetServer.vri_port;
                            string newrtuaddress = FieldnetServer.domain;
                            int newrtuport = FieldnetServer.rtu_port;
                            //set api address in state machine
                            if (s.FieldNETApiAddress != newaddress) //if new address, update and init api client
                            {
                                // Only when the address text differs is the client created (on
                                // first use) or re-initialised, and then started. An unchanged
                                // address leaves a running client alone.
                                s.FieldNETApiAddress = newaddress;
                                if (s.fieldnetClient == null)
                                {
                                    s.fieldnetClient = new FieldNETClient(s);
                                }
                                else
                                {
                                    s.fieldnetClient.Initialise(s);
                                }
                                s.fieldnetClient.Start();
                            }

                            //set rtu port in state machine and tcp router
                            if (s.RtuSocketAddress != newrtuaddress || s.RtuSocketPort != newrtuport)
                            {
                                s.RtuSocketAddress = newrtuaddress;
                                s.RtuSocketPort = newrtuport;
                                // The router is pointed at the new endpoint only when the host or
                                // port changed.
                                s.rtu_router.SetAddress(s.RtuSocketAddress, s.RtuSocketPort);
                            }
                        }

                        // Converted here; their pivot positions are projected at the end of the
                        // method, after the areas have also been set.
                        s.Irrigator.fieldPlus1 = FieldPlus1.ToFieldPlus();
                        s.Irrigator.fieldPlus2 = FieldPlus2.ToFieldPlus();
                        s.Irrigator.fieldPlus3 = FieldPlus3.ToFieldPlus();
                        s.Irrigator.fieldPlus4 = FieldPlus4.ToFieldPlus();

                        // The irrigated area is always replaced with a plan collection built from
                        // this definition's area, and is then converted only if needed.
                        s.Irrigator.IrrigatedArea = new ApplicationPlan.JsonPlanFeatureCollection(IrrigatedArea);
                        // The first coordinate of the first feature decides the frame for the
                        // whole collection. A value below 180, such as 172.6, is read as degrees
                        // and converted; a projected value such as 500000 is kept as it is.
                        if (IrrigatedArea != null && IrrigatedArea.features.Count > 0 && IrrigatedArea.features[0].geometry.coordinates.Length > 0 && IrrigatedArea.features[0].geometry.coordinates[0, 0, 0] < 180)
                        {
                            //native coordinates are lat/long so convert to pivot based
                            s.Irrigator.IrrigatedArea.ConvertToEastingNorthing(s.Irrigator.coordinateSystem);
                        }
                        // Bounds are recomputed after any conversion, so they are in the same
                        // units as the coordinates.
                        s.Irrigator.IrrigatedArea.UpdateBounds();

                        s.Irrigator.EndGunAvoidAreas = new ApplicationPlan.JsonPlanFeatureCollection(EndGunAvoidAreas);
                        // Avoid areas are converted without the degree check, so they are expected
                        // in lat/long.
                        s.Irrigator.EndGunAvoidAreas.ConvertToEastingNorthing(s.Irrigator.coordinateSystem);
                        s.Irrigator.EndGunAvoidAreas.UpdateBounds();

                        // Projects each FieldPlus pivot position into the coordinate system chosen
                        // earlier in this method.
                        s.Irrigator.coordinateSystem.CalculateEastNorth(s.Irrigator.fieldPlus1.PivotPosition);
                        s.Irrigator.coordinateSystem.CalculateEastNorth(s.Irrigator.fieldPlus2.PivotPosition);
                        s.Irrigator.coordinateSystem.CalculateEastNorth(s.Irrigator.fieldPlus3.PivotPosition);
                        s.Irrigator.coordinateSystem.CalculateEastNorth(s.Irrigator.fieldPlus4.PivotPosition);
                    }
                    catch (Exception ex)
                    {
                        // Fields written before the exception stay applied, so the irrigator can
                        // hold a mix of old and new settings; the caller is told by the exception.
                        Logger.Add("Error while applying new definition: " + ex.ToString() + ex.StackTrace.ToString(), Common.LoggingTraceListener.LogLevel.Error);
                        throw;
                    }
                    finally
                    {
                        s.Paused = false;
                    }
                }
            }
        }
    }
    /// <summary>
    /// A lat/long/altitude triple used for positions in the JSON, compared and hashed by its three
    /// values.
    /// </summary>
    public class JsonPosition
    {
        public double latitude { get; set; }
        public double longitude { get; set; }
        public double altitude { get; set; }

        public JsonPosition()
        {

        }
        /// <summary>
        /// A null point leaves all three values at 0.
        /// </summary>
        public JsonPosition(TALVIDEX.Common.GIS.Objects.Point pt)
        {
            if (pt != null)
            {
                this.latitude = pt.Latitude;
                this.longitude = pt.Longitude;
                this.altitude = pt.Altitude;
            }
        }
        /// <summary>
        /// Sum of the three component hashes. Equal positions always hash the same, but swapping
        /// latitude and longitude also gives the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            return latitude.GetHashCode() + longitude.GetHashCode() + altitude.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as JsonPosition);
        }
        public bool Equals(JsonPosition p)
        {
            if (p == null)
                return false;

            if (ReferenceEquals(this, p))
                return true;

            if (this.latitude != p.latitude)
                return false;

            if (this.longitude != p.longitude)
                return false;

            if (this.altitude != p.altitude)
                return false;

            return true;
        }
    }

    /// <summary>
    /// JSON form of a node: its MAC as text, a flat list of sprinklers each tagged with a group
    /// letter in sequence, and its feature list.
    /// </summary>
    public class JsonNode
    {
        [JsonIgnore]
        MAC mac;
        /// <summary>
        /// The MAC is held as a MAC object and exposed as text; setting the text builds a new MAC
        /// from it.
        /// </summary>
        public string mac_address
        {
            get { return this.mac.ToString(); }
            set { this.mac = new MAC(); this.mac.setMAC(value); }
        }
        public List<JsonSprinkler> sprinklers { get; set; }
        public List<JsonNodeFeature> features { get; set; }

        /// <summary>
        /// Flattens the node's sprinkler groups into one list.
        /// </summary>
        public JsonNode(Node nd) : this()
        {
            this.mac_address = nd.MAC;
            this.sprinklers = new List<JsonSprinkler>();
            // Group letters start at A and step once per group, empty groups included, so each
            // later non-empty group keeps its own letter. For groups holding 2, 0 and 1
            // sprinklers, the sprinklers are tagged A, A and C.
            char id = 'A';
            foreach (var sg in nd.sprinklerGroups)
            {
                foreach (SprinklerGeneric sp in sg.Get())
                {
                    JsonSprinkler j = new JsonSprinkler(sp, id.ToString());
                    this.sprinklers.Add(j);
                }
                id++;
            }
            this.features = new List<JsonNodeFeature>();
            foreach (NodeFeature nf in nd.features)
            {
                this.features.Add(new JsonNodeFeature(nf));
            }
        }
        public JsonNode()
        {
            sprinklers = new List<JsonSprinkler>();
            this.features = new List<JsonNodeFeature>();
        }
        /// <summary>
        /// Rebuilds a Node by regrouping sprinklers by the first letter of their sequence. Every
        /// sequence must be non-empty and start at or after 'A', because the letter's offset from
        /// 'A' is used as a list index.
        /// </summary>
        public Node ToNode()
        {
            Node n = new Node();
            n.MAC = mac_address;

            // Finds the highest group index so that enough groups exist. Sequences A and C give
            // maxSg 2 and three groups, with group B left empty. With no sprinklers, one empty
            // group is still created.
            int maxSg = 0;
            foreach (var sp in sprinklers)
            {
                int i = Convert.ToInt32(sp.sequence[0]) - Convert.ToInt32('A');
                if (i > maxSg)
                    maxSg = i;
            }

            n.sprinklerGroups = new System.Collections.Generic.List<SprinklerGroup>();

            for (int g = 0; g <= maxSg; g++)
                n.sprinklerGroups.Add(new SprinklerGroup());

            foreach (var sp in sprinklers)
            {
                //index by ascii offset of char sequence[0] - 'A' 
                int i = Convert.ToInt32(sp.sequence[0]) - Convert.ToInt32('A'); 
                // Sprinklers are added to their groups in list order, so order within a group
                // follows the JSON.
                SprinklerGeneric g = sp.ToSprinklerGeneric();
                n.sprinklerGroups[i].Add(g);
            }

            n.features = new System.Collections.Generic.List<NodeFeature>();
            foreach (JsonNodeFeature jdf in features)
            {
                n.features.Add(jdf.GetNodeFeature());
            }

            //if sprinkler offsets to left are all negative
            //PLC assumes that the node position is at the right edge
            //RB3+ did not re-calc the position on sprinkler edit
            //so only calc the position from the first sg on loading from the json definition
            int c = 0;
            // Only groups 0 and 1 are considered, and the later non-empty one wins: if both have
            // sprinklers, DistanceFromA comes from group 1's XOffset. If neither has any,
            // DistanceFromA stays as a new Node sets it.
            foreach (var sg in n.sprinklerGroups)
            {
                if (c < 2 && sg.sprinklers.Count > 0)
                {
                    //use the first 2 sprinkler groups, of if one is empty the second
                    n.DistanceFromA = sg.XOffset;
                }
                c++;
            }

            return n;
        }
        /// <summary>
        /// Combines the MAC hash with the two list counts only, which are equal whenever Equals
        /// holds.
        /// </summary>
        public override int GetHashCode()
        {
            return this.mac_address.GetHashCode()
                + this.sprinklers.Count
                + this.features.Count;
                
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as JsonNode);
        }
        /// <summary>
        /// Equal when the MAC text matches and both the sprinkler and feature lists match element
        /// by element, in order.
        /// </summary>
        public bool Equals(JsonNode n)
        {
            if (n == null)
                return false;

            if (ReferenceEquals(this, n))
                return true;
            
            if (this.mac_address != n.mac_address)
                return false;
            
            if (this.sprinklers.Count != n.sprinklers.Count)
                return false;
            
            for (int i = 0; i < this.sprinklers.Count; i++)
            {
                if (!this.sprinklers[i].Equals(n.sprinklers[i]))
                    return false;
            }

            if (this.features.Count != n.features.Count)
                return false;

            for (int i = 0; i < this.features.Count; i++)
            {
                if (!this.features[i].Equals(n.features[i]))
                    return false;
            }
            
            return true;
        }
    }
    public class JsonNodeFeature
    {
        [JsonConverter(typeof(Newtonsoft.Json.Converters.StringEnumConverter))] 
        public NodeFeatureEnum type { get; set; }

        public JsonNodeFeature()
        {

        }
        /// <summary>
        /// Only three feature values are mapped; any other value leaves type at the enum's default.
        /// </summary>
        public JsonNodeFeature(NodeFeature nf)
        {
            if (nf == NodeFeature.ValveControl)
                this.type = NodeFeatureEnum.VALVE_CONTROL;
            else if (nf == NodeFeature.GPS)
                this.type = NodeFeatureEnum.GPS;
            else if (nf == NodeFeature.None)
                this.type = NodeFeatureEnum.NONE;
        }
        /// <summary>
        /// Any type not matched below falls back to NodeFeature.None.
        /// </summary>
        public NodeFeature GetNodeFeature()
        {
            if (this.type == NodeFeatureEnum.VALVE_CONTROL)
                return NodeFeature.ValveControl;
            else if (this.type == NodeFeatureEnum.GPS)
                return NodeFeature.GPS;
            else if (this.type == NodeFeatureEnum.NONE)
                return NodeFeature.None;

            return NodeFeature.None;
        }
        public override int GetHashCode()
        {
            return this.type.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as JsonNodeFeature);
        }
        public bool Equals(JsonNodeFeature n)
        {
            if (n == null)
                return false;

            if (ReferenceEquals(this, n))
                return true;

            if (this.type != n.type)
                return false;

            return true;
        }
    }
    /// <summary>
    /// One sprinkler in JSON form; angles are in radians, and sequence carries its group letter.
    /// </summary>
    public class JsonSprinkler
    {
        public string sequence { get; set; }
		public double x_offset { get; set; }
		public double y_offset { get; set; }
		public double spray_radius { get; set; }
		public double flow_rate { get; set; }
		public double arc_angle { get; set; }
		public double direction_angle { get; set; }

        public JsonSprinkler()
        {
            this.x_offset = 0;
            this.y_offset = 0;
            this.spray_radius = 0;
            this.flow_rate = 0;
            // The arc defaults to 2π radians, a full circle, so a sprinkler read from JSON without
            // arc_angle keeps that value.
            this.arc_angle = 2 * Math.PI;
            this.direction_angle = 0;
        }
        /// <summary>
        /// The group letter comes from the caller rather than from the sprinkler.
        /// </summary>
        public JsonSprinkler(SprinklerGeneric sp, string sequence)
        {
            this.sequence = sequence;
            this.x_offset = sp.XOffset;
            this.y_offset = sp.YOffset;
            this.spray_radius = sp.SprayRadius;
            this.flow_rate = sp.FlowRate;
            this.arc_angle = sp.ArcAngleRadians;
            this.direction_angle = sp.DirectionAngleRadians;
        }
        /// <summary>
        /// sequence is not copied, because grouping by letter is done in JsonNode.ToNode.
        /// </summary>
        public SprinklerGeneric ToSprinklerGeneric()
        {
            SprinklerGeneric s = new SprinklerGeneric();
            s.XOffset = this.x_offset;
            s.YOffset = this.y_offset;
            s.SprayRadius = this.spray_radius;
            s.FlowRate = this.flow_rate;
            s.ArcAngleRadians = this.arc_angle;
            s.DirectionAngleRadians = this.direction_angle;
            return s;
        }
        /// <summary>
        /// Same 19-then-times-31 fold as in Definition, over all seven fields.
        /// </summary>
        public override int GetHashCode()
        {
            int hash = 19;
            hash = 31 * hash + this.sequence.GetHashCode();
            hash = 31 * hash + this.x_offset.GetHashCode();
            hash = 31 * hash + this.y_offset.GetHashCode();
            hash = 31 * hash + this.spray_radius.GetHashCode();
            hash = 31 * hash + this.flow_rate.GetHashCode();
            hash = 31 * hash + this.arc_angle.GetHashCode();
            hash = 31 * hash + this.direction_angle.GetHashCode();
            return hash;
        }
        public override bool Equals(object obj)
        {
            return Equals(obj as JsonSprinkler);
        }
        /// <summary>
        /// Compares all seven fields exactly, sequence included, so the same sprinkler in a
        /// different group is unequal.
        /// </summary>
        public bool Equals(JsonSprinkler s)
        {
            if (s == null)
                return false;

            if (ReferenceEquals(this, s))
                return true;

            if (this.sequence != s.sequence)
                return false;

            if (this.x_offset != s.x_offset)
                return false;

            if (this.y_offset != s.y_offset)
                return false;

            if (this.spray_radius != s.spray_radius)
                return false;

            if (this.flow_rate != s.flow_rate)
                return false;

            if (this.arc_angle != s.arc_angle)
                return false;

            if (this.direction_angle != s.direction_angle)
                return false;

            return true;
        }
    }
}
