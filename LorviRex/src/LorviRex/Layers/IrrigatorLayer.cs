using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using Microsoft.DirectX.Direct3D;
using Newtonsoft.Json;
using TALVIDEX.Common;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.GIS.GeoJSON;
using TALVIDEX.Common.GIS.Objects;
using TALVIDEX.Common.Localiser;
using TALVIDEX.Common.Render;
using TALVIDEX.VRI;
using TALVIDEX.VRI.ApplicationPlan;
using LorviRex.SQL;
using Point = TALVIDEX.Common.GIS.Objects.Point;

namespace LorviRex.Layers
{
    /// <summary>
    /// A VRI irrigation layer: the irrigators (TALVIDEX.VRI machines) of a field and the two polygon
    /// layers their plan is made from, kept as the layer's children so the tree shows them under it:
    /// the application layer (each polygon's dValue is its rate, a percentage or a depth as
    /// ApplicationType says) and the avoid layer (areas kept dry). The layer's points are its
    /// irrigators' A positions (the pivot centres), in the project's grid.
    /// </summary>
    public class IrrigatorLayer : FolderLayer
    {
        /// <summary>
        /// How far a calculation is (0 to 100) and, when asked for, a picture of the map so far.
        /// </summary>
        public class progress
        {
            public int value;
            public Image preview;

            public progress()
            {
            }

            public progress(int value, Image preview)
            {
                this.value = value;
                this.preview = preview;
            }
        }

        public delegate void progressUpdate(progress p);

        /// <summary>
        /// What calculateApplicationMapThreaded works on: the plan folder to write, where progress
        /// goes, whether progress carries previews, and what is called with the plan folder's path
        /// ("" when the calculation failed).
        /// </summary>
        public class calcAppMapThreadObject
        {
            public string savePath;
            public progressUpdate progressUpdate;
            public bool enableProgressImage;
            public Action<string> callback;
        }

        /// <summary>
        /// What one sweep of an irrigator applies, on square cells of the grid it works in: each
        /// cell holds the value of the sprinkler group last over it, NaN where none passed.
        /// </summary>
        public class ApplicationMap
        {
            public CoordinateSystem coordinateSystem;
            /// <summary>
            /// Easting of the west edge and northing of the north edge of cell [0, 0].
            /// </summary>
            public double west, north;
            public double cellSize;
            /// <summary>
            /// [column, row]: columns run east, rows run south.
            /// </summary>
            public double[,] rates;

            public ApplicationMap(CoordinateSystem cs, double west, double south, double east, double north, double cellSize)
            {
                coordinateSystem = cs;
                this.west = west;
                this.north = north;
                this.cellSize = cellSize;
                rates = new double[Math.Max(1, (int)Math.Ceiling((east - west) / cellSize)), Math.Max(1, (int)Math.Ceiling((north - south) / cellSize))];
                for (int c = 0; c < rates.GetLength(0); c++)
                    for (int r = 0; r < rates.GetLength(1); r++)
                        rates[c, r] = double.NaN;
            }

            public void Set(double easting, double northing, double value)
            {
                int c = (int)Math.Floor((easting - west) / cellSize);
                int r = (int)Math.Floor((north - northing) / cellSize);
                if (c >= 0 && r >= 0 && c < rates.GetLength(0) && r < rates.GetLength(1))
                    rates[c, r] = value;
            }
        }

        private List<Irrigator> irrigators = new List<Irrigator>();
        private PolygonLayer applicationLayer;
        private PolygonLayer avoidLayer;
        // The children's IDs read by LoadFromXML/LoadSQL, for layerLink.
        private decimal applicationLayerID = -1;
        private decimal avoidLayerID = -1;
        private List<IRenderGroup> renderGroups = new List<IRenderGroup>();
        private List<List<string>> undoList = new List<List<string>>();

        /// <summary>
        /// The map the last calculateApplicationMapThreaded made, in the grid of its plan.
        /// </summary>
        internal ApplicationMap applicationMap;

        public IrrigatorLayer(DeviceInfo dinfo) : base(dinfo)
        {
            Name = Localisation.frmMain_Irrigator;
            applicationLayer = new PolygonLayer(dinfo);
            applicationLayer.Name = Localisation.IrrigatorLayer_GPA_ApplicationLayer;
            avoidLayer = new PolygonLayer(dinfo);
            avoidLayer.Name = Localisation.IrrigatorLayer_GPA_AvoidLayer;
            AddChild(applicationLayer);
            AddChild(avoidLayer);
            RenderGroupsChanged = true;
        }

        public override Layer.Type LayerType
        {
            get { return Layer.Type.IrrigatorLayer; }
        }

        public override string XMLDocName
        {
            get { return "IrrigatorLayer"; }
        }

        [GlobalCategory("GCA__General"), GlobalProperty("IrrigatorLayer_GPA_ApplicationLayer"), GlobalDescription("IrrigatorLayer_GDA_ApplicationLayer"), TypeConverter(typeof(LayerConverter))]
        public PolygonLayer ApplicationLayer
        {
            get { return applicationLayer; }
        }

        [GlobalCategory("GCA__General"), GlobalProperty("IrrigatorLayer_GPA_AvoidLayer"), GlobalDescription("IrrigatorLayer_GDA_AvoidLayer"), TypeConverter(typeof(LayerConverter))]
        public PolygonLayer AvoidLayer
        {
            get { return avoidLayer; }
        }

        /// <summary>
        /// What the application layer's values are. The irrigator keeps it (its editor changes it
        /// there), so this is the first irrigator's; setting it sets every irrigator's.
        /// </summary>
        [GlobalCategory("GCA__General"), GlobalProperty("IrrigatorLayer_GPA_ApplicationType"), GlobalDescription("IrrigatorLayer_GDA_ApplicationType")]
        public ApplicationType ApplicationType
        {
            get { return irrigators.Count > 0 ? irrigators[0].OldApplicationType : ApplicationType.VRI_Percent_Based; }
            set
            {
                foreach (Irrigator ir in irrigators)
                    ir.OldApplicationType = value;
                modified = true;
            }
        }

