/*
 * Exercises the shared event database server through DLibAPI: tests insert rows into the "events"
 * table or open a freshly named database, register filter queries, and check the rows, counts,
 * progress and error codes that come back. Every events test tags its rows with a fresh machine
 * name and filters on it, so rows left in the shared database by other tests don't change its
 * results. The helpers chain: InsertEvents writes a batch, AddQuery registers a filter and asserts
 * success, and EventIds reads one page of that query's results as event ids. Tests that change
 * configuration, the logged-in user or the update history undo that in a finally block, because
 * the server and settings outlive a single test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DLibCommon;
using DLibCommon.Interfaces;
using DLibCommon.Query;
using DLibCommon.Row;
using DLibConnector;
using Filtering;
using selmcrmi;
using selmcrmi.Authentication;
using selmcrmi.UsersSettings;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// The event database server (013, DLib) through DLibAPI, as collectors and the console use it.
    /// Each test writes events of its own machine name and asks for those.
    /// </summary>
    [Collection("DLib server")]
    public class DLibServerTests
    {
        /// <summary>
        /// The fixture shared by the "DLib server" collection; only RowsSurviveAServerRestart uses
        /// it, to stop and start the server.
        /// </summary>
        private readonly DLibServerFixture m_server;

        public DLibServerTests(DLibServerFixture server)
        {
            m_server = server;
        }

        /// <summary>
        /// The "N" format gives the GUID as 32 hex digits without hyphens, so each call yields
        /// "host-" plus 32 characters, a value no other test's rows carry.
        /// </summary>
        static string NewMachine()
        {
            return "host-" + Guid.NewGuid().ToString("N");
        }

        /// <summary>
        /// Creates one row per id and inserts them all in one batch, asserting the batch succeeded.
        /// Ids are stored in argument order, and RowsSurviveAServerRestart relies on unsorted
        /// results following that order (7 then 8).
        /// </summary>
        static void InsertEvents(string machine, params int[] eventIds)
        {
            List<DRow> rows = DLibAPI.MainDBaseCreateNRows("events", eventIds.Length);
            for (int i = 0; i < eventIds.Length; i++)
            {
                rows[i].SetValue("date", DateTime.Today);
                rows[i].SetValue("time", DateTime.Now);
                rows[i].SetValue("monitored machine", machine);
                rows[i].SetValue("event id", eventIds[i]);
            }
            Assert.True(DLibAPI.MainDBaseInsertNRows("events", rows));
        }

        /// <summary>
        /// The value always travels as text beside its FieldType, so an INT filter gets e.g. "1";
        /// text that doesn't fit the type is refused when the query is added, as the "five" query
        /// below shows.
        /// </summary>
        static FilterLine Line(string field, FieldOperator op, FieldType type, string value)
        {
            return new FilterLine { FieldName = field, FieldOperator = op, FieldType = type, StringValue = value };
        }

        static FilterLine Machine(string machine)
        {
            return Line("monitored machine", FieldOperator.EQUAL, FieldType.STRING, machine);
        }

        /// <summary>
        /// Asserts EOK so callers get a usable query id without checking errors; tests that expect
        /// a refusal call TableAddQuery directly instead.
        /// </summary>
        static string AddQuery(IDTable table, List<FilterLine> lines, DSortInfo sort = null, QueryCompileMode mode = QueryCompileMode.None)
        {
            int errorCode;
            string errorMessage;
            string queryId = DLibAPI.TableAddQuery(table, lines, sort, out errorCode, out errorMessage, EvaluationPolicy.Default, mode);
            Assert.Equal((int)RetCodes.EOK, errorCode);
            return queryId;
        }

        /// <summary>
        /// Reads results first..last, both included, and converts each "event id" from its byte
        /// form; the default 0..100 covers every test here, none of which gives its machine more
        /// than four rows.
        /// </summary>
        static List<int> EventIds(IDTable table, string queryId, long first = 0, long last = 100)
        {
            return DLibAPI.TableGetRows(table, first, last, queryId).Select(r => ByteConverter.ToInt32(r.GetValue("event id"))).ToList();
        }

        [Fact]
        public void ASecondServerLogsAndEnds()
        {
            string log = Path.Combine(DLibServerFixture.Folder, "DebugLogs", "logDLibServer.csv");
            // Splitting the log text on the refusal message gives one more piece than there are
            // messages, and a missing log counts as 1, i.e. no messages; a log holding two
            // refusals yields 3.
            Func<int> refusals = () => File.Exists(log) ? File.ReadAllText(log).Split(new[] { "Another server is running!!" }, StringSplitOptions.None).Length : 1;
            int before = refusals();
            // A second server started while the fixture's runs must exit within 30 seconds and log
            // exactly one more refusal; the Ping then checks the first server still answers.
            Assert.True(DLibServerFixture.StartServer().WaitForExit(30000));
            Assert.Equal(before + 1, refusals());
            DLibClient.GetServer().Ping();
        }

        [Fact]
        public void InsertedEventsComeBackFilteredAndSorted()
        {
            string machine = NewMachine();
            InsertEvents(machine, 5, 1, 3, 2);
            IDTable table = DLibAPI.MainDBaseGetTable("events");

            DSortInfo byEventIdDown = new DSortInfo { ColumnName = "event id", Direction = ComparerDirection.Descending };
            // Of ids 5, 1, 3, 2 for this machine, the filter keeps those above 1 and the sort
            // orders them 5, 3, 2.
            string queryId = AddQuery(table, new List<FilterLine> { Machine(machine), Line("event id", FieldOperator.GREATER_THAN, FieldType.INT, "1") }, byEventIdDown);
            // Passes true, where ABackgroundQueryReportsItsProgress passes false and then polls
            // for completion, before reading the result count.
            table.RunQuery(queryId, true);
            Assert.Equal(3, table.QueryGetResultsCount(queryId));
            Assert.Equal(new[] { 5, 3, 2 }, EventIds(table, queryId));
            // Pages run from first to last, both included.
            Assert.Equal(new[] { 3 }, EventIds(table, queryId, 1, 1));
            // A page 2..9 over three results runs past the end and returns only the last row, id
            // 2.
            Assert.Equal(new[] { 2 }, EventIds(table, queryId, 2, 9));

            // No id is above 5, so TableGetRows returns nothing and the count is 0, here without
            // calling RunQuery.
            queryId = AddQuery(table, new List<FilterLine> { Machine(machine), Line("event id", FieldOperator.GREATER_THAN, FieldType.INT, "5") });
            Assert.Empty(DLibAPI.TableGetRows(table, 0, 100, queryId));
            Assert.Equal(0, table.QueryGetResultsCount(queryId));

            int errorCode;
            string errorMessage;
            // A non-numeric value for an INT field makes TableAddQuery return an empty id with
            // EUnsuportedFieldFiltering, and the message matches the table's own text for that
            // code.
            queryId = DLibAPI.TableAddQuery(table, new List<FilterLine> { Line("event id", FieldOperator.EQUAL, FieldType.INT, "five") }, null, out errorCode, out errorMessage, EvaluationPolicy.Default);
            Assert.Equal("", queryId);
            Assert.Equal((int)RetCodes.EUnsuportedFieldFiltering, errorCode);
            Assert.Equal(table.ErrorCodeToString(errorCode), errorMessage);
        }

        [Fact]
        public void ColumnsAddedByOneRowAreReadAndSortedWithMissingValuesFirst()
        {
            string machine = NewMachine();
            // Rows are built by hand so that row 1 lacks the extra column; its name includes the
            // machine, so the column is new to this test.
            List<DRow> rows = DLibAPI.MainDBaseCreateNRows("events", 4);
            string[] users = { "carol", null, "Bob", "alice" };
            for (int i = 0; i < rows.Count; i++)
            {
                rows[i].SetValue("date", DateTime.Today);
                rows[i].SetValue("time", DateTime.Now);
                rows[i].SetValue("monitored machine", machine);
                rows[i].SetValue("event id", i);
                if (users[i] != null)
                    rows[i].SetValue("user " + machine, users[i]);
            }
            Assert.True(DLibAPI.MainDBaseInsertNRows("events", rows));

            IDTable table = DLibAPI.MainDBaseGetTable("events");
            string queryId = AddQuery(table, new List<FilterLine> { Machine(machine) }, new DSortInfo { ColumnName = "user " + machine, Direction = ComparerDirection.Ascending });
            // The row with no value (id 1) sorts first, then ids 3, 2, 0; the capitalised value
            // sorts between the two lower-case ones, so this comparison ignores case rather than
            // putting capitals first.
            Assert.Equal(new[] { 1, 3, 2, 0 }, EventIds(table, queryId));
            // Position 1 of the sorted results is the first row that has a value for the extra
            // column.
            Assert.Equal("alice", ByteConverter.ToString(DLibAPI.TableGetRows(table, 1, 1, queryId)[0].GetValue("user " + machine)));

            queryId = AddQuery(table, new List<FilterLine> { Machine(machine) }, new DSortInfo { ColumnName = "user " + machine, Direction = ComparerDirection.Descending });
            // Descending is the exact reverse, so the row without a value comes last.
            Assert.Equal(new[] { 0, 2, 3, 1 }, EventIds(table, queryId));
        }

        [Fact]
        public void DeletionMarksHideRowsFromQueriesThatAskForUndeletedOnes()
        {
            string machine = NewMachine();
            InsertEvents(machine, 1, 2, 3);
            IDTable table = DLibAPI.MainDBaseGetTable("events");
            // This query matches only id 2; MarkDeletedFlag marks the rows it matches, and they
            // stay in the table.
            string queryId = AddQuery(table, new List<FilterLine> { Machine(machine), Line("event id", FieldOperator.EQUAL, FieldType.INT, "2") });
            Assert.Equal((int)RetCodes.EOK, table.MarkDeletedFlag(queryId, false));

            List<FilterLine> all = new List<FilterLine> { Machine(machine) };
            // The default compile mode leaves marked rows out, AddDeletedCondition returns only
            // marked ones, and AddNoCondition ignores the marks.
            Assert.Equal(new[] { 1, 3 }, EventIds(table, AddQuery(table, all)));
            Assert.Equal(new[] { 2 }, EventIds(table, AddQuery(table, all, null, QueryCompileMode.AddDeletedCondition)));
            Assert.Equal(new[] { 1, 2, 3 }, EventIds(table, AddQuery(table, all, null, QueryCompileMode.AddNoCondition)));
        }

        [Fact]
        public void ABackgroundQueryReportsItsProgress()
        {
            string machine = NewMachine();
            InsertEvents(machine, 1, 2);
            IDTable table = DLibAPI.MainDBaseGetTable("events");
            string queryId = AddQuery(table, new List<FilterLine> { Machine(machine) });
            // With false the query runs in the background; the do-while reads the summary at least
            // once, giving the out value before the loop test, and stops at full progress or after
            // 30 seconds.
            table.RunQuery(queryId, false);
            DQueryProgressOperationSummary summary;
            DateTime end = DateTime.Now.AddSeconds(30);
            do
                table.GetOperationsSummary(queryId, out summary);
            while (summary.m_overallProgress < 1.0 && DateTime.Now < end);
            Assert.Equal(1.0, summary.m_overallProgress);
            Assert.Equal(2, summary.m_recordsCount);
            // The completed-fetch count equals the whole table's row count, not the two records
            // this query matched.
            Assert.Equal(table.RowCount, summary.m_fetchRecordsCompletedCount);
        }

        [Fact]
        public void RowsSurviveAServerRestart()
        {
            string machine = NewMachine();
            InsertEvents(machine, 7);
            // Rows written before the restart are still returned, and ids continue from where they
            // stopped: the row inserted after the restart has an Id exactly one above the earlier
            // one.
            m_server.Stop();
            m_server.Start();
            InsertEvents(machine, 8);

            IDTable table = DLibAPI.MainDBaseGetTable("events");
            List<DRow> rows = DLibAPI.TableGetRows(table, 0, 100, AddQuery(table, new List<FilterLine> { Machine(machine) }));
            Assert.Equal(new[] { 7, 8 }, rows.Select(r => ByteConverter.ToInt32(r.GetValue("event id"))));
            Assert.Equal(rows[0].Id + 1, rows[1].Id);
        }

        [Fact]
        public void RunOpsClearPoolsClosesADatabaseAndDeleteRemovesIt()
        {
            // A uniquely named database in the default folder, kept apart from the main events
            // database.
            string path = DLibAPI.GetDefaultDatabasePath();
            string name = "ops" + Guid.NewGuid().ToString("N");
            DConnectionInfo connInfo = new DConnectionInfo { Path = path, Name = name };
            IDBase db = DLibAPI.DBaseOpen(connInfo);
            IDTable table = db.GetTable("descriptions");
            DRow row = table.NewRow();
            row.SetValue("description", "logon");
            Assert.True(table.Insert(new List<DRow> { row }));

            // EClearPools takes the path and name; afterwards the handle opened earlier throws on
            // use, while a fresh open sees the one row already written.
            DBaseOperation clearPools = new DBaseOperation { OpType = DBaseOperationType.EClearPools, Parameters = { path, name } };
            DLibAPI.RunOps(new List<DBaseOperation> { clearPools });
            Assert.ThrowsAny<Exception>(() => db.RowsCount);
            Assert.Equal(1, DLibAPI.DBaseOpen(connInfo).RowsCount);

            DBaseOperation delete = new DBaseOperation { OpType = DBaseOperationType.EDelete, Parameters = { path, name } };
            // The batch lists EClearPools ahead of EDelete; afterwards the database is neither
            // reported as existing nor listed by DBaseEnum.
            DLibAPI.RunOps(new List<DBaseOperation> { clearPools, delete });
            Assert.False(DLibAPI.DBaseExists(path, name));
            Assert.DoesNotContain(name, DLibAPI.DBaseEnum(path));
        }

        [Fact]
        public void AnEncryptedDatabaseNeedsItsPasswordAndHidesItsValues()
        {
            string path = DLibAPI.GetDefaultDatabasePath();
            string name = "enc" + Guid.NewGuid().ToString("N");
            // Opening a new name with IsEncrypted and a password creates an encrypted database;
            // later opens must give the same password.
            IDBase db = DLibAPI.DBaseOpen(new DConnectionInfo { Path = path, Name = name, IsEncrypted = true, EncryptionPassword = "secret" });
            IDTable table = db.GetTable("descriptions");
            DRow row = table.NewRow();
            row.SetValue("description", "plain logon text");
            Assert.True(table.Insert(new List<DRow> { row }));

            Assert.True(DLibAPI.DBaseIsEncrypted(path, name));
            Assert.True(DLibAPI.DBaseIsPasswordOK(path, name, "secret"));
            Assert.False(DLibAPI.DBaseIsPasswordOK(path, name, "guess"));
            // A wrong password makes DBaseOpen return null rather than throw.
            Assert.Null(DLibAPI.DBaseOpen(new DConnectionInfo { Path = path, Name = name, IsEncrypted = true, EncryptionPassword = "guess" }));
            // The stored value file doesn't hold the inserted text in readable form.
            Assert.DoesNotContain("plain logon text", File.ReadAllText(Path.Combine(path, name, "descriptions.vals")));

            // Clearing the pools first makes the next open start from the stored files, which
            // still decrypt with the right password; a null query id reads the table's rows
            // unfiltered.
            DLibAPI.RunOps(new List<DBaseOperation> { new DBaseOperation { OpType = DBaseOperationType.EClearPools, Parameters = { path, name } } });
            table = DLibAPI.DBaseOpen(new DConnectionInfo { Path = path, Name = name, IsEncrypted = true, EncryptionPassword = "secret" }).GetTable("descriptions");
            List<DRow> rows = DLibAPI.TableGetRows(table, 0, 10, null);
            Assert.Equal("plain logon text", ByteConverter.ToString(rows[0].GetValue("description")));
        }

        [Fact]
        public void TableAddQueryAndsTheUsersFilterAndRefusesAnonymizedFields()
        {
            string machine = NewMachine();
            InsertEvents(machine, 1, 2, 3);
            IDTable table = DLibAPI.MainDBaseGetTable("events");
            // A new user whose events filter keeps ids below 3; UpdateUser stores the user so
            // LoginUser can find it by name.
            User user = new User { Id = Guid.NewGuid(), Name = "auditor" + machine, EmailAddress = "" };
            user.EventsFilter = new Filter { Lines = { Line("event id", FieldOperator.LESS_THAN, FieldType.INT, "3") } };
            new UsersManager().UpdateUser(user);
            DObj anonymization = ConfigMgr.GetObject("ESM Settings.Anonymization");
            try
            {
                Assert.True(AuthenticationSettings.LoginUser(user.Name, ""));
                // While this user is logged in, the user's filter is combined with the query's, so
                // ids 1, 2, 3 come back as 1, 2.
                Assert.Equal(new[] { 1, 2 }, EventIds(table, AddQuery(table, new List<FilterLine> { Machine(machine) })));

                // With anonymization on, filtering on the machine field is refused, yet rows found
                // through another field still come back with the machine value masked.
                anonymization.Set("AnonymizeData", true);
                int errorCode;
                string errorMessage;
                Assert.Equal("", DLibAPI.TableAddQuery(table, new List<FilterLine> { Machine(machine) }, null, out errorCode, out errorMessage, EvaluationPolicy.Default));
                Assert.Equal((int)RetCodes.EUnsuportedFieldFiltering, errorCode);
                List<DRow> rows = DLibAPI.TableGetRows(table, 0, 100, AddQuery(table, new List<FilterLine> { Line("event id", FieldOperator.EQUAL, FieldType.INT, "1") }));
                Assert.All(rows, r => Assert.Equal("[encrypted]", ByteConverter.ToString(r.GetValue("monitored machine"))));
            }
            finally
            {
                // Turns anonymization off and logs in under a name no test creates, so later tests
                // don't run under this user's filter.
                anonymization.Set("AnonymizeData", false);
                AuthenticationSettings.LoginUser("nobody", "");
            }
        }

        [Fact]
        public void RotationOpensTheNextDatabaseAndDeletesTheOldest()
        {
            DObj rotation = ConfigMgr.GetObject("ESM Settings.Database Rotation");
            try
            {
                rotation.Set("RotationEnabled", true);
                rotation.Set("RotationMaxDatabases", 2);
                rotation.Set("RotationDeleteDatabases", true);
                rotation.Set("RotateOnRecordLimit", true);
                // The limit is one above the current row count, so a single insert reaches it:
                // with 40 rows the limit is 41, false before the insert and true after.
                rotation.Set("RotationRecordLimit", DLibAPI.GetMainDBase().RowsCount + 1);
                Assert.False(DLibAPI.ShouldRotateMainDBase());
                InsertEvents(NewMachine(), 1);
                Assert.True(DLibAPI.ShouldRotateMainDBase());

                string path = DBaseConnections.MainFileStorage.Path;
                // Another database whose name only begins with the main one's is not a rotation.
                DLibAPI.DBaseOpen(new DConnectionInfo { Path = path, Name = "esmstgold#9" });
                Assert.DoesNotContain("esmstgold#9", DBaseConnections.GetExistingDbs(path, "esmstg"));
                // Three rotations with at most two databases kept leave exactly two; the main one
                // carries the biggest number, matches the server's id for that name and starts
                // empty.
                for (int i = 0; i < 3; i++)
                    DLibAPI.RotateMainDBase();
                List<string> dbs = DBaseConnections.GetExistingDbs(path, "esmstg");
                Assert.Equal(2, dbs.Count);
                string main = DBaseConnections.MainFileStorage.DbName;
                Assert.Equal(DBaseConnections.GetBiggestDbNumber(dbs), DBaseConnections.GetDbNumber(main));
                Assert.Equal(DLibAPI.Server.DBaseGetId(path, main), DLibAPI.GetMainDBase().Id);
                Assert.Equal(0, DLibAPI.GetMainDBase().RowsCount);

                // A limit of 0 keeps every database.
                rotation.Set("RotationMaxDatabases", 0);
                // With the limit at 0 nothing is deleted, so one more rotation brings the count to
                // three.
                DLibAPI.RotateMainDBase();
                Assert.Equal(3, DBaseConnections.GetExistingDbs(path, "esmstg").Count);
            }
            finally
            {
                rotation.Set("RotationEnabled", false);
            }
        }

        [Fact]
        public void AdjustDbPathGivesTheMainDatabaseTheServersDefaultFolder()
        {
            DObj connections = ConfigMgr.GetObject("ESM Settings.Database Connections");
            // With every connection setting removed, AdjustDbPath gives main storage the server's
            // default folder and the name "esmstg".
            connections.Values.Clear();
            connections.Objs.Clear();
            DLib.Misc.DBaseMgr.AdjustDbPath();
            Assert.Equal(DLibAPI.GetDefaultDatabasePath(), selmcrmi.DbConnections.DbConnsMgr.MainFileStorage.Path);
            Assert.Equal("esmstg", selmcrmi.DbConnections.DbConnsMgr.MainFileStorage.DbName);
        }

        [Fact]
        public void GetDependenciesRefusesAServerThatLacksWhatTheInstalledUpdatesNeed()
        {
            // The tests and the server share one home folder, so one update history serves both.
            UpdaterLib.Configuration cfg = new UpdaterLib.Configuration();
            // The update folder must exist before the history file can be saved into it.
            Directory.CreateDirectory(cfg.AutoUpdatePath);
            UpdaterLib.Operations ops = new UpdaterLib.Operations();
            UpdaterLib.ESMUpdatePackage update = new UpdaterLib.ESMUpdatePackage { PatchID = "ESM-101", DLibDependencies = new List<string> { "ESM-102" } };
            string errorMessage;
            try
            {
                // A history whose package depends on a patch not listed makes GetDependencies fail
                // and name the missing patch; listing that patch satisfies it, and giving it a
                // minimum build the server doesn't meet fails again with that build in the
                // message.
                ops.SaveAutoUpdatePackageData(cfg.UpdateHistoryFilePath, new List<UpdaterLib.ESMUpdatePackage> { update });
                Assert.False(DLibAPI.GetDependencies("esmstg", out errorMessage));
                Assert.Contains("ESM-102", errorMessage);

                UpdaterLib.ESMUpdatePackage needed = new UpdaterLib.ESMUpdatePackage { PatchID = "ESM-102" };
                ops.SaveAutoUpdatePackageData(cfg.UpdateHistoryFilePath, new List<UpdaterLib.ESMUpdatePackage> { update, needed });
                Assert.True(DLibAPI.GetDependencies("esmstg", out errorMessage));

                needed.MinRequiredDLibBuild = "9";
                ops.SaveAutoUpdatePackageData(cfg.UpdateHistoryFilePath, new List<UpdaterLib.ESMUpdatePackage> { update, needed });
                Assert.False(DLibAPI.GetDependencies("esmstg", out errorMessage));
                Assert.Contains("minimum required database server build number is: 9", errorMessage);
            }
            finally
            {
                // Deleting the history leaves later tests and the server with no installed updates
                // to check.
                File.Delete(cfg.UpdateHistoryFilePath);
            }
        }

        [Fact]
        public void TheW3CCollectorEngineCreatesRowsOfTheEventsTable()
        {
            using (W3CELFCollectorEngine engine = new W3CELFCollectorEngine())
            {
                // CreateNRows is non-public, so reflection calls it on the engine; the rows it
                // returns belong to the events table and each starts with nine values.
                List<DRow> rows = (List<DRow>)typeof(W3CELFCollectorEngine).GetMethod("CreateNRows", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).Invoke(engine, new object[] { 2 });
                Assert.Equal(2, rows.Count);
                Assert.Equal("events", rows[0].TableInfo.Name);
                Assert.Equal(9, rows[0].Values.Count);
            }
        }
    }
}
