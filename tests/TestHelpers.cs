using System;
using System.Data.SQLite;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Xml;
using LorviRex;
using LorviRex.Layers;
using LorviRex.SQL;
using TALVIDEX.Common.GIS;
using TALVIDEX.VRI;
using Xunit;
using GisPoint = TALVIDEX.Common.GIS.Objects.Point;
using Node = TALVIDEX.VRI.Node;

namespace Tests
{
    // The tests' shared helpers (the window harness is MainFormHarness).
    internal static class TestHelpers
    {
        /// <summary>
        /// True once the condition holds within seconds (a refused or broken connection, or a
        /// request that timed out, counts as not yet).
        /// </summary>
        public static bool WaitFor(Func<bool> condition, int seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
            {
                try
                {
                    if (condition())
                        return true;
                }
                catch (Exception e) when (e is IOException || e is SocketException || e is TimeoutException)
                {
                }
                Thread.Sleep(100);
            }
            return false;
        }

        // A TCP port on 127.0.0.1 that nothing listens on.
        public static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public static string NewTempDir()
        {
            string dir = Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            return dir;
        }

        // The project file as frmMain's SaveProjectToXml builds it and LoadProjectFromXml reads it.
        public static XmlDocument SaveProject(DeviceInfo di, FarmLayer farm)
        {
            XmlDocument doc = new XmlDocument();
            XmlElement project = doc.CreateElement("talvidexProject");
            di.AppendToXmlDoc(doc, project);
            doc.AppendChild(project);
            XmlElement child = doc.CreateElement("child");
            child.AppendChild(farm.GetXmlElement(doc));
            project.AppendChild(child);
            return doc;
        }

        // A project on NZTM with its centre in Canterbury.
        public static DeviceInfo CanterburyProject(DeviceInfo di, out GisPoint centre)
        {
            di.coordSystem = new CoordinateSystem(GpsToolsNET.Datum.WGS_84, GpsToolsNET.Grid.NZTM, "");
            centre = new GisPoint { Latitude = -43.5, Longitude = 172.5 };
            di.coordSystem.CalculateEastNorth(centre);
            return di;
        }

        // A 100 m pivot with A at centre (two spans, a sprinkler at 25 and 75 m) and the east half
        // of its circle (a 200 x 400 m rectangle from the centre eastwards) in the application
        // layer at rate.
        public static void MakePivot(IrrigatorLayer layer, Irrigator ir, GisPoint centre, double rate)
        {
            ir.Type = IrrigatorType.Pivot;
            ir.OldApplicationType = ApplicationType.VRI_Percent_Based;
            ir.spans.Add(new Span { DistanceFromA = 50 });
            ir.spans.Add(new Span { DistanceFromA = 100 });
            foreach (double x in new[] { 25.0, 75.0 })
            {
                Node n = new Node();
                n.DistanceFromA = x;
                SprinklerGroup g = new SprinklerGroup();
                g.Add(new SprinklerGeneric { XOffset = x, SprayRadius = 3, FlowRate = 2 });
                n.sprinklerGroups.Add(g);
                ir.nodes.Add(n);
            }
            ir.runtime.currentAPosition = new GisPoint(centre.Easting, centre.Northing);
            layer.ApplicationLayer.Add(new[] { new GisPoint(centre.Easting, centre.Northing - 200), new GisPoint(centre.Easting + 200, centre.Northing - 200),
                new GisPoint(centre.Easting + 200, centre.Northing + 200), new GisPoint(centre.Easting, centre.Northing + 200) });
            layer.ApplicationLayer.GetPolygon(0).dValue = rate;
            layer.ApplicationLayer.GetPolygon(0).name = "east";
        }

        // That pivot in a layer of its own Canterbury project.
        public static IrrigatorLayer PivotLayer(double rate, out GisPoint centre)
        {
            DeviceInfo di = CanterburyProject(new DeviceInfo(null), out centre);
            IrrigatorLayer layer = new IrrigatorLayer(di);
            Irrigator ir = new Irrigator(new CoordinateSystem(di.coordSystem.Datum, di.coordSystem.Grid, di.coordSystem.Zone));
            layer.Add(ir);
            MakePivot(layer, ir, centre, rate);
            return layer;
        }

        // The value of the layer's last calculated map (the cells its previews paint, in the
        // plan's grid) at a point east and north of the centre, in metres of the project's grid;
        // NaN where nothing passed.
        public static double MapRate(IrrigatorLayer layer, GisPoint centre, double east, double north)
        {
            IrrigatorLayer.ApplicationMap map = layer.applicationMap;
            GisPoint p = Functions.recalcLatLonWGS84(new GisPoint(centre.Easting + east, centre.Northing + north), layer.di.coordSystem, layer.di.version);
            map.coordinateSystem.CalculateEastNorth(p);
            int c = (int)Math.Floor((p.Easting - map.west) / map.cellSize), r = (int)Math.Floor((map.north - p.Northing) / map.cellSize);
            return c >= 0 && r >= 0 && c < map.rates.GetLength(0) && r < map.rates.GetLength(1) ? map.rates[c, r] : double.NaN;
        }
    }

    /// <summary>
    /// A new working database, made and opened as frmMain's OpenWorkingDatabase does; closed and
    /// deleted by Dispose.
    /// </summary>
    internal sealed class WorkingDatabase : IDisposable
    {
        public readonly SQLiteConnection Connection = new SQLiteConnection();
        private readonly string path = Path.Combine(Path.GetTempPath(), "lrx" + Guid.NewGuid().ToString("N") + ".db");

        public WorkingDatabase()
        {
            Assert.True(mapSQL.createDB(path));
            Connection.ConnectionString = "Data Source=" + path + ";Version=3;";
            Assert.True(mapSQL.OpenDatabase(Connection));
        }

        public void Dispose()
        {
            Connection.Close();
            File.Delete(path);
        }
    }
}
