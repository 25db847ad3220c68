/*
 * Tests for the pivot irrigator layer, built on a TestHelpers pivot with an avoid square added
 * east of its centre. The first test runs the threaded application-map job and samples the map it
 * leaves. It then checks that the saved folder reloads as a percent-based plan with the same
 * rates. The second test writes the layer to XML, loads it into a fresh layer and checks the
 * irrigator and the relinked child layers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using LorviRex;
using LorviRex.Layers;
using TALVIDEX.VRI;
using TALVIDEX.VRI.ApplicationPlan;
using Xunit;
using Point = TALVIDEX.Common.GIS.Objects.Point;
using static Tests.TestHelpers;

namespace Tests
{
    public class IrrigatorLayerTests
    {
        // The pivot of TestHelpers.PivotLayer with an avoid square 60-90 m east of the centre.
        private static IrrigatorLayer MakeLayer(out DeviceInfo di, out Point centre)
        {
            IrrigatorLayer layer = PivotLayer(60, out centre);
            di = layer.di;
            // The square spans 60 to 90 m east and 15 m either side north-south, so a point 75 m
            // due east of the centre falls inside it.
            layer.AvoidLayer.Add(new[] { new Point(centre.Easting + 60, centre.Northing - 15), new Point(centre.Easting + 90, centre.Northing - 15),
                new Point(centre.Easting + 90, centre.Northing + 15), new Point(centre.Easting + 60, centre.Northing + 15) });
            return layer;
        }

        [Fact]
        public void ApplicationMapGivesThePlanRatesAndThePlanFolderLoadsBack()
        {
            DeviceInfo di;
            Point c;
            IrrigatorLayer layer = MakeLayer(out di, out c);
            string folder = Path.Combine(Path.GetTempPath(), "irrplan" + Guid.NewGuid().ToString("N"), "North 1");

            List<int> progress = new List<int>();
            System.Drawing.Image preview = null;
            string result = null;
            IrrigatorLayer.calcAppMapThreadObject job = new IrrigatorLayer.calcAppMapThreadObject();
            // As frmUploadVRIPlan names it: a Windows folder path with its trailing backslash.
            job.savePath = folder + "\\";
            job.enableProgressImage = true;
            // Every progress value is recorded so that the ordering and the final 100 can be
            // asserted.
            job.progressUpdate = new IrrigatorLayer.progressUpdate(p => { progress.Add(p.value); if (p.preview != null) preview = p.preview; });
            job.callback = path => result = path;
            layer.calculateApplicationMapThreaded(job);

            Assert.Equal(folder, result);
            Assert.Equal(100, progress[progress.Count - 1]);
            // Progress must never go backwards between updates.
            for (int i = 1; i < progress.Count; i++)
                Assert.True(progress[i] >= progress[i - 1]);
            Assert.NotNull(preview);

            // The sweep: the plan's rate over the plan polygon, nothing over the avoid square or
            // west of the plan, and no value beyond the machine's reach.
            Assert.Equal(60, MapRate(layer, c, 40 * Math.Cos(0.35), 40 * Math.Sin(0.35)), 6);
            Assert.Equal(60, MapRate(layer, c, 80, -40), 6);
            Assert.Equal(0, MapRate(layer, c, 75, 0));
            Assert.Equal(0, MapRate(layer, c, -40, 10));
            // NaN marks a point beyond the machine's reach, which is kept apart from the zero of
            // avoided or unplanned ground.
            Assert.True(double.IsNaN(MapRate(layer, c, 150, 0)));

            // The folder is a plan as the controller reads it.
            JsonApplicationPlan plan = new JsonApplicationPlan(new DirectoryInfo(result));
            Assert.True(plan.IsValid);
            Assert.True(plan.Load());
            Assert.Equal(ApplicationType.VRI_Percent_Based, plan.ApplicationType);
            Assert.Equal("North 1", plan.Name);
            // The sample points are placed relative to the plan's own bounds, so they hold
            // wherever the plan sits.
            double west = plan.plan.bounds.minX, middle = (plan.plan.bounds.minY + plan.plan.bounds.maxY) / 2;
            Assert.InRange(plan.plan.bounds.maxX - west, 200, 215);
            Assert.Equal(60, plan.GetDepth(new Point(west + 40, middle + 60)));
            Assert.Equal("east", plan.GetName(new Point(west + 40, middle + 60)));
            // In the saved plan the avoid area reads -10 and ground outside any polygon reads -1,
            // where the map showed 0 for both.
            Assert.Equal(-10, plan.GetDepth(new Point(west + 75, middle)));
            Assert.Equal(-1, plan.GetDepth(new Point(west - 50, middle)));

            // With no irrigator there is nothing to calculate: the callback gets "".
            job.callback = path => result = path;
            // The same job is reused, so an empty-string result proves this layer called the
            // callback.
            new IrrigatorLayer(di).calculateApplicationMapThreaded(job);
            Assert.Equal("", result);
        }

        [Fact]
        public void SavedLayerLoadsWithItsIrrigatorAndRelinksItsApplicationAndAvoidLayers()
        {
            DeviceInfo di;
            Point c;
            IrrigatorLayer layer = MakeLayer(out di, out c);
            XmlDocument doc = new XmlDocument();
            // The layer's element becomes the document root, which is what LoadFromXML receives
            // below.
            doc.AppendChild(layer.GetXmlElement(doc));

            IrrigatorLayer loaded = new IrrigatorLayer(di);
            loaded.LoadFromXML(doc.DocumentElement);

            Assert.Equal(2, loaded.Children.Count);
            Assert.Same(loaded.Children[0], loaded.ApplicationLayer);
            // Loading has to relink the named layers to the reloaded children, keeping application
            // before avoid.
            Assert.Same(loaded.Children[1], loaded.AvoidLayer);
            Assert.Equal(60, loaded.ApplicationLayer.GetPolygon(0).dValue);
            Assert.Equal(1, loaded.AvoidLayer.PolygonCount);
            Irrigator ir = loaded.GetIrrigator(0);
            Assert.NotNull(ir);
            // Only one irrigator is held, so index 1 gives null.
            Assert.Null(loaded.GetIrrigator(1));
            Assert.Equal(2, ir.spans.Count);
            Assert.Equal(75, ir.nodes[1].sprinklerGroups[0].XOffset);
            Assert.Equal(c.Easting, ir.runtime.currentAPosition.Easting, 6);
            Assert.Equal(ApplicationType.VRI_Percent_Based, loaded.ApplicationType);
            Assert.True(loaded.GetBounds().Contains((float)c.Easting + 90, (float)c.Northing + 90));

            // The irrigator's own XML loads; one with an unreadable number, or without its root, is refused.
            string xml = ir.GetOldXmlString();
            Assert.True(new Irrigator().LoadXmlString(xml));
            // Putting "x" before the tower speed makes that number unreadable, so the whole load
            // fails.
            Assert.False(new Irrigator().LoadXmlString(xml.Replace("<maxTowerSpeed>", "<maxTowerSpeed>x")));
            Assert.False(new Irrigator().LoadXmlString("<irrigator />"));
        }
    }
}