        #region irrigators

        public void Add(Irrigator ir)
        {
            irrigators.Add(ir);
            modified = true;
            RenderGroupsChanged = true;
        }

        /// <summary>
        /// null when there is no irrigator at index.
        /// </summary>
        public Irrigator GetIrrigator(int index)
        {
            if (index < 0 || index >= irrigators.Count)
                return null;
            return irrigators[index];
        }

        /// <summary>
        /// After loading: points ApplicationLayer and AvoidLayer at the children holding the IDs
        /// that were saved with the layer.
        /// </summary>
        public void layerLink()
        {
            foreach (Layer child in Children)
            {
                if (child is PolygonLayer && child.ID == applicationLayerID)
                    applicationLayer = (PolygonLayer)child;
                else if (child is PolygonLayer && child.ID == avoidLayerID)
                    avoidLayer = (PolygonLayer)child;
            }
        }

        #endregion

        #region application map

        /// <summary>
        /// The job of frmUploadVRIPlan's worker thread (the argument is a calcAppMapThreadObject):
        /// writes the plan made from the application and avoid layers into the folder savePath
        /// names, as the controller reads a plan (Plans\&lt;plan&gt;\plan.geojson), loads it back
        /// through JsonApplicationPlan as the controller does, and runs a copy of the first
        /// irrigator's rate engine over one sweep of the machine to make applicationMap: the rate
        /// each sprinkler group gives the ground it passes. Progress goes to progressUpdate, with
        /// previews of the map when enableProgressImage is set. Then callback gets the plan
        /// folder's path, or "" when there is no irrigator or application layer or it failed.
        /// </summary>
        public void calculateApplicationMapThreaded(object threadObject)
        {
            calcAppMapThreadObject job = (calcAppMapThreadObject)threadObject;
            string path = "";
            try
            {
                path = CalculateApplicationMap(job.savePath, job.progressUpdate, job.enableProgressImage);
            }
            catch (Exception ex)
            {
                System.Diagnostics.Trace.WriteLine("Application map failed: " + ex.Message);
            }
            if (job.callback != null)
                job.callback(path);
        }

        private string CalculateApplicationMap(string savePath, progressUpdate update, bool previews)
        {
            Irrigator source = GetIrrigator(0);
            if (source == null || applicationLayer == null)
                return "";
            // The callers write Windows paths (a trailing backslash included).
            DirectoryInfo dir = Directory.CreateDirectory(savePath.Replace('\\', Path.DirectorySeparatorChar).TrimEnd(Path.DirectorySeparatorChar));
            File.WriteAllText(Path.Combine(dir.FullName, "plan.geojson"), PlanGeoJSON());
            Report(update, 1, null);

            JsonApplicationPlan plan = new JsonApplicationPlan(dir);
            Irrigator ir = new Irrigator();
            ir.LoadXmlString(source.GetOldXmlString());
            // The engine works in the grid it takes from the plan; A goes there through its
            // latitude and longitude.
            if (!ir.ChangePlan(plan))
                return "";
            Point a = Functions.recalcLatLonWGS84(source.runtime.currentAPosition.ShallowCopy(), di.coordSystem, di.version);
            ir.coordinateSystem.CalculateEastNorth(a);

            double fullRate = plan.ApplicationType == ApplicationType.VRI_Percent_Based || plan.MaxDepth <= 0 ? 100 : plan.MaxDepth;
            applicationMap = Sweep(ir, a, plan, plan.plan.bounds, false, update, previews ? fullRate : 0);
            Report(update, 100, previews ? MapImage(applicationMap, plan, fullRate) : null);
            return dir.FullName;
        }

        /// <summary>
        /// The plan as GeoJSON in longitude/latitude, the way JsonApplicationPlan.SaveToDisk writes
        /// one: an Allow feature per application polygon (its dValue the percentage or the depth, by
        /// ApplicationType) and, on top, an Exclude feature per avoid polygon.
        /// </summary>
        private string PlanGeoJSON()
        {
            JsonPlanFeatureCollection plan = new JsonPlanFeatureCollection();
            plan.properties.plan_type = ApplicationType;
            AddFeatures(plan, applicationLayer, PolygonApplicationType.Allow);
            if (avoidLayer != null)
                AddFeatures(plan, avoidLayer, PolygonApplicationType.Exclude);
            plan.CalculateMaxApplicationDepth();
            JsonSerializerSettings jss = new JsonSerializerSettings();
            jss.ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver();
            jss.NullValueHandling = NullValueHandling.Include;
            return JsonConvert.SerializeObject(plan, Newtonsoft.Json.Formatting.None, jss);
        }

        private void AddFeatures(JsonPlanFeatureCollection plan, PolygonLayer layer, PolygonApplicationType type)
        {
            for (int i = 0; i < layer.PolygonCount; i++)
            {
                Polygon pg = layer.GetPolygon(i);
                int n = pg.points.Length;
                if (n < 3)
                    continue;
                // A GeoJSON ring ends on its first position again.
                double[,,] ring = new double[1, n + 1, 2];
                for (int j = 0; j <= n; j++)
                {
                    Point p = Functions.recalcLatLonWGS84(layer.GetPoint(pg.points[j % n]).ShallowCopy(), di.coordSystem, di.version);
                    ring[0, j, 0] = p.Longitude;
                    ring[0, j, 1] = p.Latitude;
                }
                Feature f = new Feature();
                f.geometry = new FeatureGeometry(GeometryType.Polygon);
                f.geometry.coordinates = ring;
                f.properties.type = type;
                f.properties.name = pg.name;
                if (type == PolygonApplicationType.Allow && ApplicationType == ApplicationType.VRI_Percent_Based)
                    f.properties.application_percent = pg.dValue;
                else if (type == PolygonApplicationType.Allow)
                    f.properties.application_depth = pg.dValue;
                plan.features.Add(f);
            }
        }

