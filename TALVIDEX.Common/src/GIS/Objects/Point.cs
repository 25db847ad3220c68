using System;
using System.Globalization;
using System.Xml;

namespace TALVIDEX.Common.GIS.Objects
{
    /// <summary>
    /// A map point: grid position (Easting/Northing, metres), WGS84 position (Latitude/Longitude,
    /// degrees) and Altitude (0 means unknown), with scratch fields the callers set for their own
    /// jobs (index = linesCross result flag, dValue = a value carried with the point, ident/preident/
    /// isNorth/isEast = text import, time = time of a GPS fix).
    /// Equality is by reference: lists of points find a point only as the same object.
    /// </summary>
    public class Point
    {
        public double Easting { get; set; }
        public double Northing { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
        public double Altitude { get; set; }

        public double dValue;
        public int index;
        public int ident;
        public int preident;
        public string name;
        public DateTime time;
        public bool isNorth;
        public bool isEast;

        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        public Point()
        {
        }

        public Point(double easting, double northing)
        {
            Easting = easting;
            Northing = northing;
        }

        /// <summary>
        /// A new point with every field copied.
        /// </summary>
        public Point ShallowCopy()
        {
            return (Point)this.MemberwiseClone();
        }

        /// <summary>
        /// Appends the position as child elements of parent; LoadFromXML reads the same names back.
        /// Numbers are written invariant and round-trip exact.
        /// </summary>
        public void AppendToXmlDoc(XmlDocument doc, XmlElement parent)
        {
            XmlElement element;

            element = doc.CreateElement("easting");
            element.InnerText = Easting.ToString("R", CultureInfo.InvariantCulture);
            parent.AppendChild(element);

            element = doc.CreateElement("northing");
            element.InnerText = Northing.ToString("R", CultureInfo.InvariantCulture);
            parent.AppendChild(element);

            element = doc.CreateElement("latitude");
            element.InnerText = Latitude.ToString("R", CultureInfo.InvariantCulture);
            parent.AppendChild(element);

            element = doc.CreateElement("longitude");
            element.InnerText = Longitude.ToString("R", CultureInfo.InvariantCulture);
            parent.AppendChild(element);

            element = doc.CreateElement("altitude");
            element.InnerText = Altitude.ToString("R", CultureInfo.InvariantCulture);
            parent.AppendChild(element);

            if (name != null)
            {
                element = doc.CreateElement("name");
                element.InnerText = name;
                parent.AppendChild(element);
            }
        }

        /// <summary>
        /// Reads the child elements AppendToXmlDoc writes; a missing element keeps the current value.
        /// </summary>
        public void LoadFromXML(XmlNode node)
        {
            XmlNode n;

            n = node.SelectSingleNode("easting");
            if (n != null)
                Easting = Double.Parse(n.InnerText, CultureInfo.InvariantCulture);

            n = node.SelectSingleNode("northing");
            if (n != null)
                Northing = Double.Parse(n.InnerText, CultureInfo.InvariantCulture);

            n = node.SelectSingleNode("latitude");
            if (n != null)
                Latitude = Double.Parse(n.InnerText, CultureInfo.InvariantCulture);

            n = node.SelectSingleNode("longitude");
            if (n != null)
                Longitude = Double.Parse(n.InnerText, CultureInfo.InvariantCulture);

            n = node.SelectSingleNode("altitude");
            if (n != null)
                Altitude = Double.Parse(n.InnerText, CultureInfo.InvariantCulture);

            n = node.SelectSingleNode("name");
            if (n != null)
                name = n.InnerText;
        }
    }
}
