// Device stand-in for the VRI I/O board and its radio mesh (see README, stubs/): the demo storage
// folder its runs and the tests start the controller on, written with the project's own writers
// (Definition, Utilities, JsonPlanFeatureCollection, JsonApplicationPlan.ToGeoJSON).
using System;
using System.IO;
using System.Xml;
using GpsToolsNET;
using TALVIDEX.Common;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.GIS.GeoJSON;
using TALVIDEX.Common.GIS.Objects;
using TALVIDEX.VRI;
using TALVIDEX.VRI.ApplicationPlan;

namespace IoBoard
{
    /// <summary>
    /// A small pivot as LorviRex exports it: centre at 43.5 S 172.5 E, three spans to 150 m, a
    /// valve node at 40, 90 and 140 m (the last one with GPS), 10 mm at full speed (2.5 m/min at the
    /// end), running status on input IN3. Plans: "North" (20 mm everywhere, but an Exclude box
    /// round the middle node while the arm points north) and "South" (8 mm everywhere).
    /// </summary>
    public static class DemoStorage
    {
        public const double Latitude = -43.5;
        public const double Longitude = 172.5;
        public static readonly string[] NodeMacs = { "00-13-a2-00-41-00-00-01", "00-13-a2-00-41-00-00-02", "00-13-a2-00-41-00-00-03" };
        public static readonly double[] NodeDistances = { 40, 90, 140 };
        public const double Length = 150;

        public static Irrigator MakeIrrigator()
        {
            Irrigator ir = new Irrigator();
            ir.Name = "DemoPivot";
            ir.Type = IrrigatorType.Pivot;
            ir.MaxTowerSpeed = 2.5;
            ir.ApplicationDepth100 = 10;
            ir.MaxTotalFlow = 200000;
            ir.MinTotalFlow = 0;

            foreach (double d in new double[] { 50, 100, Length })
            {
                ir.spans.Add(new Span { DistanceFromA = d, Type = SpanType.Normal });
            }

            for (int i = 0; i < NodeMacs.Length; i++)
            {
                Node n = new Node();
                n.MAC = NodeMacs[i];
                n.DistanceFromA = NodeDistances[i];
                SprinklerGroup g = new SprinklerGroup();
                SprinklerGeneric s = new SprinklerGeneric();
                s.XOffset = NodeDistances[i];
                s.SprayRadius = 5;
                // L/h: what lays ApplicationDepth100 at full speed over the node's share of the arm.
                s.FlowRate = 500 * NodeDistances[i];
                g.Add(s);
                n.sprinklerGroups.Add(g);
                if (i == NodeMacs.Length - 1)
                {
                    n.features.Add(NodeFeature.GPS);
                }
                ir.nodes.Add(n);
            }

            Point a = new Point();
            a.Latitude = Latitude;
            a.Longitude = Longitude;
            ir.runtime.currentAPosition = a;
            return ir;
        }

        /// <summary>
        /// The grid the controller works in for this pivot (Irrigator.ChangePlan's choice).
        /// </summary>
        public static CoordinateSystem Grid()
        {
            CoordinateSystem c = new CoordinateSystem(Datum.WGS84, GpsToolsNET.Grid.Grid_South, "");
            return new CoordinateSystem(Datum.WGS84, GpsToolsNET.Grid.Grid_South, Functions.getZone(Longitude, c));
        }

