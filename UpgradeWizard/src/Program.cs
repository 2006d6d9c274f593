using System;
using System.Windows.Forms;

namespace UpgradeWizard
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The STAThread attribute above is needed for the FolderBrowserDialog the form opens.
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new UpgradeForm());
        }
    }
}
