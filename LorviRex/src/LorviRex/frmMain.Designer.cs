using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;

namespace LorviRex
{
    partial class frmMain
    {
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmMain));
            this.menu = new System.Windows.Forms.MenuStrip();
            this.mnuFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileNewProject = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileNewFarm = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileOpenFarm = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSaveFarm = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSaveAs = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator1 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileOpenDemoMap = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator0 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileOpenBackupFile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileImportPts = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuSendSupport = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEmailFarm = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileSaveToImage = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem8 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFilePrint = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFilePrintPreview = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFilePageSetup = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem15 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuFileExit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuFileTest = new System.Windows.Forms.ToolStripMenuItem();
            this.shiftTerralogToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEdit = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEditUndo = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEditUnits = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEditUnitsMetric = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEditUnitsImperial = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem19 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuCreate3DHeightmap = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuEditUploadWebmap = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuEditOptions = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuToolDwnGPS = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuHelpHelp = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem17 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuHelpAbout = new System.Windows.Forms.ToolStripMenuItem();
            this.newMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.menuNewFarm = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem10 = new System.Windows.Forms.ToolStripSeparator();
            this.menuNewPolygonLayer = new System.Windows.Forms.ToolStripMenuItem();
            this.menuNewPolylineLayer = new System.Windows.Forms.ToolStripMenuItem();
            this.menuNewPointLayer = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem11 = new System.Windows.Forms.ToolStripSeparator();
            this.menuNewKeyLayer = new System.Windows.Forms.ToolStripMenuItem();
            this.menuNewBorderLayer = new System.Windows.Forms.ToolStripMenuItem();
            this.menuNewTextlayer = new System.Windows.Forms.ToolStripMenuItem();
            this.menuNewScaleLayer = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem12 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuNewVRI = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuNewPivot = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuNewIrrigation = new System.Windows.Forms.ToolStripMenuItem();
            this.tsNew = new System.Windows.Forms.ToolStripSplitButton();
            this.openDlg = new System.Windows.Forms.OpenFileDialog();
            this.saveDlg = new System.Windows.Forms.SaveFileDialog();
            this.layerMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.layerZoomLayer = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerRename = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem3 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuLayerExport = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerExportTracMap = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerExportShapefile = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerExportShapeLatLong = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerExportShapeEastNorth = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerExportGPX = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerExportDXF = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerExportDXFLat = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerExportDXFEast = new System.Windows.Forms.ToolStripMenuItem();
            this.menuLayerExportZeroedEN = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerExportTSC1 = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerExportTSC1EN = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerExportTSC1LatLon = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerExportGEDirect = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerExportTrimbleGuid = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerSendToGPS = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerViewGoogleEarth = new System.Windows.Forms.ToolStripMenuItem();
            this.toolStripSeparator2 = new System.Windows.Forms.ToolStripSeparator();
            this.mnuLayerMoveLayer = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerMerge = new System.Windows.Forms.ToolStripMenuItem();
            this.menuItem6 = new System.Windows.Forms.ToolStripSeparator();
            this.layerDelete = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerCalculate3D = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerCreate3Dheightmap = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayercalculateCornerArmGuidance = new System.Windows.Forms.ToolStripMenuItem();
            this.mnuLayerSimulateZGuidanceToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.pnlLeft = new System.Windows.Forms.Panel();
            this.pnlLeftTop = new System.Windows.Forms.Panel();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.splitter1 = new System.Windows.Forms.Splitter();
            this.layers = new Aga.Controls.Tree.TreeViewAdv();
            this.nodeCheckBox1 = new Aga.Controls.Tree.NodeControls.NodeCheckBox();
            this.nodeStateIcon1 = new Aga.Controls.Tree.NodeControls.NodeStateIcon();
            this.nodeTextBox1 = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.pnlLeftBot = new System.Windows.Forms.Panel();
            this.pbSmallAd = new System.Windows.Forms.PictureBox();
            this.printPreviewDialog = new System.Windows.Forms.PrintPreviewDialog();
            this.printDocument = new System.Drawing.Printing.PrintDocument();
            this.printDialog = new System.Windows.Forms.PrintDialog();
            this.adTimer = new System.Windows.Forms.Timer(this.components);
            this.buttonYes = new System.Windows.Forms.Button();
            this.buttonNo = new System.Windows.Forms.Button();
            this.dlgPageSetup = new System.Windows.Forms.PageSetupDialog();
            this.pnlRender = new System.Windows.Forms.Panel();
            this.pbMainAd = new System.Windows.Forms.PictureBox();
            this.btnPolygonArc = new System.Windows.Forms.Button();
            this.btnParallelMultiple = new System.Windows.Forms.Button();
            this.buttonParallel = new System.Windows.Forms.Button();
            this.toolstripMain = new System.Windows.Forms.ToolStrip();
            this.tsOpen = new System.Windows.Forms.ToolStripButton();
            this.tsSave = new System.Windows.Forms.ToolStripButton();
            this.tsImport = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton19 = new System.Windows.Forms.ToolStripButton();
            this.tsSeperatorMain = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel6 = new System.Windows.Forms.ToolStripLabel();
            this.tsEditMode = new System.Windows.Forms.ToolStripButton();
            this.tsVRIMode = new System.Windows.Forms.ToolStripButton();
            this.tsSectionalMode = new System.Windows.Forms.ToolStripButton();
            this.tsPrintMode = new System.Windows.Forms.ToolStripButton();
            this.toolStripButton2 = new System.Windows.Forms.ToolStripButton();
            this.toolstripVRI = new System.Windows.Forms.ToolStrip();
            this.tsSeperatorVRI = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel5 = new System.Windows.Forms.ToolStripLabel();
            this.tsVRIpaddockRates = new System.Windows.Forms.ToolStripButton();
            this.tsVRIRateTable = new System.Windows.Forms.ToolStripButton();
            this.tsVRIcalcApplication = new System.Windows.Forms.ToolStripButton();
            this.tsVRIviewStatus = new System.Windows.Forms.ToolStripButton();
            this.tsVRIsetLateralBase = new System.Windows.Forms.ToolStripButton();
            this.tsVRISendSectionalFieldNET = new System.Windows.Forms.ToolStripButton();
            this.pnlMainGroup = new System.Windows.Forms.Panel();
            this.panel1 = new System.Windows.Forms.Panel();
            this.splitter3 = new System.Windows.Forms.Splitter();
            this.licenseTimer = new System.Windows.Forms.Timer(this.components);
            this.timer2 = new System.Windows.Forms.Timer(this.components);
            this.pnlStatus = new System.Windows.Forms.Panel();
            this.progressBar = new System.Windows.Forms.ProgressBar();
            this.statusBar1 = new System.Windows.Forms.StatusBar();
            this.toolStripTools = new System.Windows.Forms.ToolStrip();
            this.tsSeperatorTools = new System.Windows.Forms.ToolStripSeparator();
            this.toolStripLabel7 = new System.Windows.Forms.ToolStripLabel();
            this.tsZoom = new System.Windows.Forms.ToolStripButton();
            this.tsAdd = new System.Windows.Forms.ToolStripButton();
            this.tsInsert = new System.Windows.Forms.ToolStripButton();
            this.tsMove = new System.Windows.Forms.ToolStripButton();
            this.tsDelete = new System.Windows.Forms.ToolStripButton();
            this.tsSelect = new System.Windows.Forms.ToolStripButton();
            this.tsMeasure = new System.Windows.Forms.ToolStripButton();
            this.tsSendLayer = new System.Windows.Forms.ToolStripButton();
            this.tsUpload = new System.Windows.Forms.ToolStripButton();
            this.tsUndo = new System.Windows.Forms.ToolStripButton();
            this.toolStripPanel1 = new System.Windows.Forms.ToolStripPanel();
            this.imageList1 = new System.Windows.Forms.ImageList(this.components);
            this.ftpProgress1 = new FTP_ProgressBar.FtpProgress(this.components);
            this.menu.SuspendLayout();
            this.newMenu.SuspendLayout();
            this.layerMenu.SuspendLayout();
            this.pnlLeft.SuspendLayout();
            this.pnlLeftTop.SuspendLayout();
            this.pnlLeftBot.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbSmallAd)).BeginInit();
            this.pnlRender.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbMainAd)).BeginInit();
            this.toolstripMain.SuspendLayout();
            this.toolstripVRI.SuspendLayout();
            this.pnlMainGroup.SuspendLayout();
            this.panel1.SuspendLayout();
            this.pnlStatus.SuspendLayout();
            this.toolStripTools.SuspendLayout();
            this.toolStripPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // menu
            // 
            this.menu.BackColor = System.Drawing.SystemColors.Control;
            this.menu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFile,
            this.mnuEdit,
            this.mnuToolDwnGPS,
            this.mnuHelp});
            this.menu.Location = new System.Drawing.Point(0, 0);
            this.menu.Name = "menu";
            this.menu.Size = new System.Drawing.Size(1265, 24);
            this.menu.TabIndex = 5;
            this.menu.TabStop = true;
            // 
            // mnuFile
            // 
            this.mnuFile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuFileNewProject,
            this.mnuFileNewFarm,
            this.mnuFileOpenFarm,
            this.mnuFileSaveFarm,
            this.mnuFileSaveAs,
            this.toolStripSeparator1,
            this.mnuFileOpenDemoMap,
            this.toolStripSeparator0,
            this.mnuFileOpenBackupFile,
            this.mnuFileImportPts,
            this.mnuSendSupport,
            this.mnuEmailFarm,
            this.mnuFileSaveToImage,
            this.menuItem8,
            this.mnuFilePrint,
            this.mnuFilePrintPreview,
            this.mnuFilePageSetup,
            this.menuItem15,
            this.mnuFileExit,
            this.mnuFileTest,
            this.shiftTerralogToolStripMenuItem});
            this.mnuFile.ForeColor = System.Drawing.SystemColors.ControlText;
            this.mnuFile.MergeIndex = 0;
            this.mnuFile.Name = "mnuFile";
            this.mnuFile.Size = new System.Drawing.Size(37, 20);
            this.mnuFile.Text = "File";
            // 
            // mnuFileNewProject
            // 
            this.mnuFileNewProject.MergeIndex = 0;
            this.mnuFileNewProject.Name = "mnuFileNewProject";
            this.mnuFileNewProject.Size = new System.Drawing.Size(241, 22);
            this.mnuFileNewProject.Text = "New Project...";
            this.mnuFileNewProject.Click += new System.EventHandler(this.mnuFileNewProject_Click);
            // 
            // mnuFileNewFarm
            // 
            this.mnuFileNewFarm.MergeIndex = 1;
            this.mnuFileNewFarm.Name = "mnuFileNewFarm";
            this.mnuFileNewFarm.Size = new System.Drawing.Size(241, 22);
            this.mnuFileNewFarm.Text = "New Farm / Dataset";
            this.mnuFileNewFarm.Click += new System.EventHandler(this.mnuFileNewFarm_Click);
            // 
            // mnuFileOpenFarm
            // 
            this.mnuFileOpenFarm.MergeIndex = 2;
            this.mnuFileOpenFarm.Name = "mnuFileOpenFarm";
            this.mnuFileOpenFarm.Size = new System.Drawing.Size(241, 22);
            this.mnuFileOpenFarm.Text = "Open Project...";
            this.mnuFileOpenFarm.Click += new System.EventHandler(this.mnuFileOpenFarm_Click);
            // 
            // mnuFileSaveFarm
            // 
            this.mnuFileSaveFarm.Enabled = false;
            this.mnuFileSaveFarm.MergeIndex = 3;
            this.mnuFileSaveFarm.Name = "mnuFileSaveFarm";
            this.mnuFileSaveFarm.Size = new System.Drawing.Size(241, 22);
            this.mnuFileSaveFarm.Text = "Save Project";
            this.mnuFileSaveFarm.Click += new System.EventHandler(this.mnuFileSaveFarm_Click);
            // 
            // mnuFileSaveAs
            // 
            this.mnuFileSaveAs.Name = "mnuFileSaveAs";
            this.mnuFileSaveAs.Size = new System.Drawing.Size(241, 22);
            this.mnuFileSaveAs.Text = "Save As...";
            this.mnuFileSaveAs.Click += new System.EventHandler(this.mnuFileSaveAs_Click);
            // 
            // toolStripSeparator1
            // 
            this.toolStripSeparator1.MergeIndex = 5;
            this.toolStripSeparator1.Name = "toolStripSeparator1";
            this.toolStripSeparator1.Size = new System.Drawing.Size(238, 6);
            this.toolStripSeparator1.Visible = false;
            // 
            // mnuFileOpenDemoMap
            // 
            this.mnuFileOpenDemoMap.Name = "mnuFileOpenDemoMap";
            this.mnuFileOpenDemoMap.Size = new System.Drawing.Size(241, 22);
            this.mnuFileOpenDemoMap.Text = "Open Demo Map";
            this.mnuFileOpenDemoMap.Visible = false;
            this.mnuFileOpenDemoMap.Click += new System.EventHandler(this.mnuFileOpenDemoMap_Click);
            // 
            // toolStripSeparator0
            // 
            this.toolStripSeparator0.MergeIndex = 5;
            this.toolStripSeparator0.Name = "toolStripSeparator0";
            this.toolStripSeparator0.Size = new System.Drawing.Size(238, 6);
            // 
            // mnuFileOpenBackupFile
            // 
            this.mnuFileOpenBackupFile.Name = "mnuFileOpenBackupFile";
            this.mnuFileOpenBackupFile.Size = new System.Drawing.Size(241, 22);
            this.mnuFileOpenBackupFile.Text = "Open Project from Backup...";
            this.mnuFileOpenBackupFile.Click += new System.EventHandler(this.mnuFileOpenBackupFile_Click);
            // 
            // mnuFileImportPts
            // 
            this.mnuFileImportPts.Enabled = false;
            this.mnuFileImportPts.MergeIndex = 6;
            this.mnuFileImportPts.Name = "mnuFileImportPts";
            this.mnuFileImportPts.Size = new System.Drawing.Size(241, 22);
            this.mnuFileImportPts.Text = "Import Points...";
            this.mnuFileImportPts.Click += new System.EventHandler(this.mnuFileImportPts_Click);
            // 
            // mnuSendSupport
            // 
            this.mnuSendSupport.Enabled = false;
            this.mnuSendSupport.MergeIndex = 7;
            this.mnuSendSupport.Name = "mnuSendSupport";
            this.mnuSendSupport.Size = new System.Drawing.Size(241, 22);
            this.mnuSendSupport.Text = "Order maps / Send to Support...";
            this.mnuSendSupport.Visible = false;
            // 
            // mnuEmailFarm
            // 
            this.mnuEmailFarm.Enabled = false;
            this.mnuEmailFarm.MergeIndex = 8;
            this.mnuEmailFarm.Name = "mnuEmailFarm";
            this.mnuEmailFarm.Size = new System.Drawing.Size(241, 22);
            this.mnuEmailFarm.Text = "Send map using Outlook...";
            this.mnuEmailFarm.Visible = false;
            // 
            // mnuFileSaveToImage
            // 
            this.mnuFileSaveToImage.Name = "mnuFileSaveToImage";
            this.mnuFileSaveToImage.Size = new System.Drawing.Size(241, 22);
            this.mnuFileSaveToImage.Text = "Export to Image...";
            this.mnuFileSaveToImage.Click += new System.EventHandler(this.menuFileSaveToImage_Click);
            // 
            // menuItem8
            // 
            this.menuItem8.MergeIndex = 9;
            this.menuItem8.Name = "menuItem8";
            this.menuItem8.Size = new System.Drawing.Size(238, 6);
            // 
            // mnuFilePrint
            // 
            this.mnuFilePrint.Enabled = false;
            this.mnuFilePrint.MergeIndex = 10;
            this.mnuFilePrint.Name = "mnuFilePrint";
            this.mnuFilePrint.Size = new System.Drawing.Size(241, 22);
            this.mnuFilePrint.Text = "Print...";
            this.mnuFilePrint.Click += new System.EventHandler(this.menuFilePrint_Click);
            // 
            // mnuFilePrintPreview
            // 
            this.mnuFilePrintPreview.Enabled = false;
            this.mnuFilePrintPreview.MergeIndex = 11;
            this.mnuFilePrintPreview.Name = "mnuFilePrintPreview";
            this.mnuFilePrintPreview.Size = new System.Drawing.Size(241, 22);
            this.mnuFilePrintPreview.Text = "Print Preview...";
            this.mnuFilePrintPreview.Click += new System.EventHandler(this.menuFilePrintPreview_Click);
            // 
            // mnuFilePageSetup
            // 
            this.mnuFilePageSetup.Enabled = false;
            this.mnuFilePageSetup.MergeIndex = 12;
            this.mnuFilePageSetup.Name = "mnuFilePageSetup";
            this.mnuFilePageSetup.Size = new System.Drawing.Size(241, 22);
            this.mnuFilePageSetup.Text = "Page Setup...";
            this.mnuFilePageSetup.Click += new System.EventHandler(this.mnuFilePageSetup_Click);
            // 
            // menuItem15
            // 
            this.menuItem15.MergeIndex = 13;
            this.menuItem15.Name = "menuItem15";
            this.menuItem15.Size = new System.Drawing.Size(238, 6);
            // 
            // mnuFileExit
            // 
            this.mnuFileExit.MergeIndex = 14;
            this.mnuFileExit.Name = "mnuFileExit";
            this.mnuFileExit.Size = new System.Drawing.Size(241, 22);
            this.mnuFileExit.Text = "Exit";
            this.mnuFileExit.Click += new System.EventHandler(this.mnuExit_Click);
            // 
            // mnuFileTest
            // 
            this.mnuFileTest.Name = "mnuFileTest";
            this.mnuFileTest.Size = new System.Drawing.Size(241, 22);
            this.mnuFileTest.Text = "Test";
            this.mnuFileTest.Visible = false;
            this.mnuFileTest.Click += new System.EventHandler(this.mnuFileTest_Click);
            // 
            // shiftTerralogToolStripMenuItem
            // 
            this.shiftTerralogToolStripMenuItem.Name = "shiftTerralogToolStripMenuItem";
            this.shiftTerralogToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.shiftTerralogToolStripMenuItem.Text = "Shift Terralog";
            this.shiftTerralogToolStripMenuItem.Visible = false;
            this.shiftTerralogToolStripMenuItem.Click += new System.EventHandler(this.shiftTerralogToolStripMenuItem_Click);
            // 
            // mnuEdit
            // 
            this.mnuEdit.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuEditUndo,
            this.mnuEditUnits,
            this.menuItem19,
            this.mnuCreate3DHeightmap,
            this.mnuEditUploadWebmap,
            this.toolStripSeparator3,
            this.mnuEditOptions});
            this.mnuEdit.ForeColor = System.Drawing.SystemColors.ControlText;
            this.mnuEdit.MergeIndex = 1;
            this.mnuEdit.Name = "mnuEdit";
            this.mnuEdit.Size = new System.Drawing.Size(39, 20);
            this.mnuEdit.Text = "Edit";
            // 
            // mnuEditUndo
            // 
            this.mnuEditUndo.MergeIndex = 0;
            this.mnuEditUndo.Name = "mnuEditUndo";
            this.mnuEditUndo.ShortcutKeys = ((System.Windows.Forms.Keys)((System.Windows.Forms.Keys.Control | System.Windows.Forms.Keys.Z)));
            this.mnuEditUndo.Size = new System.Drawing.Size(238, 22);
            this.mnuEditUndo.Text = "Undo";
            this.mnuEditUndo.Click += new System.EventHandler(this.mnuEditUndo_Click);
            // 
            // mnuEditUnits
            // 
            this.mnuEditUnits.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuEditUnitsMetric,
            this.mnuEditUnitsImperial});
            this.mnuEditUnits.Enabled = false;
            this.mnuEditUnits.MergeIndex = 2;
            this.mnuEditUnits.Name = "mnuEditUnits";
            this.mnuEditUnits.Size = new System.Drawing.Size(238, 22);
            this.mnuEditUnits.Text = "Units";
            this.mnuEditUnits.Visible = false;
            // 
            // mnuEditUnitsMetric
            // 
            this.mnuEditUnitsMetric.Checked = true;
            this.mnuEditUnitsMetric.CheckState = System.Windows.Forms.CheckState.Checked;
            this.mnuEditUnitsMetric.MergeIndex = 0;
            this.mnuEditUnitsMetric.Name = "mnuEditUnitsMetric";
            this.mnuEditUnitsMetric.Size = new System.Drawing.Size(117, 22);
            this.mnuEditUnitsMetric.Text = "Metric";
            // 
            // mnuEditUnitsImperial
            // 
            this.mnuEditUnitsImperial.MergeIndex = 1;
            this.mnuEditUnitsImperial.Name = "mnuEditUnitsImperial";
            this.mnuEditUnitsImperial.Size = new System.Drawing.Size(117, 22);
            this.mnuEditUnitsImperial.Text = "Imperial";
            // 
            // menuItem19
            // 
            this.menuItem19.MergeIndex = 3;
            this.menuItem19.Name = "menuItem19";
            this.menuItem19.Size = new System.Drawing.Size(235, 6);
            // 
            // mnuCreate3DHeightmap
            // 
            this.mnuCreate3DHeightmap.MergeIndex = 5;
            this.mnuCreate3DHeightmap.Name = "mnuCreate3DHeightmap";
            this.mnuCreate3DHeightmap.Size = new System.Drawing.Size(238, 22);
            this.mnuCreate3DHeightmap.Text = "Create 3D heightmap";
            this.mnuCreate3DHeightmap.Click += new System.EventHandler(this.mnuCreate3DHeightmap_Click);
            // 
            // mnuEditUploadWebmap
            // 
            this.mnuEditUploadWebmap.Name = "mnuEditUploadWebmap";
            this.mnuEditUploadWebmap.Size = new System.Drawing.Size(238, 22);
            this.mnuEditUploadWebmap.Text = "Upload Map to webmap.example";
            this.mnuEditUploadWebmap.Visible = false;
            this.mnuEditUploadWebmap.Click += new System.EventHandler(this.mnuEditUploadWebmap_Click);
            // 
            // toolStripSeparator3
            // 
            this.toolStripSeparator3.MergeIndex = 3;
            this.toolStripSeparator3.Name = "toolStripSeparator3";
            this.toolStripSeparator3.Size = new System.Drawing.Size(235, 6);
            this.toolStripSeparator3.Visible = false;
            // 
            // mnuEditOptions
            // 
            this.mnuEditOptions.Name = "mnuEditOptions";
            this.mnuEditOptions.Size = new System.Drawing.Size(238, 22);
            this.mnuEditOptions.Text = "Options...";
            this.mnuEditOptions.Click += new System.EventHandler(this.mnuEditOptions_Click);
            // 
            // mnuToolDwnGPS
            // 
            this.mnuToolDwnGPS.ForeColor = System.Drawing.SystemColors.ControlText;
            this.mnuToolDwnGPS.MergeIndex = 2;
            this.mnuToolDwnGPS.Name = "mnuToolDwnGPS";
            this.mnuToolDwnGPS.Size = new System.Drawing.Size(126, 20);
            this.mnuToolDwnGPS.Text = "Download from GPS";
            this.mnuToolDwnGPS.Click += new System.EventHandler(this.mnuToolDwnGPS_Click);
            // 
            // mnuHelp
            // 
            this.mnuHelp.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuHelpHelp,
            this.menuItem17,
            this.mnuHelpAbout});
            this.mnuHelp.ForeColor = System.Drawing.SystemColors.ControlText;
            this.mnuHelp.MergeIndex = 3;
            this.mnuHelp.Name = "mnuHelp";
            this.mnuHelp.Size = new System.Drawing.Size(44, 20);
            this.mnuHelp.Text = "Help";
            // 
            // mnuHelpHelp
            // 
            this.mnuHelpHelp.MergeIndex = 0;
            this.mnuHelpHelp.Name = "mnuHelpHelp";
            this.mnuHelpHelp.Size = new System.Drawing.Size(107, 22);
            this.mnuHelpHelp.Text = "Help";
            this.mnuHelpHelp.Click += new System.EventHandler(this.mnuHelpHelp_Click);
            // 
            // menuItem17
            // 
            this.menuItem17.MergeIndex = 1;
            this.menuItem17.Name = "menuItem17";
            this.menuItem17.Size = new System.Drawing.Size(104, 6);
            // 
            // mnuHelpAbout
            // 
            this.mnuHelpAbout.MergeIndex = 2;
            this.mnuHelpAbout.Name = "mnuHelpAbout";
            this.mnuHelpAbout.Size = new System.Drawing.Size(107, 22);
            this.mnuHelpAbout.Text = "About";
            this.mnuHelpAbout.Click += new System.EventHandler(this.mnuHelpAbout_Click);
            // 
            // newMenu
            // 
            this.newMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.menuNewFarm,
            this.menuItem10,
            this.menuNewPolygonLayer,
            this.menuNewPolylineLayer,
            this.menuNewPointLayer,
            this.menuItem11,
            this.menuNewKeyLayer,
            this.menuNewBorderLayer,
            this.menuNewTextlayer,
            this.menuNewScaleLayer,
            this.menuItem12,
            this.mnuNewVRI,
            this.mnuNewPivot,
            this.mnuNewIrrigation});
            this.newMenu.Name = "newMenu";
            this.newMenu.OwnerItem = this.tsNew;
            this.newMenu.Size = new System.Drawing.Size(301, 264);
            // 
            // menuNewFarm
            // 
            this.menuNewFarm.MergeIndex = 0;
            this.menuNewFarm.Name = "menuNewFarm";
            this.menuNewFarm.Size = new System.Drawing.Size(300, 22);
            this.menuNewFarm.Text = "New Farm / Dataset";
            this.menuNewFarm.Click += new System.EventHandler(this.menuNewFarm_Click);
            // 
            // menuItem10
            // 
            this.menuItem10.MergeIndex = 1;
            this.menuItem10.Name = "menuItem10";
            this.menuItem10.Size = new System.Drawing.Size(297, 6);
            // 
            // menuNewPolygonLayer
            // 
            this.menuNewPolygonLayer.MergeIndex = 2;
            this.menuNewPolygonLayer.Name = "menuNewPolygonLayer";
            this.menuNewPolygonLayer.Size = new System.Drawing.Size(300, 22);
            this.menuNewPolygonLayer.Text = "Polygon Layer  (Fields, Enclosed Areas, etc)";
            this.menuNewPolygonLayer.Click += new System.EventHandler(this.menuNewPolygonLayer_Click);
            // 
            // menuNewPolylineLayer
            // 
            this.menuNewPolylineLayer.MergeIndex = 3;
            this.menuNewPolylineLayer.Name = "menuNewPolylineLayer";
            this.menuNewPolylineLayer.Size = new System.Drawing.Size(300, 22);
            this.menuNewPolylineLayer.Text = "Polyline Layer (Waterlines, etc)";
            this.menuNewPolylineLayer.Click += new System.EventHandler(this.menuNewPolylineLayer_Click);
            // 
            // menuNewPointLayer
            // 
            this.menuNewPointLayer.MergeIndex = 4;
            this.menuNewPointLayer.Name = "menuNewPointLayer";
            this.menuNewPointLayer.Size = new System.Drawing.Size(300, 22);
            this.menuNewPointLayer.Text = "Point Layer (Troughs, etc)";
            this.menuNewPointLayer.Click += new System.EventHandler(this.menuNewPointLayer_Click);
            // 
            // menuItem11
            // 
            this.menuItem11.MergeIndex = 5;
            this.menuItem11.Name = "menuItem11";
            this.menuItem11.Size = new System.Drawing.Size(297, 6);
            // 
            // menuNewKeyLayer
            // 
            this.menuNewKeyLayer.MergeIndex = 6;
            this.menuNewKeyLayer.Name = "menuNewKeyLayer";
            this.menuNewKeyLayer.Size = new System.Drawing.Size(300, 22);
            this.menuNewKeyLayer.Text = "Key";
            this.menuNewKeyLayer.Click += new System.EventHandler(this.menuNewKeyLayer_Click);
            // 
            // menuNewBorderLayer
            // 
            this.menuNewBorderLayer.MergeIndex = 7;
            this.menuNewBorderLayer.Name = "menuNewBorderLayer";
            this.menuNewBorderLayer.Size = new System.Drawing.Size(300, 22);
            this.menuNewBorderLayer.Text = "Border";
            this.menuNewBorderLayer.Click += new System.EventHandler(this.menuNewBorderLayer_Click);
            // 
            // menuNewTextlayer
            // 
            this.menuNewTextlayer.MergeIndex = 8;
            this.menuNewTextlayer.Name = "menuNewTextlayer";
            this.menuNewTextlayer.Size = new System.Drawing.Size(300, 22);
            this.menuNewTextlayer.Text = "Text";
            this.menuNewTextlayer.Click += new System.EventHandler(this.menuNewTextlayer_Click);
            // 
            // menuNewScaleLayer
            // 
            this.menuNewScaleLayer.MergeIndex = 9;
            this.menuNewScaleLayer.Name = "menuNewScaleLayer";
            this.menuNewScaleLayer.Size = new System.Drawing.Size(300, 22);
            this.menuNewScaleLayer.Text = "Scale";
            this.menuNewScaleLayer.Click += new System.EventHandler(this.menuNewScaleLayer_Click);
            // 
            // menuItem12
            // 
            this.menuItem12.MergeIndex = 10;
            this.menuItem12.Name = "menuItem12";
            this.menuItem12.Size = new System.Drawing.Size(297, 6);
            // 
            // mnuNewVRI
            // 
            this.mnuNewVRI.Name = "mnuNewVRI";
            this.mnuNewVRI.Size = new System.Drawing.Size(300, 22);
            this.mnuNewVRI.Text = "Old VRI Layer";
            this.mnuNewVRI.Visible = false;
            this.mnuNewVRI.Click += new System.EventHandler(this.mnuNewVRI_Click);
            // 
            // mnuNewPivot
            // 
            this.mnuNewPivot.MergeIndex = 11;
            this.mnuNewPivot.Name = "mnuNewPivot";
            this.mnuNewPivot.Size = new System.Drawing.Size(300, 22);
            this.mnuNewPivot.Text = "Centre-Pivot Layer";
            this.mnuNewPivot.Click += new System.EventHandler(this.mnuNewPivot_Click);
            // 
            // mnuNewIrrigation
            // 
            this.mnuNewIrrigation.Name = "mnuNewIrrigation";
            this.mnuNewIrrigation.Size = new System.Drawing.Size(300, 22);
            this.mnuNewIrrigation.Text = "VRI Irrigation Layer";
            this.mnuNewIrrigation.Click += new System.EventHandler(this.mnuNewIrrigation_Click);
            // 
            // tsNew
            // 
            this.tsNew.DropDown = this.newMenu;
            this.tsNew.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsNew.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsNew.Image = ((System.Drawing.Image)(resources.GetObject("tsNew.Image")));
            this.tsNew.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsNew.Name = "tsNew";
            this.tsNew.Size = new System.Drawing.Size(49, 57);
            this.tsNew.Text = "New";
            this.tsNew.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsNew.ButtonClick += new System.EventHandler(this.tsNew_ButtonClick);
            // 
            // layerMenu
            // 
            this.layerMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.layerZoomLayer,
            this.mnuLayerRename,
            this.menuItem3,
            this.mnuLayerExport,
            this.mnuLayerSendToGPS,
            this.mnuLayerViewGoogleEarth,
            this.toolStripSeparator2,
            this.mnuLayerMoveLayer,
            this.mnuLayerMerge,
            this.menuItem6,
            this.layerDelete,
            this.mnuLayerCalculate3D,
            this.mnuLayerCreate3Dheightmap,
            this.mnuLayercalculateCornerArmGuidance,
            this.mnuLayerSimulateZGuidanceToolStripMenuItem});
            this.layerMenu.Name = "layerMenu";
            this.layerMenu.Size = new System.Drawing.Size(242, 308);
            // 
            // layerZoomLayer
            // 
            this.layerZoomLayer.MergeIndex = 0;
            this.layerZoomLayer.Name = "layerZoomLayer";
            this.layerZoomLayer.Size = new System.Drawing.Size(241, 22);
            this.layerZoomLayer.Text = "Zoom To Layer";
            this.layerZoomLayer.Click += new System.EventHandler(this.layerZoomLayer_Click);
            // 
            // mnuLayerRename
            // 
            this.mnuLayerRename.MergeIndex = 1;
            this.mnuLayerRename.Name = "mnuLayerRename";
            this.mnuLayerRename.Size = new System.Drawing.Size(241, 22);
            this.mnuLayerRename.Text = "Rename";
            this.mnuLayerRename.Click += new System.EventHandler(this.mnuLayersRename_Click);
            // 
            // menuItem3
            // 
            this.menuItem3.MergeIndex = 7;
            this.menuItem3.Name = "menuItem3";
            this.menuItem3.Size = new System.Drawing.Size(238, 6);
            // 
            // mnuLayerExport
            // 
            this.mnuLayerExport.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuLayerExportShapefile,
            this.mnuLayerExportGPX,
            this.mnuLayerExportDXF,
            this.mnuLayerExportTSC1,
            this.mnuLayerExportGEDirect,
            this.mnuLayerExportTracMap,
            this.mnuLayerExportTrimbleGuid});
            this.mnuLayerExport.MergeIndex = 8;
            this.mnuLayerExport.Name = "mnuLayerExport";
            this.mnuLayerExport.Size = new System.Drawing.Size(241, 22);
            this.mnuLayerExport.Text = "Export";
            // 
            // mnuLayerExportTracMap
            // 
            this.mnuLayerExportTracMap.Font = new System.Drawing.Font("Segoe UI", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mnuLayerExportTracMap.Name = "mnuLayerExportTracMap";
            this.mnuLayerExportTracMap.Size = new System.Drawing.Size(227, 22);
            this.mnuLayerExportTracMap.Text = "Export To TracMap";
            this.mnuLayerExportTracMap.Click += new System.EventHandler(this.mnuLayerExportTracMap_Click);
            // 
            // mnuLayerExportShapefile
            // 
            this.mnuLayerExportShapefile.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuLayerExportShapeLatLong,
            this.mnuLayerExportShapeEastNorth});
            this.mnuLayerExportShapefile.MergeIndex = 0;
            this.mnuLayerExportShapefile.Name = "mnuLayerExportShapefile";
            this.mnuLayerExportShapefile.Size = new System.Drawing.Size(227, 22);
            this.mnuLayerExportShapefile.Text = "Export To Shapefile...";
            this.mnuLayerExportShapefile.Click += new System.EventHandler(this.mnuLayerExportShapefile_Click);
            // 
            // mnuLayerExportShapeLatLong
            // 
            this.mnuLayerExportShapeLatLong.Name = "mnuLayerExportShapeLatLong";
            this.mnuLayerExportShapeLatLong.Size = new System.Drawing.Size(242, 22);
            this.mnuLayerExportShapeLatLong.Text = "Latitude / Longitude (WGS1984)";
            this.mnuLayerExportShapeLatLong.Click += new System.EventHandler(this.mnuLayerExportShapeLatLong_Click);
            // 
            // mnuLayerExportShapeEastNorth
            // 
            this.mnuLayerExportShapeEastNorth.Name = "mnuLayerExportShapeEastNorth";
            this.mnuLayerExportShapeEastNorth.Size = new System.Drawing.Size(242, 22);
            this.mnuLayerExportShapeEastNorth.Text = "Easting / Northing";
            this.mnuLayerExportShapeEastNorth.Click += new System.EventHandler(this.mnuLayerExportShapeEastNorth_Click);
            // 
            // mnuLayerExportGPX
            // 
            this.mnuLayerExportGPX.MergeIndex = 1;
            this.mnuLayerExportGPX.Name = "mnuLayerExportGPX";
            this.mnuLayerExportGPX.Size = new System.Drawing.Size(227, 22);
            this.mnuLayerExportGPX.Text = "Export To GPX...";
            this.mnuLayerExportGPX.Click += new System.EventHandler(this.mnuLayerExportGPX_Click_1);
            // 
            // mnuLayerExportDXF
            // 
            this.mnuLayerExportDXF.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuLayerExportDXFLat,
            this.mnuLayerExportDXFEast,
            this.menuLayerExportZeroedEN});
            this.mnuLayerExportDXF.MergeIndex = 2;
            this.mnuLayerExportDXF.Name = "mnuLayerExportDXF";
            this.mnuLayerExportDXF.Size = new System.Drawing.Size(227, 22);
            this.mnuLayerExportDXF.Text = "Export To DXF...";
            // 
            // mnuLayerExportDXFLat
            // 
            this.mnuLayerExportDXFLat.MergeIndex = 0;
            this.mnuLayerExportDXFLat.Name = "mnuLayerExportDXFLat";
            this.mnuLayerExportDXFLat.Size = new System.Drawing.Size(205, 22);
            this.mnuLayerExportDXFLat.Text = "Latitude/Longtitude";
            this.mnuLayerExportDXFLat.Click += new System.EventHandler(this.mnuLayerExportDXFLat_Click);
            // 
            // mnuLayerExportDXFEast
            // 
            this.mnuLayerExportDXFEast.MergeIndex = 1;
            this.mnuLayerExportDXFEast.Name = "mnuLayerExportDXFEast";
            this.mnuLayerExportDXFEast.Size = new System.Drawing.Size(205, 22);
            this.mnuLayerExportDXFEast.Text = "Easting/Northing";
            this.mnuLayerExportDXFEast.Click += new System.EventHandler(this.mnuLayerExportDXFEast_Click);
            // 
            // menuLayerExportZeroedEN
            // 
            this.menuLayerExportZeroedEN.MergeIndex = 2;
            this.menuLayerExportZeroedEN.Name = "menuLayerExportZeroedEN";
            this.menuLayerExportZeroedEN.Size = new System.Drawing.Size(205, 22);
            this.menuLayerExportZeroedEN.Text = "Zeroed Easting/Northing";
            this.menuLayerExportZeroedEN.Click += new System.EventHandler(this.menuLayerExportZeroedEN_Click);
            // 
            // mnuLayerExportTSC1
            // 
            this.mnuLayerExportTSC1.DropDownItems.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.mnuLayerExportTSC1EN,
            this.mnuLayerExportTSC1LatLon});
            this.mnuLayerExportTSC1.MergeIndex = 3;
            this.mnuLayerExportTSC1.Name = "mnuLayerExportTSC1";
            this.mnuLayerExportTSC1.Size = new System.Drawing.Size(227, 22);
            this.mnuLayerExportTSC1.Text = "Export To TSC1...";
            this.mnuLayerExportTSC1.Click += new System.EventHandler(this.mnuLayerExportTSC1_Click);
            // 
            // mnuLayerExportTSC1EN
            // 
            this.mnuLayerExportTSC1EN.Name = "mnuLayerExportTSC1EN";
            this.mnuLayerExportTSC1EN.Size = new System.Drawing.Size(182, 22);
            this.mnuLayerExportTSC1EN.Text = "Easting / Northing";
            this.mnuLayerExportTSC1EN.Click += new System.EventHandler(this.mnuLayerExportTSC1EN_Click);
            // 
            // mnuLayerExportTSC1LatLon
            // 
            this.mnuLayerExportTSC1LatLon.Name = "mnuLayerExportTSC1LatLon";
            this.mnuLayerExportTSC1LatLon.Size = new System.Drawing.Size(182, 22);
            this.mnuLayerExportTSC1LatLon.Text = "Latitude / Longitude";
            this.mnuLayerExportTSC1LatLon.Click += new System.EventHandler(this.mnuLayerExportTSC1LatLon_Click);
            // 
            // mnuLayerExportGEDirect
            // 
            this.mnuLayerExportGEDirect.Name = "mnuLayerExportGEDirect";
            this.mnuLayerExportGEDirect.Size = new System.Drawing.Size(227, 22);
            this.mnuLayerExportGEDirect.Text = "Export to Google Earth (KML)";
            this.mnuLayerExportGEDirect.Click += new System.EventHandler(this.mnuLayerExportGEDirect_Click);
            // 
            // mnuLayerExportTrimbleGuid
            // 
            this.mnuLayerExportTrimbleGuid.Name = "mnuLayerExportTrimbleGuid";
            this.mnuLayerExportTrimbleGuid.Size = new System.Drawing.Size(227, 22);
            this.mnuLayerExportTrimbleGuid.Text = "Export to Trimble Guidance";
            this.mnuLayerExportTrimbleGuid.Click += new System.EventHandler(this.mnuLayerExportTrimbleGuid_Click);
            // 
            // mnuLayerSendToGPS
            // 
            this.mnuLayerSendToGPS.Name = "mnuLayerSendToGPS";
            this.mnuLayerSendToGPS.Size = new System.Drawing.Size(241, 22);
            this.mnuLayerSendToGPS.Text = "Send To GPS...";
            this.mnuLayerSendToGPS.Click += new System.EventHandler(this.mnuLayerSendToGPS_Click);
            // 
            // mnuLayerViewGoogleEarth
            // 
            this.mnuLayerViewGoogleEarth.Name = "mnuLayerViewGoogleEarth";
            this.mnuLayerViewGoogleEarth.Size = new System.Drawing.Size(241, 22);
            this.mnuLayerViewGoogleEarth.Text = "View in Google Earth";
            this.mnuLayerViewGoogleEarth.Click += new System.EventHandler(this.mnuLayerViewGoogleEarth_Click);
            // 
            // toolStripSeparator2
            // 
            this.toolStripSeparator2.MergeIndex = 7;
            this.toolStripSeparator2.Name = "toolStripSeparator2";
            this.toolStripSeparator2.Size = new System.Drawing.Size(238, 6);
            // 
            // mnuLayerMoveLayer
            // 
            this.mnuLayerMoveLayer.MergeIndex = 9;
            this.mnuLayerMoveLayer.Name = "mnuLayerMoveLayer";
            this.mnuLayerMoveLayer.Size = new System.Drawing.Size(241, 22);
            this.mnuLayerMoveLayer.Text = "Move entire Layer";
            this.mnuLayerMoveLayer.Click += new System.EventHandler(this.mnuLayerMoveLayer_Click);
            // 
            // mnuLayerMerge
            // 
            this.mnuLayerMerge.MergeIndex = 10;
            this.mnuLayerMerge.Name = "mnuLayerMerge";
            this.mnuLayerMerge.Size = new System.Drawing.Size(241, 22);
            this.mnuLayerMerge.Text = "Merge layers into this";
            this.mnuLayerMerge.Click += new System.EventHandler(this.mnuLayerMerge_Click);
            // 
            // menuItem6
            // 
            this.menuItem6.MergeIndex = 11;
            this.menuItem6.Name = "menuItem6";
            this.menuItem6.Size = new System.Drawing.Size(238, 6);
            // 
            // layerDelete
            // 
            this.layerDelete.MergeIndex = 12;
            this.layerDelete.Name = "layerDelete";
            this.layerDelete.Size = new System.Drawing.Size(241, 22);
            this.layerDelete.Text = "Delete";
            this.layerDelete.Click += new System.EventHandler(this.layerDelete_Click);
            // 
            // mnuLayerCalculate3D
            // 
            this.mnuLayerCalculate3D.MergeIndex = 13;
            this.mnuLayerCalculate3D.Name = "mnuLayerCalculate3D";
            this.mnuLayerCalculate3D.Size = new System.Drawing.Size(241, 22);
            this.mnuLayerCalculate3D.Text = "Calculate 3D areas";
            this.mnuLayerCalculate3D.Click += new System.EventHandler(this.mnuLayerCalculate3D_Click);
            // 
            // mnuLayerCreate3Dheightmap
            // 
            this.mnuLayerCreate3Dheightmap.MergeIndex = 14;
            this.mnuLayerCreate3Dheightmap.Name = "mnuLayerCreate3Dheightmap";
            this.mnuLayerCreate3Dheightmap.Size = new System.Drawing.Size(241, 22);
            this.mnuLayerCreate3Dheightmap.Text = "Create 3D heightmap";
            this.mnuLayerCreate3Dheightmap.Click += new System.EventHandler(this.mnuLayerCreate3Dheightmap_Click);
            // 
            // mnuLayercalculateCornerArmGuidance
            // 
            this.mnuLayercalculateCornerArmGuidance.Name = "mnuLayercalculateCornerArmGuidance";
            this.mnuLayercalculateCornerArmGuidance.Size = new System.Drawing.Size(241, 22);
            this.mnuLayercalculateCornerArmGuidance.Text = "Calculate Corner Arm Guidance";
            this.mnuLayercalculateCornerArmGuidance.Visible = false;
            this.mnuLayercalculateCornerArmGuidance.Click += new System.EventHandler(this.mnuLayercalculateCornerArmGuidance_Click);
            // 
            // mnuLayerSimulateZGuidanceToolStripMenuItem
            // 
            this.mnuLayerSimulateZGuidanceToolStripMenuItem.Name = "mnuLayerSimulateZGuidanceToolStripMenuItem";
            this.mnuLayerSimulateZGuidanceToolStripMenuItem.Size = new System.Drawing.Size(241, 22);
            this.mnuLayerSimulateZGuidanceToolStripMenuItem.Text = "Simulate Z Guidance";
            this.mnuLayerSimulateZGuidanceToolStripMenuItem.Visible = false;
            this.mnuLayerSimulateZGuidanceToolStripMenuItem.Click += new System.EventHandler(this.mnuLayerSimulateZGuidanceToolStripMenuItem_Click);
            // 
            // pnlLeft
            // 
            this.pnlLeft.Controls.Add(this.pnlLeftTop);
            this.pnlLeft.Controls.Add(this.pnlLeftBot);
            this.pnlLeft.Dock = System.Windows.Forms.DockStyle.Left;
            this.pnlLeft.Location = new System.Drawing.Point(0, 0);
            this.pnlLeft.Name = "pnlLeft";
            this.pnlLeft.Size = new System.Drawing.Size(300, 473);
            this.pnlLeft.TabIndex = 13;
            // 
            // pnlLeftTop
            // 
            this.pnlLeftTop.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlLeftTop.Controls.Add(this.propertyGrid1);
            this.pnlLeftTop.Controls.Add(this.splitter1);
            this.pnlLeftTop.Controls.Add(this.layers);
            this.pnlLeftTop.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlLeftTop.Location = new System.Drawing.Point(0, 0);
            this.pnlLeftTop.Name = "pnlLeftTop";
            this.pnlLeftTop.Size = new System.Drawing.Size(300, 433);
            this.pnlLeftTop.TabIndex = 22;
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.propertyGrid1.LineColor = System.Drawing.SystemColors.ControlDark;
            this.propertyGrid1.Location = new System.Drawing.Point(0, 310);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.PropertySort = System.Windows.Forms.PropertySort.Categorized;
            this.propertyGrid1.Size = new System.Drawing.Size(300, 123);
            this.propertyGrid1.TabIndex = 20;
            this.propertyGrid1.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid1_PropertyValueChanged);
            // 
            // splitter1
            // 
            this.splitter1.Dock = System.Windows.Forms.DockStyle.Top;
            this.splitter1.Location = new System.Drawing.Point(0, 307);
            this.splitter1.Name = "splitter1";
            this.splitter1.Size = new System.Drawing.Size(300, 3);
            this.splitter1.TabIndex = 19;
            this.splitter1.TabStop = false;
            // 
            // layers
            // 
            this.layers.AllowDrop = true;
            this.layers.BackColor = System.Drawing.SystemColors.Window;
            this.layers.ContextMenuStrip = this.layerMenu;
            this.layers.Cursor = System.Windows.Forms.Cursors.Default;
            this.layers.Dock = System.Windows.Forms.DockStyle.Top;
            this.layers.DragDropMarkColor = System.Drawing.Color.Black;
            this.layers.LineColor = System.Drawing.SystemColors.ControlDark;
            this.layers.Location = new System.Drawing.Point(0, 0);
            this.layers.Model = null;
            this.layers.Name = "layers";
            this.layers.NodeControls.Add(this.nodeCheckBox1);
            this.layers.NodeControls.Add(this.nodeStateIcon1);
            this.layers.NodeControls.Add(this.nodeTextBox1);
            this.layers.SelectedNode = null;
            this.layers.Size = new System.Drawing.Size(300, 307);
            this.layers.TabIndex = 18;
            this.layers.Text = "layers";
            this.layers.ItemDrag += new System.Windows.Forms.ItemDragEventHandler(this.layers_ItemDrag);
            this.layers.SelectionChanged += new System.EventHandler(this.layers_SelectionChanged);
            this.layers.DragDrop += new System.Windows.Forms.DragEventHandler(this.layers_DragDrop);
            this.layers.DragEnter += new System.Windows.Forms.DragEventHandler(this.layers_DragEnter);
            this.layers.DragOver += new System.Windows.Forms.DragEventHandler(this.layers_DragOver);
            this.layers.KeyUp += new System.Windows.Forms.KeyEventHandler(this.layers_KeyUp);
            this.layers.Leave += new System.EventHandler(this.layers_Leave);
            this.layers.MouseDoubleClick += new System.Windows.Forms.MouseEventHandler(this.layers_MouseDoubleClick);
            this.layers.MouseDown += new System.Windows.Forms.MouseEventHandler(this.layers_MouseDown);
            this.layers.MouseUp += new System.Windows.Forms.MouseEventHandler(this.layers_MouseUp);
            this.layers.Resize += new System.EventHandler(this.layers_Resize);
            // 
            // nodeCheckBox1
            // 
            this.nodeCheckBox1.DataPropertyName = "Checked";
            // 
            // nodeStateIcon1
            // 
            this.nodeStateIcon1.DataPropertyName = "Icon";
            // 
            // nodeTextBox1
            // 
            this.nodeTextBox1.DataPropertyName = "Text";
            this.nodeTextBox1.EditEnabled = true;
            // 
            // pnlLeftBot
            // 
            this.pnlLeftBot.AutoSize = true;
            this.pnlLeftBot.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlLeftBot.Controls.Add(this.pbSmallAd);
            this.pnlLeftBot.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlLeftBot.Location = new System.Drawing.Point(0, 433);
            this.pnlLeftBot.Name = "pnlLeftBot";
            this.pnlLeftBot.Size = new System.Drawing.Size(300, 40);
            this.pnlLeftBot.TabIndex = 21;
            // 
            // pbSmallAd
            // 
            this.pbSmallAd.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbSmallAd.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pbSmallAd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pbSmallAd.Location = new System.Drawing.Point(0, 0);
            this.pbSmallAd.Name = "pbSmallAd";
            this.pbSmallAd.Size = new System.Drawing.Size(300, 40);
            this.pbSmallAd.SizeMode = System.Windows.Forms.PictureBoxSizeMode.AutoSize;
            this.pbSmallAd.TabIndex = 0;
            this.pbSmallAd.TabStop = false;
            this.pbSmallAd.Click += new System.EventHandler(this.pbSmallAd_Click);
            // 
            // printPreviewDialog
            // 
            this.printPreviewDialog.AutoScrollMargin = new System.Drawing.Size(0, 0);
            this.printPreviewDialog.AutoScrollMinSize = new System.Drawing.Size(0, 0);
            this.printPreviewDialog.ClientSize = new System.Drawing.Size(396, 296);
            this.printPreviewDialog.Document = this.printDocument;
            this.printPreviewDialog.Enabled = true;
            this.printPreviewDialog.Icon = ((System.Drawing.Icon)(resources.GetObject("printPreviewDialog.Icon")));
            this.printPreviewDialog.Name = "printPreviewDialog";
            this.printPreviewDialog.Visible = false;
            // 
            // printDocument
            // 
            this.printDocument.PrintPage += new System.Drawing.Printing.PrintPageEventHandler(this.printDocument_PrintPage);
            // 
            // printDialog
            // 
            this.printDialog.Document = this.printDocument;
            // 
            // adTimer
            // 
            this.adTimer.Enabled = true;
            this.adTimer.Interval = 2000;
            this.adTimer.Tick += new System.EventHandler(this.timer1_Tick);
            // 
            // buttonYes
            // 
            this.buttonYes.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonYes.Image = ((System.Drawing.Image)(resources.GetObject("buttonYes.Image")));
            this.buttonYes.Location = new System.Drawing.Point(853, 3);
            this.buttonYes.Name = "buttonYes";
            this.buttonYes.Size = new System.Drawing.Size(52, 52);
            this.buttonYes.TabIndex = 18;
            this.buttonYes.Visible = false;
            this.buttonYes.Click += new System.EventHandler(this.buttonYes_Click_1);
            // 
            // buttonNo
            // 
            this.buttonNo.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonNo.Image = ((System.Drawing.Image)(resources.GetObject("buttonNo.Image")));
            this.buttonNo.Location = new System.Drawing.Point(906, 3);
            this.buttonNo.Name = "buttonNo";
            this.buttonNo.Size = new System.Drawing.Size(52, 52);
            this.buttonNo.TabIndex = 19;
            this.buttonNo.Visible = false;
            this.buttonNo.Click += new System.EventHandler(this.buttonNo_Click_1);
            // 
            // dlgPageSetup
            // 
            this.dlgPageSetup.Document = this.printDocument;
            // 
            // pnlRender
            // 
            this.pnlRender.AllowDrop = true;
            this.pnlRender.AutoSize = true;
            this.pnlRender.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pnlRender.Controls.Add(this.pbMainAd);
            this.pnlRender.Controls.Add(this.btnPolygonArc);
            this.pnlRender.Controls.Add(this.btnParallelMultiple);
            this.pnlRender.Controls.Add(this.buttonParallel);
            this.pnlRender.Controls.Add(this.buttonYes);
            this.pnlRender.Controls.Add(this.buttonNo);
            this.pnlRender.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlRender.Location = new System.Drawing.Point(0, 0);
            this.pnlRender.Name = "pnlRender";
            this.pnlRender.Size = new System.Drawing.Size(962, 473);
            this.pnlRender.TabIndex = 18;
            this.pnlRender.DragDrop += new System.Windows.Forms.DragEventHandler(this.panel1_DragDrop);
            this.pnlRender.DragEnter += new System.Windows.Forms.DragEventHandler(this.panel1_DragEnter);
            this.pnlRender.MouseDown += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseDown);
            this.pnlRender.MouseLeave += new System.EventHandler(this.panel1_MouseLeave);
            this.pnlRender.MouseMove += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseMove);
            this.pnlRender.MouseUp += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseUp);
            this.pnlRender.MouseWheel += new System.Windows.Forms.MouseEventHandler(this.panel1_MouseWheel);
            this.pnlRender.Resize += new System.EventHandler(this.panel1_Resize);
            // 
            // pbMainAd
            // 
            this.pbMainAd.BackColor = System.Drawing.Color.White;
            this.pbMainAd.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.pbMainAd.Cursor = System.Windows.Forms.Cursors.Hand;
            this.pbMainAd.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pbMainAd.Location = new System.Drawing.Point(0, 0);
            this.pbMainAd.Name = "pbMainAd";
            this.pbMainAd.Size = new System.Drawing.Size(962, 473);
            this.pbMainAd.SizeMode = System.Windows.Forms.PictureBoxSizeMode.CenterImage;
            this.pbMainAd.TabIndex = 23;
            this.pbMainAd.TabStop = false;
            this.pbMainAd.Visible = false;
            this.pbMainAd.Click += new System.EventHandler(this.pbMainAd_Click);
            // 
            // btnPolygonArc
            // 
            this.btnPolygonArc.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnPolygonArc.BackColor = System.Drawing.SystemColors.Control;
            this.btnPolygonArc.ForeColor = System.Drawing.SystemColors.ActiveBorder;
            this.btnPolygonArc.Image = ((System.Drawing.Image)(resources.GetObject("btnPolygonArc.Image")));
            this.btnPolygonArc.Location = new System.Drawing.Point(786, 3);
            this.btnPolygonArc.Name = "btnPolygonArc";
            this.btnPolygonArc.Size = new System.Drawing.Size(52, 52);
            this.btnPolygonArc.TabIndex = 22;
            this.btnPolygonArc.UseVisualStyleBackColor = false;
            this.btnPolygonArc.Visible = false;
            this.btnPolygonArc.Click += new System.EventHandler(this.btnPolygonArc_Click);
            // 
            // btnParallelMultiple
            // 
            this.btnParallelMultiple.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.btnParallelMultiple.BackColor = System.Drawing.SystemColors.Control;
            this.btnParallelMultiple.ForeColor = System.Drawing.SystemColors.ActiveBorder;
            this.btnParallelMultiple.Image = ((System.Drawing.Image)(resources.GetObject("btnParallelMultiple.Image")));
            this.btnParallelMultiple.Location = new System.Drawing.Point(732, 3);
            this.btnParallelMultiple.Name = "btnParallelMultiple";
            this.btnParallelMultiple.Size = new System.Drawing.Size(52, 52);
            this.btnParallelMultiple.TabIndex = 21;
            this.btnParallelMultiple.UseVisualStyleBackColor = false;
            this.btnParallelMultiple.Visible = false;
            this.btnParallelMultiple.Click += new System.EventHandler(this.btnParallelMultiple_Click);
            // 
            // buttonParallel
            // 
            this.buttonParallel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.buttonParallel.BackColor = System.Drawing.SystemColors.Control;
            this.buttonParallel.ForeColor = System.Drawing.SystemColors.ActiveBorder;
            this.buttonParallel.Image = ((System.Drawing.Image)(resources.GetObject("buttonParallel.Image")));
            this.buttonParallel.Location = new System.Drawing.Point(786, 3);
            this.buttonParallel.Name = "buttonParallel";
            this.buttonParallel.Size = new System.Drawing.Size(52, 52);
            this.buttonParallel.TabIndex = 20;
            this.buttonParallel.UseVisualStyleBackColor = false;
            this.buttonParallel.Visible = false;
            this.buttonParallel.Click += new System.EventHandler(this.buttonParallel_Click);
            // 
            // toolstripMain
            // 
            this.toolstripMain.BackColor = System.Drawing.SystemColors.Control;
            this.toolstripMain.Dock = System.Windows.Forms.DockStyle.None;
            this.toolstripMain.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolstripMain.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsNew,
            this.tsOpen,
            this.tsSave,
            this.tsImport,
            this.toolStripButton19,
            this.tsSeperatorMain,
            this.toolStripLabel6,
            this.tsEditMode,
            this.tsVRIMode,
            this.tsSectionalMode,
            this.tsPrintMode,
            this.toolStripButton2});
            this.toolstripMain.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolstripMain.Location = new System.Drawing.Point(3, 0);
            this.toolstripMain.Name = "toolstripMain";
            this.toolstripMain.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolstripMain.Size = new System.Drawing.Size(406, 60);
            this.toolstripMain.TabIndex = 21;
            this.toolstripMain.Text = "tstripMain";
            // 
            // tsOpen
            // 
            this.tsOpen.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsOpen.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsOpen.Image = ((System.Drawing.Image)(resources.GetObject("tsOpen.Image")));
            this.tsOpen.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsOpen.Name = "tsOpen";
            this.tsOpen.Size = new System.Drawing.Size(42, 57);
            this.tsOpen.Text = "Open";
            this.tsOpen.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsOpen.ToolTipText = "Open an existing map";
            this.tsOpen.Click += new System.EventHandler(this.tsOpen_Click);
            // 
            // tsSave
            // 
            this.tsSave.Enabled = false;
            this.tsSave.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsSave.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsSave.Image = ((System.Drawing.Image)(resources.GetObject("tsSave.Image")));
            this.tsSave.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsSave.Name = "tsSave";
            this.tsSave.Size = new System.Drawing.Size(40, 57);
            this.tsSave.Text = "Save";
            this.tsSave.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsSave.ToolTipText = "Save the current map";
            this.tsSave.Click += new System.EventHandler(this.tsSave_Click);
            // 
            // tsImport
            // 
            this.tsImport.Enabled = false;
            this.tsImport.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsImport.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsImport.Image = ((System.Drawing.Image)(resources.GetObject("tsImport.Image")));
            this.tsImport.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsImport.Name = "tsImport";
            this.tsImport.Size = new System.Drawing.Size(50, 57);
            this.tsImport.Text = "Import";
            this.tsImport.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsImport.ToolTipText = "Import files into your map";
            this.tsImport.Click += new System.EventHandler(this.tsImport_Click);
            // 
            // toolStripButton19
            // 
            this.toolStripButton19.AutoSize = false;
            this.toolStripButton19.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.None;
            this.toolStripButton19.Enabled = false;
            this.toolStripButton19.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripButton19.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton19.Name = "toolStripButton19";
            this.toolStripButton19.Size = new System.Drawing.Size(15, 38);
            this.toolStripButton19.Text = "toolStripButton2";
            // 
            // tsSeperatorMain
            // 
            this.tsSeperatorMain.AutoSize = false;
            this.tsSeperatorMain.Name = "tsSeperatorMain";
            this.tsSeperatorMain.Size = new System.Drawing.Size(6, 60);
            // 
            // toolStripLabel6
            // 
            this.toolStripLabel6.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripLabel6.ForeColor = System.Drawing.SystemColors.ControlText;
            this.toolStripLabel6.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
            this.toolStripLabel6.Name = "toolStripLabel6";
            this.toolStripLabel6.Size = new System.Drawing.Size(13, 57);
            this.toolStripLabel6.Text = "Mode";
            this.toolStripLabel6.TextDirection = System.Windows.Forms.ToolStripTextDirection.Vertical270;
            // 
            // tsEditMode
            // 
            this.tsEditMode.Checked = true;
            this.tsEditMode.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsEditMode.Enabled = false;
            this.tsEditMode.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsEditMode.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsEditMode.Image = ((System.Drawing.Image)(resources.GetObject("tsEditMode.Image")));
            this.tsEditMode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsEditMode.Name = "tsEditMode";
            this.tsEditMode.Size = new System.Drawing.Size(33, 57);
            this.tsEditMode.Text = "Edit";
            this.tsEditMode.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsEditMode.ToolTipText = "Edit Mode - for modifying your map";
            this.tsEditMode.Click += new System.EventHandler(this.tsEdit_Click);
            // 
            // tsVRIMode
            // 
            this.tsVRIMode.Enabled = false;
            this.tsVRIMode.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsVRIMode.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsVRIMode.Image = ((System.Drawing.Image)(resources.GetObject("tsVRIMode.Image")));
            this.tsVRIMode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsVRIMode.Name = "tsVRIMode";
            this.tsVRIMode.Size = new System.Drawing.Size(32, 57);
            this.tsVRIMode.Text = "VRI";
            this.tsVRIMode.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsVRIMode.ToolTipText = "VRI Mode - used to set rates and generate plans";
            this.tsVRIMode.Click += new System.EventHandler(this.tsVRIMode_Click);
            // 
            // tsSectionalMode
            // 
            this.tsSectionalMode.Enabled = false;
            this.tsSectionalMode.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsSectionalMode.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsSectionalMode.Image = ((System.Drawing.Image)(resources.GetObject("tsSectionalMode.Image")));
            this.tsSectionalMode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsSectionalMode.Name = "tsSectionalMode";
            this.tsSectionalMode.Size = new System.Drawing.Size(64, 57);
            this.tsSectionalMode.Text = "Sectional";
            this.tsSectionalMode.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsSectionalMode.ToolTipText = "VRI Mode - used to set rates and generate plans";
            this.tsSectionalMode.Click += new System.EventHandler(this.tsSectionalMode_Click);
            // 
            // tsPrintMode
            // 
            this.tsPrintMode.Enabled = false;
            this.tsPrintMode.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsPrintMode.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsPrintMode.Image = ((System.Drawing.Image)(resources.GetObject("tsPrintMode.Image")));
            this.tsPrintMode.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsPrintMode.Name = "tsPrintMode";
            this.tsPrintMode.Size = new System.Drawing.Size(38, 57);
            this.tsPrintMode.Text = "Print";
            this.tsPrintMode.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsPrintMode.ToolTipText = "Print Mode - used to visualise the print output";
            this.tsPrintMode.Click += new System.EventHandler(this.tsPrint_Click);
            // 
            // toolStripButton2
            // 
            this.toolStripButton2.AutoSize = false;
            this.toolStripButton2.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.None;
            this.toolStripButton2.Enabled = false;
            this.toolStripButton2.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripButton2.Image = ((System.Drawing.Image)(resources.GetObject("toolStripButton2.Image")));
            this.toolStripButton2.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.toolStripButton2.Name = "toolStripButton2";
            this.toolStripButton2.Size = new System.Drawing.Size(15, 38);
            this.toolStripButton2.Text = "toolStripButton2";
            // 
            // toolstripVRI
            // 
            this.toolstripVRI.BackColor = System.Drawing.SystemColors.Control;
            this.toolstripVRI.Dock = System.Windows.Forms.DockStyle.None;
            this.toolstripVRI.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolstripVRI.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsSeperatorVRI,
            this.toolStripLabel5,
            this.tsVRIpaddockRates,
            this.tsVRIRateTable,
            this.tsVRIcalcApplication,
            this.tsVRIviewStatus,
            this.tsVRIsetLateralBase,
            this.tsVRISendSectionalFieldNET});
            this.toolstripVRI.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolstripVRI.Location = new System.Drawing.Point(962, 0);
            this.toolstripVRI.Name = "toolstripVRI";
            this.toolstripVRI.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolstripVRI.Size = new System.Drawing.Size(303, 60);
            this.toolstripVRI.TabIndex = 22;
            this.toolstripVRI.Text = "tsVRI";
            // 
            // tsSeperatorVRI
            // 
            this.tsSeperatorVRI.AutoSize = false;
            this.tsSeperatorVRI.Name = "tsSeperatorVRI";
            this.tsSeperatorVRI.Size = new System.Drawing.Size(6, 60);
            // 
            // toolStripLabel5
            // 
            this.toolStripLabel5.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripLabel5.ForeColor = System.Drawing.SystemColors.ControlText;
            this.toolStripLabel5.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
            this.toolStripLabel5.Name = "toolStripLabel5";
            this.toolStripLabel5.Size = new System.Drawing.Size(13, 57);
            this.toolStripLabel5.Text = "VRI";
            this.toolStripLabel5.TextDirection = System.Windows.Forms.ToolStripTextDirection.Vertical270;
            this.toolStripLabel5.Visible = false;
            // 
            // tsVRIpaddockRates
            // 
            this.tsVRIpaddockRates.Enabled = false;
            this.tsVRIpaddockRates.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsVRIpaddockRates.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsVRIpaddockRates.Image = ((System.Drawing.Image)(resources.GetObject("tsVRIpaddockRates.Image")));
            this.tsVRIpaddockRates.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsVRIpaddockRates.Name = "tsVRIpaddockRates";
            this.tsVRIpaddockRates.Size = new System.Drawing.Size(81, 57);
            this.tsVRIpaddockRates.Text = "Define rates";
            this.tsVRIpaddockRates.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsVRIpaddockRates.ToolTipText = "Define VRI application depths";
            this.tsVRIpaddockRates.Click += new System.EventHandler(this.tsVRIpaddockRates_Click);
            // 
            // tsVRIRateTable
            // 
            this.tsVRIRateTable.Enabled = false;
            this.tsVRIRateTable.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsVRIRateTable.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsVRIRateTable.Image = ((System.Drawing.Image)(resources.GetObject("tsVRIRateTable.Image")));
            this.tsVRIRateTable.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsVRIRateTable.Name = "tsVRIRateTable";
            this.tsVRIRateTable.Size = new System.Drawing.Size(74, 57);
            this.tsVRIRateTable.Text = "Rate Table";
            this.tsVRIRateTable.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsVRIRateTable.ToolTipText = "Define application depths in a table format";
            this.tsVRIRateTable.Click += new System.EventHandler(this.tsVRIRateTable_Click);
            // 
            // tsVRIcalcApplication
            // 
            this.tsVRIcalcApplication.Enabled = false;
            this.tsVRIcalcApplication.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsVRIcalcApplication.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsVRIcalcApplication.Image = ((System.Drawing.Image)(resources.GetObject("tsVRIcalcApplication.Image")));
            this.tsVRIcalcApplication.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsVRIcalcApplication.Name = "tsVRIcalcApplication";
            this.tsVRIcalcApplication.Size = new System.Drawing.Size(119, 57);
            this.tsVRIcalcApplication.Text = "Calculate + Upload";
            this.tsVRIcalcApplication.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsVRIcalcApplication.ToolTipText = "Generate VRI plans";
            this.tsVRIcalcApplication.Click += new System.EventHandler(this.tsVRIcalcApplication_Click);
            // 
            // tsVRIviewStatus
            // 
            this.tsVRIviewStatus.Enabled = false;
            this.tsVRIviewStatus.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsVRIviewStatus.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsVRIviewStatus.Image = ((System.Drawing.Image)(resources.GetObject("tsVRIviewStatus.Image")));
            this.tsVRIviewStatus.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsVRIviewStatus.Name = "tsVRIviewStatus";
            this.tsVRIviewStatus.Size = new System.Drawing.Size(80, 57);
            this.tsVRIviewStatus.Text = "View Status";
            this.tsVRIviewStatus.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsVRIviewStatus.ToolTipText = "View current status";
            this.tsVRIviewStatus.Click += new System.EventHandler(this.tsVRIviewStatus_Click);
            // 
            // tsVRIsetLateralBase
            // 
            this.tsVRIsetLateralBase.Enabled = false;
            this.tsVRIsetLateralBase.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsVRIsetLateralBase.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsVRIsetLateralBase.Image = ((System.Drawing.Image)(resources.GetObject("tsVRIsetLateralBase.Image")));
            this.tsVRIsetLateralBase.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsVRIsetLateralBase.Name = "tsVRIsetLateralBase";
            this.tsVRIsetLateralBase.Size = new System.Drawing.Size(105, 57);
            this.tsVRIsetLateralBase.Text = "Set Lateral Base";
            this.tsVRIsetLateralBase.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsVRIsetLateralBase.Click += new System.EventHandler(this.tsVRIsetLateralBase_Click);
            // 
            // tsVRISendSectionalFieldNET
            // 
            this.tsVRISendSectionalFieldNET.Enabled = false;
            this.tsVRISendSectionalFieldNET.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsVRISendSectionalFieldNET.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsVRISendSectionalFieldNET.Image = ((System.Drawing.Image)(resources.GetObject("tsVRISendSectionalFieldNET.Image")));
            this.tsVRISendSectionalFieldNET.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsVRISendSectionalFieldNET.ImageTransparentColor = System.Drawing.Color.White;
            this.tsVRISendSectionalFieldNET.Name = "tsVRISendSectionalFieldNET";
            this.tsVRISendSectionalFieldNET.Size = new System.Drawing.Size(114, 57);
            this.tsVRISendSectionalFieldNET.Text = "Send To FieldNET";
            this.tsVRISendSectionalFieldNET.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsVRISendSectionalFieldNET.ToolTipText = "Send individual features to a different layer";
            this.tsVRISendSectionalFieldNET.Click += new System.EventHandler(this.tsVRISendSectionalFieldNET_Click);
            // 
            // pnlMainGroup
            // 
            this.pnlMainGroup.Controls.Add(this.panel1);
            this.pnlMainGroup.Controls.Add(this.splitter3);
            this.pnlMainGroup.Controls.Add(this.pnlLeft);
            this.pnlMainGroup.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pnlMainGroup.Location = new System.Drawing.Point(0, 84);
            this.pnlMainGroup.Name = "pnlMainGroup";
            this.pnlMainGroup.Size = new System.Drawing.Size(1265, 473);
            this.pnlMainGroup.TabIndex = 23;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.pnlRender);
            this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panel1.Location = new System.Drawing.Point(303, 0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new System.Drawing.Size(962, 473);
            this.panel1.TabIndex = 22;
            // 
            // splitter3
            // 
            this.splitter3.Location = new System.Drawing.Point(300, 0);
            this.splitter3.Name = "splitter3";
            this.splitter3.Size = new System.Drawing.Size(3, 473);
            this.splitter3.TabIndex = 14;
            this.splitter3.TabStop = false;
            this.splitter3.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this.splitter3_SplitterMoved);
            // 
            // licenseTimer
            // 
            this.licenseTimer.Interval = 20000;
            this.licenseTimer.Tick += new System.EventHandler(this.licenseTimer_Tick);
            // 
            // timer2
            // 
            this.timer2.Tick += new System.EventHandler(this.timer2_Tick);
            // 
            // pnlStatus
            // 
            this.pnlStatus.Controls.Add(this.progressBar);
            this.pnlStatus.Controls.Add(this.statusBar1);
            this.pnlStatus.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.pnlStatus.Location = new System.Drawing.Point(0, 557);
            this.pnlStatus.Name = "pnlStatus";
            this.pnlStatus.Size = new System.Drawing.Size(1265, 24);
            this.pnlStatus.TabIndex = 24;
            // 
            // progressBar
            // 
            this.progressBar.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.progressBar.BackColor = System.Drawing.SystemColors.Window;
            this.progressBar.ForeColor = System.Drawing.SystemColors.HotTrack;
            this.progressBar.Location = new System.Drawing.Point(1002, 2);
            this.progressBar.Name = "progressBar";
            this.progressBar.Size = new System.Drawing.Size(240, 20);
            this.progressBar.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBar.TabIndex = 5;
            this.progressBar.Visible = false;
            // 
            // statusBar1
            // 
            this.statusBar1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.statusBar1.Location = new System.Drawing.Point(0, 0);
            this.statusBar1.Name = "statusBar1";
            this.statusBar1.Size = new System.Drawing.Size(1265, 24);
            this.statusBar1.TabIndex = 6;
            // 
            // toolStripTools
            // 
            this.toolStripTools.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripTools.Dock = System.Windows.Forms.DockStyle.None;
            this.toolStripTools.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.toolStripTools.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.tsSeperatorTools,
            this.toolStripLabel7,
            this.tsZoom,
            this.tsAdd,
            this.tsInsert,
            this.tsMove,
            this.tsDelete,
            this.tsSelect,
            this.tsMeasure,
            this.tsSendLayer,
            this.tsUpload,
            this.tsUndo});
            this.toolStripTools.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.HorizontalStackWithOverflow;
            this.toolStripTools.Location = new System.Drawing.Point(409, 0);
            this.toolStripTools.Name = "toolStripTools";
            this.toolStripTools.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStripTools.Size = new System.Drawing.Size(553, 60);
            this.toolStripTools.TabIndex = 25;
            // 
            // tsSeperatorTools
            // 
            this.tsSeperatorTools.AutoSize = false;
            this.tsSeperatorTools.Name = "tsSeperatorTools";
            this.tsSeperatorTools.Size = new System.Drawing.Size(6, 60);
            // 
            // toolStripLabel7
            // 
            this.toolStripLabel7.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.toolStripLabel7.ForeColor = System.Drawing.SystemColors.ControlText;
            this.toolStripLabel7.Margin = new System.Windows.Forms.Padding(3, 1, 3, 2);
            this.toolStripLabel7.Name = "toolStripLabel7";
            this.toolStripLabel7.Size = new System.Drawing.Size(13, 57);
            this.toolStripLabel7.Text = "Tools";
            this.toolStripLabel7.TextDirection = System.Windows.Forms.ToolStripTextDirection.Vertical270;
            // 
            // tsZoom
            // 
            this.tsZoom.Checked = true;
            this.tsZoom.CheckState = System.Windows.Forms.CheckState.Checked;
            this.tsZoom.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsZoom.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsZoom.Image = ((System.Drawing.Image)(resources.GetObject("tsZoom.Image")));
            this.tsZoom.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsZoom.Name = "tsZoom";
            this.tsZoom.Size = new System.Drawing.Size(44, 57);
            this.tsZoom.Text = "Zoom";
            this.tsZoom.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsZoom.ToolTipText = "Move and zoom around your map";
            this.tsZoom.Click += new System.EventHandler(this.tsZoom_Click);
            // 
            // tsAdd
            // 
            this.tsAdd.Enabled = false;
            this.tsAdd.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsAdd.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsAdd.Image = ((System.Drawing.Image)(resources.GetObject("tsAdd.Image")));
            this.tsAdd.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsAdd.Name = "tsAdd";
            this.tsAdd.Size = new System.Drawing.Size(34, 57);
            this.tsAdd.Text = "Add";
            this.tsAdd.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsAdd.ToolTipText = "Add features to the current layer";
            this.tsAdd.Click += new System.EventHandler(this.tsAdd_Click);
            // 
            // tsInsert
            // 
            this.tsInsert.Enabled = false;
            this.tsInsert.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsInsert.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsInsert.Image = ((System.Drawing.Image)(resources.GetObject("tsInsert.Image")));
            this.tsInsert.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsInsert.Name = "tsInsert";
            this.tsInsert.Size = new System.Drawing.Size(45, 57);
            this.tsInsert.Text = "Insert";
            this.tsInsert.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsInsert.ToolTipText = "Insert new points in existing features";
            this.tsInsert.Click += new System.EventHandler(this.tsInsert_Click);
            // 
            // tsMove
            // 
            this.tsMove.Enabled = false;
            this.tsMove.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsMove.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsMove.Image = ((System.Drawing.Image)(resources.GetObject("tsMove.Image")));
            this.tsMove.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsMove.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsMove.Name = "tsMove";
            this.tsMove.Size = new System.Drawing.Size(42, 57);
            this.tsMove.Text = "Move";
            this.tsMove.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsMove.ToolTipText = "Move features in the current layer";
            this.tsMove.Click += new System.EventHandler(this.tsMove_Click);
            // 
            // tsDelete
            // 
            this.tsDelete.Enabled = false;
            this.tsDelete.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsDelete.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsDelete.Image = ((System.Drawing.Image)(resources.GetObject("tsDelete.Image")));
            this.tsDelete.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsDelete.Name = "tsDelete";
            this.tsDelete.Size = new System.Drawing.Size(48, 57);
            this.tsDelete.Text = "Delete";
            this.tsDelete.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsDelete.ToolTipText = "Delete features in the current layer";
            this.tsDelete.Click += new System.EventHandler(this.tsDelete_Click);
            // 
            // tsSelect
            // 
            this.tsSelect.Enabled = false;
            this.tsSelect.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsSelect.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsSelect.Image = ((System.Drawing.Image)(resources.GetObject("tsSelect.Image")));
            this.tsSelect.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsSelect.Name = "tsSelect";
            this.tsSelect.Size = new System.Drawing.Size(47, 57);
            this.tsSelect.Text = "Select";
            this.tsSelect.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsSelect.ToolTipText = "Select features in the current layer";
            this.tsSelect.Click += new System.EventHandler(this.tsSelect_Click);
            // 
            // tsMeasure
            // 
            this.tsMeasure.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsMeasure.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsMeasure.Image = ((System.Drawing.Image)(resources.GetObject("tsMeasure.Image")));
            this.tsMeasure.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsMeasure.Name = "tsMeasure";
            this.tsMeasure.Size = new System.Drawing.Size(42, 57);
            this.tsMeasure.Text = "Ruler";
            this.tsMeasure.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsMeasure.ToolTipText = "Measure distances and areas";
            this.tsMeasure.Click += new System.EventHandler(this.tsMeasure_Click);
            // 
            // tsSendLayer
            // 
            this.tsSendLayer.Enabled = false;
            this.tsSendLayer.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsSendLayer.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsSendLayer.Image = ((System.Drawing.Image)(resources.GetObject("tsSendLayer.Image")));
            this.tsSendLayer.ImageScaling = System.Windows.Forms.ToolStripItemImageScaling.None;
            this.tsSendLayer.ImageTransparentColor = System.Drawing.Color.White;
            this.tsSendLayer.Name = "tsSendLayer";
            this.tsSendLayer.Size = new System.Drawing.Size(95, 57);
            this.tsSendLayer.Text = "Send To Layer";
            this.tsSendLayer.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsSendLayer.ToolTipText = "Send individual features to a different layer";
            this.tsSendLayer.Click += new System.EventHandler(this.tsSendLayer_Click);
            // 
            // tsUpload
            // 
            this.tsUpload.BackColor = System.Drawing.Color.Transparent;
            this.tsUpload.Enabled = false;
            this.tsUpload.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsUpload.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsUpload.Image = ((System.Drawing.Image)(resources.GetObject("tsUpload.Image")));
            this.tsUpload.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsUpload.Name = "tsUpload";
            this.tsUpload.Size = new System.Drawing.Size(87, 57);
            this.tsUpload.Text = "Send To GPS";
            this.tsUpload.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsUpload.ToolTipText = "Send a location to your GPS";
            this.tsUpload.Click += new System.EventHandler(this.tsUpload_Click);
            // 
            // tsUndo
            // 
            this.tsUndo.Enabled = false;
            this.tsUndo.Font = new System.Drawing.Font("Tahoma", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tsUndo.ForeColor = System.Drawing.SystemColors.ControlText;
            this.tsUndo.Image = ((System.Drawing.Image)(resources.GetObject("tsUndo.Image")));
            this.tsUndo.ImageTransparentColor = System.Drawing.Color.Magenta;
            this.tsUndo.Name = "tsUndo";
            this.tsUndo.Size = new System.Drawing.Size(41, 57);
            this.tsUndo.Text = "Undo";
            this.tsUndo.TextImageRelation = System.Windows.Forms.TextImageRelation.ImageAboveText;
            this.tsUndo.ToolTipText = "Undo your last action";
            this.tsUndo.Click += new System.EventHandler(this.tsUndo_Click);
            // 
            // toolStripPanel1
            // 
            this.toolStripPanel1.BackColor = System.Drawing.SystemColors.Control;
            this.toolStripPanel1.Controls.Add(this.toolstripMain);
            this.toolStripPanel1.Controls.Add(this.toolStripTools);
            this.toolStripPanel1.Controls.Add(this.toolstripVRI);
            this.toolStripPanel1.Dock = System.Windows.Forms.DockStyle.Top;
            this.toolStripPanel1.Location = new System.Drawing.Point(0, 24);
            this.toolStripPanel1.Name = "toolStripPanel1";
            this.toolStripPanel1.Orientation = System.Windows.Forms.Orientation.Horizontal;
            this.toolStripPanel1.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.toolStripPanel1.RowMargin = new System.Windows.Forms.Padding(3, 0, 0, 0);
            this.toolStripPanel1.Size = new System.Drawing.Size(1265, 60);
            // 
            // imageList1
            // 
            this.imageList1.ColorDepth = System.Windows.Forms.ColorDepth.Depth8Bit;
            this.imageList1.ImageSize = new System.Drawing.Size(16, 16);
            this.imageList1.TransparentColor = System.Drawing.Color.Transparent;
            // 
            // ftpProgress1
            // 
            this.ftpProgress1.WorkerReportsProgress = true;
            this.ftpProgress1.WorkerSupportsCancellation = true;
            // 
            // frmMain
            // 
            this.AllowDrop = true;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.AutoSize = true;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.ClientSize = new System.Drawing.Size(1265, 581);
            this.Controls.Add(this.pnlMainGroup);
            this.Controls.Add(this.pnlStatus);
            this.Controls.Add(this.toolStripPanel1);
            this.Controls.Add(this.menu);
            this.ForeColor = System.Drawing.SystemColors.ActiveBorder;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MainMenuStrip = this.menu;
            this.MinimumSize = new System.Drawing.Size(300, 300);
            this.Name = "frmMain";
            this.Text = "FieldMAP";
            this.WindowState = System.Windows.Forms.FormWindowState.Maximized;
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.frmMain_FormClosing);
            this.Load += new System.EventHandler(this.Form1_Load);
            this.Paint += new System.Windows.Forms.PaintEventHandler(this.frmMain_Paint);
            this.Resize += new System.EventHandler(this.Form1_Resize);
            this.menu.ResumeLayout(false);
            this.menu.PerformLayout();
            this.newMenu.ResumeLayout(false);
            this.layerMenu.ResumeLayout(false);
            this.pnlLeft.ResumeLayout(false);
            this.pnlLeft.PerformLayout();
            this.pnlLeftTop.ResumeLayout(false);
            this.pnlLeftBot.ResumeLayout(false);
            this.pnlLeftBot.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.pbSmallAd)).EndInit();
            this.pnlRender.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.pbMainAd)).EndInit();
            this.toolstripMain.ResumeLayout(false);
            this.toolstripMain.PerformLayout();
            this.toolstripVRI.ResumeLayout(false);
            this.toolstripVRI.PerformLayout();
            this.pnlMainGroup.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.pnlStatus.ResumeLayout(false);
            this.toolStripTools.ResumeLayout(false);
            this.toolStripTools.PerformLayout();
            this.toolStripPanel1.ResumeLayout(false);
            this.toolStripPanel1.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
