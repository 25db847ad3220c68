/*
 * Builds its list once, in the constructor, by walking the tree depth-first so each layer comes
 * before those under it. The layers list and the list box items are kept in the same order, so a
 * checked index maps straight back to its layer. OK is enabled only while at least one item is
 * checked, which ItemCheck tracks. Check-all sets every item, which raises ItemCheck for each one
 * and so keeps OK right.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TALVIDEX.Common.Localiser;
using LorviRex.Layers;
using LorviRex.Tree;

namespace LorviRex
{
	/// <summary>
	/// Dialog listing, with check boxes, the layers of the given types anywhere under a tree node.
	/// OK (possible once one is checked) leaves the checked ones in selectedLayers, in tree order;
	/// Cancel leaves it empty.
	/// </summary>
	public class SelectLayer : System.Windows.Forms.Form
	{
		public List<Layer> selectedLayers = new List<Layer>();
		private List<Layer> layers = new List<Layer>();

		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.CheckedListBox lbLayers;
		private System.Windows.Forms.CheckBox cbAll;
		private System.Windows.Forms.Button btnOK;
		private System.Windows.Forms.Button btnCancel;

		public SelectLayer(LayerTreeNode node, Layer.Type[] types, string title)
		{
			InitializeComponent();
			Text = title;
			AddLayers(node, new List<Layer.Type>(types));
			foreach (Layer l in layers)
				lbLayers.Items.Add(l.Name);
			btnOK.Enabled = false;
		}

		private void AddLayers(LayerTreeNode node, List<Layer.Type> types)
		{
			// A child that is not a LayerTreeNode is skipped along with everything under it.
			foreach (Aga.Controls.Tree.Node child in node.Nodes)
			{
				LayerTreeNode ln = child as LayerTreeNode;
				if (ln == null)
					continue;
				if (ln.Layer != null && types.Contains(ln.Layer.LayerType))
					layers.Add(ln.Layer);
				// Recurses even when this node's layer is not a wanted type, so matches in deeper
				// folders are still found.
				AddLayers(ln, types);
			}
		}

		private void lbLayers_ItemCheck(object sender, ItemCheckEventArgs e)
		{
			// The new state is not in CheckedItems until after this event.
			int count = lbLayers.CheckedItems.Count + (e.NewValue == CheckState.Checked ? 1 : 0) - (e.CurrentValue == CheckState.Checked ? 1 : 0);
			btnOK.Enabled = count > 0;
		}

		private void cbAll_CheckedChanged(object sender, EventArgs e)
		{
			for (int i = 0; i < lbLayers.Items.Count; i++)
				lbLayers.SetItemChecked(i, cbAll.Checked);
		}

		private void btnOK_Click(object sender, EventArgs e)
		{
			selectedLayers.Clear();
			foreach (int i in lbLayers.CheckedIndices)
				selectedLayers.Add(layers[i]);
			DialogResult = DialogResult.OK;
			Close();
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.lbLayers = new System.Windows.Forms.CheckedListBox();
			this.cbAll = new System.Windows.Forms.CheckBox();
			this.btnOK = new System.Windows.Forms.Button();
			this.btnCancel = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(12, 9);
			this.label1.Name = "label1";
			this.label1.Text = Localisation.SelectLayer_Layers;
			// 
			// lbLayers
			// 
			this.lbLayers.CheckOnClick = true;
			this.lbLayers.Location = new System.Drawing.Point(12, 28);
			this.lbLayers.Name = "lbLayers";
			this.lbLayers.Size = new System.Drawing.Size(300, 184);
			this.lbLayers.TabIndex = 0;
			this.lbLayers.ItemCheck += new System.Windows.Forms.ItemCheckEventHandler(this.lbLayers_ItemCheck);
			// 
			// cbAll
			// 
			this.cbAll.AutoSize = true;
			this.cbAll.Location = new System.Drawing.Point(12, 222);
			this.cbAll.Name = "cbAll";
			this.cbAll.TabIndex = 1;
			this.cbAll.Text = Localisation.SelectLayer_All;
			this.cbAll.CheckedChanged += new System.EventHandler(this.cbAll_CheckedChanged);
			// 
			// btnOK
			// 
			this.btnOK.Location = new System.Drawing.Point(156, 218);
			this.btnOK.Name = "btnOK";
			this.btnOK.Size = new System.Drawing.Size(75, 23);
			this.btnOK.TabIndex = 2;
			this.btnOK.Text = "OK";
			this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
			// 
			// btnCancel
			// 
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Location = new System.Drawing.Point(237, 218);
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Size = new System.Drawing.Size(75, 23);
			this.btnCancel.TabIndex = 3;
			this.btnCancel.Text = "Cancel";
			// 
			// SelectLayer
			// 
			this.AcceptButton = this.btnOK;
			this.CancelButton = this.btnCancel;
			this.ClientSize = new System.Drawing.Size(324, 253);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.lbLayers);
			this.Controls.Add(this.cbAll);
			this.Controls.Add(this.btnOK);
			this.Controls.Add(this.btnCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "SelectLayer";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
