/*
 * Runs the report tool from the command line. Main reads /type and the options of that type,
 * prepares a dated export folder where needed, and calls ReportManager. ReportManager picks the
 * output formats, copies the logo and reads the licence when a rebuild is due, then hands off to
 * the status, configuration or events manager. All of them share the static fields below, so Main
 * must set the type flag, m_exportFolder and CurrentReport before ReportManager runs, and
 * ReportManager must set the format flags before any manager reads them. Progress is reported
 * through ProgressUtils, and the process ends by killing itself.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text;
using AlerterDataProtocols;
using Alerter;
using CommonUtils.Reporter;
using CmdLineCommon;
using General;
using monitorop;
using MonitorData = monitorop.MonitorData;
using selmcrmi;
using selmcrmi.ComputersSettings;
using selmcrmi.FilteringConfig;
using selmcrmi.Reporting;
using DLib;
using Report.Properties;

namespace Report
{
    /// <summary>
    /// Holds only static state and static methods. Each run of the executable handles one report
    /// request and then ends.
    /// </summary>
    internal class Program
    {
        #region member variables

        /// <summary>
        /// GUID text taken from /repid. It is emptied in the events branch before it is read, and a
        /// non-empty value takes priority over m_repName.
        /// </summary>
        private static string m_repId;
        /// <summary>
        /// Report name taken from /repname. It is only used when /repid is absent, and it stays
        /// empty when neither option is given.
        /// </summary>
        private static string m_repName;
        /// <summary>
        /// Its meaning depends on the report type. For status and configuration runs it is the
        /// dated output folder. For events runs it is either the /target text or, when /target is
        /// missing, the generated HTML file path. The status and configuration managers copy it
        /// into their report classes before they build anything.
        /// </summary>
        private static string m_exportFolder;
        /// <summary>
        /// Folder of the running assembly. It is the base for the default Reports folders and for
        /// the logo that is copied into HTML output.
        /// </summary>
        private static string m_programFolder;
        /// <summary>
        /// Database connection id taken from /connid. EventsReportManager parses it as a GUID, and
        /// an empty or missing value gives a null id.
        /// </summary>
        private static string m_dbConnId;
        /// <summary>
        /// Start of the event date range, as text. It stays null unless /datefrom or the report's
        /// stored filter supplies it, and a non-null value is what makes EventsReportManager fill
        /// in the date-range label.
        /// </summary>
        private static string m_dateFrom = null;
        /// <summary>
        /// End of the event date range, as text. It is set together with m_dateFrom, from the
        /// command line or from the report's stored filter.
        /// </summary>
        private static string m_dateTo = null;
        /// <summary>
        /// Starts false and becomes true only when ReportManager runs with configurationChanged and
        /// the licence key is not an evaluation key. It is copied into StatusReport and
        /// ConfigurationReport.
        /// </summary>
        private static bool m_licenceOk;
        /// <summary>
        /// Source of the computer list and of group lookups by name. Only the configuration manager
        /// uses it.
        /// </summary>
        private static ComputersManager m_computersMgr = new ComputersManager();
        /// <summary>
        /// Source of message lists and machine statistics for the status reports, by date or as a
        /// whole.
        /// </summary>
        private static XMLStatisticsWriter m_statsMgr = new XMLStatisticsWriter(false);
        /// <summary>
        /// Holds LastReport, the time of the last configuration build. It is loaded from
        /// ReportInfo.xml when that file exists and saved back after each configuration build.
        /// </summary>
        private static Report reportInfo = new Report();
        private static string m_computerName;
        private static string m_groupName;
        /// <summary>
        /// Output format flags. ReportManager sets them from /format or from defaults, the managers
        /// read them, and nothing resets them to false.
        /// </summary>
        private static bool m_htmlFormat = false;
        private static bool m_csvFormat = false;
        private static bool m_pdfFormat = false;
        /// <summary>
        /// Set by the /scheduled flag. It only matters for events reports in PDF, where it enables
        /// the e-mail step.
        /// </summary>
        private static bool m_isScheduled = false;
        /// <summary>
        /// True once both ends of a date range are known. EventsReportManager then adds the date
        /// filter lines to the report's restrictions.
        /// </summary>
        private static bool m_hasDateRange = false;

        /// <summary>
        /// Raw /format text. It is compared without regard to case against HTML, CSV and PDF.
        /// </summary>
        private static string m_reportFormat;
        /// <summary>
        /// Raw /type text, matched in Main without regard to case.
        /// </summary>
        private static string m_reportType;
        /// <summary>
        /// Raw /subtype text of a status report, either MESSAGES or STATS.
        /// </summary>
        private static string m_statsSubType;
        /// <summary>
        /// Raw /options text of a STATS report. It stays null when /options is absent, and it is
        /// passed to StatusReport as it is.
        /// </summary>
        private static string m_statsOptions;
        /// <summary>
        /// Date that selects status data and forms the output file name. StatusReportManager resets
        /// it to the current UTC time on each call.
        /// </summary>
        private static DateTime m_statsPeriod;
        /// <summary>
        /// Report type flags. At most one can be set, because /type is compared with three
        /// different words, and Main stops when none matches.
        /// </summary>
        private static bool m_configurationReport = false;
        private static bool m_statusReport = false;
        private static bool m_eventsReport = false;
        /// <summary>
        /// Path of ReportInfo.xml inside the dated configuration folder. Only the configuration
        /// branch sets it, and SaveReportInfo writes to it after a build.
        /// </summary>
        private static string m_reportInfoFile = string.Empty;
        /// <summary>
        /// Group found by the /group name. It is null when the lookup finds nothing, and then no
        /// group report is built.
        /// </summary>
        private static ComputerGroupInfo m_groupInfo;

        /// <summary>
        /// Usage text used as a format string: {0} is a leading message (empty for plain help), {1}
        /// is the line break and {2} the indent, and every caller passes "\n" and "\t". Any literal
        /// brace added to the text would have to be doubled for string.Format.
        /// </summary>
        private static string fullCommandSyntax =
            @" {0} {1} Syntax: {1} esmreport.exe /type:<CONFIGURATION|STATUS|EVENTS> [/target:<path>] [/format:<HTML|CSV>]{1}{2}{2} /type:configuration /source:<name> or /group:<""name"">"+
                              @" {1}{2}{2} /type:status	/subtype:<MESSAGES|STATS> {1}{2}{2} /type:status	/subtype:MESSAGES /period:<CURRENT|""date"">"+
                              @"{1}{2}{2} /type:status	/subtype:STATS /period:<""ALL TIME""|date> /options:<""ERROR MESSAGES""|""ONLY WITH ISSUES"">"+
                              @"{1}{2}{2} /type:events	/repname:<full report name> [/target:<path>] [/format:<HTML|PDF>] "+
                              @"{1}{2}{2} /type:events	/repid:<report ID> [/target:<path>] [/format:<HTML|PDF>] [/scheduled]" +
                              @"{1}{2}{2} /type:events	/repid:<report ID> [/target:<path>] [/datefrom:<datefrom> /dateto:<dateto>] [/format:<HTML|PDF>] [/scheduled]" +
                              @"{1}{2}{2} /type:events	/repid:<report ID> [/target:<path>] [/datefrom:<datefrom> /dateto:<dateto>] [/format:<HTML|PDF>] [/scheduled]" +
                              @"{1} [/connid:<connid>]";

        /// <summary>
        /// One shared instance that every DisplayProgressInfo call overwrites before passing it to
        /// ProgressUtils.
        /// </summary>
        private static ProgressInfo progressInfo = new ProgressInfo();

        /// <summary>
        /// Events report definition opened by id or by name in Main. It stays null for the other
        /// report types and when the lookup fails, which EventsReportManager checks first.
        /// </summary>
        private static ReportHeader CurrentReport = null;

        #endregion

        #region functions

        /// <summary>
        /// Parses the arguments in order: help, then type, then the per-type options. It then runs
        /// at most one type branch and finishes by killing its own process.
        /// </summary>
        private static void Main(string[] args)
        {
            // Any exception from the branches below, including the ones ReportManager rethrows, is
            // caught here. It is logged by message and shown as a crashed run in the progress
            // display.
            try
            {
                #region processing command line arguments

                // With no arguments, the usage text is shown with an empty lead message, before
                // Params or ProgressUtils are set up.
                if (args.Length == 0)
                {
                    Utils.ShowMessage(string.Format(fullCommandSyntax, "", "\n", "\t"));
                    return;
                }

                // ProgressUtils receives the same argument array, and it is set up here before the
                // first progress line is shown.
                var p = new Params(args);
                ProgressUtils.Init(args);
                // Progress on a three-step scale: step 0 of 3 at 25 percent. The later calls move
                // to step 1 at 50 percent, step 2 at 75 percent and step 3 at 100 percent.
                DisplayProgressInfo(3, 0, 25, Resources.INITIALIZING_PROCESS,
                                    Resources.EVALUATING_PARAMETERS);

                // Worked out once here and reused for the default export folders and the logo
                // source path.
                m_programFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

                // Help is checked only after Params and the first progress line, so a "/?" run has
                // already shown that line. Either "?" or "/?" anywhere in the arguments prints the
                // syntax and stops.
                foreach (string arg in args)
                {
                    if (arg == "?" || arg == "/?")
                    {
                        Utils.ShowMessage(string.Format(fullCommandSyntax, "", "\n", "\t"));
                        return;
                    }
                }

                // Second progress step, reporting that the TYPE parameter is being evaluated.
                DisplayProgressInfo(3, 1, 50, Resources.GATHER_PARAMETERS_VALUES,
                                    string.Format(Resources.EVALUATING_PARAM_PARAMETER_VALUES, "TYPE"));

                // /type is required, and its value decides which of the three blocks below runs.
                if (p.HasParameter("type"))
                {
                    m_reportType = p.FetchParamValue("type");
                    Console.WriteLine(Resources.TYPE_PARAMETER_IS_X, m_reportType);

                    // The type is matched without regard to case. A value that matches none of the
                    // three types is rejected below.
                    if (m_reportType.ToUpper() == "CONFIGURATION")
                    {
                        LANDETROLog.LogInfo("Report type set to CONFIGURATION");
                        m_configurationReport = true;
                    }
                    if (m_reportType.ToUpper() == "STATUS")
                    {
                        LANDETROLog.LogInfo("Report type set to STATUS");
                        m_statusReport = true;
                    }
                    if (m_reportType.ToUpper() == "EVENTS")
                    {
                        LANDETROLog.LogInfo("Report type set to EVENTS");
                        m_eventsReport = true;
                    }

                    // An unknown type is logged and written to the console together with the
                    // syntax, and no report or folder is made.
                    if (!m_configurationReport && !m_statusReport && !m_eventsReport)
                    {
                        LANDETROLog.LogError(string.Format(Resources.INVALID_PARAMETER_VALUE_FOR_PARAM, "type"));
                        Console.WriteLine(string.Format(Resources.INVALID_PARAMETER_VALUE_FOR_PARAM, "type"));
                        Console.WriteLine(string.Format(fullCommandSyntax,
                                                        string.Format(Resources.INVALID_PARAMETER_VALUE_FOR_PARAM, "type"),
                                                        "\n", "\t"));
                        return;
                    }
                }
                else
                {
                    // A missing /type goes through Utils.ShowMessage, while an invalid value above
                    // goes to the console.
                    LANDETROLog.LogError(string.Format(Resources.MISSING_PARAMETER_X, "type"));
                    Utils.ShowMessage(string.Format(fullCommandSyntax,
                                                    string.Format(Resources.MISSING_PARAMETER_X, "type"), "\n",
                                                    "\t"));
                    return;
                }

                #region STATUS report

                // Status branch: prepares a fresh dated folder and always builds, passing true to
                // ReportManager.
                if (m_statusReport)
                {
                    // Third progress step at 75 percent. The status manager then reports its own
                    // progress on a five-step scale.
                    DisplayProgressInfo(3, 2, 75, Resources.GENERATING_REPORT, Resources.GENERATE_STATUS_REPORT);

                    // /target replaces the base folder, and the default is Reports\Status under
                    // the program folder. The dated subfolder is added after this in both cases.
                    if (p.HasParameter("target"))
                        m_exportFolder = p.FetchParamValue("target");
                    else
                        m_exportFolder = m_programFolder + @"\Reports\Status";

                    // The base folder is created first, so that the dated folder can be created or
                    // moved inside it.
                    if (!Directory.Exists(m_exportFolder))
                        Directory.CreateDirectory(m_exportFolder);

                    // Output goes to a subfolder named by the local date, for example "Reports
                    // 2024-05-17". An earlier status run on the same day is moved to a backup
                    // folder, so each run starts empty.
                    m_exportFolder = m_exportFolder + "\\Reports " + DateTime.Now.Date.ToString("yyyy-MM-dd");

                    // Moving the old dated folder to a uniquely named sibling frees its name, so
                    // the CreateDirectory that follows gives an empty folder.
                    if (Directory.Exists(m_exportFolder))
                    {
                        Directory.Move(m_exportFolder, GenerateBackupFolder());
                    }
                    Directory.CreateDirectory(m_exportFolder);
                    LANDETROLog.LogInfo("Status report - export folder is: {0}", m_exportFolder);

                    // Passing true makes ReportManager copy the logo and read the licence, which
                    // the status pages depend on.
                    ReportManager(p, true);
                }

                #endregion

                #region CONFIGURATION report

                // Configuration branch. It rebuilds only when the dated folder is missing, has no
                // ReportInfo.xml, or is older than the last configuration change.
                if (m_configurationReport)
                {
                    DisplayProgressInfo(3, 2, 75, Resources.GENERATING_REPORT, Resources.GENERATES_A_CONFIGURATION_REPORT);

                    // /target replaces the default base folder, Reports\Configuration under the
                    // program folder.
                    if (p.HasParameter("target"))
                    {
                        m_exportFolder = p.FetchParamValue("target");
                        LANDETROLog.LogInfo("Target argumnet is set to path: {0}", m_exportFolder);
                    }
                    else
                        m_exportFolder = m_programFolder + @"\Reports\Configuration";

                    // The base folder must exist, because the stale dated folder may be moved
                    // inside it further down.
                    if (!Directory.Exists(m_exportFolder))
                        Directory.CreateDirectory(m_exportFolder);
                    // Configuration output is reused within one day when neither event sources nor
                    // processing rules have changed since the time stored in ReportInfo.xml.
                    m_exportFolder = m_exportFolder + "\\Reports " + DateTime.Now.Date.ToString("yyyy-MM-dd");

                    LANDETROLog.LogInfo("Configuration report - export folder is: {0}", m_exportFolder);
                    // ReportInfo.xml sits inside the dated folder, so a new day starts with no
                    // file and therefore forces a full build.
                    m_reportInfoFile = m_exportFolder + @"\ReportInfo.xml";

                    // The folder can exist from an earlier run on the same day. Its ReportInfo.xml
                    // then decides whether it can be reused.
                    if (Directory.Exists(m_exportFolder))
                    {
                        if (File.Exists(m_reportInfoFile))
                        {
                            LANDETROLog.LogInfo("ReportInfo.xml file exists. Path to file: {0}", m_reportInfoFile);
                            // LoadReportInfo returns the loaded object, and that object replaces
                            // the default one. Its LastReport is the time saved by the previous
                            // build.
                            reportInfo = Utils.LoadReportInfo(reportInfo, m_reportInfoFile);

                            Console.WriteLine(Resources.CHECK_IF_CONFIGURATION_HAS_CHANGED_SINCE_LAST_REPORT);
                            LANDETROLog.LogInfo("Check if configuration has changed since last report.");

                            // DateTime.Compare returns a negative number when LastReport is
                            // earlier. For example, a last report at 09:00 and an event-source
                            // change at 10:00 give -1, so the branch below rebuilds.
                            int eventSourcesComparison =
                                DateTime.Compare(reportInfo.LastReport, ConfigMgr.LastEventSourcesChange);
                            int eventProcessingRulesComparison =
                                DateTime.Compare(reportInfo.LastReport, ConfigMgr.LastEventProcessingRulesChange);

                            LANDETROLog.LogInfo("LastReport date is: {0}", reportInfo.LastReport);
                            LANDETROLog.LogInfo("LastEventSourcesChange date is: {0}",
                                           ConfigMgr.LastEventSourcesChange.ToString());
                            LANDETROLog.LogInfo("LastEventProcessingRulesChange date is: {0}",
                                           ConfigMgr.LastEventProcessingRulesChange.ToString());

                            LANDETROLog.LogInfo("LastEventSourcesChange = {0}", eventSourcesComparison.ToString());
                            LANDETROLog.LogInfo("LastEventProcessingRulesChange = {0}", eventProcessingRulesComparison.ToString());

                            // A negative result means the last report is older than one of the two
                            // configuration changes, so the folder is moved aside and the report
                            // is built again.
                            if (eventSourcesComparison < 0 || eventProcessingRulesComparison < 0)
                            {
                                LANDETROLog.LogInfo("Configuration has changed!");

                                Directory.Move(m_exportFolder, GenerateBackupFolder());

                                LANDETROLog.LogInfo("Create directory: {0}", m_exportFolder);
                                Directory.CreateDirectory(m_exportFolder);
                                Console.WriteLine(Resources.CONFIGURATION_CHANGED_GENERATING_NEW_REPORT);

                                // Rebuild into the now empty folder. Passing true also copies the
                                // logo and reads the licence.
                                ReportManager(p, true);
                            }
                            else
                            {
                                LANDETROLog.LogInfo("Configuration has not changed!");

                                // Passing false lets ConfigurationReportManager open the existing
                                // files, and it rebuilds only if the expected file is missing.
                                ReportManager(p, false);
                            }
                        }
                        else
                        {
                            // A dated folder without ReportInfo.xml cannot show when it was built,
                            // so it is set aside and rebuilt like a changed configuration.
                            LANDETROLog.LogInfo("ReportInfo.xml does not exist!");
                            LANDETROLog.LogInfo("Backup report folder: {0}", m_exportFolder);

                            Directory.Move(m_exportFolder, GenerateBackupFolder());

                            LANDETROLog.LogInfo("Create directory: {0}", m_exportFolder);
                            Directory.CreateDirectory(m_exportFolder);

                            ReportManager(p, true);
                        }
                    }
                    else
                    {
                        // No folder yet for today, so there is nothing to compare or move, and the
                        // report is built straight away.
                        Directory.CreateDirectory(m_exportFolder);
                        ReportManager(p, true);
                    }
                }

                #endregion

                #region event reports

                // Events branch. It resolves the report definition, the optional target, the date
                // range and the connection id, then calls ReportManager without a configuration
                // check.
                if (m_eventsReport)
                {
                    DisplayProgressInfo(3, 2, 75, Resources.GENERATING_REPORT, Resources.GENERATES_AN_EVENTS_REPORT);
                    // Both identifiers are reset, so the empty-string test below can tell which of
                    // them was given.
                    m_repId = string.Empty;
                    m_repName = string.Empty;
                    // m_exportFolder is cleared so that EventsReportManager can tell whether
                    // /target was given.
                    m_exportFolder = string.Empty;

                    // Only one of /repid and /repname is read. /repid wins when both are present.
                    if (p.HasParameter("repid"))
                    {
                        m_repId = p.FetchParamValue("repid");
                        Console.WriteLine(string.Format("repid = {0}", m_repId));
                    }
                    else if (p.HasParameter("repname"))
                    {
                        m_repName = p.FetchParamValue("repname");
                        Console.WriteLine(string.Format("repname = {0}", m_repName));
                    }

                    // /repid takes priority over /repname. A repid that is not a GUID makes
                    // Guid.Parse throw. When neither is given, the report is opened by an empty
                    // name, and a null result is reported later in EventsReportManager.
                    if (!string.IsNullOrEmpty(m_repId))
                        CurrentReport = ReportHeader.OpenReport(Guid.Parse(m_repId));
                    else
                        CurrentReport = ReportHeader.OpenReport(m_repName);

                    // When /target is given it is used as the output path directly. When it is
                    // not, m_exportFolder stays empty for EventsReportManager to fill in.
                    if (p.HasParameter("target"))
                    {
                        m_exportFolder = p.FetchParamValue("target");
                        Console.WriteLine(string.Format("target = {0}", m_exportFolder));
                    }

                    // /datefrom without /dateto prints the syntax and stops. /dateto on its own is
                    // ignored.
                    if (p.HasParameter("datefrom"))
                    {
                        // A range from the command line replaces any range stored in the report's
                        // generate settings, because the else branch is then skipped.
                        m_dateFrom = p.FetchParamValue("datefrom");
                        Console.WriteLine(string.Format("datefrom = {0}", m_dateFrom));
                        if (p.HasParameter("dateto"))
                        {
                            m_dateTo = p.FetchParamValue("dateto");
                            Console.WriteLine(string.Format("dateto = {0}", m_dateTo));

                            m_hasDateRange = true;
                        }
                        else
                        {
                            Utils.ShowMessage(string.Format(fullCommandSyntax, "", "\n", "\t"));
                            return;
                        }
                    }
                    else if (CurrentReport != null && CurrentReport.GenerateInfo != null)
                    {
                        // The report's own filter supplies the range when no /datefrom was given.
                        // Its first two list values are taken as from and to.
                        FilterLine line = CurrentReport.GenerateInfo.GetFilter();
                        if (line != null)
                        {
                            m_dateFrom = line.ListValue[0];
                            m_dateTo = line.ListValue[1];

                            m_hasDateRange = true;
                        }
                    }

                    // The connection id stays as text here and is parsed as a GUID only in
                    // EventsReportManager.
                    if (p.HasParameter("connid"))
                    {
                        m_dbConnId = p.FetchParamValue("connid");
                        Console.WriteLine(string.Format("connid = {0}", m_dbConnId));
                    }

                    // by sending false, we just want to update report without check for configuration chage, because we are int he event report branch
                    ReportManager(p, false);
                }

                #endregion

                // Final progress step, shown only when no exception reached the catch below.
                DisplayProgressInfo(3, 3, 100, Resources.REPORT_GENERATION_DONE,
                                    Resources.REPORT_HAS_BEEN_GENERATED);
                // The process ends itself here, so nothing after this line runs on success. The
                // catch below only reports the crash; it does not return an error code.
                Process.GetCurrentProcess().Kill();

                #endregion
            }
            catch (Exception ex)
            {
                // Only the message is logged here. ReportManager and EventsReportManager log
                // before rethrowing, and EventsReportManager logs the full exception.
                LANDETROLog.LogError("Unexpected exception: {0}", ex.Message);
                // Marks the run as crashed at step 3 of 3. The method then returns normally
                // instead of killing the process.
                DisplayProgressInfo(3, 3, 100, Resources.REPORT_GENERATION_CRASHED,
                                    Resources.REPORT_HAS_NOT_BEEN_GENERATED);
            }
        }

        /// <summary>
        /// Copies the five values into the shared progressInfo and asks ProgressUtils to show it.
        /// The managers use Utils.DisplayProgressInfo instead, with their own task counts.
        /// </summary>
        public static void DisplayProgressInfo(int totalTasks, int finishedTasks, int progressValue, string operation,
                                               string secondaryOperation)
        {
            progressInfo.TotalTasks = totalTasks;
            progressInfo.FinishedTasks = finishedTasks;
            progressInfo.ProgressValue = progressValue;
            progressInfo.Operation = operation;
            progressInfo.SecondaryOperation = secondaryOperation;

            // The shared instance is handed over on every call, so ProgressUtils always shows the
            // latest values.
            ProgressUtils.ProgressInfo = progressInfo;
            ProgressUtils.DisplayProgress();
        }

        /// <summary>
        /// Chooses the output formats, copies the logo, and reads the license only when
        /// configurationChanged is true. It then sends the work to the manager for each report
        /// type. The format flags are static and only ever set to true, so a second call here keeps
        /// the formats of the first one.
        /// </summary>
        public static void ReportManager(Params p, bool configurationChanged)
        {
            // Failures in format parsing, the logo copy, the licence check or any manager are
            // logged here and passed up to Main.
            try
            {
                // An explicit /format selects exactly one format, because each comparison below
                // checks for a different word.
                if (p.HasParameter("format"))
                {
                    LANDETROLog.LogInfo("has parameter format");
                    #region HTML aand CSV formtats
                    
                    // The value is compared three times against HTML, CSV and PDF after ToUpper,
                    // so "html" and "Html" match as well.
                    m_reportFormat = p.FetchParamValue("format");

                    if (m_reportFormat.ToUpper() == "HTML")
                    {
                        LANDETROLog.LogInfo("Format set to HTML!");
                        Console.WriteLine("Format set to HTML!");
                        m_htmlFormat = true;
                    }

                    if (m_reportFormat.ToUpper() == "CSV")
                    {
                        LANDETROLog.LogInfo("Format set to CSV!");
                        Console.WriteLine("Format set to CSV!");
                        m_csvFormat = true;
                    }

                    if (m_reportFormat.ToUpper() == "PDF")
                    {
                        LANDETROLog.LogInfo("Format set to PDF!");
                        Console.WriteLine("Format set to PDF!");
                        m_pdfFormat = true;
                    }


                    // Any format other than HTML, CSV or PDF prints the syntax and stops before
                    // any report is built.
                    if (!m_htmlFormat && !m_csvFormat && !m_pdfFormat)
                    {
                        LANDETROLog.LogError("Invalid parameter value for /format");
                        Utils.ShowMessage(string.Format(fullCommandSyntax, "Invalid parameter value for /format",
                                                        "\n", "\t"));
                        return;
                    }

                    #endregion    
                }
                else
                {
                    // Without /format, HTML is always on, and the second format depends on the
                    // type. For example, /type:status gives HTML plus CSV, while /type:events
                    // gives HTML plus PDF.
                    m_htmlFormat = true;
                    if (m_eventsReport)
                    {
                        LANDETROLog.LogInfo("Format set to HTML and PDF!");
                        Console.WriteLine("Format set to HTML and PDF!");
                        m_pdfFormat = true;
                    }
                    else
                    {
                        LANDETROLog.LogInfo("Format set to HTML and CSV!");
                        Console.WriteLine("Format set to HTML and CSV!");
                        m_csvFormat = true;
                    }
                }

                // HasSimpleParam tests for a flag with no value, as in "/scheduled".
                if (p.HasSimpleParam("scheduled"))
                {
                    LANDETROLog.LogInfo("is Scheduled");
                    m_isScheduled = true;
                }

                // Setup that only a new build needs. Runs that reopen existing files skip it.
                if (configurationChanged)
                {
                    LANDETROLog.LogInfo("configuration changed");
                    // The logo is copied next to the HTML pages that refer to it. File.Copy does
                    // not overwrite, so this depends on the folder having just been created empty.
                    Directory.CreateDirectory(m_exportFolder);

                    // Only HTML output refers to the logo, so CSV-only and PDF-only runs skip the
                    // copy.
                    if (m_htmlFormat)
                    {
                        LANDETROLog.LogInfo("Copy logo from .\\Data\\Graphics\\logo_reports.png to {0}", m_exportFolder);
                        // The logo comes from Data\Graphics under the program folder and lands in
                        // the export folder root.
                        File.Copy(m_programFolder + @"\Data\Graphics\logo_reports.png",
                                  m_exportFolder + "\\logo_reports.png");
                    }

                    {
                        // m_licenceOk is set only on this path. When the configuration has not
                        // changed, it keeps its default of false; that case only reopens existing
                        // files.
                        Licensing lic = new Licensing();

                        // The licence counts as valid for any key that the validator does not mark
                        // as an evaluation key.
                        LicenseValidator validator = new LicenseValidator(lic.LicenseKey);
                        m_licenceOk = !validator.IsEvaluation;
                    }
                }

                // Logged on every call, including reopen runs where the value is still the default
                // false.
                LANDETROLog.LogInfo("licence Ok: " + m_licenceOk);

                // Only one type flag is set in a run, so at most one of the three managers below
                // runs.
                if (m_statusReport)
                {
                    StatusReportManager(p);
                }
                    
                if (m_configurationReport)
                {
                    ConfigurationReportManager(p, configurationChanged);
                }

                if (m_eventsReport)
                {
                    LANDETROLog.LogInfo("EventsReportManager starting");
                    EventsReportManager();
                    LANDETROLog.LogInfo("EventsReportManager ended");
                }
            }
            catch (Exception ex)
            {
                // The exception is logged by message here, and Main logs its message once more.
                LANDETROLog.LogError("Unexpected exception: {0}", ex.Message);
                // Rethrowing with "throw ex" resets the stack trace. Main's handler logs only the
                // message.
                throw ex;
            }
        }

        /// <summary>
        /// Builds the events report. It checks the definition, works out the output path and the
        /// restrictions, writes the HTML, and for PDF runs converts it and may e-mail it.
        /// </summary>
        private static void EventsReportManager()
        {
            try
            {
                // A failed lookup by id or name leaves CurrentReport null. That case is reported
                // and nothing is written.
                if (CurrentReport == null)
                {
                    LANDETROLog.LogError(Resources.INVALID_REPORT_INFO);
                    Console.WriteLine(Resources.INVALID_REPORT_INFO);
                    return;
                }
                Console.WriteLine(Resources.REPORT_HAS_BEEN_VALIDATED);

                // With no /target, the output path comes from the report itself. This value is
                // then used as the HTML file path, not as a folder, and the PDF path is made from
                // it by replacing ".html".
                if (string.IsNullOrEmpty(m_exportFolder))
                    m_exportFolder = ReportUtils.GetNewGeneratedFilePath(CurrentReport);

                Console.WriteLine(Resources.GENERATING_THE_HTML_REPORT);
                // Stays null when there is no range. The same list is added to the restrictions
                // and also passed to GenerateHTMLReport.
                List<FilterLine> dateRangeFilter = null;

                List<FilterLine> restrictions;
                // Only a range that was set in Main changes the report's restrictions. Without
                // one, the stored restrictions are used as they are.
                if (m_hasDateRange)
                {
                    LANDETROLog.LogError("has date range");
                    dateRangeFilter = GetDateRangeFilter(m_dateFrom, m_dateTo);
                    if (CurrentReport.Restrictions == null)
                        restrictions = new List<FilterLine>(4);
                    else
                    {
                        // Copies the list before adding the date lines, so the stored restriction
                        // list is only replaced at the end and is not grown while it is being
                        // read.
                        restrictions = new List<FilterLine>(CurrentReport.Restrictions);
                        if (restrictions.Count > 0)
                        {
                            // The existing restrictions get one extra bracket pair, so they are
                            // grouped before being joined to the date lines. For example,
                            // restrictions "A OR B" become "(A OR B) AND" followed by the date
                            // lines. The new list holds the same FilterLine objects, so these
                            // counts change on the stored lines themselves.
                            restrictions[0].OpenedBracketsCount++;
                            restrictions[restrictions.Count - 1].ClosedBracketsCount++;
                            // Whatever link the last restriction had, it is replaced with And, so
                            // the date range always narrows the existing filter.
                            restrictions[restrictions.Count - 1].LineLinkOperator = LineLinkOperator.And;
                        }
                    }
                    // The four date lines go after the wrapped restrictions, or make up the whole
                    // list when the report had none.
                    restrictions.AddRange(dateRangeFilter);

                    // A fresh list is stored, so the report no longer refers to the working list.
                    CurrentReport.Restrictions = new List<FilterLine>(restrictions);
                }
                // The restrictions are logged after the date lines are merged in, so the log shows
                // the filter the report will actually use.
                LogRestrictions(CurrentReport.Restrictions);

                // An empty or missing /connid gives null. Any other value must be a valid GUID, or
                // Guid.Parse throws and the run stops in Main's handler.
                Guid? dbConnGuid = !string.IsNullOrEmpty(m_dbConnId) ? Guid.Parse(m_dbConnId) : (Guid?) null;

                // m_dateFrom is non-null whenever a range came from /datefrom or from the report's
                // stored filter.
                if (m_dateFrom != null)
                {
                    // DateRangeLabel is used as a format string with {0} = from and {1} = to.
                    // After this call it holds the filled text, so a second call in the same
                    // process would find no placeholders left.
                    EventsReport.DateRangeLabel = string.Format(EventsReport.DateRangeLabel, m_dateFrom, m_dateTo);
                    LANDETROLog.LogInfo("Date range label: " + EventsReport.DateRangeLabel);
                }

                // m_exportFolder is passed as the output path. It returns false when the HTML
                // could not be written.
                bool generateSuccess = EventsReport.GenerateHTMLReport(CurrentReport, m_exportFolder, dbConnGuid,
                                                                       dateRangeFilter);
                LANDETROLog.LogInfo("Generate HTML Report - ended");

                // When the HTML step fails, no PDF is made and no mail is sent, because the PDF is
                // converted from the HTML file.
                if (!generateSuccess)
                {
                    LANDETROLog.LogInfo("html no succeeded");
                    return;
                }

                LANDETROLog.LogInfo("is pdf ?");
                // PDF output is converted from the HTML file just written, so it needs the ".html"
                // path worked out above.
                if (m_pdfFormat)
                {
                    LANDETROLog.LogInfo("yes it is pdf fromat");
                    // Only the ".html" text in the path is swapped. A path without it makes the
                    // PDF target the same as the HTML file.
                    string targetPath = m_exportFolder.Replace(".html", ".pdf");
                    Console.WriteLine(string.Format(Resources.PDF_TARGET_PATH_IS, targetPath));
                    LANDETROLog.LogInfo("target path is: " + targetPath);
                    DisplayProgressInfo(3, 2, 85, Resources.GENERATING_REPORT, Resources.CONVERTS_THE_HTML_TO_PDF);

                    Console.WriteLine(Resources.GENERATING_THE_PDF_REPORT);
                    LANDETROLog.LogInfo("generating the pdf report");
                    // Reads the HTML file at m_exportFolder and writes the PDF at targetPath.
                    PDFConverterUtils.SimpleConvert(m_exportFolder, targetPath);
                    LANDETROLog.LogInfo("pdf generated");

                    LANDETROLog.LogInfo("is scheduled?");
                    // E-mail goes out only for scheduled PDF runs whose report has a schedule with
                    // SendByEmail set. The PDF is attached, so no mail is sent when /format
                    // selects HTML only.
                    if (m_isScheduled)
                    {
                        LANDETROLog.LogInfo("yes is scheduled?");
                        LANDETROLog.LogInfo("new alert plugin");
                        // A new alerter is made for each scheduled PDF run and is initialised and
                        // uninitialised within this block.
                        AlerterPlugin alerter = new AlerterPlugin();
                        LANDETROLog.LogInfo("Initialize new alert plugin");
                        // The alerter is started before the e-mail check and stopped after it,
                        // whether or not a mail is sent.
                        alerter.Initialize(null);

                        // These checks only log. The condition below repeats them before any mail
                        // is sent.
                        if (CurrentReport == null)
                            LANDETROLog.LogInfo("CurrentReport is null");
                        else if (CurrentReport.ScheduleInfo == null)
                            LANDETROLog.LogInfo("CurrentReport.ScheduleInfo is null");

                        if (CurrentReport != null 
                            && CurrentReport.ScheduleInfo != null && CurrentReport.ScheduleInfo.SendByEmail)
                        {
                            LANDETROLog.LogInfo("is send by email");
                            SendEmailAlert alert = new SendEmailAlert();
                            LANDETROLog.LogInfo("adding email groups");
                            // Recipients are the group ids and user ids stored in the report's
                            // schedule settings.
                            alert.GroupsIds.AddRange(CurrentReport.ScheduleInfo.EmailGroups);
                            LANDETROLog.LogInfo("adding email EmailUsers");
                            alert.UsersIds.AddRange(CurrentReport.ScheduleInfo.EmailUsers);
                            LANDETROLog.LogInfo("setting message subject");
                            alert.MessageSubject = string.Format(Resources.REPORT_X_GENERATED_AT_Y, CurrentReport.Name, DateTime.Now);
                            LANDETROLog.LogInfo("setting messag boddy");
                            alert.MessageBody = string.Format(Resources.REPORT_IS_ATTACHED);
                            alert.SendHtmlEmail = true;
                            LANDETROLog.LogInfo("Attaching the file");
                            // The PDF path is attached, so the mail is sent only after the
                            // conversion above has run.
                            alert.FilesToAttach.Add(targetPath);
                            LANDETROLog.LogInfo("processing data");
                            // Hands the e-mail request to the alerter under the name
                            // "SendEmailAlert".
                            alerter.ProcessData("SendEmailAlert", alert, false, "reporter", false);
                        }

                        LANDETROLog.LogInfo("alerter.UnInitialize");
                        // Uninitialisation runs whether or not a mail was sent. An exception
                        // thrown before it skips it and goes to the catch below.
                        alerter.UnInitialize(null);

                        LANDETROLog.LogInfo("is scheduled ended");
                    }

                    LANDETROLog.LogInfo("is pdsf fromat ended");

                }
            }
            catch (Exception ex)
            {
                // The full exception is logged here before it is rethrown to ReportManager.
                LANDETROLog.LogException(ex);
                throw ex;
            }
        }

        /// <summary>
        /// Writes one display line per restriction into a single log entry. A null list writes
        /// nothing.
        /// </summary>
        private static void LogRestrictions(List<FilterLine> list)
        {
            if (list == null) return;
            var sb = new StringBuilder();
            foreach (FilterLine fl in list)
            {

                // Each FilterLine gives its own display text, appended on its own line.
                sb.AppendLine(fl.GetDisplayValue(false));
            }

            // Written through LogError whatever the content, so the merged filter shows up in the
            // error log.
            LANDETROLog.LogError("Restrictions: " + sb);
        }

        /// <summary>
        /// Builds the date filter as four lines in two bracketed groups: (date = from OR date &gt;=
        /// from) AND (date &lt; to OR date = to). Example: from "2024-01-01", to "2024-01-31" keeps
        /// events on both end days and every day in between. The link operators and bracket counts
        /// only make sense together, so change them as a set.
        /// </summary>
        private static List<FilterLine> GetDateRangeFilter(string dateFrom, string dateTo)
        {
            // All four lines filter the same field, "date", as a Date value against the from and
            // to text.
            string fieldName = "date";
            var dateRestrictions = new List<FilterLine>(4);
            var line = new FilterLine
                           {
                               OpenedBracketsCount = 1,
                               FieldName = fieldName,
                               FieldOperator = FieldOperator.Equal,
                               FieldType = FieldType.Date,
                               StringValue = dateFrom,
                               LineLinkOperator = LineLinkOperator.Or
                           };

            dateRestrictions.Add(line);

            line = new FilterLine
                       {
                           OpenedBracketsCount = 1,
                           FieldName = fieldName,
                           FieldOperator = FieldOperator.GreaterOrEqual,
                           FieldType = FieldType.Date,
                           StringValue = dateFrom,
                           LineLinkOperator = LineLinkOperator.And
                       };

            dateRestrictions.Add(line);

            line = new FilterLine
                       {
                           FieldName = fieldName,
                           FieldOperator = FieldOperator.Smaller,
                           FieldType = FieldType.Date,
                           StringValue = dateTo,
                           LineLinkOperator = LineLinkOperator.Or,
                           ClosedBracketsCount = 1
                       };

            dateRestrictions.Add(line);

            line = new FilterLine
                       {
                           FieldName = fieldName,
                           FieldOperator = FieldOperator.Equal,
                           FieldType = FieldType.Date,
                           StringValue = dateTo,
                           LineLinkOperator = LineLinkOperator.And,
                           ClosedBracketsCount = 1
                       };

            dateRestrictions.Add(line);

            return dateRestrictions;
        }

        /// <summary>
        /// /period must be "current", "all time" or a date that DateTime.TryParse accepts.
        /// Otherwise the syntax is printed and nothing is built. The period defaults to the current
        /// UTC time, which sets the date in the file name.
        /// </summary>
        private static void StatusReportManager(Params p)
        {
            // Progress for status reports runs on a five-step scale: step 0 here, then steps 1, 2
            // and 5 further down.
            Utils.DisplayProgressInfo(5, 0, 0, Resources.GENERATE_STATUS_REPORT, "");
            string statsFile;
            string period = string.Empty;
            // "current" and "all time" keep this default. So do the file name dates of those runs,
            // which use today's UTC date.
            m_statsPeriod = DateTime.UtcNow;

            // /period is required. Without it, the syntax is shown and no status data is read.
            if (p.HasParameter("period"))
            {
                period = p.FetchParamValue("period");
                LANDETROLog.LogInfo(Resources.GENERATE_STATUS_REPORT_FOR_PERIOD, period);
                // The two keywords are compared in lower case, so "ALL TIME" and "Current" are
                // accepted too.
                if (!(period.ToLowerInvariant() == "current" || period.ToLowerInvariant() == "all time"))
                {
                    DateTime dt;
                    // DateTime.TryParse uses the current culture's date formats, so which dates
                    // are accepted depends on the machine.
                    if (DateTime.TryParse(period, out dt))
                    {
                        m_statsPeriod = dt;
                    }
                    else
                    {
                        LANDETROLog.LogError(string.Format(Resources.INVALID_PARAMETER_VALUE_FOR_PARAM, "period"));
                        Utils.ShowMessage(string.Format(fullCommandSyntax,
                                                        string.Format(Resources.INVALID_PARAMETER_VALUE_FOR_PARAM,
                                                                      "period"), "\n", "\t"));
                        return;
                    }
                }
            }
            else
            {
                LANDETROLog.LogError(string.Format(Resources.MISSING_PARAMETER_X, "period"));
                Utils.ShowMessage(string.Format(fullCommandSyntax,
                                                string.Format(Resources.MISSING_PARAMETER_X, "period"),
                                                "\n", "\t"));
                return;
            }

            // StatusReport reads these static fields while it builds, so they are set here after
            // the period is known and before any Generate call.
            StatusReport.m_exportFolder = m_exportFolder;
            StatusReport.m_licenceOk = m_licenceOk;
            StatusReport.m_statsPeriod = m_statsPeriod;

            // /subtype picks between MESSAGES and STATS. Without it, only the missing-parameter
            // message is shown.
            if (p.HasParameter("subtype"))
            {
                m_statsSubType = p.FetchParamValue("subtype");
                LANDETROLog.LogInfo(Resources.STATUS_REPORT_SUBTYPE_IS, m_statsSubType);
                Console.WriteLine(Resources.STATUS_REPORT_SUBTYPE_IS, m_statsSubType);
                // File name pattern: "<subtype>-<yyyy-MM-dd>", for example "MESSAGES-2024-05-17".
                // For "all time" STATS it is replaced below with "<subtype>-AllTime".
                statsFile = m_statsSubType + "-" + m_statsPeriod.ToString("yyyy-MM-dd");
                LANDETROLog.LogInfo(Resources.MESSAGES_STATUS_REPORT_FILE_IS, statsFile);

                #region STATS MESSAGES

                // MESSAGES subtype: reads one message list and writes it in each selected format,
                // under the same statsFile name.
                if (m_statsSubType.ToUpper() == "MESSAGES")
                {
                    Utils.DisplayProgressInfo(5, 1, 20, Resources.GET_MESSAGES, "");
                    List<MonitorData.Message> messages;
                    // "current" reads the current message store. Any other period, including "all
                    // time", filters messages by the period date.
                    if (period.ToLowerInvariant() == "current")
                    {
                        Console.WriteLine(Resources.GET_ALL_CURRENT_MESSAGES);
                        LANDETROLog.LogInfo("Messages stats report period is set to current - DeseralizeMessages()");
                        // "current" reads the message store as a whole, without a date.
                        messages = m_statsMgr.DeseralizeMessages();
                    }
                    else
                    {
                        Console.WriteLine(Resources.GET_ALL_MESSAGES_FOR_PERIOD, m_statsPeriod.ToString(FormatUtils.DateFormatShort));
                        LANDETROLog.LogInfo(Resources.GET_ALL_MESSAGES_FOR_PERIOD, m_statsPeriod.ToString(FormatUtils.DateFormatShort));
                        // Any other period, "all time" included, gets the messages of the
                        // m_statsPeriod date.
                        messages = m_statsMgr.GetMessagesByDate(m_statsPeriod);
                    }

                    if (m_htmlFormat)
                    {
                        Utils.DisplayProgressInfo(5, 2, 40, string.Format(Resources.GENERATING_PARAM_REPORT, "Operational History"), "");
                        Console.WriteLine(string.Format(Resources.GENERATING_PARAM_X_REPORT_FOR_DATE, "Operational History", "HTML", m_statsPeriod.ToString(FormatUtils.DateFormatShort)));
                        LANDETROLog.LogInfo(string.Format(Resources.GENERATING_PARAM_X_REPORT_FOR_DATE, "Operational History", "HTML", m_statsPeriod.ToString(FormatUtils.DateFormatShort)));
                        
                        // HTML and CSV each get their own Generate call with the same message list
                        // and file name. Only the extension differs.
                        StatusReport.GenerateMessageStatsReport(messages, statsFile);
                    }

                    if (m_csvFormat)
                    {
                        Utils.DisplayProgressInfo(5, 2, 40, string.Format(Resources.GENERATING_PARAM_REPORT, "Operational History"), "");
                        Console.WriteLine(string.Format(Resources.GENERATING_PARAM_X_REPORT_FOR_DATE, "Operational History", "CSV", m_statsPeriod.ToString(FormatUtils.DateFormatShort)));
                        LANDETROLog.LogInfo(string.Format(Resources.GENERATING_PARAM_X_REPORT_FOR_DATE, "Operational History", "CSV", m_statsPeriod.ToString(FormatUtils.DateFormatShort)));
                        
                        // CSV is written from the same message list as the HTML above.
                        StatusReport.GenerateCSVMessageReport(messages, statsFile);
                    }
                }

                #endregion

                #region MACHINE STATS

                // STATS subtype: reads machine statistics and writes an activity overview,
                // optionally narrowed by /options.
                if (m_statsSubType.ToUpper() == "STATS")
                {
                    // When /options is given, its text must contain one of the two phrases. For
                    // example, "Only With Issues" passes.
                    if (p.HasParameter("options"))
                    {
                        m_statsOptions = p.FetchParamValue("options");
                        LANDETROLog.LogInfo("STATS report option is: {0}", m_statsOptions);

                        // Options are matched as substrings without regard to case. Leaving out
                        // /options is allowed, and the null value is passed on to StatusReport.
                        if (!(m_statsOptions.ToLowerInvariant().Contains("error messages") || m_statsOptions.ToLowerInvariant().Contains("only with issues")))
                        {
                            LANDETROLog.LogError(string.Format(Resources.INVALID_PARAMETER_VALUE_FOR_PARAM, "options"));
                            Utils.ShowMessage(string.Format(fullCommandSyntax,
                                                            string.Format(Resources.INVALID_PARAMETER_VALUE_FOR_PARAM,
                                                                          "options"), "\n", "\t"));
                            return;
                        }
                    }

                    // Set even when /options is absent, in which case StatusReport receives null.
                    StatusReport.m_statsOptions = m_statsOptions;
                    
                    List<MonitorData.MachineStats> machines;
                    // "all time" reads all stored log statistics and names the file
                    // "<subtype>-AllTime". Every other period, "current" included, reads the
                    // statistics of the m_statsPeriod date.
                    if (period.ToLowerInvariant() == "all time")
                    {
                        LANDETROLog.LogInfo("Get machine stats for period: all time ");
                        machines = m_statsMgr.DeseralizeLogStats();
                        
                        statsFile = m_statsSubType + "-AllTime";
                        LANDETROLog.LogInfo("Activity overview stats report file is: {0}", statsFile);
                    }
                    else
                    {
                        Utils.DisplayProgressInfo(5, 1, 20, Resources.GET_MACHINE_STATS, "");
                        LANDETROLog.LogInfo("Get machine stats for period: {0}", m_statsPeriod.ToString("yyyy-MM-dd"));
                        // Statistics for the single date in m_statsPeriod, which is today in UTC
                        // for "current".
                        machines = m_statsMgr.GetMachineStatsByDate(m_statsPeriod);
                    }

                    if (m_htmlFormat)
                    {
                        Utils.DisplayProgressInfo(5, 2, 40, string.Format(Resources.GENERATING_PARAM_REPORT, "Activity Overview"), "");
                        Console.WriteLine(string.Format(Resources.GENERATING_PARAM_X_REPORT_FOR_DATE, "Activity Overview", "HTML", m_statsPeriod.ToString(FormatUtils.DateFormatShort)));
                        LANDETROLog.LogInfo(string.Format(Resources.GENERATING_PARAM_X_REPORT_FOR_DATE, "Activity Overview", "HTML", m_statsPeriod.ToString(FormatUtils.DateFormatShort)));

                        // The last argument tells the report whether /options was given on the
                        // command line.
                        StatusReport.GenerateActivityStatsReport(machines, statsFile, p.HasParameter("options"));
                    }

                    if (m_csvFormat)
                    {
                        Utils.DisplayProgressInfo(5, 2, 40, string.Format(Resources.GENERATING_PARAM_REPORT, "Activity Overview"), "");
                        Console.WriteLine(string.Format(Resources.GENERATING_PARAM_X_REPORT_FOR_DATE, "Activity Overview", "CSV", m_statsPeriod.ToString(FormatUtils.DateFormatShort)));
                        LANDETROLog.LogInfo(string.Format(Resources.GENERATING_PARAM_X_REPORT_FOR_DATE, "Activity Overview", "CSV", m_statsPeriod.ToString(FormatUtils.DateFormatShort)));

                        StatusReport.GenerateCSVActivityStatsReport(machines, statsFile, p.HasParameter("options"));
                    }
                }

                #endregion

                // An unknown subtype is reported here, but the open steps below still run with the
                // MESSAGES-style file name, which was never written.
                if (m_statsSubType.ToUpper() != "MESSAGES" && m_statsSubType.ToUpper() != "STATS")
                {
                    LANDETROLog.LogError(string.Format(Resources.INVALID_PARAMETER_VALUE_FOR_PARAM, "subtype"));
                    Utils.ShowMessage(string.Format(fullCommandSyntax,
                                                    string.Format(Resources.INVALID_PARAMETER_VALUE_FOR_PARAM,
                                                                  "subtype"), "\n", "\t"));
                }

                // Opens the file written above from the export folder, by the statsFile name plus
                // ".html".
                if (m_htmlFormat)
                {
                    Utils.DisplayProgressInfo(5, 5, 100, string.Format(Resources.OPEN_REPORT_X, statsFile, "html"), "");
                    Console.WriteLine(string.Format(Resources.OPEN_T_REPORT_X, "HTML", statsFile, "html"));
                    LANDETROLog.LogInfo(string.Format(Resources.OPEN_T_REPORT_X, "HTML", statsFile, "html"));
                    Utils.OpenFile("IExplore.exe", m_exportFolder + "\\" + statsFile + ".html");
                }

                if (m_csvFormat)
                {
                    Utils.DisplayProgressInfo(5, 5, 100, string.Format(Resources.OPEN_REPORT_X, statsFile, "csv"), "");
                    Console.WriteLine(string.Format(Resources.OPEN_T_REPORT_X, "CSV", statsFile, "csv"));
                    LANDETROLog.LogInfo(string.Format(Resources.OPEN_T_REPORT_X, "CSV", statsFile, "csv"));
                    // The CSV file is opened in a text editor, after the HTML one when both
                    // formats are on.
                    Utils.OpenFile("notepad.exe", m_exportFolder + "\\" + statsFile + ".csv");
                }
            }
            else
            {
                // A missing /subtype only shows the syntax. Nothing is written or opened.
                LANDETROLog.LogError(string.Format(Resources.MISSING_PARAMETER_X, "subtype"));
                Utils.ShowMessage(string.Format(fullCommandSyntax,
                                                string.Format(Resources.MISSING_PARAMETER_X, "subtype"),
                                                "\n", "\t"));
            }
        }

        /// <summary>
        /// Handles three mutually exclusive targets: /source (one computer), /group, or all
        /// computers. When the configuration has not changed, an existing file is opened. A missing
        /// file makes the folder move aside, and ReportManager rebuilds it with
        /// configurationChanged set to true, which re-enters this method.
        /// </summary>
        private static void ConfigurationReportManager(Params p, bool configurationChanged)
        {
            // ConfigurationReport reads these static fields during its builds, so they are copied
            // before any Generate or Export call.
            ConfigurationReport.m_exportFolder = m_exportFolder;
            ConfigurationReport.m_programFolder = m_programFolder;
            ConfigurationReport.m_licenceOk = m_licenceOk;
            // Stays empty on the reopen paths, and on build paths it is filled from the computers
            // manager.
            List<ComputerInfo> computers = new List<ComputerInfo>();
            string reportName;

            // /source is one computer, identified by its name as typed.
            if (p.HasParameter("source"))
            {
                ComputerInfo computerInfo = new ComputerInfo();
                m_computerName = p.FetchParamValue("source");
                // Name of the CSV report for this computer. The HTML file uses "<name>-Rules.html"
                // instead.
                reportName = "Computer_" + m_computerName;
                // Reopen path: open the files for today if they exist, or set the folder aside and
                // rebuild through ReportManager.
                if (!configurationChanged)
                {
                    #region configuration has not changed

                    if (m_htmlFormat)
                    {
                        // The HTML file for a single computer is named "<name>-Rules.html", not
                        // after reportName. The CSV is named "Computer_<name>.csv".
                        if (File.Exists(m_exportFolder + "\\" + m_computerName + "-Rules.html"))
                        {
                            Console.WriteLine(Resources.CONFIGURATION_HAS_NOT_CHANGED);
                            Console.WriteLine(string.Format(Resources.OPEN_REPORT_X, reportName, "html"));
                            Utils.DisplayProgressInfo(1, 1, 100, string.Format(Resources.OPEN_REPORT_X, m_computerName + "-Rules", "html"), "");
                            Utils.OpenFile("IExplore.exe",
                                          m_exportFolder + "\\" + m_computerName + "-Rules.html");
                            // Returning here also skips the CSV check and any /group handling.
                            return;
                        }
                        else
                        {
                            // The nested ReportManager call builds again with configurationChanged
                            // true. When it returns, this method carries on to the CSV check
                            // below.
                            Directory.Move(m_exportFolder, GenerateBackupFolder());
                            Directory.CreateDirectory(m_exportFolder);
                            ReportManager(p, true);
                        }
                    }

                    if (m_csvFormat)
                    {
                        // The CSV file name follows reportName, so it keeps the spelling of the
                        // /source text.
                        if (File.Exists(m_exportFolder + "\\" + reportName + ".csv"))
                        {
                            Utils.OpenFile("notepad.exe", m_exportFolder + "\\" + reportName + ".csv");
                        }
                        else
                        {
                            Directory.Move(m_exportFolder, GenerateBackupFolder());
                            Directory.CreateDirectory(m_exportFolder);
                            ReportManager(p, true);
                        }
                    }

                    #endregion
                }
                else
                {
                    // Build path: looks up the computer in the full list and writes the requested
                    // formats.
                    Utils.DisplayProgressInfo(3, 1, 10, Resources.GET_COMPUTER, string.Format(Resources.GET_INFORMATION_FOR_COMPUTER, m_computerName));
                    // The whole computer list is fetched and filtered here by name.
                    computers = m_computersMgr.GetAllComputers();

                    // The last computer whose name matches, ignoring case, is used. With no match,
                    // an empty ComputerInfo is passed to the report.
                    foreach (ComputerInfo computer in computers)
                        if (computer.Name.ToLowerInvariant() == m_computerName.ToLowerInvariant())
                            computerInfo = computer;
                    
                    if (m_htmlFormat)
                    {
                        Utils.DisplayProgressInfo(3, 2, 40, Resources.GENERATE_REPORT, "");
                        // ConfigurationReport writes "<name>-Rules.html" into the export folder,
                        // which is then opened.
                        ConfigurationReport.GenerateComputerReport(m_exportFolder, computerInfo);
                        
                        Utils.DisplayProgressInfo(3, 3, 100, string.Format(Resources.OPEN_REPORT_X, m_computerName + "-Rules", "html"), "");
                        Utils.OpenFile("IExplore.exe",
                                  m_exportFolder + "\\" + m_computerName + "-Rules.html");
                    }

                    if (m_csvFormat)
                    {
                        // The list is cut down to the one matched computer for the CSV export.
                        computers.Clear();
                        computers.Add(computerInfo);
                        // reportName is rebuilt from the matched computer's Name rather than the
                        // /source text. For example, /source:pc1 matching "PC1" gives
                        // "Computer_PC1".
                        reportName = "Computer_" + computerInfo.Name;
                        ConfigurationReport.ExportConfigurationReportToCSV(computers, reportName);
                        Utils.OpenFile("notepad.exe", m_exportFolder + "\\" + reportName + ".csv");
                    }

                    // LastReport is saved in UTC after a build, so the next run on the same day
                    // compares against this time.
                    reportInfo.LastReport = DateTime.UtcNow;
                    // Writes ReportInfo.xml, whose LastReport Main compares with the configuration
                    // change times on the next run that day.
                    Utils.SaveReportInfo(reportInfo, m_reportInfoFile);
                }
            }

            // /group is tested separately rather than as the else of /source, so a run with both
            // options goes through both blocks.
            if (p.HasParameter("group"))
            {
                m_groupName = p.FetchParamValue("group");
                reportName = "ComputerGroup_" + m_groupName;
                // Reopen path for a group: the same pattern of opening or rebuilding, using the
                // "ComputerGroup_<name>" files.
                if (!configurationChanged)
                {
                    #region configuration has not changed

                    if (m_htmlFormat)
                    {
                        // The HTML check comes first. When the file exists, it is opened and the
                        // method returns without looking at the CSV.
                        if (File.Exists(m_exportFolder + "\\" + reportName + ".html"))
                        {
                            Console.WriteLine(Resources.CONFIGURATION_HAS_NOT_CHANGED);
                            Console.WriteLine(string.Format(Resources.OPEN_REPORT_X, reportName, "html"));
                            Utils.DisplayProgressInfo(1, 1, 100, string.Format(Resources.OPEN_REPORT_X, reportName, "html"), "");
                            Utils.OpenFile("IExplore.exe",
                                          m_exportFolder + "\\" + reportName + ".html");
                            return;
                        }
                        else
                        {
                            Directory.Move(m_exportFolder, GenerateBackupFolder());
                            Directory.CreateDirectory(m_exportFolder);
                            ReportManager(p, true);
                        }
                    }

                    if (m_csvFormat)
                    {
                        if (File.Exists(m_exportFolder + "\\" + reportName + ".csv"))
                        {
                            Utils.OpenFile("notepad.exe", m_exportFolder + "\\" + reportName + ".csv");
                        }
                        else
                        {
                            Directory.Move(m_exportFolder, GenerateBackupFolder());
                            Directory.CreateDirectory(m_exportFolder);
                            ReportManager(p, true);
                        }
                    }

                    #endregion
                }
                else
                {
                    // A group name that is not found leaves m_groupInfo null. Only a console
                    // message follows, and ReportInfo.xml is not written.
                    m_groupInfo = m_computersMgr.GetGroupByName(m_groupName);
                    if (m_groupInfo != null)
                    {
                        Utils.DisplayProgressInfo(8, 1, 0, Resources.GET_COMPUTERS, string.Format(Resources.GET_ALL_COMPUTERS_IN_GROUP, m_groupInfo.Name));
                        Console.WriteLine(string.Format(Resources.GET_ALL_COMPUTERS_IN_GROUP, m_groupInfo.Name));

                        // With an empty group, the rule-set export is skipped but an HTML page is
                        // still made.
                        computers = ConfigurationReport.GetComputersInGroup(m_groupInfo);

                        if (m_htmlFormat)
                        {
                            // Rule sets are exported only when the group has at least one
                            // computer.
                            if (computers.Count != 0)
                            {
                                Utils.DisplayProgressInfo(8, 2, 5, Resources.EXPORT_RULE_SETS, "");
                                ConfigurationReport.ExportProfiles();
                            }

                            Utils.DisplayProgressInfo(8, 7, 70, Resources.GENERATE_COMPUTERS_REPORT, "");
                            // Writes "<reportName>.html" into the export folder, which is then
                            // opened.
                            ConfigurationReport.GenerateComputersReport(computers, reportName);
                            Utils.DisplayProgressInfo(8, 8, 100, string.Format(Resources.OPEN_REPORT_X, "computerGroup_" + m_groupName, "html"), "");
                            Utils.OpenFile("IExplore.exe",
                                          m_exportFolder + "\\" + reportName + ".html");
                        }

                        if (m_csvFormat)
                        {
                            Console.WriteLine(string.Format(Resources.GENERATING_T_REPORT_FOR_GROUP_X, "CSV", m_groupName));
                            ConfigurationReport.ExportConfigurationReportToCSV(computers, reportName);
                            Utils.OpenFile("notepad.exe", m_exportFolder + "\\" + reportName + ".csv");
                        }

                        // The save happens only after a successful group lookup, after both
                        // formats are written.
                        reportInfo.LastReport = DateTime.UtcNow;
                        Utils.SaveReportInfo(reportInfo, m_reportInfoFile);
                    }
                    else
                    {
                        Console.WriteLine(string.Format(Resources.NO_INFORMATION_WAS_FOUND_FOR_GROUP_X, m_groupName));
                    }
                }
            }

            // With neither /group nor /source, every computer is reported under the name
            // "computers".
            if (!(p.HasParameter("group") || p.HasParameter("source")))
            {
                // Fixed name, so today's folder holds at most one all-computers report per format.
                reportName = "computers";
                if (!configurationChanged)
                {
                    #region configuration has not changed

                    if (m_htmlFormat)
                    {
                        // When the HTML file exists, it is opened and the method returns, skipping
                        // the CSV check.
                        if (File.Exists(m_exportFolder + "\\" + reportName + ".html"))
                        {
                            Console.WriteLine(Resources.CONFIGURATION_HAS_NOT_CHANGED);
                            Console.WriteLine(string.Format(Resources.OPEN_REPORT_X, reportName, "html"));
                            Utils.DisplayProgressInfo(1, 1, 100, string.Format(Resources.OPEN_REPORT_X, reportName, "html"), "");
                            Utils.OpenFile("IExplore.exe",
                                          m_exportFolder + "\\" + reportName + ".html");
                            return;
                        }
                        else
                        {
                            Directory.Move(m_exportFolder, GenerateBackupFolder());
                            Directory.CreateDirectory(m_exportFolder);
                            ReportManager(p, true);
                        }
                    }

                    if (m_csvFormat)
                    {
                        if (File.Exists(m_exportFolder + "\\" + reportName + ".csv"))
                        {
                            Utils.OpenFile("notepad.exe", m_exportFolder + "\\" + reportName + ".csv");
                        }
                        else
                        {
                            Directory.Move(m_exportFolder, GenerateBackupFolder());
                            Directory.CreateDirectory(m_exportFolder);
                            ReportManager(p, true);
                        }
                    }

                    #endregion
                }
                else
                {
                    Utils.DisplayProgressInfo(8, 1, 0, Resources.GET_COMPUTERS, Resources.GET_ALL_EVENT_SOURCES);
                    // All computers, as the computers manager returns them, go into both the HTML
                    // and the CSV report.
                    computers = m_computersMgr.GetAllComputers();
                    if (m_htmlFormat)
                    {
                        if (computers.Count != 0)
                        {
                            Utils.DisplayProgressInfo(8, 2, 5, Resources.EXPORT_RULE_SETS, "");
                            ConfigurationReport.ExportProfiles();
                        }

                        Utils.DisplayProgressInfo(8, 7, 60, Resources.GENERATE_COMPUTERS_REPORT, "");
                        ConfigurationReport.GenerateComputersReport(computers, reportName);
                        Utils.DisplayProgressInfo(8, 8, 100, string.Format(Resources.OPEN_REPORT_X, "computers", "html"), "");
                        // The path is spelled out, but it matches reportName plus ".html".
                        Utils.OpenFile("IExplore.exe", m_exportFolder + "\\" + "computers.html");
                    }

                    if (m_csvFormat)
                    {
                        Console.WriteLine(string.Format(Resources.GENERATING_PARAM_REPORT_FOR_ALL_COMPUTERS, "CSV"));
                        ConfigurationReport.ExportConfigurationReportToCSV(computers, reportName);
                        Utils.OpenFile("notepad.exe", m_exportFolder + "\\" + reportName + ".csv");
                    }

                    // Records the build time in UTC and saves it to ReportInfo.xml for the next
                    // same-day comparison.
                    reportInfo.LastReport = DateTime.UtcNow;
                    Utils.SaveReportInfo(reportInfo, m_reportInfoFile);
                }
            }
        }

        /// <summary>
        /// A GUID suffix gives a new backup name for every move, so repeated runs on the same day
        /// do not clash. Example: "Reports 2024-05-17_old_&lt;guid&gt;".
        /// </summary>
        private static string GenerateBackupFolder()
        {
            // Adds "_old_" and a new GUID to the current export folder path, so the backup lands
            // next to the dated folder under the same base folder.
            return m_exportFolder + "_old_" + Guid.NewGuid();
        }

        #endregion
    }
}
