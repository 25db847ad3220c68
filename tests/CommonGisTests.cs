using System;
using System.Collections.Generic;
using System.IO;
using GpsToolsNET;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.GIS.Objects;
using Xunit;

namespace Tests
{
    public class CommonGisTests
    {
        private static Point LatLon(double latitude, double longitude)
        {
            Point p = new Point();
            p.Latitude = latitude;
            p.Longitude = longitude;
            return p;
        }

        [Fact]
        public void PublishedReferencePointsThroughCoordinateSystemAndFunctions()
        {
            // The callers start from WGS84 latitude/longitude, so points published in another datum
            // are given here as their WGS84 equivalent, worked out by PROJ 9.1.1 cs2cs with the
            // EPSG parameters the datums name.

            // UTM: J. P. Snyder, Map Projections - A Working Manual, USGS Professional Paper 1395
            // (1987), p. 269: Clarke 1866 (NAD27), 40d30'N 73d30'W, zone 18 -> x = 127 106.5 m
            // (from the central meridian), y = 4 484 124.4 m. In WGS84 by EPSG 1173
            // (-8, 160, 176): 40.5000007164, -73.4995544049.
            CoordinateSystem utm = new CoordinateSystem(Datum.NAD_27_US_CONUS, Grid.UTM_NORTH, "");
            Point p = Functions.projectToGrid(40.5000007164, -73.4995544049, utm, 1);
            Assert.Equal("18", utm.Zone);
            Assert.Equal(627106.5, p.Easting, 1);
            Assert.Equal(4484124.4, p.Northing, 1);
            p = LatLon(40.5000007164, -73.4995544049);
            utm.CalculateEastNorth(p);
            Assert.Equal(627106.5, p.Easting, 1);
            Assert.Equal(4484124.4, p.Northing, 1);
            // Back from Snyder's grid values: 0.05 m is under 1e-6 degree.
            p = Functions.recalcLatLonWGS84(new Point(627106.5, 4484124.4), utm, 1);
            Assert.InRange(p.Latitude, 40.4999997, 40.5000017);
            Assert.InRange(p.Longitude, -73.4995554, -73.4995534);
            p = utm.RecalcLatLonWGS84(new Point(627106.5, 4484124.4));
            Assert.InRange(p.Latitude, 40.4999997, 40.5000017);
            Assert.InRange(p.Longitude, -73.4995554, -73.4995534);
            // Its shapefile .prj names the NAD 27 geographic system, datum and spheroid.
            string prj = Path.GetTempFileName();
            utm.CreateShapePrjFile(prj, false);
            Assert.Contains("GEOGCS[\"GCS_North_American_1927\",DATUM[\"D_North_American_1927\",SPHEROID[\"Clarke_1866\"", File.ReadAllText(prj));
            File.Delete(prj);

            // NZTM2000: the test points of LINZ's NZTM2000 conversion software (nztm.zip):
            // NZGD2000 -34.444065991, 172.739193967 <-> E 1576041.150, N 6188574.240.
            // NZGD2000 is WGS84 here (EPSG 1565, no shift).
            CoordinateSystem nztm = new CoordinateSystem(Datum.NZGD_2000, Grid.NZTM, "");
            p = LatLon(-34.444065991, 172.739193967);
            nztm.CalculateEastNorth(p);
            Assert.Equal(1576041.150, p.Easting, 3);
            Assert.Equal(6188574.240, p.Northing, 3);
            p = Functions.projectToGrid(-34.444065991, 172.739193967, nztm, 1);
            Assert.Equal(1576041.150, p.Easting, 3);
            Assert.Equal(6188574.240, p.Northing, 3);
            p = nztm.RecalcLatLonWGS84(new Point(1576041.150, 6188574.240));
            Assert.Equal(-34.444065991, p.Latitude, 8);
            Assert.Equal(172.739193967, p.Longitude, 8);
            p = Functions.recalcLatLonWGS84(new Point(1576041.150, 6188574.240), nztm, 1);
            Assert.Equal(-34.444065991, p.Latitude, 8);
            Assert.Equal(172.739193967, p.Longitude, 8);

            // NZMG: LINZ's check point for the NZ Map Grid formulae (also in GeoTools'
            // NewZealandMapGridTest): NZGD1949 -34.444066, 172.739194 -> E 2487100.638,
            // N 6751049.719; in WGS84 by EPSG 1564: -34.4422210546, 172.7393604465. The angles
            // are given to 1e-6 degree, so agreement is to 0.1 m. With a version, projectToGrid
            // shifts the datum by NZMGconvert; without, the datum of the grid does it: both, and
            // CalculateEastNorth, must land on the same spot (a shift made twice is 200 m off).
            CoordinateSystem nzmg = new CoordinateSystem(Datum.NEW_ZEALAND_GRIDS_1949, Grid.NEW_ZEALAND_MT_NZ_MAP, "");
            Point withVersion = Functions.projectToGrid(-34.4422210546, 172.7393604465, nzmg, 1);
            Point noVersion = Functions.projectToGrid(-34.4422210546, 172.7393604465, nzmg, 0);
            Point direct = LatLon(-34.4422210546, 172.7393604465);
            nzmg.CalculateEastNorth(direct);
            foreach (Point q in new[] { withVersion, noVersion, direct })
            {
                Assert.InRange(q.Easting, 2487100.538, 2487100.738);
                Assert.InRange(q.Northing, 6751049.619, 6751049.819);
            }
            foreach (double version in new[] { 1.0, 0.0 })
            {
                p = Functions.recalcLatLonWGS84(new Point(2487100.638, 6751049.719), nzmg, version);
                Assert.InRange(p.Latitude, -34.442222, -34.442220);
                Assert.InRange(p.Longitude, 172.739359, 172.739361);
            }

            // The NZGD2000 -> NZGD1949 shift itself: WGS84 -41.29, 174.78 in NZGD1949 by EPSG
            // 1564 (PROJ 9.1 cs2cs): -41.291712260, 174.779835853.
            p = LatLon(-41.29, 174.78);
            Functions.nzmgConverter.ConvertNZGD1949_NZGD2000(p, true);
            Assert.Equal(-41.291712260, p.Latitude, 8);
            Assert.Equal(174.779835853, p.Longitude, 8);
            // Back again; heights are dropped, which is worth under a millimetre.
            Functions.nzmgConverter.ConvertNZGD1949_NZGD2000(p, false);
            Assert.Equal(-41.29, p.Latitude, 8);
            Assert.Equal(174.78, p.Longitude, 8);
        }

