using System;
using System.IO;
using selmcrmi;
using selmcrmi.Reporting;

namespace CommonUtils.Reporter
{
    /// <summary>
    /// Where the generated events reports go: one folder per report under Reports\Events in the
    /// home folder, one HTML file per generation named by its time.
    /// </summary>
    public static class ReportUtils
    {
        public static string GetReportContainerPath(ReportHeader report)
        {
            string folder = Path.Combine(Config.HomeFolder, "Reports", "Events", selmcrmi.Utils.SanitizeString(report.Name));
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static string GetNewGeneratedFilePath(ReportHeader report)
        {
            return Path.Combine(GetReportContainerPath(report),
                selmcrmi.Utils.SanitizeString(report.Name) + " " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + ".html");
        }

        public static string LoadLayoutTemplate(string path)
        {
            return File.ReadAllText(path);
        }
    }
}
