using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Xml;
using Microsoft.DirectX.Direct3D;

using TALVIDEX.Common.Render;
using LorviRex.SQL;

using Point = TALVIDEX.Common.GIS.Objects.Point;

namespace LorviRex.Layers
{
    /// <summary>
    /// Base of the layers whose whole geometry is a short list of map points (an image's or a
    /// frame's corners, the anchor of a key, scale bar or text, a mesh's vertices). It keeps the
    /// points with their undo copies and does the point editing, bounds, moving, XML and working
    /// database storage for them; each layer adds its own values and builds its render groups.
    /// Vertices are placed as DeviceInfo describes: (E - centreX, N - centreY, altitude).
    /// </summary>
    public abstract class AnchoredLayer : Layer
    {
        protected List<Point> points = new List<Point>();
        private List<List<Point>> undoList = new List<List<Point>>();
        protected List<IRenderGroup> renderGroups = new List<IRenderGroup>();

        public AnchoredLayer(DeviceInfo dinfo) : base(dinfo)
        {
            RenderGroupsChanged = true;
        }

        /// <summary>
        /// Marks the layer modified and its render groups to be built again.
        /// </summary>
        protected void Changed()
        {
            modified = true;
            RenderGroupsChanged = true;
        }

        /// <summary>
        /// The render groups of the last UpdateBuffers.
        /// </summary>
        public override List<IRenderGroup> GetRenderGroups()
        {
            return renderGroups;
        }

        /// <summary>
        /// Builds the layer's render groups from its current state.
        /// </summary>
        protected abstract List<RenderGroup> BuildGroups();

        /// <summary>
        /// Called whenever the points change other than by a move of the whole layer.
        /// </summary>
        protected virtual void PointsChanged()
        {
        }

        /// <summary>
        /// Values of this layer kind, written after the points.
        /// </summary>
        protected abstract void AppendProperties(XmlDocument doc, XmlElement element);
        protected abstract void LoadProperties(XmlNode node);

        /// <summary>
        /// Columns of the layers table this layer kind keeps its values in, and reading them back.
        /// </summary>
        protected abstract void AddSqlColumns(Dictionary<string, object> columns);
        protected abstract void LoadSqlColumns(DataRow rw);

        #region Undo

        /// <summary>
        /// Keeps a copy of the points; the oldest copy goes when there are more than NUM_UNDO.
        /// </summary>
        public override void AddUndo()
        {
            LayerGeometry.PushUndo(undoList, LayerGeometry.CopyPoints(points));
        }

        public override void RemoveUndo()
        {
            LayerGeometry.DropUndo(undoList);
        }

        /// <summary>
        /// Goes back to the latest copy kept by AddUndo; nothing happens when there is none.
        /// </summary>
        public override void Undo()
        {
            if (!LayerGeometry.PopUndo(undoList, ref points))
                return;
            PointsChanged();
            Changed();
        }

        #endregion

        #region Points

        /// <summary>
        /// True for layers whose points are a fixed set (corners, an anchor): they take no more.
        /// </summary>
        protected virtual bool FixedPoints
        {
            get { return false; }
        }

        /// <summary>
        /// Appends the point and gives its index; -1 for a layer with a fixed set of points.
        /// </summary>
        public override int AddPoint(Point pt)
        {
            if (FixedPoints)
                return -1;
            points.Add(pt);
            PointsChanged();
            Changed();
            return points.Count - 1;
        }

        public override bool MovePoint(int index, double newEast, double newNorth, double newAlt)
        {
            if (!LayerGeometry.SetPoint(points, index, newEast, newNorth, newAlt))
                return false;
            PointsChanged();
            Changed();
            return true;
        }

        public override bool ReplacePoint(int index, Point newPt)
        {
            if (!LayerGeometry.SetPoint(points, index, newPt))
                return false;
            PointsChanged();
            Changed();
            return true;
        }

        /// <summary>
        /// Index of the point nearest (easting, northing) within radius, or -1.
        /// </summary>
        public override int FindPoint(double easting, double northing, double radius)
        {
            return LayerGeometry.FindPoint(points, easting, northing, radius);
        }

