// Replacement of the GpsToolsNET library (datum/grid conversion), written from this project's callers; see README stubs/.
using System;

namespace GpsToolsNET
{
    /// <summary>
    /// Krovak oblique conic conformal (S-JTSK), north orientated: easting = -westing and
    /// northing = -southing, so Czech and Slovak coordinates are negative; after EPSG Guidance Note
    /// 7-2, methods 9819 and 1041.
    /// </summary>
    internal static class Krovak
    {
        internal static void Forward(CustomGrid grid, CustomDatum datum, double latitude, double longitude, out double easting, out double northing)
        {
            double e, alphaC, phiP, B, t0, n, r0;
            Constants(grid, datum, out e, out alphaC, out phiP, out B, out t0, out n, out r0);

            double phi = latitude * Math.PI / 180.0;
            double eSinPhi = e * Math.Sin(phi);
            double U = 2 * (Math.Atan(t0 * Math.Pow(Math.Tan(phi / 2 + Math.PI / 4), B) / Math.Pow((1 + eSinPhi) / (1 - eSinPhi), e * B / 2)) - Math.PI / 4);
            double V = B * CustomGrid.NormaliseLongitude(grid.LongitudeOfOrigin - longitude) * Math.PI / 180.0;
            double T = Math.Asin(Math.Cos(alphaC) * Math.Sin(U) + Math.Sin(alphaC) * Math.Cos(U) * Math.Cos(V));
            double D = Math.Asin(Math.Cos(U) * Math.Sin(V) / Math.Cos(T));
            double theta = n * D;
            double r = r0 * Math.Pow(Math.Tan(Math.PI / 4 + phiP / 2), n) / Math.Pow(Math.Tan(T / 2 + Math.PI / 4), n);

            double southing = r * Math.Cos(theta) + grid.FalseNorthing;
            double westing = r * Math.Sin(theta) + grid.FalseEasting;
            easting = -westing;
            northing = -southing;
        }

        internal static void Inverse(CustomGrid grid, CustomDatum datum, double easting, double northing, out double latitude, out double longitude)
        {
            double e, alphaC, phiP, B, t0, n, r0;
            Constants(grid, datum, out e, out alphaC, out phiP, out B, out t0, out n, out r0);

            double xp = -northing - grid.FalseNorthing;
            double yp = -easting - grid.FalseEasting;
            double r = Math.Sqrt(xp * xp + yp * yp);
            double theta = Math.Atan2(yp, xp);
            double D = theta / Math.Sin(phiP);
            double T = 2 * (Math.Atan(Math.Pow(r0 / r, 1 / n) * Math.Tan(Math.PI / 4 + phiP / 2)) - Math.PI / 4);
            double U = Math.Asin(Math.Cos(alphaC) * Math.Sin(T) - Math.Sin(alphaC) * Math.Cos(T) * Math.Cos(D));
            double V = Math.Asin(Math.Cos(T) * Math.Sin(D) / Math.Cos(U));

            double phi = U;
            for (int i = 0; i < 20; i++)
            {
                double eSinPhi = e * Math.Sin(phi);
                double next = 2 * (Math.Atan(Math.Pow(t0, -1 / B) * Math.Pow(Math.Tan(U / 2 + Math.PI / 4), 1 / B)
                    * Math.Pow((1 + eSinPhi) / (1 - eSinPhi), e / 2)) - Math.PI / 4);
                bool done = Math.Abs(next - phi) < 1e-14;
                phi = next;
                if (done)
                    break;
            }

            latitude = phi * 180.0 / Math.PI;
            longitude = grid.LongitudeOfOrigin - V / B * 180.0 / Math.PI;
        }

        static void Constants(CustomGrid grid, CustomDatum datum, out double e, out double alphaC, out double phiP, out double B, out double t0, out double n, out double r0)
        {
            double e2 = datum.E2;
            e = Math.Sqrt(e2);
            double phiC = grid.LatitudeOfOrigin * Math.PI / 180.0;
            alphaC = grid.Azimuth * Math.PI / 180.0;
            phiP = grid.PseudoStandardParallel * Math.PI / 180.0;
            double sinPhiC = Math.Sin(phiC);

            double A = datum.SemiMajorAxis * Math.Sqrt(1 - e2) / (1 - e2 * sinPhiC * sinPhiC);
            B = Math.Sqrt(1 + e2 * Math.Pow(Math.Cos(phiC), 4) / (1 - e2));
            double gamma0 = Math.Asin(sinPhiC / B);
            t0 = Math.Tan(Math.PI / 4 + gamma0 / 2) * Math.Pow((1 + e * sinPhiC) / (1 - e * sinPhiC), e * B / 2)
                / Math.Pow(Math.Tan(Math.PI / 4 + phiC / 2), B);
            n = Math.Sin(phiP);
            r0 = grid.ScaleFactor * A / Math.Tan(phiP);
        }
    }
}
