/*
 * Edits one irrigator (`ir`) in a WinForms dialog. Each constructor builds or receives the
 * irrigator, and then RefreshTrees rebuilds every view from it: the node tree, the span list, the
 * corner-angle table, and the end gun and FieldPlus grids. Property grids and buttons change the
 * irrigator directly, and most handlers call RefreshTrees afterwards so the views match the model
 * again. The CSV and XML imports replace spans, nodes and sprinklers. The exports write XML or a
 * zipped JSON definition, or hand corner-angle and rate work to the owning IrrigatorLayer. OK runs
 * SanityCheck, refreshes the layer's buffers, then closes either at once or after the user accepts
 * the listed warnings.
 */
using System;
using System.Collections.Generic;

using TALVIDEX.Common;
using TALVIDEX.Common.GIS;
using TALVIDEX.Common.GIS.Objects;
using TALVIDEX.Common.Localiser;
using System.Windows.Forms;
using TALVIDEX.Units;
using TALVIDEX.VRI;
using LorviRex.Layers;
using LorviRex.Tree;
using LorviRex.View;
namespace LorviRex
{
	/// <summary>
	/// Dialog for editing an irrigator definition.
	/// </summary>
	public class frmIrrigator : System.Windows.Forms.Form
	{
		/// <summary>
		/// The irrigator being edited. Every view and handler reads and writes this one instance.
		/// </summary>
		Irrigator ir = null;
		/// <summary>
		/// The layer that owns the irrigator. It is null when the dialog is opened with only a
		/// DeviceInfo, and then the layer-based angle, rate and simulation buttons do nothing.
		/// </summary>
		IrrigatorLayer irLayer = null;
		/// <summary>
		/// The layer tree node that btnReadAngles uses to offer a polyline layer picker. It is null
		/// for the DeviceInfo constructor, so reading angles does nothing in that case.
		/// </summary>
		LayerTreeNode parentNode = null;
		/// <summary>
		/// Supplies the coordinate system, unit conversion for displayed values and the corner-arm
		/// flag. RefreshTrees dereferences it, so each constructor sets it before the first
		/// refresh.
		/// </summary>
		DeviceInfo di = null;
		
		#region designer controls
		private System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tbCorner;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnReadAngles;
		/// <summary>
		/// Holds the sampled corner-angle table that RefreshTrees writes.
		/// </summary>
		private System.Windows.Forms.ListBox lbAngles;
		private System.Windows.Forms.TabPage tabBasic;
		private System.Windows.Forms.Label label1;
		/// <summary>
		/// Holds one entry per span, each tagged with a SpanView, so selecting one edits that span
		/// in propertyGrid1.
		/// </summary>
		private System.Windows.Forms.TreeView tvSpans;
		/// <summary>
		/// Shows the IrrigatorTreeModel built in RefreshTrees. Selecting a node puts its Tag into
		/// propertyGrid1.
		/// </summary>
		private Aga.Controls.Tree.TreeViewAdv treeViewAdv1;
		private System.Windows.Forms.PropertyGrid propertyGrid1;
		private System.Windows.Forms.TabPage tbOther;
		private System.Windows.Forms.Button btnImportXml;
		private System.Windows.Forms.Button btnExport;
		private System.Windows.Forms.Button btnImportCsv;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.Button btnImportAnglesCSV;
		private System.Windows.Forms.Button btnExportAnglesCSV;
		private System.Windows.Forms.GroupBox gpWaterPattern;
		private System.Windows.Forms.Button btnExportCornerRates;
		private System.Windows.Forms.Button btnImportCsvFt;
		private System.Windows.Forms.Button btnExportCornerPatternFile;
		private System.Windows.Forms.Button btnImportCornerAnglesLateral;
		private System.Windows.Forms.Button btnCalculateLateralAnglesLayer;
		private Aga.Controls.Tree.NodeControls.NodeTextBox nodeTextBox1;
		private Aga.Controls.Tree.NodeControls.NodeStateIcon nodeStateIcon1;
		private System.Windows.Forms.TabPage tbEndGun;
		private System.Windows.Forms.GroupBox groupBox5;
		private System.Windows.Forms.PropertyGrid pgEndGun2;
		private System.Windows.Forms.CheckBox cbEG2Enabled;
		private System.Windows.Forms.GroupBox groupBox4;
		private System.Windows.Forms.PropertyGrid pgEndGun1;
		private System.Windows.Forms.CheckBox cbEG1Enabled;
		private System.Windows.Forms.Button btnViewCurrentData;
		private System.Windows.Forms.TabPage tbFieldPlus;
		private System.Windows.Forms.PropertyGrid pgFieldPlus;
		private System.Windows.Forms.RadioButton rbFP4;
		private System.Windows.Forms.RadioButton rbFP3;
		private System.Windows.Forms.RadioButton rbFP2;
		private System.Windows.Forms.RadioButton rbFP1;
        private System.Windows.Forms.Button btnSimulateApplication;
        private System.Windows.Forms.Button btnIOExportDefinition;
        private System.ComponentModel.IContainer components;

		#endregion
		// Constructor when creating a new irrigator
		public frmIrrigator(DeviceInfo devinf)
		{
			InitializeComponent();
			// Only this constructor centres the dialog on its parent; the two layer-based
			// constructors keep the default start position.
			StartPosition = FormStartPosition.CenterParent;
            di = devinf;

			// The irrigator's coordinate system is built from the device's datum, grid and zone
			// values.
			CoordinateSystem cs = new CoordinateSystem(di.coordSystem.Datum, di.coordSystem.Grid, di.coordSystem.Zone);
			ir = new Irrigator(cs);

			// A new irrigator starts with four default nodes. It is not added to any layer, so
			// irLayer stays null for the whole session.
			ir.addNode(new Node());
			ir.addNode(new Node());
			ir.addNode(new Node());
			ir.addNode(new Node());

			// RefreshTrees needs both `di` and `ir`, which is why it runs only after both are set.
			RefreshTrees();

		}

		// Constructor - also links to the parent tree node
		public frmIrrigator(IrrigatorLayer ly, LayerTreeNode parent, Point towerPt)
		{
			InitializeComponent();

			parentNode = parent;

			di = ly.di;
			CoordinateSystem cs = new CoordinateSystem(di.coordSystem.Datum, di.coordSystem.Grid, di.coordSystem.Zone);
			ir = new Irrigator(cs);
			// The tower point passed in becomes the current A position. btnReadAngles later
			// measures every system angle from this position.
			ir.runtime.currentAPosition = towerPt;
			irLayer = ly;
			// The new irrigator joins the layer as soon as the dialog is built, before any
			// editing. No path in this dialog removes it again.
			irLayer.Add(ir);			

			RefreshTrees();
		}

		/// <summary>
		/// Edits an irrigator that already exists, in place. No nodes or coordinate system are
		/// created.
		/// </summary>
		public frmIrrigator(IrrigatorLayer ly, LayerTreeNode parent, Irrigator irrIn)
		{
			InitializeComponent();

			parentNode = parent;

			ir = irrIn;
			irLayer = ly;
			di = ly.di;
			RefreshTrees();
		}

