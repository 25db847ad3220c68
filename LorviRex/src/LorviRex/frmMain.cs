/*
 * Holds the state of the main map window: mouse and button tracking, temporary layers used while
 * drawing, selection indices, an undo list, the current mode, tool and tool status, the DirectX
 * objects and the window's controls. Field initializers run before the constructor body, so the
 * undo list, arc point list, graphics helper, device info, network client and ad getter already
 * exist when InitializeComponent starts. The constructor builds the controls first and then sets
 * their localised text. Dispose releases the component container and then the form itself.
 */
using System.Drawing;
using System.Windows.Forms;
using System.Collections; 
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using System.Threading;

using SocialExplorer.IO.FastDBF;

using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;

using LorviRex.Layers;
using LorviRex.Layers.LayerObjects;


using Waymex.Gps;

using TALVIDEX.VRI; 

using GpsToolsNET;
using TALVIDEX.Common;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.GIS.Objects;


using System.Collections.Generic;
using System.Data.SqlClient;
using System.ComponentModel;

using System.Deployment;


namespace LorviRex
{
	public partial class frmMain : System.Windows.Forms.Form
		
	{
		/// <summary>
		/// Fixed at 50. undoList is an untyped ArrayList with no capacity limit, so the list does
		/// not cap itself at this count.
		/// </summary>
		private const int UNDO_LIMIT = 50;

		/// <summary>
		/// These flags are public, so code outside the form can read and set the mouse and button
		/// state.
		/// </summary>
		public bool mousing;
		/// <summary>
		/// PointF is a struct, so both positions start at (0, 0) and are never null.
		/// </summary>
		public PointF ptLastMousePosit = new PointF();
		public PointF ptCurrentMousePosit = new PointF();
		public bool leftButDown; 
		public bool rightButDown;

		/// <summary>
		/// The three temporary layers start as null; tempPt gets that default even though it has no
		/// initializer.
		/// </summary>
		private PointLayer tempPt;
		private PolygonLayer tempPoly=null;
		private PolylineLayer tempLn=null;
		private BorderLayer printBorder;
		/// <summary>
		/// This is a mutable instance field, not a constant, so its starting value of 2.0 can be
		/// changed at run time.
		/// </summary>
		private double SNAPDIST = 2.0;

		/// <summary>
		/// The selection indices start at -1, which no list index can equal, so they mean no
		/// selection until code assigns them.
		/// </summary>
		public int currentPoint = -1;
		public int currentPoint2 = -1;
		public int currentLine = -1;
		private Polygon lastSelectedPolygon;
		/// <summary>
		/// The list starts empty rather than null, so its entries can be counted or added without a
		/// null check.
		/// </summary>
		public ArrayList undoList = new ArrayList();
		private TALVIDEX.Common.GIS.Objects.Point tempPoint1, tempPoint2; 

		private bool vriMode;
		private bool sectionalMode;
		
		/// <summary>
		/// Starts at 1.0, and printLandscape starts true.
		/// </summary>
		public double printRatio = 1.0;
		
		/// <summary>
		/// Both flags in this single declaration are explicitly set to false.
		/// </summary>
		private bool firstSnapped = false, drawInside = false;

		/// <summary>
		/// These cursors are public and hold null until something assigns them.
		/// </summary>
		public Cursor draw, lineSnap, pointSnap, polySnap;

		public string basePath;

		public LorviRex.Layers.Layer currentLayer = null;
		public Aga.Controls.Tree.TreeNodeAdv currentNode = null;
		public LorviRex.Layers.Layer.SnapData currentSnap;
		public bool printLandscape = true;

		/// <summary>
		/// Each member has an explicit value from 0 to 5. Reordering the members leaves their
		/// numbers unchanged, and stored integers keep mapping to the same mode.
		/// </summary>
		public enum Mode 
		{
			DESIGN=0,
			VIEW=1,
			Edit=2,
			VRI=3,
			Sectional=4,
			Print=5
		}
		public Mode mode = Mode.DESIGN;

