/*
 * Logs in a user, then does one of three things: sets the instance id, converts legacy queries,
 * rules or alert texts into the current configuration, or merges settings loaded from a folder or
 * file into the current instance. Main checks the credentials, picks the mode from the parameters
 * and dispatches the work. ImportQueries and ImportRules build new filter and folder trees through
 * ConvertQueries and ConvertRulesForType, and each filter gets a default column map from
 * CreateDefaultColumnMaps. Around a rule rebuild or a settings merge, SaveRuleFolderSettings
 * records each group's folder references by full folder name in two static dictionaries, and
 * RestoreRuleFolderSettings maps those names back to folder ids, so the two must be called in that
 * order. Results are persisted through ConfigMgr.FlushSettings.
 */
using selmcrmi;
using selmcrmi.Authentication;
using selmcrmi.DataStructure;
using selmcrmi.DbStructure;
using selmcrmi.FiltersSettings;
using selmcrmi.FilteringConfig;
using selmcrmi.ComputersSettings;
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Security;
using CmdLineCommon;
using System.Xml.Serialization;
using selmcrmi.ESMSettings;
using selmcrmi.ESMSettings.Data;
using selmcrmi.ImportExportSettings;
using selmcrmi.RulesConfig;
using selmcrmi.RulesSettings;
using selmcrmi.ProfilesSettings;
using Filter = selmcrmi.FilteringConfig.Filter;

namespace ImportSettings
{
    /// <summary>
    /// Holds only static members, and the two dictionaries below are process-wide state shared
    /// between the save and the restore of folder references.
    /// </summary>
    class Program
    {
        /// <summary>
        /// Maps a computer group name to the full names of the rule folders it referenced.
        /// SaveRuleFolderSettings fills it and RestoreRuleFolderSettings reads it. Names are stored
        /// so the restore can look up whatever id a folder with that name has after the rebuild or
        /// merge.
        /// </summary>
        public static Dictionary<string, List<string>> m_ruleFolders = new Dictionary<string, List<string>>();
        /// <summary>
        /// Same mapping as m_ruleFolders, but for SQL Server audit groups, whose references live in
        /// ProfilesList instead of Profiles.
        /// </summary>
        public static Dictionary<string, List<string>> m_sqlRuleFolders = new Dictionary<string, List<string>>();

        /// <summary>
        /// This method reads the columns definition file.
        /// </summary>
        /// <param name="path">The path to the file.</param>
        /// <returns>The parsed columns.</returns>
        public static List<ColumnInfo> DeseralizeDefaultColumnsDefinition(string path)
        {
            // Starts empty, so callers get an empty list rather than null when the file is missing
            // or cannot be read.
            List<ColumnInfo> columns = new List<ColumnInfo>();

            try
            {
                // A missing file is not an error: the empty list is returned and nothing is
                // logged.
                if (File.Exists(path))
                {
                    LANDETROLog.LogInfo("Deserialize Columns Map >> ");

                    XmlSerializer reader = new XmlSerializer(typeof(List<ColumnInfo>));
                    FileStream file = new FileStream(path, FileMode.OpenOrCreate);
                    // The file's root must be the XmlSerializer form of a List<ColumnInfo>. A
                    // mismatch throws and lands in the catch below.
                    columns = (List<ColumnInfo>)reader.Deserialize(file);
                    file.Close();

                    LANDETROLog.LogInfo(" << End");
                }

            }
            catch (Exception ex)
            {
                // Errors are only logged. Because columns is assigned only after a successful
                // Deserialize, a bad file still yields the empty list.
                LANDETROLog.LogError(ex.Message);
            }

            return columns;
        }

        /// <summary>
        /// Removes the custom logs table from a list of log tables.
        /// </summary>
        /// <param name="logs">The log tables.</param>
        /// <returns>The log tables without the custom logs.</returns>
        public static List<LogTableInfo> RemoveCustomLogs(List<LogTableInfo> logs)
        {
            List<LogTableInfo> result = new List<LogTableInfo>();
            for (int i = 0; i < logs.Count; i++)
            {
                // The comparison ignores case, so CUSTOM_LOGS, custom_logs or Custom_Logs are all
                // dropped. Every other table keeps its original order.
                if (string.Compare(logs[i].TableName, "CUSTOM_LOGS", true) != 0)
                    result.Add(logs[i]);
            }
            return result;
        }

        /// <summary>
        /// Compares two log tables by their index.
        /// </summary>
        /// <param name="x">First log table.</param>
        /// <param name="y">Second log table.</param>
        /// <returns>The comparison result.</returns>
        public static int CompareLogs(LogTableInfo x, LogTableInfo y)
        {
            // Orders by ascending Index, and equal indexes return 0. List.Sort is not a stable
            // sort, so tables sharing an Index may come out in either order.
            if (x.Index == y.Index)
                return 0;
            if (x.Index <= y.Index)
                return -1;
            return 1;
        }

        /// <summary>
        /// Gets all the windows format log tables sorted by index.
        /// </summary>
        /// <returns>The windows log tables.</returns>
        public static List<LogTableInfo> GetWindowsLogs()
        {
            // Collects three log types. Only the classic event log list is filtered for the custom
            // logs table; the monitoring and newer event log tables are then appended and the
            // combined list is sorted by Index. Example: tables with Index 3, 1 and 2 from
            // different types come back as 1, 2, 3.
            List<LogTableInfo> monitoringLogs = DbStructureInfo.GetLogTablesInfo(LogType.LT_ActiveMonitoring);
            List<LogTableInfo> vistaLogs = DbStructureInfo.GetLogTablesInfo(LogType.LT_EventLogVista);
            List<LogTableInfo> logs = DbStructureInfo.GetLogTablesInfo(LogType.LT_EventLog);
            logs = RemoveCustomLogs(logs);
            logs.AddRange(monitoringLogs);
            logs.AddRange(vistaLogs);
            logs.Sort(new Comparison<LogTableInfo>(CompareLogs));
            return logs;
        }

