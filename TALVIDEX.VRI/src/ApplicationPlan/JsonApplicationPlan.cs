/*
 * Represents an irrigation application plan read from a plan.geojson file in a directory. Load
 * parses the file, works out an MGA grid and zone from the plan's centre, and converts every
 * polygon into grid eastings and northings. Those grid coordinates are then used for depth
 * lookups, naming and drawing. SaveToDisk converts the coordinates back to latitude and longitude
 * only while it serialises, then restores grid coordinates. GetDepth results are memoised per
 * whole-metre cell in a dictionary, which UnLoad and Reset clear. DrawPreview fills each polygon
 * with a colour for its rate, and DrawScale draws a matching cached gradient legend.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using Newtonsoft.Json;
using TALVIDEX.Common;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.GIS.GeoJSON;
using TALVIDEX.Common.GIS.Objects;
using Point = TALVIDEX.Common.GIS.Objects.Point;
using TALVIDEX.Units;


namespace TALVIDEX.VRI.ApplicationPlan
{
    [DataContract]
    public class JsonApplicationPlan : BaseApplicationPlan
    {
        [DataMember]
        public JsonPlanFeatureCollection plan;
        /// <summary>
        /// Found once in the constructor; IsValid depends only on this, so a file added to the
        /// directory later is not reflected.
        /// </summary>
        private FileInfo planFile;
        /// <summary>
        /// Created by Load and used afterwards by CentralPoint and SaveToDisk, so those need a
        /// successful Load first.
        /// </summary>
        private CoordinateSystem coordinateSystem;
        private bool isLoaded;
        
        /// <summary>
        /// Cached legend gradient; DrawScale rebuilds it only when its height no longer matches,
        /// and UnLoad disposes it.
        /// </summary>
        public Bitmap scaleImage;
        /// <summary>
        /// Memo of GetDepth results keyed by a packed whole-metre easting/northing; it must be
        /// cleared whenever plan contents change, as Reset and UnLoad do.
        /// </summary>
        private Dictionary<long, double> depths = new Dictionary<long, double>();

        Font scaleFont = new Font(FontFamily.GenericSansSerif, 10, FontStyle.Bold);

        public JsonApplicationPlan(DirectoryInfo dir)
        {
            this.directory = dir;
            if(directory != null)
            {
                // Looks only in the top level of the directory; a null directory leaves planFile
                // null, so IsValid reports false.
                planFile = directory.GetFiles("plan.geojson", SearchOption.TopDirectoryOnly).FirstOrDefault();                
            }
            
            coordinateSystem = null;
        }

        public string ToGeoJSON()
        {
            JsonSerializerSettings jss = new JsonSerializerSettings();
            // Camel-case names with nulls included, the same settings SaveToDisk writes with; plan
            // is in grid coordinates here after Load, not latitude and longitude.
            jss.ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver();
            jss.NullValueHandling = NullValueHandling.Include;
            return JsonConvert.SerializeObject(plan, Newtonsoft.Json.Formatting.None, jss);
        }

        public override string Name
        {
            get
            {
                return directory.Name;
            }
        }

        public override bool IsValid
        {
            get
            {
                if (planFile != null)
                    return true;
                else
                    return false;
            }
        }

        public override Point CentralPoint
        {
            get
            {
                if (isLoaded)
                {
                    // convert to lat long
                    Point p = plan.bounds.centre;                    
                    // After Load, plan bounds are in grid units, so the centre is converted to
                    // WGS84 latitude and longitude before it is returned.
                    coordinateSystem.RecalcLatLonWGS84(p);
                    return p;
                }
                else
                    return new Point();
            }
        }

        public override bool Load()
        {
            FileInfo file = directory.GetFiles("plan.geojson", SearchOption.TopDirectoryOnly).FirstOrDefault();
            if (file != null)
            {
                try
                {
                    using (StreamReader sr = new StreamReader(file.FullName))
                    {
                        string json = sr.ReadToEnd();
                        // Returns an empty Point when nothing is loaded.
                        sr.Close();

                        JsonSerializerSettings jss = new JsonSerializerSettings();
                        jss.NullValueHandling = NullValueHandling.Ignore;
                        plan = new JsonPlanFeatureCollection();
                        // Fills a fresh collection so a failed parse does not mix with features
                        // from an earlier plan; nulls in the file leave the default values in
                        // place.
                        JsonConvert.PopulateObject(json, plan, jss);
                        // The first bounds pass runs on the coordinates as read from the file, to
                        // find a centre for choosing the grid.
                        plan.UpdateBounds();
                        coordinateSystem = new CoordinateSystem(GpsToolsNET.Datum.GDA94, GpsToolsNET.Grid.MGA, "1");
                        Point p = plan.bounds.centre;
                        coordinateSystem.RecalcLatLonWGS84(p);
                        // A positive centre latitude selects MGA, otherwise MGAS; the zone is then
                        // derived from the centre's easting under that grid.
                        if (p.Latitude > 0)
                            coordinateSystem.Grid = GpsToolsNET.Grid.MGA;
                        else
                            coordinateSystem.Grid = GpsToolsNET.Grid.MGAS;
                        coordinateSystem.Datum = GpsToolsNET.Datum.GDA94;
                        coordinateSystem.Zone = Functions.getZone(plan.bounds.centre.Easting, coordinateSystem);
                        plan.ConvertToEastingNorthing(coordinateSystem);
                        // Bounds are recomputed after conversion so that bounds, CentralPoint and
                        // drawing all work in grid units.
                        plan.UpdateBounds();                        
                    }
                    isLoaded = true;
                }
                catch (Exception ex)
                {
                    Logger.Add("Exception loading json plan: " + ex.Message, LoggingTraceListener.LogLevel.Serious);
                    // Failure is logged and reported through the return value rather than thrown;
                    // a missing file also returns the current isLoaded unchanged.
                    isLoaded = false;
                }
            }

            return isLoaded;
        }

        public override void UnLoad()
        {
            isLoaded = false;
            plan = null;
            if(scaleImage != null)
                scaleImage.Dispose();
            scaleImage = null;
            // Clearing the memo matters because a later Load may place different polygons at the
            // same cells.
            depths.Clear();
        }

        public void Reset()
        {
            depths.Clear();
            // Needs a loaded plan, since it dereferences plan directly.
            CalculateMaxApplicationDepth();
        }

        public bool SaveToDisk()
        {
            try
            {
                FileInfo file = new FileInfo(directory.FullName + "//plan.geojson");
                if (!file.Directory.Exists)
                    directory.Create();

                // save to disk
                plan.ConvertToLatLong(coordinateSystem);
                string json = JsonConvert.SerializeObject(plan, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings { ContractResolver = new Newtonsoft.Json.Serialization.CamelCasePropertyNamesContractResolver(), NullValueHandling = NullValueHandling.Include });                
                plan.ConvertToEastingNorthing(coordinateSystem);
                // The JSON is written as ASCII bytes through Utilities.WriteSafelyToFile, without
                // overwriting in place.
                byte[] b = Encoding.ASCII.GetBytes(json);
                if (Utilities.WriteSafelyToFile(file.FullName, b, false))
                {
                    // Clearing sync happens only after a successful write; every failure path
                    // returns false.
                    sync = null;
                    return true;
                }
            }
            catch (Exception ex)
            {
                Logger.Add("Exception Saving Plan to disk: " + this.Name + ". " + ex.Message, LoggingTraceListener.LogLevel.Serious);
            }

            return false;
        }

        public override double[] GetDepth(List<Point> pts)
        {
            // Each point goes through the memoised single-point overload; this local list hides
            // the depths field.
            List<double> depths = new List<double>();            
            foreach (Point p in pts)
            {
                depths.Add(GetDepth(p));
            }
            return depths.ToArray();
        }

        public override double GetDepth(Point pt)
        {
            int easting = (int)Math.Round(pt.Easting, 0);
            int northing = (int)Math.Round(pt.Northing, 0);
            // Signed integers are folded onto non-negative ones: 0, -1, 1, -2 become 0, 1, 2, 3,
            // so both signs get distinct keys.
            long a = easting >= 0 ? 2 * easting : -2 * easting - 1;
            long b = northing >= 0 ? 2 * northing : -2 * northing - 1;
            // Packs the two folded values into a single unique key. Example: easting 3 and
            // northing -2 give a=6 and b=3; a>=b, so id = 36+6+3 = 45. Easting 1 and northing 2
            // give a=2 and b=4, so id = 2+16 = 18.
            long id = a >= b ? a * a + a + b : a + b * b;
            double appdepth = 0;
            if (depths.TryGetValue(id, out appdepth))
                return appdepth;

            // With no plan, 0 is returned and nothing is cached.
            if (plan != null)
            {
                FeatureProperties fp = plan.GetTopFeatureProperties(Math.Round(pt.Easting, 0), Math.Round(pt.Northing, 0));
                if (fp != null)
                {
                    // Exclude zones map to the Avoid special rate, and IgnoreFlow zones map to
                    // Ignore.
                    if (fp.type == PolygonApplicationType.Exclude)
                        appdepth = Constants.SpecialRates.Avoid;
                    else if (fp.type == PolygonApplicationType.IgnoreFlow)
                        appdepth = Constants.SpecialRates.Ignore;
                    else
                    {
                        // For percent-based plans the value is a percentage, not a depth.
                        if (plan.properties.plan_type == ApplicationType.VRI_Percent_Based)
                            appdepth = fp.application_percent;
                        else
                            appdepth = fp.application_depth;                            
                    }
                }
                else
                    appdepth = Constants.SpecialRates.Ignore;

                // Add is safe here because TryGetValue just missed this id.
                depths.Add(id, appdepth);
            }            
            return appdepth;
        }

        public override string GetName(Point pt)
        {
            if (plan != null)
            {
                // Uses the same whole-metre rounding as GetDepth and returns an empty string
                // outside all polygons.
                FeatureProperties fp = plan.GetTopFeatureProperties(Math.Round(pt.Easting, 0), Math.Round(pt.Northing, 0));
                if (fp != null)
                    return fp.name;
            }
            return "";
        }

        public void CalculateMaxApplicationDepth()
        {
            plan.CalculateMaxApplicationDepth();
        }

        public double GetMaxDepth()
        {
            return plan.properties.max_depth;
        }

        public override byte[] GetBytesPackaged()
        {
            // Zips the plan directory while leaving out the sync, sync2 and deleted entries.
            MemoryStream ms = Utilities.ZipDirectoryToStream(this.directory, "", new string[] { "sync", "sync2", "deleted" }, false);
            byte[] planFileBytes =  ms.ToArray();
            ms.Close();            
            // Overwrites the first byte of the zip's standard "PK" signature with 'R'.
            planFileBytes[0] = (byte)'R';
            return planFileBytes;
        }

        #region Overridden Methods

        public override ApplicationType ApplicationType
        {
            get
            {
                // Without a loaded plan this reports FullVRI, and the setter does nothing.
                if (plan != null && plan.properties != null)
                    return plan.properties.plan_type;
                else
                    return ApplicationType.FullVRI;
            }
            set
            {
                if (plan != null && plan.properties != null)
                    plan.properties.plan_type = value;
            }
        }

        public override double MaxDepth
        {
            get
            {
                // Returns 0 when no plan is loaded.
                if (plan != null && plan.properties != null)
                    return plan.properties.max_depth;
                else
                    return 0;
            }
        }
        
        public override void DrawPreview(Graphics g, Size drawArea, PointF centreCanvas, double scale, Point centreCoordinate, UnitConverter.Units units)
        {
            if(isLoaded)
            {
                try
                {  
                    // Features are filled in list order, so a later polygon paints over an earlier
                    // one where they overlap.
                    foreach (Feature f in plan.features)
                    {
                        Color color = Color.White;
                        // determine color
                        if (f.properties.type == PolygonApplicationType.Exclude)
                            color = Color.Red;
                        else if (f.properties.type == PolygonApplicationType.IgnoreFlow)
                            color = Color.LightGray;   
                        else if(this.ApplicationType == ApplicationType.VRI_Percent_Based)                                                
                            color = Colours.GetBlendedColor(f.properties.application_percent);                        
                        else
                            color = Colours.GetBlendedColor((f.properties.application_depth / this.MaxDepth) * 100);   

                        using (Brush b = new SolidBrush(color))
                        {
                            PointF[] points = GetCanvasCoordinates(f.geometry, scale, centreCoordinate, centreCanvas);
                            if (points.Length > 0)
                            {
                                // Polygons that produce no vertices are skipped.
                                g.FillPolygon(b, points);
                            }
                        }                        
                    }
                }
                catch (Exception ex)
                {
                    // Drawing errors are logged at Info level and end the rest of the pass.
                    Logger.Add("Exception drawing preview: " + ex.Message, LoggingTraceListener.LogLevel.Info);
                }                
            }
        }

        public override void DrawScale(Graphics g, Size drawArea, PointF centreCanvas, double scale, Point centreCoordinate, UnitConverter.Units units)
        {
            if(isLoaded)
            {                
                // Legend height is the draw area height less 100, capped at 400; a 300-pixel area
                // gives 200.
                int canvasScaleHeight = Math.Min(drawArea.Height - 100, 400);
                // Below 2 rows the gradient's divisor of canvasScaleHeight - 1 would be 0 or
                // negative, so nothing is drawn.
                if (canvasScaleHeight < 2)
                    return;
                bool regen = false;
                if (scaleImage == null)
                { regen = true; }
                else if (canvasScaleHeight != scaleImage.Height)
                { regen = true; }                
                else if (scaleImage.PixelFormat == System.Drawing.Imaging.PixelFormat.Undefined)
                { regen = true; }

                if (regen)
                {
                    scaleImage = new System.Drawing.Bitmap(15, canvasScaleHeight);
                    for (int j = 0; j < canvasScaleHeight; j++)
                    {
                        // Row 0 maps to 0 and the last row maps to 100, so the top of the legend
                        // matches the 0 label. With 200 rows, row 99 gives about 49.7.
                        Color color = Colours.GetBlendedColor((j * 100d) / (canvasScaleHeight - 1));
                        for (int i = 0; i < 15; i++)
                        {
                            scaleImage.SetPixel(i, j, color);
                        }
                    }
                }

                if (scaleImage != null)
                {
                    // A white backing starts at y 35, 15 pixels above the gradient at y 50,
                    // leaving room for the top label.
                    g.FillRectangle(Brushes.White, 0, 35, scaleImage.Width + 60, scaleImage.Height + 30);
                    g.DrawImage(scaleImage, 0, 50);
                    if (this.ApplicationType == ApplicationType.VRI_Percent_Based)
                    {
                        g.DrawString("0%", scaleFont, Brushes.Black, 18, 41);
                        // Labels sit at 0, 1/4, 1/2, 3/4 and the full legend height below y 50,
                        // raised by 9 pixels; integer division truncates, so 201 rows put the
                        // quarter label at 50 + 50 - 9 = 91.
                        g.DrawString("25%", scaleFont, Brushes.Black, 18, canvasScaleHeight / 4 + 50 - 9);
                        g.DrawString("50%", scaleFont, Brushes.Black, 18, canvasScaleHeight / 2 + 50 - 9);
                        g.DrawString("75%", scaleFont, Brushes.Black, 18, canvasScaleHeight * 3 / 4 + 50 - 9);
                        g.DrawString("100%", scaleFont, Brushes.Black, 18, canvasScaleHeight + 50 - 9);
                    }
                    else
                    {
                        // Depth labels are 0 to MaxDepth in quarters, formatted in the user's
                        // depth units to two places.
                        string zeroString = units.getUserValueString(UnitConverter.UnitType.DEPTH, 0, 2);
                        string s1 = units.getUserValueString(UnitConverter.UnitType.DEPTH, MaxDepth / 4, 2);
                        string s2 = units.getUserValueString(UnitConverter.UnitType.DEPTH, MaxDepth / 2, 2);
                        string s3 = units.getUserValueString(UnitConverter.UnitType.DEPTH, MaxDepth * 3 / 4, 2);
                        string s4 = units.getUserValueString(UnitConverter.UnitType.DEPTH, MaxDepth, 2);
                        g.DrawString(zeroString, scaleFont, Brushes.Black, 18, 41);
                        g.DrawString(s1, scaleFont, Brushes.Black, 18, canvasScaleHeight / 4 + 50 - 9);
                        g.DrawString(s2, scaleFont, Brushes.Black, 18, canvasScaleHeight / 2 + 50 - 9);
                        g.DrawString(s3, scaleFont, Brushes.Black, 18, canvasScaleHeight * 3 / 4 + 50 - 9);
                        g.DrawString(s4, scaleFont, Brushes.Black, 18, canvasScaleHeight + 50 - 9);
                    }
                }                
            }            
        }

        #endregion

        #region Private Methods

        private PointF[] GetCanvasCoordinates(FeatureGeometry geometry, double scale, Point centreCoordinate, PointF centreCanvas)
        {
            // Only the first ring ([0, …]) of each polygon is read.
            int count = geometry.coordinates.GetLength(1);

            List<PointF> pts = new List<PointF>();
            // The last position is skipped because a GeoJSON ring repeats its first position as
            // its last.
            for (int i = 0; i < count - 1; i++)
            {
                double easting = geometry.coordinates[0, i, 0];
                double northing = geometry.coordinates[0, i, 1];
                PointF p = new PointF(0, 0);
                p.X = (float)((easting - centreCoordinate.Easting) * scale) + centreCanvas.X;
                // Northing is subtracted the other way round because screen Y grows downwards.
                // Easting 110 with a centre of 100, scale 2 and canvas centre X 50 gives X = 70.
                p.Y = (float)((centreCoordinate.Northing - northing) * scale) + centreCanvas.Y;
                pts.Add(p);
            }
            return pts.ToArray();
        }

        #endregion
    }    
}
