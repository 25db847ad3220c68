/*
 * Holds a plan feature's properties. The type is read and written by its enum name rather than its
 * number, and two instances are equal only when all four fields match exactly.
 */
namespace TALVIDEX.Common.GIS.GeoJSON
{
    using Newtonsoft.Json;
    using Newtonsoft.Json.Converters;

    /// <summary>
    /// The "properties" member of a plan feature.
    /// </summary>
    public class FeatureProperties
    {
        [JsonConverter(typeof(StringEnumConverter))]
        public PolygonApplicationType type;

        public string name;

        public double application_depth;

        /// <summary>
        /// 0 to 100.
        /// </summary>
        public double application_percent;

        public override bool Equals(object obj)
        {
            FeatureProperties p = obj as FeatureProperties;
            if (p == null)
                return false;
            return type == p.type && name == p.name && application_depth == p.application_depth
                && application_percent == p.application_percent;
        }

        public override int GetHashCode()
        {
            // name is left out of the hash; this still agrees with Equals, because equal objects
            // share the other three fields.
            return type.GetHashCode() ^ application_depth.GetHashCode() ^ application_percent.GetHashCode();
        }
    }
}
