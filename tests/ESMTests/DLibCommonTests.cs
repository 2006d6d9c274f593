/*
 * Exercises the common data library without a server: rows built on an in-memory three-column
 * layout, the filter evaluator and LIKE matcher, row hashing and anonymizing, byte conversions,
 * the ini-backed settings class and the encrypted values stream. LayoutTable supplies only its
 * layout and row creation; its query and storage members throw NotSupportedException. The helpers
 * Event, Line and Matches build a row, build one filter line and run one fresh evaluation, and the
 * tests chain them. The settings test rewrites dlibsrv.ini beside the assembly and restores it
 * afterwards.
 */
using System;
using System.Collections.Generic;
using System.IO;
using DLibCommon;
using DLibCommon.FilterEval;
using DLibCommon.Interfaces;
using DLibCommon.Meta;
using DLibCommon.Query;
using DLibCommon.Row;
using DLibCommon.Settings;
using DLibCommon.Storage;
using Filtering;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// A table that only holds its layout, as the server's tables hand it to rows and filters.
    /// </summary>
    class LayoutTable : IDTable
    {
        public LayoutTable()
        {
            // NumFixedCols of 3 matches the three columns added below. The date column is flagged
            // DateOnly, and the date filter checks rely on that to compare by day.
            Info = new DTableInfo { Name = "events", NumFixedCols = 3 };
            Info.Columns.Add(new DColInfo(0, "date", false, TypeCode.DateTime, SubTypeCode.DateOnly, true));
            Info.Columns.Add(new DColInfo(1, "monitored machine", false, TypeCode.String, SubTypeCode.None, true));
            Info.Columns.Add(new DColInfo(2, "event id", false, TypeCode.Int32, SubTypeCode.None, true));
        }
        public DTableInfo Info { get; private set; }
        public int NumFixedCols { get { return Info.NumFixedCols; } }
        /// <summary>
        /// Registers a new column in the same DTableInfo that Info exposes, so rows and filters
        /// share one layout.
        /// </summary>
        public int AddDynamicColumn(string colName, TypeCode type, bool isFlat) { return Info.AddDynamicCol(colName, type, isFlat); }
        /// <summary>
        /// Each row is bound to this table and takes its layout from it.
        /// </summary>
        public DRow NewRow() { return new DRow(this); }

        public string Name { get { return Info.Name; } }
        /// <summary>
        /// Row and filter code in these tests does not need the members from here on, and each of
        /// them throws if it is reached.
        /// </summary>
        public IDBase DBase { get { throw new NotSupportedException(); } }
        public long RowCount { get { throw new NotSupportedException(); } }
        public int ColumnCount { get { throw new NotSupportedException(); } }
        public int AddDynamicColumnWithSubtype(string colName, TypeCode type, SubTypeCode subType, bool isFlat) { throw new NotSupportedException(); }
        public void AddDynamicColumns(List<DColInfo> dynamicColumns) { throw new NotSupportedException(); }
        public bool Insert(List<DRow> rows) { throw new NotSupportedException(); }
        public bool InsertPacked(byte[] compressedRows) { throw new NotSupportedException(); }
        public bool IsDeletionEnabled() { throw new NotSupportedException(); }
        public int MarkDeletedFlag(string queryID, bool deleteRecords) { throw new NotSupportedException(); }
        public string QueryAdd(List<FilterLine> filterLines, DSortInfo sort, out int errorCode, out string errorMessage, EvaluationPolicy evaluationPolicy, QueryCompileMode queryCompileMode = QueryCompileMode.AddNotDeletedCondition) { throw new NotSupportedException(); }
        public void RunQuery(string queryID, bool synchronous) { throw new NotSupportedException(); }
        public long QueryGetResultsCount(string queryID) { throw new NotSupportedException(); }
        public List<DRow> QueryGetResults(string queryID, long first, long last) { throw new NotSupportedException(); }
        public void StopQuery(string queryID) { throw new NotSupportedException(); }
        public void GetOperationsSummary(string queryID, out DQueryProgressOperationSummary operationsSummary) { throw new NotSupportedException(); }
        public void RemoveQuery(string queryID) { throw new NotSupportedException(); }
        public int GetValuesCountForColumn(string columnName) { throw new NotSupportedException(); }
        public string ErrorCodeToString(int errorCode) { throw new NotSupportedException(); }
    }

    public class DLibCommonTests
    {
        /// <summary>
        /// A null user leaves the user column unset rather than storing a null value.
        /// </summary>
        static DRow Event(LayoutTable table, DateTime date, string machine, int eventId, string user)
        {
            DRow row = table.NewRow();
            row.SetValue("date", date);
            row.SetValue("monitored machine", machine);
            row.SetValue("event id", eventId);
            if (user != null)
                row.SetValue("user", user);
            return row;
        }

        static FilterLine Line(string field, FieldOperator op, FieldType type, string value, LineLinkOperator link = LineLinkOperator.AND)
        {
            return new FilterLine { FieldName = field, FieldOperator = op, FieldType = type, StringValue = value, LineLinkOperator = link };
        }

        /// <summary>
        /// A new evaluator is built on every call, so each check sees only the lines it is given.
        /// </summary>
        static bool Matches(LayoutTable table, DRow row, params FilterLine[] lines)
        {
            return FilterApi.InitFilterEvaluator(new List<FilterLine>(lines), table).IsMatch(row.GetDataRowForEval());
        }

        [Fact]
        public void FilterEvaluatorMatchesEventsOfAMachineAboveAnEventId()
        {
            LayoutTable table = new LayoutTable();
            // The field name differs in case from the column, and SRV1 differs in case from the
            // row's srv1. The first assertion below shows that both are matched without regard to
            // case.
            FilterLine machine = Line("Monitored Machine", FieldOperator.EQUAL, FieldType.STRING, "SRV1");
            FilterLine eventId = Line("event id", FieldOperator.GREATER_THAN, FieldType.INT, "4000");
            List<FilterLine> lines = new List<FilterLine> { machine, eventId };
            FilterEvaluator evaluator = FilterApi.InitFilterEvaluator(lines, table);

            // srv1 with id 4624 passes both lines. Id 1000 fails id > 4000, and srv2 fails the
            // machine line. Lines joined by the default AND therefore both have to hold.
            Assert.True(evaluator.IsMatch(Event(table, DateTime.Now, "srv1", 4624, null).GetDataRowForEval()));
            Assert.False(evaluator.IsMatch(Event(table, DateTime.Now, "srv1", 1000, null).GetDataRowForEval()));
            Assert.False(evaluator.IsMatch(Event(table, DateTime.Now, "srv2", 4624, null).GetDataRowForEval()));
        }

        [Fact]
        public void FilterOperatorsDecideSingleLines()
        {
            LayoutTable table = new LayoutTable();
            // The time is 9:30 on a date-only column; the date checks below show that the time
            // plays no part.
            DateTime day = new DateTime(2020, 5, 1, 9, 30, 0);
            DRow row = Event(table, day, "WebServer01", 4624, "Alice");

            Assert.True(Matches(table, row, Line("event id", FieldOperator.EQUAL, FieldType.INT, "4624")));
            Assert.True(Matches(table, row, Line("event id", FieldOperator.LESS_THAN, FieldType.INT, "5000")));
            Assert.False(Matches(table, row, Line("event id", FieldOperator.GREATER_THAN, FieldType.INT, "5000")));
            // A missing numeric column reads as 0 but does not equal 0.
            Assert.False(Matches(table, row, Line("session id", FieldOperator.EQUAL, FieldType.INT, "0")));
            // String LESS_THAN compares text order: WebServer01 sorts before X.
            Assert.True(Matches(table, row, Line("monitored machine", FieldOperator.LESS_THAN, FieldType.STRING, "X")));
            // A DateOnly column compares by day, whatever type the line gives.
            Assert.True(Matches(table, row, Line("date", FieldOperator.EQUAL, FieldType.TIMESTAMP, "2020-05-01 23:00")));
            // 2020-04-30 is the day before the row's 2020-05-01, so GREATER_THAN holds whatever
            // the hour.
            Assert.True(Matches(table, row, Line("date", FieldOperator.GREATER_THAN, FieldType.DATE, "2020-04-30 23:00")));
            // The same day is not less than itself, so the 23:00 time is ignored here as well.
            Assert.False(Matches(table, row, Line("date", FieldOperator.LESS_THAN, FieldType.DATE, "2020-05-01 23:00")));
            // CONTAINS ignores case: LIC is found in Alice.
            Assert.True(Matches(table, row, Line("user", FieldOperator.CONTAINS, FieldType.STRING, "LIC")));
            // Here % and ? are wildcards: web, then any run of characters, then 0, then one
            // character matches WebServer01. The pattern web%2 fails because the name does not end
            // in 2.
            Assert.True(Matches(table, row, Line("monitored machine", FieldOperator.LIKE, FieldType.STRING, "web%0?")));
            Assert.False(Matches(table, row, Line("monitored machine", FieldOperator.LIKE, FieldType.STRING, "web%2")));
            // A value that does not parse matches no row, negated or not.
            Assert.False(Matches(table, row, Line("event id", FieldOperator.GREATER_THAN, FieldType.INT, "abc")));
            // The negated line still fails, so NegateResult does not turn an unparsable value into
            // a match.
            FilterLine badDate = Line("date", FieldOperator.EQUAL, FieldType.DATE, "not a date");
            badDate.NegateResult = true;
            Assert.False(Matches(table, row, badDate));
            // "*" looks in every column.
            Assert.True(Matches(table, row, Line("*", FieldOperator.CONTAINS, FieldType.STRING, "alice")));
            // Past the integer "event id", and an integer column matches only its number.
            Assert.True(Matches(table, row, Line("*", FieldOperator.EQUAL, FieldType.STRING, "ALICE")));
            Assert.True(Matches(table, row, Line("*", FieldOperator.EQUAL, FieldType.STRING, "4624")));
            // No column of this row holds bob, including the event id of 0.
            Assert.False(Matches(table, Event(table, day, "srv1", 0, "Alice"), Line("*", FieldOperator.EQUAL, FieldType.STRING, "bob")));
            // EQ_TO_SET takes its values from ListValue, so StringValue is left null.
            FilterLine anySet = Line("*", FieldOperator.EQ_TO_SET, FieldType.STRING, null);
            anySet.ListValue = new List<string> { "alice" };
            Assert.True(Matches(table, row, anySet));

            FilterLine set = Line("user", FieldOperator.EQ_TO_SET, FieldType.STRING, null);
            set.ListValue = new List<string> { "bob", "ALICE" };
            // Set members are compared without case: ALICE matches Alice.
            Assert.True(Matches(table, row, set));
            set.NegateResult = true;
            // Negation turns the set match into false.
            Assert.False(Matches(table, row, set));

            FilterLine interval = Line("date", FieldOperator.INTERVAL, FieldType.DATE, null);
            interval.IntervalValue = TimeInterval.YESTERDAY;
            // The rows are dated from UtcNow. A row one day back falls in YESTERDAY and a row
            // dated now does not.
            Assert.True(Matches(table, Event(table, DateTime.UtcNow.AddDays(-1), "a", 1, null), interval));
            Assert.False(Matches(table, Event(table, DateTime.UtcNow, "a", 1, null), interval));
            interval.IntervalValue = TimeInterval.LAST_WEEK;
            // LAST_WEEK takes a row 3 days back but not one 9 days back.
            Assert.True(Matches(table, Event(table, DateTime.UtcNow.AddDays(-3), "a", 1, null), interval));
            Assert.False(Matches(table, Event(table, DateTime.UtcNow.AddDays(-9), "a", 1, null), interval));
        }

        [Fact]
        public void AndBindsBeforeOrAndBracketsRegroup()
        {
            LayoutTable table = new LayoutTable();
            // Row srv1 with id 100; the id fails id > 4000.
            DRow row = Event(table, DateTime.Now, "srv1", 100, null);
            // srv1 OR srv2 AND id > 4000 reads srv1 OR (srv2 AND id > 4000).
            FilterLine[] lines =
            {
                Line("monitored machine", FieldOperator.EQUAL, FieldType.STRING, "srv1", LineLinkOperator.OR),
                Line("monitored machine", FieldOperator.EQUAL, FieldType.STRING, "srv2"),
                Line("event id", FieldOperator.GREATER_THAN, FieldType.INT, "4000"),
            };
            // AND binds first, so the expression reads srv1 OR (srv2 AND id > 4000), and srv1
            // alone makes the row match.
            Assert.True(Matches(table, row, lines));

            // Bracketing the first two filter lines regroups the expression as (srv1 OR srv2) AND
            // id > 4000, which id 100 fails. The srv2 row with id 4624 passes.
            lines[0].OpenedBracketsCount = 1;
            lines[1].ClosedBracketsCount = 1;
            Assert.False(Matches(table, row, lines));
            Assert.True(Matches(table, Event(table, DateTime.Now, "srv2", 4624, null), lines));
            // The evaluator works on copies: the caller's bracket counts stay.
            Assert.Equal(1, lines[0].OpenedBracketsCount);

            // Negating the id line gives id not > 4000, which 100 satisfies, so the bracketed
            // expression now holds.
            lines[2].NegateResult = true;
            Assert.True(Matches(table, row, lines));

            // srv1 AND NOT id < 4000; srv2 OR NOT id > 4000.
            Assert.False(Matches(table, row, Line("monitored machine", FieldOperator.EQUAL, FieldType.STRING, "srv1", LineLinkOperator.AND_NOT),
                Line("event id", FieldOperator.LESS_THAN, FieldType.INT, "4000")));
            // srv2 is false, but id 100 is not greater than 4000, so OR NOT makes the whole true.
            // In the check before it, srv1 holds and id 100 < 4000 is true, so AND NOT gives
            // false.
            Assert.True(Matches(table, row, Line("monitored machine", FieldOperator.EQUAL, FieldType.STRING, "srv2", LineLinkOperator.OR_NOT),
                Line("event id", FieldOperator.GREATER_THAN, FieldType.INT, "4000")));
        }

        [Fact]
        public void LikeMatchesWildcardsIgnoringCase()
        {
            // Here * and ? are the wildcards, and matching ignores case. The pattern must cover
            // the whole text, so sec on its own fails.
            Assert.True(FilterApi.Like("Security", "sec*"));
            Assert.True(FilterApi.Like("Security", "*CUR*"));
            Assert.True(FilterApi.Like("Security", "s?curity"));
            // The star has to span bca for a*bd to match abcabd.
            Assert.True(FilterApi.Like("abcabd", "a*bd"));
            Assert.False(FilterApi.Like("Security", "sec"));
            Assert.False(FilterApi.Like("Security", "*x*"));
            // ? takes exactly one character, so a?b needs a three-character text.
            Assert.False(FilterApi.Like("ab", "a?b"));
        }

        [Fact]
        public void RowHashIgnoresCaseAndItsOwnHashColumn()
        {
            LayoutTable table = new LayoutTable();
            // The two rows differ in the case of machine and user, and b also carries an internal
            // hash column; their hashes still agree.
            DateTime when = new DateTime(2021, 3, 4);
            DRow a = Event(table, when, "SRV1", 4624, "Alice");
            DRow b = Event(table, when, "srv1", 4624, "ALICE");
            b.SetValue("internal hash", "something");

            Assert.Equal(a.ComputeHash(), b.ComputeHash());
            Assert.Equal(28, a.ComputeHash().Length);
            // Changing only the event id, by one, changes the hash.
            Assert.NotEqual(a.ComputeHash(), Event(table, when, "srv1", 4625, "Alice").ComputeHash());
        }

        [Fact]
        public void AnonymizeRowMasksMatchingTextColumnsOnly()
        {
            LayoutTable table = new LayoutTable();
            DRow row = Event(table, DateTime.Now, "srv1", 4624, "Alice");
            row.SetValue("user sid", "S-1-5-18");
            row.SetValue("message", "logon");

            // The first list holds name fragments to mask, and the second names columns to leave
            // alone. Machine and user contain a fragment and are masked. User sid is excluded.
            // Message matches no fragment. Event id contains id but is an integer column and keeps
            // its value.
            row.AnonymizeRow(new List<string> { "machine", "user", "id" }, new List<string> { "user sid" });

            Assert.Equal("[encrypted]", ByteConverter.ToString(row.GetValue("monitored machine")));
            Assert.Equal("[encrypted]", ByteConverter.ToString(row.GetValue("user")));
            Assert.Equal("S-1-5-18", ByteConverter.ToString(row.GetValue("user sid")));
            Assert.Equal("logon", ByteConverter.ToString(row.GetValue("message")));
            Assert.Equal(4624, ByteConverter.ToInt32(row.GetValue("event id")));
        }

        [Fact]
        public void ByteConverterRoundTripsValues()
        {
            // The 4567 extra ticks are under a millisecond and are lost in the round trip, so the
            // result is compared with the time without them.
            DateTime when = new DateTime(2022, 7, 8, 9, 10, 11, 123).AddTicks(4567);
            Assert.Equal(when.AddTicks(-4567), ByteConverter.ToDateTime(ByteConverter.ToByteArray(when)));
            Assert.Equal("Ünïcode ✓", ByteConverter.ToString(ByteConverter.ToByteArray("Ünïcode ✓")));
            Assert.Equal(-5L, ByteConverter.ToInt64(ByteConverter.ToByteArray(-5L)));
            Assert.Equal(ushort.MaxValue, ByteConverter.ToUInt16(ByteConverter.ToByteArray(ushort.MaxValue)));
            Assert.Equal(1.5, ByteConverter.ToDouble(ByteConverter.ToByteArray(1.5)));
            // NullValue reads back as 1980-01-01 12:00 for a date and as 0 for an integer.
            Assert.Equal(new DateTime(1980, 1, 1, 12, 0, 0), ByteConverter.ToDateTime(ByteConverter.NullValue()));
            Assert.Equal(0, ByteConverter.ToInt32(ByteConverter.NullValue()));

            // AsString renders a short as its decimal text.
            Assert.Equal("300", ByteConverter.AsString(ByteConverter.ToByteArray((short)300), TypeCode.Int16));
            // apple sorts before BANANA, so this comparison does not go by ordinal order, where
            // the uppercase B would sort first.
            Assert.True(ByteConverter.LessThan(ByteConverter.ToByteArray("apple"), ByteConverter.ToByteArray("BANANA"), TypeCode.String));
            // Integers compare by signed value: -1 is greater than -2.
            Assert.True(ByteConverter.GreaterThan(ByteConverter.ToByteArray(-1), ByteConverter.ToByteArray(-2), TypeCode.Int32));

            // The text 1;2;300 is split on ; and each part is parsed as an Int32.
            List<byte[]> values = ByteConverter.GetValuesList(ByteConverter.ToByteArray("1;2;300"), TypeCode.Int32, ";");
            Assert.Equal(300, ByteConverter.ToInt32(values[2]));
            // One unparsable part, x, makes the whole list null. The text 1.5 also yields null for
            // Double.
            Assert.Null(ByteConverter.GetValuesList(ByteConverter.ToByteArray("1;x"), TypeCode.Int32, ";"));
            Assert.Null(ByteConverter.GetValuesList(ByteConverter.ToByteArray("1.5"), TypeCode.Double, ";"));
            // 300 does not fit a byte (0 to 255), so Byte is absent, while Int16 holds it.
            Assert.False(ByteConverter.ConvertToIntegers(ByteConverter.ToByteArray("300")).ContainsKey(TypeCode.Byte));
            Assert.True(ByteConverter.ConvertToIntegers(ByteConverter.ToByteArray("300")).ContainsKey(TypeCode.Int16));
        }

        [Fact]
        public void SettingsMgrWritesDefaultsAndReadsDlibsrvIni()
        {
            // The ini file sits beside the library assembly. Its text is saved so that the finally
            // block can put it back, or delete the file if none existed before.
            string path = Path.Combine(Path.GetDirectoryName(typeof(SettingsMgr).Assembly.Location), "dlibsrv.ini");
            string shipped = File.Exists(path) ? File.ReadAllText(path) : null;
            try
            {
                // The settings are read when the class starts; running its start again re-reads.
                File.Delete(path);
                // With no file present, the reload writes one with defaults, as the asserts below
                // show.
                typeof(SettingsMgr).TypeInitializer.Invoke(null, null);
                Assert.True(File.Exists(path));
                Assert.Equal("localhost", SettingsMgr.Settings.Hostname);
                Assert.Equal(9191, SettingsMgr.Settings.Port);
                Assert.Equal("DLibSrv", SettingsMgr.Settings.Uri);

                SettingsMgr.Settings.Hostname = "dbhost";
                SettingsMgr.Settings.Port = 9300;
                SettingsMgr.SaveSettings();
                // Settings is cleared so the values read next cannot be left over from the object
                // changed above.
                SettingsMgr.Settings = null;
                typeof(SettingsMgr).TypeInitializer.Invoke(null, null);
                Assert.Equal("dbhost", SettingsMgr.Settings.Hostname);
                Assert.Equal(9300, SettingsMgr.Settings.Port);
                // Uri was not changed, so it keeps its default through the save.
                Assert.Equal("DLibSrv", SettingsMgr.Settings.Uri);
            }
            finally
            {
                if (shipped != null)
                    File.WriteAllText(path, shipped);
                else
                    File.Delete(path);
                // Runs the reload again after restoring the file, so later code sees the restored
                // settings.
                typeof(SettingsMgr).TypeInitializer.Invoke(null, null);
            }
        }

        [Fact]
        public void EncryptedValuesStreamReadsBackWhatWasWrittenAnywhere()
        {
            string file = Path.GetTempFileName();
            byte[] data = new byte[1000];
            // The bytes cycle 0 to 6, giving the plain content a known pattern to compare against.
            for (int i = 0; i < data.Length; i++)
                data[i] = (byte)(i % 7);
            try
            {
                StreamFactory factory = new StreamFactory();
                // Streams made by this factory encrypt with this password.
                factory.EnableEncryption("secret");
                using (Stream stream = factory.CreateValuesStream(file))
                {
                    stream.Write(data, 0, data.Length);
                    // Overwrites three bytes in the middle. The length stays 1000 because the
                    // write ends inside the existing data.
                    stream.Seek(100, SeekOrigin.Begin);
                    stream.Write(new byte[] { 200, 201, 202 }, 0, 3);
                    Assert.Equal(1000, stream.Length);
                }
                data[100] = 200; data[101] = 201; data[102] = 202;

                byte[] raw = File.ReadAllBytes(file);
                // 512 bytes precede the 1000 data bytes in the file, and the stored data differs
                // from the plain bytes.
                Assert.Equal(512 + 1000, raw.Length);
                byte[] stored = new byte[1000];
                Array.Copy(raw, 512, stored, 0, 1000);
                Assert.NotEqual(data, stored);

                byte[] read = new byte[1000];
                using (Stream stream = factory.CreateValuesStream(file))
                {
                    // Reading from offset 50 first and then from 0 shows that the stream decrypts
                    // correctly starting at any position.
                    stream.Position = 50;
                    Assert.Equal(950, stream.Read(read, 50, 950));
                    stream.Position = 0;
                    Assert.Equal(50, stream.Read(read, 0, 50));
                }
                Assert.Equal(data, read);

                // A different password reads the same file into bytes that differ from the data.
                factory.EnableEncryption("other");
                using (Stream stream = factory.CreateValuesStream(file))
                {
                    stream.Read(read, 0, 1000);
                }
                Assert.NotEqual(data, read);
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
