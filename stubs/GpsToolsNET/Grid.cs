// Replacement of the GpsToolsNET library (datum/grid conversion), written from this project's callers; see README stubs/.
namespace GpsToolsNET
{
    /// <summary>
    /// Map grids (projections). As with Datum, the names are saved to files, so each member has its
    /// own value; the spellings the code uses for one system share one definition in CustomGrid:
    /// UTM north = UTM_NORTH, NORTH_GRID, Default_Grid, MGA (and the UTM_* grids of the .prj table);
    /// UTM south = UTM_SOUTH, SOUTH_GRID, Grid_South, MGAS, UTM_AMG_84, UTM_MGA_94;
    /// UTM with the hemisphere in the zone's latitude band letter ("59G") = GLOBAL_6, Universal,
    /// USNationalGrid; New Zealand Map Grid = NZMG, NEW_ZEALAND_MT_NZ_MAP.
    /// A grid projects on the ellipsoid of the Position's datum (New Zealand Map Grid has its own
    /// fixed coefficients).
    /// </summary>
    public enum Grid
    {
        GLOBAL_6 = 0,
        UTM_NORTH = 1,
        UTM_SOUTH = 2,
        NORTH_GRID = 3,
        SOUTH_GRID = 4,
        Default_Grid = 5,
        Grid_South = 6,
        Universal = 7,
        USNationalGrid = 8,
        MGA = 9,
        MGAS = 10,
        UTM_MGA_94 = 11,
        UTM_AMG_84 = 12,
        UTM_ETRS_89 = 13,
        UTM_ED_50 = 14,
        UTM_ED_50_DENMARK = 15,
        UTM_NAD_27 = 16,
        UTM_NAD_83 = 17,
        NZTM = 18,
        NZMG = 19,
        NEW_ZEALAND_MT_NZ_MAP = 20,
        BRITISH_GRID = 21,
        IRISH_GRID = 22,
        IRISH_GRID_ITM = 23,
        SWEDISH_GRID = 24,
        SWEDISH_GRID_5gonV = 25,
        FINNISH_GRID_ZONE_1 = 26,
        FINNISH_GRID_ZONE_2 = 27,
        FINNISH_GRID_ZONE_3 = 28,
        FINNISH_GRID_ZONE_4 = 29,
        LUXEMBOURG_GRID = 30,
        AUSTRIAN_GRID_M28 = 31,
        AUSTRIAN_GRID_M31 = 32,
        AUSTRIAN_GRID_M34 = 33,
        ITALIAN_GRID_ZONE_1 = 34,
        ITALIAN_GRID_ZONE_2 = 35,
        NORWEGIAN_GRID_ZONE_1 = 36,
        NORWEGIAN_GRID_ZONE_2 = 37,
        NORWEGIAN_GRID_ZONE_3 = 38,
        NORWEGIAN_GRID_ZONE_4 = 39,
        NORWEGIAN_GRID_ZONE_5 = 40,
        NORWEGIAN_GRID_ZONE_6 = 41,
        NORWEGIAN_GRID_ZONE_7 = 42,
        NORWEGIAN_GRID_ZONE_8 = 43,
        DHDN = 44,
        FRENCH_GRID_ZONE_1 = 45,
        FRENCH_GRID_ZONE_2 = 46,
        FRENCH_GRID_ZONE_3 = 47,
        FRENCH_GRID_ZONE_4 = 48,
        FRENCH_GRID_ZONE_2_ETENDU = 49,
        FRENCH_GRID_RGF_93 = 50,
        BELGIUM_GRID = 51,
        DUTCH_GRID = 52,
        SWISS_GRID = 53,
        SWISS_GRID_LV95 = 54,
        JTSK_GRID = 55
    }
}
