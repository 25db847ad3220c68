using System;
using System.Collections.Generic;
using Triangulator.Geometry;

namespace Triangulator
{
    /// <summary>
    /// Builds a Delaunay mesh over a list of points. The returned triangles hold indices into that
    /// list, not copies of the points.
    /// </summary>
    public class Delauney
    {
        /// <summary>
        /// Compute the Delaunay Triangulation of a set of input vertices
        /// </summary>
        /// <param name="Vertex">Input vertices</param>
        /// <returns>List of triangles</returns>
        /// <remarks>
        /// This method uses the Bowyer-Watson Algorithm.<br/>
        ///     Set up maximum points<br/>
        ///     Set up super triangle<br/>
        ///     Begin Loop<br/>
        ///         Get next vertex point<br/>
        ///         Determine which is in super-triangles circumcircle<br/>
        ///         Remove all triangles that share common circumcircles, keep other triangles as good<br/>
        ///         Create edges on bad triangles (remove exact matches)<br/>
        ///         Make new triangles for each edge (in order of opposite point (keep pattern))<br/>
        ///     Until all points are covered<br/>
        ///     
        ///     Remove all triangles that have a vertex in the supertriangle
        /// </remarks>
        public static List<Triangle> Triangulate(List<Point> Vertex)
        {
            int vcnt = Vertex.Count;

            // Fewer than three points throws here, before the caller's list is changed.
            if (vcnt < 3)
                throw new ArgumentException("Need at least three vertices for triangulation");

            // Caps the triangle list at four per input point. For example, 10 points allow 40
            // triangles; reaching the cap throws ApplicationException.
            int TRIMAX = 4 * vcnt;

            //Determine the super triangle
            double minX = Vertex[0].X;
            double minY = Vertex[0].Y;
            double maxX = minX;
            double maxY = minY;
            for (int i = 1; i < vcnt; i++)
            {
                if (Vertex[i].X < minX) minX = Vertex[i].X;
                if (Vertex[i].X > maxX) maxX = Vertex[i].X;
                if (Vertex[i].Y < minY) minY = Vertex[i].Y;
                if (Vertex[i].Y > maxY) maxY = Vertex[i].Y;
            }

            double dx = maxX - minX;
            double dy = maxY - minY;
            double deltaMax = 100000 * (dx > dy ? dx : dy);
            double midx = 0.5 * (maxX + minX);
            double midy = 0.5 * (maxY + minY);
            // The three super-triangle corners are appended to the caller's list at indices vcnt
            // to vcnt+2 and stay there until the end of this method. deltaMax is 100000 times the
            // extent, so only a circumcircle that large (a near-straight triangle) reaches a corner.
            // For a box from 0 to 10 on both axes, deltaMax is 1000000 and the middle is (5,5),
            // giving corners (-1999995,-999995), (5,2000005) and (2000005,-999995).
            Vertex.Add(new Point(midx - 2 * deltaMax, midy - deltaMax));
            Vertex.Add(new Point(midx, midy + 2 * deltaMax));
            Vertex.Add(new Point(midx + 2 * deltaMax, midy - deltaMax));
            List<Triangle> Triangles = new List<Triangle>();
            // The starting mesh is only the super triangle, which encloses every input point.
            Triangles.Add(new Triangle(vcnt, vcnt + 1, vcnt + 2));
            for (int i = 0; i < vcnt; i++)
            {
                List<Edge> Edges = new List<Edge>();
                for (int j = 0; j < Triangles.Count; j++)
                { //Examine all triangles for containcircle
                    if (InCircle(Vertex[i], Vertex[Triangles[j].p1], Vertex[Triangles[j].p2], Vertex[Triangles[j].p3]))
                    { //Remove triangle and add edges
                        Edges.Add(new Edge(Triangles[j].p1, Triangles[j].p2));
                        Edges.Add(new Edge(Triangles[j].p2, Triangles[j].p3));
                        Edges.Add(new Edge(Triangles[j].p3, Triangles[j].p1));
                        // RemoveAt shifts the next triangle into slot j, so j is stepped back to
                        // test that slot again.
                        Triangles.RemoveAt(j); j--;
                    }
                }
                if (i < vcnt)
                {
                    //remove double edges
                    for (int j = Edges.Count - 2; j >= 0; j--)
                    {
                        for (int k = Edges.Count - 1; k >= j + 1; k--)
                        {
                            if (Edges[j].Equals(Edges[k]))
                            { //Multi edges found!
                                Edges.RemoveAt(k);
                                Edges.RemoveAt(j);
                                k--;
                            }
                        }
                    }

                    for (int j = 0; j < Edges.Count; j++)
                    {
                        if (Triangles.Count >= TRIMAX) throw new ApplicationException("Exceeded maximum edges");
                        // Fans the hole's boundary edges to the new point, which always goes in
                        // p3.
                        Triangles.Add(new Triangle(Edges[j].p1, Edges[j].p2, i));
                    }
                    Edges.Clear(); Edges = null;
                }
            }

            //remove triangles with vertex in supertriangle
            for (int i = Triangles.Count - 1; i >= 0; i--)
            {
                // Any index at or above vcnt is a super-triangle corner.
                if (Triangles[i].p1 >= vcnt || Triangles[i].p2 >= vcnt || Triangles[i].p3 >= vcnt)
                {
                    Triangles.RemoveAt(i);
                }
            }
            // Removes the three appended corners, so the caller's list is back to its original
            // length and contents.
            Vertex.RemoveAt(Vertex.Count - 1);
            Vertex.RemoveAt(Vertex.Count - 1);
            Vertex.RemoveAt(Vertex.Count - 1);
            Triangles.TrimExcess();
            return Triangles;
        }

