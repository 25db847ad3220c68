using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Globalization;
using System.Xml;

using TALVIDEX.Common.Localiser;
using TALVIDEX.Common.Render;
using TALVIDEX.Units;

using Point = TALVIDEX.Common.GIS.Objects.Point;

namespace LorviRex.Layers
{
    /// <summary>
    /// A scale bar in a frame, its south-west corner at the layer's one point. The bar's length
    /// is a round number of the user's distance unit (1, 2 or 5 times a power of ten) of at most
    /// a quarter of the width the view shows at di.zoom, so it is rebuilt when the zoom changes.
    /// Its other sizes are in a unit of ScaleSize hundredths of the view's width: the bar is one
    /// unit high, its label 1.5, and BorderThickness and BorderRadius are counted in that unit.
    /// </summary>
    public class ScaleLayer : AnchoredLayer
    {
        private double scaleSize = 1;
        private Color borderColour = Color.Black;
        private double borderRadius = 0.5;
        private double borderThickness = 0.2;
        private Color textColour = Color.Black;
        private double builtWidth = -1;

        public ScaleLayer(DeviceInfo dinfo) : base(dinfo)
        {
            Name = Localisation.frmMain_Scale;
            RectangleF view = ViewRectangle();
            points.Add(new Point(view.Left + view.Width / 20, view.Top + view.Height / 20));
        }

        public override Layer.Type LayerType
        {
            get { return Layer.Type.ScaleLayer; }
        }

        public override string XMLDocName
        {
            get { return "ScaleLayer"; }
        }

        protected override bool FixedPoints
        {
            get { return true; }
        }

        #region Localised Properties

        [GlobalCategory("GCA_Appearance")]
        [GlobalProperty("ScaleLayer_GPA_ScaleSize")]
        [GlobalDescription("ScaleLayer_GDA_ScaleSize")]
        public double ScaleSize
        {
            get { return scaleSize; }
            set { scaleSize = value; Changed(); }
        }

        [GlobalCategory("GCA_Appearance")]
        [GlobalProperty("ScaleLayer_GPA_BorderColour")]
        [GlobalDescription("ScaleLayer_GDA_BorderColor")]
        public Color BorderColour
        {
            get { return borderColour; }
            set { borderColour = value; Changed(); }
        }

        [GlobalCategory("GCA_Appearance")]
        [GlobalProperty("ScaleLayer_GPA_BorderRadius")]
        [GlobalDescription("ScaleLayer_GDA_BorderRadius")]
        public double BorderRadius
        {
            get { return borderRadius; }
            set { borderRadius = value; Changed(); }
        }

        [GlobalCategory("GCA_Appearance")]
        [GlobalProperty("ScaleLayer_GPA_BorderThickness")]
        [GlobalDescription("ScaleLayer_GDA_BorderThickness")]
        public double BorderThickness
        {
            get { return borderThickness; }
            set { borderThickness = value; Changed(); }
        }

        [GlobalCategory("GCA_Text")]
        [GlobalProperty("ScaleLayer_GPA_TextColour")]
        [GlobalDescription("ScaleLayer_GDA_TextColor")]
        public Color TextColour
        {
            get { return textColour; }
            set { textColour = value; Changed(); }
        }

        #endregion

        /// <summary>
        /// The bar's length in metres at the current zoom, its label, the size unit and the frame.
        /// </summary>
        private void Layout(out double length, out string label, out double unit, out RectangleF frame)
        {
            double width = di.ZoomToWidth(di.zoom);
            unit = width / 100 * scaleSize;
            UnitConverter.Units units = di.units;
            double most = UnitConverter.Units.Convert(units.LengthMetres, units.LengthUserUnit, width / 4);
            double power = Math.Pow(10, Math.Floor(Math.Log10(most)));
            double step = most / power >= 5 ? 5 : most / power >= 2 ? 2 : 1;
            length = di.getSystemValue(UnitConverter.UnitType.Distance, step * power);
            label = di.getUserValueString(UnitConverter.UnitType.Distance, length, Math.Max(0, (int)Math.Round(-Math.Log10(power))));
            double inner = Math.Max(length, TextWidth(label, 1.5 * unit));
            Point at = points[0];
            frame = new RectangleF((float)at.Easting, (float)at.Northing, (float)(inner + 2 * unit), (float)(4.5 * unit));
        }

        /// <summary>
        /// The frame, the bar as four blocks of alternating text colour and white, and the label
        /// above the bar.
        /// </summary>
        protected override List<RenderGroup> BuildGroups()
        {
            List<RenderGroup> groups = new List<RenderGroup>();
            builtWidth = di.ZoomToWidth(di.zoom);
            if (points.Count == 0)
                return groups;
            double length, unit;
            string label;
            RectangleF frame;
            Layout(out length, out label, out unit, out frame);

            RenderGroup g = new RenderGroup();
            AddFrame(g, frame.Left, frame.Top, frame.Right, frame.Bottom, borderRadius * unit, borderThickness * unit, borderColour);
            double e = frame.Left + unit, n = frame.Top + unit;
            for (int i = 0; i < 4; i++)
                AddQuad(g, e + length * i / 4, n, e + length * (i + 1) / 4, n + unit, i % 2 == 0 ? textColour : Color.White);
            groups.Add(g);
            groups.Add(TextGroup(label, e, n + 1.5 * unit, 0, 1.5 * unit));
            return groups;
        }

        /// <summary>
        /// Rebuilt also when the width the view shows has changed since the last build.
        /// </summary>
        public override bool Render()
        {
            if (di.ZoomToWidth(di.zoom) != builtWidth)
                RenderGroupsChanged = true;
            return base.Render();
        }

        /// <summary>
        /// The frame at the current zoom.
        /// </summary>
        public override RectangleF GetBounds()
        {
            if (points.Count == 0)
                return RectangleF.Empty;
            double length, unit;
            string label;
            RectangleF frame;
            Layout(out length, out label, out unit, out frame);
            return frame;
        }

        public override bool Select(double X, double Y, double Z)
        {
            RectangleF r = GetBounds();
            return points.Count > 0 && X >= r.Left && X <= r.Right && Y >= r.Top && Y <= r.Bottom;
        }

        protected override void AppendProperties(XmlDocument doc, XmlElement element)
        {
            AppendFrame(doc, element, "ScaleSize", scaleSize, borderColour, borderRadius, borderThickness, textColour);
        }

        protected override void LoadProperties(XmlNode node)
        {
            LoadFrame(node, "ScaleSize", ref scaleSize, ref borderColour, ref borderRadius, ref borderThickness, ref textColour);
        }

        protected override void AddSqlColumns(Dictionary<string, object> columns)
        {
            AddFrameColumns(columns, scaleSize, borderColour, borderRadius, borderThickness, textColour);
        }

        protected override void LoadSqlColumns(DataRow rw)
        {
            LoadFrameColumns(rw, out scaleSize, out borderColour, out borderRadius, out borderThickness, out textColour);
        }
    }
}