        /// <summary>
        /// The point at index, or null outside the list.
        /// </summary>
        public override Point GetPoint(int index)
        {
            if (index < 0 || index >= points.Count)
                return null;
            return points[index];
        }

        public override void Clear()
        {
            points.Clear();
            PointsChanged();
            Changed();
        }

        /// <summary>
        /// Moves every point by the offsets (the shape stays as it is).
        /// </summary>
        public override bool MoveLayer(double Xoff, double Yoff, double AltOff)
        {
            LayerGeometry.MovePoints(points, Xoff, Yoff, AltOff);
            Changed();
            return true;
        }

        /// <summary>
        /// The rectangle round the points (X east, Y north, from the south-west corner); empty
        /// without points.
        /// </summary>
        public override RectangleF GetBounds()
        {
            return LayerGeometry.Bounds(points);
        }

        /// <summary>
        /// The part of the map the view shows when looking straight down (X east, Y north, from
        /// the south-west corner): new frames and anchors are placed in it.
        /// </summary>
        protected RectangleF ViewRectangle()
        {
            double w = di.ZoomToWidth(di.zoom), h = di.ZoomToHeight(di.zoom);
            double cx = di.centreX - di.trX, cy = di.centreY - di.trY;
            return new RectangleF((float)(cx - w / 2), (float)(cy - h / 2), (float)w, (float)h);
        }

        #endregion

        #region Render

        /// <summary>
        /// Rebuilds the render groups; device buffers are made when there is a device.
        /// </summary>
        public override bool UpdateBuffers()
        {
            LayerGeometry.DisposeGroups(renderGroups);
            renderGroups = new List<IRenderGroup>();
            foreach (RenderGroup g in BuildGroups())
            {
                g.vertexCount = g.colVertices.Count + g.texVertices.Count;
                g.indexCount = g.indices.Count;
                g.triCount = g.indices.Count / 3;
                if (di.device != null && g.vertexCount > 0)
                {
                    g.vb = new VertexBuffer();
                    g.ib = new IndexBuffer();
                    if (g.texVertices.Count > 0)
                        g.tex = new Texture();
                }
                renderGroups.Add(g);
            }
            RenderGroupsChanged = false;
            return true;
        }

        /// <summary>
        /// After a device reset the device buffers are made again.
        /// </summary>
        public override bool Reset3D()
        {
            return UpdateBuffers();
        }

        /// <summary>
        /// Rebuilds the groups when they have changed, then sets the device up to draw them with
        /// the world transform of the paint, unlit and alpha blended (the stand-in device has no
        /// draw calls: the groups' vertex lists are what a real one would draw). False when hidden
        /// or without a device.
        /// </summary>
        public override bool Render()
        {
            if (!Visible)
                return false;
            if (RenderGroupsChanged)
                UpdateBuffers();
            return LayerGeometry.Render(di, renderGroups);
        }

        protected CustomVertex.PositionColored Vertex(double e, double n, double alt, Color c)
        {
            return LayerGeometry.Vertex(di, e, n, alt, c);
        }

        /// <summary>
        /// A filled rectangle (two triangles) from (e1, n1) to (e2, n2).
        /// </summary>
        protected void AddQuad(RenderGroup g, double e1, double n1, double e2, double n2, Color c)
        {
            short i = (short)g.colVertices.Count;
            g.colVertices.Add(Vertex(e1, n1, 0, c));
            g.colVertices.Add(Vertex(e2, n1, 0, c));
            g.colVertices.Add(Vertex(e2, n2, 0, c));
            g.colVertices.Add(Vertex(e1, n2, 0, c));
            g.indices.AddRange(new short[] { i, (short)(i + 1), (short)(i + 2), i, (short)(i + 2), (short)(i + 3) });
        }

