/*
 * Drives the main window's map tools end to end and checks the layers, the working database and
 * the view they leave behind. Each test goes through RunMainForm, which starts a new project,
 * fixes the view with SetView and then runs the test's job on the live window, while queued
 * answers fill the modal dialogs the job opens. Map turns a pixel into the map position the fixed
 * view shows there, so expected positions come from the same pixels the mouse helpers send to the
 * render panel. Values read in the job are copied to locals and most asserts run after the window
 * has closed.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LorviRex;
using LorviRex.Layers;
using LorviRex.SQL;
using LorviRex.Tree;
using Aga.Controls.Tree;
using TALVIDEX.Common.GIS;
using Xunit;
using MapPoint = TALVIDEX.Common.GIS.Objects.Point;
using static Tests.MainFormHarness;

namespace Tests
{
    // The map tools driven through the real main window: mouse events go to its map panel at
    // pixels whose map positions are known (the view is set to 1 map metre a pixel round a
    // known centre), the overlay buttons and menu items are clicked.
    public class MapEditingTests
    {
        /// <summary>
        /// Centre of the view SetView sets, in map metres; Map adds pixel offsets to these two
        /// numbers, so every expected position derives from them.
        /// </summary>
        private const double CX = 500000, CY = 200000;

        // Runs the window with a new project and the view SetView makes; modal dialogs get the
        // answers in turn (a text for a one-value dialog, an action for any other), else are
        // cancelled.
        private static void RunMainForm(Action<frmMain> job, params object[] answers)
        {
            // Answers are used in the order dialogs open; once the queue is empty, every further
            // dialog is cancelled.
            var pending = new Queue<object>(answers);
            MainFormHarness.RunMainForm(form =>
            {
                // The view is set after the new project so that SetView's values are the ones in
                // force when the job starts.
                Click(form, "mnuFileNewProject");
                SetView(form);
                job(form);
            }, open =>
            {
                // Null once the queue is used up, which falls through to the cancel branch below.
                object answer = pending.Count > 0 ? pending.Dequeue() : null;
                // A string only answers a one-value dialog; a string dequeued for any other kind
                // of dialog is used up and that dialog is cancelled.
                if (answer is string && open is frm1ValueCancel)
                {
                    // The first TextBox among the dialog's direct controls takes the text, e.g.
                    // "12.5" in DefineRatesSetsTheClickedPolygonsValue.
                    open.Controls.OfType<TextBox>().First().Text = (string)answer;
                    open.DialogResult = DialogResult.OK;
                }
                else if (answer is Action<Form>)
                    ((Action<Form>)answer)(open);
                else
                    open.DialogResult = DialogResult.Cancel;
                return true;
            });
        }

        // One metre a pixel, looking straight down on (CX, CY) at the panel's centre.
        private static void SetView(frmMain form)
        {
            // The window's private DeviceInfo, reached through Field; SetView, Map and the tests
            // all read and write this one object.
            DeviceInfo di = Field<DeviceInfo>(form, "di");
            di.centreX = CX;
            di.centreY = CY;
            // No translation, yaw or pitch gives a flat, unrotated top-down view, which the linear
            // formula in Map depends on.
            di.trX = 0;
            di.trY = 0;
            di.yaw = 0;
            di.pitch = 0;
            // Zoom is derived from the view's pixel width, giving the one metre a pixel that Map
            // assumes.
            di.zoom = di.WidthToZoom(di.view.Width);
            Paint(form);
        }

        private static void Paint(frmMain form)
        {
            // The paint handler is private, so it is invoked by reflection with the form as sender
            // and null event arguments; this only works while the handler does not read its
            // PaintEventArgs.
            typeof(frmMain).GetMethod("d3dControl_Paint", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { form, null });
        }

        // The map position shown at pixel (px, py) of the view SetView makes.
        private static MapPoint Map(frmMain form, int px, int py)
        {
            DeviceInfo di = Field<DeviceInfo>(form, "di");
            // Screen y grows downward and northing upward, hence the flipped sign; e.g. in an 800
            // x 600 view pixel (100, 100) maps to (CX - 300, CY + 200) = (499700, 200200).
            return new MapPoint(CX + px - di.view.Width / 2.0, CY + di.view.Height / 2.0 - py);
        }

        private static void Mouse(frmMain form, string what, int px, int py, MouseButtons button = MouseButtons.Left, int delta = 0)
        {
            var panel = Field<Panel>(form, "pnlRender");
            // what names a protected Control method (OnMouseMove, OnMouseDown, OnMouseUp or
            // OnMouseWheel) found by reflection; invoking it raises the matching event as real
            // input would, with a click count of 1 and the given wheel delta.
            typeof(Control).GetMethod(what, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(panel, new object[] { new MouseEventArgs(button, 1, px, py, delta) });
        }

        private static void ClickMap(frmMain form, int px, int py)
        {
            // A buttonless move to the pixel comes first, as a real pointer would arrive there,
            // then a press and release at the same pixel complete the click.
            Mouse(form, "OnMouseMove", px, py, MouseButtons.None);
            Mouse(form, "OnMouseDown", px, py);
            Mouse(form, "OnMouseUp", px, py);
        }

        private static Layer Current(frmMain form)
        {
            return form.currentLayer;
        }

        // Pixels become map positions through float matrices: a few millimetres off at 1 m a pixel.
        private static void AssertAt(MapPoint expected, MapPoint actual, double tolerance = 0.05)
        {
            // Each axis is checked on its own, so the allowed error is a square of side twice the
            // tolerance, not a circle.
            Assert.InRange(actual.Easting, expected.Easting - tolerance, expected.Easting + tolerance);
            Assert.InRange(actual.Northing, expected.Northing - tolerance, expected.Northing + tolerance);
        }

        private static void Draw(frmMain form, string layerMenu, params int[] pixels)
        {
            // Makes a new layer from the given menu, turns on the add tool, clicks each (x, y)
            // pair in order and confirms with Yes.
            Click(form, layerMenu);
            Click(form, "tsAdd");
            // Pixels are read in pairs, so an odd count would index past the end of the array on
            // the last pair.
            for (int i = 0; i < pixels.Length; i += 2)
                ClickMap(form, pixels[i], pixels[i + 1]);
            Click(form, "buttonYes");
        }

        [Fact]
        public void PolygonAddedByClicksHasTheClickedPositionsAndIsSaved()
        {
            // The corners of a 200 x 150 pixel rectangle, clockwise on screen: top-left,
            // top-right, bottom-right, bottom-left.
            int[] pixels = { 100, 100, 300, 100, 300, 250, 100, 250 };
            List<MapPoint> expected = new List<MapPoint>(), corners = new List<MapPoint>(), stored = new List<MapPoint>();
            RunMainForm(form =>
            {
                Draw(form, "menuNewPolygonLayer", pixels);
                // Expected positions are computed after drawing, from the same fixed view that
                // converted the clicks.
                for (int i = 0; i < pixels.Length; i += 2)
                    expected.Add(Map(form, pixels[i], pixels[i + 1]));
                var layer = (PolygonLayer)Current(form);
                Assert.Equal(1, layer.PolygonCount);
                // A polygon holds indices into its layer's point list; GetPoint resolves each
                // index to a position.
                foreach (int i in layer.GetPolygon(0).points)
                    corners.Add(layer.GetPoint(i));
                // The corners are read back from the working database for this layer id, ordered
                // by ind, to check that the drawing was stored in click order.
                DataTable rows = mapSQL.getSQL(Field<DeviceInfo>(form, "di").workingConnection, "SELECT easting, northing FROM points WHERE layerID=@id AND type=2 ORDER BY ind;", new SQLiteParameter("@id", (long)layer.ID));
                foreach (DataRow row in rows.Rows)
                    stored.Add(new MapPoint(Convert.ToDouble(row["easting"]), Convert.ToDouble(row["northing"])));
                // Checked inside the job because it needs the live DeviceInfo.
                Assert.True(Field<DeviceInfo>(form, "di").modified);
            });
            // Both the layer and the stored rows must hold exactly the four clicked corners, each
            // within AssertAt's tolerance of its click.
            Assert.Equal(4, corners.Count);
            Assert.Equal(4, stored.Count);
            for (int i = 0; i < 4; i++)
            {
                AssertAt(expected[i], corners[i]);
                AssertAt(expected[i], stored[i]);
            }
        }

        [Fact]
        public void NoDropsThePolygonBeingDrawn()
        {
            // Start values the job must overwrite; left as they are, both asserts after the run
            // fail.
            int count = -1;
            bool undo = true;
            RunMainForm(form =>
            {
                Click(form, "menuNewPolygonLayer");
                Click(form, "tsAdd");
                ClickMap(form, 100, 100);
                ClickMap(form, 300, 100);
                ClickMap(form, 300, 250);
                // No ends the drawing without keeping it, and the Yes that follows must then leave
                // the layer with no polygon.
                Click(form, "buttonNo");
                Click(form, "buttonYes");
                count = ((PolygonLayer)Current(form)).PolygonCount;
                // The undo button is read to confirm the dropped polygon left no undo step behind.
                undo = Field<ToolStripButton>(form, "tsUndo").Enabled;
            });
            Assert.Equal(0, count);
            Assert.False(undo);
        }

        [Fact]
        public void MovedPointSnapsBackWithUndo()
        {
            MapPoint placed = null, moved = null, undone = null, start = null, target = null;
            int left = -1;
            RunMainForm(form =>
            {
                Draw(form, "menuNewPointLayer", 200, 200);
                var layer = (PointLayer)Current(form);
                placed = layer.GetPoint(0).ShallowCopy();
                start = Map(form, 200, 200);
                target = Map(form, 260, 150);

                Click(form, "tsMove");
                // The press lands 3 pixels right and 2 up from the point rather than on it, so the
                // move tool must pick the point up from near it.
                Mouse(form, "OnMouseDown", 203, 198);
                // An intermediate move makes this a drag; the point must end at the release pixel,
                // whose map position is target.
                Mouse(form, "OnMouseMove", 230, 170);
                Mouse(form, "OnMouseMove", 260, 150);
                Mouse(form, "OnMouseUp", 260, 150);
                moved = layer.GetPoint(0).ShallowCopy();

                // Undo is taken through the Edit menu here and through the toolbar next, each
                // taking back one step: first the move, then the add.
                Click(form, "mnuEditUndo");
                undone = layer.GetPoint(0).ShallowCopy();
                // The add before it goes with the next undo.
                Click(form, "tsUndo");
                // A count of 0 confirms the second undo removed the added point.
                left = layer.PointCount;
            });
            AssertAt(start, placed);
            AssertAt(target, moved);
            AssertAt(start, undone);
            Assert.Equal(0, left);
        }

        [Fact]
        public void MovedPointSnapsToAPointOfAnotherLayer()
        {
            MapPoint moved = null, other = null;
            RunMainForm(form =>
            {
                // The first layer's point at pixel (100, 100) stays put; the point moved is in the
                // second layer, which is current after the second Draw.
                Draw(form, "menuNewPointLayer", 100, 100);
                other = Current(form).GetPoint(0);
                Draw(form, "menuNewPointLayer", 200, 200);
                Click(form, "tsMove");
                // The press is exactly on the second layer's point at (200, 200).
                Mouse(form, "OnMouseDown", 200, 200);
                // Within the snap distance of the other layer's point, not on it.
                Mouse(form, "OnMouseMove", 104, 103);
                Mouse(form, "OnMouseUp", 104, 103);
                moved = Current(form).GetPoint(0);
            });
            // A tolerance of 1e-9 instead of 0.05 asserts the point took the other point's exact
            // position, not the release pixel's, which is 4 m east and 3 m south of it, 5 m away.
            AssertAt(other, moved, 1e-9);
        }

        [Fact]
        public void ParallelLinesLieAtTheOffsets()
        {
            PolylineLayer layer = null;
            // The L's corners: a is the west end, b the corner and c the north end.
            MapPoint a = null, b = null, c = null;
            bool shown = false;
            RunMainForm(form =>
            {
                // An L: east, then north.
                Draw(form, "menuNewPolylineLayer", 100, 300, 300, 300, 300, 100);
                layer = (PolylineLayer)Current(form);
                int[] line = layer.GetPolyline(0).points;
                a = layer.GetPoint(line[0]).ShallowCopy();
                b = layer.GetPoint(line[1]).ShallowCopy();
                c = layer.GetPoint(line[2]).ShallowCopy();
                Click(form, "tsSelect");
                // One pixel below the middle of the east leg, so the click is on the line but away
                // from any vertex.
                ClickMap(form, 200, 301);
                // Read before the button is clicked, to check that the parallel button appears
                // once a line is selected.
                shown = Field<Button>(form, "btnParallelMultiple").Visible;
                Click(form, "btnParallelMultiple");
            }, "4", "2");
            Assert.True(shown);
            // The original line plus two parallels, at indices 1 and 2.
            Assert.Equal(3, layer.PolylineCount);
            for (int k = 1; k <= 2; k++)
            {
                int[] idx = layer.GetPolyline(k).points;
                MapPoint p0 = layer.GetPoint(idx[0]), p1 = layer.GetPoint(idx[1]), p2 = layer.GetPoint(idx[2]);
                // Line k lies k offsets out: 4 m for the first, 8 m for the second.
                double d = 4 * k;
                // To the left (positive) of each leg; the corner on both offset legs, the ends
                // square to their leg.
                Assert.Equal(d, Functions.distance_Line_Point(a, b, p0), 6);
                Assert.Equal(d, Functions.distance_Line_Point(a, b, p1), 6);
                Assert.Equal(d, Functions.distance_Line_Point(b, c, p1), 6);
                Assert.Equal(d, Functions.distance_Line_Point(b, c, p2), 6);
                // An offset end is as far from the original end point as from its leg only when it
                // sits on the perpendicular through that end.
                Assert.Equal(d, Functions.distance(a, p0), 6);
                Assert.Equal(d, Functions.distance(c, p2), 6);
            }
        }

        [Fact]
        public void WheelZoomsAboutTheCursorAndDragPans()
        {
            MapPoint before = null, afterZoom = null, grabbed = null, afterPan = null;
            double zoom0 = 0, zoom1 = 0;
            RunMainForm(form =>
            {
                DeviceInfo di = Field<DeviceInfo>(form, "di");
                Click(form, "tsZoom");
                // DisplayToCoord converts in place through its ref arguments, so x and y are reset
                // to the pixel before each call.
                double x = 150, y = 120;
                di.DisplayToCoord(ref x, ref y);
                before = new MapPoint(x, y);
                zoom0 = di.zoom;
                // One wheel notch (delta 120) at pixel (150, 120), which is sampled before and
                // after.
                Mouse(form, "OnMouseWheel", 150, 120, MouseButtons.None, 120);
                zoom1 = di.zoom;
                x = 150; y = 120;
                di.DisplayToCoord(ref x, ref y);
                afterZoom = new MapPoint(x, y);

                x = 100; y = 100;
                di.DisplayToCoord(ref x, ref y);
                grabbed = new MapPoint(x, y);
                // A left-button drag from (100, 100) to (170, 140) through an intermediate point;
                // the map point first under (100, 100) must end under (170, 140).
                Mouse(form, "OnMouseDown", 100, 100);
                // The moves carry the left button, as moves during a held press do.
                Mouse(form, "OnMouseMove", 120, 110, MouseButtons.Left);
                Mouse(form, "OnMouseMove", 170, 140, MouseButtons.Left);
                Mouse(form, "OnMouseUp", 170, 140);
                x = 170; y = 140;
                di.DisplayToCoord(ref x, ref y);
                afterPan = new MapPoint(x, y);
            });
            // One notch scales zoom by 0.8, e.g. 800 becomes 640, while the map point under the
            // cursor stays under it.
            Assert.Equal(zoom0 * 0.8, zoom1, 6);
            AssertAt(before, afterZoom);
            AssertAt(grabbed, afterPan);
        }

        [Fact]
        public void InsertPutsACornerIntoAnEdgeAndDeleteTakesOne()
        {
            int afterInsert = 0, afterDelete = 0;
            MapPoint inserted = null, expected = null;
            RunMainForm(form =>
            {
                Draw(form, "menuNewPolygonLayer", 100, 100, 300, 100, 300, 250, 100, 250);
                var layer = (PolygonLayer)Current(form);
                Click(form, "tsInsert");
                // Two pixels below the top edge's midpoint; the new corner must land on the edge
                // at (200, 100), not at the clicked pixel.
                ClickMap(form, 200, 102);
                afterInsert = layer.GetPolygon(0).PointCount;
                // The new corner is second in the polygon's point order, directly after the first
                // corner of the edge it splits.
                inserted = layer.GetPoint(layer.GetPolygon(0).points[1]);
                expected = Map(form, 200, 100);
                Click(form, "tsDelete");
                // A click on the third drawn corner with the delete tool takes the count from 5
                // back to 4.
                ClickMap(form, 300, 250);
                afterDelete = layer.GetPolygon(0).PointCount;
            });
            Assert.Equal(5, afterInsert);
            AssertAt(expected, inserted);
            Assert.Equal(4, afterDelete);
        }

        [Fact]
        public void RulerMeasuresDistanceAndArea()
        {
            Measurement m = null;
            RunMainForm(form =>
            {
                Click(form, "tsMeasure");
                // Two 100 m legs at a right angle: 200 m in total, and the triangle they close has
                // an area of 100 x 100 / 2 = 5000 m².
                ClickMap(form, 100, 100);
                ClickMap(form, 200, 100);
                ClickMap(form, 200, 200);
                Click(form, "buttonYes");
                m = form.measure;
                // Asserted inside the job because it needs the live property grid.
                Assert.Same(m, Field<PropertyGrid>(form, "propertyGrid1").SelectedObject);
            });
            // Ranges of 0.1 m and 10 m² allow for the float error of the pixel conversion.
            Assert.InRange(m.DistanceMetres, 199.9, 200.1);
            Assert.InRange(m.AreaSquareMetres, 4990, 5010);
        }

        [Fact]
        public void SelectShowsAFeaturesValuesAndSendToLayerIsOneUndo()
        {
            List<string> lineRows = null, polygonRows = null;
            PolygonLayer first = null, second = null;
            RunMainForm(form =>
            {
                // The names of the rows the grid shows for what Select picked; name edited there.
                var grid = Field<PropertyGrid>(form, "propertyGrid1");
                // Climbs from the selected grid item to the root and returns the children of the
                // root's children.
                Func<List<GridItem>> rows = () =>
                {
                    GridItem root = grid.SelectedGridItem;
                    while (root.Parent != null)
                        root = root.Parent;
                    return root.GridItems.Cast<GridItem>().SelectMany(c => c.GridItems.Cast<GridItem>()).ToList();
                };
                Draw(form, "menuNewPolylineLayer", 100, 300, 300, 300);
                Click(form, "tsSelect");
                // One pixel off the middle of the line, as in the parallel test.
                ClickMap(form, 200, 301);
                lineRows = rows().Select(r => r.Label).ToList();

                // A triangle this time, which the later PointCount of 3 checks.
                Draw(form, "menuNewPolygonLayer", 100, 100, 300, 100, 300, 250);
                first = (PolygonLayer)Current(form);
                Click(form, "tsSelect");
                // (280, 120) lies inside the triangle (100, 100), (300, 100), (300, 250): at x =
                // 280 the long edge is at y = 235, below the click.
                ClickMap(form, 280, 120);
                polygonRows = rows().Select(r => r.Label).ToList();
                GridItem name = rows().First(r => r.Label == "name");
                // The name is written through the grid's property descriptor, as an edit made in
                // the grid would be.
                name.PropertyDescriptor.SetValue(grid.SelectedObject, "paddock");

                // A second, empty polygon layer becomes current, and the tree selection is then
                // set back to the first layer's node before sending.
                Click(form, "menuNewPolygonLayer");
                second = (PolygonLayer)Current(form);
                var tree = Field<TreeViewAdv>(form, "layers");
                tree.SelectedNode = tree.AllNodes.First(n => n.Tag is LayerTreeNode && ((LayerTreeNode)n.Tag).Layer == first);
                // The send tool's dialog is answered by the action queued below, which ticks entry
                // 1 of its checked list and presses OK.
                Click(form, "tsSendLayer");
                ClickMap(form, 280, 120);
                Assert.Equal(0, first.PolygonCount);
                Assert.Equal("paddock", second.GetPolygon(0).name);
                Assert.Equal(3, second.GetPolygon(0).PointCount);
                // Undo is clicked while the window is live; its effect is checked after the run.
                Click(form, "tsUndo");
            }, (Action<Form>)(dialog =>
            {
                dialog.Controls.OfType<CheckedListBox>().First().SetItemChecked(1, true);
                dialog.Controls.OfType<Button>().First(b => b.Text == "OK").PerformClick();
            }));
            Assert.Contains("lineColor", lineRows);
            // Subset accepts extra rows, so only these four must appear for a polygon.
            Assert.Subset(new HashSet<string>(polygonRows), new HashSet<string> { "name", "dValue", "FillOpacity", "PointCount" });
            // One Undo puts the polygon back in its layer and takes it out of the other.
            Assert.Equal(1, first.PolygonCount);
            Assert.Equal("paddock", first.GetPolygon(0).name);
            Assert.Equal(0, second.PolygonCount);
        }

        [Fact]
        public void DefineRatesSetsTheClickedPolygonsValue()
        {
            // The two start unequal, so the assert fails unless the job ran.
            double value = 0, expected = 1;
            RunMainForm(form =>
            {
                Draw(form, "menuNewPolygonLayer", 100, 100, 300, 100, 300, 250, 100, 250);
                var layer = (PolygonLayer)Current(form);
                // Sectional mode first, then the paddock rates tool; the click inside the polygon
                // opens the one-value dialog answered with "12.5".
                Click(form, "tsSectionalMode");
                Click(form, "tsVRIpaddockRates");
                ClickMap(form, 200, 200);
                value = layer.GetPolygon(0).dValue;
                // The typed 12.5 is taken as a depth in display units, and getSystemValue gives
                // the converted value the polygon should then hold.
                expected = Field<DeviceInfo>(form, "di").getSystemValue(TALVIDEX.Units.UnitConverter.UnitType.DEPTH, 12.5);
            }, "12.5");
            Assert.Equal(expected, value, 9);
        }

        [Fact]
        public void ArcPointsLieOnTheCircle()
        {
            List<MapPoint> pts = new List<MapPoint>();
            MapPoint centre = null;
            RunMainForm(form =>
            {
                Click(form, "menuNewPolylineLayer");
                Click(form, "tsAdd");
                // The start point, 100 pixels east of the arc's centre.
                ClickMap(form, 300, 200);
                // After the arc button come the centre (200, 200) and the end (200, 100), 100 m
                // north of the centre.
                Click(form, "btnPolygonArc");
                ClickMap(form, 200, 200);
                ClickMap(form, 200, 100);
                Click(form, "buttonYes");
                centre = Map(form, 200, 200);
                var layer = (PolylineLayer)Current(form);
                foreach (int i in layer.GetPolyline(0).points)
                    pts.Add(layer.GetPoint(i));
            });
            // A quarter circle of radius 100 from east to north, a point every 5 degrees.
            Assert.InRange(pts.Count, 18, 20);
            foreach (MapPoint p in pts)
                Assert.InRange(Functions.distance(centre, p), 99.95, 100.05);
            // The last point is the clicked end, due north of the centre.
            AssertAt(new MapPoint(centre.Easting, centre.Northing + 100), pts[pts.Count - 1]);
        }
    }
}
