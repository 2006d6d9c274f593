/*
 * Runs importsettings.exe under mono in the home folder and checks what it wrote to the settings,
 * starting each test from an empty settings store and emptying it again afterwards. Each test
 * builds its starting state through ConfigMgr and the settings managers, flushes it to disk so the
 * separate process can read it, and runs the program with its command-line switches. It then
 * asserts on the exit code, the printed output and the settings read back after the run. A
 * temporary source folder stands for another installation's data folder in the folder imports.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using NSESMSettings.NSAdvancedSettings.NSMainApp;
using NSGeneralSettings.NSAlertingOptions.NSEmail.NSWindows;
using selmcrmi;
using selmcrmi.Authentication;
using selmcrmi.ComputersSettings;
using selmcrmi.DbStructure;
using selmcrmi.ImportExportSettings;
using selmcrmi.RulesConfig;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// importsettings.exe (027) run as a user runs it, in the tests' home folder, on its settings;
    /// the conversions ask the event database server for the events table's columns.
    /// </summary>
    [Collection("DLib server")]
    public class ImportSettingsTests : IDisposable
    {
        /// <summary>
        /// A new folder name for each test instance, since xUnit builds one instance per test. The
        /// folder only exists once a test writes to it, which is why Dispose checks before
        /// deleting.
        /// </summary>
        readonly string m_source = Path.Combine(Path.GetTempPath(), "esmold-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// The fixture is only requested so that the shared server is running. Every test starts
        /// with no settings folder, no licence file and no login file.
        /// </summary>
        public ImportSettingsTests(DLibServerFixture server)
        {
            EmptySettings();
        }

        public void Dispose()
        {
            EmptySettings();
            if (Directory.Exists(m_source))
                Directory.Delete(m_source, true);
        }

        /// <summary>
        /// Removes the settings folder, licence file and login file, then makes ConfigMgr reload so
        /// its in-memory settings match the emptied disk. File.Delete does nothing for a missing
        /// file, so no existence checks are needed.
        /// </summary>
        internal static void EmptySettings()
        {
            if (Directory.Exists(ConfigMgr.SettingsFolder))
                Directory.Delete(ConfigMgr.SettingsFolder, true);
            File.Delete(Licensing.FileName);
            File.Delete(AuthenticationSettings.FileName);
            ConfigMgr.RefreshSettings();
        }

        /// <summary>
        /// Runs a program of the home folder, started there (or in the folder given), until it
        /// ends: its exit code and printed lines; the settings are read again afterwards.
        /// </summary>
        internal static int Run(string program, string arguments, out string output, string folder = null)
        {
            // The program's full path is quoted so a home folder containing spaces stays one
            // argument. The arguments are passed as given, so callers quote their own paths.
            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Config.HomeFolder, program) + "\" " + arguments);
            psi.UseShellExecute = false;
            psi.RedirectStandardOutput = true;
            psi.WorkingDirectory = folder ?? Config.HomeFolder;
            Process p = Process.Start(psi);
            // The output is read to its end before waiting. Waiting first could block both
            // processes once the child fills the redirected pipe.
            output = p.StandardOutput.ReadToEnd();
            p.WaitForExit();
            // The child process wrote the settings files, so a reload lets assertions made after
            // Run see its changes instead of this process's cached values.
            ConfigMgr.RefreshSettings();
            return p.ExitCode;
        }

        /// <summary>
        /// Builds a settings object at a dotted path from values that alternate name and value. For
        /// example, ("A", "1", "B", "2") sets A to 1 and B to 2, so the values must come in pairs.
        /// </summary>
        static DObj Obj(string path, params string[] values)
        {
            DObj obj = new DObj(path);
            for (int i = 0; i < values.Length; i += 2)
                obj.Set(values[i], values[i + 1]);
            return obj;
        }

        /// <summary>
        /// The data folder of another installation: a computer group, a message of the console's
        /// state, its instance id, its login file.
        /// </summary>
        void WriteSourceFolder()
        {
            // The group's key is a new Guid under the groups path, the same way stored groups are
            // keyed.
            DObj groups = new DObj(ComputersManager.GroupsPath);
            groups.GetObj(Guid.NewGuid().ToString()).Set("Name", "Imported group");
            // The three settings objects go into one file under Settings. The login object goes
            // into toolcfg_authentication at the folder root, which the folder-import test expects
            // to reach the local login file.
            ConfigMgr.SaveObjects(Path.Combine(m_source, "Settings", "groups.xml"), new[] { groups,
                Obj("ESM Settings.Advanced Settings.Main App", "DisabledMessage", "Closed for the upgrade"),
                Obj("ESM Settings.Advanced Settings.Import Export", "EsmInstanceId", "old-instance") });
            ConfigMgr.SaveObjects(Path.Combine(m_source, "toolcfg_authentication"), new[] { Obj("Authentication", "AutoDiscoveryUser", "scanner") });
        }

        [Fact]
        public void AWrongUserOrPasswordIsRefusedWithItsMessage()
        {
            // Login is enabled for user admin with the encrypted password "right", so /pass:wrong
            // must be refused.
            WriteSourceFolder();
            ConfigMgr.SaveObjects(AuthenticationSettings.FileName, new[] { Obj("Authentication", "AuthenticationEnabled", "True",
                "DefaultUser", "admin", "DefaultPass", EncryptionModule.Encrypter.Encrypt("right")) });

            string output;
            // A refused login still exits with 0; the refusal shows only in the printed output.
            Assert.Equal(0, Run("importsettings.exe", "/user:admin /pass:wrong /operation:importFolder /destination:Data /sourceFolder:\"" + m_source + "\"", out output));

            Assert.Contains("The user name or password is not valid", output);
            // Nothing from the source folder was imported, so the stored message stays empty.
            Assert.Equal("", O_MainApp.DisabledMessage);
        }

        [Fact]
        public void AFolderImportMergesTheSettingsObjectsCopiesTheLoginFileAndKeepsTheLicenceTypesToTheKey()
        {
            WriteSourceFolder();
            // The local state is set before the import and flushed so the child process reads it:
            // main app disabled, this installation's own instance id, and one local group.
            O_MainApp.Enabled = false;
            ImpExpSettingsMgr.EsmInstanceId = "this-instance";
            new ComputersManager().AddGroup(new ComputerGroupInfo { Name = "Local group" });
            ConfigMgr.FlushSettings();

            string output;
            // /id is given without a value, and the instance id is expected to stay
            // "this-instance" rather than take the source's "old-instance".
            Assert.Equal(0, Run("importsettings.exe", "/operation:importFolder /destination:Data /sourceFolder:\"" + m_source + "\" /id", out output));

            // Values and children of the imported objects join the stored ones.
            Assert.False(O_MainApp.Enabled);
            // This is a merge: Enabled keeps its local false because the source has no such value,
            // while DisabledMessage comes from the source.
            Assert.Equal("Closed for the upgrade", O_MainApp.DisabledMessage);
            Assert.Equal("this-instance", ImpExpSettingsMgr.EsmInstanceId);
            List<ComputerGroupInfo> groups = ComputersManager.GetGroups();
            // Children of both stores survive, so the imported group and the local group are both
            // present.
            Assert.Equal(new[] { "Imported group", "Local group" }, groups.Select(g => g.Name).OrderBy(n => n));
            // The refusing validator's key is no 8.2 key: every computer counts as a server.
            Assert.All(groups, g => Assert.True(g.IsServer));
            // The AutoDiscoveryUser from the source folder's login file ends up in the local login
            // file.
            Assert.Equal("scanner", ConfigMgr.LoadObjects(AuthenticationSettings.FileName)["Authentication"].Get("AutoDiscoveryUser", ""));
        }

        [Fact]
        public void ExitCodesTellBadParametersAndNothingLoaded()
        {
            string output;
            // Without a destination and a source folder the program prints its usage and exits
            // with 1.
            Assert.Equal(1, Run("importsettings.exe", "/operation:importFolder", out output));
            Assert.Contains("Invalid parameters. Usage:", output);

            // An existing but empty folder passes the parameter checks but has nothing to load,
            // giving exit code 2.
            Directory.CreateDirectory(m_source);
            Assert.Equal(2, Run("importsettings.exe", "/operation:importFolder /destination:Data /sourceFolder:\"" + m_source + "\"", out output));
        }

        [Fact]
        public void TheIdAloneSetsTheInstanceIdAlsoWithALogin()
        {
            string output;
            // /id with a value sets the instance id and exits with 0 even when a user and password
            // are given.
            Assert.Equal(0, Run("importsettings.exe", "/id:new-instance /user:admin /pass:any", out output));
            Assert.Equal("new-instance", ImpExpSettingsMgr.EsmInstanceId);
        }

        [Fact]
        public void InternRulesTurnsTheLegacyProfilesIntoTheRuleFolderTree()
        {
            // The default tree's "Windows Events" folder is taken as the group's profile before
            // the conversion. Afterwards the group must name the new tree's folder of the same
            // name.
            Guid windowsFolder = RulesConfig.RuleFoldersTree["All rules"].SubFolders.Single(f => f.Name == "Windows Events").Id;
            ComputerGroupInfo group = new ComputerGroupInfo { Name = "Servers", Profiles = { windowsFolder } };
            new ComputersManager().AddGroup(group);
            // Builds the legacy chain: a WindowsEvent profile folder, a profile that points to it
            // by FolderId, and a rule that points to the profile by ProfileId.
            DObj folder = ConfigMgr.GetObject("ESM Settings.Profile Folders").GetObj(Guid.NewGuid().ToString());
            folder.Set("Name", "Security profiles");
            folder.Set("Type", "WindowsEvent");
            DObj profile = ConfigMgr.GetObject("ESM Settings.Profiles.Items").GetObj(Guid.NewGuid().ToString());
            // An object's key is the last dotted segment of its path, which here is the Guid
            // created for the folder.
            profile.Set("FolderId", folder.Path.Split('.').Last());
            profile.Set("Name", "Logons");
            profile.Set("Description", "Logon events");
            DObj rule = ConfigMgr.GetObject("ESM Settings.Profile Rules").GetObj(Guid.NewGuid().ToString());
            rule.Set("ProfileId", profile.Path.Split('.').Last());
            rule.Set("Name", "Logon on a server");
            rule.Set("Enabled", true);
            rule.Set("Classification", "eHigh");
            // Operators by their place among those of the column's type: event id (a number) 0
            // equal, 1 less, 2 greater; computer (renamed, text) 0 equal, 1 like.
            DObj condition = rule.GetObj("0");
            condition.Set("FieldName", "event_id");
            // Traced through the mapping above, event_id with 2 must become "Event ID Greater than
            // 4623", and computer with 1 must become "Computer Like srv%".
            condition.Set("Operator", 2);
            condition.Set("Value", "4623");
            condition = rule.GetObj("1");
            condition.Set("FieldName", "computer");
            condition.Set("Operator", 1);
            condition.Set("Value", "srv%");
            // Flushed so the separate process finds the legacy objects on disk.
            ConfigMgr.FlushSettings();

            string output;
            Assert.Equal(0, Run("importsettings.exe", "/intern:rules", out output));

            RuleFolder root = RulesConfig.RuleFoldersTree["All rules"];
            // The root's children are still exactly the default folders, in their order, so the
            // converted folders are nested below them rather than added at the top.
            Assert.Equal(RulesConfig.DEFAULT_FOLDERS, root.SubFolders.Select(f => f.Name));
            RuleFolder windows = root.SubFolders[0];
            // The legacy folder becomes a subfolder of the Windows folder, and the profile becomes
            // a single subfolder of that, keeping its name and description.
            RuleFolder logons = windows.SubFolders.Single(f => f.Name == "Security profiles").SubFolders.Single();
            Assert.Equal("Logons", logons.Name);
            Assert.Equal("Logon events", logons.Description);
            // The converted rule is looked up by the profile folder's id and the "windows" log
            // format.
            Rule converted = RulesConfig.GetRulesForLogFormat(new List<Guid> { logons.Id }, "windows", false, false).Single();
            Assert.Equal(Rule.Classifications.eHigh, converted.Classification);
            Assert.Equal(new[] { "Event ID Greater than 4623", "Computer Like srv%" }, converted.Filter.Lines.Select(l => l.GetDisplayValue(true)));
            // The group names the folder of the same name in the new tree.
            Assert.Equal(new[] { windows.Id }, new ComputersManager().GetGroupByName("Servers").Profiles);
        }

        [Fact]
        public void InternQueriesMakesTheQueriesUnderAllEvents()
        {
            // Registers the log tables the conversion looks up: Security, whose Id the parent
            // query refers to, Directory Service, a custom-logs table and syslog.
            LogTableInfo security = new LogTableInfo { LogName = "Security", DisplayString = "Security", TableName = "SECURITY", Type = LogType.LT_EventLog, Index = 1 };
            DbStructureInfo.AddLogTableInfo(security);
            DbStructureInfo.AddLogTableInfo(new LogTableInfo { LogName = "Directory Service", DisplayString = "Directory Service", TableName = "DS", Type = LogType.LT_EventLog, Index = 2 });
            DbStructureInfo.AddLogTableInfo(new LogTableInfo { LogName = "N/A", DisplayString = "Custom logs", TableName = "CUSTOM_LOGS", Type = LogType.LT_EventLog, Index = 3 });
            DbStructureInfo.AddLogTableInfo(new LogTableInfo { LogName = "syslog", DisplayString = "Syslog messages", TableName = "SYSLOG", Type = LogType.LT_Syslog });
            DObj queries = ConfigMgr.GetObject("ESM Settings.Filters Settings");
            Guid failed = Guid.NewGuid();
            // The parent query is keyed by a Guid, and the child below points to it through
            // ParentId, so the conversion nests the child under it.
            DObj query = queries.GetObj(failed.ToString());
            query.Set("Name", "Failed logons");
            query.Set("LogType", "LT_EventLog");
            // LogId ties the query to the Security table, so the expected tree puts it under
            // Windows Events and then Security.
            query.Set("LogId", security.Id);
            query.GetObj("0").Set("FieldName", "event_id");
            query.GetObj("0").Set("Value", "4625");
            query = queries.GetObj(Guid.NewGuid().ToString());
            query.Set("Name", "On servers");
            query.Set("ParentId", failed);
            query.GetObj("0").Set("FieldName", "computer");
            query.GetObj("0").Set("Operator", 1);
            query.GetObj("0").Set("Value", "srv%");
            ConfigMgr.FlushSettings();

            string output;
            Assert.Equal(0, Run("importsettings.exe", "/intern:queries", out output));

            // Reloads the filters and column maps from the files the child process wrote.
            FilteringConfig.LoadFilters();
            FilteringConfig.LoadColumnMaps();
            Filter allEvents = FilteringConfig.QueryFilters.Values.Single(f => f.Name == "All Events");
            // Declared null first so the lambda can call itself on the subfilters.
            Func<Filter, string> text = null;
            // Renders a filter as Name[lines](children), for example "On servers[Computer Like
            // srv%]" for a filter with one line and no children.
            text = f => f.Name + "[" + string.Join(";", f.Lines.Select(l => l.GetDisplayValue(true))) + "]"
                + (f.SubFilters.Count > 0 ? "(" + string.Join(",", f.SubFilters.Select(text)) + ")" : "");
            Assert.Equal("All Events[](All critical and high importance events[Importance Equal to Critical;Importance Equal to High],"
                + "Windows Events[log format Equal to windows](Security[log name Equal to security](Failed logons[Event ID Equal to 4625]"
                + "(On servers[Computer Like srv%])),Directory Service[log name Like directory%]),"
                + "Syslog messages[log format Equal to syslog],Text Logs[log format Equal to text])", text(allEvents));
            // Each new query shows the default columns of toolcfg_columnsDefinition.xml.
            Filter onServers = allEvents.SubFilters[1].SubFilters[0].SubFilters[0].SubFilters[0];
            // The path is All Events, then its second child Windows Events, then Security, then
            // Failed logons, then On servers.
            Assert.Equal(10, FilteringConfig.ColumnsMaps[onServers.Id.ToString()].Columns.Count);
        }

        [Fact]
        public void InternAlertsRenamesTheFieldsOfTheAlertTemplates()
        {
            // Known field names between percent signs are renamed: computer becomes monitored
            // machine and event_id becomes event id. The "100%" text and the unknown field are
            // expected unchanged.
            O_Windows.Subject = "%computer%: event %event_id% at 100% of %unknown%";
            ConfigMgr.FlushSettings();

            string output;
            Assert.Equal(0, Run("importsettings.exe", "/intern:alerts", out output));

            Assert.Equal("%monitored machine%: event %event id% at 100% of %unknown%", O_Windows.Subject);
        }
    }
}
