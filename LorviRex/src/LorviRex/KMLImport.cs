/*
 * Deserialises KML into a tree: the root's single Item is one Document, Folder or Placemark,
 * Documents and Folders nest further features in Items1, and a placemark's Item1 holds one
 * geometry, which a multi-geometry nests further. The element name picks the concrete class
 * through the XmlElement attributes, and the XmlInclude lists let the abstract bases hold those
 * classes. Every type sits in the one Namespace, so elements in any other namespace are not
 * matched.
 */
using System.Xml.Serialization;

// The part of the KML 2.1 schema (http://earth.google.com/kml/2.1) that ImportFile and
// RecursiveAddKML read, as classes for XmlSerializer: documents and folders of placemarks whose
// geometry is a point, line string, polygon or a multi-geometry of them. Other elements are
// skipped when reading.
namespace KMLImport
{
    [XmlRoot("kml", Namespace = KmlType.Namespace)]
    [XmlType(Namespace = KmlType.Namespace)]
    public class KmlType
    {
        /// <summary>
        /// Changing this changes which KML files deserialise, as every type here uses it.
        /// </summary>
        public const string Namespace = "http://earth.google.com/kml/2.1";

        [XmlElement("Document", typeof(DocumentType))]
        [XmlElement("Folder", typeof(FolderType))]
        [XmlElement("Placemark", typeof(PlacemarkType))]
        public FeatureType Item;
    }

    [XmlType(Namespace = KmlType.Namespace)]
    [XmlInclude(typeof(DocumentType))]
    [XmlInclude(typeof(FolderType))]
    [XmlInclude(typeof(PlacemarkType))]
    public abstract class FeatureType
    {
        public string name;
        public string address;
    }

    [XmlType(Namespace = KmlType.Namespace)]
    public class DocumentType : FeatureType
    {
        /// <summary>
        /// Children in document order, kinds mixed; null when there are none.
        /// </summary>
        [XmlElement("Document", typeof(DocumentType))]
        [XmlElement("Folder", typeof(FolderType))]
        [XmlElement("Placemark", typeof(PlacemarkType))]
        public FeatureType[] Items1;
    }

    [XmlType(Namespace = KmlType.Namespace)]
    public class FolderType : FeatureType
    {
        [XmlElement("Document", typeof(DocumentType))]
        [XmlElement("Folder", typeof(FolderType))]
        [XmlElement("Placemark", typeof(PlacemarkType))]
        public FeatureType[] Items1;
    }

    [XmlType(Namespace = KmlType.Namespace)]
    public class PlacemarkType : FeatureType
    {
        /// <summary>
        /// One geometry; null when the placemark has none.
        /// </summary>
        [XmlElement("Point", typeof(PointType))]
        [XmlElement("LineString", typeof(LineStringType))]
        [XmlElement("Polygon", typeof(PolygonType))]
        [XmlElement("MultiGeometry", typeof(MultiGeometryType))]
        public GeometryType Item1;
    }

    /// <summary>
    /// Holds no data; it only lets one field take any geometry kind.
    /// </summary>
    [XmlType(Namespace = KmlType.Namespace)]
    [XmlInclude(typeof(PointType))]
    [XmlInclude(typeof(LineStringType))]
    [XmlInclude(typeof(PolygonType))]
    [XmlInclude(typeof(MultiGeometryType))]
    public abstract class GeometryType
    {
    }

    [XmlType(Namespace = KmlType.Namespace)]
    public class MultiGeometryType : GeometryType
    {
        [XmlElement("Point", typeof(PointType))]
        [XmlElement("LineString", typeof(LineStringType))]
        [XmlElement("Polygon", typeof(PolygonType))]
        [XmlElement("MultiGeometry", typeof(MultiGeometryType))]
        public GeometryType[] Items;
    }

    /// <summary>
    /// coordinates: "lon,lat[,alt]" tuples separated by white space.
    /// </summary>
    [XmlType(Namespace = KmlType.Namespace)]
    public class PointType : GeometryType
    {
        /// <summary>
        /// Kept as raw text; nothing here parses the tuples.
        /// </summary>
        public string coordinates;
    }

    [XmlType(Namespace = KmlType.Namespace)]
    public class LineStringType : GeometryType
    {
        public string coordinates;
    }

    [XmlType(Namespace = KmlType.Namespace)]
    public class PolygonType : GeometryType
    {
        /// <summary>
        /// Only the outer ring is mapped, so a polygon's holes are not read.
        /// </summary>
        public boundaryType outerBoundaryIs;
    }

    [XmlType(Namespace = KmlType.Namespace)]
    public class boundaryType
    {
        public LinearRingType LinearRing;
    }

    [XmlType(Namespace = KmlType.Namespace)]
    public class LinearRingType
    {
        public string coordinates;
    }
}
