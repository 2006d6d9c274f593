/*
 * Reads and maintains the NetFilterings table in the SQLite file whose path and connections come
 * from SqLiteBaseRepository. Every query method builds its WHERE clause the same way: it starts
 * from 1=1, adds a whole-day match for fixDate or else a strictly-later match for startDate, then
 * adds one condition per non-empty filter. The date is inlined as formatted text, and the other
 * filters are passed as Dapper parameters. The GetAvailable methods list the distinct values of
 * one column under the other filters, while the GetNetFilteringsBy methods return SUM(RECORDS) per
 * value per EVENT_DATE, capping the values through AddQueryLimit when that column has no filter of
 * its own. UpdateOrInsertMultipleNetFilterings adds incoming counts onto matching rows,
 * DeleteExpiredEvents trims whole days and compacts the file, and each call opens and disposes its
 * own connection, so no state carries between calls.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SqliteCacheRepositories.Model;
using selmcrmi;
using System.Data.SQLite;
using Dapper;

namespace SqliteCacheRepositories.Data
{
    /// <summary>
    /// Holds no fields; every member works only through the static connection factory and file path
    /// on SqLiteBaseRepository, so instances are interchangeable.
    /// </summary>
    public class NetFilteringRepository : INetFilteringRepository
    {

        /// <summary>
        /// Removes every row whose EVENT_DATE falls on a calendar day before startDate's day. The
        /// time part of startDate is dropped, so rows from startDate's own day are kept. Returns
        /// without doing anything when the database file does not exist.
        /// </summary>
        public void DeleteExpiredEvents(DateTime startDate)
        {
            if (!File.Exists(SqLiteBaseRepository.NetFilteringDbFile))
            {
                return;
            }

            string sql = string.Empty;
            using (SQLiteConnection connection = SqLiteBaseRepository.SimpleNetFilteringDbConnection())
            {
                connection.Open();
                sql = $"Delete from NetFilterings WHERE ";
                // date() reduces EVENT_DATE to YYYY-MM-DD, and both sides compare as text, which
                // orders correctly because year-month-day is fixed width; with a startDate at
                // 23:59 on some day, that day's rows still survive.
                sql += $"date(EVENT_DATE) < strftime('%Y-%m-%d','{startDate.ToString("yyyy-MM-dd")}')";
                connection.Execute(sql);

                // VACUUM rebuilds the database file so the pages freed by the delete go back to
                // the file system. SQLite rejects VACUUM inside an open transaction, so this step
                // has to stay outside any transaction placed around the delete.
                using (SQLiteCommand command = connection.CreateCommand())
                {
                    command.CommandText = "vacuum;";
                    command.ExecuteNonQuery();
                }
            }
            
        }

        /// <summary>
        /// Lists each APPLICATION_NAME found among rows that pass the date and other filters. There
        /// is no application filter, so the list is not narrowed by any current application choice.
        /// GROUP BY makes each name appear once, in the order SQLite yields the groups, with no
        /// ranking or cap.
        /// </summary>
        public List<string> GetAvailableApplications(DateTime? startDate,
                                            DateTime? fixDate, string Computer = "", string user = "",
                                string port = "", string protocol = "", int direction = -1)
        {
            List<string> results = new List<string>();
                        
            string sql = "Select APPLICATION_NAME AS ApplicationName from NetFilterings WHERE 1=1";

            // fixDate takes precedence, and startDate is ignored whenever fixDate is set. fixDate
            // matches one whole calendar day, while startDate keeps only rows strictly later than
            // that instant: a startDate of 10:00:00 drops a row stamped exactly 10:00:00 but keeps
            // 10:00:01.
            if (fixDate.HasValue)
            {
                sql += $" AND date(EVENT_DATE) = strftime('%Y-%m-%d','{fixDate.Value.ToString("yyyy-MM-dd")}')";
            }
            else
            {
                if (startDate.HasValue)
                {
                    sql += $" AND datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{startDate.Value.ToString("yyyy-MM-dd HH:mm:ss")}')";
                }
            }
            // Each filter string is bound as a single parameter, so IN (@Computer) compares
            // against that one value and behaves like equality. A null or empty string adds no
            // condition at all.
            if (!string.IsNullOrEmpty(Computer))
            {
                sql += $" AND COMPUTER IN (@Computer)";
            }

            if (!string.IsNullOrEmpty(user))
            {
                sql += $" AND USERNAME IN (@user)";
            }
            if (!string.IsNullOrEmpty(protocol))
            {
                sql += $" AND PROTOCOL IN (@protocol)";
            }
            
            if (!string.IsNullOrEmpty(port))
            {
                sql += $" AND PORT IN (@port)";
            }

            // -1 is the default and means no direction filter; 0 and every larger value are
            // matched exactly.
            if (direction > -1)
            {
                sql += $" AND  DIRECTION = @direction";
            }

            sql += " Group by APPLICATION_NAME";

            using (SQLiteConnection connection = SqLiteBaseRepository.SimpleNetFilteringDbConnection())
            {
                connection.Open();
                // Dapper maps columns onto NetFiltering properties by name, which is why
                // APPLICATION_NAME is aliased to ApplicationName. Only that property is read back
                // into the result list.
                var data = connection.Query<NetFiltering>(sql, new { direction, Computer, user, port, protocol }, buffered: true);

                results = data.Select(l => l.ApplicationName).ToList();
            }

            return results;
        }

        /// <summary>
        /// Lists each COMPUTER found under the date and other filters, following the same pattern
        /// as GetAvailableApplications. Here an application filter is available and the computer
        /// filter is the one left out, so the list shows every computer the other choices allow.
        /// </summary>
        public List<string> GetAvailableComputers(DateTime? startDate,
                                            DateTime? fixDate, string user = "",
                                string port = "", string protocol = "", int direction = -1, string appName = "")
        {
            List<string> results = new List<string>();

            string sql = "Select COMPUTER from NetFilterings WHERE 1=1";

            if (fixDate.HasValue)
            {
                sql += $" AND date(EVENT_DATE) = strftime('%Y-%m-%d','{fixDate.Value.ToString("yyyy-MM-dd")}')";
            }
            else
            {
                if (startDate.HasValue)
                {
                    sql += $" AND datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{startDate.Value.ToString("yyyy-MM-dd HH:mm:ss")}')";
                }
            }
            if (!string.IsNullOrEmpty(user))
            {
                sql += $" AND USERNAME IN (@user)";
            }
            if (!string.IsNullOrEmpty(protocol))
            {
                sql += $" AND PROTOCOL IN (@protocol)";
            }

            if (!string.IsNullOrEmpty(port))
            {
                sql += $" AND PORT IN (@port)";
            }

            if (direction > -1)
            {
                sql += $" AND  DIRECTION = @direction";
            }

            if (!string.IsNullOrEmpty(appName))
            {
                sql += $" AND APPLICATION_NAME IN (@appName)";
            }

            sql += " Group by COMPUTER";

            using (SQLiteConnection connection = SqLiteBaseRepository.SimpleNetFilteringDbConnection())
            {
                connection.Open();
                // COMPUTER has no alias; Dapper's case-insensitive name matching fills the
                // Computer property, and only that property is read back.
                var data = connection.Query<NetFiltering>(sql, new { direction, user, port, protocol, appName }, buffered: true);

                results = data.Select(l => l.Computer).ToList();
            }

            return results;
        }


        /// <summary>
        /// Lists each PORT found under the date and other filters, as ints. There is no port
        /// filter, so the choices shown are not limited by a port already picked.
        /// </summary>
        public List<int> GetAvailablePorts(DateTime? startDate,
                                            DateTime? fixDate, string Computer = "", string user = "",
                                 string protocol = "", int direction = -1, string appName = "")
        {
            List<int> results = new List<int>();

            string sql = "Select PORT from NetFilterings WHERE 1=1";

            if (fixDate.HasValue)
            {
                sql += $" AND date(EVENT_DATE) = strftime('%Y-%m-%d','{fixDate.Value.ToString("yyyy-MM-dd")}')";
            }
            else
            {
                if (startDate.HasValue)
                {
                    sql += $" AND datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{startDate.Value.ToString("yyyy-MM-dd HH:mm:ss")}')";
                }
            }
            if (!string.IsNullOrEmpty(Computer))
            {
                sql += $" AND COMPUTER IN (@Computer)";
            }

            if (!string.IsNullOrEmpty(user))
            {
                sql += $" AND USERNAME IN (@user)";
            }
            if (!string.IsNullOrEmpty(protocol))
            {
                sql += $" AND PROTOCOL IN (@protocol)";
            }

            if (direction > -1)
            {
                sql += $" AND  DIRECTION = @direction";
            }

            if (!string.IsNullOrEmpty(appName))
            {
                sql += $" AND APPLICATION_NAME IN (@appName)";
            }

            sql += " Group by PORT";

            using (SQLiteConnection connection = SqLiteBaseRepository.SimpleNetFilteringDbConnection())
            {
                connection.Open();
                // Each row fills only the Port property. GROUP BY PORT leaves one row per distinct
                // port, so no value repeats in the returned list.
                var data = connection.Query<NetFiltering>(sql, new { direction, Computer, user, protocol, appName }, buffered: true);

                results = data.Select(l => l.Port).ToList();
            }

            return results;
        }

        /// <summary>
        /// Lists PROTOCOL values under the date and other filters. Unlike the other lists, this one
        /// is ranked and capped: protocols come back ordered by their total Records, largest first,
        /// and at most 10 are returned.
        /// </summary>
        public List<int> GetAvailableProtocols(DateTime? startDate,
                                            DateTime? fixDate, string Computer = "", string user = "",
                                string port = "", int direction = -1, string appName = "")
        {
            List<int> results = new List<int>();

            string sql = "Select PROTOCOL from NetFilterings WHERE 1=1";

            if (fixDate.HasValue)
            {
                sql += $" AND date(EVENT_DATE) = strftime('%Y-%m-%d','{fixDate.Value.ToString("yyyy-MM-dd")}')";
            }
            else
            {
                if (startDate.HasValue)
                {
                    sql += $" AND datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{startDate.Value.ToString("yyyy-MM-dd HH:mm:ss")}')";
                }
            }
            if (!string.IsNullOrEmpty(Computer))
            {
                sql += $" AND COMPUTER IN (@Computer)";
            }

            if (!string.IsNullOrEmpty(user))
            {
                sql += $" AND USERNAME IN (@user)";
            }
            if (!string.IsNullOrEmpty(port))
            {
                sql += $" AND PORT IN (@port)";
            }

            if (direction > -1)
            {
                sql += $" AND  DIRECTION = @direction";
            }

            if (!string.IsNullOrEmpty(appName))
            {
                sql += $" AND APPLICATION_NAME IN (@appName)";
            }

            // SUM(Records) is taken per PROTOCOL group, so totals of 500, 300 and 20 come back in
            // that order. An eleventh protocol is dropped however much it carries.
            sql += " Group by PROTOCOL order by SUM(Records) desc Limit 10";

            using (SQLiteConnection connection = SqLiteBaseRepository.SimpleNetFilteringDbConnection())
            {
                connection.Open();
                var data = connection.Query<NetFiltering>(sql, new { direction, Computer, user, port, appName }, buffered: true);

                results = data.Select(l => l.Protocol).ToList();
            }

            return results;
        }


        /// <summary>
        /// Lists each USERNAME found under the date and other filters. There is no user filter, so
        /// the list is not narrowed by a user already chosen.
        /// </summary>
        public List<string> GetAvailableUsers(DateTime? startDate,
                                            DateTime? fixDate, string Computer = "",
                                string port = "", string protocol = "", int direction = -1, string appName = "")
        {
            List<string> results = new List<string>();

            // USERNAME is aliased to Username so Dapper fills that property, the only one read
            // back below.
            string sql = "Select USERNAME AS Username from NetFilterings WHERE 1=1";

            if (fixDate.HasValue)
            {
                sql += $" AND date(EVENT_DATE) = strftime('%Y-%m-%d','{fixDate.Value.ToString("yyyy-MM-dd")}')";
            }
            else
            {
                if (startDate.HasValue)
                {
                    sql += $" AND datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{startDate.Value.ToString("yyyy-MM-dd HH:mm:ss")}')";
                }
            }
            if (!string.IsNullOrEmpty(Computer))
            {
                sql += $" AND COMPUTER IN (@Computer)";
            }

            if (!string.IsNullOrEmpty(protocol))
            {
                sql += $" AND PROTOCOL IN (@protocol)";
            }

            if (!string.IsNullOrEmpty(port))
            {
                sql += $" AND PORT IN (@port)";
            }
            if (direction > -1)
            {
                sql += $" AND  DIRECTION = @direction";
            }

            if (!string.IsNullOrEmpty(appName))
            {
                sql += $" AND APPLICATION_NAME IN (@appName)";
            }

            sql += " Group by USERNAME";

            using (SQLiteConnection connection = SqLiteBaseRepository.SimpleNetFilteringDbConnection())
            {
                connection.Open();
                var data = connection.Query<NetFiltering>(sql, new { direction, Computer, port, protocol, appName }, buffered: true);

                results = data.Select(l => l.Username).ToList();
            }

            return results;
        }

        /// <summary>
        /// Builds a series of summed RECORDS per application per EVENT_DATE under the filters. When
        /// the database file does not exist it returns null rather than an empty list, so callers
        /// must check for null before use.
        /// </summary>
        public List<NetFiltering> GetNetFilteringsByApplication(DateTime? startDate,
                                            DateTime? fixDate, string Computer = "", string user = "",
                                               string port = "", string protocol = "", int direction = -1, string appName ="")
        {
            if(!File.Exists(SqLiteBaseRepository.NetFilteringDbFile))
            {
                return null;
            }

            var data = new List<NetFiltering>();

            // query holds only the SELECT/FROM head. The conditions are collected separately in
            // sql because AddQueryLimit needs that bare condition text to reuse inside its
            // subquery.
            string query = "SELECT EVENT_DATE AS EventDate, APPLICATION_NAME AS ApplicationName, SUM(RECORDS) AS Records\r\n" +
                            "                        FROM NetFilterings WHERE";

            // The leading space and 1=1 let every later condition start with AND. They also keep
            // the text valid both after WHERE in the head and after Where inside AddQueryLimit.
            string sql = " 1=1";



            if (fixDate.HasValue)
            {
                sql += $" AND date(EVENT_DATE) = strftime('%Y-%m-%d','{fixDate.Value.ToString("yyyy-MM-dd")}')";
            }
            else
            {
                if (startDate.HasValue)
                {
                    sql += $" AND datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{startDate.Value.ToString("yyyy-MM-dd HH:mm:ss")}')";
                }
            }
            if (!string.IsNullOrEmpty(Computer))
            {
                sql += $" AND COMPUTER IN (@Computer)";
            }

            if (!string.IsNullOrEmpty(user))
            {
                sql += $" AND USERNAME IN (@user)";
            }
            if (!string.IsNullOrEmpty(protocol))
            {
                sql += $" AND PROTOCOL IN (@protocol)";
            }

            if (!string.IsNullOrEmpty(port))
            {
                sql += $" AND PORT IN (@port)";
            }

            if(direction > -1)
            {
                sql += $" AND  DIRECTION = @direction";
            }

            // Stays empty when the caller names applications, and in that case the series is
            // limited only by that filter, with no top-10 cap.
            string whereLimit = string.Empty;

            if(!string.IsNullOrEmpty(appName))
            {
                sql += $" AND APPLICATION_NAME IN (@appName)";
            }
            else
            {
                // This call comes after all other conditions are in sql, so the top applications
                // are ranked under the same date and filter conditions as the outer query. Moving
                // it earlier would rank them over a wider set of rows.
                whereLimit = AddQueryLimit(sql, "APPLICATION_NAME");
            }

            // The final shape is head + conditions + optional AND <limit subquery> + GROUP BY. The
            // @ placeholders inside the subquery resolve against the same parameter object because
            // both sit in one command text.
            query += sql + (string.IsNullOrEmpty(whereLimit) ? string.Empty : " AND " + whereLimit) + $" GROUP BY APPLICATION_NAME, EVENT_DATE";
            
            using (SQLiteConnection connection = SqLiteBaseRepository.SimpleNetFilteringDbConnection())
            {
                connection.Open();
                // buffered: true reads every row into memory before the connection is disposed, so
                // the returned list does not depend on the open connection.
                data = connection.Query<NetFiltering>(query, new { direction, Computer, user, port, protocol, appName }, buffered: true).ToList();
            }

            return data;
        }

        /// <summary>
        /// Builds the same per-date series of summed RECORDS keyed on COMPUTER. The computer filter
        /// is the one swapped for the top-10 cap, and the method returns null when the database
        /// file does not exist.
        /// </summary>
        public List<NetFiltering> GetNetFilteringsByComputer(DateTime? startDate,
                                            DateTime? fixDate, string Computer = "", string user = "",
                                               string port = "", string protocol = "", int direction = -1, string appName = "")
        {
            if (!File.Exists(SqLiteBaseRepository.NetFilteringDbFile))
            {
                return null;
            }

            var data = new List<NetFiltering>();

            string query = "SELECT EVENT_DATE AS EventDate, COMPUTER AS Computer, SUM(RECORDS) AS Records\r\n" +
                            "                        FROM NetFilterings WHERE";

            string sql = " 1=1";



            if (fixDate.HasValue)
            {
                sql += $" AND date(EVENT_DATE) = strftime('%Y-%m-%d','{fixDate.Value.ToString("yyyy-MM-dd")}')";
            }
            else
            {
                if (startDate.HasValue)
                {
                    sql += $" AND datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{startDate.Value.ToString("yyyy-MM-dd HH:mm:ss")}')";
                }
            }

            if (!string.IsNullOrEmpty(user))
            {
                sql += $" AND USERNAME IN (@user)";
            }
            if (!string.IsNullOrEmpty(protocol))
            {
                sql += $" AND PROTOCOL IN (@protocol)";
            }

            if (!string.IsNullOrEmpty(port))
            {
                sql += $" AND PORT IN (@port)";
            }

            if (direction > -1)
            {
                sql += $" AND  DIRECTION = @direction";
            }

            if (!string.IsNullOrEmpty(appName))
            {
                sql += $" AND APPLICATION_NAME IN (@appName)";
            }

            string whereLimit = string.Empty;

            // The computer condition comes after every other filter has been added. In the else
            // branch sql holds no computer condition, so AddQueryLimit ranks computers under all
            // the other filters.
            if (!string.IsNullOrEmpty(Computer))
            {
                sql += $" AND COMPUTER IN (@Computer)";
            }
            else
            {
                whereLimit = AddQueryLimit(sql, "COMPUTER");
            }

            query += sql + (string.IsNullOrEmpty(whereLimit) ? string.Empty : " AND " + whereLimit) + $" GROUP BY COMPUTER, EVENT_DATE";

            using (SQLiteConnection connection = SqLiteBaseRepository.SimpleNetFilteringDbConnection())
            {
                connection.Open();
                data = connection.Query<NetFiltering>(query, new { direction, Computer, user, port, protocol, appName }, buffered: true).ToList();
            }

            return data;
        }

        /// <summary>
        /// Builds a per-date series of summed RECORDS per DESTINATION_ADDRESS. No destination
        /// filter exists, so the top-10 cap is always applied and the series covers at most 10
        /// addresses. Returns null when the database file does not exist.
        /// </summary>
        public List<NetFiltering> GetNetFilteringsByDestinationAddress(DateTime? startDate,
                                            DateTime? fixDate, string Computer = "", string user = "",
                                               string port = "", string protocol = "", int direction = -1, string appName = "")
        {
            if (!File.Exists(SqLiteBaseRepository.NetFilteringDbFile))
            {
                return null;
            }

            var data = new List<NetFiltering>();

            string query = "SELECT EVENT_DATE AS EventDate, DESTINATION_ADDRESS AS DestinationAddress, SUM(RECORDS) AS Records\r\n" +
                            "                        FROM NetFilterings WHERE";

            string sql = " 1=1";



            if (fixDate.HasValue)
            {
                sql += $" AND date(EVENT_DATE) = strftime('%Y-%m-%d','{fixDate.Value.ToString("yyyy-MM-dd")}')";
            }
            else
            {
                if (startDate.HasValue)
                {
                    sql += $" AND datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{startDate.Value.ToString("yyyy-MM-dd HH:mm:ss")}')";
                }
            }
            if (!string.IsNullOrEmpty(Computer))
            {
                sql += $" AND COMPUTER IN (@Computer)";
            }

            if (!string.IsNullOrEmpty(user))
            {
                sql += $" AND USERNAME IN (@user)";
            }
            if (!string.IsNullOrEmpty(protocol))
            {
                sql += $" AND PROTOCOL IN (@protocol)";
            }

            if (!string.IsNullOrEmpty(port))
            {
                sql += $" AND PORT IN (@port)";
            }

            if (direction > -1)
            {
                sql += $" AND  DIRECTION = @direction";
            }

            if (!string.IsNullOrEmpty(appName))
            {
                sql += $" AND APPLICATION_NAME IN (@appName)";
            }

            // Always produces a non-empty condition, which is why the line below joins it with AND
            // unconditionally.
            string whereLimit = AddQueryLimit(sql, "DESTINATION_ADDRESS");

            query += sql + " AND " + whereLimit + $" GROUP BY DESTINATION_ADDRESS, EVENT_DATE";

            using (SQLiteConnection connection = SqLiteBaseRepository.SimpleNetFilteringDbConnection())
            {
                connection.Open();
                data = connection.Query<NetFiltering>(query, new { direction, Computer, user, port, protocol, appName }, buffered: true).ToList();
            }

            return data;
        }

        /// <summary>
        /// Builds a per-date series of summed RECORDS per PORT. A port filter replaces the top-10
        /// cap, and without one the cap picks the leading ports. Returns null when the database
        /// file does not exist.
        /// </summary>
        public List<NetFiltering> GetNetFilteringsByPorts(DateTime? startDate,
                                            DateTime? fixDate, string Computer = "", string user = "",
                                               string port = "", string protocol = "", int direction = -1, string appName = "")
        {
            if (!File.Exists(SqLiteBaseRepository.NetFilteringDbFile))
            {
                return null;
            }

            var data = new List<NetFiltering>();

            string query = "SELECT EVENT_DATE AS EventDate, PORT AS Port, SUM(RECORDS) AS Records\r\n" +
                            "                        FROM NetFilterings WHERE";

            string sql = " 1=1";



            if (fixDate.HasValue)
            {
                sql += $" AND date(EVENT_DATE) = strftime('%Y-%m-%d','{fixDate.Value.ToString("yyyy-MM-dd")}')";
            }
            else
            {
                if (startDate.HasValue)
                {
                    sql += $" AND datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{startDate.Value.ToString("yyyy-MM-dd HH:mm:ss")}')";
                }
            }
            if (!string.IsNullOrEmpty(Computer))
            {
                sql += $" AND COMPUTER IN (@Computer)";
            }

            if (!string.IsNullOrEmpty(user))
            {
                sql += $" AND USERNAME IN (@user)";
            }
            if (!string.IsNullOrEmpty(protocol))
            {
                sql += $" AND PROTOCOL IN (@protocol)";
            }

            if (direction > -1)
            {
                sql += $" AND  DIRECTION = @direction";
            }

            if (!string.IsNullOrEmpty(appName))
            {
                sql += $" AND APPLICATION_NAME IN (@appName)";
            }

            string whereLimit = string.Empty;

            // The port condition is added last, so in the else branch AddQueryLimit sees every
            // other filter but no port restriction.
            if (!string.IsNullOrEmpty(port))
            {
                sql += $" AND PORT IN (@port)";
            }
            else
            {
                whereLimit = AddQueryLimit(sql, "PORT");
            }

            query += sql + (string.IsNullOrEmpty(whereLimit) ? string.Empty : " AND " + whereLimit) + $" GROUP BY PORT, EVENT_DATE";

            using (SQLiteConnection connection = SqLiteBaseRepository.SimpleNetFilteringDbConnection())
            {
                connection.Open();
                data = connection.Query<NetFiltering>(query, new { direction, Computer, user, port, protocol, appName }, buffered: true).ToList();
            }

            return data;
        }

        /// <summary>
        /// Builds a per-date series of summed RECORDS per PROTOCOL. A protocol filter replaces the
        /// top-10 cap. Returns null when the database file does not exist.
        /// </summary>
        public List<NetFiltering> GetNetFilteringsByProtocol(DateTime? startDate,
                                            DateTime? fixDate, string Computer = "", string user = "",
                                               string port = "", string protocol = "", int direction = -1, string appName = "")
        {
            if (!File.Exists(SqLiteBaseRepository.NetFilteringDbFile))
            {
                return null;
            }

            var data = new List<NetFiltering>();

            string query = "SELECT EVENT_DATE AS EventDate, PROTOCOL AS Protocol, SUM(RECORDS) AS Records\r\n" +
                            "                        FROM NetFilterings WHERE";

            string sql = " 1=1";



            if (fixDate.HasValue)
            {
                sql += $" AND date(EVENT_DATE) = strftime('%Y-%m-%d','{fixDate.Value.ToString("yyyy-MM-dd")}')";
            }
            else
            {
                if (startDate.HasValue)
                {
                    sql += $" AND datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{startDate.Value.ToString("yyyy-MM-dd HH:mm:ss")}')";
                }
            }
            if (!string.IsNullOrEmpty(Computer))
            {
                sql += $" AND COMPUTER IN (@Computer)";
            }

            if (!string.IsNullOrEmpty(user))
            {
                sql += $" AND USERNAME IN (@user)";
            }

            if (!string.IsNullOrEmpty(port))
            {
                sql += $" AND PORT IN (@port)";
            }

            if (direction > -1)
            {
                sql += $" AND  DIRECTION = @direction";
            }

            if (!string.IsNullOrEmpty(appName))
            {
                sql += $" AND APPLICATION_NAME IN (@appName)";
            }

            string whereLimit = string.Empty;

            // Either the caller's protocols or the top-ranked protocols limit the series, never
            // both at once.
            if (!string.IsNullOrEmpty(protocol))
            {
                sql += $" AND PROTOCOL IN (@protocol)";
            }
            else
            {
                whereLimit = AddQueryLimit(sql, "PROTOCOL");
            }

            query += sql + (string.IsNullOrEmpty(whereLimit) ? string.Empty : " AND " + whereLimit) + $" GROUP BY PROTOCOL, EVENT_DATE";

            using (SQLiteConnection connection = SqLiteBaseRepository.SimpleNetFilteringDbConnection())
            {
                connection.Open();
                data = connection.Query<NetFiltering>(query, new { direction, Computer, user, port, protocol, appName }, buffered: true).ToList();
            }

            return data;
        }

        /// <summary>
        /// Builds a per-date series of summed RECORDS per SOURCE_ADDRESS. As with destinations,
        /// there is no filter for this column, so the top-10 cap always applies. Returns null when
        /// the database file does not exist.
        /// </summary>
        public List<NetFiltering> GetNetFilteringsBySourceAddress(DateTime? startDate,
                                            DateTime? fixDate, string Computer = "", string user = "",
                                               string port = "", string protocol = "", int direction = -1, string appName = "")
        {
            if (!File.Exists(SqLiteBaseRepository.NetFilteringDbFile))
            {
                return null;
            }

            var data = new List<NetFiltering>();

            string query = "SELECT EVENT_DATE AS EventDate, SOURCE_ADDRESS AS SourceAddress, SUM(RECORDS) AS Records\r\n" +
                            "                        FROM NetFilterings WHERE";

            string sql = " 1=1";



            if (fixDate.HasValue)
            {
                sql += $" AND date(EVENT_DATE) = strftime('%Y-%m-%d','{fixDate.Value.ToString("yyyy-MM-dd")}')";
            }
            else
            {
                if (startDate.HasValue)
                {
                    sql += $" AND datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{startDate.Value.ToString("yyyy-MM-dd HH:mm:ss")}')";
                }
            }
            if (!string.IsNullOrEmpty(Computer))
            {
                sql += $" AND COMPUTER IN (@Computer)";
            }

            if (!string.IsNullOrEmpty(user))
            {
                sql += $" AND USERNAME IN (@user)";
            }
            if (!string.IsNullOrEmpty(protocol))
            {
                sql += $" AND PROTOCOL IN (@protocol)";
            }

            if (!string.IsNullOrEmpty(port))
            {
                sql += $" AND PORT IN (@port)";
            }

            if (direction > -1)
            {
                sql += $" AND  DIRECTION = @direction";
            }

            if (!string.IsNullOrEmpty(appName))
            {
                sql += $" AND APPLICATION_NAME IN (@appName)";
            }

            // Built only after all filters are in sql, so the ten ranked source addresses reflect
            // the same conditions as the outer query.
            string whereLimit = AddQueryLimit(sql, "SOURCE_ADDRESS");

            query += sql + " AND " + whereLimit + $" GROUP BY SOURCE_ADDRESS, EVENT_DATE";

            using (SQLiteConnection connection = SqLiteBaseRepository.SimpleNetFilteringDbConnection())
            {
                connection.Open();
                data = connection.Query<NetFiltering>(query, new { direction, Computer, user, port, protocol, appName }, buffered: true).ToList();
            }

            return data;
        }

        /// <summary>
        /// Builds a per-date series of summed RECORDS per USERNAME. A user filter replaces the
        /// top-10 cap. Returns null when the database file does not exist.
        /// </summary>
        public List<NetFiltering> GetNetFilteringsByUser(DateTime? startDate,
                                            DateTime? fixDate, string Computer = "", string user = "",
                                               string port = "", string protocol = "", int direction = -1, string appName = "")
        {
            if (!File.Exists(SqLiteBaseRepository.NetFilteringDbFile))
            {
                return null;
            }

            var data = new List<NetFiltering>();

            string query = "SELECT EVENT_DATE AS EventDate, USERNAME AS Username, SUM(RECORDS) AS Records\r\n" +
                            "                        FROM NetFilterings WHERE";

            string sql = " 1=1";



            if (fixDate.HasValue)
            {
                sql += $" AND date(EVENT_DATE) = strftime('%Y-%m-%d','{fixDate.Value.ToString("yyyy-MM-dd")}')";
            }
            else
            {
                if (startDate.HasValue)
                {
                    sql += $" AND datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{startDate.Value.ToString("yyyy-MM-dd HH:mm:ss")}')";
                }
            }
            if (!string.IsNullOrEmpty(Computer))
            {
                sql += $" AND COMPUTER IN (@Computer)";
            }

            if (!string.IsNullOrEmpty(protocol))
            {
                sql += $" AND PROTOCOL IN (@protocol)";
            }

            if (!string.IsNullOrEmpty(port))
            {
                sql += $" AND PORT IN (@port)";
            }

            if (direction > -1)
            {
                sql += $" AND  DIRECTION = @direction";
            }

            if (!string.IsNullOrEmpty(appName))
            {
                sql += $" AND APPLICATION_NAME IN (@appName)";
            }

            string whereLimit = string.Empty;

            // The user condition is added last; without it, AddQueryLimit ranks users under the
            // date, computer, protocol, port, direction and application conditions.
            if (!string.IsNullOrEmpty(user))
            {
                sql += $" AND USERNAME IN (@user)";
            }
            else
            {
                whereLimit = AddQueryLimit(sql, "USERNAME");
            }

            query += sql + (string.IsNullOrEmpty(whereLimit) ? string.Empty : " AND " + whereLimit) + $" GROUP BY USERNAME, EVENT_DATE";

            using (SQLiteConnection connection = SqLiteBaseRepository.SimpleNetFilteringDbConnection())
            {
                connection.Open();
                data = connection.Query<NetFiltering>(query, new { direction, Computer, user, port, protocol, appName }, buffered: true).ToList();
            }

            return data;
        }


        /// <summary>
        /// Merges a batch of counts into the table. A row matching on all nine descriptive columns
        /// gets its RECORDS raised by the incoming Records, and otherwise a new row is written with
        /// Records as given. Does nothing when the database file does not exist.
        /// </summary>
        public void UpdateOrInsertMultipleNetFilterings(IEnumerable<NetFiltering> netFilterings)
        {
            if (!File.Exists(SqLiteBaseRepository.NetFilteringDbFile))
            {
                return;
            }

            string query = string.Empty;

            using (SQLiteConnection connection = SqLiteBaseRepository.SimpleNetFilteringDbConnection())
            {
                connection.Open();

                // The ID value is the existing row's ID, found through the nine-column match.
                // Under INSERT OR REPLACE, reusing that ID overwrites the old row instead of
                // adding a second one, provided ID is the table's unique key. With no match the
                // subselect yields NULL, and COALESCE then falls back to @Records alone: stored 5
                // plus incoming 3 gives 8, while no match gives 3.
                query = "INSERT OR REPLACE INTO NetFilterings (ID, EVENT_DATE, COMPUTER, USERNAME, PORT, PROTOCOL, SOURCE_ADDRESS, DESTINATION_ADDRESS, DIRECTION, APPLICATION_NAME, RECORDS) VALUES\r\n" +
                    "                                                ((SELECT ID FROM NetFilterings WHERE EVENT_DATE = @EventDate AND\r\n" +
                    "                                                                                            COMPUTER = @Computer AND\r\n" +
                    "                                                                                            USERNAME = @Username AND\r\n" +
                    "                                                                                            PORT = @Port AND\r\n" +
                    "                                                                                            PROTOCOL = @Protocol AND\r\n" +
                    "                                                                                            SOURCE_ADDRESS = @SourceAddress AND\r\n" +
                    "                                                                                            DESTINATION_ADDRESS = @DestinationAddress AND\r\n" +
                    "                                                                                            DIRECTION = @Direction AND\r\n" +
                    "                                                                                            APPLICATION_NAME = @ApplicationName),\r\n" +
                    "                                                @EventDate,\r\n" +
                    "                                                @Computer,\r\n" +
                    "                                                @Username,\r\n" +
                    "                                                @Port,\r\n" +
                    "                                                @Protocol,\r\n" +
                    "                                                @SourceAddress,\r\n" +
                    "                                                @DestinationAddress,\r\n" +
                    "                                                @Direction,\r\n" +
                    "                                                @ApplicationName,\r\n" +
                    "                                                COALESCE((SELECT RECORDS FROM NetFilterings WHERE EVENT_DATE = @EventDate AND\r\n" +
                    "                                                                                            COMPUTER = @Computer AND\r\n" +
                    "                                                                                            USERNAME = @Username AND\r\n" +
                    "                                                                                            PORT = @Port AND\r\n" +
                    "                                                                                            PROTOCOL = @Protocol AND\r\n" +
                    "                                                                                            SOURCE_ADDRESS = @SourceAddress AND\r\n" +
                    "                                                                                            DESTINATION_ADDRESS = @DestinationAddress AND\r\n" +
                    "                                                                                            DIRECTION = @Direction AND\r\n" +
                    "                                                                                            APPLICATION_NAME = @ApplicationName) + @Records, @Records))"
                    ;

                // Passing an enumerable makes Dapper run the statement once per element, binding
                // each element's properties by name. Later elements see earlier writes, so two
                // items with the same key in one batch add up: 3 and then 4 onto a stored 5 give
                // 12.
                connection.Execute(query, netFilterings);
            }
        }

        /// <summary>
        /// Returns a condition, not a full query: objectToLimit IN (values of that column from the
        /// ten largest (value, Event_date) groups by summed Records under the given conditions).
        /// Because ranking is per value per day, one value can fill several of the ten slots. If
        /// the top groups are A on 6 days and B on 4, the set is just {A, B}. objectToLimit is
        /// spliced in as raw column text.
        /// </summary>
        private static string AddQueryLimit(string conditions, string objectToLimit)
        {
            string sql = string.Empty;

            sql += objectToLimit + " IN (Select distinct " + objectToLimit + " from NetFilterings Where ";
            // The conditions text is dropped in right after Where, so it must begin with a
            // complete expression, such as the 1=1 prefix the callers supply. Event_date refers to
            // EVENT_DATE because SQLite identifiers are case-insensitive.
            sql += conditions + $" Group By  {objectToLimit},Event_date\r\n" +
                            "                            order by   Sum(Records) desc\r\n" +
                            "                            limit 10)";

            return sql;
        }
    }
}
