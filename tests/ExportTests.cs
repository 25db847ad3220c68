/*
 * Drives each layer export in the main window end to end and checks that the files come back. Each
 * test runs inside the harness with a throwaway folder and builds a point, polygon or line layer
 * in a fresh project. It then sets the save dialog's file name, clicks the export menu item, and
 * loads the result through the window's non-public ImportFile. Positions, altitudes, names,
 * colours and values are compared with the originals to a millimetre, and polygon rings may come
 * back rotated or reversed. DXF files are checked through their group codes, and the view image
 * through its size and world file.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Aga.Controls.Tree;
using LorviRex;
using LorviRex.Layers;
using LorviRex.Tree;
using TALVIDEX.Common.GIS;
using Xunit;
using GisPoint = TALVIDEX.Common.GIS.Objects.Point;
using static Tests.MainFormHarness;

namespace Tests
{
    /// <summary>
    /// The layer menu's exports (and File, Export to Image) run on small layers through the real
    /// window; each file is read back through ImportFile (DXF, with no importer, is parsed).
    /// </summary>
    public class ExportTests
    {
        // As MainFormTests: every modal dialog meanwhile (the file dialogs, the shapefile import
        // options) is answered with its OK button. The job gets a folder for its files, removed
        // afterwards.
        private static void RunMainForm(Action<frmMain, string> job)
        {
            // A folder named after a fresh GUID keeps runs from sharing files.
            string folder = Path.Combine(Path.GetTempPath(), "export-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            try
            {
                // The harness runs the job against the live form, and AcceptFileDialog answers the
                // dialogs that the menu items open.
                MainFormHarness.RunMainForm(form => job(form, folder), AcceptFileDialog, 120000);
            }
            finally
            {
                // The folder is deleted recursively even when the job fails, taking the exported
                // files with it.
                Directory.Delete(folder, true);
            }
        }

        private static LayerTreeNode Farm(frmMain form)
        {
            // The farm is the first root node of the private layer model, and imports are added
            // under it.
            return (LayerTreeNode)Field<TreeModel>(form, "layerModel").Nodes[0];
        }

        // Exports the current layer with menuItem to file (the dialog's seam is its FileName).
        private static void Export(frmMain form, string menuItem, string file)
        {
            // FileName must be set before the click, because the dialog that the menu item opens
            // is accepted with whatever name it holds.
            Field<SaveFileDialog>(form, "saveDlg").FileName = file;
            Click(form, menuItem);
        }

        // ImportFile's layers (added under the farm) for file.
        private static List<Layer> Import(frmMain form, string file)
        {
            LayerTreeNode farm = Farm(form);
            // Children are counted first, so the layers ImportFile appends after them are the
            // result of the import.
            int before = farm.Nodes.Count;
            // ImportFile is non-public, so it is invoked by reflection with the farm node and the
            // path; any exception it throws arrives wrapped in a TargetInvocationException.
            typeof(frmMain).GetMethod("ImportFile", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { farm, file });
            return farm.Nodes.Skip(before).Cast<LayerTreeNode>().Select(n => n.Layer).ToList();
        }

        // A new project (the last one's changes dropped) with a new layer from menuItem.
        private static Layer NewLayer(frmMain form, string menuItem)
        {
            Field<DeviceInfo>(form, "di").modified = false;
            Click(form, "mnuFileNewProject");
            Click(form, menuItem);
            // The menu item leaves its new layer as currentLayer, which is returned.
            return form.currentLayer;
        }

        private static GisPoint Pt(double e, double n, double alt, string name = null)
        {
            return new GisPoint(e, n) { Altitude = alt, name = name };
        }

        // Two points in the project's grid (British National Grid, west of Greenwich).
        private static PointLayer NewPoints(frmMain form)
        {
            // Names, altitudes and fractional metres are all set so that each format's handling of
            // them is checked.
            var layer = (PointLayer)NewLayer(form, "menuNewPointLayer");
            layer.Add(Pt(400010.25, 300020.5, 12.5, "Trough 1"));
            layer.Add(Pt(400110.75, 300220.125, 14.25, "Gate"));
            return layer;
        }

        // One polygon, drawn anticlockwise (a shapefile's hole unless turned), named, coloured, with a rate.
        private static PolygonLayer NewPolygon(frmMain form)
        {
            var layer = (PolygonLayer)NewLayer(form, "menuNewPolygonLayer");
            layer.displayType = PolygonLayer.DisplayType.Individual;
            // The colour, the value 7.5 and the opacity 128/255 come back in the tests below
            // through GetColour, dValue and FillOpacity.
            layer.Add(new[] { Pt(400000, 300000, 1), Pt(400200, 300000, 2), Pt(400200, 300100, 3), Pt(400000, 300100, 4) },
                null, false, -1, "North paddock", true, Color.FromArgb(255, 0x12, 0x80, 0x40), 7.5, 128 / 255.0);
            return layer;
        }

        private static PolylineLayer NewLine(frmMain form)
        {
            var layer = (PolylineLayer)NewLayer(form, "menuNewPolylineLayer");
            // A width of 3 is checked after the shapefile round trip.
            layer.lineSize = 3;
            var pts = new[] { Pt(400000, 300000, 5), Pt(400050.5, 300010.25, 6), Pt(400100, 300080, 7) };
            // Every corner gets the same time, which the shapefile import has to restore on the
            // middle corner.
            foreach (GisPoint p in pts)
                p.time = new DateTime(2021, 3, 4, 10, 20, 30);
            layer.Add(pts, false, "Main line");
            return layer;
        }

        private static List<GisPoint> Ring(PolygonLayer layer, int g)
        {
            // Polygons hold indexes into the layer's point list; this resolves them to points in
            // ring order.
            return layer.GetPolygon(g).points.Select(i => layer.GetPoint(i)).ToList();
        }

        private static List<GisPoint> Line(PolylineLayer layer, int l)
        {
            // Polylines likewise hold point indexes, which are resolved in line order.
            return layer.GetPolyline(l).points.Select(i => layer.GetPoint(i)).ToList();
        }

        // Same positions (to a millimetre) and altitudes, the ring possibly starting elsewhere and
        // running the other way.
        private static void SameRing(List<GisPoint> expected, List<GisPoint> actual)
        {
            Assert.Equal(expected.Count, actual.Count);
            // A tolerance of 0.001 compares positions and altitudes to a millimetre.
            Func<GisPoint, GisPoint, bool> same = (a, b) => Math.Abs(a.Easting - b.Easting) < 0.001 && Math.Abs(a.Northing - b.Northing) < 0.001 && Math.Abs(a.Altitude - b.Altitude) < 0.001;
            int start = actual.FindIndex(p => same(expected[0], p));
            Assert.True(start >= 0, "the ring's first corner is missing");
            // The corner after the match decides the direction: if it matches the expected second
            // corner the ring runs forward (1), otherwise backward (-1).
            int dir = same(expected[1], actual[(start + 1) % actual.Count]) ? 1 : -1;
            for (int i = 0; i < expected.Count; i++)
                Assert.True(same(expected[i], actual[((start + dir * i) % actual.Count + actual.Count) % actual.Count]), "corner " + i);
        }

        private static void SamePoints(List<GisPoint> expected, List<GisPoint> actual, bool names = true)
        {
            Assert.Equal(expected.Count, actual.Count);
            for (int i = 0; i < expected.Count; i++)
            {
                // Points are compared to three decimal places and in order; names are optional
                // because some imports name corners differently, as the TSC1 test shows.
                Assert.Equal(expected[i].Easting, actual[i].Easting, 3);
                Assert.Equal(expected[i].Northing, actual[i].Northing, 3);
                Assert.Equal(expected[i].Altitude, actual[i].Altitude, 3);
                if (names)
                    Assert.Equal(expected[i].name, actual[i].name);
            }
        }

        private static List<GisPoint> AllPoints(PointLayer layer)
        {
            // Points are read by index from 0 to PointCount - 1, which keeps the layer's order for
            // SamePoints.
            return Enumerable.Range(0, layer.PointCount).Select(i => layer.GetPoint(i)).ToList();
        }

        [Fact]
        public void ShapefilesInLatLonAndEastingNorthingImportAsTheSameFeatures()
        {
            RunMainForm((form, folder) =>
            {
                // Each of the three shapefile exports runs on a polygon, a line and a point layer,
                // and every NewLayer call starts a new project.
                foreach (string item in new[] { "mnuLayerExportShapeLatLong", "mnuLayerExportShapeEastNorth", "mnuLayerExportTrimbleGuid" })
                {
                    PolygonLayer polygons = NewPolygon(form);
                    string file = Path.Combine(folder, item + "-paddocks.shp");
                    Export(form, item, file);
                    // The .prj is written beside the .shp with the same base name.
                    Assert.True(File.Exists(Path.ChangeExtension(file, ".prj")));
                    // Single fails unless the import yields exactly one layer.
                    var back = (PolygonLayer)Import(form, file).Single();
                    Assert.Equal(1, back.PolygonCount);
                    SameRing(Ring(polygons, 0), Ring(back, 0));
                    Assert.Equal("North paddock", back.GetPolygon(0).name);
                    Assert.Equal(Color.FromArgb(255, 0x12, 0x80, 0x40).ToArgb(), back.GetColour(0).ToArgb());
                    // Opacity is compared to six places.
                    Assert.Equal(128 / 255.0, back.GetPolygon(0).FillOpacity, 6);

                    PolylineLayer lines = NewLine(form);
                    file = Path.Combine(folder, item + "-lines.shp");
                    Export(form, item, file);
                    var lineBack = (PolylineLayer)Import(form, file).Single();
                    Assert.Equal(1, lineBack.PolylineCount);
                    SamePoints(Line(lines, 0), Line(lineBack, 0), false);
                    Assert.Equal("Main line", lineBack.GetName(0));
                    Assert.Equal(3f, lineBack.lineSize);
                    Assert.Equal(new DateTime(2021, 3, 4, 10, 20, 30), Line(lineBack, 0)[1].time);

                    PointLayer points = NewPoints(form);
                    file = Path.Combine(folder, item + "-troughs.shp");
                    Export(form, item, file);
                    var pointBack = (PointLayer)Import(form, file).Single();
                    SamePoints(AllPoints(points), AllPoints(pointBack));
                }
            });
        }

        [Fact]
        public void GpxHasPointsAsWaypointsAndPolygonsAsClosedTracks()
        {
            RunMainForm((form, folder) =>
            {
                PointLayer points = NewPoints(form);
                string file = Path.Combine(folder, "points.gpx");
                Export(form, "mnuLayerExportGPX", file);
                SamePoints(AllPoints(points), AllPoints((PointLayer)Import(form, file).Single()));

                PolygonLayer polygons = NewPolygon(form);
                file = Path.Combine(folder, "paddock.gpx");
                Export(form, "mnuLayerExportGPX", file);
                var track = (PolylineLayer)Import(form, file).Single();
                List<GisPoint> expected = Ring(polygons, 0);
                // A polygon exported as a track closes by repeating its first corner, so that
                // corner is appended to the expected list: four corners become five points.
                expected.Add(expected[0]);
                SamePoints(expected, Line(track, 0), false);
                Assert.Equal("North paddock", track.GetName(0));

                // A line is a track too.
                PolylineLayer line = NewLine(form);
                file = Path.Combine(folder, "line.gpx");
                Export(form, "mnuLayerExportGPX", file);
                var lineBack = (PolylineLayer)Import(form, file).Single();
                SamePoints(Line(line, 0), Line(lineBack, 0), false);
                Assert.Equal("Main line", lineBack.GetName(0));
            });
        }

        [Fact]
        public void AccentedNameThroughAShapefileAndAPointByGreenwichThroughGpxComeBack()
        {
            RunMainForm((form, folder) =>
            {
                var layer = (PointLayer)NewLayer(form, "menuNewPointLayer");
                // A non-ASCII name tests the shapefile's text encoding on both export and import.
                layer.Add(Pt(400010.25, 300020.5, 12.5, "Süd"));
                string file = Path.Combine(folder, "sud.shp");
                Export(form, "mnuLayerExportShapeEastNorth", file);
                Assert.Equal("Süd", ((PointLayer)Import(form, file).Single()).GetPoint(0).name);

                // 0.2 m east of Greenwich: a longitude under 1e-5 degrees.
                layer = (PointLayer)NewLayer(form, "menuNewPointLayer");
                DeviceInfo di = Field<DeviceInfo>(form, "di");
                // projectToGrid takes latitude first, so the point is built from this tiny
                // longitude, which the GPX export must write and read back exactly enough.
                GisPoint near = Functions.projectToGrid(51.4779, 0.000003, di.coordSystem, di.version);
                // The altitude is tiny as well; SamePoints compares it to three places, so it only
                // has to come back near zero, while the easting must match to a millimetre.
                layer.Add(Pt(near.Easting, near.Northing, 0.000002, "Meridian"));
                file = Path.Combine(folder, "meridian.gpx");
                Export(form, "mnuLayerExportGPX", file);
                SamePoints(AllPoints(layer), AllPoints((PointLayer)Import(form, file).Single()));
            });
        }

        // The DXF's (group code, value) pairs.
        private static List<KeyValuePair<int, string>> DxfGroups(string file)
        {
            string[] lines = File.ReadAllLines(file);
            var groups = new List<KeyValuePair<int, string>>();
            // Lines alternate between code and value, and both are trimmed so that padding does
            // not matter; the i + 1 bound ignores a trailing unpaired line.
            for (int i = 0; i + 1 < lines.Length; i += 2)
                groups.Add(new KeyValuePair<int, string>(int.Parse(lines[i].Trim()), lines[i + 1].Trim()));
            return groups;
        }

        // Each VERTEX's or POINT's x, y and z.
        private static List<double[]> DxfPositions(List<KeyValuePair<int, string>> groups)
        {
            var list = new List<double[]>();
            for (int i = 0; i < groups.Count; i++)
            {
                if (groups[i].Key == 0 && (groups[i].Value == "VERTEX" || groups[i].Value == "POINT"))
                {
                    double[] xyz = new double[3];
                    // The entity's groups are read up to the next code 0, which starts the
                    // following entity.
                    for (int j = i + 1; j < groups.Count && groups[j].Key != 0; j++)
                    {
                        if (groups[j].Key == 10 || groups[j].Key == 20 || groups[j].Key == 30)
                            xyz[groups[j].Key / 10 - 1] = double.Parse(groups[j].Value, CultureInfo.InvariantCulture);
                    }
                    list.Add(xyz);
                }
            }
            return list;
        }

        [Fact]
        public void DxfInLatLonEastingNorthingAndZeroedHoldsTheClosedPolygon()
        {
            RunMainForm((form, folder) =>
            {
                PolygonLayer polygons = NewPolygon(form);
                List<GisPoint> ring = Ring(polygons, 0);
                DeviceInfo di = Field<DeviceInfo>(form, "di");

                string en = Path.Combine(folder, "en.dxf"), zeroed = Path.Combine(folder, "zeroed.dxf"), latLon = Path.Combine(folder, "latlon.dxf");
                // All three files are exported from the same layer, one after another.
                Export(form, "mnuLayerExportDXFEast", en);
                Export(form, "menuLayerExportZeroedEN", zeroed);
                Export(form, "mnuLayerExportDXFLat", latLon);

                var groups = DxfGroups(en);
                // The last group must be EOF.
                Assert.Equal("EOF", groups.Last().Value);
                int polyline = groups.FindIndex(g => g.Key == 0 && g.Value == "POLYLINE");
                // The first code-70 group after POLYLINE holds its flags, which must be 9.
                Assert.Equal("9", groups.Skip(polyline).First(g => g.Key == 70).Value);
                List<double[]> xyz = DxfPositions(groups);
                // Exactly the four corners are present, with no repeated closing vertex.
                Assert.Equal(4, xyz.Count);
                for (int i = 0; i < 4; i++)
                    Assert.Equal(new[] { ring[i].Easting, ring[i].Northing, ring[i].Altitude }, xyz[i]);

                List<double[]> z = DxfPositions(DxfGroups(zeroed));
                for (int i = 0; i < 4; i++)
                    Assert.Equal(new[] { ring[i].Easting - 400000, ring[i].Northing - 300000, ring[i].Altitude }, z[i]);

                List<double[]> ll = DxfPositions(DxfGroups(latLon));
                for (int i = 0; i < 4; i++)
                {
                    // DXF x holds longitude and y holds latitude, so they are passed swapped to
                    // projectToGrid, which takes latitude first; the projected values are compared
                    // to a millimetre.
                    GisPoint back = Functions.projectToGrid(ll[i][1], ll[i][0], di.coordSystem, di.version);
                    Assert.Equal(ring[i].Easting, back.Easting, 3);
                    Assert.Equal(ring[i].Northing, back.Northing, 3);
                }
            });
        }

        [Fact]
        public void Tsc1InEastingNorthingAndLatLonImportsAsTheSamePoints()
        {
            RunMainForm((form, folder) =>
            {
                foreach (string item in new[] { "mnuLayerExportTSC1EN", "mnuLayerExportTSC1LatLon" })
                {
                    PointLayer points = NewPoints(form);
                    string file = Path.Combine(folder, item + "-points.tsc");
                    Export(form, item, file);
                    // Only the first imported layer is compared.
                    var back = (PointLayer)Import(form, file).First();
                    SamePoints(AllPoints(points), AllPoints(back));
                }

                // A line's corners, unnamed, come back numbered.
                PolylineLayer line = NewLine(form);
                string lineFile = Path.Combine(folder, "line.tsc");
                Export(form, "mnuLayerExportTSC1LatLon", lineFile);
                var corners = (PointLayer)Import(form, lineFile).First();
                SamePoints(Line(line, 0), AllPoints(corners), false);
                Assert.Equal(new[] { "1", "2", "3" }, AllPoints(corners).Select(p => p.name));
            });
        }

        [Fact]
        public void KmlImportsAsTheSamePolygonsLinesAndPoints()
        {
            RunMainForm((form, folder) =>
            {
                PolygonLayer polygons = NewPolygon(form);
                string file = Path.Combine(folder, "paddock.kml");
                Export(form, "mnuLayerExportGEDirect", file);
                var back = (PolygonLayer)Import(form, file).Single();
                SameRing(Ring(polygons, 0), Ring(back, 0));
                Assert.Equal("North paddock", back.GetPolygon(0).name);
                // The polygon's value of 7.5 and the layer's name both survive the KML round trip.
                Assert.Equal(7.5, back.GetPolygon(0).dValue);
                Assert.Equal(polygons.Name, back.Name);

                PolylineLayer line = NewLine(form);
                file = Path.Combine(folder, "line.kml");
                Export(form, "mnuLayerExportGEDirect", file);
                var lineBack = (PolylineLayer)Import(form, file).Single();
                SamePoints(Line(line, 0), Line(lineBack, 0), false);
                Assert.Equal("Main line", lineBack.GetName(0));

                PointLayer points = NewPoints(form);
                file = Path.Combine(folder, "points.kml");
                Export(form, "mnuLayerExportGEDirect", file);
                SamePoints(AllPoints(points), AllPoints((PointLayer)Import(form, file).Single()));
            });
        }

        [Fact]
        public void ImageOfTheViewHasItsSizeAndAWorldFileThatImports()
        {
            RunMainForm((form, folder) =>
            {
                NewPolygon(form);
                string file = Path.Combine(folder, "view.jpg");
                Export(form, "mnuFileSaveToImage", file);
                DeviceInfo di = Field<DeviceInfo>(form, "di");
                using (Image img = Image.FromFile(file))
                    Assert.Equal(new Size(di.view.Width, di.view.Height), img.Size);

                string[] world = File.ReadAllLines(Path.ChangeExtension(file, ".jgw"));
                // A world file has six lines, and the first is the ground width of one pixel.
                Assert.Equal(6, world.Length);
                double pixel = double.Parse(world[0], CultureInfo.InvariantCulture);
                // DisplayToCoord works in the renderer's single precision.
                Assert.InRange(pixel / (di.ZoomToWidth(di.zoom) / di.view.Width), 0.999, 1.001);

                var image = (ImageLayer)Import(form, Path.ChangeExtension(file, ".jgw")).Single();
                // The imported image spans the pixel width times the view width, compared to the
                // nearest whole unit.
                Assert.Equal(pixel * di.view.Width, image.GetBounds().Width, 0);
            });
        }
    }
}
