using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;
using MapTools;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.Localiser;
using LorviRex.Layers;
using Color = System.Drawing.Color;
using Point = TALVIDEX.Common.GIS.Objects.Point;

namespace LorviRex
{
    /// <summary>
    /// Exporting layers and the view. Each layer format is written the way ImportFile (and
    /// RecursiveAddKML) reads it back: shapefiles with the attribute columns it looks for, GPX
    /// through the layers' own writers, TSC1 as its "name,x,y,altitude" lines, KML through the
    /// KMLImport classes. DXF (no importer) is written as R12 POINT and POLYLINE entities.
    /// </summary>
    public partial class frmMain : Form
    {
        /// <summary>
        /// One feature of the layer being exported: its points (a polygon's ring not closed),
        /// name, the colour and opacity it is drawn in, and its value (a polygon's rate).
        /// </summary>
        private class ExportFeature
        {
            public Point[] points;
            public string name = "";
            public Color colour = Color.Empty;
            public double opacity = 1.0;
            public double value;
        }

        private static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

        #region Menu

        private void mnuLayerExportShapefile_Click(object sender, EventArgs e)
        {
            mnuLayerExportShapefile.ShowDropDown();
        }

        private void mnuLayerExportShapeLatLong_Click(object sender, EventArgs e)
        {
            string path = AskExportFile(Localisation.frmMain_Shapefile, "shp");
            if (path != null)
                WriteShapefile(path, true);
        }

        private void mnuLayerExportShapeEastNorth_Click(object sender, EventArgs e)
        {
            string path = AskExportFile(Localisation.frmMain_Shapefile, "shp");
            if (path != null)
                WriteShapefile(path, false);
        }

        private void mnuLayerExportGPX_Click_1(object sender, EventArgs e)
        {
            string path = AskExportFile(Localisation.frmMain_GPX, "gpx");
            if (path == null)
                return;
            if (currentLayer is PointLayer)
                ((PointLayer)currentLayer).ExportGPX(path);
            else if (currentLayer is PolylineLayer)
                ((PolylineLayer)currentLayer).ExportGPX(path);
            else
                ((PolygonLayer)currentLayer).ExportGPX(path);
        }

        private void mnuLayerExportDXFLat_Click(object sender, EventArgs e)
        {
            string path = AskExportFile(Localisation.frmMain_DXFFile, "dxf");
            if (path != null)
                WriteDxf(path, LatLon);
        }

        private void mnuLayerExportDXFEast_Click(object sender, EventArgs e)
        {
            string path = AskExportFile(Localisation.frmMain_EastingNorthingDXFFile, "dxf");
            if (path != null)
                WriteDxf(path, p => new[] { p.Easting, p.Northing });
        }

        /// <summary>
        /// Easting/northing less the layer's lowest easting and northing, so that its south-west
        /// corner is 0,0.
        /// </summary>
        private void menuLayerExportZeroedEN_Click(object sender, EventArgs e)
        {
            string path = AskExportFile(Localisation.frmMain_ZeroedEastingNorthingDXFFile, "dxf");
            if (path == null)
                return;
            List<Point> all = ExportFeatures(currentLayer).SelectMany(f => f.points).ToList();
            double minE = all.Count > 0 ? all.Min(p => p.Easting) : 0;
            double minN = all.Count > 0 ? all.Min(p => p.Northing) : 0;
            WriteDxf(path, p => new[] { p.Easting - minE, p.Northing - minN });
        }

        private void mnuLayerExportTSC1_Click(object sender, EventArgs e)
        {
            mnuLayerExportTSC1.ShowDropDown();
        }

        private void mnuLayerExportTSC1EN_Click(object sender, EventArgs e)
        {
            string path = AskExportFile(Localisation.frmMain_TSC1, "tsc");
            if (path != null)
                WriteTsc(path, false);
        }

        private void mnuLayerExportTSC1LatLon_Click(object sender, EventArgs e)
        {
            string path = AskExportFile(Localisation.frmMain_TSC1, "tsc");
            if (path != null)
                WriteTsc(path, true);
        }

