using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using TALVIDEX.Common.Localiser;
using LorviRex.Layers;
using LorviRex.SQL;
using LorviRex.Tree;

namespace LorviRex
{
    /// <summary>
    /// The start and end of the window, the project (new, open, save, backup) with its working
    /// database, new layers, the layer tree, the modes and tools and the buttons they enable.
    /// </summary>
    public partial class frmMain : Form
    {
        /// <summary>
        /// The working database of this window (SQL/MapSQL.cs schema): made empty for every project
        /// in the temporary folder, removed when the window closes.
        /// </summary>
        private string workingFile;

        private FormWindowState lastWindowState = FormWindowState.Normal;

        #region Start and end

        private void Form1_Load(object sender, EventArgs e)
        {
            // The tree models come first: painting and saving read them.
            layerModel = new TreeModel();
            layers.Model = layerModel;
            nodeTextBox1.LabelChanged += nodeTextBox1_LabelChanged;

            // The device draws on the map panel; later calls pass d3dControl, set here.
            InitialiseDevice(pnlRender);

            // The tree holds no cursor files: the stock cursors stand for drawing and snapping.
            draw = Cursors.Cross;
            pointSnap = Cursors.Hand;
            lineSnap = Cursors.SizeAll;
            polySnap = Cursors.SizeAll;
            basePath = AppPath();

            // Nothing licenses the program: di.demo stays true.
            if (useLicenseServer)
            {
                cl.GetLicense();
                licenseTimer.Enabled = true;
            }

            frmOptions.setUserUnitsFromSettings(di.units);
            TALVIDEX.VRI.FieldNETVRIUpload.BaseUrl = Properties.Settings.Default.PlanServiceURL;

            workingFile = Path.Combine(Path.GetTempPath(), "LorviRex-" + Guid.NewGuid().ToString("N") + ".db");
            OpenWorkingDatabase();
            Application.AddMessageFilter(this);

            // Under Mono an AutoSize form keeps its docked panels at their first size, so a
            // maximised window would not show the VRI strip: the window lays out by docking.
            AutoSize = false;
            LayoutToolStrips();
            ChangeMode(Mode.Edit);
            ChangeTool(Tool.View);
            checkVRImode(false);
            EnableButtons();

            // A project given on the command line is opened.
            foreach (string arg in Environment.GetCommandLineArgs().Skip(1))
            {
                if (arg.ToLower().EndsWith(".wml"))
                {
                    OpenProject(arg);
                    break;
                }
            }
        }

        private void frmMain_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (di.modified)
            {
                switch (MessageBox.Show(Localisation.frmMain_Changes, Localisation.frmMain_Closing, MessageBoxButtons.YesNoCancel))
                {
                    case DialogResult.Yes:
                        mnuFileSaveFarm_Click(this, EventArgs.Empty);
                        // A save that did not happen (Save As cancelled) keeps the window open.
                        if (di.modified)
                        {
                            e.Cancel = true;
                            return;
                        }
                        break;
                    case DialogResult.Cancel:
                        e.Cancel = true;
                        return;
                }
            }

            isClosing = true;
            Application.RemoveMessageFilter(this);
            adTimer.Stop();
            licenseTimer.Stop();
            timer2.Stop();
            if (useLicenseServer)
                cl.DropLicense();
            CloseWorkingDatabase();
            if (d3dDevice != null)
            {
                d3dDevice.Dispose();
                d3dDevice = null;
            }
        }

        private void frmMain_Paint(object sender, PaintEventArgs e)
        {
            d3dControl_Paint(this, null);
        }

        /// <summary>
        /// Coming back from minimised, the device is made again at the panel's size.
        /// </summary>
        private void Form1_Resize(object sender, EventArgs e)
        {
            if (WindowState != FormWindowState.Minimized && lastWindowState == FormWindowState.Minimized)
                RestartResizeTimer();
            lastWindowState = WindowState;
            LayoutToolStrips();
        }

        /// <summary>
        /// Puts the tool strips side by side in one row, in the order main, tools, VRI (the
        /// localised texts change their widths; the VRI strip shows only in its modes).
        /// </summary>
        private void LayoutToolStrips()
        {
            toolStripPanel1.SuspendLayout();
            toolStripTools.Location = new System.Drawing.Point(toolstripMain.Right, 0);
            toolstripVRI.Location = new System.Drawing.Point(toolStripTools.Right, 0);
            toolStripPanel1.ResumeLayout();
        }

        private void panel1_Resize(object sender, EventArgs e)
        {
            RestartResizeTimer();
        }

        private void splitter3_SplitterMoved(object sender, SplitterEventArgs e)
        {
            RestartResizeTimer();
        }

        /// <summary>
        /// A resize makes the device again once the size has stopped changing for timer2's interval.
        /// </summary>
        private void RestartResizeTimer()
        {
            if (d3dControl == null || isClosing)
                return;
            timer2.Stop();
            timer2.Start();
        }

