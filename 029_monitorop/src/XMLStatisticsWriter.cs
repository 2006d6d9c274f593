using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using monitorop.MonitorData;
using selmcrmi;

namespace monitorop
{
    /// <summary>
    /// The monitor's statistics files in Data\Operational\Statistics: LogStats.xml holds the
    /// statistics of every scanned log since the start (a serialized list of MachineStats).
    /// </summary>
    public class XMLStatisticsWriter
    {
        private bool m_writer;

        /// <param name="writer">True for the monitor, which writes the statistics; false for a
        /// program that only reads them.</param>
        public XMLStatisticsWriter(bool writer)
        {
            m_writer = writer;
        }

        public static string LogStatsFile
        {
            get { return Path.Combine(Config.DataFolder_Operational, "Statistics", "LogStats.xml"); }
        }

        /// <summary>
        /// The statistics of every scanned log; none while nothing was written.
        /// </summary>
        public List<MachineStats> DeseralizeLogStats()
        {
            if (!File.Exists(LogStatsFile))
                return new List<MachineStats>();
            using (FileStream stream = new FileStream(LogStatsFile, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return (List<MachineStats>)new XmlSerializer(typeof(List<MachineStats>)).Deserialize(stream);
        }
    }
}
