using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace selmcrmi.TextLogsConfig
{
    /// <summary>
    /// What the text log collector knows of one log file of a computer: its size when last seen,
    /// where its reading stopped (LastPosition, the byte offset; LinesProcessed, the lines read,
    /// header lines included; -1 for both before the first read) and the columns its header named.
    /// </summary>
    public class TextLogFile
    {
        public TextLogFile()
        {
            LastPosition = -1;
            LinesProcessed = -1;
            HeaderFields = new List<string>();
        }

        public string Name { get; set; }
        public string MachineName { get; set; }
        public long Size { get; set; }
        public long LastPosition { get; set; }
        public long LinesProcessed { get; set; }
        public List<string> HeaderFields { get; set; }
        public bool ProcessedAll { get; set; }
        public DateTime LastScanDate { get; set; }
    }

    /// <summary>
    /// The log files of each computer, kept in Data\Operational\TextLogsScanData\&lt;computer&gt;.xml
    /// (an XmlSerializer list of TextLogFile), keyed by the file's name.
    /// </summary>
    public static class TextLogFilesMgr
    {
        private static readonly XmlSerializer s_serializer = new XmlSerializer(typeof(List<TextLogFile>));

        public static string MachineFile(string machineName)
        {
            return Path.Combine(Path.Combine(Config.DataFolder_Operational, "TextLogsScanData"), machineName + ".xml");
        }

        /// <summary>
        /// The files recorded for the computer; none when nothing is recorded yet.
        /// </summary>
        public static List<TextLogFile> LoadFilesForMachine(string machineName)
        {
            string file = MachineFile(machineName);
            if (!File.Exists(file))
                return new List<TextLogFile>();
            using (StreamReader reader = new StreamReader(file))
                return (List<TextLogFile>)s_serializer.Deserialize(reader);
        }

        public static void SaveFilesForMachine(string machineName, List<TextLogFile> files)
        {
            string file = MachineFile(machineName);
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (StreamWriter writer = new StreamWriter(file))
                s_serializer.Serialize(writer, files);
        }

        public static Dictionary<string, TextLogFile> ToDictionary(List<TextLogFile> files)
        {
            Dictionary<string, TextLogFile> map = new Dictionary<string, TextLogFile>();
            foreach (TextLogFile file in files)
                map[file.Name] = file;
            return map;
        }

        public static List<TextLogFile> FromDictionary(Dictionary<string, TextLogFile> files)
        {
            return new List<TextLogFile>(files.Values);
        }
    }
}