        /// <summary>
        /// Creates a column map from the machine's default columns definition.
        /// </summary>
        /// <param name="name">Column map name.</param>
        /// <returns>Column map.</returns>
        public static ColumnsMap CreateDefaultColumnMaps(string name)
        {
            ColumnsMap map = new ColumnsMap();
            // Callers pass the id of the filter the map belongs to, or an empty string when the
            // map is only used to look up display names.
            map.FilterName = name;

            // Each call re-reads and deserializes the definition file from the data folder, so
            // every map gets its own new column objects. Loops that call this do one file read per
            // filter or rule.
            string defaultColumns = Config.DataFolder + "\\toolcfg_columnsDefinition.xml";
            map.Columns.AddRange(DeseralizeDefaultColumnsDefinition(defaultColumns));

            return map;
        }

        /// <summary>
        /// Creates and simple filter line with default values.
        /// </summary>
        /// <param name="field">Field name.</param>
        /// <param name="value">Filtering expression.</param>
        /// <returns></returns>
        public static FilterLine CreateFilterLine(string field, string value)
        {
            // Builds one equality condition on a string field. It has no brackets and no negation,
            // is linked to the next line with And, and leaves the display name and display value
            // empty.
            FilterLine line = new FilterLine();
            line.ClosedBracketsCount = 0;
            line.DisplayName = "";
            line.DisplayValue = "";
            line.FieldName = field;
            line.FieldOperator = FieldOperator.EQ;
            line.FieldType = FieldType.fString;
            line.LineLinkOperator = LineLinkOperator.And;
            line.NegateResult = false;
            line.OpenedBracketsCount = 0;
            line.StringValue = value;
            return line;
        }

        /// <summary>
        /// Creates and simple filter line with custom values.
        /// </summary>
        /// <param name="field">Field name.</param>
        /// <param name="value">Filtering expression.</param>
        /// <returns></returns>
        public static FilterLine CreateFilterLineEx(string field, string value, FieldOperator fop, bool negate)
        {
            // Uses the same defaults as CreateFilterLine, except that the caller chooses the
            // operator and negation. ConvertQueries uses this for LIKE prefix patterns and for
            // negated log-name exclusions.
            FilterLine line = new FilterLine();
            line.ClosedBracketsCount = 0;
            line.DisplayName = "";
            line.DisplayValue = "";
            line.FieldName = field;
            line.FieldOperator = fop;
            line.FieldType = FieldType.fString;
            line.LineLinkOperator = LineLinkOperator.And;
            line.NegateResult = negate;
            line.OpenedBracketsCount = 0;
            line.StringValue = value;
            return line;
        }

        /// <summary>
        /// This method removes queries related to the current machine types and inserts the queries from the imported file.
        /// </summary>
        /// <param name="opMap">Operators map.</param>
        public static void ImportQueries(Dictionary<string, List<FieldOperator>> opMap)
        {
            Console.WriteLine("Removing existing queries.");
            // Finds the top-level query named All Events. If several share that name, the last one
            // enumerated wins.
            Guid allEventsId = Guid.Empty;
            foreach (Filter filter in FilteringConfig.QueryFilters.Values)
            {
                if (filter.Name == "All Events")
                    allEventsId = filter.Id;
            }

            // Precondition: an All Events query must exist. Otherwise allEventsId is still
            // Guid.Empty and that id's string form is what gets looked up here.
            Filter allEvents = FilteringConfig.QueryFilters[allEventsId.ToString()];

            // Clean up default queries.
            for (int i = allEvents.SubFilters.Count - 1; i >= 0; i--)
            {
                // Walks backwards so RemoveAt does not shift entries still to be checked. Every
                // sub-query is removed except the one named All critical and high importance
                // events.
                if (allEvents.SubFilters[i].Name != "All critical and high importance events")
                    allEvents.SubFilters.RemoveAt(i);
            }

            // The cleaned tree is saved and flushed before any new queries are added.
            FilteringConfig.SaveFilters();
            ConfigMgr.FlushSettings();

            Console.WriteLine("Importing queries.");

            // Windows event tables are grouped under one new sub-query that matches log format
            // windows. Its column map is keyed by its own id, like every filter created here.
            Filter subEvents = new Filter() { Name = "Windows Events" };
            FilteringConfig.ColumnsMaps[subEvents.Id.ToString()] = CreateDefaultColumnMaps(subEvents.Id.ToString());
            subEvents.Lines.Add(CreateFilterLine("log format", "windows"));
            // GetWindowsLogs merges event log, active monitoring and newer event log tables, but
            // all of them are converted with LT_EventLog. The log-name conditions and the legacy
            // query lookup in ConvertQueries therefore use that type for every one of these
            // tables.
            List<LogTableInfo> logs = GetWindowsLogs();
            ConvertQueries(subEvents, logs, LogType.LT_EventLog, opMap);
            allEvents.SubFilters.Add(subEvents);

            // Syslog, SNMP trap, SQL audit and Oracle audit tables are attached directly under All
            // Events, with no grouping sub-query.
            logs = DbStructureInfo.GetLogTablesInfo(LogType.LT_Syslog);
            ConvertQueries(allEvents, logs, LogType.LT_Syslog, opMap);

            logs = DbStructureInfo.GetLogTablesInfo(LogType.LT_SNMPTrap);
            ConvertQueries(allEvents, logs, LogType.LT_SNMPTrap, opMap);
            
            logs = DbStructureInfo.GetLogTablesInfo(LogType.LT_SQLAudit);
            ConvertQueries(allEvents, logs, LogType.LT_SQLAudit, opMap);

            logs = DbStructureInfo.GetLogTablesInfo(LogType.LT_OracleAudit);
            ConvertQueries(allEvents, logs, LogType.LT_OracleAudit, opMap);

            // Text logs get a grouping sub-query like Windows events, matching log format text,
            // and only W3C tables are placed in it.
            Filter lsEvents = new Filter() { Name = "Text Logs" };
            lsEvents.Lines.Add(CreateFilterLine("log format", "text"));
            FilteringConfig.ColumnsMaps[lsEvents.Id.ToString()] = CreateDefaultColumnMaps(lsEvents.Id.ToString());

            logs = DbStructureInfo.GetLogTablesInfo(LogType.LT_W3C);
            ConvertQueries(lsEvents, logs, LogType.LT_W3C, opMap);
            allEvents.SubFilters.Add(lsEvents);

            Console.WriteLine("Saving queries.");
            // The edited object is stored back under the same id before filters and column maps
            // are saved and flushed.
            FilteringConfig.QueryFilters[allEventsId.ToString()] = allEvents;

            FilteringConfig.SaveFilters();
            FilteringConfig.SaveColumnMaps();
            ConfigMgr.FlushSettings();
        }

