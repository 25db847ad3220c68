using System;
using TALVIDEX.Common.GIS.Objects;
using System.Xml;
using TALVIDEX.VRI;

namespace TALVIDEX.VRI
{
    public class FieldPlus
    {
        /// <summary>
        /// If 'plus' enabled on the field
        /// </summary>
        public bool Enabled { get; set; }
		
        /// <summary>
        /// Span
        /// </summary>
        public int Span { get; set; }
		
        /// <summary>
        /// Pivot position
        /// </summary>
		public Point PivotPosition { get; set; }

        public FieldPlus()
        {
            PivotPosition = new Point();
        }

        /// <summary>
        /// Appends the data to XmlElelemnt, used for saving to XML file.
        /// </summary>
        /// <param name="doc"></param>
        /// <param name="parent"></param>
        public void AppendData(XmlDocument doc, XmlElement parent)
        {
            XmlElement element;

            // Append enabled:
            element = doc.CreateElement("enabled");
            // Writes True or False, which Boolean.Parse in LoadFromXML reads back.
            element.InnerText = Enabled.ToString();
            parent.AppendChild(element);

            // Append span:
            element = doc.CreateElement("span");
            element.InnerText = Span.ToString();
            parent.AppendChild(element);

            // Append Pivot position:
            XmlElement pivotElement = doc.CreateElement("pivotPosition");
            // The setter accepts null, and then no pivotPosition element is written.
            if (PivotPosition != null)
            {
                PivotPosition.AppendToXmlDoc(doc, pivotElement);
                parent.AppendChild(pivotElement);
            }
        }

        /// <summary>
        /// Loads the field plus object with data from the node passed
        /// </summary>
        /// <param name="node"></param>
        public void LoadFromXML(XmlNode node)
        {
            // The empty catch stops at the first failure: fields read before it keep their new
            // values, later ones keep their old values.
            try
            {
                XmlNode n;

                n = node.SelectSingleNode("enabled");
                if (n != null)
                {
                    Enabled = Boolean.Parse(n.InnerText);
                }

                n = node.SelectSingleNode("span");
                if (n != null)
                {
                    Span = Int32.Parse(n.InnerText);
                }
                else
                {
                    // A missing span resets to 0, while a missing enabled or pivotPosition leaves
                    // the current value.
                    Span = 0;
                }

                n = node.SelectSingleNode("pivotPosition");
                if (n != null)
                {
                    // Loaded into a new point first, so a failure leaves PivotPosition unchanged.
                    Point pt = new Point();
                    pt.LoadFromXML(n);
                    PivotPosition = pt;
                }
            }
            catch { }
        }
    }
}
