using System;
using System.Data;
using System.Data.SQLite;
using System.Xml;
using Aga.Controls.Tree;
using LorviRex;
using LorviRex.Layers;
using LorviRex.SQL;
using LorviRex.Tree;
using Microsoft.DirectX;
using Xunit;
using static Tests.TestHelpers;

namespace Tests
{
    public class LorviRexModelTests
    {
        // The view as frmMain sets it: an 800 x 600 panel, its projection (OnResetDevice) and the
        // view matrix d3dControl_Paint builds from the view state.
        private static DeviceInfo MakeView(double trX, double trY, double zoom, double pitch)
        {
            DeviceInfo di = new DeviceInfo(null);
            di.view = new System.Drawing.Rectangle(0, 0, 800, 600);
            di.projTrans = Matrix.PerspectiveFovLH((float)(Math.PI / 4), 800f / 600f, 1f, 2000000f);
            di.centreX = 1000000;
            di.centreY = 5000000;
            di.trX = trX;
            di.trY = trY;
            di.zoom = zoom;
            di.pitch = pitch;
            di.worldTrans = Matrix.Translation(0, 0, 0);
            di.viewTrans = Matrix.Multiply(
                Matrix.Translation((float)di.trX, (float)(di.trY + di.zoom * Math.Cos(di.pitch) * Math.Tan(di.pitch)), (float)(di.zoom * Math.Cos(di.pitch))),
                Matrix.RotationYawPitchRoll((float)di.yaw, (float)di.pitch, (float)di.roll));
            return di;
        }

        [Fact]
        public void ScreenPixelsMapToMapCoordinates()
        {
            DeviceInfo di = MakeView(-100, -200, 500, 0);

            double x = 400, y = 300;
            di.DisplayToCoord(ref x, ref y);
            Assert.Equal(1000100, x, 2);
            Assert.Equal(5000200, y, 2);

            // Top-left corner: half the seen width west, half the seen height north. At zoom 500
            // with a 45 degree field of view the view is 2 * 500 * tan(22.5) = 414.21 m high.
            double height = 2 * 500 * Math.Tan(Math.PI / 8);
            double width = height * 800 / 600;
            Assert.Equal(height, di.ZoomToHeight(di.zoom), 3);
            Assert.Equal(width, di.ZoomToWidth(di.zoom), 3);
            Assert.Equal(500, di.WidthToZoom(width), 3);
            x = 0;
            y = 0;
            di.DisplayToCoord(ref x, ref y);
            Assert.Equal(1000100 - width / 2, x, 2);
            Assert.Equal(5000200 + height / 2, y, 2);

            // Tilted, the screen centre still looks at the point the view is centred on, and the
            // pixels above it reach further north than flat (to a tenth of a 0.7 m pixel: the
            // matrices are single precision).
            di = MakeView(-100, -200, 500, 0.5);
            x = 400;
            y = 300;
            di.DisplayToCoord(ref x, ref y);
            Assert.Equal(1000100, x, 1);
            Assert.Equal(5000200, y, 1);
            x = 400;
            y = 0;
            di.DisplayToCoord(ref x, ref y);
            Assert.True(y > 5000200 + height / 2);
        }

        [Fact]
        public void TreeNodesAddTheirLayersToTheFolderThatSavesThem()
        {
            DeviceInfo di = new DeviceInfo(null);
            // IDs taken by layers made and deleted before the save.
            for (int i = 0; i < 5; i++)
                di.GetUniqueID();
            TreeModel model = new TreeModel();
            FarmLayer farm = new FarmLayer(di);
            LayerTreeNode farmNode = new LayerTreeNode(farm);
            model.Nodes.Add(farmNode);
            Folder folder = new Folder(di);
            folder.Name = "Paddocks";
            LayerTreeNode folderNode = new LayerTreeNode(folder);
            farmNode.AddChild(folderNode);
            PointLayer troughs = new PointLayer(di);
            troughs.Name = "Troughs";
            folderNode.AddChild(new LayerTreeNode(troughs));
            PointLayer gates = new PointLayer(di);
            gates.Name = "Gates";
            folderNode.InsertChild(0, new LayerTreeNode(gates));

            // The tree's check box and in-place rename write through to the layer and redraw the node.
            int changes = 0;
            model.NodesChanged += (sender, e) => changes++;
            folderNode.Checked = false;
            folderNode.Text = "Fields";
            Assert.False(folder.Visible);
            Assert.Equal("Fields", folder.Name);
            Assert.Equal(2, changes);

            // Saved as LoadProjectFromXml reads it: the "FarmLayer" element under "child".
            XmlNode project = SaveProject(di, farm).DocumentElement;

            DeviceInfo di2 = new DeviceInfo(null);
            di2.LoadFromXML(project);
            FarmLayer farm2 = new FarmLayer(di2);
            farm2.LoadFromXML(project.SelectSingleNode("child").SelectSingleNode("FarmLayer"));
            Folder folder2 = (Folder)farm2.Children[0];
            Assert.Equal("Fields", folder2.Name);
            Assert.False(folder2.Visible);
            Assert.Equal("Gates", folder2.Children[0].Name);
            Assert.Equal("Troughs", folder2.Children[1].Name);
            // Layers made after loading take IDs the saved layers do not have.
            Assert.True(di2.GetUniqueID() > gates.ID);
        }

        [Fact]
        public void WorkingDatabaseTakesParametersAndReadsBack()
        {
            using (WorkingDatabase db = new WorkingDatabase())
            {
                SQLiteConnection conn = db.Connection;
                Assert.True(mapSQL.CheckUpdateDatabase(conn));

                // A quote in a value goes through a parameter as it is.
                Assert.True(mapSQL.execSQL(conn, "INSERT INTO layers (ID, type, farm, name, visible, ord) VALUES (@ID, @type, @farm, @name, @visible, @ord);",
                    new SQLiteParameter("@ID", 7m), new SQLiteParameter("@type", 2), new SQLiteParameter("@farm", 3m),
                    new SQLiteParameter("@name", "O'Brien's paddock"), new SQLiteParameter("@visible", "True"), new SQLiteParameter("@ord", 0)));

                DataTable t = mapSQL.getSQL(conn, "SELECT * FROM layers WHERE farm=@farm;", new SQLiteParameter("@farm", 3m));
                Assert.Single(t.Rows);
                Assert.Equal(7L, Convert.ToInt64(t.Rows[0]["ID"]));
                Assert.Equal("O'Brien's paddock", t.Rows[0]["name"]);
                Assert.Equal(24, t.Columns.Count);
                Assert.Equal(1L, mapSQL.execScalar(conn, "SELECT COUNT(*) FROM layers WHERE name=@name;", new SQLiteParameter("@name", "O'Brien's paddock")));
                // CheckUpdateDatabase's sentinel rows are gone again.
                Assert.Equal(0L, mapSQL.execScalar(conn, "SELECT COUNT(*) FROM points;"));
            }
        }
    }
}
