/*
 * Reads and writes rows of the SQLite table CriticalEvents through Dapper. Each row carries an
 * event date, computer, computer group, alert level, rule name and table source, plus a RECORDS
 * count. Every read method builds its WHERE clause the same way: one date clause, then an optional
 * AND condition for each filter that is set, bound as named parameters. The Available* methods
 * return the distinct values of one column, while the GetCriticalEventsBy* methods return
 * SUM(RECORDS) grouped by one or two columns; two of them narrow to the ten largest values through
 * AddQueryLimit. UpdateOrInsertMultipleCriticalEvents adds counts into matching rows, and
 * DeleteExpiredEvents removes old rows and compacts the file.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

using Dapper;
using SqliteCacheRepositories.Model;

namespace SqliteCacheRepositories.Data
{
    /// <summary>
    /// Stateless repository, so instances can be shared. Each public method opens its own
    /// connection from SqLiteBaseRepository and disposes it before returning.
    /// </summary>
    public class CriticalEventRepository : ICriticalEventRepository
    {
        /// <summary>
        /// Removes every row whose calendar day is earlier than the day of startDate, ignoring its
        /// time of day. A startDate at 18:30 on some day keeps all rows of that day, including
        /// those before 18:30.
        /// </summary>
        public void DeleteExpiredEvents(DateTime startDate)
        {
            // With no database file there is nothing to prune, so the method returns without
            // opening a connection.
            if (!File.Exists(SqLiteBaseRepository.CriticalEventsDbFile)) return;
            using (var con = SqLiteBaseRepository.SimpleCriticalEventsDbConnection())
            {
                con.Open();

                var query_partial = "Delete from CriticalEvents WHERE ";

                // date() cuts EVENT_DATE down to its yyyy-MM-dd part, so the comparison is by
                // whole days. The date is formatted into the SQL text here rather than bound as a
                // parameter.
                query_partial += string.Format("date(EVENT_DATE) < strftime('%Y-%m-%d','{0}')", startDate.ToString("yyyy-MM-dd"));

                con.Execute(query_partial);

                using (var cmd = con.CreateCommand())
                {
                    // VACUUM runs after the delete on the same connection and rebuilds the
                    // database file, so the space freed by the deleted rows is released from the
                    // file.
                    cmd.CommandText = "vacuum;";
                    cmd.ExecuteNonQuery();
                }
            }
        }


        /// <summary>
        /// Lists the computers that have events matching the filters. An empty string or an
        /// alertLevel of 0 means that filter is not applied. Unlike the GetCriticalEventsBy*
        /// methods, this method does not check for the database file first.
        /// </summary>
        public List<string> GetAvailableComputers(DateTime? startDate, DateTime? fixDate, int alertLevel=0, string tableSource="",
            string ruleName="", string computerGroup="")
        {
            var computers = new List<string>();

            // The string ends at WHERE with no trailing space. Each date clause below starts with
            // a space, so the SQL stays well formed.
            var query = "Select COMPUTER from CriticalEvents WHERE";

            // fixDate takes precedence: it matches every row on that calendar day. Otherwise
            // startDate keeps rows strictly after that moment, to the second. With neither, "1=1"
            // keeps the WHERE valid, so the AND conditions can be appended unchanged.
            if (fixDate.HasValue)
                query += string.Format(" date(EVENT_DATE) = strftime('%Y-%m-%d','{0}')", fixDate.Value.ToString("yyyy-MM-dd"));
            else if (startDate.HasValue)
                query += string.Format(" datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{0}')", startDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            else
                query += " 1=1";

            // A single string bound inside IN (...) works as an equality test. Dapper expands a
            // parameter into a list only when it is an enumerable, not a string.
            if (!string.IsNullOrEmpty(ruleName)) query += " AND RULE_NAME IN (@RuleName)";
            if (!string.IsNullOrEmpty(computerGroup)) query += " AND COMPUTER_GROUP IN (@ComputerGroup)";
            if (alertLevel > 0) query += " AND ALERT_LEVEL = @AlertLevel";
            if (!string.IsNullOrEmpty(tableSource)) query += " AND TABLE_SOURCE IN (@TableSource)";

            // Grouping collapses duplicates, so each computer appears once, in whatever order
            // SQLite returns the groups.
            query += " Group by COMPUTER";
            
            using (var con = SqLiteBaseRepository.SimpleCriticalEventsDbConnection())
            {
                {
                    con.Open();

                    // The single selected column maps onto the Computer property of CriticalEvent
                    // by name. Other properties keep their defaults. tableSource is lowercased
                    // before binding, so it only matches TABLE_SOURCE values stored in lower case.
                    var criticalEvents = con.Query<CriticalEvent>(query, new
                    {
                        AlertLevel = alertLevel,
                        RuleName = ruleName,
                        ComputerGroup = computerGroup,
                        TableSource = string.IsNullOrEmpty(tableSource) ? tableSource : tableSource.ToLowerInvariant()
                    });

                    computers = criticalEvents.Select(l => l.Computer).ToList();

                    return computers;
                }
            }
        }

        /// <summary>
        /// Lists the computer groups that have events matching the filters. It uses the same date
        /// precedence and empty-means-unfiltered rule as GetAvailableComputers.
        /// </summary>
        public List<string> GetAvailableGroupNames(DateTime? startDate, DateTime? fixDate, int alertLevel=0, string tableSource="", string computer = "",
            string ruleName ="")
        {
            var groupNames = new List<string>();

            // The alias lets Dapper fill the ComputerGroup property, which the projection below
            // reads.
            var query = "Select COMPUTER_GROUP AS ComputerGroup from CriticalEvents WHERE";

            if (fixDate.HasValue)
                query += string.Format(" date(EVENT_DATE) = strftime('%Y-%m-%d','{0}')", fixDate.Value.ToString("yyyy-MM-dd"));
            else if (startDate.HasValue)
                query += string.Format(" datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{0}')", startDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            else
                query += " 1=1";

            if (!string.IsNullOrEmpty(computer)) query += " AND COMPUTER IN (@Computer)";
            if (!string.IsNullOrEmpty(ruleName)) query += " AND RULE_NAME IN (@RuleName)";
            if (alertLevel > 0) query += " AND ALERT_LEVEL = @AlertLevel";
            if (!string.IsNullOrEmpty(tableSource)) query += " AND TABLE_SOURCE IN (@TableSource)";

            query += " Group by COMPUTER_GROUP";

            using (var con = SqLiteBaseRepository.SimpleCriticalEventsDbConnection())
            {
                {
                    con.Open();

                    var criticalEvents = con.Query<CriticalEvent>(query, new
                    {
                        AlertLevel = alertLevel,
                        Computer = computer,
                        RuleName = ruleName,
                        TableSource = string.IsNullOrEmpty(tableSource) ? tableSource : tableSource.ToLowerInvariant()
                    });

                    // Each grouped row yields one group name, so the list has no duplicates.
                    groupNames = criticalEvents.Select(l => l.ComputerGroup).ToList();

                    return groupNames;
                }
            }
        }

        /// <summary>
        /// Lists the rule names that have events matching the filters. It uses the same date and
        /// filter rules as the other Available* methods.
        /// </summary>
        public List<string> GetAvailableRuleNames(DateTime? startDate, DateTime? fixDate, int alertLevel=0, string tableSource="", string computer = "",
            string computerGroup ="")
        {
            var ruleNames = new List<string>();

            // The RuleName alias is what lets Dapper set the property read by the projection
            // below.
            var query = "Select RULE_NAME AS RuleName from CriticalEvents WHERE";

            if (fixDate.HasValue)
                query += string.Format(" date(EVENT_DATE) = strftime('%Y-%m-%d','{0}')", fixDate.Value.ToString("yyyy-MM-dd"));
            else if (startDate.HasValue)
                query += string.Format(" datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{0}')", startDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            else
                query += " 1=1";

            if (!string.IsNullOrEmpty(computer)) query += " AND COMPUTER IN (@Computer)";
            if (!string.IsNullOrEmpty(computerGroup)) query += " AND COMPUTER_GROUP IN (@ComputerGroup)";
            if (alertLevel > 0) query += " AND ALERT_LEVEL = @AlertLevel";
            if (!string.IsNullOrEmpty(tableSource)) query += " AND TABLE_SOURCE IN (@TableSource)";

            query += " Group by RULE_NAME";

            using (var con = SqLiteBaseRepository.SimpleCriticalEventsDbConnection())
            {
                {
                    con.Open();

                    var criticalEvents = con.Query<CriticalEvent>(query, new
                    {
                        AlertLevel = alertLevel,
                        Computer = computer,
                        ComputerGroup = computerGroup,
                        TableSource = string.IsNullOrEmpty(tableSource) ? tableSource : tableSource.ToLowerInvariant()
                    });

                    ruleNames = criticalEvents.Select(l => l.RuleName).ToList();

                    return ruleNames;
                }
            }
        }

        /// <summary>
        /// Returns one row per computer and raw EVENT_DATE value, with RECORDS summed across rule,
        /// group, level and source. It returns null rather than an empty list when the database
        /// file is missing, so callers must handle both.
        /// </summary>
        public List<CriticalEvent> GetCriticalEventsByComputer(
            DateTime? startDate,
            DateTime? fixDate,
            int alertLevel = 0,
            string tableSource = "",
            string computer = "",
            string computerGroup ="",
            string ruleName ="")
        {
            if (!File.Exists(SqLiteBaseRepository.CriticalEventsDbFile)) return null;
            using (var con = SqLiteBaseRepository.SimpleCriticalEventsDbConnection())
            {
                // The \r\n and padding are only whitespace inside the SQL. WHERE again ends
                // without a trailing space.
                string query = "SELECT EVENT_DATE AS EventDate, COMPUTER AS Computer, SUM(RECORDS) AS Records\r\n                        FROM CriticalEvents WHERE";
                var filterQuery = string.Empty;

                if (fixDate.HasValue)
                    filterQuery += string.Format(" date(EVENT_DATE) = strftime('%Y-%m-%d','{0}')", fixDate.Value.ToString("yyyy-MM-dd"));
                else if (startDate.HasValue)
                    filterQuery += string.Format(" datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{0}')", startDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
                else
                    filterQuery += " 1=1";

                if (!string.IsNullOrEmpty(computerGroup)) filterQuery += " AND COMPUTER_GROUP IN (@ComputerGroup)";
                if (!string.IsNullOrEmpty(ruleName)) filterQuery += " AND RULE_NAME IN (@RuleName)";
                if (alertLevel>0) filterQuery += " AND ALERT_LEVEL = @AlertLevel";
                // This method compares TABLE_SOURCE with = and binds tableSource as given. The
                // other grouped queries use IN and, in some cases, lowercase the value.
                if (!string.IsNullOrEmpty(tableSource)) filterQuery += " AND TABLE_SOURCE = @TableSource";

                if (!string.IsNullOrEmpty(computer))
                    filterQuery += " AND COMPUTER IN (@Computer)";

                // Grouping is on EVENT_DATE as stored, not on date(EVENT_DATE). Two events on the
                // same day with different time parts therefore stay in separate rows.
                query += filterQuery + " GROUP BY COMPUTER, EVENT_DATE";

                con.Open();

                return con.Query<CriticalEvent>(query, new {fixDate, startDate, computer, computerGroup, ruleName, alertLevel, tableSource}).ToList();
            }
        }

        /// <summary>
        /// Returns summed RECORDS per computer group and EVENT_DATE. When no group filter is given,
        /// the groups are limited to the top ten chosen by AddQueryLimit. It returns null when the
        /// database file is missing.
        /// </summary>
        public List<CriticalEvent> GetCriticalEventsByComputerGroup(
            DateTime? startDate,
            DateTime? fixDate,
            int alertLevel = 0,
            string tableSource = "",
            string computer = "",
            string computerGroup ="",
            string ruleName ="")
        {
            if (!File.Exists(SqLiteBaseRepository.CriticalEventsDbFile)) return null;
            using (var con = SqLiteBaseRepository.SimpleCriticalEventsDbConnection())
            {
                string query = "SELECT EVENT_DATE AS EventDate, COMPUTER_GROUP AS ComputerGroup, SUM(RECORDS) AS Records\r\n                        FROM CriticalEvents WHERE";
                var filterQuery = string.Empty;

                if (fixDate.HasValue)
                    filterQuery += string.Format(" date(EVENT_DATE) = strftime('%Y-%m-%d','{0}')", fixDate.Value.ToString("yyyy-MM-dd"));
                else if (startDate.HasValue)
                    filterQuery += string.Format(" datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{0}')", startDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
                else
                    filterQuery += " 1=1";

                if (!string.IsNullOrEmpty(computer)) filterQuery += " AND COMPUTER IN (@Computer)";
                if (!string.IsNullOrEmpty(ruleName)) filterQuery += " AND RULE_NAME IN (@RuleName)";
                if (alertLevel > 0) filterQuery += " AND ALERT_LEVEL = @AlertLevel";
                if (!string.IsNullOrEmpty(tableSource)) filterQuery += " AND TABLE_SOURCE IN (@TableSource)";

                var limitClause = string.Empty;
                // A group filter makes the top-ten limit unnecessary, because the result already
                // covers only the requested group.
                if (!string.IsNullOrEmpty(computerGroup))
                    filterQuery += " AND COMPUTER_GROUP IN (@ComputerGroup)";
                else
                    limitClause = AddQueryLimit(filterQuery, "COMPUTER_GROUP");

                // AddQueryLimit's output begins without a space, while filterQuery ends with a
                // condition or the date clause. The literal " AND " supplies the separating spaces
                // on both sides.
                query += filterQuery + (string.IsNullOrEmpty(limitClause) ? string.Empty : " AND " + limitClause) + " GROUP BY COMPUTER_GROUP, EVENT_DATE";

                con.Open();

                return con.Query<CriticalEvent>(query,
                    new
                    {
                        fixDate,
                        startDate,
                        computer,
                        computerGroup,
                        ruleName,
                        alertLevel,
                        tableSource
                    }).ToList();
            }
        }

        /// <summary>
        /// Same shape as GetCriticalEventsByComputerGroup, but keyed by rule name. When ruleName is
        /// empty, the rules are limited to the ten chosen by AddQueryLimit. It returns null when
        /// the database file is missing.
        /// </summary>
        public List<CriticalEvent> GetCriticalEventsByRuleName(
            DateTime? startDate,
            DateTime? fixDate,
            int alertLevel = 0,
            string tableSource = "",
            string computer = "",
            string computerGroup ="",
            string ruleName ="")
        {
            if (!File.Exists(SqLiteBaseRepository.CriticalEventsDbFile)) return null;
            using (var con = SqLiteBaseRepository.SimpleCriticalEventsDbConnection())
            {
                var query = "SELECT EVENT_DATE AS EventDate, RULE_NAME AS RuleName, SUM(RECORDS) AS Records\r\n                        FROM CriticalEvents WHERE";
                var filterQuery = string.Empty;

                if (fixDate.HasValue)
                    filterQuery += string.Format(" date(EVENT_DATE) = strftime('%Y-%m-%d','{0}')", fixDate.Value.ToString("yyyy-MM-dd"));
                else if (startDate.HasValue)
                    filterQuery += string.Format(" datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{0}')", startDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
                else
                    filterQuery += " 1=1";

                if (!string.IsNullOrEmpty(computer)) filterQuery += " AND COMPUTER IN (@Computer)";
                if (!string.IsNullOrEmpty(computerGroup)) filterQuery += " AND COMPUTER_GROUP IN (@ComputerGroup)";
                if (alertLevel > 0) filterQuery += " AND ALERT_LEVEL = @AlertLevel";
                if (!string.IsNullOrEmpty(tableSource)) filterQuery += " AND TABLE_SOURCE IN (@TableSource)";

                var limitClause = string.Empty;
                // A rule filter replaces the top-ten subquery. Without one, the subquery keeps the
                // result from covering every rule in the table.
                if (!string.IsNullOrEmpty(ruleName))
                    filterQuery += " AND RULE_NAME IN (@RuleName)";
                else
                    limitClause = AddQueryLimit(filterQuery, "RULE_NAME");

                query += filterQuery + (string.IsNullOrEmpty(limitClause) ? string.Empty : " AND " + limitClause) + " GROUP BY RULE_NAME, EVENT_DATE";

                con.Open();

                // tableSource is lowercased here before binding, as in the Available* methods.
                return con.Query<CriticalEvent>(query, new
                {
                    AlertLevel = alertLevel,
                    Computer = computer,
                    ComputerGroup = computerGroup,
                    RuleName = ruleName,
                    TableSource = string.IsNullOrEmpty(tableSource) ? tableSource : tableSource.ToLowerInvariant()
                }).ToList();
            }
        }

        /// <summary>
        /// Returns summed RECORDS per computer and rule pair over the whole date range. It returns
        /// null when the database file is missing.
        /// </summary>
        public List<CriticalEvent> GetCriticalEventsByRuleNameAndComputer(
            DateTime? startDate,
            DateTime? fixDate,
            int alertLevel = 0,
            string tableSource = "",
            string computer = "",
            string computerGroup ="",
            string ruleName ="")
        {
            if (!File.Exists(SqLiteBaseRepository.CriticalEventsDbFile)) return null;
            using (var con = SqLiteBaseRepository.SimpleCriticalEventsDbConnection())
            {
                var query = "SELECT EVENT_DATE AS EventDate, COMPUTER AS Computer, RULE_NAME AS RuleName, SUM(RECORDS) AS Records\r\n                        FROM CriticalEvents WHERE";

                if (fixDate.HasValue)
                    query += string.Format(" date(EVENT_DATE) = strftime('%Y-%m-%d','{0}')", fixDate.Value.ToString("yyyy-MM-dd"));
                else if (startDate.HasValue)
                    query += string.Format(" datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{0}')", startDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
                else
                    query += " 1=1";

                if (!string.IsNullOrEmpty(computer)) query += " AND COMPUTER IN (@Computer)";
                if (!string.IsNullOrEmpty(computerGroup)) query += " AND COMPUTER_GROUP IN (@ComputerGroup)";
                if (!string.IsNullOrEmpty(ruleName)) query += " AND RULE_NAME IN (@RuleName)";
                if (alertLevel > 0) query += " AND ALERT_LEVEL = @AlertLevel";
                if (!string.IsNullOrEmpty(tableSource)) query += " AND TABLE_SOURCE IN (@TableSource)";


                // EVENT_DATE is selected but not grouped, so SQLite fills EventDate in each result
                // row from one of the rows in that group.
                query += " GROUP BY COMPUTER, RULE_NAME";

                con.Open();

                return con.Query<CriticalEvent>(query,
                    new
                    {
                        AlertLevel = alertLevel,
                        Computer = computer,
                        ComputerGroup = computerGroup,
                        RuleName = ruleName,
                        TableSource = tableSource
                    })
                    .ToList();
            }
        }

        /// <summary>
        /// Returns summed RECORDS per computer group and rule pair. It uses the same filter rules
        /// and null-on-missing-file behaviour as the other grouped queries.
        /// </summary>
        public List<CriticalEvent> GetCriticalEventsByRuleNameAndComputerGroup(
            DateTime? startDate,
            DateTime? fixDate,
            int alertLevel = 0,
            string tableSource = "",
            string computer = "",
            string computerGroup ="",
            string ruleName ="")
        {
            if (!File.Exists(SqLiteBaseRepository.CriticalEventsDbFile)) return null;
            using (var con = SqLiteBaseRepository.SimpleCriticalEventsDbConnection())
            {
                var query = "SELECT EVENT_DATE AS EventDate, COMPUTER_GROUP AS ComputerGroup, RULE_NAME AS RuleName, SUM(RECORDS) AS Records\r\n                        FROM CriticalEvents WHERE";
                var filterQuery = string.Empty;

                if (fixDate.HasValue)
                    filterQuery += string.Format(" date(EVENT_DATE) = strftime('%Y-%m-%d','{0}')", fixDate.Value.ToString("yyyy-MM-dd"));
                else if (startDate.HasValue)
                    filterQuery += string.Format(" datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{0}')", startDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
                else
                    filterQuery += " 1=1";

                if (!string.IsNullOrEmpty(computer)) filterQuery += " AND COMPUTER IN (@Computer)";
                if (!string.IsNullOrEmpty(computerGroup)) filterQuery += " AND COMPUTER_GROUP IN (@ComputerGroup)";
                if (!string.IsNullOrEmpty(ruleName)) filterQuery += " AND RULE_NAME IN (@RuleName)";
                if (alertLevel > 0) filterQuery += " AND ALERT_LEVEL = @AlertLevel";
                if (!string.IsNullOrEmpty(tableSource)) filterQuery += " AND TABLE_SOURCE IN (@TableSource)";

                // As in the method above, EVENT_DATE is not a grouping column, so each row's
                // EventDate comes from one row within its group.
                query += filterQuery + " GROUP BY COMPUTER_GROUP, RULE_NAME";

                con.Open();

                return con.Query<CriticalEvent>(query,
                    new
                    {
                        AlertLevel = alertLevel,
                        Computer = computer,
                        ComputerGroup = computerGroup,
                        RuleName = ruleName,
                        TableSource = tableSource
                    })
                    .ToList();
            }
        }
        


        /// <summary>
        /// Adds the RECORDS of each incoming event to the row that has the same six key columns, or
        /// inserts a new row when none exists. Dapper runs the statement once per element of
        /// criticalEvents. Calling it twice with the same batch adds the counts twice.
        /// </summary>
        public void UpdateOrInsertMultipleCriticalEvents(IEnumerable<CriticalEvent> criticalEvents)
        {
            if (!File.Exists(SqLiteBaseRepository.CriticalEventsDbFile)) return;
            using (var con = SqLiteBaseRepository.SimpleCriticalEventsDbConnection())
            {
                con.Open();
                // The first subquery finds the existing row's ID, which lets INSERT OR REPLACE
                // rewrite that row in place. If there is no match, the subquery is NULL and
                // COALESCE falls back to @Records, since NULL plus a number is NULL. Example:
                // existing 5, incoming 3 gives 8; with no existing row, incoming 3 gives 3.
                var query_partial = "INSERT OR REPLACE INTO CriticalEvents (ID, EVENT_DATE, COMPUTER, COMPUTER_GROUP, ALERT_LEVEL, RULE_NAME, TABLE_SOURCE, RECORDS) VALUES\r\n                                                ((SELECT ID FROM CriticalEvents WHERE EVENT_DATE = @EventDate AND\r\n                                                                                            COMPUTER = @Computer AND\r\n                                                                                            COMPUTER_GROUP = @ComputerGroup AND\r\n                                                                                            ALERT_LEVEL = @AlertLevel AND\r\n                                                                                            RULE_NAME = @RuleName AND\r\n                                                                                            TABLE_SOURCE = @TableSource),\r\n                                                @EventDate,\r\n                                                @Computer,\r\n                                                @ComputerGroup,\r\n                                                @AlertLevel,\r\n                                                @RuleName,\r\n                                                @TableSource,\r\n                                                COALESCE((SELECT RECORDS FROM CriticalEvents WHERE EVENT_DATE = @EventDate AND\r\n                                                                                            COMPUTER = @Computer AND\r\n                                                                                            COMPUTER_GROUP = @ComputerGroup AND\r\n                                                                                            ALERT_LEVEL = @AlertLevel AND\r\n                                                                                            RULE_NAME = @RuleName AND\r\n                                                                                            TABLE_SOURCE = @TableSource) + @Records, @Records))";

                // No explicit transaction is opened here, so each element is its own statement. If
                // an element fails partway through, the earlier elements have already been
                // written.
                con.Execute(query_partial, criticalEvents);
            }
        }

        /// <summary>
        /// Builds "&lt;column&gt; IN (subquery)", which keeps only the values of objectToLimit that
        /// appear among the ten largest (value, Event_date) sums under the same conditions. The
        /// ranking is per value and date pair. If group A holds the six biggest daily sums and B
        /// the next four, only A and B are kept.
        /// </summary>
        private static string AddQueryLimit(string conditions, string objectToLimit)
        {
            var output = string.Empty;

            // The text after Where relies on conditions starting with a space or a condition.
            // Every caller passes a filter that begins with the date clause or " 1=1".
            output += objectToLimit + " IN (Select distinct " + objectToLimit + " from CriticalEvents Where ";

            output += conditions;

            // The ordering and limit apply to grouped rows, not to distinct values. This is why
            // the subquery yields at most ten values, and fewer when one value ranks high on
            // several dates.
            output += " Group By  " + objectToLimit + ",Event_date\r\n                            order by   Sum(Records) desc\r\n                            limit 10)";

            return output;
        }
    }
}
