using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace selmcrmi.Reporting
{
    /// <summary>
    /// The report definitions file Data\Reports\ReportsHeader.xml: a serialized list of
    /// ReportHeader, containers and reports together.
    /// </summary>
    public static class ReportHelper
    {
        private static DateTime s_lastRead = DateTime.MinValue;

        public static string ReportsHeaderFile
        {
            get { return Path.Combine(Config.DataFolder, ReportsConstants.REPORTS_HEADER_FILE); }
        }

        /// <summary>
        /// Whether the file changed since this program last read or wrote it.
        /// </summary>
        public static bool IsModified()
        {
            return File.GetLastWriteTime(ReportsHeaderFile) != s_lastRead;
        }

        /// <summary>
        /// The definitions; none without a file, null when the file cannot be read.
        /// </summary>
        public static List<ReportHeader> ReadData()
        {
            try
            {
                s_lastRead = File.GetLastWriteTime(ReportsHeaderFile);
                if (!File.Exists(ReportsHeaderFile))
                    return new List<ReportHeader>();
                using (FileStream stream = new FileStream(ReportsHeaderFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                    return (List<ReportHeader>)new XmlSerializer(typeof(List<ReportHeader>)).Deserialize(stream);
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                return null;
            }
        }

        public static void SaveData(List<ReportHeader> headers)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(ReportsHeaderFile));
            using (FileStream stream = new FileStream(ReportsHeaderFile, FileMode.Create, FileAccess.Write))
                new XmlSerializer(typeof(List<ReportHeader>)).Serialize(stream, headers);
            s_lastRead = File.GetLastWriteTime(ReportsHeaderFile);
        }

        /// <summary>
        /// The short version of a generated report beside it: "x.html" has "x_thumb.html".
        /// </summary>
        public static string GetThumbPath(string filePath)
        {
            return Path.Combine(Path.GetDirectoryName(filePath),
                Path.GetFileNameWithoutExtension(filePath) + "_thumb" + Path.GetExtension(filePath));
        }
    }
}
