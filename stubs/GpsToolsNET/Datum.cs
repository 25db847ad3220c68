// Replacement of the GpsToolsNET library (datum/grid conversion), written from this project's callers; see README stubs/.
namespace GpsToolsNET
{
    /// <summary>
    /// Geodetic datums. The names are saved to files (CoordinateSystem.AppendData writes ToString and
    /// LoadFromXML matches it), so every member has its own value, also where two spellings of the
    /// code name one system (WGS_84/WGS84, GDA_94/GDA94, NZGD_49/NEW_ZEALAND_GRIDS_1949): such
    /// twins share one CustomDatum and so behave alike. Each datum's ellipsoid and shift to WGS 84
    /// are in CustomDatum.
    /// </summary>
    public enum Datum
    {
        WGS_84 = 0,
        WGS84 = 1,
        WGS_72 = 2,
        ETRS_89 = 3,
        OSGB_36 = 4,
        IRELAND_65 = 5,
        CH_1903_PLUS = 6,
        RT_90 = 7,
        FINLAND_HAYFORD = 8,
        LUREF = 9,
        AGD_84 = 10,
        GDA_94 = 11,
        GDA94 = 12,
        MGI = 13,
        NZGD_49 = 14,
        NEW_ZEALAND_GRIDS_1949 = 15,
        NEW_ZEALAND_1949 = 16,
        NZGD_2000 = 17,
        NTF = 18,
        BD_72 = 19,
        ED_50 = 20,
        ED_50_DENMARK = 21,
        DHDN_RAUENBERG = 22,
        NAD_83 = 23,
        NAD_27_US_ALASKA = 24,
        NAD_27_US_EAST = 25,
        NAD_27_US_CONUS = 26,
        NAD_27_US_WEST = 27,
        AMERSFOORT = 28,
        ROME_40 = 29,
        NGO_48 = 30,
        JTSK_DATUM = 31
    }
}
