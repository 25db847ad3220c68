// Replacement of the GpsToolsNET library (datum/grid conversion), written from this project's callers; see README stubs/.
using System;
using System.Collections.Generic;

namespace GpsToolsNET
{
    /// <summary>
    /// The definition of a grid for one zone: projection method and parameters (angles in degrees,
    /// Greenwich longitudes), as CoordinateSystem.CreateShapePrjFile writes them. Parameters are the
    /// EPSG dataset's for the grid named (EPSG code in each row's comment).
    /// Zoned grids: the UTM grids take the zone number ("59"); GLOBAL_6, Universal and
    /// USNationalGrid take the number and the latitude band letter ("59G"), bands C to M being south
    /// (false northing 10 000 000 m) and a zone without a letter north; DHDN takes the 3-degree
    /// Gauss-Krueger zone number. Other grids have no zone.
    /// </summary>
    public class CustomGrid
    {
        public Algorithm Algorithm { get; private set; }
        public double FalseEasting { get; private set; }
        public double FalseNorthing { get; private set; }
        public double LongitudeOfOrigin { get; private set; }
        public double ScaleFactor { get; private set; }
        public double LatitudeOfOrigin { get; private set; }

        // Lambert conic conformal with two standard parallels.
        internal double StandardParallel1, StandardParallel2;
        // Krovak: co-latitude of the cone axis and latitude of the pseudo standard parallel.
        internal double Azimuth, PseudoStandardParallel;

        internal const Algorithm NewZealandMapGrid = (Algorithm)4;

        enum ZoneKind { None, UtmNorth, UtmSouth, UtmBand, GaussKrueger3 }

        const string Bands = "CDEFGHJKLMNPQRSTUVWX";
        const double Paris = 2.33722916666667;   // EPSG 8903, Paris meridian east of Greenwich
        const double Oslo = 10.7229166666667;    // EPSG 8913, Oslo meridian east of Greenwich

        static readonly Dictionary<Grid, ZoneKind> Zoned = new Dictionary<Grid, ZoneKind>()
        {
            { Grid.UTM_NORTH, ZoneKind.UtmNorth },
            { Grid.NORTH_GRID, ZoneKind.UtmNorth },
            { Grid.Default_Grid, ZoneKind.UtmNorth },
            { Grid.MGA, ZoneKind.UtmNorth },
            { Grid.UTM_ETRS_89, ZoneKind.UtmNorth },
            { Grid.UTM_ED_50, ZoneKind.UtmNorth },
            { Grid.UTM_ED_50_DENMARK, ZoneKind.UtmNorth },
            { Grid.UTM_NAD_27, ZoneKind.UtmNorth },
            { Grid.UTM_NAD_83, ZoneKind.UtmNorth },
            { Grid.UTM_SOUTH, ZoneKind.UtmSouth },
            { Grid.SOUTH_GRID, ZoneKind.UtmSouth },
            { Grid.Grid_South, ZoneKind.UtmSouth },
            { Grid.MGAS, ZoneKind.UtmSouth },
            { Grid.UTM_MGA_94, ZoneKind.UtmSouth },
            { Grid.UTM_AMG_84, ZoneKind.UtmSouth },
            { Grid.GLOBAL_6, ZoneKind.UtmBand },
            { Grid.Universal, ZoneKind.UtmBand },
            { Grid.USNationalGrid, ZoneKind.UtmBand },
            { Grid.DHDN, ZoneKind.GaussKrueger3 }                 // EPSG 31466-31469
        };

        static readonly CustomGrid Nzmg = new CustomGrid(NewZealandMapGrid, 2510000, 6023150, 173, 1, -41);   // EPSG 27200

