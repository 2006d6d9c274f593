/*
 * Stores per-computer logon counts in a SQLite Logons table, using Dapper for parameter binding
 * and row mapping. Each method takes a fresh connection from the base class, opens it and disposes
 * it, so calls share no connection state. Reads filter by either one calendar day or a start
 * instant, plus optional success and work-hours flags where the value 2 means no filter. Writes
 * either append rows or merge counts into the row with the same date, computer, user and flags.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Dapper;
using SqliteCacheRepositories.Model;

namespace SqliteCacheRepositories.Data
{
    public class LogonsRepository : SqLiteBaseRepository, ILogonsRepository
    {
        /// <summary>
        /// Removes rows whose EVENT_DATE falls on a day before startDate's day, then vacuums so the
        /// file gives back the freed space; rows on startDate's own day stay because the comparison
        /// is strict and uses only the date part.
        /// </summary>
        public void DeleteExpiredEvents(DateTime startDate)
        {
            // Returning here skips SimpleLogonDbConnection, which would otherwise create an empty
            // database only to delete nothing.
            if (!File.Exists(LogonDbFile))
            {
                return;
            }

            using (var conn = SimpleLogonDbConnection())
            {
                conn.Open();
                string sql = "Delete from Logons WHERE ";
                sql += string.Format("date(EVENT_DATE) < strftime('%Y-%m-%d','{0}')", startDate.ToString("yyyy-MM-dd"));
                conn.Execute(sql);
                using (SQLiteCommand command = conn.CreateCommand())
                {
                    command.CommandText = "vacuum;";
                    command.ExecuteNonQuery();
                }
            }
        }

        /// <summary>
        /// Returns each distinct computer among matching rows, with fixDate taking precedence over
        /// startDate. succeeded and inWorkHours filter only when below 2, so 0 or 1 selects that
        /// flag and the default 2 leaves it open. With no file check here, a missing database is
        /// created empty and the list comes back empty.
        /// </summary>
        public List<string> GetAvailableComputers(DateTime? startDate, DateTime? fixDate, int inWorkHours = 2, int succeeded = 2)
        {
            List<string> computers = new List<string>();
            // If neither date is given, an always-true condition follows the WHERE.
            string query = "Select COMPUTER from Logons WHERE";
            if (fixDate.HasValue)
            {
                // fixDate matches a whole calendar day, while startDate below is a strict
                // greater-than down to the second.
                query += string.Format(" date(EVENT_DATE) = strftime('%Y-%m-%d','{0}')", fixDate.Value.ToString("yyyy-MM-dd"));
            }
            else if (startDate.HasValue)
            {
                query += string.Format(" datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{0}')", startDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
            }
            else
            {
                query += " 1 = 1";
            }

            if (succeeded < 2)
            {
                query += " AND  SUCCEEDED = @succeeded";
            }
            if (inWorkHours < 2)
            {
                query += " AND IN_WORK_HOURS = @inWorkHours";
            }
            query += " Group by COMPUTER";

            using (var conn = SimpleLogonDbConnection())
            {
                conn.Open();
                var result = conn.Query<Logon>(query, new { inWorkHours, succeeded }, buffered: true);
                computers =
                    result.Select(
                            l => l.Computer).ToList();
                return computers;
            }
        }

        /// <summary>
        /// Returns null both when the database file is missing and when no row has the given id.
        /// </summary>
        public Logon GetLogon(long id)
        {
            if (!File.Exists(LogonDbFile))
            {
                return null;
            }
            Logon logon;
            using (var conn = SimpleLogonDbConnection())
            {
                conn.Open();
                logon = conn.Query<Logon>(@"SELECT ID AS Id, EVENT_DATE AS EventDate, COMPUTER, USERNAME, IN_WORK_HOURS AS InWorkHours, SUCCEEDED, RECORDS
            FROM Logons
            WHERE Id = @id",
                new { id }, buffered: true).FirstOrDefault();
            }
            return logon;
        }

        /// <summary>
        /// Returns null when the file is missing, otherwise a possibly empty list of per-user,
        /// per-date record sums restricted to the users picked by AddQueryLimit. Filters follow
        /// GetAvailableComputers; a non-empty computer is compared as a single value.
        /// </summary>
        public List<Logon> GetLogons(DateTime? startDate, DateTime? fixDate, string computer = "",
            int inWorkHours = 2, int succeeded = 2)
        {
            if (!File.Exists(LogonDbFile))
            {
                return null;
            }
            List<Logon> logons;
            using (var conn = SimpleLogonDbConnection())
            {
                string query = @"SELECT EVENT_DATE AS EventDate, COMPUTER, USERNAME, Sum(RECORDS) AS Records
                        FROM Logons WHERE";
                // The conditions are kept apart because they are used twice, in the outer WHERE
                // and inside the ranking subquery, so the top users are picked from the same
                // filtered rows that are then summed.
                string conditions = string.Empty;
                if (fixDate.HasValue)
                {
                    conditions += string.Format(" date(EVENT_DATE) = strftime('%Y-%m-%d','{0}')", fixDate.Value.ToString("yyyy-MM-dd"));
                }
                else if (startDate.HasValue)
                {
                    conditions += string.Format(" datetime(EVENT_DATE) >strftime('%Y-%m-%d %H:%M:%S','{0}')", startDate.Value.ToString("yyyy-MM-dd HH:mm:ss"));
                }
                else
                {
                    conditions += " 1 = 1";
                }
                if (!string.IsNullOrEmpty(computer))
                {
                    conditions += " AND COMPUTER IN (@computer)";
                }
                if (succeeded < 2)
                {
                    conditions += " AND  SUCCEEDED = @succeeded";
                }
                if (inWorkHours < 2)
                {
                    conditions += " AND IN_WORK_HOURS = @inWorkHours";
                }
                string limits = AddQueryLimit(conditions, "USERNAME");
                query += conditions + " AND " + limits + " GROUP BY USERNAME, EVENT_DATE";
                conn.Open();
                logons = conn.Query<Logon>(query,
                    new { computer, succeeded, inWorkHours }, buffered: true).ToList();
            }
            return logons;
        }
        /// <summary>
        /// Builds an IN clause limiting objectToLimit to values from a subquery over the same
        /// conditions, grouped by that column and Event_date, ordered by summed Records from
        /// highest and capped at 10 rows. objectToLimit is pasted in as text, so it must be a
        /// Logons column name.
        /// </summary>
        private static string AddQueryLimit(string conditions, string objectToLimit)
        {
            string limitQuery = string.Empty;
            limitQuery += objectToLimit + " IN (Select distinct " + objectToLimit + " from Logons Where ";
            limitQuery += conditions;
            limitQuery += @" Group By  " + objectToLimit + @",Event_date
                            order by   Sum(Records) desc
                            limit 10)";
            return limitQuery;
        }

        /// <summary>
        /// last_insert_rowid runs in the same command on the same connection, so it reports this
        /// insert's id, which is written back into logon.Id.
        /// </summary>
        public void SaveLogon(Logon logon)
        {
            using (var conn = SimpleLogonDbConnection())
            {
                conn.Open();
                logon.Id = conn.Query<long>(@"INSERT INTO Logons
            ( EVENT_DATE, COMPUTER, USERNAME, IN_WORK_HOURS, SUCCEEDED, RECORDS) VALUES
            ( @EventDate, @Computer, @Username, @InWorkHours, @Succeeded, @Records );
            select last_insert_rowid()", logon, buffered: true).First();
            }
        }

        /// <summary>
        /// Dapper runs the insert once per list element; an empty list inserts nothing, and no ids
        /// are read back.
        /// </summary>
        public void SaveMultipleLogons(List<Logon> logons)
        {
            string query = @"INSERT INTO Logons
            ( EVENT_DATE, COMPUTER, USERNAME, IN_WORK_HOURS, SUCCEEDED, RECORDS) VALUES
            ( @EventDate, @Computer, @Username, @InWorkHours, @Succeeded, @Records )";
            using (var conn = SimpleLogonDbConnection())
            {
                conn.Open();
                conn.Execute(query, logons);
            }
        }

        /// <summary>
        /// Merges each logon into the row sharing EVENT_DATE, COMPUTER, USERNAME, IN_WORK_HOURS and
        /// SUCCEEDED by adding its Records; does nothing when the file is missing.
        /// </summary>
        public void UpdateOrInsertMultipleLogons(IEnumerable<Logon> logons)
        {
            if (!File.Exists(LogonDbFile))
            {
                return;
            }
            using (var conn = SimpleLogonDbConnection())
            {
                conn.Open();
                // On a match its ID is reused, so INSERT OR REPLACE overwrites that row with
                // RECORDS as old plus new, for example 5 stored and 3 incoming gives 8. With no
                // match the ID subquery is NULL, a fresh id is assigned, and since NULL plus a
                // number is NULL, COALESCE falls back to @Records.
                string query = @"INSERT OR REPLACE INTO Logons (ID, EVENT_DATE, COMPUTER, USERNAME, IN_WORK_HOURS, SUCCEEDED, RECORDS) VALUES
                                                ((SELECT ID FROM Logons WHERE EVENT_DATE = @EventDate AND
                                                                                            COMPUTER = @Computer AND
                                                                                            USERNAME = @Username AND
                                                                                            IN_WORK_HOURS = @InWorkHours AND
                                                                                            SUCCEEDED = @Succeeded),
                                                @EventDate,
                                                @Computer,
                                                @Username,
                                                @InWorkHours,
                                                @Succeeded,
                                                COALESCE((SELECT RECORDS FROM Logons WHERE EVENT_DATE = @EventDate AND
                                                                                            COMPUTER = @Computer AND
                                                                                            USERNAME = @Username AND
                                                                                            IN_WORK_HOURS = @InWorkHours AND
                                                                                            SUCCEEDED = @Succeeded) + @Records, @Records))";
                conn.Execute(query, logons);
            }
        }
    }
}
