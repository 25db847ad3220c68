using System;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using TALVIDEX.Common.Localiser;

namespace LorviRex
{
    static class Program
    {
        /// <summary>
        /// Runs the main window in the language the options keep ("english", "spanish", or
        /// "default" for the system's). The language is set before the window is made, because
        /// its constructor puts in the localised texts.
        /// </summary>
        [STAThread]
        static void Main()
        {
            switch (Properties.Settings.Default.Language)
            {
                case "english":
                    SetCulture(new CultureInfo("en"));
                    break;
                case "spanish":
                    SetCulture(new CultureInfo("es"));
                    break;
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new frmMain());
        }

        private static void SetCulture(CultureInfo culture)
        {
            Localisation.Culture = culture;
            Thread.CurrentThread.CurrentUICulture = culture;
        }
    }
}
