using System;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;
using Aga.Controls.Tree;
using TALVIDEX.Common.GIS;
using LorviRex.Layers;
using LorviRex.Tree;
using Irrigator = TALVIDEX.VRI.Irrigator;

namespace LorviRex
{
    /// <summary>
    /// The irrigation (VRI) jobs of the window: new irrigation layers, the tree of VRI mode, the
    /// plan calculation and upload, the controller's status and the lateral base.
    /// </summary>
    public partial class frmMain : Form
    {
        /// <summary>
        /// The layer whose first irrigator gets its lateral base from the next left click on the
        /// map while the tool is Tool.SetLateralBase.
        /// </summary>
        private IrrigatorLayer lateralBaseLayer;

        /// <summary>
        /// A VRI irrigation layer in the folder new layers go into, its application and avoid
        /// layers under it, and its machine defined in the irrigator dialog, standing at the
        /// centre of the view.
        /// </summary>
        private void mnuNewIrrigation_Click(object sender, EventArgs e)
        {
            IrrigatorLayer ly = new IrrigatorLayer(di);
            LayerTreeNode nd = AddNewLayer(ly);
            if (nd == null)
                return;
            AddChildNodesRecursive(nd);

            double x = pnlRender.Width / 2, y = pnlRender.Height / 2;
            di.DisplayToCoord(ref x, ref y);
            using (frmIrrigator frm = new frmIrrigator(ly, (LayerTreeNode)nd.Parent, Functions.recalcLatLonWGS84(new TALVIDEX.Common.GIS.Objects.Point(x, y), di.coordSystem, di.version)))
                frm.ShowDialog(this);
            ly.UpdateBuffers();
            SaveToWorking(ly, ParentID(nd), nd.Index);
            checkVRImode(false);
            SelectLayer(ly);
            propertyGrid1.Refresh();
            d3dControl_Paint(this, null);
        }

        #region VRI tree

        /// <summary>
        /// The tree shows the project, but in VRI mode what that mode draws: each irrigation layer
        /// with its application and avoid layers (layerModelVRI, made again each time). The same
        /// layer stays selected where the tree shown holds it, else the first.
        /// </summary>
        private void ShowModeTree()
        {
            Layer selected = currentLayer;
            TreeModel shown = layerModel;
            if (mode == Mode.VRI)
            {
                layerModelVRI = new TreeModel();
                AddIrrigatorNodes(layerModel.Root, layerModelVRI.Root);
                shown = layerModelVRI;
            }
            if (layers.Model == shown)
                return;
            layers.Model = shown;
            layers.ExpandAll();
            if (!SelectLayer(selected) && shown.Nodes.Count > 0)
                SelectTreeNode((LayerTreeNode)shown.Nodes[0]);
        }

        private void AddIrrigatorNodes(Node parent, Node vriRoot)
        {
            foreach (Node child in parent.Nodes)
            {
                LayerTreeNode nd = child as LayerTreeNode;
                if (nd != null && nd.Layer is IrrigatorLayer)
                {
                    LayerTreeNode shown = new LayerTreeNode(nd.Layer);
                    vriRoot.Nodes.Add(shown);
                    AddChildNodesRecursive(shown);
                }
                else
                    AddIrrigatorNodes(child, vriRoot);
            }
        }

        /// <summary>
        /// Selects the node of layer in the tree shown (FindLayerNode is in frmMain.LayerOps.cs);
        /// false when it holds none.
        /// </summary>
        private bool SelectLayer(Layer layer)
        {
            LayerTreeNode nd = FindLayerNode(((TreeModel)layers.Model).Root, layer);
            if (nd != null)
                SelectTreeNode(nd);
            return nd != null;
        }

        /// <summary>
        /// The project tree's node of the layer a node of the VRI tree shows: saving, deleting and
        /// adding work there. Any other node is given back as it is.
        /// </summary>
        private LayerTreeNode RealNode(LayerTreeNode nd)
        {
            Node top = nd;
            while (top != null && top.Parent != null)
                top = top.Parent;
            if (nd == null || layerModelVRI == null || top != layerModelVRI.Root)
                return nd;
            return FindLayerNode(layerModel.Root, nd.Layer) ?? nd;
        }

        #endregion

        #region Plan and controller

