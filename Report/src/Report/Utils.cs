/*
 * Shared helpers for the report tool: progress display, opening a finished report, console
 * messages, cleaning path separators out of strings, the CSS embedded in every HTML report, and
 * XML save and load of report settings. DisplayProgressInfo reuses one static ProgressInfo object,
 * so each call overwrites the previous values before showing them. SaveReportInfo and
 * LoadReportInfo catch and log every exception instead of passing it on, so callers must not rely
 * on an exception to detect failure.
 */
#region Using Directives
using System;


using System.Diagnostics;
using System.IO;
using System.Windows.Forms;



#endregion

namespace Report
{
    public class Utils
    {
        /// <summary>
        /// A single instance, mutated on every call rather than recreated.
        /// </summary>
        private static CmdLineCommon.ProgressInfo progressInfo = new CmdLineCommon.ProgressInfo();
        
        /// <summary>
        /// StatusReport calls this with 5 total tasks, finished tasks of 3 or 4, a percentage of 50
        /// to 70, and a main and secondary text.
        /// </summary>
        public static void DisplayProgressInfo( int totalTasks, int finishedTasks, int progressValue, string operation, string secondaryOperation )
        {
            progressInfo.TotalTasks = totalTasks;
            progressInfo.FinishedTasks = finishedTasks;
            progressInfo.ProgressValue = progressValue;
            progressInfo.Operation = operation;
            progressInfo.SecondaryOperation = secondaryOperation;

            // The object must be assigned before DisplayProgress, which shows whatever
            // ProgressInfo is set on ProgressUtils.
            CmdLineCommon.ProgressUtils.ProgressInfo = progressInfo;
            CmdLineCommon.ProgressUtils.DisplayProgress();
        }
        
