/*
 * Runs ViewerForm modally through Dialogs.Drive with commandrunner.exe as its process. The
 * FormClosing handler records the window title, the progress bar value, the label text and the
 * list box lines, because these can no longer be read once ShowDialog returns. The theory runs
 * twice: once with the /DisplayProgress argument given plain, and once encoded through
 * Params.EncodeParam.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CmdLineCommon;
using ProcessOutputViewer;
using Xunit;

namespace ESMTests
{
    public class ProcessOutputViewerTests
    {
        /// <summary>
        /// The viewer as 048 starts it, running commandrunner.exe /DisplayProgress, with the
        /// arguments given plain or encoded: its title, the lines and the progress when it
        /// closes, which it does when commandrunner ends.
        /// </summary>
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void ShowsTheLinesAndTheProgressOfTheProgramAndClosesWhenItEnds(bool encoded)
        {
            Directory.CreateDirectory(selmcrmi.Config.DataFolder_Operational);
            // commandrunner reads its commands from import_commands.dat in the operational data
            // folder as pairs of lines: a program, then its arguments. This file gives it two sh
            // commands, each echoing one word.
            File.WriteAllLines(Path.Combine(selmcrmi.Config.DataFolder_Operational, "import_commands.dat"), new[] { "sh", "-c \"echo first\"", "sh", "-c \"echo second\"" });
            // The encoded form passes the whole argument string as one /argumentsEncoded
            // parameter.
            string arguments = encoded ? "/argumentsEncoded:" + new Params(new string[0]).EncodeParam("/DisplayProgress") : "/arguments:/DisplayProgress";
            string title = null, operation = null;
            int progress = -1;
            List<string> lines = null;

            // The second delegate always returns false and never acts on the form, so the form
            // closes only when commandrunner ends.
            Dialogs.Drive(() =>
            {
                ViewerForm viewer = new ViewerForm(new[] { "/title:Importing settings", "/process:commandrunner.exe", arguments });
                viewer.FormClosing += delegate
                {
                    title = viewer.Text;
                    // These are read at closing, after the last progress report, which the assert
                    // below expects to be 100.
                    progress = UiThread.Find<ProgressBar>(viewer).Value;
                    operation = UiThread.Find<Label>(viewer).Text;
                    lines = UiThread.Find<ListBox>(viewer).Items.Cast<string>().ToList();
                };
                viewer.ShowDialog();
            }, () => false);

            Assert.Equal("Importing settings", title);
            Assert.Equal(100, progress);
            Assert.Equal("Importing settings", operation);
            // Each command is announced with an Executing line, followed by the command's own
            // output.
            Assert.Equal(new[] { "Executing sh -c \"echo first\"", "first", "Executing sh -c \"echo second\"", "second" }, lines);
        }
    }
}
