// Replacement of the GpsToolsNET library (datum/grid conversion), written from this project's callers; see README stubs/.
namespace GpsToolsNET
{
    /// <summary>
    /// The projection method of a grid (CustomGrid.Algorithm). CoordinateSystem.CreateShapePrjFile
    /// looks the ESRI projection name up by ToString, and finds the New Zealand Map Grid under "4":
    /// value 4 is that method and has no name, so its ToString is "4".
    /// </summary>
    public enum Algorithm
    {
        GAUSS = 1,
        OBLIQUE_MERCATOR = 2,
        TRANSVERSE_MERCATOR = 3,
        // 4: New Zealand Map Grid (unnamed, see above).
        LAMBERT_2SP = 5,
        LAMBERT_1SP = 6,
        STEREOGRAPHIC = 7,
        JTSK_PROJECTION = 8
    }
}
