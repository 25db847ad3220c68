/*
 * Tests GeoTIFF georeferencing and the GPS upload dialogs. WriteGeoTiff writes a small image to
 * disk with the GeoTIFF tags set, and GeoTiffReadsOriginAndPixelSize opens it and checks the pixel
 * scale, the top-left position and the pixel-to-position mapping. Press runs a form on its own STA
 * thread with a message loop and clicks a named button once the form is shown. A timer on that
 * thread closes every other open form with OK and counts them. The upload test sets WAYMEX_GPS_DIR
 * to a fresh temporary folder for its duration, reads the uploads back through new device objects,
 * and removes both the variable and the folder at the end.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using BitMiracle.LibTiff.Classic;
using GpsToolsNET;
using LorviRex;
using LorviRex.Layers;
using TALVIDEX.Common.GIS;
using Waymex.Gps;
using Xunit;
using GisPoint = TALVIDEX.Common.GIS.Objects.Point;

namespace Tests
{
    /// <summary>
    /// xUnit runs the tests of one class one after another, so the process-wide environment
    /// variable set by the upload test is never shared with the other test here.
    /// </summary>
    public class GpsFormsTests
    {
        // A 4 x 3 GeoTIFF whose tie point is pixel (10,20) at E 1000, N 5000, 2 m pixels: the
        // GeoTIFF tags are written as custom double/short tags, as GIS programs write them.
        private static string WriteGeoTiff()
        {
            // A GUID in the name keeps repeated or parallel runs from colliding in the shared temp
            // folder.
            string file = Path.Combine(Path.GetTempPath(), "geotiff-" + Guid.NewGuid().ToString("N") + ".tif");
            // The lambda below calls parent, so parent is declared before the lambda and filled
            // afterwards with what SetTagExtender returns.
            Tiff.TiffExtendProc parent = null;
            Tiff.TiffExtendProc extender = t =>
            {
                TiffFieldInfo[] info =
                {
                    new TiffFieldInfo((TiffTag)33550, -1, -1, TiffType.DOUBLE, FieldBit.Custom, false, true, "ModelPixelScale"),
                    new TiffFieldInfo((TiffTag)33922, -1, -1, TiffType.DOUBLE, FieldBit.Custom, false, true, "ModelTiepoint"),
                    new TiffFieldInfo((TiffTag)34735, -1, -1, TiffType.SHORT, FieldBit.Custom, false, true, "GeoKeyDirectory")
                };
                // Registering the three tags as custom fields with their DOUBLE and SHORT types
                // lets the SetField calls below write them; the call to parent afterwards still
                // registers any tags of an earlier extender.
                t.MergeFieldInfo(info, info.Length);
                if (parent != null) parent(t);
            };
            // The tag extender is process-wide and SetTagExtender returns the previous one; the
            // finally block puts it back even if writing fails, so later Tiff.Open calls are
            // unaffected.
            parent = Tiff.SetTagExtender(extender);
            try
            {
                // Disposing the Tiff writes the directory and closes the file before its path is
                // returned.
                using (Tiff tiff = Tiff.Open(file, "w"))
                {
                    tiff.SetField(TiffTag.IMAGEWIDTH, 4);
                    tiff.SetField(TiffTag.IMAGELENGTH, 3);
                    tiff.SetField(TiffTag.BITSPERSAMPLE, 8);
                    tiff.SetField(TiffTag.SAMPLESPERPIXEL, 1);
                    tiff.SetField(TiffTag.PHOTOMETRIC, Photometric.MINISBLACK);
                    // One strip holds all three rows.
                    tiff.SetField(TiffTag.ROWSPERSTRIP, 3);
                    // Pixel scale X, Y, Z of 2, 2, 0 makes each pixel 2 m square.
                    tiff.SetField((TiffTag)33550, 3, new double[] { 2, 2, 0 });
                    // A single tie point maps raster (10, 20, 0) to model (1000, 5000, 0).
                    tiff.SetField((TiffTag)33922, 6, new double[] { 10, 20, 0, 1000, 5000, 0 });
                    tiff.SetField((TiffTag)34735, 4, new short[] { 1, 1, 0, 0 });
                    // Each scanline is four zero bytes, one per 8-bit pixel; the pixel values play
                    // no part in the test.
                    for (int row = 0; row < 3; row++)
                        tiff.WriteScanline(new byte[4], row);
                }
            }
            finally
            {
                Tiff.SetTagExtender(parent);
            }
            return file;
        }

        [Fact]
        public void GeoTiffReadsOriginAndPixelSize()
        {
            string file = WriteGeoTiff();
            try
            {
                // The file is checked with the static IsGeoTiff first; Open and then
                // ReadGeoAttributes must both succeed before the scale and corner properties are
                // read.
                Assert.True(GeoTiff.IsGeoTiff(file));
                GeoTiff geo = new GeoTiff();
                Assert.True(geo.Open(file));
                Assert.True(geo.ReadGeoAttributes());
                Assert.Equal(2, geo.ScaleX);
                Assert.Equal(2, geo.ScaleY);

                // Pixel (0,0) lies 10 pixels west and 20 rows north of the tie point; the tie
                // pixel maps back onto the tie point.
                Assert.Equal(980, geo.TopLeftPoint.Easting);
                // Worked with 2 m pixels: easting 1000 − 10 × 2 = 980, and northing 5000 + 20 × 2
                // = 5040, because rows count downward from the north.
                Assert.Equal(5040, geo.TopLeftPoint.Northing);
                // The arguments are column then row; feeding the tie pixel back shows the mapping
                // has no offset.
                TALVIDEX.Common.GIS.Objects.Point tie = geo.PixelsToPosition(10, 20);
                Assert.Equal(1000, tie.Easting);
                Assert.Equal(5000, tie.Northing);
                // Closing releases the file before the finally block deletes it.
                geo.Close();
            }
            finally
            {
                File.Delete(file);
            }
        }
    
        // Runs the dialog as the program does, presses the button, answers each message box with
        // OK; returns how many came up.
        private static int Press(Func<Form> makeForm, string button)
        {
            // boxes and error are written on the UI thread and only read here after Join has
            // returned.
            int boxes = 0;
            Exception error = null;
            // WinForms needs a single-threaded apartment and a message loop of its own, so the
            // dialog runs on a new thread rather than on the xUnit worker.
            var ui = new Thread(() =>
            {
                try
                {
                    Form form = makeForm();
                    // A WinForms Timer ticks on this thread's message loop, so its handler can
                    // close forms directly.
                    var timer = new System.Windows.Forms.Timer { Interval = 100 };
                    int ticks = 0;
                    timer.Tick += (s, e) =>
                    {
                        // Every open form other than the dialog is counted and closed with OK;
                        // ToList takes a copy first because closing a form removes it from
                        // Application.OpenForms during the loop.
                        foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                        {
                            boxes++;
                            open.DialogResult = DialogResult.OK;
                            open.Close();
                        }
                        // After 100 ticks (about 10 s at 100 ms) the dialog itself is closed, so
                        // Application.Run ends even if the dialog never closes; the 30 s Join is
                        // the outer limit.
                        if (++ticks > 100)
                            form.Close();
                    };
                    // Clicking from Shown waits until the form is visible and the loop is running,
                    // so forms the click opens are pumped and seen by the timer; Single throws
                    // unless exactly one button has that text.
                    form.Shown += (s, e) =>
                    {
                        timer.Start();
                        form.Controls.OfType<Button>().Single(b => b.Text == button).PerformClick();
                    };
                    // Run returns once the dialog closes, either by its own code after the click
                    // or at the tick limit.
                    Application.Run(form);
                    timer.Stop();
                }
                catch (Exception ex) { error = ex; }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            // Join returns false if the loop is still running after 30 s.
            Assert.True(ui.Join(30000), "the dialog did not close");
            // Any exception from building or running the form is caught on the UI thread,
            // including Single finding no matching button, and it fails the test here.
            Assert.Null(error);
            return boxes;
        }

        [Fact]
        public void UploadFormsSendLayersAndPointsToTheGps()
        {
            string folder = Path.Combine(Path.GetTempPath(), "gps-" + Guid.NewGuid().ToString("N"));
            // The variable is process-wide, so the finally block clears it; the device objects
            // read back below are created while it points at the temporary folder.
            Environment.SetEnvironmentVariable("WAYMEX_GPS_DIR", folder);
            try
            {
                // NZTM2000: LINZ's test point E 1576041.150, N 6188574.240 is -34.444065991,
                // 172.739193967 (NZGD2000, which is WGS84 here).
                DeviceInfo di = new DeviceInfo(null);
                // The points are NZTM grid coordinates in this coordinate system; the expected
                // latitudes and longitudes below come from converting them with it.
                di.coordSystem = new CoordinateSystem(Datum.NZGD_2000, Grid.NZTM, "");
                PointLayer layer = new PointLayer(di);
                layer.AddPoint(new GisPoint(1576041.150, 6188574.240) { Name = "Shed", Altitude = 12.5 });
                // The empty name makes the upload give this point the generated name PT 000, as
                // the assertions expect.
                layer.AddPoint(new GisPoint(1577041.150, 6187574.240) { Name = "" });
                // The second point's expected position comes from the same conversion rather than
                // being written out.
                GisPoint second = di.coordSystem.RecalcLatLonWGS84(new GisPoint(1577041.150, 6187574.240));

                // "Uploading" then "done".
                Assert.Equal(2, Press(() => new frmGpsUploadLayer(layer), "Upload Layer to GPS"));

                // A new device object reads back what the dialog wrote.
                WaypointCollection waypoints = new GarminDevice().GetWaypoints();
                // Identifier and Comment both carry the point's name.
                Assert.Equal(new[] { "Shed", "PT 000" }, waypoints.Select(w => w.Identifier));
                Assert.Equal(new[] { "Shed", "PT 000" }, waypoints.Select(w => w.Comment));
                // Eight decimal places of a degree of latitude is about a millimetre.
                Assert.Equal(-34.444065991, waypoints[0].Latitude, 8);
                Assert.Equal(172.739193967, waypoints[0].Longitude, 8);
                // Altitude comes back as a float.
                Assert.Equal(12.5f, waypoints[0].Altitude);
                Assert.Equal(second.Latitude, waypoints[1].Latitude, 8);
                Assert.Equal(second.Longitude, waypoints[1].Longitude, 8);

                // One point with the label and comment typed in: it joins those on the device, and a
                // second upload of a name replaces the waypoint, as on the device.
                Func<string, Form> pointForm = label =>
                {
                    // Each call builds a new form. Find searches nested controls and takes the
                    // first match. The text boxes are filled before Press runs the form, so the
                    // dialog opens with the label and comment already entered.
                    var form = new frmGpsUploadPt(new GisPoint(1576041.150, 6188574.240), di);
                    form.Controls.Find("textBox1", true)[0].Text = label;
                    form.Controls.Find("textBox2", true)[0].Text = "by the gate";
                    return form;
                };
                // Gate joins PT 000, with two forms dismissed again.
                Assert.Equal(2, Press(() => pointForm("Gate"), "Upload Waypoint to GPS"));
                // The count for this upload is not checked, only the result: Shed leaves its old
                // place and is added after Gate.
                Press(() => pointForm("Shed"), "Upload Waypoint to GPS");
                waypoints = new GarminDevice().GetWaypoints();
                Assert.Equal(new[] { "PT 000", "Gate", "Shed" }, waypoints.Select(w => w.Identifier));
                Assert.Equal("by the gate", waypoints[2].Comment);
                // The replaced Shed has the first point's position and the new comment.
                Assert.Equal(172.739193967, waypoints[2].Longitude, 8);
                // A MagellanDevice reads back no waypoints.
                Assert.Empty(new MagellanDevice().GetWaypoints());

                // A polyline layer goes as one track log per line, named after the layer.
                PolylineLayer fence = new PolylineLayer(di);
                fence.Name = "Fence";
                // One line made of the same two positions as the point layer.
                fence.Add(new[] { new GisPoint(1576041.150, 6188574.240), new GisPoint(1577041.150, 6187574.240) });
                Assert.Equal(2, Press(() => new frmGpsUploadLayer(fence), "Upload Layer to GPS"));
                // Single fails if there is more than one track log, so the waypoint uploads must
                // not have added any.
                Tracklog track = new GarminDevice().GetTrackLogs().Single();
                Assert.Equal("Fence", track.Identifier);
                Assert.Equal(2, track.Trackpoints.Count);
                Assert.Equal(-34.444065991, track.Trackpoints[0].Latitude, 8);
                Assert.Equal(172.739193967, track.Trackpoints[0].Longitude, 8);
                Assert.Equal(second.Latitude, track.Trackpoints[1].Latitude, 8);
                Assert.Equal(second.Longitude, track.Trackpoints[1].Longitude, 8);
            }
            finally
            {
                // The variable is cleared before the folder is deleted, whether or not the test
                // passed.
                Environment.SetEnvironmentVariable("WAYMEX_GPS_DIR", null);
                if (Directory.Exists(folder))
                    Directory.Delete(folder, true);
            }
        }
    }
}
