// Replacement of the Poly2Tri triangulation library (see README, stubs/): one triangle of a
// triangulated polygon, written from this project's callers.
namespace Poly2Tri
{
    /// <summary>
    /// One triangle of a triangulation; its three corners are the polygon's own point objects, in
    /// counter-clockwise order.
    /// </summary>
    public class DelaunayTriangle
    {
        public readonly TriangulationPoint[] Points = new TriangulationPoint[3];

        public DelaunayTriangle(TriangulationPoint p1, TriangulationPoint p2, TriangulationPoint p3)
        {
            Points[0] = p1;
            Points[1] = p2;
            Points[2] = p3;
        }
    }
}
