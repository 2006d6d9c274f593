using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Filtering;
using selmcrmi.FilteringConfig;

namespace selmcrmi.Reporting
{
    /// <summary>
    /// An events report definition, or a container (folder) of them, as kept in the report
    /// definitions file (ReportHelper): the events it takes (Restrictions), its columns, sort,
    /// chart, layout template, default period and schedule.
    /// </summary>
    [Serializable]
    public class ReportHeader
    {
        public ReportHeader()
        {
            ItemType = ReportHeaderItemType.ItemTypeReport;
            Name = "";
            Description = "";
            Columns = new List<ReportColumn>();
            IsSortAscending = true;
        }

        public Guid? ID { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }
        public ReportHeaderItemType ItemType { get; set; }

        /// <summary>The container the item is in; none at the top.</summary>
        public Guid? ParentItemID { get; set; }

        /// <summary>Set by whoever loads the whole list (the monitor service).</summary>
        [XmlIgnore]
        public ReportHeader ParentItem { get; set; }

        public List<ReportColumn> Columns { get; set; }
        public string SortColumn { get; set; }
        public bool IsSortAscending { get; set; }

        /// <summary>The filter lines an event must match; none: every event.</summary>
        public List<FilterLine> Restrictions { get; set; }

        public ChartInfo ChartInfo { get; set; }

        /// <summary>A layout template of its own; empty: the default layouts of Templates\Reports.</summary>
        public string TemplatePath { get; set; }

        public GenerateInfo GenerateInfo { get; set; }
        public ScheduleInfo ScheduleInfo { get; set; }

        /// <summary>
        /// The schedule in force: null while the report has none or it is turned off.
        /// </summary>
        [XmlIgnore]
        public ScheduleInfo RealScheduleInfo
        {
            get { return ScheduleInfo != null && ScheduleInfo.Enabled ? ScheduleInfo : null; }
        }

        public static ReportHeader OpenReport(Guid id)
        {
            return Open(r => r.ID == id);
        }

        public static ReportHeader OpenReport(string name)
        {
            return Open(r => string.Compare(r.Name, name, true) == 0);
        }

        // Only reports open, never containers; null when none matches.
        private static ReportHeader Open(Predicate<ReportHeader> match)
        {
            List<ReportHeader> headers = ReportHelper.ReadData();
            return headers == null ? null : headers.Find(r => r.ItemType == ReportHeaderItemType.ItemTypeReport && match(r));
        }
    }

    /// <summary>
    /// A column of the report: its value is that of the first definition whose conditions the
    /// event matches. A group column splits the report into one part per value.
    /// </summary>
    [Serializable]
    public class ReportColumn
    {
        public ReportColumn()
        {
            Name = "";
            IsVisible = true;
            Definitions = new List<ReportColumnDefinition>();
        }

        public string Name { get; set; }
        public bool IsGroup { get; set; }
        public bool IsVisible { get; set; }
        public List<ReportColumnDefinition> Definitions { get; set; }
    }

    /// <summary>
    /// Where a column takes its value: an events column (Normal), the text of Name (Constant) or
    /// a value worked out from the event (Special, SpecialColumnItems).
    /// </summary>
    [Serializable]
    public class ReportColumnDefinition
    {
        public ReportColumnDefinition()
        {
            Name = "";
            Conditions = new List<FilterLine>();
        }

        public string Name { get; set; }
        public NameMappingType NameType { get; set; }
        public List<FilterLine> Conditions { get; set; }

        /// <summary>The compiled Conditions, kept by the report program while it runs.</summary>
        [XmlIgnore]
        public object Evaluator { get; set; }
    }

    /// <summary>
    /// The report's chart: the events counted by the values of the XAxis column (the ten most
    /// frequent), drawn as Type above or below the table.
    /// </summary>
    [Serializable]
    public class ChartInfo
    {
        public ChartInfo()
        {
            XAxis = new ReportColumn();
            Position = ChartPosition.Top;
        }

        public ChartType Type { get; set; }
        public ReportColumn XAxis { get; set; }
        public ChartPosition Position { get; set; }

        /// <summary>A TableLayoutItems value; empty: TableChartData.</summary>
        public string TableLayout { get; set; }
    }

    /// <summary>
    /// The period a report takes when none is given on its command line.
    /// </summary>
    [Serializable]
    public class GenerateInfo
    {
        public TimeInterval? Period { get; set; }

        /// <summary>
        /// The period's first and last day (yyyy-MM-dd) in ListValue of a "date" line; null
        /// without a period.
        /// </summary>
        public FilterLine GetFilter()
        {
            if (!Period.HasValue)
                return null;
            DateTime today = DateTime.Today, from = today, to = today;
            switch (Period.Value)
            {
                case TimeInterval.YESTERDAY:
                    from = to = today.AddDays(-1);
                    break;
                case TimeInterval.LAST_WEEK:
                    from = today.AddDays(-7);
                    break;
                case TimeInterval.LAST_MONTH:
                    from = new DateTime(today.Year, today.Month, 1).AddMonths(-1);
                    to = from.AddMonths(1).AddDays(-1);
                    break;
                case TimeInterval.THIS_MONTH:
                    from = new DateTime(today.Year, today.Month, 1);
                    break;
                case TimeInterval.THIS_YEAR:
                    from = new DateTime(today.Year, 1, 1);
                    break;
                case TimeInterval.LAST_SIX_MONTHS:
                    from = today.AddMonths(-6);
                    break;
            }
            return new FilterLine { FieldName = "date", FieldType = FieldType.Date,
                ListValue = new List<string> { from.ToString("yyyy-MM-dd"), to.ToString("yyyy-MM-dd") } };
        }
    }

    /// <summary>
    /// When the monitor service generates the report (as PDF), and whom it mails it to.
    /// </summary>
    [Serializable]
    public class ScheduleInfo
    {
        public ScheduleInfo()
        {
            EmailGroups = new List<Guid>();
            EmailUsers = new List<Guid>();
        }

        public bool Enabled { get; set; }
        public ScheduleFrequency Frequency { get; set; }

        /// <summary>The first generation; the next ones follow at Frequency.</summary>
        public DateTime StartTime { get; set; }

        /// <summary>The last generation the service started.</summary>
        public DateTime GenerationTime { get; set; }

        public bool SendByEmail { get; set; }
        public List<Guid> EmailGroups { get; set; }
        public List<Guid> EmailUsers { get; set; }

        /// <summary>
        /// The first generation after the last one that is not more than five minutes past (the
        /// service's window); the ones missed meanwhile are skipped.
        /// </summary>
        public DateTime GetNextGenerationDate()
        {
            DateTime next = StartTime;
            DateTime notBefore = DateTime.Now.AddMinutes(-5);
            for (int i = 1; next <= GenerationTime || next < notBefore; i++)
            {
                switch (Frequency)
                {
                    case ScheduleFrequency.Weekly:
                        next = StartTime.AddDays(7 * i);
                        break;
                    case ScheduleFrequency.Monthly:
                        next = StartTime.AddMonths(i);
                        break;
                    default:
                        next = StartTime.AddDays(i);
                        break;
                }
            }
            return next;
        }
    }

    public enum ScheduleFrequency
    {
        Daily,
        Weekly,
        Monthly
    }
}
