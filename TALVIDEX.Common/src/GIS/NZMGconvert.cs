using System;
using TALVIDEX.Common.GIS.Objects;

namespace TALVIDEX.Common.GIS
{
    /// <summary>
    /// Datum correction between the New Zealand Geodetic Datum 1949 (International 1924 ellipsoid),
    /// the datum of the New Zealand Map Grid, and NZGD2000 (GRS80, taken as WGS84), used by
    /// Functions.projectToGrid (before projecting to NZ Map Grid) and Functions.recalcLatLonWGS84
    /// (after un-projecting from it). It is the seven-parameter transformation LINZ publishes for
    /// NZGD1949 to NZGD2000 (coordinate frame rotation; EPSG 1701), accurate to about 4 m; the
    /// reverse direction is its exact inverse, so a round trip returns the point it started from.
    /// </summary>
    public class NZMGconvert
    {
        // International 1924 (NZGD1949) and GRS80 (NZGD2000) ellipsoids.
        const double A1949 = 6378388.0;
        const double F1949 = 1.0 / 297.0;
        const double A2000 = 6378137.0;
        const double F2000 = 1.0 / 298.257222101;

        // NZGD1949 to NZGD2000: translations in metres, rotations in arc-seconds (coordinate frame
        // convention), scale in parts per million.
        const double Tx = 59.47;
        const double Ty = -5.04;
        const double Tz = 187.44;
        const double Rx = -0.47;
        const double Ry = 0.1;
        const double Rz = -1.024;
        const double Scale = -4.5993;

        const double ArcSecond = Math.PI / (180.0 * 3600.0);

        /// <summary>
        /// Converts pt.Latitude and pt.Longitude (degrees) in place: from NZGD2000 to NZGD1949 when
        /// toNZGD1949 is true, from NZGD1949 to NZGD2000 when it is false. The point is taken to be
        /// on the ellipsoid; no other field is changed.
        /// </summary>
        public void ConvertNZGD1949_NZGD2000(Point pt, bool toNZGD1949)
        {
            double x, y, z;
            double latitude, longitude;

            if (toNZGD1949)
            {
                ToGeocentric(pt.Latitude, pt.Longitude, A2000, F2000, out x, out y, out z);
                ShiftTo1949(ref x, ref y, ref z);
                FromGeocentric(x, y, z, A1949, F1949, out latitude, out longitude);
            }
            else
            {
                ToGeocentric(pt.Latitude, pt.Longitude, A1949, F1949, out x, out y, out z);
                ShiftTo2000(ref x, ref y, ref z);
                FromGeocentric(x, y, z, A2000, F2000, out latitude, out longitude);
            }

            pt.Latitude = latitude;
            pt.Longitude = longitude;
        }

        /// <summary>
        /// X2000 = T + (1 + s) R X1949, with R the coordinate frame rotation matrix.
        /// </summary>
        static void ShiftTo2000(ref double x, ref double y, ref double z)
        {
            double[,] r = Rotation();
            double s = 1.0 + Scale * 1e-6;
            double nx = Tx + s * (r[0, 0] * x + r[0, 1] * y + r[0, 2] * z);
            double ny = Ty + s * (r[1, 0] * x + r[1, 1] * y + r[1, 2] * z);
            double nz = Tz + s * (r[2, 0] * x + r[2, 1] * y + r[2, 2] * z);
            x = nx;
            y = ny;
            z = nz;
        }

        /// <summary>
        /// The exact inverse of ShiftTo2000: X1949 = R^-1 (X2000 - T) / (1 + s).
        /// </summary>
        static void ShiftTo1949(ref double x, ref double y, ref double z)
        {
            double[,] r = Rotation();
            double s = 1.0 + Scale * 1e-6;
            double dx = (x - Tx) / s;
            double dy = (y - Ty) / s;
            double dz = (z - Tz) / s;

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

        static double[,] Rotation()
        {
            double rx = Rx * ArcSecond;
            double ry = Ry * ArcSecond;
            double rz = Rz * ArcSecond;
            return new double[,]
            {
                { 1.0, rz, -ry },
                { -rz, 1.0, rx },
                { ry, -rx, 1.0 }
            };
        }

        static void ToGeocentric(double latitude, double longitude, double a, double f, out double x, out double y, out double z)
        {
            double e2 = f * (2.0 - f);
            double phi = latitude * Math.PI / 180.0;
            double lambda = longitude * Math.PI / 180.0;
            double sinPhi = Math.Sin(phi);
            double nu = a / Math.Sqrt(1.0 - e2 * sinPhi * sinPhi);

            x = nu * Math.Cos(phi) * Math.Cos(lambda);
            y = nu * Math.Cos(phi) * Math.Sin(lambda);
            z = nu * (1.0 - e2) * sinPhi;
        }

        static void FromGeocentric(double x, double y, double z, double a, double f, out double latitude, out double longitude)
        {
            double e2 = f * (2.0 - f);
            double p = Math.Sqrt(x * x + y * y);
            double phi = Math.Atan2(z, p * (1.0 - e2));

            // Iterate on the latitude; the height above the ellipsoid comes with it.
            for (int i = 0; i < 10; i++)
            {
                double sinPhi = Math.Sin(phi);
                double nu = a / Math.Sqrt(1.0 - e2 * sinPhi * sinPhi);
                double h = p * Math.Cos(phi) + (z + e2 * nu * sinPhi) * sinPhi - nu;
                double next = Math.Atan2(z, p * (1.0 - e2 * nu / (nu + h)));
                bool done = Math.Abs(next - phi) < 1e-14;
                phi = next;
                if (done)
                    break;
            }

            latitude = phi * 180.0 / Math.PI;
            longitude = Math.Atan2(y, x) * 180.0 / Math.PI;
        }
    }
}