        private void mnuLayerExportGEDirect_Click(object sender, EventArgs e)
        {
            string path = AskExportFile(Localisation.frmMain_KML, "kml");
            if (path != null)
                WriteKml(path);
        }

        /// <summary>
        /// The layer as KML in the temporary folder, opened with the program the system has for
        /// .kml files (Google Earth).
        /// </summary>
        private void mnuLayerViewGoogleEarth_Click(object sender, EventArgs e)
        {
            string path = Path.Combine(Path.GetTempPath(), "LorviRex-" + currentLayer.ID + ".kml");
            WriteKml(path);
            try
            {
                Process.Start(path);
            }
            catch (Exception ex)
            {
                MessageBox.Show(Localisation.frmMain_GoogleEarth + ": " + ex.Message);
            }
        }

        /// <summary>
        /// TracMap units load jobs from shapefiles in WGS84 latitude/longitude: the same file as
        /// the latitude/longitude shapefile export.
        /// </summary>
        private void mnuLayerExportTracMap_Click(object sender, EventArgs e)
        {
            mnuLayerExportShapeLatLong_Click(sender, e);
        }

        /// <summary>
        /// Trimble guidance displays take boundaries, guidance lines and landmarks as shapefiles
        /// in WGS84 latitude/longitude: the same file as the latitude/longitude shapefile export.
        /// </summary>
        private void mnuLayerExportTrimbleGuid_Click(object sender, EventArgs e)
        {
            mnuLayerExportShapeLatLong_Click(sender, e);
        }

        /// <summary>
        /// The view as drawn, saved as a PNG, JPEG or BMP image, with a world file beside it
        /// (.pgw, .jgw, .bpw) placing its pixels on the map.
        /// </summary>
        private void menuFileSaveToImage_Click(object sender, EventArgs e)
        {
            saveDlg.Filter = "PNG (*.png)|*.png|JPEG (*.jpg)|*.jpg|BMP (*.bmp)|*.bmp";
            saveDlg.DefaultExt = "png";
            saveDlg.AddExtension = true;
            if (saveDlg.ShowDialog() != DialogResult.OK)
                return;
            string path = saveDlg.FileName;
            string ext = Path.GetExtension(path).ToLower();
            ImageFileFormat format = ImageFileFormat.Png;
            if (ext == ".jpg" || ext == ".jpeg")
                format = ImageFileFormat.Jpg;
            else if (ext == ".bmp")
                format = ImageFileFormat.Bmp;

            d3dControl_Paint(this, null);
            d3dDevice.Present();
            using (Surface target = d3dDevice.GetRenderTarget(0))
            using (GraphicsStream gs = SurfaceLoader.SaveToStream(format, target))
            using (FileStream file = File.Create(path))
            {
                gs.CopyTo(file);
            }

            // The map positions of the centres of the top-left pixel and its right and lower
            // neighbours give the world file's six terms.
            double x0 = 0.5, y0 = 0.5, x1 = 1.5, y1 = 0.5, x2 = 0.5, y2 = 1.5;
            di.DisplayToCoord(ref x0, ref y0);
            di.DisplayToCoord(ref x1, ref y1);
            di.DisplayToCoord(ref x2, ref y2);
            string worldExt = "." + ext[1] + ext[ext.Length - 1] + "w";
            File.WriteAllLines(Path.ChangeExtension(path, worldExt), new[] { x1 - x0, y1 - y0, x2 - x0, y2 - y0, x0, y0 }.Select(v => v.ToString("R", Inv)));
        }

        /// <summary>
        /// Asks for the file to export to, of type description (*.ext); null when cancelled.
        /// </summary>
        private string AskExportFile(string description, string ext)
        {
            saveDlg.Filter = description + " (*." + ext + ")|*." + ext;
            saveDlg.DefaultExt = ext;
            saveDlg.AddExtension = true;
            return saveDlg.ShowDialog() == DialogResult.OK ? saveDlg.FileName : null;
        }

