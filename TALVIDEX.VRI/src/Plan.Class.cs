/*
 * Looks up the application rate at a map point. A TGA application map takes precedence when set.
 * Otherwise the application polygons supply the value, and any point inside an avoid polygon gets
 * the Avoid special rate. With neither source set, the rate is zero.
 */
using System.Xml;
using TALVIDEX.Common;
using TALVIDEX.Common.GIS.Objects;

namespace TALVIDEX.VRI
{
    public class Plan : IVRIPlan
    {
        public string Name { get; set; }
        public string Description { get; set; }
        // irrigation mode
        public ApplicationType Type { get; set; }
        // maps to read from
        public TgaApplicationMap ApplicationMap { get; set; }
        // polygons for extract plan - area of application
        public PolygonCollection ApplicationPolygons { get; set; }
        // polygons to be excluded.
        public PolygonCollection AvoidPolygons { get; set; }

        /// <summary>
        /// The order of checks matters: when ApplicationMap is set, it wins even if polygons are
        /// also set, so AvoidPolygons are consulted only on the polygon path.
        /// </summary>
        public double GetRate(Point ratePoint)
        {
            if (ApplicationMap != null)
                return ApplicationMap.GetValue(ratePoint);
            if (ApplicationPolygons != null)
            {
                double value = ApplicationPolygons.GetDValue(ratePoint.Easting, ratePoint.Northing);
                if (AvoidPolygons != null)
                {
                    // Any nonzero value from the avoid collection replaces the application value.
                    // For example, an application value of 12.5 with an avoid value of 1 returns
                    // Constants.SpecialRates.Avoid.
                    if (AvoidPolygons.GetDValue(ratePoint.Easting, ratePoint.Northing) != 0d)
                    {
                        value = Constants.SpecialRates.Avoid;
                    }
                }

                return value;

            }
            return 0.0;
        }

        public bool SaveToFile(string fullPath)
        {
            try
            {
                XmlDocument p = new XmlDocument();
            }
            catch (System.IO.IOException ex)
            {
                Logger.Add("Error saving plan file: " + ex.Message, TALVIDEX.Common.LoggingTraceListener.LogLevel.Error);
                return false;
            }

            return true;
        }

        public bool LoadFromFile(string fullPath)
        {
            return true;
        }
    }
}
