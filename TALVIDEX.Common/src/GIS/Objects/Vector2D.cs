using System;

namespace TALVIDEX.Common.GIS.Objects
{
    /// <summary>
    /// A plain 2D vector or position. Two vectors are equal when X and Y are equal, so list searches
    /// (List.IndexOf, Contains) find duplicate positions.
    /// </summary>
    public class Vector2D
    {
        public double X { get; set; }
        public double Y { get; set; }

        public Vector2D()
        {
        }

        public Vector2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public override bool Equals(object obj)
        {
            Vector2D v = obj as Vector2D;
            if (v == null)
                return false;
            return X == v.X && Y == v.Y;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() ^ (Y.GetHashCode() * 397);
        }
    }
}
