/*
 * Stand-in for System.Data.OracleClient, the client of an Oracle server, which cannot be had here
 * (Mono's copy needs the vendor's client libraries, and there is no Oracle server). Only the
 * members the Oracle audit collector (038) calls are here. The server a connection's Data Source
 * names (HOST, and SERVICE_NAME or SID) is a SQLite database on this machine, the file
 * Data/OracleServers/<host>/<service name or SID>.db under the folder of this assembly (bin/),
 * which a try or test fills; credentials are not checked. The statements are handed to SQLite
 * (Debian's Mono.Data.Sqlite) after the Oracle forms it lacks are put in its terms: SYS.X is X,
 * TO_DATE('text', 'mask') the text (dates are kept as 'YYYY-MM-DD HH24:MI:SS' texts), names such as
 * AUD$ or TIMESTAMP# are quoted. As Oracle's client does, rows come back with numbers as decimal
 * and dates as DateTime. A missing database is refused as a server that does not listen.
 * Compiled into OracleCollector.dll by OracleCollector/OracleCollector.csproj.
 */
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.OracleClient
{
    public sealed class OracleConnection : IDisposable
    {
        private readonly string m_connectionString;
        internal SqliteConnection m_sqlite;

        public OracleConnection(string connectionString)
        {
            m_connectionString = connectionString;
        }

        public ConnectionState State
        {
            get { return m_sqlite == null ? ConnectionState.Closed : ConnectionState.Open; }
        }

        private string Part(string name)
        {
            Match match = Regex.Match(m_connectionString, @"\(" + name + @"=([^)]*)\)", RegexOptions.IgnoreCase);
            return match.Success ? match.Groups[1].Value.Trim() : null;
        }

        public void Open()
        {
            string host = Part("HOST");
            string service = Part("SERVICE_NAME") ?? Part("SID");
            string file = host == null || service == null ? null : Path.Combine(Path.Combine(Path.Combine(Path.Combine(
                Path.GetDirectoryName(typeof(OracleConnection).Assembly.Location), "Data"), "OracleServers"), host), service + ".db");
            if (file == null || !File.Exists(file))
                throw new InvalidOperationException("ORA-12541: TNS:no listener (" + host + ", " + service + ")");
            m_sqlite = new SqliteConnection("Data Source=" + file);
            m_sqlite.Open();
        }

        public void Close()
        {
            SqliteConnection sqlite = m_sqlite;
            m_sqlite = null;
            if (sqlite != null)
                sqlite.Close();
        }

        public void Dispose()
        {
            Close();
        }

        internal SqliteCommand CreateCommand(string sql)
        {
            if (m_sqlite == null)
                throw new InvalidOperationException("Invalid operation. The connection is closed.");
            sql = Regex.Replace(sql, @"\bSYS\.", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"TO_DATE\s*\(\s*('[^']*')\s*,\s*'[^']*'\s*\)", "$1", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"\b[A-Za-z_][A-Za-z0-9_]*[#$][A-Za-z0-9_#$]*", "\"$0\"");
            return new SqliteCommand(sql, m_sqlite);
        }
    }

    public sealed class OracleCommand
    {
        private readonly string m_sql;
        private readonly OracleConnection m_connection;

        public OracleCommand(string sql, OracleConnection connection)
        {
            m_sql = sql;
            m_connection = connection;
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = m_connection.CreateCommand(m_sql))
                return command.ExecuteNonQuery();
        }
    }

    public sealed class OracleDataAdapter
    {
        private readonly string m_sql;
        private readonly OracleConnection m_connection;

        public OracleDataAdapter(string sql, OracleConnection connection)
        {
            m_sql = sql;
            m_connection = connection;
        }

        /// <summary>
        /// Adds the rows of the query to the table, one at a time (each raises RowChanged); the
        /// columns are added when the table has none. Closing the connection meanwhile ends it
        /// with an exception.
        /// </summary>
        public int Fill(DataTable table)
        {
            int count = 0;
            using (SqliteCommand command = m_connection.CreateCommand(m_sql))
            using (SqliteDataReader reader = command.ExecuteReader())
            {
                if (table.Columns.Count == 0)
                {
                    for (int i = 0; i < reader.FieldCount; i++)
                        table.Columns.Add(reader.GetName(i).ToUpperInvariant(), ClientType(reader.GetFieldType(i)));
                }
                while (reader.Read())
                {
                    if (m_connection.m_sqlite == null)
                        throw new InvalidOperationException("ORA-03113: end-of-file on communication channel");
                    object[] values = new object[reader.FieldCount];
                    for (int i = 0; i < values.Length; i++)
                    {
                        object value = reader.GetValue(i);
                        Type type = table.Columns[i].DataType;
                        values[i] = value is DBNull || value.GetType() == type ? value
                            : type == typeof(DateTime) ? DateTime.Parse(value.ToString()) : Convert.ChangeType(value, type);
                    }
                    table.Rows.Add(values);
                    count++;
                }
            }
            return count;
        }

        private static Type ClientType(Type sqliteType)
        {
            if (sqliteType == typeof(long) || sqliteType == typeof(int) || sqliteType == typeof(short) || sqliteType == typeof(double)
                || sqliteType == typeof(float) || sqliteType == typeof(decimal) || sqliteType == typeof(bool))
                return typeof(decimal);
            return sqliteType == typeof(DateTime) || sqliteType == typeof(byte[]) ? sqliteType : typeof(string);
        }
    }
}
