using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Aga.Controls.Tree;
using TALVIDEX.Common.Localiser;
using TALVIDEX.Units;
using LorviRex.Layers;
using LorviRex.Layers.LayerObjects;
using LorviRex.Tree;

namespace LorviRex
{
    /// <summary>
    /// The layer menu's operations on the current layer: zoom to it, rename, move, merge, 3D
    /// areas and heightmaps, corner arm guidance, GPS upload.
    /// </summary>
    public partial class frmMain : Form
    {
        /// <summary>
        /// Centres the view on the current layer and zooms so that all of it shows, with a
        /// margin. A layer of one point is centred at the zoom there is; an empty one changes
        /// nothing.
        /// </summary>
        private void layerZoomLayer_Click(object sender, EventArgs e)
        {
            if (currentLayer == null)
                return;
            RectangleF r = currentLayer.GetBounds();
            if (r == RectangleF.Empty)
                return;
            resetCentres(r.X + r.Width / 2.0, r.Y + r.Height / 2.0);
            di.trX = 0;
            di.trY = 0;
            // The width that shows the whole height too, at the view's shape.
            double width = Math.Max(r.Width, r.Height * di.ZoomToWidth(1) / di.ZoomToHeight(1)) * 1.1;
            if (width > 0)
                di.zoom = di.WidthToZoom(width);
            d3dControl_Paint(this, null);
        }

        /// <summary>
        /// Starts editing the layer's name in the tree, as F2 does; the tree keeps the new name.
        /// </summary>
        private void mnuLayersRename_Click(object sender, EventArgs e)
        {
            // The closing menu gives the focus back to the tree: the edit starts after that.
            BeginInvoke(new MethodInvoker(nodeTextBox1.BeginEdit));
        }

        private void mnuLayerMoveLayer_Click(object sender, EventArgs e)
        {
            double[] offset = AskOffset(Localisation.frmMoveLayer_Offset + " (E, N, " + Localisation.frmMoveLayer_UpDownOffset + ")");
            if (offset != null)
                MoveCurrentLayer(offset[0], offset[1], offset[2]);
        }

        /// <summary>
        /// Shifts a layer logged by a Terralog GPS by an entered east and north offset.
        /// </summary>
        private void shiftTerralogToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (currentLayer == null || currentLayer is FolderLayer)
                return;
            double[] offset = AskOffset(Localisation.frmMoveLayer_Offset + " (E, N)");
            if (offset != null)
                MoveCurrentLayer(offset[0], offset[1], 0);
        }