		private void btnOK_Click(object sender, System.EventArgs e)
		{

			// The checks run first, but the buffer update below happens whatever they find. The
			// layer therefore reflects the edits even when the user declines and keeps editing.
			List<string> unexpectedValues = SanityCheck();

		    if (irLayer != null)
            {
                irLayer.UpdateBuffers();
            }
            
			// Core Settings should be okay?
			if (unexpectedValues.Count == 0)
			{
				Close();
			}
			else
			{
				// Each issue becomes one " - issue" line in the confirmation message.
				string values = "";
				foreach(string s in unexpectedValues)
				{
					values += " - " + s + "\r\n";
				}
				// Answering No leaves the dialog open. The designer turns off the control box, so
				// OK is the dialog's own way to close.
				if (MessageBox.Show("The following issues were found with these settings: \r\r" + values 
					+ "\r\r Do you want to continue with these settings?", "Check Settings",
					MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					Close();
				}
			}
		}

		/// <summary>
		/// Builds a list of readable warnings without changing the irrigator; an empty list means
		/// nothing was flagged. The default checks are exact comparisons with the literals 5.0 and
		/// 2.0, so any other value, however close, passes.
		/// </summary>
		private List<string> SanityCheck()
		{
			List<string> unexpected = new List<string>();

			if (ir != null)
			{
                // No Application depth set
                if (ir.ApplicationDepth100 == 5.0)
                {
                    unexpected.Add("ApplicationDepth100 is still set to the default value of " + 5);    
                }

                // Compares the two depths relative to the entered one. For example, estimate 10.6
                // and entered 10 gives 0.6 / 10 = 0.06, which warns; estimate 10.5 gives exactly
                // 0.05, which does not.
                double derivedDepth = Math.Abs(ir.EstimateMainSystemAppDepth100() - ir.ApplicationDepth100);
                // Both depths are formatted in the user's units with two decimals, only for the
                // message text.
                string appDepth = di.units.getUserValueString(UnitConverter.UnitType.MillimetresPerHectare, ir.ApplicationDepth100, 2);
			    string derivedAppDepth = di.units.getUserValueString(UnitConverter.UnitType.MillimetresPerHectare, ir.EstimateMainSystemAppDepth100(), 2);
			 
			    if (derivedDepth / ir.ApplicationDepth100 > 0.05)
			    {
			        unexpected.Add("Entered application depth ("+ appDepth +") is more than 5% different than estimated depth (" + derivedAppDepth +") for main system.      Note: Estimate may be inaccurate for pivoting laterals.");
                }

                if (ir.MaxTowerSpeed == 2.0)
                {
                    unexpected.Add("MaxTowerSpeed is still set to the default value of " + 2);
                }

                // No Zinner/Zouter DistanceFromA range
			    bool foundZInner = false;
			    bool foundZOuter = false;

			    // Spans are checked in list order, so only a ZInner that appears earlier in the
			    // list counts for the "before it" message.
			    foreach (Span sp in ir.spans)
			    {
			        if (sp.Type == SpanType.ZInner)
			        {
			            foundZInner = true;
			        }
                    if (sp.Type == SpanType.ZOuter)
			        {
			            foundZOuter = true;
			            // This fires once for each ZOuter span met before any ZInner. An
			            // outer span with no inner at all is therefore reported both here and
			            // after the loop.
			            if (foundZOuter && !foundZInner)
			            {
			                unexpected.Add("Irrigator has ZOuter span but no Zinner span before it");
			            }
                    }

			    }

			    if (foundZOuter && !foundZInner)
			    {
			        unexpected.Add("Irrigator has ZOuter span but no Zinner span");
			    }

                if (foundZInner && !foundZOuter)
			    {
			        unexpected.Add("Irrigator has ZInner span but no Zouter span");
			    }

                // When the node list is null, the GPS, MAC, span-reach and sprinkler checks are
                // all skipped.
                if (ir.nodes != null)
				{
					int gpsFeatures = 0;

                    // No GPS feature turned on
                    // Duplicate or empty MAC addresses
                    List<string> macs = new List<string>();
					// Counts GPS-enabled nodes and checks MACs in one pass. Every MAC is added to
					// `macs`, so a later node with the same value is reported as a duplicate.
					foreach (Node n in ir.nodes)
					{
						if (n.Features.Contains(NodeFeature.GPS))
						{
							gpsFeatures++;
						}

					    // This test comes before the duplicate test, so a node matching this
					    // string gets only the "empty" message.
					    if (n.MAC == "00-00-00-00-00-00-00-00")
					    {
					        unexpected.Add("Empty MAC address found at Node " + n.Number);
					    }
                        else if (macs.Contains(n.MAC))
                        {
                            unexpected.Add("Duplicate MAC address found at Node " + n.Number);
                        }

					    macs.Add(n.MAC);
					}

					// Pivot needs exactly one GPS node, and Lateral and GeoLateral need exactly
					// two. Other irrigator types get no GPS check.
					if (ir.Type == IrrigatorType.Pivot && gpsFeatures < 1)
					{
						unexpected.Add("Not enough nodes have the GPS feature set (1 needed for Pivot)");
					}

					if ((ir.Type == IrrigatorType.Lateral || ir.Type == IrrigatorType.GeoLateral)
					    && gpsFeatures < 2)
					{
						unexpected.Add("Not enough nodes have the GPS feature set (2 needed for Lateral or Geolateral)");
					}

					if (ir.Type == IrrigatorType.Pivot && gpsFeatures > 1)
					{
						unexpected.Add("Too many nodes have the GPS feature set (only 1 needed for Pivot)");
					}
					if ((ir.Type == IrrigatorType.Lateral || ir.Type == IrrigatorType.GeoLateral) && gpsFeatures > 2)
					{
						unexpected.Add("Too many nodes have the GPS feature set (only 2 needed for Lateral or Geolateral)");
					}

					if (ir.nodes.Count > 0)
					{
						// Finds the farthest XOffset among the last node's sprinkler groups.
						// `dist` starts at 0, so negative offsets never count.
						Node lastOne = ir.nodes[ir.nodes.Count - 1];
						double dist = 0.0;
						double sprinklerTotal = 0.0;
						double sprinklerGroups = 0.0;
						foreach (SprinklerGroup g in lastOne.sprinklerGroups)
						{
						    if (g.XOffset > dist)
						    {
						        dist = g.XOffset;
						    }
						}

						// Totals groups and sprinkler counts over every node, not only the last
						// one.
						foreach (Node nn in ir.nodes)
						{
							foreach (SprinklerGroup sg in nn.sprinklerGroups)
							{
							    sprinklerGroups += 1;
								// sprinklerTotal sums SprinklerCount, so the second message below fires
								// when groups exist but every count is zero or less.
								sprinklerTotal += sg.SprinklerCount;
							}
						}

						// Fires when the farthest offset reaches or passes the last span's
						// distance. For example, offsets 410 and 420 against a last span at 420
						// give 420 >= 420, so it warns.
						if (ir.spans.Count > 0 && dist >= ir.spans[ir.spans.Count - 1].DistanceFromA)
						{
							unexpected.Add("Last sprinkler is past the end of the last span (or overhang). Check values or increase last span radius.");
						}

                        if (sprinklerGroups <= 0)
						{
							unexpected.Add("No sprinkler groups defined in system");
						}
                        else if (sprinklerTotal <= 0)
                        {
                            unexpected.Add("No sprinklers defined in sprinkler groups");
                        }
					}
					else
					{
						unexpected.Add("No nodes defined in system");
					}
				}				
			}

			return unexpected;
		}
		/// <summary>
		/// Only a selected node with a Tag replaces the grid's object. Otherwise the grid keeps
		/// showing the previous selection.
		/// </summary>
		private void treeViewAdv1_SelectionChanged(object sender, EventArgs e)
		{
			if(treeViewAdv1.SelectedNode != null && treeViewAdv1.SelectedNode.Tag != null 
				&& treeViewAdv1.SelectedNode.Tag != null)
			{
				propertyGrid1.SelectedObject = treeViewAdv1.SelectedNode.Tag;
			}
		}

		/// <summary>
		/// The grid edits the SpanView wrapper stored in the Tag, not the Span directly.
		/// </summary>
		private void tvSpans_AfterSelect(object sender, TreeViewEventArgs e)
		{
			if (tvSpans.SelectedNode != null && tvSpans.SelectedNode.Tag != null)
			{
				propertyGrid1.SelectedObject = tvSpans.SelectedNode.Tag;
			}
		}

		/// <summary>
		/// Rebuilds every view from `ir` and `di`. Import, angle, end gun and FieldPlus handlers
		/// call it after they change the model.
		/// </summary>
		private void RefreshTrees()
		{
			// Only ever hides the water pattern exports; nothing here shows them again.
			if (!di.cornerArmEnabled)
			{
				gpWaterPattern.Visible = false;
			}

			// A fresh model is built on each call, so the tree picks up replaced node lists after
			// an import.
			IrrigatorTreeModel model = new IrrigatorTreeModel(ir, di);
			treeViewAdv1.Model = model;
			// Changes only the size to 10 and keeps the font's name, style and unit.
			nodeTextBox1.Font = new System.Drawing.Font(nodeTextBox1.Font.Name, 10, nodeTextBox1.Font.Style, nodeTextBox1.Font.Unit);
			treeViewAdv1.Font = nodeTextBox1.Font;

			tvSpans.Nodes.Clear();
			foreach (Span sp in ir.spans)
			{
				SpanView spView = new SpanView(sp, di);
				TreeNode tn = new TreeNode("Span: " + spView.DistanceFromA);
				tn.Tag = spView;
				tvSpans.Nodes.Add(tn);
			}

			if (ir.cornerDefinition != null)
			{
				// Writes a header row, then about 1000 samples over a full turn at steps of
				// 2π/1000 (0.36°). Each row shows the system angle, corner angle and ZOuter angle,
				// all converted from radians to degrees.
				lbAngles.ColumnWidth = 130;
				lbAngles.Items.Clear();
				lbAngles.Items.Add(String.Format("{0,6}  {1,6}  {2,6}", "Ang", "Cornr", "ZOut"));

				for (double i = 0; i < Math.PI * 2; i = i + Math.PI * 2 / 1000.0)
				{
					double val = i * 180 / Math.PI;
					double val2 = ir.cornerDefinition.GetCornerAngle(i) * 180 / Math.PI;
					double val3 = ir.cornerDefinition.GetZOuterAngle(i) * 180 / Math.PI;
					lbAngles.Items.Add(String.Format("{0,6:0.00}  {1,6:0.00}  {2,6:0.00}", val, val2, val3));
				}
			}
			// Assigning Checked raises CheckedChanged only when the value actually changes. That
			// handler then calls RefreshTrees again, and the second pass finds the box already
			// matching, so it stops there.
			if (ir.endGun1 != null)
			{
				EndGunView eg = new EndGunView(ir.endGun1, di);
				pgEndGun1.SelectedObject = eg;
				cbEG1Enabled.Checked = ir.endGun1.Enabled;
			}

			if (ir.endGun2 != null)
			{
				EndGunView eg = new EndGunView(ir.endGun2, di);
				pgEndGun2.SelectedObject = eg;
				cbEG2Enabled.Checked = ir.endGun2.Enabled;
			}

			// Shows only the FieldPlus unit whose radio button is checked. When none is checked or
			// that unit is null, the grid keeps its previous object.
			if (rbFP1.Checked && ir.fieldPlus1 != null)
			{
				FieldPlusView eg = new FieldPlusView(ir.fieldPlus1, di);
				pgFieldPlus.SelectedObject = eg;				
			}
			else if (rbFP2.Checked && ir.fieldPlus2 != null)
			{
				FieldPlusView eg = new FieldPlusView(ir.fieldPlus2, di);
				pgFieldPlus.SelectedObject = eg;
			}
            else if (rbFP3.Checked && ir.fieldPlus3 != null)
            {
                FieldPlusView eg = new FieldPlusView(ir.fieldPlus3, di);
                pgFieldPlus.SelectedObject = eg;
            }
            else if (rbFP4.Checked && ir.fieldPlus4 != null)
            {
                FieldPlusView eg = new FieldPlusView(ir.fieldPlus4, di);
                pgFieldPlus.SelectedObject = eg;
            }
        }

		/// <summary>
		/// Reads the chosen file four times, one pass per record kind: settings, "tower" spans,
		/// "node" nodes, then "sprinkler" rows. Spans and nodes are cleared before their passes, so
		/// the file fully replaces them, and sprinkler rows attach to the nodes just created.
		/// Fields are split on commas with no quoting, and lines that fail to parse are skipped
		/// silently. Returns true only when a file was chosen.
		/// </summary>
		private bool ImportDataCSV(bool useFeetGPM)
		{
			OpenFileDialog openFileDialog = new OpenFileDialog();
			openFileDialog.Title="Import Node/Sprinkler csv file";
			openFileDialog.Filter = "csv files (*.csv)|*.csv";
			openFileDialog.FilterIndex = 1;
			openFileDialog.RestoreDirectory=true;

			if(openFileDialog.ShowDialog()==DialogResult.OK)
			{
				Node[] oldNodes = null;
				Span[] oldSpans = null;
				if (ir == null)
				{
					// New irrigator
					CoordinateSystem cs = new CoordinateSystem(di.coordSystem.Datum, di.coordSystem.Grid, di.coordSystem.Zone);
					ir = new Irrigator(cs);
				}
				else if (MessageBox.Show("Attempt to maintain custom irrigator settings (GPS positions, Span types)?",
					"Maintain settings?", MessageBoxButtons.YesNo) == DialogResult.Yes)
				{
					if (ir != null)
					{
						// Copy the settings for types
						oldNodes = new Node[ir.nodes.Count];
						ir.nodes.CopyTo(oldNodes);

						oldSpans= new Span[ir.spans.Count];
						ir.spans.CopyTo(oldSpans);
					}
				}

				System.IO.StreamReader file = new System.IO.StreamReader(openFileDialog.FileName);
				while(file.Peek() >= 0)
				{
					string[] data = file.ReadLine().Split(",".ToCharArray());
					if (data.Length > 1)
					{
						// In feet mode, appdepth100 is read as inches and converted to
						// millimetres, and endtowerspeed as feet per minute converted to metres
						// per second. An unparseable value leaves the setting unchanged.
						if (data[0].ToLower().Trim() == "appdepth100")
						{
							try
							{
								double dist = double.Parse(data[1]);
								if (useFeetGPM)
								{
									dist = UnitConverter.Units.Convert(
										UnitConverter.Units.Instance.LengthInches, 
										UnitConverter.Units.Instance.LengthMillimetres,
										dist);
								}
								ir.ApplicationDepth100 = dist;
							}
                            catch (Exception)
							{
							}
						}
						else if (data[0].ToLower().Trim() == "endtowerspeed")
						{
							try
							{
								double dist = double.Parse(data[1]);
								if (useFeetGPM)
								{
									dist = UnitConverter.Units.Convert(
										UnitConverter.Units.Instance.SpeedFPM, 
										UnitConverter.Units.Instance.SpeedMPS,
										dist);
								}
								ir.MaxTowerSpeed = dist;
							}
                            catch (Exception)
							{
							}
						}
					}
				}
				file.Close();

				// Spans
				file = new System.IO.StreamReader(openFileDialog.FileName);
				ir.spans.Clear();
				while(file.Peek() >= 0)
				{
					string[] data = file.ReadLine().Split(",".ToCharArray());
					// Each "tower" row becomes a span in file order. With a snapshot, the new span
					// at position k takes the type of the old span at position k, and spans beyond
					// the old count keep their default type.
					if (data.Length > 1 && data[0].ToLower().Trim() == "tower")
					{
						Span sp = new Span();
						try
						{
							double dist = double.Parse(data[1]);
							if (useFeetGPM)
							{
								dist = UnitConverter.Units.Convert(
									UnitConverter.Units.Instance.LengthFeet, 
									UnitConverter.Units.Instance.LengthMetres,
									dist);
							}
							sp.DistanceFromA = dist;
							if (oldSpans != null && ir.spans.Count < oldSpans.Length)
							{
								// Uses the count before Add as the index, so a failed row does not
								// use up a position.
								sp.Type = oldSpans[ir.spans.Count].Type;
							}
							ir.spans.Add(sp);
						}
                        catch (Exception)
						{
						}
					}
				}
				file.Close();

				// Nodes
				file = new System.IO.StreamReader(openFileDialog.FileName);
				ir.nodes.Clear();
				while(file.Peek() >= 0)
				{
					string[] data = file.ReadLine().Split(",".ToCharArray());
					// Node rows carry the MAC in column 1 and the distance in column 2. The
					// features of the old node at the same position replace the new node's
					// features.
					if (data.Length > 2 && data[0].ToLower().Trim() == "node")
					{
						Node nd = new Node();
						try
						{
							nd.MAC = data[1];
							double dist = double.Parse(data[2]);
							if (useFeetGPM)
							{
								dist = UnitConverter.Units.Convert(
									UnitConverter.Units.Instance.LengthFeet, 
									UnitConverter.Units.Instance.LengthMetres,
									dist);
							}
							nd.DistanceFromA = dist;
							if (oldNodes != null && ir.nodes.Count < oldNodes.Length)
							{
								nd.features.Clear();
								foreach (NodeFeature nf in oldNodes[ir.nodes.Count].GetFeatures())
								{
									nd.features.Add(nf);
								}
							}
							ir.addNode(nd);
						}
                        catch (Exception)
						{
						}
					}
				}
				file.Close();

				// Sprinklers
				file = new System.IO.StreamReader(openFileDialog.FileName);
				while(file.Peek() >= 0)
				{
					string[] data = file.ReadLine().Split(",".ToCharArray());
					// Columns are: 1, node number counted from 1; 2, group number counted from 1;
					// 3 and 4, X and Y offset; 5, flow; 6, spray radius; 7 and 8, arc and
					// direction in degrees. Rows with fewer than nine fields are ignored.
					if (data[0].ToLower().Trim() == "sprinkler" && data.Length > 8)
					{
						try
						{
							int node = int.Parse(data[1]) -1;
							int nozzle = int.Parse(data[2]);
							double dist = double.Parse(data[3]);
							if (useFeetGPM)
							{
								dist = UnitConverter.Units.Convert(
									UnitConverter.Units.Instance.LengthFeet, 
									UnitConverter.Units.Instance.LengthMetres,
									dist);
							}
							double x = dist;
							dist = double.Parse(data[4]);
							if (useFeetGPM)
							{
								dist = UnitConverter.Units.Convert(
									UnitConverter.Units.Instance.LengthFeet, 
									UnitConverter.Units.Instance.LengthMetres,
									dist);
							}
							double y = dist;

							double flow = double.Parse(data[5]);
							if (useFeetGPM)
							{
								flow = UnitConverter.Units.Convert(
									UnitConverter.Units.Instance.FlowGPM, 
									UnitConverter.Units.Instance.FlowLPM,
									flow);
							}

							dist = double.Parse(data[6]);
							if (useFeetGPM)
							{
								dist = UnitConverter.Units.Convert(
									UnitConverter.Units.Instance.LengthFeet, 
									UnitConverter.Units.Instance.LengthMetres,
									dist);
							}
							double spray = dist;
							double arcAngle = double.Parse(data[7]);
							double dirAngle = double.Parse(data[8]);

							// The node number refers to the order of the node rows just imported;
							// for example, node 3 is index 2. Rows naming a node that does not
							// exist are dropped.
							if (node >= 0 && node < ir.nodes.Count)
							{
								List<SprinklerGroup> groups = ir.nodes[node].GetSprinklers();
								// Pads the node's group list with empty groups up to the group
								// number. For example, group 3 on a node with one group adds two,
								// then puts the sprinkler in groups[2]. Group 0 indexes -1,
								// throws, and the row is skipped.
								while (groups.Count < nozzle)
								{
									groups.Add(new SprinklerGroup());
								}
								SprinklerGeneric s = new SprinklerGeneric();
								s.XOffset = x;
								s.YOffset = y;
								s.FlowRate = flow;
								s.SprayRadius = spray;
								s.ArcAngleDeg = arcAngle;
								s.DirectionAngleDeg = dirAngle;
								groups[nozzle - 1].Add(s);
							}
						}
                        catch (Exception)
						{
						}
					}
				}
				file.Close();
				RefreshTrees();
				// Expanding needs node controls on the tree; the designer adds two.
				if (treeViewAdv1.NodeControls.Count > 0)
				{
					treeViewAdv1.ExpandAll();
				}
				return true;
			}
			return false;
		}
		private void btnImportCsvFt_Click(object sender, EventArgs e)
		{
			ImportDataCSV(true);
		}

		private void btnImportCSV_Click(object sender, System.EventArgs e)
		{
			ImportDataCSV(false);
		}

		private void btnExport_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.Title="SVE VRI xml file";
			sfd.Filter = "xml files (*.xml)|*.xml";
			sfd.FilterIndex = 1;

			if(sfd.ShowDialog()==DialogResult.OK)
			{
			    // Cancelling the save dialog writes nothing.
			    ir.writeOldXML(sfd.FileName);
			}
		}