        [Fact]
        public void DistanceAndParallelLine()
        {
            Assert.Equal(5.0, Functions.distance(new Point(-1, 2), new Point(2, -2)), 12);
            Assert.Equal(5.0, Functions.distance(new Point(2, -2), new Point(-1, 2)), 12);

            // Line (1,1)->(4,5), length 5: its left normal is (-0.8, 0.6). A positive offset lies
            // left of the direction of travel, a negative one right; the length is kept.
            Point[] left = Functions.createParallel(new Point(1, 1), new Point(4, 5), 2.5);
            Assert.Equal(-1.0, left[0].Easting, 9);
            Assert.Equal(2.5, left[0].Northing, 9);
            Assert.Equal(2.0, left[1].Easting, 9);
            Assert.Equal(6.5, left[1].Northing, 9);
            Point[] right = Functions.createParallel(new Point(1, 1), new Point(4, 5), -2.5);
            Assert.Equal(3.0, right[0].Easting, 9);
            Assert.Equal(-0.5, right[0].Northing, 9);
            Assert.Equal(5.0, Functions.distance(right[0], right[1]), 9);
            foreach (Point q in new[] { left[0], left[1], right[0], right[1] })
                Assert.Equal(2.5, Math.Abs(Functions.distance_Line_Point(new Point(1, 1), new Point(4, 5), q)), 9);
            // A segment shorter than the gap gives its end point alone.
            Point[] single = Functions.createSegmentedLine(new Point(1, 1), new Point(4, 5), 10);
            Assert.Single(single);
            Assert.Equal(4.0, single[0].Easting, 9);
            Assert.Equal(5.0, single[0].Northing, 9);
        }

        [Fact]
        public void CrossingOfAVerticalLineTouchingCircleAndTheSystemsZone()
        {
            // (0,0)-(10,10) crosses the vertical (5,-5)-(5,20) at (5,5), within both.
            Point x = Functions.linesCross(new Point(0, 0), new Point(10, 10), new Point(5, -5), new Point(5, 20));
            Assert.Equal(5.0, x.Easting, 9);
            Assert.Equal(5.0, x.Northing, 9);
            Assert.Equal(1, x.index);

            // Radius 3.5 on y = 0, touching the circle of radius 2 at (0,5): the one centre is (0,3.5).
            Point[] c = Functions.getCirclesTangentLineCircleRadius(new Point(0, 0), new Point(10, 0), new Point(0, 5), 2, 3.5);
            Assert.Single(c);
            Assert.Equal(0.0, c[0].Easting, 9);
            Assert.Equal(3.5, c[0].Northing, 9);

            // 150.5 E lies in zone 56; the system's zone 55 (meridian 147 E) is used both ways.
            CoordinateSystem z55 = new CoordinateSystem(Datum.WGS84, Grid.UTM_SOUTH, "55");
            Point p = LatLon(-35, 150.5);
            z55.CalculateEastNorth(p);
            Assert.InRange(p.Easting, 800000, 850000);
            z55.RecalcLatLonWGS84(p);
            Assert.Equal(-35, p.Latitude, 6);
            Assert.Equal(150.5, p.Longitude, 6);
        }

