using TALVIDEX.Common.GIS.Objects;
using GpsToolsNET;
using System;

namespace TALVIDEX.Common.GIS
{
    public class Functions
    {
        /// <summary>
        /// Tolerance used as a zero test: parallel-line determinants below it count as parallel,
        /// and the circle-tangent discriminant counts as zero within plus or minus this value.
        /// </summary>
        public static double ACCY = 0.000001;
        /// <summary>
        /// One converter instance is shared by every call, for both the forward and the reverse
        /// NZGD1949/NZGD2000 correction.
        /// </summary>
        public static NZMGconvert nzmgConverter = new NZMGconvert();
        // *******************************************************************
        // Find out where two 2d line segments intersect - used for
        // fingerprinting (if there is valid intersection, index in output point is set to 1)
        //
        public static Point linesCross(Point i1, Point i2, Point j1, Point j2)
        {
            Point outp = new Point();
            double Ai = 0.0, Bi = 0.0, Aj = 0.0, Bj = 0.0;
            bool floatingParallels = false;

            // The index field flags the result: 1 means the lines cross within both segments, and
            // -1 means parallel, both vertical, or a crossing outside a segment.
            outp.index = 1;
            if (i2.Easting != i1.Easting)
            {
                Ai = (i2.Northing - i1.Northing) / (i2.Easting - i1.Easting);
                Bi = i1.Northing - Ai * i1.Easting;
                if (j2.Easting != j1.Easting)
                {
                    Aj = (j2.Northing - j1.Northing) / (j2.Easting - j1.Easting);
                    Bj = j1.Northing - Aj * j1.Easting;
                    if (Ai != Aj)
                    {
                        outp.Easting = -(Bi - Bj) / (Ai - Aj);
                        outp.Northing = Bi + Ai * outp.Easting;
                    }
                    else
                        floatingParallels = true;
                }
                else
                {
                    // Line j is vertical, so the crossing lies on line i at j's easting.
                    outp.Easting = j1.Easting;
                    outp.Northing = Bi + Ai * outp.Easting;
                }
            }
            else
            {
                if (j2.Easting != j1.Easting)
                {
                    //* line i is verical */
                    Aj = (j2.Northing - j1.Northing) / (j2.Easting - j1.Easting);
                    Bj = j1.Northing - Aj * j1.Easting;
                    outp.Easting = i1.Easting;
                    outp.Northing = Bj + Aj * outp.Easting;
                }
                else
                    floatingParallels = true;
            }

            if (!floatingParallels)
            {
                // * t is now an indication of whether intersection is within both lines, though we may still have to drop out. */

                if (((i1.Easting - outp.Easting) * (outp.Easting - i2.Easting) < 0) ||
                    ((j1.Easting - outp.Easting) * (outp.Easting - j2.Easting) < 0) ||
                    ((i1.Northing - outp.Northing) * (outp.Northing - i2.Northing) < 0) ||
                    ((j1.Northing - outp.Northing) * (outp.Northing - j2.Northing) < 0))
                {
                    outp.index = -1;
                }
            }
            else
                outp.index = -1;
            return outp;
        }

        // *******************************************************************
        // Euclid_distance between points
        //
        public static double distance(Point p1, Point p2)
        {
            return Math.Sqrt((p1.Easting - p2.Easting) * (p1.Easting - p2.Easting) + (p1.Northing - p2.Northing) * (p1.Northing - p2.Northing));
        }

