using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using Microsoft.DirectX;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Drawing.Text;
using System.IO;
using System.Management;
using System.Net.Http;
using System.Threading;
using System.Windows.Forms;
using TALVIDEX.Common.Localiser;
using LorviRex.Layers;
using LorviRex.Tree;

namespace LorviRex
{
    public partial class frmMain
        : System.Windows.Forms.Form
    {
        #region "Form Controls and Variables"

        #region Methods

        private void d3dControl_Paint(object sender, System.Windows.Forms.PaintEventArgs e)
        {
            int result = 1;
            try
            {
                if (this.d3dDevice != null && this.d3dDevice.CheckCooperativeLevel(out result))
                {
                    this.startRender();

                    this.di.worldTrans = Matrix.Translation(0, 0, 0);

                    // Camera placement. The Y offset is zoom·cos(pitch)·tan(pitch), and Z is
                    // zoom·cos(pitch). At pitch 0 this gives Y = trY and Z = zoom. At pitch 0.5
                    // rad with zoom 1000 it gives Y ≈ trY + 479 and Z ≈ 878.
                    this.di.viewTrans =
                        Matrix.Multiply(
                            Matrix.Translation(
                                (float)this.di.trX,
                                (float)(this.di.trY + this.di.zoom * System.Math.Cos(this.di.pitch) * System.Math.Tan(this.di.pitch)),
                                (float)(this.di.zoom * System.Math.Cos(this.di.pitch))),
                            Matrix.RotationYawPitchRoll((float)this.di.yaw, (float)this.di.pitch, (float)this.di.roll));
                    this.d3dDevice.Transform.View = this.di.viewTrans;
                    this.d3dDevice.Transform.World = this.di.worldTrans;
                    this.d3dDevice.Transform.Projection = this.di.projTrans;

                    // Lighting is switched off for every frame here, although OnResetDevice turns
                    // it on when the device is reset.
                    this.d3dDevice.RenderState.Ambient = System.Drawing.Color.Gray;
                    this.d3dDevice.RenderState.Lighting = false;

                    this.d3dDevice.BeginScene();

                    int i;
                    // In VRI mode only visible irrigator layers and their visible application and
                    // avoid layers are drawn. All other top-level layers are skipped.
                    if (this.mode == Mode.VRI)
                    {
                        var avoidLayers = new List<Layer>();
                        var applicationLayers = new List<Layer>();
                        var irrigatorLayers = new List<Layer>();
                        // Nodes are walked from last to first, so the first node in the tree is
                        // collected, and drawn, last within each group.
                        for (i = ((TreeModel)this.layers.Model).Nodes.Count - 1; i >= 0; i--)
                        {
                            var node = (LayerTreeNode)((TreeModel)this.layers.Model).Nodes[i];
                            if (node.Layer is IrrigatorLayer && node.Layer.Visible)
                            {
                                irrigatorLayers.Add(node.Layer);
                                var irrigator = (IrrigatorLayer)node.Layer;
                                if (irrigator.ApplicationLayer != null && irrigator.ApplicationLayer.Visible)
                                {
                                    applicationLayers.Add(irrigator.ApplicationLayer);
                                }
                                if (irrigator.AvoidLayer != null && irrigator.AvoidLayer.Visible)
                                {
                                    avoidLayers.Add(irrigator.AvoidLayer);
                                }
                            }
                        }
                        // All application layers are drawn first, then all avoid layers, then all
                        // irrigators. Layers from different irrigators are not interleaved.
                        foreach (var applicationLayer in applicationLayers)
                        {
                            applicationLayer.Render();
                        }
                        foreach (var avoidLayer in avoidLayers)
                        {
                            avoidLayer.Render();
                        }
                        foreach (var irrigatorLayer in irrigatorLayers)
                        {
                            irrigatorLayer.Render();
                        }
                    }
                    else
                    {
                        for (i = ((TreeModel)this.layers.Model).Nodes.Count - 1; i >= 0; i--)
                        {
                            var nd = (LayerTreeNode)((TreeModel)this.layers.Model).Nodes[i];
                            this.renderNode(nd);
                        }
                    }
                    // Temporary editing shapes are drawn after the layers, in every mode.
                    if (this.tempPoly != null)
                    {
                        this.tempPoly.Render();
                    }
                    if (this.tempLn != null)
                    {
                        this.tempLn.Render();
                    }
                    if (this.tempPt != null)
                    {
                        this.tempPt.Render();
                    }
                    // The print area is letterboxed to the page aspect. Landscape inverts
                    // printRatio. Example: ratio 1.5 on an 800×400 control. Because 1.5 < 2, the
                    // area is 600×400 with left = 400 − 300 = 100 and top = 0.
                    if (this.mode == Mode.Print)
                    {
                        double ratio = this.printRatio;
                        if (this.printLandscape)
                        {
                            ratio = 1.0 / this.printRatio;
                        }
                        double left = 0.0;
                        double top = 0.0;
                        double width = 0.0;
                        double height = 0.0;
                        if (ratio < (double)this.d3dControl.Width / (double)this.d3dControl.Height)
                        {
                            left = (double)(this.d3dControl.Width / 2) - (double)this.d3dControl.Height * ratio / 2.0;
                            top = 0.0;
                            width = (double)this.d3dControl.Height * ratio;
                            height = (double)this.d3dControl.Height;
                        }
                        else
                        {
                            left = 0.0;
                            top = (double)(this.d3dControl.Height / 2) - (double)this.d3dControl.Width / ratio / 2.0;
                            width = (double)this.d3dControl.Width;
                            height = (double)this.d3dControl.Width / ratio;
                        }
                        // The blue frame is drawn only on screen, never into a print pass.
                        if (this.printBorder != null && !this.di.isPrinting)
                        {
                            // di.modified is saved here and restored afterwards, so that updating
                            // the border during a paint leaves that flag as it was.
                            bool modified = this.di.modified;
                            // The frame is inset 2 px at the top-left and 3 px at the
                            // bottom-right, so the 4 px line stays inside the print area.
                            double x1 = left + 2.0;
                            double y1 = top + 2.0;
                            double x2 = left + width - 3.0;
                            double y2 = top + height - 3.0;
                            Microsoft.DirectX.Direct3D.Line line = new Microsoft.DirectX.Direct3D.Line(this.di.device);
                            // Five vertices: the last one repeats the first so the rectangle
                            // closes.
                            Microsoft.DirectX.Vector2[] vertexList = new Microsoft.DirectX.Vector2[5];
                            vertexList[0] = new Microsoft.DirectX.Vector2((float)x1, (float)y1);
                            vertexList[1] = new Microsoft.DirectX.Vector2((float)x2, (float)y1);
                            vertexList[2] = new Microsoft.DirectX.Vector2((float)x2, (float)y2);
                            vertexList[3] = new Microsoft.DirectX.Vector2((float)x1, (float)y2);
                            vertexList[4] = new Microsoft.DirectX.Vector2((float)x1, (float)y1);
                            line.Width = 4f;
                            line.Draw(vertexList, System.Drawing.Color.Blue);
                            this.di.DisplayToCoord(ref x2, ref y2);
                            this.printBorder.SetBR(x2, y2);
                            // The border's line width is the shorter side of the corner difference
                            // divided by 120.
                            double minV = System.Math.Min(System.Math.Abs(x1 - x2), System.Math.Abs(y1 - y2)) / 120.0;
                            this.printBorder.SetProperties(0.0, minV, System.Drawing.Color.Blue);
                            this.printBorder.modified = false;
                            this.di.modified = modified;
                        }
                    }
                }
                return;
            }
            catch (Microsoft.DirectX.DirectXException ex2)
            {
                // Refreshes result so the finally block can tell what happened to the device.
                this.d3dDevice.CheckCooperativeLevel(out result);
                return;
            }
            catch (Exception ex3)
            {
                this.d3dDevice.CheckCooperativeLevel(out result);
                Console.WriteLine(ex3);
                return;
            }
            finally
            {
                // This block runs on both the normal and the exception paths, and result holds the
                // last cooperative-level code. One code waits 200 ms and the other rebuilds the
                // device; in either case the scene is not ended or presented.
                if (result == -2005530520)
                {
                    System.Threading.Thread.Sleep(200);
                }
                else if (result == -2005530519)
                {
                    this.InitialiseDevice(this.d3dControl);
                }
                else
                {
                    // Only when neither code came back, and the device is still live and
                    // cooperative, is the scene closed and presented. result starts at 1, so a
                    // null device also lands here and does nothing.
                    if (this.d3dDevice != null)
                    {
                        if (!this.d3dDevice.Disposed)
                        {
                            if (this.d3dDevice.CheckCooperativeLevel(out result))
                            {
                                this.d3dDevice.EndScene();
                                this.stopRender();
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Draws a subtree. Children are drawn last-to-first and before their parent, so the parent
        /// is drawn over them. A hidden or layer-less node hides its whole subtree.
        /// </summary>
        private void renderNode(LayerTreeNode nd)
        {
            if (nd.Layer != null && nd.Layer.Visible)
            {
                for (int i = nd.Nodes.Count - 1; i >= 0; i--)
                {
                    LayerTreeNode nd2 = (LayerTreeNode)nd.Nodes[i];
                    this.renderNode(nd2);
                }
                nd.Layer.Render();
            }
        }

        /// <summary>
        /// Moving the centre changes the coordinates the buffers are built from, so every buffer is
        /// rebuilt.
        /// </summary>
        private void resetCentres(double x, double y)
        {
            this.di.centreX = x;
            this.di.centreY = y;
            this.updateNodeBuffers(this.layers);
        }

        /// <summary>
        /// Rebuilds vertex buffers for a LayerTreeNode, a TreeModel or a TreeViewAdv. Types are
        /// matched exactly by GetType, so subclasses and any other object do nothing. Temporary
        /// shapes and the print border are refreshed only at the model or view level, never per
        /// node.
        /// </summary>
        private void updateNodeBuffers(object ob)
        {
            int result = 0;
            try
            {
                // Nothing is rebuilt while the device is not cooperative. result then decides
                // below whether to wait or to reinitialise.
                if (this.d3dDevice.CheckCooperativeLevel(out result))
                {
                    int i;
                    if (ob.GetType() == typeof(LorviRex.Tree.LayerTreeNode))
                    {
                        LorviRex.Tree.LayerTreeNode layerTreeNode = (LorviRex.Tree.LayerTreeNode)ob;
                        if (layerTreeNode.Layer != null)
                        {
                            layerTreeNode.Layer.UpdateBuffers();
                        }
                        for (i = 0; i < layerTreeNode.Nodes.Count; i++)
                        {
                            this.updateNodeBuffers(layerTreeNode.Nodes[i]);
                        }
                    }
                    else
                    {
                        if (ob.GetType() == typeof(Aga.Controls.Tree.TreeModel))
                        {
                            Aga.Controls.Tree.TreeModel treeModel = (Aga.Controls.Tree.TreeModel)ob;
                            for (i = 0; i < treeModel.Nodes.Count; i++)
                            {
                                this.updateNodeBuffers(treeModel.Nodes[i]);
                            }
                            if (this.tempPt != null)
                            {
                                this.tempPt.UpdateBuffers();
                            }
                            if (this.tempLn != null)
                            {
                                this.tempLn.UpdateBuffers();
                            }
                            if (this.tempPoly != null)
                            {
                                this.tempPoly.UpdateBuffers();
                            }
                            if (this.printBorder != null)
                            {
                                this.printBorder.UpdateBuffers();
                            }
                        }
                        else
                        {
                            if (ob.GetType() == typeof(Aga.Controls.Tree.TreeViewAdv))
                            {
                                Aga.Controls.Tree.TreeModel model = (Aga.Controls.Tree.TreeModel)((Aga.Controls.Tree.TreeViewAdv)ob).Model;
                                for (i = 0; i < model.Nodes.Count; i++)
                                {
                                    this.updateNodeBuffers(model.Nodes[i]);
                                }
                                if (this.tempPt != null)
                                {
                                    this.tempPt.UpdateBuffers();
                                }
                                if (this.tempLn != null)
                                {
                                    this.tempLn.UpdateBuffers();
                                }
                                if (this.tempPoly != null)
                                {
                                    this.tempPoly.UpdateBuffers();
                                }
                                if (this.printBorder != null)
                                {
                                    this.printBorder.UpdateBuffers();
                                }
                            }
                        }
                    }
                }
            }
            catch (Microsoft.DirectX.Direct3D.DeviceLostException ex)
            {
                this.d3dDevice.CheckCooperativeLevel(out result);
            }
            catch (Microsoft.DirectX.Direct3D.DeviceNotResetException ex2)
            {
                this.d3dDevice.CheckCooperativeLevel(out result);
            }
            // Same handling of result as in d3dControl_Paint: wait 200 ms for one code, rebuild
            // the device for the other.
            if (result == -2005530520)
            {
                System.Threading.Thread.Sleep(200);
                return;
            }
            if (result == -2005530519)
            {
                this.InitialiseDevice(this.d3dControl);
            }
        }

        /// <summary>
        /// Recreates the Direct3D device on the given control. Attempts stop once badD3DInit
        /// reaches 3. Any successful creation sets the counter back to 0.
        /// </summary>
        public void InitialiseDevice(System.Windows.Forms.Control frm)
        {
            if (frm != null && this.di != null && !this.isClosing && this.badD3DInit < 3)
            {
                try
                {
                    // The old device is released first. A failure during disposal still clears the
                    // reference, so a fresh device is always attempted.
                    if (this.d3dDevice != null)
                    {
                        this.d3dDevice.Dispose();
                        this.d3dDevice = null;
                    }
                }
                catch (System.Exception ex)
                {
                    this.d3dDevice = null;
                }
                try
                {
                    // The last argument to Initialize follows di.isPrinting.
                    if (this.di.isPrinting)
                    {
                        this.dx.Initialize(true, frm, frm.Width, frm.Height, true);
                    }
                    else
                    {
                        this.dx.Initialize(true, frm, frm.Width, frm.Height, false);
                    }
                    // A null or already disposed device counts as a failed attempt, the same as an
                    // exception.
                    if (this.dx.Device == null)
                    {
                        this.badD3DInit++;
                    }
                    else
                    {
                        if (this.dx.Device.Disposed)
                        {
                            this.badD3DInit++;
                        }
                        else
                        {
                            this.badD3DInit = 0;
                        }
                    }
                    // On the third failure in a row the user may write the adapter settings and
                    // diagnostics to directxDebug.txt next to the application. The file is then
                    // opened with its associated program.
                    if (this.badD3DInit > 2)
                    {
                        if (MessageBox.Show(Localisation.frmMain_Information, Localisation.frmMain_DirectX, System.Windows.Forms.MessageBoxButtons.YesNo, System.Windows.Forms.MessageBoxIcon.Exclamation) == System.Windows.Forms.DialogResult.Yes)
                        {
                            string text = "";
                            text += "Adapter: " + this.dx.CurrentSettings.AdapterOrdinal + "\r\n";
                            text += "Device: " + this.dx.CurrentSettings.DeviceType.ToString() + "\r\n";
                            text += "BehaviousFlags: " + this.dx.CurrentSettings.BehaviorFlags.ToString() + "\r\n";
                            text += "PresentParameters: \r\n" + this.dx.CurrentSettings.PresentParameters.ToString().Replace("\n", "\r\n") + "\r\n";
                            StreamWriter streamWriter = new StreamWriter(AppPath() + "directxDebug.txt");
                            OutputDiagData(ref text, null, new Microsoft.DirectX.Diagnostics.Container(false));
                            streamWriter.Write(text);
                            streamWriter.Close();
                            new System.Diagnostics.Process
                            {
                                EnableRaisingEvents = false,
                                StartInfo = 
					            {
						            FileName = AppPath() + "directxDebug.txt"
					            }
                            }.Start();
                        }
                        // This throw is caught below, which raises badD3DInit past 2. The guard at
                        // the top then blocks any further attempt.
                        throw new Microsoft.DirectX.Direct3D.Direct3DXException(Localisation.frmMain_Device);
                    }
                    // The control, the device and di.device are only updated after a usable device
                    // exists.
                    this.d3dControl = frm;
                    this.d3dDevice = this.dx.Device;
                    this.di.device = this.d3dDevice;
                    // Handlers are attached to each new device. OnResetDevice is then called
                    // directly, so the first setup matches a later reset.
                    this.d3dDevice.DeviceReset += new System.EventHandler(this.OnResetDevice);
                    this.d3dDevice.DeviceResizing += new System.ComponentModel.CancelEventHandler(this.CancelResize);
                    this.d3dDevice.DeviceLost += new System.EventHandler(this.d3dDevice_DeviceLost);
                    this.OnResetDevice(this.d3dDevice, null);
                }
                catch (System.Exception ex)
                {
                    this.badD3DInit++;
                }
            }
        }

        private void CancelResize(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Cancelling stops the library from resetting the device by itself when the control is
            // resized.
            e.Cancel = true;
        }

        private void d3dDevice_DeviceLost(object sender, System.EventArgs e)
        {
        }

        /// <summary>
        /// Reapplies all device state after creation or reset. Device resources are lost on reset,
        /// so every layer and every temporary shape rebuilds its 3D data at the end.
        /// </summary>
        public void OnResetDevice(object sender, System.EventArgs ev)
        {
            try
            {
                if (!this.isClosing && this.d3dControl != null && this.di != null)
                {
                    Microsoft.DirectX.Direct3D.Device device = (Microsoft.DirectX.Direct3D.Device)sender;
                    // The view always covers the whole control, starting at 0,0.
                    this.di.view = new System.Drawing.Rectangle(0, 0, this.d3dControl.Width, this.d3dControl.Height);
                    if (device != null)
                    {
                        if (!device.Disposed)
                        {
                            // 45° field of view, aspect taken from the control, depth range 1 to
                            // 2,000,000. Example: an 800×600 control gives aspect ≈ 1.333.
                            this.di.projTrans = (device.Transform.Projection = Matrix.PerspectiveFovLH(Microsoft.DirectX.Direct3D.Geometry.DegreeToRadian(45f), (float)this.di.view.Width / (float)this.di.view.Height, 1f, 2000000f));
                            device.Transform.Projection = this.di.projTrans;
                            device.Transform.View = Matrix.LookAtLH(new Microsoft.DirectX.Vector3(0f, 0f, -30f), new Microsoft.DirectX.Vector3(3000f, 3000f, 0f), new Microsoft.DirectX.Vector3(0f, 1f, 0f));
                            int maxPrimitiveCount = device.DeviceCaps.MaxPrimitiveCount;
                            int maxVertexIndex = device.DeviceCaps.MaxVertexIndex;
                            Microsoft.DirectX.Direct3D.Viewport viewport = device.Viewport;
                            viewport.Width = this.di.view.Width;
                            viewport.Height = this.di.view.Height;
                            viewport.Y = this.di.view.Y;
                            viewport.X = this.di.view.X;
                            device.Viewport = viewport;

                            device.RenderState.ZBufferEnable = true;
                            device.RenderState.Lighting = true;
                            device.RenderState.CullMode = Microsoft.DirectX.Direct3D.Cull.None;
                            device.RenderState.FillMode = Microsoft.DirectX.Direct3D.FillMode.Solid;
                            device.RenderState.DitherEnable = true;
                            device.RenderState.Clipping = true;
                            device.RenderState.SpecularEnable = true;

                            device.Lights[0].Type = Microsoft.DirectX.Direct3D.LightType.Point;
                            device.Lights[0].Position = new Microsoft.DirectX.Vector3(100f, 100f, -2500f);
                            device.Lights[0].Diffuse = System.Drawing.Color.Gray;
                            device.Lights[0].Specular = System.Drawing.Color.Gray;
                            device.Lights[0].Attenuation0 = 0.09f;
                            device.Lights[0].Attenuation1 = 0.02f;
                            device.Lights[0].Range = 15000f;
                            device.Lights[0].Update();
                            device.Lights[0].Enabled = true;
                            device.Lights[1].Type = Microsoft.DirectX.Direct3D.LightType.Point;
                            device.Lights[1].Position = new Microsoft.DirectX.Vector3(-100f, -100f, -2500f);
                            device.Lights[1].Diffuse = System.Drawing.Color.White;
                            device.Lights[1].Specular = System.Drawing.Color.White;
                            device.Lights[1].Attenuation0 = 0.013f;
                            device.Lights[1].Attenuation1 = 0.03f;
                            device.Lights[1].Range = 15000f;
                            device.Lights[1].Update();
                            // The second light is set up but left off. Only light 0 is enabled.
                            device.Lights[1].Enabled = false;

                            device.RenderState.AntiAliasedLineEnable = false;

                            // Standard alpha blending. The alpha test also discards pixels with
                            // alpha below 2, so nearly transparent pixels never write depth.
                            device.RenderState.AlphaBlendEnable = true;
                            device.RenderState.SourceBlend = Microsoft.DirectX.Direct3D.Blend.SourceAlpha;
                            device.RenderState.DestinationBlend = Microsoft.DirectX.Direct3D.Blend.InvSourceAlpha;
                            device.RenderState.AlphaTestEnable = true;
                            device.RenderState.ReferenceAlpha = 2;
                            device.RenderState.AlphaFunction = Microsoft.DirectX.Direct3D.Compare.GreaterEqual;
                            device.RenderState.Ambient = System.Drawing.Color.Gray;
                            device.RenderState.PointSize = 1f;
                            device.SetSamplerState(0, Microsoft.DirectX.Direct3D.SamplerStageStates.AddressU, 3);
                            device.SetSamplerState(0, Microsoft.DirectX.Direct3D.SamplerStageStates.AddressV, 3);
                            // Layers are reset after the render state is set, in tree order,
                            // parents before children.
                            if (this.layerModel != null)
                            {
                                for (int i = 0; i < this.layerModel.Nodes.Count; i++)
                                {
                                    LayerTreeNode nd = (LayerTreeNode)this.layerModel.Nodes[i];
                                    this.resetNode(nd);
                                }
                            }
                            if (this.tempPt != null)
                            {
                                this.tempPt.Reset3D();
                            }
                            if (this.tempLn != null)
                            {
                                this.tempLn.Reset3D();
                            }
                            if (this.tempPoly != null)
                            {
                                this.tempPoly.Reset3D();
                            }
                            if (this.printBorder != null)
                            {
                                this.printBorder.Reset3D();
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show(Localisation.frmMain_Created);
                    }
                    // The paint handler is attached here, on every call that reaches this point.
                    this.d3dControl.Paint += new System.Windows.Forms.PaintEventHandler(this.d3dControl_Paint);
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show("Error Resetting Device" + ex.Message + " " + ex.Source + " " + ex.TargetSite);
            }
        }

        /// <summary>
        /// Rebuilds a node's 3D data, then its children's. Children are reached only when their
        /// parent has a layer. Out-of-memory is reported to the user rather than thrown.
        /// </summary>
        private void resetNode(LayerTreeNode nd)
        {
            if (!this.isClosing)
            {
                try
                {
                    if (nd.Layer != null)
                    {
                        nd.Layer.Reset3D();
                        for (int i = 0; i < nd.Nodes.Count; i++)
                        {
                            this.resetNode((LayerTreeNode)nd.Nodes[i]);
                        }
                    }
                }
                catch (System.OutOfMemoryException ex)
                {
                    MessageBox.Show(Localisation.frmMain_LorviRex1);
                }
            }
        }

        public void startRender()
        {
            try
            {
                // Clears colour to white and depth to 1.0, the far limit, so any drawn geometry
                // passes the depth test.
                this.d3dDevice.Clear(Microsoft.DirectX.Direct3D.ClearFlags.Target | Microsoft.DirectX.Direct3D.ClearFlags.ZBuffer, System.Drawing.Color.White, 1.0f, 0);
            }

            catch (Microsoft.DirectX.DirectXException ex)
            {
                this.d3dDevice_DeviceLost(this.d3dDevice, null);
            }
        }

        public void stopRender()
        {
            try
            {
                // Nothing is presented while printing, so the frame stays off screen.
                if (!this.di.isPrinting)
                {
                    this.d3dDevice.Present();
                }
            }
            catch (Microsoft.DirectX.DirectXException ex)
            {
                this.d3dDevice_DeviceLost(this.d3dDevice, null);
            }
        }

        #endregion

        #region Events

        private void tsNew_ButtonClick(object sender, System.EventArgs e)
        {
            if (this.tsNew.DropDown != null)
            {
                this.tsNew.ShowDropDown();
            }
            // d3dControl_Paint never reads its arguments, so a null PaintEventArgs is accepted.
            // This pattern repeats in the handlers below.
            d3dControl_Paint(this, null);
        }

        private void tsOpen_Click(object sender, System.EventArgs e)
        {
            this.mnuFileOpenFarm_Click(this, new System.EventArgs());
            d3dControl_Paint(this, null);
        }

        private void tsSave_Click(object sender, System.EventArgs e)
        {
            this.mnuFileSaveFarm_Click(this, new System.EventArgs());
            d3dControl_Paint(this, null);
        }

        private void tsImport_Click(object sender, System.EventArgs e)
        {
            this.mnuFileImportPts_Click(this, new System.EventArgs());
            d3dControl_Paint(this, null);
        }

        private async void tsEdit_Click(object sender, System.EventArgs e)
        {
            await this.ChangeMode(Mode.Edit);
        }

        private async void tsVRIMode_Click(object sender, System.EventArgs e)
        {
            await this.ChangeMode(Mode.VRI);
        }

        private async void tsSectionalMode_Click(object sender, System.EventArgs e)
        {
            await this.ChangeMode(Mode.Sectional);
        }

        private async void tsPrint_Click(object sender, System.EventArgs e)
        {
            await this.ChangeMode(Mode.Print);
        }

        /// <summary>
        /// Only flips vriMode. The drawing mode itself is changed through ChangeMode.
        /// </summary>
        private void tsModeVRI_Click(object sender, System.EventArgs e)
        {
            this.vriMode = !this.vriMode;
            d3dControl_Paint(this, null);
        }

        private void tsInsert_Click(object sender, System.EventArgs e)
        {
            this.ChangeTool(Tool.Insert);
            d3dControl_Paint(this, null);
        }

        private void tsAdd_Click(object sender, System.EventArgs e)
        {
            this.ChangeTool(Tool.Add);
            d3dControl_Paint(this, null);
        }

        private void tsMove_Click(object sender, System.EventArgs e)
        {
            this.ChangeTool(Tool.Move);
            d3dControl_Paint(this, null);
        }

        private void tsZoom_Click(object sender, System.EventArgs e)
        {
            this.ChangeTool(Tool.View);
            d3dControl_Paint(this, null);
        }

        private void tsDelete_Click(object sender, System.EventArgs e)
        {
            this.ChangeTool(Tool.Delete);
            d3dControl_Paint(this, null);
        }

        private void tsSelect_Click(object sender, System.EventArgs e)
        {
            this.ChangeTool(Tool.Select);
            d3dControl_Paint(this, null);
        }

        private void tsMeasure_Click(object sender, System.EventArgs e)
        {
            this.ChangeTool(Tool.Measure);
            d3dControl_Paint(this, null);
        }

        private void tsVRIpaddockRates_Click(object sender, EventArgs e)
        {
            this.ChangeTool(Tool.SetPaddockRate);
            d3dControl_Paint(this, null);
        }

        private void tsUpload_Click(object sender, EventArgs e)
        {
            this.ChangeTool(Tool.Upload);
            d3dControl_Paint(this, null);
        }

        private void tsSendLayer_Click(object sender, EventArgs e)
        {
            this.ChangeTool(Tool.SendLayer);
            d3dControl_Paint(this, null);
        }

        /// <summary>
        /// Edits per-polygon values through the rates table. The irrigator case edits its
        /// application layer, and the table is told whether the values are percentages.
        /// </summary>
        private void tsVRIRateTable_Click(object sender, System.EventArgs e)
        {
            if (this.currentLayer != null && this.currentLayer is LorviRex.Layers.IrrigatorLayer)
            {
                LorviRex.Layers.IrrigatorLayer irrigatorLayer = (LorviRex.Layers.IrrigatorLayer)this.currentLayer;
                if (irrigatorLayer.ApplicationLayer != null)
                {
                    List<TALVIDEX.Common.GIS.Objects.Polygon> polyList = new List<TALVIDEX.Common.GIS.Objects.Polygon>();
                    for (int i = 0; i < irrigatorLayer.ApplicationLayer.PolygonCount; i++)
                    {
                        polyList.Add(irrigatorLayer.ApplicationLayer.GetPolygon(i));
                    }
                    frmVRIRatesTable rtb = new frmVRIRatesTable(polyList, this.di, irrigatorLayer.ApplicationType == TALVIDEX.VRI.ApplicationType.VRI_Percent_Based);
                    if (rtb.ShowDialog() == DialogResult.OK)
                    {
                        // Each edited value is written to every polygon index it lists. Buffers
                        // are rebuilt once afterwards so the new values show.
                        foreach (frmVRIRatesTable.EditedValue ev in rtb.editedValues)
                        {
                            foreach (int polyIndex in ev.polygonIndices)
                            {
                                irrigatorLayer.ApplicationLayer.GetPolygon(polyIndex).dValue = ev.newValue;
                            }
                        }
                        irrigatorLayer.ApplicationLayer.UpdateBuffers();
                    }
                }
            }
            // handle the sectionals version also
            if (this.currentLayer != null && this.currentLayer is PolygonLayer && mode == Mode.Sectional)
            {
                LorviRex.Layers.PolygonLayer polyLayer = (LorviRex.Layers.PolygonLayer)this.currentLayer;
                if (polyLayer != null)
                {
                    List<TALVIDEX.Common.GIS.Objects.Polygon> polyList = new List<TALVIDEX.Common.GIS.Objects.Polygon>();
                    for (int i = 0; i < polyLayer.PolygonCount; i++)
                    {
                        polyList.Add(polyLayer.GetPolygon(i));
                    }
                    frmVRIRatesTable rtb = new frmVRIRatesTable(polyList, this.di, false);
                    if (rtb.ShowDialog() == DialogResult.OK)
                    {
                        foreach (frmVRIRatesTable.EditedValue ev in rtb.editedValues)
                        {
                            foreach (int polyIndex in ev.polygonIndices)
                            {
                                polyLayer.GetPolygon(polyIndex).dValue = ev.newValue;
                            }
                        }
                        polyLayer.UpdateBuffers();
                    }
                }
            }
        }

        private void tsVRISendSectionalFieldNET_Click(object sender, EventArgs e)
        {
            // check the current layer.
            if (this.currentLayer != null && this.currentLayer.LayerType == Layers.Layer.Type.PolygonLayer && mode == Mode.Sectional)
            {
                string geoJson = ((PolygonLayer)this.currentLayer).toGeoJSON();
                // prompt for a name
                frm1ValueCancel frm = new frm1ValueCancel("Please enter the name for the new plan in FieldNET");
                // Cancelling the name prompt sends nothing.
                if (frm.ShowDialog() == DialogResult.OK)
                {
                    // send the plan to the server to send to FieldNET
                    TALVIDEX.VRI.FieldNETVRIUpload.UploadSectionalPolygonsToFieldNET(geoJson, frm.getValue());
                }
            }

        }


        private void tsUndo_Click(object sender, EventArgs e)
        {
            this.mnuEditUndo_Click(this, new System.EventArgs());
            d3dControl_Paint(this, null);
        }

        #endregion

        #endregion
    }
}