        /// <summary>
        /// Writes Plans/definition.vridef (naming no FieldNET server of its own, as LorviRex exports
        /// it), Plans/North, Plans/South and Plans/settings.xml (plan North, the I/O board on COM
        /// comPort, the pivot panel on COM rtuComPort, FieldNET on 127.0.0.1: the API on apiPort
        /// (http, a status update every 10 s), the RTU server on rtuPort).
        /// </summary>
        public static void Write(string storagePath, int comPort, int rtuComPort, int apiPort, int rtuPort)
        {
            DirectoryInfo plans = Directory.CreateDirectory(Path.Combine(storagePath, "Plans"));

            IOsettings io = new IOsettings();
            io.runningStatusSource = IOsettings.RunningStatus.Input;
            io.runningInput = IOsettings.InputList.IN3;

            Definition def = new Definition();
            def.LoadFromIrrigator(MakeIrrigator());
            def.Version = 1;
            def.inputs = JsonIODefinition.GetInputList(io);
            def.outputs = JsonIODefinition.GetOutputList(io);

            // As DefinitionManager.SaveDefinitionFile writes it.
            byte[] bytes = Utilities.GetBytesForZippedFile("definition.json", def.ToJSON());
            bytes[0] = (byte)'S';
            Utilities.WriteSafelyToFile(Path.Combine(plans.FullName, "definition.vridef"), bytes, false);

            WritePlan(new DirectoryInfo(Path.Combine(plans.FullName, "North")), 20, true);
            WritePlan(new DirectoryInfo(Path.Combine(plans.FullName, "South")), 8, false);

            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("stateData");
            doc.AppendChild(root);
            Add(doc, root, "planName", "North");
            Add(doc, root, "mode", IrrigatorMode.Pivot.ToString());
            Add(doc, root, "comPort", comPort.ToString());
            Add(doc, root, "enableReporting", "True");
            Add(doc, root, "enableRemoteControl", "True");
            Add(doc, root, "conserveDataUser", "False");
            Add(doc, root, "conserveDataForce", "False");
            Add(doc, root, "rtuRouterComPort", rtuComPort.ToString());
            Add(doc, root, "rtuSocketAddress", "127.0.0.1");
            Add(doc, root, "rtuSocketPort", rtuPort.ToString());
            Add(doc, root, "fieldNETApiAddress", "http://127.0.0.1:" + apiPort);
            doc.Save(Path.Combine(plans.FullName, "settings.xml"));
        }

        /// <summary>
        /// A plan folder: a 400 m square round the pivot of the given depth (depth * 5 percent)
        /// and, with exclude, an Exclude box 40 m wide from 70 to 110 m north of the centre.
        /// </summary>
        public static void WritePlan(DirectoryInfo dir, double depth, bool exclude)
        {
            dir.Create();
            CoordinateSystem grid = Grid();
            Point c = new Point();
            c.Latitude = Latitude;
            c.Longitude = Longitude;
            grid.CalculateEastNorth(c);

            JsonPlanFeatureCollection fc = new JsonPlanFeatureCollection();
            fc.properties.plan_type = ApplicationType.FullVRI;
            fc.features.Add(Box(c, -200, -200, 200, 200, PolygonApplicationType.Allow, "field", depth));
            if (exclude)
            {
                fc.features.Add(Box(c, -20, 70, 20, 110, PolygonApplicationType.Exclude, "track", 0));
            }
            fc.ConvertToLatLong(grid);
            fc.CalculateMaxApplicationDepth();

            JsonApplicationPlan plan = new JsonApplicationPlan(dir);
            plan.plan = fc;
            File.WriteAllText(Path.Combine(dir.FullName, "plan.geojson"), plan.ToGeoJSON());
        }

        private static Feature Box(Point c, double west, double south, double east, double north, PolygonApplicationType type, string name, double depth)
        {
            double[,] ring = { { west, south }, { east, south }, { east, north }, { west, north }, { west, south } };
            Feature f = new Feature();
            f.geometry = new FeatureGeometry(GeometryType.Polygon);
            f.geometry.coordinates = new double[1, 5, 2];
            for (int i = 0; i < 5; i++)
            {
                f.geometry.coordinates[0, i, 0] = c.Easting + ring[i, 0];
                f.geometry.coordinates[0, i, 1] = c.Northing + ring[i, 1];
            }
            f.properties.type = type;
            f.properties.name = name;
            f.properties.application_depth = depth;
            f.properties.application_percent = depth * 5;
            return f;
        }

        private static void Add(XmlDocument doc, XmlElement parent, string name, string text)
        {
            XmlElement e = doc.CreateElement(name);
            e.InnerText = text;
            parent.AppendChild(e);
        }
    }
}