        public static double distance_3D(Point p1, Point p2)
        {
            // An altitude of exactly 0 on either point is treated as unknown, and the result falls
            // back to the 2D distance.
            if (p1.Altitude == 0 || p2.Altitude == 0)
                return Math.Sqrt((p1.Easting - p2.Easting) * (p1.Easting - p2.Easting) + (p1.Northing - p2.Northing) * (p1.Northing - p2.Northing));
            else
                return Math.Sqrt((p1.Easting - p2.Easting) * (p1.Easting - p2.Easting) + (p1.Northing - p2.Northing) * (p1.Northing - p2.Northing) + (p1.Altitude - p2.Altitude) * (p1.Altitude - p2.Altitude));
        }
        // *******************************************************************
        // Euclid_distance from a line from a point
        //
        public static double distance_Line_Point(Point LineP1, Point LineP2, Point p)
        {
            double x1 = p.Easting - LineP1.Easting;
            double y1 = p.Northing - LineP1.Northing;
            double x2 = LineP2.Easting - LineP1.Easting;
            double y2 = LineP2.Northing - LineP1.Northing;

            // Signed distance: positive when p lies to the left of the direction LineP1->LineP2,
            // negative to the right. If the two line points coincide, the divisor is zero.
            return -(x1 * y2 - x2 * y1) / Math.Sqrt(x2 * x2 + y2 * y2);
        }

        // *******************************************************************
        // linear interpolation of first coordinate
        //
        public static Point interpolate(Point p1, Point p2, double distP1)
        {
            // A negative distP1 steps backwards from p1. If p1 equals p2, Atan2(0,0) is 0, so the
            // step goes due east.
            double angle = Math.Atan2(p2.Northing - p1.Northing, p2.Easting - p1.Easting);
            double coswide = Math.Cos(angle);
            double sinwide = Math.Sin(angle);
            return new Point(p1.Easting + distP1 * coswide, p1.Northing + distP1 * sinwide);
        }

        // *******************************************************************
        // Get angle between two points.  Note this is just a simple angle between two points (ie NO projection to grid has been done!)
        //
        public static double getAngle(Point startPt, Point endPt)
        {
            return Math.Atan2(endPt.Northing - startPt.Northing, endPt.Easting - startPt.Easting);
        }

        // *******************************************************************
        // Get segmented arc
        //
        public static Point[] createArc(Point centre, double radius, double startAngle, double endAngle, double pointGap)
        {
            // The point count is arc length divided by the gap. Example: radius 10, gap 1, sweep
            // pi/2 gives 15 steps; the array holds 17 points, and the last slot is set to the
            // exact end angle so rounding cannot shift the end.
            int nPts = Math.Abs((int)(radius / pointGap * (endAngle - startAngle)));

            Point[] outp = new Point[nPts + 2];

            // The sweep must be anticlockwise, with the start angle below the end angle in
            // radians; otherwise an empty array is returned.
            if (startAngle < endAngle)
            {
                double angStep = (endAngle - startAngle) / nPts;

                //  set up slope and intercepts, then go around circle in correct direction, creating pts at constant X interval
                double angle = startAngle;

                int angIndex = 0;

                for (angIndex = 0; angIndex < nPts + 1; angIndex++)
                {
                    outp[angIndex] = new Point(centre.Easting + Math.Cos(angle) * radius, centre.Northing + Math.Sin(angle) * radius);
                    angle = angle + angStep;
                }
                outp[angIndex] = new Point(centre.Easting + Math.Cos(endAngle) * radius, centre.Northing + Math.Sin(endAngle) * radius);
            }
            else
            {
                //Invalid: end angle is bigger than start angle
                return new Point[0];
            }
            return outp;
        }

        // *******************************************************************
        // Creates a segmented line at set incremental value between the two points (actually goes from p->r)
        //
        public static Point[] createSegmentedLine(Point p1, Point p2, double pointGap)
        {
            // The count is truncated. Example: length 10 with gap 3 gives 3 steps and 4 points,
            // each spaced 3.33 apart, so spacing is never below pointGap.
            int nPts = (int)(distance(p1, p2) / pointGap);

            Point[] outp = new Point[nPts + 1];
            double incrNorthing = p2.Northing - p1.Northing;
            double incrEasting = p2.Easting - p1.Easting;

            //Set up set incremental gap using equation of line.
            for (int pt = 0; pt < nPts + 1; pt++)
            {
                // With a count of 0 (a segment shorter than pointGap) the single point is p2.
                double incrEastingPt = nPts == 0 ? 0 : incrEasting * pt / nPts;
                double incrNorthingPt = nPts == 0 ? 0 : incrNorthing * pt / nPts;

                // Points run from p2 back to p1: index 0 is p2 and the last index is p1.
                outp[pt] = new Point(p2.Easting - incrEastingPt, p2.Northing - incrNorthingPt);
            }

            return outp;
        }