        #endregion

        #region Writers

        /// <summary>
        /// The features of a point (one per point), polyline or polygon layer; features without
        /// points are left out.
        /// </summary>
        private static List<ExportFeature> ExportFeatures(Layer ly)
        {
            List<ExportFeature> list = new List<ExportFeature>();
            PointLayer pts = ly as PointLayer;
            if (pts != null)
            {
                for (int i = 0; i < pts.PointCount; i++)
                    list.Add(new ExportFeature { points = new[] { pts.GetPoint(i) }, name = pts.GetPoint(i).name ?? "" });
            }
            PolylineLayer lines = ly as PolylineLayer;
            if (lines != null)
            {
                bool own = lines.displayType == PolylineLayer.DisplayType.Individual;
                for (int l = 0; l < lines.PolylineCount; l++)
                {
                    var pl = lines.GetPolyline(l);
                    list.Add(new ExportFeature
                    {
                        points = pl.points.Select(i => lines.GetPoint(i)).ToArray(),
                        name = lines.GetName(l),
                        colour = own ? pl.lineColor : lines.lineColor,
                        opacity = own ? pl.FillOpacity : 1.0
                    });
                }
            }
            PolygonLayer polygons = ly as PolygonLayer;
            if (polygons != null)
            {
                bool own = polygons.displayType == PolygonLayer.DisplayType.Individual;
                for (int g = 0; g < polygons.PolygonCount; g++)
                {
                    var pg = polygons.GetPolygon(g);
                    list.Add(new ExportFeature
                    {
                        points = pg.points.Select(i => polygons.GetPoint(i)).ToArray(),
                        name = pg.name ?? "",
                        colour = own ? polygons.GetColour(g) : polygons.fillColor,
                        opacity = own ? pg.FillOpacity : polygons.FillOpacity,
                        value = pg.dValue
                    });
                }
            }
            list.RemoveAll(f => f.points.Length == 0);
            return list;
        }

        /// <summary>
        /// WGS84 longitude and latitude of a grid point of the project.
        /// </summary>
        private double[] LatLon(Point p)
        {
            Point wgs = Functions.recalcLatLonWGS84(p.ShallowCopy(), di.coordSystem, di.version);
            return new[] { wgs.Longitude, wgs.Latitude };
        }

