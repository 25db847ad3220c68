// Stand-in for the Waymex GPS library (see README, stubs/): a GPS receiver on a port, whose memory
// (the waypoints and track logs sent to it) is an XML file, so what was uploaded can be downloaded
// again; written from this project's callers.
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;

namespace Waymex.Gps
{
    /// <summary>
    /// A GPS receiver. It always answers (as one plugged in and switched on), on whatever port it
    /// is opened; USB needs no OpenPort. Its memory is the file &lt;folder&gt;\&lt;kind&gt;.xml, the
    /// folder being the environment variable WAYMEX_GPS_DIR or else Waymex.Gps in the user's
    /// application data. A waypoint replaces the one of the same identifier, as on the device;
    /// each track log sent is kept as a new one.
    /// </summary>
    public abstract class DeviceBase
    {
        private readonly string kind;
        private readonly string productName;
        // The serial port in use: n is COM n; -1 when none is open (USB).
        private int port = -1;

        protected DeviceBase(string kind, string productName)
        {
            this.kind = kind;
            this.productName = productName;
        }

        private string MemoryFile
        {
            get
            {
                string folder = Environment.GetEnvironmentVariable("WAYMEX_GPS_DIR");
                if (string.IsNullOrEmpty(folder))
                {
                    folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Waymex.Gps");
                }
                return Path.Combine(folder, this.kind + ".xml");
            }
        }

        public void OpenPort(int comPort)
        {
            this.port = comPort;
        }

        public void ClosePort()
        {
            this.port = -1;
        }

        public ProductInfo GetProductInfo()
        {
            return new ProductInfo(this.productName);
        }

        public void SetWaypoint(Waypoint waypoint)
        {
            WaypointCollection waypoints = new WaypointCollection();
            waypoints.Add(waypoint);
            SetWaypoints(waypoints);
        }

        public void SetWaypoints(WaypointCollection waypoints)
        {
            XElement memory = Load();
            foreach (Waypoint waypoint in waypoints)
            {
                XElement same = memory.Elements("Waypoint").FirstOrDefault(w => (string)w.Attribute("Identifier") == waypoint.Identifier);
                if (same != null)
                {
                    same.Remove();
                }
                memory.Add(new XElement("Waypoint",
                    Attribute("Identifier", waypoint.Identifier),
                    Attribute("Comment", waypoint.Comment),
                    new XAttribute("Latitude", waypoint.Latitude),
                    new XAttribute("Longitude", waypoint.Longitude),
                    new XAttribute("Altitude", waypoint.Altitude)));
            }
            Save(memory);
        }

        public void SetTrackLog(Tracklog tracklog)
        {
            XElement memory = Load();
            memory.Add(new XElement("Tracklog",
                Attribute("Identifier", tracklog.Identifier),
                tracklog.Trackpoints.Select(t => new XElement("Trackpoint",
                    Attribute("Name", t.Name),
                    new XAttribute("Latitude", t.Latitude),
                    new XAttribute("Longitude", t.Longitude),
                    new XAttribute("Altitude", t.Altitude)))));
            Save(memory);
        }

        /// <summary>
        /// The waypoints the device holds, oldest first.
        /// </summary>
        public WaypointCollection GetWaypoints()
        {
            WaypointCollection waypoints = new WaypointCollection();
            foreach (XElement w in Load().Elements("Waypoint"))
            {
                Waypoint waypoint = new Waypoint();
                waypoint.Identifier = (string)w.Attribute("Identifier");
                waypoint.Comment = (string)w.Attribute("Comment");
                waypoint.Latitude = (double)w.Attribute("Latitude");
                waypoint.Longitude = (double)w.Attribute("Longitude");
                waypoint.Altitude = (float)w.Attribute("Altitude");
                waypoints.Add(waypoint);
            }
            return waypoints;
        }

        /// <summary>
        /// The track logs the device holds, in the order they were sent.
        /// </summary>
        public TracklogCollection GetTrackLogs()
        {
            TracklogCollection tracklogs = new TracklogCollection();
            foreach (XElement l in Load().Elements("Tracklog"))
            {
                Tracklog tracklog = new Tracklog();
                tracklog.Identifier = (string)l.Attribute("Identifier");
                foreach (XElement t in l.Elements("Trackpoint"))
                {
                    Trackpoint trackpoint = new Trackpoint();
                    trackpoint.Name = (string)t.Attribute("Name");
                    trackpoint.Latitude = (double)t.Attribute("Latitude");
                    trackpoint.Longitude = (double)t.Attribute("Longitude");
                    trackpoint.Altitude = (float)t.Attribute("Altitude");
                    tracklog.Trackpoints.Add(trackpoint);
                }
                tracklogs.Add(tracklog);
            }
            return tracklogs;
        }

        /// <summary>
        /// A text attribute, left out when the text is null so that it reads back as null.
        /// </summary>
        private static XAttribute Attribute(string name, string value)
        {
            return value == null ? null : new XAttribute(name, value);
        }

        private XElement Load()
        {
            string file = MemoryFile;
            if (!File.Exists(file))
            {
                return new XElement("Memory", new XAttribute("Product", this.productName));
            }
            return XElement.Load(file);
        }

        private void Save(XElement memory)
        {
            string file = MemoryFile;
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            memory.Save(file);
        }
    }

    public class GarminDevice : DeviceBase
    {
        public GarminDevice() : base("Garmin", "Garmin GPS (device stand-in)")
        {
        }
    }

    public class MagellanDevice : DeviceBase
    {
        public MagellanDevice() : base("Magellan", "Magellan GPS (device stand-in)")
        {
        }
    }
}
