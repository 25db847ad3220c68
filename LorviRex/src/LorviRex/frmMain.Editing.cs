using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Aga.Controls.Tree;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.Localiser;
using TALVIDEX.Units;
using LorviRex.Layers;
using LorviRex.Tree;
using Point = TALVIDEX.Common.GIS.Objects.Point;
using Polygon = TALVIDEX.Common.GIS.Objects.Polygon;
using Polyline = TALVIDEX.Common.GIS.Objects.Polyline;

namespace LorviRex
{
    /// <summary>
    /// Editing the map with the mouse and the tools: the view (pan and zoom), picking, adding,
    /// inserting, moving and deleting points, measuring, sending features to another layer or to
    /// the GPS, setting polygon rates, parallel lines and arcs, and undo. A line, polygon or set
    /// of points being added is held in tempLn, tempPoly or tempPt until Yes puts it into the
    /// current layer (No drops it); the last point of tempLn and tempPoly follows the mouse.
    /// </summary>
    public partial class frmMain : Form, IMessageFilter
    {
        /// <summary>
        /// Whether an arc is being drawn while adding a polygon or line: the next click is the
        /// arc's centre (CENTRE), then its end (END); the arc starts at the last point placed.
        /// </summary>
        public enum ArcDrawStatus
        {
            DISABLED,
            CENTRE,
            END
        }

        #region Map mouse

        private void panel1_MouseDown(object sender, MouseEventArgs e)
        {
            // Holding Shift alone uses the view tool, as on mouse-up.
            Tool tempTool = ModifierKeys == Keys.Shift ? Tool.View : tool;
            double x = e.X;
            double y = e.Y;
            di.DisplayToCoord(ref x, ref y);

            mousing = true;
            ptLastMousePosit = new PointF(e.X, e.Y);
            if (e.Button == MouseButtons.Left)
                leftButDown = true;
            if (e.Button == MouseButtons.Right)
                rightButDown = true;
            if (e.Button != MouseButtons.Left)
                return;

            // A drawing the last tool left unfinished (changing tool ends its operation) goes.
            if (toolStatus == ToolStatus.INACTIVE)
                ClearDrawing();
            if (tempTool != Tool.Select)
                ShowParallelButtons(false);

            switch (tempTool)
            {
                case Tool.Add:
                    AddClick(x, y);
                    break;
                case Tool.Insert:
                    if (currentLayer is PolylineLayer || currentLayer is PolygonLayer)
                    {
                        // The corner goes where the click snaps to (on the edge when near one).
                        Point at = SnappedPoint(x, y);
                        PushUndo(currentLayer);
                        int added = currentLayer is PolylineLayer ? ((PolylineLayer)currentLayer).InsertPoint(at.Easting, at.Northing, SnapRadius()) : ((PolygonLayer)currentLayer).InsertPoint(at.Easting, at.Northing, SnapRadius());
                        if (added < 0)
                            DropUndo();
                        else
                            LayerEdited(currentLayer);
                    }
                    break;
                case Tool.Move:
                    // The point is dragged by mouse-move and dropped by mouse-up.
                    currentSnap = new Layer.SnapData();
                    if (currentLayer != null)
                    {
                        currentPoint = currentLayer.FindPoint(x, y, SnapRadius());
                        if (currentPoint >= 0)
                            PushUndo(currentLayer);
                    }
                    break;
                case Tool.Delete:
                    currentPoint = currentLayer == null ? -1 : currentLayer.FindPoint(x, y, SnapRadius());
                    if (currentPoint >= 0 && (currentLayer is PointLayer || currentLayer is PolylineLayer || currentLayer is PolygonLayer))
                    {
                        PushUndo(currentLayer);
                        DeletePoint(currentLayer, currentPoint);
                        LayerEdited(currentLayer);
                    }
                    break;
                case Tool.Select:
                    SelectClick(x, y);
                    break;
                case Tool.Measure:
                    MeasureClick(SnappedPoint(x, y));
                    break;
                case Tool.SendLayer:
                    SendLayerClick(x, y);
                    break;
                case Tool.Upload:
                    // The point of the current layer clicked on, else the place clicked.
                    Point up = new Point(x, y);
                    int near = currentLayer == null ? -1 : currentLayer.FindPoint(x, y, SnapRadius());
                    if (near >= 0)
                        up = currentLayer.GetPoint(near).ShallowCopy();
                    using (frmGpsUploadPt frm = new frmGpsUploadPt(up, di))
                        frm.ShowDialog(this);
                    break;
                case Tool.SetPaddockRate:
                    SetRateClick(x, y);
                    break;
            }
            d3dControl_Paint(this, null);
        }