        /// <summary>
        /// This method converts existing queries.
        /// </summary>
        /// <param name="filterToConvert">The sub queries for log sources.</param>
        /// <param name="logs">The current log sources.</param>
        /// <param name="type">The log type.</param>
        /// <param name="opMap">The operators map.</param>
        public static void ConvertQueries(Filter filterToConvert, List<LogTableInfo> logs, LogType type, Dictionary<string, List<FieldOperator>> opMap)
        {
            // For each log table, creates a sub-query that selects that log, attaches it under
            // filterToConvert, and then rebuilds the table's legacy query tree beneath it.
            foreach (LogTableInfo logInfo in logs)
            {
                Filter logFilter = new Filter() { Name = logInfo.DisplayString };
                // A log type not handled by a case below gets a sub-query with no condition lines.
                switch (type)
                {
                    case LogType.LT_W3C:
                        // Every W3C table gets the same log name w3c condition, whatever the table
                        // is.
                        logFilter.Lines.Add(CreateFilterLine("log name", "w3c"));
                        break;

                    case LogType.LT_EventLog:
                        // A table whose LogName is N/A gets a sub-query with no condition.
                        if (logInfo.LogName != "N/A")
                        {
                            string logName = logInfo.LogName.ToLowerInvariant();
                            bool useLike = false;
                            // Only a space after the first character counts. The name is then cut
                            // to its first word and matched as a prefix. Example: Directory
                            // Service becomes directory% with LIKE, while System stays system with
                            // EQ.
                            if (logName.IndexOf(" ") > 0)
                            {
                                logName = logName.Substring(0, logName.IndexOf(" "));
                                useLike = true;
                            }
                            // The others table is expressed as six negated conditions joined by
                            // And. They exclude system, security and application, plus anything
                            // starting with dns, file or directory.
                            if (logName != "others")
                            {
                                if (useLike)
                                    logName += "%";
                                logFilter.Lines.Add(CreateFilterLineEx("log name", logName, useLike ? FieldOperator.LIKE : FieldOperator.EQ, false));
                            }
                            else
                            {
                                logFilter.Lines.Add(CreateFilterLineEx("log name", "system",      FieldOperator.EQ,   true));
                                logFilter.Lines.Add(CreateFilterLineEx("log name", "security",    FieldOperator.EQ,   true));
                                logFilter.Lines.Add(CreateFilterLineEx("log name", "application", FieldOperator.EQ,   true));
                                logFilter.Lines.Add(CreateFilterLineEx("log name", "dns%",        FieldOperator.LIKE, true));
                                logFilter.Lines.Add(CreateFilterLineEx("log name", "file%",       FieldOperator.LIKE, true));
                                logFilter.Lines.Add(CreateFilterLineEx("log name", "directory%",  FieldOperator.LIKE, true));
                            }
                        }
                        break;

                    case LogType.LT_SNMPTrap:
                        logFilter.Lines.Add(CreateFilterLine("log format", "snmp"));
                        break;

                    case LogType.LT_Syslog:
                        logFilter.Lines.Add(CreateFilterLine("log format", "syslog"));
                        break;

                    case LogType.LT_SQLAudit:
                        logFilter.Lines.Add(CreateFilterLine("log format", "sql"));
                        break;

                    case LogType.LT_OracleAudit:
                        logFilter.Lines.Add(CreateFilterLine("log format", "oracle"));
                        break;
                }
                // The column map is keyed by the new sub-query's id, so each table's sub-query has
                // its own map.
                FilteringConfig.ColumnsMaps[logFilter.Id.ToString()] = CreateDefaultColumnMaps(logFilter.Id.ToString());
                filterToConvert.SubFilters.Add(logFilter);

                // Tag carries the already-converted parent for each legacy query. The table's
                // top-level legacy queries point at the table's sub-query.
                List<selmcrmi.FiltersSettings.Filter> filters = FiltersSettings.GetTLQueries(type, logInfo.Id);
                foreach (selmcrmi.FiltersSettings.Filter filter in filters)
                {
                    filter.Tag = logFilter;
                }

                // Breadth-first walk: queries are taken from the front and their children appended
                // to the back, each child tagged with its converted parent. A parent is therefore
                // always converted before its children, and the legacy hierarchy is rebuilt under
                // the new filters.
                while (filters.Count > 0)
                {
                    selmcrmi.FiltersSettings.Filter curFilter = filters[0];
                    filters.RemoveAt(0);
                    // Converts one legacy query using the rule type for this log type and the
                    // operator map that Main builds from the events table columns.
                    Filter converted = RulesConfig.ConvertLegacyFilter(curFilter, RulesConfig.LogTypeToRuleType(type), opMap);
                    ColumnsMap map = CreateDefaultColumnMaps(converted.Id.ToString());
                    // Each converted query gets its own default column map, keyed by its id.
                    FilteringConfig.ColumnsMaps[converted.Id.ToString()] = map;
                    foreach (FilterLine line in converted.Lines)
                    {
                        // Display names are taken from the default column definition through the
                        // map just created.
                        line.DisplayName = map.GetMappedName(line.FieldName);
                    }
                    Filter parent = (Filter)curFilter.Tag;
                    parent.SubFilters.Add(converted);

                    // Children are looked up by the legacy query's id and queued with the
                    // converted query as their parent.
                    List<selmcrmi.FiltersSettings.Filter> children = FiltersSettings.GetQueriesByParent(curFilter.Id);
                    foreach (selmcrmi.FiltersSettings.Filter child in children)
                    {
                        child.Tag = converted;
                        filters.Add(child);
                    }
                }
            }
        }

