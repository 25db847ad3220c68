/*
 * Defines a layer named Farm that acts only as a folder of other layers. Its XML saving and
 * loading pass straight to FolderLayer, so a farm keeps and restores its child layers. The point,
 * SQL, drawing, selection and undo members do nothing and return false, -1, empty or default
 * values, and Clear and the undo methods are empty.
 */
using System;
using System.Xml;
using System.Drawing;
using Microsoft.DirectX.Direct3D;
using System.Reflection;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data;

using TALVIDEX.Common;
using TALVIDEX.Common.Render;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.GIS.Objects;

namespace LorviRex.Layers
{
    public class FarmLayer : FolderLayer
    {
        public FarmLayer(DeviceInfo dinfo) : base(dinfo)
        {
            // Default display name; LoadFromXML replaces it when the saved node has a Name
            // element.
            Name = "Farm";
        }

        public override Layer.Type LayerType
        {
            get { return Layer.Type.FarmLayer; }
        }

        public override List<IRenderGroup> GetRenderGroups()
        {
            return null;
        }

        public override void AddUndo()
        {
        }

        public override void RemoveUndo()
        {
        }

        public override void Undo()
        {
        }

        public override string XMLDocName
        {
            // This is the XML element name for the layer, and it differs from the display name set
            // in the constructor.
            get
            {
                return "FarmLayer";
            }
        }

        public override XmlElement GetXmlElement(XmlDocument doc)
        {
            // Passes straight to FolderLayer, which adds a children element holding each child's
            // XML, so a saved farm keeps its contents.
            return base.GetXmlElement(doc);
        }

        public override bool AppendToXmlDoc(XmlDocument doc, XmlElement parent)
        {
            // Reports success without adding anything to doc or parent.
            return true;
        }

        public override void LoadFromXML(XmlNode node)
        {
            base.LoadFromXML(node);
        }

        public override Image Icon
        {
            get
            {
                // Each read decodes a new Image from the embedded bitmap resource with this
                // manifest name.
                return Image.FromStream(Assembly.GetExecutingAssembly().
                    GetManifestResourceStream("LorviRex.Test.LayerImages.FarmIcon.bmp"));
            }
        }

        public override bool setKeyProperties(double X, double Y, double Z, double size)
        {
            return false;
        }

        public override bool SaveSQL(decimal parentID, bool layerOnly, int ord)
        {
            return false;
        }

        public override bool LoadSQL(DataRow rw)
        {
            return false;
        }

        public override bool RemoveSQL()
        {
            return false;
        }

        public override bool UpdateBuffers()
        {
            return false;
        }

        public override bool Reset3D()
        {
            return false;
        }

        public override bool Render()
        {
            return false;
        }

        public override RectangleF GetBounds()
        {
           // An empty rectangle with location and size all zero, so a farm has no extent of its
           // own.
           return new RectangleF();
        }

        public override bool Select(double X, double Y, double Z)
        {
            return false;
        }

        public override string ToString()
        {
            return "";
        }

        public override int AddPoint(TALVIDEX.Common.GIS.Objects.Point pt)
        {
            // -1 means no point was added; FindPoint returns the same value for no match.
            return -1;
        }

        public override bool MovePoint(int index, double newEast, double newNorth, double newAlt)
        {
            return false;
        }

        public override bool MoveLayer(double Xoff, double Yoff, double AltOff)
        {
            return false;
        }

        public override bool ReplacePoint(int index, TALVIDEX.Common.GIS.Objects.Point newPt)
        {
            return false;
        }

        public override int FindPoint(double easting, double northing, double radius)
        {
            return -1;
        }

        public override TALVIDEX.Common.GIS.Objects.Point GetPoint(int index)
        {
            // Returns a newly built default Point rather than null, whatever the index.
            return new TALVIDEX.Common.GIS.Objects.Point();
        }

        public override void Clear()
        {
        }
    }
}
