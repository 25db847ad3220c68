using System;
using System.Drawing;

namespace TALVIDEX.Common.GIS.Objects
{
    /// <summary>
    /// A line of a polyline layer. points holds indices into the owner's point list, in order.
    /// </summary>
    public class Polyline
    {
        public int[] points = new int[0];
        public Color lineColor { get; set; } = Color.Black;
        public double FillOpacity = 1.0;

        public int PointCount
        {
            get { return points.Length; }
        }
    }
}
