/*
 * A GeoJSON feature collection for an application plan, extended with plan-wide properties and
 * with in-place conversion of polygon coordinates between latitude/longitude and grid
 * easting/northing. Conversion, bounds and maximum depth work on the first ring of each feature's
 * coordinates through a CoordinateSystem supplied by the caller, and the two conversions are meant
 * to be used as inverses.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using System;
using System.Collections.Generic;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.GIS.GeoJSON;
using TALVIDEX.Common.GIS.Objects;

namespace TALVIDEX.VRI.ApplicationPlan
{
    public class JsonPlanFeatureCollection : FeatureCollection
    {
        public JsonPlanProperties properties = new JsonPlanProperties();

        public JsonPlanFeatureCollection()
        {

        }

        public JsonPlanFeatureCollection(FeatureCollection f)
            : this()
        {
            this.features = f.features;
        }

        public void ConvertToEastingNorthing(CoordinateSystem c)
        {
            try
            {
                // Only ring 0 of each feature is converted; easting goes into slot 0 and northing
                // into slot 1, in the same slots longitude and latitude held.
                for (int i = 0; i < features.Count; i++)
                {
                    for (int j = 0; j < features[i].geometry.coordinates.GetLength(1); j++)
                    {
                        Point p = new Point();
                        p.Longitude = features[i].geometry.coordinates[0, j, 0];
                        p.Latitude = features[i].geometry.coordinates[0, j, 1];

                        // Longitudes given as 0–360 are brought into range, so 190 becomes -170.
                        if (p.Longitude > 180)
                            p.Longitude -= 360;

                        c.CalculateEastNorth(p);

                        features[i].geometry.coordinates[0, j, 0] = p.Easting;
                        features[i].geometry.coordinates[0, j, 1] = p.Northing;
                    }
                }
            }
            catch (Exception ex)
            {
                // A failure part-way through leaves earlier points already converted.
                throw;
            }
        }

        public void ConvertToLatLong(CoordinateSystem c)
        {
            try
            {
                for (int i = 0; i < features.Count; i++)
                {
                    for (int j = 0; j < features[i].geometry.coordinates.GetLength(1); j++)
                    {
                        Point p = new Point();
                        p.Easting = features[i].geometry.coordinates[0, j, 0];
                        p.Northing = features[i].geometry.coordinates[0, j, 1];
                        c.RecalcLatLonWGS84(p);

                        features[i].geometry.coordinates[0, j, 0] = p.Longitude;
                        features[i].geometry.coordinates[0, j, 1] = p.Latitude;
                    }
                }
            }
            catch (Exception ex)
            {
                throw;
            }
        }

        public void CalculateMaxApplicationDepth()
        {
            try
            {
                double max = double.NegativeInfinity;
                foreach(Feature f in features)
                {
                    // Only Allow features count; exclude and ignore zones never set the maximum.
                    if(f.properties.type == PolygonApplicationType.Allow && f.properties.application_depth > max)
                    {
                        max = f.properties.application_depth;
                    }
                }

                // If there are no Allow features, max_depth keeps its previous value rather than
                // becoming infinite.
                if(max != double.NegativeInfinity)
                {
                    this.properties.max_depth = max;
                }
            }
            catch(Exception ex)
            {
            }
        }

        /// <summary>
        /// Refreshes each feature's bounds and takes their union as the collection's bounds.
        /// </summary>
        public void UpdateBounds()
        {
            double minX = double.PositiveInfinity;
            double maxX = double.NegativeInfinity;
            double minY = double.PositiveInfinity;
            double maxY = double.NegativeInfinity;

            try
            {
                foreach (Feature f in features)
                {
                    f.UpdateBounds();
                    minX = f.bounds.minX < minX ? f.bounds.minX : minX;
                    maxX = f.bounds.maxX > maxX ? f.bounds.maxX : maxX;
                    minY = f.bounds.minY < minY ? f.bounds.minY : minY;
                    maxY = f.bounds.maxY > maxY ? f.bounds.maxY : maxY;
                }
            }
            catch (Exception ex)
            {
            }

            if (bounds == null)
                bounds = new BoundingBox();
            bounds.minX = minX;
            bounds.maxX = maxX;
            bounds.minY = minY;
            bounds.maxY = maxY;
        }

        public int[] GetTopFeatures(List<Point> pts)
        {
            int[] indexes = new int[pts.Count];
            for (int i = 0; i < pts.Count; i++ )
            {
                // Looks up each point by its easting and northing, so points must already be in
                // grid units.
                indexes[i] = GetTopFeature(pts[i].Easting, pts[i].Northing);
            }            
            return indexes;
        }
    }

    public class JsonPlanProperties
    {
        /// <summary>
        /// Serialised as the enum member name instead of its number.
        /// </summary>
        [JsonConverter(typeof(StringEnumConverter))]
        public ApplicationType plan_type { get; set; }
        public double max_depth;
    }
}
