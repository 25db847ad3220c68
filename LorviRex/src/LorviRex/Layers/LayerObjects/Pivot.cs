using System;
using System.Collections.Generic;
using TALVIDEX.Common.Localiser;
using Point = TALVIDEX.Common.GIS.Objects.Point;

namespace LorviRex.Layers.LayerObjects
{
    /// <summary>
    /// A centre pivot of a PivotLayer: its tower (centre) point, its wheel tracks and the arc it
    /// turns through.
    /// </summary>
    public class Pivot : GlobalisedObject
    {
        public string name = "";
        public Point towerPt = new Point();
        /// <summary>
        /// The wheel tracks: each point's Easting is a track's radius in metres, innermost first, so
        /// the last is the end tower's.
        /// </summary>
        public List<Point> wheelPoints = new List<Point>();
        /// <summary>
        /// Degrees clockwise from north; equal angles mean a full circle.
        /// </summary>
        public double startAngle = 0;
        public double endAngle = 0;

        [GlobalCategory("GCA__General"), GlobalProperty("Pivot_GPA_Name"), GlobalDescription("Pivot_GDA_NameOfPivot")]
        public string Name
        {
            get { return name; }
            set { name = value; }
        }

        /// <summary>
        /// Radius of the end tower's track, 0 with no tracks.
        /// </summary>
        public double Radius
        {
            get { return wheelPoints.Count > 0 ? wheelPoints[wheelPoints.Count - 1].Easting : 0; }
        }

        /// <summary>
        /// Degrees turned from startAngle to endAngle, clockwise; 360 for a full circle.
        /// </summary>
        public double Sweep
        {
            get
            {
                double sweep = ((endAngle - startAngle) % 360 + 360) % 360;
                return sweep == 0 ? 360 : sweep;
            }
        }

        /// <summary>
        /// Area swept by the end tower, in square metres.
        /// </summary>
        [GlobalCategory("GCA__General"), GlobalProperty("Pivot_GPA_Area"), GlobalDescription("Pivot_GDA_MaxAreaSweptByPivot")]
        public double Area
        {
            get { return Math.PI * Radius * Radius * Sweep / 360; }
        }

        public Pivot ShallowCopy()
        {
            Pivot copy = (Pivot)MemberwiseClone();
            copy.towerPt = towerPt.ShallowCopy();
            copy.wheelPoints = new List<Point>();
            foreach (Point p in wheelPoints)
                copy.wheelPoints.Add(p.ShallowCopy());
            return copy;
        }
    }
}
