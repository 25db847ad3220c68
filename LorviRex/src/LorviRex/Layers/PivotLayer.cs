/*
 * Holds the layer's pivots as a list and maps the Layer point interface onto their towers, so
 * point index i is pivot i's tower. Every edit sets modified and RenderGroupsChanged, and the
 * single line list is rebuilt lazily on the next GetRenderGroups or Render. Undo keeps whole
 * copies of the pivot list on LayerGeometry's undo stack. XML writes each pivot's track radii as
 * one semicolon-joined text. SQL writes a pivots row per pivot plus points rows for its tower and
 * tracks, and loading rebuilds the list from both tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Globalization;
using System.Xml;
using TALVIDEX.Common.Localiser;
using TALVIDEX.Common.Render;
using LorviRex.Layers.LayerObjects;
using LorviRex.SQL;
using Point = TALVIDEX.Common.GIS.Objects.Point;

namespace LorviRex.Layers
{
    /// <summary>
    /// A layer of centre pivots, each drawn as its wheel tracks (arcs round its tower from its
    /// start to its end angle) with its tower marked. The layer's points are the towers.
    /// </summary>
    public class PivotLayer : Layer
    {
        private List<Pivot> pivots = new List<Pivot>();
        private List<IRenderGroup> renderGroups = new List<IRenderGroup>();
        /// <summary>
        /// Each entry is a full, separate copy of the pivot list; PushUndo drops the oldest once
        /// there are more than Layer.NUM_UNDO.
        /// </summary>
        private List<List<Pivot>> undoList = new List<List<Pivot>>();

        public PivotLayer(DeviceInfo dinfo) : base(dinfo)
        {
            Name = Localisation.frmMain_PivotLayer;
            // renderGroups starts empty, so this makes the first GetRenderGroups or Render build
            // it.
            RenderGroupsChanged = true;
        }

        public override Layer.Type LayerType
        {
            get { return Layer.Type.PivotLayer; }
        }

        public override string XMLDocName
        {
            get { return "PivotLayer"; }
        }

        [GlobalCategory("GCA_Stats"), GlobalProperty("PivotLayer_GPA_NumberOfPivots"), GlobalDescription("PivotLayer_GDA_NumberOfPivots")]
        public int NumberOfPivots
        {
            get { return pivots.Count; }
        }

        public Pivot GetPivot(int index)
        {
            // Out-of-range indices give null rather than throwing; GetPoint and ReplacePoint turn
            // that into null and false.
            return index < 0 || index >= pivots.Count ? null : pivots[index];
        }

        #region drawing and picking

        public override List<IRenderGroup> GetRenderGroups()
        {
            if (RenderGroupsChanged)
                UpdateBuffers();
            return renderGroups;
        }

        /// <summary>
        /// Rebuilds the line list: each track as an arc in steps of at most 5 degrees, and a square
        /// at each tower.
        /// </summary>
        public override bool UpdateBuffers()
        {
            // The old groups are disposed before the list is replaced, so their device buffers are
            // released rather than dropped.
            LayerGeometry.DisposeGroups(renderGroups);
            renderGroups = new List<IRenderGroup>();
            // All pivots share this one group, finished below as a line list (two vertices per
            // segment).
            RenderGroup rg = new RenderGroup();
            foreach (Pivot pv in pivots)
            {
                Point t = pv.towerPt;
                // Pivot.Sweep is never 0, so there is always at least one step. A 90 degree sweep
                // gives 18 steps of 5 degrees; 92 gives ceiling(18.4) = 19 steps of about 4.84; a
                // full circle gives 72.
                int steps = (int)Math.Ceiling(pv.Sweep / 5);
                foreach (Point track in pv.wheelPoints)
                {
                    for (int i = 0; i < steps; i++)
                    {
                        // Bearings clockwise from north, as map angles anticlockwise from east.
                        double a1 = (90 - (pv.startAngle + pv.Sweep * i / steps)) * Math.PI / 180;
                        // Example: a bearing of 0 (north) becomes 90 degrees, so cos is 0 and sin
                        // is 1 and the vertex lies due north of the tower; a bearing of 90 (east)
                        // becomes 0 and lies due east.
                        double a2 = (90 - (pv.startAngle + pv.Sweep * (i + 1) / steps)) * Math.PI / 180;
                        // Each track point's Easting is its radius. Every arc vertex takes the
                        // tower's altitude, so tracks are drawn flat at the tower's height.
                        LayerGeometry.AddSegment(di, rg, t.Easting + Math.Cos(a1) * track.Easting, t.Northing + Math.Sin(a1) * track.Easting, t.Altitude,
                            t.Easting + Math.Cos(a2) * track.Easting, t.Northing + Math.Sin(a2) * track.Easting, t.Altitude, Color.SaddleBrown);
                    }
                }
                // The tower square is a fiftieth of the end-track radius, with a floor of 1:
                // radius 400 gives an 8 m square, and a pivot with no tracks (Radius 0) gives 1 m.
                LayerGeometry.AddSquare(di, rg, t.Easting, t.Northing, t.Altitude, Math.Max(1, pv.Radius / 50), Color.Blue);
            }
            renderGroups.Add(LayerGeometry.Finish(di, rg, 2));
            RenderGroupsChanged = false;
            return true;
        }

        public override bool Reset3D()
        {
            LayerGeometry.DisposeGroups(renderGroups);
            // Rebuilds whatever the state of RenderGroupsChanged.
            return UpdateBuffers();
        }

        public override bool Render()
        {
            // A hidden layer returns false without rebuilding its buffers.
            if (!Visible)
                return false;
            if (RenderGroupsChanged)
                UpdateBuffers();
            return LayerGeometry.Render(di, renderGroups);
        }

        public override RectangleF GetBounds()
        {
            RectangleF bounds = RectangleF.Empty;
            foreach (Pivot pv in pivots)
            {
                double r = pv.Radius;
                // Each pivot covers the square of side twice its end-track radius, centred on its
                // tower.
                RectangleF b = RectangleF.FromLTRB((float)(pv.towerPt.Easting - r), (float)(pv.towerPt.Northing - r), (float)(pv.towerPt.Easting + r), (float)(pv.towerPt.Northing + r));
                bounds = bounds.IsEmpty ? b : RectangleF.Union(bounds, b);
            }
            return bounds;
        }

        /// <summary>
        /// Whether (X, Y) is within a pivot's end track, or a few pixels of a tower.
        /// </summary>
        public override bool Select(double X, double Y, double Z)
        {
            // The tolerance is in map metres: 5 pixels at 0.2 m per pixel gives 1 m.
            double tolerance = LayerGeometry.SELECT_PIXELS * LayerGeometry.PixelSize(di);
            foreach (Pivot pv in pivots)
            {
                double dx = X - pv.towerPt.Easting, dy = Y - pv.towerPt.Northing;
                // The larger of radius and tolerance is used, so a pivot without tracks can still
                // be picked near its tower. The first hit returns true, and no index is kept.
                if (Math.Sqrt(dx * dx + dy * dy) <= Math.Max(pv.Radius, tolerance))
                    return true;
            }
            return false;
        }

        public override bool setKeyProperties(double X, double Y, double Z, double size)
        {
            // This layer draws no key symbol.
            return false;
        }

        public override string ToString()
        {
            return Name;
        }

        #endregion

        #region points (the towers)

        /// <summary>
        /// Adds a pivot with its tower at pt (its tracks are set in its editor); returns its index.
        /// </summary>
        public override int AddPoint(Point pt)
        {
            Pivot pv = new Pivot();
            // Names count from the current number of pivots, so the third pivot added gets the
            // suffix 3.
            pv.name = Localisation.PivotLayer_Pivot + " " + (pivots.Count + 1);
            // The pivot holds its own copy, so moving the layer never moves the caller's point.
            pv.towerPt = pt.ShallowCopy();
            pivots.Add(pv);
            modified = true;
            RenderGroupsChanged = true;
            // The returned index is the pivot's place, which GetPoint, MovePoint and ReplacePoint
            // take.
            return pivots.Count - 1;
        }

        public override Point GetPoint(int index)
        {
            Pivot pv = GetPivot(index);
            // Returns the pivot's own tower object, not a copy.
            return pv == null ? null : pv.towerPt;
        }

        public override bool MovePoint(int index, double newEast, double newNorth, double newAlt)
        {
            // The tower is replaced by a new Point built from the three values rather than being
            // moved in place.
            return ReplacePoint(index, new Point(newEast, newNorth) { Altitude = newAlt });
        }

        public override bool ReplacePoint(int index, Point newPt)
        {
            Pivot pv = GetPivot(index);
            if (pv == null)
                return false;
            pv.towerPt = newPt.ShallowCopy();
            modified = true;
            RenderGroupsChanged = true;
            return true;
        }

        public override int FindPoint(double easting, double northing, double radius)
        {
            // Towers() lists the pivots' own tower objects, so the search runs over the live
            // positions.
            return LayerGeometry.FindPoint(Towers(), easting, northing, radius);
        }

        public override bool MoveLayer(double Xoff, double Yoff, double AltOff)
        {
            // The towers are shifted in place. Tracks are only radii, so each pivot moves whole
            // with its tower.
            LayerGeometry.MovePoints(Towers(), Xoff, Yoff, AltOff);
            modified = true;
            RenderGroupsChanged = true;
            return true;
        }

        public override void Clear()
        {
            // The undo list is left alone, so a snapshot taken before Clear can still bring the
            // pivots back.
            pivots.Clear();
            modified = true;
            RenderGroupsChanged = true;
        }

        private List<Point> Towers()
        {
            List<Point> towers = new List<Point>();
            foreach (Pivot pv in pivots)
                towers.Add(pv.towerPt);
            return towers;
        }

        #endregion

        #region undo

        public override void AddUndo()
        {
            // Towers are edited in place (MoveLayer, GetPoint), so the snapshot needs its own
            // tower and track objects through Pivot.ShallowCopy.
            List<Pivot> copy = new List<Pivot>();
            foreach (Pivot pv in pivots)
                copy.Add(pv.ShallowCopy());
            LayerGeometry.PushUndo(undoList, copy);
        }

        public override void RemoveUndo()
        {
            LayerGeometry.DropUndo(undoList);
        }

        public override void Undo()
        {
            // The snapshot leaves the undo list and becomes the layer's live list.
            if (!LayerGeometry.PopUndo(undoList, ref pivots))
                return;
            modified = true;
            RenderGroupsChanged = true;
        }

        #endregion

        #region xml

        /// <summary>
        /// A "pivot" element per pivot: name, tower, start and end angles and the track radii.
        /// </summary>
        public override XmlElement GetXmlElement(XmlDocument doc)
        {
            XmlElement ret = base.GetXmlElement(doc);
            XmlElement list = doc.CreateElement("pivots");
            foreach (Pivot pv in pivots)
            {
                XmlElement el = doc.CreateElement("pivot");
                XMLAppendAsString(doc, el, "name", pv.name);
                XmlElement tower = doc.CreateElement("tower");
                pv.towerPt.AppendToXmlDoc(doc, tower);
                el.AppendChild(tower);
                // The round-trip, invariant-culture text reads back exactly the same angle under
                // any locale.
                XMLAppendAsString(doc, el, "startAngle", LayerGeometry.ToText(pv.startAngle));
                XMLAppendAsString(doc, el, "endAngle", LayerGeometry.ToText(pv.endAngle));
                List<string> radii = new List<string>();
                foreach (Point track in pv.wheelPoints)
                    radii.Add(LayerGeometry.ToText(track.Easting));
                // Tracks of 50 and 100.5 give "50;100.5"; no tracks give an empty string, which
                // ParseRadii reads back as none.
                XMLAppendAsString(doc, el, "radii", string.Join(";", radii.ToArray()));
                list.AppendChild(el);
            }
            ret.AppendChild(list);
            return ret;
        }

        public override void LoadFromXML(XmlNode node)
        {
            base.LoadFromXML(node);
            // Loading replaces the pivots rather than adding to them.
            pivots = new List<Pivot>();
            foreach (XmlNode el in node.SelectNodes("pivots/pivot"))
            {
                Pivot pv = new Pivot();
                XMLLoadString(el, "name", ref pv.name);
                XmlNode tower = el.SelectSingleNode("tower");
                // Without a tower element, the pivot keeps a default new Point as its tower.
                if (tower != null)
                    pv.towerPt.LoadFromXML(tower);
                string s = LayerGeometry.XmlText(el, "startAngle");
                // Missing angle elements leave 0; with both at 0 the pivot is a full circle.
                if (s != null) pv.startAngle = LayerGeometry.ParseDouble(s);
                s = LayerGeometry.XmlText(el, "endAngle");
                if (s != null) pv.endAngle = LayerGeometry.ParseDouble(s);
                s = LayerGeometry.XmlText(el, "radii");
                pv.wheelPoints = ParseRadii(s);
                pivots.Add(pv);
            }
            RenderGroupsChanged = true;
        }

        public override bool AppendToXmlDoc(XmlDocument doc, XmlElement parent)
        {
            parent.AppendChild(GetXmlElement(doc));
            return true;
        }

        private static List<Point> ParseRadii(string s)
        {
            List<Point> tracks = new List<Point>();
            if (!string.IsNullOrEmpty(s))
                foreach (string r in s.Split(';'))
                    tracks.Add(new Point(LayerGeometry.ParseDouble(r), 0));
            return tracks;
        }

        #endregion

        #region sql

        /// <summary>
        /// The layer's row and a pivots row per pivot; a pivot's tower is a points row (type 5,
        /// typeID the pivot's row, ind 0) and its track radii the eastings of the rows after it.
        /// </summary>
        public override bool SaveSQL(decimal parentID, bool layerOnly, int ord)
        {
            this.parentID = parentID;
            this.ord = ord;
            SQLiteConnection conn = di.workingConnection;
            // The layer's pivots rows and pivot points rows are deleted first, so a save rewrites
            // them rather than adding duplicates.
            bool ok = IrrigatorLayer.SaveLayerRowSQL(this, parentID, ord) && RemovePivotsSQL(conn);
            foreach (Pivot pv in pivots)
            {
                ok = ok && mapSQL.execSQL(conn, "INSERT INTO pivots (layerID, name, startAngle, endAngle) VALUES (@layerID, @name, @startAngle, @endAngle);",
                    new SQLiteParameter("@layerID", (long)ID),
                    new SQLiteParameter("@name", pv.name),
                    new SQLiteParameter("@startAngle", LayerGeometry.ToText(pv.startAngle)),
                    new SQLiteParameter("@endAngle", LayerGeometry.ToText(pv.endAngle)));
                // The ID of the pivots row just inserted on this connection becomes typeID for its
                // tower and track rows.
                long pivotID = mapSQL.execScalar(conn, "SELECT last_insert_rowid();");
                ok = ok && LayerGeometry.SavePointSQL(conn, ID, (int)Layer.Type.PivotLayer, pivotID, 0, 0, pv.towerPt);
                for (int i = 0; ok && i < pv.wheelPoints.Count; i++)
                    ok = LayerGeometry.SavePointSQL(conn, ID, (int)Layer.Type.PivotLayer, pivotID, i + 1, i + 1, pv.wheelPoints[i]);
            }
            return ok;
        }

        public override bool LoadSQL(DataRow rw)
        {
            LayerGeometry.LoadLayerRow(this, rw);
            ord = Convert.ToInt32(rw["ord"]);
            SQLiteConnection conn = di.workingConnection;
            // ID order follows insert order, so loaded pivots keep their saved indices.
            DataTable table = mapSQL.getSQL(conn, "SELECT * FROM pivots WHERE layerID=@layerID ORDER BY ID;", new SQLiteParameter("@layerID", (long)ID));
            if (table == null)
                return false;
            List<Pivot> loaded = new List<Pivot>();
            foreach (DataRow prw in table.Rows)
            {
                Pivot pv = new Pivot();
                pv.name = LayerGeometry.RowString(prw, "name", "");
                pv.startAngle = LayerGeometry.RowDouble(prw, "startAngle", 0);
                pv.endAngle = LayerGeometry.RowDouble(prw, "endAngle", 0);
                DataTable pts = mapSQL.getSQL(conn, "SELECT easting, northing, altitude, ind FROM points WHERE layerID=@layerID AND type=@type AND typeID=@typeID ORDER BY ind;",
                    new SQLiteParameter("@layerID", (long)ID),
                    new SQLiteParameter("@type", (int)Layer.Type.PivotLayer),
                    new SQLiteParameter("@typeID", prw["ID"]));
                // A failed query ends the load before pivots is assigned, so the layer keeps its
                // previous pivots.
                if (pts == null)
                    return false;
                foreach (DataRow ptrw in pts.Rows)
                {
                    Point p = new Point(LayerGeometry.RowDouble(ptrw, "easting", 0), LayerGeometry.RowDouble(ptrw, "northing", 0));
                    p.Altitude = LayerGeometry.RowDouble(ptrw, "altitude", 0);
                    // The row with ind 0 is the tower; every other row is a track, in ind order.
                    if (LayerGeometry.RowInt(ptrw, "ind", 0) == 0)
                        pv.towerPt = p;
                    else
                        pv.wheelPoints.Add(p);
                }
                loaded.Add(pv);
            }
            pivots = loaded;
            RenderGroupsChanged = true;
            return true;
        }

        public override bool RemoveSQL()
        {
            // Pivot rows go first, then RemoveLayerSQL deletes the layer's remaining points,
            // polylines, polygons and its layers row.
            return RemovePivotsSQL(di.workingConnection) && LayerGeometry.RemoveLayerSQL(di.workingConnection, ID);
        }

        private bool RemovePivotsSQL(SQLiteConnection conn)
        {
            // Only this layer's points rows of the PivotLayer type are deleted, alongside its
            // pivots rows.
            return mapSQL.execSQL(conn, "DELETE FROM pivots WHERE layerID=@layerID;", new SQLiteParameter("@layerID", (long)ID))
                && mapSQL.execSQL(conn, "DELETE FROM points WHERE layerID=@layerID AND type=@type;",
                    new SQLiteParameter("@layerID", (long)ID), new SQLiteParameter("@type", (int)Layer.Type.PivotLayer));
        }

        #endregion
    }
}
