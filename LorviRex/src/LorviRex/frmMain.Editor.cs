/*
 * Handles mouse button release in the editor by converting the cursor from pixels to map
 * coordinates, clearing the held-button flags and, in the edit-type modes with the Move tool,
 * committing a dragged vertex to the selected layer. It reads drag state set earlier
 * (currentPoint, currentPoint2, tempPoint1/2, currentSnap), then resets it. Every release ends by
 * clearing mousing and repainting.
 */
using System;
using System.Windows.Forms;
using Microsoft.DirectX;
using LorviRex.Layers;
using TALVIDEX.Common.GIS.Objects;

namespace LorviRex
{
  public partial class frmMain
  {
    private void panel1_MouseUp(object sender, MouseEventArgs e)
    {
      Tool tempTool;
      // Holding Shift swaps in View for this release only, so nothing is committed.
      if (ModifierKeys == Keys.Shift) tempTool = Tool.View; else tempTool = tool;
      double t = e.X;
      double u = e.Y;
      // t and u come back by reference as map easting and northing.
      di.DisplayToCoord(ref t, ref u);

      if (e.Button == MouseButtons.Left)
        leftButDown = false;
      if (e.Button == MouseButtons.Right)
        rightButDown = false;
      switch (mode)
      {
        case Mode.Edit:
        case Mode.VRI:
        case Mode.Sectional:
          {
            switch (tempTool)
            {
              case Tool.Move:
                if (layers.SelectedNode != null)
                {
                  var tag = (Tree.LayerTreeNode)layers.SelectedNode.Tag;
                  currentLayer = tag.Layer;
                }
                else
                  currentLayer = null;
                if (currentLayer == null)
                  break;
                // Only a single-vertex drag commits a move; any other drag state is just discarded
                // below.
                if (currentPoint >= 0 && currentPoint2 < 0 && tempPoint1 == null && tempPoint2 == null)
                {
                  // A nonzero snap type keeps the snapped point's altitude, while a free drop uses
                  // altitude 0.
                  if (currentSnap.type != 0)
                    currentLayer.MovePoint(currentPoint, currentSnap.snapPt.Easting, currentSnap.snapPt.Northing, currentSnap.snapPt.Altitude);
                  else
                    currentLayer.MovePoint(currentPoint, t, u, 0d);
                  if (currentLayer.LayerType == Layer.Type.KeyLayer)
                    ((KeyLayer)currentLayer).UpdateKey();
                  if (currentLayer.LayerType == Layer.Type.PolygonLayer)
                  {
                    var layer = (PolygonLayer)currentLayer;
                    // IsTextPoint gives a polygon index, or -1 when the vertex is not a label
                    // point.
                    if (layer.IsTextPoint(currentPoint) > -1)
                    {
                      propertyGrid1.SelectedObject = layer.GetPolygon(layer.IsTextPoint(currentPoint));
                      lastSelectedPolygon = layer.GetPolygon(layer.IsTextPoint(currentPoint));
                      propertyGrid1.Focus();
                      currentLayer.UpdateBuffers();
                    }
                    else
                      propertyGrid1.SelectedObject = currentLayer;
                  }
                  LayerEdited(currentLayer);
                }
                currentPoint = -1;
                currentPoint2 = -1;
                tempPoint1 = null;
                tempPoint2 = null;
                currentLayer.UpdateBuffers();
                break;
              case Tool.Add:
                break;
              case Tool.Delete:
                currentPoint = -1;
                break;
              case Tool.View:
                break;
            }
            break;
          }
      }
      mousing = false;
      d3dControl_Paint(this, null);
    }

  }
}