        private void timer2_Tick(object sender, EventArgs e)
        {
            timer2.Stop();
            if (WindowState == FormWindowState.Minimized)
                return;
            InitialiseDevice(d3dControl);
            d3dControl_Paint(this, null);
        }

        /// <summary>
        /// The program's folder, ending with a directory separator.
        /// </summary>
        public static string AppPath()
        {
            string path = AppDomain.CurrentDomain.BaseDirectory;
            if (!path.EndsWith(Path.DirectorySeparatorChar.ToString()))
                path += Path.DirectorySeparatorChar;
            return path;
        }

        /// <summary>
        /// Adds to text what is known of the machine for the DirectX report: the parent's name,
        /// the operating system and the runtime. The diagnostics container of the renderer
        /// stand-in holds no DirectX installation to list.
        /// </summary>
        private void OutputDiagData(ref string text, string parent, Microsoft.DirectX.Diagnostics.Container container)
        {
            if (parent != null)
                text += parent + "\r\n";
            text += "OS: " + Environment.OSVersion + "\r\n";
            text += "Runtime: " + Environment.Version + "\r\n";
            text += "Processors: " + Environment.ProcessorCount + "\r\n";
        }

        private void InitialiseLocalisedFormText()
        {
            mnuFile.Text = Localisation.frmMain_File;
            mnuEdit.Text = Localisation.frmMain_Edit;
            mnuHelp.Text = Localisation.frmMain_Help;
            mnuHelpHelp.Text = Localisation.frmMain_Help;
            mnuHelpAbout.Text = Localisation.frmMain_About;
            mnuFileExit.Text = Localisation.frmMain_Exit;
            mnuFilePrint.Text = Localisation.frmMain_Print + "...";
            mnuEditUndo.Text = Localisation.frmMain_Undo;
            mnuEditUnits.Text = Localisation.frmMain_Units;
            mnuEditUnitsMetric.Text = Localisation.frmMain_Metric;
            mnuEditUnitsImperial.Text = Localisation.frmMain_Imperial;

            tsNew.Text = Localisation.frmMain_New;
            tsOpen.Text = Localisation.frmMain_Open;
            tsSave.Text = Localisation.frmMain_Save;
            tsImport.Text = Localisation.frmMain_Import;
            tsEditMode.Text = Localisation.frmMain_Edit;
            tsPrintMode.Text = Localisation.frmMain_Print;
            tsZoom.Text = Localisation.frmMain_Zoom;
            tsAdd.Text = Localisation.frmMain_Add;
            tsInsert.Text = Localisation.frmMain_Insert;
            tsMove.Text = Localisation.frmMain_Move;
            tsDelete.Text = Localisation.frmMain_Delete;
            tsSelect.Text = Localisation.frmMain_Select;
            tsMeasure.Text = Localisation.frmMain_Ruler;
            tsSendLayer.Text = Localisation.frmMain_SendToLayer;
            tsUpload.Text = Localisation.frmMain_SendToGPS;
            tsUndo.Text = Localisation.frmMain_Undo;

            menuNewPolygonLayer.Text = Localisation.frmMain_PolygonLayer;
            menuNewPolylineLayer.Text = Localisation.frmMain_PolylineLayer + " (" + Localisation.frmMain_WaterlinesEtc + ")";
            menuNewPointLayer.Text = Localisation.frmMain_PointLayer + " (" + Localisation.frmMain_TroughsEtc + ")";
            menuNewKeyLayer.Text = Localisation.frmMain_Key;
            menuNewBorderLayer.Text = Localisation.frmMain_Border;
            menuNewTextlayer.Text = Localisation.frmMain_Text;
            menuNewScaleLayer.Text = Localisation.frmMain_Scale;
            mnuNewPivot.Text = Localisation.frmMain_CentrePivotLayer;
            mnuNewVRI.Text = Localisation.frmMain_VRILayer;

            mnuLayerRename.Text = Localisation.frmMain_Rename;
            mnuLayerExport.Text = Localisation.frmMain_Export;
            mnuLayerExportShapefile.Text = Localisation.frmMain_Shapefile;
            mnuLayerExportShapeLatLong.Text = Localisation.frmMain_LatitudeLongtitude + " (" + Localisation.frmMain_WGS1984 + ")";
            mnuLayerExportShapeEastNorth.Text = Localisation.frmMain_EastingNorthing;
            mnuLayerExportGPX.Text = Localisation.frmMain_GPX;
            mnuLayerExportDXF.Text = Localisation.frmMain_DXF;
            mnuLayerExportDXFLat.Text = Localisation.frmMain_LatitudeLongtitude;
            mnuLayerExportDXFEast.Text = Localisation.frmMain_EastingNorthing;
            menuLayerExportZeroedEN.Text = Localisation.frmMain_ZeroedEastingNorthing;
            mnuLayerExportTSC1.Text = Localisation.frmMain_TSC1;
            mnuLayerExportTSC1EN.Text = Localisation.frmMain_EastingNorthing;
            mnuLayerExportTSC1LatLon.Text = Localisation.frmMain_LatitudeLongtitude;
            mnuLayerViewGoogleEarth.Text = Localisation.frmMain_GoogleEarth;
            mnuLayerMoveLayer.Text = Localisation.frmMain_Move + " " + Localisation.frmMain_EntireLayer;
            layerDelete.Text = Localisation.frmMain_Delete;
            mnuLayerCreate3Dheightmap.Text = Localisation.frmMain_Heightmap;
            mnuLayercalculateCornerArmGuidance.Text = Localisation.frmMain_ArmGuidance;
            mnuLayerSimulateZGuidanceToolStripMenuItem.Text = Localisation.frmMain_ZGuidance;
        }

