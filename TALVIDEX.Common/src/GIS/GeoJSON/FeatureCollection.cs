namespace TALVIDEX.Common.GIS.GeoJSON
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// A GeoJSON feature collection. Later features lie on top of earlier ones. Two collections
    /// are equal when their features are equal in order.
    /// </summary>
    public class FeatureCollection
    {
        public string type = "FeatureCollection";

        public List<Feature> features = new List<Feature>();

        /// <summary>
        /// Not part of GeoJSON; filled by whoever computes it (JsonPlanFeatureCollection.UpdateBounds).
        /// </summary>
        [JsonIgnore]
        public BoundingBox bounds;

        /// <summary>
        /// Index of the topmost (last) feature containing (x, y), or -1 when none does.
        /// </summary>
        public int GetTopFeature(double x, double y)
        {
            for (int i = features.Count - 1; i >= 0; i--)
            {
                if (features[i].Contains(x, y))
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Properties of the topmost feature containing (x, y), or null when none does.
        /// </summary>
        public FeatureProperties GetTopFeatureProperties(double x, double y)
        {
            int i = GetTopFeature(x, y);
            if (i < 0)
                return null;
            return features[i].properties;
        }

        public override bool Equals(object obj)
        {
            FeatureCollection fc = obj as FeatureCollection;
            if (fc == null)
                return false;
            if (features == null || fc.features == null)
                return features == null && fc.features == null;
            if (features.Count != fc.features.Count)
                return false;
            for (int i = 0; i < features.Count; i++)
                if (!object.Equals(features[i], fc.features[i]))
                    return false;
            return true;
        }

        public override int GetHashCode()
        {
            int hash = 17;
            if (features != null)
                foreach (Feature f in features)
                    hash = 31 * hash + (f == null ? 0 : f.GetHashCode());
            return hash;
        }
    }
}
