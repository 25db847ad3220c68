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