        static readonly Dictionary<Grid, CustomGrid> Fixed = new Dictionary<Grid, CustomGrid>()
        {
            { Grid.NZTM, new CustomGrid(Algorithm.TRANSVERSE_MERCATOR, 1600000, 10000000, 173, 0.9996, 0) },                    // EPSG 2193
            { Grid.NZMG, Nzmg },
            { Grid.NEW_ZEALAND_MT_NZ_MAP, Nzmg },
            { Grid.BRITISH_GRID, new CustomGrid(Algorithm.TRANSVERSE_MERCATOR, 400000, -100000, -2, 0.9996012717, 49) },        // EPSG 27700
            { Grid.IRISH_GRID, new CustomGrid(Algorithm.TRANSVERSE_MERCATOR, 200000, 250000, -8, 1.000035, 53.5) },             // EPSG 29902
            { Grid.IRISH_GRID_ITM, new CustomGrid(Algorithm.TRANSVERSE_MERCATOR, 600000, 750000, -8, 0.99982, 53.5) },          // EPSG 2157
            { Grid.SWEDISH_GRID, new CustomGrid(Algorithm.GAUSS, 1500000, 0, 15.8082777777778, 1, 0) },                         // EPSG 3021
            { Grid.SWEDISH_GRID_5gonV, new CustomGrid(Algorithm.GAUSS, 1500000, 0, 13.5582777777778, 1, 0) },                   // EPSG 3020
            { Grid.FINNISH_GRID_ZONE_1, new CustomGrid(Algorithm.GAUSS, 1500000, 0, 21, 1, 0) },                                // EPSG 2391
            { Grid.FINNISH_GRID_ZONE_2, new CustomGrid(Algorithm.GAUSS, 2500000, 0, 24, 1, 0) },                                // EPSG 2392
            { Grid.FINNISH_GRID_ZONE_3, new CustomGrid(Algorithm.GAUSS, 3500000, 0, 27, 1, 0) },                                // EPSG 2393
            { Grid.FINNISH_GRID_ZONE_4, new CustomGrid(Algorithm.GAUSS, 4500000, 0, 30, 1, 0) },                                // EPSG 2394
            { Grid.LUXEMBOURG_GRID, new CustomGrid(Algorithm.GAUSS, 80000, 100000, 6.16666666666667, 1, 49.8333333333333) },    // EPSG 2169
            { Grid.AUSTRIAN_GRID_M28, new CustomGrid(Algorithm.GAUSS, 150000, -5000000, 10.3333333333333, 1, 0) },              // EPSG 31257
            { Grid.AUSTRIAN_GRID_M31, new CustomGrid(Algorithm.GAUSS, 450000, -5000000, 13.3333333333333, 1, 0) },              // EPSG 31258
            { Grid.AUSTRIAN_GRID_M34, new CustomGrid(Algorithm.GAUSS, 750000, -5000000, 16.3333333333333, 1, 0) },              // EPSG 31259
            { Grid.ITALIAN_GRID_ZONE_1, new CustomGrid(Algorithm.GAUSS, 1500000, 0, 9, 0.9996, 0) },                            // EPSG 3003
            { Grid.ITALIAN_GRID_ZONE_2, new CustomGrid(Algorithm.GAUSS, 2520000, 0, 15, 0.9996, 0) },                           // EPSG 3004
            { Grid.NORWEGIAN_GRID_ZONE_1, new CustomGrid(Algorithm.GAUSS, 0, 0, Oslo - 4.66666666666667, 1, 58) },              // EPSG 27391
            { Grid.NORWEGIAN_GRID_ZONE_2, new CustomGrid(Algorithm.GAUSS, 0, 0, Oslo - 2.33333333333333, 1, 58) },              // EPSG 27392
            { Grid.NORWEGIAN_GRID_ZONE_3, new CustomGrid(Algorithm.GAUSS, 0, 0, Oslo, 1, 58) },                                 // EPSG 27393
            { Grid.NORWEGIAN_GRID_ZONE_4, new CustomGrid(Algorithm.GAUSS, 0, 0, Oslo + 2.5, 1, 58) },                           // EPSG 27394
            { Grid.NORWEGIAN_GRID_ZONE_5, new CustomGrid(Algorithm.GAUSS, 0, 0, Oslo + 6.16666666666667, 1, 58) },              // EPSG 27395
            { Grid.NORWEGIAN_GRID_ZONE_6, new CustomGrid(Algorithm.GAUSS, 0, 0, Oslo + 10.1666666666667, 1, 58) },              // EPSG 27396
            { Grid.NORWEGIAN_GRID_ZONE_7, new CustomGrid(Algorithm.GAUSS, 0, 0, Oslo + 14.1666666666667, 1, 58) },              // EPSG 27397
            { Grid.NORWEGIAN_GRID_ZONE_8, new CustomGrid(Algorithm.GAUSS, 0, 0, Oslo + 18.3333333333333, 1, 58) },              // EPSG 27398
            { Grid.FRENCH_GRID_ZONE_1, new CustomGrid(Algorithm.LAMBERT_1SP, 600000, 200000, Paris, 0.999877341, 49.5) },        // EPSG 27561
            { Grid.FRENCH_GRID_ZONE_2, new CustomGrid(Algorithm.LAMBERT_1SP, 600000, 200000, Paris, 0.99987742, 46.8) },         // EPSG 27562
            { Grid.FRENCH_GRID_ZONE_3, new CustomGrid(Algorithm.LAMBERT_1SP, 600000, 200000, Paris, 0.999877499, 44.1) },        // EPSG 27563
            { Grid.FRENCH_GRID_ZONE_4, new CustomGrid(Algorithm.LAMBERT_1SP, 234.358, 185861.369, Paris, 0.99994471, 42.165) },  // EPSG 27564
            { Grid.FRENCH_GRID_ZONE_2_ETENDU, new CustomGrid(Algorithm.LAMBERT_1SP, 600000, 2200000, Paris, 0.99987742, 46.8) }, // EPSG 27572
            { Grid.FRENCH_GRID_RGF_93, new CustomGrid(Algorithm.LAMBERT_2SP, 700000, 6600000, 3, 1, 46.5) { StandardParallel1 = 49, StandardParallel2 = 44 } }, // EPSG 2154
            { Grid.BELGIUM_GRID, new CustomGrid(Algorithm.LAMBERT_2SP, 150000.013, 5400088.438, 4.36748666666667, 1, 90) { StandardParallel1 = 51.1666672333333, StandardParallel2 = 49.8333339 } }, // EPSG 31370
            { Grid.DUTCH_GRID, new CustomGrid(Algorithm.STEREOGRAPHIC, 155000, 463000, 5.38763888888889, 0.9999079, 52.1561605555556) }, // EPSG 28992
            { Grid.SWISS_GRID, new CustomGrid(Algorithm.OBLIQUE_MERCATOR, 600000, 200000, 7.43958333333333, 1, 46.9524055555556) },       // EPSG 21781
            { Grid.SWISS_GRID_LV95, new CustomGrid(Algorithm.OBLIQUE_MERCATOR, 2600000, 1200000, 7.43958333333333, 1, 46.9524055555556) }, // EPSG 2056
            { Grid.JTSK_GRID, new CustomGrid(Algorithm.JTSK_PROJECTION, 0, 0, 24.8333333333333, 0.9999, 49.5) { Azimuth = 30.2881397527778, PseudoStandardParallel = 78.5 } } // EPSG 5514
        };

