// Replacement of the GpsToolsNET library (datum/grid conversion), written from this project's callers; see README stubs/.
using System;
using System.Collections.Generic;

namespace GpsToolsNET
{
    /// <summary>
    /// The definition of a datum: its ellipsoid (SemiMajorAxis, InverseFlattering, the name spelled
    /// as the callers spell it) and its shift to WGS 84 as a seven-parameter Helmert transformation
    /// in the position vector convention (translations in metres, rotations in arc-seconds, scale in
    /// parts per million). The parameters are the EPSG dataset's transformations to WGS 84 (code in
    /// each row's comment; coordinate frame rotations have their signs turned).
    /// </summary>
    public class CustomDatum
    {
        public double SemiMajorAxis { get; private set; }
        public double InverseFlattering { get; private set; }

        internal double Tx, Ty, Tz, Rx, Ry, Rz, Ds;

        const double ArcSecond = Math.PI / (180.0 * 3600.0);

        static readonly CustomDatum Wgs84 = new CustomDatum(6378137.0, 298.257223563, 0, 0, 0, 0, 0, 0, 0);
        static readonly CustomDatum Grs80 = new CustomDatum(6378137.0, 298.257222101, 0, 0, 0, 0, 0, 0, 0);
        static readonly CustomDatum Nzgd49 = new CustomDatum(6378388.0, 297.0, 59.47, -5.04, 187.44, 0.47, -0.1, 1.024, -4.5993); // EPSG 1564
        static readonly CustomDatum Clarke1866Conus = new CustomDatum(6378206.4, 294.978698213898, -8, 160, 176, 0, 0, 0, 0); // EPSG 1173

        static readonly Dictionary<Datum, CustomDatum> Datums = new Dictionary<Datum, CustomDatum>()
        {
            { Datum.WGS_84, Wgs84 },
            { Datum.WGS84, Wgs84 },
            { Datum.WGS_72, new CustomDatum(6378135.0, 298.26, 0, 0, 4.5, 0, 0, 0.554, 0.2263) },                                  // EPSG 1237
            { Datum.ETRS_89, Grs80 },                                                                                              // EPSG 1149
            { Datum.OSGB_36, new CustomDatum(6377563.396, 299.3249646, 446.448, -125.157, 542.06, 0.15, 0.247, 0.842, -20.489) },  // EPSG 1314
            { Datum.IRELAND_65, new CustomDatum(6377340.189, 299.3249646, 482.5, -130.6, 564.6, -1.042, -0.214, -0.631, 8.15) },   // EPSG 1641
            { Datum.CH_1903_PLUS, new CustomDatum(6377397.155, 299.1528128, 674.374, 15.056, 405.346, 0, 0, 0, 0) },               // EPSG 1676
            { Datum.RT_90, new CustomDatum(6377397.155, 299.1528128, 414.1, 41.3, 603.1, -0.855, 2.141, -7.023, 0) },              // EPSG 1896
            { Datum.FINLAND_HAYFORD, new CustomDatum(6378388.0, 297.0, -96.062, -82.428, -121.753, 4.801, 0.345, -1.376, 1.496) }, // EPSG 10099
            { Datum.LUREF, new CustomDatum(6378388.0, 297.0, -189.6806, 18.3463, -42.7695, -0.33746, -3.09264, 2.53861, 0.4598) }, // EPSG 5486
            { Datum.AGD_84, new CustomDatum(6378160.0, 298.25, -116.0, -50.47, 141.69, 0.23, 0.39, 0.344, 0.0983) },               // EPSG 1236
            { Datum.GDA_94, Grs80 },                                                                                               // EPSG 1150
            { Datum.GDA94, Grs80 },
            { Datum.MGI, new CustomDatum(6377397.155, 299.1528128, 577.326, 90.129, 463.919, 5.137, 1.474, 5.297, 2.4232) },       // EPSG 1618
            { Datum.NZGD_49, Nzgd49 },
            { Datum.NEW_ZEALAND_GRIDS_1949, Nzgd49 },
            // Functions.projectToGrid and recalcLatLonWGS84 read latitude/longitude in this datum,
            // hand them to NZMGconvert, which makes the NZGD2000 <-> NZGD1949 shift itself, and put
            // the result into NEW_ZEALAND_GRIDS_1949. So the values in this datum are the NZGD2000
            // ones (GRS80, no shift); a shift here as well would apply the NZGD1949 shift twice.
            { Datum.NEW_ZEALAND_1949, Grs80 },
            { Datum.NZGD_2000, Grs80 },                                                                                            // EPSG 1565
            { Datum.NTF, new CustomDatum(6378249.2, 293.466021293627, -168, -60, 320, 0, 0, 0, 0) },                              // EPSG 1193
            { Datum.BD_72, new CustomDatum(6378388.0, 297.0, -106.8686, 52.2978, -103.7239, 0.3366, -0.457, 1.8422, -1.2747) },    // EPSG 15929
            { Datum.ED_50, new CustomDatum(6378388.0, 297.0, -87, -98, -121, 0, 0, 0, 0) },                                        // EPSG 1133
            { Datum.ED_50_DENMARK, new CustomDatum(6378388.0, 297.0, -81.1, -89.4, -115.8, 0.485, 0.024, 0.413, -0.54) },          // EPSG 1627
            { Datum.DHDN_RAUENBERG, new CustomDatum(6377397.155, 299.1528128, 598.1, 73.7, 418.2, 0.202, 0.045, -2.455, 6.7) },    // EPSG 1777
            { Datum.NAD_83, Grs80 },                                                                                               // EPSG 1188
            { Datum.NAD_27_US_ALASKA, new CustomDatum(6378206.4, 294.978698213898, -5, 135, 172, 0, 0, 0, 0) },                   // EPSG 1176
            { Datum.NAD_27_US_EAST, new CustomDatum(6378206.4, 294.978698213898, -9, 161, 179, 0, 0, 0, 0) },                     // EPSG 1174
            { Datum.NAD_27_US_CONUS, Clarke1866Conus },
            { Datum.NAD_27_US_WEST, new CustomDatum(6378206.4, 294.978698213898, -8, 159, 175, 0, 0, 0, 0) },                     // EPSG 1175
            { Datum.AMERSFOORT, new CustomDatum(6377397.155, 299.1528128, 565.2369, 50.0087, 465.658, -1.9725, 1.7004, -9.0677, 4.0812) }, // EPSG 15934
            { Datum.ROME_40, new CustomDatum(6378388.0, 297.0, -104.1, -49.1, -9.9, 0.971, -2.917, 0.714, -11.68) },               // EPSG 1660
            { Datum.NGO_48, new CustomDatum(6377492.018, 299.1528128, 278.3, 93.0, 474.5, 7.889, 0.05, -6.61, 6.21) },             // EPSG 1654
            { Datum.JTSK_DATUM, new CustomDatum(6377397.155, 299.1528128, 570.8, 85.7, 462.8, 4.998, 1.587, 5.261, 3.56) }         // EPSG 1623
        };

