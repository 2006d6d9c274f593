/*
 * Keeps per-check, per-computer, per-date success and failure counts in the Monitoring table: old
 * rows are pruned by day, incoming items are merged by adding their counts, and the whole table
 * can be read back. Each call gets its own connection from MonitoringDbConnection, which creates
 * the file, table and indexes on first use.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Linq;
using Dapper;
using SqliteCacheRepositories.Model;

namespace SqliteCacheRepositories.Data
{
    public static class MonitoringRepository
    {
        /// <summary>
        /// Deletes rows dated before startDate's day and vacuums to shrink the file; with no
        /// existence check, a missing database is created first.
        /// </summary>
        public static void DeleteExpiredEvents(DateTime startDate)
        {
            using (var conn = SqLiteBaseRepository.MonitoringDbConnection())
            {
                conn.Open();
                string sql = "DELETE FROM Monitoring WHERE ";
                sql += string.Format("date([EVENT_DATE]) < strftime('%Y-%m-%d','{0}')", startDate.ToString("yyyy-MM-dd"));
                conn.Execute(sql);
                using (SQLiteCommand command = conn.CreateCommand())
                {
                    command.CommandText = "vacuum;";
                    command.ExecuteNonQuery();
                }
                conn.Close();
            }
        }

        /// <summary>
        /// Rows are keyed by CheckId, Computer and Event_Date, and the four lookups share one WHERE
        /// clause. A found Id makes INSERT OR REPLACE overwrite that row; a NULL Id inserts a new
        /// one. The three counters add to stored values, e.g. SucceedCount 4 stored plus 2 incoming
        /// gives 6, while CheckName, CheckType and IsLinux take the incoming values.
        /// </summary>
        public static void UpdateOrInsert(MonitoringDashboardItem[] items)
        {
            using (var conn = SqLiteBaseRepository.MonitoringDbConnection())
            {
                string whereClause = @"WHERE ([CheckId] = @CheckId)  AND
                        ([COMPUTER] = @Computer) AND
                        ([EVENT_DATE] = @Event_Date)
                        ";
                string idNumberSQL = String.Format("SELECT {0} FROM Monitoring {1} ", "[Id]", whereClause);
                string succeedCountSQL = String.Format("SELECT {0} FROM Monitoring {1} ", "[SucceedCount]", whereClause);
                string failedCountSQL = String.Format("SELECT {0} FROM Monitoring {1} ", "[FailedCount]", whereClause);
                string failedEventsSQL = String.Format("SELECT {0} FROM Monitoring {1} ", "[GeneratedEvents]", whereClause);

                string sql = String.Format(@"INSERT OR REPLACE INTO Monitoring
                    ( 
                        [ID],
                        [Event_Date],
                        [Computer],
                        [CheckId],
                        [CheckName], 
                        [CheckType], 
                        [IsLinux], 
                        [SucceedCount], 
                        [FailedCount], 
                        [GeneratedEvents]
                    ) 
                    VALUES
                    (
                        ({0}),
                        @Event_Date,
                        @Computer,
                        @CheckId,
                        @CheckName,
                        @CheckType,
                        @IsLinux,
                        COALESCE(({1}) + @SucceedCount, @SucceedCount),
                        COALESCE(({2}) + @FailedCount, @FailedCount),
                        COALESCE(({3}) + @GeneratedEvents, @GeneratedEvents)
                    )
                    ", idNumberSQL, succeedCountSQL, failedCountSQL, failedEventsSQL);
                conn.Open();
                // Dapper runs the statement once per array element.
                conn.Execute(sql, items);
                conn.Close();
            }
        }

        /// <summary>
        /// Returns every row mapped by column name onto the item type, as an empty array when the
        /// table has none.
        /// </summary>
        public static MonitoringDashboardItem[] GetData()
        {
            List<MonitoringDashboardItem> list = new List<MonitoringDashboardItem>();

            using (var conn = SqLiteBaseRepository.MonitoringDbConnection())
            {
                string sql = "SELECT * FROM [Monitoring]";
                conn.Open();

                list = conn.Query<MonitoringDashboardItem>(sql, null, buffered: true).ToList();
                conn.Close();
            }

            return list.ToArray();
        }
    }
}