        /// <summary>
        /// Runs ir's rate engine (its current plan) over one sweep of the machine with A at a: a
        /// pivot (or centre) turns a full circle, a lateral moves across the bounds (in ir's grid)
        /// at right angles to its current angle. At each step each sprinkler group's value is
        /// painted along the stretch of the machine the group covers (half-way to its neighbours):
        /// its ApplicationRate, or when values is set the depth it applies as a percentage of
        /// ApplicationDepth100 (after the engine's speed and valve values). Cells are about
        /// 1/400 of the machine across, at least 1 m. With fullRate above 0, progress carries
        /// a preview at every tenth.
        /// </summary>
        private ApplicationMap Sweep(Irrigator ir, Point a, BaseApplicationPlan plan, BoundingBox bounds, bool values, progressUpdate update, double fullRate)
        {
            List<SprinklerGroup> groups = new List<SprinklerGroup>();
            foreach (Node nd in ir.nodes)
                foreach (SprinklerGroup sg in nd.GetSprinklers())
                    if (sg.SprinklerCount > 0)
                        groups.Add(sg);
            groups.Sort(delegate (SprinklerGroup g1, SprinklerGroup g2) { return g1.XOffset.CompareTo(g2.XOffset); });
            double[] edges = new double[groups.Count + 1];
            for (int g = 1; g < groups.Count; g++)
                edges[g] = (groups[g - 1].XOffset + groups[g].XOffset) / 2;
            if (groups.Count > 0)
            {
                edges[0] = Math.Max(0, groups.Count > 1 ? 2 * groups[0].XOffset - edges[1] : groups[0].XOffset - groups[0].SprayRadius);
                edges[groups.Count] = groups.Count > 1 ? 2 * groups[groups.Count - 1].XOffset - edges[groups.Count - 1] : groups[0].XOffset + groups[0].SprayRadius;
            }
            double length = ir.spans.Count > 0 ? ir.spans[ir.spans.Count - 1].DistanceFromA : 0;
            double reach = Math.Max(Reach(ir), edges[groups.Count]);
            if (reach <= 0)
                throw new InvalidOperationException("The irrigator has no spans or sprinklers");
            double cell = Math.Max(1.0, Math.Ceiling(2 * reach / 400));
            bool lateral = IsLateral(ir);
            double angle = ir.runtime.currentAngle;

            ApplicationMap map;
            double travelFrom = 0, travelTo = 0;
            int steps;
            if (lateral)
            {
                ir.runtime.mode = IrrigatorMode.Lateral;
                map = new ApplicationMap(ir.coordinateSystem, bounds.minX, bounds.minY, bounds.maxX, bounds.maxY, cell);
                // How far A travels (along the machine's normal) to cross the bounds.
                double nx = Math.Cos(angle - Math.PI / 2), ny = Math.Sin(angle - Math.PI / 2);
                travelFrom = double.MaxValue;
                travelTo = double.MinValue;
                foreach (double x in new double[] { bounds.minX, bounds.maxX })
                    foreach (double y in new double[] { bounds.minY, bounds.maxY })
                    {
                        double t = (x - a.Easting) * nx + (y - a.Northing) * ny;
                        travelFrom = Math.Min(travelFrom, t);
                        travelTo = Math.Max(travelTo, t);
                    }
                steps = (int)Math.Ceiling((travelTo - travelFrom) / cell);
            }
            else
            {
                ir.runtime.mode = IrrigatorMode.Pivot;
                map = new ApplicationMap(ir.coordinateSystem, a.Easting - reach, a.Northing - reach, a.Easting + reach, a.Northing + reach, cell);
                steps = (int)Math.Ceiling(2 * Math.PI * reach / cell);
            }

            SprinklerGeneric probe = new SprinklerGeneric();
            int lastPercent = -1;
            for (int s = 0; s <= steps; s++)
            {
                Point pa = a;
                if (lateral)
                {
                    double t = travelFrom + (travelTo - travelFrom) * s / Math.Max(1, steps);
                    pa = Functions.getPointAngleDistance(a, t, angle - Math.PI / 2);
                }
                else
                    angle = 2 * Math.PI * s / Math.Max(1, steps);
                Position(ir, pa, angle, length > 0 ? length : reach);
                ir.CalculateNewRates();
                if (values)
                {
                    ir.FindNewSpeed();
                    ir.CalculateNewValues();
                }
                double speed = Math.Max(ir.runtime.currentAspeed, ir.runtime.currentBspeed);
                List<Junction> junctions = ir.GetJunctions(ir.runtime.currentAPosition, ir.runtime.currentBPosition);
                for (int g = 0; g < groups.Count; g++)
                {
                    double v = groups[g].ApplicationRate;
                    if (values)
                    {
                        // TargetFlowRate is the flow that lays ApplicationDepth100 at full speed.
                        v = 100.0 * groups[g].ApplicationValue / 10000.0 * groups[g].FlowRate / (groups[g].TargetFlowRate * speed);
                        if (double.IsNaN(v) || double.IsInfinity(v))
                            v = 0;
                    }
                    probe.YOffset = groups[g].YOffset;
                    for (double d = edges[g]; d < edges[g + 1]; d += cell / 2)
                    {
                        probe.XOffset = d;
                        Point p = ir.GetSprinklerLocation(probe, junctions);
                        map.Set(p.Easting, p.Northing, v);
                    }
                }
                int percent = 1 + 99 * s / Math.Max(1, steps);
                if (percent != lastPercent)
                {
                    bool preview = fullRate > 0 && percent / 10 != lastPercent / 10;
                    lastPercent = percent;
                    Report(update, percent, preview ? MapImage(map, plan, fullRate) : null);
                }
            }
            return map;
        }

