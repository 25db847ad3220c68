/*
 * Models an end gun as a sprinkler with on/off settings. It saves and restores two of those
 * settings as XML alongside the base sprinkler data. GetMaskPoints builds a point cloud over the
 * spray fan from concentric arcs plus points along the fan's two straight edges, all placed
 * relative to a copy of the base point.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using TALVIDEX.Common.GIS.Objects;

namespace TALVIDEX.VRI
{
    public class EndGun : SprinklerGeneric
    {
        public bool Enabled { get; set; }

        public bool OutputOn { get; set; }

        public bool DefaultState { get; set; }

        public bool IgnorePlanApplicationAvoid { get; set; }


        [System.ComponentModel.Browsable(false)]
        public bool ToggleOn { get; set; }

        /// <summary>
        /// Only Enabled and DefaultState are written, so OutputOn, IgnorePlanApplicationAvoid and
        /// ToggleOn are not stored in the XML.
        /// </summary>
        public override void AppendData(XmlDocument doc, XmlElement parent)
        {
            XmlElement node = doc.CreateElement("enabled");
            node.InnerText = this.Enabled.ToString();
            parent.AppendChild(node);

            node = doc.CreateElement("defaultState");
            node.InnerText = this.DefaultState.ToString();
            parent.AppendChild(node);

            base.AppendData(doc, parent);
        }

        /// <summary>
        /// A missing enabled element keeps the current Enabled, while a missing defaultState resets
        /// DefaultState to false. Base data comes from the sprinklerGeneric child. Any exception is
        /// swallowed, such as bool.Parse meeting text other than True or False, and fields not yet
        /// read keep their earlier values.
        /// </summary>
        public override void LoadFromXML(XmlNode node)
        {
            try
            {
                XmlNode child = node.SelectSingleNode("enabled");

                if (child != null)
                    Enabled = bool.Parse(child.InnerText);

                child = node.SelectSingleNode("defaultState");

                if (child != null)
                    DefaultState = bool.Parse(child.InnerText);
                else
                    DefaultState = false; 
                

                XmlNode subNode = node.SelectSingleNode("sprinklerGeneric");
                base.LoadFromXML(subNode);

            }
            catch (Exception)
            {

            }
        }
        public override List<Point> GetMaskPoints(Point basePt, double spanAngleRad)
        {
            double arcLen = sprayRadius * ArcAngleRadians; // when using trig ignore the 15 ft of boom assume it's on the center

            // Rings sit about 1.5 units apart, so sprayRadius 30 gives 20 rings. Below 1.5 there
            // are no rings, both loops are skipped and only the center point is returned.
            int rings = (int)(sprayRadius / 1.5);

            List<Point> pts = new List<Point>();
            double angle;
            double x, y;
            double x2, y2;

            Point cp = basePt.ShallowCopy();

            double fudgex = 0;
            double fudgey = 0;

            cp.Easting += fudgex;
            cp.Northing += fudgey;

            pts.Add(cp);

            for (int t = 1; t < rings + 1; t++)
            {
                // Outer rings get more points, in step with arc length. With sprayRadius 30 and
                // ArcAngleRadians 1.5, arcLen is 45, so ring 1 gets (int)4.5 = 4 and ring 20 gets
                // 33. Because i runs up to that count inclusive, each ring adds one more point
                // than the count, reaching both ends of the fan.
                int arcPointsPerRing = (int)(3 + (((double)t / rings) * arcLen / 1.5));

                for (int i = 0; i <= arcPointsPerRing; i++)
                {
                    angle = (spanAngleRad + directionAngle - arcAngle / 2) + (i * arcAngle / arcPointsPerRing);

                    x = cp.Easting + (Math.Cos(angle) * SprayRadius * t / rings);
                    y = cp.Northing + (Math.Sin(angle) * SprayRadius * t / rings);

                    pts.Add(new Point(x, y));
                }
            }

            // Fills the two straight edges at radii from 0 up to one ring short of SprayRadius,
            // since the outermost ring already supplies the edge ends. At i = 0 both points land
            // on the center.
            for (int i = 0; i < rings; i++)
            {
                angle = (spanAngleRad + directionAngle - arcAngle / 2);
                double ringRadius = (SprayRadius * i) / rings;

                x = cp.Easting + (Math.Cos(angle) * ringRadius);
                y = cp.Northing + (Math.Sin(angle) * ringRadius);

                angle = (spanAngleRad + directionAngle + arcAngle / 2);

                x2 = cp.Easting + (Math.Cos(angle) * ringRadius);
                y2 = cp.Northing + (Math.Sin(angle) * ringRadius);



                pts.Add(new Point(x, y));
                pts.Add(new Point(x2, y2));
            }


            return pts;
        }



    }//end class

}
