/*
 * Gives container layers an ordered list of child layers and the XML round trip for them.
 * GetXmlElement writes the base element and then nests every child's element under one children
 * element. LoadFromXML reads that element back, builds a layer of the matching type for each
 * recognised child element name, and adds the layers in document order. AddChild, InsertChild,
 * RemoveChild and RemoveChildAt, as well as the Children property, all act on the same private
 * list.
 */
using System.Collections.Generic;
using System.Xml;

namespace LorviRex.Layers
{
    #region FolderLayer

    public abstract class FolderLayer : Layer
    {
        /// <summary>
        /// Holds the child layers in save and load order; Children returns this same list, not a
        /// copy.
        /// </summary>
        private List<Layer> children = new List<Layer>();

        public FolderLayer(DeviceInfo dinfo) : base(dinfo)
        {
        }

        public override XmlElement GetXmlElement(XmlDocument doc)
        {
            // The base element is built first and the children element is appended to it, so
            // LoadFromXML finds the children by name under the layer's own node.
            XmlElement res = base.GetXmlElement(doc);

            XmlElement childRoot = doc.CreateElement("children");
            res.AppendChild(childRoot);
            foreach (Layer tt in Children)
            {
                childRoot.AppendChild(tt.GetXmlElement(doc));
            }
            return res;
        }

        /// <summary>
        /// Reads the base fields (Name, Visible, ShowInKey, ID), then the children.
        /// </summary>
        public override void LoadFromXML(XmlNode node)
        {
            base.LoadFromXML(node);
            // Name is only set when the element is present; otherwise the current value stays, for
            // example Farm from the FarmLayer constructor.
            XmlNode temp = node.SelectSingleNode("Name");
            if (temp != null) Name = temp.InnerText;

            // Clearing first means that loading into a folder that already has children replaces
            // them instead of adding duplicates.
            Children.Clear();
            // The children element must be present, since cnode's ChildNodes are enumerated
            // directly.
            XmlNode cnode = node.SelectSingleNode("children");
            foreach (XmlNode child in cnode.ChildNodes)
            {
                // Each child element is matched on its element name to a new layer of that type,
                // built with this folder's di, loaded from the element and appended; names not
                // listed here, including comment nodes, add nothing.
                switch (child.Name)
                {
                    case "PointLayer":
                        PointLayer pl = new PointLayer(di);
                        pl.LoadFromXML(child);
                        Children.Add(pl);
                        break;
                    case "PolylineLayer":
                        PolylineLayer plx = new PolylineLayer(di);
                        plx.LoadFromXML(child);
                        Children.Add(plx);
                        break;
                    case "PolygonLayer":
                        PolygonLayer polyl = new PolygonLayer(di);
                        polyl.LoadFromXML(child);
                        Children.Add(polyl);
                        break;
                    case "VRILayer":
                        VRILayer vril = new VRILayer(di);
                        vril.LoadFromXML(child);
                        Children.Add(vril);
                        break;
                    case "IrrigatorLayer":
                        IrrigatorLayer irrl = new IrrigatorLayer(di);
                        irrl.LoadFromXML(child);
                        Children.Add(irrl);
                        break;
                    case "PivotLayer":
                        PivotLayer piv = new PivotLayer(di);
                        piv.LoadFromXML(child);
                        Children.Add(piv);
                        break;
                    case "ImageLayer":
                        ImageLayer il = new ImageLayer(di);
                        il.LoadFromXML(child);
                        Children.Add(il);
                        break;
                    case "BorderLayer":
                        BorderLayer bordl = new BorderLayer(di);
                        bordl.LoadFromXML(child);
                        Children.Add(bordl);
                        break;
                    case "ScaleLayer":
                        ScaleLayer scal = new ScaleLayer(di);
                        scal.LoadFromXML(child);
                        Children.Add(scal);
                        break;
                    case "KeyLayer":
                        KeyLayer key = new KeyLayer(di);
                        // The key layer gets this folder as keyFolder before its own LoadFromXML
                        // runs.
                        key.keyFolder = this;
                        key.LoadFromXML(child);
                        Children.Add(key);
                        break;
                    case "TextLayer":
                        TextLayer txtl = new TextLayer(di);
                        txtl.LoadFromXML(child); 
                        Children.Add(txtl);
                        break;
                    case "MeshLayer":
                        MeshLayer mesh = new MeshLayer(di);
                        mesh.LoadFromXML(child);
                        Children.Add(mesh);
                        break;
                    case "Folder" :
                        Folder fol = new Folder(di);
                        fol.LoadFromXML(child);
                        Children.Add(fol);
                        break;
                }
            }

            // Visible is read after the children and only when present; bool.Parse accepts True or
            // False in any letter case, and other text throws FormatException.
            temp = node.SelectSingleNode("Visible");
            if (temp != null) Visible = bool.Parse(temp.InnerText);
        }

        /// <summary>
        /// Hidden from property grids; callers get the live list, so changes made through it affect
        /// this folder directly.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public List<Layer> Children
        {
            get
            {
                return children;
            }
        }

        public void AddChild(Layer child)
        {
            children.Add(child);
        }

        public void InsertChild(int index, Layer child)
        {
            // index must be from 0 to Count: for example, 0 puts the child first and Count appends
            // it; List.Insert throws ArgumentOutOfRangeException otherwise.
            children.Insert(index, child);
        }

        public void RemoveChild(Layer child)
        {
            // Removes only the first equal entry, and does nothing when child is not in the list.
            children.Remove(child);
        }

        public void RemoveChildAt(int index)
        {
            // index must be from 0 to Count minus 1, or List.RemoveAt throws
            // ArgumentOutOfRangeException.
            children.RemoveAt(index);
        }
    }
    #endregion
}
