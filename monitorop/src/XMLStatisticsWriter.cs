using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using monitorop.MonitorData;
using selmcrmi;

namespace monitorop
{
    /// <summary>
    /// The monitor's statistics files in Data\Operational\Statistics: LogStats.xml holds the
    /// statistics of every scanned log since the start (a serialized list of MachineStats, one per
    /// machine and log), Messages.xml the last MaxCurrentMessages notices (a list of Message), and
    /// LogStats-yyyy-MM-dd.xml and Messages-yyyy-MM-dd.xml the same for the day of their
    /// time stamps. The writer updates the files with every notice it is given.
    /// </summary>
    public class XMLStatisticsWriter
    {
        public const int MaxCurrentMessages = 1000;

        private bool m_writer;
        private List<MachineStats> m_logStats;
        private List<Message> m_messages;

        /// <param name="writer">True for the monitor, which writes the statistics; false for a
        /// program that only reads them.</param>
        public XMLStatisticsWriter(bool writer)
        {
            m_writer = writer;
            if (m_writer)
            {
                m_logStats = DeseralizeLogStats();
                m_messages = DeseralizeMessages();
            }
        }

        public static string LogStatsFile
        {
            get { return Path.Combine(Config.DataFolder_Operational, "Statistics", "LogStats.xml"); }
        }

        public static string MessagesFile
        {
            get { return Path.Combine(Config.DataFolder_Operational, "Statistics", "Messages.xml"); }
        }

        private static string ByDate(string file, DateTime date)
        {
            return Path.Combine(Path.GetDirectoryName(file),
                Path.GetFileNameWithoutExtension(file) + "-" + date.ToString("yyyy-MM-dd") + ".xml");
        }

        private static List<T> Read<T>(string file)
        {
            if (!File.Exists(file))
                return new List<T>();
            using (FileStream stream = new FileStream(file, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                return (List<T>)new XmlSerializer(typeof(List<T>)).Deserialize(stream);
        }

        private static void Write<T>(string file, List<T> list)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(file));
            using (FileStream stream = new FileStream(file + ".tmp", FileMode.Create, FileAccess.Write))
                new XmlSerializer(typeof(List<T>)).Serialize(stream, list);
            // The file is replaced in one step, so that a reader never finds it half written.
            if (File.Exists(file))
                File.Replace(file + ".tmp", file, null);
            else
                File.Move(file + ".tmp", file);
        }

        /// <summary>
        /// The statistics of every scanned log; none while nothing was written.
        /// </summary>
        public List<MachineStats> DeseralizeLogStats()
        {
            return Read<MachineStats>(LogStatsFile);
        }

        /// <summary>
        /// The current notices, oldest first.
        /// </summary>
        public List<Message> DeseralizeMessages()
        {
            return Read<Message>(MessagesFile);
        }

        public List<Message> GetMessagesByDate(DateTime date)
        {
            return Read<Message>(ByDate(MessagesFile, date));
        }

        public List<MachineStats> GetMachineStatsByDate(DateTime date)
        {
            return Read<MachineStats>(ByDate(LogStatsFile, date));
        }

        /// <summary>
        /// Adds a Message to the current notices and those of its day, or a MachineStats to the
        /// totals of its machine and log, since the start and for its day.
        /// </summary>
        public void AddMessage(object o)
        {
            if (!m_writer)
                return;
            try
            {
                if (o is Message)
                {
                    Message message = (Message)o;
                    m_messages.Add(message);
                    if (m_messages.Count > MaxCurrentMessages)
                        m_messages.RemoveRange(0, m_messages.Count - MaxCurrentMessages);
                    Write(MessagesFile, m_messages);
                    List<Message> day = GetMessagesByDate(message.TimeStamp);
                    day.Add(message);
                    Write(ByDate(MessagesFile, message.TimeStamp), day);
                }
                else if (o is MachineStats)
                {
                    MachineStats stats = (MachineStats)o;
                    AddStats(m_logStats, stats);
                    Write(LogStatsFile, m_logStats);
                    List<MachineStats> day = GetMachineStatsByDate(stats.TimeStamp);
                    AddStats(day, stats);
                    Write(ByDate(LogStatsFile, stats.TimeStamp), day);
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogException(e);
            }
        }

        private static void AddStats(List<MachineStats> list, MachineStats stats)
        {
            MachineStats total = list.Find(s => s.Machine == stats.Machine && s.LogName == stats.LogName);
            if (total == null)
            {
                total = new MachineStats() { Machine = stats.Machine, LogName = stats.LogName };
                list.Add(total);
            }
            total.Add(stats);
        }

        /// <summary>
        /// Drops the statistics since the start of a machine ("%": of every machine).
        /// </summary>
        public void ResetMachineStats(string machine)
        {
            if (!m_writer)
                return;
            m_logStats.RemoveAll(s => machine == "%" || string.Compare(s.Machine, machine, true) == 0);
            FlushData();
        }

        /// <summary>
        /// Writes the statistics and the current notices, then tells the monitor the flush is done.
        /// </summary>
        public void FlushData()
        {
            if (m_writer)
            {
                try
                {
                    Write(LogStatsFile, m_logStats);
                    Write(MessagesFile, m_messages);
                }
                catch (Exception e)
                {
                    LANDETROLog.LogException(e);
                }
            }
            MonitorDataManager.FlushCompleted = true;
        }

        public void ShutDown()
        {
            FlushData();
            m_writer = false;
        }
    }
}
