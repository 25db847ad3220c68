namespace TALVIDEX.Common.GIS.GeoJSON
{
    /// <summary>
    /// GeoJSON geometry types, spelled as the "type" member writes them.
    /// </summary>
    public enum GeometryType
    {
        Point,
        LineString,
        Polygon,
        MultiPoint,
        MultiLineString,
        MultiPolygon
    }
}
