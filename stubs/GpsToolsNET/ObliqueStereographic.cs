// Replacement of the GpsToolsNET library (datum/grid conversion), written from this project's callers; see README stubs/.
using System;

namespace GpsToolsNET
{
    /// <summary>
    /// Oblique stereographic (the Dutch RD grid): the ellipsoid is mapped conformally onto a sphere
    /// and the sphere projected stereographically, after EPSG Guidance Note 7-2, method 9809.
    /// </summary>
    internal static class ObliqueStereographic
    {
        internal static void Forward(CustomGrid grid, CustomDatum datum, double latitude, double longitude, out double easting, out double northing)
        {
            double e, n, c, R, chi0, lambda0;
            Constants(grid, datum, out e, out n, out c, out R, out chi0, out lambda0);

            double phi = latitude * Math.PI / 180.0;
            double lambda = lambda0 + CustomGrid.NormaliseLongitude(longitude - grid.LongitudeOfOrigin) * Math.PI / 180.0;
            double bigLambda = n * (lambda - lambda0) + lambda0;
            double sinPhi = Math.Sin(phi);
            double sa = (1 + sinPhi) / (1 - sinPhi);
            double sb = (1 - e * sinPhi) / (1 + e * sinPhi);
            double w = c * Math.Pow(sa * Math.Pow(sb, e), n);
            double chi = Math.Asin((w - 1) / (w + 1));

            double dL = bigLambda - lambda0;
            double b = 1 + Math.Sin(chi) * Math.Sin(chi0) + Math.Cos(chi) * Math.Cos(chi0) * Math.Cos(dL);
            double k = 2 * R * grid.ScaleFactor;
            easting = grid.FalseEasting + k * Math.Cos(chi) * Math.Sin(dL) / b;
            northing = grid.FalseNorthing + k * (Math.Sin(chi) * Math.Cos(chi0) - Math.Cos(chi) * Math.Sin(chi0) * Math.Cos(dL)) / b;
        }

        internal static void Inverse(CustomGrid grid, CustomDatum datum, double easting, double northing, out double latitude, out double longitude)
        {
            double e, n, c, R, chi0, lambda0;
            Constants(grid, datum, out e, out n, out c, out R, out chi0, out lambda0);
            double e2 = e * e;

            double dE = easting - grid.FalseEasting;
            double dN = northing - grid.FalseNorthing;
            double k = R * grid.ScaleFactor;
            double g = 2 * k * Math.Tan(Math.PI / 4 - chi0 / 2);
            double h = 4 * k * Math.Tan(chi0) + g;
            double i = Math.Atan(dE / (h + dN));
            double j = Math.Atan(dE / (g - dN)) - i;
            double chi = chi0 + 2 * Math.Atan((dN - dE * Math.Tan(j / 2)) / (2 * k));
            double bigLambda = j + 2 * i + lambda0;
            double lambda = (bigLambda - lambda0) / n + lambda0;

            double sinChi = Math.Sin(chi);
            double psi = 0.5 * Math.Log((1 + sinChi) / (c * (1 - sinChi))) / n;
            double phi = 2 * Math.Atan(Math.Exp(psi)) - Math.PI / 2;
            for (int it = 0; it < 20; it++)
            {
                double sinPhi = Math.Sin(phi);
                double psiI = Math.Log(Math.Tan(phi / 2 + Math.PI / 4) * Math.Pow((1 - e * sinPhi) / (1 + e * sinPhi), e / 2));
                double next = phi - (psiI - psi) * Math.Cos(phi) * (1 - e2 * sinPhi * sinPhi) / (1 - e2);
                bool done = Math.Abs(next - phi) < 1e-14;
                phi = next;
                if (done)
                    break;
            }

            latitude = phi * 180.0 / Math.PI;
            longitude = grid.LongitudeOfOrigin + (lambda - lambda0) * 180.0 / Math.PI;
        }

        static void Constants(CustomGrid grid, CustomDatum datum, out double e, out double n, out double c, out double R, out double chi0, out double lambda0)
        {
            double e2 = datum.E2;
            e = Math.Sqrt(e2);
            double phi0 = grid.LatitudeOfOrigin * Math.PI / 180.0;
            lambda0 = grid.LongitudeOfOrigin * Math.PI / 180.0;
            double sinPhi0 = Math.Sin(phi0);
            double cosPhi0 = Math.Cos(phi0);
            double rho0 = datum.SemiMajorAxis * (1 - e2) / Math.Pow(1 - e2 * sinPhi0 * sinPhi0, 1.5);
            double nu0 = datum.SemiMajorAxis / Math.Sqrt(1 - e2 * sinPhi0 * sinPhi0);
            R = Math.Sqrt(rho0 * nu0);
            n = Math.Sqrt(1 + e2 * Math.Pow(cosPhi0, 4) / (1 - e2));
            double s1 = (1 + sinPhi0) / (1 - sinPhi0);
            double s2 = (1 - e * sinPhi0) / (1 + e * sinPhi0);
            double w1 = Math.Pow(s1 * Math.Pow(s2, e), n);
            double sinChi0 = (w1 - 1) / (w1 + 1);
            c = (n + sinPhi0) * (1 - sinChi0) / ((n - sinPhi0) * (1 + sinChi0));
            double w2 = c * w1;
            chi0 = Math.Asin((w2 - 1) / (w2 + 1));
        }
    }
}