        CustomGrid(Algorithm algorithm, double falseEasting, double falseNorthing, double longitudeOfOrigin, double scaleFactor, double latitudeOfOrigin)
        {
            Algorithm = algorithm;
            FalseEasting = falseEasting;
            FalseNorthing = falseNorthing;
            LongitudeOfOrigin = longitudeOfOrigin;
            ScaleFactor = scaleFactor;
            LatitudeOfOrigin = latitudeOfOrigin;
        }

        internal static bool IsZoned(Grid grid)
        {
            return Zoned.ContainsKey(grid);
        }

        /// <summary>
        /// The zone of the grid that holds the given position ("" for a grid without zones).
        /// </summary>
        internal static string ZoneAt(Grid grid, double latitude, double longitude)
        {
            ZoneKind kind;
            if (!Zoned.TryGetValue(grid, out kind))
                return "";

            double lon = NormaliseLongitude(longitude);
            if (kind == ZoneKind.GaussKrueger3)
                return ((int)Math.Floor(lon / 3.0 + 0.5)).ToString();

            int number = (int)Math.Floor((lon + 180.0) / 6.0) % 60 + 1;
            if (kind != ZoneKind.UtmBand)
                return number.ToString();

            int band = (int)Math.Floor((latitude + 80.0) / 8.0);
            band = Math.Max(0, Math.Min(Bands.Length - 1, band));
            return number.ToString() + Bands[band];
        }

        /// <summary>
        /// True when zone names a zone of the grid: a number of 1 to 60 (UTM), with at most a band
        /// letter after it where the grid has bands.
        /// </summary>
        internal static bool IsValidZone(Grid grid, string zone)
        {
            int number;
            char band;
            ZoneKind kind;
            if (!Zoned.TryGetValue(grid, out kind) || !ParseZone(zone, out number, out band))
                return false;
            if (band != '\0' && kind != ZoneKind.UtmBand)
                return false;
            return kind == ZoneKind.GaussKrueger3 || (number >= 1 && number <= 60);
        }

