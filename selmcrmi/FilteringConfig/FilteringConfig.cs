using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace selmcrmi.FilteringConfig
{
    /// <summary>
    /// The events browser's filters, keyed by their id as text: the queries of its tree
    /// (QueryFilters, the top ones, each with its sub-queries), the colour rules (BrowserFilters,
    /// each with its ColorMap under the same key) and the columns each query shows (ColumnsMaps).
    /// They are kept in the settings objects "ESM Settings.Filters.Queries", "...Browser",
    /// "...Color Maps" and "...Columns Maps", one child per key holding the item as XML (value
    /// "Xml"); Save* writes the dictionaries as they are, Load* reads them back. Until queries are
    /// stored the tree is "All Events" with "All critical and high importance events", with ids
    /// fixed so that every program names them alike. DisplayValues holds the texts shown for the
    /// stored values of some columns (importance: 0 unclassified, 1 critical, 2 high, 3 medium,
    /// 4 low, 5 noise).
    /// </summary>
    public static class FilteringConfig
    {
        public static readonly Guid AllEventsId = new Guid("8f2b6c10-4d7e-4a3b-9c5e-1f0a2b3c4d01");
        public static readonly Guid CriticalAndHighId = new Guid("8f2b6c10-4d7e-4a3b-9c5e-1f0a2b3c4d02");

        private const string QueriesPath = "ESM Settings.Filters.Queries";
        private const string BrowserPath = "ESM Settings.Filters.Browser";
        private const string ColorMapsPath = "ESM Settings.Filters.Color Maps";
        private const string ColumnsMapsPath = "ESM Settings.Filters.Columns Maps";

        public static Dictionary<string, Filter> QueryFilters { get; private set; }
        public static Dictionary<string, Filter> BrowserFilters { get; private set; }
        public static Dictionary<string, ColorMap> ColorMaps { get; private set; }
        public static Dictionary<string, ColumnsMap> ColumnsMaps { get; private set; }
        public static Dictionary<string, DisplayValues> DisplayValues { get; private set; }

        static FilteringConfig()
        {
            QueryFilters = new Dictionary<string, Filter>();
            BrowserFilters = new Dictionary<string, Filter>();
            ColorMaps = new Dictionary<string, ColorMap>();
            ColumnsMaps = new Dictionary<string, ColumnsMap>();
            DisplayValues = new Dictionary<string, DisplayValues>();
            DisplayValues importance = new DisplayValues();
            string[] texts = { "Unclassified", "Critical", "High", "Medium", "Low", "Noise" };
            for (int i = 0; i < texts.Length; i++)
                importance.ValuesMap.Add(new StringPair { Key = i.ToString(), Value = texts[i] });
            DisplayValues["importance"] = importance;
            LoadFilters();
            LoadColorMaps();
            LoadColumnMaps();
        }

        public static bool HasDisplayValue(string columnName, string value)
        {
            DisplayValues values;
            return DisplayValues.TryGetValue(columnName, out values) && values.Values.ContainsKey(value);
        }

        public static string GetDisplayValue(string columnName, string value)
        {
            return DisplayValues[columnName].Values[value];
        }

        /// <summary>
        /// Reads the queries and the colour rules.
        /// </summary>
        public static void LoadFilters()
        {
            Load(QueriesPath, QueryFilters);
            if (QueryFilters.Count == 0)
            {
                Filter allEvents = new Filter { Id = AllEventsId, Name = "All Events" };
                Filter important = new Filter { Id = CriticalAndHighId, Name = "All critical and high importance events" };
                for (int importance = 1; importance <= 2; importance++)
                    important.Lines.Add(new FilterLine { FieldName = "importance", DisplayName = "Importance", FieldType = FieldType.INT,
                        StringValue = importance.ToString(), DisplayValue = GetDisplayValue("importance", importance.ToString()),
                        LineLinkOperator = LineLinkOperator.OR });
                allEvents.SubFilters.Add(important);
                QueryFilters[AllEventsId.ToString()] = allEvents;
            }
            Load(BrowserPath, BrowserFilters);
        }

        public static void SaveFilters()
        {
            Save(QueriesPath, QueryFilters);
            Save(BrowserPath, BrowserFilters);
        }

        public static void LoadColorMaps()
        {
            Load(ColorMapsPath, ColorMaps);
        }

        public static void SaveColorMaps()
        {
            Save(ColorMapsPath, ColorMaps);
        }

        public static void LoadColumnMaps()
        {
            Load(ColumnsMapsPath, ColumnsMaps);
        }

        public static void SaveColumnMaps()
        {
            Save(ColumnsMapsPath, ColumnsMaps);
        }

        private static void Load<T>(string path, Dictionary<string, T> items)
        {
            items.Clear();
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            foreach (KeyValuePair<string, DObj> child in ConfigMgr.GetObject(path).Objs)
                items[child.Key] = (T)serializer.Deserialize(new StringReader(child.Value.Get("Xml", "")));
        }

        private static void Save<T>(string path, Dictionary<string, T> items)
        {
            DObj store = ConfigMgr.GetObject(path);
            store.Objs.Clear();
            store.MarkModified();
            XmlSerializer serializer = new XmlSerializer(typeof(T));
            foreach (KeyValuePair<string, T> item in items)
            {
                StringWriter xml = new StringWriter();
                serializer.Serialize(xml, item.Value);
                store.GetObj(item.Key).Set("Xml", xml.ToString());
            }
            ConfigMgr.FlushSettings();
        }
    }
}