        /// <summary>
        /// Imports rules from legacy profiles.
        /// </summary>
        /// <param name="opMap">Operators based on column types.</param>
        public static void ImportRules(Dictionary<string, List<FieldOperator>> opMap)
        {
            Console.WriteLine("Cleaning up existing rules.");
            // Clears all existing rule folders and rules and saves that empty state first, so the
            // conversion starts from nothing. Main calls SaveRuleFolderSettings before this, so
            // group references can be restored by name afterwards.
            RulesConfig.RuleFolders.Clear();
            RulesConfig.Rules.Clear();
            RulesConfig.SaveRulesFolders();
            ConfigMgr.FlushSettings();

            Console.WriteLine("Converting rules.");
            RulesManager rulesMgr = new RulesManager();
            ProfilesManager profilesMgr = new ProfilesManager();

            // Builds a fixed top-level tree: All rules with six children, one per source type. The
            // folders produced for each type are nested under the matching child through parentId.
            RuleFolder allRules = new RuleFolder() { Name = "All rules" };
            RuleFolder winLogs = new RuleFolder() {   Name = "Windows Events",     ParentId = allRules.Id };
            RuleFolder mssql = new RuleFolder() {     Name = "SQL Server Audit",   ParentId = allRules.Id };
            RuleFolder snmp = new RuleFolder() {      Name = "SNMP Traps",         ParentId = allRules.Id };
            RuleFolder oracle = new RuleFolder() {    Name = "Oracle Audit",       ParentId = allRules.Id };
            RuleFolder syslog = new RuleFolder() {    Name = "Syslog Messages",    ParentId = allRules.Id };
            RuleFolder textlogs = new RuleFolder() {  Name = "Text Logs",          ParentId = allRules.Id };

            List<RuleFolder> allFolders = new List<RuleFolder>();
            allFolders.Add(allRules);
            allFolders.Add(winLogs);
            allFolders.Add(mssql);
            allFolders.Add(snmp);
            allFolders.Add(oracle);
            allFolders.Add(syslog);
            allFolders.Add(textlogs);

            Console.WriteLine("Converting windows rules.");
            // Each call returns a flat list of folders for one profile type, which is appended
            // after the fixed folders.
            allFolders.AddRange(ConvertRulesForType(profilesMgr, ProfileType.WindowsEvent, winLogs.Id, opMap));
            Console.WriteLine("Converting sql rules.");
            allFolders.AddRange(ConvertRulesForType(profilesMgr, ProfileType.Mssql, mssql.Id, opMap));
            Console.WriteLine("Converting snmp rules.");
            allFolders.AddRange(ConvertRulesForType(profilesMgr, ProfileType.Snmp, snmp.Id, opMap));
            Console.WriteLine("Converting oracle rules.");
            allFolders.AddRange(ConvertRulesForType(profilesMgr, ProfileType.Oracle, oracle.Id, opMap));
            Console.WriteLine("Converting syslog rules.");
            allFolders.AddRange(ConvertRulesForType(profilesMgr, ProfileType.Syslog, syslog.Id, opMap));
            Console.WriteLine("Converting w3c rules.");
            allFolders.AddRange(ConvertRulesForType(profilesMgr, ProfileType.W3C, textlogs.Id, opMap));

            Console.WriteLine("Saving rules.");
            // Saves the folders one at a time and reports progress every tenth folder, counting
            // from zero. Example: with 25 folders it prints at 0, 10 and 20, and never prints a
            // final 25 of 25.
            int i = 0;
            foreach (RuleFolder rule in allFolders)
            {
                RulesConfig.SaveSingleFolder(rule);
                if (i % 10 == 0)
                    Console.WriteLine("Saved {0} of {1} folders", i, allFolders.Count);
                i++;
            }
            // A single flush after all folders are saved.
            ConfigMgr.FlushSettings();
        }

        /// <summary>
        /// Converts the legacy profiles for a single type into rules folder and nested rules.
        /// </summary>
        /// <param name="profilesMgr">Profiles manager.</param>
        /// <param name="profileType">The legacy profile type to convert.</param>
        /// <param name="parentId">Pre-created folder where language type based folders go.</param>
        /// <param name="opMap">Filtering operators based on column type.</param>
        /// <returns>Generated rule folders including nested default rules.</returns>
        public static List<RuleFolder> ConvertRulesForType(ProfilesManager profilesMgr, ProfileType profileType, Guid parentId, Dictionary<string, List<FieldOperator>> opMap)
        {
            // Each profile folder becomes a rule folder under parentId, keeping its name and
            // priority. Each profile becomes a child folder keeping its description, name and
            // priority, and that profile's rules are converted into it. The returned list is flat
            // and in parent-before-child order, linked only through ParentId.
            List<ProfileFolder> ruleFolders = new List<ProfileFolder>();
            // Get profile folders by log type
            ruleFolders = profilesMgr.GetProfileFoldersByType(profileType);

            List<RuleFolder> convertedRuleFolders = new List<RuleFolder>();

            // Convert each profile folder
            foreach (ProfileFolder folder in ruleFolders)
            {
                // parentId is the id of the per-type folder created in ImportRules.
                RuleFolder baseFolder = new RuleFolder(){ Name = folder.Name, ParentId = parentId, Priority = folder.Priority };

                convertedRuleFolders.Add(baseFolder);
                // Convert each profile
                List<Profile> ruleProfiles = profilesMgr.GetProfiles(folder.Id);
                foreach (Profile profile in ruleProfiles)
                {
                    RuleFolder profileFolder = new RuleFolder()
                    {
                        Description = profile.Description,
                        Name = profile.Name,
                        Priority = profile.Priority,
                        ParentId = baseFolder.Id
                    };
                    convertedRuleFolders.Add(profileFolder);
                    RulesManager rulesMgr = new RulesManager();
                    List<RuleInfo> rules = rulesMgr.GetRulesForProfile(profile.Id);
                    // Convert each rule
                    foreach (RuleInfo rule in rules)
                    {
                        // Each converted rule is added to its profile folder's Rules and given
                        // that folder's id as FolderId.
                        Rule converted = RulesConfig.ConvertLegacyRule(rule, opMap);
                        profileFolder.Rules.Add(converted);
                        converted.FolderId = profileFolder.Id;

                        // This map is built only for name lookup. Unlike in ConvertQueries, it is
                        // not registered in FilteringConfig.ColumnsMaps, and it is rebuilt for
                        // every rule.
                        ColumnsMap map = CreateDefaultColumnMaps("");
                        foreach (FilterLine line in converted.Filter.Lines)
                        {
                            line.DisplayName = map.GetMappedName(line.FieldName);
                        }
                    }
                }
            }
            return convertedRuleFolders;
        }