        CustomDatum(double semiMajorAxis, double inverseFlattening, double tx, double ty, double tz, double rx, double ry, double rz, double ds)
        {
            SemiMajorAxis = semiMajorAxis;
            InverseFlattering = inverseFlattening;
            Tx = tx;
            Ty = ty;
            Tz = tz;
            Rx = rx;
            Ry = ry;
            Rz = rz;
            Ds = ds;
        }

        internal static CustomDatum For(Datum datum)
        {
            return Datums[datum];
        }

        internal double Flattening
        {
            get { return 1.0 / InverseFlattering; }
        }

        /// <summary>
        /// First eccentricity squared.
        /// </summary>
        internal double E2
        {
            get { double f = Flattening; return f * (2.0 - f); }
        }

        bool IsWgs84Frame
        {
            get { return Tx == 0 && Ty == 0 && Tz == 0 && Rx == 0 && Ry == 0 && Rz == 0 && Ds == 0; }
        }

        /// <summary>
        /// Re-expresses a position (degrees, ellipsoidal height in metres) given in datum from in
        /// datum to, through geocentric coordinates and WGS 84.
        /// </summary>
        internal static void Transform(CustomDatum from, CustomDatum to, ref double latitude, ref double longitude, ref double height)
        {
            if (from == to)
                return;

            double x, y, z;
            from.ToGeocentric(latitude, longitude, height, out x, out y, out z);
            from.ToWgs84(ref x, ref y, ref z);
            to.FromWgs84(ref x, ref y, ref z);
            to.FromGeocentric(x, y, z, out latitude, out longitude, out height);
        }