        private void panel1_MouseMove(object sender, MouseEventArgs e)
        {
            Tool tempTool = ModifierKeys == Keys.Shift ? Tool.View : tool;
            double x = e.X;
            double y = e.Y;
            di.DisplayToCoord(ref x, ref y);

            if (tempTool == Tool.View && (leftButDown || rightButDown))
            {
                double lastX = ptLastMousePosit.X;
                double lastY = ptLastMousePosit.Y;
                di.DisplayToCoord(ref lastX, ref lastY);
                // Dragging with the left button keeps the map point under the mouse; with the
                // right button, up zooms in and down out.
                if (leftButDown)
                {
                    di.trX += x - lastX;
                    di.trY += y - lastY;
                }
                else
                    ZoomAbout(Math.Pow(1.01, e.Y - ptLastMousePosit.Y), di.centreX - di.trX, di.centreY - di.trY);
                d3dControl_Paint(this, null);
            }
            else if (tempTool == Tool.Move)
            {
                if (leftButDown && currentPoint >= 0 && currentLayer != null)
                {
                    currentSnap = FindSnap(x, y, currentLayer, currentPoint);
                    pnlRender.Cursor = SnapCursor(currentSnap.type);
                    Point to = currentSnap.type != 0 ? currentSnap.snapPt : new Point(x, y) { Altitude = currentLayer.GetPoint(currentPoint).Altitude };
                    currentLayer.MovePoint(currentPoint, to.Easting, to.Northing, to.Altitude);
                    currentLayer.UpdateBuffers();
                    d3dControl_Paint(this, null);
                }
                else
                    pnlRender.Cursor = draw;
            }
            else if (tempTool == Tool.Add || tempTool == Tool.Insert || tempTool == Tool.Measure)
            {
                Layer.SnapData snap = FindSnap(x, y, null, -1);
                pnlRender.Cursor = SnapCursor(snap.type);
                Point to = snap.type != 0 ? snap.snapPt : new Point(x, y);
                Layer temp = tempLn != null ? (Layer)tempLn : tempPoly;
                if (temp != null)
                {
                    temp.MovePoint(PointCountOf(temp) - 1, to.Easting, to.Northing, to.Altitude);
                    temp.UpdateBuffers();
                }
                if (measure != null && toolStatus == ToolStatus.DISTANCE)
                {
                    measure.SetMousePoint(to);
                    propertyGrid1.Refresh();
                }
                d3dControl_Paint(this, null);
            }
            ShowPosition(x, y);
            ptLastMousePosit = new PointF(e.X, e.Y);
        }

        /// <summary>
        /// The wheel zooms in (forward) or out about the map point under the mouse.
        /// </summary>
        private void panel1_MouseWheel(object sender, MouseEventArgs e)
        {
            double x = e.X;
            double y = e.Y;
            di.DisplayToCoord(ref x, ref y);
            ZoomAbout(Math.Pow(0.8, e.Delta / 120.0), x, y);
            d3dControl_Paint(this, null);
        }

        /// <summary>
        /// The wheel (WM_MOUSEWHEEL) goes to the focused control, or nowhere when nothing has the
        /// focus: one turned over the map is handed to panel1_MouseWheel alone, whatever has the
        /// focus, unless a dialog of the program is up.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg != 0x20A)
                return false;
            System.Drawing.Point p = pnlRender.PointToClient(MousePosition);
            if (!pnlRender.ClientRectangle.Contains(p))
                return false;
            foreach (Form f in Application.OpenForms)
                if (f != this && f.Modal)
                    return false;
            panel1_MouseWheel(pnlRender, new MouseEventArgs(MouseButtons.None, 0, p.X, p.Y, (short)((long)m.WParam >> 16)));
            return true;
        }

        /// <summary>
        /// Off the map the rubber band goes back onto the last point placed, the measurement
        /// counts only the points clicked and the snap ends.
        /// </summary>
        private void panel1_MouseLeave(object sender, EventArgs e)
        {
            mousing = false;
            Layer temp = tempLn != null ? (Layer)tempLn : tempPoly;
            if (temp != null)
            {
                int n = PointCountOf(temp);
                Point last = temp.GetPoint(n - 2);
                temp.MovePoint(n - 1, last.Easting, last.Northing, last.Altitude);
                temp.UpdateBuffers();
            }
            if (measure != null)
            {
                measure.SetMousePoint(null);
                propertyGrid1.Refresh();
            }
            currentSnap = new Layer.SnapData();
            pnlRender.Cursor = tool == Tool.View ? Cursors.Default : draw;
            statusBar1.Text = "";
            d3dControl_Paint(this, null);
        }