        /// <summary>
        /// Always answers Continue, whatever name is passed.
        /// </summary>
        public static selmcrmi.ESMSettings.ActionType ConfirmCallback(string name)
        {
            return selmcrmi.ESMSettings.ActionType.Continue;
        }

        /// <summary>
        /// Records, for each computer group and each SQL audit group, the full names of the rule
        /// folders it references. It must run before folders are rebuilt or merged, because the
        /// names are resolved again afterwards. An entry for a repeated group name overwrites the
        /// earlier list.
        /// </summary>
        public static void SaveRuleFolderSettings()
        {
            // Save references to ruleFolders in computer groups
            List<ComputerGroupInfo> groups = ComputersManager.GetGroups();
            foreach (ComputerGroupInfo group in groups)
            {
                // group.Profiles holds folder ids. They are turned into folders so that their full
                // names can be stored.
                List<RuleFolder> refs = RulesConfig.GetFoldersFromIds(group.Profiles);
                m_ruleFolders[group.Name] = new List<string>();
                foreach (RuleFolder rf in refs)
                {
                    m_ruleFolders[group.Name].Add(RulesConfig.GetFullFolderName(rf.Id));
                }
            }

            {
                // Save references to ruleFolders in sqlaudit groups
                selmcrmi.SQLServerAudit.SQLServerAuditSettings settings = selmcrmi.SQLServerAudit.SQLServerAuditSettingsMgr.LoadSettings();

                foreach (selmcrmi.SQLServerAudit.SQLGroupInfo group in settings.Groups)
                {
                    // SQL audit groups keep their folder ids in ProfilesList and are read from
                    // freshly loaded audit settings.
                    List<RuleFolder> refs = RulesConfig.GetFoldersFromIds(group.ProfilesList);
                    m_sqlRuleFolders[group.Name] = new List<string>();
                    foreach (RuleFolder rf in refs)
                    {
                        m_sqlRuleFolders[group.Name].Add(RulesConfig.GetFullFolderName(rf.Id));
                    }
                }
            }
        }

        /// <summary>
        /// Reverses SaveRuleFolderSettings: for every saved group name, replaces the group's folder
        /// references with the ids that the saved full names resolve to now. Groups that were not
        /// saved earlier are left alone.
        /// </summary>
        public static void RestoreRuleFolderSettings()
        {
            // Restore references to ruleFolders in computer groups
            ComputersManager cmgr = new ComputersManager();
            foreach (string groupName in m_ruleFolders.Keys)
            {
                Console.WriteLine("Processing computer group {0}", groupName);
                ComputerGroupInfo group = cmgr.GetGroupByName(groupName);
                // Clearing first drops whatever references the merge or rebuild left in place
                // before the saved ones are added back.
                group.Profiles.Clear();
                foreach (string rfName in m_ruleFolders[groupName])
                {
                    Guid rfId = RulesConfig.FolderIdFromFullName(rfName);
                    group.Profiles.Add(rfId);
                }

                // Computer groups are updated one at a time through the manager. SQL audit groups
                // are edited in one loaded settings object that is saved once after the loop.
                cmgr.UpdateGroup(group);
            }

            {
                // Restore references to ruleFolders in sqlaudit groups
                selmcrmi.SQLServerAudit.SQLServerAuditSettings settings = selmcrmi.SQLServerAudit.SQLServerAuditSettingsMgr.LoadSettings();
                foreach (string groupName in m_sqlRuleFolders.Keys)
                {
                    Console.WriteLine("Processing computer group {0}", groupName);
                    selmcrmi.SQLServerAudit.SQLGroupInfo group = settings.LookupGroupByName(groupName);
                    group.ProfilesList.Clear();
                    foreach (string rfName in m_sqlRuleFolders[groupName])
                    {
                        group.ProfilesList.Add(RulesConfig.FolderIdFromFullName(rfName));
                    }
                }
                // The audit settings are saved even if no SQL audit group was recorded.
                selmcrmi.SQLServerAudit.SQLServerAuditSettingsMgr.SaveSettings(settings);
            }

        }