        /// <summary>
        /// The current layer as a shapefile (.shp/.shx of points, arcs or polygons with
        /// altitudes), in WGS84 latitude/longitude or the project's easting/northing, with its
        /// .prj and a .dbf of the columns ImportFile reads: "text" (the name), "Date" and "Time"
        /// (of the first point), "Color" (#RRGGBBAA, lines and polygons), "Width" (the layer's
        /// line width, lines) and "Rate" (the polygon's value, to be chosen as the application
        /// rate on import).
        /// </summary>
        private void WriteShapefile(string path, bool wgs84)
        {
            Layer ly = currentLayer;
            bool ring = ly is PolygonLayer;
            ShapeLib.ShapeType type = ly is PointLayer ? ShapeLib.ShapeType.PointZ : (ring ? ShapeLib.ShapeType.PolygonZ : ShapeLib.ShapeType.ArcZ);
            IntPtr hSHP = ShapeLib.SHPCreate(path, type);
            IntPtr hDBF = ShapeLib.DBFCreate(Path.ChangeExtension(path, ".dbf"));
            if (hSHP == IntPtr.Zero || hDBF == IntPtr.Zero)
            {
                MessageBox.Show("The file could not be made: " + path);
                return;
            }
            int fText = ShapeLib.DBFAddField(hDBF, "text", ShapeLib.DBFFieldType.FTString, 80, 0);
            int fDate = ShapeLib.DBFAddField(hDBF, "Date", ShapeLib.DBFFieldType.FTString, 10, 0);
            int fTime = ShapeLib.DBFAddField(hDBF, "Time", ShapeLib.DBFFieldType.FTString, 8, 0);
            int fColor = ly is PointLayer ? -1 : ShapeLib.DBFAddField(hDBF, "Color", ShapeLib.DBFFieldType.FTString, 9, 0);
            int fWidth = ly is PolylineLayer ? ShapeLib.DBFAddField(hDBF, "Width", ShapeLib.DBFFieldType.FTDouble, 10, 2) : -1;
            int fRate = ring ? ShapeLib.DBFAddField(hDBF, "Rate", ShapeLib.DBFFieldType.FTDouble, 12, 3) : -1;

            int row = 0;
            foreach (ExportFeature f in ExportFeatures(ly))
            {
                // A polygon's ring is closed by repeating its first point.
                int n = f.points.Length + (ring ? 1 : 0);
                double[] x = new double[n], y = new double[n], z = new double[n];
                for (int j = 0; j < n; j++)
                {
                    Point p = f.points[j % f.points.Length];
                    double[] xy = wgs84 ? LatLon(p) : new[] { p.Easting, p.Northing };
                    x[j] = xy[0];
                    y[j] = xy[1];
                    z[j] = p.Altitude;
                }
                IntPtr shape = ShapeLib.SHPCreateSimpleObject(type, n, x, y, z);
                // Outer rings go clockwise: ImportFile takes anticlockwise rings as holes.
                if (ring)
                    ShapeLib.SHPRewindObject(hSHP, shape);
                ShapeLib.SHPWriteObject(hSHP, -1, shape);
                ShapeLib.SHPDestroyObject(shape);

                DateTime time = f.points[0].time;
                ShapeLib.DBFWriteStringAttribute(hDBF, row, fText, f.name);
                ShapeLib.DBFWriteStringAttribute(hDBF, row, fDate, time == default(DateTime) ? "" : time.ToString("yyyy-MM-dd", Inv));
                ShapeLib.DBFWriteStringAttribute(hDBF, row, fTime, time == default(DateTime) ? "" : time.ToString("HH:mm:ss", Inv));
                if (fColor >= 0)
                    ShapeLib.DBFWriteStringAttribute(hDBF, row, fColor, string.Format("#{0:X2}{1:X2}{2:X2}{3:X2}", f.colour.R, f.colour.G, f.colour.B, (int)Math.Round(f.opacity * 255)));
                if (fWidth >= 0)
                    ShapeLib.DBFWriteDoubleAttribute(hDBF, row, fWidth, ((PolylineLayer)ly).lineSize);
                if (fRate >= 0)
                    ShapeLib.DBFWriteDoubleAttribute(hDBF, row, fRate, f.value);
                row++;
            }
            ShapeLib.SHPClose(hSHP);
            ShapeLib.DBFClose(hDBF);
            di.coordSystem.CreateShapePrjFile(Path.ChangeExtension(path, ".prj"), wgs84);
        }

        /// <summary>
        /// The current layer as an R12 DXF drawing on a drawing layer named after it: a POINT for
        /// each point, a 3D POLYLINE for each line (closed for a polygon); xy gives each point's
        /// drawing x and y, its altitude is z.
        /// </summary>
        private void WriteDxf(string path, Func<Point, double[]> xy)
        {
            Layer ly = currentLayer;
            StringBuilder dxf = new StringBuilder();
            Action<int, string> group = (code, value) => dxf.Append(code).Append("\r\n").Append(value).Append("\r\n");
            Action<Point> position = p =>
            {
                double[] c = xy(p);
                group(10, c[0].ToString("R", Inv));
                group(20, c[1].ToString("R", Inv));
                group(30, p.Altitude.ToString("R", Inv));
            };

            group(0, "SECTION");
            group(2, "ENTITIES");
            foreach (ExportFeature f in ExportFeatures(ly))
            {
                if (ly is PointLayer)
                {
                    group(0, "POINT");
                    group(8, ly.Name);
                    position(f.points[0]);
                    continue;
                }
                group(0, "POLYLINE");
                group(8, ly.Name);
                group(66, "1");
                group(10, "0");
                group(20, "0");
                group(30, "0");
                // 8: 3D polyline, +1: closed.
                group(70, ly is PolygonLayer ? "9" : "8");
                foreach (Point p in f.points)
                {
                    group(0, "VERTEX");
                    group(8, ly.Name);
                    position(p);
                    group(70, "32");
                }
                group(0, "SEQEND");
                group(8, ly.Name);
            }
            group(0, "ENDSEC");
            group(0, "EOF");
            File.WriteAllText(path, dxf.ToString());
        }