        /// <summary>
        /// The outline of the rectangle (west, south) - (east, north) as a band of the given
        /// thickness inside it, its corners rounded with radius.
        /// </summary>
        protected void AddFrame(RenderGroup g, double west, double south, double east, double north, double radius, double thickness, Color c)
        {
            List<double[]> outer = RoundedPath(west, south, east, north, radius);
            List<double[]> inner = RoundedPath(west + thickness, south + thickness, east - thickness, north - thickness, radius - thickness);
            short start = (short)g.colVertices.Count;
            for (int i = 0; i < outer.Count; i++)
            {
                g.colVertices.Add(Vertex(outer[i][0], outer[i][1], 0, c));
                g.colVertices.Add(Vertex(inner[i][0], inner[i][1], 0, c));
            }
            int n = outer.Count;
            for (int i = 0; i < n; i++)
            {
                short o1 = (short)(start + 2 * i), i1 = (short)(o1 + 1);
                short o2 = (short)(start + 2 * ((i + 1) % n)), i2 = (short)(o2 + 1);
                g.indices.AddRange(new short[] { o1, o2, i1, i1, o2, i2 });
            }
        }

        /// <summary>
        /// Corners of the rectangle anticlockwise from the south-west, each an arc of 8 steps
        /// when radius is positive (at most half the shorter side).
        /// </summary>
        private static List<double[]> RoundedPath(double west, double south, double east, double north, double radius)
        {
            double r = Math.Max(0, Math.Min(radius, Math.Min(east - west, north - south) / 2));
            double[][] centres = { new[] { west + r, south + r }, new[] { east - r, south + r }, new[] { east - r, north - r }, new[] { west + r, north - r } };
            List<double[]> path = new List<double[]>();
            int steps = radius > 0 ? 8 : 0;
            for (int c = 0; c < 4; c++)
            {
                for (int s = 0; s <= steps; s++)
                {
                    double a = Math.PI + c * Math.PI / 2 + (steps == 0 ? 0 : s * Math.PI / 2 / steps);
                    path.Add(new[] { centres[c][0] + r * Math.Cos(a), centres[c][1] + r * Math.Sin(a) });
                }
            }
            return path;
        }

        /// <summary>
        /// A group holding one line of text as a textured quad, height map units high, its
        /// lower-left corner at (e, n).
        /// </summary>
        protected RenderGroup TextGroup(string text, double e, double n, double alt, double height)
        {
            RenderGroup g = new RenderGroup();
            double w = TextWidth(text, height);
            float x = (float)(e - di.centreX), y = (float)(n - di.centreY), z = (float)alt;
            g.texVertices.Add(new CustomVertex.PositionTextured(x, y, z, 0f, 1f));
            g.texVertices.Add(new CustomVertex.PositionTextured(x, y + (float)height, z, 0f, 0f));
            g.texVertices.Add(new CustomVertex.PositionTextured(x + (float)w, y + (float)height, z, 1f, 0f));
            g.texVertices.Add(new CustomVertex.PositionTextured(x + (float)w, y, z, 1f, 1f));
            g.indices.AddRange(new short[] { 0, 1, 2, 0, 2, 3 });
            return g;
        }

        /// <summary>
        /// Width of the text drawn height map units high, from its measure in a sans-serif font.
        /// </summary>
        protected static double TextWidth(string text, double height)
        {
            if (string.IsNullOrEmpty(text))
                return 0;
            using (Bitmap bmp = new Bitmap(1, 1))
            using (Graphics gr = Graphics.FromImage(bmp))
            using (System.Drawing.Font font = new System.Drawing.Font(FontFamily.GenericSansSerif, 100f, GraphicsUnit.Pixel))
            {
                SizeF size = gr.MeasureString(text, font);
                return height * size.Width / size.Height;
            }
        }

        #endregion

        #region XML

        /// <summary>
        /// The base values, the points, then this layer kind's values.
        /// </summary>
        public override XmlElement GetXmlElement(XmlDocument doc)
        {
            XmlElement ret = base.GetXmlElement(doc);
            XmlElement pts = doc.CreateElement("points");
            foreach (Point pt in points)
            {
                XmlElement element = doc.CreateElement("point");
                pt.AppendToXmlDoc(doc, element);
                pts.AppendChild(element);
            }
            ret.AppendChild(pts);
            AppendProperties(doc, ret);
            return ret;
        }

        public override bool AppendToXmlDoc(XmlDocument doc, XmlElement parent)
        {
            parent.AppendChild(GetXmlElement(doc));
            return true;
        }