        void ToGeocentric(double latitude, double longitude, double height, out double x, out double y, out double z)
        {
            double phi = latitude * Math.PI / 180.0;
            double lambda = longitude * Math.PI / 180.0;
            double e2 = E2;
            double sinPhi = Math.Sin(phi);
            double nu = SemiMajorAxis / Math.Sqrt(1.0 - e2 * sinPhi * sinPhi);

            x = (nu + height) * Math.Cos(phi) * Math.Cos(lambda);
            y = (nu + height) * Math.Cos(phi) * Math.Sin(lambda);
            z = (nu * (1.0 - e2) + height) * sinPhi;
        }

        void FromGeocentric(double x, double y, double z, out double latitude, out double longitude, out double height)
        {
            double a = SemiMajorAxis;
            double e2 = E2;
            double p = Math.Sqrt(x * x + y * y);
            double lambda = Math.Atan2(y, x);
            double phi = Math.Atan2(z, p * (1.0 - e2));
            double nu = a;
            double h = 0;

            for (int i = 0; i < 10; i++)
            {
                double sinPhi = Math.Sin(phi);
                nu = a / Math.Sqrt(1.0 - e2 * sinPhi * sinPhi);
                h = p * Math.Cos(phi) + (z + e2 * nu * sinPhi) * sinPhi - nu;
                double next = Math.Atan2(z, p * (1.0 - e2 * nu / (nu + h)));
                bool done = Math.Abs(next - phi) < 1e-14;
                phi = next;
                if (done)
                    break;
            }

            latitude = phi * 180.0 / Math.PI;
            longitude = lambda * 180.0 / Math.PI;
            height = h;
        }

        /// <summary>
        /// X' = T + (1 + s) R X, with R the small-angle rotation matrix of the position vector
        /// convention.
        /// </summary>
        void ToWgs84(ref double x, ref double y, ref double z)
        {
            if (IsWgs84Frame)
                return;

            double[,] r = Rotation();
            double s = 1.0 + Ds * 1e-6;
            double nx = Tx + s * (r[0, 0] * x + r[0, 1] * y + r[0, 2] * z);
            double ny = Ty + s * (r[1, 0] * x + r[1, 1] * y + r[1, 2] * z);
            double nz = Tz + s * (r[2, 0] * x + r[2, 1] * y + r[2, 2] * z);
            x = nx;
            y = ny;
            z = nz;
        }

        /// <summary>
        /// The exact inverse of ToWgs84: X = R^-1 (X' - T) / (1 + s).
        /// </summary>
        void FromWgs84(ref double x, ref double y, ref double z)
        {
            if (IsWgs84Frame)
                return;

            double[,] r = Rotation();
            double s = 1.0 + Ds * 1e-6;
            double dx = (x - Tx) / s;
            double dy = (y - Ty) / s;
            double dz = (z - Tz) / s;

            // Inverse of the 3x3 matrix by its adjugate.
            double c00 = r[1, 1] * r[2, 2] - r[1, 2] * r[2, 1];
            double c01 = r[0, 2] * r[2, 1] - r[0, 1] * r[2, 2];
            double c02 = r[0, 1] * r[1, 2] - r[0, 2] * r[1, 1];
            double c10 = r[1, 2] * r[2, 0] - r[1, 0] * r[2, 2];
            double c11 = r[0, 0] * r[2, 2] - r[0, 2] * r[2, 0];
            double c12 = r[0, 2] * r[1, 0] - r[0, 0] * r[1, 2];
            double c20 = r[1, 0] * r[2, 1] - r[1, 1] * r[2, 0];
            double c21 = r[0, 1] * r[2, 0] - r[0, 0] * r[2, 1];
            double c22 = r[0, 0] * r[1, 1] - r[0, 1] * r[1, 0];
            double det = r[0, 0] * c00 + r[0, 1] * c10 + r[0, 2] * c20;

            x = (c00 * dx + c01 * dy + c02 * dz) / det;
            y = (c10 * dx + c11 * dy + c12 * dz) / det;
            z = (c20 * dx + c21 * dy + c22 * dz) / det;
        }

        double[,] Rotation()
        {
            double rx = Rx * ArcSecond;
            double ry = Ry * ArcSecond;
            double rz = Rz * ArcSecond;
            return new double[,]
            {
                { 1.0, -rz, ry },
                { rz, 1.0, -rx },
                { -ry, rx, 1.0 }
            };
        }
    }
}