        /// <summary>
        /// Multiplies the zoom distance by factor keeping the map point (px, py) where it is on
        /// the screen: every point seen moves towards (or away from) the view's centre by the
        /// factor, so the centre is moved to make up for it at (px, py).
        /// </summary>
        private void ZoomAbout(double factor, double px, double py)
        {
            double cx = di.centreX - di.trX;
            double cy = di.centreY - di.trY;
            di.zoom *= factor;
            di.trX = di.centreX - (px - (px - cx) * factor);
            di.trY = di.centreY - (py - (py - cy) * factor);
        }

        /// <summary>
        /// The status bar shows the map position under the mouse as easting and northing and as
        /// WGS84 latitude and longitude, and while measuring the distance and area.
        /// </summary>
        private void ShowPosition(double x, double y)
        {
            Point ll = Functions.recalcLatLonWGS84(new Point(x, y), di.coordSystem, di.version);
            string text = Localisation.frmMain_EastingNorthing + ": " + x.ToString("F2") + ", " + y.ToString("F2") + "    " + Localisation.frmMain_LatitudeLongtitude + ": " + ll.Latitude.ToString("F6") + ", " + ll.Longitude.ToString("F6");
            if (measure != null && toolStatus == ToolStatus.DISTANCE)
                text += "    " + Localisation.Measurement_GPA_Distance + ": " + measure.Distance + "    " + Localisation.Measurement_GPA_Area + ": " + measure.Area;
            statusBar1.Text = text;
        }

        #endregion

        #region Tools

        /// <summary>
        /// Add: points, lines and polygons are drawn in a temporary layer until Yes; text items
        /// (asking for their text) and pivots go straight into their layer.
        /// </summary>
        private void AddClick(double x, double y)
        {
            if (currentLayer == null)
                return;
            Point pt = SnappedPoint(x, y);
            Layer temp = tempLn != null ? (Layer)tempLn : tempPoly;
            if (currentLayer is PointLayer)
            {
                if (tempPt == null)
                    tempPt = new PointLayer(di);
                tempPt.AddPoint(pt);
                StartDrawing(ToolStatus.First, false);
            }
            else if (!(currentLayer is PolylineLayer || currentLayer is PolygonLayer))
            {
                if (currentLayer is TextLayer)
                {
                    using (frm1ValueCancel frm = new frm1ValueCancel(Localisation.frmMain_Text))
                    {
                        if (frm.ShowDialog(this) != DialogResult.OK || frm.getValue() == "")
                            return;
                        pt.name = frm.getValue();
                    }
                }
                PushUndo(currentLayer);
                currentLayer.AddPoint(pt);
                LayerEdited(currentLayer);
            }
            else if (temp == null)
            {
                if (currentLayer is PolylineLayer)
                    temp = tempLn = new PolylineLayer(di);
                else
                    temp = tempPoly = new PolygonLayer(di);
                // The second point is the one following the mouse.
                temp.AddPoint(pt);
                temp.AddPoint(pt);
                StartDrawing(currentLayer is PolylineLayer ? ToolStatus.ADDLINE : ToolStatus.ADDPOLY, true);
            }
            else if (arcStatus == ArcDrawStatus.CENTRE)
            {
                arcPoints.Clear();
                arcPoints.Add(pt);
                arcStatus = ArcDrawStatus.END;
            }
            else if (arcStatus == ArcDrawStatus.END)
            {
                // The arc goes round the centre from the last point placed, the shorter way, to
                // the direction of the click, a point every 5 degrees.
                Point centre = arcPoints[0];
                Point start = temp.GetPoint(PointCountOf(temp) - 2);
                double radius = Functions.distance(centre, start);
                double startAngle = Functions.getAngle(centre, start);
                double sweep = Functions.getAngle(centre, pt) - startAngle;
                if (sweep > Math.PI)
                    sweep -= 2 * Math.PI;
                if (sweep <= -Math.PI)
                    sweep += 2 * Math.PI;
                if (radius > 0 && sweep != 0)
                {
                    Point[] arc = sweep > 0 ? Functions.createArc(centre, radius, startAngle, startAngle + sweep, radius * Math.PI / 36) : Functions.createArc(centre, radius, startAngle + sweep, startAngle, radius * Math.PI / 36);
                    if (sweep < 0)
                        Array.Reverse(arc);
                    // createArc gives its end twice.
                    for (int i = 1; i < arc.Length; i++)
                    {
                        if (Functions.distance(arc[i], arc[i - 1]) > 1e-9)
                            AddDrawnPoint(temp, arc[i]);
                    }
                }
                SetArcStatus(ArcDrawStatus.DISABLED);
            }
            else
                AddDrawnPoint(temp, pt);
        }

