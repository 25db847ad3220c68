using System.Xml.Serialization;

// The part of the GPX 1.1 schema (http://www.topografix.com/GPX/1/1) that ImportFile reads, as
// classes for XmlSerializer: waypoints, and tracks of segments of track points. Other elements
// are skipped when reading.
namespace GPX
{
    [XmlRoot("gpx", Namespace = gpxType.Namespace)]
    [XmlType(Namespace = gpxType.Namespace)]
    public class gpxType
    {
        public const string Namespace = "http://www.topografix.com/GPX/1/1";

        [XmlElement("wpt")]
        public wptType[] wpt;

        [XmlElement("trk")]
        public trkType[] trk;
    }

    /// <summary>
    /// A waypoint or track point: lat and lon in degrees (WGS84), ele in metres (0 when absent).
    /// </summary>
    [XmlType(Namespace = gpxType.Namespace)]
    public class wptType
    {
        [XmlAttribute]
        public decimal lat;

        [XmlAttribute]
        public decimal lon;

        public decimal ele;
        public string name;
        public string cmt;
        public string desc;
    }

    [XmlType(Namespace = gpxType.Namespace)]
    public class trkType
    {
        public string name;

        [XmlElement("trkseg")]
        public trksegType[] trkseg;
    }

    [XmlType(Namespace = gpxType.Namespace)]
    public class trksegType
    {
        [XmlElement("trkpt")]
        public wptType[] trkpt;
    }
}
