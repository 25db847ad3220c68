// Replacement of the GpsToolsNET library (datum/grid conversion), written from this project's callers; see README stubs/.
using System;

namespace GpsToolsNET
{
    /// <summary>
    /// New Zealand Map Grid (W. I. Reilly 1973): complex polynomials with the coefficients of LINZ
    /// OSG Technical Report 4.1 ("Conversion between latitude and longitude and New Zealand Map
    /// Grid") and EPSG method 9811. The coefficients fix the International 1924 ellipsoid of
    /// NZGD1949, so the Position's datum ellipsoid is not used here.
    /// </summary>
    internal static class NewZealandMapGridProjection
    {
        const double A = 6378388.0;

        // Latitude to isometric latitude (units of 1e5 arc-seconds in, radians out).
        static readonly double[] Ai = { 0.6399175073, -0.1358797613, 0.063294409, -0.02526853, 0.0117879,
                                        -0.0055161, 0.0026906, -0.001333, 0.00067, -0.00034 };
        // Isometric latitude back to latitude.
        static readonly double[] Di = { 1.5627014243, 0.5185406398, -0.03333098, -0.1052906, -0.0368594,
                                        0.007317, 0.01220, 0.00394, -0.0013 };
        // Forward complex coefficients (real, imaginary).
        static readonly double[,] B = { { 0.7557853228, 0.0 }, { 0.249204646, 0.003371507 }, { -0.001541739, 0.041058560 },
                                        { -0.10162907, 0.01727609 }, { -0.26623489, -0.36249218 }, { -0.6870983, -1.1651967 } };
        // Inverse complex coefficients (first approximation).
        static readonly double[,] C = { { 1.3231270439, 0.0 }, { -0.577245789, -0.007809598 }, { 0.508307513, -0.112208952 },
                                        { -0.15094762, 0.18200602 }, { 1.01418179, 1.64497696 }, { 1.9660549, 2.5127645 } };

        internal static void Forward(CustomGrid grid, double latitude, double longitude, out double easting, out double northing)
        {
            double dPhi = (latitude - grid.LatitudeOfOrigin) * 3600.0 * 1e-5;
            double dPsi = 0;
            double power = 1;
            for (int i = 0; i < Ai.Length; i++)
            {
                power *= dPhi;
                dPsi += Ai[i] * power;
            }
            double dLambda = CustomGrid.NormaliseLongitude(longitude - grid.LongitudeOfOrigin) * Math.PI / 180.0;

            // z = sum B[n] theta^n, theta = dPsi + i dLambda
            double zr = 0, zi = 0;
            double pr = 1, pi = 0;
            for (int n = 0; n < 6; n++)
            {
                Multiply(ref pr, ref pi, dPsi, dLambda);
                zr += B[n, 0] * pr - B[n, 1] * pi;
                zi += B[n, 0] * pi + B[n, 1] * pr;
            }

            northing = grid.FalseNorthing + zr * A;
            easting = grid.FalseEasting + zi * A;
        }

        internal static void Inverse(CustomGrid grid, double easting, double northing, out double latitude, out double longitude)
        {
            double zr = (northing - grid.FalseNorthing) / A;
            double zi = (easting - grid.FalseEasting) / A;

            // First approximation theta = sum C[n] z^n.
            double tr = 0, ti = 0;
            double pr = 1, pi = 0;
            for (int n = 0; n < 6; n++)
            {
                Multiply(ref pr, ref pi, zr, zi);
                tr += C[n, 0] * pr - C[n, 1] * pi;
                ti += C[n, 0] * pi + C[n, 1] * pr;
            }

            // Newton's method: theta = (z + sum (n-1) B[n] theta^n) / (sum n B[n] theta^(n-1)).
            for (int iteration = 0; iteration < 3; iteration++)
            {
                double numR = zr, numI = zi;
                double denR = 0, denI = 0;
                double qr = 1, qi = 0;   // theta^(n-1)
                for (int n = 1; n <= 6; n++)
                {
                    double br = B[n - 1, 0], bi = B[n - 1, 1];
                    // den += n B[n] theta^(n-1)
                    denR += n * (br * qr - bi * qi);
                    denI += n * (br * qi + bi * qr);
                    Multiply(ref qr, ref qi, tr, ti);   // now theta^n
                    numR += (n - 1) * (br * qr - bi * qi);
                    numI += (n - 1) * (br * qi + bi * qr);
                }
                double d = denR * denR + denI * denI;
                tr = (numR * denR + numI * denI) / d;
                ti = (numI * denR - numR * denI) / d;
            }

            double dPhi = 0;
            double power = 1;
            for (int i = 0; i < Di.Length; i++)
            {
                power *= tr;
                dPhi += Di[i] * power;
            }

            latitude = grid.LatitudeOfOrigin + dPhi * 1e5 / 3600.0;
            longitude = grid.LongitudeOfOrigin + ti * 180.0 / Math.PI;
        }

        static void Multiply(ref double r, ref double i, double r2, double i2)
        {
            double nr = r * r2 - i * i2;
            double ni = r * i2 + i * r2;
            r = nr;
            i = ni;
        }
    }
}
