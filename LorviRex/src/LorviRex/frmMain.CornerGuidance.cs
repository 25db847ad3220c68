/*
 * Generates corner-arm guidance geometry for a pivot circle, and simulates how a corner arm or a
 * Z-shaped corner would follow an existing guidance layer. calcCornerSystemReinke steps a track
 * point around the pivot circle. At each step it sweeps the arm angle down from the widest setting
 * until a sample leaves the field polygon or the tip moves too far. It then smooths neighbouring
 * angles and publishes points and lines. The two simulations ask the user for a layer and order
 * its points by bearing around the pivot tower. They place the span where a circle around each
 * point meets the pivot's outer circle and split the result into good and bad-angle layers. All
 * results go under the layer-tree node chosen by getTopNode.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.Security.Cryptography.X509Certificates;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using TALVIDEX.Common;
using TALVIDEX.Common.GIS.Objects;
using TALVIDEX.Common.GIS;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;
using BitMiracle.LibTiff.Classic;
using LorviRex.Layers;
using LorviRex.Layers.LayerObjects;
using LorviRex.Tree;
using Localiser = TALVIDEX.Common.Localiser;
using System.Drawing.Drawing2D;

namespace LorviRex
{
    public partial class frmMain : Form
    {
      /// <summary>
      /// Walks a track point around the circle of radius radPivot about pivot.towerPt between the
      /// pivot's start and end angles. At each position it sweeps the arm from maxAngle downward
      /// and stops at the first angle where a sample falls outside pgon or the tip has moved too
      /// far; that stopping angle is recorded. The recorded steps are then smoothed so neighbouring
      /// arm angles differ by at most maxAngleGap, drawn into a point layer and a polyline layer,
      /// and inserted into the tree.
      /// </summary>
      private void calcCornerSystemReinke(Pivot pivot, PolygonLayer pgon, double radPivot, double cornerWholeLength, double cornerSpanLength, double cornerStartAngle, bool lagging, bool simulate, double extensionLength, double parentTravel, double endTravelPrecision, double insideBuffer, double outsideBuffer)
      {
          // pl collects one wheel point per recorded step, and pll the pivot-to-tip and
          // wheel-to-wheel lines; both are filled in the smoothing loop and inserted into the tree
          // at the end.
          PointLayer pl = new PointLayer(di);
          PolylineLayer pll = new PolylineLayer(di);
          TALVIDEX.Common.GIS.Objects.Point pivotPoint = pivot.towerPt;

          // In simulate mode no geometry is generated: the arm is tested against a user-chosen
          // point layer with isReinke set, and the lead direction is taken as the opposite of
          // frmCornerGuideSetup.directionLagging rather than from lagging.
          if (simulate)
          {
              simulateCornerArm(pivot, cornerSpanLength, cornerWholeLength, !frmCornerGuideSetup.directionLagging, false, true, insideBufferAngle, outsideBufferAngle);
              return;
          }
          // beginSpacing is the sideways offset of the two wheel points; wheelDirectionAngle below
          // turns it into an angle off the arm bearing.
          double beginSpacing = 7.0;
          //size of spacing at ends
          double parentTravelInLinear = parentTravel;
          double endTravelInLinear = endTravelPrecision;
          double extensionLengthInLinear = extensionLength;
          // Scales the end travel by extensionLength / parentTravel to get the largest tip
          // movement allowed per step while the arm is closing. Example: endTravelPrecision 2,
          // extensionLength 50, parentTravel 4 gives 2 * 50 / 4 = 25. A parentTravel of zero makes
          // this infinite or NaN, and then the distance test in the sweep never ends it.
          double spacingAtTheEnds = endTravelInLinear * extensionLengthInLinear / parentTravelInLinear;
          double maxAngleGap = 0.16;
          // The sweep runs in degrees from maxAngle down to calcStartAngle: outsideBufferAngle
          // raises the lower end and insideBufferAngle lowers the upper end, so both buffers
          // narrow the window. With both buffers at 0 the window is 17.99 to 162.01 degrees, at
          // most about 5761 steps of 0.025.
          double calcStartAngle = 17.9900 + outsideBufferAngle;
          double maxAngle = (180.0 - 17.99) - insideBufferAngle;
          double circumfrence = radPivot * 2 * Math.PI;
          double pointSpacing = circumfrence / endTravelPrecision;
          // pointSpacing is the number of steps in a full turn, so rotation = 2π *
          // endTravelPrecision / circumference = endTravelPrecision / radPivot radians, and the
          // track point moves an arc of endTravelPrecision per step. Example: radPivot 400 and
          // endTravelPrecision 2 give rotation 0.005 rad and about 1257 steps per full turn.
          double rotation = (2.0 * Math.PI) / pointSpacing;
          double minRadian = -400;
          double maxRadian = 400;
          double currentRadian;
          double directionMultiplier = 1;
          // Lagging starts at the start angle and walks currentRadian down toward maxValue;
          // otherwise the walk starts at the end angle and goes up toward minValue.
          // directionMultiplier mirrors the arm and wheel angles to the other side of the track
          // radius for the second case.
          if (lagging)
          {
              // The angle in degrees is converted to radians and subtracted from the constant, so
              // a larger pivot angle gives a smaller currentRadian. maxValue and minValue use the
              // same transform, so the loop bounds match.
              currentRadian = 7.853981633974483 - pivot.startAngle * Math.PI / 180;
              directionMultiplier = 1;
          }
          else
          {
              currentRadian = 7.853981633974483 - pivot.endAngle * Math.PI / 180;
              // Equal start and end angles mean a full circle; moving the start 2π lower lets the
              // upward walk cover a whole turn before it reaches minValue.
              if (pivot.endAngle == pivot.startAngle)
                  currentRadian -= 2 * Math.PI;
              directionMultiplier = -1;
          }
          // maxValue comes from the end angle and is the far bound of the lagging walk; minValue
          // comes from the start angle and is the far bound of the other walk.
          double maxValue = 7.853981633974483 - pivot.endAngle * Math.PI / 180;
          double minValue = 7.853981633974483 - pivot.startAngle * Math.PI / 180;
          // The same full-circle rule for the lagging walk: maxValue sits 2π below minValue, so
          // the downward walk from minValue covers a whole turn.
          if (minValue == maxValue)
              maxValue -= 2 * Math.PI;
          // The wheel offset angle carries the direction sign, so the two wheel points mirror
          // together with the arm.
          double wheelDirectionAngle = directionMultiplier * Math.Atan((beginSpacing * 0.3048) / cornerSpanLength);
          double lastRadianDelta = cornerStartAngle * (Math.PI / 180) + directionMultiplier * 0.105;
          double angle;
          double calcEndAngle;
          // Five parallel lists get one entry per recorded step, all at the same index. They hold
          // the +offset wheel point, the track point with its radian in dValue, the arm tip with
          // its arm angle in dValue, the span-length point on the arm bearing, and the -offset
          // wheel point. They must stay the same length, because the smoothing loop reads all five
          // by index.
          ArrayList leadingPoints = new ArrayList();
          ArrayList endPoints = new ArrayList();
          ArrayList pivotPointsAL = new ArrayList();
          ArrayList cornerPointsAL = new ArrayList();
          ArrayList cornerPointArray = new ArrayList();
          // pointIndex counts every step, recorded or not.
          int pointIndex = 0;
          // Runs until currentRadian passes the far bound; the test must agree with the step
          // direction chosen at the bottom of the loop.
          while ((currentRadian > maxValue && lagging) || (currentRadian < minValue && !lagging))
          {
              TALVIDEX.Common.GIS.Objects.Point leadingPoint = null;
              TALVIDEX.Common.GIS.Objects.Point trailingPoint = null;
              TALVIDEX.Common.GIS.Objects.Point trailingPointi = null;
              TALVIDEX.Common.GIS.Objects.Point endPoint = null;
              TALVIDEX.Common.GIS.Objects.Point at1of8 = null;
              TALVIDEX.Common.GIS.Objects.Point at1_5of8 = null;
              TALVIDEX.Common.GIS.Objects.Point at2of8 = null;
              TALVIDEX.Common.GIS.Objects.Point at2_5of8 = null;
              TALVIDEX.Common.GIS.Objects.Point at3of8 = null;
              TALVIDEX.Common.GIS.Objects.Point at3_5of8 = null;
              TALVIDEX.Common.GIS.Objects.Point at4of8 = null;
              TALVIDEX.Common.GIS.Objects.Point at4_5of8 = null;
              TALVIDEX.Common.GIS.Objects.Point at5of8 = null;
              TALVIDEX.Common.GIS.Objects.Point at5_5of8 = null;
              TALVIDEX.Common.GIS.Objects.Point at6of8 = null;
              TALVIDEX.Common.GIS.Objects.Point at6_5of8 = null;
              TALVIDEX.Common.GIS.Objects.Point at7of8 = null;
              TALVIDEX.Common.GIS.Objects.Point at7_5of8 = null;
              // The track point: where the arm's inner end sits on the circle at this step.
              double xp = pivotPoint.Easting + Math.Cos(currentRadian) * radPivot;
              double yp = pivotPoint.Northing + Math.Sin(currentRadian) * radPivot;
              double startingAngle = 0;
              // Sweeps from maxAngle downward, and on exit startingAngle holds the arm angle in
              // radians of the last angle tried. Without a break, the loop ends with angle at or
              // below calcStartAngle and startingAngle at the last angle above it.
              for (angle = maxAngle; angle > calcStartAngle; angle -= 0.025)
              {
                  startingAngle = angle * Math.PI / 180.0;
                  // delx and dely form the full-length arm vector; the sample points below scale
                  // it by fractions, so every sample lies on the same bearing.
                  double delx = Math.Cos(currentRadian + startingAngle * directionMultiplier) * cornerWholeLength;
                  double dely = Math.Sin(currentRadian + startingAngle * directionMultiplier) * cornerWholeLength;
                  leadingPoint = new TALVIDEX.Common.GIS.Objects.Point(xp + delx, yp + dely);
                  // The two wheel points sit at cornerSpanLength, turned by +wheelDirectionAngle
                  // and -wheelDirectionAngle off the arm bearing.
                  trailingPoint = new TALVIDEX.Common.GIS.Objects.Point(xp + Math.Cos(currentRadian + startingAngle * directionMultiplier + wheelDirectionAngle) * cornerSpanLength, yp + Math.Sin(currentRadian + startingAngle * directionMultiplier + wheelDirectionAngle) * cornerSpanLength);
                  trailingPointi = new TALVIDEX.Common.GIS.Objects.Point(xp + Math.Cos(currentRadian + startingAngle * directionMultiplier - wheelDirectionAngle) * cornerSpanLength, yp + Math.Sin(currentRadian + startingAngle * directionMultiplier - wheelDirectionAngle) * cornerSpanLength);
                  // endPoint lies on the arm bearing at cornerSpanLength, between the two wheel
                  // points.
                  endPoint = new TALVIDEX.Common.GIS.Objects.Point(xp + Math.Cos(currentRadian + startingAngle * directionMultiplier) * cornerSpanLength, yp + Math.Sin(currentRadian + startingAngle * directionMultiplier) * cornerSpanLength);
                  // Sample points along the arm from 1/8 to 7.5/8 of its whole length, every 1/16,
                  // so a boundary crossing between the pivot and the tip is caught.
                  at1of8 = new TALVIDEX.Common.GIS.Objects.Point(xp + delx * 1 / 8.0, yp + dely * 1 / 8.0);
                  at1_5of8 = new TALVIDEX.Common.GIS.Objects.Point(xp + delx * 1.5 / 8.0, yp + dely * 1.5 / 8.0);
                  at2of8 = new TALVIDEX.Common.GIS.Objects.Point(xp + delx * 2 / 8.0, yp + dely * 2 / 8.0);
                  at2_5of8 = new TALVIDEX.Common.GIS.Objects.Point(xp + delx * 2.5 / 8.0, yp + dely * 2.5 / 8.0);
                  at3of8 = new TALVIDEX.Common.GIS.Objects.Point(xp + delx * 3 / 8.0, yp + dely * 3 / 8.0);
                  at3_5of8 = new TALVIDEX.Common.GIS.Objects.Point(xp + delx * 3.5 / 8.0, yp + dely * 3.5 / 8.0);
                  at4of8 = new TALVIDEX.Common.GIS.Objects.Point(xp + delx * 4 / 8.0, yp + dely * 4 / 8.0);
                  at4_5of8 = new TALVIDEX.Common.GIS.Objects.Point(xp + delx * 4.5 / 8.0, yp + dely * 4.5 / 8.0);
                  at5of8 = new TALVIDEX.Common.GIS.Objects.Point(xp + delx * 5 / 8.0, yp + dely * 5 / 8.0);
                  at5_5of8 = new TALVIDEX.Common.GIS.Objects.Point(xp + delx * 5.5 / 8.0, yp + dely * 5.5 / 8.0);
                  at6of8 = new TALVIDEX.Common.GIS.Objects.Point(xp + delx * 6 / 8.0, yp + dely * 6 / 8.0);
                  at6_5of8 = new TALVIDEX.Common.GIS.Objects.Point(xp + delx * 6.5 / 8.0, yp + dely * 6.5 / 8.0);
                  at7of8 = new TALVIDEX.Common.GIS.Objects.Point(xp + delx * 7 / 8.0, yp + dely * 7 / 8.0);
                  at7_5of8 = new TALVIDEX.Common.GIS.Objects.Point(xp + delx * 7.5 / 8.0, yp + dely * 7.5 / 8.0);
                  //calc angle, check if the angle is > than required
                  if (cornerPointsAL.Count > 0)
                  {
                      // endPoints and cornerPointsAL are filled together, so endPoints is never empty here.
                      double d = TALVIDEX.Common.GIS.Functions.distance((TALVIDEX.Common.GIS.Objects.Point)endPoints[endPoints.Count - 1], endPoint);
                      // This applies only when the arm angle is smaller than the angle where the
                      // previous sweep stopped. If the span-length point has then moved more than
                      // spacingAtTheEnds from its last recorded position, the sweep stops.
                      // Example: with spacingAtTheEnds 25, a move of 26 ends the sweep even if
                      // every sample is still inside pgon.
                      if (((lastRadianDelta - startingAngle) > 0 && d > spacingAtTheEnds))
                          break;
                  }

                  // A negative checkInside result for any sampled point ends the sweep at this
                  // angle; the checks are split over several statements but all apply the same
                  // rule.
                  if (pgon.checkInside(trailingPoint) < 0 || pgon.checkInside(trailingPointi) < 0 || pgon.checkInside(endPoint) < 0 || pgon.checkInside(leadingPoint) < 0)
                      break;
                  if (pgon.checkInside(at1of8) < 0 || pgon.checkInside(at1_5of8) < 0 || pgon.checkInside(at2of8) < 0 || pgon.checkInside(at2_5of8) < 0)
                      break;
                  if (pgon.checkInside(at3of8) < 0 || pgon.checkInside(at3_5of8) < 0 || pgon.checkInside(at4of8) < 0 || pgon.checkInside(at4_5of8) < 0)
                      break;
                  if (pgon.checkInside(at5of8) < 0 || pgon.checkInside(at5_5of8) < 0 || pgon.checkInside(at6of8) < 0 || pgon.checkInside(at6_5of8) < 0)
                      break;
                  if (pgon.checkInside(at7of8) < 0 || pgon.checkInside(at7_5of8) < 0)
                      break;
              }
              // calcEndAngle keeps the previous step's stopping angle and lastRadianDelta takes
              // this step's, whether or not this step is recorded.
              calcEndAngle = lastRadianDelta;
              lastRadianDelta = startingAngle;
              // A step is recorded only if the sweep got past maxAngle; when the very first angle
              // fails, angle still equals maxAngle and the step adds nothing to any list.
              if (angle < maxAngle)
              {
                  double delta = (calcEndAngle - startingAngle);
                  if (pointIndex == 0)
                      delta = 0;
                  if (delta < maxRadian)
                      maxRadian = delta;
                  if (delta > minRadian)
                      minRadian = delta;
                  // The arm angle rides on the tip point's dValue; the smoothing loop reads it and
                  // rewrites it there.
                  leadingPoint.dValue = startingAngle;
                  cornerPointsAL.Add(trailingPoint);
                  cornerPointArray.Add(trailingPointi);
                  // A new track point carries currentRadian in dValue, so the smoothing loop can
                  // rebuild the arm from it.
                  TALVIDEX.Common.GIS.Objects.Point p = new TALVIDEX.Common.GIS.Objects.Point(xp, yp);
                  p.dValue = currentRadian;
                  pivotPointsAL.Add(p);
                  leadingPoints.Add(leadingPoint);
                  endPoints.Add(endPoint);
              }
              // The step direction must match the loop condition: down for lagging, up otherwise.
              if (lagging)
                  currentRadian -= rotation;
              else
                  currentRadian += rotation;
              pointIndex++;
          }
          // firstTangent and lastTangent take the raw arm angles at index 0 and at the last index;
          // they are compared afterwards for full circles.
          double firstTangent = 0.0;
          double lastTangent = 0.0;
          double lastd = 0;
          // Walks the recorded steps backwards, from the last to the first, so each step is
          // limited against the step recorded after it.
          for (int i = cornerPointsAL.Count - 1; i >= 0; i--)
          {
              //corner postion
              TALVIDEX.Common.GIS.Objects.Point cornerPt1 = (TALVIDEX.Common.GIS.Objects.Point)cornerPointsAL[i];
              TALVIDEX.Common.GIS.Objects.Point cornerPt2 = (TALVIDEX.Common.GIS.Objects.Point)cornerPointArray[i];

              //track position
              TALVIDEX.Common.GIS.Objects.Point trackPt = (TALVIDEX.Common.GIS.Objects.Point)pivotPointsAL[i];
              TALVIDEX.Common.GIS.Objects.Point cornerPolePt = (TALVIDEX.Common.GIS.Objects.Point)leadingPoints[i];
              TALVIDEX.Common.GIS.Objects.Point cornerPolePt2 = (TALVIDEX.Common.GIS.Objects.Point)endPoints[i];

              double pointAngle = trackPt.dValue;
              //if two angles exist get difference for tangent calc
              double tangentAngle = lastd - cornerPolePt.dValue;
              lastd = cornerPolePt.dValue;
              //if this is beginning of arc
              if (i == cornerPointsAL.Count - 1)
              {
                  lastTangent = cornerPolePt.dValue;
              }
              else if (i == 0)
              {
                  firstTangent = cornerPolePt.dValue;
              }
              // The first visited step has no neighbour, so it is never adjusted.
              if (i == cornerPointsAL.Count - 1)
                  tangentAngle = 0.0;
              // When the drop exceeds maxAngleGap (0.16 rad), the arm is opened to exactly
              // maxAngleGap below the neighbour. Example: neighbour 1.00 and this step 0.70 give a
              // drop of 0.30, so v = 0.70 + 0.30 - 0.16 = 0.84. Because lastd becomes v, the next
              // step is limited against 0.84 and the limit chains down the list. Steps that open
              // wider than their neighbour are left alone.
              if (tangentAngle > maxAngleGap)
              {
                  double v = cornerPolePt.dValue + tangentAngle - maxAngleGap;
                  cornerPolePt = new TALVIDEX.Common.GIS.Objects.Point(trackPt.Easting + Math.Cos(pointAngle + v * directionMultiplier) * cornerWholeLength, trackPt.Northing + Math.Sin(pointAngle + v * directionMultiplier) * cornerWholeLength);
                  cornerPolePt.dValue = v;
                  lastd = v;
                  cornerPt1 = new TALVIDEX.Common.GIS.Objects.Point(trackPt.Easting + Math.Cos(pointAngle + v * directionMultiplier + wheelDirectionAngle) * cornerSpanLength, trackPt.Northing + Math.Sin(pointAngle + v * directionMultiplier + wheelDirectionAngle) * cornerSpanLength);
                  cornerPt2 = new TALVIDEX.Common.GIS.Objects.Point(trackPt.Easting + Math.Cos(pointAngle + v * directionMultiplier - wheelDirectionAngle) * cornerSpanLength, trackPt.Northing + Math.Sin(pointAngle + v * directionMultiplier - wheelDirectionAngle) * cornerSpanLength);
                  cornerPolePt2 = new TALVIDEX.Common.GIS.Objects.Point(trackPt.Easting + Math.Cos(pointAngle + v * directionMultiplier) * cornerSpanLength, trackPt.Northing + Math.Sin(pointAngle + v * directionMultiplier) * cornerSpanLength);
                  // Writing back into all four lists keeps them aligned, so the drawing below uses
                  // the adjusted geometry.
                  cornerPointsAL[i] = cornerPt1;
                  cornerPointArray[i] = cornerPt2;
                  endPoints[i] = cornerPolePt2;
                  leadingPoints[i] = cornerPolePt;
              }
              // Each recorded step adds its +offset wheel point to pl and two lines to pll: pivot
              // centre to track point to arm tip, and a segment between the two wheel points.
              pl.Add((TALVIDEX.Common.GIS.Objects.Point)cornerPointsAL[i]);
              TALVIDEX.Common.GIS.Objects.Point[] a = new TALVIDEX.Common.GIS.Objects.Point[] { pivotPoint, trackPt, (TALVIDEX.Common.GIS.Objects.Point)leadingPoints[i] };
              TALVIDEX.Common.GIS.Objects.Point[] line = new TALVIDEX.Common.GIS.Objects.Point[] { (TALVIDEX.Common.GIS.Objects.Point)cornerPointsAL[i], (TALVIDEX.Common.GIS.Objects.Point)cornerPointArray[i] };
              pll.Add(a);
              pll.Add(line);
          }
          // For a full circle the last and first steps meet, so their raw arm angles are compared.
          // A difference above 0.105 rad shows a localised message containing lastTangent minus
          // that amount, in degrees rounded to 2 places.
          if (pivot.startAngle == pivot.endAngle)
          {
              if (Math.Abs(lastTangent - firstTangent) > 0.105)
              {
                  var msg = Localiser.Localisation.frmMain_AngleTo;
                  MessageBox.Show(String.Format(msg, Math.Round(((lastTangent - 0.105) * 180 / Math.PI), 2)));
              }
          }
          // The layer tree needs at least one root node here, since node is dereferenced right
          // away.
          LorviRex.Tree.LayerTreeNode node = getTopNode();
          pl.style = PointLayer.styles.circle;
          pl.pointSize = 0.8f;
          pl.UpdateBuffers();
          pl.Name = Localiser.Localisation.frmMain_Points1;
          // The point layer is saved with the parent layer's ID and the child count taken before
          // insertion, then inserted at position 0; the polyline layer goes in at position 1,
          // below it.
          SaveToWorking(pl, node.Layer.ID, node.Nodes.Count);
          node.InsertChild(0, new LayerTreeNode(pl));
          pl.UpdateBuffers();
          pl = null;
          pll.lineSize = 0.6f;
          pll.lineColor = Color.Green;
          pll.Name = Localiser.Localisation.frmMain_Angles;
          node.InsertChild(1, new LayerTreeNode(pll));
          pll.UpdateBuffers();
          pll = null;
      }

      /// <summary>
      /// Picks the node that new layers go under. With exactly one root it uses that root;
      /// otherwise it takes the top ancestor of the current selection that still has a Tag, falling
      /// back to the first root. It returns null only when the tree has no root nodes.
      /// </summary>
      private LorviRex.Tree.LayerTreeNode getTopNode()
      {
          LorviRex.Tree.LayerTreeNode node = null;
          if (((Aga.Controls.Tree.TreeModel)layers.Model).Nodes.Count == 1)
          {
              node = (LorviRex.Tree.LayerTreeNode)((Aga.Controls.Tree.TreeModel)layers.Model).Nodes[0];
          }
          else
          {
              Aga.Controls.Tree.TreeNodeAdv tn = this.currentNode;
              if (tn != null)
              {
                  // Climbs while the parent carries a Tag, stopping at the highest ancestor whose
                  // parent has none.
                  while (tn.Parent != null && tn.Parent.Tag != null)
                      tn = tn.Parent;
                  node = (LorviRex.Tree.LayerTreeNode)tn.Tag;
              }
          }
          if (node == null && ((Aga.Controls.Tree.TreeModel)layers.Model).Nodes.Count > 0)
          {
              node = (LorviRex.Tree.LayerTreeNode)((Aga.Controls.Tree.TreeModel)layers.Model).Nodes[0];
          }
          return node;
      }

      /// <summary>
      /// The menu handler stops when SetupCornerGuidance returns false. Otherwise it simulates with
      /// cornerPivot, cornerSpanLength, cornerOverhangLength and the buffer angles, then repaints
      /// the 3D view by calling d3dControl_Paint directly.
      /// </summary>
      private void mnuLayerSimulateZGuidanceToolStripMenuItem_Click(object sender, EventArgs e)
      {
          if (!SetupCornerGuidance())
              return;
          simulateZcorner(cornerPivot, cornerSpanLength, cornerOverhangLength, frmCornerGuideSetup.directionLagging, insideBufferAngle, outsideBufferAngle);
          d3dControl_Paint(this, null);
      }


      /// <summary>
      /// Asks for a polyline layer under the selected node's parent and orders its vertices around
      /// cornerPivot.towerPt. For each consecutive pair more than 0.2 apart, it places the span's
      /// inner end where a circle around the vertex meets the pivot's outer circle. Each placement
      /// becomes a five-point line: tower, span end, vertex, and two points perpendicular to the
      /// travel direction at the span distance and at span plus overhang.
      /// </summary>
      private void simulateZcorner(Pivot cornerPivot, double cornerSpanLength, double overhangLength, bool directionLagging, double insideBufferAngle, double outsideBufferAngle)
      {

          //pivot point of corner
          double pivotRadius = cornerPivot.wheelPoints[cornerPivot.wheelPoints.Count - 1].Easting;
          // pivotRadius is read from the Easting of the last wheel point, so wheelPoints must be
          // non-empty. A bend sharper than allowable_angle degrees at the span end or at the
          // vertex marks the placement as bad, and insideBufferAngle tightens the limit; for
          // example, 5 gives 160.
          double allowable_angle = 165 - insideBufferAngle;

          Layer.Type[] types = new Layer.Type[] { Layer.Type.PolylineLayer };
          // layers.SelectedNode must be set and have a parent, because both are dereferenced
          // before the dialog opens.
          SelectLayer screen = new SelectLayer((LorviRex.Tree.LayerTreeNode)layers.SelectedNode.Parent.Tag, types, Localiser.Localisation.frmMain_GuidanceLayer);
          if (screen.ShowDialog() == DialogResult.OK)
          {
              PolylineLayer gLayer = (PolylineLayer)screen.selectedLayers[0];
              ArrayList sortedPoints = new ArrayList();
              TALVIDEX.Common.GIS.Objects.Point[] pointArray = new TALVIDEX.Common.GIS.Objects.Point[gLayer.PointCount];

              for (int i = 0; i < gLayer.PointCount; i++)
              {
                  pointArray[i] = gLayer.GetPoint(i);
              }
              // The first two vertices are taken as given and seed the order; the layer needs at
              // least two points, or these reads throw IndexOutOfRangeException.
              TALVIDEX.Common.GIS.Objects.Point point = pointArray[0];
              sortedPoints.Add(point);
              point = pointArray[1];
              sortedPoints.Add(point);

              //prepopulate the list then order the rest by the clocked angle
              while (sortedPoints.Count < pointArray.Length)
              {
                  // Each pass appends the unsorted point with the smallest bearing step from the
                  // last added point, measured around the tower and wrapped into 0..2π. Example:
                  // last point at bearing 6.0 rad and candidates at 0.2 and 5.5 rad give steps of
                  // about 0.48 and 5.78, so the point at 0.2 is picked.
                  int pointIndex = -1;
                  double angle = 9e99;

                  for (int i = 0; i < pointArray.Length; i++)
                  {
                      TALVIDEX.Common.GIS.Objects.Point point1 = pointArray[i];

                      // ArrayList.Contains compares with Equals, so a point equal to one already
                      // placed is never added again.
                      if (!sortedPoints.Contains(point1))
                      {
                          // direction to latest sorted point
                          double angle1 = TALVIDEX.Common.GIS.Functions.getAngle(cornerPivot.towerPt, point);

                          // direction to point in list of un-sorted points
                          double angle2 = TALVIDEX.Common.GIS.Functions.getAngle(cornerPivot.towerPt, point1);
                          double angleDif = angle2 - angle1;

                          if (angleDif < 0)
                          {
                              angleDif = angleDif + 2 * Math.PI;
                          }

                          if (angleDif < angle)
                          {
                              pointIndex = i;
                              angle = angleDif;
                          }
                      }
                  }
                  // When no candidate is left, the ordering ends early, so sortedPoints can be
                  // shorter than pointArray.
                  if ((pointIndex < 0) || pointIndex >= pointArray.Length)
                  {
                      break;
                  }
                  point = pointArray[pointIndex];
                  sortedPoints.Add(point);
              }

              //get overhang location
              TALVIDEX.Common.GIS.Objects.Point lastPoint = null;

              // pll receives placements that pass the angle test, and pllbad receives those that
              // fail plus the marker for a vertex the span cannot reach.
              PolylineLayer pll = new PolylineLayer(di);
              PolylineLayer pllbad = new PolylineLayer(di);
              if (sortedPoints.Count > 0)
              {
                  lastPoint = (TALVIDEX.Common.GIS.Objects.Point)sortedPoints[0];
                  // Pairs each vertex with the one before it in sorted order.
                  for (int corner_spindle_counter = 1; corner_spindle_counter < sortedPoints.Count; ++corner_spindle_counter)
                  {
                      TALVIDEX.Common.GIS.Objects.Point currentPoint = (TALVIDEX.Common.GIS.Objects.Point)sortedPoints[corner_spindle_counter];
                      if (lastPoint != null)
                      {
                          //calc  distance to next guidance point
                          double angle = TALVIDEX.Common.GIS.Functions.getAngle(lastPoint, currentPoint);
                          double d = TALVIDEX.Common.GIS.Functions.distance(lastPoint, currentPoint);
                          // Pairs 0.2 or less apart produce no placement, though lastPoint still
                          // advances past them.
                          if (d > 0.2)
                          {
                              // The circle of radius cornerSpanLength plus a constant around the
                              // vertex is intersected with the circle of radius pivotRadius around
                              // the tower, giving the candidate spots for the span's inner end.
                              TALVIDEX.Common.GIS.Objects.Point[] cckPts = TALVIDEX.Common.GIS.Functions.getCirclesIntersection(currentPoint, cornerSpanLength + 0.3048, cornerPivot.towerPt, pivotRadius);
                              // No intersection means the vertex is out of reach. A message is
                              // shown, a vertex-to-tower segment goes into the bad layer, and the
                              // whole walk stops, so later vertices get no placement.
                              if (cckPts.Length == 0)
                              {
                                  MessageBox.Show(Localiser.Localisation.frmMain_Pivot);
                                  TALVIDEX.Common.GIS.Objects.Point[] graypoints = new TALVIDEX.Common.GIS.Objects.Point[] { currentPoint, cornerPivot.towerPt };
                                  pllbad.Add(graypoints);
                                  lastPoint = currentPoint;
                                  break;
                              }
                              else
                              {
                                  double dd = cornerSpanLength + 0.3048;
                                  //if lagging direction use index 0 else use index 1
                                  TALVIDEX.Common.GIS.Objects.Point[] newPoints = new TALVIDEX.Common.GIS.Objects.Point[] { cornerPivot.towerPt, cckPts[0], currentPoint, new TALVIDEX.Common.GIS.Objects.Point(currentPoint.Easting + Math.Cos(angle - Math.PI / 2) * dd, currentPoint.Northing + Math.Sin(angle - Math.PI / 2) * dd), new TALVIDEX.Common.GIS.Objects.Point(currentPoint.Easting + Math.Cos(angle - Math.PI / 2) * (dd + overhangLength), currentPoint.Northing + Math.Sin(angle - Math.PI / 2) * (dd + overhangLength)) };
                                  // Intersection 0 is used when lagging and 1 otherwise; the
                                  // cckPts[0] placed in the array above is overwritten here in
                                  // both cases.
                                  if (directionLagging)
                                      newPoints[1] = cckPts[0];
                                  else
                                      newPoints[1] = cckPts[1];
                                  // centerangle is the turn at the vertex between span end→vertex
                                  // and vertex→first offset point. pivotAngle below is the turn at
                                  // the span end between tower→span end and span end→vertex. Both
                                  // come from the acos of the normalised dot product, so they lie
                                  // in 0..π.
                                  double dx = newPoints[2].Easting - newPoints[1].Easting;
                                  double dy = newPoints[2].Northing - newPoints[1].Northing;
                                  double dx2 = newPoints[3].Easting - newPoints[2].Easting;
                                  double dy2 = newPoints[3].Northing - newPoints[2].Northing;
                                  double centerangle = Math.Acos((dx * dx2 + dy * dy2) / (Math.Sqrt(dx * dx + dy * dy) * Math.Sqrt(dx2 * dx2 + dy2 * dy2)));
                                  dx = newPoints[1].Easting - newPoints[0].Easting;
                                  dy = newPoints[1].Northing - newPoints[0].Northing;
                                  dx2 = newPoints[2].Easting - newPoints[1].Easting;
                                  dy2 = newPoints[2].Northing - newPoints[1].Northing;
                                  double pivotAngle = Math.Acos((dx * dx2 + dy * dy2) / (Math.Sqrt(dx * dx + dy * dy) * Math.Sqrt(dx2 * dx2 + dy2 * dy2)));
                                  double center_angle = Math.Abs(centerangle * 180 / Math.PI);
                                  double pivot_angle_center_angle = Math.Abs(pivotAngle * 180 / Math.PI);
                                  // Example: with allowable_angle 160, a vertex turn of 170
                                  // degrees sends the line to pllbad even if the span-end turn is
                                  // small.
                                  if (center_angle > allowable_angle || pivot_angle_center_angle > allowable_angle)
                                  {
                                      pllbad.Add(newPoints);
                                  }
                                  else
                                  {
                                      pll.Add(newPoints);
                                  }
                              }
                          }
                      }
                      // lastPoint moves on after every pair, including skipped ones, so the next
                      // pair starts at this vertex.
                      lastPoint = currentPoint;
                  }
              }
              LorviRex.Tree.LayerTreeNode node = getTopNode();
              pll.lineSize = 0.8f;
              pll.lineColor = Color.Green;
              pll.Name = Localiser.Localisation.frmMain_Simulation;
              node.InsertChild(0, new LayerTreeNode(pll));
              pll.UpdateBuffers();
              pllbad.lineSize = 0.8f;
              pllbad.lineColor = Color.Red;
              pllbad.Name = Localiser.Localisation.frmMain_BadAngle;
              // Both layers go in at position 0, so the bad-angle layer ends up above the good
              // one.
              node.InsertChild(0, new LayerTreeNode(pllbad));
              pllbad.UpdateBuffers();
          }
      }

      /// <summary>
      /// Works like simulateZcorner but on a point layer: the span end is found at exactly
      /// cornerSpanLength from each point, and arm and wheel lines are drawn for each placement.
      /// leading picks the other intersection and mirrors the wheel offset; isValley keeps the arm
      /// on the bearing from span end to point, and otherwise the bearing is turned by the wheel
      /// angle first. Points the span cannot reach are skipped silently, and the sorted points are
      /// also drawn as a guidance polyline.
      /// </summary>
      private void simulateCornerArm(Pivot cornerPivot, double cornerSpanLength, double cornerWholeLength, bool leading, bool isValley, bool isReinke, double insideBufferAngle, double outsideBufferAngle)
      {
          // pivot point of corner arm
          double pivotRadius = cornerPivot.wheelPoints[cornerPivot.wheelPoints.Count - 1].Easting;
          // Converts the wheel offset to an angle off the arm bearing as atan(offset /
          // cornerSpanLength); isReinke uses a larger offset and so a wider angle.
          double wheelDirectionAngle = Math.Atan(1.6255998984 / cornerSpanLength);
          if (isReinke)
              wheelDirectionAngle = Math.Atan(2.1336 / cornerSpanLength);

          // minLength is the span length, used both for the reach circle and for the wheel points.
          double minLength = cornerSpanLength;

          double directionMultiplier = 1; // used for array generation
          if (leading)
              directionMultiplier = -1;
          // This is the allowed window in degrees for the turn at the span end: 16.4 to 163.6
          // normally, or 17.99 to 162.01 for valley or isReinke, each narrowed by the two buffers.
          // Example: isReinke with outsideBufferAngle 2 and insideBufferAngle 3 gives 19.99 to
          // 159.01.
          double calc_start_angle = 16.4000 + outsideBufferAngle;
          double max_angle = (180.0 - 16.4000) - insideBufferAngle;
          if (isValley || isReinke)
          {
              calc_start_angle = 17.9900 + outsideBufferAngle;
              max_angle = (180.0 - 17.99) - insideBufferAngle;
          }

          Layer.Type[] types = new Layer.Type[] { Layer.Type.PointLayer };
          // Only point layers are offered, and the selected node must have a parent here as well.
          SelectLayer screen = new SelectLayer((LorviRex.Tree.LayerTreeNode)layers.SelectedNode.Parent.Tag, types, Localiser.Localisation.frmMain_Simulate);
          if (screen.ShowDialog() == DialogResult.OK)
          {

              LorviRex.Layers.PointLayer gLayer = (LorviRex.Layers.PointLayer)screen.selectedLayers[0];
              ArrayList sortedPoints = new ArrayList();
              TALVIDEX.Common.GIS.Objects.Point[] pointArray = new TALVIDEX.Common.GIS.Objects.Point[gLayer.PointCount];

              for (int i = 0; i < gLayer.PointCount; i++)
              {
                  pointArray[i] = gLayer.GetPoint(i);
              }
              // Same ordering as in simulateZcorner: the first two points seed the list and at
              // least two points are needed.
              TALVIDEX.Common.GIS.Objects.Point point = pointArray[0];
              sortedPoints.Add(point);
              point = pointArray[1];
              sortedPoints.Add(point);

              //prepopulate the list then order the rest by the clocked angle
              while (sortedPoints.Count < pointArray.Length)
              {
                  int pointIndex = -1;
                  double angle = 9e99;

                  for (int i = 0; i < pointArray.Length; i++)
                  {
                      TALVIDEX.Common.GIS.Objects.Point point1 = pointArray[i];

                      if (!sortedPoints.Contains(point1))
                      {
                          // direction to latest sorted point
                          double angle1 = TALVIDEX.Common.GIS.Functions.getAngle(cornerPivot.towerPt, point);

                          // direction to point in list of un-sorted points
                          double angle2 = TALVIDEX.Common.GIS.Functions.getAngle(cornerPivot.towerPt, point1);
                          double angleDif = angle2 - angle1;

                          if (angleDif < 0)
                          {
                              angleDif = angleDif + 2 * Math.PI;
                          }

                          if (angleDif < angle)
                          {
                              pointIndex = i;
                              angle = angleDif;
                          }
                      }
                  }
                  if ((pointIndex < 0) || pointIndex >= pointArray.Length)
                  {
                      break;
                  }
                  point = pointArray[pointIndex];
                  sortedPoints.Add(point);
              }

              //get overhang location
              TALVIDEX.Common.GIS.Objects.Point lastPoint = null;

              PolylineLayer pll = new PolylineLayer(di);
              PolylineLayer pllbad = new PolylineLayer(di);
              if (sortedPoints.Count > 0)
              {
                  lastPoint = (TALVIDEX.Common.GIS.Objects.Point)sortedPoints[0];
                  // k walks consecutive sorted points; here a point that cannot be reached does
                  // not stop the walk.
                  for (int k = 1; k < sortedPoints.Count; ++k)
                  {
                      TALVIDEX.Common.GIS.Objects.Point currentPoint = (TALVIDEX.Common.GIS.Objects.Point)sortedPoints[k];
                      if (lastPoint != null)
                      {
                          //calc  distance to next guidance point
                          double angle = TALVIDEX.Common.GIS.Functions.getAngle(lastPoint, currentPoint);
                          double d = TALVIDEX.Common.GIS.Functions.distance(lastPoint, currentPoint);

                          if (d > 0.2)
                          {
                              // The reach circle has radius exactly cornerSpanLength, without the
                              // extra constant added in simulateZcorner.
                              TALVIDEX.Common.GIS.Objects.Point[] cckPts = TALVIDEX.Common.GIS.Functions.getCirclesIntersection(currentPoint, minLength, cornerPivot.towerPt, pivotRadius);
                              if (cckPts.Length != 0)
                              {
                                  // Intersection 0 is used unless leading, which selects
                                  // intersection 1.
                                  TALVIDEX.Common.GIS.Objects.Point pt = cckPts[0];
                                  if (leading) { pt = cckPts[1]; }

                                  // minAngle starts as the bearing from the span end to the
                                  // guidance point; every arm and wheel point below is built from
                                  // pt at some rotation of it.
                                  double minAngle = TALVIDEX.Common.GIS.Functions.getAngle(pt, currentPoint);

                                  // In the valley case the arm tip pt2 lies on the unturned
                                  // bearing at cornerWholeLength, with the wheel points turned one
                                  // wheel angle to either side. The lines drawn are tower→span
                                  // end→point→tip and wheel to wheel.
                                  if (isValley)
                                  {
                                      // full arm
                                      TALVIDEX.Common.GIS.Objects.Point pt3 = currentPoint;
                                      TALVIDEX.Common.GIS.Objects.Point pt2 = new TALVIDEX.Common.GIS.Objects.Point(pt.Easting + Math.Cos(minAngle) * cornerWholeLength, pt.Northing + Math.Sin(minAngle) * cornerWholeLength);
                                      //leading wheel
                                      minAngle = minAngle + directionMultiplier * wheelDirectionAngle;
                                      TALVIDEX.Common.GIS.Objects.Point pt4 = new TALVIDEX.Common.GIS.Objects.Point(pt.Easting + Math.Cos(minAngle) * minLength, pt.Northing + Math.Sin(minAngle) * minLength);
                                      //move back to current position
                                      minAngle = minAngle - directionMultiplier * wheelDirectionAngle;
                                      //continue on around to trailing wheel
                                      minAngle = minAngle - directionMultiplier * wheelDirectionAngle;
                                      // The net rotation here is -directionMultiplier *
                                      // wheelDirectionAngle, one wheel angle on the opposite side
                                      // of the bearing from pt4.
                                      TALVIDEX.Common.GIS.Objects.Point pt5 = new TALVIDEX.Common.GIS.Objects.Point(pt.Easting + Math.Cos(minAngle) * minLength, pt.Northing + Math.Sin(minAngle) * minLength);
                                      TALVIDEX.Common.GIS.Objects.Point[] newPoints = new TALVIDEX.Common.GIS.Objects.Point[] { cornerPivot.towerPt, pt, pt3, pt2 };
                                      TALVIDEX.Common.GIS.Objects.Point[] newPoints2 = new TALVIDEX.Common.GIS.Objects.Point[] { pt4, pt5 };
                                      double dx = newPoints[1].Easting - newPoints[0].Easting;
                                      double dy = newPoints[1].Northing - newPoints[0].Northing;
                                      double dx2 = newPoints[2].Easting - newPoints[1].Easting;
                                      double dy2 = newPoints[2].Northing - newPoints[1].Northing;
                                      // This is the turn at the span end between tower→span end
                                      // and span end→newPoints[2], and the arm line and wheel line
                                      // share its verdict. Example with the 17.99..162.01 window:
                                      // 170 or 10 degrees goes to pllbad.
                                      double center_angle = Math.Acos((dx * dx2 + dy * dy2) / (Math.Sqrt(dx * dx + dy * dy) * Math.Sqrt(dx2 * dx2 + dy2 * dy2)));
                                      if ((Math.Abs(center_angle * 180 / Math.PI) > max_angle) || (Math.Abs(center_angle * 180 / Math.PI) < calc_start_angle))
                                      {
                                          pllbad.Add(newPoints);
                                          pllbad.Add(newPoints2);
                                      }
                                      else
                                      {
                                          pll.Add(newPoints);
                                          pll.Add(newPoints2);
                                      }
                                  }
                                  else
                                  {
                                      // draw guidance track
                                      TALVIDEX.Common.GIS.Objects.Point pt3 = currentPoint;
                                      // In the other case the bearing is turned once by the wheel
                                      // angle before anything is placed, so the wheel point pt4
                                      // and the arm tip pt2 share that turned bearing.
                                      minAngle = minAngle - directionMultiplier * wheelDirectionAngle;

                                      // draw tail wheel pos
                                      TALVIDEX.Common.GIS.Objects.Point pt4 = new TALVIDEX.Common.GIS.Objects.Point(pt.Easting + Math.Cos(minAngle) * minLength, pt.Northing + Math.Sin(minAngle) * minLength);
                                      // draw head wheel pos
                                      TALVIDEX.Common.GIS.Objects.Point pt2 = new TALVIDEX.Common.GIS.Objects.Point(pt.Easting + Math.Cos(minAngle) * cornerWholeLength, pt.Northing + Math.Sin(minAngle) * cornerWholeLength);
                                      // A second turn puts pt5 two wheel angles off the original
                                      // bearing; the second line then runs from the guidance point
                                      // to pt5.
                                      minAngle = minAngle - directionMultiplier * wheelDirectionAngle;
                                      TALVIDEX.Common.GIS.Objects.Point pt5 = new TALVIDEX.Common.GIS.Objects.Point(pt.Easting + Math.Cos(minAngle) * minLength, pt.Northing + Math.Sin(minAngle) * minLength);
                                      // Here newPoints[2] is pt4 rather than the guidance point,
                                      // so the tested turn includes the wheel-angle turn.
                                      TALVIDEX.Common.GIS.Objects.Point[] newPoints = new TALVIDEX.Common.GIS.Objects.Point[] { cornerPivot.towerPt, pt, pt4, pt2 };
                                      TALVIDEX.Common.GIS.Objects.Point[] newPoints2 = new TALVIDEX.Common.GIS.Objects.Point[] { pt3, pt5 };
                                      double dx = newPoints[1].Easting - newPoints[0].Easting;
                                      double dy = newPoints[1].Northing - newPoints[0].Northing;
                                      double dx2 = newPoints[2].Easting - newPoints[1].Easting;
                                      double dy2 = newPoints[2].Northing - newPoints[1].Northing;
                                      double center_angle = Math.Acos((dx * dx2 + dy * dy2) / (Math.Sqrt(dx * dx + dy * dy) * Math.Sqrt(dx2 * dx2 + dy2 * dy2)));
                                      if ((Math.Abs(center_angle * 180 / Math.PI) > max_angle) || (Math.Abs(center_angle * 180 / Math.PI) < calc_start_angle))
                                      {
                                          pllbad.Add(newPoints);
                                          pllbad.Add(newPoints2);
                                      }
                                      else
                                      {
                                          pll.Add(newPoints);
                                          pll.Add(newPoints2);
                                      }
                                  }
                              }
                          }
                      }
                      // lastPoint advances for every pair, skipped or not.
                      lastPoint = currentPoint;
                  }
              }
              // Three layers are inserted at position 0 in turn, so from the top the order is
              // bad-angle, good, then the pink guidance line; getTopNode must not return null
              // here.
              LorviRex.Tree.LayerTreeNode node = getTopNode();
              PolylineLayer pllline = new PolylineLayer(di);
              // The guidance polyline follows sortedPoints in bearing order, including points that
              // produced no placement.
              pllline.Add((TALVIDEX.Common.GIS.Objects.Point[])sortedPoints.ToArray(typeof(TALVIDEX.Common.GIS.Objects.Point)));
              pllline.lineSize = 0.3f;
              pllline.lineColor = Color.Pink;
              pllline.Name = "Guidance Polyline";
              node.InsertChild(0, new LayerTreeNode(pllline));
              pllline.UpdateBuffers();

              pll.lineSize = 0.5f;
              pll.lineColor = Color.Gold;
              pll.Name = Localiser.Localisation.frmMain_CornerSimulation;
              node.InsertChild(0, new LayerTreeNode(pll));
              pll.UpdateBuffers();
              pllbad.lineSize = 0.5f;
              pllbad.lineColor = Color.Red;
              pllbad.Name = Localiser.Localisation.frmMain_SimulationBadAngle;
              node.InsertChild(0, new LayerTreeNode(pllbad));
              pllbad.UpdateBuffers();
          }
      }
    }

}