        // *******************************************************************
        // Creates two parallel lines offset by 'distance' m from two points
        //
        public static Point[] createParallel(Point startPt, Point endPt, double distance)
        {
            if (startPt != null && endPt != null)
            {
                Point ptS = startPt;
                Point ptE = endPt;
                double d = distance;
                // The offset direction is the line direction turned 90 degrees anticlockwise, so a
                // positive distance offsets to the left of startPt->endPt and a negative one to
                // the right.
                double angle = Math.PI / 2 + Math.Atan2(ptE.Northing - ptS.Northing, ptE.Easting - ptS.Easting);

                // Create coordinates for par line
                Point parPtS = new Point(ptS.Easting + d * Math.Cos(angle), ptS.Northing + d * Math.Sin(angle));
                Point parPtE = new Point(ptE.Easting + d * Math.Cos(angle), ptE.Northing + d * Math.Sin(angle));
                return new Point[] { parPtS, parPtE };
            }
            else
            {
                return new Point[0];
            }
        }

        public static Point getPointAngleDistance(Point pt1, double distance, double angle)
        {
            if (pt1 != null)
            {
                return new Point() { Easting = pt1.Easting + distance * Math.Cos(angle), Northing = pt1.Northing + distance * Math.Sin(angle) };
            }
            else
            {
                return new Point();
            }
        }

        public static Point getLineNormalIntersectPoint(Point pt1, Point pt2, Point normalPt)
        {
            if (pt1 != null && pt2 != null && normalPt != null)
            {
                // The line is written as A*x + B*y + C = 0, and the second line through normalPt
                // is perpendicular to it. Their intersection is the foot of the perpendicular from
                // normalPt.
                double vA1 = pt1.Northing - pt2.Northing;
                double vB1 = pt2.Easting - pt1.Easting;
                double vC1 = pt1.Easting * pt2.Northing - pt2.Easting * pt1.Northing;


                double vA2 = vB1;
                double vB2 = -vA1;
                double vC2 = vA1 * normalPt.Northing - vB1 * normalPt.Easting;

                // The determinant equals -(A squared + B squared), so it is zero only when pt1 and
                // pt2 coincide.
                double det = vA1 * vB2 - vA2 * vB1;
                if (Math.Abs(det) == 0)
                {
                    ////intersection does not exist
                    return new Point();
                }
                else
                {
                    double inv = 1 / det;
                    double x = (vB1 * vC2 - vB2 * vC1) * inv;
                    double y = (vA2 * vC1 - vA1 * vC2) * inv;

                    return new Point(x, y);
                }
            }
            else
            {
                return new Point();
            }
        }

        /// Returns a circle tangent to two lines defined by (p1,p2) and (q1,q2) with radius of radius.
        /// Coording system must have same orientation as this algorithm!
        public static Point getCircleTangent2LinesRadius(Point p1, Point p2, Point q1, Point q2, double radius)
        {
            //Check null
            if (p1 != null && p2 != null && q1 != null && q2 != null)
            {
                double u1 = p1.Northing - p2.Northing;
                double v1 = p2.Easting - p1.Easting;
                double w1 = p1.Easting * p2.Northing - p2.Easting * p1.Northing;

                double u2 = q1.Northing - q2.Northing;
                double v2 = q2.Easting - q1.Easting;
                double w2 = q1.Easting * q2.Northing - q2.Easting * q1.Northing;

                double det = u2 * v1 - u1 * v2;
                // Lines closer to parallel than ACCY have no single tangent circle, and an empty
                // Point is returned.
                if (Math.Abs(det) < ACCY)
                {
                    //Parallel, Meeting infinity.  Nan
                    return new Point();
                }

                double idet = 1 / det;

                double disPointLine1 = Math.Sqrt(u1 * u1 + v1 * v1);
                double disPointLine2 = Math.Sqrt(u2 * u2 + v2 * v2);

                // Each line is moved by radius along its own normal. The side follows the
                // direction of p1->p2 and q1->q2, so reversing a line puts the centre on the other
                // side.
                double w1n = w1 + radius * disPointLine1;
                double w2n = w2 + radius * disPointLine2;

                double r = (v2 * w1n - v1 * w2n) * idet;
                double s = (u1 * w2n - u2 * w1n) * idet;

                return new Point(r, s);
            }
            else
            {
                return new Point();
            }
        }