		private void btnIOExportDefinition_Click(object sender, System.EventArgs e)
		{
			SaveFileDialog sfd = new SaveFileDialog();
			sfd.Title = "SVE VRI definition file";
			sfd.Filter = "vridef files (*.vridef)|*.vridef";
			sfd.FilterIndex = 1;

			if (sfd.ShowDialog() == DialogResult.OK)
			{	
				// Fills a Definition from the irrigator, serialises it to JSON, and zips it as a
				// single entry named definition.json.
				var definition = new Definition();
				definition.LoadFromIrrigator(ir);

				var outputBytes = Utilities.GetBytesForZippedFile("definition.json", definition.ToJSON());
				// Replaces the first byte of the zipped output with a fixed value before writing.
				// Any reader of .vridef files must expect that byte.
				outputBytes[0] = (byte)83;
				Utilities.WriteSafelyToFile(sfd.FileName, outputBytes, true);
			}
		}

		private void btnImportXml_Click(object sender, System.EventArgs e)
		{
			OpenFileDialog ofd = new OpenFileDialog();
			ofd.Title="Import VRI xml file";
			ofd.Filter = "xml files (*.xml)|*.xml";
			ofd.FilterIndex = 1;
			ofd.RestoreDirectory=true;

			if(ofd.ShowDialog()==DialogResult.OK)
			{
				// Loads into the existing irrigator rather than a new one, then rebuilds the views
				// from the loaded data.
				ir.LoadFromXML(ofd.FileName);
				RefreshTrees();
				if (treeViewAdv1.NodeControls.Count > 0)
				{
					treeViewAdv1.ExpandAll();
				}
			}
		}

