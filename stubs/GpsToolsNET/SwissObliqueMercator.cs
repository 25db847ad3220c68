// Replacement of the GpsToolsNET library (datum/grid conversion), written from this project's callers; see README stubs/.
using System;

namespace GpsToolsNET
{
    /// <summary>
    /// Swiss oblique Mercator (LV03, LV95): the ellipsoid is mapped conformally onto a sphere, the
    /// sphere rotated to put the origin (Bern) on its equator, and projected with Mercator; after
    /// swisstopo's "Formulas and constants for the calculation of the Swiss conformal cylindrical
    /// projection and for the transformation between coordinate systems" (EPSG method 9815).
    /// </summary>
    internal static class SwissObliqueMercator
    {
        internal static void Forward(CustomGrid grid, CustomDatum datum, double latitude, double longitude, out double easting, out double northing)
        {
            double e, alpha, b0, K, R;
            Constants(grid, datum, out e, out alpha, out b0, out K, out R);

            double phi = latitude * Math.PI / 180.0;
            double eSinPhi = e * Math.Sin(phi);
            double S = alpha * Math.Log(Math.Tan(Math.PI / 4 + phi / 2)) - alpha * e / 2 * Math.Log((1 + eSinPhi) / (1 - eSinPhi)) + K;
            double b = 2 * (Math.Atan(Math.Exp(S)) - Math.PI / 4);
            double l = alpha * CustomGrid.NormaliseLongitude(longitude - grid.LongitudeOfOrigin) * Math.PI / 180.0;

            double lBar = Math.Atan(Math.Sin(l) / (Math.Sin(b0) * Math.Tan(b) + Math.Cos(b0) * Math.Cos(l)));
            double bBar = Math.Asin(Math.Cos(b0) * Math.Sin(b) - Math.Sin(b0) * Math.Cos(b) * Math.Cos(l));

            double k = R * grid.ScaleFactor;
            easting = grid.FalseEasting + k * lBar;
            northing = grid.FalseNorthing + k / 2 * Math.Log((1 + Math.Sin(bBar)) / (1 - Math.Sin(bBar)));
        }

        internal static void Inverse(CustomGrid grid, CustomDatum datum, double easting, double northing, out double latitude, out double longitude)
        {
            double e, alpha, b0, K, R;
            Constants(grid, datum, out e, out alpha, out b0, out K, out R);

            double k = R * grid.ScaleFactor;
            double lBar = (easting - grid.FalseEasting) / k;
            double bBar = 2 * (Math.Atan(Math.Exp((northing - grid.FalseNorthing) / k)) - Math.PI / 4);

            double b = Math.Asin(Math.Cos(b0) * Math.Sin(bBar) + Math.Sin(b0) * Math.Cos(bBar) * Math.Cos(lBar));
            double l = Math.Atan(Math.Sin(lBar) / (Math.Cos(b0) * Math.Cos(lBar) - Math.Sin(b0) * Math.Tan(bBar)));

            double phi = b;
            double isoB = (Math.Log(Math.Tan(Math.PI / 4 + b / 2)) - K) / alpha;
            for (int i = 0; i < 20; i++)
            {
                double S = isoB + e * Math.Log(Math.Tan(Math.PI / 4 + Math.Asin(e * Math.Sin(phi)) / 2));
                double next = 2 * Math.Atan(Math.Exp(S)) - Math.PI / 2;
                bool done = Math.Abs(next - phi) < 1e-14;
                phi = next;
                if (done)
                    break;
            }

            latitude = phi * 180.0 / Math.PI;
            longitude = grid.LongitudeOfOrigin + l / alpha * 180.0 / Math.PI;
        }

        static void Constants(CustomGrid grid, CustomDatum datum, out double e, out double alpha, out double b0, out double K, out double R)
        {
            double e2 = datum.E2;
            e = Math.Sqrt(e2);
            double phi0 = grid.LatitudeOfOrigin * Math.PI / 180.0;
            double sinPhi0 = Math.Sin(phi0);
            R = datum.SemiMajorAxis * Math.Sqrt(1 - e2) / (1 - e2 * sinPhi0 * sinPhi0);
            alpha = Math.Sqrt(1 + e2 / (1 - e2) * Math.Pow(Math.Cos(phi0), 4));
            b0 = Math.Asin(sinPhi0 / alpha);
            K = Math.Log(Math.Tan(Math.PI / 4 + b0 / 2)) - alpha * Math.Log(Math.Tan(Math.PI / 4 + phi0 / 2))
                + alpha * e / 2 * Math.Log((1 + e * sinPhi0) / (1 - e * sinPhi0));
        }
    }
}
