/*
 * Drives the real main window through MainFormHarness, clicking its private menu items by field
 * name. It checks the layer tree across save and open, the working database after a check-box
 * click, and opening from a backup. Describe flattens the tree model into text lines so that trees
 * can be compared before and after. File dialogs get their FileName set beforehand and are
 * confirmed by an answer callback that presses their accept button. The last test starts the
 * program through Program.Main on its own STA thread, with a stored language swapped in and
 * restored afterwards.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Aga.Controls.Tree;
using Aga.Controls.Tree.NodeControls;
using LorviRex;
using LorviRex.Layers;
using LorviRex.SQL;
using LorviRex.Tree;
using Xunit;
using static Tests.MainFormHarness;

namespace Tests
{
    public class MainFormTests
    {
        // The tree as text: one line per layer, indented by depth, with type, name and visibility.
        private static List<string> Describe(frmMain form)
        {
            var lines = new List<string>();
            // walk is declared null first so the lambda can call itself recursively.
            Action<Node, int> walk = null;
            walk = (parent, depth) =>
            {
                // Every node in the model is cast to LayerTreeNode. A node of any other type would
                // make the foreach throw.
                foreach (LayerTreeNode nd in parent.Nodes)
                {
                    // Children are indented by one space per level, for example " PolygonLayer
                    // Polygon True" under a farm.
                    lines.Add(new string(' ', depth) + nd.Layer.LayerType + " " + nd.Layer.Name + " " + nd.Layer.Visible);
                    walk(nd, depth + 1);
                }
            };
            walk(Field<TreeModel>(form, "layerModel").Root, 0);
            return lines;
        }

        [Fact]
        public void ProjectWithFarmAndPolygonLayerSavedAndOpenedHasTheSameTree()
        {
            string file = Path.Combine(TestHelpers.NewTempDir(), "farm.wml");
            List<string> saved = null, opened = null;
            string title = null;
            RunMainForm(form =>
            {
                Click(form, "mnuFileNewProject");
                Click(form, "menuNewPolygonLayer");
                Click(form, "menuNewFarm");
                Click(form, "menuNewPointLayer");
                saved = Describe(form);

                // The file name is set before the click, and AcceptFileDialog then confirms the
                // dialog with that name.
                Field<SaveFileDialog>(form, "saveDlg").FileName = file;
                Click(form, "mnuFileSaveAs");
                Click(form, "mnuFileNewProject");
                // A new project replaces the tree with a single farm line.
                Assert.Single(Describe(form));

                Field<OpenFileDialog>(form, "openDlg").FileName = file;
                Click(form, "mnuFileOpenFarm");
                opened = Describe(form);
                // Results are captured inside the job because the window closes as soon as it
                // returns.
                title = form.Text;
            }, AcceptFileDialog);

            // The point layer lands under the second farm, the one just added, not under the
            // first.
            Assert.Equal(new[] { "FarmLayer Farm True", " PolygonLayer Polygon True", "FarmLayer Farm True", " PointLayer Point True" }, saved);
            Assert.Equal(saved, opened);
            Assert.Equal("FieldMAP - farm.wml", title);
            // Saving the project once leaves exactly one entry in its backup archive.
            Assert.Single(ZipXML.GetArchiveEntries(frmMain.BackupFileName(file)));
            Directory.Delete(Path.GetDirectoryName(file), true);
        }

        [Fact]
        public void TreeCheckBoxHidesTheLayerAndTheWorkingDatabaseKeepsIt()
        {
            // These variables are filled on the UI thread and checked only after RunMainForm has
            // joined that thread.
            Layer polygons = null;
            string stored = null;
            RunMainForm(form =>
            {
                Click(form, "mnuFileNewProject");
                Click(form, "menuNewPolygonLayer");
                var tree = Field<TreeViewAdv>(form, "layers");
                // The newly added layer is the selected node.
                polygons = ((LayerTreeNode)tree.SelectedNode.Tag).Layer;
                Assert.True(polygons.Visible);

                // The row's check box, found through the tree as the mouse would find it.
                Point at = Point.Empty;
                // Scans pixels row by row until it finds the first point on the selected row whose
                // node control is a NodeCheckBox, then moves 2 px inside it. If no point matches,
                // at stays empty and the click lands at 0,0.
                for (int y = 0; y < tree.Height && at == Point.Empty; y++)
                    for (int x = 0; x < tree.Width && at == Point.Empty; x++)
                        if (tree.GetNodeAt(new Point(x, y)) == tree.SelectedNode && tree.GetControlAt(tree.SelectedNode, x) is NodeCheckBox)
                            at = new Point(x + 2, y + 2);
                var click = new MouseEventArgs(MouseButtons.Left, 1, at.X, at.Y, 0);
                // OnMouseDown and OnMouseUp are protected, so reflection is used to run the tree's
                // own mouse handling with no real input.
                typeof(Control).GetMethod("OnMouseDown", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { click });
                typeof(Control).GetMethod("OnMouseUp", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(tree, new object[] { click });

                // The layer's visibility is stored in the working database as text, and the ID is
                // passed as a long parameter.
                DataTable row = mapSQL.getSQL(Field<DeviceInfo>(form, "di").workingConnection, "SELECT visible FROM layers WHERE ID=@id;", new SQLiteParameter("@id", (long)polygons.ID));
                stored = (string)row.Rows[0]["visible"];
            });

            Assert.False(polygons.Visible);
            Assert.Equal("False", stored);
        }

        [Fact]
        public void OpenFromBackupGivesTheChosenEarlierVersion()
        {
            string file = Path.Combine(TestHelpers.NewTempDir(), "farm.wml");
            List<string> first = null, restored = null;
            RunMainForm(form =>
            {
                Click(form, "mnuFileNewProject");
                Click(form, "menuNewPolygonLayer");
                first = Describe(form);
                Field<SaveFileDialog>(form, "saveDlg").FileName = file;
                Click(form, "mnuFileSaveAs");
                // Waits over a second so the two saves fall in different seconds.
                Thread.Sleep(1100);
                Click(form, "menuNewPointLayer");
                Click(form, "mnuFileSaveFarm");

                Field<OpenFileDialog>(form, "openDlg").FileName = frmMain.BackupFileName(file);
                // The open dialog points at the backup archive, not at the project file.
                Click(form, "mnuFileOpenBackupFile");
                restored = Describe(form);
            }, dialog =>
            {
                // The list of kept versions, newest first: the older one is chosen.
                ListBox versions = dialog.Controls.OfType<ListBox>().FirstOrDefault();
                // The same callback answers every modal dialog. Only the version list has a
                // ListBox, and index 1 is the older save, so the point layer must be missing.
                if (versions != null)
                    versions.SelectedIndex = 1;
                return AcceptFileDialog(dialog);
            });

            Assert.Equal(2, first.Count);
            Assert.Equal(first, restored);
            Directory.Delete(Path.GetDirectoryName(file), true);
        }

        [Fact]
        public void WithSpanishStoredTheProgramStartsWithSpanishMenus()
        {
            // The program's own start: Program.Main reads the language as frmOptions stores it.
            LorviRex.Properties.Settings s = LorviRex.Properties.Settings.Default;
            string language = s.Language;
            System.Globalization.CultureInfo culture = TALVIDEX.Common.Localiser.Localisation.Culture;
            string file = null, edit = null, polylines = null;
            Exception error = null;
            // Program.Main runs its own message loop, so this test uses a bare STA thread instead
            // of RunUi.
            var ui = new Thread(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                // The timer is started on this thread before Main runs, so it ticks inside Main's
                // loop. It polls until the main form is visible, then stops so that it reads the
                // texts only once.
                timer.Tick += (o, e) =>
                {
                    frmMain form = Application.OpenForms.OfType<frmMain>().FirstOrDefault();
                    if (form == null || !form.Visible)
                        return;
                    timer.Stop();
                    file = Field<ToolStripItem>(form, "mnuFile").Text;
                    edit = Field<ToolStripItem>(form, "mnuEdit").Text;
                    polylines = Field<ToolStripItem>(form, "menuNewPolylineLayer").Text;
                    // The modified flag is cleared before closing, as RunUi does for frmMain.
                    Field<DeviceInfo>(form, "di").modified = false;
                    form.Close();
                };
                timer.Start();
                try
                {
                    // Main is a non-public static method with no arguments, reached through
                    // reflection.
                    typeof(Program).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
                }
                catch (Exception ex) { error = ex; }
                timer.Dispose();
            });
            try
            {
                // The language is set before the thread starts, so Main reads "spanish" when it
                // begins.
                s.Language = "spanish";
                ui.SetApartmentState(ApartmentState.STA);
                ui.Start();
                Assert.True(ui.Join(60000), "the window did not close");
            }
            finally
            {
                // Both the setting and the localiser culture are restored even if the test fails,
                // so later tests start with the earlier language.
                s.Language = language;
                TALVIDEX.Common.Localiser.Localisation.Culture = culture;
            }

            Assert.Null(error);
            // The menus read their Spanish texts.
            Assert.Equal("Archivo", file);
            Assert.Equal("Edición", edit);
            Assert.Equal("Capa de polilíneas (tuberías, etc.)", polylines);
        }
    }
}
