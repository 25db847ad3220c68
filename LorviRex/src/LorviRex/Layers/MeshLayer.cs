using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Xml;

using TALVIDEX.Common.Localiser;
using TALVIDEX.Common.Render;

using Point = TALVIDEX.Common.GIS.Objects.Point;

namespace LorviRex.Layers
{
    /// <summary>
    /// A 3D heightmap: the Delaunay triangulation (on easting and northing) of the layer's points,
    /// drawn at their altitudes and coloured by height from the lowest to the highest point. The
    /// triangles follow from the points, so only the points are saved; they are made again when
    /// the points change other than by moving the whole layer.
    /// </summary>
    public class MeshLayer : AnchoredLayer
    {
        /// <summary>
        /// Most vertices in one render group (indices are 16-bit).
        /// </summary>
        private const int GROUP_VERTICES = 30000;

        private List<int[]> triangles = new List<int[]>();
        private bool trianglesValid = true;

        public MeshLayer(DeviceInfo dinfo) : base(dinfo)
        {
            Name = Localisation.frmMain_Heightmap;
        }

        public override Layer.Type LayerType
        {
            get { return Layer.Type.MeshLayer; }
        }

        public override string XMLDocName
        {
            get { return "MeshLayer"; }
        }

        protected override void PointsChanged()
        {
            trianglesValid = false;
        }

        /// <summary>
        /// The triangles as indices of the points (none with fewer than three points).
        /// </summary>
        private List<int[]> Triangles
        {
            get
            {
                if (!trianglesValid)
                {
                    triangles = new List<int[]>();
                    if (points.Count >= 3)
                    {
                        List<global::Triangulator.Geometry.Point> vertices = new List<global::Triangulator.Geometry.Point>(points.Count);
                        foreach (Point pt in points)
                            vertices.Add(new global::Triangulator.Geometry.Point(pt.Easting, pt.Northing));
                        foreach (global::Triangulator.Geometry.Triangle t in global::Triangulator.Delauney.Triangulate(vertices))
                            triangles.Add(new[] { t.p1, t.p2, t.p3 });
                    }
                    trianglesValid = true;
                }
                return triangles;
            }
        }

        public int TriangleCount
        {
            get { return Triangles.Count; }
        }

        /// <summary>
        /// The indices of the triangle's three points.
        /// </summary>
        public int[] GetTriangle(int index)
        {
            return Triangles[index];
        }

        /// <summary>
        /// Three vertices per triangle, coloured through ColorHeatMap by height above the lowest
        /// point.
        /// </summary>
        protected override List<RenderGroup> BuildGroups()
        {
            List<RenderGroup> groups = new List<RenderGroup>();
            if (Triangles.Count == 0)
                return groups;
            double min = double.MaxValue, max = double.MinValue;
            foreach (Point pt in points)
            {
                min = Math.Min(min, pt.Altitude);
                max = Math.Max(max, pt.Altitude);
            }
            ColorHeatMap heat = new ColorHeatMap();
            RenderGroup g = null;
            foreach (int[] t in Triangles)
            {
                if (g == null || g.colVertices.Count + 3 > GROUP_VERTICES)
                {
                    g = new RenderGroup();
                    groups.Add(g);
                }
                foreach (int i in t)
                {
                    Point pt = points[i];
                    Color c = heat.GetColorForValue(pt.Altitude - min, max - min);
                    g.indices.Add((short)g.colVertices.Count);
                    g.colVertices.Add(Vertex(pt.Easting, pt.Northing, pt.Altitude, c));
                }
            }
            return groups;
        }

        /// <summary>
        /// True inside any triangle (seen from above).
        /// </summary>
        public override bool Select(double X, double Y, double Z)
        {
            foreach (int[] t in Triangles)
            {
                double d1 = Side(X, Y, points[t[0]], points[t[1]]);
                double d2 = Side(X, Y, points[t[1]], points[t[2]]);
                double d3 = Side(X, Y, points[t[2]], points[t[0]]);
                if ((d1 >= 0 && d2 >= 0 && d3 >= 0) || (d1 <= 0 && d2 <= 0 && d3 <= 0))
                    return true;
            }
            return false;
        }

        private static double Side(double x, double y, Point a, Point b)
        {
            return (b.Easting - a.Easting) * (y - a.Northing) - (b.Northing - a.Northing) * (x - a.Easting);
        }

        /// <summary>
        /// A mesh keeps nothing but its points.
        /// </summary>
        protected override void AppendProperties(XmlDocument doc, XmlElement element)
        {
        }

        protected override void LoadProperties(XmlNode node)
        {
        }

        protected override void AddSqlColumns(Dictionary<string, object> columns)
        {
        }

        protected override void LoadSqlColumns(DataRow rw)
        {
        }
    }
}
