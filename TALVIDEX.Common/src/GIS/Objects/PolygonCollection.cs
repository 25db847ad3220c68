using System;
using System.Collections.Generic;

namespace TALVIDEX.Common.GIS.Objects
{
    /// <summary>
    /// Polygons with values over one shared point list (Polygon.points index into points).
    /// </summary>
    public class PolygonCollection
    {
        public List<Point> points = new List<Point>();
        public List<Polygon> polygons = new List<Polygon>();

        /// <summary>
        /// Adds a polygon whose ring is pts (in order, not closed) with the given value.
        /// </summary>
        public void Add(Point[] pts, double dValue)
        {
            Polygon p = new Polygon();
            p.points = new int[pts.Length];
            for (int i = 0; i < pts.Length; i++)
            {
                p.points[i] = points.Count;
                points.Add(pts[i]);
            }
            p.dValue = dValue;
            polygons.Add(p);
        }

        /// <summary>
        /// The value of the polygon that contains the position; where polygons overlap the one
        /// added last wins. 0 when no polygon contains it.
        /// </summary>
        public double GetDValue(double easting, double northing)
        {
            for (int i = polygons.Count - 1; i >= 0; i--)
            {
                if (Contains(polygons[i], easting, northing))
                    return polygons[i].dValue;
            }
            return 0.0;
        }

        // Even-odd ray cast along +Easting.
        private bool Contains(Polygon poly, double easting, double northing)
        {
            bool inside = false;
            int n = poly.points.Length;
            for (int i = 0, j = n - 1; i < n; j = i++)
            {
                Point a = points[poly.points[i]];
                Point b = points[poly.points[j]];
                if ((a.Northing > northing) != (b.Northing > northing))
                {
                    double x = a.Easting + (northing - a.Northing) * (b.Easting - a.Easting) / (b.Northing - a.Northing);
                    if (easting < x)
                        inside = !inside;
                }
            }
            return inside;
        }
    }
}