		/// <summary>
		/// The members have implicit values from 0 to 18, and both upper-case and mixed-case
		/// spellings exist as separate members. For example, MOVE is 2 and Move is 11, so a
		/// comparison against one never matches the other, and a check must name the exact member
		/// used.
		/// </summary>
		public enum Tool
		{
			ZOOM,
			SELECT,
			MOVE,
			ADD,
			INSERT,
			DELETE,
			MEASURE,
			SHIFT,
			View,
			Add,
			Insert,
			Move,
			Delete,
			Select,
			Measure,
			SendLayer,
			Upload,
			SetPaddockRate,
			SetLateralBase
		}
		/// <summary>
		/// The default tool is SELECT (value 1), not Select (value 13).
		/// </summary>
		public Tool tool = Tool.SELECT;

		/// <summary>
		/// ToolStatus is a separate type from Tool, even though the names MOVE and SHIFT appear in
		/// both. tool and toolStatus therefore cannot be compared with each other directly. The
		/// members have implicit values from 0 to 13.
		/// </summary>
		public enum ToolStatus
		{
			INACTIVE,
			MOVE,
			ADDLINE,
			ADDPOLY,
			DISTANCE,
			AREA,
			MERASE,
			SHIFT,
			First,
			ADDARC,
			ONLYLINE,
			ONLYPOLYGON,
			ADDONLYPOLYGON,
			ADDONLYPOLYLINE
		}
		/// <summary>
		/// The tool status starts at INACTIVE (value 0), and arc drawing starts in
		/// ArcDrawStatus.DISABLED.
		/// </summary>
		public ToolStatus toolStatus = ToolStatus.INACTIVE;
		public ArcDrawStatus arcStatus = ArcDrawStatus.DISABLED;
		/// <summary>
		/// Starts as an empty list, not null, so points can be added without creating the list
		/// first.
		/// </summary>
		public List<TALVIDEX.Common.GIS.Objects.Point> arcPoints = new List<TALVIDEX.Common.GIS.Objects.Point>();
		/// <summary>
		/// Starts at 0, and the offset starts at 5.0.
		/// </summary>
		public int parallelLine = 0;
		public double parallelOffset = 5.0;
		
		private Microsoft.DirectX.Direct3D.Device d3dDevice;
		/// <summary>
		/// The graphics helper and the device info are created as field initializers, which run
		/// before the constructor calls InitializeComponent. The Direct3D device field, by
		/// contrast, stays null until it is assigned.
		/// </summary>
		private DXGraphics dx = new DXGraphics();
		DeviceInfo di = new DeviceInfo(null);
		/// <summary>
		/// One tree model exists for the normal layer list and one for the VRI list. Both are
		/// declared in one statement and both start as null.
		/// </summary>
		private TreeModel layerModel = null, layerModelVRI = null;
		public Measurement measure = null;

		NetworkClient cl = new NetworkClient();

		private System.Windows.Forms.Control d3dControl;
		
		/// <summary>
		/// Starts false, and the licence timer field is declared separately further down.
		/// </summary>
		private bool useLicenseServer = false;

		/// <summary>
		/// These are the controls, menus, dialogs, timers and toolbar items of the window. Each
		/// holds null until it is assigned.
		/// </summary>
		private System.Windows.Forms.ToolStripMenuItem mnuFile;
		private System.Windows.Forms.MenuStrip menu;
		private System.Windows.Forms.OpenFileDialog openDlg;
		private System.Windows.Forms.SaveFileDialog saveDlg;
		private System.Windows.Forms.ToolStripMenuItem mnuHelpAbout;
		private System.Windows.Forms.ToolStripMenuItem mnuToolDwnGPS;
		private System.ComponentModel.IContainer components;

		private System.Windows.Forms.ToolStripMenuItem mnuFileImportPts;
		private System.Windows.Forms.ContextMenuStrip layerMenu;
		private System.Windows.Forms.ToolStripMenuItem layerZoomLayer;
		private System.Windows.Forms.ToolStripMenuItem layerDelete;
		private Aga.Controls.Tree.TreeViewAdv layers;
		private System.Windows.Forms.Panel pnlLeft;
		private System.Windows.Forms.ToolStripMenuItem mnuFileNewFarm;
		private System.Windows.Forms.ToolStripMenuItem mnuFileOpenFarm;
		private System.Windows.Forms.ToolStripMenuItem mnuFileSaveFarm;
		private System.Windows.Forms.ToolStripMenuItem mnuFilePrint;
		private System.Windows.Forms.ToolStripMenuItem mnuFilePrintPreview;
		private System.Windows.Forms.ToolStripMenuItem mnuFileExit;
		private System.Windows.Forms.PrintPreviewDialog printPreviewDialog;
		private System.Windows.Forms.PrintDialog printDialog;

