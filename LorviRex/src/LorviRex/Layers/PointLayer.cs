using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Xml;
using Microsoft.DirectX.Direct3D;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.Localiser;
using TALVIDEX.Common.Render;
using LorviRex.SQL;
using Point = TALVIDEX.Common.GIS.Objects.Point;

namespace LorviRex.Layers
{
    /// <summary>
    /// A layer of single points (troughs, gates, waypoints). Every point is drawn as the layer's
    /// marker (style), pointSize metres across. The layer keeps its own copies of the points it
    /// is given, so moving the layer never moves a caller's point.
    /// </summary>
    public class PointLayer : Layer
    {
        /// <summary>
        /// The marker drawn at each point; saved by number, so new markers go at the end.
        /// </summary>
        public enum styles : int
        {
            circle = 0, square = 1, triangle = 2, star = 3, tree = 4, trough = 5,
            bluePlus = 6, greenPlus = 7, redPlus = 8,
            blueCross = 9, greenCross = 10, redCross = 11, yellowCross = 12,
            SprinklerBlue = 13, SprinklerGreen = 14, SprinklerYellow = 15, SprinklerGrey = 16
        }

        public styles style = styles.circle;

        private List<Point> points = new List<Point>();
        private List<List<Point>> undoList = new List<List<Point>>();
        private List<IRenderGroup> renderGroups = new List<IRenderGroup>();
        private int selected = -1;
        private bool keySet = false;
        private double _pointSize = 1.0;
        private bool _showNames = false;
        private double textScale = 1.0;

        public PointLayer(DeviceInfo dinfo) : base(dinfo)
        {
            Name = Localisation.PointLayer_Point;
            RenderGroupsChanged = true;
        }

        public override Layer.Type LayerType
        {
            get { return Layer.Type.PointLayer; }
        }

        public override string XMLDocName
        {
            get { return "PointLayer"; }
        }

        public override bool SupportsKey
        {
            get { return true; }
        }

