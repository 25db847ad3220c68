using System;
using GpsToolsNET;
using Xunit;

namespace Tests
{
    public class GpsToolsTests
    {
        // Grid coordinates as the callers get them: latitude/longitude set in the given datum, then
        // read in the grid (the datum is set first, so no datum shift happens).
        private static Position Place(Datum datum, Grid grid, double latitude, double longitude)
        {
            Position p = new Position();
            p.Datum = datum;
            p.Grid = grid;
            p.Latitude = latitude;
            p.Longitude = longitude;
            return p;
        }

        // Grid coordinates back to latitude/longitude, in the order CoordinateSystem.RecalcLatLonWGS84
        // sets them.
        private static Position FromGrid(Datum datum, Grid grid, string zone, double easting, double northing)
        {
            Position p = new Position();
            p.Datum = datum;
            p.Grid = grid;
            if (zone != "")
                p.Zone = zone;
            p.Northing = northing;
            p.Easting = easting;
            return p;
        }

        [Fact]
        public void PublishedReferencePointsProjectAndInvert()
        {
            // UTM: J. P. Snyder, Map Projections - A Working Manual, USGS Professional Paper 1395
            // (1987), p. 269: Clarke 1866, 40d30'N 73d30'W, zone 18 -> x = 127 106.5 m (from the
            // central meridian), y = 4 484 124.4 m.
            Position utm = Place(Datum.NAD_27_US_CONUS, Grid.UTM_NORTH, 40.5, -73.5);
            Assert.Equal("18", utm.Zone);
            Assert.Equal(627106.5, utm.Easting, 1);
            Assert.Equal(4484124.4, utm.Northing, 1);
            Position utmBack = FromGrid(Datum.NAD_27_US_CONUS, Grid.UTM_NORTH, "18", 627106.467, 4484124.434);
            Assert.Equal(40.5, utmBack.Latitude, 7);
            Assert.Equal(-73.5, utmBack.Longitude, 7);

            // NZTM2000: the test points of LINZ's NZTM2000 conversion software (nztm.zip):
            // NZGD2000 -34.444065991, 172.739193967 <-> E 1576041.150, N 6188574.240.
            Position nztm = Place(Datum.NZGD_2000, Grid.NZTM, -34.444065991, 172.739193967);
            Assert.Equal("", nztm.Zone);
            Assert.Equal(1576041.150, nztm.Easting, 3);
            Assert.Equal(6188574.240, nztm.Northing, 3);
            Position nztmBack = FromGrid(Datum.NZGD_2000, Grid.NZTM, "", 1576041.150, 6188574.240);
            Assert.Equal(-34.444065991, nztmBack.Latitude, 8);
            Assert.Equal(172.739193967, nztmBack.Longitude, 8);

            // NZMG: LINZ's check point for the NZ Map Grid formulae (also in GeoTools'
            // NewZealandMapGridTest): NZGD1949 -34.444066, 172.739194 -> E 2487100.638,
            // N 6751049.719. The angles are given to 1e-6 degree, so agreement is to 0.1 m.
            Position nzmg = Place(Datum.NEW_ZEALAND_GRIDS_1949, Grid.NEW_ZEALAND_MT_NZ_MAP, -34.444066, 172.739194);
            Assert.InRange(nzmg.Easting, 2487100.538, 2487100.738);
            Assert.InRange(nzmg.Northing, 6751049.619, 6751049.819);
            Position nzmgBack = FromGrid(Datum.NZGD_49, Grid.NZMG, "", 2487100.638, 6751049.719);
            Assert.InRange(nzmgBack.Latitude, -34.444067, -34.444065);
            Assert.InRange(nzmgBack.Longitude, 172.739193, 172.739195);
        }

