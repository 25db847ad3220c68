namespace TALVIDEX.Common.GIS.GeoJSON
{
    using TALVIDEX.Common.GIS.Objects;

    public class BoundingBox
    {
        public double minX;
        public double maxX;
        public double minY;
        public double maxY;

        /// <summary>
        /// A new point at the middle of the box (X as Easting, Y as Northing) on every call, so the
        /// caller may change it freely.
        /// </summary>
        public Point centre
        {
            get { return new Point((minX + maxX) / 2, (minY + maxY) / 2); }
        }
    }
}
