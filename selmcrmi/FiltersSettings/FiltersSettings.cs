using System;
using System.Collections.Generic;
using System.Linq;
using selmcrmi.DbStructure;

namespace selmcrmi.FiltersSettings
{
    /// <summary>
    /// A condition of a legacy query or rule: a field, the operator as its place among those the
    /// field's type offered (RulesConfig.ConvertLegacyFilter), the value, and whether it is negated.
    /// </summary>
    public class FilterCondition
    {
        public FilterCondition()
        {
            FieldName = "";
            Value = "";
        }

        public string FieldName { get; set; }
        public int Operator { get; set; }
        public string Value { get; set; }
        public bool Negate { get; set; }
    }

    /// <summary>
    /// A query of the events browser as versions before the queries tree kept them: made for one
    /// log (LogType, LogId of DbStructure), nested under its parent query (ParentId; none for a
    /// top-level one), its conditions ANDed.
    /// </summary>
    public class Filter
    {
        public Filter()
        {
            Name = "";
            Conditions = new List<FilterCondition>();
        }

        public Guid Id { get; set; }
        public Guid ParentId { get; set; }
        public LogType LogType { get; set; }
        public Guid LogId { get; set; }
        public string Name { get; set; }
        public int Priority { get; set; }
        public List<FilterCondition> Conditions { get; private set; }

        /// <summary>
        /// What a caller keeps with the query while it works on it; not stored.
        /// </summary>
        public object Tag { get; set; }
    }

    /// <summary>
    /// The legacy queries, which importsettings /intern:queries turns into queries of the tree:
    /// settings object "ESM Settings.Filters Settings", one child per query id with the values of
    /// Filter, and under it one child per condition ("0", "1", ... in order) with the values of
    /// FilterCondition.
    /// </summary>
    public static class FiltersSettings
    {
        /// <summary>
        /// The top-level queries of the log, by priority.
        /// </summary>
        public static List<Filter> GetTLQueries(LogType type, Guid logId)
        {
            return Load(f => f.ParentId == Guid.Empty && f.LogType == type && f.LogId == logId);
        }

        /// <summary>
        /// The queries nested under the query, by priority.
        /// </summary>
        public static List<Filter> GetQueriesByParent(Guid parentId)
        {
            return Load(f => f.ParentId == parentId);
        }

        private static List<Filter> Load(Predicate<Filter> match)
        {
            List<Filter> filters = new List<Filter>();
            foreach (KeyValuePair<string, DObj> child in ConfigMgr.GetObject("ESM Settings.Filters Settings").Objs)
            {
                Filter filter = new Filter { Id = new Guid(child.Key) };
                DObjMapper.Read(child.Value, filter);
                filter.Conditions.AddRange(ReadConditions(child.Value));
                if (match(filter))
                    filters.Add(filter);
            }
            return filters.OrderBy(f => f.Priority).ToList();
        }

        /// <summary>
        /// The conditions kept under a legacy query or rule, in order.
        /// </summary>
        internal static List<FilterCondition> ReadConditions(DObj obj)
        {
            List<FilterCondition> conditions = new List<FilterCondition>();
            foreach (KeyValuePair<string, DObj> child in obj.Objs.OrderBy(c => int.Parse(c.Key)))
            {
                FilterCondition condition = new FilterCondition();
                DObjMapper.Read(child.Value, condition);
                conditions.Add(condition);
            }
            return conditions;
        }
    }
}