		private System.Windows.Forms.Timer adTimer;
		private AdGetter adgetter = new AdGetter();
		private System.Windows.Forms.Button buttonYes;
		private System.Windows.Forms.Button buttonNo;

		private ContextMenuStrip newMenu;
		private ToolStripMenuItem menuNewFarm;
		private ToolStripMenuItem menuNewPolygonLayer;
		private ToolStripMenuItem menuNewPolylineLayer;
		private ToolStripMenuItem menuNewPointLayer;
		private ToolStripMenuItem mnuNewPivot;
		
		private ToolStripMenuItem mnuLayerExportShapefile;
		private ToolStripMenuItem mnuLayerRename;
		private ToolStripMenuItem mnuLayerMoveLayer;
		private ToolStripMenuItem mnuEdit;
		private ToolStripMenuItem mnuEditUndo;
		private ToolStripMenuItem mnuEmailFarm;
		private ToolStripMenuItem mnuSendSupport;
		private ToolStripMenuItem mnuFileNewProject;
		private ToolStripMenuItem menuNewKeyLayer;
		private ToolStripMenuItem mnuLayerExportGPX;
		private ToolStripMenuItem mnuLayerExport;
        private ToolStripMenuItem mnuLayerExportDXF;
        private ToolStripMenuItem mnuLayerExportDXFLat;
        private ToolStripMenuItem mnuLayerExportDXFEast;
        private ToolStripMenuItem menuNewBorderLayer;
		private PageSetupDialog dlgPageSetup;
		private ToolStripMenuItem mnuFilePageSetup;
		private ToolStripMenuItem menuNewTextlayer;
		private ToolStripMenuItem mnuEditUnits;
		private ToolStripMenuItem mnuEditUnitsMetric;
		private ToolStripMenuItem mnuEditUnitsImperial;
		private ToolStripMenuItem mnuHelp;
		private ToolStripMenuItem mnuHelpHelp;
		private ToolStripMenuItem menuNewScaleLayer;
		private ToolStripMenuItem menuLayerExportZeroedEN;
		private ToolStripMenuItem mnuLayerCalculate3D;
		private ToolStripMenuItem mnuLayerCreate3Dheightmap;
		private ToolStripMenuItem mnuCreate3DHeightmap;
		private ToolStripMenuItem mnuLayerMerge;
		private ToolStripMenuItem mnuLayerExportTSC1;
		private Panel pnlRender;
		private ToolStrip toolstripMain;
		private ToolStrip toolstripVRI;
		private Panel pnlMainGroup;
		private Splitter splitter3;
		private ToolStripButton tsOpen;
		private ToolStripButton tsSave;
		private ToolStripButton tsImport;
		private ToolStripButton toolStripButton2;
		private ToolStripButton tsEditMode;
		private ToolStripButton tsPrintMode;
		private ToolStripButton toolStripButton19;
		private ToolStripSeparator toolStripSeparator0;
		private ToolStripSeparator menuItem8;
		private ToolStripSeparator menuItem15;
		private ToolStripSeparator menuItem19;
		private ToolStripSeparator menuItem17;
		private ToolStripSplitButton tsNew;
		private ToolStripSeparator menuItem10;
		private ToolStripSeparator menuItem11;
		private ToolStripSeparator menuItem12;
		private ToolStripSeparator menuItem3;
		private ToolStripSeparator menuItem6;
		private ToolStripButton tsVRIpaddockRates;
		private ToolStripMenuItem mnuNewVRI;
		private ToolStripMenuItem mnuEditUploadWebmap;
		private System.Windows.Forms.Timer licenseTimer;
		private System.Windows.Forms.Timer timer2;
		private ToolStripButton tsVRIcalcApplication;
		private Button buttonParallel;
		private ToolStripMenuItem mnuLayerExportShapeLatLong;
		private ToolStripMenuItem mnuLayerExportShapeEastNorth;
		private ToolStripSeparator toolStripSeparator1;
		private ToolStripMenuItem mnuFileOpenDemoMap;
		private ToolStripMenuItem mnuLayerExportTSC1EN;
		private ToolStripMenuItem mnuLayerExportTSC1LatLon;
		private ToolStripMenuItem mnuLayercalculateCornerArmGuidance;
		private ToolStripMenuItem mnuLayerSimulateZGuidanceToolStripMenuItem;
		private ToolStripMenuItem mnuLayerExportTracMap;
		private ToolStripMenuItem mnuLayerSendToGPS;
		private ToolStripMenuItem mnuLayerViewGoogleEarth;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem mnuLayerExportTrimbleGuid;
        private ToolStripMenuItem mnuLayerExportGEDirect;
        private ToolStripMenuItem mnuFileTest;
        private ToolStripMenuItem mnuNewIrrigation;
        private Button btnParallelMultiple;
        private ToolStripMenuItem mnuFileSaveToImage;
        private ToolStripButton tsVRIsetLateralBase;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem mnuEditOptions;
        private NodeCheckBox nodeCheckBox1;
        private NodeStateIcon nodeStateIcon1;
        private NodeTextBox nodeTextBox1;
        private Splitter splitter1;
        private Panel pnlStatus;
        private ProgressBar progressBar;
        private StatusBar statusBar1;
        private PropertyGrid propertyGrid1;
        private ToolStripButton tsVRIRateTable;
        private ToolStripMenuItem mnuFileOpenBackupFile;
        private ToolStripMenuItem mnuFileSaveAs;
        private ToolStripLabel toolStripLabel6;
        private ToolStripLabel toolStripLabel5;
        private ToolStripSeparator tsSeperatorMain;
        private ToolStripSeparator tsSeperatorVRI;
        private ToolStrip toolStripTools;
        private ToolStripButton tsZoom;
        private ToolStripButton tsAdd;
        private ToolStripButton tsInsert;
        private ToolStripButton tsMove;
        private ToolStripButton tsDelete;
        private ToolStripButton tsSelect;
        private ToolStripButton tsMeasure;
        private ToolStripButton tsSendLayer;
        private ToolStripButton tsUpload;
        private ToolStripButton tsUndo;
        private ToolStripLabel toolStripLabel7;
        private ToolStripSeparator tsSeperatorTools;
        private ToolStripButton tsVRIMode;
        private ToolStripPanel toolStripPanel1;
        private FTP_ProgressBar.FtpProgress ftpProgress1;
        private ImageList imageList1;
        private Panel panel1;
        private Button btnPolygonArc;
        private ToolStripButton tsVRIviewStatus;
        private ToolStripMenuItem shiftTerralogToolStripMenuItem;
        private ToolStripButton tsSectionalMode;
        private ToolStripButton tsVRISendSectionalFieldNET;
        private Panel pnlLeftBot;
        private Panel pnlLeftTop;
        private PictureBox pbSmallAd;
        private PictureBox pbMainAd;
        /// <summary>
        /// Public and starting false, so code outside the form can test or set it.
        /// </summary>
        public bool isClosing = false;
        private System.Drawing.Printing.PrintDocument printDocument;