        [GlobalCategory("GCA__General"), GlobalProperty("PointLayer_GPA_ShowInKey"), GlobalDescription("PointLayer_GDA_ShowInKey")]
        public override bool ShowInKey
        {
            get { return base.ShowInKey; }
            set { base.ShowInKey = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("GCA_Stats"), GlobalProperty("PointLayer_GPA_PointCount"), GlobalDescription("PointLayer_GDA_TotalNumberOfPoints")]
        public int PointCount
        {
            get { return points.Count; }
        }

        /// <summary>
        /// Size of the marker, in metres across.
        /// </summary>
        [GlobalCategory("GCA_Appearance"), GlobalProperty("PointLayer_GPA_PointSize"), GlobalDescription("PointLayer_GDA_SizeOfPointIcon")]
        public double pointSize
        {
            get { return _pointSize; }
            set { _pointSize = value; RenderGroupsChanged = true; }
        }

        /// <summary>
        /// The marker by name (one of styles): the property grid's face of style.
        /// </summary>
        [GlobalCategory("GCA_Appearance"), GlobalProperty("PointLayer_GPA_PointType"), GlobalDescription("PointLayer_GDA_PointIconToUse")]
        public string PointType
        {
            get { return style.ToString(); }
            set { style = (styles)Enum.Parse(typeof(styles), value); RenderGroupsChanged = true; }
        }

        [GlobalCategory("GCA_Text"), GlobalProperty("PointLayer_GPA_ShowNames"), GlobalDescription("PointLayer_GDA_ShowNames")]
        public bool showNames
        {
            get { return _showNames; }
            set { _showNames = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("GCA_Text"), GlobalProperty("PointLayer_GPA_TextScale"), GlobalDescription("PointLayer_GDA_ScaleOfText")]
        public double TextScale
        {
            get { return textScale; }
            set { textScale = value; RenderGroupsChanged = true; }
        }

        /// <summary>
        /// Index of the point the last Select picked, -1 when none.
        /// </summary>
        [Browsable(false)]
        public int SelectedIndex
        {
            get { return selected; }
        }

        #region points

        public override TALVIDEX.Common.GIS.Objects.Point GetPoint(int index)
        {
            return points[index];
        }

        /// <summary>
        /// Adds a copy of pt at the end and rebuilds the buffers; returns its index.
        /// </summary>
        public override int AddPoint(TALVIDEX.Common.GIS.Objects.Point pt)
        {
            return AddPoint(pt, true);
        }

        /// <summary>
        /// Adds a copy of pt at the end; the buffers are rebuilt now only when update is set (a
        /// caller adding many points updates once at the end). Returns the point's index.
        /// </summary>
        public int AddPoint(Point pt, bool update)
        {
            points.Add(pt.ShallowCopy());
            modified = true;
            RenderGroupsChanged = true;
            if (update)
                UpdateBuffers();
            return points.Count - 1;
        }

        /// <summary>
        /// Adds a copy of pt at the end, leaving the buffers to the caller's UpdateBuffers.
        /// </summary>
        public void Add(Point pt)
        {
            AddPoint(pt, false);
        }

        public override bool MovePoint(int index, double newEast, double newNorth, double newAlt)
        {
            if (!LayerGeometry.SetPoint(points, index, newEast, newNorth, newAlt))
                return false;
            modified = true;
            RenderGroupsChanged = true;
            return true;
        }

        public override bool ReplacePoint(int index, TALVIDEX.Common.GIS.Objects.Point newPt)
        {
            if (!LayerGeometry.SetPoint(points, index, newPt.ShallowCopy()))
                return false;
            modified = true;
            RenderGroupsChanged = true;
            return true;
        }

        public bool DeletePoint(int index)
        {
            if (index < 0 || index >= points.Count)
                return false;
            points.RemoveAt(index);
            if (selected == index)
                selected = -1;
            else if (selected > index)
                selected--;
            modified = true;
            RenderGroupsChanged = true;
            return true;
        }

        public override int FindPoint(double easting, double northing, double radius)
        {
            return LayerGeometry.FindPoint(points, easting, northing, radius);
        }

        public override bool MoveLayer(double Xoff, double Yoff, double AltOff)
        {
            LayerGeometry.MovePoints(points, Xoff, Yoff, AltOff);
            modified = true;
            RenderGroupsChanged = true;
            return true;
        }

        public override void Clear()
        {
            points.Clear();
            selected = -1;
            modified = true;
            RenderGroupsChanged = true;
        }

        /// <summary>
        /// Drops the points, the undo copies and the device buffers: the end of a layer made only
        /// to be written out (the GPS upload's one-point layer).
        /// </summary>
        public void Remove()
        {
            points.Clear();
            undoList.Clear();
            selected = -1;
            LayerGeometry.DisposeGroups(renderGroups);
            renderGroups.Clear();
        }

        public override RectangleF GetBounds()
        {
            return LayerGeometry.Bounds(points);
        }

        /// <summary>
        /// Picks the point nearest (X, Y) within a few pixels at the current zoom.
        /// </summary>
        public override bool Select(double X, double Y, double Z)
        {
            selected = LayerGeometry.FindPoint(points, X, Y, LayerGeometry.SELECT_PIXELS * LayerGeometry.PixelSize(di));
            RenderGroupsChanged = true;
            return selected >= 0;
        }

        #endregion

        #region undo

        public override void AddUndo()
        {
            LayerGeometry.PushUndo(undoList, LayerGeometry.CopyPoints(points));
        }

        public override void RemoveUndo()
        {
            LayerGeometry.DropUndo(undoList);
        }

        public override void Undo()
        {
            if (!LayerGeometry.PopUndo(undoList, ref points))
                return;
            selected = -1;
            modified = true;
            RenderGroupsChanged = true;
        }

        #endregion

        #region render

        public override bool setKeyProperties(double X, double Y, double Z, double size)
        {
            keyPosition.Easting = X;
            keyPosition.Northing = Y;
            keyPosition.Altitude = Z;
            keySize = size;
            keySet = true;
            RenderGroupsChanged = true;
            return true;
        }

        public override List<IRenderGroup> GetRenderGroups()
        {
            if (RenderGroupsChanged)
                UpdateBuffers();
            return renderGroups;
        }

        /// <summary>
        /// Rebuilds the line lists: one with a marker at every point, one with a frame around the
        /// selected point, and the key symbol when the layer is in the key.
        /// </summary>
        public override bool UpdateBuffers()
        {
            LayerGeometry.DisposeGroups(renderGroups);
            renderGroups = new List<IRenderGroup>();

            RenderGroup markers = new RenderGroup();
            Color c = MarkerColor(style);
            foreach (Point p in points)
                AddMarker(markers, p.Easting, p.Northing, p.Altitude, pointSize, c);
            renderGroups.Add(LayerGeometry.Finish(di, markers, 2));

            if (selected >= 0 && selected < points.Count)
            {
                RenderGroup sel = new RenderGroup();
                Point p = points[selected];
                LayerGeometry.AddSquare(di, sel, p.Easting, p.Northing, p.Altitude, pointSize * 1.5, Color.Yellow);
                renderGroups.Add(LayerGeometry.Finish(di, sel, 2));
            }

            if (keySet && ShowInKey)
            {
                RenderGroup key = new RenderGroup();
                AddMarker(key, keyPosition.Easting, keyPosition.Northing, keyPosition.Altitude, keySize, c);
                renderGroups.Add(LayerGeometry.Finish(di, key, 2));
            }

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

        private static Color MarkerColor(styles s)
        {
            switch (s)
            {
                case styles.bluePlus:
                case styles.blueCross:
                case styles.SprinklerBlue:
                    return Color.Blue;
                case styles.greenPlus:
                case styles.greenCross:
                case styles.SprinklerGreen:
                    return Color.Green;
                case styles.redPlus:
                case styles.redCross:
                    return Color.Red;
                case styles.yellowCross:
                case styles.SprinklerYellow:
                    return Color.Yellow;
                case styles.SprinklerGrey:
                    return Color.Gray;
                case styles.triangle:
                case styles.trough:
                    return Color.DodgerBlue;
                case styles.tree:
                    return Color.DarkGreen;
                case styles.star:
                    return Color.Gold;
                case styles.square:
                    return Color.Orange;
                default:
                    return Color.Red;
            }
        }

        /// <summary>
        /// The layer's marker, size metres across, as segments of a line list.
        /// </summary>
        private void AddMarker(RenderGroup rg, double e, double n, double alt, double size, Color c)
        {
            double r = size / 2.0;
            switch (style)
            {
                case styles.bluePlus:
                case styles.greenPlus:
                case styles.redPlus:
                    LayerGeometry.AddSegment(di, rg, e - r, n, alt, e + r, n, alt, c);
                    LayerGeometry.AddSegment(di, rg, e, n - r, alt, e, n + r, alt, c);
                    break;
                case styles.blueCross:
                case styles.greenCross:
                case styles.redCross:
                case styles.yellowCross:
                    LayerGeometry.AddSegment(di, rg, e - r, n - r, alt, e + r, n + r, alt, c);
                    LayerGeometry.AddSegment(di, rg, e - r, n + r, alt, e + r, n - r, alt, c);
                    break;
                case styles.square:
                    LayerGeometry.AddSquare(di, rg, e, n, alt, size, c);
                    break;
                case styles.trough:
                    AddOutline(rg, e, n, alt, new double[] { -r, -r / 2, r, -r / 2, r, r / 2, -r, r / 2 }, c);
                    break;
                case styles.triangle:
                    AddOutline(rg, e, n, alt, new double[] { 0, r, r * 0.866, -r / 2, -r * 0.866, -r / 2 }, c);
                    break;
                case styles.tree:
                    AddOutline(rg, e, n, alt, new double[] { 0, r, r * 0.6, -r / 3, -r * 0.6, -r / 3 }, c);
                    LayerGeometry.AddSegment(di, rg, e, n - r / 3, alt, e, n - r, alt, c);
                    break;
                case styles.star:
                    double[] star = new double[20];
                    for (int i = 0; i < 10; i++)
                    {
                        double a = Math.PI / 2 + i * Math.PI / 5;
                        double rr = (i % 2 == 0) ? r : r * 0.4;
                        star[i * 2] = Math.Cos(a) * rr;
                        star[i * 2 + 1] = Math.Sin(a) * rr;
                    }
                    AddOutline(rg, e, n, alt, star, c);
                    break;
                case styles.SprinklerBlue:
                case styles.SprinklerGreen:
                case styles.SprinklerYellow:
                case styles.SprinklerGrey:
                    LayerGeometry.AddCircle(di, rg, e, n, alt, r, c);
                    LayerGeometry.AddSegment(di, rg, e - r, n, alt, e + r, n, alt, c);
                    LayerGeometry.AddSegment(di, rg, e, n - r, alt, e, n + r, alt, c);
                    break;
                default:
                    LayerGeometry.AddCircle(di, rg, e, n, alt, r, c);
                    break;
            }
        }

        /// <summary>
        /// A closed outline through the offsets (x0, y0, x1, y1, ...) from (e, n).
        /// </summary>
        private void AddOutline(RenderGroup rg, double e, double n, double alt, double[] xy, Color c)
        {
            int count = xy.Length / 2;
            for (int i = 0; i < count; i++)
            {
                int j = (i + 1) % count;
                LayerGeometry.AddSegment(di, rg, e + xy[i * 2], n + xy[i * 2 + 1], alt, e + xy[j * 2], n + xy[j * 2 + 1], alt, c);
            }
        }

        #endregion

        #region xml

        public override XmlElement GetXmlElement(XmlDocument doc)
        {
            XmlElement ret = base.GetXmlElement(doc);
            XMLAppendAsString(doc, ret, "style", style);
            XMLAppendAsString(doc, ret, "pointSize", LayerGeometry.ToText(pointSize));
            XMLAppendAsString(doc, ret, "showNames", showNames);
            XMLAppendAsString(doc, ret, "textScale", LayerGeometry.ToText(TextScale));
            LayerGeometry.AppendPoints(doc, ret, points);
            return ret;
        }

        public override void LoadFromXML(XmlNode node)
        {
            base.LoadFromXML(node);
            string s = LayerGeometry.XmlText(node, "style");
            if (s != null) style = (styles)Enum.Parse(typeof(styles), s);
            s = LayerGeometry.XmlText(node, "pointSize");
            if (s != null) pointSize = LayerGeometry.ParseDouble(s);
            s = LayerGeometry.XmlText(node, "showNames");
            if (s != null) showNames = bool.Parse(s);
            s = LayerGeometry.XmlText(node, "textScale");
            if (s != null) TextScale = LayerGeometry.ParseDouble(s);
            points = LayerGeometry.LoadPoints(node);
            selected = -1;
            RenderGroupsChanged = true;
        }

        public override bool AppendToXmlDoc(XmlDocument doc, XmlElement parent)
        {
            parent.AppendChild(GetXmlElement(doc));
            return true;
        }

        #endregion

        #region sql

        /// <summary>
        /// Writes (or rewrites) the layer's row in the layers table and, unless layerOnly, its
        /// points (type 0, ind = index in the layer). False when a statement fails.
        /// </summary>
        public override bool SaveSQL(decimal parentID, bool layerOnly, int ord)
        {
            this.parentID = parentID;
            this.ord = ord;
            SQLiteConnection conn = di.workingConnection;
            bool ok = mapSQL.execSQL(conn,
                "INSERT OR REPLACE INTO layers (ID, type, farm, name, visible, style, pointSize, textSize, ord, showName, displayType) VALUES (@ID, @type, @farm, @name, @visible, @style, @pointSize, @textSize, @ord, @showName, @displayType);",
                new SQLiteParameter("@ID", (long)ID),
                new SQLiteParameter("@type", (int)LayerType),
                new SQLiteParameter("@farm", (long)parentID),
                new SQLiteParameter("@name", Name),
                new SQLiteParameter("@visible", Visible.ToString()),
                new SQLiteParameter("@style", (int)style),
                new SQLiteParameter("@pointSize", pointSize),
                new SQLiteParameter("@textSize", TextScale),
                new SQLiteParameter("@ord", ord),
                new SQLiteParameter("@showName", showNames.ToString()),
                new SQLiteParameter("@displayType", 0));
            if (!ok || layerOnly)
                return ok;

            return LayerGeometry.SaveGeometrySQL(conn, ID, points, 0, 0, null, null);
        }

        /// <summary>
        /// Reads the layer from its layers row and its points from the points table.
        /// </summary>
        public override bool LoadSQL(DataRow rw)
        {
            LayerGeometry.LoadLayerRow(this, rw);
            ord = Convert.ToInt32(rw["ord"]);
            style = (styles)LayerGeometry.RowInt(rw, "style", (int)style);
            pointSize = LayerGeometry.RowDouble(rw, "pointSize", pointSize);
            TextScale = LayerGeometry.RowDouble(rw, "textSize", TextScale);
            showNames = LayerGeometry.RowBool(rw, "showName", showNames);

            List<Point> loaded = LayerGeometry.LoadPointsSQL(di.workingConnection, ID);
            if (loaded == null)
                return false;
            points = loaded;
            selected = -1;
            RenderGroupsChanged = true;
            return true;
        }

        public override bool RemoveSQL()
        {
            return LayerGeometry.RemoveLayerSQL(di.workingConnection, ID);
        }

        #endregion

        /// <summary>
        /// Writes the points as GPX 1.1 waypoints (WGS84 latitude/longitude, elevation, name).
        /// </summary>
        public void ExportGPX(string path)
        {
            using (XmlWriter w = LayerGeometry.StartGpx(path))
            {
                foreach (Point p in points)
                    LayerGeometry.WriteGpxPoint(w, "wpt", p, di);
                LayerGeometry.EndGpx(w);
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }

    /// <summary>
    /// What the point, polyline and polygon layers share: their point lists' copies, bounds,
    /// picking, XML and SQL rows, GPX writing and the building and drawing of their vertex lists.
    /// </summary>
    internal static class LayerGeometry
    {
        /// <summary>
        /// How near, in screen pixels, a click has to be to pick a point or line.
        /// </summary>
        public const int SELECT_PIXELS = 5;

        /// <summary>
        /// Map metres one screen pixel covers at the current zoom (looking straight down).
        /// </summary>
        public static double PixelSize(DeviceInfo di)
        {
            int width = di.view.Width > 0 ? di.view.Width : 1;
            return di.ZoomToWidth(di.zoom) / width;
        }

        public static List<Point> CopyPoints(List<Point> pts)
        {
            List<Point> copy = new List<Point>(pts.Count);
            foreach (Point p in pts)
                copy.Add(p.ShallowCopy());
            return copy;
        }

        /// <summary>
        /// Sets the position of the point at index; false outside the list.
        /// </summary>
        public static bool SetPoint(List<Point> pts, int index, double e, double n, double alt)
        {
            if (index < 0 || index >= pts.Count)
                return false;
            pts[index].Easting = e;
            pts[index].Northing = n;
            pts[index].Altitude = alt;
            return true;
        }

        /// <summary>
        /// Puts p in place of the point at index; false outside the list.
        /// </summary>
        public static bool SetPoint(List<Point> pts, int index, Point p)
        {
            if (index < 0 || index >= pts.Count)
                return false;
            pts[index] = p;
            return true;
        }

        public static void MovePoints(List<Point> pts, double Xoff, double Yoff, double AltOff)
        {
            foreach (Point p in pts)
            {
                p.Easting += Xoff;
                p.Northing += Yoff;
                p.Altitude += AltOff;
            }
        }

        /// <summary>
        /// Index of the point nearest (easting, northing) no further than radius, or -1.
        /// </summary>
        public static int FindPoint(List<Point> pts, double easting, double northing, double radius)
        {
            int best = -1;
            double bestDist = radius;
            for (int i = 0; i < pts.Count; i++)
            {
                double dx = pts[i].Easting - easting;
                double dy = pts[i].Northing - northing;
                double d = Math.Sqrt(dx * dx + dy * dy);
                if (d <= bestDist)
                {
                    best = i;
                    bestDist = d;
                }
            }
            return best;
        }

        /// <summary>
        /// Distance from (x, y) to the segment a-b (to the nearer end when the foot of the
        /// perpendicular falls outside it).
        /// </summary>
        public static double DistanceToSegment(Point a, Point b, double x, double y)
        {
            double dx = b.Easting - a.Easting;
            double dy = b.Northing - a.Northing;
            double len2 = dx * dx + dy * dy;
            double t = len2 > 0 ? ((x - a.Easting) * dx + (y - a.Northing) * dy) / len2 : 0;
            if (t < 0) t = 0;
            if (t > 1) t = 1;
            double px = a.Easting + t * dx - x;
            double py = a.Northing + t * dy - y;
            return Math.Sqrt(px * px + py * py);
        }

        /// <summary>
        /// Whether (x, y) lies inside the ring of pts given by the indices (even-odd rule).
        /// </summary>
        public static bool Inside(List<Point> pts, int[] ring, double x, double y)
        {
            bool inside = false;
            int n = ring.Length;
            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                Point pi = pts[ring[i]];
                Point pj = pts[ring[j]];
                if ((pi.Northing > y) != (pj.Northing > y))
                {
                    double cx = pi.Easting + (y - pi.Northing) * (pj.Easting - pi.Easting) / (pj.Northing - pi.Northing);
                    if (x < cx)
                        inside = !inside;
                }
            }
            return inside;
        }

        /// <summary>
        /// Plan area of the ring (shoelace), always positive.
        /// </summary>
        public static double Area(List<Point> pts, int[] ring)
        {
            double a = 0;
            int n = ring.Length;
            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                Point pi = pts[ring[i]];
                Point pj = pts[ring[j]];
                a += (pj.Easting - pi.Easting) * (pj.Northing + pi.Northing);
            }
            return Math.Abs(a / 2.0);
        }

        public static RectangleF Bounds(List<Point> pts)
        {
            if (pts.Count == 0)
                return RectangleF.Empty;
            double minX = double.MaxValue, minY = double.MaxValue, maxX = double.MinValue, maxY = double.MinValue;
            foreach (Point p in pts)
            {
                minX = Math.Min(minX, p.Easting);
                minY = Math.Min(minY, p.Northing);
                maxX = Math.Max(maxX, p.Easting);
                maxY = Math.Max(maxY, p.Northing);
            }
            return new RectangleF((float)minX, (float)minY, (float)(maxX - minX), (float)(maxY - minY));
        }

        /// <summary>
        /// Maps old point indices to new ones, dropping the points no index in used refers to;
        /// returns the map (-1 for a dropped point) and replaces pts with the kept points.
        /// </summary>
        public static int[] Compact(ref List<Point> pts, bool[] used)
        {
            int[] map = new int[pts.Count];
            List<Point> kept = new List<Point>(pts.Count);
            for (int i = 0; i < pts.Count; i++)
            {
                if (used[i])
                {
                    map[i] = kept.Count;
                    kept.Add(pts[i]);
                }
                else
                    map[i] = -1;
            }
            pts = kept;
            return map;
        }

        /// <summary>
        /// The indices without every occurrence of index.
        /// </summary>
        public static int[] Without(int[] indices, int index)
        {
            List<int> l = new List<int>(indices);
            l.RemoveAll(i => i == index);
            return l.ToArray();
        }

        public static int[] Remap(int[] indices, int[] map)
        {
            int[] r = new int[indices.Length];
            for (int i = 0; i < indices.Length; i++)
                r[i] = map[indices[i]];
            return r;
        }

        #region undo

        /// <summary>
        /// Keeps a snapshot for Undo; the oldest goes when there are more than NUM_UNDO.
        /// </summary>
        public static void PushUndo<T>(List<T> undoList, T snapshot)
        {
            undoList.Add(snapshot);
            if (undoList.Count > Layer.NUM_UNDO)
                undoList.RemoveAt(0);
        }

        public static void DropUndo<T>(List<T> undoList)
        {
            if (undoList.Count > 0)
                undoList.RemoveAt(undoList.Count - 1);
        }

        /// <summary>
        /// Takes the latest snapshot off the list into target; false (target as it was) when
        /// there is none.
        /// </summary>
        public static bool PopUndo<T>(List<T> undoList, ref T target)
        {
            if (undoList.Count == 0)
                return false;
            target = undoList[undoList.Count - 1];
            undoList.RemoveAt(undoList.Count - 1);
            return true;
        }

        #endregion

        #region render

        public static CustomVertex.PositionColored Vertex(DeviceInfo di, double e, double n, double alt, Color c)
        {
            return new CustomVertex.PositionColored((float)(e - di.centreX), (float)(n - di.centreY), (float)alt, c.ToArgb());
        }

        public static Color WithOpacity(Color c, double opacity)
        {
            int a = (int)Math.Round(Math.Max(0.0, Math.Min(1.0, opacity)) * 255.0);
            return Color.FromArgb(a, c.R, c.G, c.B);
        }

        public static void AddSegment(DeviceInfo di, RenderGroup rg, double e1, double n1, double a1, double e2, double n2, double a2, Color c)
        {
            rg.colVertices.Add(Vertex(di, e1, n1, a1, c));
            rg.colVertices.Add(Vertex(di, e2, n2, a2, c));
        }

        public static void AddSquare(DeviceInfo di, RenderGroup rg, double e, double n, double alt, double size, Color c)
        {
            double r = size / 2.0;
            AddSegment(di, rg, e - r, n - r, alt, e + r, n - r, alt, c);
            AddSegment(di, rg, e + r, n - r, alt, e + r, n + r, alt, c);
            AddSegment(di, rg, e + r, n + r, alt, e - r, n + r, alt, c);
            AddSegment(di, rg, e - r, n + r, alt, e - r, n - r, alt, c);
        }

        public static void AddCircle(DeviceInfo di, RenderGroup rg, double e, double n, double alt, double r, Color c)
        {
            const int SEGMENTS = 12;
            for (int i = 0; i < SEGMENTS; i++)
            {
                double a1 = i * 2 * Math.PI / SEGMENTS;
                double a2 = (i + 1) * 2 * Math.PI / SEGMENTS;
                AddSegment(di, rg, e + Math.Cos(a1) * r, n + Math.Sin(a1) * r, alt, e + Math.Cos(a2) * r, n + Math.Sin(a2) * r, alt, c);
            }
        }

        /// <summary>
        /// Counts the group's primitives (verticesPerPrimitive 2 for a line list, 3 for a
        /// triangle list) and makes its vertex buffer on the device, when there is one.
        /// </summary>
        public static RenderGroup Finish(DeviceInfo di, RenderGroup rg, int verticesPerPrimitive)
        {
            rg.vertexCount = rg.colVertices.Count;
            rg.triCount = rg.vertexCount / verticesPerPrimitive;
            rg.indexCount = rg.indices.Count;
            if (di.device != null && rg.vertexCount > 0)
                rg.vb = new VertexBuffer();
            return rg;
        }

        public static void DisposeGroups(List<IRenderGroup> groups)
        {
            foreach (IRenderGroup g in groups)
                g.Dispose();
        }

        /// <summary>
        /// Sets the device up for the groups: map position (the world transform of the view),
        /// unlit, alpha blended. False when there is no device. The stand-in device has no draw
        /// calls: the groups' vertex lists are what the real one would draw.
        /// </summary>
        public static bool Render(DeviceInfo di, List<IRenderGroup> groups)
        {
            Device dev = di.device;
            if (dev == null)
                return false;
            dev.Transform.World = di.worldTrans;
            dev.RenderState.Lighting = false;
            dev.RenderState.AlphaBlendEnable = true;
            dev.RenderState.SourceBlend = Blend.SourceAlpha;
            dev.RenderState.DestinationBlend = Blend.InvSourceAlpha;
            return true;
        }

        #endregion

        #region xml

        /// <summary>
        /// The text of node's element name; null when there is none (XMLLoadString into null).
        /// </summary>
        public static string XmlText(XmlNode node, string name)
        {
            XmlNode element = node.SelectSingleNode(name);
            return element == null ? null : element.InnerText;
        }

        public static string ToText(double d)
        {
            return d.ToString("R", CultureInfo.InvariantCulture);
        }

        public static double ParseDouble(string s)
        {
            return double.Parse(s, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A colour as its name when it has one, else its ARGB value.
        /// </summary>
        public static string ColorToText(Color c)
        {
            if (c.IsNamedColor)
                return c.Name;
            return c.ToArgb().ToString(CultureInfo.InvariantCulture);
        }

        public static Color ParseColor(string s)
        {
            int argb;
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out argb))
                return Color.FromArgb(argb);
            return Color.FromName(s);
        }

        public static string IndicesToText(int[] indices)
        {
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < indices.Length; i++)
            {
                if (i > 0) sb.Append(' ');
                sb.Append(indices[i].ToString(CultureInfo.InvariantCulture));
            }
            return sb.ToString();
        }

        public static int[] ParseIndices(string s)
        {
            string[] parts = s.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            int[] r = new int[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                r[i] = int.Parse(parts[i], CultureInfo.InvariantCulture);
            return r;
        }

        /// <summary>
        /// Appends a "points" element holding a "point" element per point: its position and name
        /// (Point.AppendToXmlDoc), dValue and, when set, its time.
        /// </summary>
        public static void AppendPoints(XmlDocument doc, XmlElement parent, List<Point> pts)
        {
            XmlElement list = doc.CreateElement("points");
            foreach (Point p in pts)
            {
                XmlElement pe = doc.CreateElement("point");
                p.AppendToXmlDoc(doc, pe);
                XmlElement element = doc.CreateElement("dValue");
                element.InnerText = ToText(p.dValue);
                pe.AppendChild(element);
                if (p.time != default(DateTime))
                {
                    element = doc.CreateElement("time");
                    element.InnerText = p.time.ToBinary().ToString(CultureInfo.InvariantCulture);
                    pe.AppendChild(element);
                }
                list.AppendChild(pe);
            }
            parent.AppendChild(list);
        }

        /// <summary>
        /// The points AppendPoints wrote under node; none when there is no "points" element.
        /// </summary>
        public static List<Point> LoadPoints(XmlNode node)
        {
            List<Point> pts = new List<Point>();
            XmlNode list = node.SelectSingleNode("points");
            if (list == null)
                return pts;
            foreach (XmlNode pn in list.SelectNodes("point"))
            {
                Point p = new Point();
                p.LoadFromXML(pn);
                XmlNode element = pn.SelectSingleNode("dValue");
                if (element != null) p.dValue = ParseDouble(element.InnerText);
                element = pn.SelectSingleNode("time");
                if (element != null) p.time = DateTime.FromBinary(long.Parse(element.InnerText, CultureInfo.InvariantCulture));
                pts.Add(p);
            }
            return pts;
        }

        #endregion

        #region sql

        /// <summary>
        /// One row of the points table. type says what the row belongs to: 0 a point of the
        /// layer's list (typeID -1, ind its index), or the Layer.Type of a polyline (1) or polygon
        /// (2) the point is a corner of (typeID that row's ID, ind the corner's place, iValue the
        /// index of the point in the layer's list).
        /// </summary>
        public static bool SavePointSQL(SQLiteConnection conn, decimal layerID, int type, long typeID, int ind, int pointIndex, Point p)
        {
            return mapSQL.execSQL(conn,
                "INSERT INTO points (type, typeID, layerID, name, ind, longitude, latitude, altitude, easting, northing, preident, ident, color, iValue, dValue, time, rotation, scale) VALUES (@type, @typeID, @layerID, @name, @ind, @longitude, @latitude, @altitude, @easting, @northing, @preident, @ident, @color, @iValue, @dValue, @time, @rotation, @scale);",
                new SQLiteParameter("@type", type),
                new SQLiteParameter("@typeID", typeID),
                new SQLiteParameter("@layerID", (long)layerID),
                new SQLiteParameter("@name", (object)p.name ?? DBNull.Value),
                new SQLiteParameter("@ind", ind),
                new SQLiteParameter("@longitude", p.Longitude),
                new SQLiteParameter("@latitude", p.Latitude),
                new SQLiteParameter("@altitude", p.Altitude),
                new SQLiteParameter("@easting", p.Easting),
                new SQLiteParameter("@northing", p.Northing),
                new SQLiteParameter("@preident", p.preident),
                new SQLiteParameter("@ident", p.ident),
                new SQLiteParameter("@color", ""),
                new SQLiteParameter("@iValue", pointIndex),
                new SQLiteParameter("@dValue", p.dValue),
                new SQLiteParameter("@time", p.time.ToBinary().ToString(CultureInfo.InvariantCulture)),
                new SQLiteParameter("@rotation", 0.0),
                new SQLiteParameter("@scale", 1.0));
        }

        /// <summary>
        /// Rewrites the layer's geometry in one transaction: its points (type 0), then for each of
        /// count features (polylines or polygons) the row insertRow writes and that row's corners
        /// (points rows of type). False, rolled back, when a statement fails.
        /// </summary>
        public static bool SaveGeometrySQL(SQLiteConnection conn, decimal layerID, List<Point> pts, int type, int count, Func<int, bool> insertRow, Func<int, int[]> corners)
        {
            bool ok = mapSQL.execSQL(conn, "BEGIN TRANSACTION;");
            ok = ok && RemoveGeometrySQL(conn, layerID);
            for (int i = 0; ok && i < pts.Count; i++)
                ok = SavePointSQL(conn, layerID, 0, -1, i, i, pts[i]);
            for (int f = 0; ok && f < count; f++)
            {
                ok = insertRow(f);
                long rowID = mapSQL.execScalar(conn, "SELECT last_insert_rowid();");
                int[] idx = corners(f);
                for (int i = 0; ok && i < idx.Length; i++)
                    ok = SavePointSQL(conn, layerID, type, rowID, i, idx[i], pts[idx[i]]);
            }
            return mapSQL.execSQL(conn, ok ? "COMMIT;" : "ROLLBACK;") && ok;
        }

        /// <summary>
        /// The layer's own points (type 0) in their order; null when the query fails.
        /// </summary>
        public static List<Point> LoadPointsSQL(SQLiteConnection conn, decimal layerID)
        {
            DataTable table = mapSQL.getSQL(conn, "SELECT * FROM points WHERE layerID=@layerID AND type=0 ORDER BY ind;",
                new SQLiteParameter("@layerID", (long)layerID));
            if (table == null)
                return null;
            List<Point> pts = new List<Point>(table.Rows.Count);
            foreach (DataRow row in table.Rows)
            {
                Point p = new Point();
                p.name = RowString(row, "name", null);
                p.Longitude = RowDouble(row, "longitude", 0);
                p.Latitude = RowDouble(row, "latitude", 0);
                p.Altitude = RowDouble(row, "altitude", 0);
                p.Easting = RowDouble(row, "easting", 0);
                p.Northing = RowDouble(row, "northing", 0);
                p.preident = RowInt(row, "preident", 0);
                p.ident = RowInt(row, "ident", 0);
                p.dValue = RowDouble(row, "dValue", 0);
                long t;
                if (long.TryParse(row["time"].ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out t))
                    p.time = DateTime.FromBinary(t);
                pts.Add(p);
            }
            return pts;
        }

        /// <summary>
        /// The layer's rows of the features table (polylines or polygons, in ID order) and for
        /// each the indices of its corners in the layer's list, from the points rows of the given
        /// type; null when a query fails.
        /// </summary>
        public static List<int[]> LoadCornersSQL(SQLiteConnection conn, decimal layerID, string featureTable, int type, out DataTable features)
        {
            features = mapSQL.getSQL(conn, "SELECT * FROM " + featureTable + " WHERE layerID=@layerID ORDER BY ID;", new SQLiteParameter("@layerID", (long)layerID));
            if (features == null)
                return null;
            DataTable table = mapSQL.getSQL(conn, "SELECT typeID, iValue FROM points WHERE layerID=@layerID AND type=@type ORDER BY typeID, ind;",
                new SQLiteParameter("@layerID", (long)layerID),
                new SQLiteParameter("@type", type));
            if (table == null)
                return null;
            Dictionary<long, List<int>> corners = new Dictionary<long, List<int>>();
            foreach (DataRow row in table.Rows)
            {
                long id = Convert.ToInt64(row["typeID"]);
                if (!corners.ContainsKey(id))
                    corners[id] = new List<int>();
                corners[id].Add(Convert.ToInt32(row["iValue"]));
            }
            List<int[]> result = new List<int[]>();
            foreach (DataRow row in features.Rows)
            {
                long id = Convert.ToInt64(row["ID"]);
                result.Add(corners.ContainsKey(id) ? corners[id].ToArray() : new int[0]);
            }
            return result;
        }

        /// <summary>
        /// Deletes the layer's points, polylines and polygons rows.
        /// </summary>
        public static bool RemoveGeometrySQL(SQLiteConnection conn, decimal layerID)
        {
            bool ok = mapSQL.execSQL(conn, "DELETE FROM points WHERE layerID=@layerID;", new SQLiteParameter("@layerID", (long)layerID));
            ok = mapSQL.execSQL(conn, "DELETE FROM polylines WHERE layerID=@layerID;", new SQLiteParameter("@layerID", (long)layerID)) && ok;
            ok = mapSQL.execSQL(conn, "DELETE FROM polygons WHERE layerID=@layerID;", new SQLiteParameter("@layerID", (long)layerID)) && ok;
            return ok;
        }

        /// <summary>
        /// Deletes the layer's geometry rows and its layers row.
        /// </summary>
        public static bool RemoveLayerSQL(SQLiteConnection conn, decimal layerID)
        {
            bool ok = RemoveGeometrySQL(conn, layerID);
            return mapSQL.execSQL(conn, "DELETE FROM layers WHERE ID=@ID;", new SQLiteParameter("@ID", (long)layerID)) && ok;
        }

        /// <summary>
        /// The values every layer keeps in its layers row: ID, parent, name and visibility.
        /// </summary>
        public static void LoadLayerRow(Layer layer, DataRow rw)
        {
            layer.ID = Convert.ToDecimal(rw["ID"]);
            layer.parentID = Convert.ToDecimal(rw["farm"]);
            layer.Name = rw["name"].ToString();
            layer.Visible = bool.Parse(rw["visible"].ToString());
        }

        public static double RowDouble(DataRow rw, string column, double def)
        {
            if (rw[column] == DBNull.Value || rw[column].ToString() == "")
                return def;
            return Convert.ToDouble(rw[column], CultureInfo.InvariantCulture);
        }

        public static int RowInt(DataRow rw, string column, int def)
        {
            if (rw[column] == DBNull.Value || rw[column].ToString() == "")
                return def;
            return Convert.ToInt32(rw[column], CultureInfo.InvariantCulture);
        }

        public static bool RowBool(DataRow rw, string column, bool def)
        {
            if (rw[column] == DBNull.Value || rw[column].ToString() == "")
                return def;
            string s = rw[column].ToString();
            if (s == "0") return false;
            if (s == "1") return true;
            return bool.Parse(s);
        }

        public static string RowString(DataRow rw, string column, string def)
        {
            if (rw[column] == DBNull.Value)
                return def;
            return rw[column].ToString();
        }

        #endregion

        #region gpx

        /// <summary>
        /// Opens a GPX 1.1 document at path; the caller writes its wpt/trk elements, then EndGpx.
        /// </summary>
        public static XmlWriter StartGpx(string path)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.Encoding = new UTF8Encoding(false);
            XmlWriter w = XmlWriter.Create(path, settings);
            w.WriteStartDocument();
            w.WriteStartElement("gpx", GPX.gpxType.Namespace);
            w.WriteAttributeString("version", "1.1");
            w.WriteAttributeString("creator", "FieldMAP");
            return w;
        }

        public static void EndGpx(XmlWriter w)
        {
            w.WriteEndElement();
            w.WriteEndDocument();
        }

        /// <summary>
        /// One wpt or trkpt element: the point's WGS84 latitude and longitude (worked out from its
        /// grid position in the project's coordinate system, on a copy), elevation, time when set,
        /// and name when it has one. Numbers are plain decimals (GPX's xsd:decimal, no exponent).
        /// </summary>
        public static void WriteGpxPoint(XmlWriter w, string element, Point p, DeviceInfo di)
        {
            Point wgs = Functions.recalcLatLonWGS84(p.ShallowCopy(), di.coordSystem, di.version);
            w.WriteStartElement(element);
            w.WriteAttributeString("lat", wgs.Latitude.ToString("0.###############", CultureInfo.InvariantCulture));
            w.WriteAttributeString("lon", wgs.Longitude.ToString("0.###############", CultureInfo.InvariantCulture));
            w.WriteElementString("ele", p.Altitude.ToString("0.###############", CultureInfo.InvariantCulture));
            if (p.time != default(DateTime))
                w.WriteElementString("time", XmlConvert.ToString(p.time, XmlDateTimeSerializationMode.Utc));
            if (!string.IsNullOrEmpty(p.name))
                w.WriteElementString("name", p.name);
            w.WriteEndElement();
        }

        #endregion
    }
}