        static int Main(string[] args)
        {
            try
            {
                // The resource module supplies the localized messages printed for bad credentials
                // and bad parameters.
                ResStrings resources = new ResStrings();
                resources.SetModule("importSettings");

                Params cmdParams = new Params(args);

                bool serviceNeeded = false;

                LANDETROLog.LogInfo("Authentication enabled: {0}", AuthenticationSettings.AuthenticationEnabled);

                // user and pass come from the command line. With a user but no pass, the default
                // password is used; with no user, both defaults are used.
                string user = "";
                string password = "";
                if (cmdParams.HasParameter("user"))
                {
                    user = cmdParams.FetchParamValue("user");
                    if (cmdParams.HasParameter("pass"))
                        password = cmdParams.FetchParamValue("pass");
                    else
                        password = AuthenticationSettings.DefaultPass;
                }
                else
                {
                    user = AuthenticationSettings.DefaultUser;
                    password = AuthenticationSettings.DefaultPass;
                }

                // Access needs accepted credentials and Rights equal to exactly 7. Otherwise a
                // message is printed and the process returns 0, the same code as a successful run.
                bool validated = AuthenticationSettings.LoginUser(user, password);

                if (validated)
                    validated = validated && (AuthenticationSettings.Rights == 7);

                if (validated == false)
                {
                    Console.WriteLine(resources.GetString("IDS_INVALID_AUTHENTICATION"));
                    return 0;
                }

                // An id or intern argument without an operation selects either setting the
                // instance id or an internal conversion. Three or more arguments select an import,
                // which needs an operation, a destination and a source folder or file.
                bool singleMode = !cmdParams.HasParameter("operation") && (cmdParams.HasParameter("id") || cmdParams.HasParameter("intern"));
                // In single mode, id or intern is enough; no further parameters are checked.
                if (singleMode)
                {
                    serviceNeeded = true;
                }
                else if (args.Length >= 3)
                {
                    // args.Length counts raw arguments, so fewer than three rejects import mode
                    // before its parameters are checked. Import mode needs operation, destination
                    // and either sourceFolder or sourceFile. The operation's value is checked
                    // later, and any value other than importFolder reads sourceFile.
                    serviceNeeded = cmdParams.HasParameter("operation");
                    serviceNeeded = serviceNeeded && cmdParams.HasParameter("destination");
                    serviceNeeded = serviceNeeded && (cmdParams.HasParameter("sourceFolder") || cmdParams.HasParameter("sourceFile"));
                }

                if (!serviceNeeded)
                {
                    // Missing or incomplete parameters return 1.
                    Console.WriteLine(resources.GetString("IDS_ERR_PARAMETERS"));
                    return 1;
                }
                else if (singleMode)
                {
                    // When both id and intern are given, id wins and no conversion runs.
                    if (cmdParams.HasParameter("id"))
                    {
                        LANDETROLog.LogInfo("Only esm instance id will be set.");

                        ImpExpSettingsMgr.EsmInstanceId = cmdParams.FetchParamValue("id");
                        LANDETROLog.LogInfo("Esm instance id was set to: {0}", ImpExpSettingsMgr.EsmInstanceId);

                        // Only the instance id changes, and it is flushed immediately.
                        ConfigMgr.FlushSettings();
                        LANDETROLog.LogInfo("Settings saved");
                    }
                    else
                    {
                        // Build the operators map based on column types.
                        Dictionary<string, List<FieldOperator>> opMap = new Dictionary<string, List<FieldOperator>>();

                        // Get computer logs columns windows.
                        DLibCommon.Meta.DTableInfo eventsTableInfo = DLibConnector.DLibAPI.GetMainDBase().GetTable("events").Info;
                        // For every column of the events table, lists the operators its type
                        // allows. Strings get EQ, LIKE, RLIKE and SPE_IN_IP_RANGE. Dates get EQ,
                        // LT and GT, plus INLOCALRANGE unless the subtype is UTCDateTime. All
                        // other types get EQ, LT and GT.
                        foreach (DLibCommon.Meta.DColInfo col in eventsTableInfo.Columns)
                        {
                            opMap[col.Name] = new List<FieldOperator>();
                            switch (col.Type)
                            {
                                case TypeCode.String:
                                    opMap[col.Name].Add(FieldOperator.EQ);
                                    opMap[col.Name].Add(FieldOperator.LIKE);
                                    opMap[col.Name].Add(FieldOperator.RLIKE);
                                    opMap[col.Name].Add(FieldOperator.SPE_IN_IP_RANGE);
                                    break;
                                case TypeCode.DateTime:
                                    opMap[col.Name].Add(FieldOperator.EQ);
                                    opMap[col.Name].Add(FieldOperator.LT);
                                    opMap[col.Name].Add(FieldOperator.GT);
                                    if (col.SubType != DLibCommon.Meta.SubTypeCode.UTCDateTime)
                                        opMap[col.Name].Add(FieldOperator.INLOCALRANGE);
                                    break;
                                default:
                                    opMap[col.Name].Add(FieldOperator.EQ);
                                    opMap[col.Name].Add(FieldOperator.LT);
                                    opMap[col.Name].Add(FieldOperator.GT);
                                    break;
                            }
                        }

                        // Add default operators
                        opMap["<default>"] = new List<FieldOperator>();
                        // The <default> key gets the same four operators as a string column.
                        opMap["<default>"].Add(FieldOperator.EQ);
                        opMap["<default>"].Add(FieldOperator.LIKE);
                        opMap["<default>"].Add(FieldOperator.RLIKE);
                        opMap["<default>"].Add(FieldOperator.SPE_IN_IP_RANGE);

                        // An unknown intern value matches no case: nothing is converted and the
                        // process still returns 0. The rules case wraps the rebuild in the save
                        // and restore of group references, so groups point at the new folders that
                        // carry the same full names.
                        switch (cmdParams.FetchParamValue("intern"))
                        {
                            case "rules":
                                SaveRuleFolderSettings();
                                ImportRules(opMap);
                                RestoreRuleFolderSettings();
                                ConfigMgr.FlushSettings();
                                break;
                            case "queries":
                                ImportQueries(opMap);
                                ConfigMgr.FlushSettings();
                                break;
                            case "alerts":
                                ImportAlerts();
                                ConfigMgr.FlushSettings();
                                break;
                        }
                    }
                    // Every single-mode path returns 0.
                    return 0;
                }

                string sInstanceId = "";
                // When HasSimpleParam reports id, the id is captured before the merge: the value
                // given if HasParameter also reports it, otherwise the current instance id. It is
                // written back after the merge.
                if (cmdParams.HasSimpleParam("id"))
                {
                    // Get the id first to preserve it on import
                    if (cmdParams.HasParameter("id"))
                        sInstanceId = cmdParams.FetchParamValue("id");
                    else
                        sInstanceId = ImpExpSettingsMgr.EsmInstanceId;
                }

                Dictionary<string, DObj> objs = null;
                if (cmdParams.FetchParamValue("operation") == "importFolder")
                {
                    string srcFolder = cmdParams.FetchParamValue("sourceFolder");

                        // Check esm versions
                    string currentVersion = ESMSettingsManager.GetVersionFromDataFolder(Config.DataFolder);
                    string newVersion = ESMSettingsManager.GetVersionFromDataFolder(srcFolder);

                    // Load settings from folder
                    LANDETROLog.LogInfo("Loading settings from folder");
                    // Loads every settings object from the source folder into a dictionary keyed
                    // by its path-like name.
                    objs = ESMSettingsManager.LoadObjectsListFromFolder(cmdParams.FetchParamValue("sourceFolder"));
                    
                }
                else
                {
                    // Load settings from file
                    LANDETROLog.LogInfo("Loading settings from file");
                    // Any operation value other than importFolder loads from sourceFile.
                    objs = ESMSettingsManager.LoadObjectsList(cmdParams.FetchParamValue("sourceFile"));
                }

                // A null result from loading returns 2 with nothing changed.
                if (objs != null)
                {
                    // Load settings and check versions
                    // When versions are different, we need to refresh the config mgr, since
                    // this contain the static settings values
                    ConfigMgr.RefreshSettings();

                    // Restore settings
                    LANDETROLog.LogInfo("Merging settings into current instance.");

                    // If we are importing data base operations, reset the gui
                    // because if not, when the user go to edit this section,
                    // will be the settings from the card and the imported data.

                    bool importingDatabaseOperations = false;
                    // Searches for any key under the ESM Settings.Database Operations. prefix. If
                    // one is found, the existing database operation objects are cleared before
                    // merging, so only the imported ones remain.
                    foreach (string key in objs.Keys)
                    {
                        if (key.StartsWith("ESM Settings.Database Operations."))
                        {
                            importingDatabaseOperations = true;
                            break;
                        }
                    }
                    if (importingDatabaseOperations)
                    {
                        NSESMSettings.NSDatabaseOperations.O_DatabaseOperations._DObj.Objs.Clear();
                    }

                    // Save references between computer groups and rule folders
                    SaveRuleFolderSettings();
                    // The merge sits between the save and the restore, so group references are
                    // mapped by folder name onto whatever folders the merge leaves.
                    ConfigMgr.MergeObjects(objs, false, false);
                    RestoreRuleFolderSettings();

                    if (cmdParams.FetchParamValue("operation") == "importFolder")
                        // copy aux settings files
                        ConfigMgr.CopyAuxSettingsFiles(cmdParams.FetchParamValue("sourceFolder"));

                    // Written after the merge so that the merged settings do not replace the
                    // captured id. An empty captured id leaves the merged value as it is.
                    if (!string.IsNullOrEmpty(sInstanceId))
                        ImpExpSettingsMgr.EsmInstanceId = sInstanceId;

                    ConfigMgr.FlushSettings();

                    if (cmdParams.FetchParamValue("operation") == "importFolder")
                    {
                        // Reads the license keys from the source folder and from the destination,
                        // and each key's Is82Key result decides how server flags are handled.
                        string SrcLic = ESMSettingsManager.LoadLicenseKey(cmdParams.FetchParamValue("sourceFolder"));
                        string DstLic = ESMSettingsManager.LoadLicenseKey(cmdParams.FetchParamValue("destination"));

                        General.LicenseValidator VSrc = new General.LicenseValidator(SrcLic);
                        bool Src82 = VSrc.Is82Key;

                        General.LicenseValidator VDst = new General.LicenseValidator(DstLic);
                        bool Dst82 = VDst.Is82Key;

                        // Both keys Is82Key: flags are left alone. Source not Is82Key:
                        // AdjustServerFlagsAfterImport is called with the destination's Is82Key.
                        // Source Is82Key but destination not: neither branch runs and the flags
                        // stay unchanged.
                        if (Src82 && Dst82)
                        {
                            LANDETROLog.LogInfo("Import from 8.2 to 8.2, leaving server flags unaltered");
                        }
                        else if (!Src82) // For versions earlier than 8.2 always use default values.
                        {
                            LANDETROLog.LogInfo("Importing from lower than 8.2 version");
                            if (Dst82)
                            {
                                LANDETROLog.LogInfo("With 8.2 license key");
                                ESMSettingsManager.AdjustServerFlagsAfterImport(true);
                            }
                            else
                            {
                                LANDETROLog.LogInfo("With 8.1 license key");
                                ESMSettingsManager.AdjustServerFlagsAfterImport(false);
                            }
                        }

                        // Only for a destination key with Is82Key. If the total number of
                        // computers exceeds ComputersAllowed, a warning is logged and nothing else
                        // happens. Otherwise, if workstations exceed WorkstationsAllowed,
                        // WorkstationsToServers gets that limit. Example: 60 computers with 50
                        // allowed only warns; 40 computers, 30 of them workstations with 20
                        // allowed, calls WorkstationsToServers(20).
                        if (Dst82) // If is not 8.2 key and is the chors again, it is meaningless all this business of servers, workstations, chors, clsc ...
                        {
                            int WKAllowedLic = VDst.WorkstationsAllowed; // how much we are allowed to have in a 8.2 permanen (not perpetual) license.
                            int CoAllowedLic = VDst.ComputersAllowed;


                            if (ComputerTypes.ComputersCount > CoAllowedLic)
                            {
                                LANDETROLog.LogWarning("There are more computers that allowed by license.");
                            }
                            else if (ComputerTypes.WorkstationsCount > WKAllowedLic)
                            {
                                LANDETROLog.LogWarning("There are more workstations that allowed by license, adjusting ...");
                                ESMSettingsManager.WorkstationsToServers(WKAllowedLic);
                            }
                        }
                    }

                    // Flushes any changes made by the license adjustments.
                    ConfigMgr.FlushSettings();

                    LANDETROLog.LogInfo("Settings saved");
                }
                else
                {
                    return 2;
                }

                // Flushes once more. Every successful import path returns 0.
                ConfigMgr.FlushSettings();

                return 0;
            }
            catch (Exception ex)
            {
                // Any exception is logged and the process returns 0.
                LANDETROLog.LogException(ex);
                return 0;
            }
        }

