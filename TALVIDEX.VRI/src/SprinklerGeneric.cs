/*
 * Models sprinkler span positions and single sprinklers, turns each sprinkler's radius, arc and
 * heading into sample points, and saves both to XML. Span keeps a distance from A and a span type.
 * SprinklerGeneric keeps flow rate, spray radius, X/Y offsets, and arc and heading angles. The
 * angles are stored in radians, and degree properties give a second view of them. From a base
 * point and the span's angle, a sprinkler produces either a sparse set of distribution points or a
 * denser outline of mask points. XML holds the angles in radians, so AppendData and LoadFromXML
 * both go through the radian properties.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using TALVIDEX.Common.GIS.Objects;
using TALVIDEX.Common.Localiser;

namespace TALVIDEX.VRI
{
    /// <summary>
    /// Span writes and reads its two values as sibling children of the given parent, with no
    /// wrapping element of its own.
    /// </summary>
    public class Span 
    {
        double distanceFromA=0.0;
        SpanType type;
       
        [GlobalCategoryAttribute("GCA__General")]
        [GlobalDescriptionAttribute("SpanVRI_GDA_DistanceFromA")]
        [GlobalPropertyAttribute("SpanVRI_GPA_DistanceFromA")]
        public double DistanceFromA { get { return distanceFromA; } set { distanceFromA = value; }
        }
        [GlobalCategoryAttribute("GCA__General")]
        [GlobalDescriptionAttribute("SpanVRI_GDA_Type")]
        [GlobalPropertyAttribute("SpanVRI_GPA_Type")]
        public SpanType Type { get { return type; } set { type = value; } }

        /// <summary>
        /// Text is a string view of the same distance: reading formats it with ToString, and a
        /// value Double.Parse rejects is dropped, leaving the distance unchanged.
        /// </summary>
        [GlobalCategoryAttribute("GCA__General")]
        [GlobalDescriptionAttribute("SpanVRI_GDA_Text")]
        [GlobalPropertyAttribute("SpanVRI_GPA_Text")]
        public string Text { get { return distanceFromA.ToString(); } set { try{ distanceFromA = Double.Parse(value); } catch(Exception){}  } 
        }


        /// <summary>
        /// Writes type before distanceFromA under parent; the enum name and default number format
        /// are what LoadFromXML matches and parses back.
        /// </summary>
        public void AppendData(XmlDocument doc, XmlElement parent)
        {
            XmlElement eleType = doc.CreateElement("type");
            eleType.InnerText = this.Type.ToString();
            parent.AppendChild(eleType);

            XmlElement eleXm = doc.CreateElement("distanceFromA");
            eleXm.InnerText = this.DistanceFromA.ToString();
            parent.AppendChild(eleXm);
        }

        /// <summary>
        /// Children that are absent keep the current values; if distanceFromA fails to parse, the
        /// exception is swallowed after Type has already been set.
        /// </summary>
        public void LoadFromXML(XmlNode node)
        {
            try
            {
                XmlNode typeNode = node.SelectSingleNode("type");
                if (typeNode != null)
                {
                    string val = typeNode.InnerText;
                    // Type is picked by comparing each enum value's name with the text, so an
                    // unknown name leaves Type as it was.
                    foreach(SpanType t in Common.Utilities.GetEnumValues(typeof(SpanType)))
                    {
                        if (t.ToString() == val)
                        {
                            this.Type = t;
                        }
                    }
                    
                }
                typeNode = node.SelectSingleNode("distanceFromA");
                if (typeNode != null)
                {
                    this.DistanceFromA = Double.Parse(typeNode.InnerText);
                }
            }
            catch (Exception) { }
        }
    }
    public class SprinklerGeneric : IComparable<SprinklerGeneric>
    {
        protected double flowRate;
        /// <summary>
        /// Angles are held in radians; the Deg properties convert on every get and set, so 90
        /// degrees is stored as π/2.
        /// </summary>
        protected double directionAngle, xOffset, yOffset;
        protected double sprayRadius = 1.0;
        protected double arcAngle = Math.PI * 2;

        /// <summary>
        /// Sets a full 360-degree arc facing angle 0 through the degree setters.
        /// </summary>
        public SprinklerGeneric()
        {
            ArcAngleDeg = 360;
            DirectionAngleDeg = 0;
        }

        public override string ToString()
        {
            return string.Format("Sprinkler ({0} lps)", flowRate);
        }

        public string Text
        {            
            get
            {
                return this.ToString();
            }
        }

        public double SprayRadius { get { return sprayRadius; } set { sprayRadius = value; } }
        public double XOffset { get { return xOffset; } set { xOffset = value; } }
        public double YOffset { get { return yOffset; } set { yOffset = value; } }
        public double FlowRate { get { return flowRate; } set { flowRate = value; } }
        public double ArcAngleDeg { get { return arcAngle*180.0/Math.PI; } set { arcAngle = value/180.0*Math.PI; } }
        public double DirectionAngleDeg { get { return directionAngle * 180.0 / Math.PI; } set { directionAngle = value / 180.0 * Math.PI; } }

        [System.ComponentModel.Browsable(false)]
        public double ArcAngleRadians { get { return arcAngle; } set { arcAngle = value; } }

        [System.ComponentModel.Browsable(false)]
        public double DirectionAngleRadians { get { return directionAngle; } set { directionAngle = value; } }
        
        /// <summary>
        /// Returns the centre point and, only when the arc is positive, 4 points at 3/8 of the
        /// radius plus 8 at 3/4, 13 in all. Each ring splits the arc into equal slices and places
        /// one point mid-slice, rotated by span angle plus heading. With a 2π arc the inner ring
        /// sits at −3π/4, −π/4, π/4 and 3π/4 from that heading.
        /// </summary>
        public List<Point> GetDistributionPoints(Point basePt,double spanAngleRad)
        {
            List<Point> pts = new List<Point>();
            
            Point p = basePt.ShallowCopy();
            double xOffset=0;
            double yOffset=0;
            p.Easting += xOffset;
            p.Northing += yOffset;
            pts.Add(p);
            if (arcAngle > 0)
            {
                for (int i = 0; i < 4; ++i)
                {
                    double angle = spanAngleRad + directionAngle - arcAngle * 3.0 / 8.0 + i * arcAngle / 4.0;
                    pts.Add(new Point(p.Easting + SprayRadius * 3.0 / 8.0 * Math.Cos(angle), p.Northing + SprayRadius * 3.0/8.0*Math.Sin(angle)));
                }
                for (int i = 0; i < 8; ++i)
                {
                    // The outer ring starts at −7/16 of the arc and steps by 1/8, so a 2π arc
                    // gives −7π/8, −5π/8 up to 7π/8.
                    double angle = spanAngleRad + directionAngle - arcAngle * 7.0 / 16.0 + i * arcAngle / 8.0;
                    pts.Add(new Point(p.Easting + SprayRadius *3.0/4.0 * Math.Cos(angle), p.Northing + SprayRadius * 3.0 / 4.0 * Math.Sin(angle)));
                }
            }            
            return pts;
        }
        /// <summary>
        /// Builds an outline of the spray area from the centre, a full-radius arc, a half-radius
        /// arc and two radial lines on the arc's edges. Counts grow with radius: radius 1 gives 18
        /// arc steps, 9 half-radius steps and 3 radial steps, so 1 + 19 + 10 + 6 = 36 points.
        /// Subclasses may override the shape.
        /// </summary>
        public virtual List<Point> GetMaskPoints(Point basePt, double spanAngleRad)
        {
            int numArcPoints= (int)(15+sprayRadius*3);
            int numRadiusArcPoints = numArcPoints/2;
            int numRadialPoints = (int)(2+sprayRadius);
            List<Point> pts = new List<Point>();
	        
	        double angle;
		    double X;
		    double Y;
		    double X2;
		    double Y2;
		    double maxRadius;
	        int i;


            Point p = basePt.ShallowCopy();
            double xOffset=0;
            double yOffset=0;
            p.Easting += xOffset;
            p.Northing += yOffset;
		    pts.Add(p);
		    //*************Outer arc of pattern calculation****************//
		    //numArcPoints is the number of calculation points to the edge.
		    //*************************************************************//
		    
		    for (i=0;i<=numArcPoints;i++)
		    {
			    // Runs from heading − arc/2 to heading + arc/2 inclusive, hence numArcPoints + 1
			    // points.
			    angle = spanAngleRad+directionAngle-arcAngle/2+i*arcAngle/numArcPoints;
			    X = p.Easting+Math.Cos(angle)*SprayRadius;
			    Y = p.Northing+Math.Sin(angle)*SprayRadius;
			    pts.Add(new Point(X, Y));
		    }
		    //*************Outer radius of spray pattern********************//
		    //numRadiusArcPoints is the number of calculation points to the edge.
		    //*************************************************************//
		    for (i=0;i<=numRadiusArcPoints;i++)
		    {
			    angle = spanAngleRad+directionAngle-arcAngle/2+i*arcAngle/numRadiusArcPoints;
			    X = p.Easting+Math.Cos(angle)*(SprayRadius*0.5);
			    Y = p.Northing+Math.Sin(angle)*(SprayRadius*0.5);
			    pts.Add(new Point(X, Y));
		    }
		    //*************************************************************//
		    //*************Spray pattern X Axis Lines - star like arms*******//
		    //at 'right angle' to pattern X-Axis
		    //*************************************************************//
		    for (i=0;i<numRadialPoints;i++)
		    {
			    // Each step adds one point on each edge of the arc at the same radius. The radii
			    // run 0, r/n up to (n−1)r/n, stopping short of the full radius that the outer arc
			    // reaches. With a 2π arc both edges coincide, so each pair is one point twice.
			    angle = spanAngleRad+directionAngle-arcAngle/2;
			    maxRadius = SprayRadius*i/numRadialPoints;
			    X = p.Easting+Math.Cos(angle)*maxRadius;
			    Y = p.Northing+Math.Sin(angle)*maxRadius;
			    angle = spanAngleRad+directionAngle+arcAngle/2;
			    X2 = p.Easting+Math.Cos(angle)*maxRadius;
			    Y2 = p.Northing+Math.Sin(angle)*maxRadius;
                pts.Add(new Point(X,Y));
                pts.Add(new Point(X2, Y2));
		    }
	        return pts;
        }

        /// <summary>
        /// Orders by descending X offset because the argument is compared with this instance;
        /// PositionComparison sorts ascending.
        /// </summary>
        public int CompareTo(SprinklerGeneric sp)
        {
            return sp.xOffset.CompareTo(xOffset);
        }
        
        /// <summary>
        /// Wraps all six values in one sprinklerGeneric element, writing angles in radians to match
        /// LoadFromXML.
        /// </summary>
        public virtual void AppendData(XmlDocument doc, XmlElement parent)
        {
            XmlElement eleSp = doc.CreateElement("sprinklerGeneric");

            XmlElement eleXm = doc.CreateElement("sprayRadius");
            eleXm.InnerText = this.SprayRadius.ToString();
            eleSp.AppendChild(eleXm);

            eleXm = doc.CreateElement("flowRate");
            eleXm.InnerText = this.FlowRate.ToString();
            eleSp.AppendChild(eleXm);

            eleXm = doc.CreateElement("arcAngle");
            eleXm.InnerText = this.ArcAngleRadians.ToString();
            eleSp.AppendChild(eleXm);

            eleXm = doc.CreateElement("directionAngle");
            eleXm.InnerText = this.DirectionAngleRadians.ToString();
            eleSp.AppendChild(eleXm);

            eleXm = doc.CreateElement("xOffset");
            eleXm.InnerText = this.XOffset.ToString();
            eleSp.AppendChild(eleXm);

            eleXm = doc.CreateElement("yOffset");
            eleXm.InnerText = this.YOffset.ToString();
            eleSp.AppendChild(eleXm);

            parent.AppendChild(eleSp);
        }

        /// <summary>
        /// Absent children keep their current values. The first unparsable number ends reading with
        /// the exception swallowed, so earlier fields keep their new values and later ones stay
        /// unchanged.
        /// </summary>
        public virtual void LoadFromXML(XmlNode node)
        {
            try
            {
                XmlNode sprayXmlNode = node.SelectSingleNode("sprayRadius");
                if (sprayXmlNode != null)
                {
                    this.SprayRadius = Double.Parse(sprayXmlNode.InnerText);
                }

                sprayXmlNode = node.SelectSingleNode("flowRate");
                if (sprayXmlNode != null)
                {
                    this.FlowRate = Double.Parse(sprayXmlNode.InnerText);
                }

                sprayXmlNode = node.SelectSingleNode("arcAngle");
                if (sprayXmlNode != null)
                {
                    this.ArcAngleRadians = Double.Parse(sprayXmlNode.InnerText);
                }

                sprayXmlNode = node.SelectSingleNode("directionAngle");
                if (sprayXmlNode != null)
                {
                    this.DirectionAngleRadians = Double.Parse(sprayXmlNode.InnerText);
                }

                sprayXmlNode = node.SelectSingleNode("xOffset");
                if (sprayXmlNode != null)
                {
                    this.XOffset = Double.Parse(sprayXmlNode.InnerText);
                }

                sprayXmlNode = node.SelectSingleNode("yOffset");
                if (sprayXmlNode != null)
                {
                    this.YOffset = Double.Parse(sprayXmlNode.InnerText);
                }
            }
            catch (Exception) { }
        }
        /// <summary>
        /// Ascending X offset; SprinklerGroup.SprayRadius sorts with it so index 0 holds the
        /// smallest offset.
        /// </summary>
        public static Comparison<SprinklerGeneric> PositionComparison = delegate(SprinklerGeneric sp1, SprinklerGeneric sp2)
        {
            return (sp1.xOffset.CompareTo(sp2.xOffset));
        };
        
    }
}
