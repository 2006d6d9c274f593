/*
 * Writes the configuration reports from the computers manager and the rule folder tree.
 * GetSettings is the single source of each computer's row. For each event source it decides
 * whether the computer's own settings or its group's apply, and it returns name/value pairs in a
 * fixed order that both the HTML pages and the CSV use as their columns. The writers share the
 * static folders and the licence flag, which callers set before any report is written. When
 * m_licenceOk is false, every writer stops after four rows and masks the even ones.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web;
using selmcrmi;
using selmcrmi.ComputersSettings;
using selmcrmi.DbStructure;
using selmcrmi.RulesConfig;

namespace Report
{
    /// <summary>
    /// The configuration reports: the settings each computer is monitored with (group, licence,
    /// event logs, text logs, syslog, SNMP traps, audit checks, rule sets), a computer's kind of
    /// settings taken from its group while it inherits them. HTML pages and CSV files in
    /// m_exportFolder; the evaluation cap of the status reports applies (m_licenceOk).
    /// </summary>
    public class ConfigurationReport
    {
        /// <summary>
        /// Base name of the rule sets page. ExportProfiles writes it and the computers page links
        /// to it, so both must use this constant.
        /// </summary>
        public const string RuleSetsFile = "RuleSets";

        private const string EvaluationWarning = "You are running LANDETRO ESM in evaluation mode. This tool will only output the first five rows of data for every computer. Only two entries will be shown in full.";
        private const string LimitedOutput = "Limited output";

        /// <summary>
        /// One manager shared by all reports; the group lookups in GetSettings and
        /// GetComputersInGroup go through it.
        /// </summary>
        private static ComputersManager m_computersMgr = new ComputersManager();

        /// <summary>
        /// Folder for the computers pages, the CSV files and the rule sets page;
        /// GenerateComputerReport takes its folder as an argument instead.
        /// </summary>
        public static string m_exportFolder;
        public static string m_programFolder;
        /// <summary>
        /// False turns on the evaluation limits in every writer and the warning at the end of each
        /// page and file.
        /// </summary>
        public static bool m_licenceOk;

        public static List<ComputerInfo> GetComputersInGroup(ComputerGroupInfo group)
        {
            return m_computersMgr.GetComputers(group.Id);
        }

        /// <summary>
        /// "&lt;computer&gt;-Rules.html": one row per setting of the computer.
        /// </summary>
        public static void GenerateComputerReport(string exportFolder, ComputerInfo computer)
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(exportFolder, computer.Name + "-Rules.html")))
            {
                WriteHead(writer, "Configuration of computer " + computer.Name);
                writer.WriteLine("<table><thead><tr><td>Setting</td><td>Value</td></tr></thead>");
                // Rows are counted from 1. Without a licence, rows 1 and 3 are shown in full, rows
                // 2 and 4 read "Limited output", and the loop stops before the fifth row.
                int count = 1;
                foreach (KeyValuePair<string, string> setting in GetSettings(computer))
                {
                    if (!m_licenceOk && count == 5)
                        break;
                    bool limitData = !m_licenceOk && count % 2 == 0;
                    writer.WriteLine("<tr><td>" + HttpUtility.HtmlEncode(setting.Key) + "</td><td>" + Cell(setting.Value, limitData) + "</td></tr>");
                    count++;
                }
                WriteEnd(writer);
            }
        }

        /// <summary>
        /// "&lt;reportName&gt;.html": one row per computer, its rule sets linked to the rule sets page.
        /// </summary>
        public static void GenerateComputersReport(List<ComputerInfo> computers, string reportName)
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(m_exportFolder, reportName + ".html")))
            {
                WriteHead(writer, "Event sources configuration: " + reportName);
                writer.WriteLine("<table><thead><tr>");
                // An empty ComputerInfo is used only for the setting names, so the header has the
                // same columns, in the same order, as every row.
                foreach (KeyValuePair<string, string> setting in GetSettings(new ComputerInfo()))
                    writer.WriteLine("<td>" + HttpUtility.HtmlEncode(setting.Key) + "</td>");
                writer.WriteLine("</tr></thead>");
                int count = 1;
                foreach (ComputerInfo computer in computers)
                {
                    if (!m_licenceOk && count == 5)
                        break;
                    bool limitData = !m_licenceOk && count % 2 == 0;
                    writer.WriteLine("<tr>");
                    foreach (KeyValuePair<string, string> setting in GetSettings(computer))
                        writer.WriteLine("<td>" + (setting.Key == "Rule sets" && !limitData
                            ? "<a class=\"ruleFolderTableLink\" href=\"" + RuleSetsFile + ".html\">" + HttpUtility.HtmlEncode(setting.Value) + "</a>"
                            : Cell(setting.Value, limitData)) + "</td>");
                    writer.WriteLine("</tr>");
                    count++;
                }
                WriteEnd(writer);
            }
        }

        public static void ExportConfigurationReportToCSV(List<ComputerInfo> computers, string reportName)
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(m_exportFolder, reportName + ".csv")))
            {
                // Header names come from the same list as the rows, so the columns line up.
                writer.WriteLine(string.Join(",", GetSettings(new ComputerInfo()).Select(s => s.Key)));
                int count = 1;
                foreach (ComputerInfo computer in computers)
                {
                    if (!m_licenceOk && count == 5)
                        break;
                    // A masked row is written as one "Limited output" line, not one per column.
                    // Values are quoted with inner quotes doubled, so a"b becomes "a""b".
                    writer.WriteLine(!m_licenceOk && count % 2 == 0 ? LimitedOutput
                        : string.Join(",", GetSettings(computer).Select(s => "\"" + s.Value.Replace("\"", "\"\"") + "\"")));
                    count++;
                }
                // The warning is appended as the last line, after the data rows.
                if (!m_licenceOk)
                    writer.WriteLine(EvaluationWarning);
            }
        }

        /// <summary>
        /// The rule sets page the computers reports link to: every rule folder with its
        /// description and priority.
        /// </summary>
        public static void ExportProfiles()
        {
            using (StreamWriter writer = new StreamWriter(Path.Combine(m_exportFolder, RuleSetsFile + ".html")))
            {
                writer.WriteLine("<html><head>" + Utils.CreateStyle() + "</head><body>");
                writer.WriteLine("<div class=\"logoAndTitle\">Rule sets</div><hr />");
                writer.WriteLine("<table><thead><tr><td class=\"ruleName\">Rule set</td><td>Description</td><td>Priority</td></tr></thead>");
                // Roots come in the tree dictionary's order; only subfolders are sorted by
                // priority.
                foreach (RuleFolder root in RulesConfig.RuleFoldersTree.Values)
                    WriteRuleFolder(writer, root, "");
                writer.WriteLine("</table></body></html>");
            }
        }

        private static void WriteRuleFolder(StreamWriter writer, RuleFolder folder, string path)
        {
            // Builds the full path shown in the first column: a root "A" with a child "B" gives "A
            // \ B".
            path += (path.Length > 0 ? " \\ " : "") + folder.Name;
            // Each row carries an anchor named by the folder's Id.
            writer.WriteLine("<tr><td class=\"profileName\"><a name=\"" + folder.Id + "\">" + HttpUtility.HtmlEncode(path) + "</a></td><td>"
                + HttpUtility.HtmlEncode(folder.Description) + "</td><td>" + folder.Priority + "</td></tr>");
            foreach (RuleFolder child in folder.SubFolders.OrderBy(f => f.Priority))
                WriteRuleFolder(writer, child, path);
        }

        // The settings in force, by name; a computer without a group takes a group's defaults.
        private static List<KeyValuePair<string, string>> GetSettings(ComputerInfo computer)
        {
            // When no group matches, a default group object is used, so the inherit branches below
            // still have settings to read.
            ComputerGroupInfo group = m_computersMgr.GetGroup(computer.GroupId) ?? new ComputerGroupInfo();
            // Each event source is taken from the group when the computer inherits it, otherwise
            // from the computer. Both types are EventSourceSettings, so the same fields are read
            // either way.
            EventSourceSettings windows = computer.WindowsEventsInheritSettings ? (EventSourceSettings)group : computer;
            EventSourceSettings textLogs = computer.W3CInheritSettings ? (EventSourceSettings)group : computer;
            EventSourceSettings syslog = computer.SyslogInheritSettings ? (EventSourceSettings)group : computer;
            EventSourceSettings snmp = computer.SNMPTrapsInheritSettings ? (EventSourceSettings)group : computer;
            EventSourceSettings checks = computer.InheritChecks ? (EventSourceSettings)group : computer;
            // The licence is Server when the resolved IsServer is set or when the low 16 bits of
            // MachineFunctionalType equal ComputerTypes.IsServer.
            bool isServer = (computer.InheritIsServer ? (EventSourceSettings)group : computer).IsServer
                || (computer.MachineFunctionalType & 0xFFFF) == ComputerTypes.IsServer;
            // Id-to-name map of every rule folder, rebuilt on each call. It lets the rule sets
            // cell skip profile ids that no longer name a folder.
            Dictionary<Guid, string> ruleSets = new Dictionary<Guid, string>();
            foreach (RuleFolder root in RulesConfig.RuleFoldersTree.Values)
                AddRuleSets(ruleSets, root);

            // The order of this list sets the column order of every report. Log ids with no log
            // table info are left out of the Windows event logs cell.
            return new List<KeyValuePair<string, string>> {
                Setting("Computer", computer.Name),
                Setting("Group", group.Name),
                Setting("Enabled", YesNo(computer.Enabled)),
                Setting("License", isServer ? "Server" : "Workstation"),
                Setting("Windows event logs", string.Join("; ", windows.WindowsEventsLogs.Select(id => DbStructureInfo.GetLogTableInfoById(id)).Where(l => l != null).Select(l => l.LogName))),
                Setting("Text logs", string.Join("; ", textLogs.W3CFolders)),
                Setting("Syslog", YesNo(syslog.SyslogProcessEvents)),
                Setting("SNMP traps", YesNo(snmp.SNMPTrapsProcessEvents)),
                Setting("Audit checks", checks.ChecksEnabled ? string.Join("; ", checks.Checks) : YesNo(false)),
                Setting("Rule sets", string.Join("; ", computer.Profiles.Where(ruleSets.ContainsKey).Select(id => ruleSets[id]))) };
        }

        private static void AddRuleSets(Dictionary<Guid, string> ruleSets, RuleFolder folder)
        {
            // Uses indexer assignment, so a repeated Id keeps the last name instead of throwing.
            ruleSets[folder.Id] = folder.Name;
            foreach (RuleFolder child in folder.SubFolders)
                AddRuleSets(ruleSets, child);
        }

        private static KeyValuePair<string, string> Setting(string name, string value)
        {
            // Null values become empty, so encoding, joining and the CSV quoting never meet null.
            return new KeyValuePair<string, string>(name, value ?? "");
        }

        private static string YesNo(bool value)
        {
            return value ? "Yes" : "No";
        }

        private static string Cell(string value, bool limitData)
        {
            // Masked cells show the fixed text; all other values are HTML-encoded.
            return limitData ? "<span class=\"evaluationWarning\">" + LimitedOutput + "</span>" : HttpUtility.HtmlEncode(value);
        }

        private static void WriteHead(StreamWriter writer, string title)
        {
            writer.WriteLine("<html><head>" + Utils.CreateStyle() + "</head><body>");
            writer.WriteLine("<div class=\"logoAndTitle\">" + HttpUtility.HtmlEncode(title) + "</div><hr />");
        }

        private static void WriteEnd(StreamWriter writer)
        {
            // Closes the table the caller opened after WriteHead, so callers must write their
            // table between the two calls.
            writer.WriteLine("</table>");
            if (!m_licenceOk)
                writer.WriteLine("<span class=\"evaluationWarning\">" + EvaluationWarning + "</span>");
            writer.WriteLine("</body></html>");
        }
    }
}
