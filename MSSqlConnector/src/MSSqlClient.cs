using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Text;

namespace MSSqlConnector
{
    /// <summary>
    /// Client for SQL servers.
    /// </summary>
    public class MSSqlClient : IDisposable
    {
        /// <summary>
        /// Database names are lowercased by DatabaseExists before this runs, so the database is
        /// created under the lowercased name with a case-insensitive collation.
        /// </summary>
        const string SqlQueryCreateDatabase = "create database [{0}] COLLATE sql_latin1_general_cp1_ci_as";
        /// <summary>
        /// The column and table values are only escaped for single quotes, which is what
        /// GetColumnType does before formatting.
        /// </summary>
        const string SqlQueryGetColumnType = "SELECT top 1 TYPE_NAME(system_type_id) as type_name FROM sys.tables AS t INNER JOIN sys.columns c ON t.OBJECT_ID = c.OBJECT_ID where c.name = '{0}' and t.name = '{1}'";
        const string SqlQueryGetTable = "select TABLE_NAME from INFORMATION_SCHEMA.TABLES where TABLE_TYPE='BASE TABLE' and TABLE_NAME = '{0}'";
        const string SqlQuerySetSimpleRecovery = "ALTER DATABASE [{0}] SET RECOVERY Simple";

        SqlConnection connection;

        /// <summary>
        /// The connection information.
        /// </summary>
        public ConnectionInfo ConnectionInfo { get; set; }

        /// <summary>
        /// The database name.
        /// </summary>
        public string DatabaseName { get; set; }

        /// <summary>
        /// The name of the table.
        /// </summary>
        public string TableName { get; set; }

        /// <summary>
        /// Tries to connect to the server using the
        /// connection information provided.
        /// </summary>
        /// <param name="message">Execution message.</param>
        /// <returns></returns>
        public bool ConnectToServer(out string message)
        {
            if (ConnectionInfo == null)
            {
                LANDETROLog.LogError("No connection info specified.");
                message = Res.SqlErrorUnspecified;
                return false;
            }

            bool success = true;

            // The message starts as OK and is replaced only when the connect attempt throws.
            message = Res.SqlMsgOk;

            try
            {
                //Try to create and open the connection to the server.
                connection = new SqlConnection(ConnectionInfo.CreateConnectionString());
                connection.Open();
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Unexpected exception: {0}", ex.Message);
                message = String.Format(Res.SqlErrorCannotConnect, ex.Message);
                success = false;
            }

            return success;
        }

