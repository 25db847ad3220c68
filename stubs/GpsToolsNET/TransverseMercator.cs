// Replacement of the GpsToolsNET library (datum/grid conversion), written from this project's callers; see README stubs/.
using System;

namespace GpsToolsNET
{
    /// <summary>
    /// Transverse Mercator (UTM, Gauss-Krueger, NZTM, British and Irish grids): Krueger's series in
    /// the third flattening n to sixth order, as given by C. F. F. Karney, "Transverse Mercator with
    /// an accuracy of a few nanometers", J. Geodesy 85 (2011), equations 35 and 36.
    /// </summary>
    internal static class TransverseMercator
    {
        internal static void Forward(CustomGrid grid, CustomDatum datum, double latitude, double longitude, out double easting, out double northing)
        {
            double e2 = datum.E2;
            double e = Math.Sqrt(e2);
            double[] alpha, beta;
            double A = Series(datum, out alpha, out beta);

            double phi = latitude * Math.PI / 180.0;
            double lambda = CustomGrid.NormaliseLongitude(longitude - grid.LongitudeOfOrigin) * Math.PI / 180.0;

            double tauPrime = ConformalTau(Math.Tan(phi), e, e2);
            double xiPrime = Math.Atan2(tauPrime, Math.Cos(lambda));
            double etaPrime = Asinh(Math.Sin(lambda) / Math.Sqrt(tauPrime * tauPrime + Math.Cos(lambda) * Math.Cos(lambda)));

            double xi = xiPrime;
            double eta = etaPrime;
            for (int j = 1; j <= 6; j++)
            {
                xi += alpha[j] * Math.Sin(2 * j * xiPrime) * Math.Cosh(2 * j * etaPrime);
                eta += alpha[j] * Math.Cos(2 * j * xiPrime) * Math.Sinh(2 * j * etaPrime);
            }

            double k0 = grid.ScaleFactor;
            easting = grid.FalseEasting + k0 * A * eta;
            northing = grid.FalseNorthing + k0 * A * (xi - OriginXi(grid, e, e2, alpha));
        }

        internal static void Inverse(CustomGrid grid, CustomDatum datum, double easting, double northing, out double latitude, out double longitude)
        {
            double e2 = datum.E2;
            double e = Math.Sqrt(e2);
            double[] alpha, beta;
            double A = Series(datum, out alpha, out beta);

            double k0 = grid.ScaleFactor;
            double xi = (northing - grid.FalseNorthing) / (k0 * A) + OriginXi(grid, e, e2, alpha);
            double eta = (easting - grid.FalseEasting) / (k0 * A);

            double xiPrime = xi;
            double etaPrime = eta;
            for (int j = 1; j <= 6; j++)
            {
                xiPrime -= beta[j] * Math.Sin(2 * j * xi) * Math.Cosh(2 * j * eta);
                etaPrime -= beta[j] * Math.Cos(2 * j * xi) * Math.Sinh(2 * j * eta);
            }

            double sinhEta = Math.Sinh(etaPrime);
            double tauPrime = Math.Sin(xiPrime) / Math.Sqrt(sinhEta * sinhEta + Math.Cos(xiPrime) * Math.Cos(xiPrime));
            double lambda = Math.Atan2(sinhEta, Math.Cos(xiPrime));

            // Newton's method for tau = tan(phi) from the conformal tau'.
            double tau = tauPrime;
            for (int i = 0; i < 10; i++)
            {
                double tauI = ConformalTau(tau, e, e2);
                double dTau = (tauPrime - tauI) / Math.Sqrt(1 + tauI * tauI)
                    * (1 + (1 - e2) * tau * tau) / ((1 - e2) * Math.Sqrt(1 + tau * tau));
                tau += dTau;
                if (Math.Abs(dTau) < 1e-14)
                    break;
            }

            latitude = Math.Atan(tau) * 180.0 / Math.PI;
            longitude = grid.LongitudeOfOrigin + lambda * 180.0 / Math.PI;
        }

        /// <summary>
        /// The rectifying radius A and Krueger's coefficients alpha[1..6] (forward) and beta[1..6]
        /// (inverse).
        /// </summary>
        static double Series(CustomDatum datum, out double[] alpha, out double[] beta)
        {
            double f = datum.Flattening;
            double n = f / (2 - f);
            double n2 = n * n, n3 = n2 * n, n4 = n3 * n, n5 = n4 * n, n6 = n5 * n;

            alpha = new double[7];
            alpha[1] = n / 2 - 2 * n2 / 3 + 5 * n3 / 16 + 41 * n4 / 180 - 127 * n5 / 288 + 7891 * n6 / 37800;
            alpha[2] = 13 * n2 / 48 - 3 * n3 / 5 + 557 * n4 / 1440 + 281 * n5 / 630 - 1983433 * n6 / 1935360;
            alpha[3] = 61 * n3 / 240 - 103 * n4 / 140 + 15061 * n5 / 26880 + 167603 * n6 / 181440;
            alpha[4] = 49561 * n4 / 161280 - 179 * n5 / 168 + 6601661 * n6 / 7257600;
            alpha[5] = 34729 * n5 / 80640 - 3418889 * n6 / 1995840;
            alpha[6] = 212378941 * n6 / 319334400;

            beta = new double[7];
            beta[1] = n / 2 - 2 * n2 / 3 + 37 * n3 / 96 - n4 / 360 - 81 * n5 / 512 + 96199 * n6 / 604800;
            beta[2] = n2 / 48 + n3 / 15 - 437 * n4 / 1440 + 46 * n5 / 105 - 1118711 * n6 / 3870720;
            beta[3] = 17 * n3 / 480 - 37 * n4 / 840 - 209 * n5 / 4480 + 5569 * n6 / 90720;
            beta[4] = 4397 * n4 / 161280 - 11 * n5 / 504 - 830251 * n6 / 7257600;
            beta[5] = 4583 * n5 / 161280 - 108847 * n6 / 3991680;
            beta[6] = 20648693 * n6 / 638668800;

            return datum.SemiMajorAxis / (1 + n) * (1 + n2 / 4 + n4 / 64 + n6 / 256);
        }

        /// <summary>
        /// xi of the latitude of origin on the central meridian (the meridian arc there divided by A).
        /// </summary>
        static double OriginXi(CustomGrid grid, double e, double e2, double[] alpha)
        {
            if (grid.LatitudeOfOrigin == 0)
                return 0;
            double xiPrime = Math.Atan(ConformalTau(Math.Tan(grid.LatitudeOfOrigin * Math.PI / 180.0), e, e2));
            double xi = xiPrime;
            for (int j = 1; j <= 6; j++)
                xi += alpha[j] * Math.Sin(2 * j * xiPrime);
            return xi;
        }

        /// <summary>
        /// tan of the conformal latitude from tau = tan(phi).
        /// </summary>
        static double ConformalTau(double tau, double e, double e2)
        {
            double sinPhi = tau / Math.Sqrt(1 + tau * tau);
            double sigma = Math.Sinh(e * Atanh(e * sinPhi));
            return tau * Math.Sqrt(1 + sigma * sigma) - sigma * Math.Sqrt(1 + tau * tau);
        }

        static double Atanh(double x)
        {
            return 0.5 * Math.Log((1 + x) / (1 - x));
        }

        static double Asinh(double x)
        {
            return Math.Sign(x) * Math.Log(Math.Abs(x) + Math.Sqrt(x * x + 1));
        }
    }
}
