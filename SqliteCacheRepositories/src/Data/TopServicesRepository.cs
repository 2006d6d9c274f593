/*
 * Keeps per-day service record counts in the SQLite TopServices table and queries them with
 * Dapper. Each method opens its own connection from SqLiteBaseRepository and builds its SQL as a
 * string. The date clause comes first: one calendar day from fixDate, anything after startDate, or
 * 1=1. Optional AND filters follow. GetTopServices reuses that same WHERE text inside
 * AddQueryLimit's subquery when no service is named. Writes use an upsert that adds incoming
 * counts to stored ones, and deletion compacts the file afterwards.
 */
using Dapper;
using SqliteCacheRepositories.Model;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;

namespace SqliteCacheRepositories.Data
{
    public class TopServicesRepository : ITopServicesRepository
    {
        /// <summary>
        /// Removes rows dated before startDate's calendar day and then compacts the database. It
        /// does nothing when the database file does not exist.
        /// </summary>
        public void DeleteExpiredEvents(DateTime startDate)
        {
            if (!File.Exists(SqLiteBaseRepository.TopServicesDbFile))
            {
                return;
            }
            using (var conn = SqLiteBaseRepository.SimpleTopServicesDbConnection())
            {
                string query = string.Empty;
                conn.Open();
                query = @"Delete from TopServices WHERE ";
                // Only the date part of startDate is compared, so rows from startDate's own day
                // are kept whatever its time of day.
                query += string.Format("date(EVENT_DATE) < strftime('%Y-%m-%d','{0}')", startDate.ToString("yyyy-MM-dd"));
                conn.Execute(query);
                using (var cmd = conn.CreateCommand())
                {
                    // VACUUM rebuilds the file so the space freed by the delete goes back to the
                    // file system instead of staying as free pages.
                    cmd.CommandText = "vacuum;";
                    cmd.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Lists each computer once, through GROUP BY, among the rows that match the date rule and
        /// the optional service and flag filters.
        /// </summary>
        public List<string> GetAvailableComputers(DateTime? startDate, DateTime? fixDate, string serviceName = "", int flag = -1)
        {
            var listComputers = new List<string>();
            var query = "Select COMPUTER from TopServices WHERE";
            // fixDate takes precedence over startDate: it selects one whole calendar day, while
            // startDate keeps only rows strictly later than it, to the second.
            if (fixDate.HasValue)
            {
                query += string.Format(" date(EVENT_DATE) = strftime('%Y-%m-%d','{0}')", fixDate.Value.ToString("yyyy-MM-dd"));
            }
            else if (startDate.HasValue)
            {
                query += string.Format(" datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{0}')", startDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            else
            {
                // 1=1 keeps the WHERE clause valid when no date is given, so the AND clauses below
                // can always be appended.
                query += " 1=1";
            }
            if (!string.IsNullOrWhiteSpace(serviceName))
            {
                // Dapper binds a string as one value, so IN (@ServiceName) matches that single
                // name exactly.
                query += " AND SERVICE_NAME IN (@ServiceName)";
            }

            // The default of -1 means no flag filter; any flag of 0 or more is matched exactly.
            if (flag > -1)
            {
                query += @" AND FLAG = @Flag";
            }
            query += @" Group by COMPUTER";

            using (var conn = SqLiteBaseRepository.SimpleTopServicesDbConnection())
            {
                conn.Open();
                // Both parameters are always supplied, but the SQL references only those whose
                // clause was added. COMPUTER maps onto TopService.Computer, and the other
                // properties stay at their defaults.
                var result = conn.Query<TopService>(query, new { ServiceName = serviceName, Flag = flag });
                listComputers = result.Select(l => l.Computer).ToList();
                return listComputers;
            }
        }

        public List<string> GetAvailableServiceNames(DateTime? startDate, DateTime? fixDate, string computer = "", int flag = -1)
        {
            var serviceNames = new List<string>();
            // The alias lets Dapper fill TopService.ServiceName from SERVICE_NAME.
            var query = "Select SERVICE_NAME As ServiceName from TopServices WHERE";
            if (fixDate.HasValue)
            {
                query += string.Format(" date(EVENT_DATE) = strftime('%Y-%m-%d','{0}')", fixDate.Value.ToString("yyyy-MM-dd"));
            }
            else if (startDate.HasValue)
            {
                query += string.Format(" datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{0}')", startDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            else
            {
                query += " 1=1";
            }
            // A null, empty or whitespace-only computer means no computer filter.
            if (!string.IsNullOrWhiteSpace(computer))
            {
                query += " AND COMPUTER IN (@Computer)";
            }

            if (flag > -1)
            {
                query += @" AND FLAG = @Flag";
            }
            query += @" Group by SERVICE_NAME";

            using (var conn = SqLiteBaseRepository.SimpleTopServicesDbConnection())
            {
                conn.Open();
                var result = conn.Query<TopService>(query, new { Computer = computer, Flag = flag });
                serviceNames = result.Select(l => l.ServiceName).ToList();
                return serviceNames;
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when the database file is missing. Rows are
        /// grouped by service and date with RECORDS summed. COMPUTER and FLAG are not grouped, so
        /// when a group spans several rows, SQLite takes their values from one of those rows.
        /// </summary>
        public List<TopService> GetTopServices(DateTime? startDate, DateTime? fixDate, string computer = "", int flag = -1, string serviceName = "")
        {
            if (!File.Exists(SqLiteBaseRepository.TopServicesDbFile))
            {
                return null;
            }
            using (var conn = SqLiteBaseRepository.SimpleTopServicesDbConnection())
            {
                string query = @"SELECT EVENT_DATE AS EventDate, COMPUTER, SERVICE_NAME as ServiceName, FLAG, Sum(RECORDS) as Records
                        FROM TopServices WHERE";
                string where = string.Empty;
                if (fixDate.HasValue)
                {
                    where += string.Format(" date(EVENT_DATE) = strftime('%Y-%m-%d','{0}')", fixDate.Value.ToString("yyyy-MM-dd"));
                }
                else if (startDate.HasValue)
                {
                    where += string.Format(" datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{0}')", startDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
                }
                else
                {
                    where += " 1=1";
                }
                // This check uses IsNullOrEmpty, unlike the lookups, so a whitespace-only computer
                // still adds the filter here.
                if (!string.IsNullOrEmpty(computer))
                {
                    where += " AND COMPUTER IN (@Computer)";
                }
                if (flag > -1)
                {
                    where += " AND  FLAG = @Flag ";
                }
                var limitClause = string.Empty;

                // A named service limits the result to that service; otherwise the result is
                // narrowed to the services that AddQueryLimit picks.
                if (!string.IsNullOrEmpty(serviceName))
                {
                    where += " AND SERVICE_NAME IN (@ServiceName)";
                    query = query + where + " GROUP BY SERVICE_NAME, EVENT_DATE";
                }
                else
                {
                    // The same where text feeds the subquery, so its @Computer and @Flag
                    // placeholders are bound from the one parameter object and both levels apply
                    // the same filters.
                    limitClause = AddQueryLimit(where, "SERVICE_NAME");
                    // where is never empty because of the 1=1 fallback, so joining with AND always
                    // yields valid SQL.
                    query = query + where + " AND " + limitClause + " GROUP BY SERVICE_NAME, EVENT_DATE";
                }

                conn.Open();
                return conn.Query<TopService>(query, new { Computer = computer, Flag = flag, ServiceName = serviceName }).ToList();
            }
        }

        /// <summary>
        /// Builds an "objectToLimit IN (subquery)" fragment. The subquery applies conditions,
        /// groups by that column and Event_date, orders the groups by summed Records descending and
        /// keeps at most 10 rows, so at most 10 names qualify. objectToLimit is pasted into the SQL
        /// as is, and the table is always TopServices.
        /// </summary>
        private static string AddQueryLimit(string conditions, string objectToLimit)
        {
            var limitQuery = string.Empty;
            limitQuery = limitQuery + objectToLimit + " IN (Select distinct " + objectToLimit + " from TopServices Where ";
            limitQuery += conditions;
            limitQuery = limitQuery + " Group By  " + objectToLimit + @",Event_date
                            order by   Sum(Records) desc
                            limit 10)";
            return limitQuery;
        }

        /// <summary>
        /// Adds each item's Records to the stored row with the same EventDate, Computer,
        /// ServiceName and Flag, or inserts a new row when there is none. It does nothing without
        /// the database file.
        /// </summary>
        public void UpdateOrInsertMultipleTopServices(IEnumerable<TopService> topServices)
        {
            if (!File.Exists(SqLiteBaseRepository.TopServicesDbFile))
            {
                return;
            }
            using (var conn = SqLiteBaseRepository.SimpleTopServicesDbConnection())
            {
                string query = string.Empty;
                conn.Open();
                // The first subquery carries over the matching row's ID so the replacement keeps
                // it; with no match, it yields NULL. COALESCE sums the stored and incoming counts
                // and falls back to @Records when no row matches, because NULL + @Records is NULL.
                // Example: stored 5 and incoming 3 give 8.
                query = @"INSERT OR REPLACE INTO TopServices (ID, EVENT_DATE, COMPUTER, SERVICE_NAME, FLAG, RECORDS) VALUES
                                                ((SELECT ID FROM TopServices WHERE EVENT_DATE = @EventDate AND
                                                                                            COMPUTER = @Computer AND
                                                                                            SERVICE_NAME = @ServiceName AND
                                                                                            FLAG = @Flag),
                                                @EventDate,
                                                @Computer,
                                                @ServiceName,
                                                @Flag,
                                                COALESCE((SELECT RECORDS FROM TopServices WHERE EVENT_DATE = @EventDate AND
                                                                                            COMPUTER = @Computer AND
                                                                                            SERVICE_NAME = @ServiceName AND
                                                                                            FLAG = @Flag) + @Records, @Records))";

                // Given a sequence, Dapper runs the statement once per item, so two items with the
                // same key in one call both add to the same row.
                conn.Execute(query, topServices);
            }
        }
    }
}
