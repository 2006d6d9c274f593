using System;

namespace Report
{
    /// <summary>
    /// ReportInfo.xml in a day's folder of configuration reports: when they were last made, so
    /// that a later run that day makes them again only after a configuration change.
    /// </summary>
    public class Report
    {
        public DateTime LastReport { get; set; }
    }
}
