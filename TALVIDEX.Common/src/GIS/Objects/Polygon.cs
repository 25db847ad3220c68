using System;

namespace TALVIDEX.Common.GIS.Objects
{
    /// <summary>
    /// A polygon of a polygon layer. points holds indices into the owner's point list (the ring in
    /// order, not closed by repeating the first index); dValue is the polygon's value (application
    /// rate or depth).
    /// </summary>
    public class Polygon
    {
        public int[] points = new int[0];
        public string name { get; set; }
        public double dValue { get; set; }
        public double FillOpacity { get; set; } = 1.0;

        public int PointCount
        {
            get { return points.Length; }
        }
    }
}