        /// Returns the centres of circles with radius of radius, tangent to the line (p1,p2) and to the circle J with radius jRad.
        /// Coording system must have same orientation as this algorithm!
        public static Point[] getCirclesTangentLineCircleRadius(Point p1, Point p2, Point J, double jRad, double radius)
        {
            //Check null
            if (p1 != null && p2 != null && J != null)
            {
                double a = p1.Northing - p2.Northing;
                double b = p2.Easting - p1.Easting;
                double c = p1.Easting * p2.Northing - p2.Easting * p1.Northing;

                // path to make line unit vector
                double z = 1 / Math.Sqrt(a * a + b * b);
                a *= z;
                b *= z;
                c *= z;

                //distance from circle to line
                double dist = c + a * J.Easting + b * J.Northing;

                double dist1;
                double a1, b1;

                //calc perpendicular distance from line to centre - to get sign right
                if (dist >= 0)
                {
                    a1 = -a;
                    b1 = -b;
                    dist = -dist;
                }
                else
                {
                    a1 = a;
                    b1 = b;
                }

                //dist is setbackdistance from line to paralles
                dist1 = dist + radius;

                // This is the squared offset of the candidate centres along the line from the foot
                // point. Negative means no solution, near zero means one touching solution.
                double offset = (radius - jRad) * (radius - jRad) - dist1 * dist1;
                if (offset < -ACCY)
                {
                    return new Point[0];
                }
                else if (offset < ACCY)
                {
                    return new Point[] { new Point(J.Easting - a1 * dist1, J.Northing - b1 * dist1) };
                }


                offset = Math.Sqrt(offset);

                double x = J.Easting - a1 * dist1;
                double y = J.Northing - b1 * dist1;

                double dx = b1 * offset;
                double dy = a1 * offset;

                // The two centres lie symmetrically either side of the perpendicular through J.
                return new Point[] { new Point(x - dx, y + dy), new Point(x + dx, y - dy) };
            }
            else
            {
                return new Point[0];
            }
        }

        /// Returns the intersection points of the circle K with radius rK and the circle L with radius rL.
        /// Coording system must have same orientation as this algorithm!
        public static Point[] getCirclesIntersection(Point K, double rK, Point L, double rL)
        {
            double rK2 = rK * rK;
            double rL2 = rL * rL;

            double dEasting = L.Easting - K.Easting;
            double dNorthing = L.Northing - K.Northing;

            double d2 = dEasting * dEasting + dNorthing * dNorthing;

            // Concentric or identical circles return no points.
            if (d2 == 0)
            {
                return new Point[0];
            }

            double C = rL2 - rK2;
            double S = rK2 + rL2;
            // D is proportional to the squared half-chord and is negative when the circles are
            // apart or one contains the other. Example: K(0,0) r5 and L(8,0) r5 give D = 2304.
            double D = 2 * S * d2 - d2 * d2 - C * C;

            if (D < 0.0)
            {
                return new Point[0];
            }

            double t = 0.5 / d2;
            // u is the fraction along K->L to the chord midpoint. In the example, u is 0.5 at
            // (4,0), and the offsets of plus or minus 3 give (4,3) and (4,-3).
            double u = 0.5 - C * t;
            double Easting = dEasting * u + K.Easting;
            double Northing = dNorthing * u + K.Northing;

            if (D == 0.0)
            {
                return new Point[] { new Point(Easting, Northing) };
            }

            D = t * Math.Sqrt(D);
            double Eastingd = dEasting * D;
            double Northingd = dNorthing * D;
            return new Point[] { new Point(Easting - Northingd,Northing + Eastingd) , new Point(Easting + Northingd, Northing - Eastingd)};

        }