        /// <summary>
        /// Fixes the point following the mouse at pt and adds a new one there.
        /// </summary>
        private static void AddDrawnPoint(Layer temp, Point pt)
        {
            temp.MovePoint(PointCountOf(temp) - 1, pt.Easting, pt.Northing, pt.Altitude);
            temp.AddPoint(pt);
        }

        /// <summary>
        /// The points placed in a temporary layer (without the one following the mouse).
        /// </summary>
        private static Point[] DrawnPoints(Layer temp)
        {
            int n = PointCountOf(temp) - (temp == null || temp is PointLayer ? 0 : 1);
            Point[] pts = new Point[Math.Max(n, 0)];
            for (int i = 0; i < pts.Length; i++)
                pts[i] = temp.GetPoint(i);
            return pts;
        }

        private void StartDrawing(ToolStatus status, bool arc)
        {
            toolStatus = status;
            buttonYes.Visible = true;
            buttonNo.Visible = true;
            btnPolygonArc.Visible = arc;
        }

        private void ClearDrawing()
        {
            tempPt = null;
            tempLn = null;
            tempPoly = null;
            SetArcStatus(ArcDrawStatus.DISABLED);
            toolStatus = ToolStatus.INACTIVE;
            buttonYes.Visible = false;
            buttonNo.Visible = false;
            btnPolygonArc.Visible = false;
        }

        private void SetArcStatus(ArcDrawStatus status)
        {
            arcStatus = status;
            arcPoints.Clear();
            btnPolygonArc.BackColor = status == ArcDrawStatus.DISABLED ? SystemColors.Control : SystemColors.Highlight;
        }

        /// <summary>
        /// Select shows the feature picked (point, line or polygon) in the property grid, or the
        /// layer when none is; a line picked can be given parallels.
        /// </summary>
        private void SelectClick(double x, double y)
        {
            if (currentLayer == null)
                return;
            currentLayer.Select(x, y, 0);
            int index = SelectedIndexOf(currentLayer);
            object feature = null;
            if (index >= 0 && currentLayer is PolygonLayer)
                feature = lastSelectedPolygon = ((PolygonLayer)currentLayer).GetPolygon(index);
            else if (index >= 0 && currentLayer is PolylineLayer)
                feature = ((PolylineLayer)currentLayer).GetPolyline(index);
            else if (index >= 0)
                feature = currentLayer.GetPoint(index);
            propertyGrid1.SelectedObject = feature ?? currentLayer;
            parallelLine = currentLayer is PolylineLayer ? index : -1;
            ShowParallelButtons(parallelLine >= 0);
            currentLayer.UpdateBuffers();
        }

        private static int SelectedIndexOf(Layer ly)
        {
            if (ly is PointLayer)
                return ((PointLayer)ly).SelectedIndex;
            if (ly is PolylineLayer)
                return ((PolylineLayer)ly).SelectedIndex;
            if (ly is PolygonLayer)
                return ((PolygonLayer)ly).SelectedIndex;
            return -1;
        }

        /// <summary>
        /// Ruler: a click adds a point to the measurement (a new one when none is going on); the
        /// property grid shows it.
        /// </summary>
        private void MeasureClick(Point pt)
        {
            if (toolStatus != ToolStatus.DISTANCE)
            {
                ClearDrawing();
                measure = new Measurement(di);
                tempLn = new PolylineLayer(di);
                tempLn.AddPoint(pt);
                tempLn.AddPoint(pt);
                StartDrawing(ToolStatus.DISTANCE, false);
            }
            else
                AddDrawnPoint(tempLn, pt);
            measure.AddPoint(pt);
            propertyGrid1.SelectedObject = measure;
        }

        /// <summary>
        /// Send To Layer: the feature clicked in the current layer moves to the layers of its
        /// type chosen in the farm.
        /// </summary>
        private void SendLayerClick(double x, double y)
        {
            Layer source = currentLayer;
            if (source == null || !source.Select(x, y, 0) || SelectedIndexOf(source) < 0)
                return;
            int index = SelectedIndexOf(source);
            source.UpdateBuffers();
            d3dControl_Paint(this, null);
            List<Layer> changed = new List<Layer>();
            using (SelectLayer dlg = new SelectLayer(getTopNode(), new Layer.Type[] { source.LayerType }, Localisation.frmMain_SendToLayer))
                if (dlg.ShowDialog(this) == DialogResult.OK)
                    changed = dlg.selectedLayers.FindAll(target => target != source);
            if (changed.Count == 0)
                return;
            // The targets and the source go back together with one Undo.
            changed.Add(source);
            PushUndo(changed.ToArray());
            foreach (Layer target in changed)
            {
                if (target == source)
                    continue;
                CopyFeature(source, index, target);
                LayerEdited(target);
            }
            RemoveFeature(source, index);
            LayerEdited(source);
        }