        /// <summary>
        /// Puts the machine with A at a, pointing along angle (radians anticlockwise from east).
        /// </summary>
        private static void Position(Irrigator ir, Point a, double angle, double length)
        {
            ir.runtime.currentAPosition = a;
            ir.runtime.currentBPosition = Functions.getPointAngleDistance(a, length, angle);
            ir.runtime.currentAngle = angle;
        }

        private static void Report(progressUpdate update, int value, Image preview)
        {
            if (update != null)
                update(new progress(value, preview));
        }

        /// <summary>
        /// The map as a picture, a pixel per cell: the plan's own preview under it, each value
        /// coloured on the rate ramp as its share of fullRate.
        /// </summary>
        private Bitmap MapImage(ApplicationMap map, BaseApplicationPlan plan, double fullRate)
        {
            int cols = map.rates.GetLength(0), rows = map.rates.GetLength(1);
            Bitmap bmp = new Bitmap(cols, rows);
            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.Clear(Color.White);
                if (plan != null)
                {
                    Point centre = new Point(map.west + cols * map.cellSize / 2, map.north - rows * map.cellSize / 2);
                    plan.DrawPreview(g, bmp.Size, new PointF(cols / 2f, rows / 2f), 1 / map.cellSize, centre, di.units);
                }
            }
            for (int c = 0; c < cols; c++)
                for (int r = 0; r < rows; r++)
                    if (!double.IsNaN(map.rates[c, r]))
                        bmp.SetPixel(c, r, Colours.GetBlendedColor(map.rates[c, r] * 100 / fullRate));
            return bmp;
        }

        #endregion

        #region corner angles

        /// <summary>
        /// Reads the first irrigator's corner angles from a CSV file the user picks, the layout
        /// exportCornerAngles writes: a row per position, "system angle, corner angle[, Z outer
        /// angle]" in degrees; for a lateral the first value is the distance travelled in metres.
        /// smooth replaces each corner and Z outer angle with the mean of it and its two neighbours
        /// (readings from a training rotation jitter); leading mirrors the arm to the other side of
        /// the machine (a corner that leads instead of trailing). Rows that do not parse are
        /// skipped. The angles read replace the irrigator's.
        /// </summary>
        public void importCornerAngles(bool lateral, bool smooth, bool leading = false)
        {
            Irrigator ir = GetIrrigator(0);
            if (ir == null)
                return;
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "Import corner angles";
            ofd.Filter = "csv files (*.csv)|*.csv";
            if (ofd.ShowDialog() != DialogResult.OK)
                return;

            List<CornerDefinition.CornerAngle> angles = new List<CornerDefinition.CornerAngle>();
            foreach (string line in File.ReadAllLines(ofd.FileName))
            {
                string[] data = line.Split(',');
                double sys, corner, zOuter = 0;
                if (data.Length < 2 || !Utilities.GetDoubleFromString(data[0], out sys) || !Utilities.GetDoubleFromString(data[1], out corner))
                    continue;
                if (data.Length > 2)
                    Utilities.GetDoubleFromString(data[2], out zOuter);
                corner = corner * Math.PI / 180;
                zOuter = zOuter * Math.PI / 180;
                if (leading)
                {
                    corner = -corner;
                    zOuter = -zOuter;
                }
                angles.Add(new CornerDefinition.CornerAngle(lateral ? sys : Utilities.NormalizeAngle(sys * Math.PI / 180), Utilities.NormalizeAngle(corner), Utilities.NormalizeAngle(zOuter)));
            }
            angles.Sort();
            CornerDefinition cd = new CornerDefinition();
            for (int i = 0; i < angles.Count; i++)
            {
                CornerDefinition.CornerAngle ca = angles[i];
                if (smooth && angles.Count > 2)
                {
                    // A pivot's first and last readings are neighbours across zero; a lateral's
                    // ends keep their one neighbour.
                    int prev = i > 0 ? i - 1 : (lateral ? i : angles.Count - 1);
                    int next = i < angles.Count - 1 ? i + 1 : (lateral ? i : 0);
                    ca = new CornerDefinition.CornerAngle(ca.systemAngle,
                        MeanAngle(angles[prev].cornerAngle, ca.cornerAngle, angles[next].cornerAngle),
                        MeanAngle(angles[prev].zOuterAngle, ca.zOuterAngle, angles[next].zOuterAngle));
                }
                cd.AddAngle(ca.systemAngle, ca.cornerAngle, ca.zOuterAngle);
            }
            ir.cornerDefinition = cd;
            modified = true;
            RenderGroupsChanged = true;
        }

        /// <summary>
        /// The mean direction of three angles (so 350° and 10° average to 0°, not 180°).
        /// </summary>
        private static double MeanAngle(double a1, double a2, double a3)
        {
            return Utilities.NormalizeAngle(Math.Atan2(Math.Sin(a1) + Math.Sin(a2) + Math.Sin(a3), Math.Cos(a1) + Math.Cos(a2) + Math.Cos(a3)));
        }

