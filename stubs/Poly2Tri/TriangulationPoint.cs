// Replacement of the Poly2Tri triangulation library (see README, stubs/): the points a polygon is
// built from and the triangles give back, written from this project's callers.
namespace Poly2Tri
{
    /// <summary>
    /// A corner of a polygon or of a triangle. Two points are equal when their coordinates are,
    /// so a list of them can find a repeated corner.
    /// </summary>
    public class TriangulationPoint
    {
        public double X;
        public double Y;

        public TriangulationPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public override bool Equals(object obj)
        {
            TriangulationPoint p = obj as TriangulationPoint;
            return p != null && p.X == X && p.Y == Y;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() * 397 ^ Y.GetHashCode();
        }

        public override string ToString()
        {
            return "[" + X + "," + Y + "]";
        }
    }

    /// <summary>
    /// A corner of a polygon outline or hole.
    /// </summary>
    public class PolygonPoint : TriangulationPoint
    {
        public PolygonPoint(double x, double y)
            : base(x, y)
        {
        }
    }
}
