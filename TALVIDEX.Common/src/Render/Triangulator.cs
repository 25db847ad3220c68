/*
 * Triangulates a polygon with holes through the Poly2Tri library and turns the result back into
 * flat vertex and index lists for drawing. The constructor shifts the outline by basePoint into
 * local coordinates and builds the library polygon. AddHole adds holes in the same frame, and
 * Triangulate runs the library, shifts vertices back and fills the render lists and bounds.
 * AddHole and Triangulate both use Polygon, so the constructor must first have received more than
 * two points.
 */
using System;
using System.Collections.Generic;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.GIS.Objects;
using Poly2Tri;
using Polygon = Poly2Tri.Polygon;

namespace TALVIDEX.Common.Render
{
    public class Triangulator
    {
        public Polygon Polygon {get; private set;}
        /// <summary>
        /// Every input point has this subtracted and every output point has it added back, so the
        /// library only ever stores coordinates relative to it.
        /// </summary>
        public Vector2D basePoint = new Vector2D();
        public List<Vector2D> RenderPoints = new List<Vector2D>();
        public List<int> RenderIndices = new List<int>();
        public List<int> LineIndices = new List<int>();
        public double MinX;
        public double MaxX;
        public double MinY;
        public double MaxY;
        /// <summary>
        /// Keeps the original absolute outline points, without the nudging that duplicate points
        /// receive.
        /// </summary>
        public List<Vector2D> ContourPoints = new List<Vector2D>();

        public Vector2D PolygonCentroid
        {
            get
            {
                if (Polygon != null)
                {
                    // Shoelace sums over the library's local points, where a collects twice the
                    // signed area, so dividing by 3a equals dividing by six times the area. For
                    // the unit square, a is 2 and tx and ty are both 3, which gives (0.5, 0.5)
                    // before basePoint is added. Holes are ignored, and a zero-area ring yields
                    // NaN or infinity.
                    double a=0;
                    double x;
                    double tx=0;
                    double ty=0;
                    int k;

                    int n = Polygon.Points.Count;
                    if (n < 3) return new Vector2D(0, 0);

                    for(int i=0;i<n;i++)
                    {
                        if (i < n - 1) k = (i + 1);
                        else k = 0;
                        x = (Polygon.Points[i].X * Polygon.Points[k].Y) - (Polygon.Points[k].X * Polygon.Points[i].Y);
                        a = a + x;
                        tx = tx + ((Polygon.Points[k].X + Polygon.Points[i].X) * x);
                        ty = ty + ((Polygon.Points[k].Y + Polygon.Points[i].Y) * x);
                    }
                    Vector2D v = new Vector2D(tx / (a * 3), ty / (a * 3));
                    v.X = v.X + basePoint.X;
                    v.Y = v.Y + basePoint.Y;
                    return v;
                }
                return new Vector2D(0, 0);
            }
        }
        

        public double PolygonArea
        {
            get
            {
                if (Polygon != null) return Polygon.GetArea();
                return 0;
            }
        }

        public bool PolygonIsSimple
        {
            get
            {
                if (Polygon != null) return Polygon.IsSimple();
                return false;
            }
        }

        /// <summary>
        /// Affects later AddHole calls and the shift back in Triangulate and PolygonCentroid;
        /// points already stored are not shifted again.
        /// </summary>
        public void SetBasePoint(Vector2D bsPoint)
        {
            basePoint = bsPoint;
        }

