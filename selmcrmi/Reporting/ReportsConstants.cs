namespace selmcrmi.Reporting
{
    public static class ReportsConstants
    {
        /// <summary>The report definitions, under the data folder.</summary>
        public const string REPORTS_HEADER_FILE = "Reports\\ReportsHeader.xml";

        /// <summary>Layout templates, under Config.TemplatesFolder.</summary>
        public const string REPORT_DEFAULT_LAYOUT_PATH = "\\Reports\\ReportLayout.html";
        public const string REPORT_GROUP_LAYOUT_PATH = "\\Reports\\ReportGroupLayout.html";
    }

    /// <summary>
    /// The names of the values a Special column definition works out from an event, and of the
    /// chart table's count columns.
    /// </summary>
    public static class SpecialColumnItems
    {
        public const string KeyCount = "Count";
        public const string KeyCountPercentage = "Count Percentage";
        public const string Occured = "Occurred";
        public const string UserManagingAccounts = "User Managing Accounts";
        public const string UserIdentification = "User Identification";
        public const string UserManagingGroups = "User Managing Groups";
        public const string FullyQualifiedUserName = "Fully Qualified User Name";
        public const string Operation = "Operation";
        public const string Description = "Description";
        public const string DescriptionAndEventID = "Description And Event ID";
        public const string Account = "Account";
        public const string ByUser = "By User";
        public const string EventDescription = "Event Description";
        public const string Uptime = "Uptime";
        public const string CallerUserName = "Caller User Name";
        public const string SystemTime = "System Time";
        public const string SharePointOperation = "SharePoint Operation";
        public const string SharePointObject = "SharePoint Object";
        public const string DistinctHour = "Distinct Hour";
        public const string DistinctWeek = "Distinct Week";
        public const string DistinctMonth = "Distinct Month";
        public const string TrapData = "Trap Data";
    }

    /// <summary>
    /// What the table of a report with a chart shows: the chart's counts, or the events.
    /// </summary>
    public static class TableLayoutItems
    {
        public const string TableChartData = "ChartData";
        public const string TableQueryData = "QueryData";
    }

    public enum ChartPosition
    {
        Top,
        Bottom
    }

    public enum ChartType
    {
        Bar,
        Pie,
        Line
    }

    public enum NameMappingType
    {
        Normal,
        Constant,
        Special
    }
}