        /// <summary>
        /// Imports alert info bar settings for server.
        /// </summary>
        private static void ImportAlerts()
        {
            // Rewrites the field name blocks in alert texts for each source type: Message and
            // Subject for e-mail, and Message only for network, SMS and SNMP alerts. Each value is
            // read, passed through ProcessString and assigned back. The changes stay in memory
            // until the FlushSettings call that Main makes after this returns.
            NSGeneralSettings.NSAlertingOptions.NSEmail.NSOracleAudit.O_OracleAudit.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSEmail.NSOracleAudit.O_OracleAudit.Message);
            NSGeneralSettings.NSAlertingOptions.NSEmail.NSOracleAudit.O_OracleAudit.Subject = ProcessString(NSGeneralSettings.NSAlertingOptions.NSEmail.NSOracleAudit.O_OracleAudit.Subject);
            NSGeneralSettings.NSAlertingOptions.NSEmail.NSSnmpTraps.O_SnmpTraps.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSEmail.NSSnmpTraps.O_SnmpTraps.Message);
            NSGeneralSettings.NSAlertingOptions.NSEmail.NSSnmpTraps.O_SnmpTraps.Subject = ProcessString(NSGeneralSettings.NSAlertingOptions.NSEmail.NSSnmpTraps.O_SnmpTraps.Subject);
            NSGeneralSettings.NSAlertingOptions.NSEmail.NSSqlAudit.O_SqlAudit.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSEmail.NSSqlAudit.O_SqlAudit.Message);
            NSGeneralSettings.NSAlertingOptions.NSEmail.NSSqlAudit.O_SqlAudit.Subject = ProcessString(NSGeneralSettings.NSAlertingOptions.NSEmail.NSSqlAudit.O_SqlAudit.Subject);
            NSGeneralSettings.NSAlertingOptions.NSEmail.NSSyslog.O_Syslog.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSEmail.NSSyslog.O_Syslog.Message);
            NSGeneralSettings.NSAlertingOptions.NSEmail.NSSyslog.O_Syslog.Subject = ProcessString(NSGeneralSettings.NSAlertingOptions.NSEmail.NSSyslog.O_Syslog.Subject);
            NSGeneralSettings.NSAlertingOptions.NSEmail.NSW3C.O_W3C.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSEmail.NSW3C.O_W3C.Message);
            NSGeneralSettings.NSAlertingOptions.NSEmail.NSW3C.O_W3C.Subject = ProcessString(NSGeneralSettings.NSAlertingOptions.NSEmail.NSW3C.O_W3C.Subject);
            NSGeneralSettings.NSAlertingOptions.NSEmail.NSWindows.O_Windows.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSEmail.NSWindows.O_Windows.Message);
            NSGeneralSettings.NSAlertingOptions.NSEmail.NSWindows.O_Windows.Subject = ProcessString(NSGeneralSettings.NSAlertingOptions.NSEmail.NSWindows.O_Windows.Subject);
            NSGeneralSettings.NSAlertingOptions.NSNetwork.NSOracleAudit.O_OracleAudit.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSNetwork.NSOracleAudit.O_OracleAudit.Message);
            NSGeneralSettings.NSAlertingOptions.NSNetwork.NSSnmpTraps.O_SnmpTraps.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSNetwork.NSSnmpTraps.O_SnmpTraps.Message);
            NSGeneralSettings.NSAlertingOptions.NSNetwork.NSSqlAudit.O_SqlAudit.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSNetwork.NSSqlAudit.O_SqlAudit.Message);
            NSGeneralSettings.NSAlertingOptions.NSNetwork.NSSyslog.O_Syslog.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSNetwork.NSSyslog.O_Syslog.Message);
            NSGeneralSettings.NSAlertingOptions.NSNetwork.NSW3C.O_W3C.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSNetwork.NSW3C.O_W3C.Message);
            NSGeneralSettings.NSAlertingOptions.NSNetwork.NSWindows.O_Windows.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSNetwork.NSWindows.O_Windows.Message);
            NSGeneralSettings.NSAlertingOptions.NSSMS.NSOracleAudit.O_OracleAudit.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSSMS.NSOracleAudit.O_OracleAudit.Message);
            NSGeneralSettings.NSAlertingOptions.NSSMS.NSSnmpTraps.O_SnmpTraps.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSSMS.NSSnmpTraps.O_SnmpTraps.Message);
            NSGeneralSettings.NSAlertingOptions.NSSMS.NSSqlAudit.O_SqlAudit.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSSMS.NSSqlAudit.O_SqlAudit.Message);
            NSGeneralSettings.NSAlertingOptions.NSSMS.NSSyslog.O_Syslog.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSSMS.NSSyslog.O_Syslog.Message);
            NSGeneralSettings.NSAlertingOptions.NSSMS.NSW3C.O_W3C.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSSMS.NSW3C.O_W3C.Message);
            NSGeneralSettings.NSAlertingOptions.NSSMS.NSWindows.O_Windows.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSSMS.NSWindows.O_Windows.Message);
            NSGeneralSettings.NSAlertingOptions.NSSnmpAlerts.NSOracleAudit.O_OracleAudit.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSSnmpAlerts.NSOracleAudit.O_OracleAudit.Message);
            NSGeneralSettings.NSAlertingOptions.NSSnmpAlerts.NSSnmpTraps.O_SnmpTraps.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSSnmpAlerts.NSSnmpTraps.O_SnmpTraps.Message);
            NSGeneralSettings.NSAlertingOptions.NSSnmpAlerts.NSSqlAudit.O_SqlAudit.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSSnmpAlerts.NSSqlAudit.O_SqlAudit.Message);
            NSGeneralSettings.NSAlertingOptions.NSSnmpAlerts.NSSyslog.O_Syslog.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSSnmpAlerts.NSSyslog.O_Syslog.Message);
            NSGeneralSettings.NSAlertingOptions.NSSnmpAlerts.NSW3C.O_W3C.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSSnmpAlerts.NSW3C.O_W3C.Message);
            NSGeneralSettings.NSAlertingOptions.NSSnmpAlerts.NSWindows.O_Windows.Message = ProcessString(NSGeneralSettings.NSAlertingOptions.NSSnmpAlerts.NSWindows.O_Windows.Message);
        }

        /// <summary>
        /// Processes the legacy alert string for blocks.
        /// </summary>
        /// <param name="text">The begin and end blocks.</param>
        /// <returns>The new processed string. </returns>
        private static string ProcessString(string text)
        {
            // Name blocks are in between % signs. Every pair of signs is a name block and will be redone with new names.
            try
            {
                // Splitting on % puts the name blocks at odd indexes. Example: Event %A% on %B%
                // splits into Event, A, on, B and a trailing empty entry, so A and B are looked
                // up. Unknown names and literal text stay as they are, and joining with % restores
                // every sign. With an odd count of % signs, the text after the last sign also sits
                // at an odd index and is looked up as a name.
                string[] blocks = text.Split(new string[] { "%" }, StringSplitOptions.None);
                for (int i = 0; i < blocks.Length; i++)
                {
                    // The blocks that are of interest are the ones in the relative index 2 * n + 1 of the array.
                    if ((i % 2 == 1) && (FieldMappings.NameMap.ContainsKey(blocks[i])))
                        blocks[i] = FieldMappings.NameMap[blocks[i]];
                }

                // Join the parts into the new string.
                return string.Join("%", blocks);
            }
            catch (System.Exception ex)
            {
                // A null text makes Split throw. The exception is logged and the input is returned
                // unchanged, so one bad value does not stop the other alert texts from being
                // processed.
                LANDETROLog.LogException(ex);
                return text;
            }
        }
    }
}
