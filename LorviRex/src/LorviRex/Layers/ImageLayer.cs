using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;

using TALVIDEX.Common.Localiser;
using TALVIDEX.Common.Render;

using Point = TALVIDEX.Common.GIS.Objects.Point;

namespace LorviRex.Layers
{
    /// <summary>
    /// A georeferenced picture (aerial photo, scanned plan) drawn over its map rectangle. Its two
    /// points are the picture's north-west and south-east corners, both named with the image
    /// file's path; the picture is drawn as textured quads of at most TileSize pixels each.
    /// </summary>
    public class ImageLayer : AnchoredLayer
    {
        private Size imageSize = Size.Empty;
        private double opacity = 1.0;
        private int tileSize = 1024;

        public ImageLayer(DeviceInfo dinfo) : base(dinfo)
        {
            Name = Localisation.ImageLayer_Image;
        }

        public override Layer.Type LayerType
        {
            get { return Layer.Type.ImageLayer; }
        }

        public override string XMLDocName
        {
            get { return "ImageLayer"; }
        }

        #region Localised Properties

        [GlobalCategory("GCA__General")]
        [GlobalProperty("imageLayer_GPA_FileLocation")]
        [GlobalDescription("imageLayer_GDA_FileLocation")]
        public string FileLocation
        {
            get { return points.Count > 0 ? points[0].name : ""; }
            set
            {
                using (Image img = Image.FromFile(value))
                    imageSize = img.Size;
                foreach (Point pt in points)
                    pt.name = value;
                Changed();
            }
        }

        [GlobalCategory("GCA__General")]
        [GlobalProperty("imageLayer_GPA_ImageSize")]
        [GlobalDescription("imageLayer_GDA_ImageSize")]
        public string ImageSize
        {
            get { return imageSize.Width + " x " + imageSize.Height; }
        }

        [GlobalCategory("GCA_Appearance")]
        [GlobalProperty("imageLayer_GPA_Opacity")]
        [GlobalDescription("imageLayer_GDA_Opacity0010")]
        public double Opacity
        {
            get { return opacity; }
            set
            {
                opacity = Math.Max(0.0, Math.Min(1.0, value));
                Changed();
            }
        }

        [GlobalCategory("GCA_Appearance")]
        [GlobalProperty("imageLayer_GPA_TileSize")]
        [GlobalDescription("imageLayer_GDA_TextureTileSize")]
        public int TileSize
        {
            get { return tileSize; }
            set
            {
                tileSize = Math.Max(1, value);
                Changed();
            }
        }

        #endregion

        /// <summary>
        /// Places the image by its world file. path is the world file (.tfw, .jgw, .jpw; the
        /// image beside it is the .tif/.tiff or .jpg/.jpeg of the same name) or a .tif placed by
        /// a .tfw beside it or else by its own GeoTIFF tags. Letter case in path need not match
        /// the files'. Throws when the world file or image cannot be found or read.
        /// </summary>
        public void loadTFW(string path)
        {
            string worldFile, imageFile;
            string ext = Path.GetExtension(path).ToLower();
            if (ext == ".tif" || ext == ".tiff")
            {
                imageFile = FindFile(path);
                worldFile = FindFile(Path.ChangeExtension(path, ".tfw"));
                if (worldFile == null && imageFile != null)
                {
                    loadGeoTiff(imageFile);
                    return;
                }
            }
            else
            {
                worldFile = FindFile(path);
                string[] imageExts = ext == ".tfw" ? new[] { ".tif", ".tiff" } : new[] { ".jpg", ".jpeg" };
                imageFile = FindFile(Path.ChangeExtension(path, imageExts[0])) ?? FindFile(Path.ChangeExtension(path, imageExts[1]));
            }
            if (worldFile == null || imageFile == null)
                throw new FileNotFoundException(Localisation.ImageLayer_FindImage, path);

            // World file lines: pixel width, two rotation terms, pixel height (negative), then
            // the map position of the centre of the top-left pixel.
            string[] lines = File.ReadAllLines(worldFile);
            double a = double.Parse(lines[0].Trim(), CultureInfo.InvariantCulture);
            double e = double.Parse(lines[3].Trim(), CultureInfo.InvariantCulture);
            double c = double.Parse(lines[4].Trim(), CultureInfo.InvariantCulture);
            double f = double.Parse(lines[5].Trim(), CultureInfo.InvariantCulture);

            using (Image img = Image.FromFile(imageFile))
                imageSize = img.Size;

            double west = c - a / 2, north = f - e / 2;
            points.Clear();
            points.Add(new Point(west, north));
            points.Add(new Point(west + a * imageSize.Width, north + e * imageSize.Height));
            foreach (Point pt in points)
                pt.name = imageFile;
            Changed();
        }

        /// <summary>
        /// Places a GeoTIFF by its tie point and pixel scale.
        /// </summary>
        private void loadGeoTiff(string imageFile)
        {
            GeoTiff tiff = new GeoTiff();
            try
            {
                if (!tiff.Open(imageFile) || !tiff.ReadGeoAttributes() || tiff.TopLeftPoint == null)
                    throw new FileNotFoundException(Localisation.ImageLayer_FindImage, imageFile);
            }
            finally
            {
                tiff.Close();
            }
            using (Image img = Image.FromFile(imageFile))
                imageSize = img.Size;
            Point topLeft = tiff.TopLeftPoint;
            points.Clear();
            points.Add(new Point(topLeft.Easting, topLeft.Northing));
            points.Add(new Point(topLeft.Easting + tiff.ScaleX * imageSize.Width, topLeft.Northing - tiff.ScaleY * imageSize.Height));
            foreach (Point pt in points)
                pt.name = imageFile;
            Changed();
        }

