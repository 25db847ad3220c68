/*
 * Draws one label per point and lets the user pick labels on the map. BuildGroups turns each point
 * into a text render group, while GetBounds and Select measure the same per-item rectangle from
 * the anchor, the name and textSize. The textColour and textSize fields are shared by drawing,
 * measuring and persistence, and are saved and restored both as XML elements and as SQL columns.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Xml;

using TALVIDEX.Common.Localiser;
using TALVIDEX.Common.Render;

using Point = TALVIDEX.Common.GIS.Objects.Point;

namespace LorviRex.Layers
{
    /// <summary>
    /// Labels on the map: each point is one text item, its name the text and its position the
    /// text's lower-left corner (its anchor). The text is TextSize map units high.
    /// </summary>
    public class TextLayer : AnchoredLayer
    {
        private Color textColour = Color.Black;
        private double textSize = 1;

        public TextLayer(DeviceInfo dinfo) : base(dinfo)
        {
            Name = Localisation.frmMain_Text;
            // The default height is one fortieth of the view's height, so a view 400 units high
            // starts with text 10 units high.
            textSize = ViewRectangle().Height / 40;
        }

        public override Layer.Type LayerType
        {
            get { return Layer.Type.TextLayer; }
        }

        public override string XMLDocName
        {
            get { return "TextLayer"; }
        }

        #region Localised Properties

        [GlobalCategory("GCA_Stats")]
        [GlobalProperty("textLayer_GPA_PointCount")]
        [GlobalDescription("textLayer_GDA_TotalNumberOfTextItems")]
        public int PointCount
        {
            get { return points.Count; }
        }

        [GlobalCategory("GCA_Text")]
        [GlobalProperty("textLayer_GPA_TextColour")]
        [GlobalDescription("textLayer_GDA_TextColor")]
        public Color TextColour
        {
            get { return textColour; }
            set { textColour = value; Changed(); }
        }

        [GlobalCategory("GCA_Text")]
        [GlobalProperty("textLayer_GPA_TextSize")]
        [GlobalDescription("textLayer_GDA_SizeOfPointIcon")]
        public double TextSize
        {
            get { return textSize; }
            set { textSize = value; Changed(); }
        }

        #endregion

        /// <summary>
        /// The rectangle the item's text covers.
        /// </summary>
        private RectangleF ItemRectangle(Point pt)
        {
            // The rectangle's Top is the anchor's northing and its Bottom is northing plus
            // textSize, so it covers the text from the anchor upward; Select compares against the
            // same edges.
            return new RectangleF((float)pt.Easting, (float)pt.Northing, (float)TextWidth(pt.name, textSize), (float)textSize);
        }

        protected override List<RenderGroup> BuildGroups()
        {
            List<RenderGroup> groups = new List<RenderGroup>();
            // Builds one group per point, in list order; with no points the list is empty.
            foreach (Point pt in points)
                groups.Add(TextGroup(pt.name, pt.Easting, pt.Northing, pt.Altitude, textSize));
            return groups;
        }

        /// <summary>
        /// The rectangle round all the items' text.
        /// </summary>
        public override RectangleF GetBounds()
        {
            RectangleF bounds = RectangleF.Empty;
            foreach (Point pt in points)
                bounds = bounds.IsEmpty ? ItemRectangle(pt) : RectangleF.Union(bounds, ItemRectangle(pt));
            return bounds;
        }

        /// <summary>
        /// True on any item's text.
        /// </summary>
        public override bool Select(double X, double Y, double Z)
        {
            foreach (Point pt in points)
            {
                RectangleF r = ItemRectangle(pt);
                // The edges count as a hit, Z is not used, and the first matching item ends the
                // search.
                if (X >= r.Left && X <= r.Right && Y >= r.Top && Y <= r.Bottom)
                    return true;
            }
            return false;
        }

        protected override void AppendProperties(XmlDocument doc, XmlElement element)
        {
            XMLAppend(doc, element, "TextColour", textColour);
            XMLAppend(doc, element, "TextSize", textSize);
        }

        protected override void LoadProperties(XmlNode node)
        {
            // These element names must match the ones AppendProperties writes, or the fields keep
            // their defaults.
            XMLLoad(node, "TextColour", ref textColour);
            XMLLoad(node, "TextSize", ref textSize);
        }

        protected override void AddSqlColumns(Dictionary<string, object> columns)
        {
            // The SQL column names differ from the XML names, and the colour is stored as an HTML
            // colour string that LoadSqlColumns reads back with FromHtml.
            columns["textColor"] = ColorTranslator.ToHtml(textColour);
            columns["pointSize"] = textSize;
        }

        protected override void LoadSqlColumns(DataRow rw)
        {
            textColour = ColorTranslator.FromHtml(rw["textColor"].ToString());
            // The invariant culture makes the size read the same whatever the machine's locale.
            textSize = Convert.ToDouble(rw["pointSize"], CultureInfo.InvariantCulture);
        }
    }
}