        /// <summary>
        /// The definition for a grid, in the given zone for a zoned grid (a valid zone, see
        /// IsValidZone).
        /// </summary>
        internal static CustomGrid For(Grid grid, string zone)
        {
            ZoneKind kind;
            if (!Zoned.TryGetValue(grid, out kind))
                return Fixed[grid];

            int number;
            char band;
            ParseZone(zone, out number, out band);

            if (kind == ZoneKind.GaussKrueger3)
                return new CustomGrid(Algorithm.GAUSS, number * 1000000.0 + 500000.0, 0, number * 3.0, 1, 0);

            bool south = kind == ZoneKind.UtmSouth || (kind == ZoneKind.UtmBand && band != '\0' && band < 'N');
            return new CustomGrid(Algorithm.TRANSVERSE_MERCATOR, 500000, south ? 10000000 : 0, number * 6.0 - 183.0, 0.9996, 0);
        }

        static bool ParseZone(string zone, out int number, out char band)
        {
            number = 0;
            band = '\0';
            if (zone == null)
                return false;

            string z = zone.Trim().ToUpperInvariant();
            int digits = 0;
            while (digits < z.Length && char.IsDigit(z[digits]))
                digits++;
            if (digits == 0 || digits > 3 || z.Length > digits + 1)
                return false;
            if (z.Length == digits + 1)
            {
                band = z[digits];
                if (band < 'A' || band > 'Z')
                    return false;
            }
            number = int.Parse(z.Substring(0, digits));
            return true;
        }

        internal static double NormaliseLongitude(double longitude)
        {
            double lon = longitude;
            while (lon < -180.0)
                lon += 360.0;
            while (lon >= 180.0)
                lon -= 360.0;
            return lon;
        }

        /// <summary>
        /// Latitude/longitude (degrees) on the datum's ellipsoid to easting/northing (metres).
        /// </summary>
        internal void Forward(CustomDatum datum, double latitude, double longitude, out double easting, out double northing)
        {
            switch (Algorithm)
            {
                case NewZealandMapGrid:
                    NewZealandMapGridProjection.Forward(this, latitude, longitude, out easting, out northing);
                    break;
                case Algorithm.LAMBERT_1SP:
                case Algorithm.LAMBERT_2SP:
                    LambertConicConformal.Forward(this, datum, latitude, longitude, out easting, out northing);
                    break;
                case Algorithm.STEREOGRAPHIC:
                    ObliqueStereographic.Forward(this, datum, latitude, longitude, out easting, out northing);
                    break;
                case Algorithm.OBLIQUE_MERCATOR:
                    SwissObliqueMercator.Forward(this, datum, latitude, longitude, out easting, out northing);
                    break;
                case Algorithm.JTSK_PROJECTION:
                    Krovak.Forward(this, datum, latitude, longitude, out easting, out northing);
                    break;
                default:
                    TransverseMercator.Forward(this, datum, latitude, longitude, out easting, out northing);
                    break;
            }
        }

        /// <summary>
        /// Easting/northing (metres) to latitude/longitude (degrees) on the datum's ellipsoid.
        /// </summary>
        internal void Inverse(CustomDatum datum, double easting, double northing, out double latitude, out double longitude)
        {
            switch (Algorithm)
            {
                case NewZealandMapGrid:
                    NewZealandMapGridProjection.Inverse(this, easting, northing, out latitude, out longitude);
                    break;
                case Algorithm.LAMBERT_1SP:
                case Algorithm.LAMBERT_2SP:
                    LambertConicConformal.Inverse(this, datum, easting, northing, out latitude, out longitude);
                    break;
                case Algorithm.STEREOGRAPHIC:
                    ObliqueStereographic.Inverse(this, datum, easting, northing, out latitude, out longitude);
                    break;
                case Algorithm.OBLIQUE_MERCATOR:
                    SwissObliqueMercator.Inverse(this, datum, easting, northing, out latitude, out longitude);
                    break;
                case Algorithm.JTSK_PROJECTION:
                    Krovak.Inverse(this, datum, easting, northing, out latitude, out longitude);
                    break;
                default:
                    TransverseMercator.Inverse(this, datum, easting, northing, out latitude, out longitude);
                    break;
            }
            longitude = NormaliseLongitude(longitude);
        }
    }
}
