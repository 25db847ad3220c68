using System.Xml;

namespace TALVIDEX.Common.Interfaces
{
    /// <summary>
    /// Saved to and loaded from the project's XML files (not System.Xml.Serialization's interface).
    /// XMLDocName is the element name the object is written under.
    /// </summary>
    public interface IXmlSerializable
    {
        string XMLDocName { get; }
        XmlElement GetXmlElement(XmlDocument doc);
        bool AppendToXmlDoc(XmlDocument doc, XmlElement parent);
        void LoadFromXML(XmlNode node);
    }
}