        public override void LoadFromXML(XmlNode node)
        {
            base.LoadFromXML(node);
            points.Clear();
            XmlNode pts = node.SelectSingleNode("points");
            if (pts != null)
            {
                foreach (XmlNode element in pts.SelectNodes("point"))
                {
                    Point pt = new Point();
                    pt.LoadFromXML(element);
                    points.Add(pt);
                }
            }
            LoadProperties(node);
            PointsChanged();
            RenderGroupsChanged = true;
        }

        protected static void XMLAppend(XmlDocument doc, XmlNode node, string name, double value)
        {
            XMLAppendAsString(doc, node, name, value.ToString("R", CultureInfo.InvariantCulture));
        }

        protected static void XMLAppend(XmlDocument doc, XmlNode node, string name, Color value)
        {
            XMLAppendAsString(doc, node, name, ColorTranslator.ToHtml(value));
        }

        protected static void XMLLoad(XmlNode node, string name, ref double target)
        {
            XmlNode element = node.SelectSingleNode(name);
            if (element != null)
                target = double.Parse(element.InnerText, CultureInfo.InvariantCulture);
        }

        protected static void XMLLoad(XmlNode node, string name, ref Color target)
        {
            XmlNode element = node.SelectSingleNode(name);
            if (element != null)
                target = ColorTranslator.FromHtml(element.InnerText);
        }

        // A key's and a scale bar's size (kept under sizeName, and as slSize) and frame: border
        // colour, radius and thickness, and text colour.

        protected static void AppendFrame(XmlDocument doc, XmlElement element, string sizeName, double size, Color border, double radius, double thickness, Color text)
        {
            XMLAppend(doc, element, sizeName, size);
            XMLAppend(doc, element, "BorderColour", border);
            XMLAppend(doc, element, "BorderRadius", radius);
            XMLAppend(doc, element, "BorderThickness", thickness);
            XMLAppend(doc, element, "TextColour", text);
        }

        protected static void LoadFrame(XmlNode node, string sizeName, ref double size, ref Color border, ref double radius, ref double thickness, ref Color text)
        {
            XMLLoad(node, sizeName, ref size);
            XMLLoad(node, "BorderColour", ref border);
            XMLLoad(node, "BorderRadius", ref radius);
            XMLLoad(node, "BorderThickness", ref thickness);
            XMLLoad(node, "TextColour", ref text);
        }

        protected static void AddFrameColumns(Dictionary<string, object> columns, double size, Color border, double radius, double thickness, Color text)
        {
            columns["slSize"] = size;
            columns["lineColor"] = ColorTranslator.ToHtml(border);
            columns["pointSize"] = radius;
            columns["lineSize"] = thickness;
            columns["textColor"] = ColorTranslator.ToHtml(text);
        }

        protected static void LoadFrameColumns(DataRow rw, out double size, out Color border, out double radius, out double thickness, out Color text)
        {
            size = Convert.ToDouble(rw["slSize"], CultureInfo.InvariantCulture);
            border = ColorTranslator.FromHtml(rw["lineColor"].ToString());
            radius = Convert.ToDouble(rw["pointSize"], CultureInfo.InvariantCulture);
            thickness = Convert.ToDouble(rw["lineSize"], CultureInfo.InvariantCulture);
            text = ColorTranslator.FromHtml(rw["textColor"].ToString());
        }

        #endregion

        #region SQL

