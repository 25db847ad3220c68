/*
 * Keeps a set of map polygons as one shared list of points plus, for each polygon, a ring of
 * indices into that list. Three parallel lists (polygons, colours, text-point indices) are updated
 * together by every insert, removal, reorder, load and undo, so index g names the same polygon in
 * each. Edits change these lists and set RenderGroupsChanged, and GetRenderGroups or Render then
 * rebuilds the vertex buffers through UpdateBuffers, which cuts each ring into triangles. Areas
 * come from the same rings: flat through LayerGeometry.Area, or over the corners' altitudes from
 * the triangles. The layer saves to and loads from XML and SQLite, keeps snapshots for undo, and
 * exports GeoJSON and GPX.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Linq;
using System.Xml;
using Newtonsoft.Json;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.GIS.GeoJSON;
using TALVIDEX.Common.GIS.Objects;
using TALVIDEX.Common.Localiser;
using TALVIDEX.Common.Render;
using TALVIDEX.Units;
using LorviRex.SQL;
using Point = TALVIDEX.Common.GIS.Objects.Point;
using Polygon = TALVIDEX.Common.GIS.Objects.Polygon;

namespace LorviRex.Layers
{
    /// <summary>
    /// A layer of polygons (paddocks, fields, application zones). The layer keeps one list of
    /// points; each polygon holds the indices of its ring in that list (not closed by repeating
    /// the first). A polygon may have a text point, a point of the list where its name and area
    /// are shown, which can be moved like any other point. Polygons are filled in the layer's
    /// colour, or each in its own colour and opacity when displayType is Individual, and drawn in
    /// list order (the last on top).
    /// </summary>
    public class PolygonLayer : Layer
    {
        /// <summary>
        /// Saved to SQL as its integer value, which LoadSQL casts straight back, so the numbers
        /// given here must stay as they are.
        /// </summary>
        public enum DisplayType : int
        {
            Normal = 0,
            Individual = 1
        }

        /// <summary>
        /// Every corner and every text point of every polygon. Rings and textPoints hold indices
        /// into this list, so removing entries needs the remapping that DeletePoint does. Add,
        /// AddPoint and InsertPoint always append fresh points, but rings read from XML or SQL may
        /// share an index.
        /// </summary>
        private List<Point> points = new List<Point>();
        /// <summary>
        /// Drawing and picking order: index 0 is drawn first and the last polygon lies on top,
        /// which is why checkInside searches from the end.
        /// </summary>
        private List<Polygon> polygons = new List<Polygon>();
        /// <summary>
        /// Parallel to polygons: each polygon's own fill colour. UpdateBuffers uses it only when
        /// displayType is Individual, but it is saved for every polygon.
        /// </summary>
        private List<Color> colours = new List<Color>();
        /// <summary>
        /// Parallel to polygons: the index in points of each polygon's text point, or -1 when the
        /// polygon has none.
        /// </summary>
        private List<int> textPoints = new List<int>();
        /// <summary>
        /// Snapshots pushed by AddUndo and taken back by Undo through LayerGeometry; Clear leaves
        /// them untouched.
        /// </summary>
        private List<Snapshot> undoList = new List<Snapshot>();
        /// <summary>
        /// Replaced by each UpdateBuffers call, which disposes the old groups first.
        /// </summary>
        private List<IRenderGroup> renderGroups = new List<IRenderGroup>();
        /// <summary>
        /// Index into polygons of the picked polygon, -1 for none. Add and RemovePolygonAt shift it
        /// so it keeps naming the same polygon, and it is reset to -1 wherever the whole order is
        /// replaced: sort, undo, loads and Clear.
        /// </summary>
        private int selected = -1;
        /// <summary>
        /// Set only by setKeyProperties; until then no key symbol is built, even when ShowInKey is
        /// on.
        /// </summary>
        private bool keySet = false;

        private Color _fillColor = Color.LightGreen;
        private Color _lineColor = Color.Black;
        private float _lineSize = 1f;
        /// <summary>
        /// Layer-wide fill opacity, used for every polygon in Normal mode and for the key square in
        /// either mode.
        /// </summary>
        private double fillOpacity = 1.0;
        private DisplayType _displayType = DisplayType.Normal;
        private bool _showNames = false;
        private bool showAreas = false;
        private bool showLengths = false;
        private bool showPoints = false;
        private Color textColour = Color.Black;
        private int textSize = 10;
        private Color slColour = Color.Blue;
        private int slSize = 14;
        /// <summary>
        /// Backs AreaDecimalPlaces and becomes the precision of the "F" format in AreaText.
        /// </summary>
        private int decPlace = 1;
        private bool use3DAreas = false;

        /// <summary>
        /// A copy of the layer's points and polygons, kept for Undo.
        /// </summary>
        private class Snapshot
        {
            /// <summary>
            /// Lists owned by the snapshot: AddUndo fills them with copies, and Undo installs them
            /// as the layer's own lists without copying them again.
            /// </summary>
            public List<Point> points;
            public List<Polygon> polygons;
            public List<Color> colours;
            public List<int> textPoints;
        }

        /// <summary>
        /// RenderGroupsChanged starts true so the first GetRenderGroups or Render builds the
        /// buffers.
        /// </summary>
        public PolygonLayer(DeviceInfo dinfo) : base(dinfo)
        {
            Name = Localisation.PolygonLayer_Polygon;
            RenderGroupsChanged = true;
        }

        public override Layer.Type LayerType
        {
            get { return Layer.Type.PolygonLayer; }
        }

        public override string XMLDocName
        {
            get { return "PolygonLayer"; }
        }

        public override bool SupportsKey
        {
            get { return true; }
        }

        #region properties

        /// <summary>
        /// Every setter from here on sets RenderGroupsChanged, so a change appears at the next
        /// GetRenderGroups or Render call rather than straight away.
        /// </summary>
        [GlobalCategory("GCA__General"), GlobalProperty("PolygonLayer_GPA_ShowInKey"), GlobalDescription("PolygonLayer_GDA_ShowInKey")]
        public override bool ShowInKey
        {
            get { return base.ShowInKey; }
            set { base.ShowInKey = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("GCA_Colours"), GlobalProperty("PolygonLayer_GPA_FillColour"), GlobalDescription("PolygonLayer_GDA_illColourOfThePolygons")]
        public Color fillColor
        {
            get { return _fillColor; }
            set { _fillColor = value; RenderGroupsChanged = true; }
        }

        /// <summary>
        /// Opacity of the layer's fill, 0 (clear) to 1.
        /// </summary>
        [GlobalCategory("GCA_Colours"), GlobalProperty("PolygonLayer_GPA_FillOpacity"), GlobalDescription("PolygonLayer_GDA_FillOpacity0010")]
        public double FillOpacity
        {
            get { return fillOpacity; }
            set { fillOpacity = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("GCA_Colours"), GlobalProperty("PolygonLayer_GPA_LineColour"), GlobalDescription("PolygonLayer_GDA_ColourOfTheLines")]
        public Color lineColor
        {
            get { return _lineColor; }
            set { _lineColor = value; RenderGroupsChanged = true; }
        }

        /// <summary>
        /// Hidden from the property grid; it also sets the size of the corner squares drawn when
        /// ShowPoints is on.
        /// </summary>
        [Browsable(false)]
        public float lineSize
        {
            get { return _lineSize; }
            set { _lineSize = value; RenderGroupsChanged = true; }
        }

        /// <summary>
        /// Normal fills every polygon in fillColor at FillOpacity; Individual each in the colour
        /// it was added with, at its own FillOpacity.
        /// </summary>
        [GlobalCategory("GCA_Appearance"), GlobalProperty("PolygonLayer_GPA_DisplayType"), GlobalDescription("PolygonLayer_GDA_DisplayType")]
        public DisplayType displayType
        {
            get { return _displayType; }
            set { _displayType = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("GCA_Appearance"), GlobalProperty("PolygonLayer_GPA_ShowPoints"), GlobalDescription("PolygonLayer_GDA_ShowPoints")]
        public bool ShowPoints
        {
            get { return showPoints; }
            set { showPoints = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("GCA_Text"), GlobalProperty("PolygonLayer_GPA_ShowNames"), GlobalDescription("PolygonLayer_GDA_ShowNames")]
        public bool showNames
        {
            get { return _showNames; }
            set { _showNames = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("GCA_Text"), GlobalProperty("PolygonLayer_GPA_ShowAreas"), GlobalDescription("PolygonLayer_GDA_ShowAreas")]
        public bool ShowAreas
        {
            get { return showAreas; }
            set { showAreas = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("GCA_Text"), GlobalProperty("PolygonLayer_GPA_Use3DAreas"), GlobalDescription("PolygonLayer_GDA_Use3DArea")]
        public bool Use3DAreas
        {
            get { return use3DAreas; }
            set { use3DAreas = value; RenderGroupsChanged = true; }
        }

        /// <summary>
        /// Used as the precision of the "F" format, so a value of 2 gives "F2" and 1.234 is shown
        /// as "1.23".
        /// </summary>
        [GlobalCategory("GCA_Text"), GlobalProperty("PolygonLayer_GPA_AreaDecimalPlaces"), GlobalDescription("PolygonLayer_GDA_NumberOfDecimalPlacesToRoundTheAreaDisplayTo")]
        public int AreaDecimalPlaces
        {
            get { return decPlace; }
            set { decPlace = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("GCA_Text"), GlobalProperty("PolygonLayer_GPA_TextColour"), GlobalDescription("PolygonLayer_GDA_ColourOfTheText")]
        public Color TextColour
        {
            get { return textColour; }
            set { textColour = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("GCA_Text"), GlobalProperty("PolygonLayer_GPA_TextSize"), GlobalDescription("PolygonLayer_GDA_TextSizeForTheNamesAreas")]
        public int TextSize
        {
            get { return textSize; }
            set { textSize = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("PolygonLayer_GCA_ShowLengths"), GlobalProperty("PolygonLayer_GPA_ShowLengths"), GlobalDescription("PolygonLayer_GDA_ShowLineLengths")]
        public bool ShowLengths
        {
            get { return showLengths; }
            set { showLengths = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("PolygonLayer_GCA_ShowLengths"), GlobalProperty("PolygonLayer_GPA_ShowLengthsTextColour"), GlobalDescription("PolygonLayer_GDA_ColourOfTheShowLengthsFeatureText")]
        public Color ShowLengthsTextColour
        {
            get { return slColour; }
            set { slColour = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("PolygonLayer_GCA_ShowLengths"), GlobalProperty("PolygonLayer_GPA_ShowLengthsTextSize"), GlobalDescription("PolygonLayer_GDA_TextSizeForTheShowLengthsFeature")]
        public int ShowLengthsTextSize
        {
            get { return slSize; }
            set { slSize = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("GCA_Stats"), GlobalProperty("PolygonLayer_GPA_PolygonCount"), GlobalDescription("PolygonLayer_GDA_NumberOfPolygonsPaddocks")]
        public int PolygonCount
        {
            get { return polygons.Count; }
        }

        /// <summary>
        /// Includes text points as well as ring corners.
        /// </summary>
        [GlobalCategory("GCA_Stats"), GlobalProperty("PolygonLayer_GPA_PointCount"), GlobalDescription("PolygonLayer_GDA_NumberOfPointsUsed")]
        public int PointCount
        {
            get { return points.Count; }
        }

        /// <summary>
        /// Plan area of all the polygons, in the user's area unit.
        /// </summary>
        [GlobalCategory("GCA_Stats"), GlobalProperty("PolygonLayer_GPA_TotalArea"), GlobalDescription("PolygonLayer_GDA_TotalAreaOfAllPolygonsInThisLayer")]
        public string TotalArea
        {
            get
            {
                // Rings with fewer than three corners add 0, because GetArea returns 0 for them.
                double total = 0;
                for (int i = 0; i < polygons.Count; i++)
                    total += GetArea(i);
                return AreaText(total);
            }
        }

        /// <summary>
        /// Surface area of all the polygons over their corners' altitudes, in the user's area unit.
        /// </summary>
        [GlobalCategory("GCA_Stats"), GlobalProperty("PolygonLayer_GPA_TotalArea3D"), GlobalDescription("PolygonLayer_GDA_TotalEstimated3DAreaOfAllPolygonsInThisLayer")]
        public string TotalArea3D
        {
            get
            {
                // A polygon that does not cut into triangles adds its plan area, because GetArea3D
                // falls back to GetArea.
                double total = 0;
                for (int i = 0; i < polygons.Count; i++)
                    total += GetArea3D(i);
                return AreaText(total);
            }
        }

        /// <summary>
        /// Index of the polygon the last Select picked, -1 when none.
        /// </summary>
        [Browsable(false)]
        public int SelectedIndex
        {
            get { return selected; }
        }

        /// <summary>
        /// An area in square metres as the layer shows it: in the user's area unit, to
        /// AreaDecimalPlaces.
        /// </summary>
        public string AreaText(double squareMetres)
        {
            // Converts through UnitConverter from square metres to the user's area unit. For
            // example, if that unit is hectares, 12345.6 m² becomes 1.23456, and with
            // AreaDecimalPlaces 1 it reads "1.2" followed by the unit's symbol.
            UnitConverter.Unit unit = di.units.AreaUserUnit;
            double v = UnitConverter.Units.Convert(di.units.AreaSquareMetres, unit, squareMetres);
            return v.ToString("F" + AreaDecimalPlaces) + " " + unit.Symbol;
        }

        #endregion

        #region polygons

        public Polygon GetPolygon(int index)
        {
            return polygons[index];
        }

        /// <summary>
        /// Fill colour of polygon index (used when displayType is Individual).
        /// </summary>
        public Color GetColour(int index)
        {
            return colours[index];
        }

        /// <summary>
        /// Plan area of polygon index, in square metres.
        /// </summary>
        public double GetArea(int index)
        {
            // A ring of zero to two corners encloses nothing, so LayerGeometry.Area is not asked
            // about it.
            if (polygons[index].points.Length < 3)
                return 0;
            return LayerGeometry.Area(points, polygons[index].points);
        }

        /// <summary>
        /// Surface area of polygon index in square metres: the polygon is cut into triangles
        /// between its corners and each triangle is taken at its corners' altitudes. The plan
        /// area when the outline does not cut into triangles (it crosses itself).
        /// </summary>
        public double GetArea3D(int index)
        {
            List<Point> verts;
            List<int> tris;
            // Self-crossing or too-short rings are measured flat instead of failing.
            if (!Triangulate(index, out verts, out tris))
                return GetArea(index);
            double area = 0;
            // Each group of three indices is one triangle, and its area is half the length of the
            // cross product of two of its edges. For example, (0,0,0), (10,0,0), (0,10,10) gives
            // u=(10,0,0), v=(0,10,10) and a cross product of (0,-100,100), so the area is 141.42/2
            // = 70.71 against a plan area of 50. The t + 2 bound skips any incomplete triple at
            // the end.
            for (int t = 0; t + 2 < tris.Count; t += 3)
            {
                Point a = verts[tris[t]], b = verts[tris[t + 1]], c = verts[tris[t + 2]];
                double ux = b.Easting - a.Easting, uy = b.Northing - a.Northing, uz = b.Altitude - a.Altitude;
                double vx = c.Easting - a.Easting, vy = c.Northing - a.Northing, vz = c.Altitude - a.Altitude;
                double cx = uy * vz - uz * vy, cy = uz * vx - ux * vz, cz = ux * vy - uy * vx;
                area += Math.Sqrt(cx * cx + cy * cy + cz * cz) / 2.0;
            }
            return area;
        }

        /// <summary>
        /// Triangles covering polygon index: their corners (each at the altitude of the nearest
        /// corner of the ring) and their indices, three a triangle. False when the ring has
        /// fewer than three corners or does not cut into triangles.
        /// </summary>
        private bool Triangulate(int index, out List<Point> verts, out List<int> tris)
        {
            // Both outputs are set to null first, so they are null on every false return.
            verts = null;
            tris = null;
            int[] ring = polygons[index].points;
            if (ring.Length < 3)
                return false;
            // Only eastings and northings are passed to the triangulator; altitudes are put back
            // on the resulting vertices below.
            Vector2D[] outline = new Vector2D[ring.Length];
            for (int i = 0; i < ring.Length; i++)
                outline[i] = new Vector2D(points[ring[i]].Easting, points[ring[i]].Northing);
            TALVIDEX.Common.Render.Triangulator tr = new TALVIDEX.Common.Render.Triangulator(outline);
            try
            {
                // The Triangulator reports a failure by throwing, which the catch below turns into
                // false.
                tr.Triangulate();
            }
            catch (Exception)
            {
                // A ring crossing itself (a bad polygon) does not triangulate.
                return false;
            }
            // verts is built in RenderPoints order, so the indices in RenderIndices refer to it
            // directly.
            verts = new List<Point>(tr.RenderPoints.Count);
            foreach (Vector2D v in tr.RenderPoints)
            {
                Point p = new Point(v.X, v.Y);
                // Each vertex takes the altitude of the ring corner closest to it in plan, by
                // squared distance. A vertex lying on a corner has distance 0 and keeps that
                // corner's altitude. Ties go to the earlier corner because the comparison is
                // strict.
                int nearest = 0;
                double best = double.MaxValue;
                for (int i = 0; i < ring.Length; i++)
                {
                    double dx = points[ring[i]].Easting - v.X, dy = points[ring[i]].Northing - v.Y;
                    double d = dx * dx + dy * dy;
                    if (d < best)
                    {
                        best = d;
                        nearest = i;
                    }
                }
                p.Altitude = points[ring[nearest]].Altitude;
                verts.Add(p);
            }
            // Three indices per triangle, referring to the verts built above.
            tris = tr.RenderIndices;
            return true;
        }

        /// <summary>
        /// Adds a polygon through copies of pts, unnamed, in the layer's fill colour, opaque, with
        /// value 0 and no text point; a last point repeating the first is dropped. The buffers
        /// are left to the caller.
        /// </summary>
        public int Add(Point[] pts)
        {
            // Uses open=true, no text point, an empty name, the layer's fill colour, value 0,
            // opacity 1 and position -1 (on top).
            return Add(pts, null, false, -1, "", true, fillColor, 0, 1);
        }

        /// <summary>
        /// Adds a polygon through copies of pts, named name, filled in fillColour (when
        /// displayType is Individual) at opacity, with value dValue. textPt null: no text point;
        /// otherwise a copy of it becomes the polygon's text point, placed at the polygon's
        /// centre when calcTextPoint is set. index is where it goes in the drawing order (-1: on
        /// top). open drops a last point that repeats the first (rings read closed from files).
        /// The buffers are left to the caller. Returns the polygon's index.
        /// </summary>
        public int Add(Point[] pts, Point textPt, bool calcTextPoint, int index, string name, bool open, Color fillColour, double dValue, double opacity)
        {
            // Only easting and northing are compared to find a closing point; altitude is ignored.
            // Five points whose last matches the first give a ring of four. The count > 1 guard
            // keeps a single point from being dropped.
            int count = pts.Length;
            if (open && count > 1 && pts[0].Easting == pts[count - 1].Easting && pts[0].Northing == pts[count - 1].Northing)
                count--;
            int[] ring = new int[count];
            for (int i = 0; i < count; i++)
            {
                // Copies are appended at the end, so the ring gets consecutive new indices: with
                // 10 points already stored, a four-corner polygon gets ring [10, 11, 12, 13].
                points.Add(pts[i].ShallowCopy());
                ring[i] = points.Count - 1;
            }

            Polygon pg = new Polygon();
            pg.points = ring;
            pg.name = name ?? "";
            pg.dValue = dValue;
            pg.FillOpacity = opacity;

            int text = -1;
            // Centre divides by the number of corners, so a text point that should be centred on
            // an empty ring is not added at all.
            if (textPt != null && !(calcTextPoint && count == 0))
            {
                // The copy keeps textPt's other fields; with calcTextPoint set, only its position
                // and altitude are replaced by the ring's centre.
                Point tp = textPt.ShallowCopy();
                if (calcTextPoint)
                {
                    Point c = Centre(ring);
                    tp.Easting = c.Easting;
                    tp.Northing = c.Northing;
                    tp.Altitude = c.Altitude;
                }
                points.Add(tp);
                text = points.Count - 1;
            }

            // A position outside 0..Count appends the polygon. With 3 polygons, index 7 gives
            // position 3; index 1 inserts at 1 and moves the old polygons 1 and 2 to 2 and 3.
            int pos = (index < 0 || index > polygons.Count) ? polygons.Count : index;
            polygons.Insert(pos, pg);
            // colours and textPoints are inserted at the same position so they stay parallel to
            // polygons.
            colours.Insert(pos, fillColour);
            textPoints.Insert(pos, text);
            // A selection at or after the insertion point moves up with its polygon: with selected
            // 1 and an insert at 1, selected becomes 2.
            if (selected >= pos)
                selected++;
            modified = true;
            RenderGroupsChanged = true;
            return pos;
        }

        /// <summary>
        /// Centre of the ring: its centroid, or the mean of its corners when it has no area.
        /// Its altitude is the corners' mean.
        /// </summary>
        private Point Centre(int[] ring)
        {
            // Centroid by the shoelace sums: cross is twice the signed area of the triangle formed
            // by the first corner, pj and pi. For the square (0,0),(2,0),(2,2),(0,2) the sums are
            // a = 8, cx = 24, cy = 24, so the centre is (24/24, 24/24) = (1, 1). The sign of a
            // cancels, so either winding gives the same point.
            double sx = 0, sy = 0, sz = 0, a = 0, cx = 0, cy = 0;
            int n = ring.Length;
            // j starts at the last corner, so the closing edge from the last corner back to the
            // first is included.
            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                Point pi = points[ring[i]], pj = points[ring[j]];
                sx += pi.Easting;
                sy += pi.Northing;
                sz += pi.Altitude;
                // Taken about the first corner, to keep the products small.
                double xi = pi.Easting - points[ring[0]].Easting, yi = pi.Northing - points[ring[0]].Northing;
                double xj = pj.Easting - points[ring[0]].Easting, yj = pj.Northing - points[ring[0]].Northing;
                double cross = xj * yi - xi * yj;
                a += cross;
                cx += (xi + xj) * cross;
                cy += (yi + yj) * cross;
            }
            Point c;
            // A ring with no area (collinear, or fewer than three corners) would divide by zero,
            // so it uses the mean of its corners instead.
            if (Math.Abs(a) > 1e-9)
                c = new Point(points[ring[0]].Easting + cx / (3 * a), points[ring[0]].Northing + cy / (3 * a));
            else
                c = new Point(sx / n, sy / n);
            // In both cases the altitude is the plain mean of the corners.
            c.Altitude = sz / n;
            return c;
        }

        /// <summary>
        /// Draws on: adds pt to the end of the last polygon's ring (a new polygon when there is
        /// none) and rebuilds the buffers; returns the point's index.
        /// </summary>
        public override int AddPoint(TALVIDEX.Common.GIS.Objects.Point pt)
        {
            // The first point drawn starts a one-corner polygon. It stays unfilled and cannot be
            // picked until it has three corners.
            if (polygons.Count == 0)
            {
                Add(new Point[] { pt }, null, false, -1, "", false, fillColor, 0, 1);
            }
            else
            {
                points.Add(pt.ShallowCopy());
                Polygon last = polygons[polygons.Count - 1];
                // Ring arrays are replaced rather than resized: a new array one longer, with the
                // new point's index last.
                int[] ring = new int[last.points.Length + 1];
                Array.Copy(last.points, ring, last.points.Length);
                ring[ring.Length - 1] = points.Count - 1;
                last.points = ring;
                modified = true;
            }
            // Rebuilds the buffers straight away instead of only flagging them, so the new corner
            // shows at once.
            UpdateBuffers();
            return points.Count - 1;
        }

        /// <summary>
        /// Puts a new corner at (easting, northing) into the ring edge nearest it (the closing
        /// edge included), if one is within radius; its altitude is taken along the edge. Returns
        /// the new point's index, -1 when no edge is near enough.
        /// </summary>
        public int InsertPoint(double easting, double northing, double radius)
        {
            int bestPolygon = -1, bestCorner = -1;
            // Starting from radius means only edges within radius count. Because the comparison is
            // <=, a later edge or polygon at the same distance replaces an earlier one.
            double bestDist = radius;
            for (int g = 0; g < polygons.Count; g++)
            {
                int[] ring = polygons[g].points;
                // A one-corner ring has no edge. A two-corner ring gives two edges here, the same
                // segment in both directions.
                if (ring.Length < 2)
                    continue;
                for (int i = 0; i < ring.Length; i++)
                {
                    // j wraps to 0 for the last corner, so the closing edge is tested too.
                    int j = (i + 1) % ring.Length;
                    double d = LayerGeometry.DistanceToSegment(points[ring[i]], points[ring[j]], easting, northing);
                    if (d <= bestDist)
                    {
                        bestDist = d;
                        bestPolygon = g;
                        // The new corner goes right after corner i. For ring [5, 6, 7] and the
                        // closing edge (i = 2), bestCorner is 3 and the new index goes at the end,
                        // between 7 and the wrap back to 5.
                        bestCorner = i + 1;
                    }
                }
            }
            if (bestPolygon < 0)
                return -1;

            Polygon pg = polygons[bestPolygon];
            Point a = points[pg.points[bestCorner - 1]];
            // The modulo brings the closing-edge case back to corner 0.
            Point b = points[pg.points[bestCorner % pg.points.Length]];
            Point np = new Point(easting, northing);
            double ab = Functions.distance(a, b);
            // Altitude is interpolated by distance from a along the edge. With a at 10 m, b at 20
            // m, a 100 m edge and the new point 25 m from a, it gets 12.5 m. A zero-length edge
            // takes a's altitude.
            np.Altitude = ab > 0 ? a.Altitude + (b.Altitude - a.Altitude) * Functions.distance(a, np) / ab : a.Altitude;
            points.Add(np);

            // The ring is copied to a list for the insert and then stored as a new array.
            List<int> ring2 = new List<int>(pg.points);
            ring2.Insert(bestCorner, points.Count - 1);
            pg.points = ring2.ToArray();
            modified = true;
            RenderGroupsChanged = true;
            return points.Count - 1;
        }

        /// <summary>
        /// Deletes point index from the layer and from every ring through it; a polygon left with
        /// fewer than three corners goes too, with its text point. Deleting a text point leaves
        /// its polygon without one.
        /// </summary>
        public bool DeletePoint(int index)
        {
            // An out-of-range index returns false and changes nothing.
            if (index < 0 || index >= points.Count)
                return false;
            // Runs from the last polygon down, so RemovePolygonAt does not shift the polygons
            // still to be visited.
            for (int g = polygons.Count - 1; g >= 0; g--)
            {
                // Checked before the ring test, so a polygon loses its text point even when its
                // ring does not pass through the deleted point.
                if (textPoints[g] == index)
                    textPoints[g] = -1;
                int[] ring = polygons[g].points;
                if (Array.IndexOf(ring, index) < 0)
                    continue;
                polygons[g].points = LayerGeometry.Without(ring, index);
                // A triangle that loses a corner is left with two, so the whole polygon goes,
                // along with its colour and text point entries.
                if (polygons[g].points.Length < 3)
                    RemovePolygonAt(g);
            }
            // The point itself and the corners and text points of removed polygons are no longer
            // used.
            bool[] used = new bool[points.Count];
            for (int g = 0; g < polygons.Count; g++)
            {
                foreach (int i in polygons[g].points)
                    used[i] = true;
                if (textPoints[g] >= 0)
                    used[textPoints[g]] = true;
            }
            // Compact returns an old-to-new index map; every ring and text point is rewritten
            // through it so they still name the same points after the list shrinks.
            int[] map = LayerGeometry.Compact(ref points, used);
            for (int g = 0; g < polygons.Count; g++)
            {
                polygons[g].points = LayerGeometry.Remap(polygons[g].points, map);
                if (textPoints[g] >= 0)
                    textPoints[g] = map[textPoints[g]];
            }
            modified = true;
            RenderGroupsChanged = true;
            return true;
        }

        private void RemovePolygonAt(int g)
        {
            // The three parallel lists lose the same entry. A selection after g moves down with
            // its polygon (selected 4, remove 2: selected 3), and selecting the removed polygon
            // clears it.
            polygons.RemoveAt(g);
            colours.RemoveAt(g);
            textPoints.RemoveAt(g);
            if (selected == g)
                selected = -1;
            else if (selected > g)
                selected--;
        }

        /// <summary>
        /// The polygon whose text point is point pointIndex, -1 when it is no polygon's.
        /// </summary>
        public int IsTextPoint(int pointIndex)
        {
            // textPoints uses -1 for "none", so asking about -1 would otherwise find the first
            // polygon without a text point.
            if (pointIndex < 0)
                return -1;
            // If several polygons share a text point, the first one is returned.
            return textPoints.IndexOf(pointIndex);
        }

        /// <summary>
        /// The topmost polygon (last drawn) holding pt, -1 when none does.
        /// </summary>
        public int checkInside(Point pt)
        {
            // Searches from the last polygon down, because later polygons are drawn over earlier
            // ones.
            for (int g = polygons.Count - 1; g >= 0; g--)
            {
                // Rings with fewer than three corners enclose nothing and are skipped.
                if (polygons[g].points.Length >= 3 && LayerGeometry.Inside(points, polygons[g].points, pt.Easting, pt.Northing))
                    return g;
            }
            return -1;
        }

        /// <summary>
        /// Orders the polygons largest first, so that smaller ones lying on larger ones are drawn
        /// over them and picked first; polygons of equal area keep their order.
        /// </summary>
        public void sortPolygonDisplayOrder()
        {
            // Areas are computed once, before the ordering, rather than on every comparison.
            double[] areas = new double[polygons.Count];
            for (int g = 0; g < polygons.Count; g++)
                areas[g] = GetArea(g);
            // OrderByDescending is a stable sort, so equal areas keep their order: areas [5, 20,
            // 5] give the order [1, 0, 2].
            int[] order = Enumerable.Range(0, polygons.Count).OrderByDescending(g => areas[g]).ToArray();
            List<Polygon> pgs = new List<Polygon>(order.Length);
            List<Color> cols = new List<Color>(order.Length);
            List<int> texts = new List<int>(order.Length);
            foreach (int g in order)
            {
                pgs.Add(polygons[g]);
                cols.Add(colours[g]);
                texts.Add(textPoints[g]);
            }
            // New lists built in the same order replace all three, keeping them parallel.
            polygons = pgs;
            colours = cols;
            textPoints = texts;
            // Indices have changed, so the selection would name a different polygon and is
            // cleared.
            selected = -1;
            RenderGroupsChanged = true;
        }

        /// <summary>
        /// The polygons as a GeoJSON FeatureCollection (WGS84 longitude, latitude, altitude;
        /// rings closed), each with its name and value as application depth; value -10 is a Void
        /// polygon and -1 a NonApply one, as the .vri import reads them.
        /// </summary>
        public string toGeoJSON()
        {
            FeatureCollection fc = new FeatureCollection();
            foreach (Polygon pg in polygons)
            {
                int n = pg.points.Length;
                // Rings under three corners are left out, so there can be fewer features than
                // PolygonCount.
                if (n < 3)
                    continue;
                Feature f = new Feature();
                f.geometry = new FeatureGeometry(GeometryType.Polygon);
                // One ring of n + 1 positions, each holding longitude, latitude and altitude.
                f.geometry.coordinates = new double[1, n + 1, 3];
                for (int j = 0; j <= n; j++)
                {
                    // j = n wraps to corner 0, which closes the ring as GeoJSON expects.
                    Point p = points[pg.points[j % n]];
                    // Only the copy is passed to the conversion. The altitude is written from the
                    // layer's point as stored, not converted.
                    Point wgs = Functions.recalcLatLonWGS84(p.ShallowCopy(), di.coordSystem, di.version);
                    f.geometry.coordinates[0, j, 0] = wgs.Longitude;
                    f.geometry.coordinates[0, j, 1] = wgs.Latitude;
                    f.geometry.coordinates[0, j, 2] = p.Altitude;
                }
                f.properties.name = pg.name;
                // Exact comparisons: only -10 and -1 are special. Every other value, 0 included,
                // is an Allow polygon with that value as its depth.
                if (pg.dValue == -10)
                    f.properties.type = PolygonApplicationType.Void;
                else if (pg.dValue == -1)
                    f.properties.type = PolygonApplicationType.NonApply;
                else
                {
                    f.properties.type = PolygonApplicationType.Allow;
                    f.properties.application_depth = pg.dValue;
                }
                fc.features.Add(f);
            }
            return JsonConvert.SerializeObject(fc);
        }

        #endregion

        #region points

        public override TALVIDEX.Common.GIS.Objects.Point GetPoint(int index)
        {
            return points[index];
        }

        public override bool MovePoint(int index, double newEast, double newNorth, double newAlt)
        {
            // A false from SetPoint is passed on, and the layer is not marked modified.
            if (!LayerGeometry.SetPoint(points, index, newEast, newNorth, newAlt))
                return false;
            modified = true;
            RenderGroupsChanged = true;
            return true;
        }

        public override bool ReplacePoint(int index, TALVIDEX.Common.GIS.Objects.Point newPt)
        {
            // A copy is stored, so the caller's object is not shared with the layer.
            if (!LayerGeometry.SetPoint(points, index, newPt.ShallowCopy()))
                return false;
            modified = true;
            RenderGroupsChanged = true;
            return true;
        }

        /// <summary>
        /// The point (a corner or a text point) nearest (easting, northing) within radius, or -1.
        /// </summary>
        public override int FindPoint(double easting, double northing, double radius)
        {
            // Text points are in points too, so they can be found and dragged like corners.
            return LayerGeometry.FindPoint(points, easting, northing, radius);
        }

        public override bool MoveLayer(double Xoff, double Yoff, double AltOff)
        {
            // Moves every stored point, text points included.
            LayerGeometry.MovePoints(points, Xoff, Yoff, AltOff);
            modified = true;
            RenderGroupsChanged = true;
            return true;
        }

        public override void Clear()
        {
            // The undo snapshots are left in place.
            points.Clear();
            polygons.Clear();
            colours.Clear();
            textPoints.Clear();
            selected = -1;
            modified = true;
            RenderGroupsChanged = true;
        }

        public override RectangleF GetBounds()
        {
            return LayerGeometry.Bounds(points);
        }

        /// <summary>
        /// Picks the topmost polygon holding (X, Y).
        /// </summary>
        public override bool Select(double X, double Y, double Z)
        {
            // Z is not used; picking is by plan position only. The rebuild flag is set so the
            // yellow highlight follows the new selection.
            selected = checkInside(new Point(X, Y));
            RenderGroupsChanged = true;
            return selected >= 0;
        }

        #endregion

        #region undo

        public override void AddUndo()
        {
            Snapshot s = new Snapshot();
            // The snapshot gets its own point list from LayerGeometry.CopyPoints.
            s.points = LayerGeometry.CopyPoints(points);
            s.polygons = new List<Polygon>(polygons.Count);
            foreach (Polygon pg in polygons)
            {
                // Only points, name, dValue and FillOpacity are copied into the snapshot's
                // polygons.
                Polygon c = new Polygon();
                // A fresh array, so the snapshot shares no ring with the live polygons.
                c.points = (int[])pg.points.Clone();
                c.name = pg.name;
                c.dValue = pg.dValue;
                c.FillOpacity = pg.FillOpacity;
                s.polygons.Add(c);
            }
            s.colours = new List<Color>(colours);
            s.textPoints = new List<int>(textPoints);
            LayerGeometry.PushUndo(undoList, s);
        }

        public override void RemoveUndo()
        {
            LayerGeometry.DropUndo(undoList);
        }

        public override void Undo()
        {
            Snapshot s = null;
            // Returns with the layer unchanged when PopUndo yields no snapshot.
            if (!LayerGeometry.PopUndo(undoList, ref s))
                return;
            // The snapshot's lists become the layer's own, restoring all four lists together so
            // they stay parallel.
            points = s.points;
            polygons = s.polygons;
            colours = s.colours;
            textPoints = s.textPoints;
            // The restored polygons may differ from the current ones, so the selection is cleared.
            selected = -1;
            modified = true;
            RenderGroupsChanged = true;
        }

        #endregion

        #region render

        public override bool setKeyProperties(double X, double Y, double Z, double size)
        {
            // The key position and size are read by UpdateBuffers when it builds the key square.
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
            // Buffers are rebuilt lazily, only after something has set the flag.
            if (RenderGroupsChanged)
                UpdateBuffers();
            return renderGroups;
        }

        /// <summary>
        /// Rebuilds the vertex lists: a triangle list filling the polygons in drawing order (a
        /// polygon that does not cut into triangles is only outlined), a line list of the
        /// outlines, the corners when ShowPoints, the selected polygon's outline in yellow, and
        /// the key symbol (a filled square) when the layer is in the key.
        /// </summary>
        public override bool UpdateBuffers()
        {
            // The old groups are disposed before the list is replaced.
            LayerGeometry.DisposeGroups(renderGroups);
            renderGroups = new List<IRenderGroup>();

            RenderGroup fill = new RenderGroup();
            RenderGroup outline = new RenderGroup();
            for (int g = 0; g < polygons.Count; g++)
            {
                // Individual mode fills each polygon in its own colour and opacity; Normal mode
                // uses the layer's for all.
                Color c = displayType == DisplayType.Individual
                    ? LayerGeometry.WithOpacity(colours[g], polygons[g].FillOpacity)
                    : LayerGeometry.WithOpacity(fillColor, FillOpacity);
                List<Point> verts;
                List<int> tris;
                // A polygon that does not triangulate gets no fill but still has its outline added
                // below.
                if (Triangulate(g, out verts, out tris))
                {
                    // Each index adds one vertex, so fill becomes a plain triangle list. Polygons
                    // are added in list order, so later ones come after earlier ones.
                    foreach (int t in tris)
                        fill.colVertices.Add(LayerGeometry.Vertex(di, verts[t].Easting, verts[t].Northing, verts[t].Altitude, c));
                }
                // Every polygon gets an outline, even one under three corners; AddRing draws
                // nothing for a single corner.
                AddRing(outline, polygons[g].points, lineColor);
            }
            renderGroups.Add(LayerGeometry.Finish(di, fill, 3));
            renderGroups.Add(LayerGeometry.Finish(di, outline, 2));

            // Only ring corners get squares here; text points do not.
            if (ShowPoints)
            {
                RenderGroup corners = new RenderGroup();
                foreach (Polygon pg in polygons)
                    foreach (int i in pg.points)
                        LayerGeometry.AddSquare(di, corners, points[i].Easting, points[i].Northing, points[i].Altitude, lineSize, lineColor);
                renderGroups.Add(LayerGeometry.Finish(di, corners, 2));
            }

            // The picked polygon's outline goes in its own yellow group, added after the layer's
            // outlines.
            if (selected >= 0 && selected < polygons.Count)
            {
                RenderGroup sel = new RenderGroup();
                AddRing(sel, polygons[selected].points, Color.Yellow);
                renderGroups.Add(LayerGeometry.Finish(di, sel, 2));
            }

            if (keySet && ShowInKey)
            {
                // Half the key size. With keySize 10, the square spans 5 either side of the key
                // position.
                double r = keySize / 2.0;
                double e = keyPosition.Easting, n = keyPosition.Northing, alt = keyPosition.Altitude;
                Color c = LayerGeometry.WithOpacity(fillColor, FillOpacity);
                RenderGroup keyFill = new RenderGroup();
                // Two triangles cover the square: lower-left, lower-right, upper-right, then
                // lower-left, upper-right, upper-left.
                keyFill.colVertices.Add(LayerGeometry.Vertex(di, e - r, n - r, alt, c));
                keyFill.colVertices.Add(LayerGeometry.Vertex(di, e + r, n - r, alt, c));
                keyFill.colVertices.Add(LayerGeometry.Vertex(di, e + r, n + r, alt, c));
                keyFill.colVertices.Add(LayerGeometry.Vertex(di, e - r, n - r, alt, c));
                keyFill.colVertices.Add(LayerGeometry.Vertex(di, e + r, n + r, alt, c));
                keyFill.colVertices.Add(LayerGeometry.Vertex(di, e - r, n + r, alt, c));
                renderGroups.Add(LayerGeometry.Finish(di, keyFill, 3));
                RenderGroup keyLine = new RenderGroup();
                // The key square's border is drawn in the line colour at the full key size.
                LayerGeometry.AddSquare(di, keyLine, e, n, alt, keySize, lineColor);
                renderGroups.Add(LayerGeometry.Finish(di, keyLine, 2));
            }

            // Cleared so GetRenderGroups and Render do not rebuild again until something changes.
            RenderGroupsChanged = false;
            return true;
        }

        private void AddRing(RenderGroup rg, int[] ring, Color c)
        {
            // The Length > 1 condition makes a one-corner ring draw nothing. A two-corner ring
            // draws the same segment twice, there and back.
            for (int i = 0; i < ring.Length && ring.Length > 1; i++)
            {
                Point a = points[ring[i]];
                // The index wraps to 0 for the last corner, so the closing edge is drawn.
                Point b = points[ring[(i + 1) % ring.Length]];
                LayerGeometry.AddSegment(di, rg, a.Easting, a.Northing, a.Altitude, b.Easting, b.Northing, b.Altitude, c);
            }
        }

        public override bool Reset3D()
        {
            // Disposes the current groups and builds new ones straight away.
            LayerGeometry.DisposeGroups(renderGroups);
            return UpdateBuffers();
        }

        public override bool Render()
        {
            // A hidden layer returns false without drawing or rebuilding.
            if (!Visible)
                return false;
            if (RenderGroupsChanged)
                UpdateBuffers();
            return LayerGeometry.Render(di, renderGroups);
        }

        #endregion

        #region xml

        public override XmlElement GetXmlElement(XmlDocument doc)
        {
            // The base element holds the common layer fields. The settings follow, then the
            // points, then the polygons, whose indices refer to the point list written just before
            // them.
            XmlElement ret = base.GetXmlElement(doc);
            XMLAppendAsString(doc, ret, "fillColor", LayerGeometry.ColorToText(fillColor));
            XMLAppendAsString(doc, ret, "opacity", LayerGeometry.ToText(FillOpacity));
            XMLAppendAsString(doc, ret, "lineColor", LayerGeometry.ColorToText(lineColor));
            XMLAppendAsString(doc, ret, "lineSize", LayerGeometry.ToText(lineSize));
            XMLAppendAsString(doc, ret, "displayType", displayType);
            XMLAppendAsString(doc, ret, "showPoints", ShowPoints);
            XMLAppendAsString(doc, ret, "showNames", showNames);
            XMLAppendAsString(doc, ret, "showAreas", ShowAreas);
            XMLAppendAsString(doc, ret, "use3DAreas", Use3DAreas);
            XMLAppendAsString(doc, ret, "decPlace", AreaDecimalPlaces);
            XMLAppendAsString(doc, ret, "textColor", LayerGeometry.ColorToText(TextColour));
            XMLAppendAsString(doc, ret, "textSize", TextSize);
            XMLAppendAsString(doc, ret, "showLengths", ShowLengths);
            XMLAppendAsString(doc, ret, "slColor", LayerGeometry.ColorToText(ShowLengthsTextColour));
            XMLAppendAsString(doc, ret, "slSize", ShowLengthsTextSize);
            LayerGeometry.AppendPoints(doc, ret, points);

            XmlElement list = doc.CreateElement("polygons");
            for (int g = 0; g < polygons.Count; g++)
            {
                XmlElement pe = doc.CreateElement("polygon");
                XMLAppendAsString(doc, pe, "name", polygons[g].name ?? "");
                XMLAppendAsString(doc, pe, "dValue", LayerGeometry.ToText(polygons[g].dValue));
                XMLAppendAsString(doc, pe, "opacity", LayerGeometry.ToText(polygons[g].FillOpacity));
                XMLAppendAsString(doc, pe, "fillColor", LayerGeometry.ColorToText(colours[g]));
                // A polygon without a text point is written as -1.
                XMLAppendAsString(doc, pe, "textPoint", textPoints[g]);
                XMLAppendAsString(doc, pe, "indices", LayerGeometry.IndicesToText(polygons[g].points));
                list.AppendChild(pe);
            }
            ret.AppendChild(list);
            return ret;
        }

        public override void LoadFromXML(XmlNode node)
        {
            base.LoadFromXML(node);
            // Each setting is read only when its element is present; otherwise the current value
            // stays. Going through the setters also sets RenderGroupsChanged.
            string s = LayerGeometry.XmlText(node, "fillColor");
            if (s != null) fillColor = LayerGeometry.ParseColor(s);
            s = LayerGeometry.XmlText(node, "opacity");
            if (s != null) FillOpacity = LayerGeometry.ParseDouble(s);
            s = LayerGeometry.XmlText(node, "lineColor");
            if (s != null) lineColor = LayerGeometry.ParseColor(s);
            s = LayerGeometry.XmlText(node, "lineSize");
            if (s != null) lineSize = (float)LayerGeometry.ParseDouble(s);
            s = LayerGeometry.XmlText(node, "displayType");
            // Enum.Parse accepts either the member name or its number as text.
            if (s != null) displayType = (DisplayType)Enum.Parse(typeof(DisplayType), s);
            s = LayerGeometry.XmlText(node, "showPoints");
            if (s != null) ShowPoints = bool.Parse(s);
            s = LayerGeometry.XmlText(node, "showNames");
            if (s != null) showNames = bool.Parse(s);
            s = LayerGeometry.XmlText(node, "showAreas");
            if (s != null) ShowAreas = bool.Parse(s);
            s = LayerGeometry.XmlText(node, "use3DAreas");
            if (s != null) Use3DAreas = bool.Parse(s);
            s = LayerGeometry.XmlText(node, "decPlace");
            if (s != null) AreaDecimalPlaces = int.Parse(s);
            s = LayerGeometry.XmlText(node, "textColor");
            if (s != null) TextColour = LayerGeometry.ParseColor(s);
            s = LayerGeometry.XmlText(node, "textSize");
            if (s != null) TextSize = int.Parse(s);
            s = LayerGeometry.XmlText(node, "showLengths");
            if (s != null) ShowLengths = bool.Parse(s);
            s = LayerGeometry.XmlText(node, "slColor");
            if (s != null) ShowLengthsTextColour = LayerGeometry.ParseColor(s);
            s = LayerGeometry.XmlText(node, "slSize");
            if (s != null) ShowLengthsTextSize = int.Parse(s);
            // Points are loaded before the polygons, because ring and text-point indices refer to
            // this list.
            points = LayerGeometry.LoadPoints(node);

            polygons = new List<Polygon>();
            colours = new List<Color>();
            textPoints = new List<int>();
            XmlNode list = node.SelectSingleNode("polygons");
            if (list != null)
            {
                foreach (XmlNode pn in list.SelectNodes("polygon"))
                {
                    Polygon pg = new Polygon();
                    string name = "";
                    XMLLoadString(pn, "name", ref name);
                    pg.name = name;
                    s = LayerGeometry.XmlText(pn, "dValue");
                    if (s != null) pg.dValue = LayerGeometry.ParseDouble(s);
                    s = LayerGeometry.XmlText(pn, "opacity");
                    if (s != null) pg.FillOpacity = LayerGeometry.ParseDouble(s);
                    // A polygon without its own colour takes the layer's fillColor, which was read
                    // further up, so that line must stay before this loop.
                    Color c = fillColor;
                    s = LayerGeometry.XmlText(pn, "fillColor");
                    if (s != null) c = LayerGeometry.ParseColor(s);
                    int text = -1;
                    s = LayerGeometry.XmlText(pn, "textPoint");
                    if (s != null) text = int.Parse(s);
                    // s still holds the textPoint text, so it is reset to empty before being
                    // passed by ref for the indices.
                    s = "";
                    XMLLoadString(pn, "indices", ref s);
                    pg.points = LayerGeometry.ParseIndices(s);
                    polygons.Add(pg);
                    colours.Add(c);
                    textPoints.Add(text);
                }
            }
            // The selection is cleared because the polygon list has been replaced.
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
        /// points, a polygons row per polygon (name, colour, 3D area, value as dValue1, text
        /// point as iValue, opacity) and the rings' corners (points rows of type 2). False when a
        /// statement fails.
        /// </summary>
        public override bool SaveSQL(decimal parentID, bool layerOnly, int ord)
        {
            // parentID and ord are kept on the layer as well as written to the row.
            this.parentID = parentID;
            this.ord = ord;
            SQLiteConnection conn = di.workingConnection;
            // INSERT OR REPLACE on ID means saving again rewrites the layer's row. Booleans are
            // stored as "True"/"False" text and colours through ColorToText.
            bool ok = mapSQL.execSQL(conn,
                "INSERT OR REPLACE INTO layers (ID, type, farm, name, visible, lineSize, lineColor, fillColor, textSize, ord, showName, showArea, textColor, show3DArea, decPlace, displayType, opacity, showLengths, slColor, slSize) " +
                "VALUES (@ID, @type, @farm, @name, @visible, @lineSize, @lineColor, @fillColor, @textSize, @ord, @showName, @showArea, @textColor, @show3DArea, @decPlace, @displayType, @opacity, @showLengths, @slColor, @slSize);",
                new SQLiteParameter("@ID", (long)ID),
                new SQLiteParameter("@type", (int)LayerType),
                new SQLiteParameter("@farm", (long)parentID),
                new SQLiteParameter("@name", Name),
                new SQLiteParameter("@visible", Visible.ToString()),
                new SQLiteParameter("@lineSize", (double)lineSize),
                new SQLiteParameter("@lineColor", LayerGeometry.ColorToText(lineColor)),
                new SQLiteParameter("@fillColor", LayerGeometry.ColorToText(fillColor)),
                new SQLiteParameter("@textSize", TextSize),
                new SQLiteParameter("@ord", ord),
                new SQLiteParameter("@showName", showNames.ToString()),
                new SQLiteParameter("@showArea", ShowAreas.ToString()),
                new SQLiteParameter("@textColor", LayerGeometry.ColorToText(TextColour)),
                new SQLiteParameter("@show3DArea", Use3DAreas.ToString()),
                new SQLiteParameter("@decPlace", AreaDecimalPlaces),
                new SQLiteParameter("@displayType", (int)displayType),
                new SQLiteParameter("@opacity", FillOpacity),
                new SQLiteParameter("@showLengths", ShowLengths.ToString()),
                new SQLiteParameter("@slColor", LayerGeometry.ColorToText(ShowLengthsTextColour)),
                new SQLiteParameter("@slSize", ShowLengthsTextSize));
            // With layerOnly, or on failure, only the layer row is written or attempted.
            if (!ok || layerOnly)
                return ok;

            // SaveGeometrySQL gets two callbacks: one that writes the polygons row for polygon g,
            // and one that gives its ring. The area3D column is computed at save time whatever
            // Use3DAreas says.
            return LayerGeometry.SaveGeometrySQL(conn, ID, points, (int)Layer.Type.PolygonLayer, polygons.Count,
                g => mapSQL.execSQL(conn, "INSERT INTO polygons (layerID, name, fillColor, area3D, dValue1, iValue, opacity) VALUES (@layerID, @name, @fillColor, @area3D, @dValue1, @iValue, @opacity);",
                    new SQLiteParameter("@layerID", (long)ID),
                    new SQLiteParameter("@name", polygons[g].name ?? ""),
                    new SQLiteParameter("@fillColor", LayerGeometry.ColorToText(colours[g])),
                    new SQLiteParameter("@area3D", GetArea3D(g)),
                    new SQLiteParameter("@dValue1", polygons[g].dValue),
                    new SQLiteParameter("@iValue", textPoints[g]),
                    new SQLiteParameter("@opacity", polygons[g].FillOpacity)),
                g => polygons[g].points);
        }

        /// <summary>
        /// Reads the layer from its layers row, and its points and polygons from the points and
        /// polygons tables.
        /// </summary>
        public override bool LoadSQL(DataRow rw)
        {
            LayerGeometry.LoadLayerRow(this, rw);
            ord = Convert.ToInt32(rw["ord"]);
            // Each column is read with the current value as the default, so a missing value keeps
            // the current setting.
            lineSize = (float)LayerGeometry.RowDouble(rw, "lineSize", lineSize);
            lineColor = LayerGeometry.ParseColor(LayerGeometry.RowString(rw, "lineColor", LayerGeometry.ColorToText(lineColor)));
            fillColor = LayerGeometry.ParseColor(LayerGeometry.RowString(rw, "fillColor", LayerGeometry.ColorToText(fillColor)));
            TextSize = LayerGeometry.RowInt(rw, "textSize", TextSize);
            showNames = LayerGeometry.RowBool(rw, "showName", showNames);
            ShowAreas = LayerGeometry.RowBool(rw, "showArea", ShowAreas);
            TextColour = LayerGeometry.ParseColor(LayerGeometry.RowString(rw, "textColor", LayerGeometry.ColorToText(TextColour)));
            Use3DAreas = LayerGeometry.RowBool(rw, "show3DArea", Use3DAreas);
            AreaDecimalPlaces = LayerGeometry.RowInt(rw, "decPlace", AreaDecimalPlaces);
            displayType = (DisplayType)LayerGeometry.RowInt(rw, "displayType", (int)displayType);
            FillOpacity = LayerGeometry.RowDouble(rw, "opacity", FillOpacity);
            ShowLengths = LayerGeometry.RowBool(rw, "showLengths", ShowLengths);
            ShowLengthsTextColour = LayerGeometry.ParseColor(LayerGeometry.RowString(rw, "slColor", LayerGeometry.ColorToText(ShowLengthsTextColour)));
            ShowLengthsTextSize = LayerGeometry.RowInt(rw, "slSize", ShowLengthsTextSize);

            SQLiteConnection conn = di.workingConnection;
            List<Point> loaded = LayerGeometry.LoadPointsSQL(conn, ID);
            DataTable table;
            List<int[]> corners = LayerGeometry.LoadCornersSQL(conn, ID, "polygons", (int)Layer.Type.PolygonLayer, out table);
            // When either load returns null the result is false. The settings read above have
            // already been applied, but the points and polygons are left as they were.
            if (loaded == null || corners == null)
                return false;

            points = loaded;
            polygons = new List<Polygon>();
            colours = new List<Color>();
            textPoints = new List<int>();
            // Row g is paired with corners[g], so LoadCornersSQL must return one ring per row in
            // the table's order.
            for (int g = 0; g < table.Rows.Count; g++)
            {
                DataRow row = table.Rows[g];
                Polygon pg = new Polygon();
                pg.points = corners[g];
                pg.name = LayerGeometry.RowString(row, "name", "");
                pg.dValue = LayerGeometry.RowDouble(row, "dValue1", 0);
                pg.FillOpacity = LayerGeometry.RowDouble(row, "opacity", 1.0);
                polygons.Add(pg);
                colours.Add(LayerGeometry.ParseColor(LayerGeometry.RowString(row, "fillColor", LayerGeometry.ColorToText(fillColor))));
                // A row without an iValue gives a polygon without a text point.
                textPoints.Add(LayerGeometry.RowInt(row, "iValue", -1));
            }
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
        /// Writes the polygons as GPX 1.1 tracks, one track (with one closed segment) per polygon,
        /// named after the polygon.
        /// </summary>
        public void ExportGPX(string path)
        {
            // The writer is disposed on leaving the using block, after EndGpx.
            using (XmlWriter w = LayerGeometry.StartGpx(path))
            {
                foreach (Polygon pg in polygons)
                {
                    w.WriteStartElement("trk");
                    if (!string.IsNullOrEmpty(pg.name))
                        w.WriteElementString("name", pg.name);
                    w.WriteStartElement("trkseg");
                    // The first corner is written again after the last to close the track. An
                    // empty ring writes an empty trkseg.
                    for (int j = 0; j < pg.points.Length; j++)
                        LayerGeometry.WriteGpxPoint(w, "trkpt", points[pg.points[j]], di);
                    if (pg.points.Length > 0)
                        LayerGeometry.WriteGpxPoint(w, "trkpt", points[pg.points[0]], di);
                    // The first call closes trkseg and the second closes trk.
                    w.WriteEndElement();
                    w.WriteEndElement();
                }
                LayerGeometry.EndGpx(w);
            }
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
