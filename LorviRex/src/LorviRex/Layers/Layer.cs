/*
 * Defines the abstract base for map layers, which holds a name, visibility, key settings, a
 * numeric ID and the shared DeviceInfo that issues IDs and tracks modified state. Derived layers
 * supply rendering, point editing, undo, SQL persistence and their own XML element name.
 * GetXmlElement and LoadFromXML write and read the same four child elements, so a derived layer
 * can call them to handle the common fields before its own. LayerConverter displays a layer by its
 * Name.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Xml;
using System.Data;
using System.ComponentModel;
using System.Globalization;
using Microsoft.DirectX;
using TALVIDEX.Common.Interfaces;
using TALVIDEX.Common.GIS.Objects;
using TALVIDEX.Common.Render;

namespace LorviRex.Layers
{
	public abstract class Layer : TALVIDEX.Common.Localiser.GlobalisedObject, IUndo, TALVIDEX.Common.Render.IRenderable, IXmlSerializable
	{
		[Browsable(false)]
		public String Name { get; set; }
		[Browsable(false)]
		public abstract Layer.Type LayerType { get; }
		[Browsable(false)]
		public virtual bool Visible { get { return _visible; } set { _visible = value; } }
		[Browsable(false)]
		public virtual bool SupportsKey { get; set; }
		[Browsable(true)]
		public virtual bool ShowInKey { get; set; }
		public TALVIDEX.Common.GIS.Objects.Point keyPosition = new TALVIDEX.Common.GIS.Objects.Point();
		public double keySize = 1;
		/// <summary>
		/// Starts at -1, so the constructor always draws a fresh ID from DeviceInfo, and
		/// GetXmlElement treats any negative value as not yet assigned.
		/// </summary>
		public Decimal ID = -1;
		public Decimal parentID = -1;
		[Browsable(false)]
		public bool RenderGroupsChanged { get; set; }

		protected int ord = 0;
		public DeviceInfo di;
		public bool _visible = true;
		public const int NUM_UNDO = 50;

		/// <summary>
		/// The constructor dereferences dinfo to get the ID, so it must not be null here.
		/// </summary>
		public Layer(DeviceInfo dinfo)
		{
			this.di = dinfo;
			if(this.ID < 0)
				this.ID = di.GetUniqueID();
			// SupportsKey is virtual, so a derived override runs here before the derived
			// constructor body. The base auto-property is false at this point, so ShowInKey starts
			// true only when an override returns true.
			if(this.SupportsKey)
				ShowInKey = true;
			else
				ShowInKey = false;
		}

        public abstract List<IRenderGroup> GetRenderGroups();
		public abstract void AddUndo();
		public abstract void RemoveUndo();
		public abstract void Undo();

		/// <summary>
		/// Writes Name, Visible, ShowInKey and ID as text children under an element named by the
		/// derived XMLDocName. The bool values are written with ToString, which gives "True" or
		/// "False", and Boolean.Parse in LoadFromXML accepts those strings.
		/// </summary>
		public virtual XmlElement GetXmlElement(XmlDocument doc) {
			XmlElement ret = doc.CreateElement(XMLDocName);

			XmlElement element;

			element = doc.CreateElement("Name");
			element.InnerText = this.Name;
			ret.AppendChild(element);

			element = doc.CreateElement("Visible");
			element.InnerText = this.Visible.ToString();
			ret.AppendChild(element);

			element = doc.CreateElement("ShowInKey");
			element.InnerText = this.ShowInKey.ToString();
			ret.AppendChild(element);

			// Assigns an ID before it is written, but only when one is still missing and
			// DeviceInfo is available.
			if(this.ID < 0 && di != null)
				this.ID = di.GetUniqueID();

			element = doc.CreateElement("ID");
			element.InnerText = this.ID.ToString();
			ret.AppendChild(element);

			return ret;
		}

        /// <summary>
        /// Each field is read only if its child element exists, so older or partial XML leaves any
        /// missing fields at their current values.
        /// </summary>
        public virtual void LoadFromXML(XmlNode node) {
			XmlNode element;

			element = node.SelectSingleNode("Name");
			if(element != null) this.Name = element.InnerText;

			element = node.SelectSingleNode("Visible");
			if(element != null) this.Visible = Boolean.Parse(element.InnerText);

			element = node.SelectSingleNode("ShowInKey");
			if(element != null) this.ShowInKey = Boolean.Parse(element.InnerText);

			element = node.SelectSingleNode("ID");
			// The ID is read with int.Parse even though it is stored as a Decimal.
			if(element != null) this.ID = int.Parse(element.InnerText);
		}

		public abstract string XMLDocName { get; }
		public abstract bool AppendToXmlDoc(XmlDocument doc, XmlElement parent);
		public abstract bool setKeyProperties(double X, double Y, double Z, double size);
		public abstract bool SaveSQL(Decimal parentID, bool layerOnly, int ord);
		public abstract bool LoadSQL(DataRow rw);
		public abstract bool RemoveSQL();
		public abstract bool UpdateBuffers();
		public abstract bool Reset3D();
		public abstract bool Render();
		public abstract System.Drawing.RectangleF GetBounds();
		public abstract bool Select(double X, double Y, double Z);
		public abstract override string ToString();
		public enum Type : int {
			PointLayer = 0, PolylineLayer = 1, PolygonLayer = 2, ImageLayer = 3, FarmLayer = 4, PivotLayer = 5, KeyLayer = 6, BorderLayer = 7, ScaleLayer = 8, TextLayer = 9, MeshLayer = 10, VRILayer = 11, IrrigatorLayer = 12, FolderLayer = 13
		};

		/// <summary>
		/// Any exception is swallowed, including the one a null o raises from ToString, and in that
		/// case nothing is appended to node.
		/// </summary>
		protected static void XMLAppendAsString(XmlDocument doc, XmlNode node, string name, object o) {
			try {
				XmlElement element = doc.CreateElement(name);
				element.InnerText = o.ToString();
				node.AppendChild(element);
			} catch(Exception) {
			}
		}

        /// <summary>
        /// The target is changed only when the named child exists, so callers can set a default
        /// value first.
        /// </summary>
        protected static void XMLLoadString(XmlNode node, string name, ref string target) {
			try {
				XmlNode element = node.SelectSingleNode(name);
				if(element != null) target = element.InnerText;
			} catch(Exception) {
			}
		}

		[Browsable(false)]
		public virtual Image Icon { get; set; }

		[Browsable(false)]
		public bool modified
		{
			get
			{
				return mod;
			}
			// Setting this also sets the DeviceInfo flag, so marking one layer modified marks the
			// whole device as modified, and setting it to false clears that flag as well.
			set
			{
				mod = value;
                this.di.modified = value;
			}
		}

		public bool mod = false;

		public abstract int AddPoint(TALVIDEX.Common.GIS.Objects.Point pt);
		public abstract bool MovePoint(int index, double newEast, double newNorth, double newAlt);
		public abstract bool MoveLayer(double Xoff, double Yoff, double AltOff);
		public abstract bool ReplacePoint(int index, TALVIDEX.Common.GIS.Objects.Point newPt);
		public abstract int FindPoint(double easting, double northing, double radius);
		public abstract TALVIDEX.Common.GIS.Objects.Point GetPoint(int index);
		public abstract void Clear();

		public enum SnapType : int
		{
			None = 0,
			Point = 1,
			Line = 2,
			Polygon = 3
		}
		public struct SnapData
		{
			public int[] indices;
			public TALVIDEX.Common.GIS.Objects.Point[] pts;
			public TALVIDEX.Common.GIS.Objects.Point snapPt;
			public double offset;
			public int type;
			public Layer layer;
			public int polygon;
		}
	}

	class LayerConverter : TypeConverter
	{
		/// <summary>
		/// Returns the layer's Name whatever destinationType is asked for.
		/// </summary>
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
		{
			return ((Layer)value).Name;
		}
	}
}
