using System;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LorviRex;
using Xunit;

namespace Tests
{
    // The window tests' shared harness: a form run on an STA thread with its message loop.
    internal static class MainFormHarness
    {
        public static T Field<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Public).GetValue(owner);
        }

        // Clicks a menu item, toolbar button or button of the form.
        public static void Click(frmMain form, string item)
        {
            object o = Field<object>(form, item);
            if (o is ToolStripItem)
                ((ToolStripItem)o).PerformClick();
            else
                ((Button)o).PerformClick();
        }

        // Runs the main window and calls job once it shows (see RunUi).
        public static void RunMainForm(Action<frmMain> job, Func<Form, bool> answer = null, int timeout = 60000)
        {
            RunUi(() => new frmMain(), form => job((frmMain)form), answer, timeout);
        }

        // Runs main (a plain form when null) on an STA thread with its message loop and calls job
        // once it shows; a modal dialog that comes up meanwhile is handled by answer (true once it
        // is done with it), else cancelled. The window is closed after the job.
        public static void RunUi(Func<Form> main, Action<Form> job, Func<Form, bool> answer = null, int timeout = 90000)
        {
            Exception error = null;
            var ui = new Thread(() =>
            {
                try
                {
                    Form form = main == null ? new Form() : main();
                    var timer = new System.Windows.Forms.Timer { Interval = 200 };
                    timer.Tick += (s, e) =>
                    {
                        foreach (Form open in Application.OpenForms.Cast<Form>().Where(f => f != form && f.Modal).ToList())
                        {
                            if (answer == null || !answer(open))
                            {
                                open.DialogResult = DialogResult.Cancel;
                                open.Close();
                            }
                        }
                    };
                    form.Shown += (s, e) =>
                    {
                        timer.Start();
                        try
                        {
                            job(form);
                        }
                        catch (Exception ex) { error = ex; }
                        if (form is frmMain)
                            Field<DeviceInfo>(form, "di").modified = false;
                        form.Close();
                    };
                    Application.Run(form);
                    timer.Stop();
                }
                catch (Exception ex) { error = error ?? ex; }
            });
            ui.SetApartmentState(ApartmentState.STA);
            ui.Start();
            Assert.True(ui.Join(timeout), "the window did not close");
            Assert.Null(error);
        }

        // A dialog (a file dialog's seam is its FileName, set beforehand) is confirmed with its
        // own OK button, as a user would.
        public static bool AcceptFileDialog(Form dialog)
        {
            if (dialog.AcceptButton == null)
                return false;
            dialog.AcceptButton.PerformClick();
            return true;
        }
    }
}
