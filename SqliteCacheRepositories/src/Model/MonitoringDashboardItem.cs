/*
 * Holds one monitoring dashboard entry: a named check on a computer and date, its success and
 * failure counts, a Linux flag, the check's type and id, and how many events it generated.
 */
using System;

namespace SqliteCacheRepositories.Model
{
    public class MonitoringDashboardItem
    {
        public int Id { get; set; }

        public DateTime Event_Date { get; set; }

        public string Computer { get; set; }

        public string CheckName { get; set; }
        public int SucceedCount { get; set; }
        public int FailedCount { get; set; }
        public bool IsLinux { get; set; }
        public string CheckType { get; set; }
        public string CheckId { get; set; }
        public int GeneratedEvents { get; set; }
    }
}
