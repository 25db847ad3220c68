using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.Localiser;
using TALVIDEX.Units;
using LorviRex.Layers;
using Point = TALVIDEX.Common.GIS.Objects.Point;

namespace LorviRex
{
	/// <summary>
	/// The Ruler tool's measurement on the map (frmMain.measure), shown in the property grid: the
	/// points clicked so far and then the mouse position not yet clicked, with the length along
	/// them, the area they enclose and the altitude change, in the user's units.
	/// </summary>
	public class Measurement : GlobalisedObject
	{
		private DeviceInfo di;
		private List<Point> points = new List<Point>();
		private Point mousePoint = null;

		public Measurement(DeviceInfo di)
		{
			this.di = di;
		}

		public void AddPoint(Point pt)
		{
			points.Add(pt.ShallowCopy());
		}

		/// <summary>
		/// The mouse position counted after the clicked points; null leaves only those.
		/// </summary>
		public void SetMousePoint(Point pt)
		{
			mousePoint = pt;
		}

		private List<Point> Line()
		{
			List<Point> line = new List<Point>(points);
			if (mousePoint != null)
				line.Add(mousePoint);
			return line;
		}

		/// <summary>
		/// Plan length along the line, in metres.
		/// </summary>
		[Browsable(false)]
		public double DistanceMetres
		{
			get
			{
				List<Point> line = Line();
				double d = 0;
				for (int i = 1; i < line.Count; i++)
					d += Functions.distance(line[i - 1], line[i]);
				return d;
			}
		}

		/// <summary>
		/// Plan area enclosed by the line (closed back to its first point), in square metres.
		/// </summary>
		[Browsable(false)]
		public double AreaSquareMetres
		{
			get
			{
				List<Point> line = Line();
				return line.Count < 3 ? 0 : LayerGeometry.Area(line, Enumerable.Range(0, line.Count).ToArray());
			}
		}

		[GlobalCategory("GCA_Measurements"), GlobalProperty("Measurement_GPA_Distance"), GlobalDescription("Measurement_GDA_DistanceTheTotalLengthOfTheLineIncludingUnclickedMousePosition")]
		public string Distance
		{
			get { return di.getUserValueString(UnitConverter.UnitType.Distance, DistanceMetres, 2); }
		}

		[GlobalCategory("GCA_Measurements"), GlobalProperty("Measurement_GPA_Distance3D"), GlobalDescription("Measurement_GDA_Distance3DTheTotal3DDistance")]
		public string Distance3D
		{
			get
			{
				List<Point> line = Line();
				double d = 0;
				for (int i = 1; i < line.Count; i++)
					d += Functions.distance_3D(line[i - 1], line[i]);
				return di.getUserValueString(UnitConverter.UnitType.Distance, d, 2);
			}
		}

		[GlobalCategory("GCA_Measurements"), GlobalProperty("Measurement_GPA_Circumference"), GlobalDescription("Measurement_GDA_CircumferenceTheTotalLength")]
		public string Circumference
		{
			get
			{
				List<Point> line = Line();
				double d = DistanceMetres;
				if (line.Count > 2)
					d += Functions.distance(line[line.Count - 1], line[0]);
				return di.getUserValueString(UnitConverter.UnitType.Distance, d, 2);
			}
		}

		[GlobalCategory("GCA_Measurements"), GlobalProperty("Measurement_GPA_Area"), GlobalDescription("Measurement_GDA_AreaTheAreaEnclosedByTheLine")]
		public string Area
		{
			get
			{
				UnitConverter.Unit unit = di.units.AreaUserUnit;
				return UnitConverter.Units.Convert(di.units.AreaSquareMetres, unit, AreaSquareMetres).ToString("F2") + " " + unit.Symbol;
			}
		}

		/// <summary>
		/// Altitude of the last point clicked less that of the first.
		/// </summary>
		[GlobalCategory("GCA_Measurements"), GlobalProperty("Measurement_GPA_AltitudeChange"), GlobalDescription("Measurement_GDA_AltitudeAltitudeDifference")]
		public string AltitudeChange
		{
			get
			{
				double d = points.Count < 2 ? 0 : points[points.Count - 1].Altitude - points[0].Altitude;
				return di.getUserValueString(UnitConverter.UnitType.Distance, d, 2);
			}
		}
	}
}