        /// <summary>
        /// Asks for an offset as up to three numbers (east, north, up) in the user's distance
        /// unit, missing ones 0; null when cancelled or not numbers. Gives metres.
        /// </summary>
        private double[] AskOffset(string prompt)
        {
            string[] parts;
            using (frm1ValueCancel frm = new frm1ValueCancel(prompt))
            {
                frm.Text = mnuLayerMoveLayer.Text;
                if (frm.ShowDialog(this) != DialogResult.OK)
                    return null;
                parts = frm.getValue().Split(new[] { ' ', ',', ';', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            }
            if (parts.Length == 0 || parts.Length > 3)
                return null;
            double[] offset = new double[3];
            for (int i = 0; i < parts.Length; i++)
            {
                if (!double.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out offset[i]))
                    return null;
                offset[i] = di.getSystemValue(UnitConverter.UnitType.Distance, offset[i]);
            }
            return offset;
        }

        /// <summary>
        /// Moves the whole current layer (undoable), keeps it in the working database and draws it.
        /// </summary>
        private void MoveCurrentLayer(double dx, double dy, double dAlt)
        {
            LayerTreeNode nd = currentNode == null ? null : currentNode.Tag as LayerTreeNode;
            if (nd == null)
                return;
            PushUndo(currentLayer);
            currentLayer.MoveLayer(dx, dy, dAlt);
            currentLayer.UpdateBuffers();
            SaveToWorking(currentLayer, ParentID(nd), nd.Index);
            EnableButtons();
            d3dControl_Paint(this, null);
        }

        /// <summary>
        /// Copies every feature of the chosen layers of the same type (from the current layer's
        /// folder) into the current layer, then removes those layers.
        /// </summary>
        private void mnuLayerMerge_Click(object sender, EventArgs e)
        {
            LayerTreeNode nd = currentNode == null ? null : currentNode.Tag as LayerTreeNode;
            LayerTreeNode parent = nd == null ? null : nd.Parent as LayerTreeNode;
            if (parent == null)
                return;
            List<Layer> chosen = null;
            using (SelectLayer screen = new SelectLayer(parent, new Layer.Type[] { currentLayer.LayerType }, mnuLayerMerge.Text))
                if (screen.ShowDialog(this) == DialogResult.OK)
                    chosen = screen.selectedLayers;
            if (chosen == null)
                return;
            Layer target = currentLayer;
            foreach (Layer source in chosen)
            {
                if (source == target)
                    continue;
                MergeLayer(source, target);
                LayerTreeNode sourceNode = FindLayerNode(layerModel.Root, source);
                RemoveNodeFromWorking(sourceNode);
                LayerTreeNode folder = sourceNode.Parent as LayerTreeNode;
                if (folder != null && folder.Layer is FolderLayer)
                    ((FolderLayer)folder.Layer).RemoveChild(source);
                sourceNode.Parent.Nodes.Remove(sourceNode);
            }
            target.UpdateBuffers();
            SaveToWorking(target, ParentID(nd), nd.Index);
            foreach (Node child in parent.Nodes)
                SaveLayerRowToWorking((LayerTreeNode)child);
            SelectTreeNode(nd);
            d3dControl_Paint(this, null);
        }

        /// <summary>
        /// Adds copies of source's points, lines or polygons (with their names, colours and
        /// values) to target, a layer of the same type.
        /// </summary>
        private static void MergeLayer(Layer source, Layer target)
        {
            int count = source is PointLayer ? ((PointLayer)source).PointCount : source is PolylineLayer ? ((PolylineLayer)source).PolylineCount
                : source is PolygonLayer ? ((PolygonLayer)source).PolygonCount : 0;
            for (int i = 0; i < count; i++)
                CopyFeature(source, i, target);
        }

        /// <summary>
        /// The tree node holding layer anywhere under parent, or null.
        /// </summary>
        private static LayerTreeNode FindLayerNode(Node parent, Layer layer)
        {
            foreach (Node child in parent.Nodes)
            {
                LayerTreeNode nd = child as LayerTreeNode;
                if (nd != null && nd.Layer == layer)
                    return nd;
                LayerTreeNode found = FindLayerNode(child, layer);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Works out each polygon's surface area over its corners' altitudes, shows them beside
        /// the plan areas, and has the layer show the 3D areas.
        /// </summary>
        private void mnuLayerCalculate3D_Click(object sender, EventArgs e)
        {
            PolygonLayer pl = currentLayer as PolygonLayer;
            LayerTreeNode nd = currentNode == null ? null : currentNode.Tag as LayerTreeNode;
            if (pl == null || nd == null)
                return;
            StringBuilder text = new StringBuilder();
            double total = 0, total3D = 0;
            for (int g = 0; g < pl.PolygonCount; g++)
            {
                double area = pl.GetArea(g), area3D = pl.GetArea3D(g);
                total += area;
                total3D += area3D;
                string name = string.IsNullOrEmpty(pl.GetPolygon(g).name) ? Localisation.frmMain_Polygon + " " + (g + 1) : pl.GetPolygon(g).name;
                text.AppendLine(name + ": " + pl.AreaText(area) + "  3D: " + pl.AreaText(area3D));
            }
            text.AppendLine();
            text.AppendLine(pl.Name + ": " + pl.AreaText(total) + "  3D: " + pl.AreaText(total3D));

            pl.Use3DAreas = true;
            pl.UpdateBuffers();
            SaveToWorking(pl, ParentID(nd), nd.Index);
            propertyGrid1.Refresh();
            d3dControl_Paint(this, null);
            MessageBox.Show(text.ToString(), Localisation.frmMain_Areas);
        }

        private void mnuLayerCreate3Dheightmap_Click(object sender, EventArgs e)
        {
            if (currentLayer != null)
                CreateHeightmap(new List<Layer> { currentLayer });
        }

        /// <summary>
        /// The Edit menu's heightmap: from the point and polygon layers chosen in the farm.
        /// </summary>
        private void mnuCreate3DHeightmap_Click(object sender, EventArgs e)
        {
            LayerTreeNode top = getTopNode();
            if (top == null)
                return;
            using (SelectLayer screen = new SelectLayer(top, new Layer.Type[] { Layer.Type.PointLayer, Layer.Type.PolygonLayer }, mnuCreate3DHeightmap.Text))
                if (screen.ShowDialog(this) == DialogResult.OK)
                    CreateHeightmap(screen.selectedLayers);
        }

        /// <summary>
        /// A new heightmap (MeshLayer: the Delaunay triangulation of the points at their
        /// altitudes) over the points of the sources, polygons' text points left out; none from
        /// fewer than three points.
        /// </summary>
        private void CreateHeightmap(List<Layer> sources)
        {
            MeshLayer mesh = new MeshLayer(di);
            foreach (Layer source in sources)
            {
                for (int i = 0; i < PointCountOf(source); i++)
                {
                    if (source is PolygonLayer && ((PolygonLayer)source).IsTextPoint(i) >= 0)
                        continue;
                    mesh.AddPoint(source.GetPoint(i).ShallowCopy());
                }
            }
            if (mesh.GetPoint(2) == null)
                return;
            if (sources.Count == 1)
                mesh.Name = sources[0].Name + " " + Localisation.frmMain_Heightmap;
            AddNewLayer(mesh);
        }

        /// <summary>
        /// Guidance for a corner arm on the selected pivot of the pivot layer: the setup, then the
        /// boundary polygon layer the arm must stay in; the guidance points and arm lines come
        /// out as new layers. With "Existing" the arm is simulated over existing guidance points.
        /// </summary>
        private void mnuLayercalculateCornerArmGuidance_Click(object sender, EventArgs e)
        {
            if (!SetupCornerGuidance())
                return;
            PolygonLayer boundary = null;
            if (!frmCornerGuideSetup.existing)
            {
                using (SelectLayer screen = new SelectLayer((LayerTreeNode)layers.SelectedNode.Parent.Tag, new Layer.Type[] { Layer.Type.PolygonLayer }, Localisation.frmMain_PolygonLayer))
                {
                    if (screen.ShowDialog(this) != DialogResult.OK)
                        return;
                    boundary = (PolygonLayer)screen.selectedLayers[0];
                }
            }
            Cursor = Cursors.WaitCursor;
            try
            {
                calcCornerSystemReinke(cornerPivot, boundary, radPivot, cornerWholeLength, cornerSpanLength, cornerStartAngle, frmCornerGuideSetup.directionLagging,
                    frmCornerGuideSetup.existing, cornerWholeLength, radPivot, precisionEndTravel, insideBufferAngle, outsideBufferAngle);
            }
            finally
            {
                Cursor = Cursors.Default;
            }
            d3dControl_Paint(this, null);
        }

        /// <summary>
        /// Takes the current pivot layer's selected pivot (the first when none is) and shows the
        /// corner setup with the last values (the pivot's end track radius at first); false when
        /// cancelled. OK stores the values in the corner fields.
        /// </summary>
        private bool SetupCornerGuidance()
        {
            PivotLayer pl = currentLayer as PivotLayer;
            if (pl == null || pl.NumberOfPivots == 0)
                return false;
            Pivot pivot = pl.GetPivot(currentPoint >= 0 && currentPoint < pl.NumberOfPivots ? currentPoint : 0);
            if (frmCornerGuideSetup == null)
            {
                frmCornerGuideSetup = new frmCornerGuidanceSetup();
                frmCornerGuideSetup.startAngle = cornerStartAngle;
            }
            if (pivot != cornerPivot)
                frmCornerGuideSetup.radius = pivot.Radius;
            if (frmCornerGuideSetup.ShowDialog(this) != DialogResult.OK)
                return false;
            cornerPivot = pivot;
            radPivot = frmCornerGuideSetup.radius;
            cornerSpanLength = frmCornerGuideSetup.spanLength;
            cornerOverhangLength = frmCornerGuideSetup.overhangLength;
            cornerWholeLength = cornerSpanLength + cornerOverhangLength;
            cornerStartAngle = frmCornerGuideSetup.startAngle;
            return true;
        }

        /// <summary>
        /// Sends the points, lines or polygons of the current layer to a GPS.
        /// </summary>
        private void mnuLayerSendToGPS_Click(object sender, EventArgs e)
        {
            if (currentLayer is PointLayer)
                using (frmGpsUploadLayer frm = new frmGpsUploadLayer((PointLayer)currentLayer))
                    frm.ShowDialog(this);
            else if (currentLayer is PolylineLayer)
                using (frmGpsUploadLayer frm = new frmGpsUploadLayer((PolylineLayer)currentLayer))
                    frm.ShowDialog(this);
            else if (currentLayer is PolygonLayer)
                using (frmGpsUploadLayer frm = new frmGpsUploadLayer((PolygonLayer)currentLayer))
                    frm.ShowDialog(this);
        }
    }
}
