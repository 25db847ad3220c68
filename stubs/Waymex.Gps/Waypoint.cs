// Stand-in for the Waymex GPS library (see README, stubs/): a waypoint and a list of them, as sent
// to and read from the GPS device stand-in; written from this project's callers.
using System.Collections.ObjectModel;

namespace Waymex.Gps
{
    /// <summary>
    /// A named position in WGS84 degrees; Altitude in metres.
    /// </summary>
    public class Waypoint
    {
        public string Identifier { get; set; }
        public string Comment { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public float Altitude { get; set; }
    }

    public class WaypointCollection : Collection<Waypoint>
    {
    }
}