        private static void CopyFeature(Layer source, int index, Layer target)
        {
            if (source is PointLayer)
                ((PointLayer)target).AddPoint(source.GetPoint(index), false);
            else if (source is PolylineLayer)
            {
                PolylineLayer src = (PolylineLayer)source;
                PolylineLayer tgt = (PolylineLayer)target;
                int line = tgt.Add(FeaturePoints(src, src.GetPolyline(index).points), false, src.GetName(index));
                tgt.GetPolyline(line).lineColor = src.GetPolyline(index).lineColor;
                tgt.GetPolyline(line).FillOpacity = src.GetPolyline(index).FillOpacity;
            }
            else if (source is PolygonLayer)
            {
                PolygonLayer src = (PolygonLayer)source;
                Polygon pg = src.GetPolygon(index);
                Point textPt = null;
                for (int i = 0; i < src.PointCount; i++)
                {
                    if (src.IsTextPoint(i) == index)
                        textPt = src.GetPoint(i);
                }
                ((PolygonLayer)target).Add(FeaturePoints(src, pg.points), textPt, false, -1, pg.name, false, src.GetColour(index), pg.dValue, pg.FillOpacity);
            }
        }

        /// <summary>
        /// Takes feature index out of its layer: a line or polygon goes when deleting its corners
        /// leaves it too few.
        /// </summary>
        private static void RemoveFeature(Layer ly, int index)
        {
            if (ly is PointLayer)
                ((PointLayer)ly).DeletePoint(index);
            else if (ly is PolylineLayer)
            {
                Polyline pl = ((PolylineLayer)ly).GetPolyline(index);
                do
                    ((PolylineLayer)ly).DeletePoint(pl.points[0]);
                while (pl.points.Length >= 2);
            }
            else if (ly is PolygonLayer)
            {
                Polygon pg = ((PolygonLayer)ly).GetPolygon(index);
                do
                    ((PolygonLayer)ly).DeletePoint(pg.points[0]);
                while (pg.points.Length >= 3);
            }
        }

        private static void DeletePoint(Layer ly, int index)
        {
            if (ly is PointLayer)
                ((PointLayer)ly).DeletePoint(index);
            else if (ly is PolylineLayer)
                ((PolylineLayer)ly).DeletePoint(index);
            else if (ly is PolygonLayer)
                ((PolygonLayer)ly).DeletePoint(index);
        }

        private static Point[] FeaturePoints(Layer ly, int[] indices)
        {
            Point[] pts = new Point[indices.Length];
            for (int i = 0; i < indices.Length; i++)
                pts[i] = ly.GetPoint(indices[i]);
            return pts;
        }

        /// <summary>
        /// Define rates: the polygon clicked (of the irrigation layer's application layer in VRI
        /// mode, of the current polygon layer in sectional mode) takes the rate entered, a
        /// percentage or a depth in the user's unit as the irrigation layer says.
        /// </summary>
        private void SetRateClick(double x, double y)
        {
            PolygonLayer ly = currentLayer as PolygonLayer;
            IrrigatorLayer irrigator = currentLayer as IrrigatorLayer;
            bool percent = false;
            if (irrigator != null)
            {
                ly = irrigator.ApplicationLayer;
                percent = irrigator.ApplicationType == TALVIDEX.VRI.ApplicationType.VRI_Percent_Based;
            }
            int g = ly == null ? -1 : ly.checkInside(new Point(x, y));
            if (g < 0)
                return;
            string unit = di.getUserValueString(UnitConverter.UnitType.DEPTH, 0, 0);
            unit = percent ? "%" : unit.Substring(unit.IndexOf(' ') + 1);
            double rate;
            using (frm1ValueCancel frm = new frm1ValueCancel(ly.GetPolygon(g).name + " " + Localisation.frmMain_Rates + " (" + unit + ")"))
                if (frm.ShowDialog(this) != DialogResult.OK || !double.TryParse(frm.getValue(), out rate))
                    return;
            PushUndo(ly);
            ly.GetPolygon(g).dValue = percent ? rate : di.getSystemValue(UnitConverter.UnitType.DEPTH, rate);
            LayerEdited(ly);
            if (irrigator != null)
                irrigator.UpdateBuffers();
        }

