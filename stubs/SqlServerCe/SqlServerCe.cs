// Stand-in for System.Data.SqlServerCe (SQL Server Compact), which is Windows-only: the members
// 006's dashboard cache calls, handing the work to SQLite (Mono.Data.Sqlite, Debian's
// libmono-sqlite4.0-cil). The database file of a connection string ("Data Source=<file>.sdf") is
// a SQLite file; opening a missing one fails, as SQL Server Compact does. SQL Server Compact's
// CONVERT(datetime, '<text>', 120) in commands is a function of the connection (the text as a
// date, in the form the SQLite provider stores dates).
using System.Data.Common;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public enum CommitMode
    {
        Deferred,
        Immediate
    }

    public class SqlCeConnection : IDisposable
    {
        internal readonly SqliteConnection Inner;

        static SqlCeConnection()
        {
            SqliteFunction.RegisterFunction(typeof(ConvertFunction));
        }

        public SqlCeConnection(string connectionString)
        {
            Inner = new SqliteConnection(connectionString + ";FailIfMissing=True");
        }

        public ConnectionState State
        {
            get { return Inner.State; }
        }

        public void Open()
        {
            Inner.Open();
        }

        public void Close()
        {
            Inner.Close();
        }

        public SqlCeTransaction BeginTransaction(IsolationLevel isolationLevel)
        {
            return new SqlCeTransaction(Inner.BeginTransaction(isolationLevel));
        }

        public SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand(Inner.CreateCommand());
        }

        public void Dispose()
        {
            Inner.Dispose();
        }

        [SqliteFunction(Name = "CONVERT", Arguments = 3, FuncType = FunctionType.Scalar)]
        public class ConvertFunction : SqliteFunction
        {
            /// <summary>
            /// Ignores the type name and the style code (args[0] and args[2]) and accepts any text
            /// that DateTime.Parse reads in the invariant culture, whereas SQL Server Compact's
            /// style 120 expects 'yyyy-mm-dd hh:mi:ss'; the result is a text, not a datetime value.
            /// </summary>
            public override object Invoke(object[] args)
            {
                DateTime value = DateTime.Parse(Convert.ToString(args[1], CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                return value.ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture);
            }
        }
    }

    public class SqlCeTransaction : IDisposable
    {
        internal readonly SqliteTransaction Inner;

        internal SqlCeTransaction(SqliteTransaction inner)
        {
            Inner = inner;
        }

        /// <summary>
        /// SQLite writes every commit at once, so both modes commit alike.
        /// </summary>
        public void Commit(CommitMode mode)
        {
            Inner.Commit();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public class SqlCeCommand : IDisposable
    {
        private static readonly Regex ConvertType = new Regex(@"CONVERT\(\s*datetime\s*,", RegexOptions.IgnoreCase);
        internal readonly SqliteCommand Inner;
        private SqlCeTransaction transaction;

        internal SqlCeCommand(SqliteCommand inner)
        {
            Inner = inner;
        }

        public string CommandText
        {
            get { return Inner.CommandText; }
            set { Inner.CommandText = ConvertType.Replace(value, "CONVERT('datetime',"); }
        }

        public SqlCeTransaction Transaction
        {
            get { return transaction; }
            set { transaction = value; Inner.Transaction = value != null ? value.Inner : null; }
        }

        public int ExecuteNonQuery()
        {
            return Inner.ExecuteNonQuery();
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }

    public class SqlCeDataAdapter
    {
        internal readonly SqliteDataAdapter Inner;
        private SqlCeCommand insertCommand;

        public SqlCeDataAdapter(string selectCommandText, SqlCeConnection connection)
        {
            Inner = new SqliteDataAdapter(selectCommandText, connection.Inner);
        }

        public SqlCeCommand InsertCommand
        {
            get { return insertCommand; }
            set { insertCommand = value; Inner.InsertCommand = value != null ? value.Inner : null; }
        }

        /// <summary>
        /// Wraps the one table in an array, whereas the real adapter's overload that takes a
        /// DataTable returns that table itself.
        /// </summary>
        public DataTable[] FillSchema(DataTable dataTable, SchemaType schemaType)
        {
            return new DataTable[] { Inner.FillSchema(dataTable, schemaType) };
        }

        public int Update(DataTable dataTable)
        {
            return Inner.Update(dataTable);
        }
    }

    public class SqlCeCommandBuilder
    {
        private readonly SqliteCommandBuilder inner;

        public SqlCeCommandBuilder(SqlCeDataAdapter adapter)
        {
            inner = new SqliteCommandBuilder(adapter.Inner);
        }

        public SqlCeCommand GetInsertCommand()
        {
            return new SqlCeCommand(inner.GetInsertCommand());
        }
    }
}
