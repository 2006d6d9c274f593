/*
 * Covers the MSSqlConnector parts that work without a database: turning DColInfo column lists into
 * SQL Server column definitions, mapping column names, building connection strings, and failing
 * client creation when nothing listens on the port. ConvertColumnList fills the definitions list
 * that CreateColumnMap then reads.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using DLibCommon.Meta;
using MSSqlConnector;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// The SQL Server export (030) as far as it goes without a server.
    /// </summary>
    public class MSSqlConnectorTests
    {
        [Fact]
        public void ConvertColumnListGivesSqlColumnsAndTheMapOfTheirNames()
        {
            List<DColInfo> columns = new List<DColInfo>
            {
                new DColInfo(0, "date", true, TypeCode.DateTime, SubTypeCode.Date, true),
                new DColInfo(1, "event id", true, TypeCode.UInt16, SubTypeCode.None, true),
                new DColInfo("field]01", TypeCode.String),
                new DColInfo("hash", TypeCode.String),
            };
            List<ColumnDefinition> defs = new List<ColumnDefinition>();

            // With these arguments the string column named in the list, given in another case,
            // becomes ntext and is not sparse. The other string column becomes nvarchar(4000),
            // sparse and nullable. The date column becomes datetime and the UInt16 column becomes
            // int.
            Assert.True(MSSqlAPI.ConvertColumnList(columns, ref defs, true, new[] { "HASH" }));

            Assert.Equal(new[] { "datetime", "int", "nvarchar(4000)", "ntext" }, defs.ConvertAll(d => d.SqlColumnType).ToArray());
            Assert.Equal(new[] { false, false, true, true }, defs.ConvertAll(d => d.AllowsNull).ToArray());
            Assert.Equal(new[] { false, false, true, false }, defs.ConvertAll(d => d.IsSparse).ToArray());
            Dictionary<string, string> map = MSSqlAPI.CreateColumnMap(defs);
            // Inside SQL Server brackets a closing bracket is escaped by doubling it, so
            // "field]01" maps to "field]]01".
            Assert.Equal("field]]01", map["field]01"]);
            // The map also has a "description" entry even though no column of that name was passed
            // in.
            Assert.Equal("description", map["description"]);

            // Doubles keep their precision.
            defs.Clear();
            Assert.True(MSSqlAPI.ConvertColumnList(new[] { new DColInfo("value", TypeCode.Double) }, ref defs));
            Assert.Equal("float", defs[0].SqlColumnType);

            // A type SQL Server gets no column for fails the conversion.
            Assert.False(MSSqlAPI.ConvertColumnList(new[] { new DColInfo("flag", TypeCode.Boolean) }, ref defs));
        }

        [Fact]
        public void ClientIsNotCreatedWhenTheServerCannotBeReached()
        {
            ConnectionInfo login = new ConnectionInfo { ServerInstance = "db;x", Username = "sa", Password = "p;w" };
            // Values containing a semicolon are wrapped in double quotes so they stay one value.
            // The user name, which has none, is written as is.
            Assert.Equal("Data Source=\"db;x\";User ID=sa;Password=\"p;w\"", login.CreateConnectionString());
            Assert.Equal("Data Source=SQL01\\ESM;Integrated Security=SSPI;", new ConnectionInfo { ServerInstance = "SQL01\\ESM", UseWindowsAuthentication = true }.CreateConnectionString());

            // A loopback port nothing listens on.
            int port = DLibServerFixture.FreePort();
            string message;
            MSSqlClient client;
            // SQL Server's data source takes the port after a comma.
            ConnectionInfo info = new ConnectionInfo { ServerInstance = "127.0.0.1," + port, Username = "sa", Password = "pw" };
            Assert.False(MSSqlAPI.CreateMSSqlClient(info, "esm", "events", out message, out client));
            Assert.Null(client);
            Assert.StartsWith("Cannot connect to server: ", message);
        }
    }
}