        #endregion

        #region Snapping

        /// <summary>
        /// How near a click has to be to take a point or to snap: SNAPDIST times the layers' pick
        /// distance (LayerGeometry.SELECT_PIXELS pixels), in map units at the current zoom.
        /// </summary>
        private double SnapRadius()
        {
            return SNAPDIST * LayerGeometry.SELECT_PIXELS * LayerGeometry.PixelSize(di);
        }

        /// <summary>
        /// The place clicked, or the point it snaps to.
        /// </summary>
        private Point SnappedPoint(double x, double y)
        {
            Layer.SnapData snap = FindSnap(x, y, null, -1);
            return snap.type != 0 ? snap.snapPt : new Point(x, y);
        }

        /// <summary>
        /// What (x, y) snaps to in the point, line and polygon layers shown: the nearest point
        /// within SnapRadius, else the nearest place on a line or polygon edge (its altitude
        /// taken along the edge). Point skipPoint of skipLayer (the one being dragged) and its
        /// edges are left out. Type 0 when nothing is near enough.
        /// </summary>
        private Layer.SnapData FindSnap(double x, double y, Layer skipLayer, int skipPoint)
        {
            Layer.SnapData snap = new Layer.SnapData();
            List<Layer> shown = new List<Layer>();
            AddShownLayers(layerModel.Root, shown);
            double best = SnapRadius();
            Point at = new Point(x, y);
            foreach (Layer ly in shown)
            {
                for (int i = 0; i < PointCountOf(ly); i++)
                {
                    double d = Functions.distance(ly.GetPoint(i), at);
                    if (d > best || (ly == skipLayer && i == skipPoint))
                        continue;
                    best = d;
                    snap.type = (int)Layer.SnapType.Point;
                    snap.layer = ly;
                    snap.indices = new int[] { i };
                    snap.pts = new Point[] { ly.GetPoint(i) };
                    snap.snapPt = ly.GetPoint(i).ShallowCopy();
                }
            }
            if (snap.type != 0)
                return snap;
            foreach (Layer ly in shown)
            {
                if (ly is PolylineLayer)
                {
                    for (int l = 0; l < ((PolylineLayer)ly).PolylineCount; l++)
                        SnapToEdges(ref snap, ref best, ly, ((PolylineLayer)ly).GetPolyline(l).points, false, l, at, skipLayer, skipPoint);
                }
                else if (ly is PolygonLayer)
                {
                    for (int g = 0; g < ((PolygonLayer)ly).PolygonCount; g++)
                        SnapToEdges(ref snap, ref best, ly, ((PolygonLayer)ly).GetPolygon(g).points, true, g, at, skipLayer, skipPoint);
                }
            }
            return snap;
        }

        private static void SnapToEdges(ref Layer.SnapData snap, ref double best, Layer ly, int[] indices, bool closed, int feature, Point at, Layer skipLayer, int skipPoint)
        {
            for (int i = 1; i < indices.Length + (closed ? 1 : 0); i++)
            {
                int a = indices[i - 1];
                int b = indices[i % indices.Length];
                if (ly == skipLayer && (a == skipPoint || b == skipPoint))
                    continue;
                Point pa = ly.GetPoint(a);
                Point pb = ly.GetPoint(b);
                double d = LayerGeometry.DistanceToSegment(pa, pb, at.Easting, at.Northing);
                if (d > best)
                    continue;
                double dx = pb.Easting - pa.Easting;
                double dy = pb.Northing - pa.Northing;
                double len2 = dx * dx + dy * dy;
                double t = len2 > 0 ? Math.Max(0, Math.Min(1, ((at.Easting - pa.Easting) * dx + (at.Northing - pa.Northing) * dy) / len2)) : 0;
                best = d;
                snap.type = (int)(closed ? Layer.SnapType.Polygon : Layer.SnapType.Line);
                snap.layer = ly;
                snap.polygon = feature;
                snap.indices = new int[] { a, b };
                snap.pts = new Point[] { pa, pb };
                snap.offset = t;
                snap.snapPt = new Point(pa.Easting + t * dx, pa.Northing + t * dy) { Altitude = pa.Altitude + t * (pb.Altitude - pa.Altitude) };
            }
        }

