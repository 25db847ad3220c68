/*
 * A placeholder plan for manual operation that needs no file: Load always succeeds, and every
 * point gets 100 in a percent-based plan, so all valves run at full rate. Its preview only shows
 * two centred text lines, it has no scale legend, and it packages to an empty byte array.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;

using TALVIDEX.Common;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.GIS.Objects;
using Point = TALVIDEX.Common.GIS.Objects.Point;
using TALVIDEX.Units;


using System.Runtime.Serialization.Json;

using TALVIDEX.Common.GIS.GeoJSON;
using Newtonsoft;
using Newtonsoft.Json;

namespace TALVIDEX.VRI.ApplicationPlan
{
    public class ManualApplicationPlan : BaseApplicationPlan
    {
        public ManualApplicationPlan()
        {

        }

        #region Overridden Methods

        public override string Name
        {
            get
            {
                return "Manual Mode";
            }
        }

        public override bool IsValid
        {
            get
            {
                return true;
            }
        }

        public override Point CentralPoint
        {
            get
            {
                return new Point();
            }
        }

        public override bool Load()
        {
            return true;
        }

        public override void UnLoad()
        {
        }

        public override double[] GetDepth(List<Point> pts)
        {
            List<double> depths = new List<double>();
            foreach (Point p in pts)
            {
                // Each input point gets the fixed 100 percent, matching the single-point overload.
                depths.Add(100);
            }
            return depths.ToArray();        
        }

        public override double GetDepth(Point pt)
        {
            return 100;
        }

        public override string GetName(Point pt)
        {
            return this.Name;
        }

        public override byte[] GetBytesPackaged()
        {
            return new byte[0];
        }

        public override ApplicationType ApplicationType
        {
            get
            {
                // Reported as percent-based, so the 100 returned by GetDepth means 100 percent;
                // the setter ignores assignments.
                return ApplicationType.VRI_Percent_Based;
            }
            set
            {
            }
        }

        public override double MaxDepth
        {
            get
            {
                // No depth scale applies, and DrawScale draws nothing.
                return 0;
            }
        }

        Font f = new Font(System.Drawing.FontFamily.GenericSansSerif, 30);
        Brush b = new SolidBrush(System.Drawing.Color.Red);
        public override void DrawPreview(Graphics g, Size drawArea, PointF centreCanvas, double scale, Point centreCoordinate, UnitConverter.Units units)
        {
            PointF middle = centreCanvas;
            // The two lines sit 60 pixels above and at the canvas centre; only the horizontal
            // position is centred.
            middle.Y -= 60;
            DrawCentredString(g, "MANUAL MODE", middle);
            middle.Y += 60;
            DrawCentredString(g, "(ALL VALVES 100%)", middle);
        }

        public override void DrawScale(Graphics g, Size drawArea, PointF centreCanvas, double scale, Point centreCoordinate, UnitConverter.Units units)
        {            
        }

        private void DrawCentredString(Graphics g, String s, PointF p)
        {
            SizeF size = g.MeasureString(s, f);
            // Shifts left by half the measured width so the text is centred on p.X, truncated to
            // whole pixels; p.Y stays the top of the text.
            p.X -= (int)(size.Width / 2);
            g.DrawString(s, f, b, p);
        }
        #endregion
    }
}
