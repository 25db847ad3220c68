// Replacement of the Poly2Tri triangulation library (see README, stubs/): the triangulation call,
// handed on to NetTopologySuite's constrained Delaunay triangulator; written from this project's
// callers.
using System.Collections.Generic;
using NetTopologySuite.Geometries;
using NetTopologySuite.Triangulate.Polygon;

namespace Poly2Tri
{
    public static class P2T
    {
        private static readonly GeometryFactory factory = new GeometryFactory();

        /// <summary>
        /// Fills polygon.Triangles with a constrained Delaunay triangulation of the outline minus
        /// its holes. Every triangle corner is one of the polygon's or its holes' own points.
        /// </summary>
        public static void Triangulate(Polygon polygon)
        {
            // Coordinates map back to the first point object given at that place.
            Dictionary<TriangulationPoint, TriangulationPoint> given = new Dictionary<TriangulationPoint, TriangulationPoint>();
            LinearRing shell = ToRing(polygon.Points, given);
            LinearRing[] holes = new LinearRing[polygon.Holes.Count];
            for (int i = 0; i < holes.Length; i++)
            {
                holes[i] = ToRing(polygon.Holes[i].Points, given);
            }

            Geometry result = ConstrainedDelaunayTriangulator.Triangulate(factory.CreatePolygon(shell, holes));

            polygon.Triangles.Clear();
            for (int i = 0; i < result.NumGeometries; i++)
            {
                Coordinate[] c = result.GetGeometryN(i).Coordinates;
                TriangulationPoint p1 = given[new TriangulationPoint(c[0].X, c[0].Y)];
                TriangulationPoint p2 = given[new TriangulationPoint(c[1].X, c[1].Y)];
                TriangulationPoint p3 = given[new TriangulationPoint(c[2].X, c[2].Y)];
                // Corners are turned counter-clockwise.
                if ((p2.X - p1.X) * (p3.Y - p1.Y) - (p2.Y - p1.Y) * (p3.X - p1.X) < 0)
                {
                    TriangulationPoint t = p2;
                    p2 = p3;
                    p3 = t;
                }
                polygon.Triangles.Add(new DelaunayTriangle(p1, p2, p3));
            }
        }

        private static LinearRing ToRing(IList<TriangulationPoint> points, Dictionary<TriangulationPoint, TriangulationPoint> given)
        {
            List<Coordinate> coords = new List<Coordinate>();
            foreach (TriangulationPoint p in points)
            {
                if (!given.ContainsKey(p)) given.Add(p, p);
                coords.Add(new Coordinate(p.X, p.Y));
            }
            // The ring is closed unless the last point already repeats the first.
            if (!coords[0].Equals2D(coords[coords.Count - 1])) coords.Add(coords[0].Copy());
            return factory.CreateLinearRing(coords.ToArray());
        }
    }
}
