using System;
using System.Data;
using System.Data.Odbc;

namespace ODBCModuleWrapper
{
    public unsafe partial class DBAccessWr
    {
        /// <summary>
        /// The data source Connect() opens: the ODBC data source "EventsManager", defined in
        /// unixODBC's odbc.ini (/etc/odbc.ini, ~/.odbc.ini).
        /// </summary>
        public const string DefaultConnectionString = "DSN=EventsManager";

        ~DBAccessWr()
        {
            Dispose(false);
        }

        private OdbcConnection Connection
        {
            get { return NativeMethods.Object<OdbcConnection>(m_pDbAccess); }
        }

        public bool Connect()
        {
            return Connect(DefaultConnectionString);
        }

        /// <summary>
        /// Opens the data source of an ODBC connection string; false when it cannot be opened.
        /// </summary>
        public bool Connect(string connectionString)
        {
            try
            {
                Connection.ConnectionString = connectionString;
                Connection.Open();
                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Cannot connect to the ODBC data source: {0}", ex.Message);
                return false;
            }
        }

        public void Disconnect()
        {
            Connection.Close();
        }

        public bool IsConnected()
        {
            return Connection.State == ConnectionState.Open;
        }

        /// <summary>
        /// The records a query returns; null when it fails.
        /// </summary>
        public ODBCRecordSetWr CreateRecordSet(string query)
        {
            try
            {
                DataTable table = new DataTable();
                using (OdbcDataAdapter adapter = new OdbcDataAdapter(query, Connection))
                    adapter.Fill(table);
                return new ODBCRecordSetWr((IODBCRecordSet*)NativeMethods.Alloc(table));
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Query {0} failed: {1}", query, ex.Message);
                return null;
            }
        }

        /// <summary>
        /// The first value a query returns, as a number.
        /// </summary>
        public long ExecuteScalarQuery(string query)
        {
            using (OdbcCommand command = new OdbcCommand(query, Connection))
                return Convert.ToInt64(command.ExecuteScalar());
        }
    }
}
