/*
 * Starts the viewer: runs a ViewerForm built from the command-line arguments until that window
 * closes.
 */
using System;
using System.Windows.Forms;

namespace ProcessOutputViewer
{
    static class Program
    {
        /// <summary>
        /// ProcessOutputViewer.exe /title:"..." /process:"..." [/arguments:"..." | /argumentsEncoded:...]
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            // Run returns once the form closes, which the form does itself when its started
            // program exits.
            Application.Run(new ViewerForm(args));
        }
    }
}
