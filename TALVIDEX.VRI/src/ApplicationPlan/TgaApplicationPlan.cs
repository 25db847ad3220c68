using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Xml;
using TALVIDEX.Common;
using TALVIDEX.Common.GIS;
using TALVIDEX.Units;
using Point = TALVIDEX.Common.GIS.Objects.Point;

namespace TALVIDEX.VRI.ApplicationPlan
{
    /// <summary>
    /// A plan held in a folder as &lt;folder&gt;\&lt;folder&gt;.xml beside a georeferenced TGA rate
    /// map. The XML is laid out as Irrigator.writeOldXML writes it: the root vriData holds
    /// machineData/applicationType, coordinateSystem (the map's grid) and applicationMapFile (the
    /// map's file name in the folder). Map values are depths, or percentages in a percent-based
    /// plan; -1 means ignore and -10 avoid.
    /// </summary>
    public class TgaApplicationPlan : BaseApplicationPlan
    {
        public CoordinateSystem coordinateSystem;

        private FileInfo planFile;
        private FileInfo mapFile;
        private ApplicationType applicationType = ApplicationType.FullVRI;
        private TgaApplicationMap map;
        private bool isLoaded;

        // Read from the map on Load: size in pixels, top-left corner, ground sample distance,
        // largest value, and the preview image.
        private int width, height;
        private double originEasting, originNorthing, gsd;
        private double maxDepth;
        private Bitmap previewImage;
        public Bitmap scaleImage;

        Font scaleFont = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold);

