/*
 * Runs the upgrade wizard form from the home folder and checks what it does with a previous data
 * folder named Data_Old. WriteDataOld fills that folder with a string table of a chosen major
 * version, settings, a licence key and a reports header. Show drives the wizard's windows until it
 * closes, then finds and kills the console process it started. The tests then check the import
 * command file it writes, and either the imported settings, key and header, or the message shown
 * for an older version.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using NSESMSettings.NSAdvancedSettings.NSMainApp;
using selmcrmi;
using UpgradeWizard;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// The upgrade wizard (048) in the tests' home folder, started there as the setup starts it,
    /// with a previous installation's data folder Data_Old beside Data. On closing it runs the
    /// sc stand-in and starts the console, which each test ends.
    /// </summary>
    public class UpgradeWizardTests : IDisposable
    {
        static readonly string DataOld = Path.Combine(Config.HomeFolder, "Data_Old");
        static readonly string Commands = Path.Combine(Config.DataFolder_Operational, "import_commands.dat");
        static readonly string ReportsHeader = Path.Combine(Config.DataFolder, "Reports", "ReportsHeader.xml");
        /// <summary>
        /// Holds the header as it was before the test, so Dispose can restore it, or delete it if
        /// there was none.
        /// </summary>
        readonly string m_reportsHeader;

        public UpgradeWizardTests()
        {
            // The settings start empty and the commands file is removed, so anything found later
            // was written by this test's wizard.
            ImportSettingsTests.EmptySettings();
            File.Delete(Commands);
            // The Reports folder must exist for Dispose to restore the header.
            Directory.CreateDirectory(Path.GetDirectoryName(ReportsHeader));
            m_reportsHeader = File.Exists(ReportsHeader) ? File.ReadAllText(ReportsHeader) : null;
        }

        public void Dispose()
        {
            if (Directory.Exists(DataOld))
                Directory.Delete(DataOld, true);
            if (m_reportsHeader != null)
                File.WriteAllText(ReportsHeader, m_reportsHeader);
            else
                File.Delete(ReportsHeader);
            ImportSettingsTests.EmptySettings();
        }

        /// <summary>
        /// A data folder of the given major version, with a login file, a licence key, the reports'
        /// header and a message of the console's state in its settings.
        /// </summary>
        static void WriteDataOld(string majorVersion)
        {
            Directory.CreateDirectory(Path.Combine(DataOld, "Reports"));
            // The current table's ProductMajorVer of 11 is replaced with the given version, so
            // WriteDataOld("11") copies the table unchanged.
            File.WriteAllText(Path.Combine(DataOld, "resstrings.xml"), File.ReadAllText(Path.Combine(Config.DataFolder, "resstrings.xml"))
                .Replace("<String id=\"ProductMajorVer\">11<", "<String id=\"ProductMajorVer\">" + majorVersion + "<"));
            ConfigMgr.SaveObjects(Path.Combine(DataOld, "toolcfg_authentication"), new[] { new DObj("Authentication") });
            DObj licensing = new DObj("Licensing");
            licensing.Set("LicenseKey", "OLD-KEY");
            ConfigMgr.SaveObjects(Path.Combine(DataOld, "toolcfg_licensing.xml"), new[] { licensing });
            File.WriteAllText(Path.Combine(DataOld, "Reports", "ReportsHeader.xml"), "<ReportsHeader />");
            DObj mainApp = new DObj("ESM Settings.Advanced Settings.Main App");
            // This disabled message is what the same-version test expects to find in the live
            // settings after the import.
            mainApp.Set("DisabledMessage", "Upgrading");
            ConfigMgr.SaveObjects(Path.Combine(DataOld, "Settings", "main.xml"), new[] { mainApp });
        }

        /// <summary>
        /// Shows the wizard until it closes, step handling its windows, from the home folder; then
        /// ends the console it started and tells whether it did.
        /// </summary>
        static bool Show(Func<bool> step)
        {
            string folder = Environment.CurrentDirectory;
            // The wizard runs with the home folder as the current directory, as the setup runs it.
            // The finally block restores the test's directory even if Drive throws.
            Environment.CurrentDirectory = Config.HomeFolder;
            try
            {
                Dialogs.Drive(() => new UpgradeForm().ShowDialog(), step);
            }
            finally
            {
                Environment.CurrentDirectory = folder;
            }
            // Polls up to 100 times, 100 ms apart. In /proc/<id>/stat, the first field after the
            // ')' that ends the command name is the state and the next one is the parent id. A
            // child of this process whose command line contains esmui.exe is the console, which is
            // killed.
            for (int i = 0; i < 100; i++, Thread.Sleep(100))
            {
                foreach (Process process in Process.GetProcesses())
                {
                    try
                    {
                        string stat = File.ReadAllText("/proc/" + process.Id + "/stat");
                        if (stat.Substring(stat.LastIndexOf(')') + 2).Split(' ')[1] == Process.GetCurrentProcess().Id.ToString()
                            && File.ReadAllText("/proc/" + process.Id + "/cmdline").Contains("esmui.exe"))
                        {
                            process.Kill();
                            return true;
                        }
                    }
                    catch (IOException)
                    {
                        // The process ended while it was read.
                    }
                }
            }
            // No console found in time gives false, which every test asserts against.
            return false;
        }

        [Fact]
        public void WithoutDataOldItClosesAndStartsTheConsole()
        {
            Assert.True(Show(() => false));

            // Without Data_Old the wizard writes no import commands.
            Assert.False(File.Exists(Commands));
        }

        [Fact]
        public void WithDataOldOfTheSameMajorVersionItImportsItsSettingsLicenceAndReportsHeader()
        {
            WriteDataOld("11");

            Assert.True(Show(() => false));

            // The file holds the program name and its arguments on separate lines, and the source
            // folder is given as a backslash path under the home folder.
            Assert.Equal(new[] { "importsettings.exe", "/operation:importFolder /destination:Data /sourceFolder:\"" + Config.HomeFolder + "\\Data_Old\"" },
                File.ReadAllLines(Commands));
            // Reloading shows the settings import reached the store on disk.
            ConfigMgr.RefreshSettings();
            Assert.Equal("Upgrading", O_MainApp.DisabledMessage);
            Assert.Equal("OLD-KEY", new Licensing().LicenseKey);
            Assert.Equal("<ReportsHeader />", File.ReadAllText(ReportsHeader));
        }

        [Fact]
        public void WithDataOldOfAnOlderMajorVersionItShowsItsMessage()
        {
            WriteDataOld("10");
            string message = null;

            Assert.True(Show(() =>
            {
                // Any message box is read and closed first. The wizard is cancelled only once a
                // message has been seen, and true is returned only after that click.
                Form box = Dialogs.MessageBox();
                if (box != null)
                {
                    message = Dialogs.MessageText(box);
                    box.Close();
                    return false;
                }
                UpgradeForm wizard = UiThread.Form<UpgradeForm>();
                if (message == null || wizard == null)
                    return false;
                UiThread.Find<Button>(wizard, "btnCancel").PerformClick();
                return true;
            }));

            Assert.StartsWith("The previous installation is older than EventsManager 2011", message);
            // An older version imports nothing.
            Assert.False(File.Exists(Commands));
        }
    }
}