        public Triangulator(Vector2D[] points)
        {
            if (points.Length > 2)
            {
                if (basePoint.X == 0 && basePoint.Y == 0) basePoint = points[0];
                //convert points to PolygonPoints
                List<PolygonPoint> tr_points = new List<PolygonPoint>();

                Vector2D pcmin, ppre, pnext;
                pcmin = points[0];
                // ppre starts at the last point and pnext wraps to the first, so every point sees
                // both of its ring neighbours.
                ppre = points[points.Length - 1];
                int j = 0;
                foreach (Vector2D p in points)
                {
                    if (j + 1 < points.Length) pnext = points[j + 1];
                    else pnext = pcmin;
                    PolygonPoint pp = new PolygonPoint(p.X - basePoint.X, p.Y - basePoint.Y);
                    // When Contains reports the point as already present, it is replaced by the
                    // point getPointAngleDistance derives from it at distance 0.004, in input
                    // units, along the angle taken from its absolute neighbours.
                    if (!(tr_points.Contains(pp)))
                    {
                        tr_points.Add(pp);
                    }
                    else
                    {
                        double pang = Functions.getAbsoluteAngleBetween3Points(ppre,p,pnext);
                        Vector2D p2 = Functions.getPointAngleDistance(p, 0.004, pang);

                        pp = new PolygonPoint(p2.X - basePoint.X, p2.Y - basePoint.Y);
                        tr_points.Add(pp);
                    }
                    ppre = p;
                    j++;
                }
                Polygon = new Poly2Tri.Polygon(tr_points);
                
                ContourPoints = new List<Vector2D>(points);
            }
        }

        public void AddHole(Vector2D[] points)
        {
            if (points.Length > 2)
            {
                // Holes share the outline's basePoint and so its local frame, and they get no
                // duplicate check.
                if (basePoint.X == 0 && basePoint.Y == 0) basePoint = points[0];
                //convert points to PolygonPoints
                List<PolygonPoint> tr_points = new List<PolygonPoint>();
                foreach (Vector2D p in points)
                {
                    PolygonPoint pp = new PolygonPoint(p.X - basePoint.X, p.Y - basePoint.Y);
                    tr_points.Add(pp);
                }
                Polygon h = new Poly2Tri.Polygon(tr_points);
                Polygon.AddHole(h);
            }
        }

        public void Triangulate()
        {
            P2T.Triangulate(Polygon);
            List<Vector2D> all_points = new List<Vector2D>();
            List<int> indices = new List<int>();
            List<int> line_indices = new List<int>();
            bool convex = Polygon.IsConvex();
            foreach (DelaunayTriangle d in Polygon.Triangles)
            {
                // Each triangle corner is shifted back and merged with an equal earlier vertex via
                // IndexOf. That call scans the whole list, so the cost grows with the square of
                // the vertex count.
                Vector2D dp = new Vector2D(d.Points[0].X + basePoint.X, d.Points[0].Y + basePoint.Y);
                int i = all_points.IndexOf(dp);
                if(i<0)
                {
                    all_points.Add(dp);
                    i = all_points.Count - 1;
                }
                indices.Add(i);

                dp = new Vector2D(d.Points[1].X + basePoint.X, d.Points[1].Y + basePoint.Y);
                i = all_points.IndexOf(dp);
                if (i < 0)
                {
                    all_points.Add(dp);
                    i = all_points.Count - 1;
                }
                indices.Add(i);

                dp = new Vector2D(d.Points[2].X + basePoint.X, d.Points[2].Y + basePoint.Y);
                i = all_points.IndexOf(dp);
                if (i < 0)
                {
                    all_points.Add(dp);
                    i = all_points.Count - 1;
                }
                indices.Add(i);

            }
            // Contour points are appended again as separate vertices; for a square, the triangle
            // vertices take indices 0 to 3 and the contour copies 4 to 7.
            foreach (Vector2D v in ContourPoints)
            {
                all_points.Add(v);
                line_indices.Add(all_points.Count - 1);
            }
            // IndexOf returns the first equal entry, which may be a triangle vertex rather than
            // copy 4, but it marks the same position and so closes the outline loop.
            int fl = all_points.IndexOf(ContourPoints[0]);
            if(fl>=0) line_indices.Add(fl);
      
            RenderPoints = all_points;
            RenderIndices = indices;
            LineIndices = line_indices;
           
            // The library bounds are in local coordinates, so basePoint is added back.
            MinX = Polygon.MinX + basePoint.X;
            MaxX = Polygon.MaxX + basePoint.X;
            MinY = Polygon.MinY + basePoint.Y;
            MaxY = Polygon.MaxY + basePoint.Y;
        }

    }
}