        /// <summary>
        /// The existing file or folder at path, matching each part of it without regard to
        /// letter case; null when there is none.
        /// </summary>
        private static string FindFile(string path)
        {
            path = Path.GetFullPath(path);
            if (File.Exists(path) || Directory.Exists(path))
                return path;
            string parent = Path.GetDirectoryName(path);
            if (parent == null || (parent = FindFile(parent)) == null || !Directory.Exists(parent))
                return null;
            foreach (string entry in Directory.GetFileSystemEntries(parent))
            {
                if (string.Equals(Path.GetFileName(entry), Path.GetFileName(path), StringComparison.OrdinalIgnoreCase))
                    return entry;
            }
            return null;
        }

        /// <summary>
        /// One textured quad per tile of at most TileSize x TileSize pixels, over the tile's part
        /// of the rectangle between the corners.
        /// </summary>
        protected override List<RenderGroup> BuildGroups()
        {
            List<RenderGroup> groups = new List<RenderGroup>();
            if (points.Count < 2 || imageSize.Width <= 0 || imageSize.Height <= 0)
                return groups;
            double west = points[0].Easting, north = points[0].Northing;
            double east = points[1].Easting, south = points[1].Northing;
            for (int py = 0; py < imageSize.Height; py += tileSize)
            {
                for (int px = 0; px < imageSize.Width; px += tileSize)
                {
                    double e1 = west + (east - west) * px / imageSize.Width;
                    double e2 = west + (east - west) * Math.Min(px + tileSize, imageSize.Width) / imageSize.Width;
                    double n1 = north + (south - north) * py / imageSize.Height;
                    double n2 = north + (south - north) * Math.Min(py + tileSize, imageSize.Height) / imageSize.Height;
                    RenderGroup g = new RenderGroup();
                    g.texVertices.Add(new Microsoft.DirectX.Direct3D.CustomVertex.PositionTextured((float)(e1 - di.centreX), (float)(n1 - di.centreY), 0f, 0f, 0f));
                    g.texVertices.Add(new Microsoft.DirectX.Direct3D.CustomVertex.PositionTextured((float)(e2 - di.centreX), (float)(n1 - di.centreY), 0f, 1f, 0f));
                    g.texVertices.Add(new Microsoft.DirectX.Direct3D.CustomVertex.PositionTextured((float)(e2 - di.centreX), (float)(n2 - di.centreY), 0f, 1f, 1f));
                    g.texVertices.Add(new Microsoft.DirectX.Direct3D.CustomVertex.PositionTextured((float)(e1 - di.centreX), (float)(n2 - di.centreY), 0f, 0f, 1f));
                    g.indices.AddRange(new short[] { 0, 1, 2, 0, 2, 3 });
                    groups.Add(g);
                }
            }
            return groups;
        }

        /// <summary>
        /// True inside the image's rectangle.
        /// </summary>
        public override bool Select(double X, double Y, double Z)
        {
            RectangleF r = GetBounds();
            return points.Count >= 2 && X >= r.Left && X <= r.Right && Y >= r.Top && Y <= r.Bottom;
        }

        protected override void AppendProperties(XmlDocument doc, XmlElement element)
        {
            XMLAppend(doc, element, "Opacity", opacity);
            XMLAppendAsString(doc, element, "TileSize", tileSize);
            XMLAppendAsString(doc, element, "ImageWidth", imageSize.Width);
            XMLAppendAsString(doc, element, "ImageHeight", imageSize.Height);
        }

        protected override void LoadProperties(XmlNode node)
        {
            XMLLoad(node, "Opacity", ref opacity);
            string s = null;
            XMLLoadString(node, "TileSize", ref s);
            if (s != null) tileSize = int.Parse(s, CultureInfo.InvariantCulture);
            string w = null, h = null;
            XMLLoadString(node, "ImageWidth", ref w);
            XMLLoadString(node, "ImageHeight", ref h);
            if (w != null && h != null)
                imageSize = new Size(int.Parse(w, CultureInfo.InvariantCulture), int.Parse(h, CultureInfo.InvariantCulture));
        }

        protected override void AddSqlColumns(Dictionary<string, object> columns)
        {
            columns["textured"] = true.ToString();
            columns["opacity"] = opacity;
            columns["style"] = tileSize;
        }

        protected override void LoadSqlColumns(DataRow rw)
        {
            opacity = Convert.ToDouble(rw["opacity"], CultureInfo.InvariantCulture);
            tileSize = Convert.ToInt32(rw["style"], CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The working database keeps no image size, so it is read from the image file; a
        /// missing file leaves the layer without a picture.
        /// </summary>
        public override bool LoadSQL(DataRow rw)
        {
            bool ok = base.LoadSQL(rw);
            if (ok && File.Exists(FileLocation))
            {
                using (Image img = Image.FromFile(FileLocation))
                    imageSize = img.Size;
            }
            return ok;
        }
    }
}
