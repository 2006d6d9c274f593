// Stand-in for System.Data.SqlServerCe's data reader (see SqlServerCe.cs): the member the
// monitoring page's WFEx.Cast reads, a column's value by name, over the SQLite reader.
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeDataReader : IDisposable
    {
        internal readonly SqliteDataReader Inner;

        internal SqlCeDataReader(SqliteDataReader inner)
        {
            Inner = inner;
        }

        public object this[string name]
        {
            get { return Inner[name]; }
        }

        public void Dispose()
        {
            Inner.Dispose();
        }
    }
}