        /// <summary>
        /// Reads the plan's XML; the map itself is read by Load.
        /// </summary>
        public TgaApplicationPlan(FileInfo planXml)
        {
            this.planFile = planXml;
            this.directory = planXml.Directory;

            try
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(planXml.FullName);
                XmlNode root = doc.SelectSingleNode("vriData");

                XmlNode n = root.SelectSingleNode("coordinateSystem");
                if (n != null)
                {
                    coordinateSystem = new CoordinateSystem(n);
                }
                n = root.SelectSingleNode("machineData/applicationType");
                if (n != null)
                {
                    applicationType = (ApplicationType)Enum.Parse(typeof(ApplicationType), n.InnerText);
                }
                n = root.SelectSingleNode("applicationMapFile");
                if (n != null)
                {
                    mapFile = new FileInfo(directory.FullName + Path.DirectorySeparatorChar + n.InnerText);
                }
            }
            catch (Exception ex)
            {
                Logger.Add("Exception reading tga plan " + planXml.FullName + ": " + ex.Message, LoggingTraceListener.LogLevel.Serious);
            }
        }

        #region Overridden Methods

        public override bool IsValid
        {
            get
            {
                return base.IsValid && planFile.Exists && coordinateSystem != null && mapFile != null && mapFile.Exists;
            }
        }

        /// <summary>
        /// Centre of the map, with its latitude and longitude.
        /// </summary>
        public override Point CentralPoint
        {
            get
            {
                if (isLoaded)
                {
                    Point p = map.ImageCentre;
                    coordinateSystem.RecalcLatLonWGS84(p);
                    return p;
                }
                return new Point();
            }
        }

        /// <summary>
        /// Reads the map's header and every value once, for the largest value and the preview.
        /// </summary>
        public override bool Load()
        {
            isLoaded = false;
            if (!IsValid)
            {
                return false;
            }
            try
            {
                map = new TgaApplicationMap(mapFile.FullName);
                if (map.ImageLocation == "")
                {
                    return false;
                }

                using (BinaryReader br = new BinaryReader(File.Open(mapFile.FullName, FileMode.Open, FileAccess.Read, FileShare.Read)))
                {
                    byte idLength = br.ReadByte();
                    br.BaseStream.Position = 12;
                    width = br.ReadUInt16();
                    height = br.ReadUInt16();
                    br.BaseStream.Position = 18;
                    string[] id = System.Text.Encoding.ASCII.GetString(br.ReadBytes(idLength)).Split(',');
                    originEasting = Double.Parse(id[0], CultureInfo.InvariantCulture);
                    originNorthing = Double.Parse(id[1], CultureInfo.InvariantCulture);
                    gsd = Double.Parse(id[2], CultureInfo.InvariantCulture);

                    halfFloat hf = new halfFloat();
                    float[] values = new float[width * height];
                    maxDepth = 0;
                    for (int i = 0; i < values.Length; i++)
                    {
                        hf.Value = br.ReadUInt16();
                        values[i] = hf.toFloat();
                        if (values[i] > maxDepth)
                        {
                            maxDepth = values[i];
                        }
                    }

                    previewImage = new Bitmap(width, height);
                    for (int y = 0; y < height; y++)
                    {
                        for (int x = 0; x < width; x++)
                        {
                            previewImage.SetPixel(x, y, ValueColour(values[y * width + x]));
                        }
                    }
                }
                isLoaded = true;
            }
            catch (Exception ex)
            {
                Logger.Add("Exception loading tga plan: " + ex.Message, LoggingTraceListener.LogLevel.Serious);
            }
            return isLoaded;
        }

        public override void UnLoad()
        {
            isLoaded = false;
            map = null;
            if (previewImage != null)
                previewImage.Dispose();
            previewImage = null;
            if (scaleImage != null)
                scaleImage.Dispose();
            scaleImage = null;
        }

        public override double[] GetDepth(List<Point> pts)
        {
            if (!isLoaded)
            {
                return new double[pts.Count];
            }
            return map.GetValue(pts.ToArray());
        }

        public override double GetDepth(Point pt)
        {
            if (!isLoaded)
            {
                return 0;
            }
            return map.GetValue(pt);
        }

        /// <summary>
        /// A map has no named areas, so every point has the plan's name.
        /// </summary>
        public override string GetName(Point pt)
        {
            return this.Name;
        }

        /// <summary>
        /// The folder zipped, with the first byte 'R' as in JsonApplicationPlan.
        /// </summary>
        public override byte[] GetBytesPackaged()
        {
            MemoryStream ms = Utilities.ZipDirectoryToStream(this.directory, "", new string[] { "sync", "sync2", "deleted" }, false);
            byte[] planFileBytes = ms.ToArray();
            ms.Close();
            planFileBytes[0] = (byte)'R';
            return planFileBytes;
        }

        public override ApplicationType ApplicationType
        {
            get
            {
                return applicationType;
            }
            set
            {
                applicationType = value;
            }
        }

        /// <summary>
        /// The largest value in the map once loaded, else 0.
        /// </summary>
        public override double MaxDepth
        {
            get
            {
                return isLoaded ? maxDepth : 0;
            }
        }

        public override void DrawPreview(Graphics g, Size drawArea, PointF centreCanvas, double scale, Point centreCoordinate, UnitConverter.Units units)
        {
            if (isLoaded)
            {
                float left = (float)((originEasting - centreCoordinate.Easting) * scale) + centreCanvas.X;
                // Canvas Y grows downward, so the northing is subtracted the other way.
                float top = (float)((centreCoordinate.Northing - originNorthing) * scale) + centreCanvas.Y;
                g.DrawImage(previewImage, left, top, (float)(width * gsd * scale), (float)(height * gsd * scale));
            }
        }

        public override void DrawScale(Graphics g, Size drawArea, PointF centreCanvas, double scale, Point centreCoordinate, UnitConverter.Units units)
        {
            if (isLoaded)
            {
                int canvasScaleHeight = Math.Min(drawArea.Height - 100, 400);
                if (canvasScaleHeight < 2)
                    return;
                if (scaleImage == null || scaleImage.Height != canvasScaleHeight)
                {
                    scaleImage = new Bitmap(15, canvasScaleHeight);
                    for (int j = 0; j < canvasScaleHeight; j++)
                    {
                        Color color = Colours.GetBlendedColor((j * 100d) / (canvasScaleHeight - 1));
                        for (int i = 0; i < 15; i++)
                        {
                            scaleImage.SetPixel(i, j, color);
                        }
                    }
                }

                g.FillRectangle(Brushes.White, 0, 35, scaleImage.Width + 60, scaleImage.Height + 30);
                g.DrawImage(scaleImage, 0, 50);
                for (int k = 0; k <= 4; k++)
                {
                    string label;
                    if (applicationType == ApplicationType.VRI_Percent_Based)
                        label = (k * 25) + "%";
                    else
                        label = units.getUserValueString(UnitConverter.UnitType.DEPTH, MaxDepth * k / 4, 2);
                    g.DrawString(label, scaleFont, Brushes.Black, 18, canvasScaleHeight * k / 4 + 50 - 9);
                }
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Red for avoid, light grey for ignore, else the blended colour of the value (a
        /// percentage, or a share of the largest depth).
        /// </summary>
        private Color ValueColour(double v)
        {
            if (v == Constants.SpecialRates.Avoid)
                return Color.Red;
            if (Math.Round(v) == Constants.SpecialRates.Ignore)
                return Color.LightGray;
            if (applicationType == ApplicationType.VRI_Percent_Based)
                return Colours.GetBlendedColor(v);
            return Colours.GetBlendedColor(maxDepth > 0 ? v / maxDepth * 100 : 0);
        }

        #endregion
    }
}
