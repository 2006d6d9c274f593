using System;
using System.Collections.Generic;

namespace selmcrmi.FilteringConfig
{
    /// <summary>
    /// The events browser's filters of the custom logs, one per log: the events whose log name is
    /// the log's. Kept in the settings object "ESM Settings.Filters.Custom Logs" with one child per
    /// filter id (values Name, LogName); every change is written at once.
    /// </summary>
    public static class CustomLogsFilters
    {
        private static DObj Filters
        {
            get { return ConfigMgr.GetObject("ESM Settings.Filters.Custom Logs"); }
        }

        /// <summary>
        /// The filters as the events browser shows them, after its other queries: the events whose
        /// "log name" is the log's.
        /// </summary>
        public static List<Filter> GetCustomLogsFilters()
        {
            List<Filter> filters = new List<Filter>();
            foreach (KeyValuePair<string, DObj> child in Filters.Objs)
            {
                Filter filter = new Filter { Id = new Guid(child.Key), Name = child.Value.Get("Name", ""), Priority = 1000 };
                filter.Lines.Add(new FilterLine { FieldName = "log name", DisplayName = "Log Name", FieldOperator = FieldOperator.EQUAL,
                    FieldType = FieldType.STRING, StringValue = child.Value.Get("LogName", ""), DisplayValue = child.Value.Get("LogName", "") });
                filters.Add(filter);
            }
            return filters;
        }

        public static void AddCustomLogFilter(string logName)
        {
            SetFilter(Filters.GetObj(Guid.NewGuid().ToString()), logName);
        }

        /// <summary>
        /// Moves the filter of a renamed log to its new name.
        /// </summary>
        public static void UpdateCustomLogsFilter(string oldLogName, string newLogName)
        {
            foreach (DObj filter in Filters.Objs.Values)
            {
                if (string.Compare(filter.Get("LogName", ""), oldLogName, true) == 0)
                    SetFilter(filter, newLogName);
            }
        }

        private static void SetFilter(DObj filter, string logName)
        {
            filter.Set("Name", logName);
            filter.Set("LogName", logName);
            ConfigMgr.FlushSettings();
        }
    }
}
