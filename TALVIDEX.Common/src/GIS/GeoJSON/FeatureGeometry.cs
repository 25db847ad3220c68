namespace TALVIDEX.Common.GIS.GeoJSON
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    public class FeatureGeometry
    {
        /// <summary>
        ///     This is enum of Feature Type: Point, LineString, Polygon, MultiPoint...
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public GeometryType type;

        /// <summary>
        /// Rectangular array, so every ring must hold the same number of positions.
        /// </summary>
        public double[,,]
            coordinates;

        public FeatureGeometry(GeometryType t)
        {
            type = t;
        }

        /// <summary>
        /// Leaves coordinates null until assigned.
        /// </summary>
        public FeatureGeometry()
        {
        }
    }
}