        /// <summary>
        /// Creates a new table if none exists with the same name.
        /// The SQL connection must be already oppened.
        /// </summary>
        /// <param name="columns">Column definitions.</param>
        /// <returns>True if the table was created successfully.</returns>
        public bool CreateTable(IEnumerable<ColumnDefinition> columns)
        {
            try
            {
                string query;
                if (BuildCreateTableQuery(columns, out query))
                {
                    using (SqlCommand cmd = new SqlCommand(query, connection))
                    {
                        // Every command in this class uses a 600-second timeout.
                        cmd.CommandTimeout = 600;
                        // BuildCreateTableQuery must run with a nonempty column list; an empty
                        // list would strip the '(' and produce invalid SQL.
                        cmd.ExecuteNonQuery();
                    }
                }
                else
                {
                    LANDETROLog.LogError("An error has occurred when building create table query.");
                    return false;
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                return false;
            }

            return true;
        }

        public bool DatabaseExists(out string message)
        {
            bool exists = false;

            message = string.Empty;

            try
            {
                // This lowercases DatabaseName permanently, which changes the name used by
                // CreateDatabase, UseDatabase and later messages.
                DatabaseName = DatabaseName.ToLowerInvariant();

                SqlCommand cmd = new SqlCommand("sp_databases", connection);
                cmd.CommandTimeout = 600;
                cmd.CommandType = CommandType.StoredProcedure;

                SqlDataReader reader = cmd.ExecuteReader();
                while (reader.Read())
                {
                    // sp_databases returns the database name in its first column; both sides are
                    // lowercased so the match ignores case.
                    if (reader.GetString(0).ToLowerInvariant() == DatabaseName)
                    {
                        exists = true;
                        break;
                    }
                }
                reader.Close();

                // A failed query is caught below and also returns false, which makes the caller
                // try to create the database.
                if (exists == false)
                {
                    LANDETROLog.LogWarning("Database does not exist");
                    message = String.Format(Res.SqlErrorDatabaseDoesNotExists, DatabaseName);
                }
                else
                {
                    message = Res.SqlMsgOk;
                }

            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                exists = false;
            }
            return exists;
        }

        /// <summary>
        /// Creates a database based on the name defined on the
        /// SqlConnection object.
        /// </summary>
        /// <returns>True if created or False in case of problems.</returns>
        public bool CreateDatabase()
        {
            try
            {
                LANDETROLog.LogInfo("Creating database");

                /*We first need to remove ']' from the database name,
                 * doing so by simply replacing ']' with ']]'.
                 */
                string query = String.Format(SqlQueryCreateDatabase, DatabaseName.Replace("]", "]]"));

                //Creates the database.
                using (SqlCommand cmd = new SqlCommand(query, connection))
                {
                    cmd.CommandTimeout = 600;
                    cmd.ExecuteNonQuery();
                }

                LANDETROLog.LogInfo("Database created successfully.");
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                return false;
            }

            return true;
        }

        /// <summary>
        /// Disconnects the server and releases all the resources used
        /// by the MSSqlClient.
        /// </summary>
        public void DisconnectFromServer()
        {
            if (connection != null)
            {
                try
                {
                    // After a disconnect the field is cleared, so GetMajorVersion then reports
                    // "not connected".
                    connection.Close();
                }
                catch (Exception ex)
                {
                    LANDETROLog.LogException(ex);
                }

                connection = null;
            }
        }

        /// <summary>
        /// Dispose this.
        /// </summary>
        public void Dispose()
        {
            if (connection != null)
            {
                try
                {
                    // Dispose closes only open or broken connections and leaves the field set,
                    // unlike DisconnectFromServer.
                    if (connection.State == ConnectionState.Open ||
                        connection.State == ConnectionState.Broken)
                    {
                        connection.Close();
                    }
                }
                catch (Exception ex)
                {
                    // Logging errors are swallowed so that Dispose never throws.
                    try { LANDETROLog.LogException(ex); }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Checks if a given table name exists.
        /// </summary>
        /// <returns>True if it exists, false otherwise.</returns>
        public bool TableExists()
        {
            if (string.IsNullOrEmpty(TableName))
            {
                LANDETROLog.LogError("No table name specified.");
                return false;
            }

            bool exists = false;

            //Clean the table names so it's SQL friendly.
            string tableName = TableName.Replace("'", "''");
            tableName = tableName.Replace("_", "[_]");
            tableName = tableName.Replace("%", "[%]");
            try
            {

                /*Used the system stored procedure because if check INFORMATION_SCHEMA.TABLES it
                 * doesn't return the table names correctly.
                 * It gives the following error: AL008: SQLServer Error: 203, Argument data type ntext
                 * is invalid for argument 1 of upper function
                 */
                string query = String.Format("EXEC sp_tables @table_name = '{0}'", tableName);

                SqlCommand cmd = new SqlCommand(query, connection);
                cmd.CommandTimeout = 600;
                SqlDataReader reader = cmd.ExecuteReader();
                // Any returned row counts as existing; a query error leaves the result false.
                exists = reader.Read();
                if (!exists)
                {
                    LANDETROLog.LogWarning("Table {0} not exist", TableName);
                }

                reader.Close();
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
            }

            return exists;
        }

        /// <summary>
        /// Updates a table.
        /// </summary>
        /// <param name="neededColumns">Columns that should be added if they aren't already.</param>
        /// <returns></returns>
        public bool UpdateTable(IEnumerable<ColumnDefinition> neededColumns)
        {
            try
            {
                string query;
                // A false result here means either no table name or no missing columns, and both
                // skip the alter and still return true.
                if (BuildUpdateTableQuery(neededColumns, out query))
                {
                    LANDETROLog.LogInfo("Running update table query: {0}", query);

                    using (SqlCommand cmd = new SqlCommand(query, connection))
                    {
                        cmd.CommandTimeout = 600;
                        cmd.ExecuteNonQuery();
                    }
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                return false;
            }

            return true;
        }


        /// <summary>
        /// Selects the database using 'use'.
        /// </summary>
        /// <returns>True if 'use' was successfull.</returns>
        public bool UseDatabase(out string message)
        {
            try
            {
                if (string.IsNullOrEmpty(DatabaseName))
                {
                    LANDETROLog.LogError("No database name specified.");
                    message = Res.SqlErrorUnspecified;
                    return false;
                }

                // Changing the database to a non existant one would throw an exception.
                string query = String.Format("use [{0}]", DatabaseName.Replace("]", "]]"));

                using (SqlCommand cmd = new SqlCommand(query, connection))
                {
                    cmd.CommandTimeout = 600;
                    cmd.ExecuteNonQuery();
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                message = string.Format(Res.SqlErrorDatabaseCannotUse, DatabaseName);
                return false;
            }

            message = Res.SqlMsgOk;
            return true;
        }

        /// <summary>
        /// Gets the DataTable (using the already oppened connection).
        /// </summary>
        /// <param name="table">The resulting DataTable.</param>
        /// <param name="columns">Columns to add.</param>
        /// <returns>True if the table was created.</returns>
        public bool GetDataTable(out DataTable table, IEnumerable<ColumnDefinition> columns)
        {
            try
            {
                string query = BuildSelectQuery(columns);
                SqlDataAdapter dataAdapter = new SqlDataAdapter(query, connection);
                table = new DataTable();
                // Only the schema is loaded, no rows, so the table is an empty shell with the
                // target column types for filling before Insert.
                dataAdapter.FillSchema(table, SchemaType.Source);
                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                table = null;
                return false;
            }
        }

        /// <summary>
        /// Builds the select query using the provided columns.
        /// </summary>
        /// <param name="columns">Columns to add.</param>
        /// <returns>The Sql query built or an empty string.</returns>
        public string BuildSelectQuery(IEnumerable<ColumnDefinition> columns)
        {
            //select column 1, column2 from tableName.
            StringBuilder sb = new StringBuilder();
            // An empty column list removes "select" itself, leaving "selec from [...]", so callers
            // must pass at least one column.
            sb.Append("select ");
            foreach (var column in columns)
            {
                //Appends the column name.
                sb.Append(String.Format("[{0}]", column.SqlColumnName));

                //Appends the comma.
                sb.Append(", ");
            }

            //Removes both the last comma and space.
            sb.Remove(sb.Length - 2, 2);

            sb.Append(String.Format(" from [{0}]", (TableName ?? string.Empty).Replace("]", "]]")));

            return sb.ToString();
        }

        /// <summary>
        /// Inserts data into the server.
        /// </summary>
        /// <param name="table">The table to insert.</param>
        /// <param name="columns">Columns to add.</param>
        /// <returns></returns>
        public bool Insert(DataTable table, IEnumerable<ColumnDefinition> columns)
        {
            try
            {
                //Creates insert command.
                SqlDataAdapter dataAdapter = new SqlDataAdapter(BuildSelectQuery(columns), connection);
                // The builder attaches itself to the adapter and generates the insert command
                // Update needs from the select query; the variable itself is never read.
                SqlCommandBuilder commandBuilder = new SqlCommandBuilder(dataAdapter);
                // Update inserts only rows in the Added state; rows already accepted are not sent.
                dataAdapter.Update(table);

                return true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
                return false;
            }
        }

        /// <summary>
        /// Builds a create table query.
        /// </summary>
        /// <param name="columns">Columns to add.</param>
        /// <param name="sqlQuery">The result sql query.</param>
        /// <returns>True the if query was created.</returns>
        internal bool BuildCreateTableQuery(
            IEnumerable<ColumnDefinition> columns,
            out string sqlQuery)
        {
            if (string.IsNullOrEmpty(TableName))
            {
                LANDETROLog.LogError("A table name must be provided");
                sqlQuery = string.Empty;
                return false;
            }

            //create table tableName (columnName columnType attributes, ...);
            StringBuilder sb = new StringBuilder();

            sb.Append("create table [");
            sb.Append(TableName.Replace("]", "]]"));
            sb.Append("] (");
            foreach (var column in columns)
            {
                //Append the column name.
                sb.Append("[");
                sb.Append(column.SqlColumnName);
                sb.Append("]");

                sb.Append(" ");

                //Append the column type.
                sb.Append(column.SqlColumnType);

                sb.Append(" ");

                //Append sparse style.
                if (column.IsSparse)
                {
                    sb.Append("sparse ");
                }

                //Append null style.
                if (column.AllowsNull)
                {
                    sb.Append("null ");
                }
                else
                {
                    sb.Append("not null ");
                }

                sb.Append(",");
            }
            //Remove the last comma.
            sb.Remove(sb.Length - 1, 1);

            sb.Append(")");

            sqlQuery = sb.ToString();

            return true;
        }

        /// <summary>
        /// Builds a update table query.
        /// </summary>
        /// <param name="neededColumns">Columns that the table requires.</param>
        /// <param name="sqlQuery">The query created.</param>
        /// <returns>False if no columns need to be added, true otherwise.</returns>
        internal bool BuildUpdateTableQuery(IEnumerable<ColumnDefinition> neededColumns, out string sqlQuery)
        {
            if (string.IsNullOrEmpty(TableName))
            {
                LANDETROLog.LogError("A table name must be provided");
                sqlQuery = string.Empty;
                return false;
            }

            //alter table tableName add columnName columnType attributes, ...;
            StringBuilder sb = new StringBuilder();

            sb.Append("alter table [");
            sb.Append(TableName.Replace("]","]]") + "] add ");
            bool updateNeeded = false;

            // Each needed column costs one sp_columns round trip.
            foreach (var column in neededColumns)
            {
                if (CheckIfColumnExists(TableName, column.SqlColumnName) == false)
                {
                    updateNeeded = true;

                    //Append the column name.
                    sb.Append("[");
                    sb.Append(column.SqlColumnName);
                    sb.Append("]");

                    sb.Append(" ");

                    //Append the column type.
                    sb.Append(column.SqlColumnType);

                    sb.Append(" ");

                    //Append sparse style.
                    if (column.IsSparse)
                    {
                        sb.Append("sparse ");
                    }

                    //Append null style.
                    if (column.AllowsNull)
                    {
                        sb.Append("null ");
                    }
                    else
                    {
                        sb.Append("not null ");
                    }

                    sb.Append(",");
                }
            }
            //Remove the last comma.
            sb.Remove(sb.Length - 1, 1);

            sqlQuery = sb.ToString();

            return updateNeeded;
        }

        /// <summary>
        /// Checks if a column exists for a table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="columnName">Name of the column.</param>
        /// <returns>True if exists, false otherwise.</returns>
        internal bool CheckIfColumnExists(string tableName, string columnName)
        {
            bool exists = false;

            //Clean the table names so it's SQL friendly.
            string tableNameSql = TableName.Replace("'", "''");
            tableNameSql = tableNameSql.Replace("_", "[_]");
            tableNameSql = tableNameSql.Replace("%", "[%]");

            try
            {
                // Only quotes are escaped in the column name, so '_' or '%' in it still act as
                // wildcards inside sp_columns.
                string columnNameSql = columnName.Replace("'", "''");

                /*Used the system stored procedure because if check INFORMATION_SCHEMA.TABLES it
                 * doesn't return the table names correctly.
                 * It gives the following error: AL008: SQLServer Error: 203, Argument data type ntext
                 * is invalid for argument 1 of upper function
                 */
                string query = String.Format("EXEC sp_columns @table_name = '{0}', @column_name='{1}'", tableNameSql, columnNameSql);

                SqlCommand cmd = new SqlCommand(query, connection);
                cmd.CommandTimeout = 600;
                SqlDataReader reader = cmd.ExecuteReader();
                exists = reader.Read();
                if (!exists)
                {
                    LANDETROLog.LogWarning("Column {0} not exist", columnName);
                }

                reader.Close();
            }
            catch (Exception ex)
            {
                LANDETROLog.LogException(ex);
            }

            return exists;
        }

        /// <summary>
        /// Gets the column type from a specified table.
        /// </summary>
        /// <param name="colName">The column to get the type from.</param>
        /// <param name="tableName">The table containing the column.</param>
        /// <returns>The string containing the type name.</returns>
        internal string GetColumnType(string colName, string tableName)
        {
            try
            {
                using (SqlCommand cmd = new SqlCommand(String.Format(SqlQueryGetColumnType, colName.Replace("'", "''"), tableName.Replace("'", "''")), connection))
                {
                    cmd.CommandTimeout = 600;
                    // ExecuteScalar returns null when no row matches, so the result can be null as
                    // well as empty.
                    return (string)cmd.ExecuteScalar();
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("Unexpected exception: {0}", ex.Message);
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the major version of the currently connected server.
        /// </summary>
        /// <param name="majorVersion"></param>
        /// <returns>True if the version was acquired.</returns>
        internal bool GetMajorVersion(out int majorVersion)
        {
            if (connection == null)
            {
                LANDETROLog.LogError("Not connected to the server.");
                // On failure the value is int.MaxValue, which passes any minimum-version check, so
                // callers must check the return value first.
                majorVersion = int.MaxValue;
                return false;
            }

            // ServerVersion is "major.minor.build", so the text before the first dot is the major
            // version; for example, "10.50.1617" gives 10.
            string strMajorVersion = connection.ServerVersion.Substring(0, connection.ServerVersion.IndexOf("."));

            majorVersion = int.Parse(strMajorVersion);

            return true;
        }
    }
}
