/*
 * Keeps a list of irrigators and shows them as a map layer. Drawing, hit-testing, point lookup,
 * undo snapshots and XML and SQL storage are all handed to static helpers in IrrigatorLayer and
 * LayerGeometry. RenderGroupsChanged is the shared state. The edits here (replacing a point,
 * moving the layer, clear, undo, load) set it, and GetRenderGroups or Render rebuild the groups
 * from the irrigator list only while it is set. SaveSQL reads masterLayer, so the paddock link is
 * stored only if layerLink ran first.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Xml;
using TALVIDEX.Common.Localiser;
using TALVIDEX.Common.Render;
using TALVIDEX.VRI;
using LorviRex.SQL;
using LorviRex.Tree;
using Point = TALVIDEX.Common.GIS.Objects.Point;

namespace LorviRex.Layers
{
    /// <summary>
    /// An old VRI layer: centre pivots (TALVIDEX.VRI irrigators) over a paddock. It sits under the
    /// paddock's polygon layer in the tree, and layerLink makes that layer its master. Each machine
    /// is drawn as its wheel tracks and arm; the layer's points are the machines' centres.
    /// </summary>
    public class VRILayer : Layer
    {
        /// <summary>
        /// Point index i in GetPoint and ReplacePoint is position i in this list; loading replaces
        /// the whole list rather than refilling it.
        /// </summary>
        private List<Irrigator> irrigators = new List<Irrigator>();
        /// <summary>
        /// Null until layerLink gets a non-null parent.
        /// </summary>
        private Layer masterLayer;
        /// <summary>
        /// UpdateBuffers always rebuilds this as a one-element list holding the irrigators' group.
        /// </summary>
        private List<IRenderGroup> renderGroups = new List<IRenderGroup>();
        /// <summary>
        /// XML snapshots of the irrigators, pushed by AddUndo and handed to
        /// IrrigatorLayer.UndoIrrigators by Undo.
        /// </summary>
        private List<List<string>> undoList = new List<List<string>>();

        public VRILayer(DeviceInfo dinfo) : base(dinfo)
        {
            Name = Localisation.frmMain_VRILayer;
            // Starts dirty so the first GetRenderGroups or Render builds the buffers.
            RenderGroupsChanged = true;
        }

        public override Layer.Type LayerType
        {
            get { return Layer.Type.VRILayer; }
        }

        public override string XMLDocName
        {
            get { return "VRILayer"; }
        }

        /// <summary>
        /// After loading (or adding the layer): the layer of the tree node it sits under becomes its
        /// master (paddock) layer.
        /// </summary>
        public void layerLink(LayerTreeNode parent)
        {
            masterLayer = parent == null ? null : parent.Layer;
        }

        #region drawing and picking

        public override List<IRenderGroup> GetRenderGroups()
        {
            if (RenderGroupsChanged)
                UpdateBuffers();
            return renderGroups;
        }

        public override bool UpdateBuffers()
        {
            // The old groups are disposed before the list is replaced, and the flag is cleared
            // only once the new group exists.
            LayerGeometry.DisposeGroups(renderGroups);
            renderGroups = new List<IRenderGroup>();
            renderGroups.Add(IrrigatorLayer.IrrigatorsGroup(di, irrigators));
            RenderGroupsChanged = false;
            return true;
        }

        public override bool Reset3D()
        {
            LayerGeometry.DisposeGroups(renderGroups);
            return UpdateBuffers();
        }

        public override bool Render()
        {
            if (!Visible)
                return false;
            if (RenderGroupsChanged)
                UpdateBuffers();
            return LayerGeometry.Render(di, renderGroups);
        }

        public override RectangleF GetBounds()
        {
            RectangleF bounds = RectangleF.Empty;
            // The IsEmpty test keeps the origin out of the box, because RectangleF.Union with an
            // empty rectangle at (0,0) would stretch it to the origin; no irrigators gives
            // RectangleF.Empty.
            foreach (Irrigator ir in irrigators)
                bounds = bounds.IsEmpty ? IrrigatorLayer.IrrigatorBounds(ir) : RectangleF.Union(bounds, IrrigatorLayer.IrrigatorBounds(ir));
            return bounds;
        }

        public override bool Select(double X, double Y, double Z)
        {
            // Z is ignored; the hit test is in plan only.
            return IrrigatorLayer.IrrigatorsHit(di, irrigators, X, Y);
        }

        public override bool setKeyProperties(double X, double Y, double Z, double size)
        {
            return false;
        }

        public override string ToString()
        {
            return Name;
        }

        #endregion

        #region points (the machines' centres)

        /// <summary>
        /// -1: the machines are not made from a point.
        /// </summary>
        public override int AddPoint(Point pt)
        {
            return -1;
        }

        public override Point GetPoint(int index)
        {
            // An index out of range gives null instead of throwing.
            return index < 0 || index >= irrigators.Count ? null : irrigators[index].runtime.currentAPosition;
        }

        public override bool MovePoint(int index, double newEast, double newNorth, double newAlt)
        {
            // The altitude rides on the new point, so a move passes through ReplacePoint's range
            // check and dirty flags.
            return ReplacePoint(index, new Point(newEast, newNorth) { Altitude = newAlt });
        }

        public override bool ReplacePoint(int index, Point newPt)
        {
            if (index < 0 || index >= irrigators.Count)
                return false;
            // A null newPt throws here, after the range check; what is stored is
            // newPt.ShallowCopy(), not the caller's object.
            irrigators[index].runtime.currentAPosition = newPt.ShallowCopy();
            modified = true;
            RenderGroupsChanged = true;
            return true;
        }

        public override int FindPoint(double easting, double northing, double radius)
        {
            return LayerGeometry.FindPoint(IrrigatorLayer.Centres(irrigators), easting, northing, radius);
        }

        public override bool MoveLayer(double Xoff, double Yoff, double AltOff)
        {
            // The layer is marked modified and redrawn even when there are no irrigators.
            LayerGeometry.MovePoints(IrrigatorLayer.Centres(irrigators), Xoff, Yoff, AltOff);
            modified = true;
            RenderGroupsChanged = true;
            return true;
        }

        public override void Clear()
        {
            // Empties the same list object that Undo later passes to
            // IrrigatorLayer.UndoIrrigators.
            irrigators.Clear();
            modified = true;
            RenderGroupsChanged = true;
        }

        #endregion

        #region undo

        public override void AddUndo()
        {
            // The snapshot is the irrigators' XML as it is now, so it has to be taken before the
            // edit it is meant to undo.
            LayerGeometry.PushUndo(undoList, IrrigatorLayer.IrrigatorsXml(irrigators));
        }

        public override void RemoveUndo()
        {
            LayerGeometry.DropUndo(undoList);
        }

        public override void Undo()
        {
            // When the helper reports false, nothing is marked modified or redrawn.
            if (!IrrigatorLayer.UndoIrrigators(undoList, irrigators))
                return;
            modified = true;
            RenderGroupsChanged = true;
        }

        #endregion

        #region xml and sql

        public override XmlElement GetXmlElement(XmlDocument doc)
        {
            XmlElement ret = base.GetXmlElement(doc);
            // The irrigators go in as one child of the base element, and LoadFromXML reads them
            // back from that same node.
            ret.AppendChild(IrrigatorLayer.IrrigatorsElement(doc, irrigators));
            return ret;
        }

        public override void LoadFromXML(XmlNode node)
        {
            // masterLayer is not restored here; it comes from the tree through layerLink.
            base.LoadFromXML(node);
            irrigators = IrrigatorLayer.LoadIrrigators(node);
            RenderGroupsChanged = true;
        }

        public override bool AppendToXmlDoc(XmlDocument doc, XmlElement parent)
        {
            // Always returns true.
            parent.AppendChild(GetXmlElement(doc));
            return true;
        }

        /// <summary>
        /// The layer's row, its vriLayerExtra row (paddockID the master layer) and its machines'
        /// rows (name, centre, angles, description, 100% depth).
        /// </summary>
        public override bool SaveSQL(decimal parentID, bool layerOnly, int ord)
        {
            // These are kept on the object as well as passed to the row writer.
            this.parentID = parentID;
            this.ord = ord;
            // The && chain stops at the first write that fails, so later rows are not written and
            // earlier ones stay as written.
            return IrrigatorLayer.SaveLayerRowSQL(this, parentID, ord)
                && IrrigatorLayer.SaveExtraSQL(di.workingConnection, ID, masterLayer == null ? -1 : masterLayer.ID, -1)
                && IrrigatorLayer.SaveIrrigatorsSQL(di.workingConnection, ID, irrigators);
        }

        public override bool LoadSQL(DataRow rw)
        {
            LayerGeometry.LoadLayerRow(this, rw);
            // A missing ord column or a DBNull value throws here.
            ord = Convert.ToInt32(rw["ord"]);
            List<Irrigator> loaded = IrrigatorLayer.LoadIrrigatorsSQL(di, ID);
            // On a failed load the current irrigators are kept and false is returned, although the
            // row's layer fields have already been applied.
            if (loaded == null)
                return false;
            irrigators = loaded;
            RenderGroupsChanged = true;
            return true;
        }

        public override bool RemoveSQL()
        {
            // Irrigator rows are removed first, and if that fails the layer row is left in place.
            return IrrigatorLayer.RemoveIrrigatorsSQL(di.workingConnection, ID) && LayerGeometry.RemoveLayerSQL(di.workingConnection, ID);
        }

        #endregion
    }
}
