/*
 * Holds one GeoJSON polygon feature and answers three questions about it: the box around its outer
 * ring, whether a point lies inside it, and whether two features are equal. Coordinates are
 * indexed [ring, vertex, axis], with axis 0 as x and axis 1 as y. UpdateBounds reads only ring 0,
 * while Contains walks every ring. FeatureCollection.GetTopFeature calls Contains from the last
 * feature down.
 */
namespace TALVIDEX.Common.GIS.GeoJSON
{
    using Newtonsoft.Json;

    /// <summary>
    /// A GeoJSON feature: a polygon geometry with its properties. Equal features have the same
    /// geometry type, the same coordinates and equal properties.
    /// </summary>
    public class Feature
    {
        public string type = "Feature";

        public FeatureGeometry geometry;

        public FeatureProperties properties = new FeatureProperties();

        /// <summary>
        /// Not part of GeoJSON; filled by UpdateBounds from the outer ring.
        /// </summary>
        [JsonIgnore]
        public BoundingBox bounds;

        public void UpdateBounds()
        {
            if (bounds == null)
                bounds = new BoundingBox();
            // The bounds start at the infinities so the first vertex sets all four; with no
            // vertices the box stays inverted, with min above max.
            bounds.minX = double.PositiveInfinity;
            bounds.maxX = double.NegativeInfinity;
            bounds.minY = double.PositiveInfinity;
            bounds.maxY = double.NegativeInfinity;
            // GetLength(1) is the vertex count of every ring, since a rectangular array gives all
            // rings the same length.
            for (int j = 0; j < geometry.coordinates.GetLength(1); j++)
            {
                double x = geometry.coordinates[0, j, 0];
                double y = geometry.coordinates[0, j, 1];
                if (x < bounds.minX) bounds.minX = x;
                if (x > bounds.maxX) bounds.maxX = x;
                if (y < bounds.minY) bounds.minY = y;
                if (y > bounds.maxY) bounds.maxY = y;
            }
        }

        /// <summary>
        /// Even-odd test over every ring, so a point inside a hole (ring 1 on) is outside.
        /// </summary>
        internal bool Contains(double x, double y)
        {
            if (geometry == null || geometry.coordinates == null)
                return false;
            double[,,] c = geometry.coordinates;
            bool inside = false;
            int n = c.GetLength(1);
            for (int r = 0; r < c.GetLength(0); r++)
            {
                // j trails i by one and starts at the last vertex, so each edge, including the
                // closing one, is visited once.
                for (int i = 0, j = n - 1; i < n; j = i++)
                {
                    // An edge counts only when it straddles the line through y; this also keeps
                    // the divisor below from being zero.
                    if ((c[r, i, 1] > y) != (c[r, j, 1] > y))
                    {
                        // cx is where the edge meets that line: for edge (0,0) to (10,10) and y =
                        // 4, cx = 4, so x = 2 flips inside.
                        double cx = c[r, i, 0] + (y - c[r, i, 1]) * (c[r, j, 0] - c[r, i, 0]) / (c[r, j, 1] - c[r, i, 1]);
                        if (x < cx)
                            inside = !inside;
                    }
                }
            }
            return inside;
        }

        public override bool Equals(object obj)
        {
            Feature f = obj as Feature;
            if (f == null)
                return false;
            if (!object.Equals(properties, f.properties))
                return false;
            if (geometry == null || f.geometry == null)
                return geometry == null && f.geometry == null;
            if (geometry.type != f.geometry.type)
                return false;
            double[,,] a = geometry.coordinates;
            double[,,] b = f.geometry.coordinates;
            if (a == null || b == null)
                return a == null && b == null;
            // Checking all three lengths first keeps the loops below inside b's bounds;
            // coordinates must then match exactly, with no tolerance.
            for (int d = 0; d < 3; d++)
                if (a.GetLength(d) != b.GetLength(d))
                    return false;
            for (int r = 0; r < a.GetLength(0); r++)
                for (int i = 0; i < a.GetLength(1); i++)
                    for (int k = 0; k < a.GetLength(2); k++)
                        if (a[r, i, k] != b[r, i, k])
                            return false;
            return true;
        }

        public override int GetHashCode()
        {
            // Only properties and the total number of coordinates are hashed, so equal features
            // always hash alike.
            int hash = properties == null ? 0 : properties.GetHashCode();
            if (geometry != null && geometry.coordinates != null)
                hash = 31 * hash + geometry.coordinates.Length;
            return hash;
        }
    }
}