        private PolylineLayer plnTempZconstruction;
        private PolylineLayer plnTempZguidance;

        private frmCornerGuidanceSetup frmCornerGuideSetup;
        private Pivot cornerPivot;
        private double radPivot;
        /// <summary>
        /// Corner guidance settings: cornerStartAngle starts at -5 and precisionEndTravel at 10.0.
        /// The other doubles start at 0.0.
        /// </summary>
        private double cornerStartAngle = -5;
        private double cornerWholeLength;
        private double cornerSpanLength;
        private double cornerOverhangLength;
        private double insideBufferAngle;
        private double outsideBufferAngle; 
        private double precisionEndTravel = 10.0;

        /// <summary>
        /// These integer counters all start at 0; vriCount gets that value by default.
        /// </summary>
        private int badD3DInit = 0;

        private int loadSaveCount = 0;

        private int vriCount;

		

        /// <summary>
        /// Localised text is applied only after InitializeComponent returns, so any control the
        /// second call touches already exists.
        /// </summary>
        public frmMain()
		{
			InitializeComponent();
            InitialiseLocalisedFormText();
			
		}		

		/// <summary>
		/// Called with disposing true from an explicit Dispose call and with false from
		/// finalization. Only the true case touches the other managed components.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				// The container can be null if it was never created, and this check avoids a
				// NullReferenceException in that case.
				if(components != null)
				{
					components.Dispose();
				}
			}

			// This runs whatever the value of disposing, so the base Form always releases its own
			// resources.
			base.Dispose( disposing );
		}	       
				
	}
}