		private void btnReadAngles_Click(object sender, System.EventArgs e)
		{
			// Needs the layer tree node, so it does nothing for the DeviceInfo constructor. Only
			// the first selected layer is read.
			if (parentNode != null)
			{
				Layer.Type[] accepted = new Layer.Type[1];
				accepted[0] = Layer.Type.PolylineLayer;
				SelectLayer sl = new SelectLayer(parentNode, accepted, Localisation.frmEditVRI_SimulationLayer);
				if (sl.ShowDialog() == DialogResult.OK)
				{
					PolylineLayer pl = (PolylineLayer)sl.selectedLayers[0];
					CornerDefinition cd = new CornerDefinition();
					// Builds a new corner definition from each polyline. Point 0 is the previous
					// tower, point 1 the corner, and the next point or points the Z positions.
					// Polylines of any other length are skipped, and a four-point line uses only
					// its first three points.
					for (int i = 0; i < pl.PolylineCount; i++)
					{

						Polyline pll = pl.GetPolyline(i);

						if (pll.points.Length == 3 || pll.points.Length == 4)
						{

							Point lastTowerPt = pl.GetPoint(pll.points[0]);
							Point towerPt = ir.runtime.currentAPosition;
							Point cornerPt = pl.GetPoint(pll.points[1]);
							Point zouterPt = pl.GetPoint(pll.points[2]);

							CornerDefinition.CornerAngle ca = new CornerDefinition.CornerAngle();
							// The system angle runs from the irrigator's A position to the corner
							// point. The corner angle is measured relative to the direction from
							// the previous tower to the corner.
							ca.systemAngle = Functions.getAngle(towerPt, cornerPt);
							double lastAngle = Functions.getAngle(lastTowerPt, cornerPt);
							ca.cornerAngle = Functions.getAngle(cornerPt, zouterPt) - lastAngle;

							// Converts the angle as π/2 minus the measured value; for example, a
							// measured 0 becomes π/2. All angles are then normalised.
							ca.systemAngle = Math.PI / 2 - ca.systemAngle;
							ca.cornerAngle = Utilities.NormalizeAngle(ca.cornerAngle);
							ca.systemAngle = Utilities.NormalizeAngle(ca.systemAngle);

							cd.AddAngle(ca.systemAngle, ca.cornerAngle);
						}
						if (pll.points.Length == 5)
						{
							Point lastTowerPt = pl.GetPoint(pll.points[0]);
							Point towerPt = ir.runtime.currentAPosition;
							Point cornerPt = pl.GetPoint(pll.points[1]);
							Point zinnerPt = pl.GetPoint(pll.points[2]);
							Point zouterPt = pl.GetPoint(pll.points[3]);

							CornerDefinition.CornerAngle ca = new CornerDefinition.CornerAngle();
							ca.systemAngle = Functions.getAngle(towerPt, cornerPt);
							double lastAngle = Functions.getAngle(lastTowerPt, cornerPt);
							ca.cornerAngle = Functions.getAngle(cornerPt, zinnerPt) - lastAngle;
							// In five-point lines, the ZOuter angle is measured from ZInner to
							// ZOuter, relative to the same previous-tower direction.
							ca.zOuterAngle = Functions.getAngle(zinnerPt, zouterPt) - lastAngle;

							ca.systemAngle = Math.PI / 2 - ca.systemAngle;
							ca.cornerAngle = Utilities.NormalizeAngle(ca.cornerAngle);
							ca.systemAngle = Utilities.NormalizeAngle(ca.systemAngle);
							ca.zOuterAngle = Utilities.NormalizeAngle(ca.zOuterAngle);

							cd.AddAngle(ca.systemAngle, ca.cornerAngle, ca.zOuterAngle);
						}
					}
					// Replaces the whole corner definition, even when no polyline matched and the
					// new definition is empty.
					ir.cornerDefinition = cd;
					RefreshTrees();
				}
			}
		}

		private void propertyGrid1_PropertyValueChanged(object s, PropertyValueChangedEventArgs e)
		{
			// Reacts only when the grid shows the irrigator itself, the changed property is an
			// ApplicationType, and either the old or the new type is VRI_Percent_Based.
			if (propertyGrid1.SelectedObject == ir && 
				e.ChangedItem.PropertyDescriptor.PropertyType == typeof(ApplicationType) && 
				e.OldValue != e.ChangedItem.Value)
			{			
				if ((ApplicationType)e.OldValue == ApplicationType.VRI_Percent_Based ||
					(ApplicationType)e.ChangedItem.Value == ApplicationType.VRI_Percent_Based)
				{
					if (MessageBox.Show("Changing between these types will invalidate all defined rates (% or depth). Do you want to change the type and clear all defined values?", "Clear rates?",
						MessageBoxButtons.YesNo) == DialogResult.Yes)
					{
						// Clear layers
						if (irLayer != null && irLayer.ApplicationLayer != null)
						{
							// Zeroes the value of every polygon in the application layer, then
							// refreshes both buffers so the cleared rates are used.
							for (int i = 0; i < irLayer.ApplicationLayer.PolygonCount; i++)
							{
								irLayer.ApplicationLayer.GetPolygon(i).dValue = 0.0;
							}
							irLayer.UpdateBuffers();
							irLayer.ApplicationLayer.UpdateBuffers();
						}
					}
					else
					{
						// Undo the application type change - don't change it and don't clear anything
						ir.OldApplicationType = (ApplicationType)e.OldValue;
					}
				}
			}			
		}

		private void btnImportAnglesCSV_Click(object sender, EventArgs e)
		{

			if (irLayer != null)
			{
				// The two answers are passed with false as the first argument. The lateral button
				// below passes true instead and asks neither question.
				bool smooth = false;
				if (MessageBox.Show("Do you want to smooth these angles?\r (If they are from a training rotation then you probably do want to)", "Smooth?",
					MessageBoxButtons.YesNo)== DialogResult.Yes)
				{
					smooth = true;
				}

				bool leading = false;
				if (MessageBox.Show("Is this a leading corner?", "Leading?",
					MessageBoxButtons.YesNo)== DialogResult.Yes)
				{
					leading = true;
				}

				irLayer.importCornerAngles(false, smooth, leading);
				RefreshTrees();
			}
		}

