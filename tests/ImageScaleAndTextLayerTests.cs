/*
 * Checks three layer types without a main form. An image layer is placed by its world file and
 * split into texture tiles; a scale layer's bar length follows the zoom; and a text layer is
 * written to a WorkingDatabase and read back. Each test builds a DeviceInfo with no form and
 * drives the layer's public methods directly.
 */
using System;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using LorviRex;
using LorviRex.Layers;
using LorviRex.SQL;
using TALVIDEX.Common.Render;
using Xunit;
using Point = TALVIDEX.Common.GIS.Objects.Point;

namespace Tests
{
    /// <summary>
    /// Image, scale and text layers (the mesh layer: LayerOpsTests, heightmap).
    /// </summary>
    public class ImageScaleAndTextLayerTests
    {
        [Fact]
        public void ImageLayerPlacedByItsWorldFile()
        {
            // A unique temp folder, deleted with its contents in the finally block.
            string dir = Path.Combine(Path.GetTempPath(), "lrxImg" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // The importer lower-cases the path; the files keep their capitals.
                using (Bitmap bmp = new Bitmap(200, 100))
                    bmp.Save(Path.Combine(dir, "Aerial.JPG"), ImageFormat.Jpeg);
                // World-file lines are the x pixel size 0.5, two rotation terms of 0, the y pixel
                // size −0.5, then the easting and northing of the top-left pixel's centre.
                File.WriteAllLines(Path.Combine(dir, "Aerial.jgw"), new[] { "0.5", "0", "0", "-0.5", "1000.25", "5000.75" });

                ImageLayer image = new ImageLayer(new DeviceInfo(null));
                image.loadTFW(Path.Combine(dir, "aerial.jgw"));

                // The top-left pixel's centre is half a pixel in from the image's corner.
                Assert.Equal(new RectangleF(1000f, 4951f, 100f, 50f), image.GetBounds());
                // Bounds worked through: the corner is 1000.25 − 0.25 = 1000 east and 5000.75 +
                // 0.25 = 5001 north. Width is 200 × 0.5 = 100 m and height 100 × 0.5 = 50 m, so
                // the bottom is at 4951.
                Assert.Equal("200 x 100", image.ImageSize);
                // (1050, 4980) lies inside the image; northing 5002 is 1 m above its top edge.
                Assert.True(image.Select(1050, 4980, 0));
                Assert.False(image.Select(1050, 5002, 0));

                // Tiles of 128 pixels split the 200-pixel width into two groups, of 128 and 72
                // pixels.
                image.TileSize = 128;
                image.UpdateBuffers();
                Assert.Equal(2, image.GetRenderGroups().Count);
                RenderGroup second = (RenderGroup)image.GetRenderGroups()[1];
                // The second tile starts 128 × 0.5 = 64 m east of 1000 and ends at the image's
                // right edge, 1100.
                Assert.Equal(1000 + 64f, second.texVertices[0].X);
                Assert.Equal(1100f, second.texVertices[1].X);
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }

        [Fact]
        public void ScaleBarIsARoundLengthOfTheView()
        {
            DeviceInfo di = new DeviceInfo(null);
            // Here zoom is the view's height above the ground in metres.
            di.zoom = 250;
            // A square 45 degree view 250 m up sees 207 m across: a quarter is 51.8 m, so 50 m.
            ScaleLayer scale = new ScaleLayer(di);
            scale.UpdateBuffers();
            RenderGroup bar = (RenderGroup)scale.GetRenderGroups()[0];
            int n = bar.colVertices.Count;
            // The bar's four blocks are the last sixteen vertices.
            Assert.Equal(50.0, bar.colVertices[n - 3].X - bar.colVertices[n - 16].X, 3);

            // Zoomed out, the next paint rebuilds it.
            di.zoom = 2500;
            // Render is called rather than UpdateBuffers; the new bar length shows that it rebuilt
            // the bar after the zoom change.
            scale.Render();
            bar = (RenderGroup)scale.GetRenderGroups()[0];
            n = bar.colVertices.Count;
            // Ten times the height gives ten times the bar, 500 m, checked to 2 decimal places.
            Assert.Equal(500.0, bar.colVertices[n - 3].X - bar.colVertices[n - 16].X, 2);
        }

        [Fact]
        public void TextLayerSavedToTheWorkingDatabaseReadsBack()
        {
            using (WorkingDatabase db = new WorkingDatabase())
            {
                DeviceInfo di = new DeviceInfo(null);
                di.workingConnection = db.Connection;

                TextLayer text = new TextLayer(di);
                text.Name = "Labels";
                text.TextSize = 2.5;
                text.TextColour = Color.Red;
                Point p = new Point(1000.5, 5000.25);
                // The apostrophe in the name checks that the text comes through SQL intact.
                p.name = "Top paddock's gate";
                text.AddPoint(p);
                text.AddPoint(new Point(1010, 5010) { name = "Shed" });
                Assert.True(text.SaveSQL(3, false, 1));
                // The second save must replace the first, or the reloaded layer would hold four
                // points instead of two.
                Assert.True(text.SaveSQL(3, false, 1));

                // SaveSQL has set text.ID, which picks the layer's row.
                DataTable t = mapSQL.getSQL(di.workingConnection, "SELECT * FROM layers WHERE ID=@ID;", new SQLiteParameter("@ID", text.ID));
                TextLayer back = new TextLayer(di);
                Assert.True(back.LoadSQL(t.Rows[0]));
                Assert.Equal("Labels", back.Name);
                Assert.Equal(2.5, back.TextSize);
                // Colours are compared by ARGB value because Color equality also compares whether
                // a colour is named, and Color.Red is named.
                Assert.Equal(Color.Red.ToArgb(), back.TextColour.ToArgb());
                Assert.Equal(2, back.PointCount);
                Assert.Equal("Top paddock's gate", back.GetPoint(0).name);
                Assert.Equal(5000.25, back.GetPoint(0).Northing);
                Assert.Equal("Shed", back.GetPoint(1).name);

                Assert.True(back.RemoveSQL());
                // RemoveSQL removes the layer's points too; SQLite returns COUNT as a 64-bit
                // integer, so the expected value is 0L.
                Assert.Equal(0L, mapSQL.execScalar(di.workingConnection, "SELECT COUNT(*) FROM points;"));
            }
        }
    }
}