        [Fact]
        public void ArcPointsLieOnTheCircleFromStartToEnd()
        {
            Point centre = new Point(1000, 2000);
            Point[] arc = Functions.createArc(centre, 10, 0.5, 0.5 + Math.PI / 2, 1);
            // 10 * pi/2 / 1 -> 15 steps: 16 points on the way and the exact end point.
            Assert.Equal(17, arc.Length);
            double last = 0.5 - 1e-12;
            foreach (Point q in arc)
            {
                Assert.Equal(10.0, Functions.distance(centre, q), 9);
                double angle = Math.Atan2(q.Northing - centre.Northing, q.Easting - centre.Easting);
                Assert.True(angle >= last && angle <= 0.5 + Math.PI / 2 + 1e-12, "angle " + angle);
                last = angle;
            }
            Assert.Equal(1000 + 10 * Math.Cos(0.5), arc[0].Easting, 9);
            Assert.Equal(2000 + 10 * Math.Sin(0.5 + Math.PI / 2), arc[arc.Length - 1].Northing, 9);

            // Clockwise (start above end) is refused.
            Assert.Empty(Functions.createArc(centre, 10, 1, 0, 1));
        }

        [Fact]
        public void PointInPolygonFindsTheValueOfTheTopPolygon()
        {
            // Functions has no point-in-polygon; the one the plans use is PolygonCollection.GetDValue
            // (Plan.GetRate). A U shape: the notch between the arms is outside; (5,10) and (25,10)
            // sit at the height of the notch's floor vertices, where a ray cast miscounts easily.
            PolygonCollection pc = new PolygonCollection();
            pc.Add(new[] { new Point(0, 0), new Point(30, 0), new Point(30, 30), new Point(20, 30),
                           new Point(20, 10), new Point(10, 10), new Point(10, 30), new Point(0, 30) }, 7);
            Assert.Equal(7.0, pc.GetDValue(5, 20));
            Assert.Equal(7.0, pc.GetDValue(25, 25));
            Assert.Equal(7.0, pc.GetDValue(15, 5));
            Assert.Equal(7.0, pc.GetDValue(5, 10));
            Assert.Equal(7.0, pc.GetDValue(25, 10));
            Assert.Equal(0.0, pc.GetDValue(15, 20));
            Assert.Equal(0.0, pc.GetDValue(35, 5));
            Assert.Equal(0.0, pc.GetDValue(-1, 10));

            // A polygon added later lies on top.
            pc.Add(new[] { new Point(22, 22), new Point(28, 22), new Point(28, 28), new Point(22, 28) }, 3);
            Assert.Equal(3.0, pc.GetDValue(25, 25));
            Assert.Equal(7.0, pc.GetDValue(25, 15));
        }

        [Fact]
        public void TriangulatorFillsTheOutlineAroundTheHole()
        {
            // Outline 100 x 80 at map coordinates, off-centre hole 20 x 10.
            Vector2D[] outline = { new Vector2D(500000, 6000000), new Vector2D(500100, 6000000),
                                   new Vector2D(500100, 6000080), new Vector2D(500000, 6000080) };
            Vector2D[] hole = { new Vector2D(500020, 6000050), new Vector2D(500040, 6000050),
                                new Vector2D(500040, 6000060), new Vector2D(500020, 6000060) };
            TALVIDEX.Common.Render.Triangulator t = new TALVIDEX.Common.Render.Triangulator(outline);
            t.AddHole(hole);
            t.Triangulate();

            List<Vector2D> pts = t.RenderPoints;
            Assert.True(t.RenderIndices.Count > 0 && t.RenderIndices.Count % 3 == 0);
            foreach (int i in t.RenderIndices)
                Assert.InRange(i, 0, pts.Count - 1);
            double area = 0;
            for (int k = 0; k < t.RenderIndices.Count; k += 3)
            {
                Vector2D a = pts[t.RenderIndices[k]], b = pts[t.RenderIndices[k + 1]], c = pts[t.RenderIndices[k + 2]];
                area += Math.Abs((b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X)) / 2;
                double cx = (a.X + b.X + c.X) / 3, cy = (a.Y + b.Y + c.Y) / 3;
                Assert.False(cx > 500020 && cx < 500040 && cy > 6000050 && cy < 6000060, "triangle in the hole");
            }
            Assert.Equal(100 * 80 - 20 * 10, area, 6);

            // The outline loop: one index per outline point, closed back on its first point.
            Assert.Equal(outline.Length + 1, t.LineIndices.Count);
            foreach (int i in t.LineIndices)
                Assert.InRange(i, 0, pts.Count - 1);
            Assert.Equal(outline[0], pts[t.LineIndices[t.LineIndices.Count - 1]]);
            Assert.Equal(500000, t.MinX, 9);
            Assert.Equal(6000080, t.MaxY, 9);
        }
    }
}
