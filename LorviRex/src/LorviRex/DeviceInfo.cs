using System;
using System.Drawing;
using System.Globalization;
using System.Xml;
using System.Data.SQLite;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using TALVIDEX.Common.GIS;
using TALVIDEX.Units;
using GpsToolsNET;

namespace LorviRex
{
    /// <summary>
    /// The state every layer shares with the main window: the view (translation, zoom distance and
    /// rotation, the matrices of the last paint and the viewport), the device drawn on, the
    /// project's coordinate system, units and file, and the licence level.
    /// The map is drawn in world coordinates relative to (centreX, centreY): a map point (E, N, alt)
    /// is placed at (E - centreX, N - centreY, alt), and the view translation trX/trY is in those
    /// coordinates, so with no rotation the screen centre shows (centreX - trX, centreY - trY).
    /// </summary>
    public class DeviceInfo
    {
        // View state; the paint builds viewTrans from these.
        public double trX = 0;
        public double trY = 0;
        /// <summary>
        /// Distance of the camera from the map plane, in map units.
        /// </summary>
        public double zoom = 1000;
        public double yaw = 0;
        public double pitch = 0;
        public double roll = 0;
        public double centreX = 0;
        public double centreY = 0;

        public Device device;
        public Matrix worldTrans = Matrix.Identity;
        public Matrix viewTrans = Matrix.Identity;
        /// <summary>
        /// The projection frmMain sets on each device reset (45 degree field of view, near 1,
        /// far 2000000); square until the first reset gives the panel's aspect.
        /// </summary>
        public Matrix projTrans = Matrix.PerspectiveFovLH((float)(Math.PI / 4.0), 1f, 1f, 2000000f);
        /// <summary>
        /// The panel area drawn on, in pixels.
        /// </summary>
        public Rectangle view = new Rectangle(0, 0, 1, 1);

        public CoordinateSystem coordSystem = new CoordinateSystem(Datum.WGS_84, Grid.BRITISH_GRID, "");
        public UnitConverter.Units units = new UnitConverter.Units();
        /// <summary>
        /// Version of the project's data: 0 for data from before the NZGD1949 correction
        /// (Functions.projectToGrid / recalcLatLonWGS84 apply it only when non-zero).
        /// </summary>
        public double version = 1;

        public string currentFile = "";
        /// <summary>
        /// The open working database (SQL/MapSQL.cs schema) the layers save to with SaveSQL and
        /// read from with LoadSQL; null while none is open.
        /// </summary>
        public SQLiteConnection workingConnection = null;
        public bool modified = false;
        public bool isPrinting = false;
        public bool cornerArmEnabled = false;

        /// <summary>
        /// Licence level (0 unregistered); nothing here raises it.
        /// </summary>
        public int regLevel { get; private set; }

        /// <summary>
        /// True unless the program is licensed. No licensing code sets it, so it stays true.
        /// </summary>
        public bool demo { get; private set; }

        private decimal lastID = 0;

        public DeviceInfo(Device dev)
        {
            device = dev;
            regLevel = 0;
            demo = true;
        }

        /// <summary>
        /// A new layer ID, one more than the last one given or loaded with the project.
        /// </summary>
        public decimal GetUniqueID()
        {
            lastID++;
            return lastID;
        }

        /// <summary>
        /// Screen pixel (x, y in the panel) to map coordinates, in place: the pixel is unprojected
        /// at the near and far planes through the projection, view and world matrices of the last
        /// paint, and the ray between them is cut with the map plane (world z = 0).
        /// </summary>
        public void DisplayToCoord(ref double x, ref double y)
        {
            Viewport vp = new Viewport();
            vp.X = view.X;
            vp.Y = view.Y;
            vp.Width = view.Width;
            vp.Height = view.Height;
            vp.MinZ = 0f;
            vp.MaxZ = 1f;

            Vector3 near = Vector3.Unproject(new Vector3((float)x, (float)y, 0f), vp, projTrans, viewTrans, worldTrans);
            Vector3 far = Vector3.Unproject(new Vector3((float)x, (float)y, 1f), vp, projTrans, viewTrans, worldTrans);

            double t = (double)near.Z / ((double)near.Z - (double)far.Z);
            x = near.X + t * ((double)far.X - near.X) + centreX;
            y = near.Y + t * ((double)far.Y - near.Y) + centreY;
        }

