// Replacement of the GpsToolsNET library (datum/grid conversion), written from this project's callers; see README stubs/.
using System;

namespace GpsToolsNET
{
    /// <summary>
    /// Lambert conic conformal with one standard parallel (the latitude of origin, with a scale
    /// factor) or two (StandardParallel1/2, scale 1), after EPSG Guidance Note 7-2, methods 9801 and
    /// 9802.
    /// </summary>
    internal static class LambertConicConformal
    {
        internal static void Forward(CustomGrid grid, CustomDatum datum, double latitude, double longitude, out double easting, out double northing)
        {
            double n, aF, rF;
            Constants(grid, datum, out n, out aF, out rF);
            double e = Math.Sqrt(datum.E2);

            double r = aF * Math.Pow(T(latitude * Math.PI / 180.0, e), n);
            double theta = n * CustomGrid.NormaliseLongitude(longitude - grid.LongitudeOfOrigin) * Math.PI / 180.0;

            easting = grid.FalseEasting + r * Math.Sin(theta);
            northing = grid.FalseNorthing + rF - r * Math.Cos(theta);
        }

        internal static void Inverse(CustomGrid grid, CustomDatum datum, double easting, double northing, out double latitude, out double longitude)
        {
            double n, aF, rF;
            Constants(grid, datum, out n, out aF, out rF);
            double e = Math.Sqrt(datum.E2);

            double dE = easting - grid.FalseEasting;
            double dN = rF - (northing - grid.FalseNorthing);
            double r = Math.Sign(n) * Math.Sqrt(dE * dE + dN * dN);
            double theta = n > 0 ? Math.Atan2(dE, dN) : Math.Atan2(-dE, -dN);
            double t = Math.Pow(r / aF, 1.0 / n);

            double phi = Math.PI / 2 - 2 * Math.Atan(t);
            for (int i = 0; i < 20; i++)
            {
                double eSinPhi = e * Math.Sin(phi);
                double next = Math.PI / 2 - 2 * Math.Atan(t * Math.Pow((1 - eSinPhi) / (1 + eSinPhi), e / 2));
                bool done = Math.Abs(next - phi) < 1e-14;
                phi = next;
                if (done)
                    break;
            }

            latitude = phi * 180.0 / Math.PI;
            longitude = grid.LongitudeOfOrigin + theta / n * 180.0 / Math.PI;
        }

        /// <summary>
        /// The cone constant n, a F k0 (so that r = aF t^n) and r at the latitude of origin.
        /// </summary>
        static void Constants(CustomGrid grid, CustomDatum datum, out double n, out double aF, out double rF)
        {
            double e = Math.Sqrt(datum.E2);
            double phi0 = grid.LatitudeOfOrigin * Math.PI / 180.0;
            double F;

            if (grid.Algorithm == Algorithm.LAMBERT_2SP)
            {
                double phi1 = grid.StandardParallel1 * Math.PI / 180.0;
                double phi2 = grid.StandardParallel2 * Math.PI / 180.0;
                double m1 = M(phi1, e), m2 = M(phi2, e);
                double t1 = T(phi1, e), t2 = T(phi2, e);
                n = (Math.Log(m1) - Math.Log(m2)) / (Math.Log(t1) - Math.Log(t2));
                F = m1 / (n * Math.Pow(t1, n));
            }
            else
            {
                n = Math.Sin(phi0);
                F = M(phi0, e) / (n * Math.Pow(T(phi0, e), n));
            }

            aF = datum.SemiMajorAxis * F * grid.ScaleFactor;
            // At a pole of origin t is 0 and so is r.
            rF = Math.Abs(grid.LatitudeOfOrigin) == 90 ? 0 : aF * Math.Pow(T(phi0, e), n);
        }

        static double M(double phi, double e)
        {
            double s = e * Math.Sin(phi);
            return Math.Cos(phi) / Math.Sqrt(1 - s * s);
        }

        static double T(double phi, double e)
        {
            double s = e * Math.Sin(phi);
            return Math.Tan(Math.PI / 4 - phi / 2) / Math.Pow((1 - s) / (1 + s), e / 2);
        }
    }
}
