// Stand-in for the Waymex GPS library (see README, stubs/): a track log, its points, and a list of
// track logs, as sent to and read from the GPS device stand-in; written from this project's callers.
using System.Collections.ObjectModel;

namespace Waymex.Gps
{
    /// <summary>
    /// One point of a track in WGS84 degrees; Altitude in metres.
    /// </summary>
    public class Trackpoint
    {
        public string Name { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public float Altitude { get; set; }
    }

    public class TrackpointCollection : Collection<Trackpoint>
    {
    }

    /// <summary>
    /// A named track: its points in the order they were logged.
    /// </summary>
    public class Tracklog
    {
        public string Identifier { get; set; }
        public TrackpointCollection Trackpoints { get; set; }

        public Tracklog()
        {
            Trackpoints = new TrackpointCollection();
        }
    }

    public class TracklogCollection : Collection<Tracklog>
    {
    }
}
