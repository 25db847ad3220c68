/*
 * Keeps a layer of named lines as one shared list of points plus, for each line, an ordered array
 * of indices into that list, with a parallel list of names. Editing methods change the points, the
 * index arrays or both, then set modified and RenderGroupsChanged. The drawing lists are rebuilt
 * lazily: GetRenderGroups and Render call UpdateBuffers only while that flag is set. Any change to
 * the number or order of points must remap every line's indices, as DeletePoint does through a
 * compact-and-remap pass. Whole-list snapshots give undo, and the same structure is written to and
 * read from XML, SQLite and GPX.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Xml;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.GIS.Objects;
using TALVIDEX.Common.Localiser;
using TALVIDEX.Common.Render;
using TALVIDEX.Units;
using LorviRex.SQL;
using Point = TALVIDEX.Common.GIS.Objects.Point;

namespace LorviRex.Layers
{
    /// <summary>
    /// A layer of lines (waterlines, fences, tracks). The layer keeps one list of points; each
    /// polyline holds the indices of its corners in that list, in order, and has a name. Lines
    /// are drawn in the layer's colour, or each in its own colour when displayType is Individual.
    /// </summary>
    public class PolylineLayer : Layer
    {
        /// <summary>
        /// The numbers are stored as they are in the SQL displayType column, so a member's value
        /// must not change once layers have been saved.
        /// </summary>
        public enum DisplayType : int
        {
            Normal = 0,
            Individual = 1
        }

        /// <summary>
        /// Shared corner store; Polyline.points arrays hold positions in this list, so removing or
        /// reordering entries without remapping those arrays would point lines at the wrong
        /// corners.
        /// </summary>
        private List<Point> points = new List<Point>();
        /// <summary>
        /// lines[i] and names[i] describe the same line; every method that adds, removes or
        /// replaces lines changes both lists together so the positions stay paired.
        /// </summary>
        private List<Polyline> lines = new List<Polyline>();
        private List<string> names = new List<string>();
        /// <summary>
        /// Snapshots pushed by AddUndo and taken back by Undo; each holds its own copies, so edits
        /// after a push leave it untouched.
        /// </summary>
        private List<Snapshot> undoList = new List<Snapshot>();
        private List<IRenderGroup> renderGroups = new List<IRenderGroup>();
        /// <summary>
        /// Index into lines, or -1; RemoveLineAt shifts it when an earlier line goes, and loads,
        /// Clear and Undo reset it.
        /// </summary>
        private int selected = -1;
        /// <summary>
        /// Stays false until setKeyProperties has given keyPosition and keySize, so no key symbol
        /// is built before then.
        /// </summary>
        private bool keySet = false;

        private Color _lineColor = Color.Black;
        private float _lineSize = 1f;
        private DisplayType _displayType = DisplayType.Normal;
        private bool _showNames = false;
        private bool _showLengths = false;
        private bool _showPoints = false;
        private int textSize = 10;

        /// <summary>
        /// A copy of the layer's points and lines, kept for Undo.
        /// </summary>
        private class Snapshot
        {
            /// <summary>
            /// The Snapshot fields are filled by AddUndo and put back wholesale by Undo.
            /// </summary>
            public List<Point> points;
            public List<Polyline> lines;
            public List<string> names;
        }

        public PolylineLayer(DeviceInfo dinfo) : base(dinfo)
        {
            Name = Localisation.PolylineLayer_Polyline;
            // Set so the first GetRenderGroups or Render builds the drawing lists.
            RenderGroupsChanged = true;
        }

        public override Layer.Type LayerType
        {
            get { return Layer.Type.PolylineLayer; }
        }

        public override string XMLDocName
        {
            get { return "PolylineLayer"; }
        }

        public override bool SupportsKey
        {
            get { return true; }
        }

        #region properties

        [GlobalCategory("GCA__General"), GlobalProperty("PolylineLayer_GPA_ShowInKey"), GlobalDescription("PolylineLayer_GDA_ShowInKey")]
        public override bool ShowInKey
        {
            get { return base.ShowInKey; }
            // The key symbol in UpdateBuffers depends on ShowInKey, so the lists must be rebuilt.
            set { base.ShowInKey = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("GCA_Colours"), GlobalProperty("PolylineLayer_GPA_LineColour"), GlobalDescription("PolylineLayer_GDA_ColourOfTheLines")]
        public Color lineColor
        {
            get { return _lineColor; }
            set { _lineColor = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("GCA_Appearance"), GlobalProperty("PolylineLayer_GPA_LineWidth"), GlobalDescription("PolylineLayer_GDA_WidthOfTheLines")]
        public float lineSize
        {
            get { return _lineSize; }
            set { _lineSize = value; RenderGroupsChanged = true; }
        }

        /// <summary>
        /// Normal draws every line in lineColor, Individual each in its own Polyline.lineColor.
        /// </summary>
        [Browsable(false)]
        public DisplayType displayType
        {
            get { return _displayType; }
            set { _displayType = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("GCA_Text"), GlobalProperty("PolylineLayer_GPA_ShowNames"), GlobalDescription("PolylineLayer_GDA_ShowNames")]
        public bool showNames
        {
            get { return _showNames; }
            set { _showNames = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("GCA_Text"), GlobalProperty("PolylineLayer_GPA_ShowLengths"), GlobalDescription("PolylineLayer_GDA_ShowLineLengths")]
        public bool ShowLengths
        {
            get { return _showLengths; }
            set { _showLengths = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("GCA_Appearance"), GlobalProperty("PolylineLayer_GPA_ShowPoints"), GlobalDescription("PolylineLayer_GDA_ShowPoints")]
        public bool ShowPoints
        {
            get { return _showPoints; }
            set { _showPoints = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("GCA_Text"), GlobalProperty("PolylineLayer_GPA_TextSize"), GlobalDescription("PolylineLayer_GDA_TextSizeForTheNamesAreas")]
        public int TextSize
        {
            get { return textSize; }
            set { textSize = value; RenderGroupsChanged = true; }
        }

        [GlobalCategory("GCA_Stats"), GlobalProperty("PolylineLayer_GPA_LineCount"), GlobalDescription("PolylineLayer_GDA_TotalNumberOfIndividualLines")]
        public int PolylineCount
        {
            get { return lines.Count; }
        }

        [GlobalCategory("GCA_Stats"), GlobalProperty("PolylineLayer_GPA_PointCount"), GlobalDescription("PolylineLayer_GDA_TotalNumberOfPointsUsed")]
        public int PointCount
        {
            get { return points.Count; }
        }

        /// <summary>
        /// Plan length of all the lines, in the user's distance unit.
        /// </summary>
        [GlobalCategory("GCA_Stats"), GlobalProperty("PolylineLayer_GPA_TotalLength"), GlobalDescription("PolylineLayer_GDA_TotalLengthOfAllLinesInThisLayer")]
        public string TotalLength
        {
            get
            {
                // Sums GetLength over every line; an empty layer gives 0, still formatted in the
                // user's distance unit.
                double total = 0;
                for (int i = 0; i < lines.Count; i++)
                    total += GetLength(i);
                return di.getUserValueString(UnitConverter.UnitType.Distance, total, 2);
            }
        }

        /// <summary>
        /// Index of the line the last Select picked, -1 when none.
        /// </summary>
        [Browsable(false)]
        public int SelectedIndex
        {
            get { return selected; }
        }

        #endregion

        #region lines

        public Polyline GetPolyline(int index)
        {
            return lines[index];
        }

        public string GetName(int index)
        {
            return names[index];
        }

        /// <summary>
        /// Puts pl in place of line index (its name stays), e.g. after changing its colour.
        /// </summary>
        public void SetPolyline(int index, Polyline pl)
        {
            // Only the Polyline at this position is replaced; names[index] and the shared points
            // list are left as they are.
            lines[index] = pl;
            modified = true;
            RenderGroupsChanged = true;
        }

        /// <summary>
        /// Plan length of line index.
        /// </summary>
        public double GetLength(int index)
        {
            // Adds the distance between each pair of consecutive corners; a line with one corner
            // or none has length 0.
            int[] idx = lines[index].points;
            double len = 0;
            for (int i = 1; i < idx.Length; i++)
                len += Functions.distance(points[idx[i - 1]], points[idx[i]]);
            return len;
        }

        /// <summary>
        /// Adds a line through copies of pts, unnamed, leaving the buffers to the caller.
        /// </summary>
        public int Add(Point[] pts)
        {
            // With update false the drawing lists are only marked stale, and the next
            // GetRenderGroups or Render rebuilds them.
            return Add(pts, false, "");
        }

        /// <summary>
        /// Adds a line named name through copies of pts (in the layer's colour, opaque); the
        /// buffers are rebuilt now only when update is set. Returns the line's index.
        /// </summary>
        public int Add(Point[] pts, bool update, string name)
        {
            // Each point gets a fresh entry at the end of the shared list, so a new line never
            // shares corners with existing ones; for a layer holding 5 points, adding 3 gives
            // indices 5, 6, 7.
            int[] idx = new int[pts.Length];
            for (int i = 0; i < pts.Length; i++)
            {
                points.Add(pts[i].ShallowCopy());
                idx[i] = points.Count - 1;
            }
            Polyline pl = new Polyline();
            pl.points = idx;
            pl.lineColor = lineColor;
            lines.Add(pl);
            // A null name is stored as "" so later readers such as ExportGPX and the XML and SQL
            // writers always get a string.
            names.Add(name ?? "");
            modified = true;
            RenderGroupsChanged = true;
            if (update)
                UpdateBuffers();
            // The new line is always last, so its index is the line count minus one.
            return lines.Count - 1;
        }

        /// <summary>
        /// Adds a copy of pt at the end of the last line (a new line when there is none), leaving
        /// the buffers to the caller; returns the point's index.
        /// </summary>
        public int AddToLast(Point pt)
        {
            if (lines.Count == 0)
            {
                // Add copies pt itself, and the single point it adds is the last in the list,
                // which gives the returned index.
                Add(new Point[] { pt });
                return points.Count - 1;
            }
            points.Add(pt.ShallowCopy());
            Polyline last = lines[lines.Count - 1];
            // The index array is rebuilt one longer rather than grown in place; e.g. [3, 4]
            // becomes [3, 4, 9] when the new point lands at index 9.
            int[] idx = new int[last.points.Length + 1];
            Array.Copy(last.points, idx, last.points.Length);
            idx[idx.Length - 1] = points.Count - 1;
            last.points = idx;
            modified = true;
            RenderGroupsChanged = true;
            return points.Count - 1;
        }

        /// <summary>
        /// Draws on: adds pt at the end of the last line and rebuilds the buffers.
        /// </summary>
        public override int AddPoint(TALVIDEX.Common.GIS.Objects.Point pt)
        {
            // Unlike AddToLast, this rebuilds the drawing lists at once so interactive drawing
            // shows each new corner straight away.
            int index = AddToLast(pt);
            UpdateBuffers();
            return index;
        }

        /// <summary>
        /// Puts a new corner at (easting, northing) into the line segment nearest it, if one is
        /// within radius; its altitude is taken along the segment. Returns the new point's index,
        /// -1 when no segment is near enough.
        /// </summary>
        public int InsertPoint(double easting, double northing, double radius)
        {
            int bestLine = -1, bestCorner = -1;
            // Starting at radius means only segments at most radius away can win; because of <=, a
            // later segment at an equal distance replaces an earlier one.
            double bestDist = radius;
            for (int l = 0; l < lines.Count; l++)
            {
                int[] idx = lines[l].points;
                // Segments run from corner i-1 to corner i, so bestCorner is the position of the
                // segment's end corner.
                for (int i = 1; i < idx.Length; i++)
                {
                    double d = LayerGeometry.DistanceToSegment(points[idx[i - 1]], points[idx[i]], easting, northing);
                    if (d <= bestDist)
                    {
                        bestDist = d;
                        bestLine = l;
                        bestCorner = i;
                    }
                }
            }
            // No segment of any line lay within radius, so nothing is changed.
            if (bestLine < 0)
                return -1;

            Polyline pl = lines[bestLine];
            Point a = points[pl.points[bestCorner - 1]];
            Point b = points[pl.points[bestCorner]];
            Point np = new Point(easting, northing);
            double ab = Functions.distance(a, b);
            // Altitude scales with the straight distance from a to the new position over the
            // segment length: with a at 10, b at 20, ab 100 and the point 25 from a, it gets 12.5.
            // A zero-length segment takes a's altitude and avoids a division by zero.
            np.Altitude = ab > 0 ? a.Altitude + (b.Altitude - a.Altitude) * Functions.distance(a, np) / ab : a.Altitude;
            points.Add(np);

            List<int> l2 = new List<int>(pl.points);
            // Inserting at bestCorner places the new index between the segment's two corners: [4,
            // 7, 9] with bestCorner 2 becomes [4, 7, new, 9].
            l2.Insert(bestCorner, points.Count - 1);
            pl.points = l2.ToArray();
            modified = true;
            RenderGroupsChanged = true;
            return points.Count - 1;
        }

        /// <summary>
        /// Deletes point index from the layer and from every line through it; a line left with
        /// fewer than two corners goes too.
        /// </summary>
        public bool DeletePoint(int index)
        {
            if (index < 0 || index >= points.Count)
                return false;
            // Runs backwards because RemoveLineAt shifts every later line down by one, which a
            // forward loop would skip over.
            for (int l = lines.Count - 1; l >= 0; l--)
            {
                int[] idx = lines[l].points;
                if (Array.IndexOf(idx, index) < 0)
                    continue;
                // The shared point is taken out of each line that uses it before the point list
                // itself is touched, so indices are still the old ones here.
                lines[l].points = LayerGeometry.Without(idx, index);
                if (lines[l].points.Length < 2)
                    RemoveLineAt(l);
            }
            // The point itself and the corners of removed lines are no longer used.
            bool[] used = new bool[points.Count];
            foreach (Polyline pl in lines)
                foreach (int i in pl.points)
                    used[i] = true;
            // Compact shrinks points in place and returns the old-to-new index map, which every
            // remaining line is then translated through.
            int[] map = LayerGeometry.Compact(ref points, used);
            foreach (Polyline pl in lines)
                pl.points = LayerGeometry.Remap(pl.points, map);
            modified = true;
            RenderGroupsChanged = true;
            return true;
        }

        private void RemoveLineAt(int l)
        {
            lines.RemoveAt(l);
            names.RemoveAt(l);
            if (selected == l)
                selected = -1;
            else if (selected > l)
                selected--;
        }

        #endregion

        #region points

        public override TALVIDEX.Common.GIS.Objects.Point GetPoint(int index)
        {
            // Indices are positions in the shared list, so a corner used by several lines is
            // returned once for all of them.
            return points[index];
        }

        public override bool MovePoint(int index, double newEast, double newNorth, double newAlt)
        {
            // Moving a shared point moves that corner on every line whose indices include it.
            if (!LayerGeometry.SetPoint(points, index, newEast, newNorth, newAlt))
                return false;
            modified = true;
            RenderGroupsChanged = true;
            return true;
        }

        public override bool ReplacePoint(int index, TALVIDEX.Common.GIS.Objects.Point newPt)
        {
            // A copy is stored so later changes to the caller's Point do not reach the layer.
            if (!LayerGeometry.SetPoint(points, index, newPt.ShallowCopy()))
                return false;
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
            // All lines follow because they hold only indices into the shifted points.
            LayerGeometry.MovePoints(points, Xoff, Yoff, AltOff);
            modified = true;
            RenderGroupsChanged = true;
            return true;
        }

        public override void Clear()
        {
            points.Clear();
            lines.Clear();
            names.Clear();
            // No line is left to select, and a stale index would otherwise reach UpdateBuffers.
            selected = -1;
            modified = true;
            RenderGroupsChanged = true;
        }

        public override RectangleF GetBounds()
        {
            return LayerGeometry.Bounds(points);
        }

        /// <summary>
        /// Picks the line with a segment nearest (X, Y), within a few pixels at the current zoom.
        /// </summary>
        public override bool Select(double X, double Y, double Z)
        {
            // The pick distance is in map units: a fixed pixel count times the size of one pixel,
            // so the same on-screen distance covers more ground when zoomed out.
            double bestDist = LayerGeometry.SELECT_PIXELS * LayerGeometry.PixelSize(di);
            // Cleared first so a click that hits no line also clears the selection.
            selected = -1;
            for (int l = 0; l < lines.Count; l++)
            {
                int[] idx = lines[l].points;
                for (int i = 1; i < idx.Length; i++)
                {
                    double d = LayerGeometry.DistanceToSegment(points[idx[i - 1]], points[idx[i]], X, Y);
                    if (d <= bestDist)
                    {
                        bestDist = d;
                        selected = l;
                    }
                }
            }
            // The yellow highlight group depends on selected, so the lists are rebuilt even when
            // nothing is found.
            RenderGroupsChanged = true;
            return selected >= 0;
        }

        #endregion

        #region undo

        public override void AddUndo()
        {
            Snapshot s = new Snapshot();
            // Points, index arrays and names are all copied, so the snapshot shares no mutable
            // data with the live layer.
            s.points = LayerGeometry.CopyPoints(points);
            s.lines = CopyLines(lines);
            s.names = new List<string>(names);
            LayerGeometry.PushUndo(undoList, s);
        }

        public override void RemoveUndo()
        {
            LayerGeometry.DropUndo(undoList);
        }

        public override void Undo()
        {
            Snapshot s = null;
            if (!LayerGeometry.PopUndo(undoList, ref s))
                return;
            // The snapshot's lists become the live lists; since PopUndo hands it over, nothing
            // else keeps changing them.
            points = s.points;
            lines = s.lines;
            names = s.names;
            // Line indices in the restored state may differ, so the selection is dropped.
            selected = -1;
            modified = true;
            RenderGroupsChanged = true;
        }

        private static List<Polyline> CopyLines(List<Polyline> src)
        {
            List<Polyline> copy = new List<Polyline>(src.Count);
            foreach (Polyline pl in src)
            {
                Polyline c = new Polyline();
                // The index array is cloned because AddToLast and InsertPoint replace it but
                // SetPolyline-style callers could change it in place.
                c.points = (int[])pl.points.Clone();
                c.lineColor = pl.lineColor;
                c.FillOpacity = pl.FillOpacity;
                copy.Add(c);
            }
            return copy;
        }

        #endregion

        #region render

        public override bool setKeyProperties(double X, double Y, double Z, double size)
        {
            // Once set, keySet lets UpdateBuffers draw the key symbol around this position.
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
            // Rebuilds only when a change has been flagged since the last build; otherwise the
            // existing groups are returned.
            if (RenderGroupsChanged)
                UpdateBuffers();
            return renderGroups;
        }

        /// <summary>
        /// Rebuilds the line lists: the lines' segments, the corners when ShowPoints, the
        /// selected line in yellow, and the key symbol (a short line) when the layer is in the key.
        /// </summary>
        public override bool UpdateBuffers()
        {
            // The previous groups are released before new ones are made, so each rebuild replaces
            // rather than adds to them.
            LayerGeometry.DisposeGroups(renderGroups);
            renderGroups = new List<IRenderGroup>();

            RenderGroup segs = new RenderGroup();
            foreach (Polyline pl in lines)
            {
                // In Individual mode each line uses its own colour blended with its own opacity;
                // in Normal mode every line uses the layer colour.
                Color c = displayType == DisplayType.Individual ? LayerGeometry.WithOpacity(pl.lineColor, pl.FillOpacity) : lineColor;
                AddLine(segs, pl.points, c);
            }
            renderGroups.Add(LayerGeometry.Finish(di, segs, 2));

            if (ShowPoints)
            {
                RenderGroup corners = new RenderGroup();
                // Each corner square is drawn in the layer colour with lineSize as its size,
                // whatever the display mode.
                foreach (Point p in points)
                    LayerGeometry.AddSquare(di, corners, p.Easting, p.Northing, p.Altitude, lineSize, lineColor);
                renderGroups.Add(LayerGeometry.Finish(di, corners, 2));
            }

            // The upper bound guards a selection that no longer matches a line, giving no
            // highlight instead of an out-of-range index.
            if (selected >= 0 && selected < lines.Count)
            {
                RenderGroup sel = new RenderGroup();
                // The selected line is built again in yellow as its own group, added after the
                // main line group.
                AddLine(sel, lines[selected].points, Color.Yellow);
                renderGroups.Add(LayerGeometry.Finish(di, sel, 2));
            }

            if (keySet && ShowInKey)
            {
                RenderGroup key = new RenderGroup();
                // A level line centred on the key position, keySize long: with Easting 100 and
                // keySize 20 it runs from 90 to 110.
                LayerGeometry.AddSegment(di, key, keyPosition.Easting - keySize / 2, keyPosition.Northing, keyPosition.Altitude,
                    keyPosition.Easting + keySize / 2, keyPosition.Northing, keyPosition.Altitude, lineColor);
                renderGroups.Add(LayerGeometry.Finish(di, key, 2));
            }

            // Cleared last so the built lists are only marked current once every group has been
            // added.
            RenderGroupsChanged = false;
            return true;
        }

        private void AddLine(RenderGroup rg, int[] idx, Color c)
        {
            // Each pair of consecutive corners gives one segment, so a one-corner line adds
            // nothing.
            for (int i = 1; i < idx.Length; i++)
            {
                Point a = points[idx[i - 1]];
                Point b = points[idx[i]];
                LayerGeometry.AddSegment(di, rg, a.Easting, a.Northing, a.Altitude, b.Easting, b.Northing, b.Altitude, c);
            }
        }

        public override bool Reset3D()
        {
            LayerGeometry.DisposeGroups(renderGroups);
            return UpdateBuffers();
        }

        public override bool Render()
        {
            // A hidden layer is neither drawn nor rebuilt, so pending changes wait until it is
            // shown.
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
            XmlElement ret = base.GetXmlElement(doc);
            XMLAppendAsString(doc, ret, "lineColor", LayerGeometry.ColorToText(lineColor));
            XMLAppendAsString(doc, ret, "lineSize", LayerGeometry.ToText(lineSize));
            // Written through XMLAppendAsString; LoadFromXML reads it back with Enum.Parse, which
            // accepts the member name or its number.
            XMLAppendAsString(doc, ret, "displayType", displayType);
            XMLAppendAsString(doc, ret, "showNames", showNames);
            XMLAppendAsString(doc, ret, "showLengths", ShowLengths);
            XMLAppendAsString(doc, ret, "showPoints", ShowPoints);
            XMLAppendAsString(doc, ret, "textSize", TextSize);
            // The points are written before the lines because each line's indices refer to
            // positions in that list.
            LayerGeometry.AppendPoints(doc, ret, points);

            XmlElement list = doc.CreateElement("polylines");
            for (int i = 0; i < lines.Count; i++)
            {
                XmlElement pe = doc.CreateElement("polyline");
                // Name, colour, opacity and indices are written per line so a reload restores each
                // Polyline and its paired name.
                XMLAppendAsString(doc, pe, "name", names[i]);
                XMLAppendAsString(doc, pe, "lineColor", LayerGeometry.ColorToText(lines[i].lineColor));
                XMLAppendAsString(doc, pe, "opacity", LayerGeometry.ToText(lines[i].FillOpacity));
                XMLAppendAsString(doc, pe, "indices", LayerGeometry.IndicesToText(lines[i].points));
                list.AppendChild(pe);
            }
            ret.AppendChild(list);
            return ret;
        }

        public override void LoadFromXML(XmlNode node)
        {
            base.LoadFromXML(node);
            // Each setting is read only when its element is present; a missing element leaves the
            // current value, and the property setters flag a rebuild.
            string s = LayerGeometry.XmlText(node, "lineColor");
            if (s != null) lineColor = LayerGeometry.ParseColor(s);
            s = LayerGeometry.XmlText(node, "lineSize");
            if (s != null) lineSize = (float)LayerGeometry.ParseDouble(s);
            s = LayerGeometry.XmlText(node, "displayType");
            if (s != null) displayType = (DisplayType)Enum.Parse(typeof(DisplayType), s);
            s = LayerGeometry.XmlText(node, "showNames");
            if (s != null) showNames = bool.Parse(s);
            s = LayerGeometry.XmlText(node, "showLengths");
            if (s != null) ShowLengths = bool.Parse(s);
            s = LayerGeometry.XmlText(node, "showPoints");
            if (s != null) ShowPoints = bool.Parse(s);
            s = LayerGeometry.XmlText(node, "textSize");
            if (s != null) TextSize = int.Parse(s);
            // The points are loaded first so the index lists read below refer to this list.
            points = LayerGeometry.LoadPoints(node);

            // Fresh lists are built so lines and names from before the load do not remain.
            lines = new List<Polyline>();
            names = new List<string>();
            XmlNode list = node.SelectSingleNode("polylines");
            if (list != null)
            {
                // Lines are added in document order, keeping names[i] with lines[i] as they were
                // written.
                foreach (XmlNode pn in list.SelectNodes("polyline"))
                {
                    Polyline pl = new Polyline();
                    string name = "";
                    XMLLoadString(pn, "name", ref name);
                    s = LayerGeometry.XmlText(pn, "lineColor");
                    if (s != null) pl.lineColor = LayerGeometry.ParseColor(s);
                    s = LayerGeometry.XmlText(pn, "opacity");
                    if (s != null) pl.FillOpacity = LayerGeometry.ParseDouble(s);
                    // Reset so a polyline with no indices element gets whatever ParseIndices makes
                    // of an empty string rather than the previous line's text.
                    s = "";
                    XMLLoadString(pn, "indices", ref s);
                    pl.points = LayerGeometry.ParseIndices(s);
                    lines.Add(pl);
                    names.Add(name);
                }
            }
            // A selection from before the load would refer to the old lines, so it is dropped.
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
        /// points, a polylines row per line (name, colour) and the lines' corners (points rows of
        /// type 1). False when a statement fails.
        /// </summary>
        public override bool SaveSQL(decimal parentID, bool layerOnly, int ord)
        {
            // parentID and ord are kept on the layer so a later layer-only save writes the same
            // values.
            this.parentID = parentID;
            this.ord = ord;
            SQLiteConnection conn = di.workingConnection;
            // INSERT OR REPLACE keyed on ID rewrites an existing row, so saving twice keeps one
            // row; booleans go in as their ToString text, displayType as its number.
            bool ok = mapSQL.execSQL(conn,
                "INSERT OR REPLACE INTO layers (ID, type, farm, name, visible, lineSize, lineColor, textSize, ord, showName, displayType, showLengths) VALUES (@ID, @type, @farm, @name, @visible, @lineSize, @lineColor, @textSize, @ord, @showName, @displayType, @showLengths);",
                new SQLiteParameter("@ID", (long)ID),
                new SQLiteParameter("@type", (int)LayerType),
                new SQLiteParameter("@farm", (long)parentID),
                new SQLiteParameter("@name", Name),
                new SQLiteParameter("@visible", Visible.ToString()),
                new SQLiteParameter("@lineSize", (double)lineSize),
                new SQLiteParameter("@lineColor", LayerGeometry.ColorToText(lineColor)),
                new SQLiteParameter("@textSize", TextSize),
                new SQLiteParameter("@ord", ord),
                new SQLiteParameter("@showName", showNames.ToString()),
                new SQLiteParameter("@displayType", (int)displayType),
                new SQLiteParameter("@showLengths", ShowLengths.ToString()));
            // A failed layer row stops here, and a layer-only save skips the geometry tables.
            if (!ok || layerOnly)
                return ok;

            // The first delegate inserts the polylines row for line l and the second gives its
            // corner indices, so each line's row and corners are handled by position.
            return LayerGeometry.SaveGeometrySQL(conn, ID, points, (int)Layer.Type.PolylineLayer, lines.Count,
                l => mapSQL.execSQL(conn, "INSERT INTO polylines (layerID, name, lineColor) VALUES (@layerID, @name, @lineColor);",
                    new SQLiteParameter("@layerID", (long)ID),
                    new SQLiteParameter("@name", names[l]),
                    new SQLiteParameter("@lineColor", LayerGeometry.ColorToText(lines[l].lineColor))),
                l => lines[l].points);
        }

        /// <summary>
        /// Reads the layer from its layers row, and its points and lines from the points and
        /// polylines tables.
        /// </summary>
        public override bool LoadSQL(DataRow rw)
        {
            // Each layer setting below passes its current value as the default, so a missing or
            // empty column keeps it.
            LayerGeometry.LoadLayerRow(this, rw);
            ord = Convert.ToInt32(rw["ord"]);
            lineSize = (float)LayerGeometry.RowDouble(rw, "lineSize", lineSize);
            lineColor = LayerGeometry.ParseColor(LayerGeometry.RowString(rw, "lineColor", LayerGeometry.ColorToText(lineColor)));
            TextSize = LayerGeometry.RowInt(rw, "textSize", TextSize);
            showNames = LayerGeometry.RowBool(rw, "showName", showNames);
            displayType = (DisplayType)LayerGeometry.RowInt(rw, "displayType", (int)displayType);
            ShowLengths = LayerGeometry.RowBool(rw, "showLengths", ShowLengths);

            SQLiteConnection conn = di.workingConnection;
            List<Point> loaded = LayerGeometry.LoadPointsSQL(conn, ID);
            DataTable table;
            List<int[]> corners = LayerGeometry.LoadCornersSQL(conn, ID, "polylines", (int)Layer.Type.PolylineLayer, out table);
            // Points and corners must both load before anything is replaced, so a failure leaves
            // the lines and points as they were.
            if (loaded == null || corners == null)
                return false;

            points = loaded;
            lines = new List<Polyline>();
            names = new List<string>();
            // Rows of table and entries of corners are paired by position; a missing name becomes
            // "" and a missing colour the layer colour.
            for (int l = 0; l < table.Rows.Count; l++)
            {
                Polyline pl = new Polyline();
                pl.points = corners[l];
                pl.lineColor = LayerGeometry.ParseColor(LayerGeometry.RowString(table.Rows[l], "lineColor", LayerGeometry.ColorToText(lineColor)));
                lines.Add(pl);
                names.Add(LayerGeometry.RowString(table.Rows[l], "name", ""));
            }
            // The loaded lines replace the old ones, so the selection is dropped and the drawing
            // lists are marked stale.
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
        /// Writes the lines as GPX 1.1 tracks, one track (with one segment) per line, named after
        /// the line.
        /// </summary>
        public void ExportGPX(string path)
        {
            // The using block disposes the writer even when writing a point throws.
            using (System.Xml.XmlWriter w = LayerGeometry.StartGpx(path))
            {
                for (int l = 0; l < lines.Count; l++)
                {
                    w.WriteStartElement("trk");
                    // Unnamed lines get a track with no name element.
                    if (names[l] != "")
                        w.WriteElementString("name", names[l]);
                    w.WriteStartElement("trkseg");
                    // Corners are written in line order, so the track follows the line from its
                    // first corner to its last.
                    foreach (int i in lines[l].points)
                        LayerGeometry.WriteGpxPoint(w, "trkpt", points[i], di);
                    w.WriteEndElement();
                    w.WriteEndElement();
                }
                LayerGeometry.EndGpx(w);
            }
        }

        public override string ToString()
        {
            // Lists and pickers that show the layer display its Name.
            return Name;
        }
    }
}
