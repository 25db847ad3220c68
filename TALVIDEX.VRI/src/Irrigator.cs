/*
 * Models one irrigation machine, with its nodes, spans, sprinkler groups, end guns and FieldPlus
 * pivots, and turns a loaded application plan into per-group output values, A and B end speeds and
 * node PWM frequencies. Data moves through the shared runtime object. CalculateABpositions derives
 * the A and B end positions and the arm angle from GPS nodes, and GetJunctions lays the arm out as
 * a chain of junction points between those ends. CalculateNewRates samples plan depths at each
 * sprinkler group and end gun, FindNewSpeed turns those rates into end speeds, CalculateNewValues
 * scales rates by speed into 0–10000 outputs under the flow cap, and CalculateFrequencies sets
 * node PWM rates. The rate, speed and value steps each read fields written by the step before and
 * dereference currentPlan, so ChangePlan must succeed first; the remaining members read and write
 * the definition as a vriData XML document.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using TALVIDEX.Common;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.GIS.Objects;
using TALVIDEX.Common.Localiser;
using TALVIDEX.VRI.ApplicationPlan;
using Datum = GpsToolsNET.Datum;
using Grid = GpsToolsNET.Grid;

namespace TALVIDEX.VRI
{
    /// <summary>
    /// CalculateABpositions, CalculateNewRates, FindNewSpeed, CalculateNewValues and
    /// CalculateFrequencies catch their own exceptions, log them and return false. The Get*, Find*
    /// and per-group rate methods let exceptions reach the caller.
    /// </summary>
    public class Irrigator
    {
        private String name = "Irrigator";
        private String description = "";
        private String manufacturer = "";
        /// <summary>
        /// Tower speed used as a divisor by CalculateTargetFlows, CalculateFrequencies and
        /// EstimateMainSystemAppDepth100. The property setter keeps it positive, so those divisions
        /// never see zero through the setter.
        /// </summary>
        private double maxTowerSpeed = 2.0f;
        /// <summary>
        /// Depth applied at full speed. FindNewSpeed divides it by the sampled plan rate to pick a
        /// speed fraction, and CalculateNewValues divides it by that speed to get each group's
        /// target depth.
        /// </summary>
        private double applicationDepth100 = 5.0f;
        /// <summary>
        /// Upper limit on summed sprinkler and end-gun flow. When CalculateNewValues would exceed
        /// it, that method scales every output value and both end speeds down together.
        /// </summary>
        private double maxTotalFlow = 1000000;
        public int DefinitionVersion = new int();

        /// <summary>
        /// Supplies the corner-arm and Z-outer angles that GetJunctions, GetSprinklerTravel and the
        /// static angle helpers use to bend the junction chain.
        /// </summary>
        public CornerDefinition cornerDefinition = new CornerDefinition();
        /// <summary>
        /// Projection that all easting/northing values in this object are expressed in. ChangePlan
        /// replaces it through ChangeCoordinateSystem, which reprojects the dependent areas and
        /// points.
        /// </summary>
        public CoordinateSystem coordinateSystem = new CoordinateSystem(Datum.WGS84, Grid.Default_Grid, "");
        public List<Node> nodes = new List<Node>();
        public List<Span> spans = new List<Span>();
        /// <summary>
        /// Rebuilt from the pivotPosition elements on every XML load. None of the calculations in
        /// this class read it.
        /// </summary>
        public List<Point> pivotingPoints = new List<Point>(); //List of Gps Points
        /// <summary>
        /// Shared state for the whole calculation chain: end positions, arm angle, mode, active
        /// FieldPlus set, end speeds, lateral offset and average flow. Each Calculate step reads
        /// values earlier steps wrote here.
        /// </summary>
        public RuntimeData runtime = new RuntimeData();
        public EndGun endGun1 = new EndGun();
        public EndGun endGun2 = new EndGun();
        /// <summary>
        /// FieldPlus pivots. Each one's Span is a 1-based span number. GetJunctions inserts a
        /// junction toward its PivotPosition only when runtime.mode is FieldPlus and that pivot is
        /// listed in runtime.fieldPlusActive.
        /// </summary>
        public FieldPlus fieldPlus1 = new FieldPlus();
        public FieldPlus fieldPlus2 = new FieldPlus();
        public FieldPlus fieldPlus3 = new FieldPlus();
        public FieldPlus fieldPlus4 = new FieldPlus();

        private IrrigatorType type;
        private ApplicationType oldApplicationType;
        private double minTotalFlow = 0.0f;
        private MAC controllerMac = new MAC();
        private MAC6 uniqueID = new MAC6();
        /// <summary>
        /// Only the LateralMonitor path uses this value. CalculateNewRates stores the plan depth at
        /// the A position here, and FindNewSpeed divides applicationDepth100 by it.
        /// </summary>
        private double currentApplicationRate = 0.0f;
        /// <summary>
        /// Set only by a successful ChangePlan. CalculateNewRates, FindNewSpeed, CalculateNewValues
        /// and the per-group rate methods dereference it without a null check.
        /// </summary>
        public ApplicationPlan.BaseApplicationPlan currentPlan = null;
        /// <summary>
        /// Cleared by ChangePlan and set true once CalculateNewRates has sampled every group, so
        /// callers can tell whether the stored rates belong to the current plan.
        /// </summary>
        public Boolean RatesCalculated = false;
        public int gpsQuality = 0;
        private double startAngle = 0.0f;
        private double stopAngle;
        /// <summary>
        /// Only its ImageName is used, written as applicationMapFile by the XML writer.
        /// </summary>
        public TgaApplicationMap oldApplicationMap = null; //The application map being used

        private String hostname = "";
        private int tcpPort = 0x3A98;
        private int ftpPort = 21;

        /// <summary>
        /// Polygon collections held in easting/northing of coordinateSystem. CalculateEndGun tests
        /// end-gun mask points against EndGunAvoidAreas, and ChangeCoordinateSystem reprojects both
        /// collections.
        /// </summary>
        public JsonPlanFeatureCollection IrrigatedArea = new JsonPlanFeatureCollection();
        public JsonPlanFeatureCollection EndGunAvoidAreas = new JsonPlanFeatureCollection();

        /// <summary>
        /// Taken by replaceNodes, addNode and AvailableNodeCount around their use of the nodes
        /// list.
        /// </summary>
        private Object thisLock = new Object();

        public Irrigator()
        {
        }

        /// <summary>
        /// The given coordinate system is adopted as-is. Nothing is reprojected, because the areas
        /// and points are still empty at construction.
        /// </summary>
        public Irrigator(CoordinateSystem c)
        {
            coordinateSystem = c;
        }

        #region Getters and Setters ************
        /// <summary>
        /// Returns the live list rather than a copy, so enumerating it while replaceNodes or
        /// addNode runs sees whichever list is current.
        /// </summary>
        public System.Collections.IEnumerable getNodes()
        {
            return nodes;
        }

        /// <summary>
        /// Swaps the list reference under the lock. From then on the caller's list is the one this
        /// object reads and modifies. Always returns true.
        /// </summary>
        public Boolean replaceNodes(List<Node> newNodes)
        {
            lock (thisLock)
            {
                nodes = newNodes;
            }
            return true;
        }

        /// <summary>
        /// Appends under the same lock as replaceNodes, so an add cannot land on a list that is
        /// being swapped out at that moment.
        /// </summary>
        public Boolean addNode(Node nd)
        {
            lock (thisLock)
            {
                nodes.Add(nd);
            }
            return true;
        }

        [GlobalCategoryAttribute("GCA__General"), GlobalDescription("IrrigatorVRI_GDA_Name"), GlobalProperty("IrrigatorVRI_GPA_Name")]
        public String Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Second, browser-hidden accessor for the same name field, so anything that binds to Text
        /// shows and edits the irrigator name.
        /// </summary>
        [GlobalCategoryAttribute("GCA__General"), GlobalDescription("IrrigatorVRI_GDA_Name"), GlobalProperty("IrrigatorVRI_GPA_Name"), System.ComponentModel.Browsable(false)]
        public String Text
        {
            get { return name; }
            set { name = value; }
        }

        [GlobalCategoryAttribute("GCA__General"), GlobalDescription("IrrigatorVRI_GDA_Hostname"), GlobalProperty("IrrigatorVRI_GPA_Hostname")]
        public String Hostname
        {
            get { return hostname; }
            set { hostname = value; }
        }

        [GlobalCategoryAttribute("GCA__General"), GlobalDescription("IrrigatorVRI_GDA_TcpPort"), GlobalProperty("IrrigatorVRI_GPA_TcpPort")]
        public int TcpPort
        {
            get { return tcpPort; }
            set { tcpPort = value; }
        }

        [GlobalCategoryAttribute("GCA__General"), GlobalDescription("IrrigatorVRI_GDA_FtpPort"), GlobalProperty("IrrigatorVRI_GPA_FtpPort")]
        public int FtpPort
        {
            get { return ftpPort; }
            set { ftpPort = value; }
        }

        [GlobalCategoryAttribute("GCA__General"), GlobalDescription("IrrigatorVRI_GDA_Type"), GlobalProperty("IrrigatorVRI_GPA_Type")]
        public IrrigatorType Type
        {
            get { return type; }
            set { type = value; }
        }

        [GlobalCategoryAttribute("GCA__General"), GlobalDescription("IrrigatorVRI_GDA_ApplicationType"), GlobalProperty("IrrigatorVRI_GPA_ApplicationType")]
        public ApplicationType OldApplicationType
        {
            get { return oldApplicationType; }
            set { oldApplicationType = value; }
        }

        [GlobalCategoryAttribute("GCA__General"), GlobalDescription("IrrigatorVRI_GDA_Description"), GlobalProperty("IrrigatorVRI_GPA_Description")]
        public String Description
        {
            get { return description; }
            set { description = value; }
        }

        [GlobalCategoryAttribute("GCA__General"), GlobalDescription("IrrigatorVRI_GDA_Manufacturer"), GlobalProperty("IrrigatorVRI_GPA_Manufacturer")]
        public String Manufacturer
        {
            get { return manufacturer; }
            set { manufacturer = value; }
        }

        [GlobalCategoryAttribute("GCA__General"), GlobalDescription("IrrigatorVRI_GDA_MaxTowerSpeed"), GlobalProperty("IrrigatorVRI_GPA_MaxTowerSpeed")]
        public double MaxTowerSpeed
        {
            get { return maxTowerSpeed; }
            // Non-positive values are ignored and the previous speed is kept. The fallback to 2
            // only fires if the stored field itself is non-positive, so a valid stored speed
            // survives a bad input.
            set { if (value > 0)
                    maxTowerSpeed = value;
                if (maxTowerSpeed <= 0)
                    maxTowerSpeed = 2.0f;
            }
        }

        [GlobalCategoryAttribute("GCA__General"), GlobalDescription("IrrigatorVRI_GDA_MaxTotalFlow"), GlobalProperty("IrrigatorVRI_GPA_MaxTotalFlow")]
        public double MaxTotalFlow
        {
            get { return maxTotalFlow; }
            set { maxTotalFlow = value; }
        }

        [GlobalCategoryAttribute("GCA__General"), GlobalDescription("IrrigatorVRI_GDA_MinTotalFlow"), GlobalProperty("IrrigatorVRI_GPA_MinTotalFlow")]
        public double MinTotalFlow
        {
            get { return minTotalFlow; }
            set { minTotalFlow = value; }
        }

        [GlobalCategoryAttribute("GCA__General"), System.ComponentModel.Description("Start Angle")]
        public double StartAngle//Angular setting in CW degrees Cartesian format
        {
            get { return startAngle; }
            set { startAngle = value; }
        }

        [GlobalCategoryAttribute("GCA__General"), System.ComponentModel.Description("Stop Angle")]
        public double StopAngle//Angular setting in CW degrees Cartesian format
        {
            get { return stopAngle; }
            set { stopAngle = value; }
        }

        [GlobalCategoryAttribute("GCA__General"), GlobalDescription("IrrigatorVRI_GDA_ApplicationDepth100"), GlobalProperty("IrrigatorVRI_GPA_ApplicationDepth100")]
        public double ApplicationDepth100
        {
            get { return applicationDepth100; }
            set
            {
                // Like MaxTowerSpeed, a non-positive input leaves the old depth in place, and 5 is
                // restored only if the stored field is itself non-positive.
                if (value > 0)
                    applicationDepth100 = value;
                // Non-positive depths are ignored.
                if (applicationDepth100 <= 0)
                    applicationDepth100 = 5.0f;
            }
        }

        /// <summary>
        /// Converts runtime.currentAngle, a math-style radian angle (counter-clockwise from east,
        /// as produced by Atan2 in CalculateABpositions), into clockwise degrees from north. For
        /// example, angle 0 (east) gives 90, π/2 gives 0, and π gives −90, which is wrapped to 270.
        /// </summary>
        [GlobalCategoryAttribute("GCA__General"), GlobalDescription("IrrigatorVRI_GDA_CurrentAngleDeg"), GlobalProperty("IrrigatorVRI_GPA_CurrentAngleDeg")]
        public double CurrentAngleDeg
        {
            get
            {
                double angle = (Math.PI / 2 - runtime.currentAngle) * 180 / Math.PI;
                if (angle < 0.0f) angle += 360;
                if (angle > 360) angle -= 360;
                return angle;
            }
            set
            {
                // Inverse of the getter: 90 degrees gives π/2 − π/2 = 0 radians. No wrapping is
                // done, so inputs outside 0–360 give radians outside one turn.
                runtime.currentAngle = Math.PI / 2 - (value / 180) * Math.PI;
            }
        }

        /// <summary>
        /// Round-trips through the MAC6 holder. The string read back is the holder's own formatting
        /// of what setMAC parsed, not necessarily the exact text that was assigned.
        /// </summary>
        [GlobalCategoryAttribute("GCA__General"), GlobalDescription("IrrigatorVRI_GDA_LanMac"), GlobalProperty("IrrigatorVRI_GPA_LanMac")]
        public String UniqueID
        {
            get { return uniqueID.ToString(); }
            set { uniqueID.setMAC(value); }
        }

        [GlobalCategoryAttribute("GCA__General"), GlobalDescription("IrrigatorVRI_GDA_ControllerMac"), GlobalProperty("IrrigatorVRI_GPA_ControllerMac")]
        public String ControllerMac
        {
            get { return controllerMac.ToString(); }
            set { controllerMac.setMAC(value); }
        }

        [System.ComponentModel.Browsable(false)]
        public Point LateralBasePosition { get; set; }

        [System.ComponentModel.Browsable(false)]
        public Boolean HasCornerArm
        {
            get
            {
                // True when at least one span has type CornerArm, since FindLastSpanType returns
                // null only when no span matches.
                if (FindLastSpanType(SpanType.CornerArm) != null)
                {
                    return true;
                }
                return false;
            }
        }

        [System.ComponentModel.Browsable(false)]
        public Boolean HasZCorner
        {
            get
            {
                // Needs both a ZInner and a ZOuter span. An arm with only one of them counts as
                // having no Z corner.
                if (FindLastSpanType(SpanType.ZInner) != null && FindLastSpanType(SpanType.ZOuter) != null)
                {
                    return true;
                }
                return false;
            }
        }
        #endregion //Getters and Setters **********

        /// <summary>
        /// Returns false without changing anything unless the plan reports IsValid and its Load
        /// succeeds. On success it switches the coordinate system, resets the end positions and
        /// marks rates as stale.
        /// </summary>
        public Boolean ChangePlan(BaseApplicationPlan plan)
        {
            if (plan.IsValid && plan.Load())
            {
                // The previous plan is unloaded only after the new one has loaded, and never when
                // the same plan object is loaded again.
                if (currentPlan != null && currentPlan != plan) currentPlan.UnLoad();
                // An exact type match is used, so a class derived from TgaApplicationPlan takes
                // the general branch and gets a UTM-style system derived from its central point.
                if (plan.GetType() == typeof(TgaApplicationPlan))
                {
                    TgaApplicationPlan tgaPlan = (TgaApplicationPlan)plan;
                    ChangeCoordinateSystem(tgaPlan.coordinateSystem);
                    currentPlan = plan;
                }
                else
                {
                    currentPlan = plan;
                    Grid grid;
                    //figure out if plan central point is north or south
                    if (plan.CentralPoint.Latitude > 0) grid = Grid.Default_Grid;
                    else grid = Grid.Grid_South;
                    // A central latitude of exactly 0 selects Grid_South. The zone is then
                    // computed from the central longitude using a temporary system with an empty
                    // zone, and that zone is used to build the final system.
                    Datum datum = Datum.WGS84;
                    CoordinateSystem cTemp = new CoordinateSystem(datum, grid, "");
                    string zone = Functions.getZone(plan.CentralPoint.Longitude, cTemp);
                    CoordinateSystem c = new CoordinateSystem(datum, grid, zone);
                    ChangeCoordinateSystem(c);
                }
                // The reset comes after ChangeCoordinateSystem, so the B position (and the A
                // position for lateral types) starts from a fresh Point once the new system is in
                // place. CalculateABpositions fills them in again.
                runtime.currentBPosition = new Point();
                if (type == IrrigatorType.Lateral || type == IrrigatorType.GeoLateral)
                    runtime.currentAPosition = new Point();
                RatesCalculated = false;
                if (currentPlan != null)
                {
                    Console.WriteLine("Plan {2} loaded OK. Nd:{0}. Sp{1}", nodes.Count, spans.Count, currentPlan.Name);
                    Logger.Add(String.Format("Plan {2} loaded OK. Nd:{0}. Sp{1}", nodes.Count, spans.Count, currentPlan.Name), LoggingTraceListener.LogLevel.Warning);
                }
                return true;
            }
            return false;

        }

        /// <summary>
        /// Order matters. The areas are converted back to lat/long with the old system before it is
        /// replaced, and then projected with the new one. Reversing the order would project them
        /// using the wrong zone or grid.
        /// </summary>
        private void ChangeCoordinateSystem(CoordinateSystem newSystem)
        {
            IrrigatedArea.ConvertToLatLong(coordinateSystem);
            EndGunAvoidAreas.ConvertToLatLong(coordinateSystem);
            coordinateSystem = newSystem;
            IrrigatedArea.ConvertToEastingNorthing(coordinateSystem);
            // Bounds are refreshed after reprojection because their easting/northing extents
            // change along with the coordinates.
            IrrigatedArea.UpdateBounds();
            EndGunAvoidAreas.ConvertToEastingNorthing(coordinateSystem);
            EndGunAvoidAreas.UpdateBounds();
            // The runtime end positions and all four FieldPlus pivot positions get their
            // easting/northing recomputed in the new system, so GetJunctions keeps working in a
            // single frame.
            coordinateSystem.CalculateEastNorth(runtime.currentAPosition);
            coordinateSystem.CalculateEastNorth(runtime.currentBPosition);
            coordinateSystem.CalculateEastNorth(fieldPlus1.PivotPosition);
            coordinateSystem.CalculateEastNorth(fieldPlus2.PivotPosition);
            coordinateSystem.CalculateEastNorth(fieldPlus3.PivotPosition);
            coordinateSystem.CalculateEastNorth(fieldPlus4.PivotPosition);
        }

        /// <summary>
        /// Sets each sprinkler group's TargetFlowRate: the flow needed to lay applicationDepth100
        /// over the strip the group covers while that strip travels for one metre at maxTowerSpeed.
        /// The strip width comes from neighbour offsets, and the travel comes from comparing
        /// current and predicted junction layouts.
        /// </summary>
        private void CalculateTargetFlows(List<Node> nds, IrrigatorMode md)
        {
            // Only groups with SprinklerCount > 0 are kept, in node order. The neighbour-based
            // width below assumes this order runs outward along the arm.
            List<SprinklerGroup> sprinklers = new List<SprinklerGroup>();
            try
            {
                foreach (Node t in nds)
                {
                    foreach (SprinklerGroup sp in t.GetSprinklers())
                    {
                        if (sp.SprinklerCount > 0)
                        {
                            sprinklers.Add(sp);
                        }
                    }
                }
                // Three predicted layouts are built for the three modes: A fixed and B moved 1
                // (pivot), both ends moved 1 (lateral), and A moved 1 with B fixed (reverse
                // pivot).
                List<Junction> junctions = GetJunctions(runtime.currentAPosition, runtime.currentBPosition);
                List<Junction> futureJunctions = GetFutureJunctions(junctions, 0.0f, 1.0f);
                List<Junction> futureJunctions2 = GetFutureJunctions(junctions, 1.0f, 1.0f);
                List<Junction> futureJunctions3 = GetFutureJunctions(junctions, 1.0f, 0.0f);
                for (int i = 0; i < sprinklers.Count; i++)
                {
                    double sprinklerFlow;

                    // The first group gets twice its flow-weighted share of the gap to the next
                    // group. For example, offsets 10 and 16 with flows 2 and 4 give 2/6 × 6 × 2 =
                    // 4.
                    if (i == 0)
                    {
                        SprinklerGroup sprinkler1 = sprinklers[i];
                        SprinklerGroup sprinkler2 = sprinklers[i + 1];

                        double diff1 = sprinkler2.XOffset - sprinkler1.XOffset;
                        sprinklerFlow = (sprinkler1.FlowRate / (sprinkler1.FlowRate + sprinkler2.FlowRate)) * diff1 * 2;
                    }
                    else if (i == sprinklers.Count - 1)
                    {
                        SprinklerGroup sprinkler1 = sprinklers[i - 1];
                        SprinklerGroup sprinkler2 = sprinklers[i];

                        double diff1 = sprinkler2.XOffset - sprinkler1.XOffset;
                        sprinklerFlow = (sprinkler2.FlowRate / (sprinkler2.FlowRate + sprinkler1.FlowRate)) * diff1 * 2;
                    }
                    else
                    {
                        // An inner group adds its flow-weighted share of each neighbouring gap.
                        // For example, offsets 10, 16 and 20 with flows 2, 4 and 4 give 4/6 × 6 +
                        // 4/8 × 4 = 6.
                        SprinklerGroup sprinkler1 = sprinklers[i - 1];
                        SprinklerGroup sprinkler2 = sprinklers[i];
                        SprinklerGroup sprinkler3 = sprinklers[i + 1];
                        double diff1 = sprinkler2.XOffset - sprinkler1.XOffset;
                        double diff2 = sprinkler3.XOffset - sprinkler2.XOffset;
                        double ratio1 = sprinkler2.FlowRate / (sprinkler2.FlowRate + sprinkler1.FlowRate);
                        double ratio2 = sprinkler2.FlowRate / (sprinkler2.FlowRate + sprinkler3.FlowRate);
                        sprinklerFlow = ratio1 * diff1 + ratio2 * diff2;
                    }

                    double applicationTravel;
                    double applicationTravelIn;
                    // Pivot and FieldPlus both pair the current layout with the A-fixed, B-moved
                    // prediction. Negative travel is clamped to 0, so that group gets a target of
                    // 0.
                    if (md == IrrigatorMode.Pivot || md == IrrigatorMode.FieldPlus)
                    {
                        applicationTravel = GetSprinklerTravel(sprinklers[i], junctions, futureJunctions);
                        if (applicationTravel < 0) applicationTravel = 0.0f;
                        double period = 1f / maxTowerSpeed;
                        // Width × travel × depth/1000 is the volume; dividing by the time in hours
                        // and multiplying by 1000 gives the rate. For example, width 6, travel
                        // 0.5, depth 5 and speed 2 give 6 × 0.5 × 0.005 = 0.015, then period
                        // 0.5/60 h, so the target is 0.015/0.00833 × 1000 = 1800.
                        applicationTravelIn = sprinklerFlow * applicationTravel * (applicationDepth100 / 1000f);
                        sprinklers[i].TargetFlowRate = (applicationTravelIn / (period / 60.0f)) * 1000f;
                        if (sprinklers[i].TargetFlowRate < 0.0f) sprinklers[i].TargetFlowRate = 0.0f;
                    }
                    else if (md == IrrigatorMode.Lateral)
                    {
                        // Lateral mode pairs the current layout with the prediction in which both
                        // ends advance by one, so every group on a straight arm sees roughly the
                        // same travel.
                        applicationTravel = GetSprinklerTravel(sprinklers[i], junctions, futureJunctions2);
                        if (applicationTravel < 0) applicationTravel = 0.0f;
                        // As in Pivot, the moving end takes period to go 1 m and the sprinkler
                        // covers its travel in that time.
                        double speed = maxTowerSpeed;//in m/min
                        double period = 1.0f / speed; //in min

                        applicationTravelIn = sprinklerFlow * applicationTravel * (applicationDepth100 / 1000f);
                        sprinklers[i].TargetFlowRate = (applicationTravelIn / (period / 60.0f)) * 1000f;
                        if (sprinklers[i].TargetFlowRate < 0.0f) sprinklers[i].TargetFlowRate = 0.0f;
                    }
                    else if (md == IrrigatorMode.ReversePivot)
                    {
                        // Reverse pivot pairs the current layout with the prediction in which A
                        // moves and B stays put, so the travel shrinks toward the B end.
                        applicationTravel = GetSprinklerTravel(sprinklers[i], junctions, futureJunctions3);
                        if (applicationTravel < 0) applicationTravel = 0.0f;
                        double speed = maxTowerSpeed;//in m/min
                        double period = 1.0f / speed; //in min

                        applicationTravelIn = sprinklerFlow * applicationTravel * (applicationDepth100 / 1000.0f);
                        sprinklers[i].TargetFlowRate = (applicationTravelIn / (period / 60.0f)) * 1000.0f;
                        if (sprinklers[i].TargetFlowRate < 0.0f) sprinklers[i].TargetFlowRate = 0.0f;
                    }
                }

            }
            catch (Exception ex)
            {
                // Any failure, for example too few sprinkler groups to have a neighbour, is
                // logged, and the targets set before the failure are left in place.
                Logger.Add("Exception calculating target flows" + ex.ToString(), LoggingTraceListener.LogLevel.Error);
            }
        }

        /// <summary>
        /// Rebuilds the A and B end positions and the arm bearing from the GPS nodes. Returns true
        /// only when it stores a new position, or on the LateralMonitor path.
        /// </summary>
        public Boolean CalculateABpositions()//Calculates GPS stuff based on geometry. 
        {
            try
            {

                Node nd1 = null;
                Node nd2 = null;
                Span btspan = FindLastNormalSpan();
                Boolean pivot = Type == IrrigatorType.Pivot;
                // On a non-pivot machine the first GPS node becomes nd1 and the last later one
                // becomes nd2. On a pivot machine nd1 stays null in this loop, so the last GPS
                // node becomes nd2.
                foreach (Node n in nodes)
                {
                    if (n.FindFeature(NodeFeature.GPS))
                    {
                        if (nd1 == null && !pivot)
                        {
                            nd1 = n;
                        }
                        else
                        {
                            nd2 = n;
                        }
                    }
                }
                // LateralMonitor takes A directly from the first GPS node and projects B along the
                // current angle by the length of the last normal span, or 0 if there is none. It
                // returns true even when no GPS node exists.
                if (Type == IrrigatorType.LateralMonitor)
                {
                    if (nd1 != null)
                    {
                        Point p = nd1.GpsPosition;
                        runtime.currentAPosition = p;
                        double len = 0f;
                        if (btspan != null) len = btspan.DistanceFromA;
                        runtime.currentBPosition = Functions.getPointAngleDistance(p, len, runtime.currentAngle);
                    }
                    return true;
                }
                if (pivot)
                {
                    nd1 = new Node();
                    nd1.DistanceFromA = 0.0f;
                    nd1.AddToGpsPositionArray(runtime.currentAPosition);
                }
                // With no GPS node on a non-pivot machine, nd1 is null here, and the exception
                // this throws is turned into false by the catch.
                Point position1 = nd1.GpsPosition;
                double distanceFromA1 = nd1.DistanceFromA;
                Point position2 = nd2 != null ? nd2.GpsPosition : nd1.GpsPosition;
                int i = 0;
                // In FieldPlus mode the reference points come from the junction chain. position1
                // is the last junction before the first end-of-main junction, and position2 is the
                // second junction.
                if (runtime.mode == IrrigatorMode.FieldPlus)
                {
                    List<Junction> jns = GetJunctions(runtime.currentAPosition, runtime.currentBPosition);
                    Junction js = jns[1];
                    Junction js1 = jns[1];
                    foreach (Junction j in jns)
                    {
                        if (i == 1) js1 = j;
                        i++;
                        if (j.type == JunctionType.EndMain || j.type == JunctionType.EndSystem)
                        {
                            break;
                        }
                        else
                        {
                            js = j;
                        }
                    }
                    position1 = js.position;
                    distanceFromA1 = js.distance;
                    position2 = js1.position;
                }


                if (nd1 != null && nd2 != null && nd1.GpsPosition != null && nd2.GpsPosition != null)
                {
                    // Positions are only trusted when the two GPS nodes are more than 10 and less
                    // than 5000 units apart.
                    if (Functions.distance(nd1.GpsPosition, nd2.GpsPosition) > 10 && Functions.distance(nd1.GpsPosition, nd2.GpsPosition) < 5000)
                    {
                        double bearing = Math.Atan2(nd2.GpsPosition.Northing - position1.Northing, nd2.GpsPosition.Easting - position1.Easting);

                        // Steps backward from nd1 by its distance from A, along the line toward
                        // position2, to reach A. For example, a node 50 out from A gives a point
                        // 50 behind it on the node-to-node line.
                        double nodeDist = -nd1.DistanceFromA;
                        Point pos1 = Functions.interpolate(nd1.GpsPosition, position2, nodeDist); //A position
                        double difff = 0f;
                        if (btspan != null)
                        {
                            // B is placed out from position1 by the remaining length to the end of
                            // the last normal span. For example, a span ending at 300 with the
                            // reference at 50 puts B 250 further along toward nd2.
                            difff = btspan.DistanceFromA - distanceFromA1;
                        }
                        Point pos2 = Functions.interpolate(position1, nd2.GpsPosition, difff);//B position
                        double d1 = Functions.distance(pos1, runtime.currentAPosition);
                        double d2 = Functions.distance(pos2, runtime.currentBPosition);
                        // Updates only when either end has moved more than 0.4, which keeps GPS
                        // jitter from repeatedly rewriting positions. The lat/long of both points
                        // is refreshed before they are stored.
                        if (d1 > 0.4 || d2 > 0.4)
                        {
                            coordinateSystem.RecalcLatLonWGS84(pos1);
                            coordinateSystem.RecalcLatLonWGS84(pos2);
                            runtime.currentAPosition = pos1;
                            runtime.currentBPosition = pos2;
                            runtime.currentAngle = bearing;
                            // The perpendicular distance from the lateral base point to the new
                            // A–B line is stored for GetCurrentZOuterAngle, which reads it in
                            // lateral mode instead of recomputing it.
                            runtime.currentLateralOffset = Functions.distance_Line_Point(pos1, pos2, LateralBasePosition);

                            String s = "New ABpos: AE:" + Math.Round(runtime.currentAPosition.Easting, 1) + " AN:" + Math.Round(runtime.currentAPosition.Northing, 1) + " BE:" + Math.Round(runtime.currentBPosition.Easting, 1) + " BN:" + Math.Round(runtime.currentBPosition.Northing);
                            Console.WriteLine(s);
                            Logger.Add(s, LoggingTraceListener.LogLevel.Warning);
                            return true;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception calculating positions" + ex.ToString());
                Logger.Add("Exception calculating rates" + ex.ToString(), LoggingTraceListener.LogLevel.Error);
            }
            return false;
        }

        /// <summary>
        /// Samples the plan once per sprinkler group, and again for each enabled end gun, against a
        /// single junction layout built from the current ends. RatesCalculated is set only when the
        /// whole pass finishes without an exception.
        /// </summary>
        public Boolean CalculateNewRates()
        {
            try
            {
                // LateralMonitor keeps one rate, the plan depth at A, and skips per-group sampling
                // entirely.
                if (Type == IrrigatorType.LateralMonitor)
                {
                    currentApplicationRate = currentPlan.GetDepth(runtime.currentAPosition);
                    return true;
                }
                List<Junction> junctions = GetJunctions(runtime.currentAPosition, runtime.currentBPosition);

                foreach (Node n in nodes)
                {
                    foreach (SprinklerGroup sg in n.GetSprinklers())
                    {
                        // A false return (a null group) is logged and the pass continues with the
                        // remaining groups.
                        if (!CalculateSprinklerGroupRate(sg, junctions))
                        {
                            Console.WriteLine("Problem calculating sprinkler rate");
                            Logger.Add("Problem calculating sprinkler rate", LoggingTraceListener.LogLevel.Error);
                        }
                    }
                }

                // End guns are evaluated after the groups. Their OutputOn flags are what
                // CalculateNewValues later adds to the flow total.
                if (endGun1.Enabled) CalculateEndGun(endGun1);
                if (endGun2.Enabled) CalculateEndGun(endGun2);

                RatesCalculated = true;
                return true;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception calculating rates: " + ex.Message);
                Logger.Add("Exception calculating rates: " + ex.Message, LoggingTraceListener.LogLevel.Error);

            }
            return false;
        }

        /// <summary>
        /// Returns false only for a null group. Otherwise it sets ApplicationRate and returns true,
        /// including when the rate is forced to 0.
        /// </summary>
        public Boolean CalculateSprinklerGroupRate(SprinklerGroup sp, List<Junction> junctions)
        {
            if (sp != null)
            {
                Point sprinklerLocation = GetSprinklerLocation(sp, junctions);
                List<Point> maskPoints = sp.GetMaskPoints(sprinklerLocation, runtime.currentAngle);

                double[] depths = currentPlan.GetDepth(maskPoints);

                Boolean problem = false;
                // Any mask point whose depth is below −5 zeroes the whole group, whatever the
                // distribution points give.
                foreach (double d in depths)
                {
                    if (d < -5)
                    {
                        problem = true;
                    }
                }
                if (problem)
                {
                    sp.ApplicationRate = 0;
                }
                else
                {
                    List<Point> distPoints = sp.GetDistributionPoints(sprinklerLocation, runtime.currentAngle);
                    double[] depths2 = currentPlan.GetDepth(distPoints);
                    int validcount = 0;
                    double depthtotal = 0;
                    // The rate is the mean of distribution-point depths above −0.05; points at or
                    // below that are left out of both the sum and the count. For example, depths
                    // 4, 6 and −1 give 10/2 = 5. With no valid points the rate is 0.
                    foreach (double d in depths2)
                    {
                        if (d > -0.05)
                        {
                            depthtotal += d;
                            validcount++;
                        }
                    }
                    double applicationRate = 0;
                    if (validcount > 0) applicationRate = depthtotal / validcount;
                    if (applicationRate <= 0 || applicationRate == double.NaN) applicationRate = 0.0f;
                    sp.ApplicationRate = applicationRate;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Turns an end gun on or off from its mask points. Disabled or blocked guns are switched
        /// off, and the method returns false only for a null gun.
        /// </summary>
        public Boolean CalculateEndGun(EndGun eg)
        {
            if (eg != null)
            {
                if (eg.Enabled)
                {
                    List<Junction> junctions = GetJunctions(runtime.currentAPosition, runtime.currentBPosition);
                    Point sprinklerLocation = GetSprinklerLocation(eg, junctions);
                    // The gun's mask is oriented with GetSprinklerAngleRadians, so a gun past a
                    // corner or Z-outer start is swung by that corner's current angle.
                    double angleRads = GetSprinklerAngleRadians(eg, runtime.currentAPosition, runtime.currentBPosition);

                    List<Point> maskPoints = eg.GetMaskPoints(sprinklerLocation, angleRads);
                    double[] depths = currentPlan.GetDepth(maskPoints);

                    int[] avoidItems = new int[0];
                    if (EndGunAvoidAreas != null)
                    {
                        avoidItems = EndGunAvoidAreas.GetTopFeatures(maskPoints);
                    }
                    Boolean problem = false;
                    double totalApplication = 0.0f;
                    // When the plan's own avoid values are honoured, a depth below −5, or no
                    // positive depth anywhere in the mask, blocks the gun.
                    if (!eg.IgnorePlanApplicationAvoid)
                    {
                        foreach (double d in depths)
                        {
                            if (d < -5)
                            {
                                problem = true;
                            }
                            if (d > 0) totalApplication += d;
                        }
                        if (totalApplication <= 0) problem = true;
                    }
                    // Avoid areas block the gun on their own, even when IgnorePlanApplicationAvoid
                    // is set: any returned feature index of 0 or more turns it off.
                    foreach (int i in avoidItems)
                    {
                        if (i >= 0)
                            problem = true;
                    }
                    if (problem)
                    {
                        eg.OutputOn = false;
                    }
                    else
                    {
                        eg.OutputOn = true;
                    }
                }
                else
                {
                    eg.OutputOn = false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Picks the end speeds as a fraction of full speed, capped at 1, where full speed lays
        /// applicationDepth100. CalculateTargetFlows is called here, so TargetFlowRate is current
        /// before it is read.
        /// </summary>
        public Boolean FindNewSpeed()
        {
            try
            {
                if (Type == IrrigatorType.LateralMonitor)
                {
                    // Speed is applicationDepth100 / rate, capped at 1. For example, depth 5 and
                    // rate 10 give 0.5. A rate of 0 leaves the previous runtime speeds untouched.
                    double speed = 1.0f;
                    if (currentApplicationRate > 0 && currentApplicationRate > 0)
                    {
                        speed = applicationDepth100 / currentApplicationRate;//Bigger # means slower speed
                        if (speed > 1.0f) speed = 1.0f;
                        runtime.currentAspeed = speed;
                        runtime.currentBspeed = speed;
                    }
                    return true;
                }
                // Percent-based plans run at applicationDepth100/100 of full speed. For example,
                // 50 gives 0.5. Flow targets are still computed for CalculateNewValues.
                if (currentPlan.ApplicationType == ApplicationType.VRI_Percent_Based)
                {
                    runtime.currentAspeed = runtime.currentBspeed = applicationDepth100 / 100f;
                    CalculateTargetFlows(nodes, runtime.mode);
                    // A pivot's centre end does not travel, so A is 0 there. In reverse pivot the
                    // fixed end is B.
                    if (runtime.mode == IrrigatorMode.Pivot || runtime.mode == IrrigatorMode.FieldPlus) runtime.currentAspeed = 0.0f;
                    if (runtime.mode == IrrigatorMode.ReversePivot) runtime.currentBspeed = 0.0f;
                    return true;
                }
                List<double> speeds = new List<double>();

                CalculateTargetFlows(nodes, runtime.mode);
                foreach (Node n in nodes)
                {
                    foreach (SprinklerGroup sg in n.GetSprinklers())
                    {
                        double speed = 1.0f;
                        // Groups with no rate, no target flow or no sprinklers are skipped, so
                        // they never pull the speed down.
                        if (sg.ApplicationRate > 0 && sg.TargetFlowRate > 0 && sg.SprinklerCount > 0)
                        {
                            double targetDepth;
                            // Unless flow rates are ignored, the target depth is scaled by
                            // FlowRate/TargetFlowRate. A group whose nominal flow is below its
                            // target therefore gets a smaller depth and needs a lower speed.
                            if (currentPlan.ApplicationType == ApplicationType.VRIIgnoreFlowRates)
                            {
                                targetDepth = applicationDepth100;
                            }
                            else
                            {
                                targetDepth = applicationDepth100 * sg.FlowRate / sg.TargetFlowRate;
                            }
                            speed = targetDepth / sg.ApplicationRate;
                            // Keeps the five smallest speeds. The list is sorted before each
                            // comparison so its last element is the current largest. For example,
                            // 0.9, 0.4, 0.7, 0.8, 0.6 followed by 0.5 ends as 0.4, 0.5, 0.6, 0.7,
                            // 0.8.
                            speeds.Sort();
                            if (speeds.Count < 5)
                            {
                                speeds.Add(speed);
                            }
                            else if (speed < speeds[speeds.Count - 1])
                            {
                                speeds.Add(speed);
                                speeds.Sort();
                                speeds.RemoveAt(speeds.Count - 1);
                            }
                        }
                    }
                }
                double speedTotal = 0;
                int speedCount = 0;
                foreach (double d in speeds)
                {
                    speedTotal += d;
                    speedCount++;
                }
                // Averaging the five slowest groups, rather than taking the single minimum, lets
                // one outlier group under-apply instead of slowing the whole machine. With no
                // qualifying group the speed is 1.
                double speedsAvg = 1.0f;
                if (speedCount > 0) speedsAvg = speedTotal / speedCount;
                if (speedsAvg > 1.0f) speedsAvg = 1.0f;
                runtime.currentAspeed = speedsAvg;
                runtime.currentBspeed = speedsAvg;
                if (runtime.mode == IrrigatorMode.Pivot || runtime.mode == IrrigatorMode.FieldPlus) runtime.currentAspeed = 0.0f;
                if (runtime.mode == IrrigatorMode.ReversePivot) runtime.currentBspeed = 0.0f;
            }
            catch (Exception ex)
            {
                Console.WriteLine("Exception calculating speeds" + ex.ToString());
                Logger.Add("Exception calculating speeds: " + ex.ToString(), LoggingTraceListener.LogLevel.Error);
            }

            return false;
        }

        /// <summary>
        /// Converts each group's sampled rate and the chosen speed into a 0–10000 output value,
        /// applies the flow cap, and stores the resulting average flow. FindNewSpeed must run first
        /// because its speeds are read here.
        /// </summary>
        public Boolean CalculateNewValues()
        {
            try
            {
                double flowTotal = 0.0f;
                // The faster end sets the depth scale, since in pivot modes one end is
                // deliberately 0.
                double speed = Math.Max(runtime.currentAspeed, runtime.currentBspeed);

                if (Type == IrrigatorType.LateralMonitor) return true;

                foreach (Node n in nodes)
                {
                    foreach (SprinklerGroup sg in n.GetSprinklers())
                    {
                        double targetFlowRate = 0;
                        // Percent-based plans skip flow weighting only on plain arms outside
                        // FieldPlus. Corners, Z corners and FieldPlus still use the
                        // FlowRate/TargetFlowRate ratio.
                        if (currentPlan.ApplicationType == ApplicationType.VRIIgnoreFlowRates ||
                            (currentPlan.ApplicationType == ApplicationType.VRI_Percent_Based && !HasCornerArm && !HasZCorner && runtime.mode != IrrigatorMode.FieldPlus))
                        {
                            targetFlowRate = applicationDepth100;
                        }
                        else
                        {
                            targetFlowRate = applicationDepth100 * sg.FlowRate / sg.TargetFlowRate;
                        }
                        // A 0/0 ratio becomes infinite, so the target depth is infinite and that
                        // group's value ends up 0 instead of NaN.
                        if (Double.IsNaN(targetFlowRate)) targetFlowRate = Double.PositiveInfinity;
                        double targetDepth = targetFlowRate / speed;

                        // The value is the rate's share of the target depth, clamped to 0–1. For
                        // example, depth 5 at speed 0.5 gives a target of 10, so a rate of 7 gives
                        // 0.7 and a value of 7000.
                        double temp = (sg.ApplicationRate / (targetDepth));
                        if (temp < 0) temp = 0.0f;
                        if (temp > 1) temp = 1.0f;
                        double sgVal = temp * 10000.0f;
                        sg.ApplicationValue = (ushort)Math.Round(sgVal);
                        // On/off plans force every non-zero value to full output, so only groups
                        // rounded to 0 stay off.
                        if (currentPlan.ApplicationType == ApplicationType.Simple_On_Off)
                        {
                            if (sg.ApplicationValue > 0)
                            {
                                sg.ApplicationValue = 10000;
                            }
                            else
                            {
                                sg.ApplicationValue = 0;
                            }
                        }
                        flowTotal += temp * sg.FlowRate;
                    }
                }
                double total = flowTotal;
                double egTotal = 0.0f;
                if (endGun1.OutputOn) egTotal += endGun1.FlowRate;
                if (endGun2.OutputOn) egTotal += endGun2.FlowRate;
                // When groups plus active end guns exceed the cap, the groups get only what is
                // left after the guns. For example, groups 900, guns 200 and cap 1000 give 800/900
                // ≈ 0.889 applied to both speeds and every value. If the guns alone reach the cap,
                // everything drops to 0.
                if ((total + egTotal) > maxTotalFlow)
                {
                    double remFlow = maxTotalFlow - egTotal;
                    double appscale = 1.0f;
                    if (remFlow > 0)
                    {
                        flowTotal = 0;
                        appscale = remFlow / total;
                    }
                    else
                    {
                        flowTotal = 0;
                        appscale = 0.0f;
                    }

                    runtime.currentAspeed *= appscale;
                    runtime.currentBspeed *= appscale;
                    foreach (Node n in nodes)
                    {
                        foreach (SprinklerGroup sg in n.GetSprinklers())
                        {
                            // The cast truncates, and the flow total is rebuilt from these
                            // truncated values, so it can come out slightly below the target.
                            sg.ApplicationValue = (ushort)(sg.ApplicationValue * appscale);
                            flowTotal += sg.FlowRate * sg.ApplicationValue / 10000.0f;
                        }
                    }
                }
                flowTotal += egTotal;
                // The running average is updated only for a non-negative total. Otherwise the
                // previous value is kept.
                if (flowTotal >= 0)
                {
                    runtime.currentAverageFlowRate = flowTotal;
                }
                String spVals = "SprinklerValues: ";
                foreach (Node n in nodes)
                {
                    foreach (SprinklerGroup sg in n.GetSprinklers())
                    {
                        spVals += sg.ApplicationValue + ",";
                    }
                }
                // Every value is logged on each pass, in node order and then group order within
                // each node.
                Logger.Add(spVals, LoggingTraceListener.LogLevel.Critical);
                return true;
            }
            catch (Exception ex)
            {
                Logger.Add("Error calculating Values: " + ex.ToString(), LoggingTraceListener.LogLevel.Error);
                return false;
            }
        }

        /// <summary>
        /// Sets each node's PWM frequency so that at full tower speed the machine covers about half
        /// an average spray radius per cycle. The result is then scaled by position for pivots and
        /// clamped between 1/150 and 1/3.
        /// </summary>
        public Boolean CalculateFrequencies()
        {
            try
            {
                if (Type == IrrigatorType.LateralMonitor) return true;
                foreach (Node n in nodes)
                {
                    double sprayradius = 0;
                    int sgcount = 0;
                    foreach (SprinklerGroup sg in n.GetSprinklers())
                    {
                        if (sg != null)
                        {
                            sprayradius += sg.SprayRadius;
                            sgcount++;
                        }
                    }
                    // A node with no groups gives 0/0, and NaN or a radius under 1 falls back to
                    // 5.
                    double avSpray = sprayradius / sgcount;
                    if (avSpray < 1 || Double.IsNaN(avSpray)) avSpray = 5.0f;
                    // For example, radius 10 at speed 2 gives 5 seconds, so 2 × 1/5 = 0.4. The
                    // floor of 1/90 keeps slow machines cycling at least that often.
                    double seconds = avSpray / maxTowerSpeed;
                    double newfreq = 1.0f / seconds;
                    newfreq = newfreq * 2;
                    if (newfreq < (1.0 / 90.0)) newfreq = (1.0 / 90.0);
                    switch (runtime.mode)
                    {
                        // Pivot frequency grows with distance from the centre, since inner nodes
                        // move more slowly. For example, a node halfway out gets 0.4 × 0.5 = 0.2.
                        case IrrigatorMode.Pivot:
                            {
                                Span span1 = FindLastNormalSpan();
                                double len = 0.0f;
                                if (span1 != null) len = span1.DistanceFromA;
                                double div = n.DistanceFromA / len;
                                n.PwmFrequency = newfreq * div;
                                break;
                            }
                        case IrrigatorMode.Lateral:
                            {
                                n.PwmFrequency = newfreq;
                                break;
                            }
                        // Reverse pivot inverts the ratio because its fixed end is B. Nodes at or
                        // beyond that end get a tiny positive factor, which the floor below then
                        // lifts.
                        case IrrigatorMode.ReversePivot:
                            {
                                Span span1 = FindLastNormalSpan();
                                double len = 0.0f;
                                if (span1 != null) len = span1.DistanceFromA;
                                double div = 1.0f - (n.DistanceFromA / len);
                                if (div <= 0) div = 0.0001;
                                n.PwmFrequency = newfreq * div;
                                break;
                            }
                        // Modes other than pivot, lateral and reverse pivot, including FieldPlus,
                        // use a fixed 1/120.
                        default:
                            {
                                n.PwmFrequency = (1.0 / 120.0);
                                break;
                            }
                    }
                    // Final clamp: 1/150 to 1/3. The halfway-node example above stays at 0.2,
                    // while an outer-node result of 0.4 is cut to 1/3.
                    if (n.PwmFrequency < (1.0 / 150.0)) n.PwmFrequency = (1.0 / 150.0);
                    if (n.PwmFrequency > (1.0 / 3.0)) n.PwmFrequency = (1.0 / 3.0);
                }
                return true;
            }
            catch (Exception)
            {
                Console.WriteLine("Exception calculating freqs");
            }
            return false;
        }

        /// <summary>
        /// Copies the group's offsets, radius and flow into a generic sprinkler so that groups and
        /// end guns share one placement routine.
        /// </summary>
        public Point GetSprinklerLocation(SprinklerGroup spk, List<Junction> junctions)
        {
            SprinklerGeneric tempSp = new SprinklerGeneric();
            tempSp.XOffset = spk.XOffset;
            tempSp.YOffset = spk.YOffset;
            tempSp.SprayRadius = spk.SprayRadius;
            tempSp.FlowRate = spk.FlowRate;
            return GetSprinklerLocation(tempSp, junctions);
        }

        /// <summary>
        /// Finds the first pair of consecutive junctions whose distances bracket the X offset, and
        /// interpolates along that segment. An offset exactly at a junction therefore uses the
        /// earlier segment.
        /// </summary>
        public Point GetSprinklerLocation(SprinklerGeneric spk, List<Junction> junctions)
        {
            Junction junc1 = new Junction();
            Junction junc2 = new Junction();
            for (int i = 0; i < junctions.Count - 1; i++)
            {
                junc1 = junctions[i];
                junc2 = junctions[i + 1];
                if (spk.XOffset >= junc1.distance && spk.XOffset <= junc2.distance)//reg span
                {
                    // A non-zero Y offset moves the point sideways at the segment bearing plus a
                    // quarter turn, so side booms follow any corner bend.
                    Point p1 = Functions.interpolate(junc1.position, junc2.position, spk.XOffset - junc1.distance);
                    if (spk.YOffset != 0)
                    {
                        Point sprinklerPos = Functions.getPointAngleDistance(p1, spk.YOffset, junc2.bearing + (Math.PI / 2));
                        return sprinklerPos;
                    }
                    else
                    {
                        return p1;
                    }
                }
            }
            // An offset past every bracket is extrapolated along the last pair of junctions, so
            // overhang beyond the final span still gets a position.
            return Functions.interpolate(junc1.position, junc2.position, spk.XOffset - junc1.distance);
        }

        /// <summary>
        /// Starts from the A-to-B track angle and adds the current Z-outer or corner angle for
        /// sprinklers beyond where that section starts. Z-outer is checked first, so it wins when
        /// both apply.
        /// </summary>
        public double GetSprinklerAngleRadians(SprinklerGeneric spk, Point APosition, Point BPosition)
        {
            double angle = Functions.getAngle(APosition, BPosition);
            angle = Utilities.NormalizeAngle(angle);
            Boolean isCorner = false;
            double cornerDistStart = 0.0f;
            Boolean isZouter = false;
            double zouterDistStart = 0.0f;
            Span lastSpan = new Span();
            // The start of each special section is where the preceding span ended. Only the last
            // CornerArm/ZInner and the last ZOuter span are kept, and only when a corner
            // definition exists.
            foreach (Span sp in spans)
            {
                double spanLength = sp.DistanceFromA - lastSpan.DistanceFromA;
                if (sp.Type == SpanType.CornerArm || sp.Type == SpanType.ZInner)
                {
                    if (cornerDefinition != null)
                    {
                        isCorner = true;
                        cornerDistStart = sp.DistanceFromA - spanLength;
                    }
                }
                if (sp.Type == SpanType.ZOuter)
                {
                    if (cornerDefinition != null)
                    {
                        isZouter = true;
                        zouterDistStart = sp.DistanceFromA - spanLength;
                    }
                }
                lastSpan = sp;
            }
            if (isZouter && spk.XOffset > zouterDistStart)
            {
                double zOuterAngle = GetCurrentZOuterAngle(this, APosition, BPosition);
                return angle + zOuterAngle;
            }
            else if (isCorner && spk.XOffset > cornerDistStart)
            {
                double cornerAngle = GetCurrentCornerAngle(this, APosition, BPosition);
                return angle + cornerAngle;
            }
            else
            {
                return angle;
            }
        }

        /// <summary>
        /// Uses the same copy into a generic sprinkler as GetSprinklerLocation, so group masks are
        /// rotated exactly like end-gun masks.
        /// </summary>
        public double GetSprinklerAngleRadians(SprinklerGroup spk, Point APosition, Point BPosition)
        {
            SprinklerGeneric tempSp = new SprinklerGeneric();
            tempSp.XOffset = spk.XOffset;
            tempSp.YOffset = spk.YOffset;
            tempSp.SprayRadius = spk.SprayRadius;
            tempSp.FlowRate = spk.FlowRate;
            return GetSprinklerAngleRadians(tempSp, APosition, BPosition);
        }

        /// <summary>
        /// Measures how far a group's position moves sideways between the current and predicted
        /// layouts, relative to a line from a reference junction. Returns 0 when any argument is
        /// null.
        /// </summary>
        public double GetSprinklerTravel(SprinklerGroup spk, List<Junction> junctions, List<Junction> futureJunctions)
        {
            if (junctions != null && futureJunctions != null && spk != null)
            {
                Junction j0 = junctions[0];
                Junction j = junctions[1];
                // j becomes the first end-of-main or end-of-system junction and j0 the junction
                // before it, so j is where the straight main arm stops.
                foreach (Junction j1 in junctions)
                {
                    if (j1.type == JunctionType.EndMain || j1.type == JunctionType.EndSystem)
                    {
                        j = j1;
                        break;
                    }
                    else
                    {
                        j0 = j1;
                    }
                }

                // Uses the span returned by FindSpan to pick the geometry. An offset matching no
                // span yields a default Span, whose type decides which branch, if any, applies.
                Span spk_Span = FindSpan(spk);

                double applicationTravel = 0.0f;
                // Overhang counts as part of the main arm only when the machine has neither a
                // corner arm nor a Z corner.
                if (spk_Span.Type == SpanType.Normal || (spk_Span.Type == SpanType.Overhang && !HasZCorner && !HasCornerArm))
                {
                    Point p1 = GetSprinklerLocation(spk, junctions);
                    Point p2 = GetSprinklerLocation(spk, futureJunctions);
                    // A group sitting exactly at the end junction would make the line from j
                    // through its own position degenerate, so the line is anchored at j0 and the
                    // sign flips.
                    if (j.distance != spk.XOffset)//Not the last span
                    {
                        applicationTravel = (-1 * Functions.distance_Line_Point(j.position, p1, p2));
                    }
                    else
                    {
                        applicationTravel = (1 * Functions.distance_Line_Point(j0.position, p1, p2));
                    }
                }
                else if (spk_Span.Type == SpanType.CornerArm || spk_Span.Type == SpanType.ZInner || (spk_Span.Type == SpanType.Overhang && HasCornerArm))
                {
                    // Corner and Z-inner groups, and overhang on a corner-arm machine, measure
                    // travel against a line from the main arm's end.
                    Point p1 = GetSprinklerLocation(spk, junctions);
                    Point p2 = GetSprinklerLocation(spk, futureJunctions);

                    applicationTravel = Functions.distance_Line_Point(j.position, p1, p2);

                    Span last_reg_span = FindLastNormalSpan();
                    if (last_reg_span != null)
                    {
                        double cLength = Functions.distance(p1, j0.position);
                        // Travel is zeroed for a group lying more than one spray radius past the
                        // last normal span while sitting closer to j0 than the main arm's
                        // remaining length.
                        if (spk.XOffset > (last_reg_span.DistanceFromA + spk.SprayRadius) && (cLength < last_reg_span.DistanceFromA - j0.distance))
                        {
                            applicationTravel = 0.0f;
                        }
                    }
                }
                else if (spk_Span.Type == SpanType.ZOuter || (spk_Span.Type == SpanType.Overhang && HasZCorner))
                {
                    // Z-outer travel is measured from where the inner section ends. That point
                    // lies at the inner section's length from the main end, along the arm angle
                    // plus the current corner angle.
                    double cornerAngleCur = GetCurrentCornerAngle(this, j0.position, j.position);
                    Span last_inner_span = FindLastSpanType(SpanType.ZInner);
                    Span last_reg_span = FindLastNormalSpan();
                    if (last_inner_span != null && last_reg_span != null)
                    {
                        double len = last_inner_span.DistanceFromA - last_reg_span.DistanceFromA;
                        Point newPos = Functions.getPointAngleDistance(j.position, len, runtime.currentAngle + cornerAngleCur);
                        Point p1 = GetSprinklerLocation(spk, junctions);
                        Point p2 = GetSprinklerLocation(spk, futureJunctions);

                        applicationTravel = Functions.distance_Line_Point(newPos, p1, p2);
                        double cLength = Functions.distance(p1, j0.position);
                        // As with the corner arm, a group closer to j0 than the main arm's
                        // remaining length gets no travel.
                        if (cLength < (last_reg_span.DistanceFromA - j0.distance))
                        {
                            applicationTravel = 0.0f;
                        }
                    }
                }
                return applicationTravel;
            }

            return 0.0f;
        }

        /// <summary>
        /// Builds the junction layout that would result from shifting A by AChange and B by
        /// BChange, square to the main arm's bearing. With fewer than two junctions the input list
        /// is returned unchanged.
        /// </summary>
        public List<Junction> GetFutureJunctions(List<Junction> junctions, double AChange, double BChange)
        {
            if (junctions.Count > 1)
            {
                double changeA = AChange;
                double changeB = BChange;
                Junction j0 = junctions[0];
                Junction j = junctions[1];
                foreach (Junction j1 in junctions)
                {
                    if (j1.type == JunctionType.EndMain || j1.type == JunctionType.EndSystem)
                    {
                        j = j1;
                        break;
                    }
                    else
                    {
                        j0 = j1;
                    }
                }
                // An overhang end extrapolates B's shift linearly beyond the previous span end.
                // For example, A 0 and B 1 with the overhang at 330 and the previous span at 300
                // (j0 at 0) give 1.1. This needs j.span to be at least 1.
                if (spans[j.span].Type == SpanType.Overhang)
                {
                    changeB = AChange + (BChange - AChange) * (spans[j.span].DistanceFromA - j0.distance) / (spans[j.span - 1].DistanceFromA - j0.distance);
                }
                // Both ends move along the end junction's bearing plus a quarter turn, then the
                // whole chain is rebuilt with GetJunctions so that corner angles follow the new
                // ends.
                Point APosition = Functions.getPointAngleDistance(junctions[0].position, changeA, j.bearing + (Math.PI / 2));
                Point BPosition = Functions.getPointAngleDistance(j.position, changeB, j.bearing + (Math.PI / 2));
                return GetJunctions(APosition, BPosition);
            }
            return junctions;
        }

        /// <summary>
        /// Lays the arm out as a list of junctions: a Start at A, optional FieldPlus junctions, one
        /// junction before each corner or Z section, and a final EndSystem at the last span's
        /// distance. Each junction carries its distance from A, bearing and span index.
        /// </summary>
        public List<Junction> GetJunctions(Point APosition, Point BPosition)
        {
            List<Junction> junctions = new List<Junction>();
            // With no spans the list is empty. Callers that index junctions[1] then throw.
            if (spans.Count == 0) return junctions;
            Junction j0 = new Junction();
            j0.position = APosition;
            // Span −1 marks the start. The walk below clamps it to 0 so that spans are read from
            // the first one.
            j0.span = -1;
            j0.type = JunctionType.Start;
            junctions.Add(j0);
            j0 = junctions[junctions.Count - 1];

            // Each active FieldPlus adds a junction at that span's distance, aimed from the
            // previous junction toward the FieldPlus pivot. Up to four can chain in order, and
            // each is skipped if its span number is out of range.
            if (runtime.mode == IrrigatorMode.FieldPlus && runtime.fieldPlusActive.Contains(FieldPlusType.FieldPlus1) && fieldPlus1.Span > 0 && fieldPlus1.Span <= spans.Count)
            {
                Span span1 = spans[fieldPlus1.Span - 1];
                j0 = junctions[junctions.Count - 1];
                Junction extraJunction = new Junction();
                double angle2 = Functions.getAngle(j0.position, fieldPlus1.PivotPosition);
                extraJunction.position = Functions.getPointAngleDistance(j0.position, span1.DistanceFromA - j0.distance, angle2);
                extraJunction.span = fieldPlus1.Span;
                extraJunction.type = JunctionType.FieldPlus1;
                extraJunction.bearing = angle2;
                extraJunction.distance = span1.DistanceFromA;
                junctions.Add(extraJunction);
            }
            if (runtime.mode == IrrigatorMode.FieldPlus && runtime.fieldPlusActive.Contains(FieldPlusType.FieldPlus2) && fieldPlus2.Span > 0 && fieldPlus2.Span <= spans.Count)
            {
                Span span2 = spans[fieldPlus2.Span - 1];
                j0 = junctions[junctions.Count - 1];
                Junction extraJunction = new Junction();
                double angle2 = Functions.getAngle(j0.position, fieldPlus2.PivotPosition);
                extraJunction.position = Functions.getPointAngleDistance(j0.position, span2.DistanceFromA - j0.distance, angle2);
                extraJunction.span = fieldPlus2.Span;
                extraJunction.type = JunctionType.FieldPlus2;
                extraJunction.bearing = angle2;
                extraJunction.distance = span2.DistanceFromA;
                junctions.Add(extraJunction);
            }
            if (runtime.mode == IrrigatorMode.FieldPlus && runtime.fieldPlusActive.Contains(FieldPlusType.FieldPlus3) && fieldPlus3.Span > 0 && fieldPlus3.Span <= spans.Count)
            {
                Span span3 = spans[fieldPlus3.Span - 1];
                j0 = junctions[junctions.Count - 1];
                Junction extraJunction = new Junction();
                double angle2 = Functions.getAngle(j0.position, fieldPlus3.PivotPosition);
                extraJunction.position = Functions.getPointAngleDistance(j0.position, span3.DistanceFromA - j0.distance, angle2);
                extraJunction.span = fieldPlus3.Span;
                extraJunction.type = JunctionType.FieldPlus3;
                extraJunction.bearing = angle2;
                extraJunction.distance = span3.DistanceFromA;
                junctions.Add(extraJunction);
            }
            if (runtime.mode == IrrigatorMode.FieldPlus && runtime.fieldPlusActive.Contains(FieldPlusType.FieldPlus4) && fieldPlus4.Span > 0 && fieldPlus4.Span <= spans.Count)
            {
                Span span4 = spans[fieldPlus4.Span - 1];
                j0 = junctions[junctions.Count - 1];
                Junction extraJunction = new Junction();
                double angle2 = Functions.getAngle(j0.position, fieldPlus4.PivotPosition);
                extraJunction.position = Functions.getPointAngleDistance(j0.position, span4.DistanceFromA - j0.distance, angle2);
                extraJunction.span = fieldPlus4.Span;
                extraJunction.type = JunctionType.FieldPlus4;
                extraJunction.bearing = angle2;
                extraJunction.distance = span4.DistanceFromA;
                junctions.Add(extraJunction);
            }

            Span l_span = new Span();
            j0 = junctions[junctions.Count - 1];
            int i = 0;
            double jTrackAngle = Functions.getAngle(j0.position, BPosition);
            JunctionType type = JunctionType.EndMain;
            // The walk starts at the last junction's span field. After a FieldPlus junction that
            // is its 1-based span number, which as an index is the span after it.
            for (int j = junctions[junctions.Count - 1].span; j < spans.Count; j++)
            {
                if (j < 0) j = 0;
                Span span1 = spans[j];

                // Entering a corner arm or Z-inner drops a junction at the end of the previous
                // span along the current track, with the pending type (EndMain at first), and then
                // bends the track by the current corner angle.
                if (span1.Type == SpanType.CornerArm || (span1.Type == SpanType.ZInner && cornerDefinition != null))
                {
                    double xPos = j0.position.Easting + ((l_span.DistanceFromA - j0.distance) * Math.Cos(jTrackAngle));
                    double yPos = j0.position.Northing + ((l_span.DistanceFromA - j0.distance) * Math.Sin(jTrackAngle));
                    Point p1 = new Point(xPos, yPos);
                    Junction j2 = new Junction();
                    j2.position = p1;
                    j2.span = i - 1;
                    j2.type = type;
                    j2.bearing = Functions.getAngle(j0.position, j2.position);
                    j2.distance = l_span.DistanceFromA;
                    junctions.Add(j2);

                    // Later junctions are tagged EndSystem after a corner arm, or EndZInner after
                    // a Z-inner, so callers can find where the main arm ends.
                    if (span1.Type == SpanType.CornerArm)
                    {
                        type = JunctionType.EndSystem;
                    }
                    else
                    {
                        type = JunctionType.EndZInner;
                    }

                    double cornerAngleCur = GetCurrentCornerAngle(this, junctions[junctions.Count - 2].position, junctions[junctions.Count - 1].position);
                    jTrackAngle += cornerAngleCur;
                }
                // Entering a Z-outer also drops a junction, then resets the track to the bearing
                // of the segment before it plus the Z-outer angle, instead of adding to the
                // already bent track.
                if (span1.Type == SpanType.ZOuter && cornerDefinition != null)
                {
                    double xPos = j0.position.Easting + ((l_span.DistanceFromA - j0.distance) * Math.Cos(jTrackAngle));
                    double yPos = j0.position.Northing + ((l_span.DistanceFromA - j0.distance) * Math.Sin(jTrackAngle));
                    Point p1 = new Point(xPos, yPos);
                    Junction j2 = new Junction();
                    j2.position = p1;
                    j2.span = i - 1;
                    j2.type = type;
                    j2.bearing = Functions.getAngle(j0.position, j2.position);
                    j2.distance = l_span.DistanceFromA;
                    junctions.Add(j2);
                    if (junctions.Count > 2)
                    {
                        double c1 = Functions.getAngle(junctions[junctions.Count - 3].position, junctions[junctions.Count - 2].position);
                        double zOuterAngle = GetCurrentZOuterAngle(this, junctions[junctions.Count - 3].position, junctions[junctions.Count - 2].position);
                        jTrackAngle = (c1 + zOuterAngle);
                    }
                    type = JunctionType.EndSystem;
                }

                j0 = junctions[junctions.Count - 1];
                l_span = span1;
                i++;
            }

            // The final junction sits at the last walked span's distance along the current track.
            // For example, spans ending at 50, 100 and 120 (the last a corner arm) give EndMain at
            // 100 on the A–B line and EndSystem at 120 after the bend.
            double xPos2 = j0.position.Easting + ((l_span.DistanceFromA - j0.distance) * Math.Cos(jTrackAngle));
            double yPos2 = j0.position.Northing + ((l_span.DistanceFromA - j0.distance) * Math.Sin(jTrackAngle));
            Point p0 = new Point(xPos2, yPos2);
            Junction j3 = new Junction();
            j3.position = p0;
            j3.span = i;
            // The span index is clamped so a walk that ran to the end still names the last span.
            if (j3.span >= spans.Count) j3.span = spans.Count - 1;
            j3.distance = l_span.DistanceFromA;
            j3.type = JunctionType.EndSystem;
            j3.bearing = Functions.getAngle(j0.position, j3.position);
            junctions.Add(j3);
            return junctions;
        }

        /// <summary>
        /// Estimates the depth laid at full speed by the normal-span groups: the volume pumped
        /// during one outer-end circuit divided by the wetted area. Modes other than pivot,
        /// FieldPlus and lateral, or a machine with no normal span, give 0.
        /// </summary>
        public double EstimateMainSystemAppDepth100()
        {
            double flowrate = 0.0f;
            double minspan = 0.0f;
            foreach (Node n in nodes)
            {
                foreach (SprinklerGroup sg in n.GetSprinklers())
                {
                    if (sg.SprinklerCount > 0)
                    {
                        Span spakSpan = FindSpan(sg);
                        // The inner edge of the wetted area comes from the first group with
                        // sprinklers, at its offset minus half its spray radius. It is floored at
                        // 0.0001 so this branch runs only once.
                        if (minspan == 0)
                        {
                            minspan = sg.XOffset - (sg.SprayRadius / 2.0f);
                            if (minspan <= 0) minspan = 0.0001;
                        }
                        if (spakSpan.Type == SpanType.Normal)
                        {
                            flowrate += sg.FlowRate;
                        }
                    }
                }
            }
            Span lastSpan = FindLastNormalSpan();
            
            double travelTime = 0.0f;
            double pivotArea = 1;

            if (lastSpan != null)
            {
                if (runtime.mode == IrrigatorMode.Pivot || runtime.mode == IrrigatorMode.FieldPlus)
                {
                    // Pivot example: radius 400 at speed 2 takes 1256.6 minutes per circuit. A
                    // flow of 100000 then gives 100000 × 1256.6/60/1000 ≈ 2094 m³ over π(400² −
                    // 5²) ≈ 502576 m², which returns about 4.17.
                    double circumference = lastSpan.DistanceFromA * 2.0f * Math.PI;
                    pivotArea = (lastSpan.DistanceFromA * lastSpan.DistanceFromA) * Math.PI - minspan * minspan * Math.PI;
                    double minutes = circumference / maxTowerSpeed;
                    travelTime = (((flowrate * minutes) / (60.0f)) / 1000.0f);//m3
                }
                else if (runtime.mode == IrrigatorMode.Lateral)
                {
                    double circumference = lastSpan.DistanceFromA * 2.0f * Math.PI;
                    pivotArea = (lastSpan.DistanceFromA - minspan) * circumference;
                    double minutes = circumference / maxTowerSpeed;
                    travelTime = (((flowrate * minutes) / (60.0f)) / 1000.0f);//m3
                }
            }
            return (travelTime / pivotArea) * 1000;
        }

        /// <summary>
        /// Linear search by controller MAC. Returns the first match in list order, or null.
        /// </summary>
        public Node FindNode(MAC mac)
        {
            for (int i = 0; i < nodes.Count; i++)
            {
                Node n = nodes[i];
                if (n.GetMAC().Equals(mac))
                {
                    return n;
                }
            }
            return null;
        }

        public Span FindLastNormalSpan()
        {
            return FindLastSpanType(SpanType.Normal);
        }

        /// <summary>
        /// Returns the last span of the given type in list order, or null when none matches.
        /// HasCornerArm and HasZCorner rely on that null.
        /// </summary>
        public Span FindLastSpanType(SpanType spanType)
        {
            Span rSpan = null;
            foreach (Span span in spans)
            {
                if (span.Type == spanType)
                {
                    rSpan = span;
                }
            }
            return rSpan;
        }

        /// <summary>
        /// Because dist stays 0, this returns the first span whose end distance is at least the
        /// group's offset, for any positive offset. Otherwise it returns a new default Span, never
        /// null.
        /// </summary>
        public Span FindSpan(SprinklerGroup spk)
        {
            double dist = 0.0f;
            foreach (Span n in spans)
            {
                if (spk.XOffset > dist && spk.XOffset <= n.DistanceFromA)
                {
                    return n;
                }
            }
            return new Span();

        }

        /// <summary>
        /// Returns a new list holding the GPS-equipped nodes in node order. The list itself can be
        /// modified without affecting nodes.
        /// </summary>
        public List<Node> FindGpsNodes()
        {
            List<Node> newNodes = new List<Node>();
            for (int i = 0; i < nodes.Count; i++)
            {
                Node n = nodes[i];
                if (n.FindFeature(NodeFeature.GPS))
                {
                    newNodes.Add(n);
                }
            }
            return newNodes;
        }

        /// <summary>
        /// Counts nodes flagged Available while holding thisLock, so replaceNodes cannot swap the
        /// list mid-count.
        /// </summary>
        public int AvailableNodeCount()
        {
            int count = 0;
            lock (thisLock)
            {
                foreach (Node n in nodes)
                {
                    if (n.Available) count++;
                }
            }
            return count;
        }

        /// <summary>
        /// Resets the per-node acknowledgement counters and skips null entries.
        /// </summary>
        public void ClearNodeStatus()
        {
            foreach (Node n in nodes)
            {
                if (n != null)
                {
                    n.PacketsAcked = 0;
                    n.PacketsTotal = 0;
                }
            }
        }

        public double GetCurrentCornerAngle()
        {
            return GetCurrentCornerAngle(this, runtime.currentAPosition, runtime.currentBPosition);
        }

        public double GetCurrentZOuterAngle()
        {
            return GetCurrentZOuterAngle(this, runtime.currentAPosition, runtime.currentBPosition);
        }

        /// <summary>
        /// Non-lateral modes look up the corner angle from the track's offset from straight up, π/2
        /// minus the normalised A-to-B angle. Lateral mode uses the perpendicular offset of the
        /// lateral base point instead.
        /// </summary>
        public static double GetCurrentCornerAngle(Irrigator irr, Point APosition, Point BPosition)
        {
            double angle = 0.0f;
            double trackAngle = Functions.getAngle(APosition, BPosition);
            trackAngle = Utilities.NormalizeAngle(trackAngle);
            double correctionAngle = (Math.PI / 2) - trackAngle; //Angle offset by tracked 0 instead of measured
            // The lateral lookup requires a base position. Without one, lateral mode falls back to
            // the angle-based lookup.
            if (irr.runtime.mode == IrrigatorMode.Lateral && irr.LateralBasePosition != null)
            {
                double lateralOffset = Functions.distance_Line_Point(APosition, BPosition, irr.LateralBasePosition);
                angle = irr.cornerDefinition.GetCornerAngleLateral(lateralOffset);
            }
            else
            {
                angle = irr.cornerDefinition.GetCornerAngle(correctionAngle);
            }
            return angle;
        }

        /// <summary>
        /// Same as GetCurrentCornerAngle, except that in lateral mode it uses the lateral offset
        /// stored by CalculateABpositions rather than computing one from the given points.
        /// </summary>
        public static double GetCurrentZOuterAngle(Irrigator irr, Point APosition, Point BPosition)
        {
            double angle = 0.0f;
            double trackAngle = Functions.getAngle(APosition, BPosition);
            trackAngle = Utilities.NormalizeAngle(trackAngle);
            double correctionAngle = (Math.PI / 2) - trackAngle; //Angle offset by tracked 0 instead of measured
            if (irr.runtime.mode == IrrigatorMode.Lateral)
            {
                double lateralOffset = irr.runtime.currentLateralOffset;
                angle = irr.cornerDefinition.GetZOuterAngleLateral(lateralOffset);
            }
            else
            {
                angle = irr.cornerDefinition.GetZOuterAngle(correctionAngle);
            }
            return angle;
        }

        #region XML Loading and Saving *******************
        /// <summary>
        /// Root element name, shared by the writer and by LoadFromOldXmlDoc's lookup.
        /// </summary>
        public string XMLDocName
        {
            get { return "vriData"; }
        }

        /// <summary>
        /// Builds a one-element document rooted at vriData and returns its markup. Nothing is
        /// written to disk.
        /// </summary>
        public string GetOldXmlString()
        {
            lock (this)
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlElement irr = xmlDoc.CreateElement(XMLDocName);
                AppendOldToXmlDoc(xmlDoc, irr);
                xmlDoc.AppendChild(irr);
                return xmlDoc.OuterXml;
            }
        }

        /// <summary>
        /// Overwrites the file at filePath. Errors from Save are not caught here, so the true
        /// return only means the save did not throw.
        /// </summary>
        public bool writeOldXML(String filePath)
        {
            lock (this)
            {
                XmlDocument xmlDoc = new XmlDocument();
                XmlElement irr = GetOldXmlElement(xmlDoc);
                xmlDoc.AppendChild(irr);
                xmlDoc.Save(filePath);
            }
            return true;
        }

        public XmlElement GetOldXmlElement(XmlDocument doc)
        {
            XmlElement irr = doc.CreateElement(XMLDocName);
            AppendOldToXmlDoc(doc, irr);
            return irr;
        }

        /// <summary>
        /// Writes identity, machineData, controller MAC, optional positions, coordinate system, map
        /// name, connection, corner definition, nodes, spans and end guns, in that order. Always
        /// returns true.
        /// </summary>
        public bool AppendOldToXmlDoc(XmlDocument doc, XmlElement parent)
        {
            {
                XmlElement uniqueIdEl = doc.CreateElement("uniqueID");
                uniqueIdEl.InnerText = UniqueID;
                parent.AppendChild(uniqueIdEl);
                XmlElement machineData = doc.CreateElement("machineData");

                XmlElement nameEl = doc.CreateElement("name");
                nameEl.InnerText = Name;
                machineData.AppendChild(nameEl);

                XmlElement typeEl = doc.CreateElement("type");
                typeEl.InnerText = Type.ToString();
                machineData.AppendChild(typeEl);

                XmlElement descEl = doc.CreateElement("description");
                descEl.InnerText = Description;
                machineData.AppendChild(descEl);

                XmlElement manuEl = doc.CreateElement("manufacturer");
                manuEl.InnerText = Manufacturer;
                machineData.AppendChild(manuEl);

                XmlElement towerSpeedEl = doc.CreateElement("maxTowerSpeed");
                towerSpeedEl.InnerText = MaxTowerSpeed.ToString();
                machineData.AppendChild(towerSpeedEl);

                XmlElement totalFlowEl = doc.CreateElement("maxTotalFlow");
                totalFlowEl.InnerText = MaxTotalFlow.ToString();
                machineData.AppendChild(totalFlowEl);

                XmlElement minFlowEl = doc.CreateElement("minTotalFlow");
                minFlowEl.InnerText = MinTotalFlow.ToString();
                machineData.AppendChild(minFlowEl);

                XmlElement depth100El = doc.CreateElement("applicationDepth100");
                depth100El.InnerText = ApplicationDepth100.ToString();
                machineData.AppendChild(depth100El);

                XmlElement appTypeEl = doc.CreateElement("applicationType");
                appTypeEl.InnerText = OldApplicationType.ToString();
                machineData.AppendChild(appTypeEl);

                // The A position is nested inside machineData, and the angle is written in the
                // clockwise degrees that CurrentAngleDeg produces.
                XmlElement APositionEl = doc.CreateElement("currentAPosition");
                runtime.currentAPosition.AppendToXmlDoc(doc, APositionEl);
                machineData.AppendChild(APositionEl);

                XmlElement currentAngleEl = doc.CreateElement("currentAngle");
                currentAngleEl.InnerText = CurrentAngleDeg.ToString();
                machineData.AppendChild(currentAngleEl);
                parent.AppendChild(machineData);

                //Irrigator data
                XmlElement controllerAddressEl = doc.CreateElement("controllerMacAddress");
                controllerAddressEl.InnerText = ControllerMac.ToString();
                parent.AppendChild(controllerAddressEl);

                // Elements whose source object is null are created but never attached, so
                // lateralBasePosition, coordinateSystem and applicationMapFile are simply left out
                // of the output.
                XmlElement lateralBasePositionEl = doc.CreateElement("lateralBasePosition");
                if (LateralBasePosition != null)
                {
                    LateralBasePosition.AppendToXmlDoc(doc, lateralBasePositionEl);
                    parent.AppendChild(lateralBasePositionEl);
                }

                XmlElement csEl = doc.CreateElement("coordinateSystem");
                if (coordinateSystem != null)
                {
                    coordinateSystem.AppendData(doc, csEl);
                    parent.AppendChild(csEl);
                }
                XmlElement mapEl = doc.CreateElement("applicationMapFile");
                if (oldApplicationMap != null)
                {
                    mapEl.InnerText = oldApplicationMap.ImageName;
                    parent.AppendChild(mapEl);
                }

                XmlElement connectionEl = doc.CreateElement("connection");
                XmlElement hostnameEl = doc.CreateElement("hostname");
                hostnameEl.InnerText = hostname;
                connectionEl.AppendChild(hostnameEl);
                hostnameEl = doc.CreateElement("tcpPort");
                hostnameEl.InnerText = tcpPort.ToString();
                connectionEl.AppendChild(hostnameEl);
                hostnameEl = doc.CreateElement("ftpPort");
                hostnameEl.InnerText = ftpPort.ToString();
                connectionEl.AppendChild(hostnameEl);
                parent.AppendChild(connectionEl);

                XmlElement cornerEl = doc.CreateElement("cornerDefinition");
                cornerDefinition.AppendData(doc, cornerEl);
                parent.AppendChild(cornerEl);

                {
                    // Null nodes are skipped, so the count written can be lower than nodes.Count.
                    // On reload, nodes are renumbered from 1 in document order.
                    for (int i = 0; i < nodes.Count; i++)
                    {
                        Node n = nodes[i];
                        if (n != null)
                        {
                            XmlElement ndEl = doc.CreateElement("node");
                            n.AppendData(doc, ndEl);
                            parent.AppendChild(ndEl);
                        }
                    }
                }
                {
                    for (int i = 0; i < spans.Count; i++)
                    {
                        Span n = spans[i];
                        XmlElement spanEl = doc.CreateElement("span");
                        n.AppendData(doc, spanEl);
                        parent.AppendChild(spanEl);
                    }
                }
                if (endGun1 != null)
                {
                    XmlElement egs = doc.CreateElement("endGun1");
                    endGun1.AppendData(doc, egs);
                    parent.AppendChild(egs);
                }
                if (endGun2 != null)
                {
                    XmlElement egs = doc.CreateElement("endGun2");
                    endGun2.AppendData(doc, egs);
                    parent.AppendChild(egs);
                }
                return true;
            }
        }

        /// <summary>
        /// Parses markup text and hands it to the vriData loader. Malformed markup yields false.
        /// </summary>
        public bool LoadXmlString(String str)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(str);
                return LoadFromOldXmlDoc(doc);
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Same as LoadXmlString but reads the document from a file path. A read error also yields
        /// false.
        /// </summary>
        public bool LoadFromXML(String filePath)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                return LoadFromOldXmlDoc(doc);
            }
            catch (Exception) { return false; }
        }

        /// <summary>
        /// Each element is applied only if present. A parse error stops the load and gives false, so
        /// the fields read before it keep their new values and the rest keep their old ones.
        /// </summary>
        public bool LoadFromOldXML(XmlNode node)
        {
            try
            {
                XmlNode n = node.SelectSingleNode("uniqueID");
                if (n != null)
                {
                    // Goes through the property setter, so the value is parsed into the MAC6
                    // holder.
                    UniqueID = n.InnerText;
                }

                n = node.SelectSingleNode("machineData/name");
                if (n != null)
                {
                    name = n.InnerText;
                }

                n = node.SelectSingleNode("machineData/type");
                if (n != null)
                {
                    String type1 = n.InnerText;
                    // The type is matched by enum name. Unknown text leaves the current type
                    // unchanged.
                    foreach (IrrigatorType at in Utilities.GetEnumValues(typeof(IrrigatorType)))
                    {
                        if (at.ToString() == type1)
                        {
                            Type = at;
                        }
                    }
                }
                n = node.SelectSingleNode("machineData/description");
                if (n != null)
                {
                    Description = n.InnerText;
                }
                n = node.SelectSingleNode("machineData/manufacturer");
                if (n != null)
                {
                    Manufacturer = n.InnerText;
                }
                n = node.SelectSingleNode("machineData/maxTowerSpeed");
                if (n != null)
                {
                    // Numeric values go through the property setters, so a non-positive speed or
                    // depth in the file leaves the current value in place.
                    MaxTowerSpeed = Double.Parse(n.InnerText);
                }
                n = node.SelectSingleNode("machineData/maxTotalFlow");
                if (n != null)
                {
                    MaxTotalFlow = Double.Parse(n.InnerText);
                }
                n = node.SelectSingleNode("machineData/minTotalFlow");
                if (n != null)
                {
                    MinTotalFlow = Double.Parse(n.InnerText);
                }
                n = node.SelectSingleNode("machineData/applicationDepth100");
                if (n != null)
                {
                    ApplicationDepth100 = Double.Parse(n.InnerText);
                }
                n = node.SelectSingleNode("machineData/applicationType");
                if (n != null)
                {
                    String type1 = n.InnerText;
                    foreach (ApplicationType at in Utilities.GetEnumValues(typeof(ApplicationType)))
                    {
                        if (at.ToString() == type1)
                        {
                            OldApplicationType = at;

                        }
                    }
                }
                n = node.SelectSingleNode("machineData/currentAPosition");
                if (n != null)
                {
                    Point p = new Point();
                    p.LoadFromXML(n);
                    runtime.currentAPosition = p;
                }
                n = node.SelectSingleNode("machineData/currentAngle");
                if (n != null)
                {
                    // The stored angle is in clockwise degrees and is turned back into radians by
                    // the CurrentAngleDeg setter.
                    CurrentAngleDeg = Double.Parse(n.InnerText);
                }
                n = node.SelectSingleNode("controllerMacAddress");
                if (n != null)
                {
                    ControllerMac = n.InnerText;
                }

                // Replaced on every load, so a file with no pivotPosition elements leaves this
                // list empty.
                pivotingPoints = new List<Point>();
                foreach (XmlNode pm in node.SelectNodes("pivotPosition"))
                {
                    Point p = new Point();
                    p.LoadFromXML(pm);
                    pivotingPoints.Add(p);
                }
                // Without a lateralBasePosition element, the base falls back to the A position as
                // it stands after the steps above.
                n = node.SelectSingleNode("lateralBasePosition");
                if (n != null)
                {
                    Point p = new Point();
                    p.LoadFromXML(n);
                    LateralBasePosition = p;
                }
                else
                {
                    LateralBasePosition = runtime.currentAPosition;
                }

                n = node.SelectSingleNode("coordinateSystem");
                if (n != null)
                {
                    // Replaced directly, without the reprojection ChangeCoordinateSystem does, so
                    // any existing areas keep their old easting/northing.
                    coordinateSystem = new CoordinateSystem(n);
                }

                n = node.SelectSingleNode("connection/hostname");
                if (n != null)
                {
                    hostname = n.InnerText;
                }
                n = node.SelectSingleNode("connection/tcpPort");
                if (n != null)
                {
                    tcpPort = Int32.Parse(n.InnerText);
                }
                n = node.SelectSingleNode("connection/ftpPort");
                if (n != null)
                {
                    ftpPort = Int32.Parse(n.InnerText);
                }

                // The corner definition is replaced only when the element exists. Otherwise the
                // current one stays.
                CornerDefinition corner = new CornerDefinition();
                n = node.SelectSingleNode("cornerDefinition");
                if (n != null)
                {
                    corner.LoadFromXML(n);
                    cornerDefinition = corner;
                }

                nodes = new List<Node>();
                XmlNodeList nods = node.SelectNodes("node");
                // Nodes and spans are always replaced by whatever the document holds, even an
                // empty set. Node numbers restart at 1 in document order.
                int count = 1;
                foreach (XmlNode dm in nods)
                {
                    Node dev = new Node();
                    dev.LoadFromXML(dm);
                    dev.Number = count;
                    nodes.Add(dev);
                    count++;
                }

                spans = new List<Span>();
                foreach (XmlNode spanNode in node.SelectNodes("span"))
                {
                    Span sp = new Span();
                    sp.LoadFromXML(spanNode);
                    spans.Add(sp);
                }
                // Each end gun is replaced only when its element is present. Otherwise the
                // existing gun object is kept.
                n = node.SelectSingleNode("endGun1");
                if (n != null)
                {
                    EndGun eg = new EndGun();
                    eg.LoadFromXML(n);
                    endGun1 = eg;
                }
                n = node.SelectSingleNode("endGun2");
                if (n != null)
                {
                    EndGun eg = new EndGun();
                    eg.LoadFromXML(n);
                    endGun2 = eg;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the inner text of the first node matching the XPath expression. Both no match
        /// and any load or query error yield an empty string.
        /// </summary>
        public string GetOldInnerTextFromXml(string filePath, string nodePosition)
        {
            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(filePath);
                doc.PreserveWhitespace = false;
                XmlNode node = doc.SelectSingleNode(nodePosition);
                if (node != null)
                {
                    return node.InnerText;
                }
            }
            catch (Exception) { }
            return "";
        }

        /// <summary>
        /// A missing vriData root passes null, which LoadFromOldXML reports as false.
        /// </summary>
        public bool LoadFromOldXmlDoc(XmlDocument doc)
        {
            try
            {
                doc.PreserveWhitespace = false;
                // Only the document's top-level vriData element is used. Other root names give
                // null here.
                XmlNode node = doc.SelectSingleNode("vriData");
                return LoadFromOldXML(node);
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion //XML Loading and Saving ***************************************
    }
}
