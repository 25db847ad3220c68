/*
 * Builds and persists the rectangular frame of a printed map from the layer's two corner points.
 * BuildGroups draws it as one render group over GetBounds, and Select hit-tests only the band
 * along the inside of the frame's edge. Each property setter calls Changed(), and the colour,
 * radius and thickness round-trip through XML elements and through the working database's
 * lineColor, pointSize and lineSize columns.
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
    /// The frame round a printed map: a band of BorderThickness map units inside the rectangle
    /// between its two points (north-west and south-east corners), its corners rounded with
    /// BorderRadius. In print mode the main window moves the south-east corner to the page's
    /// (SetBR) and sizes the band to the page (SetProperties).
    /// </summary>
    public class BorderLayer : AnchoredLayer
    {
        private Color borderColour = Color.Black;
        private double borderRadius = 0;
        private double borderThickness = 1;

        public BorderLayer(DeviceInfo dinfo) : base(dinfo)
        {
            Name = Localisation.BorderLayer_Border;
            RectangleF view = ViewRectangle();
            // Negative inflation insets each side by a twentieth of the view's size. For example,
            // a 1000 x 800 view loses 50 on the left and right and 40 on the top and bottom,
            // leaving 900 x 720.
            view.Inflate(-view.Width / 20, -view.Height / 20);
            // The order of the two points matters because SetBR moves index 1, the point built
            // from Right and Top.
            points.Add(new Point(view.Left, view.Bottom));
            points.Add(new Point(view.Right, view.Top));
            // The default thickness scales with the inset view. For the 900 x 720 example, it is
            // min(900, 720) / 120 = 6 map units.
            borderThickness = Math.Min(view.Width, view.Height) / 120;
        }

        protected override bool FixedPoints
        {
            get { return true; }
        }

        public override Layer.Type LayerType
        {
            get { return Layer.Type.BorderLayer; }
        }

        public override string XMLDocName
        {
            get { return "BorderLayer"; }
        }

        #region Localised Properties

        [GlobalCategory("GCA_Appearance")]
        [GlobalProperty("BorderLayer_GPA_BorderColour")]
        [GlobalDescription("BorderLayer_GDA_BorderColor")]
        public Color BorderColour
        {
            get { return borderColour; }
            set { borderColour = value; Changed(); }
        }

        [GlobalCategory("GCA_Appearance")]
        [GlobalProperty("BorderLayer_GPA_BorderRadius")]
        [GlobalDescription("BorderLayer_GDA_BorderRadius")]
        public double BorderRadius
        {
            get { return borderRadius; }
            set { borderRadius = value; Changed(); }
        }

        [GlobalCategory("GCA_Appearance")]
        [GlobalProperty("BorderLayer_GPA_BorderThickness")]
        [GlobalDescription("BorderLayer_GDA_BorderThickness")]
        public double BorderThickness
        {
            get { return borderThickness; }
            set { borderThickness = value; Changed(); }
        }

        #endregion

        /// <summary>
        /// Moves the south-east corner.
        /// </summary>
        public void SetBR(double x, double y)
        {
            // Moves point index 1, the second corner added by the constructor, and sets its
            // altitude to 0.
            MovePoint(1, x, y, 0);
        }

        public void SetProperties(double radius, double thickness, Color colour)
        {
            // Each setter calls Changed(), so one call to SetProperties raises three changes.
            BorderRadius = radius;
            BorderThickness = thickness;
            BorderColour = colour;
        }

        protected override List<RenderGroup> BuildGroups()
        {
            List<RenderGroup> groups = new List<RenderGroup>();
            // With fewer than two corners there is no rectangle, so an empty list is returned
            // rather than null.
            if (points.Count < 2)
                return groups;
            RectangleF r = GetBounds();
            RenderGroup g = new RenderGroup();
            AddFrame(g, r.Left, r.Top, r.Right, r.Bottom, borderRadius, borderThickness, borderColour);
            groups.Add(g);
            return groups;
        }

        /// <summary>
        /// True on the band (within its thickness of the frame's edge, inside it).
        /// </summary>
        public override bool Select(double X, double Y, double Z)
        {
            RectangleF r = GetBounds();
            bool inside = X >= r.Left && X <= r.Right && Y >= r.Top && Y <= r.Bottom;
            // The edge value is the distance to the nearest side, and it is negative outside the
            // rectangle, so the inside test is still needed. For example, with sides 0..100 and
            // 0..50 and thickness 6, the point (50, 4) gives min(50, 50, 4, 46) = 4 and is a hit.
            // The point (50, 25) gives 25 and is a miss.
            double edge = Math.Min(Math.Min(X - r.Left, r.Right - X), Math.Min(Y - r.Top, r.Bottom - Y));
            return inside && edge <= borderThickness;
        }

        protected override void AppendProperties(XmlDocument doc, XmlElement element)
        {
            XMLAppend(doc, element, "BorderColour", borderColour);
            XMLAppend(doc, element, "BorderRadius", borderRadius);
            XMLAppend(doc, element, "BorderThickness", borderThickness);
        }

        protected override void LoadProperties(XmlNode node)
        {
            XMLLoad(node, "BorderColour", ref borderColour);
            XMLLoad(node, "BorderRadius", ref borderRadius);
            XMLLoad(node, "BorderThickness", ref borderThickness);
        }

        protected override void AddSqlColumns(Dictionary<string, object> columns)
        {
            // The shared layer columns are reused: the radius is stored in pointSize and the
            // thickness in lineSize. The colour is stored as its HTML form so that
            // ColorTranslator.FromHtml can restore it on load.
            columns["lineColor"] = ColorTranslator.ToHtml(borderColour);
            columns["pointSize"] = borderRadius;
            columns["lineSize"] = borderThickness;
        }

        protected override void LoadSqlColumns(DataRow rw)
        {
            borderColour = ColorTranslator.FromHtml(rw["lineColor"].ToString());
            // Invariant culture keeps decimal parsing independent of the machine's regional
            // settings.
            borderRadius = Convert.ToDouble(rw["pointSize"], CultureInfo.InvariantCulture);
            borderThickness = Convert.ToDouble(rw["lineSize"], CultureInfo.InvariantCulture);
        }
    }
}