        /// <summary>
        /// Opens a report with the viewer the code names (IExplore.exe, notepad.exe); without
        /// Windows, with the desktop's opener xdg-open (Debian's xdg-utils), the path's
        /// backslashes made slashes. Neither is waited for, nor holds this program's output (which
        /// ProcessOutputViewer reads to its end).
        /// </summary>
        public static void OpenFile(string viewer, string file)
        {
            // A backslash separator identifies Windows. On the other branch the whole path is
            // wrapped in double quotes so that spaces stay in one argument.
            if (Path.DirectorySeparatorChar == '\\')
                Process.Start(viewer, file);
            else
                Process.Start(new ProcessStartInfo("xdg-open", "\"" + file.Replace('\\', '/') + "\"") {
                    UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
        }

        /// <summary>
        /// Writes only to the console; no dialog is shown.
        /// </summary>
        public static void ShowMessage(string message)
        {
            Console.WriteLine( message );
        }
        
        
        /// <summary>
        /// Sanitize a string from characters that are not allowed or that will create problems
        /// </summary>
        /// <param name="str">the string to be sanitized</param>
        public static string SanitizeString ( string str )
        {
            // A double slash is replaced first so that it becomes one dash, not two. Example:
            // "a//b\c" becomes "a-b\c", then "a-b-c". A null argument throws
            // NullReferenceException at the first Contains.
            if ( str.Contains( "//") ) 
            {
                str = str.Replace( "//", "-" );
            }
            if (str.Contains("/"))
            {
                str = str.Replace("/", "-");
            }
            if ( str.Contains( "\\" ) ) 
            {
                str = str.Replace( "\\", "-" );
            }
            return str;
        }


        /// <summary>
        /// Builds one style block that is embedded inline in each HTML report's head. StatusReport
        /// relies on the thead, table and td rules and on the logoAndTitle, secondTitle and
        /// evaluationWarning classes.
        /// </summary>
        public static string CreateStyle()
        {
            string html = "<style>";
            //Report style
            html += "thead{" +
                        "background-color:rgb(192,192,192);" +
                        "font-family: tahoma;" +
                        "font-size: 12px;" +
                        "font-weight: bold;" +
                        "text-align:center;" +
                        "}";
            html += "table{" +
                        "font-family: tahoma;" +
                        "font-size: 12px;" +
                        "width:100%;" +
                        "border-width:1px;" +
                        "border-style:solid;" +
                        "border-collapse:collapse" +
                        "}";
            html += "td{" +
                        "border-width:1px;" +
                        "border-style:solid;" +
                        "}";
            html += "tr{" +
                        "border-width:1px;" +
                        "border-style:solid;" +
                        "}";
            html += "hr{" +
                        "height:1px;" +
                        "border-width:1p;" +
                        "border-style:solid;" +
                        "color:#000000" +
                        "}";
            html += ".ruleName{" +
                        "width:150px" +
                        "}";
            html += ".importance{" +
                        "}";
            html += ".logfiles{" +
                        "}";
            html += ".conditions{" +
                        "}";
            html += ".actions{" +
                        "}";
            // The logo image is a relative URL, so the browser looks for logo_reports.png next to
            // the saved HTML file.
            html += ".logoAndTitle{" +
                        "text-align:right;" +
                        "background-image:url(logo_reports.png);" +
                        "background-repeat:no-repeat;" +
                        "font-family: tahoma;" +
                        "font-size: 22px;" +
                        "font-weight: bold;" +
                        "height:40px" +
                        "}";
            html += ".secondTitle{" +
                        "text-align:right;" +
                        "background-repeat:no-repeat;" +
                        "font-family: tahoma;" +
                        "font-size: 22px;" +
                        "font-weight: bold;" +
                        "height:40px" +
                        "}";
            html += ".tableTitle{" +
                        "text-align:left;" +
                        "background-repeat:no-repeat;" +
                        "font-family: tahoma;" +
                        "font-size: 22px;" +
                        "font-weight: bold;" +
                        "height:40px" +
                        "}";
            html += ".ruleFolderTableLink{" +
                        "text-align:right;" +
                        "background-repeat:no-repeat;" +
                        "font-family: tahoma;" +
                        "font-size: 14px;" +
                        "font-weight: bold;" +
                        "height:40px" +
                        "}";
            html += ".profileName{" +
                        "font-family: tahoma;" +
                        "font-size: 14px;" +
                        "font-weight: bold;" +
                        "text-align:center;" +
                        "}";
            // Red text used for masked "Limited output" cells and for the evaluation footer.
            html += ".evaluationWarning{ " +
                        "font-family: tahoma;" +
                        "font-size: 12px; " +
                        "color:red " +
                        "}";
            html += ".noDataWarning{ " +
                        "font-family: tahoma;" +
                        "font-size: 12px; " +
                        "font-style: italic; " +
                        "text-align: center " +
                        "}";
            html += "</style>";
            return html;
        }

        /// <summary>
        /// Save the report information using xml serialization
        /// </summary>
        public static void SaveReportInfo( Report reportInfo, string reportInfoFile )
        {
            // The report object is serialized with XmlSerializer for the Report type. Any failure,
            // including an unwritable path, is logged and not passed on.
            try
            {
                LANDETROLog.LogInfo( "Save report information to file" );
                // The StreamWriter creates the file or replaces its existing contents.
                StreamWriter streamWriter = new StreamWriter( reportInfoFile );
                System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer( typeof( Report ) );
                xmlSerializer.Serialize( streamWriter, reportInfo );
                streamWriter.Close();
            }
            catch ( Exception ex )
            {                
                LANDETROLog.LogError( "Failed to save report information to fie: {0}, {1}", reportInfoFile, ex.Message );
            }            
        }


        /// <summary>
        /// Load the report information from the given file
        /// </summary>
        /// <param name="reportInfoFile">the path to the report info file</param>
        public static Report LoadReportInfo( Report reportInfo, string reportInfoFile )
        {
            // On success the deserialized object is returned. On any failure, such as a missing
            // file or bad XML, the error is logged and the reportInfo passed in is returned
            // unchanged, so callers can pass defaults as the fallback.
            try
            {
                LANDETROLog.LogInfo( "Load {0}", reportInfoFile );

                StreamReader streamReader = new StreamReader( reportInfoFile );
                System.Xml.Serialization.XmlSerializer xmlSerializer = new System.Xml.Serialization.XmlSerializer( typeof( Report ) );
                reportInfo = (Report)xmlSerializer.Deserialize( streamReader );
                streamReader.Close();
            }
            catch ( Exception err )
            {
                LANDETROLog.LogError( "Failed to load report information from file: {0}, {1}", reportInfoFile, err.Message );
            }

            return reportInfo;
        }



    }
}