        /// <summary>
        /// Width of map seen across the view, looking straight down from the zoom distance.
        /// </summary>
        public double ZoomToWidth(double z)
        {
            return 2.0 * z / projTrans.M11;
        }

        /// <summary>
        /// Height of map seen across the view, looking straight down from the zoom distance.
        /// </summary>
        public double ZoomToHeight(double z)
        {
            return 2.0 * z / projTrans.M22;
        }

        /// <summary>
        /// Zoom distance at which the view is the given width of map across.
        /// </summary>
        public double WidthToZoom(double width)
        {
            return width * projTrans.M11 / 2.0;
        }

        /// <summary>
        /// A value in system units as text in the user's unit (see UnitConverter.Units).
        /// </summary>
        public string getUserValueString(UnitConverter.UnitType type, double systemValue, int decimals)
        {
            return units.getUserValueString(type, systemValue, decimals);
        }

        public double getSystemValue(UnitConverter.UnitType type, double userValue)
        {
            return units.getSystemValue(type, userValue);
        }

        /// <summary>
        /// Writes a "deviceInfo" element under parent: the view, the coordinate system, the data
        /// version and the last layer ID given.
        /// </summary>
        public void AppendToXmlDoc(XmlDocument doc, XmlElement parent)
        {
            XmlElement ourElement = doc.CreateElement("deviceInfo");

            AppendValue(doc, ourElement, "trX", trX);
            AppendValue(doc, ourElement, "trY", trY);
            AppendValue(doc, ourElement, "zoom", zoom);
            AppendValue(doc, ourElement, "yaw", yaw);
            AppendValue(doc, ourElement, "pitch", pitch);
            AppendValue(doc, ourElement, "roll", roll);
            AppendValue(doc, ourElement, "centreX", centreX);
            AppendValue(doc, ourElement, "centreY", centreY);
            AppendValue(doc, ourElement, "version", version);

            XmlElement element = doc.CreateElement("lastID");
            element.InnerText = lastID.ToString(CultureInfo.InvariantCulture);
            ourElement.AppendChild(element);

            element = doc.CreateElement("coordSystem");
            coordSystem.AppendData(doc, element);
            ourElement.AppendChild(element);

            parent.AppendChild(ourElement);
        }

        /// <summary>
        /// Reads what AppendToXmlDoc wrote, from the project node holding the "deviceInfo" element.
        /// A missing value keeps the current one, except the version: data saved without one is
        /// from before it was kept (0).
        /// </summary>
        public void LoadFromXML(XmlNode node)
        {
            XmlNode ourNode = node.SelectSingleNode("deviceInfo");
            if (ourNode == null)
                return;

            LoadValue(ourNode, "trX", ref trX);
            LoadValue(ourNode, "trY", ref trY);
            LoadValue(ourNode, "zoom", ref zoom);
            LoadValue(ourNode, "yaw", ref yaw);
            LoadValue(ourNode, "pitch", ref pitch);
            LoadValue(ourNode, "roll", ref roll);
            LoadValue(ourNode, "centreX", ref centreX);
            LoadValue(ourNode, "centreY", ref centreY);
            version = 0;
            LoadValue(ourNode, "version", ref version);

            XmlNode element = ourNode.SelectSingleNode("lastID");
            if (element != null)
                lastID = Math.Max(lastID, decimal.Parse(element.InnerText, CultureInfo.InvariantCulture));

            element = ourNode.SelectSingleNode("coordSystem");
            if (element != null)
                coordSystem = new CoordinateSystem(element);
        }

        private static void AppendValue(XmlDocument doc, XmlElement parent, string name, double value)
        {
            XmlElement element = doc.CreateElement(name);
            element.InnerText = value.ToString("R", CultureInfo.InvariantCulture);
            parent.AppendChild(element);
        }

        private static void LoadValue(XmlNode node, string name, ref double target)
        {
            XmlNode element = node.SelectSingleNode(name);
            if (element != null)
                target = double.Parse(element.InnerText, CultureInfo.InvariantCulture);
        }
    }
}
