/*
 * Tests the main window's file import end to end. Each test writes input files to a temporary
 * folder and starts the main window with a new project through the harness. It then calls the
 * private ImportFile on the first farm node by reflection, and a callback answers modal dialogs by
 * setting controls and pressing the accept button. Results are read back as the farm's layers by
 * name or order. Positions are checked against Functions.projectToGrid under the form's own grid
 * and version. Some tests also save the project, reopen it and compare the layer list.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Aga.Controls.Tree;
using BitMiracle.LibTiff.Classic;
using GpsToolsNET;
using LorviRex;
using LorviRex.Layers;
using LorviRex.Tree;
using MapTools;
using TALVIDEX.Common;
using TALVIDEX.Common.GIS;
using Xunit;
using GisPoint = TALVIDEX.Common.GIS.Objects.Point;
using static Tests.MainFormHarness;
using static Tests.TestHelpers;

namespace Tests
{
    public class ImportTests
    {
        /// <summary>
        /// Private instance members of frmMain, reached through reflection.
        /// </summary>
        private const BindingFlags Hidden = BindingFlags.NonPublic | BindingFlags.Instance;

        // Runs the main window with a new project (see MainFormHarness.RunUi).
        private static void Run(Action<frmMain> job, Func<Form, bool> answer = null)
        {
            RunMainForm(form =>
            {
                // The new project gives the layer tree the farm node that Farm and Import use.
                Click(form, "mnuFileNewProject");
                job(form);
            }, answer);
        }

        // The dialogs ImportFile opens are confirmed with their own OK button.
        private static bool Accept(Form dialog)
        {
            // A dialog with no accept button, or a disabled one, is not confirmed, and the
            // callback reports false.
            if (dialog.AcceptButton == null || !((Control)dialog.AcceptButton).Enabled)
                return false;
            dialog.AcceptButton.PerformClick();
            return true;
        }

        private static LayerTreeNode Farm(frmMain form)
        {
            // The first top-level node of the layer tree is taken as the farm that imports go
            // into.
            return (LayerTreeNode)Field<TreeModel>(form, "layerModel").Nodes[0];
        }

        private static void Import(frmMain form, string file)
        {
            try
            {
                // ImportFile is private, so it is invoked by reflection with the farm node and the
                // file path.
                typeof(frmMain).GetMethod("ImportFile", Hidden).Invoke(form, new object[] { Farm(form), file });
            }
            catch (TargetInvocationException ex)
            {
                // Reflection wraps anything the import throws; the inner exception is rethrown so
                // a test fails with the real error.
                throw ex.InnerException;
            }
        }

        // The farm's layers by name.
        private static Dictionary<string, Layer> Layers(frmMain form)
        {
            // ToDictionary throws on a repeated layer name, so each test's files must give
            // distinct layer names.
            return Farm(form).Nodes.Cast<LayerTreeNode>().ToDictionary(n => n.Layer.Name, n => n.Layer);
        }

        // The farm's layers after saving the project and opening it again.
        private static List<string> SavedAndOpened(frmMain form, string folder)
        {
            string file = Path.Combine(folder, "farm.wml");
            // Presetting the save dialog's file name makes Save As write there; OpenProject then
            // reloads that file into the same form.
            Field<SaveFileDialog>(form, "saveDlg").FileName = file;
            Field<ToolStripMenuItem>(form, "mnuFileSaveAs").PerformClick();
            typeof(frmMain).GetMethod("OpenProject").Invoke(form, new object[] { file });
            // Each layer becomes its type name and layer name in tree order, so a reload that
            // changes a type or the order fails the comparison.
            return Farm(form).Nodes.Cast<LayerTreeNode>().Select(n => n.Layer.LayerType + " " + n.Layer.Name).ToList();
        }

        private static void NewZealand(frmMain form)
        {
            // Imported latitudes and longitudes are projected onto NZTM.
            Field<DeviceInfo>(form, "di").coordSystem = new CoordinateSystem(Datum.NZGD_2000, Grid.NZTM, "");
        }

        private static void AssertAt(frmMain form, double lat, double lon, GisPoint pt)
        {
            DeviceInfo di = Field<DeviceInfo>(form, "di");
            // The expected position uses the form's own grid and version, and agreement is checked
            // to two decimal places of a metre.
            GisPoint expected = Functions.projectToGrid(lat, lon, di.coordSystem, di.version);
            Assert.Equal(expected.Easting, pt.Easting, 2);
            Assert.Equal(expected.Northing, pt.Northing, 2);
        }

        private static List<GisPoint> LinePoints(PolylineLayer layer, int line)
        {
            // A polyline stores indices into its layer's point list, and they are turned back into
            // points here.
            return layer.GetPolyline(line).points.Select(i => layer.GetPoint(i)).ToList();
        }

        private static void WriteShapefile(string path, ShapeLib.ShapeType type, double[][] xs, double[][] ys, string[] fields, object[][] rows)
        {
            IntPtr shp = ShapeLib.SHPCreate(path, type);
            IntPtr dbf = ShapeLib.DBFCreate(Path.ChangeExtension(path, ".dbf"));
            // Column types follow the first row: text columns are as wide as the longest value,
            // and number columns are 12 wide with 3 decimals.
            for (int f = 0; f < fields.Length; f++)
            {
                // A text column is as wide as its longest value.
                if (rows[0][f] is string)
                    ShapeLib.DBFAddField(dbf, fields[f], ShapeLib.DBFFieldType.FTString, rows.Max(r => ((string)r[f]).Length), 0);
                else
                    ShapeLib.DBFAddField(dbf, fields[f], ShapeLib.DBFFieldType.FTDouble, 12, 3);
            }
            for (int i = 0; i < xs.Length; i++)
            {
                // One single-part shape per record, built from that record's x and y arrays.
                IntPtr obj = ShapeLib.SHPCreateSimpleObject(type, xs[i].Length, xs[i], ys[i], null);
                // An index of -1 appends the shape as a new record.
                ShapeLib.SHPWriteObject(shp, -1, obj);
                ShapeLib.SHPDestroyObject(obj);
                // Attribute row i belongs to shape i.
                for (int f = 0; f < fields.Length; f++)
                {
                    if (rows[i][f] is string)
                        ShapeLib.DBFWriteStringAttribute(dbf, i, f, (string)rows[i][f]);
                    else
                        ShapeLib.DBFWriteDoubleAttribute(dbf, i, f, (double)rows[i][f]);
                }
            }
            // Closing writes both files out before the import reads them.
            ShapeLib.SHPClose(shp);
            ShapeLib.DBFClose(dbf);
        }

        [Fact]
        public void ShapefilesOfPointsLinesAndPolygonsBecomeTheirLayersWithTheirAttributes()
        {
            string folder = NewTempDir();
            string pts = Path.Combine(folder, "bores.shp"), lines = Path.Combine(folder, "pipes.shp"), polys = Path.Combine(folder, "paddocks.shp");
            // Two points in longitude and latitude, each with a name and a sprinkler symbol.
            WriteShapefile(pts, ShapeLib.ShapeType.Point, new[] { new[] { 172.5 }, new[] { 172.51 } }, new[] { new[] { -43.5 }, new[] { -43.49 } },
                new[] { "name", "Symbol" }, new[] { new object[] { "Bore 1", "sprinkler" }, new object[] { "Bore 2", "sprinkler" } });
            // One line of three vertices with a hexadecimal colour.
            WriteShapefile(lines, ShapeLib.ShapeType.Arc, new[] { new[] { 172.5, 172.51, 172.52 } }, new[] { new[] { -43.5, -43.49, -43.5 } },
                new[] { "text", "Color" }, new[] { new object[] { "Main", "#123456" } });
            // The second ring runs anticlockwise, a hole: left out unless holes are asked for.
            WriteShapefile(polys, ShapeLib.ShapeType.Polygon,
                new[] { new[] { 172.5, 172.5, 172.51, 172.51, 172.5 }, new[] { 172.502, 172.508, 172.508, 172.502 } },
                new[] { new[] { -43.5, -43.49, -43.49, -43.5, -43.5 }, new[] { -43.498, -43.498, -43.492, -43.498 } },
                new[] { "text", "DEPTH" }, new[] { new object[] { "North", 12.5 }, new object[] { "Hole", 3.0 } });

            Dictionary<string, Layer> layers = null;
            Run(form =>
            {
                NewZealand(form);
                Import(form, pts);
                Import(form, lines);
                Import(form, polys);
                layers = Layers(form);

                // Each layer is named after the file, with the kind of shape in brackets.
                var p = (PointLayer)layers["bores (points)"];
                Assert.Equal(2, p.PointCount);
                // Index 1 is the second record, at -43.49, 172.51.
                AssertAt(form, -43.49, 172.51, p.GetPoint(1));
                Assert.Equal("Bore 2", p.GetPoint(1).name);
                // Sprinkler symbols with no Color column take the default sprinkler style.
                Assert.Equal(PointLayer.styles.SprinklerGreen, p.style);

                var l = (PolylineLayer)layers["pipes (Polylines)"];
                Assert.Equal(1, l.PolylineCount);
                List<GisPoint> line = LinePoints(l, 0);
                Assert.Equal(3, line.Count);
                AssertAt(form, -43.49, 172.51, line[1]);
                Assert.Equal("Main", l.GetName(0));
                // The Color text #123456 becomes red 0x12, green 0x34 and blue 0x56.
                Assert.Equal(Color.FromArgb(0x12, 0x34, 0x56).ToArgb(), l.GetPolyline(0).lineColor.ToArgb());

                var pg = (PolygonLayer)layers["paddocks (Polygons)"];
                // Only the outer ring, North, becomes a polygon.
                Assert.Equal(1, pg.PolygonCount);
                Assert.Equal("North", pg.GetPolygon(0).name);
                // dValue comes from the DEPTH column picked in the dialog below.
                Assert.Equal(12.5, pg.GetPolygon(0).dValue, 6);
                // Point 2 of the outline is its third vertex, at 172.51, -43.49.
                AssertAt(form, -43.49, 172.51, pg.GetPoint(pg.GetPolygon(0).points[2]));
            }, dialog =>
            {
                // The depth attribute is picked in the dialog, as the user would.
                ComboBox depth = dialog.Controls.OfType<ComboBox>().FirstOrDefault(c => c.Name == "cbVRIApp");
                if (depth != null && depth.Enabled)
                    depth.SelectedItem = "DEPTH";
                // Only the shapefile dialog is confirmed.
                return dialog is frmImportShape && Accept(dialog);
            });
            // One layer per shapefile.
            Assert.Equal(3, layers.Count);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void GpsLoggerFilesBecomeMarkerAndChainLayersAndOtherCsvGoesThroughTheColumnDialog()
        {
            string folder = NewTempDir();
            string log = Path.Combine(folder, "walk.log"), csv = Path.Combine(folder, "troughs.csv");
            // preident, ident, ddmm.mmm, N|S, dddmm.mmm, E|W, altitude: 4330.6 S is -43.51.
            File.WriteAllText(log, "0,133,4330.000,S,17230.000,E,10\r\n0,133,4330.600,S,17230.600,E,11\r\n129,0,4331.200,S,17231.200,E,12\r\n"
                + "149,0,4331.800,S,17231.800,E,13\r\n0,1,4332.400,S,17232.400,E,14\r\n0,1,4333.000,S,17233.000,E,15\r\n");
            // The dialog callback below sets only the altitude and name columns of this CSV.
            File.WriteAllText(csv, "lon,lat,alt,name\n172.5,-43.5,10,T1\n172.51,-43.49,11,T2\n172.52,-43.48,12,T3\n");

            Dictionary<string, Layer> layers = null;
            Run(form =>
            {
                NewZealand(form);
                Import(form, log);
                Import(form, csv);
                layers = Layers(form);

                // The two water records (ident 133) make one two-point line, alongside a two-point
                // waterPoints layer.
                var water = (PolylineLayer)layers["walk.log waterLines"];
                Assert.Equal(1, water.PolylineCount);
                // The file is read from its end: the chain starts at the later point.
                AssertAt(form, -43.51, 172.51, LinePoints(water, 0)[0]);
                AssertAt(form, -43.5, 172.5, LinePoints(water, 0)[1]);
                Assert.Equal(2, ((PointLayer)layers["walk.log waterPoints"]).PointCount);
                Assert.Equal(2, ((PointLayer)layers["walk.log fencePoints"]).PointCount);
                Assert.Equal(1, ((PolylineLayer)layers["walk.log fenceLines"]).PolylineCount);
                // The records with preident 129 and 149 each give a one-point layer. 4331.200 S is
                // -43.52 for Gate, and 4331.800 S is -43.53 for Trough.
                AssertAt(form, -43.52, 172.52, ((PointLayer)layers["walk.log Gate"]).GetPoint(0));
                AssertAt(form, -43.53, 172.53, ((PointLayer)layers["walk.log Trough"]).GetPoint(0));

                var troughs = (PointLayer)layers["troughs.csv"];
                Assert.Equal(3, troughs.PointCount);
                AssertAt(form, -43.49, 172.51, troughs.GetPoint(1));
                Assert.Equal("T2", troughs.GetPoint(1).name);
                // Altitude 11 comes from the alt column of the second row.
                Assert.Equal(11, troughs.GetPoint(1).Altitude);
            }, dialog =>
            {
                // The altitude and name columns are picked in the dialog, as the user would.
                foreach (ComboBox column in dialog.Controls.OfType<ComboBox>().Where(c => c.Name == "cbAlt" || c.Name == "cbName"))
                    column.SelectedItem = column.Name == "cbAlt" ? "alt" : "name";
                // Only the CSV column dialog is confirmed.
                return dialog is frmCustomCSV && Accept(dialog);
            });
            // Six layers come from the log (water and fence points and lines, Gate, Trough) and
            // one comes from the CSV.
            Assert.Equal(7, layers.Count);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void GpsLoggerChainsKeepEachPointWithItsOwnAltitudeAndSingleDigitDegrees()
        {
            string folder = NewTempDir();
            string log = Path.Combine(folder, "walk.log");
            // Three points in each chain (water, bush, track, building, fence), at 7d30'-7d32' N,
            // 80d30'-80d34' E: 0730.000,N is 7.5, 08030.000,E is 80.5.
            int[] idents = { 133, 132, 131, 130, 1 };
            string text = "";
            for (int c = 0; c < idents.Length; c++)
                for (int k = 0; k < 3; k++)
                    text += "0," + idents[c] + ",07" + (30 + k) + ".000,N,080" + (30 + c) + ".000,E," + (10 * c + k) + "\r\n";
            File.WriteAllText(log, text);

            Run(form =>
            {
                // A WGS84 UTM north grid for points north of the equator.
                Field<DeviceInfo>(form, "di").coordSystem = new CoordinateSystem(Datum.WGS84, Grid.UTM_NORTH, "");
                Import(form, log);
                Dictionary<string, Layer> layers = Layers(form);
                string[] chains = { "water", "bush", "track", "building", "fence" };
                for (int c = 0; c < chains.Length; c++)
                {
                    // The file is read from its end: the chain runs from the last point to the first.
                    List<GisPoint> line = LinePoints((PolylineLayer)layers["walk.log " + chains[c] + "Lines"], 0);
                    Assert.Equal(3, line.Count);
                    for (int k = 0; k < 3; k++)
                    {
                        // line[k] is file point 2 - k, so for k 0 it is the last point written, at
                        // latitude 7.5 + 2/60.
                        AssertAt(form, 7.5 + (2 - k) / 60.0, 80.5 + c / 60.0, line[k]);
                        // Each point keeps its own altitude, 10c + 2 - k.
                        Assert.Equal(10 * c + 2 - k, line[k].Altitude);
                    }
                }
            });
            Directory.Delete(folder, true);
        }

        [Fact]
        public void GpxDgpTscAndKmlBecomeLayersInTheProjectGridAndAreSavedWithIt()
        {
            string folder = NewTempDir();
            string gpx = Path.Combine(folder, "trip.gpx"), dgp = Path.Combine(folder, "log.dgp"), tsc = Path.Combine(folder, "survey.tsc"), kml = Path.Combine(folder, "farm.kml");
            File.WriteAllText(gpx, "<?xml version=\"1.0\"?>\n<gpx version=\"1.1\" creator=\"test\" xmlns=\"http://www.topografix.com/GPX/1/1\">\n"
                + "<wpt lat=\"-43.5\" lon=\"172.5\"><ele>12</ele><name>Gate (north)</name></wpt>\n<wpt lat=\"-43.49\" lon=\"172.51\"><name>Shed</name></wpt>\n"
                + "<trk><name>Walk</name><trkseg><trkpt lat=\"-43.5\" lon=\"172.5\"/><trkpt lat=\"-43.49\" lon=\"172.51\"/><trkpt lat=\"-43.48\" lon=\"172.52\"/></trkseg></trk>\n</gpx>\n");
            // Two rows of date, time, latitude, longitude and altitude; the second time's 60
            // seconds carries over to the next minute.
            File.WriteAllText(dgp, "Date,Time,Lat,Lon,Alt,a,b,c,d\n03/14/2024,10:20:30,-43.5,172.5,10,0,0,0,0\n03/14/2024,10:20:60,-43.49,172.51,11,0,0,0,0\n");
            // A blank line between the points is passed over.
            File.WriteAllText(tsc, "P1,172 30 0 E,43 30 0 S,10\n\nP2,172.51,-43.49,Shed,11\n");
            // One Document named Farm holds a point, two line strings (one without altitudes) and
            // a polygon whose address text is 7.5.
            File.WriteAllText(kml, "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\n<kml xmlns=\"http://www.opengis.net/kml/2.2\"><Document><name>Farm</name>\n"
                + "<Placemark><name>Pump</name><Point><coordinates>172.5,-43.5,0</coordinates></Point></Placemark>\n"
                + "<Placemark><name>Race</name><LineString><coordinates>172.5,-43.5,0 172.51,-43.49,0</coordinates></LineString></Placemark>\n"
                + "<Placemark><name>Fence</name><LineString><coordinates>172.5,-43.5 172.51,-43.49</coordinates></LineString></Placemark>\n"
                + "<Placemark><name>Block</name><address>7.5</address><Polygon><outerBoundaryIs><LinearRing><coordinates>172.5,-43.5,0 172.5,-43.49,0 172.51,-43.49,0 172.5,-43.5,0</coordinates></LinearRing></outerBoundaryIs></Polygon></Placemark>\n"
                + "</Document></kml>\n");

            List<string> reopened = null;
            Run(form =>
            {
                NewZealand(form);
                foreach (string file in new[] { gpx, dgp, tsc, kml })
                    Import(form, file);
                // Layers come in the order they were added across the four imports.
                var farm = Farm(form).Nodes.Cast<LayerTreeNode>().Select(n => n.Layer).ToList();

                var wpts = (PointLayer)farm[0];
                Assert.Equal("trip Wpts", wpts.Name);
                Assert.Equal(2, wpts.PointCount);
                Assert.Equal("Gate north", wpts.GetPoint(0).name);
                AssertAt(form, -43.5, 172.5, wpts.GetPoint(0));
                var trks = (PolylineLayer)farm[1];
                // Tracks are named after the file, with Trks_ and the track's index.
                Assert.Equal("trip Trks_0", trks.Name);
                Assert.Equal(3, LinePoints(trks, 0).Count);
                AssertAt(form, -43.48, 172.52, LinePoints(trks, 0)[2]);

                var dgpPoints = (PointLayer)farm[2];
                Assert.Equal("log.dgp Points", dgpPoints.Name);
                Assert.Equal(2, dgpPoints.PointCount);
                Assert.Equal(new DateTime(2024, 3, 14, 10, 21, 0), dgpPoints.GetPoint(1).time);
                AssertAt(form, -43.49, 172.51, dgpPoints.GetPoint(1));

                var tscPoints = (PointLayer)farm[3];
                Assert.Equal("survey.tsc Points", tscPoints.Name);
                Assert.Equal(2, tscPoints.PointCount);
                AssertAt(form, -43.5, 172.5, tscPoints.GetPoint(0));
                Assert.Equal("Shed", tscPoints.GetPoint(1).name);
                Assert.Equal(11, tscPoints.GetPoint(1).Altitude);
                // The .tsc also gives a TrackLine through both of its points.
                Assert.Equal(2, LinePoints((PolylineLayer)farm[4], 0).Count);

                // All three KML layers take the Document's name.
                Assert.Equal(new[] { "Farm", "Farm", "Farm" }, farm.Skip(5).Select(l => l.Name));
                AssertAt(form, -43.5, 172.5, ((PointLayer)farm[5]).GetPoint(0));
                Assert.Equal(2, LinePoints((PolylineLayer)farm[6], 0).Count);
                // Tuples without an altitude (lon,lat) are points too.
                AssertAt(form, -43.49, 172.51, LinePoints((PolylineLayer)farm[6], 1)[1]);
                var block = (PolygonLayer)farm[7];
                // The Placemark's address text becomes the polygon's value.
                Assert.Equal(7.5, block.GetPolygon(0).dValue);
                AssertAt(form, -43.49, 172.51, block.GetPoint(block.GetPolygon(0).points[2]));

                reopened = SavedAndOpened(form, folder);
            }, Accept);
            // Layer type and order survive the save and reopen.
            Assert.Equal(new[] { "PointLayer trip Wpts", "PolylineLayer trip Trks_0", "PointLayer log.dgp Points", "PointLayer survey.tsc Points", "PolylineLayer survey.tsc TrackLine",
                "PointLayer Farm", "PolylineLayer Farm", "PolygonLayer Farm" }, reopened);
            Directory.Delete(folder, true);
        }

        /// <summary>
        /// The extender installed before WriteTiff ran; GeoTiffTags chains to it, and WriteTiff
        /// puts it back afterwards.
        /// </summary>
        private static Tiff.TiffExtendProc parentExtender;

        private static void GeoTiffTags(Tiff tif)
        {
            // Declares the three GeoTIFF tags as custom fields of variable count, so LibTiff
            // accepts them in SetField.
            TiffFieldInfo[] info =
            {
                new TiffFieldInfo((TiffTag)33550, -1, -1, TiffType.DOUBLE, FieldBit.Custom, false, true, "ModelPixelScale"),
                new TiffFieldInfo((TiffTag)33922, -1, -1, TiffType.DOUBLE, FieldBit.Custom, false, true, "ModelTiepoint"),
                new TiffFieldInfo((TiffTag)34735, -1, -1, TiffType.SHORT, FieldBit.Custom, false, true, "GeoKeyDirectory"),
            };
            tif.MergeFieldInfo(info, info.Length);
            // Calls the earlier extender so its own tag definitions still apply.
            if (parentExtender != null)
                parentExtender(tif);
        }

        // A 4 x 2 RGB TIFF; with geo, placed by GeoTIFF tags: 2 m pixels, pixel (1, 1) at 2002, 6998.
        private static void WriteTiff(string path, bool geo)
        {
            // Installed before Tiff.Open, since tag extenders take effect when a file is opened.
            parentExtender = Tiff.SetTagExtender(GeoTiffTags);
            try
            {
                using (Tiff tif = Tiff.Open(path, "w"))
                {
                    tif.SetField(TiffTag.IMAGEWIDTH, 4);
                    tif.SetField(TiffTag.IMAGELENGTH, 2);
                    tif.SetField(TiffTag.SAMPLESPERPIXEL, 3);
                    tif.SetField(TiffTag.BITSPERSAMPLE, 8);
                    tif.SetField(TiffTag.PHOTOMETRIC, Photometric.RGB);
                    tif.SetField(TiffTag.PLANARCONFIG, PlanarConfig.CONTIG);
                    // Both rows go in one strip.
                    tif.SetField(TiffTag.ROWSPERSTRIP, 2);
                    if (geo)
                    {
                        // 2 m per pixel in x and in y.
                        tif.SetField((TiffTag)33550, 3, new double[] { 2, 2, 0 });
                        // Ties raster (1, 1) to model (2002, 6998), so pixel corner (0, 0) is at
                        // 2000, 7000. The far corner is then at 2000 + 4 * 2 = 2008 and 7000 - 2 *
                        // 2 = 6996.
                        tif.SetField((TiffTag)33922, 6, new double[] { 1, 1, 0, 2002, 6998, 0 });
                        // A key directory header with a key count of 0.
                        tif.SetField((TiffTag)34735, 4, new short[] { 1, 1, 0, 0 });
                    }
                    for (int row = 0; row < 2; row++)
                        tif.WriteScanline(Enumerable.Repeat((byte)200, 12).ToArray(), row);
                }
            }
            finally
            {
                // Restored even when writing fails, so later TIFF use in the process sees the
                // earlier extender.
                Tiff.SetTagExtender(parentExtender);
            }
        }

        [Fact]
        public void WorldFilesAndGeoTiffPlaceTheirImagesAndOnlyImagesComeInAtLevelThree()
        {
            string folder = NewTempDir();
            using (var bmp = new Bitmap(4, 2))
                bmp.Save(Path.Combine(folder, "Photo.jpg"), ImageFormat.Jpeg);
            // Pixel 2 m wide, 2 m high; the centre of the top-left pixel at 1001, 4999.
            string world = "2\n0\n0\n-2\n1001\n4999\n";
            // The top-left pixel centre at 1001, 4999, less half a 2 m pixel, puts the image
            // corner at 1000, 5000. 4 by 2 pixels then put the far corner at 1008, 4996.
            File.WriteAllText(Path.Combine(folder, "Photo.jgw"), world);
            File.WriteAllText(Path.Combine(folder, "aerial.jpw"), world);
            File.Copy(Path.Combine(folder, "Photo.jpg"), Path.Combine(folder, "aerial.jpg"));
            WriteTiff(Path.Combine(folder, "scan.tif"), false);
            File.WriteAllText(Path.Combine(folder, "scan.tfw"), world);
            WriteTiff(Path.Combine(folder, "geo.tif"), true);
            // A GPX file, which must not become a layer at registration level 3.
            File.WriteAllText(Path.Combine(folder, "other.gpx"), "<gpx xmlns=\"http://www.topografix.com/GPX/1/1\"><wpt lat=\"-43.5\" lon=\"172.5\"/></gpx>");

            Dictionary<string, Layer> layers = null;
            Run(form =>
            {
                DeviceInfo di = Field<DeviceInfo>(form, "di");
                // regLevel is set to 3 by reflection, the level at which only images are imported.
                typeof(DeviceInfo).GetProperty("regLevel").SetValue(di, 3);
                // The world files themselves and the GeoTIFF are passed to ImportFile, not the
                // JPEG and plain TIFF images.
                foreach (string name in new[] { "Photo.jgw", "aerial.jpw", "scan.tfw", "geo.tif", "other.gpx" })
                    Import(form, Path.Combine(folder, name));
                layers = Layers(form);
            });
            // Each image layer takes the image's base name, and other.gpx adds no layer.
            Assert.Equal(new[] { "Photo", "aerial", "scan", "geo" }, layers.Keys);
            foreach (string name in new[] { "Photo", "aerial", "scan" })
            {
                Assert.Equal(new[] { 1000.0, 5000.0, 1008.0, 4996.0 }, new[] { layers[name].GetPoint(0).Easting, layers[name].GetPoint(0).Northing, layers[name].GetPoint(1).Easting, layers[name].GetPoint(1).Northing });
                Assert.Equal("4 x 2", ((ImageLayer)layers[name]).ImageSize);
            }
            Layer geoLayer = layers["geo"];
            Assert.Equal(new[] { 2000.0, 7000.0, 2008.0, 6996.0 }, new[] { geoLayer.GetPoint(0).Easting, geoLayer.GetPoint(0).Northing, geoLayer.GetPoint(1).Easting, geoLayer.GetPoint(1).Northing });
            Directory.Delete(folder, true);
        }

        // A plan of two square features, in degrees as plan.geojson holds them: an applied one of
        // 5 mm and a void one.
        private static void WritePlan(string folder)
        {
            Directory.CreateDirectory(folder);
            // A is an Allow feature of depth 5, and B is a Void feature that also carries depth 5.
            File.WriteAllText(Path.Combine(folder, "plan.geojson"), "{\"type\":\"FeatureCollection\",\"properties\":{\"plan_type\":\"FullVRI\",\"max_depth\":5},\"features\":["
                + "{\"type\":\"Feature\",\"geometry\":{\"type\":\"Polygon\",\"coordinates\":[[[147.3,-35.1,0],[147.3,-35.09,0],[147.31,-35.09,0],[147.31,-35.1,0],[147.3,-35.1,0]]]},\"properties\":{\"type\":\"Allow\",\"name\":\"A\",\"application_depth\":5,\"application_percent\":0}},"
                + "{\"type\":\"Feature\",\"geometry\":{\"type\":\"Polygon\",\"coordinates\":[[[147.31,-35.1,0],[147.31,-35.09,0],[147.32,-35.09,0],[147.32,-35.1,0],[147.31,-35.1,0]]]},\"properties\":{\"type\":\"Void\",\"name\":\"B\",\"application_depth\":5,\"application_percent\":0}}]}");
        }

        [Fact]
        public void GeoJsonPlansAndVriFilesBecomePolygonLayersOfTheirRatesAndAreSavedWithTheProject()
        {
            string folder = NewTempDir();
            WritePlan(Path.Combine(folder, "plan"));
            // A .vri is the plan folder zipped, its first byte overwritten, as the plan upload
            // form saves it.
            string vri = Path.Combine(folder, "North.vri");
            // Zips the plan folder to North.vri.
            Assert.True(Utilities.ZipDirectory(Path.Combine(folder, "plan"), vri, ""));
            using (var stream = File.Open(vri, FileMode.Open))
                stream.WriteByte(81);

            List<string> reopened = null;
            Run(form =>
            {
                // The plan's own grid (MGA south, the zone of its centre) is the project's here.
                Field<DeviceInfo>(form, "di").coordSystem = new CoordinateSystem(Datum.GDA94, Grid.MGAS, "55");
                Import(form, Path.Combine(folder, "plan", "plan.geojson"));
                Import(form, vri);
                // Both layers, one from the GeoJSON and one from the .vri, hold the two squares
                // with A's depth of 5.
                foreach (LayerTreeNode nd in Farm(form).Nodes)
                {
                    var layer = (PolygonLayer)nd.Layer;
                    Assert.Equal(2, layer.PolygonCount);
                    Assert.Equal(5, layer.GetPolygon(0).dValue);
                    // Point 2 of A is its third corner, at 147.31, -35.09.
                    AssertAt(form, -35.09, 147.31, layer.GetPoint(layer.GetPolygon(0).points[2]));
                }
                // Through the .vri, the Void feature takes -10 as its value, while the GeoJSON
                // import keeps its stated depth of 5.
                Assert.Equal(-10, ((PolygonLayer)Layers(form)["North.vri"]).GetPolygon(1).dValue);
                Assert.Equal(5, ((PolygonLayer)Layers(form)["plan.geojson"]).GetPolygon(1).dValue);
                reopened = SavedAndOpened(form, folder);
            }, Accept);
            Assert.Equal(new[] { "PolygonLayer plan.geojson", "PolygonLayer North.vri" }, reopened);
            Directory.Delete(folder, true);
        }

        [Fact]
        public void ControllerLogGivesTheBPositionsAndTheNodesReportedOff()
        {
            string folder = NewTempDir();
            string vrl = Path.Combine(folder, "pivot.vrl");
            // Lines as the controller's LoggingTraceListener writes them.
            var listener = new LoggingTraceListener(vrl, LoggingTraceListener.LogLevel.Debug);
            // Five log lines: an AB position with B east of A, a node status line, then a second
            // AB position with B north of A.
            listener.WriteLine("Mode:Auto Speed:1.0/2 Mode:Run Direction:Forward");
            listener.WriteLine("New ABpos: AE:1000 AN:5000 BE:1100 BN:5000");
            listener.WriteLine("State:Running Nodes:3");
            listener.WriteLine("Nd 1: Y, Nd 2: N, Nd 3: N, ");
            listener.WriteLine("New ABpos: AE:1000 AN:5000 BE:1000 BN:5100");
            listener.Dispose();

            Dictionary<string, Layer> layers = null;
            Run(form =>
            {
                Import(form, vrl);
                layers = Layers(form);
            });
            // One B point per AB position line.
            var b = (PointLayer)layers["pivot.vrl B Points"];
            Assert.Equal(2, b.PointCount);
            Assert.Equal(new[] { 1100.0, 5000.0 }, new[] { b.GetPoint(0).Easting, b.GetPoint(0).Northing });
            Assert.StartsWith("3 ", b.GetPoint(1).name);
            // Without an irrigator layer the nodes are 10 m apart from A towards B.
            var bad = (PointLayer)layers["pivot.vrlbad Nodes"];
            // Node n lies n * 10 m from A along the AB direction read before the status line. With
            // A at easting 1000 and B to the east, nodes 2 and 3, marked N, sit at 1020 and 1030.
            Assert.Equal(new[] { 1020.0, 1030.0 }, Enumerable.Range(0, bad.PointCount).Select(i => Math.Round(bad.GetPoint(i).Easting, 6)));
            var good = (PointLayer)layers["pivot.vrlGood Nodes"];
            // Node 1, marked Y, is the only good node, at 1010.
            Assert.Equal(new[] { 1010.0 }, Enumerable.Range(0, good.PointCount).Select(i => Math.Round(good.GetPoint(i).Easting, 6)));
            Directory.Delete(folder, true);
        }

        [Fact]
        public void FileImportToolbarButtonAndMapDropImportIntoTheSelectedFarm()
        {
            string folder = NewTempDir();
            // Three .tsc files of one point each.
            string[] files = Enumerable.Range(1, 3).Select(i => Path.Combine(folder, "pts" + i + ".tsc")).ToArray();
            foreach (string file in files)
                File.WriteAllText(file, "P1,172.5,-43.5,10\n");

            List<string> names = null;
            Run(form =>
            {
                NewZealand(form);
                // Adds a second farm, which the imports below are expected to go into.
                Field<ToolStripMenuItem>(form, "menuNewFarm").PerformClick();
                Field<OpenFileDialog>(form, "openDlg").FileName = files[0];
                // Imports through the menu and then the toolbar button, each using the preset
                // open-dialog file name.
                Field<ToolStripMenuItem>(form, "mnuFileImportPts").PerformClick();
                Field<OpenFileDialog>(form, "openDlg").FileName = files[1];
                Field<ToolStripButton>(form, "tsImport").PerformClick();
                var drop = new DragEventArgs(new DataObject(DataFormats.FileDrop, new[] { files[2] }), 0, 0, 0, DragDropEffects.Copy, DragDropEffects.Copy);
                // A file drop is sent to the map panel's private drag-drop handler.
                typeof(frmMain).GetMethod("panel1_DragDrop", Hidden).Invoke(form, new object[] { form, drop });
                var farms = Field<TreeModel>(form, "layerModel").Nodes.Cast<LayerTreeNode>().ToList();
                // The first farm gets nothing.
                Assert.Empty(farms[0].Nodes);
                names = farms[1].Nodes.Cast<LayerTreeNode>().Select(n => n.Layer.Name).ToList();
            }, Accept);
            // Each file gives a Points and a TrackLine layer, in import order.
            Assert.Equal(new[] { "pts1.tsc Points", "pts1.tsc TrackLine", "pts2.tsc Points", "pts2.tsc TrackLine", "pts3.tsc Points", "pts3.tsc TrackLine" }, names);
            Directory.Delete(folder, true);
        }
    }
}