        /// <summary>
        /// The point, line and polygon layers drawn under parent (a hidden layer hides its
        /// children too).
        /// </summary>
        private static void AddShownLayers(Node parent, List<Layer> shown)
        {
            foreach (Node child in parent.Nodes)
            {
                LayerTreeNode nd = child as LayerTreeNode;
                if (nd == null || nd.Layer == null || !nd.Layer.Visible)
                    continue;
                if (PointCountOf(nd.Layer) > 0)
                    shown.Add(nd.Layer);
                AddShownLayers(nd, shown);
            }
        }

        private static int PointCountOf(Layer ly)
        {
            if (ly is PointLayer)
                return ((PointLayer)ly).PointCount;
            if (ly is PolylineLayer)
                return ((PolylineLayer)ly).PointCount;
            if (ly is PolygonLayer)
                return ((PolygonLayer)ly).PointCount;
            return 0;
        }

        private Cursor SnapCursor(int type)
        {
            switch ((Layer.SnapType)type)
            {
                case Layer.SnapType.Point: return pointSnap;
                case Layer.SnapType.Line: return lineSnap;
                case Layer.SnapType.Polygon: return polySnap;
                default: return draw;
            }
        }

        #endregion

        #region Undo and saving

        /// <summary>
        /// Keeps the layers as they are for one Undo (the last UNDO_LIMIT changes are kept).
        /// </summary>
        private void PushUndo(params Layer[] group)
        {
            foreach (Layer ly in group)
                ly.AddUndo();
            undoList.Add(group.Length == 1 ? (object)group[0] : group);
            if (undoList.Count > UNDO_LIMIT)
                undoList.RemoveAt(0);
            tsUndo.Enabled = true;
            mnuEditUndo.Enabled = true;
        }

        /// <summary>
        /// Forgets the last PushUndo when nothing changed after all.
        /// </summary>
        private void DropUndo()
        {
            Layer ly = (Layer)undoList[undoList.Count - 1];
            undoList.RemoveAt(undoList.Count - 1);
            ly.RemoveUndo();
            EnableButtons();
        }

        /// <summary>
        /// After an edit: the layer is drawn again and saved into the working database.
        /// </summary>
        private void LayerEdited(Layer ly)
        {
            ly.UpdateBuffers();
            LayerTreeNode nd = FindLayerNode(layerModel.Root, ly);
            if (nd != null)
                SaveToWorking(ly, ParentID(nd), nd.Index);
            else
                di.modified = true;
            propertyGrid1.Refresh();
        }

        /// <summary>
        /// Undo puts back the layers changed last as they were before that change.
        /// </summary>
        private void mnuEditUndo_Click(object sender, EventArgs e)
        {
            if (undoList.Count == 0)
                return;
            object last = undoList[undoList.Count - 1];
            undoList.RemoveAt(undoList.Count - 1);
            foreach (Layer ly in last as Layer[] ?? new[] { (Layer)last })
            {
                ly.Undo();
                LayerEdited(ly);
            }
            // A feature shown in the grid may be gone.
            propertyGrid1.SelectedObject = currentLayer;
            EnableButtons();
            d3dControl_Paint(this, null);
        }

        #endregion

        #region Overlay buttons

        /// <summary>
        /// Yes puts what was drawn into the current layer (a line needs two points, a polygon
        /// three) or ends the measurement, keeping it in the property grid.
        /// </summary>
        private void buttonYes_Click_1(object sender, EventArgs e)
        {
            Layer target = null;
            if (tempPt != null && currentLayer is PointLayer)
            {
                target = currentLayer;
                PushUndo(target);
                foreach (Point pt in DrawnPoints(tempPt))
                    ((PointLayer)target).AddPoint(pt, false);
            }
            else if (toolStatus == ToolStatus.ADDLINE && currentLayer is PolylineLayer && DrawnPoints(tempLn).Length >= 2)
            {
                target = currentLayer;
                PushUndo(target);
                ((PolylineLayer)target).Add(DrawnPoints(tempLn), false, "");
            }
            else if (toolStatus == ToolStatus.ADDPOLY && currentLayer is PolygonLayer && DrawnPoints(tempPoly).Length >= 3)
            {
                target = currentLayer;
                PushUndo(target);
                ((PolygonLayer)target).Add(DrawnPoints(tempPoly));
            }
            else if (toolStatus == ToolStatus.DISTANCE && measure != null)
            {
                measure.SetMousePoint(null);
                propertyGrid1.Refresh();
            }
            if (target != null)
                LayerEdited(target);
            ClearDrawing();
            d3dControl_Paint(this, null);
        }