        [Fact]
        public void Wgs84ToGridAndBackKeepsTheLocation()
        {
            // As CoordinateSystem.CalculateEastNorth: placed in WGS_84 / UTM_NORTH, then switched.
            object[][] cases =
            {
                new object[] { Datum.GDA94, Grid.MGAS, "55", -37.8, 144.96 },
                new object[] { Datum.WGS84, Grid.Grid_South, "", -43.5, 172.6 },
                new object[] { Datum.WGS84, Grid.Universal, "", -43.5, 172.6 },
                new object[] { Datum.NEW_ZEALAND_GRIDS_1949, Grid.NEW_ZEALAND_MT_NZ_MAP, "", -41.29, 174.78 },
                new object[] { Datum.NZGD_2000, Grid.NZTM, "", -46.4, 168.35 },
                new object[] { Datum.OSGB_36, Grid.BRITISH_GRID, "", 52.66, 1.72 },
                new object[] { Datum.DHDN_RAUENBERG, Grid.DHDN, "", 50.1, 8.7 },
                new object[] { Datum.ETRS_89, Grid.FRENCH_GRID_RGF_93, "", 48.85, 2.35 },
                new object[] { Datum.BD_72, Grid.BELGIUM_GRID, "", 50.85, 4.35 },
                new object[] { Datum.AMERSFOORT, Grid.DUTCH_GRID, "", 52.37, 4.89 },
                new object[] { Datum.CH_1903_PLUS, Grid.SWISS_GRID, "", 46.2, 6.15 },
                new object[] { Datum.JTSK_DATUM, Grid.JTSK_GRID, "", 50.08, 14.42 }
            };
            foreach (object[] c in cases)
            {
                Datum datum = (Datum)c[0];
                Grid grid = (Grid)c[1];
                Position p = Place(Datum.WGS_84, Grid.UTM_NORTH, (double)c[3], (double)c[4]);
                p.Datum = datum;
                p.Grid = grid;
                if ((string)c[2] != "")
                    p.Zone = (string)c[2];

                Position back = FromGrid(datum, grid, p.Zone, p.Easting, p.Northing);
                back.Datum = Datum.WGS_84;
                back.Grid = Grid.UTM_NORTH;
                Assert.True(Math.Abs(back.Latitude - (double)c[3]) < 1e-7, grid + " latitude " + back.Latitude);
                Assert.True(Math.Abs(back.Longitude - (double)c[4]) < 1e-7, grid + " longitude " + back.Longitude);
            }

            // The datum shift itself: WGS84 -41.29, 174.78 in NZGD1949 by EPSG transformation 1564
            // (value from PROJ 9.1 cs2cs with the same parameters): -41.291712260, 174.779835853.
            Position nz = Place(Datum.WGS84, Grid.GLOBAL_6, -41.29, 174.78);
            nz.Datum = Datum.NZGD_49;
            Assert.Equal(-41.291712260, nz.Latitude, 8);
            Assert.Equal(174.779835853, nz.Longitude, 8);

            // Zones: getZone reads the zone at latitude 40; a forced zone is kept and used, "" goes
            // back to the zone at the location; the hemisphere of Universal is its band letter.
            Position z = Place(Datum.WGS84, Grid.GLOBAL_6, 40, 172.6);
            z.Grid = Grid.SOUTH_GRID;
            Assert.Equal("59", z.Zone);
            z.Grid = Grid.Universal;
            Assert.Equal("59T", z.Zone);
            z.Grid = Grid.UTM_SOUTH;
            double east59 = z.Easting;
            z.Zone = "60";
            Assert.Equal("60", z.Zone);
            Assert.True(z.Easting < east59 - 400000);
            Assert.Equal(177.0, z.CustomGrid.LongitudeOfOrigin);
            z.Zone = "";
            Assert.Equal(east59, z.Easting, 3);
            Assert.Equal(171.0, z.CustomGrid.LongitudeOfOrigin);
        }

        [Fact]
        public void SavedNamesReloadAsTheirOwnMembers()
        {
            // CoordinateSystem writes Datum/Grid ToString and reloads by matching it: two names on
            // one value would reload as the other name.
            foreach (Type t in new[] { typeof(Datum), typeof(Grid) })
                foreach (string name in Enum.GetNames(t))
                    Assert.Equal(name, Enum.Parse(t, name).ToString());

            // CreateShapePrjFile finds the New Zealand Map Grid projection under the key "4".
            Position p = new Position();
            p.Grid = Grid.NEW_ZEALAND_MT_NZ_MAP;
            Assert.Equal("4", p.CustomGrid.Algorithm.ToString());
            p.Datum = Datum.NEW_ZEALAND_GRIDS_1949;
            Assert.Equal(297.0, p.CustomDatum.InverseFlattering);
            Assert.Equal(6378388.0, p.CustomDatum.SemiMajorAxis);
        }
    }
}