        /// Returns the intersection points of the circle J with radius rJ and the line defined by (p1,p2).
        /// Coording system must have same orientation as this algorithm!
        public static Point[] getCircleLineIntersection(Point J, double rJ, Point p1, Point p2)
        {
            double u1 = p1.Northing - p2.Northing;
            double v1 = p2.Easting - p1.Easting;
            double x1 = p1.Easting * p2.Northing - p2.Easting * p1.Northing;

            // (x,y) is the foot of the perpendicular from the origin onto the line, and (u,v) is
            // the line direction. Points are found as (x,y) + t*(u,v).
            double x = -u1 * x1 / (u1 * u1 + v1 * v1);
            double u = v1;
            double y = -v1 * x1 / (u1 * u1 + v1 * v1);
            double v = -u1;


            double A = u * u;
            double B = v * v;
            double S = A + B;
            // A zero direction means p1 equals p2; no line is defined, so no points are returned.
            if (S == 0.0)
            {
                return new Point[0];
            }

            double dEasting = J.Easting - x;
            double dNorthing = J.Northing - y;
            double DS = u * dNorthing - v * dEasting;
            // D negative means the line misses the circle, and zero means it is tangent.
            double D = rJ * rJ * S - DS * DS;
            if (D < 0.0)
            {
                return new Point[0];
            }

            double h = u * dEasting + v * dNorthing;
            if (D == 0.0)
            {
                double t = h / S;
                return new Point[] {new Point(x + u * t, y +v * t) };
            }




            D = Math.Sqrt(D);
            double rS = 1.0 / S;
            double t1 = (h - D) * rS;
            double t2 = (h + D) * rS;

            return new Point[] { new Point(x + u * t1, y + v * t1), new Point(x + u * t2, y + v * t2) };
        }

        public static Point recalcLatLonWGS84(Point pt, CoordinateSystem cs, double version)
        {
            GpsToolsNET.Position pos = new GpsToolsNET.Position();
            pos.Datum = cs.Datum;
            pos.Grid = cs.Grid;

            if (cs.Zone != "")
                pos.Zone = cs.Zone;

            // Transform to lat/lon for grid loaded
            pos.Northing = pt.Northing;
            pos.Easting = pt.Easting;
            // The reverse NZ correction has the same conditions as the forward one in
            // projectToGrid (non-zero version, NZ Map Grid, 1949 grids datum), so a round trip
            // applies both or neither.
            if (version != 0 && cs.Grid == Grid.NEW_ZEALAND_MT_NZ_MAP && cs.Datum == Datum.NEW_ZEALAND_GRIDS_1949)
            {
                // The changes version produces: Recalc Easting, Northing to 
                // set LatLon for WGS84 from our local datum - used to create
                // the temporary ref file for other data
                pos.Grid = Grid.GLOBAL_6;
                Point ptRefTemp = new TALVIDEX.Common.GIS.Objects.Point();
                ptRefTemp.Latitude = pos.Latitude;
                ptRefTemp.Longitude = pos.Longitude;
                nzmgConverter.ConvertNZGD1949_NZGD2000(ptRefTemp, false);

                pos.Datum = Datum.NEW_ZEALAND_1949;
                // The corrected lat/lon is used only if it is in the valid range (plus or minus
                // 90, plus or minus 180); otherwise the uncorrected position is kept.
                if (ptRefTemp.Latitude <= 90 && ptRefTemp.Latitude >= -90 && ptRefTemp.Longitude <= 180 && ptRefTemp.Longitude >= -180)
                {
                    pos.Latitude = ptRefTemp.Latitude;
                    pos.Longitude = ptRefTemp.Longitude;
                }
                pos.Datum = Datum.WGS84;
                pos.Grid = Grid.GLOBAL_6;
            }
            else
            {
                pos.Datum = Datum.WGS84;
                pos.Grid = Grid.GLOBAL_6;
            }

            // The input point is changed in place: only Latitude and Longitude are written, and
            // the grid values are left as they were.
            pt.Longitude = pos.Longitude;
            pt.Latitude = pos.Latitude;
            return pt;
        }