		private void btnImportCornerAnglesLateral_Click(object sender, EventArgs e)
		{
			if (irLayer != null)
			{
				irLayer.importCornerAngles(true, false);
				RefreshTrees();
			}
		}


		private void btnExportAnglesCSV_Click(object sender, System.EventArgs e)
		{
			if (irLayer != null)
			{
				irLayer.exportCornerAngles();
			}
		}

		private void btnExportCornerPattern_Click(object sender, EventArgs e)
		{
			if (irLayer != null)
			{
				// Passes true here and false for the file export. RefreshTrees runs even when
				// there is no layer.
				irLayer.exportCornerRates(true);
			}
			RefreshTrees();
		}

		private void btnExportCornerPatternFile_Click(object sender, EventArgs e)
		{
			if (irLayer != null)
			{
				irLayer.exportCornerRates(false);
			}
			RefreshTrees();
		}

		private void btnSimulateApplication_Click(object sender, EventArgs e)
		{
			if (irLayer != null)
			{
				// Delegates the whole simulation to the layer, then refreshes the views.
				irLayer.SimulateCornerApplication();
			}
			RefreshTrees();
		}




		private void cbEG1Enabled_CheckedChanged(object sender, EventArgs e)
		{
			// Does nothing when this end gun is null, because the checkbox then has no model to
			// update.
			if (ir.endGun1 != null)
			{
				ir.endGun1.Enabled = cbEG1Enabled.Checked;
				RefreshTrees();
			}
		}

		private void cbEG2Enabled_CheckedChanged(object sender, EventArgs e)
		{
			if (ir.endGun2 != null)
			{
				ir.endGun2.Enabled = cbEG2Enabled.Checked;
				RefreshTrees();
			}
		}

		private void treeViewAdv1_KeyUp(object sender, KeyEventArgs e)
		{
			// Keeps the selected node in view after arrow-key moves.
			if (e.KeyCode == Keys.Up || e.KeyCode == Keys.Down)
			{
				if (treeViewAdv1.SelectedNode != null)
				{
					treeViewAdv1.ScrollTo(treeViewAdv1.SelectedNode);
				}
			}
		}

		private void btnViewCurrentData_Click(object sender, EventArgs e)
		{
			string output = "";

			if (ir != null)
			{
				// sprinklerCount numbers sprinkler groups, not individual sprinklers, across all
				// nodes. nodeCount rises for every node, including nodes with no groups.
				int sprinklerCount = 1;
				int nodeCount = 1;
                bool foundCorner = false;

				foreach (Node node in ir.nodes)
				{
					foreach (SprinklerGroup group in node.sprinklerGroups)
					{
                        // Insert a header for the corner
                        Span s = ir.FindLastNormalSpan();
                        // Inserts the corner header once, before the first group whose offset
                        // passes the last normal span.
                        if (!foundCorner && s != null && group.XOffset > s.DistanceFromA)
                        {
                            foundCorner = true;
                            output += "----------------------------- CORNER START -----------------------------------\r\n";
                        }
                        // ApplicationValue is in hundredths of a percent, so 9700 means 97%.
                        // Values above that get a wider field; for example, 12340 prints as 123.4.
                        // The "###" format prints a zero as blank.
                        if (group.ApplicationValue > 97 * 100) // Values are in hundredths of a percent
                        {
                            output += string.Format("Sprinkler: {0,3:###}    Node: {1,3:###}    Flow: {2,5:###.0}    Depth: {3,5:###.0}    Percent: {4,9:#######.0}\r\n",
                                sprinklerCount, nodeCount,
                                Math.Round(group.FlowRate, 1), Math.Round(group.ApplicationRate,1), Math.Round(group.ApplicationValue / 100.0, 1));    
                        }
                        else
                        {
                            output += string.Format("Sprinkler: {0,3:###}    Node: {1,3:###}    Flow: {2,5:###.0}    Depth: {3,5:###.0}    Percent: {4,5:###.0}\r\n",
                                sprinklerCount, nodeCount,
                                Math.Round(group.FlowRate, 1), Math.Round(group.ApplicationRate,1), Math.Round(group.ApplicationValue / 100.0, 1));
                        }
						
						sprinklerCount++;

					}
					nodeCount++;
				}
				SendToNotepad(output);
			}
		}

		private void SendToNotepad(string data)
		{
			// Puts the text on the clipboard without keeping it after exit, retrying twice 10 ms
			// apart. Notepad is then started and, after up to 10 seconds of waiting for it to
			// idle, sent Ctrl+V.
			Clipboard.SetDataObject(data, false, 2, 10);
			System.Diagnostics.Process.Start("notepad.exe").WaitForInputIdle(10000);
			SendKeys.Send("^V");
		}

		private void btnCalculateLateralAnglesLayer_Click(object sender, EventArgs e)
		{
		}

		/// <summary>
		/// A radio button switch raises CheckedChanged on both the old and the new button, so each
		/// switch refreshes twice.
		/// </summary>
		private void rbFP1_CheckedChanged(object sender, EventArgs e)
		{
			RefreshTrees();
		}

		private void rbFP2_CheckedChanged(object sender, EventArgs e)
		{
			RefreshTrees();
		}

        private void rbFP3_CheckedChanged(object sender, EventArgs e)
        {
            RefreshTrees();
        }

        private void rbFP4_CheckedChanged(object sender, EventArgs e)
        {
            RefreshTrees();
        }

