/*
 * Builds HTML and CSV reports of how many messages each monitored computer and each audited
 * database server scanned in a period, with optional lists of operational messages. The activity
 * reports collect every configured computer and every SQL audit server, then for each name sum the
 * matching MachineStats by log type and keep the newest timestamp. Static fields carry state
 * between calls. Callers set m_exportFolder, m_licenceOk, m_statsPeriod and m_statsOptions first.
 * GenerateActivityStatsReport rebuilds m_enabledLogs, which WriteActivityStatsTable then reads to
 * choose between a count and N/A. Without a licence every loop writes at most four rows and masks
 * the even-numbered ones.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using selmcrmi;
using System.Windows.Forms;
using System.IO;
using selmcrmi.ComputersSettings;
using System.Web.UI;
using monitorop;
using selmcrmi.SQLServerAudit;

using MonitorData = monitorop.MonitorData;
using System.Diagnostics;

#endregion


namespace Report
{
    public class StatusReport
    {
        /// <summary>
        /// One shared manager answers every computer and group lookup in this class; it is created
        /// once, when the class is first used.
        /// </summary>
        private static ComputersManager m_computersMgr = new ComputersManager();
        /// <summary>
        /// Group of the computer being examined in GetEnabledLogsForComputers. It is overwritten on
        /// every iteration, so afterwards it holds only the last computer's group.
        /// </summary>
        private static ComputerGroupInfo m_groupInfo;
        /// <summary>
        /// SQL audit group of the server being processed in GenerateActivityStatsReport; its
        /// SqlServerType picks the "sql" tag (0) or the "oracle" tag (1).
        /// </summary>
        private static SQLGroupInfo m_sqlGroupInfo;
        /// <summary>
        /// Supplies the operational messages for the error-messages sections, queried by
        /// m_statsPeriod.
        /// </summary>
        private static XMLStatisticsWriter m_statsMgr = new XMLStatisticsWriter(false);
        /// <summary>
        /// Maps each computer name to its enabled source tags: "windows", "text logs", "syslog",
        /// "snmp", "sql" and "oracle". Keys compare with the default case-sensitive string
        /// comparer. GenerateActivityStatsReport fills it and WriteActivityStatsTable reads it.
        /// </summary>
        public static Dictionary<string, List<string>> m_enabledLogs = new Dictionary<string, List<string>>();

        /// <summary>
        /// Each output path is this folder, a backslash, the file name and ".html" or ".csv".
        /// </summary>
        public static string m_exportFolder;
        /// <summary>
        /// When false, every report runs in evaluation mode: at most four rows per loop,
        /// even-numbered rows masked, and a warning line after each section.
        /// </summary>
        public static bool m_licenceOk;
        /// <summary>
        /// Printed in the titles with FormatUtils.DateFormatShort and passed to GetMessagesByDate.
        /// </summary>
        public static DateTime m_statsPeriod;
        /// <summary>
        /// Searched with Contains for "only with issues" and "error messages". It must not be null
        /// whenever a report is called with hasOptions true.
        /// </summary>
        public static string m_statsOptions;

        /// <summary>
        /// Works out, per computer, which of the four agent sources are active. Each tag is added
        /// at most once per computer, and the dictionary is keyed by computer name. An empty list
        /// gives an empty dictionary. For a duplicated name, the first computer's tags are kept and
        /// later ones are dropped.
        /// </summary>
        public static Dictionary<string, List<string>> GetEnabledLogsForComputers( List<ComputerInfo> computers )
        {
            Dictionary<string, List<string>> enabledLogs = new Dictionary<string, List<string>>();

            List<string> logs;
            string groupName;

            foreach ( ComputerInfo computer in computers )
            {
                logs = new List<string>();
                // The group is resolved by id only to get its name, then fetched again by that
                // name. The inherited settings below come from the by-name result.
                groupName = m_computersMgr.GetGroup( computer.GroupId ).Name;
                m_groupInfo = m_computersMgr.GetGroupByName( groupName );

                // Each source follows the same rule: when the computer inherits, the group's
                // configuration decides; otherwise the computer's own does. Example:
                // WindowsEventsInheritSettings is true and the group lists two Windows event logs,
                // so the computer gets "windows" even though its own list is empty.
                if ( computer.WindowsEventsInheritSettings )
                {
                    if ( m_groupInfo.WindowsEventsLogs.Count > 0 )
                    {
                        logs.Add( "windows" );
                    }
                }
                else
                {
                    if ( computer.WindowsEventsLogs.Count > 0 )
                    {
                        logs.Add( "windows" );
                    }
                }

                // Text logs count as enabled when at least one W3C folder is configured, on the
                // group or on the computer.
                if ( computer.W3CInheritSettings )
                {
                    if ( m_groupInfo.W3CFolders.Count > 0 )
                    {
                        logs.Add( "text logs" );
                    }
                }
                else
                {
                    if ( computer.W3CFolders.Count > 0 )
                    {
                        logs.Add( "text logs" );
                    }
                }

                // Syslog and SNMP are decided by a process-events flag rather than by the size of
                // a list.
                if ( computer.SyslogInheritSettings )
                {
                    if ( m_groupInfo.SyslogProcessEvents == true )
                    {
                        logs.Add( "syslog" );
                    }
                }
                else
                {
                    if ( computer.SyslogProcessEvents == true )
                    {
                        logs.Add( "syslog" );
                    }
                }

                if ( computer.SNMPTrapsInheritSettings )
                {
                    if ( m_groupInfo.SNMPTrapsProcessEvents == true )
                    {
                        logs.Add( "snmp" );
                    }
                }
                else
                {
                    if ( computer.SNMPTrapsProcessEvents == true )
                    {
                        logs.Add( "snmp" );
                    }
                }

                // add the data to the dictionary if not contains the data
                if ( !enabledLogs.ContainsKey( computer.Name ) )
                {
                    enabledLogs.Add( computer.Name, logs );
                }
            }

            // The lists are new for each computer, so later additions to one entry do not affect
            // the others.
            return enabledLogs;
        }



        /// <summary>
        /// Writes the HTML activity report. It has one row per computer or database server, with
        /// scanned counts per source and the last activity time. An error-messages table follows
        /// when the options ask for it. Data flow: computers and SQL servers are merged into a name
        /// list and into m_enabledLogs. The name list is then matched against machineStats, and
        /// each row goes through WriteActivityStatsTable.
        /// </summary>
        public static void GenerateActivityStatsReport( List<monitorop.MonitorData.MachineStats> machineStats, string fileName, bool hasOptions )
        {            

            HtmlTextWriter writer;            
            

            // FileMode.Create replaces any existing report with the same name.
            FileStream file = new FileStream( m_exportFolder + "\\" + fileName + ".html", FileMode.Create );
            TextWriter outputWriter = new StreamWriter( file );

            writer = new HtmlTextWriter( outputWriter );



            // html format
            writer.WriteLine( "<html>" + "<head>" + Utils.CreateStyle() + "</head>" + "<body>" + "<table>" );

            // The title div comes straight after the opening table tag, before the column headers.
            GenerateReportHeader( writer, "Activity Overview for period: " + m_statsPeriod.ToString( FormatUtils.DateFormatShort ) );

            WriteActivityStatsTableHeader( writer );


            // Totals for one name; they are reset at the top of each iteration of the name loop.
            int windows = 0;
            int oracle = 0;
            int snmp = 0;
            int sql = 0;
            int syslog = 0;
            int w3c = 0;
            
            // One-based, and advanced for every name processed, whether or not its row is written.
            // It drives both the row striping and the evaluation cut-off.
            int count = 1;
            bool alternateColor = false;
            bool limitData = false;

            // Progress is reported as step 3 of 5 at 50 percent, then step 4 at 55.
            Utils.DisplayProgressInfo( 5, 3, 50, "Get computers!", "" );
            Console.WriteLine( "Get all computers!" );
            List<ComputerInfo> computers = m_computersMgr.GetAllComputers();
            // m_enabledLogs must be rebuilt here, before any row is written, because
            // WriteActivityStatsTable indexes it by every name in the list.
            m_enabledLogs = GetEnabledLogsForComputers( computers );

            List<SQLServerInfo> sqlMachines = GetSQLServerMachines();
            

            Utils.DisplayProgressInfo( 5, 4, 55, "Generating status report!", "" );
            Console.WriteLine( "Generating status report for all computers!" );

            // Order of rows: configured computers first, in manager order, then database servers
            // that are not already listed.
            List<string> computersNameList = new List<string>();
            foreach ( ComputerInfo computerInfo in computers )
            {
                computersNameList.Add( computerInfo.Name );
            }

            if ( sqlMachines.Count > 0 )
            {
                // The settings are loaded once for the whole loop.
                SQLServerAuditSettings sqlAuditSettings = SQLServerAuditSettingsMgr.LoadSettings();
                foreach ( SQLServerInfo machine in sqlMachines )
                {
                    // The group is looked up per server; its type decides which database tag the
                    // server receives.
                    m_sqlGroupInfo = sqlAuditSettings.LookupGroupByServerName( machine.Name );
                    // List.Contains compares names exactly, including case, so "SRV1" and "srv1"
                    // end up as two separate rows.
                    if ( !computersNameList.Contains( machine.Name ) )
                    {
                        computersNameList.Add( machine.Name );
                    }

                    // A server that is also a configured computer gets "sql" or "oracle" appended
                    // to its computer tags. Otherwise a new entry is created. That entry stays
                    // empty when the type is neither 0 nor 1, so later lookups still find the key
                    // and show N/A everywhere.
                    if ( m_enabledLogs.ContainsKey( machine.Name ) )
                    {
                        if ( m_sqlGroupInfo.SqlServerType == 0 )
                        {
                            m_enabledLogs[machine.Name].Add( "sql" );
                        }
                        else if ( m_sqlGroupInfo.SqlServerType == 1 )
                        {
                            m_enabledLogs[machine.Name].Add( "oracle" );
                        }
                    }
                    else
                    {
                        List<string> logList = new List<string>();
                        if ( m_sqlGroupInfo.SqlServerType == 0 )
                        {
                            logList.Add( "sql" );
                        }
                        else if ( m_sqlGroupInfo.SqlServerType == 1 )
                        {
                            logList.Add( "oracle" );
                        }
                        
                        m_enabledLogs.Add( machine.Name, logList );
                    }
                }
            }

            // Every name scans the whole machineStats list, so the work grows with names times
            // stats.
            foreach ( string computer in computersNameList )
            {
                // initialize the counters to zero
                windows = 0;
                oracle = 0;
                snmp = 0;
                sql = 0;
                syslog = 0;
                w3c = 0;
                // MinValue marks "no matching stat"; later steps treat it as no activity.
                DateTime maxDate = DateTime.MinValue;

                Console.WriteLine( "Generate activity report for computer: {0}", computer );

                foreach ( MonitorData.MachineStats machinestat in machineStats )
                {
                    // Machine names match here ignoring case, unlike the lookups in m_enabledLogs.
                    if ( machinestat.Machine.ToLowerInvariant() == computer.ToLowerInvariant() )
                    {
                        // "text" feeds the Text Logs column. Any LogName not listed, as well as
                        // "windows", is added to the Windows counter.
                        switch ( machinestat.LogName )
                        {
                            case "oracle":
                                {
                                    oracle += machinestat.ScannedMessages;
                                    break;
                                }

                            case "snmp":
                                {
                                    snmp += machinestat.ScannedMessages;
                                    break;
                                }
                            case "sql":
                                {
                                    sql += machinestat.ScannedMessages;
                                    break;
                                }
                            case "syslog":
                                {
                                    syslog += machinestat.ScannedMessages;
                                    break;
                                }
                            case "text":
                                {
                                    w3c += machinestat.ScannedMessages;
                                    break;
                                }
                            case "windows":
                                {
                                    windows += machinestat.ScannedMessages;
                                    break;
                                }
                            default:
                                {
                                    windows += machinestat.ScannedMessages;
                                    break;
                                }
                        }


                        // use only the latest date
                        if ( machinestat.TimeStamp > maxDate )
                        {
                            maxDate = machinestat.TimeStamp;                            
                        }
                    }
                }

                // Evaluation example: count 1 is written in full, 2 is masked, 3 is full, 4 is
                // masked, and at 5 the loop stops before writing anything. limitData is only
                // recomputed here, so with a licence it stays false.
                if ( !m_licenceOk )
                {
                    limitData = count % 2 == 0;

                    if ( count == 5 )
                    {
                        break;
                    }
                }

                // Even-numbered rows get the grey background.
                alternateColor = count % 2 == 0;
                // In "only with issues" mode a row appears only when no stat matched the name.
                // Skipped names still advance count, so striping and the evaluation limit follow
                // names, not written rows.
                if ( hasOptions && m_statsOptions.Contains( "only with issues" ) )
                {
                    Utils.DisplayProgressInfo( 5, 4, 60, "Generating status report!", "Get computers with scan issues!" );
                    Console.WriteLine( "Create a list with computers that have scan issues!" );
                    if ( maxDate == DateTime.MinValue )
                    {
                        WriteActivityStatsTable( writer, alternateColor, limitData, maxDate, computer, windows, oracle, snmp, sql, syslog, w3c );
                    }
                }
                else
                {
                    WriteActivityStatsTable( writer, alternateColor, limitData, maxDate, computer, windows, oracle, snmp, sql, syslog, w3c );
                }
                count++;
            }

            // Closes the activity table before the optional second section is appended.
            writer.WriteLine( "</table>" );
            
            if ( !m_licenceOk )
            {
                writer.WriteLine( "<span class=\"evaluationWarning\">You are running LANDETRO ESM in evaluation mode. This tool will only output the first five rows of data for every computer. Only two entries will be shown in full.</span>" );
            }


            // 2. The second report staff only if there are error messages
            if ( hasOptions && m_statsOptions.Contains( "error messages" ) )
            {
                // The error-messages section reuses the same file and writer and is titled with
                // m_statsPeriod.
                Utils.DisplayProgressInfo( 5, 4, 60, "Generating error messages report!", "Error messages list!" );

                Console.WriteLine( "Create error messages report!" );
                // Messages come from the statistics store for the period, not from the caller.
                List<MonitorData.Message> messages = m_statsMgr.GetMessagesByDate( m_statsPeriod );

                // write report information
                // break line
                writer.WriteLine( "<br>" );

                writer.WriteLine( "<table>" );
                writer.WriteLine( "<div class=\"secondTitle\">Operational History for period: " + m_statsPeriod.ToString( FormatUtils.DateFormatShort ) + "</div><hr />" );

                WriteMessageStatsTableHeader( writer );

                // A separate counter, so striping and the four-row evaluation limit restart for
                // this table.
                int messagesCount = 1;
                bool alternateMessageColor = false;
                bool limitMessagesData = false;
                foreach ( MonitorData.Message message in messages )
                {
                    if ( !m_licenceOk )
                    {
                        limitMessagesData = messagesCount % 2 == 0;
                        if ( messagesCount == 5 )
                        {
                            break;
                        }
                    }
                    alternateMessageColor = messagesCount % 2 == 0;

                    // Each message row has seven cells, matching WriteMessageStatsTableHeader.
                    WriteMessageStatsTable( writer, message, alternateMessageColor, limitMessagesData );
                    messagesCount++;
                }

                writer.WriteLine( "</table>" );

                if ( !m_licenceOk )
                {
                    writer.WriteLine( "<span class=\"evaluationWarning\">You are running LANDETRO ESM in evaluation mode. This tool will only output the first five rows of data for every computer. Only two entries will be shown in full.</span>" );
                }
            }


            // Closing the HtmlTextWriter also closes the StreamWriter and FileStream beneath it.
            writer.WriteLine( "</body>" + "</html>" );
            writer.Close();
        }



        /// <summary>
        /// Writes one activity row with eight cells, in the order of WriteActivityStatsTableHeader.
        /// highlightRow paints each cell grey, and limitData replaces every cell's content with the
        /// evaluation text. Precondition: m_enabledLogs holds the computer, or the dictionary
        /// indexer throws KeyNotFoundException. Example: tags ["windows", "syslog"] with windows 12
        /// and w3c 3 give 12 in the Windows cell but N/A in Text Logs.
        /// </summary>
        public static void WriteActivityStatsTable( HtmlTextWriter writer, bool highlightRow, bool limitData, DateTime maxDate,
            string computer, int windows, int oracle, int snmp, int sql, int syslog, int w3c )
        {
            writer.WriteLine( "<tr>" );

            writer.WriteLine( highlightRow ? "<td style=\"background-color:rgb(224,224,224)\">" : "<td>" );
            // The name is HTML-encoded because it comes from configuration and stats.
            writer.WriteLine( limitData ? "<span class=\"evaluationWarning\">Limited output</span>" : System.Web.HttpUtility.HtmlEncode( computer ) );
            writer.WriteLine( "</td>" );

            writer.WriteLine( highlightRow ? "<td style=\"background-color:rgb(224,224,224)\">" : "<td>" );
            // A count is shown only when the source tag is enabled. A disabled source shows N/A
            // even if stats were recorded for it.
            writer.WriteLine( limitData ? "<span class=\"evaluationWarning\">Limited output</span>" : (m_enabledLogs[computer].Contains("windows") ? windows.ToString() : "N/A") );
            writer.WriteLine( "</td>" );

            writer.WriteLine( highlightRow ? "<td style=\"background-color:rgb(224,224,224)\">" : "<td>" );
            writer.WriteLine( limitData ? "<span class=\"evaluationWarning\">Limited output</span>" : (m_enabledLogs[computer].Contains("text logs") ? w3c.ToString() : "N/A"));
            writer.WriteLine( "</td>" );

            writer.WriteLine( highlightRow ? "<td style=\"background-color:rgb(224,224,224)\">" : "<td>" );
            writer.WriteLine( limitData ? "<span class=\"evaluationWarning\">Limited output</span>" : (m_enabledLogs[computer].Contains("syslog") ? syslog.ToString() : "N/A"));
            writer.WriteLine( "</td>" );

            writer.WriteLine( highlightRow ? "<td style=\"background-color:rgb(224,224,224)\">" : "<td>" );
            writer.WriteLine( limitData ? "<span class=\"evaluationWarning\">Limited output</span>" : (m_enabledLogs[computer].Contains("snmp") ? snmp.ToString() : "N/A"));
            writer.WriteLine( "</td>" );

            writer.WriteLine( highlightRow ? "<td style=\"background-color:rgb(224,224,224)\">" : "<td>" );
            writer.WriteLine( limitData ? "<span class=\"evaluationWarning\">Limited output</span>" : (m_enabledLogs[computer].Contains("sql") ? sql.ToString() : "N/A"));
            writer.WriteLine( "</td>" );
            writer.WriteLine( "</td>" );

            writer.WriteLine( highlightRow ? "<td style=\"background-color:rgb(224,224,224)\">" : "<td>" );
            writer.WriteLine( limitData ? "<span class=\"evaluationWarning\">Limited output</span>" : (m_enabledLogs[computer].Contains("oracle") ? oracle.ToString() : "N/A"));
            writer.WriteLine( "</td>" );
            writer.WriteLine( "</td>" );

            writer.WriteLine( highlightRow ? "<td style=\"background-color:rgb(224,224,224)\">" : "<td>" );
            // MinValue means no stat matched, shown as "No Activity"; otherwise the newest
            // timestamp is shown in the extra-long format.
            if ( maxDate != DateTime.MinValue )
            {
                writer.WriteLine( limitData ? "<span class=\"evaluationWarning\">Limited output</span>" : maxDate.ToString( FormatUtils.DateFormatExtraLong ) );
            }
            else
            {
                writer.WriteLine( limitData ? "<span class=\"evaluationWarning\">Limited output</span>" : "No Activity" );
            }
            writer.WriteLine( "</td>" );


            writer.WriteLine( "</tr>" );
        }


        

        /// <summary>
        /// Writes an HTML report of the caller's messages under an "Operational History" title. It
        /// uses the same row writer and evaluation rules as the error-messages section of the
        /// activity report. An empty list yields just the header row.
        /// </summary>
        public static void GenerateMessageStatsReport( List<MonitorData.Message> messages, string fileName )
        {
            

            HtmlTextWriter writer;

            

            FileStream file = new FileStream( m_exportFolder + "\\" + fileName + ".html", FileMode.Create );
            TextWriter outputWriter = new StreamWriter( file );

            writer = new HtmlTextWriter( outputWriter );



            // html format
            writer.WriteLine( "<html>" + "<head>" + Utils.CreateStyle() + "</head>" + "<body>" + "<table>" );

            GenerateReportHeader( writer, "Operational History for period: " + m_statsPeriod.ToString( FormatUtils.DateFormatShort ) );

            WriteMessageStatsTableHeader( writer );


            int count = 1;
            bool alternateColor = false;
            bool limitData = false;

            // Progress step 3 of 5 at 60 percent, then step 4 at 70, both showing the message
            // total.
            Utils.DisplayProgressInfo( 5, 3, 60, "Total number of messages: " + messages.Count, "" );
            Console.WriteLine( "Total number of messages: {0}", messages.Count );

            Utils.DisplayProgressInfo( 5, 4, 70, "Total number of messages: " + messages.Count, "" );
            Console.WriteLine( "Write messages!" );

            foreach ( MonitorData.Message message in messages )
            {
                // Same cut-off as the other loops: rows 1 to 4 at most, with rows 2 and 4 masked.
                if ( !m_licenceOk )
                {
                    limitData = count % 2 == 0;
                    if ( count == 5 )
                    {
                        break;
                    }
                }
                alternateColor = count % 2 == 0;

                WriteMessageStatsTable( writer, message, alternateColor, limitData );
                count++;
            }


            writer.WriteLine( "</table>" );

            if ( !m_licenceOk )
            {
                writer.WriteLine( "<span class=\"evaluationWarning\">You are running LANDETRO ESM in evaluation mode. This tool will only output the first five rows of data for every computer. Only two entries will be shown in full.</span>" );
            }
            writer.WriteLine( "</body>" + "</html>" );
            writer.Close();
        }


        /// <summary>
        /// Writes one message row. The timestamp uses the extra-long format, and type, machine,
        /// source, job id, log name and text are each HTML-encoded. With limitData all seven cells
        /// show the evaluation text instead.
        /// </summary>
        public static void WriteMessageStatsTable( HtmlTextWriter writer, MonitorData.Message message, bool highlightRow, bool limitData )
        {
            writer.WriteLine( "<tr>" );

            writer.WriteLine( highlightRow ? "<td style=\"background-color:rgb(224,224,224)\">" : "<td>" );
            writer.WriteLine( limitData ? "<span class=\"evaluationWarning\">Limited output</span>" : message.TimeStamp.ToString( FormatUtils.DateFormatExtraLong ) );
            writer.WriteLine( "</td>" );

            writer.WriteLine( highlightRow ? "<td style=\"background-color:rgb(224,224,224)\">" : "<td>" );
            writer.WriteLine( limitData ? "<span class=\"evaluationWarning\">Limited output</span>" : System.Web.HttpUtility.HtmlEncode( message.Type.ToString() ) );
            writer.WriteLine( "</td>" );

            writer.WriteLine( highlightRow ? "<td style=\"background-color:rgb(224,224,224)\">" : "<td>" );
            writer.WriteLine( limitData ? "<span class=\"evaluationWarning\">Limited output</span>" : System.Web.HttpUtility.HtmlEncode( message.Machine.ToString() ) );
            writer.WriteLine( "</td>" );

            writer.WriteLine( highlightRow ? "<td style=\"background-color:rgb(224,224,224)\">" : "<td>" );
            writer.WriteLine( limitData ? "<span class=\"evaluationWarning\">Limited output</span>" : System.Web.HttpUtility.HtmlEncode( message.Source.ToString() ) );
            writer.WriteLine( "</td>" );

            writer.WriteLine( highlightRow ? "<td style=\"background-color:rgb(224,224,224)\">" : "<td>" );
            writer.WriteLine( limitData ? "<span class=\"evaluationWarning\">Limited output</span>" : System.Web.HttpUtility.HtmlEncode( message.JobId.ToString() ) );
            writer.WriteLine( "</td>" );

            writer.WriteLine( highlightRow ? "<td style=\"background-color:rgb(224,224,224)\">" : "<td>" );
            writer.WriteLine( limitData ? "<span class=\"evaluationWarning\">Limited output</span>" : System.Web.HttpUtility.HtmlEncode( message.LogName.ToString() ) );
            writer.WriteLine( "</td>" );

            writer.WriteLine( highlightRow ? "<td style=\"background-color:rgb(224,224,224)\">" : "<td>" );
            writer.WriteLine( limitData ? "<span class=\"evaluationWarning\">Limited output</span>" : System.Web.HttpUtility.HtmlEncode( message.MessageText.ToString() ) );
            writer.WriteLine( "</td>" );


            writer.WriteLine( "</tr>" );
        }

        /// <summary>
        /// CSV counterpart of GenerateActivityStatsReport, with the same eight columns in the same
        /// order. It neither reads nor rebuilds m_enabledLogs, so a disabled source prints its
        /// count, usually 0, instead of N/A. Progress is written only to the console.
        /// </summary>
        public static void GenerateCSVActivityStatsReport( List<monitorop.MonitorData.MachineStats> machineStats, string fileName, bool hasOptions )
        {
            DateTime maxDate = DateTime.MinValue;

            int windows = 0;
            int oracle = 0;
            int snmp = 0;
            int sql = 0;
            int syslog = 0;
            int w3c = 0;


            // The file is created or replaced as m_exportFolder\fileName.csv.
            FileStream file = new FileStream( m_exportFolder + "\\" + fileName + ".csv", FileMode.Create );
            TextWriter outputWriter = new StreamWriter( file );


            int count = 1;
            bool limitData = false;


            List<ComputerInfo> computers = m_computersMgr.GetAllComputers();
            List<SQLServerInfo> sqlMachines = GetSQLServerMachines();

            List<string> computersNameList = new List<string>();
            foreach ( ComputerInfo computerInfo in computers )
            {
                computersNameList.Add( computerInfo.Name );
            }

            // Servers are appended without a duplicate check. A server that is also a configured
            // computer therefore produces a second, identical row.
            foreach ( SQLServerInfo machine in sqlMachines )
            {
                computersNameList.Add( machine.Name );
            }
            

            outputWriter.WriteLine( "Source,Windows Events,W3C Events,Syslog Messages,SNMP Traps Messages,SQL Server Messages,Oracle Server Messages,Activity" );

            foreach ( string computer in computersNameList )
            {
                // initialize the counters to zero
                windows = 0;
                oracle = 0;
                snmp = 0;
                sql = 0;
                syslog = 0;
                w3c = 0;
                maxDate = DateTime.MinValue;

                Console.WriteLine( "Generate activity report for computer: {0}", computer );

                foreach ( MonitorData.MachineStats machinestat in machineStats )
                {
                    if ( machinestat.Machine.ToLowerInvariant() == computer.ToLowerInvariant() )
                    {
                        // There is no "windows" case here; the default branch puts "windows" and
                        // any unknown LogName into the Windows counter.
                        switch ( machinestat.LogName )
                        {
                            case "oracle":
                                {
                                    oracle += machinestat.ScannedMessages;
                                    break;
                                }

                            case "snmp":
                                {
                                    snmp += machinestat.ScannedMessages;
                                    break;
                                }
                            case "sql":
                                {
                                    sql += machinestat.ScannedMessages;
                                    break;
                                }
                            case "syslog":
                                {
                                    syslog += machinestat.ScannedMessages;
                                    break;
                                }
                            case "text":
                                {
                                    w3c += machinestat.ScannedMessages;
                                    break;
                                }
                            default:
                                {
                                    windows += machinestat.ScannedMessages;
                                    break;
                                }
                        }

                        // use only the latest date
                        if ( machinestat.TimeStamp > maxDate )
                        {
                            maxDate = machinestat.TimeStamp;
                        }
                    }
                }


                // Evaluation rule as in the HTML report. A masked row is a single "Limited output"
                // field rather than eight columns.
                if ( !m_licenceOk )
                {
                    limitData = count % 2 == 0;

                    if ( count == 5 )
                    {
                        break;
                    }
                }


                // 1. The fisrst report shows only the computers with issues
                if ( hasOptions && m_statsOptions.Contains( "only with issues" ) )
                {
                    Console.WriteLine( "Create a list with computers that have scan issues!" );
                    if ( maxDate == DateTime.MinValue )
                    {
                        outputWriter.WriteLine( (limitData ? "Limited output" : computer + "," + windows.ToString() + "," + w3c.ToString() + "," + syslog.ToString() + "," + snmp.ToString() + "," + sql.ToString() + "," + oracle.ToString() + "," + "No Activity" ) );
                    }
                }
                else
                {
                    // Here the date uses DateTime.ToString() with the current culture, not a
                    // FormatUtils pattern.
                    if ( maxDate != DateTime.MinValue )
                    {
                        outputWriter.WriteLine( (limitData ? "Limited output" : computer + "," + windows.ToString() + "," + w3c.ToString() + "," + syslog.ToString() + "," + snmp.ToString() + "," + sql.ToString() + "," + oracle.ToString() + "," + maxDate.ToString()) );
                    }
                    else
                    {
                        outputWriter.WriteLine( (limitData ? "Limited output" : computer + "," + windows.ToString() + "," + w3c.ToString() + "," + syslog.ToString() + "," + snmp.ToString() + "," + sql.ToString() + "," + oracle.ToString() + "," + "No Activity" ) );
                    }
                }

                count++;                
            }

            // Evaluation warning follows the activity rows as a plain text line.
            if ( !m_licenceOk )
            {
                outputWriter.WriteLine( "You are running LANDETRO ESM in evaluation mode. This tool will only output the first five rows of data for every computer. Only two entries will be shown in full." );
            }


            // 2. The second report staff only if there are error messages
            if ( hasOptions && m_statsOptions.Contains( "error messages" ) )
            {
                // Own counter, so the message section gets its own four-row evaluation limit.
                int messagesCount = 1;
                bool limitMessagesData = false;

                Console.WriteLine( "Create error messages report!" );
                List<MonitorData.Message> messages = m_statsMgr.GetMessagesByDate( m_statsPeriod );
                Console.WriteLine( "Total number of messages: {0}", messages.Count );

                Console.WriteLine( "Write messages!" );

                // An empty line separates the message block from the activity block in the same
                // file.
                outputWriter.WriteLine( "" );
                // Six columns; unlike the HTML message table, there is no Type column.
                outputWriter.WriteLine( "Date/Time,Machine,Source,JodID,Log file/name,Message" );

                foreach ( MonitorData.Message message in messages )
                {
                    if ( !m_licenceOk )
                    {
                        limitMessagesData = messagesCount % 2 == 0;

                        if ( messagesCount == 5 )
                        {
                            break;
                        }
                    }

                    // The timestamp here also uses the current culture's default format.
                    outputWriter.WriteLine( (limitMessagesData ? "Limited output" : message.TimeStamp.ToString() + "," + message.Machine + "," + message.Source.ToString() + "," + message.JobId.ToString() + "," + message.LogName.ToString() + "," + message.MessageText.ToString() ) );
                    messagesCount++;
                }

                if ( !m_licenceOk )
                {
                    outputWriter.WriteLine( "You are running LANDETRO ESM in evaluation mode. This tool will only output the first five rows of data for every computer. Only two entries will be shown in full." );
                }
            }


            // Closing the StreamWriter flushes it and closes the underlying FileStream.
            outputWriter.Close();
        }

        /// <summary>
        /// Writes the caller's messages as CSV: a header row, then one line per message with the
        /// timestamp in FormatUtils.DateFormatExtraLong. It follows the same four-row evaluation
        /// limit and masking as the other loops.
        /// </summary>
        public static void GenerateCSVMessageReport( List<MonitorData.Message> messages, string fileName )
        {
            FileStream file = new FileStream( m_exportFolder + "\\" + fileName + ".csv", FileMode.Create );
            TextWriter outputWriter = new StreamWriter( file );


            int count = 1;
            bool limitData = false;

            Utils.DisplayProgressInfo( 5, 3, 60, "Total number of messages: " + messages.Count, "" );
            Console.WriteLine( "Total number of messages: {0}", messages.Count );

            Utils.DisplayProgressInfo( 5, 4, 70, "Total number of messages: " + messages.Count, "" );
            Console.WriteLine( "Write messages!" );


            outputWriter.WriteLine( "Date/Time,Machine,Source,JodID,Log file/name,Message" );
            foreach ( MonitorData.Message message in messages )
            {
                if ( !m_licenceOk )
                {
                    limitData = count % 2 == 0;

                    if ( count == 5 )
                    {
                        break;
                    }
                }

                outputWriter.WriteLine( (limitData ? "Limited output" : message.TimeStamp.ToString( FormatUtils.DateFormatExtraLong ) + "," + message.Machine + "," + message.Source.ToString() + "," + message.JobId.ToString() + "," + message.LogName.ToString() + "," + message.MessageText.ToString() ) );
                count++;
            }

            if ( !m_licenceOk )
            {
                outputWriter.WriteLine( "You are running LANDETRO ESM in evaluation mode. This tool will only output the first five rows of data for every computer. Only two entries will be shown in full." );
            }

            outputWriter.Close();
        }

        /// <summary>
        /// Loads the SQL audit settings on every call and flattens all servers of all groups, in
        /// group order, into one list. A server listed in two groups appears twice, and no groups
        /// gives an empty list.
        /// </summary>
        public static List<SQLServerInfo> GetSQLServerMachines()
        {
            SQLServerAuditSettings settings = SQLServerAuditSettingsMgr.LoadSettings();

            List<SQLGroupInfo> groups = settings.Groups;
            List<SQLServerInfo> machines = new List<SQLServerInfo>();

            foreach ( var group in groups )
            {
                // Empty groups are skipped; the result would be the same without this check.
                if ( group.Servers.Count != 0 )
                {
                    foreach ( var sqlServerInfo in group.Servers )
                    {
                        machines.Add( sqlServerInfo );
                    }
                }
            }

            return machines;
        }


        /// <summary>
        /// Header for the message tables. Its seven cells match the order written by
        /// WriteMessageStatsTable, and the Message column takes half the width.
        /// </summary>
        public static void WriteMessageStatsTableHeader( HtmlTextWriter writer )
        {
            writer.WriteLine( "<thead >" + "<tr>" );
            writer.WriteLine( "<td >Date/Time</td>" );
            writer.WriteLine( "<td >Type</td>" );
            writer.WriteLine( "<td >Machine</td>" );
            writer.WriteLine( "<td >Source</td>" );
            writer.WriteLine( "<td >Job ID</td>" );
            writer.WriteLine( "<td >Log file/name</td>" );
            writer.WriteLine( "<td width = \"50%\" >Message</td>" );
            writer.WriteLine( "</tr>" + "</thead>" );
        }

        /// <summary>
        /// Header for the activity table. Its eight cells must stay in the order that
        /// WriteActivityStatsTable writes its cells.
        /// </summary>
        public static void WriteActivityStatsTableHeader( HtmlTextWriter writer )
        {
            writer.WriteLine( "<thead >" + "<tr>" );
            writer.WriteLine( "<td >Source</td>" );
            writer.WriteLine( "<td >Windows Events</td>" );
            writer.WriteLine( "<td >Text Logs Events</td>" );
            writer.WriteLine( "<td >Syslog Messages</td>" );
            writer.WriteLine( "<td >SNMP Traps Messages</td>" );
            writer.WriteLine( "<td >SQL Server Messages</td>" );
            writer.WriteLine( "<td >Oracle Server Messages</td>" );
            writer.WriteLine( "<td >Last Activity</td>" );
            writer.WriteLine( "</tr>" + "</thead>" );
        }

        /// <summary>
        /// The title text is written as is, without HTML encoding, into the logoAndTitle div and
        /// followed by a rule.
        /// </summary>
        private static void GenerateReportHeader( HtmlTextWriter writer, string text )
        {
            writer.WriteLine( "<div class=\"logoAndTitle\">" + text + "</div><hr />" );
        }


    }
}
