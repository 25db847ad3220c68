// Replacement of the Poly2Tri triangulation library (see README, stubs/): a polygon outline with
// its holes and, after P2T.Triangulate, its triangles; written from this project's callers.
using System;
using System.Collections.Generic;

namespace Poly2Tri
{
    /// <summary>
    /// An outline (Points) with optional holes. Area, bounds, simplicity and convexity are those of
    /// the outline alone.
    /// </summary>
    public class Polygon
    {
        public IList<TriangulationPoint> Points { get; private set; }
        public IList<Polygon> Holes { get; private set; }
        /// <summary>
        /// Empty until P2T.Triangulate has run.
        /// </summary>
        public IList<DelaunayTriangle> Triangles { get; private set; }
        public double MinX { get; private set; }
        public double MaxX { get; private set; }
        public double MinY { get; private set; }
        public double MaxY { get; private set; }

        public Polygon(IList<PolygonPoint> points)
        {
            Points = new List<TriangulationPoint>(points);
            Holes = new List<Polygon>();
            Triangles = new List<DelaunayTriangle>();
            MinX = double.MaxValue;
            MaxX = double.MinValue;
            MinY = double.MaxValue;
            MaxY = double.MinValue;
            foreach (TriangulationPoint p in Points)
            {
                MinX = Math.Min(MinX, p.X);
                MaxX = Math.Max(MaxX, p.X);
                MinY = Math.Min(MinY, p.Y);
                MaxY = Math.Max(MaxY, p.Y);
            }
        }

        public void AddHole(Polygon hole)
        {
            Holes.Add(hole);
        }

        /// <summary>
        /// Shoelace sum over the outline; positive when the outline runs counter-clockwise.
        /// </summary>
        public double GetSignedArea()
        {
            double a = 0;
            int n = Points.Count;
            for (int i = 0; i < n; i++)
            {
                TriangulationPoint p = Points[i];
                TriangulationPoint q = Points[(i + 1) % n];
                a += p.X * q.Y - q.X * p.Y;
            }
            return a / 2;
        }

        /// <summary>
        /// Area enclosed by the outline, whatever its direction.
        /// </summary>
        public double GetArea()
        {
            return Math.Abs(GetSignedArea());
        }

        /// <summary>
        /// True when no two edges of the outline cross or touch, apart from neighbours sharing
        /// their corner.
        /// </summary>
        public bool IsSimple()
        {
            int n = Points.Count;
            for (int i = 0; i < n; i++)
            {
                TriangulationPoint a1 = Points[i];
                TriangulationPoint a2 = Points[(i + 1) % n];
                for (int j = i + 1; j < n; j++)
                {
                    TriangulationPoint b1 = Points[j];
                    TriangulationPoint b2 = Points[(j + 1) % n];
                    bool neighbours = j == i + 1 || (i == 0 && j == n - 1);
                    if (neighbours)
                    {
                        // Neighbours share one corner; they only meet wrongly when one folds back
                        // along the other.
                        TriangulationPoint shared = j == i + 1 ? a2 : a1;
                        TriangulationPoint other1 = j == i + 1 ? a1 : a2;
                        TriangulationPoint other2 = j == i + 1 ? b2 : b1;
                        if (Cross(shared, other1, other2) == 0 && Dot(shared, other1, other2) > 0) return false;
                        continue;
                    }
                    if (SegmentsMeet(a1, a2, b1, b2)) return false;
                }
            }
            return true;
        }

        /// <summary>
        /// True when every corner of the outline turns the same way (straight corners count with
        /// left turns).
        /// </summary>
        public bool IsConvex()
        {
            int n = Points.Count;
            bool positive = false;
            for (int i = 0; i < n; i++)
            {
                TriangulationPoint lower = Points[(i + n - 1) % n];
                TriangulationPoint middle = Points[i];
                TriangulationPoint upper = Points[(i + 1) % n];
                double cross = (middle.X - lower.X) * (upper.Y - middle.Y) - (upper.X - middle.X) * (middle.Y - lower.Y);
                bool p = cross >= 0;
                if (i == 0) positive = p;
                else if (p != positive) return false;
            }
            return true;
        }

        private static double Cross(TriangulationPoint o, TriangulationPoint a, TriangulationPoint b)
        {
            return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
        }

        private static double Dot(TriangulationPoint o, TriangulationPoint a, TriangulationPoint b)
        {
            return (a.X - o.X) * (b.X - o.X) + (a.Y - o.Y) * (b.Y - o.Y);
        }

        private static bool OnSegment(TriangulationPoint p, TriangulationPoint q, TriangulationPoint r)
        {
            return r.X >= Math.Min(p.X, q.X) && r.X <= Math.Max(p.X, q.X)
                && r.Y >= Math.Min(p.Y, q.Y) && r.Y <= Math.Max(p.Y, q.Y);
        }

        private static bool SegmentsMeet(TriangulationPoint a1, TriangulationPoint a2, TriangulationPoint b1, TriangulationPoint b2)
        {
            double d1 = Cross(b1, b2, a1);
            double d2 = Cross(b1, b2, a2);
            double d3 = Cross(a1, a2, b1);
            double d4 = Cross(a1, a2, b2);
            if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0))) return true;
            if (d1 == 0 && OnSegment(b1, b2, a1)) return true;
            if (d2 == 0 && OnSegment(b1, b2, a2)) return true;
            if (d3 == 0 && OnSegment(a1, a2, b1)) return true;
            if (d4 == 0 && OnSegment(a1, a2, b2)) return true;
            return false;
        }
    }
}