        /// <summary>
        /// The plan dialog (save to disk, upload to FieldNET or straight to the controller) for the
        /// current irrigation layer; it works on the layer's first irrigator.
        /// </summary>
        private void tsVRIcalcApplication_Click(object sender, EventArgs e)
        {
            IrrigatorLayer ly = currentLayer as IrrigatorLayer;
            if (ly == null)
                return;
            if (ly.GetIrrigator(0) == null)
            {
                MessageBox.Show("The layer has no irrigator: double-click it to define one");
                return;
            }
            using (frmUploadVRIPlan frm = new frmUploadVRIPlan(ly))
                frm.ShowDialog(this);
        }

        /// <summary>
        /// What the current irrigator's controller says of its running state and its position.
        /// </summary>
        private void tsVRIviewStatus_Click(object sender, EventArgs e)
        {
            IrrigatorLayer ly = currentLayer as IrrigatorLayer;
            Irrigator ir = ly == null ? null : ly.GetIrrigator(0);
            if (ir == null)
                return;
            Cursor = Cursors.WaitCursor;
            string runtime = ir.Hostname == "" ? null : ControllerRequest(ir, "GET RUNTIME");
            string position = runtime == null ? null : ControllerRequest(ir, "GET POSITION");
            Cursor = Cursors.Default;
            if (position == null)
            {
                MessageBox.Show("Irrigator not found at " + ir.Hostname + ":" + ir.TcpPort, tsVRIviewStatus.Text);
                return;
            }

            // RUNTIME mode state nodes flow pressure; POSITION A lat lon speed, B lat lon speed.
            string[] r = runtime.Split(' ');
            string[] p = position.Split(' ');
            string text = r.Length == 6 ? string.Format("Mode: {1}\r\nState: {2}\r\nNodes: {3}\r\nFlow: {4}\r\nPressure: {5}\r\n", r) : runtime + "\r\n";
            text += p.Length == 7 ? string.Format("A: Lat {1} Lon {2} Speed {3}\r\nB: Lat {4} Lon {5} Speed {6}", p) : position;
            MessageBox.Show(text, ir.Name + " - " + tsVRIviewStatus.Text);
        }

        /// <summary>
        /// One request to the irrigator's controller (one per connection; the controller closes it
        /// after its reply); null when it does not answer.
        /// </summary>
        private static string ControllerRequest(Irrigator ir, string request)
        {
            try
            {
                using (TcpClient client = new TcpClient(ir.Hostname, ir.TcpPort))
                {
                    NetworkStream stream = client.GetStream();
                    stream.ReadTimeout = 3000;
                    byte[] data = Encoding.ASCII.GetBytes(request);
                    stream.Write(data, 0, data.Length);
                    using (StreamReader reader = new StreamReader(stream, Encoding.ASCII))
                        return reader.ReadToEnd().Trim();
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The next left click on the map sets the lateral base of the current layer's irrigator
        /// (see SetLateralBase_MouseDown).
        /// </summary>
        private void tsVRIsetLateralBase_Click(object sender, EventArgs e)
        {
            lateralBaseLayer = currentLayer as IrrigatorLayer;
            if (lateralBaseLayer == null || lateralBaseLayer.GetIrrigator(0) == null)
                return;
            ChangeTool(Tool.SetLateralBase);
            pnlRender.MouseDown -= SetLateralBase_MouseDown;
            pnlRender.MouseDown += SetLateralBase_MouseDown;
        }

        /// <summary>
        /// The map panel's second MouseDown handler (after panel1_MouseDown, which leaves this
        /// tool alone): the clicked point becomes the irrigator's LateralBasePosition, then the
        /// View tool is back.
        /// </summary>
        private void SetLateralBase_MouseDown(object sender, MouseEventArgs e)
        {
            if (tool != Tool.SetLateralBase || e.Button != MouseButtons.Left)
                return;
            double x = e.X, y = e.Y;
            di.DisplayToCoord(ref x, ref y);
            lateralBaseLayer.GetIrrigator(0).LateralBasePosition = Functions.recalcLatLonWGS84(new TALVIDEX.Common.GIS.Objects.Point(x, y), di.coordSystem, di.version);
            lateralBaseLayer.UpdateBuffers();
            LayerTreeNode nd = FindLayerNode(layerModel.Root, lateralBaseLayer);
            if (nd != null)
                SaveToWorking(lateralBaseLayer, ParentID(nd), nd.Index);
            ChangeTool(Tool.View);
            propertyGrid1.Refresh();
            d3dControl_Paint(this, null);
        }

        #endregion
    }
}