        private void tbOther_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
		{
			// Releases designer components only on an explicit dispose, then lets the base form
			// dispose the controls.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.tabControl1 = new System.Windows.Forms.TabControl();
            this.tabBasic = new System.Windows.Forms.TabPage();
            this.label1 = new System.Windows.Forms.Label();
            this.tvSpans = new System.Windows.Forms.TreeView();
            this.treeViewAdv1 = new Aga.Controls.Tree.TreeViewAdv();
            this.nodeStateIcon1 = new Aga.Controls.Tree.NodeControls.NodeStateIcon();
            this.nodeTextBox1 = new Aga.Controls.Tree.NodeControls.NodeTextBox();
            this.propertyGrid1 = new System.Windows.Forms.PropertyGrid();
            this.tbEndGun = new System.Windows.Forms.TabPage();
            this.groupBox5 = new System.Windows.Forms.GroupBox();
            this.pgEndGun2 = new System.Windows.Forms.PropertyGrid();
            this.cbEG2Enabled = new System.Windows.Forms.CheckBox();
            this.groupBox4 = new System.Windows.Forms.GroupBox();
            this.pgEndGun1 = new System.Windows.Forms.PropertyGrid();
            this.cbEG1Enabled = new System.Windows.Forms.CheckBox();
            this.tbFieldPlus = new System.Windows.Forms.TabPage();
            this.pgFieldPlus = new System.Windows.Forms.PropertyGrid();
            this.rbFP4 = new System.Windows.Forms.RadioButton();
            this.rbFP3 = new System.Windows.Forms.RadioButton();
            this.rbFP2 = new System.Windows.Forms.RadioButton();
            this.rbFP1 = new System.Windows.Forms.RadioButton();
            this.tbCorner = new System.Windows.Forms.TabPage();
            this.lbAngles = new System.Windows.Forms.ListBox();
            this.btnReadAngles = new System.Windows.Forms.Button();
            this.tbOther = new System.Windows.Forms.TabPage();
            this.btnIOExportDefinition = new System.Windows.Forms.Button();
            this.btnViewCurrentData = new System.Windows.Forms.Button();
            this.gpWaterPattern = new System.Windows.Forms.GroupBox();
            this.btnSimulateApplication = new System.Windows.Forms.Button();
            this.btnExportCornerPatternFile = new System.Windows.Forms.Button();
            this.btnExportCornerRates = new System.Windows.Forms.Button();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.btnCalculateLateralAnglesLayer = new System.Windows.Forms.Button();
            this.btnImportCornerAnglesLateral = new System.Windows.Forms.Button();
            this.btnImportAnglesCSV = new System.Windows.Forms.Button();
            this.btnExportAnglesCSV = new System.Windows.Forms.Button();
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.btnImportCsvFt = new System.Windows.Forms.Button();
            this.btnImportCsv = new System.Windows.Forms.Button();
            this.btnExport = new System.Windows.Forms.Button();
            this.btnImportXml = new System.Windows.Forms.Button();
            this.btnOK = new System.Windows.Forms.Button();
            this.tabControl1.SuspendLayout();
            this.tabBasic.SuspendLayout();
            this.tbEndGun.SuspendLayout();
            this.groupBox5.SuspendLayout();
            this.groupBox4.SuspendLayout();
            this.tbFieldPlus.SuspendLayout();
            this.tbCorner.SuspendLayout();
            this.tbOther.SuspendLayout();
            this.gpWaterPattern.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.groupBox1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tabControl1
            // 
            this.tabControl1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.tabControl1.Controls.Add(this.tabBasic);
            this.tabControl1.Controls.Add(this.tbEndGun);
            this.tabControl1.Controls.Add(this.tbFieldPlus);
            this.tabControl1.Controls.Add(this.tbCorner);
            this.tabControl1.Controls.Add(this.tbOther);
            this.tabControl1.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.tabControl1.Location = new System.Drawing.Point(0, 0);
            this.tabControl1.Name = "tabControl1";
            this.tabControl1.SelectedIndex = 0;
            this.tabControl1.Size = new System.Drawing.Size(962, 490);
            this.tabControl1.TabIndex = 3;
            // 
            // tabBasic
            // 
            this.tabBasic.Controls.Add(this.label1);
            this.tabBasic.Controls.Add(this.tvSpans);
            this.tabBasic.Controls.Add(this.treeViewAdv1);
            this.tabBasic.Controls.Add(this.propertyGrid1);
            this.tabBasic.Location = new System.Drawing.Point(4, 33);
            this.tabBasic.Name = "tabBasic";
            this.tabBasic.Padding = new System.Windows.Forms.Padding(3);
            this.tabBasic.Size = new System.Drawing.Size(954, 453);
            this.tabBasic.TabIndex = 0;
            this.tabBasic.Text = "Basic Setup";
            this.tabBasic.UseVisualStyleBackColor = true;
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.label1.ForeColor = System.Drawing.Color.Red;
            this.label1.Location = new System.Drawing.Point(24, 13);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(250, 32);
            this.label1.TabIndex = 13;
            this.label1.Text = "Note: Changes in this dialog are effective\r\nimmediately and cannot be \'undone\'.";
            // 
            // tvSpans
            // 
            this.tvSpans.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.tvSpans.Location = new System.Drawing.Point(14, 58);
            this.tvSpans.Name = "tvSpans";
            this.tvSpans.Size = new System.Drawing.Size(260, 392);
            this.tvSpans.TabIndex = 11;
            this.tvSpans.AfterSelect += new System.Windows.Forms.TreeViewEventHandler(this.tvSpans_AfterSelect);
            // 
            // treeViewAdv1
            // 
            this.treeViewAdv1.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.treeViewAdv1.BackColor = System.Drawing.SystemColors.Window;
            this.treeViewAdv1.Cursor = System.Windows.Forms.Cursors.Default;
            this.treeViewAdv1.DragDropMarkColor = System.Drawing.Color.Black;
            this.treeViewAdv1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.treeViewAdv1.LineColor = System.Drawing.SystemColors.ControlDark;
            this.treeViewAdv1.Location = new System.Drawing.Point(285, 13);
            this.treeViewAdv1.Model = null;
            this.treeViewAdv1.Name = "treeViewAdv1";
            this.treeViewAdv1.NodeControls.Add(this.nodeStateIcon1);
            this.treeViewAdv1.NodeControls.Add(this.nodeTextBox1);
            this.treeViewAdv1.SelectedNode = null;
            this.treeViewAdv1.Size = new System.Drawing.Size(316, 437);
            this.treeViewAdv1.TabIndex = 6;
            this.treeViewAdv1.Text = "treeViewAdv1";
            this.treeViewAdv1.SelectionChanged += new System.EventHandler(this.treeViewAdv1_SelectionChanged);
            this.treeViewAdv1.KeyUp += new System.Windows.Forms.KeyEventHandler(this.treeViewAdv1_KeyUp);
            // 
            // nodeStateIcon1
            // 
            this.nodeStateIcon1.DataPropertyName = "Icon";
            // 
            // nodeTextBox1
            // 
            this.nodeTextBox1.DataPropertyName = "Text";
            // 
            // propertyGrid1
            // 
            this.propertyGrid1.CategoryForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.propertyGrid1.Dock = System.Windows.Forms.DockStyle.Right;
            this.propertyGrid1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.propertyGrid1.LineColor = System.Drawing.SystemColors.ControlDark;
            this.propertyGrid1.Location = new System.Drawing.Point(607, 3);
            this.propertyGrid1.Name = "propertyGrid1";
            this.propertyGrid1.Size = new System.Drawing.Size(344, 447);
            this.propertyGrid1.TabIndex = 3;
            this.propertyGrid1.PropertyValueChanged += new System.Windows.Forms.PropertyValueChangedEventHandler(this.propertyGrid1_PropertyValueChanged);
            // 
            // tbEndGun
            // 
            this.tbEndGun.Controls.Add(this.groupBox5);
            this.tbEndGun.Controls.Add(this.groupBox4);
            this.tbEndGun.Location = new System.Drawing.Point(4, 33);
            this.tbEndGun.Name = "tbEndGun";
            this.tbEndGun.Padding = new System.Windows.Forms.Padding(3);
            this.tbEndGun.Size = new System.Drawing.Size(954, 453);
            this.tbEndGun.TabIndex = 3;
            this.tbEndGun.Text = "End Guns";
            this.tbEndGun.UseVisualStyleBackColor = true;
            // 
            // groupBox5
            // 
            this.groupBox5.Controls.Add(this.pgEndGun2);
            this.groupBox5.Controls.Add(this.cbEG2Enabled);
            this.groupBox5.Location = new System.Drawing.Point(330, 31);
            this.groupBox5.Name = "groupBox5";
            this.groupBox5.Size = new System.Drawing.Size(304, 416);
            this.groupBox5.TabIndex = 2;
            this.groupBox5.TabStop = false;
            this.groupBox5.Text = "End Gun 2";
            // 
            // pgEndGun2
            // 
            this.pgEndGun2.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.pgEndGun2.CategoryForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.pgEndGun2.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pgEndGun2.LineColor = System.Drawing.SystemColors.ControlDark;
            this.pgEndGun2.Location = new System.Drawing.Point(6, 85);
            this.pgEndGun2.Name = "pgEndGun2";
            this.pgEndGun2.Size = new System.Drawing.Size(292, 325);
            this.pgEndGun2.TabIndex = 1;
            // 
            // cbEG2Enabled
            // 
            this.cbEG2Enabled.AutoSize = true;
            this.cbEG2Enabled.Location = new System.Drawing.Point(102, 40);
            this.cbEG2Enabled.Name = "cbEG2Enabled";
            this.cbEG2Enabled.Size = new System.Drawing.Size(100, 28);
            this.cbEG2Enabled.TabIndex = 0;
            this.cbEG2Enabled.Text = "Enabled";
            this.cbEG2Enabled.UseVisualStyleBackColor = true;
            this.cbEG2Enabled.CheckedChanged += new System.EventHandler(this.cbEG2Enabled_CheckedChanged);
            // 
            // groupBox4
            // 
            this.groupBox4.Controls.Add(this.pgEndGun1);
            this.groupBox4.Controls.Add(this.cbEG1Enabled);
            this.groupBox4.Location = new System.Drawing.Point(8, 31);
            this.groupBox4.Name = "groupBox4";
            this.groupBox4.Size = new System.Drawing.Size(304, 416);
            this.groupBox4.TabIndex = 0;
            this.groupBox4.TabStop = false;
            this.groupBox4.Text = "End Gun 1";
            // 
            // pgEndGun1
            // 
            this.pgEndGun1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)));
            this.pgEndGun1.CategoryForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.pgEndGun1.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pgEndGun1.LineColor = System.Drawing.SystemColors.ControlDark;
            this.pgEndGun1.Location = new System.Drawing.Point(6, 85);
            this.pgEndGun1.Name = "pgEndGun1";
            this.pgEndGun1.Size = new System.Drawing.Size(292, 325);
            this.pgEndGun1.TabIndex = 1;
            // 
            // cbEG1Enabled
            // 
            this.cbEG1Enabled.AutoSize = true;
            this.cbEG1Enabled.Location = new System.Drawing.Point(102, 40);
            this.cbEG1Enabled.Name = "cbEG1Enabled";
            this.cbEG1Enabled.Size = new System.Drawing.Size(100, 28);
            this.cbEG1Enabled.TabIndex = 0;
            this.cbEG1Enabled.Text = "Enabled";
            this.cbEG1Enabled.UseVisualStyleBackColor = true;
            this.cbEG1Enabled.CheckedChanged += new System.EventHandler(this.cbEG1Enabled_CheckedChanged);
            // 
            // tbFieldPlus
            // 
            this.tbFieldPlus.Controls.Add(this.pgFieldPlus);
            this.tbFieldPlus.Controls.Add(this.rbFP4);
            this.tbFieldPlus.Controls.Add(this.rbFP3);
            this.tbFieldPlus.Controls.Add(this.rbFP2);
            this.tbFieldPlus.Controls.Add(this.rbFP1);
            this.tbFieldPlus.Location = new System.Drawing.Point(4, 33);
            this.tbFieldPlus.Name = "tbFieldPlus";
            this.tbFieldPlus.Size = new System.Drawing.Size(954, 453);
            this.tbFieldPlus.TabIndex = 4;
            this.tbFieldPlus.Text = "FieldPLUS";
            this.tbFieldPlus.UseVisualStyleBackColor = true;
            // 
            // pgFieldPlus
            // 
            this.pgFieldPlus.CategoryForeColor = System.Drawing.SystemColors.InactiveCaptionText;
            this.pgFieldPlus.Dock = System.Windows.Forms.DockStyle.Right;
            this.pgFieldPlus.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.pgFieldPlus.LineColor = System.Drawing.SystemColors.ControlDark;
            this.pgFieldPlus.Location = new System.Drawing.Point(610, 0);
            this.pgFieldPlus.Name = "pgFieldPlus";
            this.pgFieldPlus.Size = new System.Drawing.Size(344, 453);
            this.pgFieldPlus.TabIndex = 6;
            // 
            // rbFP4
            // 
            this.rbFP4.AutoSize = true;
            this.rbFP4.Font = new System.Drawing.Font("Microsoft Sans Serif", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbFP4.Location = new System.Drawing.Point(205, 219);
            this.rbFP4.Name = "rbFP4";
            this.rbFP4.Size = new System.Drawing.Size(178, 37);
            this.rbFP4.TabIndex = 5;
            this.rbFP4.TabStop = true;
            this.rbFP4.Text = "FieldPlus 4";
            this.rbFP4.UseVisualStyleBackColor = true;
            this.rbFP4.CheckedChanged += new System.EventHandler(this.rbFP4_CheckedChanged);
            // 
            // rbFP3
            // 
            this.rbFP3.AutoSize = true;
            this.rbFP3.Font = new System.Drawing.Font("Microsoft Sans Serif", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbFP3.Location = new System.Drawing.Point(205, 169);
            this.rbFP3.Name = "rbFP3";
            this.rbFP3.Size = new System.Drawing.Size(178, 37);
            this.rbFP3.TabIndex = 4;
            this.rbFP3.TabStop = true;
            this.rbFP3.Text = "FieldPlus 3";
            this.rbFP3.UseVisualStyleBackColor = true;
            this.rbFP3.CheckedChanged += new System.EventHandler(this.rbFP3_CheckedChanged);
            // 
            // rbFP2
            // 
            this.rbFP2.AutoSize = true;
            this.rbFP2.Font = new System.Drawing.Font("Microsoft Sans Serif", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbFP2.Location = new System.Drawing.Point(205, 119);
            this.rbFP2.Name = "rbFP2";
            this.rbFP2.Size = new System.Drawing.Size(178, 37);
            this.rbFP2.TabIndex = 3;
            this.rbFP2.TabStop = true;
            this.rbFP2.Text = "FieldPlus 2";
            this.rbFP2.UseVisualStyleBackColor = true;
            this.rbFP2.CheckedChanged += new System.EventHandler(this.rbFP2_CheckedChanged);
            // 
            // rbFP1
            // 
            this.rbFP1.AutoSize = true;
            this.rbFP1.Font = new System.Drawing.Font("Microsoft Sans Serif", 21.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rbFP1.Location = new System.Drawing.Point(205, 69);
            this.rbFP1.Name = "rbFP1";
            this.rbFP1.Size = new System.Drawing.Size(178, 37);
            this.rbFP1.TabIndex = 2;
            this.rbFP1.TabStop = true;
            this.rbFP1.Text = "FieldPlus 1";
            this.rbFP1.UseVisualStyleBackColor = true;
            this.rbFP1.CheckedChanged += new System.EventHandler(this.rbFP1_CheckedChanged);
            // 
            // tbCorner
            // 
            this.tbCorner.Controls.Add(this.lbAngles);
            this.tbCorner.Controls.Add(this.btnReadAngles);
            this.tbCorner.Location = new System.Drawing.Point(4, 33);
            this.tbCorner.Name = "tbCorner";
            this.tbCorner.Padding = new System.Windows.Forms.Padding(3);
            this.tbCorner.Size = new System.Drawing.Size(954, 453);
            this.tbCorner.TabIndex = 1;
            this.tbCorner.Text = "Corner Angles";
            this.tbCorner.UseVisualStyleBackColor = true;
            // 
            // lbAngles
            // 
            this.lbAngles.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom)
                        | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.lbAngles.Font = new System.Drawing.Font("Microsoft Sans Serif", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.lbAngles.FormattingEnabled = true;
            this.lbAngles.ItemHeight = 16;
            this.lbAngles.Location = new System.Drawing.Point(8, 59);
            this.lbAngles.MultiColumn = true;
            this.lbAngles.Name = "lbAngles";
            this.lbAngles.Size = new System.Drawing.Size(942, 356);
            this.lbAngles.TabIndex = 1;
            // 
            // btnReadAngles
            // 
            this.btnReadAngles.Location = new System.Drawing.Point(8, 15);
            this.btnReadAngles.Name = "btnReadAngles";
            this.btnReadAngles.Size = new System.Drawing.Size(231, 37);
            this.btnReadAngles.TabIndex = 0;
            this.btnReadAngles.Text = "Read angles from Layer";
            this.btnReadAngles.UseVisualStyleBackColor = true;
            this.btnReadAngles.Click += new System.EventHandler(this.btnReadAngles_Click);
            // 
            // tbOther
            // 
            this.tbOther.Controls.Add(this.btnIOExportDefinition);
            this.tbOther.Controls.Add(this.btnViewCurrentData);
            this.tbOther.Controls.Add(this.gpWaterPattern);
            this.tbOther.Controls.Add(this.groupBox2);
            this.tbOther.Controls.Add(this.groupBox1);
            this.tbOther.Location = new System.Drawing.Point(4, 33);
            this.tbOther.Name = "tbOther";
            this.tbOther.Size = new System.Drawing.Size(954, 453);
            this.tbOther.TabIndex = 2;
            this.tbOther.Text = "Import / Export";
            this.tbOther.UseVisualStyleBackColor = true;
            this.tbOther.Click += new System.EventHandler(this.tbOther_Click);
            // 
            // btnIOExportDefinition
            // 
            this.btnIOExportDefinition.Location = new System.Drawing.Point(425, 306);
            this.btnIOExportDefinition.Name = "btnIOExportDefinition";
            this.btnIOExportDefinition.Size = new System.Drawing.Size(285, 37);
            this.btnIOExportDefinition.TabIndex = 20;
            this.btnIOExportDefinition.Text = "Export Definition (excludes I/O)";
            this.btnIOExportDefinition.UseVisualStyleBackColor = true;
            this.btnIOExportDefinition.Click += new System.EventHandler(this.btnIOExportDefinition_Click);
            // 
            // btnViewCurrentData
            // 
            this.btnViewCurrentData.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnViewCurrentData.Location = new System.Drawing.Point(425, 407);
            this.btnViewCurrentData.Name = "btnViewCurrentData";
            this.btnViewCurrentData.Size = new System.Drawing.Size(285, 37);
            this.btnViewCurrentData.TabIndex = 19;
            this.btnViewCurrentData.Text = "View current sprinkler data";
            this.btnViewCurrentData.UseVisualStyleBackColor = true;
            this.btnViewCurrentData.Click += new System.EventHandler(this.btnViewCurrentData_Click);
            // 
            // gpWaterPattern
            // 
            this.gpWaterPattern.Controls.Add(this.btnSimulateApplication);
            this.gpWaterPattern.Controls.Add(this.btnExportCornerPatternFile);
            this.gpWaterPattern.Controls.Add(this.btnExportCornerRates);
            this.gpWaterPattern.Location = new System.Drawing.Point(18, 277);
            this.gpWaterPattern.Name = "gpWaterPattern";
            this.gpWaterPattern.Size = new System.Drawing.Size(365, 173);
            this.gpWaterPattern.TabIndex = 18;
            this.gpWaterPattern.TabStop = false;
            this.gpWaterPattern.Text = "Water Pattern Exports";
            // 
            // btnSimulateApplication
            // 
            this.btnSimulateApplication.Location = new System.Drawing.Point(45, 72);
            this.btnSimulateApplication.Name = "btnSimulateApplication";
            this.btnSimulateApplication.Size = new System.Drawing.Size(275, 37);
            this.btnSimulateApplication.TabIndex = 19;
            this.btnSimulateApplication.Text = "Simulate application";
            this.btnSimulateApplication.UseVisualStyleBackColor = true;
            this.btnSimulateApplication.Click += new System.EventHandler(this.btnSimulateApplication_Click);
            // 
            // btnExportCornerPatternFile
            // 
            this.btnExportCornerPatternFile.Location = new System.Drawing.Point(45, 29);
            this.btnExportCornerPatternFile.Name = "btnExportCornerPatternFile";
            this.btnExportCornerPatternFile.Size = new System.Drawing.Size(275, 37);
            this.btnExportCornerPatternFile.TabIndex = 18;
            this.btnExportCornerPatternFile.Text = "Export Corner Water File";
            this.btnExportCornerPatternFile.UseVisualStyleBackColor = true;
            this.btnExportCornerPatternFile.Click += new System.EventHandler(this.btnExportCornerPatternFile_Click);
            // 
            // btnExportCornerRates
            // 
            this.btnExportCornerRates.Font = new System.Drawing.Font("Microsoft Sans Serif", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnExportCornerRates.Location = new System.Drawing.Point(45, 130);
            this.btnExportCornerRates.Name = "btnExportCornerRates";
            this.btnExportCornerRates.Size = new System.Drawing.Size(275, 37);
            this.btnExportCornerRates.TabIndex = 17;
            this.btnExportCornerRates.Text = "Export Corner Rates Only";
            this.btnExportCornerRates.UseVisualStyleBackColor = true;
            this.btnExportCornerRates.Click += new System.EventHandler(this.btnExportCornerPattern_Click);
            // 
            // groupBox2
            // 
            this.groupBox2.Controls.Add(this.btnCalculateLateralAnglesLayer);
            this.groupBox2.Controls.Add(this.btnImportCornerAnglesLateral);
            this.groupBox2.Controls.Add(this.btnImportAnglesCSV);
            this.groupBox2.Controls.Add(this.btnExportAnglesCSV);
            this.groupBox2.Location = new System.Drawing.Point(405, 19);
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.Size = new System.Drawing.Size(325, 243);
            this.groupBox2.TabIndex = 17;
            this.groupBox2.TabStop = false;
            this.groupBox2.Text = "Corner / Z angles";
            // 
            // btnCalculateLateralAnglesLayer
            // 
            this.btnCalculateLateralAnglesLayer.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnCalculateLateralAnglesLayer.Location = new System.Drawing.Point(20, 190);
            this.btnCalculateLateralAnglesLayer.Name = "btnCalculateLateralAnglesLayer";
            this.btnCalculateLateralAnglesLayer.Size = new System.Drawing.Size(285, 37);
            this.btnCalculateLateralAnglesLayer.TabIndex = 18;
            this.btnCalculateLateralAnglesLayer.Text = "Calculate lateral angles from layer";
            this.btnCalculateLateralAnglesLayer.UseVisualStyleBackColor = true;
            this.btnCalculateLateralAnglesLayer.Visible = false;
            this.btnCalculateLateralAnglesLayer.Click += new System.EventHandler(this.btnCalculateLateralAnglesLayer_Click);
            // 
            // btnImportCornerAnglesLateral
            // 
            this.btnImportCornerAnglesLateral.Font = new System.Drawing.Font("Microsoft Sans Serif", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnImportCornerAnglesLateral.Location = new System.Drawing.Point(20, 147);
            this.btnImportCornerAnglesLateral.Name = "btnImportCornerAnglesLateral";
            this.btnImportCornerAnglesLateral.Size = new System.Drawing.Size(285, 37);
            this.btnImportCornerAnglesLateral.TabIndex = 17;
            this.btnImportCornerAnglesLateral.Text = "Import angles from CSV (Lateral)";
            this.btnImportCornerAnglesLateral.UseVisualStyleBackColor = true;
            this.btnImportCornerAnglesLateral.Click += new System.EventHandler(this.btnImportCornerAnglesLateral_Click);
            // 
            // btnImportAnglesCSV
            // 
            this.btnImportAnglesCSV.Location = new System.Drawing.Point(20, 37);
            this.btnImportAnglesCSV.Name = "btnImportAnglesCSV";
            this.btnImportAnglesCSV.Size = new System.Drawing.Size(285, 37);
            this.btnImportAnglesCSV.TabIndex = 15;
            this.btnImportAnglesCSV.Text = "Import angles from CSV";
            this.btnImportAnglesCSV.UseVisualStyleBackColor = true;
            this.btnImportAnglesCSV.Click += new System.EventHandler(this.btnImportAnglesCSV_Click);
            // 
            // btnExportAnglesCSV
            // 
            this.btnExportAnglesCSV.Location = new System.Drawing.Point(20, 80);
            this.btnExportAnglesCSV.Name = "btnExportAnglesCSV";
            this.btnExportAnglesCSV.Size = new System.Drawing.Size(285, 37);
            this.btnExportAnglesCSV.TabIndex = 16;
            this.btnExportAnglesCSV.Text = "Export angles to CSV";
            this.btnExportAnglesCSV.UseVisualStyleBackColor = true;
            this.btnExportAnglesCSV.Click += new System.EventHandler(this.btnExportAnglesCSV_Click);
            // 
            // groupBox1
            // 
            this.groupBox1.Controls.Add(this.btnImportCsvFt);
            this.groupBox1.Controls.Add(this.btnImportCsv);
            this.groupBox1.Controls.Add(this.btnExport);
            this.groupBox1.Controls.Add(this.btnImportXml);
            this.groupBox1.Location = new System.Drawing.Point(18, 19);
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.Size = new System.Drawing.Size(365, 243);
            this.groupBox1.TabIndex = 14;
            this.groupBox1.TabStop = false;
            this.groupBox1.Text = "Node, Span, Sprinkler Data";
            // 
            // btnImportCsvFt
            // 
            this.btnImportCsvFt.Font = new System.Drawing.Font("Microsoft Sans Serif", 13.25F);
            this.btnImportCsvFt.Location = new System.Drawing.Point(23, 80);
            this.btnImportCsvFt.Name = "btnImportCsvFt";
            this.btnImportCsvFt.Size = new System.Drawing.Size(314, 37);
            this.btnImportCsvFt.TabIndex = 14;
            this.btnImportCsvFt.Text = "Import Data from CSV (feet/gpm)";
            this.btnImportCsvFt.UseVisualStyleBackColor = true;
            this.btnImportCsvFt.Click += new System.EventHandler(this.btnImportCsvFt_Click);
            // 
            // btnImportCsv
            // 
            this.btnImportCsv.Font = new System.Drawing.Font("Microsoft Sans Serif", 13.25F);
            this.btnImportCsv.Location = new System.Drawing.Point(23, 37);
            this.btnImportCsv.Name = "btnImportCsv";
            this.btnImportCsv.Size = new System.Drawing.Size(314, 37);
            this.btnImportCsv.TabIndex = 11;
            this.btnImportCsv.Text = "Import Data from CSV (metres/lpm)";
            this.btnImportCsv.UseVisualStyleBackColor = true;
            this.btnImportCsv.Click += new System.EventHandler(this.btnImportCSV_Click);
            // 
            // btnExport
            // 
            this.btnExport.Location = new System.Drawing.Point(23, 189);
            this.btnExport.Name = "btnExport";
            this.btnExport.Size = new System.Drawing.Size(314, 37);
            this.btnExport.TabIndex = 12;
            this.btnExport.Text = "Export Data to Xml";
            this.btnExport.UseVisualStyleBackColor = true;
            this.btnExport.Click += new System.EventHandler(this.btnExport_Click);
            // 
            // btnImportXml
            // 
            this.btnImportXml.Location = new System.Drawing.Point(23, 146);
            this.btnImportXml.Name = "btnImportXml";
            this.btnImportXml.Size = new System.Drawing.Size(314, 37);
            this.btnImportXml.TabIndex = 13;
            this.btnImportXml.Text = "Import Data from Xml";
            this.btnImportXml.UseVisualStyleBackColor = true;
            this.btnImportXml.Click += new System.EventHandler(this.btnImportXml_Click);
            // 
            // btnOK
            // 
            this.btnOK.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.btnOK.BackColor = System.Drawing.Color.Transparent;
            this.btnOK.Font = new System.Drawing.Font("Microsoft Sans Serif", 14.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.btnOK.Location = new System.Drawing.Point(4, 492);
            this.btnOK.Name = "btnOK";
            this.btnOK.Size = new System.Drawing.Size(312, 40);
            this.btnOK.TabIndex = 7;
            this.btnOK.Text = "OK";
            this.btnOK.UseVisualStyleBackColor = true;
            this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
            // 
            // frmIrrigator
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(962, 534);
            this.ControlBox = false;
            this.Controls.Add(this.tabControl1);
            this.Controls.Add(this.btnOK);
            this.Name = "frmIrrigator";
            this.Text = "Irrigator";
            this.tabControl1.ResumeLayout(false);
            this.tabBasic.ResumeLayout(false);
            this.tabBasic.PerformLayout();
            this.tbEndGun.ResumeLayout(false);
            this.groupBox5.ResumeLayout(false);
            this.groupBox5.PerformLayout();
            this.groupBox4.ResumeLayout(false);
            this.groupBox4.PerformLayout();
            this.tbFieldPlus.ResumeLayout(false);
            this.tbFieldPlus.PerformLayout();
            this.tbCorner.ResumeLayout(false);
            this.tbOther.ResumeLayout(false);
            this.gpWaterPattern.ResumeLayout(false);
            this.groupBox2.ResumeLayout(false);
            this.groupBox1.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion
	}
}
