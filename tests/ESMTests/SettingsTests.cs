/*
 * Checks the settings store against the files on disk. Each test starts from an empty settings
 * folder and changes values through the generated settings classes. It then flushes them with
 * FlushSettings and reloads them with RefreshSettings to see what survived. One test runs a second
 * process through the csharp evaluator against the same assembly. It shows that flushed values
 * cross processes, while values already loaded stay until a refresh. Other tests cover merging an
 * imported settings file, the built-in administrator user, the licence file, the string table and
 * branding.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using NSESMSettings.NSAdvancedSettings.NSMainApp;
using NSESMSettings.NSAdvancedSettings.NSMonitor;
using NSGeneralSettings.NSAlertingOptions.NSEmail.NSServers;
using selmcrmi;
using selmcrmi.UsersSettings;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// The selmcrmi settings store, with the data folder of the test's own home folder.
    /// </summary>
    public class SettingsTests
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so this runs before every test. Deleting the
        /// folder and then refreshing leaves the in-memory settings matching an empty store, so no
        /// test sees values another test flushed.
        /// </summary>
        public SettingsTests()
        {
            if (Directory.Exists(ConfigMgr.SettingsFolder))
                Directory.Delete(ConfigMgr.SettingsFolder, true);
            ConfigMgr.RefreshSettings();
        }

        /// <summary>
        /// Runs a one-line script in a separate csharp process with the settings assembly
        /// referenced, and returns its trimmed standard output. The child reads and writes the same
        /// settings folder as this process.
        /// </summary>
        static string RunCSharp(string code)
        {
            ProcessStartInfo psi = new ProcessStartInfo("csharp", "-r:\"" + typeof(Config).Assembly.Location + "\" -e '" + code + "'");
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            Process p = Process.Start(psi);
            // The output is read to the end before WaitForExit, so a child that fills the
            // redirected pipe cannot stall while this process waits.
            string output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            return output.Trim();
        }

        [Fact]
        public void ASettingFlushedByOneProcessIsReadByAnother()
        {
            O_MainApp.Enabled = false;
            O_MainApp.DisabledMessage = "maintenance";
            // The child script opens the server by the literal key it names. Reading 2525 back
            // there shows that this key is what SanitizeString gives here.
            new C_Server(Utils.SanitizeString("smtp.example.com")).Port = 2525;
            // FlushSettings also moves LastUIActivity forward, so the time taken just before must
            // be older afterwards.
            DateTime before = ConfigMgr.LastUIActivity;
            ConfigMgr.FlushSettings();
            Assert.True(ConfigMgr.LastUIActivity > before);
            // 7787 is what the empty store gives. The child later writes 7790 so the two states
            // can be told apart.
            Assert.Equal("7787", O_Monitor.ServerPort);

            // Another program reads what was flushed, then changes and flushes a value itself.
            string read = RunCSharp("print(NSESMSettings.NSAdvancedSettings.NSMainApp.O_MainApp.Enabled + \"|\" + " +
                "NSESMSettings.NSAdvancedSettings.NSMainApp.O_MainApp.DisabledMessage + \"|\" + " +
                "new NSGeneralSettings.NSAlertingOptions.NSEmail.NSServers.C_Server(\"smtp_example_com\").Port); " +
                "NSESMSettings.NSAdvancedSettings.NSMonitor.O_Monitor.ServerPort = \"7790\"; selmcrmi.ConfigMgr.FlushSettings();");
            // The child printed the three values joined by '|'. Getting False, the message and
            // 2525 shows the flush reached disk and another process loaded it.
            Assert.Equal("False|maintenance|2525", read);

            // This process keeps what it loaded until it refreshes.
            Assert.Equal("7787", O_Monitor.ServerPort);
            // Only RefreshSettings reloads from disk. Afterwards the child's 7790 appears, and
            // Enabled is still false because the child's flush kept the value this process flushed
            // earlier.
            ConfigMgr.RefreshSettings();
            Assert.Equal("7790", O_Monitor.ServerPort);
            Assert.False(O_MainApp.Enabled);
        }

        [Fact]
        public void MergeObjectsMergesAnImportedSettingsFileIntoTheStore()
        {
            // These are flushed before the import and not set by it: the current server's name and
            // the disabled message, both checked again after the merge.
            new C_Server("current").Name = "current.example";
            O_MainApp.DisabledMessage = "kept";
            ConfigMgr.FlushSettings();

            // The settings of another installation, as its settings file holds them.
            DObj servers = new DObj("General Settings.Alerting Options.Email.Servers");
            servers.GetObj("imported").Set("Name", "imported.example");
            servers.GetObj("current").Set("Port", 587);
            DObj mainApp = new DObj("ESM Settings.Advanced Settings.Main App");
            mainApp.Set("Enabled", false);
            DObj operations = new DObj("ESM Settings.Database Operations");
            operations.GetObj("job1").Set("Type", "backup");
            // A GUID in the name keeps the temporary file apart from other runs.
            string file = Path.Combine(Path.GetTempPath(), "esm-import-settings-" + Guid.NewGuid().ToString("N") + ".xml");
            ConfigMgr.SaveObjects(file, new[] { servers, mainApp, operations });

            // LoadObjects reads the file back into objects keyed by path. The file is needed only
            // for this load, so it is deleted at once.
            Dictionary<string, DObj> objs = ConfigMgr.LoadObjects(file);
            File.Delete(file);
            // Children are listed under their own path, which is what 027 looks for.
            Assert.Contains("ESM Settings.Database Operations.job1", objs.Keys);
            // The merge result is flushed and reloaded, so the asserts below read what reached
            // disk and not only the objects in memory.
            ConfigMgr.MergeObjects(objs, false, false);
            ConfigMgr.FlushSettings();
            ConfigMgr.RefreshSettings();

            // The imported server is added beside the existing one. 'current' keeps its own name
            // and gains the imported port 587, so the merge combines properties instead of
            // replacing whole objects.
            Assert.Equal(new[] { "current", "imported" }, O_Servers._DObj.Objs.Keys);
            Assert.Equal("current.example", new C_Server("current").Name);
            Assert.Equal(587, new C_Server("current").Port);
            Assert.Equal("imported.example", new C_Server("imported").Name);
            // The imported child keeps the Id it had in the file instead of getting a new one.
            Assert.Equal(servers.Objs["imported"].Id, new C_Server("imported")._DObj.Id);
            // Enabled comes from the import, while DisabledMessage stays 'kept'. Main App is
            // therefore merged per property, like the servers.
            Assert.False(O_MainApp.Enabled);
            Assert.Equal("kept", O_MainApp.DisabledMessage);
            Assert.Equal("backup", NSESMSettings.NSDatabaseOperations.O_DatabaseOperations._DObj.Objs["job1"].Get("Type", ""));
        }

        [Fact]
        public void AdministratorsMailAddressIsStoredUnderItsFixedId()
        {
            // A UsersManager on the empty store already has a built-in administrator user and
            // group that can be found by name.
            UsersManager users = new UsersManager();
            User admin = users.GetUserByName("EventsManagerAdministrator");
            Guid id = admin.Id;
            Assert.NotNull(users.GetGroupByName("EventsManagerAdministrators"));
            admin.EmailAddress = "admin@example.com";
            users.UpdateUser(admin);
            ConfigMgr.FlushSettings();
            ConfigMgr.RefreshSettings();

            // After flush and reload there is exactly one user with the same Id. Changing the
            // address therefore updated that user instead of adding another.
            User read = Assert.Single(new UsersManager().GetUsers());
            Assert.Equal(id, read.Id);
            Assert.Equal("admin@example.com", read.EmailAddress);
        }

        [Fact]
        public void LicensingStoresTheKeyAndGivesNoGraceWithoutAValidDate()
        {
            // Deleting the licence file makes the next Licensing start from defaults: an empty key
            // and a last valid date more than 30 days back.
            File.Delete(Licensing.FileName);
            Licensing fresh = new Licensing();
            Assert.Equal("", fresh.LicenseKey);
            Assert.True((DateTime.Now - fresh.LastValidDate).Days > 30);

            fresh.LicenseKey = "ABC-123";
            fresh.SaveUpdates();
            // A second instance reads the file, which shows SaveUpdates wrote it. The stored key
            // is flagged neither hacked nor suspect.
            Licensing read = new Licensing();
            Assert.Equal("ABC-123", read.LicenseKey);
            Assert.False(read.HackedKey || read.SuspectKey);
        }

        [Fact]
        public void StringTableAndBrandingComeFromTheDataFile()
        {
            ResStrings strings = new ResStrings();
            // SetModule chooses which section of the string table GetString searches, so each id
            // is looked up after selecting its module.
            strings.SetModule("alerter");
            Assert.Contains("{0}", strings.GetString("IDS_SYNC_EMAIL_BODY"));
            strings.SetModule("importSettings");
            Assert.StartsWith("Invalid parameters", strings.GetString("IDS_ERR_PARAMETERS"));
            // An unknown id comes back as the id itself rather than null or an exception.
            Assert.Equal("IDS_UNKNOWN", strings.GetString("IDS_UNKNOWN"));

            Branding branding = new Branding();
            Assert.Equal("EventsManager Processor Agent Service", branding.GetProperty("ServiceName"));
            // Branding, unlike the strings, returns null for a property it lacks.
            Assert.Null(branding.GetProperty("NoSuchProperty"));
        }
    }
}