        #endregion

        #region Working database

        /// <summary>
        /// Makes the working database again, empty, and opens it for the layers to save into.
        /// </summary>
        private void OpenWorkingDatabase()
        {
            CloseWorkingDatabase();
            mapSQL.createDB(workingFile);
            SQLiteConnection conn = new SQLiteConnection();
            conn.ConnectionString = "Data Source=" + workingFile + ";Version=3;";
            mapSQL.OpenDatabase(conn);
            di.workingConnection = conn;
        }

        private void CloseWorkingDatabase()
        {
            if (di.workingConnection != null)
            {
                di.workingConnection.Close();
                di.workingConnection = null;
            }
            if (workingFile != null && File.Exists(workingFile))
                File.Delete(workingFile);
        }

        /// <summary>
        /// Writes the layer (with its features) into the working database under parentID at place
        /// ord, and marks the project changed.
        /// </summary>
        public void SaveToWorking(Layer layer, decimal parentID, int ord)
        {
            if (di.workingConnection != null)
                layer.SaveSQL(parentID, false, ord);
            di.modified = true;
        }

        /// <summary>
        /// Writes only the layer's own row (name, visibility, place) after a rename, a check box
        /// click or a move, and marks the project changed.
        /// </summary>
        private void SaveLayerRowToWorking(LayerTreeNode nd)
        {
            nd = RealNode(nd);
            if (di.workingConnection != null && nd.Layer != null)
                nd.Layer.SaveSQL(ParentID(nd), true, nd.Index);
            di.modified = true;
        }

        /// <summary>
        /// Every layer of the tree into the (new) working database, as after opening a project.
        /// </summary>
        private void SaveNodesToWorking(Node parent)
        {
            foreach (Node child in parent.Nodes)
            {
                LayerTreeNode nd = child as LayerTreeNode;
                if (nd != null && nd.Layer != null && di.workingConnection != null)
                    nd.Layer.SaveSQL(ParentID(nd), false, nd.Index);
                SaveNodesToWorking(child);
            }
        }

        private static decimal ParentID(LayerTreeNode nd)
        {
            LayerTreeNode parent = nd.Parent as LayerTreeNode;
            return parent == null || parent.Layer == null ? -1 : parent.Layer.ID;
        }

        #endregion

        #region Project