        /// <summary>
        /// Test if a point is in the circumcircle of a triangle and return the result
        /// </summary>
        /// <param name="p">Test point</param>
        /// <param name="p1">Triangle point 1</param>
        /// <param name="p2">Triangle point 2</param>
        /// <param name="p3">Triangle point 3</param>
        /// <returns>True if the point is in the circumcircle</returns>
        private static bool InCircle(Point p, Point p1, Point p2, Point p3)
        {
            // If all three points have the same Y there is no circumcircle, and the point is
            // reported outside. double.Epsilon is the smallest positive double, so this test is in
            // effect exact equality.
            if (Math.Abs(p1.Y - p2.Y) < double.Epsilon && Math.Abs(p2.Y - p3.Y) < double.Epsilon)
                return false;
            double xc, yc, m1, m2, mx1, mx2, my1, my2;
            // When p1-p2 is horizontal, its perpendicular bisector is vertical, so the centre's X
            // is that edge's midpoint and Y comes from the other bisector.
            if (Math.Abs(p2.Y - p1.Y) < double.Epsilon)
            {
                m2 = -(p3.X - p2.X) / (p3.Y - p2.Y);
                mx2 = (p2.X + p3.X) * 0.5;
                my2 = (p2.Y + p3.Y) * 0.5;
                xc = (p2.X + p1.X) * 0.5;
                yc = m2 * (xc - mx2) + my2;
            }
            else if (Math.Abs(p3.Y - p2.Y) < double.Epsilon)
            {
                m1 = -(p2.X - p1.X) / (p2.Y - p1.Y);
                mx1 = (p1.X + p2.X) * 0.5;
                my1 = (p1.Y + p2.Y) * 0.5;
                xc = (p3.X + p2.X) * 0.5;
                yc = m1 * (xc - mx1) + my1;
            }
            else
            {
                // m1 and m2 are the slopes of the perpendicular bisectors of p1-p2 and p2-p3. The
                // centre is where the two bisectors cross.
                m1 = -(p2.X - p1.X) / (p2.Y - p1.Y);
                m2 = -(p3.X - p2.X) / (p3.Y - p2.Y);
                mx1 = (p1.X + p2.X) * 0.5;
                mx2 = (p2.X + p3.X) * 0.5;
                my1 = (p1.Y + p2.Y) * 0.5;
                my2 = (p2.Y + p3.Y) * 0.5;
                xc = (m1 * mx1 - m2 * mx2 + my2 - my1) / (m1 - m2);
                yc = m1 * (xc - mx1) + my1;
            }
            double dx = p2.X - xc;
            double dy = p2.Y - yc;
            double rsqr = dx * dx + dy * dy;
            dx = p.X - xc;
            dy = p.Y - yc;
            double drsqr = dx * dx + dy * dy;
            // A point lying exactly on the circle counts as inside.
            return (drsqr <= rsqr);
        }
    }

}