        /// <summary>
        /// No drops what was drawn, or the measurement.
        /// </summary>
        private void buttonNo_Click_1(object sender, EventArgs e)
        {
            if (toolStatus == ToolStatus.DISTANCE)
            {
                measure = null;
                propertyGrid1.SelectedObject = currentLayer;
            }
            ClearDrawing();
            d3dControl_Paint(this, null);
        }

        private void ShowParallelButtons(bool show)
        {
            buttonParallel.Visible = show;
            btnParallelMultiple.Visible = show;
        }

        /// <summary>
        /// A line parallel to the line picked, at the offset asked for.
        /// </summary>
        private void buttonParallel_Click(object sender, EventArgs e)
        {
            if (AskParallelOffset())
                AddParallels(1);
        }

        /// <summary>
        /// Several lines parallel to the line picked, at 1, 2, 3... times the offset asked for.
        /// </summary>
        private void btnParallelMultiple_Click(object sender, EventArgs e)
        {
            if (!AskParallelOffset())
                return;
            int count;
            using (frm1ValueCancel frm = new frm1ValueCancel("Number of parallel lines"))
                if (frm.ShowDialog(this) == DialogResult.OK && int.TryParse(frm.getValue(), out count) && count > 0)
                    AddParallels(count);
        }

        /// <summary>
        /// Asks for parallelOffset in the user's unit (empty keeps it); false when there is no
        /// line picked or the user cancels.
        /// </summary>
        private bool AskParallelOffset()
        {
            PolylineLayer ly = currentLayer as PolylineLayer;
            if (ly == null || parallelLine < 0 || parallelLine >= ly.PolylineCount)
                return false;
            using (frm1ValueCancel frm = new frm1ValueCancel("Offset of the parallel line, now " + di.getUserValueString(UnitConverter.UnitType.Distance, parallelOffset, 2) + " (negative: to the right)"))
            {
                if (frm.ShowDialog(this) != DialogResult.OK)
                    return false;
                double offset;
                if (double.TryParse(frm.getValue(), out offset))
                    parallelOffset = di.getSystemValue(UnitConverter.UnitType.Distance, offset);
                return true;
            }
        }

        private void AddParallels(int count)
        {
            PolylineLayer ly = (PolylineLayer)currentLayer;
            Point[] pts = FeaturePoints(ly, ly.GetPolyline(parallelLine).points);
            if (pts.Length < 2)
                return;
            PushUndo(ly);
            for (int k = 1; k <= count; k++)
                ly.Add(ParallelPoints(pts, k * parallelOffset), false, "");
            LayerEdited(ly);
            d3dControl_Paint(this, null);
        }

        /// <summary>
        /// The line distance to the left of pts (to the right when negative): each segment is
        /// offset with Functions.createParallel and a corner is where the offset segments either
        /// side of it meet (the offset corner itself in a straight run). Altitudes are kept.
        /// </summary>
        private static Point[] ParallelPoints(Point[] pts, double distance)
        {
            int n = pts.Length;
            Point[][] segs = new Point[n - 1][];
            for (int i = 0; i < n - 1; i++)
                segs[i] = Functions.createParallel(pts[i], pts[i + 1], distance);
            Point[] result = new Point[n];
            result[0] = segs[0][0];
            result[n - 1] = segs[n - 2][1];
            for (int i = 1; i < n - 1; i++)
            {
                Point a = segs[i - 1][0];
                double d1x = segs[i - 1][1].Easting - a.Easting, d1y = segs[i - 1][1].Northing - a.Northing;
                double d2x = segs[i][1].Easting - segs[i][0].Easting, d2y = segs[i][1].Northing - segs[i][0].Northing;
                double cross = d1x * d2y - d1y * d2x;
                if (Math.Abs(cross) <= 1e-9 * Math.Sqrt((d1x * d1x + d1y * d1y) * (d2x * d2x + d2y * d2y)))
                    result[i] = segs[i][0];
                else
                {
                    double t = ((segs[i][0].Easting - a.Easting) * d2y - (segs[i][0].Northing - a.Northing) * d2x) / cross;
                    result[i] = new Point(a.Easting + t * d1x, a.Northing + t * d1y);
                }
            }
            for (int i = 0; i < n; i++)
                result[i].Altitude = pts[i].Altitude;
            return result;
        }

        /// <summary>
        /// Arc drawing on or off while adding a line or polygon.
        /// </summary>
        private void btnPolygonArc_Click(object sender, EventArgs e)
        {
            SetArcStatus(arcStatus == ArcDrawStatus.DISABLED ? ArcDrawStatus.CENTRE : ArcDrawStatus.DISABLED);
        }

        #endregion
    }
}