        /// <summary>
        /// Asks whether to save a changed project first; false when the user cancels (or the save
        /// did not happen).
        /// </summary>
        private bool AskToSave()
        {
            if (!di.modified)
                return true;
            switch (MessageBox.Show(Localisation.frmMain_NewFile, Localisation.frmMain_Open1, MessageBoxButtons.YesNoCancel))
            {
                case DialogResult.Yes:
                    mnuFileSaveFarm_Click(this, EventArgs.Empty);
                    return !di.modified;
                case DialogResult.No:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Empties the tree and the working database and puts the view back to its start: no
        /// project is open after it.
        /// </summary>
        public void CloseProject()
        {
            layers.SelectedNode = null;
            layerModel.Nodes.Clear();
            currentNode = null;
            currentLayer = null;
            propertyGrid1.SelectedObject = null;
            tempPt = null;
            tempLn = null;
            tempPoly = null;
            printBorder = null;
            measure = null;
            undoList.Clear();

            di.trX = 0;
            di.trY = 0;
            di.zoom = 1000;
            di.yaw = 0;
            di.pitch = 0;
            di.roll = 0;
            di.centreX = 0;
            di.centreY = 0;
            di.currentFile = "";
            di.modified = false;
            OpenWorkingDatabase();

            UpdateTitle();
            checkVRImode(true);
            EnableButtons();
        }

        /// <summary>
        /// Opens a project file (.wml) in place of the current project.
        /// </summary>
        public void OpenProject(string fileName)
        {
            // Only .wml projects have a reader; the older .talvidex database files do not.
            if (!fileName.ToLower().EndsWith(".wml") || !File.Exists(fileName))
                return;
            Cursor = Cursors.WaitCursor;
            try
            {
                LoadWmlProject(fileName);
                ProjectOpened();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// After loading: the layers go into the new working database, the project counts as
        /// unchanged and its first farm is selected.
        /// </summary>
        private void ProjectOpened()
        {
            SaveNodesToWorking(layerModel.Root);
            di.modified = false;
            UpdateTitle();
            if (layerModel.Nodes.Count > 0)
                SelectTreeNode((LayerTreeNode)layerModel.Nodes[0]);
            EnableButtons();
        }

        /// <summary>
        /// Saves the project to fileName (.wml) and keeps a copy of it in its backup beside it.
        /// </summary>
        private void SaveProjectFile(string fileName)
        {
            Cursor = Cursors.WaitCursor;
            try
            {
                SaveWmlProject(fileName);
                CopyToBackup(fileName, BackupFileName(fileName));
                di.currentFile = Path.GetFullPath(fileName);
                di.modified = false;
                UpdateTitle();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// The backup of a project file: a zip of its saved versions, e.g. "farm.wml.bak".
        /// </summary>
        public static string BackupFileName(string projectFileName)
        {
            return projectFileName + ".bak";
        }

        private void UpdateTitle()
        {
            Text = di.currentFile == "" ? "FieldMAP" : "FieldMAP - " + Path.GetFileName(di.currentFile);
        }

        private void mnuFileNewProject_Click(object sender, EventArgs e)
        {
            if (!AskToSave())
                return;
            CloseProject();
            AddFarm();
            // An empty farm is not a change to save.
            di.modified = false;
        }

        private void mnuFileNewFarm_Click(object sender, EventArgs e)
        {
            AddFarm();
        }

        private void menuNewFarm_Click(object sender, EventArgs e)
        {
            AddFarm();
        }

        private void mnuFileOpenFarm_Click(object sender, EventArgs e)
        {
            if (!AskToSave())
                return;
            openDlg.Multiselect = false;
            openDlg.Filter = Localisation.frmMain_MapFile + " (*.wml)|*.wml";
            if (openDlg.ShowDialog() == DialogResult.OK)
                OpenProject(openDlg.FileName);
        }

        private void mnuFileOpenBackupFile_Click(object sender, EventArgs e)
        {
            if (!AskToSave())
                return;
            openDlg.Multiselect = false;
            openDlg.Filter = mnuFileOpenBackupFile.Text.TrimEnd('.') + " (*.bak)|*.bak";
            if (openDlg.ShowDialog() != DialogResult.OK)
                return;
            string backupFile = openDlg.FileName;
            string version = ChooseBackupVersion(ZipXML.GetArchiveEntries(backupFile));
            if (version == null)
                return;
            Cursor = Cursors.WaitCursor;
            try
            {
                // The version opens as a new, unsaved project: saving asks for a file name.
                LoadWmlBackupProject(version, backupFile);
                ProjectOpened();
            }
            finally
            {
                Cursor = Cursors.Default;
            }
        }

        /// <summary>
        /// Lets the user pick one of the versions kept in a backup (newest first); null when
        /// cancelled.
        /// </summary>
        private string ChooseBackupVersion(string[] versions)
        {
            ListBox list = new ListBox();
            list.SetBounds(10, 10, 380, 200);
            list.Items.AddRange(versions);
            if (versions.Length > 0)
                list.SelectedIndex = 0;
            using (Form dlg = InputDialog(mnuFileOpenBackupFile.Text.TrimEnd('.'), 400, 260, "OK", list))
            {
                list.DoubleClick += delegate { dlg.DialogResult = DialogResult.OK; };
                if (dlg.ShowDialog(this) != DialogResult.OK || list.SelectedItem == null)
                    return null;
                return (string)list.SelectedItem;
            }
        }

        private void mnuFileSaveFarm_Click(object sender, EventArgs e)
        {
            if (di.currentFile == "")
                mnuFileSaveAs_Click(sender, e);
            else
                SaveProjectFile(di.currentFile);
        }

        private void mnuFileSaveAs_Click(object sender, EventArgs e)
        {
            saveDlg.Filter = Localisation.frmMain_MapFile + " (*.wml)|*.wml";
            saveDlg.DefaultExt = "wml";
            saveDlg.AddExtension = true;
            if (saveDlg.ShowDialog() == DialogResult.OK)
                SaveProjectFile(saveDlg.FileName);
        }

        private void mnuExit_Click(object sender, EventArgs e)
        {
            Close();
        }

        #endregion

        #region New layers

        /// <summary>
        /// A new farm at the top of the tree, selected.
        /// </summary>
        private LayerTreeNode AddFarm()
        {
            FarmLayer farm = new FarmLayer(di);
            LayerTreeNode nd = new LayerTreeNode(farm);
            layerModel.Nodes.Add(nd);
            SaveToWorking(farm, -1, nd.Index);
            SelectTreeNode(nd);
            EnableButtons();
            d3dControl_Paint(this, null);
            return nd;
        }

        /// <summary>
        /// The folder new layers go into: the selected folder, else the folder of the selected
        /// layer, else the top farm; null while the tree is empty.
        /// </summary>
        private LayerTreeNode GetFolderNode()
        {
            LayerTreeNode nd = RealNode(currentNode == null ? null : currentNode.Tag as LayerTreeNode);
            while (nd != null && (!(nd.Layer is FolderLayer) || nd.Layer is IrrigatorLayer))
                nd = nd.Parent as LayerTreeNode;
            return nd ?? getTopNode();
        }

        /// <summary>
        /// Adds layer under the folder new layers go into, saves it to the working database and
        /// selects it.
        /// </summary>
        private LayerTreeNode AddNewLayer(Layer layer)
        {
            LayerTreeNode parent = GetFolderNode();
            if (parent == null)
                return null;
            LayerTreeNode nd = new LayerTreeNode(layer);
            parent.AddChild(nd);
            layer.UpdateBuffers();
            SaveToWorking(layer, parent.Layer.ID, nd.Index);
            SelectTreeNode(nd);
            d3dControl_Paint(this, null);
            return nd;
        }

        private void menuNewPolygonLayer_Click(object sender, EventArgs e)
        {
            AddNewLayer(new PolygonLayer(di));
        }

        private void menuNewPolylineLayer_Click(object sender, EventArgs e)
        {
            AddNewLayer(new PolylineLayer(di));
        }

        private void menuNewPointLayer_Click(object sender, EventArgs e)
        {
            AddNewLayer(new PointLayer(di));
        }

        private void menuNewKeyLayer_Click(object sender, EventArgs e)
        {
            LayerTreeNode parent = GetFolderNode();
            if (parent == null)
                return;
            // The key lists the layers of the folder it is added to.
            KeyLayer key = new KeyLayer(di);
            key.keyFolder = (FolderLayer)parent.Layer;
            key.SetLayer();
            AddNewLayer(key);
        }

        private void menuNewBorderLayer_Click(object sender, EventArgs e)
        {
            BorderLayer border = new BorderLayer(di);
            if (AddNewLayer(border) != null)
                printBorder = border;
        }

        private void menuNewTextlayer_Click(object sender, EventArgs e)
        {
            AddNewLayer(new TextLayer(di));
        }

        private void menuNewScaleLayer_Click(object sender, EventArgs e)
        {
            AddNewLayer(new ScaleLayer(di));
        }

        private void mnuNewPivot_Click(object sender, EventArgs e)
        {
            AddNewLayer(new PivotLayer(di));
        }

        private void mnuNewVRI_Click(object sender, EventArgs e)
        {
            VRILayer vri = new VRILayer(di);
            LayerTreeNode nd = AddNewLayer(vri);
            if (nd != null)
                vri.layerLink((LayerTreeNode)nd.Parent);
        }

        #endregion

        #region Layer tree

        /// <summary>
        /// Selects the tree's row of nd (the selection change shows its layer).
        /// </summary>
        public void SelectTreeNode(LayerTreeNode nd)
        {
            foreach (TreeNodeAdv tn in layers.AllNodes)
            {
                if (tn.Tag == nd)
                {
                    layers.SelectedNode = tn;
                    layers.ScrollTo(tn);
                    return;
                }
            }
        }

        private void layers_SelectionChanged(object sender, EventArgs e)
        {
            currentNode = layers.SelectedNode;
            LayerTreeNode nd = currentNode == null ? null : currentNode.Tag as LayerTreeNode;
            currentLayer = nd == null ? null : nd.Layer;
            propertyGrid1.SelectedObject = currentLayer;
            EnableButtons();
            d3dControl_Paint(this, null);
        }

        /// <summary>
        /// A click on a check box has shown or hidden its layer (the box writes Checked, that is
        /// Layer.Visible): the visibility is kept and the map drawn again.
        /// </summary>
        private void layers_MouseUp(object sender, MouseEventArgs e)
        {
            TreeNodeAdv tn = layers.GetNodeAt(e.Location);
            if (tn != null && e.Button == MouseButtons.Left && layers.GetControlAt(tn, e.X) is NodeCheckBox && tn.Tag is LayerTreeNode)
                SaveLayerRowToWorking((LayerTreeNode)tn.Tag);
            d3dControl_Paint(this, null);
        }

        /// <summary>
        /// A right click has selected the row under it (the tree does that); the layer menu that
        /// opens offers what fits the layer.
        /// </summary>
        private void layers_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
                EnableLayerMenu();
        }

        private void layers_MouseDoubleClick(object sender, MouseEventArgs e)
        {
            TreeNodeAdv tn = layers.GetNodeAt(e.Location);
            LayerTreeNode nd = RealNode(tn == null ? null : tn.Tag as LayerTreeNode);
            if (nd == null)
                return;
            // The irrigator dialog is the one layer editor there is.
            IrrigatorLayer irrigatorLayer = nd.Layer as IrrigatorLayer;
            if (irrigatorLayer != null && irrigatorLayer.GetIrrigator(0) != null)
            {
                using (frmIrrigator frm = new frmIrrigator(irrigatorLayer, nd.Parent as LayerTreeNode, irrigatorLayer.GetIrrigator(0)))
                    frm.ShowDialog(this);
                irrigatorLayer.UpdateBuffers();
                SaveToWorking(irrigatorLayer, ParentID(nd), nd.Index);
                propertyGrid1.Refresh();
                d3dControl_Paint(this, null);
            }
        }

        private void layers_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
                layerDelete_Click(this, EventArgs.Empty);
            else if (e.KeyCode == Keys.F2)
                nodeTextBox1.BeginEdit();
        }

        /// <summary>
        /// A rename still open when the tree loses the focus is kept.
        /// </summary>
        private void layers_Leave(object sender, EventArgs e)
        {
            nodeTextBox1.EndEdit(true);
        }

        private void nodeTextBox1_LabelChanged(object sender, LabelEventArgs e)
        {
            LayerTreeNode nd = e.Subject as LayerTreeNode;
            if (nd != null)
                SaveLayerRowToWorking(nd);
            propertyGrid1.Refresh();
        }

        /// <summary>
        /// Keeps room for the property grid below the tree when the panel gets smaller.
        /// </summary>
        private void layers_Resize(object sender, EventArgs e)
        {
            int most = pnlLeftTop.ClientSize.Height - splitter1.Height - 60;
            if (most > 60 && layers.Height > most)
                layers.Height = most;
        }

        private void layerDelete_Click(object sender, EventArgs e)
        {
            LayerTreeNode nd = RealNode(currentNode == null ? null : currentNode.Tag as LayerTreeNode);
            if (nd == null)
                return;
            if (MessageBox.Show(Localisation.frmMain_DeleteLayer + " " + nd.Text + "?", Localisation.frmMain_RemoveLayer, MessageBoxButtons.YesNo) != DialogResult.Yes)
                return;

            RemoveNodeFromWorking(nd);
            LayerTreeNode parent = nd.Parent as LayerTreeNode;
            if (parent != null && parent.Layer is FolderLayer)
                ((FolderLayer)parent.Layer).RemoveChild(nd.Layer);
            nd.Parent.Nodes.Remove(nd);
            if (printBorder != null && FindLayerNode(layerModel.Root, printBorder) == null)
                printBorder = null;

            di.modified = true;
            checkVRImode(true);
            EnableButtons();
            d3dControl_Paint(this, null);
        }

        private void RemoveNodeFromWorking(LayerTreeNode nd)
        {
            foreach (Node child in nd.Nodes)
            {
                if (child is LayerTreeNode)
                    RemoveNodeFromWorking((LayerTreeNode)child);
            }
            if (nd.Layer != null && di.workingConnection != null)
                nd.Layer.RemoveSQL();
        }

        private void layers_ItemDrag(object sender, ItemDragEventArgs e)
        {
            // The VRI tree only shows the irrigation layers: they are moved in the project's.
            if (mode == Mode.VRI)
                return;
            layers.DoDragDrop(e.Item, DragDropEffects.Move);
        }

        private void layers_DragEnter(object sender, DragEventArgs e)
        {
            e.Effect = LayerDragEffect(e);
        }

        private void layers_DragOver(object sender, DragEventArgs e)
        {
            e.Effect = LayerDragEffect(e);
        }

        private DragDropEffects LayerDragEffect(DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
                return DragDropEffects.Copy;
            TreeNodeAdv[] dragged = e.Data.GetData(typeof(TreeNodeAdv[])) as TreeNodeAdv[];
            Node newParent;
            int index;
            if (dragged != null && dragged.Length > 0 && FindDropPlace(dragged[0].Tag as LayerTreeNode, layers.DropPosition, out newParent, out index))
                return DragDropEffects.Move;
            return DragDropEffects.None;
        }

        /// <summary>
        /// Where a dragged layer would go: inside a folder (at its end), or before or after
        /// another layer in that layer's parent. Farms stay at the top of the tree and nothing
        /// else goes there; nothing goes into itself.
        /// </summary>
        private bool FindDropPlace(LayerTreeNode src, DropPosition pos, out Node newParent, out int index)
        {
            newParent = null;
            index = -1;
            LayerTreeNode target = pos.Node == null ? null : pos.Node.Tag as LayerTreeNode;
            if (src == null || target == null || target == src)
                return false;
            for (Node p = target; p != null; p = p.Parent)
            {
                if (p == src)
                    return false;
            }

            if (pos.Position == NodePosition.Inside)
            {
                if (!(target.Layer is FolderLayer) || src.Layer is FarmLayer)
                    return false;
                newParent = target;
                index = target.Nodes.Count;
            }
            else
            {
                newParent = target.Parent;
                if ((newParent == layerModel.Root) != (src.Layer is FarmLayer))
                    return false;
                index = target.Index + (pos.Position == NodePosition.After ? 1 : 0);
            }
            // The index counts the places once the layer has left its old place.
            if (src.Parent == newParent && src.Index < index)
                index--;
            return true;
        }

        private void layers_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(DataFormats.FileDrop))
            {
                // Files dropped on the tree are imported into the folder under the drop.
                LayerTreeNode target = layers.DropPosition.Node == null ? null : layers.DropPosition.Node.Tag as LayerTreeNode;
                while (target != null && !(target.Layer is FolderLayer))
                    target = target.Parent as LayerTreeNode;
                if (target == null)
                    target = getTopNode();
                if (target == null)
                    return;
                foreach (string fileName in (string[])e.Data.GetData(DataFormats.FileDrop))
                    ImportFile(target, fileName);
                return;
            }

            TreeNodeAdv[] dragged = e.Data.GetData(typeof(TreeNodeAdv[])) as TreeNodeAdv[];
            LayerTreeNode src = dragged == null || dragged.Length == 0 ? null : dragged[0].Tag as LayerTreeNode;
            Node newParent;
            int index;
            if (!FindDropPlace(src, layers.DropPosition, out newParent, out index))
                return;
            MoveLayerNode(src, newParent, index);
        }

        /// <summary>
        /// Moves a layer's node to place index of newParent; the folders' children (the saved
        /// order) and the working database follow.
        /// </summary>
        private void MoveLayerNode(LayerTreeNode src, Node newParent, int index)
        {
            Node oldParent = src.Parent;
            LayerTreeNode oldFolder = oldParent as LayerTreeNode;
            if (oldFolder != null && oldFolder.Layer is FolderLayer)
                ((FolderLayer)oldFolder.Layer).RemoveChild(src.Layer);
            oldParent.Nodes.Remove(src);

            LayerTreeNode newFolder = newParent as LayerTreeNode;
            if (newFolder != null)
                newFolder.InsertChild(index, src);
            else
                newParent.Nodes.Insert(index, src);

            // A key lists the folder it is in.
            if (src.Layer is KeyLayer && newFolder != null)
            {
                ((KeyLayer)src.Layer).keyFolder = (FolderLayer)newFolder.Layer;
                ((KeyLayer)src.Layer).SetLayer();
            }

            foreach (Node parent in new Node[] { oldParent, newParent }.Distinct())
            {
                foreach (Node child in parent.Nodes)
                {
                    if (child is LayerTreeNode)
                        SaveLayerRowToWorking((LayerTreeNode)child);
                }
            }
            SelectTreeNode(src);
            d3dControl_Paint(this, null);
        }

        #endregion

        #region Modes, tools and buttons

        /// <summary>
        /// Switches to mode m: its button is checked, the VRI toolbar shows in the VRI and
        /// sectional modes, and Print mode takes the page shape of the printer.
        /// </summary>
        public Task ChangeMode(Mode m)
        {
            mode = m;
            vriMode = m == Mode.VRI;
            sectionalMode = m == Mode.Sectional;
            tsEditMode.Checked = m == Mode.Edit;
            tsVRIMode.Checked = m == Mode.VRI;
            tsSectionalMode.Checked = m == Mode.Sectional;
            tsPrintMode.Checked = m == Mode.Print;
            toolstripVRI.Visible = vriMode || sectionalMode;
            ShowModeTree();
            LayoutToolStrips();

            if (m == Mode.Print)
                TakePageShape();

            EnableButtons();
            d3dControl_Paint(this, null);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Makes t the map's tool: its button is checked and any operation of the last tool ends.
        /// </summary>
        public void ChangeTool(Tool t)
        {
            tool = t;
            toolStatus = ToolStatus.INACTIVE;
            tsZoom.Checked = t == Tool.View;
            tsAdd.Checked = t == Tool.Add;
            tsInsert.Checked = t == Tool.Insert;
            tsMove.Checked = t == Tool.Move;
            tsDelete.Checked = t == Tool.Delete;
            tsSelect.Checked = t == Tool.Select;
            tsMeasure.Checked = t == Tool.Measure;
            tsSendLayer.Checked = t == Tool.SendLayer;
            tsUpload.Checked = t == Tool.Upload;
            tsVRIpaddockRates.Checked = t == Tool.SetPaddockRate;
            pnlRender.Cursor = t == Tool.View ? Cursors.Default : draw;
        }

        /// <summary>
        /// Enables what fits: the file items and modes while a project is open, the tools by the
        /// current layer's type, the VRI buttons by mode and layer, Undo while there is one. A tool
        /// that gets disabled gives way to the View tool.
        /// </summary>
        public void EnableButtons()
        {
            bool open = layerModel != null && layerModel.Nodes.Count > 0;
            mnuFileSaveFarm.Enabled = open;
            mnuFileSaveAs.Enabled = open;
            tsSave.Enabled = open;
            mnuFileImportPts.Enabled = open;
            tsImport.Enabled = open;
            mnuFileSaveToImage.Enabled = open;
            mnuFilePrint.Enabled = open;
            mnuFilePrintPreview.Enabled = open;
            mnuFilePageSetup.Enabled = open;
            tsEditMode.Enabled = open;
            tsSectionalMode.Enabled = open;
            tsPrintMode.Enabled = open;
            tsVRIMode.Enabled = open && vriCount > 0;
            foreach (ToolStripItem item in newMenu.Items)
            {
                if (item != menuNewFarm)
                    item.Enabled = open;
            }

            Layer ly = currentLayer;
            bool editing = open && mode != Mode.Print;
            bool vector = ly is PointLayer || ly is PolylineLayer || ly is PolygonLayer;
            bool lines = ly is PolylineLayer || ly is PolygonLayer;
            tsAdd.Enabled = editing && (vector || ly is TextLayer || ly is PivotLayer);
            tsInsert.Enabled = editing && lines;
            tsMove.Enabled = editing && ly != null && !(ly is FolderLayer);
            tsDelete.Enabled = editing && (vector || ly is TextLayer || ly is PivotLayer);
            tsSelect.Enabled = editing && (vector || ly is TextLayer || ly is PivotLayer || ly is IrrigatorLayer);
            tsSendLayer.Enabled = editing && vector;
            tsUpload.Enabled = open;
            tsUndo.Enabled = undoList.Count > 0;
            mnuEditUndo.Enabled = undoList.Count > 0;

            bool irrigator = mode == Mode.VRI && ly is IrrigatorLayer;
            bool sectional = mode == Mode.Sectional && ly is PolygonLayer;
            tsVRIpaddockRates.Enabled = irrigator || sectional;
            tsVRIRateTable.Enabled = irrigator || sectional;
            tsVRIcalcApplication.Enabled = irrigator;
            tsVRIviewStatus.Enabled = irrigator;
            tsVRIsetLateralBase.Enabled = irrigator;
            tsVRISendSectionalFieldNET.Enabled = sectional;

            ToolStripButton toolButton = ToolButton(tool);
            if (toolButton != null && !toolButton.Enabled)
                ChangeTool(Tool.View);
        }

        private ToolStripButton ToolButton(Tool t)
        {
            switch (t)
            {
                case Tool.Add: return tsAdd;
                case Tool.Insert: return tsInsert;
                case Tool.Move: return tsMove;
                case Tool.Delete: return tsDelete;
                case Tool.Select: return tsSelect;
                case Tool.SendLayer: return tsSendLayer;
                case Tool.Upload: return tsUpload;
                case Tool.SetPaddockRate: return tsVRIpaddockRates;
                default: return null;
            }
        }

        /// <summary>
        /// The layer menu offers what fits the current layer: exports and GPS for point, line and
        /// polygon layers, 3D for polygon and point layers, corner guidance for pivots.
        /// </summary>
        private void EnableLayerMenu()
        {
            Layer ly = currentLayer;
            bool any = ly != null;
            bool vector = ly is PointLayer || ly is PolylineLayer || ly is PolygonLayer;
            layerZoomLayer.Enabled = any;
            mnuLayerRename.Enabled = any;
            layerDelete.Enabled = any;
            mnuLayerMoveLayer.Enabled = any && !(ly is FolderLayer);
            mnuLayerExport.Enabled = vector;
            mnuLayerSendToGPS.Enabled = vector;
            mnuLayerViewGoogleEarth.Enabled = vector;
            mnuLayerMerge.Enabled = vector;
            mnuLayerCalculate3D.Enabled = ly is PolygonLayer;
            mnuLayerCreate3Dheightmap.Enabled = ly is PolygonLayer || ly is PointLayer;
            mnuLayercalculateCornerArmGuidance.Enabled = ly is PivotLayer;
            mnuLayerSimulateZGuidanceToolStripMenuItem.Enabled = ly is PivotLayer;
        }

        /// <summary>
        /// Counts the irrigator layers of the project (vriCount): VRI mode needs one. With
        /// leaveIfNone, a VRI mode left without any goes back to Edit mode.
        /// </summary>
        public void checkVRImode(bool leaveIfNone)
        {
            vriCount = CountIrrigatorLayers(layerModel.Root);
            tsVRIMode.Enabled = layerModel.Nodes.Count > 0 && vriCount > 0;
            if (leaveIfNone && vriCount == 0 && mode == Mode.VRI)
                ChangeMode(Mode.Edit);
            else if (mode == Mode.VRI)
                ShowModeTree();
        }

        private static int CountIrrigatorLayers(Node parent)
        {
            int count = 0;
            foreach (Node child in parent.Nodes)
            {
                LayerTreeNode nd = child as LayerTreeNode;
                if (nd != null && nd.Layer is IrrigatorLayer)
                    count++;
                count += CountIrrigatorLayers(child);
            }
            return count;
        }

        #endregion
    }
}