        /// <summary>
        /// Writes the first irrigator's corner angles to a CSV file the user picks, in the layout
        /// importCornerAngles reads (system angle, corner angle, Z outer angle in degrees; a
        /// lateral's first value in metres).
        /// </summary>
        public void exportCornerAngles()
        {
            Irrigator ir = GetIrrigator(0);
            string file = AskSaveFile("Export corner angles", "csv files (*.csv)|*.csv");
            if (ir == null || file == null)
                return;
            bool lateral = IsLateral(ir);
            StringBuilder sb = new StringBuilder();
            ir.cornerDefinition.cornerAngles.Sort();
            foreach (CornerDefinition.CornerAngle ca in ir.cornerDefinition.cornerAngles)
            {
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture, "{0:0.####},{1:0.####},{2:0.####}",
                    lateral ? ca.systemAngle : ca.systemAngle * 180 / Math.PI, ca.cornerAngle * 180 / Math.PI, ca.zOuterAngle * 180 / Math.PI));
            }
            File.WriteAllText(file, sb.ToString());
        }

        /// <summary>
        /// Writes a CSV file the user picks with the corner's water pattern: the first irrigator
        /// turned a full circle a degree at a time over an even plan (every valve asked for 100%,
        /// as in the controller's manual mode), its engine working out speed and valve values at
        /// each position. A row per degree: the system angle then, for each sprinkler group past
        /// the last normal span, its valve value in percent (ratesOnly); or the corner arm and Z
        /// outer angles in degrees, the end tower speed in percent and each corner group's flow
        /// in litres per minute (the corner water file).
        /// </summary>
        public void exportCornerRates(bool ratesOnly)
        {
            Irrigator source = GetIrrigator(0);
            string file = AskSaveFile(ratesOnly ? "Export corner rates" : "Export corner water file", "csv files (*.csv)|*.csv");
            if (source == null || file == null)
                return;
            Irrigator ir = EvenPlanCopy(source);
            Span lastNormal = ir.FindLastNormalSpan();
            List<SprinklerGroup> corner = new List<SprinklerGroup>();
            foreach (Node nd in ir.nodes)
                foreach (SprinklerGroup sg in nd.GetSprinklers())
                    if (sg.SprinklerCount > 0 && (lastNormal == null || sg.XOffset > lastNormal.DistanceFromA))
                        corner.Add(sg);
            double length = ir.spans.Count > 0 ? ir.spans[ir.spans.Count - 1].DistanceFromA : 0;

            StringBuilder sb = new StringBuilder();
            sb.Append(ratesOnly ? "Angle" : "Angle,CornerAngle,ZOuterAngle,Speed");
            for (int g = 0; g < corner.Count; g++)
                sb.Append(ratesOnly ? ",Value" + (g + 1) : ",Flow" + (g + 1));
            sb.AppendLine();
            for (int deg = 0; deg < 360; deg++)
            {
                double angle = Math.PI / 2 - deg * Math.PI / 180;
                Position(ir, source.runtime.currentAPosition, angle, length);
                ir.CalculateNewRates();
                ir.FindNewSpeed();
                ir.CalculateNewValues();
                sb.Append(deg.ToString(CultureInfo.InvariantCulture));
                if (!ratesOnly)
                    sb.Append(string.Format(CultureInfo.InvariantCulture, ",{0:0.##},{1:0.##},{2:0.#}", ir.GetCurrentCornerAngle() * 180 / Math.PI,
                        ir.GetCurrentZOuterAngle() * 180 / Math.PI, Math.Max(ir.runtime.currentAspeed, ir.runtime.currentBspeed) * 100));
                foreach (SprinklerGroup sg in corner)
                    sb.Append(string.Format(CultureInfo.InvariantCulture, ",{0:0.##}", ratesOnly ? sg.ApplicationValue / 100.0 : sg.FlowRate * sg.ApplicationValue / 10000.0));
                sb.AppendLine();
            }
            File.WriteAllText(file, sb.ToString());
        }

        /// <summary>
        /// Simulates what the first irrigator applies over a full circle of an even plan (every
        /// valve asked for 100%), from its engine's speed and valve values, and saves the map as a
        /// picture the user names (PNG): the depth applied as a share of ApplicationDepth100, on
        /// the rate ramp (under-watered corners show pale).
        /// </summary>
        public void SimulateCornerApplication()
        {
            Irrigator source = GetIrrigator(0);
            string file = AskSaveFile("Save simulated application", "PNG image (*.png)|*.png");
            if (source == null || file == null)
                return;
            Irrigator ir = EvenPlanCopy(source);
            ir.Type = IrrigatorType.Pivot;
            Point a = source.runtime.currentAPosition;
            ApplicationMap map = Sweep(ir, a, null, null, true, null, 0);
            using (Bitmap bmp = MapImage(map, null, 100))
                bmp.Save(file, System.Drawing.Imaging.ImageFormat.Png);
        }

        /// <summary>
        /// A copy of ir (through its XML) working on an even 100% plan, in the project's grid.
        /// </summary>
        private static Irrigator EvenPlanCopy(Irrigator ir)
        {
            Irrigator copy = new Irrigator();
            copy.LoadXmlString(ir.GetOldXmlString());
            copy.currentPlan = new ManualApplicationPlan();
            copy.runtime.mode = IrrigatorMode.Pivot;
            return copy;
        }

        private static string AskSaveFile(string title, string filter)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = title;
            sfd.Filter = filter;
            return sfd.ShowDialog() == DialogResult.OK ? sfd.FileName : null;
        }

        #endregion

        #region drawing and picking

        /// <summary>
        /// How far the machine reaches from A: its last span, or its outermost sprinkler.
        /// </summary>
        internal static double Reach(Irrigator ir)
        {
            double reach = ir.spans.Count > 0 ? ir.spans[ir.spans.Count - 1].DistanceFromA : 0;
            foreach (Node nd in ir.nodes)
                foreach (SprinklerGroup sg in nd.GetSprinklers())
                    if (sg.SprinklerCount > 0)
                        reach = Math.Max(reach, sg.XOffset + sg.SprayRadius);
            return reach;
        }

        internal static bool IsLateral(Irrigator ir)
        {
            return ir.Type == IrrigatorType.Lateral || ir.Type == IrrigatorType.GeoLateral || ir.Type == IrrigatorType.LateralMonitor;
        }

        /// <summary>
        /// The line list of the machines at their current A and angle: a pivot's tower wheel
        /// tracks (a circle at each span's distance), the machine along its spans (corner arms bent
        /// as the engine bends them) and A.
        /// </summary>
        internal static RenderGroup IrrigatorsGroup(DeviceInfo di, List<Irrigator> irrigators)
        {
            RenderGroup rg = new RenderGroup();
            foreach (Irrigator ir in irrigators)
            {
                Point a = ir.runtime.currentAPosition;
                if (!IsLateral(ir))
                    foreach (Span sp in ir.spans)
                        LayerGeometry.AddCircle(di, rg, a.Easting, a.Northing, a.Altitude, sp.DistanceFromA, Color.SaddleBrown);
                double length = ir.spans.Count > 0 ? ir.spans[ir.spans.Count - 1].DistanceFromA : 0;
                List<Junction> junctions = ir.GetJunctions(a, Functions.getPointAngleDistance(a, length, ir.runtime.currentAngle));
                for (int i = 1; i < junctions.Count; i++)
                    LayerGeometry.AddSegment(di, rg, junctions[i - 1].position.Easting, junctions[i - 1].position.Northing, a.Altitude,
                        junctions[i].position.Easting, junctions[i].position.Northing, a.Altitude, Color.Blue);
                LayerGeometry.AddSquare(di, rg, a.Easting, a.Northing, a.Altitude, Math.Max(1, length / 50), Color.Blue);
            }
            return LayerGeometry.Finish(di, rg, 2);
        }

        /// <summary>
        /// A pivot's swept square, or a lateral's line.
        /// </summary>
        internal static RectangleF IrrigatorBounds(Irrigator ir)
        {
            Point a = ir.runtime.currentAPosition;
            double reach = Reach(ir);
            if (IsLateral(ir))
            {
                Point b = Functions.getPointAngleDistance(a, reach, ir.runtime.currentAngle);
                return RectangleF.FromLTRB((float)Math.Min(a.Easting, b.Easting), (float)Math.Min(a.Northing, b.Northing),
                    (float)Math.Max(a.Easting, b.Easting), (float)Math.Max(a.Northing, b.Northing));
            }
            return RectangleF.FromLTRB((float)(a.Easting - reach), (float)(a.Northing - reach), (float)(a.Easting + reach), (float)(a.Northing + reach));
        }

        /// <summary>
        /// Whether (x, y) is in a pivot's circle, or within a few pixels of a lateral.
        /// </summary>
        internal static bool IrrigatorsHit(DeviceInfo di, List<Irrigator> irrigators, double x, double y)
        {
            foreach (Irrigator ir in irrigators)
            {
                double tolerance = LayerGeometry.SELECT_PIXELS * LayerGeometry.PixelSize(di);
                Point a = ir.runtime.currentAPosition;
                double reach = Reach(ir);
                if (IsLateral(ir) ? LayerGeometry.DistanceToSegment(a, Functions.getPointAngleDistance(a, reach, ir.runtime.currentAngle), x, y) <= tolerance
                    : Math.Sqrt((x - a.Easting) * (x - a.Easting) + (y - a.Northing) * (y - a.Northing)) <= reach)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The machines' A positions.
        /// </summary>
        internal static List<Point> Centres(List<Irrigator> irrigators)
        {
            List<Point> centres = new List<Point>();
            foreach (Irrigator ir in irrigators)
                centres.Add(ir.runtime.currentAPosition);
            return centres;
        }

        public override List<IRenderGroup> GetRenderGroups()
        {
            if (RenderGroupsChanged)
                UpdateBuffers();
            return renderGroups;
        }

        /// <summary>
        /// Rebuilds the line list of the irrigators (the children's are their own).
        /// </summary>
        public override bool UpdateBuffers()
        {
            LayerGeometry.DisposeGroups(renderGroups);
            renderGroups = new List<IRenderGroup>();
            renderGroups.Add(IrrigatorsGroup(di, irrigators));
            RenderGroupsChanged = false;
            return true;
        }

        public override bool Reset3D()
        {
            LayerGeometry.DisposeGroups(renderGroups);
            return UpdateBuffers();
        }

        public override bool Render()
        {
            if (!Visible)
                return false;
            if (RenderGroupsChanged)
                UpdateBuffers();
            return LayerGeometry.Render(di, renderGroups);
        }

        /// <summary>
        /// The irrigators' and the children's bounds together.
        /// </summary>
        public override RectangleF GetBounds()
        {
            List<RectangleF> all = new List<RectangleF>();
            foreach (Layer child in Children)
                all.Add(child.GetBounds());
            foreach (Irrigator ir in irrigators)
                all.Add(IrrigatorBounds(ir));
            RectangleF bounds = RectangleF.Empty;
            foreach (RectangleF r in all)
                if (!r.IsEmpty)
                    bounds = bounds.IsEmpty ? r : RectangleF.Union(bounds, r);
            return bounds;
        }

        public override bool Select(double X, double Y, double Z)
        {
            return IrrigatorsHit(di, irrigators, X, Y);
        }

        /// <summary>
        /// Not shown in the key.
        /// </summary>
        public override bool setKeyProperties(double X, double Y, double Z, double size)
        {
            return false;
        }

        public override string ToString()
        {
            return Name;
        }

        #endregion

        #region points (the irrigators' A positions)

        /// <summary>
        /// -1: irrigators come with Add (from the irrigator dialog), not from a point.
        /// </summary>
        public override int AddPoint(Point pt)
        {
            return -1;
        }

        public override Point GetPoint(int index)
        {
            Irrigator ir = GetIrrigator(index);
            return ir == null ? null : ir.runtime.currentAPosition;
        }

        public override bool MovePoint(int index, double newEast, double newNorth, double newAlt)
        {
            return ReplacePoint(index, new Point(newEast, newNorth) { Altitude = newAlt });
        }

        public override bool ReplacePoint(int index, Point newPt)
        {
            Irrigator ir = GetIrrigator(index);
            if (ir == null)
                return false;
            ir.runtime.currentAPosition = newPt.ShallowCopy();
            modified = true;
            RenderGroupsChanged = true;
            return true;
        }

        public override int FindPoint(double easting, double northing, double radius)
        {
            return LayerGeometry.FindPoint(Centres(irrigators), easting, northing, radius);
        }

        /// <summary>
        /// Moves the irrigators (A and the lateral base) and the children.
        /// </summary>
        public override bool MoveLayer(double Xoff, double Yoff, double AltOff)
        {
            foreach (Irrigator ir in irrigators)
            {
                List<Point> pts = new List<Point>();
                pts.Add(ir.runtime.currentAPosition);
                if (ir.LateralBasePosition != null && ir.LateralBasePosition != ir.runtime.currentAPosition)
                    pts.Add(ir.LateralBasePosition);
                LayerGeometry.MovePoints(pts, Xoff, Yoff, AltOff);
            }
            foreach (Layer child in Children)
                child.MoveLayer(Xoff, Yoff, AltOff);
            modified = true;
            RenderGroupsChanged = true;
            return true;
        }

        /// <summary>
        /// Removes the irrigators; the children stay.
        /// </summary>
        public override void Clear()
        {
            irrigators.Clear();
            modified = true;
            RenderGroupsChanged = true;
        }

        #endregion

        #region undo (the irrigators, as their XML)

        public override void AddUndo()
        {
            LayerGeometry.PushUndo(undoList, IrrigatorsXml(irrigators));
        }

        public override void RemoveUndo()
        {
            LayerGeometry.DropUndo(undoList);
        }

        public override void Undo()
        {
            if (!UndoIrrigators(undoList, irrigators))
                return;
            modified = true;
            RenderGroupsChanged = true;
        }

        /// <summary>
        /// The irrigators as their XML, an undo copy (for the VRI layer too).
        /// </summary>
        internal static List<string> IrrigatorsXml(List<Irrigator> irrigators)
        {
            List<string> copy = new List<string>();
            foreach (Irrigator ir in irrigators)
                copy.Add(ir.GetOldXmlString());
            return copy;
        }

        /// <summary>
        /// Puts the irrigators of the latest undo copy in place of the list's; false when there
        /// is none.
        /// </summary>
        internal static bool UndoIrrigators(List<List<string>> undoList, List<Irrigator> irrigators)
        {
            List<string> copy = null;
            if (!LayerGeometry.PopUndo(undoList, ref copy))
                return false;
            irrigators.Clear();
            foreach (string xml in copy)
            {
                Irrigator ir = new Irrigator();
                ir.LoadXmlString(xml);
                irrigators.Add(ir);
            }
            return true;
        }

        #endregion

        #region xml

        /// <summary>
        /// The folder's element (children included), the IDs of the application and avoid layers
        /// and an "irrigators" element with each irrigator's vriData element.
        /// </summary>
        public override XmlElement GetXmlElement(XmlDocument doc)
        {
            XmlElement ret = base.GetXmlElement(doc);
            XMLAppendAsString(doc, ret, "applicationLayerID", applicationLayer == null ? -1 : applicationLayer.ID);
            XMLAppendAsString(doc, ret, "avoidLayerID", avoidLayer == null ? -1 : avoidLayer.ID);
            ret.AppendChild(IrrigatorsElement(doc, irrigators));
            return ret;
        }

        public override void LoadFromXML(XmlNode node)
        {
            base.LoadFromXML(node);
            string s = LayerGeometry.XmlText(node, "applicationLayerID");
            applicationLayerID = s == null ? -1 : decimal.Parse(s, CultureInfo.InvariantCulture);
            s = LayerGeometry.XmlText(node, "avoidLayerID");
            avoidLayerID = s == null ? -1 : decimal.Parse(s, CultureInfo.InvariantCulture);
            irrigators = LoadIrrigators(node);
            applicationLayer = null;
            avoidLayer = null;
            layerLink();
            RenderGroupsChanged = true;
        }

        public override bool AppendToXmlDoc(XmlDocument doc, XmlElement parent)
        {
            parent.AppendChild(GetXmlElement(doc));
            return true;
        }

        internal static XmlElement IrrigatorsElement(XmlDocument doc, List<Irrigator> irrigators)
        {
            XmlElement element = doc.CreateElement("irrigators");
            foreach (Irrigator ir in irrigators)
                element.AppendChild(ir.GetOldXmlElement(doc));
            return element;
        }

        internal static List<Irrigator> LoadIrrigators(XmlNode node)
        {
            List<Irrigator> list = new List<Irrigator>();
            foreach (XmlNode irNode in node.SelectNodes("irrigators/vriData"))
            {
                Irrigator ir = new Irrigator();
                ir.LoadFromOldXML(irNode);
                list.Add(ir);
            }
            return list;
        }

        #endregion

        #region sql

        /// <summary>
        /// Writes the layer's row, its vriLayerExtra row (paddockID the application layer, maskID
        /// the avoid layer), its irrigators' rows and, unless layerOnly, its children under its ID.
        /// The irrigators table keeps a machine's name, A position, angles, description and 100%
        /// depth; the nodes, spans and sprinklers are kept by the project file.
        /// </summary>
        public override bool SaveSQL(decimal parentID, bool layerOnly, int ord)
        {
            this.parentID = parentID;
            this.ord = ord;
            SQLiteConnection conn = di.workingConnection;
            bool ok = SaveLayerRowSQL(this, parentID, ord)
                && SaveExtraSQL(conn, ID, applicationLayer == null ? -1 : applicationLayer.ID, avoidLayer == null ? -1 : avoidLayer.ID)
                && SaveIrrigatorsSQL(conn, ID, irrigators);
            for (int i = 0; ok && !layerOnly && i < Children.Count; i++)
                ok = Children[i].SaveSQL(ID, false, i);
            return ok;
        }

        public override bool LoadSQL(DataRow rw)
        {
            LayerGeometry.LoadLayerRow(this, rw);
            ord = Convert.ToInt32(rw["ord"]);
            DataTable extra = mapSQL.getSQL(di.workingConnection, "SELECT paddockID, maskID FROM vriLayerExtra WHERE layerID=@layerID;", new SQLiteParameter("@layerID", (long)ID));
            List<Irrigator> loaded = LoadIrrigatorsSQL(di, ID);
            if (extra == null || loaded == null)
                return false;
            if (extra.Rows.Count > 0)
            {
                applicationLayerID = (decimal)LayerGeometry.RowDouble(extra.Rows[0], "paddockID", -1);
                avoidLayerID = (decimal)LayerGeometry.RowDouble(extra.Rows[0], "maskID", -1);
            }
            irrigators = loaded;
            RenderGroupsChanged = true;
            return true;
        }

        public override bool RemoveSQL()
        {
            bool ok = true;
            foreach (Layer child in Children)
                ok = child.RemoveSQL() && ok;
            return RemoveIrrigatorsSQL(di.workingConnection, ID) && LayerGeometry.RemoveLayerSQL(di.workingConnection, ID) && ok;
        }

        internal static bool SaveLayerRowSQL(Layer layer, decimal parentID, int ord)
        {
            return mapSQL.execSQL(layer.di.workingConnection,
                "INSERT OR REPLACE INTO layers (ID, type, farm, name, visible, ord) VALUES (@ID, @type, @farm, @name, @visible, @ord);",
                new SQLiteParameter("@ID", (long)layer.ID),
                new SQLiteParameter("@type", (int)layer.LayerType),
                new SQLiteParameter("@farm", (long)parentID),
                new SQLiteParameter("@name", layer.Name),
                new SQLiteParameter("@visible", layer.Visible.ToString()),
                new SQLiteParameter("@ord", ord));
        }

        internal static bool SaveExtraSQL(SQLiteConnection conn, decimal layerID, decimal paddockID, decimal maskID)
        {
            return mapSQL.execSQL(conn, "DELETE FROM vriLayerExtra WHERE layerID=@layerID;", new SQLiteParameter("@layerID", (long)layerID))
                && mapSQL.execSQL(conn, "INSERT INTO vriLayerExtra (layerID, paddockID, maskID) VALUES (@layerID, @paddockID, @maskID);",
                    new SQLiteParameter("@layerID", (long)layerID),
                    new SQLiteParameter("@paddockID", (long)paddockID),
                    new SQLiteParameter("@maskID", (long)maskID));
        }

        internal static bool SaveIrrigatorsSQL(SQLiteConnection conn, decimal layerID, List<Irrigator> irrigators)
        {
            bool ok = mapSQL.execSQL(conn, "DELETE FROM irrigators WHERE layerID=@layerID;", new SQLiteParameter("@layerID", (long)layerID));
            foreach (Irrigator ir in irrigators)
            {
                Point a = ir.runtime.currentAPosition;
                ok = ok && mapSQL.execSQL(conn,
                    "INSERT INTO irrigators (layerID, name, easting, northing, altitude, startAngle, endAngle, description, defAppRate) VALUES (@layerID, @name, @easting, @northing, @altitude, @startAngle, @endAngle, @description, @defAppRate);",
                    new SQLiteParameter("@layerID", (long)layerID),
                    new SQLiteParameter("@name", ir.Name),
                    new SQLiteParameter("@easting", a.Easting),
                    new SQLiteParameter("@northing", a.Northing),
                    new SQLiteParameter("@altitude", a.Altitude),
                    new SQLiteParameter("@startAngle", LayerGeometry.ToText(ir.StartAngle)),
                    new SQLiteParameter("@endAngle", LayerGeometry.ToText(ir.StopAngle)),
                    new SQLiteParameter("@description", ir.Description),
                    new SQLiteParameter("@defAppRate", LayerGeometry.ToText(ir.ApplicationDepth100)));
            }
            return ok;
        }

        /// <summary>
        /// The layer's irrigators in the project's grid, in the order they were saved; null when the
        /// query fails.
        /// </summary>
        internal static List<Irrigator> LoadIrrigatorsSQL(DeviceInfo di, decimal layerID)
        {
            DataTable table = mapSQL.getSQL(di.workingConnection, "SELECT * FROM irrigators WHERE layerID=@layerID ORDER BY ID;", new SQLiteParameter("@layerID", (long)layerID));
            if (table == null)
                return null;
            List<Irrigator> list = new List<Irrigator>();
            foreach (DataRow rw in table.Rows)
            {
                Irrigator ir = new Irrigator(new CoordinateSystem(di.coordSystem.Datum, di.coordSystem.Grid, di.coordSystem.Zone));
                ir.Name = LayerGeometry.RowString(rw, "name", ir.Name);
                ir.runtime.currentAPosition = new Point(LayerGeometry.RowDouble(rw, "easting", 0), LayerGeometry.RowDouble(rw, "northing", 0));
                ir.runtime.currentAPosition.Altitude = LayerGeometry.RowDouble(rw, "altitude", 0);
                ir.StartAngle = LayerGeometry.RowDouble(rw, "startAngle", 0);
                ir.StopAngle = LayerGeometry.RowDouble(rw, "endAngle", 0);
                ir.Description = LayerGeometry.RowString(rw, "description", "");
                ir.ApplicationDepth100 = LayerGeometry.RowDouble(rw, "defAppRate", ir.ApplicationDepth100);
                list.Add(ir);
            }
            return list;
        }

        internal static bool RemoveIrrigatorsSQL(SQLiteConnection conn, decimal layerID)
        {
            return mapSQL.execSQL(conn, "DELETE FROM irrigators WHERE layerID=@layerID;", new SQLiteParameter("@layerID", (long)layerID))
                && mapSQL.execSQL(conn, "DELETE FROM vriLayerExtra WHERE layerID=@layerID;", new SQLiteParameter("@layerID", (long)layerID));
        }

        #endregion
    }
}
