/*
 * Drives menu commands on the main form through MainFormHarness. Each test passes RunMainForm a
 * callback that receives the frmMain, clicks menu items by name with Click and reads fields by
 * name with Field. An optional second callback takes each dialog as a Form and returns whether it
 * dealt with it. Layers are found through the form's layer tree, where each node's Tag is a
 * LayerTreeNode. Most values are copied into locals inside the callback and asserted after
 * RunMainForm returns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Aga.Controls.Tree;
using LorviRex;
using LorviRex.Layers;
using LorviRex.SQL;
using LorviRex.Tree;
using Xunit;
using Point = TALVIDEX.Common.GIS.Objects.Point;
using static Tests.MainFormHarness;

namespace Tests
{
    public class LayerOpsTests
    {
        /// <summary>
        /// Throws if nothing is selected; tests take the layer just created from here, because the
        /// New menu commands leave it selected.
        /// </summary>
        private static Layer Selected(frmMain form)
        {
            return ((LayerTreeNode)Field<TreeViewAdv>(form, "layers").SelectedNode.Tag).Layer;
        }

        /// <summary>
        /// Selects through the form's own SelectTreeNode for each node whose layer matches, so the
        /// form's selection handling runs, not just the tree's.
        /// </summary>
        private static void Select(frmMain form, Layer layer)
        {
            foreach (TreeNodeAdv tn in Field<TreeViewAdv>(form, "layers").AllNodes)
                if (((LayerTreeNode)tn.Tag).Layer == layer)
                    form.SelectTreeNode((LayerTreeNode)tn.Tag);
        }

        /// <summary>
        /// Layers in the order of the tree's AllNodes.
        /// </summary>
        private static List<Layer> Layers(frmMain form)
        {
            var found = new List<Layer>();
            foreach (TreeNodeAdv tn in Field<TreeViewAdv>(form, "layers").AllNodes)
                found.Add(((LayerTreeNode)tn.Tag).Layer);
            return found;
        }

        private static Point P(double e, double n, double alt = 0)
        {
            return new Point(e, n) { Altitude = alt };
        }

        private static Point[] Square(double e, double n, double side)
        {
            return new[] { P(e, n), P(e + side, n), P(e + side, n + side), P(e, n + side) };
        }

        // The SelectLayer dialog checks every layer offered and says OK.
        private static bool ChooseAll(Form dialog)
        {
            // Any other dialog is left alone and reported as not handled.
            if (!(dialog is SelectLayer))
                return false;
            // Ticks only the first check box on the dialog, then presses its accept button.
            dialog.Controls.OfType<CheckBox>().First().Checked = true;
            dialog.AcceptButton.PerformClick();
            return true;
        }

        [Fact]
        public void Calculate3DGivesTheSurfaceAreaOfATiltedSquare()
        {
            double stored = 0, flat = 0;
            PolygonLayer pl = null;
            RunMainForm(form =>
            {
                Click(form, "mnuFileNewProject");
                Click(form, "menuNewPolygonLayer");
                pl = (PolygonLayer)Selected(form);
                // Rising 1 m per metre eastwards: the surface is sqrt(2) times the plan area.
                pl.Add(new[] { P(0, 0, 0), P(10, 0, 10), P(10, 10, 10), P(0, 10, 0) });
                // A flat square elsewhere, whose 3D area must equal its plan area of 100.
                pl.Add(Square(100, 100, 10));
                Click(form, "mnuLayerCalculate3D");
                // The areas are read from the polygons table of the working database, so
                // Calculate3D must store them there; ORDER BY ID gives the order the polygons were
                // added.
                DataTable rows = mapSQL.getSQL(Field<DeviceInfo>(form, "di").workingConnection, "SELECT area3D FROM polygons WHERE layerID=@id ORDER BY ID;", new SQLiteParameter("@id", (long)pl.ID));
                stored = Convert.ToDouble(rows.Rows[0]["area3D"]);
                flat = Convert.ToDouble(rows.Rows[1]["area3D"]);
            });

            // The tilted square rises 10 m over 10 m, so its surface is 10 × 10√2 ≈ 141.421.
            Assert.Equal(100 * Math.Sqrt(2), stored, 6);
            Assert.Equal(100, flat, 6);
            // The command also switches the layer to 3D areas.
            Assert.True(pl.Use3DAreas);
        }

        [Fact]
        public void MergeLeavesOneLayerWithAllTheFeatures()
        {
            PolygonLayer a = null;
            List<Layer> after = null;
            RunMainForm(form =>
            {
                Click(form, "mnuFileNewProject");
                Click(form, "menuNewPolygonLayer");
                a = (PolygonLayer)Selected(form);
                a.Add(Square(0, 0, 10));
                Click(form, "menuNewPolygonLayer");
                var b = (PolygonLayer)Selected(form);
                // The last four arguments give b's polygons a name, a colour, a value and a fill
                // opacity; the second polygon also has a text point at its middle, (45, 5).
                b.Add(Square(20, 0, 10), null, false, -1, "north", true, System.Drawing.Color.Red, 3, 1);
                b.Add(Square(40, 0, 10), P(45, 5), false, -1, "south", true, System.Drawing.Color.Blue, 4, 0.5);
                Click(form, "menuNewPointLayer");
                // a is selected, so it is the layer that takes b's features; b is removed.
                Select(form, a);
                Click(form, "mnuLayerMerge");
                after = Layers(form);
                // b's row is gone from the layers table as well as from the tree.
                Assert.Equal(0, mapSQL.getSQL(Field<DeviceInfo>(form, "di").workingConnection, "SELECT ID FROM layers WHERE ID=@id;", new SQLiteParameter("@id", (long)b.ID)).Rows.Count);
            }, ChooseAll);

            // The project's farm layer comes first, then a, then the point layer, which survives
            // the merge.
            Assert.Equal(new[] { Layer.Type.FarmLayer, Layer.Type.PolygonLayer, Layer.Type.PointLayer }, after.Select(l => l.LayerType).ToArray());
            Assert.Same(a, after[1]);
            Assert.Equal(3, a.PolygonCount);
            Assert.Equal("south", a.GetPolygon(2).name);
            Assert.Equal(System.Drawing.Color.Blue, a.GetColour(2));
            Assert.Equal(0.5, a.GetPolygon(2).FillOpacity);
            // Three 10 m squares: 3 × 100 = 300.
            Assert.Equal(300, a.GetArea(0) + a.GetArea(1) + a.GetArea(2), 6);
            // The text point came along and is still the polygon's.
            Assert.Equal(2, a.IsTextPoint(a.PointCount - 1));
        }

        /// <summary>
        /// The pivot's tower sits in the middle of the square from 875 to 1125, 125 m from each
        /// side.
        /// </summary>
        private static readonly Point Tower = P(1000, 1000);

        // A pivot of 100 m turning from north to east inside a 250 m square boundary: at the
        // square's sides the corner arm (140 m from the tower at full stretch) must fold in, in
        // its corner it reaches out.
        private static void AddPivotAndBoundary(frmMain form)
        {
            Click(form, "mnuFileNewProject");
            Click(form, "menuNewPolygonLayer");
            ((PolygonLayer)Selected(form)).Add(Square(875, 875, 250));
            // The new pivot layer is selected, and its first pivot stands at the tower.
            Click(form, "mnuNewPivot");
            var pivots = (PivotLayer)Selected(form);
            pivots.AddPoint(Tower);
            var pivot = pivots.GetPivot(0);
            // A wheel point 100 m out gives the pivot its 100 m span.
            pivot.wheelPoints.Add(P(100, 0));
            // The sweep from 0 to 90 covers the quarter that holds the square's north-east corner.
            pivot.startAngle = 0;
            pivot.endAngle = 90;
        }

        // The corner setup gets a 40 m span with a 10 m overhang; layer choices take every layer.
        private static bool SetUpCorner(Form dialog)
        {
            if (dialog is frmCornerGuidanceSetup)
            {
                // Find with false searches only the dialog's direct children.
                dialog.Controls.Find("txtSize", false)[0].Text = "40";
                dialog.Controls.Find("txtOverhang", false)[0].Text = "10";
                dialog.AcceptButton.PerformClick();
                return true;
            }
            return ChooseAll(dialog);
        }

        [Fact]
        public void CornerGuidanceKeepsItsPointsInsideTheBoundary()
        {
            PointLayer guidance = null;
            RunMainForm(form =>
            {
                AddPivotAndBoundary(form);
                Click(form, "mnuLayercalculateCornerArmGuidance");
                // SingleOrDefault returns null if no point layer was made, which the first
                // assertion catches, and throws if more than one was made.
                guidance = Layers(form).OfType<PointLayer>().SingleOrDefault();
            }, SetUpCorner);

            Assert.NotNull(guidance);
            Assert.True(guidance.PointCount > 10);
            double nearest = double.MaxValue, farthest = 0;
            for (int i = 0; i < guidance.PointCount; i++)
            {
                Point p = guidance.GetPoint(i);
                // Plan distance from the tower.
                double d = Math.Sqrt(Math.Pow(p.Easting - Tower.Easting, 2) + Math.Pow(p.Northing - Tower.Northing, 2));
                Assert.InRange(p.Easting, 875, 1125);
                Assert.InRange(p.Northing, 875, 1125);
                // No point lies beyond the 100 m span plus the 40 m corner arm, allowing for
                // rounding.
                Assert.True(d <= 100 + 40 + 1e-6);
                nearest = Math.Min(nearest, d);
                farthest = Math.Max(farthest, d);
            }
            // Near the square's corner (north-east) the arm reaches further out than at the sides.
            Assert.True(farthest - nearest > 5);
        }

        [Fact]
        public void SimulateZGuidanceDrawsTheArmAlongTheGuidanceLines()
        {
            List<string> names = null;
            int poses = 0;
            RunMainForm(form =>
            {
                AddPivotAndBoundary(form);
                Click(form, "mnuLayercalculateCornerArmGuidance");
                Click(form, "mnuLayerSimulateZGuidanceToolStripMenuItem");
                names = Layers(form).OfType<PolylineLayer>().Select(l => l.Name).ToList();
                // Every polyline layer except the one named frmMain_Angles counts as poses, and
                // their polyline counts are added up.
                poses = Layers(form).OfType<PolylineLayer>().Where(l => l.Name != TALVIDEX.Common.Localiser.Localisation.frmMain_Angles).Sum(l => l.PolylineCount);
            }, SetUpCorner);

            // The guidance lines of the calculation, then the simulation's good and bad poses.
            Assert.Equal(3, names.Count);
            // Two of the three layer names are checked directly.
            Assert.Contains(TALVIDEX.Common.Localiser.Localisation.frmMain_Simulation, names);
            Assert.Contains(TALVIDEX.Common.Localiser.Localisation.frmMain_BadAngle, names);
            Assert.True(poses > 10);
        }

        [Fact]
        public void MoveLayerShiftsEveryPointByTheEnteredOffset()
        {
            PointLayer pl = null;
            int undo = 0;
            RunMainForm(form =>
            {
                Click(form, "mnuFileNewProject");
                Click(form, "menuNewPointLayer");
                pl = (PointLayer)Selected(form);
                pl.AddPoint(P(10, 20, 1));
                Click(form, "mnuLayerMoveLayer");
                // Read before the form closes: the move must leave exactly one undo entry.
                undo = form.undoList.Count;
            }, dialog =>
            {
                if (!(dialog is frm1ValueCancel))
                    return false;
                // The offset is easting, northing and height separated by spaces: 10 + 5 = 15, 20
                // − 3.5 = 16.5 and 1 + 2 = 3.
                dialog.Controls.OfType<TextBox>().First().Text = "5 -3.5 2";
                dialog.AcceptButton.PerformClick();
                return true;
            });

            Assert.Equal(15, pl.GetPoint(0).Easting);
            Assert.Equal(16.5, pl.GetPoint(0).Northing);
            Assert.Equal(3, pl.GetPoint(0).Altitude);
            Assert.Equal(1, undo);
        }

        [Fact]
        public void HeightmapTriangulatesThePointsOfTheLayer()
        {
            MeshLayer mesh = null, thin = null;
            RunMainForm(form =>
            {
                Click(form, "mnuFileNewProject");
                Click(form, "menuNewPointLayer");
                var pl = (PointLayer)Selected(form);
                // The corners of a 10 m square plus a raised middle point at index 4.
                foreach (Point p in new[] { P(0, 0, 1), P(10, 0, 2), P(10, 10, 3), P(0, 10, 4), P(5, 5, 9) })
                    pl.AddPoint(p);
                Click(form, "mnuLayerCreate3Dheightmap");
                mesh = Selected(form) as MeshLayer;
                Click(form, "menuNewPointLayer");
                pl = (PointLayer)Selected(form);
                foreach (Point p in new[] { P(-40, 70, 1), P(60, 90, 2), P(140, 110, 3), P(0, 0, 4), P(100, 0, 5), P(50, 40, 6) })
                    pl.AddPoint(p);
                Click(form, "mnuLayerCreate3Dheightmap");
                thin = Selected(form) as MeshLayer;
            });

            // Six points, four on the hull: 2 * 6 - 2 - 4 triangles, one of them the thin
            // (-40,70)-(60,90)-(140,110) on the outer edge.
            Assert.Equal(6, thin.TriangleCount);
            // Some triangle joins points 0, 1 and 2 in any order; SetEquals ignores the order.
            Assert.Contains(Enumerable.Range(0, 6), i => new HashSet<int>(thin.GetTriangle(i)).SetEquals(new[] { 0, 1, 2 }));

            Assert.NotNull(mesh);
            // Four triangles round the middle point, which keeps its height.
            Assert.Equal(4, mesh.TriangleCount);
            Assert.Equal(9, mesh.GetPoint(4).Altitude);
            for (int i = 0; i < 4; i++)
                Assert.Contains(4, mesh.GetTriangle(i));
            Assert.Equal(new System.Drawing.RectangleF(0, 0, 10, 10), mesh.GetBounds());
            Assert.True(mesh.Select(2, 1, 0));
            Assert.False(mesh.Select(11, 1, 0));
            mesh.UpdateBuffers();
            var g = (TALVIDEX.Common.Render.RenderGroup)mesh.GetRenderGroups()[0];
            // Three vertices for each triangle, 4 × 3 = 12, with none shared.
            Assert.Equal(12, g.colVertices.Count);
            Assert.Equal(4, g.triCount);

            // Moving the middle point out of the square changes the triangles; undo brings them back.
            mesh.AddUndo();
            // Point 4 moves to (20, 5), outside the square: the hull then has five points and no
            // point inside, giving 2 × 5 − 2 − 5 = 3 triangles, and the bounds widen to 0..20.
            mesh.MovePoint(4, 20, 5, 20);
            Assert.Equal(3, mesh.TriangleCount);
            Assert.Equal(20f, mesh.GetBounds().Width);
            // Undo restores the copy taken by AddUndo, with the point back at easting 5.
            mesh.Undo();
            Assert.Equal(4, mesh.TriangleCount);
            Assert.Equal(5, mesh.GetPoint(4).Easting);
        }

        [Fact]
        public void ZoomToLayerShowsTheLayerInTheMiddleOfTheView()
        {
            double x = 0, y = 0, width = 0;
            RunMainForm(form =>
            {
                Click(form, "mnuFileNewProject");
                Click(form, "menuNewPolygonLayer");
                ((PolygonLayer)Selected(form)).Add(Square(500000, 6000000, 200));
                Click(form, "layerZoomLayer");
                var di = Field<DeviceInfo>(form, "di");
                // The view's centre in display pixels, turned into map coordinates by
                // DisplayToCoord.
                x = di.view.X + di.view.Width / 2.0;
                y = di.view.Y + di.view.Height / 2.0;
                di.DisplayToCoord(ref x, ref y);
                // The smaller of the ground width and ground height the zoom shows.
                width = Math.Min(di.ZoomToWidth(di.zoom), di.ZoomToHeight(di.zoom));
            });

            // The square's centre, 500000 + 100 and 6000000 + 100, to the nearest metre.
            Assert.Equal(500100, x, 0);
            Assert.Equal(6000100, y, 0);
            // The whole 200 m square fits with at most 50 m to spare.
            Assert.InRange(width, 200, 250);
        }
    }
}
