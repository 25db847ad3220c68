/*
 * Holds a datum, grid and zone choice, saves and restores it as XML, converts points between
 * latitude/longitude and grid easting/northing through a GpsToolsNET Position, and writes a
 * projection (.prj) text file for the chosen system. Each conversion loads values into a Position
 * under one datum and grid, switches the Position to another, and reads the other pair of values
 * back, so the order of assignments is what performs the conversion. The static tables turn enum
 * names into the names used in projection text, and CreateShapePrjFile looks each one up.
 * AppendData and LoadFromXML round-trip the three values through the enum names produced by
 * ToString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Xml;
using TALVIDEX.Common.GIS.Objects;
using GpsToolsNET;

namespace TALVIDEX.Common.GIS
{
    public class CoordinateSystem
    {
        // Private Variables
        private Datum datum = Datum.WGS_84;
        /// <summary>
        /// Default grid when no XML value matches; the datum default just above is WGS_84, so a
        /// fresh instance pairs WGS_84 with BRITISH_GRID.
        /// </summary>
        private Grid grid = Grid.BRITISH_GRID;
        /// <summary>
        /// An empty zone means no zone is passed on to a Position, so that Position keeps whatever
        /// zone it chooses itself.
        /// </summary>
        private string zone = "";

        #region Constructors
        /// <summary>
        /// Starts from the field defaults and overwrites only the values LoadFromXML finds and
        /// recognises.
        /// </summary>
        public CoordinateSystem(XmlNode node) { LoadFromXML(node); }

        /// <summary>
        /// Stores the values as given, with no check that the zone suits the grid.
        /// </summary>
        public CoordinateSystem(Datum newDatum, Grid newGrid, string newZone)
        {
            datum = newDatum;
            zone = newZone;
            grid = newGrid;
        }
        #endregion

        #region Properties
        /// <summary>
        /// Keys are Datum enum names exactly as ToString returns them, and values are the datum
        /// names written into projection text. A datum missing from this table gets an empty DATUM
        /// name. The four NAD_27 variants share one name.
        /// </summary>
        static readonly Dictionary<string, string> DatumNames = new Dictionary<string, string>()
                         {
                            {"WGS_84","D_WGS_1984"},
                            {"ETRS_89","D_ETRS_1989"},
                            {"OSGB_36","D_OSGB_1936"},
                            {"CH_1903_PLUS","D_CH1903+"},
                            {"RT_90","D_RT_1990"},
                            {"IRELAND_65","D_TM65"},
                            {"FINLAND_HAYFORD","D_KKJ"},
                            {"LUREF","D_Luxembourg_1930"},
                            {"WGS_72","D_WGS_1972"},
                            {"AGD_84","D_Australian_1984"},
                            {"GDA_94","D_GDA_1994"},
                            {"MGI","D_MGI"},
                            {"NZGD_49","D_New_Zealand_1949"},
                            {"NZGD_2000","D_NZGD_2000"},
                            {"NTF","D_NTF"},
                            {"BD_72","D_Belge_1972"},
                            {"ED_50","D_European_1950"},
                            {"DHDN_RAUENBERG","D_Deutsches_Hauptdreiecksnetz"},
                            {"NAD_83","D_North_American_1983"},
                            {"NAD_27_US_ALASKA","D_North_American_1927"},
                            {"NAD_27_US_EAST","D_North_American_1927"},
                            {"NAD_27_US_CONUS","D_North_American_1927"},
                            {"NAD_27_US_WEST","D_North_American_1927"},
                            {"AMERSFOORT","D_Amersfoort"},
                            {"ROME_40","D_Roma_1940"},
                            {"NGO_48","D_NGO_1948"},
                            {"ED_50_DENMARK","D_European_1950"},
                            {"JTSK_DATUM","D_S_JTSK"}
                         };

        /// <summary>
        /// Keyed by Datum enum name like DatumNames. The spheroid name found here also selects a
        /// fixed inverse-flattening string in CreateShapePrjFile for five of the names.
        /// </summary>
        static readonly Dictionary<string, string> SpheroidNames = new Dictionary<string, string>()
                                  {
                                    {"WGS_84","WGS_1984"},
                                    {"ETRS_89","GRS_1980"},
                                    {"OSGB_36","Airy_1830"},
                                    {"CH_1903_PLUS","Bessel_1841"},
                                    {"RT_90","Bessel_1841"},
                                    {"IRELAND_65","Airy_Modified"},
                                    {"FINLAND_HAYFORD","International_1924"},
                                    {"LUREF","International_1924"},
                                    {"WGS_72","WGS_1972"},
                                    {"AGD_84","Australian"},
                                    {"GDA_94","GRS_1980"},
                                    {"MGI","Bessel_1841"},
                                    {"NZGD_49","International_1924"},
                                    {"NZGD_2000","GRS_1980"},
                                    {"NTF","Clarke_1880_IGN"},
                                    {"BD_72","International_1924"},
                                    {"ED_50","International_1924"},
                                    {"DHDN_RAUENBERG","Bessel_1841"},
                                    {"NAD_83","GRS_1980"},
                                    {"NAD_27_US_ALASKA","Clarke_1866"},
                                    {"NAD_27_US_EAST","Clarke_1866"},
                                    {"NAD_27_US_CONUS","Clarke_1866"},
                                    {"NAD_27_US_WEST","Clarke_1866"},
                                    {"AMERSFOORT","Bessel_1841"},
                                    {"ROME_40","International_1924"},
                                    {"NGO_48","Bessel_Modified"},
                                    {"ED_50_DENMARK","International_1924"},
                                    {"JTSK_DATUM","Bessel_1841"}
                                  };


        /// <summary>
        /// Geographic coordinate system names, keyed by Datum enum name; the ED_50 variants and the
        /// NAD_27 variants each share one entry.
        /// </summary>
        static readonly Dictionary<string, string> GCSNames = new Dictionary<string, string>()
                                 {
                                    {"WGS_84","GCS_WGS_1984"},
                                    {"ETRS_89","GCS_ETRS_89"},
                                    {"OSGB_36","GCS_OSGB_1936"},
                                    {"CH_1903_PLUS","GCS_CH1903+"},
                                    {"RT_90","GCS_RT_1990"},
                                    {"IRELAND_65","GCS_TM65"},
                                    {"FINLAND_HAYFORD","GCS_KKJ"},
                                    {"LUREF","GCS_Luxembourg_1930"},
                                    {"WGS_72","GCS_WGS_1972"},
                                    {"AGD_84","GCS_Australian_1984"},
                                    {"GDA_94","GCS_GDA_1994"},
                                    {"MGI","GCS_MGI"},
                                    {"NZGD_49","GCS_New_Zealand_1949"},
                                    {"NZGD_2000","GCS_NZGD_2000"},
                                    {"NTF","GCS_NTF_Paris"},
                                    {"BD_72","GCS_Belge_1972"},
                                    {"ED_50","GCS_European_1950"},
                                    {"DHDN_RAUENBERG","GCS_Deutsches_Hauptdreiecksnetz"},
                                    {"NAD_83","GCS_North_American_1983"},
                                    {"NAD_27_US_ALASKA","GCS_North_American_1927"},
                                    {"NAD_27_US_EAST","GCS_North_American_1927"},
                                    {"NAD_27_US_CONUS","GCS_North_American_1927"},
                                    {"NAD_27_US_WEST","GCS_North_American_1927"},
                                    {"AMERSFOORT","GCS_Amersfoort"},
                                    {"ROME_40","GCS_Roma_1940"},
                                    {"NGO_48","GCS_NGO_1948"},
                                    {"ED_50_DENMARK","GCS_European_1950"},
                                    {"JTSK_DATUM","GCS_S_JTSK"}
                                 };

        /// <summary>
        /// Keyed by Grid enum name and used as the PROJCS name. Several grids map to their own enum
        /// name.
        /// </summary>
        static readonly Dictionary<string, string> GridNames = new Dictionary<string, string>()
                              {
                                {"UTM_NORTH","UTM_NORTH"},
                                {"UTM_SOUTH","UTM_SOUTH"},
                                {"BRITISH_GRID","British_National_Grid"},
                                {"IRISH_GRID","TM65_Irish_Grid"},
                                {"IRISH_GRID_ITM","IRENET95_IRISH_Transverse_Mercator"},
                                {"SWEDISH_GRID","Swedish_National_Grid"},
                                {"SWISS_GRID","SWISS_GRID"},
                                {"SWISS_GRID_LV95","SWISS_GRID_LV95"},
                                {"FINNISH_GRID_ZONE_1","Finland_Zone_1"},
                                {"FINNISH_GRID_ZONE_2","Finland_Zone_2"},
                                {"FINNISH_GRID_ZONE_3","Finland_Zone_3"},
                                {"FINNISH_GRID_ZONE_4","Finland_Zone_4"},
                                {"UTM_ETRS_89","ETRS_1989_TM_30_NE"},
                                {"LUXEMBOURG_GRID","Luxembourg_1930_Gauss"},
                                {"UTM_AMG_84","UTM_AMG_84"},
                                {"UTM_MGA_94","UTM_MGA 94"},
                                {"AUSTRIAN_GRID_M28","AUSTRIAN_GRID_M28"},
                                {"AUSTRIAN_GRID_M31","AUSTRIAN_GRID_M31"},
                                {"AUSTRIAN_GRID_M34","AUSTRIAN_GRID_M34"},
                                {"NZTM","NZGD_2000_New_Zealand_Transverse_Mercator"},
                                {"NZMG","GD_1949_New_Zealand_Map_Grid"},
                                {"BELGIUM_GRID","Belge_Lambert_1950"},
                                {"FRENCH_GRID_ZONE_1","France_I"},
                                {"FRENCH_GRID_ZONE_2","France_II"},
                                {"FRENCH_GRID_ZONE_3","France_III"},
                                {"FRENCH_GRID_ZONE_4","France_IV"},
                                {"FRENCH_GRID_RGF_93","FRENCH_GRID_RGF_93"},
                                {"UTM_ED_50","UTM_ED_50"},
                                {"DHDN","DHDN"},
                                {"SPCS_27","SPCS_27"},
                                {"SPCS_83","SPCS_83"},
                                {"UTM_NAD_27","NAD_1927_UTM"},
                                {"UTM_NAD_83","NAD_1983_UTM"},
                                {"DUTCH_GRID","DUTCH_GRID"},
                                {"ITALIAN_GRID_ZONE_1","ITALIAN_GRID_ZONE_1"},
                                {"ITALIAN_GRID_ZONE_2","ITALIAN_GRID_ZONE_2"},
                                {"NORWEGIAN_GRID_ZONE_1","NORWEGIAN_GRID_ZONE_1"},
                                {"NORWEGIAN_GRID_ZONE_2","NORWEGIAN_GRID_ZONE_2"},
                                {"NORWEGIAN_GRID_ZONE_3","NORWEGIAN_GRID_ZONE_3"},
                                {"NORWEGIAN_GRID_ZONE_4","NORWEGIAN_GRID_ZONE_4"},
                                {"NORWEGIAN_GRID_ZONE_5","NORWEGIAN_GRID_ZONE_5"},
                                {"NORWEGIAN_GRID_ZONE_6","NORWEGIAN_GRID_ZONE_6"},
                                {"NORWEGIAN_GRID_ZONE_7","NORWEGIAN_GRID_ZONE_7"},
                                {"NORWEGIAN_GRID_ZONE_8","NORWEGIAN_GRID_ZONE_8"},
                                {"FRENCH_GRID_ZONE_2_ETENDU","FRENCH_GRID_ZONE_2_ETENDU"},
                                {"FRENCH_GRID_GRAND_CHAMP","FRENCH_GRID_GRAND_CHAMP"},
                                {"UTM_ED_50_DENMARK","UTM_ED_50_DENMARK"},
                                {"SYSTEM_34","SYSTEM_34"},
                                {"SYSTEM_45","SYSTEM_45"},
                                {"SWEDEN_LINKOPING","SWEDEN_LINKOPING"},
                                {"SWEDISH_GRID_5gonV","SWEDISH_GRID_5gonV"},
                                {"JTSK_GRID","JTSK_GRID"}
                              };

        /// <summary>
        /// Keys are compared with the ToString of the Position's grid algorithm, so a key only
        /// matches if it equals that text exactly. Both Lambert keys give the same projection name.
        /// </summary>
        static readonly Dictionary<string, string> TransformNames = new Dictionary<string, string>()
                                 {
                                    {"GAUSS","Gauss_Kruger"},
                                    {"OBLIQUE_MERCATOR","Hotine_Oblique_Mercator_Azimuth_Center"},
                                    {"TRANSVERSE_MERCATOR","Transverse_Mercator"},
                                    {"4","New_Zealand_Map_Grid"},
                                    {"LAMBERT_2SP","Lambert_Conformal_Conic"},
                                    {"LAMBERT_1SP","Lambert_Conformal_Conic"},
                                    {"STEREOGRAPHIC","Stereographic"},
                                    {"JTSK_PROJECTION","Krovak"}
                                 };

        /// <summary>
        /// Plain setter with no side effects; conversions read the value only when they are called.
        /// </summary>
        public Datum Datum
        {
            get { return datum; }
            set { datum = value; }
        }

        public Grid Grid
        {
            get { return grid; }
            set { grid = value; }
        }

        public string Zone
        {
            get { return zone; }
            set { zone = value; }
        }
        #endregion

        /// <summary>
        /// Converts using the instance's current settings; pt is changed in place.
        /// </summary>
        public void CalculateEastNorth(Point pt) { CalculateEastNorth(pt, Datum, Grid, Zone); }
        /// <summary>
        /// Same as the static overload with this instance's settings; the Point passed in is the
        /// one returned.
        /// </summary>
        public Point RecalcLatLonWGS84(Point pt) { return RecalcLatLonWGS84(pt, Datum, Grid, Zone); }


        /// <summary>
        /// Adds three sibling elements under parent; LoadFromXML reads them back by the same
        /// element names.
        /// </summary>
        public void AppendData(XmlDocument doc, XmlElement parent)
        {
            XmlElement element;

            element = doc.CreateElement("datum");
            element.InnerText = datum.ToString();
            parent.AppendChild(element);

            element = doc.CreateElement("grid");
            element.InnerText = grid.ToString();
            parent.AppendChild(element);

            element = doc.CreateElement("zone");
            element.InnerText = zone;
            parent.AppendChild(element);
        }

        /// <summary>
        /// Each of the three elements is optional. A datum or grid text that matches no enum name
        /// leaves the current value unchanged, and case must match exactly.
        /// </summary>
        public void LoadFromXML(XmlNode node)
        {
            // Any exception is swallowed, so values read before the failure stay applied and the
            // rest keep their previous values.
            try
            {
                XmlNode child;

                child = node.SelectSingleNode("datum");
                if (child != null)
                {
                    string typeName = child.InnerText;
                    // Walks every enum value and compares its name; if two values shared a name
                    // the last match would win.
                    foreach (Datum type in Utilities.GetEnumValues(typeof(Datum)))
                        if (type.ToString() == typeName)
                            datum = type;
                }

                child = node.SelectSingleNode("grid");
                if (child != null)
                {
                    string typeName = child.InnerText;
                    foreach (Grid type in Utilities.GetEnumValues(typeof(Grid)))
                        if (type.ToString() == typeName)
                            grid = type;
                }

                // The zone text is taken as is, so an empty element sets the zone to empty, which
                // later means no zone is applied.
                child = node.SelectSingleNode("zone");
                if (child != null)
                {
                    zone = child.InnerText;
                }
            }
            catch (Exception)
            {

            }
        }

        /// <summary>
        /// Writes Easting and Northing into pt for the given datum, grid and zone, reading pt's
        /// latitude and longitude as WGS_84.
        /// </summary>
        public static void CalculateEastNorth(Point pt, Datum newDatum, Grid newGrid, string zone)
        {

            // Reset first, so a point outside the valid range ends with both values 0. For
            // example, latitude 95 skips the block and leaves 0, 0.
            pt.Easting = 0;
            pt.Northing = 0;

            // Inclusive bounds: latitude -90..90 and longitude -180..180 are converted, and
            // anything else is skipped.
            if ((((pt.Latitude >= -90) && (pt.Latitude <= 90)) && (pt.Longitude >= -180)) && (pt.Longitude <= 180))
            {
                Position objPosition = new Position();
                objPosition.Easting = 0;
                objPosition.Northing = 0;
                // The WGS_84 and UTM_NORTH settings are made before latitude and longitude are
                // assigned, so the input is taken in that system.
                objPosition.Datum = Datum.WGS_84;
                objPosition.Grid = Grid.UTM_NORTH;
                objPosition.Latitude = pt.Latitude;
                objPosition.Longitude = pt.Longitude;

                // Switching datum and grid after the coordinates are set is what makes the easting
                // and northing read below belong to the target system; doing these steps in
                // another order would read back values in a different system.
                objPosition.Datum = newDatum;
                objPosition.Grid = newGrid;
                // A zone is only set when one is given; an empty string leaves the Position's own
                // zone.
                if (zone != "")
                    objPosition.Zone = zone;

                // Only easting and northing are copied back; pt's latitude and longitude are left
                // as they were.
                pt.Easting = objPosition.Easting;
                pt.Northing = objPosition.Northing;
                objPosition = null;
            }
        }

        /// <summary>
        /// Inverse of CalculateEastNorth. It reads pt's easting and northing in the given system,
        /// overwrites pt's latitude and longitude with WGS_84 values, and returns the same object.
        /// Unlike the forward method it does no range check.
        /// </summary>
        public static Point RecalcLatLonWGS84(Point pt, Datum datum, Grid grid, string zone)
        {
            Position objPosition = new Position();

            // The source system and zone must be set before easting and northing, so those are
            // read in that system.
            objPosition.Datum = datum;
            objPosition.Grid = grid;
            if (zone != "")
            {
                objPosition.Zone = zone;
            }
            objPosition.Northing = pt.Northing;
            objPosition.Easting = pt.Easting;
            // Switching to WGS_84 and UTM_NORTH after the grid values are set is what produces the
            // latitude and longitude read next.
            objPosition.Datum = GpsToolsNET.Datum.WGS_84;
            objPosition.Grid = Grid.UTM_NORTH;

            pt.Longitude = objPosition.Longitude;
            pt.Latitude = objPosition.Latitude;

            return pt;
        }

        /// <summary>
        /// Writes one line of projection text to fileName. When WGS84 is true it writes a
        /// geographic-only description. Otherwise it describes this instance's grid with its
        /// projection parameters.
        /// </summary>
        public void CreateShapePrjFile(string fileName, bool WGS84)
        {
            // The Position is used only to get the datum and grid parameters (axis, flattening,
            // origin, scale) for the chosen system; no coordinates are set on it.
            Position tempPosition = new Position();
            if (WGS84)
            {
                tempPosition.Datum = Datum.WGS_84;
                tempPosition.Grid = Grid.UTM_NORTH;
            }
            else
            {
                // Uses the instance's current properties, so the output follows the latest values
                // set or loaded.
                tempPosition.Datum = Datum;
                tempPosition.Grid = Grid;
                if (Zone != "")
                {
                    tempPosition.Zone = Zone;
                }
            }

            // Get Esri model name.
            string sESRIName = "";
            // On a miss TryGetValue sets the out value to null, and string.Format then writes an
            // empty string in that slot. This applies to each lookup here.
            GridNames.TryGetValue(tempPosition.Grid.ToString(), out sESRIName);

            // Get Esri Datum name.
            string sESRIDatumName = "";
            DatumNames.TryGetValue(tempPosition.Datum.ToString(), out sESRIDatumName);

            // Get Esri datum transformation name.
            string sESRIProjName = "";
            // The projection name comes from the grid's algorithm rather than the grid itself, so
            // different grids sharing an algorithm share this name.
            TransformNames.TryGetValue(tempPosition.CustomGrid.Algorithm.ToString(), out sESRIProjName);

            string sESRISpheroidName = "";
            // Both this and the GCS lookup use the datum, so in the WGS84 branch they always
            // resolve the WGS_84 entries.
            SpheroidNames.TryGetValue(tempPosition.Datum.ToString(), out sESRISpheroidName);

            // Get ESRI GCS name
            string sESRIGCSName = "";
            GCSNames.TryGetValue(tempPosition.Datum.ToString(), out sESRIGCSName);

            // Set Inverse Flatterning.
            string sInverse = tempPosition.CustomDatum.InverseFlattering.ToString(CultureInfo.InvariantCulture);
            // For these five spheroid names a fixed literal replaces the Position's value, so
            // their text does not depend on how that value formats; for other names the
            // invariant-culture value is used.
            if (sESRISpheroidName == "GRS_1980")
                sInverse = "298.257222101";
            else if (sESRISpheroidName == "WGS_1984")
                sInverse = "298.257223563";
            else if (sESRISpheroidName == "WGS_1972")
                sInverse = "298.26";
            else if (sESRISpheroidName == "Bessel_1841")
                sInverse = "299.1528128";
            else if (sESRISpheroidName == "Clarke_1866")
                sInverse = "294.978698213898";

            string sPRJ = "";
            // The geographic template only uses placeholders 1 to 7, and the spheroid name is the
            // literal "WGS_1984" rather than the table value.
            if (WGS84)
            {
                // Placeholder 6 is the prime meridian offset and 7 is the size of one degree unit;
                // InvariantCulture keeps dots as decimal separators, since commas already separate
                // the values.
                sPRJ = string.Format(CultureInfo.InvariantCulture,
                                    "GEOGCS[\"{1}\",DATUM[\"{2}\",SPHEROID[\"{3}\",{4},{5}]],PRIMEM[\"Greenwich\",{6}],UNIT[\"Degree\",{7}]]",
                                    sESRIName,
                                    sESRIGCSName,
                                    sESRIDatumName,
                                    "WGS_1984",
                                    tempPosition.CustomDatum.SemiMajorAxis,
                                    sInverse,
                                    "0",
                                    "0.0174532925199433");
            }
            else
            {
                // The projected template adds the projection name and its parameters after the
                // geographic part; numeric grid values come straight from the Position, formatted
                // with invariant culture. Central_Meridian and Longitude_Of_Origin are both filled
                // from LongitudeOfOrigin.
                sPRJ = string.Format(CultureInfo.InvariantCulture,
                                    "PROJCS[\"{0}\",GEOGCS[\"{1}\",DATUM[\"{2}\",SPHEROID[\"{3}\",{4},{5}]],PRIMEM[\"Greenwich\",{6}],UNIT[\"Degree\",{7}]],PROJECTION[\"{8}\"],PARAMETER[\"False_Easting\",{9}],PARAMETER[\"False_Northing\",{10}],PARAMETER[\"Central_Meridian\",{11}],PARAMETER[\"Scale_Factor\",{12}],PARAMETER[\"Longitude_Of_Origin\",{13}],PARAMETER[\"Latitude_Of_Origin\",{14}],UNIT[\"Meter\",1.0]]",
                                    sESRIName,
                                    sESRIGCSName,
                                    sESRIDatumName,
                                    sESRISpheroidName,
                                    tempPosition.CustomDatum.SemiMajorAxis,
                                    sInverse,
                                    "0",
                                    "0.0174532925199433",
                                    sESRIProjName,
                                    tempPosition.CustomGrid.FalseEasting,
                                    tempPosition.CustomGrid.FalseNorthing,
                                    tempPosition.CustomGrid.LongitudeOfOrigin,
                                    tempPosition.CustomGrid.ScaleFactor,
                                    tempPosition.CustomGrid.LongitudeOfOrigin,
                                    tempPosition.CustomGrid.LatitudeOfOrigin);
            }

            // File.CreateText replaces any existing file of that name, so each call leaves exactly
            // one line of projection text.
            StreamWriter prjWriter = File.CreateText(fileName);
            prjWriter.WriteLine(sPRJ);
            prjWriter.Close();

        }

    }
}
