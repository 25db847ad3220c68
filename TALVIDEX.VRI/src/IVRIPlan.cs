using TALVIDEX.Common.GIS.Objects;

namespace TALVIDEX.VRI
{
    /// <summary>
    /// An application plan read from a rate map or from polygons.
    /// </summary>
    public interface IVRIPlan
    {
        string Name { get; set; }
        string Description { get; set; }
        ApplicationType Type { get; set; }
        TgaApplicationMap ApplicationMap { get; set; }
        PolygonCollection ApplicationPolygons { get; set; }
        PolygonCollection AvoidPolygons { get; set; }

        double GetRate(Point ratePoint);
        bool SaveToFile(string fullPath);
        bool LoadFromFile(string fullPath);
    }
}
