/*
 * Abstract base for an application plan stored as a directory on disk. Subclasses supply loading,
 * depth and name lookup at points, byte packaging and preview drawing. The base keeps two flags as
 * files inside the directory: a "deleted" marker file and a "sync2" text file.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml.Schema;
using System.Drawing;

using TALVIDEX.Common.GIS.Objects;
using Point = TALVIDEX.Common.GIS.Objects.Point;
using TALVIDEX.Common;
using TALVIDEX.Units;

using Newtonsoft.Json.Linq;

namespace TALVIDEX.VRI.ApplicationPlan
{
	public abstract class BaseApplicationPlan
	{

		/// <summary>
		/// The flags, Name and IsValid all derive from this directory, and the last two treat null
		/// as an empty name or an invalid plan.
		/// </summary>
		public DirectoryInfo directory;

		public abstract ApplicationType ApplicationType
		{
			get;
			set;
		}

		public abstract double MaxDepth { get; }
		public abstract Point CentralPoint { get; }
		public abstract bool Load();
		public abstract void UnLoad();
		public abstract double[] GetDepth(List<Point> pts);
		public abstract double GetDepth(Point pt);
		public abstract string GetName(Point pt);
		public abstract byte[] GetBytesPackaged();

		public abstract void DrawPreview(Graphics g, Size drawArea, PointF drawCentre, double scale, Point centreCoordinate, UnitConverter.Units units);
		public abstract void DrawScale(Graphics g, Size drawArea, PointF drawCentre, double scale, Point centreCoordinate, UnitConverter.Units units);

		//
		// On/off!
		//
		public bool deleted
		{
			//a "deleted" marker file inside the directory flags the plan as deleted
			get
			{
				// With no directory on disk the getter reports false and the setter does nothing.
				if (directory.Exists)
				{
					string file_name = directory.FullName + "\\" + "deleted";
					if (File.Exists(file_name))
					{
						return true;
					}
				}
				return false;
			}
			set
			{
				if (directory.Exists)
				{
					string file_name = directory.FullName + "\\" + "deleted";
					if (value)
					{
						// Only the file's existence is read back, so its contents do not matter.
						StreamWriter sw = new StreamWriter(file_name, false);
						sw.WriteLine("deleted");
						sw.Close();
					}
					else
					{
						if (File.Exists(file_name))
						{
							File.Delete(file_name);
						}
					}
				}
			}
		}

		public string sync
		{
			get
			{
				if (directory != null && directory.Exists)
				{
					string fileName = directory.FullName + Path.DirectorySeparatorChar + "sync2";
					if (File.Exists(fileName))
					{
						// Trimming drops the line ending WriteLine added, so "abc" reads back as
						// "abc".
						return File.ReadAllText(fileName).Trim();

					}
				}
				return null;
			}
			set
			{
				if (directory != null && directory.Exists)
				{
					string fileName = directory.FullName + Path.DirectorySeparatorChar + "sync2";
					// Null removes the file so the getter returns null again, while an empty
					// string writes a file that reads back as "".
					if (value != null)
					{
						StreamWriter sw = new StreamWriter(fileName, false);
						sw.WriteLine(value);
						sw.Close();
					}
					else
					{
						if (File.Exists(fileName))
						{
							File.Delete(fileName);
						}
					}
				}
			}
		}

		public virtual string Name
		{
			get
			{
				if (directory != null)
				{
					// This is the last path segment, so plans\Field1 gives "Field1".
					return directory.Name;
				}
				else
				{
					return "";
				}
			}
		}

		public override string ToString()
		{
			return Name;
		}

		public virtual bool IsValid
		{
			// This looks only at the directory and ignores the deleted marker.
			get { return (directory != null && directory.Exists ); }
		}


	}


}