        /// <summary>
        /// Writes (or rewrites) the layer's row in the layers table and, unless layerOnly, its
        /// points (ind in order). False when no working database is open or a statement fails.
        /// </summary>
        public override bool SaveSQL(decimal parentID, bool layerOnly, int ord)
        {
            this.parentID = parentID;
            this.ord = ord;
            Dictionary<string, object> columns = new Dictionary<string, object>();
            columns["ID"] = ID;
            columns["type"] = (int)LayerType;
            columns["farm"] = parentID;
            columns["name"] = Name;
            columns["visible"] = Visible.ToString();
            columns["ord"] = ord;
            AddSqlColumns(columns);

            StringBuilder names = new StringBuilder(), values = new StringBuilder();
            List<SQLiteParameter> parameters = new List<SQLiteParameter>();
            foreach (KeyValuePair<string, object> col in columns)
            {
                names.Append(names.Length > 0 ? ", " : "").Append(col.Key);
                values.Append(values.Length > 0 ? ", " : "").Append("@").Append(col.Key);
                parameters.Add(new SQLiteParameter("@" + col.Key, col.Value));
            }
            bool ok = mapSQL.execSQL(di.workingConnection,
                "INSERT OR REPLACE INTO layers (" + names + ") VALUES (" + values + ");", parameters.ToArray());
            if (!ok || layerOnly)
                return ok;

            ok = mapSQL.execSQL(di.workingConnection, "BEGIN;");
            ok &= mapSQL.execSQL(di.workingConnection, "DELETE FROM points WHERE layerID=@layerID;", new SQLiteParameter("@layerID", ID));
            for (int i = 0; i < points.Count && ok; i++)
            {
                Point pt = points[i];
                ok = mapSQL.execSQL(di.workingConnection,
                    "INSERT INTO points (type, typeID, layerID, name, ind, longitude, latitude, altitude, easting, northing, dValue, time) " +
                    "VALUES (@type, @typeID, @layerID, @name, @ind, @longitude, @latitude, @altitude, @easting, @northing, @dValue, @time);",
                    new SQLiteParameter("@type", (int)LayerType),
                    new SQLiteParameter("@typeID", ID),
                    new SQLiteParameter("@layerID", ID),
                    new SQLiteParameter("@name", pt.name),
                    new SQLiteParameter("@ind", i),
                    new SQLiteParameter("@longitude", pt.Longitude),
                    new SQLiteParameter("@latitude", pt.Latitude),
                    new SQLiteParameter("@altitude", pt.Altitude),
                    new SQLiteParameter("@easting", pt.Easting),
                    new SQLiteParameter("@northing", pt.Northing),
                    new SQLiteParameter("@dValue", pt.dValue),
                    new SQLiteParameter("@time", pt.time.ToBinary().ToString(CultureInfo.InvariantCulture)));
            }
            ok &= mapSQL.execSQL(di.workingConnection, "COMMIT;");
            return ok;
        }

        /// <summary>
        /// Reads the layer from its layers row and its points from the points table.
        /// </summary>
        public override bool LoadSQL(DataRow rw)
        {
            LayerGeometry.LoadLayerRow(this, rw);
            ord = Convert.ToInt32(rw["ord"]);
            LoadSqlColumns(rw);

            DataTable table = mapSQL.getSQL(di.workingConnection, "SELECT * FROM points WHERE layerID=@layerID ORDER BY ind;", new SQLiteParameter("@layerID", ID));
            if (table == null)
                return false;
            points.Clear();
            foreach (DataRow prw in table.Rows)
            {
                Point pt = new Point(Convert.ToDouble(prw["easting"], CultureInfo.InvariantCulture), Convert.ToDouble(prw["northing"], CultureInfo.InvariantCulture));
                pt.Altitude = Convert.ToDouble(prw["altitude"], CultureInfo.InvariantCulture);
                pt.Latitude = Convert.ToDouble(prw["latitude"], CultureInfo.InvariantCulture);
                pt.Longitude = Convert.ToDouble(prw["longitude"], CultureInfo.InvariantCulture);
                pt.dValue = Convert.ToDouble(prw["dValue"], CultureInfo.InvariantCulture);
                pt.time = DateTime.FromBinary(Convert.ToInt64(prw["time"], CultureInfo.InvariantCulture));
                pt.name = prw["name"] == DBNull.Value ? null : prw["name"].ToString();
                points.Add(pt);
            }
            PointsChanged();
            RenderGroupsChanged = true;
            return true;
        }

        public override bool RemoveSQL()
        {
            bool ok = mapSQL.execSQL(di.workingConnection, "DELETE FROM points WHERE layerID=@ID;", new SQLiteParameter("@ID", ID));
            ok &= mapSQL.execSQL(di.workingConnection, "DELETE FROM layers WHERE ID=@ID;", new SQLiteParameter("@ID", ID));
            return ok;
        }

        #endregion

        /// <summary>
        /// None of these layers is an entry of a key.
        /// </summary>
        public override bool setKeyProperties(double X, double Y, double Z, double size)
        {
            return false;
        }

        public override string ToString()
        {
            return Name;
        }
    }
}
