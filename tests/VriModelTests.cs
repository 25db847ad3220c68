/*
 * Checks the VRI model in process: application plans read from a GeoJSON folder, from a
 * georeferenced half-float TGA map and from an XML plan file; the irrigator's rate, speed and
 * value steps; corner-angle interpolation; the JSON round trip of a definition and its I/O
 * settings; and placing a lateral from its GPS nodes. The helpers write plan and map files into
 * fresh temporary folders. Each test loads those files through the plan classes and queries them
 * at points given in metres, so every expected value can be traced by hand from the numbers
 * written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.GIS.Objects;
using TALVIDEX.VRI;
using TALVIDEX.VRI.ApplicationPlan;
using Xunit;
using Point = TALVIDEX.Common.GIS.Objects.Point;

namespace Tests
{
    public class VriModelTests
    {
        /// <summary>
        /// Every GeoJSON ring is offset from this latitude and longitude, and Lat0 also sets the
        /// east scale in DegE.
        /// </summary>
        private const double Lat0 = -43.5;
        private const double Lon0 = 172.5;

        // Degrees of a metre north and east at Lat0.
        private static readonly double DegN = 1.0 / 111132.0;
        /// <summary>
        /// A degree of longitude shrinks with the cosine of latitude. At -43.5° the cosine is about
        /// 0.725, so a metre east is about 1/80,750 of a degree, against 1/111,132 of a degree
        /// north.
        /// </summary>
        private static readonly double DegE = 1.0 / (111320.0 * Math.Cos(Lat0 * Math.PI / 180));

        /// <summary>
        /// Takes offsets west, south, east and north; for example Ring(60, -15, 90, 15) is a 30 m
        /// square whose west side is 60 m east of the origin.
        /// </summary>
        private static string Ring(double west, double south, double east, double north)
        {
            // Offsets in metres from (Lat0, Lon0), as a closed GeoJSON ring of lon,lat pairs.
            Func<double, double, string> p = (e, n) => "[" + (Lon0 + e * DegE).ToString("R") + "," + (Lat0 + n * DegN).ToString("R") + "]";
            // The corners go south-west, south-east, north-east, north-west, and the first corner
            // is repeated at the end because a GeoJSON linear ring must be closed.
            return "[[" + p(west, south) + "," + p(east, south) + "," + p(east, north) + "," + p(west, north) + "," + p(west, south) + "]]";
        }

        /// <summary>
        /// The type property is the polygon's role (Allow or Exclude) and its name is that type in
        /// lower case, which is what GetName returns in the first test.
        /// </summary>
        private static string Feature(string ring, string type, double depth, double percent)
        {
            return "{\"type\":\"Feature\",\"geometry\":{\"type\":\"Polygon\",\"coordinates\":" + ring + "}," +
                "\"properties\":{\"type\":\"" + type + "\",\"name\":\"" + type.ToLower() + "\",\"application_depth\":" + depth + ",\"application_percent\":" + percent + "}}";
        }

        // A plan folder: a 400 m square of depth 12 (60 %) round (Lat0, Lon0) and, on top of it, an
        // Exclude square 60-90 m east of the centre.
        private static DirectoryInfo WritePlan(string planType)
        {
            // Each call gets a fresh folder named with a hyphen-free Guid, so plans from separate
            // calls don't share a file.
            DirectoryInfo dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "vriplan" + Guid.NewGuid().ToString("N")));
            // plan_type is FullVRI or VRI_Percent_Based in these tests. The Allow square is listed
            // before the Exclude square.
            string json = "{\"type\":\"FeatureCollection\",\"properties\":{\"plan_type\":\"" + planType + "\",\"max_depth\":12},\"features\":[" +
                Feature(Ring(-200, -200, 200, 200), "Allow", 12, 60) + "," +
                Feature(Ring(60, -15, 90, 15), "Exclude", 0, 0) + "]}";
            File.WriteAllText(Path.Combine(dir.FullName, "plan.geojson"), json);
            return dir;
        }

        /// <summary>
        /// The sprinkler's XOffset equals the node's DistanceFromA, so node and sprinkler positions
        /// agree in the rate tests; spray radius 3 and flow rate 2.
        /// </summary>
        private static Node NodeWithSprinkler(string mac, double xOffset)
        {
            Node n = new Node();
            n.MAC = mac;
            n.DistanceFromA = xOffset;
            SprinklerGroup g = new SprinklerGroup();
            SprinklerGeneric s = new SprinklerGeneric();
            s.XOffset = xOffset;
            s.SprayRadius = 3;
            s.FlowRate = 2;
            g.Add(s);
            n.sprinklerGroups.Add(g);
            return n;
        }

        [Fact]
        public void JsonPlanLoadsAndGivesDepthsInsideAndOutsidePolygons()
        {
            // The folder is checked with IsValid and read with Load; ApplicationType, bounds and
            // depths are read from the loaded plan.
            JsonApplicationPlan plan = new JsonApplicationPlan(WritePlan("FullVRI"));
            Assert.True(plan.IsValid);
            Assert.True(plan.Load());
            Assert.Equal(ApplicationType.FullVRI, plan.ApplicationType);

            // After Load the plan is in metres (the square, turned by the grid convergence, is a
            // little over 400 m wide); its centre is the centre of the big square.
            Point c = plan.plan.bounds.centre;
            Assert.InRange(plan.plan.bounds.maxX - plan.plan.bounds.minX, 400, 410);
            Assert.Equal(Lat0, plan.CentralPoint.Latitude, 4);
            Assert.Equal(Lon0, plan.CentralPoint.Longitude, 4);

            // A point 100 m west and 50 m north lies in the Allow square, clear of Exclude, so it
            // gets 12. At 75 m east it is inside Exclude (60-90 m east, ±15 m north) and gets -10.
            // At 500 m east it is past the 200 m half width and gets -1.
            Assert.Equal(12, plan.GetDepth(new Point(c.Easting - 100, c.Northing + 50)));
            Assert.Equal(-10, plan.GetDepth(new Point(c.Easting + 75, c.Northing)));
            Assert.Equal(-1, plan.GetDepth(new Point(c.Easting + 500, c.Northing)));
            // The name is the feature's name property, the lower-cased type.
            Assert.Equal("exclude", plan.GetName(new Point(c.Easting + 75, c.Northing)));

            // A percent-based plan gives the percentages.
            JsonApplicationPlan percent = new JsonApplicationPlan(WritePlan("VRI_Percent_Based"));
            Assert.True(percent.Load());
            Point pc = percent.plan.bounds.centre;
            // The same kind of point inside the Allow square gets the feature's
            // application_percent of 60, not its depth of 12.
            Assert.Equal(60, percent.GetDepth(new Point(pc.Easting - 100, pc.Northing)));
        }

        [Fact]
        public void RateEngineShutsTheNodeOverTheAvoidAreaAndGivesTheOthersThePlanDepth()
        {
            Irrigator ir = new Irrigator();
            ir.Type = IrrigatorType.Pivot;
            ir.spans.Add(new Span { DistanceFromA = 50 });
            ir.spans.Add(new Span { DistanceFromA = 100 });
            // The nodes sit at 25 m and 75 m, inside the spans that end at 50 m and 100 m.
            ir.nodes.Add(NodeWithSprinkler("00-00-00-00-00-00-00-01", 25));
            ir.nodes.Add(NodeWithSprinkler("00-00-00-00-00-00-00-02", 75));

            JsonApplicationPlan plan = new JsonApplicationPlan(WritePlan("FullVRI"));
            // ChangePlan reports success and makes this plan the irrigator's current plan.
            Assert.True(ir.ChangePlan(plan));
            Assert.Same(plan, ir.currentPlan);

            // Pivot at the centre of the plan, pointing east: the second node is over the avoid area.
            Point a = plan.plan.bounds.centre;
            // A is on the plan centre and B is 100 m east at angle 0. The node 75 m out falls
            // inside the Exclude square, while the node 25 m out is in plain Allow area.
            ir.runtime.currentAPosition = a;
            ir.runtime.currentBPosition = new Point(a.Easting + 100, a.Northing);
            ir.runtime.currentAngle = 0;

            // The node over the Exclude area gets rate 0, not the plan's -10; the inner node gets
            // the plan's 12.
            Assert.True(ir.CalculateNewRates());
            SprinklerGroup inner = ir.nodes[0].sprinklerGroups[0];
            SprinklerGroup outer = ir.nodes[1].sprinklerGroups[0];
            Assert.Equal(12, inner.ApplicationRate, 6);
            Assert.Equal(0, outer.ApplicationRate);

            // FindNewSpeed runs between the rate step and the value step. With rate 0, the outer
            // group's value stays 0 while the inner group's value is positive.
            ir.FindNewSpeed();
            Assert.True(ir.CalculateNewValues());
            Assert.True(inner.ApplicationValue > 0);
            Assert.Equal(0, outer.ApplicationValue);

            // Turned west, both nodes are over plain plan area.
            ir.runtime.currentBPosition = new Point(a.Easting - 100, a.Northing);
            // With B 100 m west and the angle at π, the outer node is 75 m west of the centre, in
            // the Allow square and outside Exclude, so its rate becomes 12.
            ir.runtime.currentAngle = Math.PI;
            Assert.True(ir.CalculateNewRates());
            Assert.Equal(12, outer.ApplicationRate, 6);

            // Turning A about a still B (ReversePivot) sweeps each group as far as turning B sweeps
            // its mirror, so it needs that group's flow; a lateral sweeps a full metre with each.
            ir.FindNewSpeed();
            double innerFlow = inner.TargetFlowRate, outerFlow = outer.TargetFlowRate;
            ir.runtime.mode = IrrigatorMode.ReversePivot;
            ir.FindNewSpeed();
            // In ReversePivot the inner group, 25 m from A, is 75 m from B, so it takes the outer
            // group's pivot flow and the outer group takes the inner's.
            Assert.Equal(1, inner.TargetFlowRate / outerFlow, 3);
            Assert.Equal(1, outer.TargetFlowRate / innerFlow, 3);
            ir.runtime.mode = IrrigatorMode.Lateral;
            ir.FindNewSpeed();
            // In Pivot the inner group at 25 m moves a quarter as far as the 100 m end. In Lateral
            // every group moves as far as the end, so the inner flow is 4 times its pivot flow,
            // checked to two decimals.
            Assert.Equal(1, inner.TargetFlowRate / (4 * innerFlow), 2);
            ir.runtime.mode = IrrigatorMode.Pivot;

            // The legacy polygon plan: the avoid polygons give the avoid rate.
            Plan legacy = new Plan();
            legacy.ApplicationPolygons = new PolygonCollection();
            // The application square spans 0-100 m with rate 12, and the avoid square at 60-90 m
            // lies inside it with value 1.
            legacy.ApplicationPolygons.Add(new[] { new Point(0, 0), new Point(100, 0), new Point(100, 100), new Point(0, 100) }, 12);
            legacy.AvoidPolygons = new PolygonCollection();
            legacy.AvoidPolygons.Add(new[] { new Point(60, 60), new Point(90, 60), new Point(90, 90), new Point(60, 90) }, 1);
            Assert.Equal(12, legacy.GetRate(new Point(20, 20)));
            // (75,75) is in both squares and gets -10, so the avoid polygon takes precedence;
            // (20,20) lies only in the application square.
            Assert.Equal(-10, legacy.GetRate(new Point(75, 75)));
        }

        [Fact]
        public void CornerAnglesInterpolateAcrossTheWrap()
        {
            double deg = Math.PI / 180;
            CornerDefinition cd = new CornerDefinition();
            // Each AddAngle pairs an angle in radians with a value; the entries at 350° and 10°
            // straddle zero.
            cd.AddAngle(350 * deg, 0.2);
            cd.AddAngle(10 * deg, 0.4);
            cd.AddAngle(180 * deg, 1.0);

            // 0 is halfway across the wrap from 350° to 10°, so it gets 0.3. 355° is a quarter of
            // the way (0.25) and 5° three quarters (0.35), and 2π behaves as 0. 95° is halfway
            // from 10° (0.4) to 180° (1.0), giving 0.7.
            Assert.Equal(0.3, cd.GetCornerAngle(0), 9);
            Assert.Equal(0.25, cd.GetCornerAngle(355 * deg), 9);
            Assert.Equal(0.35, cd.GetCornerAngle(5 * deg), 9);
            Assert.Equal(0.3, cd.GetCornerAngle(2 * Math.PI), 9);
            Assert.Equal(0.7, cd.GetCornerAngle(95 * deg), 9);

            // Arm angles either side of zero (350° and 10°) meet at 360°, not at 180°.
            CornerDefinition arm = new CornerDefinition();
            arm.AddAngle(0, 350 * deg);
            arm.AddAngle(90 * deg, 10 * deg);
            // 45° is halfway between the entries at 0 and 90°. The value 10° is taken as 370°
            // beside 350°, so the midpoint comes out at 360°.
            Assert.Equal(360 * deg, arm.GetCornerAngle(45 * deg), 9);
        }

        [Fact]
        public void DefinitionJsonRoundTripKeepsTheIrrigator()
        {
            Irrigator ir = new Irrigator();
            ir.Name = "North pivot";
            ir.Type = IrrigatorType.GeoLateral;
            ir.MaxTowerSpeed = 3.5;
            ir.ApplicationDepth100 = 7.25;
            ir.spans.Add(new Span { DistanceFromA = 50 });
            ir.spans.Add(new Span { DistanceFromA = 60, Type = SpanType.Overhang });
            Node n = NodeWithSprinkler("01-23-45-67-89-ab-cd-ef", 40);
            n.features.Add(NodeFeature.GPS);
            ir.nodes.Add(n);
            ir.cornerDefinition.AddAngle(1.0, 0.5);
            // This A position comes back from JSON as DefaultAposition.
            ir.runtime.currentAPosition = new Point { Latitude = Lat0, Longitude = Lon0 };

            Definition d = new Definition();
            d.LoadFromIrrigator(ir);
            string json = d.ToJSON();
            // The irrigator type is written by its name, not its number.
            Assert.Contains("\"type\":\"GeoLateral\"", json);

            Definition back = new Definition();
            Assert.True(back.LoadFromJSON(json));
            // Equals compares the definitions field by field; changing ApplicationDepth100 below
            // makes it false.
            Assert.True(d.Equals(back));
            Assert.Equal("North pivot", back.Name);
            Assert.Equal(IrrigatorType.GeoLateral, back.Type);
            Assert.Equal(7.25, back.ApplicationDepth100);
            Assert.Equal(Lat0, back.DefaultAposition.latitude);

            Node n2 = back.Nodes[0].ToNode();
            Assert.Equal(n.MAC, n2.MAC);
            Assert.Equal(40, n2.DistanceFromA);
            Assert.Equal(3, n2.sprinklerGroups[0].SprayRadius);
            // Only GPS was added to this node, yet the node read back lists ValveControl before
            // GPS.
            Assert.Equal(new List<NodeFeature> { NodeFeature.ValveControl, NodeFeature.GPS }, n2.features);
            Assert.Equal(SpanType.Overhang, back.Spans[1].ToSpan().Type);
            Assert.Equal(0.5, back.CornerDefinition[0].ToCornerAngle().cornerAngle);

            back.ApplicationDepth100 = 8;
            Assert.False(d.Equals(back));

            // The I/O lists: a disabled field plus input is written back as disabled, and the
            // outputs (which carry no value) go into a set.
            IOsettings io = new IOsettings();
            io.fieldPlus1Input = IOsettings.InputListDisable.IN3;
            // Settings are written back from the input list of a default IOsettings with no
            // outputs, and io's IN3 is expected to become DISABLED from that list.
            JsonIODefinition.WriteIOSettings(io, JsonIODefinition.GetInputList(new IOsettings()), new List<JsonIODefinition>());
            Assert.Equal(IOsettings.InputListDisable.DISABLED, io.fieldPlus1Input);
            List<JsonIODefinition> outputs = JsonIODefinition.GetOutputList(io);
            // A HashSet of equal size shows that no two outputs compare equal under
            // JsonIODefinition's equality.
            Assert.Equal(outputs.Count, new HashSet<JsonIODefinition>(outputs).Count);
        }

        // A 2 x 2 map of half floats 10, 20 (top row) and 30, 40, at 10 m pixels from (1000, 2000).
        private static string WriteTga(string path, ushort topRight, string georeference = "1000,2000,10,0")
        {
            // The georeference string becomes the TGA image ID, and its length is stored in one
            // byte, so it can be at most 255 bytes.
            byte[] id = System.Text.Encoding.ASCII.GetBytes(georeference);
            using (BinaryWriter w = new BinaryWriter(File.Create(path)))
            {
                // TGA header: ID length, colour map type 0 (none), image type 3 (uncompressed
                // greyscale), five empty colour map bytes, X and Y origin 0, width and height 2,
                // 16 bits per pixel and descriptor 0.
                w.Write((byte)id.Length);
                w.Write((byte)0);
                w.Write((byte)3);
                w.Write(new byte[5]);
                w.Write((ushort)0);
                w.Write((ushort)0);
                w.Write((ushort)2);
                w.Write((ushort)2);
                w.Write((byte)16);
                w.Write((byte)0);
                // The ID follows the 18-byte header, then the four pixel values of two bytes each;
                // topRight is the second value, so tests can swap in another.
                w.Write(id);
                w.Write((ushort)0x4900);
                w.Write(topRight);
                w.Write((ushort)0x4F80);
                w.Write((ushort)0x5100);
            }
            return path;
        }

        [Fact]
        public void TgaMapAndPlanGiveBilinearValues()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tgaplan" + Guid.NewGuid().ToString("N"))).FullName;
            TgaApplicationMap map = new TgaApplicationMap(WriteTga(Path.Combine(dir, "map.tga"), 0x4D00));

            // Samples sit at (1000,2000)=10, (1010,2000)=20, (1000,1990)=30 and (1010,1990)=40.
            // (1005,1995) is their midpoint, 25. At (1002.5,1997.5) the top blends to 12.5 and the
            // bottom to 32.5, giving 17.5 a quarter of the way down. 900 is west of the map, so
            // -1.
            Assert.Equal(10, map.GetValue(1000, 2000), 6);
            Assert.Equal(25, map.GetValue(1005, 1995), 6);
            Assert.Equal(17.5, map.GetValue(1002.5, 1997.5), 6);
            Assert.Equal(-1, map.GetValue(900, 2000));

            // The plan folder: <dir>\<dir>.xml names the map and its grid.
            XmlDocument doc = new XmlDocument();
            XmlElement root = doc.CreateElement("vriData");
            XmlElement md = doc.CreateElement("machineData");
            XmlElement at = doc.CreateElement("applicationType");
            at.InnerText = "FullVRI";
            md.AppendChild(at);
            root.AppendChild(md);
            XmlElement cs = doc.CreateElement("coordinateSystem");
            new CoordinateSystem(GpsToolsNET.Datum.WGS84, GpsToolsNET.Grid.Grid_South, "59").AppendData(doc, cs);
            root.AppendChild(cs);
            XmlElement mf = doc.CreateElement("applicationMapFile");
            mf.InnerText = "map.tga";
            root.AppendChild(mf);
            doc.AppendChild(root);
            string xml = Path.Combine(dir, Path.GetFileName(dir) + ".xml");
            doc.Save(xml);

            TgaApplicationPlan plan = new TgaApplicationPlan(new FileInfo(xml));
            Assert.True(plan.IsValid);
            Assert.True(plan.Load());
            Assert.Equal(Path.GetFileName(dir), plan.Name);
            Assert.Equal(ApplicationType.FullVRI, plan.ApplicationType);
            // MaxDepth of 40 matches the largest of the four map values.
            Assert.Equal(40, plan.MaxDepth);
            Assert.Equal(17.5, plan.GetDepth(new Point(1002.5, 1997.5)), 6);
            // The list form returns one value per point, in order, with -1 for the point off the
            // map.
            Assert.Equal(new double[] { 25, -1 }, plan.GetDepth(new List<Point> { new Point(1005, 1995), new Point(900, 2000) }));
            Point centre = plan.CentralPoint;
            // This is the middle of the 2 x 2 map of 10 m pixels, which spans 1000-1020 east and
            // 1980-2000 north.
            Assert.Equal(1010, centre.Easting, 6);
            Assert.Equal(1990, centre.Northing, 6);

            // An avoid value in the cell makes the whole cell avoid.
            WriteTga(Path.Combine(dir, "map.tga"), 0xC900);
            // With the avoid value in the top-right sample, even a point nearest the top-left
            // sample gets -10 instead of a blend.
            Assert.Equal(-10, new TgaApplicationMap(Path.Combine(dir, "map.tga")).GetValue(1002.5, 1997.5));
            // The georeference has decimal points, whatever the machine's culture.
            System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            try
            {
                // German culture uses a comma as its decimal separator, the same character that
                // separates the georeference fields, yet the map is expected to read the points as
                // decimals.
                System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
                WriteTga(Path.Combine(dir, "map.tga"), 0x4D00, "1000.0,2000.0,10.0,0");
                Assert.Equal(25, new TgaApplicationMap(Path.Combine(dir, "map.tga")).GetValue(1005, 1995), 6);
                // Reloading the plan under the same culture keeps its 1990 northing.
                Assert.True(plan.Load());
                Assert.Equal(1990, plan.CentralPoint.Northing, 6);
            }
            finally
            {
                // The culture is restored even if an assertion fails, so later tests run in the
                // original culture.
                System.Threading.Thread.CurrentThread.CurrentCulture = culture;
            }
        }

        [Fact]
        public void TgaMapReadsItsLastColumnAndGoesOnPastAnAvoidCell()
        {
            string dir = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "tgaplan" + Guid.NewGuid().ToString("N"))).FullName;
            // Halfway across the right-hand column of the top row, one pixel past the east edge
            // (no value) and the bottom right pixel.
            Point[] lastColumn = { new Point(1015, 2000), new Point(1025, 2000), new Point(1015, 1985) };
            // (1015,2000) lies past the last sample at 1010 but inside the last pixel, so it takes
            // 20 with no right neighbour. (1025,2000) lies beyond the 1020 edge and gets -1.
            // (1015,1985) takes the bottom-right 40.
            Assert.Equal(new double[] { 20, -1, 40 }, new TgaApplicationMap(WriteTga(Path.Combine(dir, "map.tga"), 0x4D00)).GetValue(lastColumn));
            // An avoid value in the first cell asked for leaves the next one its value.
            Point[] pts = { new Point(1002.5, 1997.5), new Point(1005, 1985) };
            // The first point's cell holds the avoid value and gets -10. The second point, halfway
            // between 30 and 40 on the bottom row, still gets 35.
            Assert.Equal(new double[] { -10, 35 }, new TgaApplicationMap(WriteTga(Path.Combine(dir, "map.tga"), 0xC900)).GetValue(pts));
        }

        [Fact]
        public void LateralAPositionLiesBackAlongTheLineOfItsGpsNodes()
        {
            Irrigator ir = new Irrigator();
            ir.Type = IrrigatorType.Lateral;
            // The single span ends 400 m from A, which places B along the line of the GPS fixes.
            ir.LateralBasePosition = new Point(0, 0);
            ir.spans.Add(new Span { DistanceFromA = 400 });
            // Each entry is distance from A, easting and northing. The two fixes are 300 m apart
            // along the machine and 300 m apart northward, so the line runs due north, one metre
            // per metre.
            double[][] fixes = { new double[] { 50, 1000, 1000 }, new double[] { 350, 1000, 1300 } };
            foreach (double[] f in fixes)
            {
                Node n = new Node();
                n.DistanceFromA = f[0];
                n.features.Add(NodeFeature.GPS);
                n.AddToGpsPositionArray(new Point(f[1], f[2]));
                ir.nodes.Add(n);
            }

            // A lies 50 m back from the first fix, at northing 950, and B lies 400 m on from A, at
            // 1350; both keep easting 1000.
            Assert.True(ir.CalculateABpositions());
            Assert.Equal(1000, ir.runtime.currentAPosition.Easting, 6);
            Assert.Equal(950, ir.runtime.currentAPosition.Northing, 6);
            Assert.Equal(1000, ir.runtime.currentBPosition.Easting, 6);
            Assert.Equal(1350, ir.runtime.currentBPosition.Northing, 6);
        }
    }
}
