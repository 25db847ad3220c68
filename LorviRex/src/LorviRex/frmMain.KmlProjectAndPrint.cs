/*
 * Imports KML placemarks into layer-tree layers, opens dropped project files or imports other
 * dropped files, and saves and loads projects as zipped XML while driving a progress bar. It also
 * rebuilds the layer tree after a load and prints the 3D view in tiles. Saving runs
 * SaveProjectToXml and then ZipXML. Loading closes the current project and reads the archive
 * through ZipXML, then LoadProjectFromXml builds farm layers, turns them into tree nodes with
 * AddChildNodesRecursive, and links them with LinkLayersRecursive. Printing changes the shared di
 * zoom and translation and the render panel size, then puts all of them back. The progress bar and
 * the loadSaveCount field are shared by the save and load helpers.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Globalization;
using System.Diagnostics;
using System.Windows.Forms;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using Device = Microsoft.DirectX.Direct3D.Device;
using Font = System.Drawing.Font;
using Rectangle = System.Drawing.Rectangle;
using Point = TALVIDEX.Common.GIS.Objects.Point;
using System.Xml;
using System.IO;
using TALVIDEX.Common.GIS.Objects;
using Path = System.IO.Path;
using PointF = System.Drawing.PointF;
using LorviRex.Layers;
using LorviRex.Tree;
using System.ComponentModel.Design;
using TALVIDEX.Common.Localiser;
using ICSharpCode.SharpZipLib.Zip;
using Aga.Controls.Tree;

namespace LorviRex
{
    public partial class frmMain : Form
    {
        /// <summary>
        /// Walks a KML feature tree. A Document or Folder starts its own point, polyline and
        /// polygon layers named after it. Its children fill those layers through the ref arguments,
        /// and at the end any non-empty layers are attached to the tree. Placemarks add their
        /// geometry to whichever layers are current. The parent node is passed on unchanged, so
        /// layers from nested folders all become direct children of the same node rather than a
        /// nested tree.
        /// </summary>
        private void RecursiveAddKML(ref LayerTreeNode parent, KMLImport.FeatureType item, ref PolygonLayer pgLy, ref PolylineLayer plLy, ref PointLayer ptLy)
        {
            // Set for both Document and Folder items. It decides whether this call attaches its
            // layers to the tree and puts the caller's layers back at the end.
            bool isDocument = false;

            // These hold the caller's layers while this container collects into new ones. They are
            // restored at the end so the enclosing container goes on filling its own layers.
            PolygonLayer grandParentPgLy = null;
            PolylineLayer grandParentPlLy = null;
            PointLayer grandParentPtLy = null;

            if (item != null)
            {
                if (item.GetType() == typeof(KMLImport.DocumentType))
                {
                    grandParentPgLy = pgLy;
                    grandParentPlLy = plLy;
                    grandParentPtLy = ptLy;
                    pgLy = new PolygonLayer(di);
                    pgLy.Name = item.name;
                    plLy = new PolylineLayer(di);
                    plLy.Name = item.name;
                    ptLy = new PointLayer(di);
                    ptLy.Name = item.name;

                    isDocument = true;

                    foreach (KMLImport.FeatureType childItem in ((KMLImport.DocumentType)item).Items1)
                    {
                        RecursiveAddKML(ref parent, childItem, ref pgLy, ref plLy, ref ptLy);
                    }
                }
                else if (item.GetType() == typeof(KMLImport.FolderType))
                {
                    grandParentPgLy = pgLy;
                    grandParentPlLy = plLy;
                    grandParentPtLy = ptLy;
                    pgLy = new PolygonLayer(di);
                    pgLy.Name = item.name;
                    plLy = new PolylineLayer(di);
                    plLy.Name = item.name;
                    ptLy = new PointLayer(di);
                    ptLy.Name = item.name;

                    isDocument = true;

                    // A folder with no children still reaches the attach step below, but its new
                    // layers are empty, so nothing is added.
                    if (((KMLImport.FolderType)item).Items1 != null)
                    {
                        foreach (KMLImport.FeatureType childItem in ((KMLImport.FolderType)item).Items1)
                        {
                            RecursiveAddKML(ref parent, childItem, ref pgLy, ref plLy, ref ptLy);
                        }
                    }
                }
                else if (item.GetType() == typeof(KMLImport.PlacemarkType))
                {
                    // The placemark's geometry may be null. A MultiGeometry is expanded into its
                    // parts, and anything else, null included, is wrapped in a one-element array.
                    // The null checks in the loop below then skip a null entry.
                    KMLImport.GeometryType gm = ((KMLImport.PlacemarkType)item).Item1;

                    var plm = (KMLImport.PlacemarkType)item;

                    // The name is set to an empty string so the layer Add calls and point names
                    // get a non-null string.
                    if (plm.name == null)
                        plm.name = "";

                    KMLImport.GeometryType[] icList;
                    if (gm != null && gm.GetType() == typeof(KMLImport.MultiGeometryType))
                    {
                        icList = ((KMLImport.MultiGeometryType)gm).Items;
                    }
                    else
                    {
                        icList = new KMLImport.GeometryType[] { gm };
                    }

                    foreach (KMLImport.GeometryType item1 in icList)
                    {
                        if (item1 != null && item1.GetType() == typeof(KMLImport.PolygonType))
                        {
                            KMLImport.PolygonType pg = (KMLImport.PolygonType)item1;

                            if (pg.outerBoundaryIs != null)
                            {
                                // Coordinates are split on newlines and spaces, dropping empty
                                // pieces. For example, "1,2,0 3,4,0\n5,6" gives the three tuples
                                // "1,2,0", "3,4,0" and "5,6".
                                string[] tuples = pg.outerBoundaryIs.LinearRing.coordinates.Split("\n ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                List<Point> ptList = new List<Point>();
                                int i = 0;

                                foreach (string tuple in tuples)
                                {
                                    string[] coord = tuple.Split(',');
                                    // Tuples of lon,lat or lon,lat,alt are kept; altitude is read
                                    // only when present. Numbers are parsed with the invariant
                                    // culture, and Double.Parse throws on text it cannot read.
                                    if (coord.Length == 2 || coord.Length == 3)
                                    {
                                        Point p = new Point();
                                        p.Longitude = Double.Parse(coord[0], CultureInfo.InvariantCulture);
                                        p.Latitude = Double.Parse(coord[1], CultureInfo.InvariantCulture);
                                        if (coord.Length == 3)
                                            p.Altitude = Double.Parse(coord[2], CultureInfo.InvariantCulture);
                                        // Each point is projected to the project's grid using
                                        // di.coordSystem and di.version before it is stored.
                                        ptList.Add(TALVIDEX.Common.GIS.Functions.projectToGrid(p, di.coordSystem, di.version));
                                    }
                                    i++;
                                }

                                // The layer is null only when the caller passed null, which
                                // happens for a placemark outside any Document or Folder. The
                                // layer made here goes back to the caller through the ref
                                // argument, because only the Document and Folder branches attach
                                // layers to the tree.
                                if (pgLy == null)
                                    pgLy = new PolygonLayer(di);

                                // The polygon is always added, even if no tuple was a valid
                                // tuple, in which case its point array is empty.
                                pgLy.Add(ptList.ToArray(), new Point(), true, -1, plm.name, true, Color.LightGray, 0, 1);

                                // The placemark's address text, when it parses as an
                                // invariant-culture number, becomes the value of the polygon just
                                // added, at index PolygonCount - 1. For example, address "12.5"
                                // gives dValue 12.5. A null or non-numeric address leaves the
                                // value unchanged.
                                double polyValue;
                                if (double.TryParse(plm.address, NumberStyles.Float, CultureInfo.InvariantCulture, out polyValue))
                                {
                                    pgLy.GetPolygon(pgLy.PolygonCount - 1).dValue = polyValue;
                                }
                            }
                        }
                        else if (item1 != null && item1.GetType() == typeof(KMLImport.LineStringType))
                        {
                            KMLImport.LineStringType pl = (KMLImport.LineStringType)item1;
                            if (pl.coordinates != null)
                            {
                                // Same tuple splitting as the polygon boundary. Tuples that are
                                // not two- or three-part are dropped.
                                string[] tuples = pl.coordinates.Split("\n ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                List<Point> ptList = new List<Point>();
                                int i = 0;
                                foreach (string tuple in tuples)
                                {
                                    string[] coord = tuple.Split(',');
                                    if (coord.Length == 2 || coord.Length == 3)
                                    {
                                        Point p = new Point();
                                        p.Longitude = Double.Parse(coord[0], CultureInfo.InvariantCulture);
                                        p.Latitude = Double.Parse(coord[1], CultureInfo.InvariantCulture);
                                        if (coord.Length == 3)
                                            p.Altitude = Double.Parse(coord[2], CultureInfo.InvariantCulture);
                                        ptList.Add(TALVIDEX.Common.GIS.Functions.projectToGrid(p, di.coordSystem, di.version));
                                    }
                                    i++;
                                }

                                // As with polygons, the layer is created only when there is no
                                // enclosing container's layer.
                                if (plLy == null)
                                    plLy = new PolylineLayer(di);
                                plLy.Add(ptList.ToArray(), true, plm.name);
                            }
                        }
                        else if (item1 != null && item1.GetType() == typeof(KMLImport.PointType))
                        {
                            KMLImport.PointType pt = (KMLImport.PointType)item1;
                            if (pt.coordinates != null)
                            {
                                string[] tuples = pt.coordinates.Split("\n ".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);
                                int i = 0;
                                foreach (string tuple in tuples)
                                {
                                    string[] coord = tuple.Split(',');
                                    if (coord.Length == 2 || coord.Length == 3)
                                    {
                                        Point p = new Point();
                                        p.Longitude = Double.Parse(coord[0], CultureInfo.InvariantCulture);
                                        p.Latitude = Double.Parse(coord[1], CultureInfo.InvariantCulture);
                                        if (coord.Length == 3)
                                            p.Altitude = Double.Parse(coord[2], CultureInfo.InvariantCulture);
                                        // The placemark name is put on the point before
                                        // projection, so every point from one placemark shares
                                        // that name.
                                        p.name = plm.name;

                                        p = TALVIDEX.Common.GIS.Functions.projectToGrid(p, di.coordSystem, di.version);

                                        // Each coordinate tuple becomes its own point, so a Point
                                        // element holding several tuples adds several points.
                                        if (ptLy == null)
                                            ptLy = new PointLayer(di);
                                        ptLy.Add(p);
                                    }
                                    i++;
                                }
                            }
                        }
                    }
                }

                // Non-empty layers are attached in a fixed order: points, then polylines, then
                // polygons. Each is renamed to the container name and given a tree node under
                // parent. Its buffers are rebuilt, it is saved to working with the parent's layer
                // ID and the child count after the add, and it is selected.
                if (isDocument)
                {
                    if (ptLy != null && ptLy.PointCount > 0)
                    {
                        ptLy.Name = item.name;
                        LayerTreeNode nd = new LayerTreeNode(ptLy);
                        parent.AddChild(nd);

                        nd.Layer.UpdateBuffers();
                        SaveToWorking(nd.Layer, parent.Layer.ID, parent.Nodes.Count);
                        SelectTreeNode(nd);
                    }

                    if (plLy != null && plLy.PolylineCount > 0)
                    {
                        plLy.Name = item.name;
                        LayerTreeNode nd = new LayerTreeNode(plLy);
                        parent.AddChild(nd);

                        nd.Layer.UpdateBuffers();
                        SaveToWorking(nd.Layer, parent.Layer.ID, parent.Nodes.Count);
                        SelectTreeNode(nd);
                    }

                    if (pgLy != null && pgLy.PolygonCount > 0)
                    {
                        pgLy.Name = item.name;
                        LayerTreeNode nd = new LayerTreeNode(pgLy);
                        parent.AddChild(nd);

                        nd.Layer.UpdateBuffers();
                        SaveToWorking(nd.Layer, parent.Layer.ID, parent.Nodes.Count);
                        SelectTreeNode(nd);
                    }

                    // Puts back the caller's layers so later siblings of this container keep
                    // adding to the enclosing layers.
                    pgLy = grandParentPgLy;
                    plLy = grandParentPlLy;
                    ptLy = grandParentPtLy;
                }
            }
        }

        //Handle open and drag/drop of files to load
        private void panel1_DragDrop(object sender, DragEventArgs e)
        {
            // Dropped files are handled in order. Names ending in ".talvidex" or ".wml" (a
            // case-sensitive match) open as a project, and any other file is imported. One try
            // block wraps the whole loop, so the first exception stops the files left to do and
            // shows its message.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                string[] files = (string[])e.Data.GetData(DataFormats.FileDrop);

                try
                {
                    foreach (string fileName in files)
                    {
                        if (fileName.EndsWith(".talvidex") || fileName.EndsWith(".wml"))
                        {
                            bool closeCurrent = true;
                            //Is the current field modified
                            if (di.modified == true)
                            {
                                // When the open project has changes, Yes saves it before the new
                                // one opens, and No discards them. Cancel skips only this file;
                                // the loop goes on to the next dropped file.
                                switch (MessageBox.Show(Localisation.frmMain_NewFile, Localisation.frmMain_Open1, System.Windows.Forms.MessageBoxButtons.YesNoCancel))
                                {
                                    case System.Windows.Forms.DialogResult.Yes:
                                        mnuFileSaveFarm_Click(this, new EventArgs());
                                        closeCurrent = true;
                                        break;
                                    case System.Windows.Forms.DialogResult.No:
                                        closeCurrent = true;
                                        break;
                                    case System.Windows.Forms.DialogResult.Cancel:
                                        closeCurrent = false;
                                        break;
                                }
                            }
                            if (closeCurrent == true)
                            {
                                OpenProject(fileName);
                            }
                        }
                        else
                        {
                            //Find the target layer
                            LayerTreeNode parentNode = getTopNode();
                            // The import target starts as the top node. Dropping inside a node
                            // targets that node. Dropping before or after a node targets that
                            // node's parent, if the parent is a LayerTreeNode.
                            if (layers.DropPosition.Node != null)
                            {
                                LayerTreeNode tgtNd = (layers.DropPosition.Node.Tag as LayerTreeNode);

                                if (layers.DropPosition.Position == NodePosition.Inside)
                                {
                                    if (tgtNd != null)
                                        parentNode = tgtNd;
                                }
                                else
                                {
                                    if (tgtNd.Parent != null && tgtNd.Parent is LayerTreeNode)
                                        parentNode = (LayerTreeNode)tgtNd.Parent;
                                }
                            }

                            ImportFile(parentNode, fileName);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show(ex.Message);
                }
            }
        }

        //Handle drag/drop of files to load
        private void panel1_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops are accepted, as a copy, so other dragged data shows the no-drop
            // cursor.
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                e.Effect = DragDropEffects.Copy;
            }
            else
                e.Effect = DragDropEffects.None;
        }

        private void mnuHelpHelp_Click(object sender, EventArgs e)
        {
            // Opens the help page through the shell, which hands it to the default handler for the
            // address.
            System.Diagnostics.Process.Start("http://www.mapvendor.example/en/support/instructionmanuals.php");
        }

        private void mnuHelpAbout_Click(object sender, EventArgs e)
        {
            // Shown modally, so the main form waits until the box closes.
            AboutBox aboutBox = new AboutBox(di);
            aboutBox.ShowDialog();
        }
        //Save as Wml
        private void SaveWmlProject(string fileName)
        {
            // The progress bar runs in two phases. Up to 50 it counts the XML build and
            // the timer; from 50 to 100 it follows the zip writer's callback.
            progressBar.Visible = true;
            progressBar.Value = 5;

            // The XML is built before the timer starts. The build runs on the UI thread, so no
            // tick can happen while it runs.
            XmlDocument doc = SaveProjectToXml();
            // This counter is shared with UpdateSaveProgressA, which adds to it on each tick.
            loadSaveCount = 0;

            // The UI timer ticks only when the message loop runs. This method blocks that loop, so
            // ticks are mostly handled after the save has finished. The timer stops and disposes
            // itself once it reaches 50.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
            timer.Tick += UpdateSaveProgressA;
            timer.Interval = 500;
            timer.Enabled = true;
            // 50 is the progress value at the hand-over to the archive phase.
            // UpdateSaveProgressB then sets values starting from 50.
            progressBar.Value = 50;

            ZipXML xml = new ZipXML();
            // During the write the archive reports byte positions, which UpdateSaveProgressB maps
            // to the 50–100 range.
            xml.SaveProgress += UpdateSaveProgressB;
            xml.SaveXmlToArchive(doc, fileName);
            progressBar.Value = 100;

            // The bar is hidden at once, so a tick handled later only changes the value of a
            // hidden bar.
            progressBar.Visible = false;
        }

        private void UpdateSaveProgressA(object sender, EventArgs e)
        {
            loadSaveCount = loadSaveCount + 5;
            // Each tick adds 5 and clamps at 50, then the timer stops. For example,
            // reaching 50 from 0 takes 10 ticks, which is 5 seconds at 500 ms.
            if (loadSaveCount >= 50)
            {
                loadSaveCount = 50;
                ((System.Windows.Forms.Timer)sender).Enabled = false;
                ((System.Windows.Forms.Timer)sender).Dispose();
            }

            // Refresh and Update make the bar repaint right away instead of waiting for a paint
            // message.
            progressBar.Value = loadSaveCount;
            progressBar.Refresh();
            progressBar.Update();
        }

        /// <summary>
        /// Maps archive progress to the upper half of the bar. For example, position 250 of length
        /// 1000 gives 0.25 × 50 + 50 = 62.5, which is cast to 62.
        /// </summary>
        private void UpdateSaveProgressB(Int64 position, Int64 length)
        {
            //Progress 50% to 100%
            progressBar.Value = (int)(((double)position / (double)length) * 50 + 50);
        }

        /// <summary>
        /// Does nothing when the file is missing, so the current project stays open. Otherwise the
        /// current project is closed before reading, and the full path is recorded as the current
        /// file before the content is known to load.
        /// </summary>
        private void LoadWmlProject(string archiveFileName)
        {
            //Check the wml project file exists
            if (File.Exists(archiveFileName))
            {
                //Close this project first
                CloseProject();

                //Save for last opened recording
                FileInfo fi = new FileInfo(archiveFileName);
                di.currentFile = fi.FullName;
                progressBar.Visible = true;
                progressBar.Value = 2;

                ZipXML xml = new ZipXML();
                // Reading the archive reports progress in the 0–50 range of the bar.
                xml.OpenProgress += UpdateLoadProgressA;
                // The project is read from the talvidex.xml entry inside the archive. An empty
                // InnerXml means nothing was loaded, so the project stays closed.
                XmlDocument doc = xml.LoadXmlFromArchive(ZipXML.EntryName, archiveFileName);
                if (doc.InnerXml != "")
                {
                    progressBar.Value = 50;
                    LoadProjectFromXml(doc);
                }
                progressBar.Value = 100;
                progressBar.Visible = false;
            }
        }

        /// <summary>
        /// Like LoadWmlProject, but the project is read from an archive that is itself stored
        /// inside an outer archive, and the current file path is left as it was.
        /// </summary>
        private void LoadWmlBackupProject(string internalArchiveFileName, string outerArchiveFilePath)
        {
            //Check the wml project file exists
            if (File.Exists(outerArchiveFilePath))
            {
                //Close this project first
                CloseProject();

                progressBar.Visible = true;
                progressBar.Value = 2;

                ZipXML xml = new ZipXML();
                xml.OpenProgress += UpdateLoadProgressA;
                XmlDocument doc = xml.LoadXmlFromArchivedArchive(ZipXML.EntryName, internalArchiveFileName, outerArchiveFilePath);
                if (doc.InnerXml != "")
                {
                    progressBar.Value = 50;
                    LoadProjectFromXml(doc);
                }
                progressBar.Value = 100;
                progressBar.Visible = false;
            }
        }

        /// <summary>
        /// Maps read progress to the lower half of the bar. For example, position 300 of length 600
        /// gives 25.
        /// </summary>
        private void UpdateLoadProgressA(Int64 position, Int64 length)
        {
            //Progress max 50%
            progressBar.Value = (int)(((double)position / (double)length) * 50);
        }

        /// <summary>
        /// Uses the same 50–100 mapping as the save-side UpdateSaveProgressB.
        /// </summary>
        private void UpdateLoadProgressB(Int64 position, Int64 length)
        {
            //Progress 50% to 100%
            progressBar.Value = (int)(((double)position / (double)length) * 50 + 50);
        }

        //Build the project xml document.
        public XmlDocument SaveProjectToXml()
        {
            // Builds a talvidexProject root holding the device settings written by di, then the
            // modified time, then one "child" element for each top-level node whose layer is a
            // FarmLayer. Null nodes and other top-level layers are not written.
            XmlDocument doc = new XmlDocument();
            XmlElement project = doc.CreateElement("talvidexProject");

            di.AppendToXmlDoc(doc, project);
            doc.AppendChild(project);

            //Update the modified date
            XmlElement modifiedDate = doc.CreateElement("modifiedDate");
            // Local mode writes the current local time with its UTC offset.
            modifiedDate.InnerText = XmlConvert.ToString(DateTime.Now, XmlDateTimeSerializationMode.Local);
            project.AppendChild(modifiedDate);

            foreach (LayerTreeNode nd in layerModel.Nodes)
            {
                if (nd != null)
                {
                    if (nd.Layer is FarmLayer)
                    {
                        XmlElement child = doc.CreateElement("child");
                        child.AppendChild(nd.Layer.GetXmlElement(doc));
                        project.AppendChild(child);

                    }
                }
            }

            return doc;
        }

        /// <summary>
        /// Sums the direct Children counts of every FarmLayer found among all tree nodes. Nodes
        /// with no Tag are skipped.
        /// </summary>
        private int CountTreeChildren()
        {
            int count = 0;
            foreach (var obj in layers.AllNodes)
            {
                if (obj.Tag != null)
                {
                    LayerTreeNode nd = (LayerTreeNode)obj.Tag;
                    if (nd.Layer is FarmLayer)
                    {
                        count += ((FarmLayer)nd.Layer).Children.Count;
                    }
                }
            }
            return count;
        }

        //Load the project from its xml document.
        public void LoadProjectFromXml(XmlDocument doc)
        {
            //Load the Project and all the child nodes/layers
            InitialiseDevice(d3dControl);
            //Load the DeviceInfo
            XmlNode talvidexProject = doc.SelectSingleNode("talvidexProject");
            // Device settings are read from the root before any layer is built, so the layers
            // created next are built with the loaded settings.
            di.LoadFromXML(talvidexProject);

            // Loading has two passes. Every farm is fully read from XML first, and only then are
            // tree nodes made for them.
            List<FarmLayer> parentList = new List<FarmLayer>();

            foreach (object item in talvidexProject.SelectNodes("child"))
            {
                // Each child element is expected to hold a FarmLayer element, which the farm reads
                // itself from.
                XmlNode childNode = ((XmlNode)item).SelectSingleNode("FarmLayer");
                FarmLayer farm = new FarmLayer(di);
                farm.LoadFromXML(childNode);
                parentList.Add(farm);
            }

            foreach (Layer farm in parentList)
            {
                LayerTreeNode lyNode = new LayerTreeNode(farm);
                layerModel.Nodes.Add(lyNode);
                // Builds the node tree below each farm from the layers' own Children lists.
                AddChildNodesRecursive(lyNode);
            }

            layers.ExpandAll();

            //loading is complete - now link layers together
            foreach (LayerTreeNode nd in layerModel.Nodes)
            {
                // Linking runs only after every node exists in the tree, because some links look
                // at a node's tree parent.
                LinkLayersRecursive(nd);
            }

            checkVRImode(true);
            EnableButtons();

            // Buffers are rebuilt once the whole tree is linked, and then the view is repainted
            // straight away.
            updateNodeBuffers(layers);

            d3dControl_Paint(this, null);
        }

        /// <summary>
        /// Mirrors the layer hierarchy into tree nodes, depth first. Each FolderLayer child becomes
        /// a node with its Parent set explicitly, and layers that are not folders become leaves.
        /// </summary>
        public void AddChildNodesRecursive(LayerTreeNode nd)
        {
            if (nd.Layer != null && nd.Layer is FolderLayer)
            {
                foreach (Layer item in ((FolderLayer)nd.Layer).Children)
                {
                    LayerTreeNode childNd = new LayerTreeNode(item);
                    nd.Nodes.Add(childNd);
                    childNd.Parent = nd;
                    AddChildNodesRecursive(childNd);
                }
            }
        }

        /// <summary>
        /// Post-order walk: all children are linked before their own node. An IrrigatorLayer links
        /// with no arguments, and a VRILayer links against its tree parent node. A KeyLayer is set
        /// up and has its buffers rebuilt, but only when it has a tree parent. Other layer types
        /// are left unchanged.
        /// </summary>
        public void LinkLayersRecursive(LayerTreeNode nd)
        {
            //loading is complete - now link layers together
            foreach (LayerTreeNode childNd in nd.Nodes)
            {
                LinkLayersRecursive(childNd);
            }

            if (nd.Layer != null)
            {
                if (nd.Layer is IrrigatorLayer)
                {
                    ((IrrigatorLayer)nd.Layer).layerLink();
                }
                else if (nd.Layer is VRILayer)
                {
                    //Need the physical parent to get the actual master layer
                    if (nd.Parent != null)
                        ((VRILayer)nd.Layer).layerLink((LayerTreeNode)(nd.Parent));
                }
                else if (nd.Layer is KeyLayer)
                {
                    if (nd.Parent != null)
                    {
                        ((KeyLayer)nd.Layer).SetLayer();
                        ((KeyLayer)nd.Layer).UpdateBuffers();
                    }
                }
            }
        }

        public void CopyToBackup(string sourceFileName, string backupFileName)
        {
            // Adds the source file to the backup archive through ZipXML.
            ZipXML.AddFileToArchive(sourceFileName, backupFileName, 12);
        }

        /// <summary>
        /// After any property edit, the edited layer is updated first. An out-of-memory failure
        /// shows a message, while any other exception propagates. The tree refresh and repaint run
        /// even when no layer is current.
        /// </summary>
        private void propertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
        {
            //update the trees and list viewer
            if (currentLayer != null)
            {
                try
                {
                    LayerEdited(currentLayer);
                }
                catch (OutOfMemoryException)
                {
                    MessageBox.Show(Localisation.frmMain_LorviRex1);
                }
            }

            layers.Refresh();
            d3dControl_Paint(this, null);
        }

        #region Print Code
        private void menuFilePrint_Click(object sender, EventArgs e)
        {
            // Printing happens only when the dialog returns OK. The ratio below is worked out even
            // when the dialog is cancelled.
            if (printDialog.ShowDialog() == DialogResult.OK)
                printDocument.Print();

            if (printDocument.PrinterSettings.IsValid)
            {
                // The ratio is the usable width over the usable height, in hundredths of an inch.
                // For example, an 850 × 1100 printable area with 100 margins on every side gives
                // 650 / 900 ≈ 0.72.
                printRatio = (double)(printDocument.DefaultPageSettings.PrintableArea.Width - printDocument.DefaultPageSettings.Margins.Left - printDocument.DefaultPageSettings.Margins.Right) / (double)(printDocument.DefaultPageSettings.PrintableArea.Height - printDocument.DefaultPageSettings.Margins.Top - printDocument.DefaultPageSettings.Margins.Bottom);
                printLandscape = printDocument.DefaultPageSettings.Landscape;
            }
        }

        private void menuFilePrintPreview_Click(object sender, EventArgs e)
        {
            printPreviewDialog.WindowState = FormWindowState.Maximized;
            // The preview dialog renders the pages through the same printDocument, so the page
            // handler runs during the preview as well.
            printPreviewDialog.ShowDialog();

            if (printDocument.PrinterSettings.IsValid)
            {
                printRatio = (double)(printDocument.DefaultPageSettings.PrintableArea.Width - printDocument.DefaultPageSettings.Margins.Left - printDocument.DefaultPageSettings.Margins.Right) / (double)(printDocument.DefaultPageSettings.PrintableArea.Height - printDocument.DefaultPageSettings.Margins.Top - printDocument.DefaultPageSettings.Margins.Bottom);
                printLandscape = printDocument.DefaultPageSettings.Landscape;
            }
        }

        //This function prints the document.
        private unsafe void printDocument_PrintPage(Object sender, System.Drawing.Printing.PrintPageEventArgs e)
        {
            // Nothing is drawn in demo mode or with an invalid printer, and a message is shown
            // instead. The isPrinting flag is set while the tiles are rendered.
            if (di.demo == false && printDocument.PrinterSettings.IsValid)
            {
                di.isPrinting = true;

                // Page sizes are in hundredths of an inch, so pixels for 300 dpi are size × 300 /
                // 100. For example, 650 becomes 1950 pixels.
                int dpi = 300;

                int pageWidth = (int)(printDocument.DefaultPageSettings.PrintableArea.Width - printDocument.DefaultPageSettings.Margins.Left - printDocument.DefaultPageSettings.Margins.Right);
                int pageHeight = (int)(printDocument.DefaultPageSettings.PrintableArea.Height - printDocument.DefaultPageSettings.Margins.Top - printDocument.DefaultPageSettings.Margins.Bottom);

                // In landscape the usable width and height are swapped, so the tile maths below
                // sees the page the way it is oriented.
                if (printDocument.DefaultPageSettings.Landscape)
                {
                    int tempWd = pageWidth;
                    pageWidth = pageHeight;
                    pageHeight = tempWd;
                }
                //Render at 6x normal resolution
                int divX = 6;
                int divY = divX;

                int desiredXSize = pageWidth * dpi / 100;
                int desiredYSize = pageHeight * dpi / 100;

                double screenRes = System.Math.Min(System.Windows.Forms.Screen.PrimaryScreen.Bounds.Height, System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width);
                //Screen res is fooled by high res screens e.g. Retina so cap at 1000
                if (screenRes > 1000)
                {
                    screenRes = 1000;
                }
                // One tile count is used for both axes, enough for the longer side to fit in tiles
                // no bigger than the capped screen size. For example, 1950 × 2700 pixels on a
                // 1080-pixel screen, capped to 1000, gives ceil(2.7) = 3, so 3 × 3 tiles of 650 ×
                // 900 pixels.
                divX = divY = (int)System.Math.Ceiling(System.Math.Max(desiredYSize, desiredXSize) / screenRes);
                // Grab a bitmap to draw out on
                // Have to grab a smaller part because we are limited on render target size.
                int xsize = desiredXSize / divX;
                int ysize = desiredYSize / divY;

                //Get page metrics in world units
                double fullHeightM = 0.0;
                double fullWidthM = 0.0;

                // The page extent in world units comes from half the current view width in
                // landscape, or half the view height in portrait. The other side is then scaled by
                // the page's pixel aspect.
                if (printDocument.DefaultPageSettings.Landscape)
                {
                    fullWidthM = di.ZoomToWidth(di.zoom) / 2.0f;
                    fullHeightM = (fullWidthM) * ((double)(desiredYSize) / (double)(desiredXSize));
                }
                else
                {
                    fullHeightM = di.ZoomToHeight(di.zoom) / 2.0f;
                    fullWidthM = (fullHeightM) * desiredXSize / desiredYSize;
                }
                //Record old zoom and translation
                double oldTrX = di.trX;
                double oldTrY = di.trY;
                double oldZoom = di.zoom;

                //We know the full page is this size - zoom to a section of it
                //Translate to the centre right section of a multi page
                di.trX += (fullWidthM * (divX - 1)) / (divX * 2) * 2;
                di.trY -= (fullHeightM * (divY - 1)) / (divY * 2) * 2;
                //AND zoom in for high res
                if (printDocument.DefaultPageSettings.Landscape)
                {
                    // Each tile's zoom shows one tile's share of the view width. In landscape that
                    // share is further scaled by the page height over half the view height.
                    di.zoom = di.WidthToZoom(((di.ZoomToWidth(di.zoom) / (double)divX * (fullHeightM / (di.ZoomToHeight(di.zoom) / 2)))));

                }
                else
                {
                    di.zoom = di.WidthToZoom(((di.ZoomToWidth(di.zoom) / (double)divX)));
                }

                Graphics g = e.Graphics;
                // Document units are 1/300 inch, which matches the 300 dpi tile size, so each
                // rendered pixel maps to one unit on paper.
                g.PageUnit = GraphicsUnit.Document;
                g.PageScale = 1;

                //Store the render panel layout, so it can be restored later
                int left = pnlRender.Left;
                int top = pnlRender.Top;
                var docking = pnlRender.Dock;

                pnlRender.Dock = DockStyle.None;
                pnlRender.AutoSize = false;
                pnlRender.Left = left;
                pnlRender.Top = top;
                pnlRender.Width = xsize;
                pnlRender.Height = ysize;
                InitialiseDevice(d3dControl);

                int pxDivX = 0;
                int pxDivY = 0;

                // The tile size is the same as xsize and ysize but worked out in double before
                // truncating. For example, 1950 / 3 = 650.
                int w = (int)((pageWidth * dpi / 100) / (double)divX);
                int h = (int)((pageHeight * dpi / 100) / (double)divY);

                int x = 0;
                int y = 0;
                // The outer loop walks columns and the inner loop walks rows. Each tile is
                // painted, presented and read back from the render target.
                for (int xd = 0; xd < divX; xd++)
                {
                    for (int yd = 0; yd < divY; yd++)
                    {
                        d3dControl_Paint(this, null);
                        d3dDevice.Present();
                        Surface bbn = d3dDevice.GetRenderTarget(0);
                        Bitmap bmn;
                        GraphicsStream gs;
                        // Render to surface
                        try
                        {

                            // The render target is first saved as a DIB stream and loaded into a
                            // Bitmap. If that throws for any reason, the fallback locks the
                            // surface and copies it byte by byte.
                            gs = SurfaceLoader.SaveToStream(ImageFileFormat.Dib, bbn);
                            bmn = new Bitmap(gs);
                        }
                        catch (Exception)
                        {
                            int pitch;
                            // getPixelWidth supplies the bytes per pixel, so each row copies w ×
                            // that many bytes. Source rows are pitch bytes apart and bitmap rows
                            // are Stride bytes apart, because either may be padded.
                            int dataLength = getPixelWidth(bbn.Description.Format);
                            gs = bbn.LockRectangle(new Rectangle(0, 0, w, h), LockFlags.ReadOnly, out pitch);

                            Bitmap image = new Bitmap(w, h,
                                getPixelFormat(bbn.Description.Format));
                            System.Drawing.Imaging.BitmapData imageData = image.LockBits(new Rectangle(0, 0, w, h),
                                System.Drawing.Imaging.ImageLockMode.ReadOnly,
                                getPixelFormat(bbn.Description.Format));

                            byte* basePointerOne = (byte*)gs.InternalDataPointer; ;
                            byte* basePointerTwo = (byte*)imageData.Scan0.ToPointer();

                            for (int yy = 0; yy < h; yy++)
                            {
                                for (int xx = 0; xx < w * dataLength; xx++)
                                {
                                    if (yy < imageData.Height && (xx / dataLength) < imageData.Width)
                                        basePointerTwo[imageData.Stride * yy + xx] = basePointerOne[((yy) * pitch + xx)];
                                    else
                                        basePointerTwo[imageData.Stride * yy + xx] = 255;
                                }
                            }

                            image.UnlockBits(imageData);
                            bbn.UnlockRectangle();

                            bmn = image;
                        }

                        // Each tile is drawn at its column and row offset in document units.
                        // pxDivX and pxDivY stay 0.
                        g.DrawImage(bmn, pxDivX + x, pxDivY + y, w, h);

                        // The stream, surface and bitmap are disposed for each tile, so only one
                        // tile's images exist at a time.
                        gs.Dispose();
                        bbn.Dispose();
                        bmn.Dispose();

                        // Move to the next bit of view
                        di.trY += di.ZoomToHeight(di.zoom);

                        y += h;
                    }
                    // After a column, x moves by one view height scaled by the page aspect, and y
                    // moves back up by the divY heights added in the column. The next column
                    // therefore starts at the same row as the first.
                    di.trX -= di.ZoomToHeight(di.zoom) * desiredXSize / desiredYSize;
                    di.trY -= di.ZoomToHeight(di.zoom) * divY;

                    // Moves to the next column on paper and back to the top row.
                    x += w;
                    y = 0;
                }

                //Reset the original zoom/translation
                //Restore the render panel docking
                pnlRender.Dock = docking;

                di.zoom = oldZoom;
                di.trX = oldTrX;
                di.trY = oldTrY;

                //To restore RenderSurface size
                pnlRender.AutoSize = false;
                InitialiseDevice(d3dControl);
                g.Dispose();
                di.isPrinting = false;
            }
            else
            {
                MessageBox.Show(Localisation.frmMain_Printing);
            }
        }
        #endregion
    }
}
