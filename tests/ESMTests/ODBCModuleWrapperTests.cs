/*
 * Builds a temporary SQLite database through the SQLite3 ODBC driver and checks the DBAccessWr
 * wrappers against it. The test connects, opens a record set, fetches ranges of records into a row
 * set, reads and writes typed fields, and then disconnects. CreateDatabase gives each test its own
 * file, and the test deletes that file in its finally block.
 */
using System.Data.Odbc;
using System.IO;
using ODBCModuleWrapper;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// The ODBC wrappers on an SQLite database reached through unixODBC and Debian's SQLite3
    /// driver (libsqliteodbc).
    /// </summary>
    public class ODBCModuleWrapperTests
    {
        public static string CreateDatabase()
        {
            // GetTempFileName creates an empty file, which the driver opens as a new database, so
            // the table is created inside it.
            string db = Path.GetTempFileName();
            using (OdbcConnection connection = new OdbcConnection("Driver=SQLite3;Database=" + db))
            {
                connection.Open();
                // There are three rows, and one of them has ANON_FIELDS set to NULL so the test
                // can check how NULL reads back.
                foreach (string sql in new[] {
                    "CREATE TABLE TAGS_PER_EVENT (EVENT_ID INTEGER, OS_VERSION TEXT, TAG_ID TEXT, ANON_FIELDS INTEGER)",
                    "INSERT INTO TAGS_PER_EVENT VALUES (4625, '6.1', '01', NULL)",
                    "INSERT INTO TAGS_PER_EVENT VALUES (4624, '6.1', '02', 5)",
                    "INSERT INTO TAGS_PER_EVENT VALUES (4624, '5.2', '03', 7)" })
                    new OdbcCommand(sql, connection).ExecuteNonQuery();
            }
            return db;
        }

        [Fact]
        public void RecordSetFetchesTheRowsOfAQuery()
        {
            string db = CreateDatabase();
            try
            {
                using (DBAccessWr connection = new DBAccessWr())
                {
                    Assert.True(connection.Connect("Driver=SQLite3;Database=" + db));
                    Assert.True(connection.IsConnected());

                    // Ordered by TAG_ID, the rows come as '01' (4625, NULL), '02' and '03', so
                    // record 1 is the '02' row.
                    ODBCRecordSetWr rs = connection.CreateRecordSet("SELECT * FROM TAGS_PER_EVENT ORDER BY TAG_ID");
                    Assert.Equal(3, rs.GetRecordCount());
                    ODBCRowSetWr rowset = rs.CreateRowSet();
                    // Records past the last are refused.
                    Assert.False(rs.Fetch(rowset, 1, 3));
                    // There are three records, so 1 and 3 reach past the last one, while 1 and 2
                    // do not.
                    Assert.True(rs.Fetch(rowset, 1, 2));
                    ODBCRowWr row = rowset.GetRowAt(0);
                    // Field names match regardless of case: "tag_id" finds TAG_ID.
                    Assert.Equal("02", row.GetStringField("tag_id"));
                    Assert.Equal(4624, row.GetIntField("EVENT_ID"));
                    // The new value is checked on the row in the row set; the database is not read
                    // again.
                    row.SetInt64Field(12, "ANON_FIELDS");
                    Assert.Equal(12, row.GetInt64Field("ANON_FIELDS"));
                    // Fetching record 0, the '01' row, into the same row set replaces row 0 with
                    // the row whose ANON_FIELDS is NULL.
                    rs.Fetch(rowset, 0, 0);
                    // NULL reads as 0 and "".
                    Assert.Equal(0, rowset.GetRowAt(0).GetInt64Field("ANON_FIELDS"));
                    // A query that fails yields null rather than a record set.
                    Assert.Null(connection.CreateRecordSet("SELECT * FROM NO_SUCH_TABLE"));

                    connection.Disconnect();
                    Assert.False(connection.IsConnected());
                }
            }
            finally
            {
                File.Delete(db);
            }
        }
    }
}