        public static Point projectToGrid(Point pt, CoordinateSystem cs, double version)
        {
            // The caller's point is updated in place and returned, so the same object comes back
            // with new Easting and Northing.
            Point outputKP = projectToGrid(pt.Latitude, pt.Longitude, cs, version);
            pt.Easting = outputKP.Easting;
            pt.Northing = outputKP.Northing;
            return pt;
        }

        // *******************************************************************
        // Forwards projection from lat/lon to grid, followed by any local datum conversion
        //
        public static Point projectToGrid(double Lat, double Lon, CoordinateSystem cs, double version)
        {
            GpsToolsNET.Position refPos = new GpsToolsNET.Position();
            bool isLatLon = false;
            // Magnitude decides the input kind: values under 100 and 360 are read as WGS84
            // latitude and longitude, anything larger as grid coordinates, with Lon taken as
            // Easting and Lat as Northing.
            if (Math.Abs(Lat) < 100 && Math.Abs(Lon) < 360)
            {
                //set references to wgs84
                refPos.Datum = Datum.WGS84;
                refPos.Grid = Grid.GLOBAL_6;
                refPos.Latitude = Lat;
                refPos.Longitude = Lon;
                isLatLon = true;
            }
            else
            {
                //set references to our local grid
                refPos.Datum = cs.Datum;
                refPos.Grid = cs.Grid;
                refPos.Zone = cs.Zone;
                refPos.Easting = Lon;
                refPos.Northing = Lat;
            }

            refPos.Datum = cs.Datum;
            refPos.Grid = cs.Grid;
            // An explicit zone on the coordinate system replaces the derived zone only for lat/lon
            // input; grid input already took cs.Zone above.
            if (cs.Zone != refPos.Zone && cs.Zone != "" && isLatLon)
            {
                refPos.Zone = cs.Zone;
            }

            // The NZ datum correction runs only when version is non-zero, the target is NZ Map
            // Grid on the 1949 grids datum, and the input is lat/lon.
            if (version != 0 && cs.Grid == Grid.NEW_ZEALAND_MT_NZ_MAP && cs.Datum == Datum.NEW_ZEALAND_GRIDS_1949 && isLatLon)
            {
                //	* Need to make corrections before forwards-projecting *
                refPos.Datum = Datum.WGS84;
                refPos.Latitude = Lat;
                refPos.Longitude = Lon;
                refPos.Datum = Datum.NEW_ZEALAND_1949;

                Point ptRefTemp = new TALVIDEX.Common.GIS.Objects.Point();
                ptRefTemp.Latitude = refPos.Latitude;
                ptRefTemp.Longitude = refPos.Longitude;
                nzmgConverter.ConvertNZGD1949_NZGD2000(ptRefTemp, true);

                refPos.Datum = Datum.NEW_ZEALAND_GRIDS_1949;
                refPos.Latitude = ptRefTemp.Latitude;
                refPos.Longitude = ptRefTemp.Longitude;

                refPos.Grid = Grid.NEW_ZEALAND_MT_NZ_MAP;
            }

            // This writes into the caller's CoordinateSystem, so the first lat/lon projection with
            // an empty zone fixes the zone for later calls that use the same cs.
            if (cs.Zone == "" && isLatLon)
            {
                //set the zone automatically
                cs.Zone = refPos.Zone;
            }

            refPos.Zone = cs.Zone;

            // Only Easting and Northing are returned; latitude, longitude and altitude are not
            // carried over.
            return new Point() { Northing = refPos.Northing, Easting = refPos.Easting };
        }

