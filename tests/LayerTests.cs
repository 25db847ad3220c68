/*
 * Tests point, polyline and polygon layers without any form. It covers saving a farm to XML and
 * loading it back, areas and picking, point edits with undo, and writing to and reading from the
 * working database. MakeDevice fixes the view and zoom so a pick distance of a few pixels is a few
 * metres. MakeFarm builds one layer of each type with names, colours, times, values and text
 * points that must all come through a round trip. SaveProject comes from TestHelpers.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Xml;
using LorviRex;
using LorviRex.Layers;
using LorviRex.SQL;
using Xunit;
using Point = TALVIDEX.Common.GIS.Objects.Point;
using static Tests.TestHelpers;

namespace Tests
{
    public class LayerTests
    {
        // An 800 pixel wide view at zoom 1000 sees 828 m across: about a metre a pixel.
        private static DeviceInfo MakeDevice()
        {
            // The view size and zoom together set the ground distance each pixel covers when
            // picking.
            DeviceInfo di = new DeviceInfo(null);
            di.view = new System.Drawing.Rectangle(0, 0, 800, 600);
            di.zoom = 1000;
            return di;
        }

        private static Point P(double e, double n, double alt)
        {
            Point p = new Point(e, n);
            p.Altitude = alt;
            return p;
        }

        private static Point[] Square(double e, double n, double size)
        {
            // Corners run counter-clockwise from the south-west, and the last is not repeated.
            return new Point[] { P(e, n, 0), P(e + size, n, 0), P(e + size, n + size, 0), P(e, n + size, 0) };
        }

        // A farm with one layer of each kind, as an import leaves them.
        private static FarmLayer MakeFarm(DeviceInfo di)
        {
            FarmLayer farm = new FarmLayer(di);
            farm.Name = "Home farm";

            PointLayer troughs = new PointLayer(di);
            troughs.Name = "Troughs";
            troughs.style = PointLayer.styles.trough;
            troughs.pointSize = 1.5;
            Point t = P(530010.25, 180020.5, 12.75);
            // Angle brackets, an ampersand and quotes in the name check escaping on XML save and
            // load.
            t.name = "Trough <1> & \"top\"";
            t.time = new DateTime(2020, 3, 4, 5, 6, 7);
            t.dValue = 2.5;
            troughs.Add(t);
            troughs.Add(P(530100, 180100, 0));
            farm.AddChild(troughs);

            PolylineLayer water = new PolylineLayer(di);
            water.Name = "Waterlines";
            water.lineColor = System.Drawing.Color.LightBlue;
            water.lineSize = 0.8f;
            water.displayType = PolylineLayer.DisplayType.Individual;
            water.Add(new Point[] { P(530000, 180000, 1), P(530050, 180000, 2), P(530050, 180060, 3) }, false, "Main");
            // The first line gets its own colour with alpha 200, so the test can check that a
            // per-line colour is kept.
            water.GetPolyline(0).lineColor = System.Drawing.Color.FromArgb(200, 10, 20, 30);
            water.Add(new Point[] { P(530200, 180000, 0), P(530210, 180010, 0) });
            farm.AddChild(water);

            PolygonLayer paddocks = new PolygonLayer(di);
            paddocks.Name = "Paddocks";
            paddocks.fillColor = System.Drawing.Color.Tan;
            paddocks.FillOpacity = 0.5;
            paddocks.ShowAreas = true;
            // North is given an empty Point and true, which the load assertions show becomes a
            // text point at its centre; 12.5 is its value and 0.75 its fill opacity.
            paddocks.Add(Square(530000, 180000, 100), new Point(), true, -1, "North", true, System.Drawing.Color.Gold, 12.5, 0.75);
            // South has no text point.
            paddocks.Add(Square(530200, 180000, 50), null, false, -1, "South", true, System.Drawing.Color.Red, 0, 1);
            farm.AddChild(paddocks);
            return farm;
        }

        [Fact]
        public void FarmOfPointPolylineAndPolygonLayersSavesAndLoadsBack()
        {
            DeviceInfo di = MakeDevice();
            XmlDocument doc = SaveProject(di, MakeFarm(di));

            DeviceInfo di2 = MakeDevice();
            // Device settings load from the project element first, then the farm from
            // child/FarmLayer.
            XmlNode project = doc.SelectSingleNode("talvidexProject");
            di2.LoadFromXML(project);
            FarmLayer farm = new FarmLayer(di2);
            farm.LoadFromXML(project.SelectSingleNode("child").SelectSingleNode("FarmLayer"));

            Assert.Equal(3, farm.Children.Count);
            PointLayer troughs = (PointLayer)farm.Children[0];
            PolylineLayer water = (PolylineLayer)farm.Children[1];
            PolygonLayer paddocks = (PolygonLayer)farm.Children[2];
            Assert.Equal(PointLayer.styles.trough, troughs.style);
            Assert.Equal(2, troughs.PointCount);
            Assert.Equal("Trough <1> & \"top\"", troughs.GetPoint(0).name);
            Assert.Equal(12.75, troughs.GetPoint(0).Altitude);
            Assert.Equal(new DateTime(2020, 3, 4, 5, 6, 7), troughs.GetPoint(0).time);
            Assert.Equal(2, water.PolylineCount);
            Assert.Equal(System.Drawing.Color.FromArgb(200, 10, 20, 30).ToArgb(), water.GetPolyline(0).lineColor.ToArgb());
            Assert.Equal(2, paddocks.PolygonCount);
            // The North paddock's text point sits at its centre and is the fifth point.
            Assert.Equal(0, paddocks.IsTextPoint(4));
            // The centre of the 100 m square that starts at 530000 is 530050.
            Assert.Equal(530050, paddocks.GetPoint(4).Easting, 6);
            Assert.Equal(12.5, paddocks.GetPolygon(0).dValue);

            // Everything saved comes back: the reloaded layers save to the same elements.
            Assert.Equal(doc.SelectSingleNode("//FarmLayer/children").OuterXml,
                SaveProject(di2, farm).SelectSingleNode("//FarmLayer/children").OuterXml);
        }

        [Fact]
        public void PolygonAreasAndPointInPolygonSelection()
        {
            DeviceInfo di = MakeDevice();
            PolygonLayer layer = new PolygonLayer(di);
            // A closed ring (first point repeated) keeps four corners.
            Point[] big = new Point[] { P(0, 0, 0), P(200, 0, 0), P(200, 200, 0), P(0, 200, 0), P(0, 0, 0) };
            // Polygon 0 is the 100 m square, which lies inside polygon 1.
            layer.Add(Square(50, 50, 100));
            layer.Add(big);
            // The repeated last point is dropped: five are given and four kept.
            Assert.Equal(4, layer.GetPolygon(1).PointCount);
            Assert.Equal(10000, layer.GetArea(0), 6);
            Assert.Equal(40000, layer.GetArea(1), 6);
            // 10000 + 40000 m² = 50000 m², which is 5.0 ha.
            Assert.Equal("5.0 ha", layer.TotalArea);

            // The big field is on top, so it is picked; sorted largest first, the small one is.
            Assert.True(layer.Select(100, 100, 0));
            // The big field, added last, is picked where the two overlap.
            Assert.Equal(1, layer.SelectedIndex);
            layer.sortPolygonDisplayOrder();
            Assert.True(layer.Select(100, 100, 0));
            // After the sort the small square is at index 1, as its area shows, and it is picked.
            Assert.Equal(1, layer.SelectedIndex);
            Assert.Equal(10000, layer.GetArea(1), 6);
            // checkInside returns the polygon's index: (10, 190) lies only in the big field, now
            // index 0.
            Assert.Equal(0, layer.checkInside(P(10, 190, 0)));
            // Outside everything, Select fails and sets SelectedIndex to −1.
            Assert.False(layer.Select(300, 100, 0));
            Assert.Equal(-1, layer.SelectedIndex);

            // A concave (L-shaped) field: the notch is outside.
            PolygonLayer l = new PolygonLayer(di);
            l.Add(new Point[] { P(0, 0, 0), P(100, 0, 0), P(100, 40, 0), P(40, 40, 0), P(40, 100, 0), P(0, 100, 0) });
            // The L is a 100 × 40 strip plus a 40 × 60 upright: 4000 + 2400 = 6400.
            Assert.Equal(100 * 40 + 40 * 60, l.GetArea(0), 6);
            // −1 means the point is in no polygon.
            Assert.Equal(-1, l.checkInside(P(70, 70, 0)));
            Assert.Equal(0, l.checkInside(P(20, 70, 0)));

            // On a slope rising 1 in 1 the surface is sqrt(2) times the plan area.
            PolygonLayer slope = new PolygonLayer(di);
            slope.Add(new Point[] { P(0, 0, 0), P(100, 0, 100), P(100, 100, 100), P(0, 100, 0) });
            // Each 100 m run up the slope is 100√2 long.
            Assert.Equal(10000 * Math.Sqrt(2), slope.GetArea3D(0), 3);

            // Points and lines are picked within a few pixels (about a metre each here).
            PointLayer pts = new PointLayer(di);
            pts.Add(P(0, 0, 0));
            pts.Add(P(20, 0, 0));
            // (18, 3) is about 3.6 m from (20, 0), within pick distance; (10, 0) is 10 m from both
            // points.
            Assert.True(pts.Select(18, 3, 0));
            Assert.Equal(1, pts.SelectedIndex);
            Assert.False(pts.Select(10, 0, 0));
            PolylineLayer lines = new PolylineLayer(di);
            lines.Add(new Point[] { P(0, 0, 0), P(100, 0, 0) });
            lines.Add(new Point[] { P(0, 50, 0), P(100, 50, 0) });
            // (60, 47) is 3 m from the upper line; (60, 25) is 25 m from both lines.
            Assert.True(lines.Select(60, 47, 0));
            Assert.Equal(1, lines.SelectedIndex);
            Assert.False(lines.Select(60, 25, 0));
        }

        [Fact]
        public void MovingAndDeletingPointsIsUndone()
        {
            DeviceInfo di = MakeDevice();
            PolygonLayer layer = new PolygonLayer(di);
            layer.Add(Square(0, 0, 100), null, false, -1, "Paddock", true, System.Drawing.Color.Red, 0, 1);
            // Paddock holds points 0 to 3; Pen holds 4 to 7 plus a text point at 8, because it is
            // given a Point and true.
            layer.Add(Square(200, 0, 10), new Point(), true, -1, "Pen", true, System.Drawing.Color.Red, 0, 1);

            // (101, 99) is nearest the corner (100, 100), which is point 2.
            int corner = layer.FindPoint(101, 99, 3);
            Assert.Equal(2, corner);
            layer.AddUndo();
            Assert.True(layer.MovePoint(corner, 150, 100, 0));
            // The corner moved to (150, 100) makes a trapezoid: (100 + 150) / 2 × 100 = 12500.
            Assert.Equal(12500, layer.GetArea(0), 6);

            // Deleting a corner of the square leaves a triangle; the other polygon's indices follow.
            layer.AddUndo();
            Assert.True(layer.DeletePoint(corner));
            Assert.Equal(3, layer.GetPolygon(0).PointCount);
            // The triangle (0,0), (100,0), (0,100) has area 5000.
            Assert.Equal(5000, layer.GetArea(0), 6);
            // Nine points less one is 8; Pen's text point moves from index 8 to 7.
            Assert.Equal(8, layer.PointCount);
            Assert.Equal(100, layer.GetArea(1), 6);
            Assert.Equal(1, layer.IsTextPoint(7));
            // Deleting a corner of the triangle removes the polygon with its points.
            layer.AddUndo();
            // Deleting point 0 would leave the triangle with two points, so the polygon goes with
            // all three of its points: 8 − 3 = 5, and Pen's text point is now at 4.
            Assert.True(layer.DeletePoint(0));
            Assert.Equal(1, layer.PolygonCount);
            Assert.Equal("Pen", layer.GetPolygon(0).name);
            Assert.Equal(5, layer.PointCount);
            Assert.Equal(0, layer.IsTextPoint(4));

            // Each Undo steps back over one AddUndo: first to the triangle, then to the moved
            // square, then to the original.
            layer.Undo();
            Assert.Equal(2, layer.PolygonCount);
            Assert.Equal(5000, layer.GetArea(0), 6);
            layer.Undo();
            Assert.Equal(4, layer.GetPolygon(0).PointCount);
            Assert.Equal(150, layer.GetPoint(corner).Easting);
            layer.Undo();
            Assert.Equal(10000, layer.GetArea(0), 6);
            Assert.Equal(100, layer.GetPoint(corner).Easting);
            Assert.Equal(9, layer.PointCount);

            // A moved point of a point layer goes back; RemoveUndo drops the latest copy, so Undo
            // goes back past the move.
            PointLayer pts = new PointLayer(di);
            pts.Add(P(5, 5, 1));
            pts.AddUndo();
            pts.MovePoint(0, 7, 8, 2);
            pts.AddUndo();
            pts.RemoveUndo();
            Assert.True(pts.DeletePoint(0));
            Assert.Equal(0, pts.PointCount);
            // Undo restores (5, 5, 1), undoing both the delete and the move.
            pts.Undo();
            Assert.Equal(5, pts.GetPoint(0).Easting);
            Assert.Equal(1, pts.GetPoint(0).Altitude);

            // A line whose middle point goes keeps its ends; one left with a single point goes.
            PolylineLayer lines = new PolylineLayer(di);
            lines.Add(new Point[] { P(0, 0, 0), P(50, 0, 0), P(100, 0, 0) });
            lines.AddUndo();
            Assert.True(lines.DeletePoint(1));
            // The remaining point indices are renumbered 0 and 1.
            Assert.Equal(new int[] { 0, 1 }, lines.GetPolyline(0).points);
            // Deleting point 0 leaves the line with one point, so the line and that point both go.
            Assert.True(lines.DeletePoint(0));
            Assert.Equal(0, lines.PolylineCount);
            Assert.Equal(0, lines.PointCount);
            lines.Undo();
            Assert.Equal(3, lines.PointCount);
            // Back to the three points at 0, 50 and 100 m, so the length is 100.
            Assert.Equal(100, lines.GetLength(0), 6);
        }

        [Fact]
        public void WorkingDatabaseIsWrittenBySaveSQLAndReadByLoadSQL()
        {
            using (WorkingDatabase db = new WorkingDatabase())
            {
                SQLiteConnection conn = db.Connection;
                DeviceInfo di = MakeDevice();
                di.workingConnection = conn;

                FarmLayer farm = MakeFarm(di);
                // Each child is saved under the farm's ID, with its position as the order.
                for (int i = 0; i < farm.Children.Count; i++)
                    Assert.True(farm.Children[i].SaveSQL(farm.ID, false, i));
                // Saving again replaces the rows rather than adding to them.
                Assert.True(farm.Children[2].SaveSQL(farm.ID, false, 2));
                // Two polygons, not four.
                Assert.Equal(2L, mapSQL.execScalar(conn, "SELECT COUNT(*) FROM polygons;"));

                XmlDocument doc = new XmlDocument();
                // Sorting by ord returns the children in the order they were saved.
                DataTable rows = mapSQL.getSQL(conn, "SELECT * FROM layers WHERE farm=@farm ORDER BY ord;", new SQLiteParameter("@farm", (long)farm.ID));
                Assert.Equal(3, rows.Rows.Count);
                Layer[] loaded = new Layer[] { new PointLayer(di), new PolylineLayer(di), new PolygonLayer(di) };
                for (int i = 0; i < 3; i++)
                {
                    // The type column holds the LayerType as a number, matching the class built
                    // for that row.
                    Assert.Equal((int)loaded[i].LayerType, Convert.ToInt32(rows.Rows[i]["type"]));
                    Assert.True(loaded[i].LoadSQL(rows.Rows[i]));
                    // Each reloaded layer must give the same XML as the layer that was saved, so
                    // the database keeps everything the XML holds.
                    Assert.Equal(farm.Children[i].GetXmlElement(doc).OuterXml, loaded[i].GetXmlElement(doc).OuterXml);
                }
                // The farm ID given to SaveSQL comes back as parentID.
                Assert.Equal(farm.ID, loaded[0].parentID);

                // Removing the polygon layer deletes its polygons, its points and its layer row,
                // while the other two layers' rows stay.
                Assert.True(loaded[2].RemoveSQL());
                Assert.Equal(0L, mapSQL.execScalar(conn, "SELECT COUNT(*) FROM polygons;"));
                Assert.Equal(0L, mapSQL.execScalar(conn, "SELECT COUNT(*) FROM points WHERE layerID=@ID;", new SQLiteParameter("@ID", (long)loaded[2].ID)));
                Assert.Equal(2L, mapSQL.execScalar(conn, "SELECT COUNT(*) FROM layers;"));
            }
        }
    }
}