        /// <summary>
        /// The current layer's points (every corner of its lines and polygons) as a TSC1 file,
        /// one "name,easting,northing,altitude" line a point, or "name,longitude,latitude,altitude"
        /// in WGS84 degrees, minutes and seconds ("172 30 15.12345 E"), as the .tsc import reads
        /// them. A point without a name is numbered.
        /// </summary>
        private void WriteTsc(string path, bool latLon)
        {
            List<string> lines = new List<string>();
            foreach (Point p in ExportFeatures(currentLayer).SelectMany(f => f.points))
            {
                string name = string.IsNullOrEmpty(p.name) ? (lines.Count + 1).ToString(Inv) : p.name.Replace(",", " ");
                string x = p.Easting.ToString("F3", Inv), y = p.Northing.ToString("F3", Inv);
                if (latLon)
                {
                    double[] ll = LatLon(p);
                    x = Dms(ll[0], "E", "W");
                    y = Dms(ll[1], "N", "S");
                }
                lines.Add(name + "," + x + "," + y + "," + p.Altitude.ToString("F3", Inv));
            }
            File.WriteAllLines(path, lines);
        }

        private static string Dms(double degrees, string positive, string negative)
        {
            // Rounded to the seconds written first, so that 59.999999 seconds carry into the minute.
            double total = Math.Round(Math.Abs(degrees) * 3600, 5);
            int d = (int)(total / 3600);
            int m = (int)((total - d * 3600) / 60);
            double s = total - d * 3600 - m * 60;
            return string.Format(Inv, "{0} {1} {2:F5} {3}", d, m, s, degrees < 0 ? negative : positive);
        }

        /// <summary>
        /// The current layer as a KML document named after it: a placemark for each point, line
        /// and polygon, with its name and "lon,lat,alt" coordinates in WGS84; a polygon's value
        /// goes in its address, where RecursiveAddKML reads it.
        /// </summary>
        private void WriteKml(string path)
        {
            Layer ly = currentLayer;
            List<KMLImport.FeatureType> marks = new List<KMLImport.FeatureType>();
            foreach (ExportFeature f in ExportFeatures(ly))
            {
                IEnumerable<Point> pts = ly is PolygonLayer ? f.points.Concat(new[] { f.points[0] }) : f.points;
                string coordinates = string.Join(" ", pts.Select(p =>
                {
                    double[] ll = LatLon(p);
                    return ll[0].ToString("R", Inv) + "," + ll[1].ToString("R", Inv) + "," + p.Altitude.ToString("R", Inv);
                }));
                KMLImport.PlacemarkType mark = new KMLImport.PlacemarkType { name = f.name };
                if (ly is PointLayer)
                    mark.Item1 = new KMLImport.PointType { coordinates = coordinates };
                else if (ly is PolylineLayer)
                    mark.Item1 = new KMLImport.LineStringType { coordinates = coordinates };
                else
                {
                    mark.Item1 = new KMLImport.PolygonType { outerBoundaryIs = new KMLImport.boundaryType { LinearRing = new KMLImport.LinearRingType { coordinates = coordinates } } };
                    mark.address = f.value.ToString("R", Inv);
                }
                marks.Add(mark);
            }
            KMLImport.KmlType kml = new KMLImport.KmlType { Item = new KMLImport.DocumentType { name = ly.Name, Items1 = marks.ToArray() } };
            using (StreamWriter w = new StreamWriter(path, false, new UTF8Encoding(false)))
            {
                new XmlSerializer(typeof(KMLImport.KmlType)).Serialize(w, kml);
            }
        }

        #endregion
    }
}