        public static Point transformGrids(Point pt, CoordinateSystem from, CoordinateSystem to, double version)
        {
            // Work on a copy so the caller's point keeps its original grid values.
            Point outp = pt.ShallowCopy();
            // A point with zero Northing or zero Easting skips the reverse projection, and the
            // lat/lon already stored on the copy are projected instead.
            if (outp.Northing != 0 && outp.Easting != 0)
            {
                outp = recalcLatLonWGS84(outp, from, version);
            }
            //set output translation to zero then project to new grid
            outp.Easting = 0;
            outp.Northing = 0;
            outp = projectToGrid(outp, to, version);

            return outp;
        }



        public static bool isRingClockwise(Point[] points)
        {
            int pointIndex;
            double accumArea = 0;
            Point ringCoord = new Point();

            if (points.Length > 0)
            {
                ringCoord = points[0];
            }

            for (pointIndex = 0; pointIndex < (points.Length) - 2; pointIndex++)
            {
                Point coord1 = points[pointIndex];
                Point coord2 = points[pointIndex + 1];
                accumArea += (coord1.Easting - ringCoord.Easting) * (coord2.Northing - ringCoord.Northing)
                        - (coord2.Easting - ringCoord.Easting) * (coord1.Northing - ringCoord.Northing);
            }

            // A negative signed area means clockwise. The fan is taken about the first point, so
            // for a closed ring (last point equal to the first) the skipped final pair adds zero
            // anyway. With fewer than three points the sum is 0 and the result is false.
            if (accumArea < 0) return true; else return false;
        }

        //* Work out zone number from co-ords, given cs
        public static string getZone(double Longitude, CoordinateSystem cs)
        {
            // assumes each longitude is in a different zone (works for NZ but not a general solution to find zone numbers)
            GpsToolsNET.Position refPos = new GpsToolsNET.Position();
            // The zone is read at a fixed latitude of 40, so only longitude decides it.
            if (Math.Abs(Longitude) < 361)
            {
                //set references to wgs84
                refPos.Datum = Datum.WGS84;
                refPos.Grid = Grid.GLOBAL_6;
                refPos.Latitude = 40;
                refPos.Longitude = Longitude;

                refPos.Datum = cs.Datum;
                refPos.Grid = cs.Grid;

                return refPos.Zone;
            }
            return "";
        }

        //   Test that a double exists and is within acceptable limits
        public static bool sensible(double val)
        {
            // NaN fails both comparisons, so it is rejected along with values beyond plus or minus
            // 1e10.
            double inf = 1E+10;
            return (val < inf && val > -inf);
        }

        public static bool pointSensible(Point pt)
        {
            double inf = 1E+10;
            return (pt.Easting < inf && pt.Easting > -inf && pt.Northing < inf && pt.Northing > -inf);
        }

        //Angle between three points
        public static double getAbsoluteAngleBetween3Points(Vector2D pt1, Vector2D pt2, Vector2D pt3)
        {
            double tilt1 = Math.Atan2(pt1.Y - pt2.Y, pt1.X - pt2.X);
            double tilt2 = Math.Atan2(pt3.Y - pt2.Y, pt3.X - pt2.X);

            if (tilt1 < 0)
            {
                // tilt1 is moved into [0, 2pi) and tilt2 is lifted above it, so the sweep from pt1
                // to pt3 about pt2 is taken anticlockwise.
                tilt1 += 2 * Math.PI;
            }
            if (tilt2 < tilt1)
            {
                tilt2 += 2 * Math.PI;
            }
            if (tilt2 < tilt1)
            {
                tilt2 += 2 * Math.PI;
            }
            // The result is the bisector direction of that anticlockwise sweep, not the size of
            // the angle, and it may exceed 2pi.
            return ((tilt2 - tilt1) / 2) + tilt1;
        }

        /// <summary>Get corresponding point projected from given point with distance and angle from start point</summary>
        public static Vector2D getPointAngleDistance(Vector2D pt1, double distance, double angle)
        {
            if (pt1 != null)
            {
                return new Vector2D() { X = pt1.X + distance * Math.Cos(angle), Y = pt1.Y + distance * Math.Sin(angle) };
            }
            else
            {
                return new Vector2D();
            }
        }
    }
}
