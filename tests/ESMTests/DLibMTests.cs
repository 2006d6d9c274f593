/*
 * Runs esmdlibm.exe against two databases created in a per-test temporary folder on the event
 * database server shared by the "DLib server" collection. WriteDatabases seeds a source with two
 * descriptions and three events, and a destination with one description of its own. Events reads a
 * database back as sorted text by joining each event to its description. This lets results be
 * compared without depending on row order or on description ids. The program is started through
 * ImportSettingsTests.Run, and the tests check its exit code and its output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using DLibCommon;
using DLibCommon.Interfaces;
using DLibCommon.Row;
using DLibConnector;
using EvtMgrs;
using selmcrmi;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// esmdlibm.exe (033) copying events between two databases of the tests' event database server.
    /// </summary>
    [Collection("DLib server")]
    public class DLibMTests : IDisposable
    {
        /// <summary>
        /// xunit creates a new instance for each test, so every test gets its own folder and fresh
        /// databases.
        /// </summary>
        readonly string m_path = Path.Combine(Path.GetTempPath(), "esmdlibm-" + Guid.NewGuid().ToString("N"));

        /// <summary>
        /// Asking for the fixture makes xunit create it, and so start the shared server, before the
        /// collection's tests run.
        /// </summary>
        public DLibMTests(DLibServerFixture server)
        {
            Directory.CreateDirectory(m_path);
        }

        public void Dispose()
        {
            Directory.Delete(m_path, true);
        }

        DConnectionInfo Database(string name)
        {
            // Both databases live in the same folder and differ only by name.
            return new DConnectionInfo { Path = m_path, Name = name };
        }

        /// <summary>
        /// src: descriptions 1 (event 4625) and 2 (event 4624), three events of them; dst: its own
        /// description 1 (event 7036).
        /// </summary>
        void WriteDatabases()
        {
            DescriptionsMgrEx source = new DescriptionsMgrEx(Database("src"));
            // AddDescription takes the id by ref, so it is set again before each call in case a
            // call changed it.
            int id = 1;
            source.AddDescription(ref id, 4625, 12, "6.1", "h4625", "An account failed to log on.", "");
            id = 2;
            source.AddDescription(ref id, 4624, 12, "6.1", "h4624", "An account logged on.", "");
            // The descriptions are synchronised before any event row refers to their ids.
            Assert.True(source.SynchronizeDescriptions());
            DescriptionsMgrEx destination = new DescriptionsMgrEx(Database("dst"));
            id = 1;
            destination.AddDescription(ref id, 7036, 0, "6.1", "h7036", "A service changed its state.", "");
            Assert.True(destination.SynchronizeDescriptions());

            IDTable events = DLibAPI.DBaseOpen(Database("src")).GetTable("events");
            // Three rows laid out like the events table itself, filled in column by column below.
            List<DRow> rows = RowUtils.CreateNRows(3, events, events.Info, events.NumFixedCols);
            for (int i = 0; i < rows.Count; i++)
            {
                rows[i].SetValue("date", DateTime.Today);
                rows[i].SetValue("time", DateTime.Now);
                rows[i].SetValue("importance", 0);
                rows[i].SetValue("rule name", "");
                rows[i].SetValue("monitored machine", "pc" + i);
                rows[i].SetValue("log format", "windows");
                rows[i].SetValue("log name", "security");
                // Row 1 is the 4625 event with description 1; rows 0 and 2 are 4624 events with
                // description 2, matching the seeded descriptions.
                rows[i].SetValue("event id", i == 1 ? 4625 : 4624);
                rows[i].SetValue("in work hours", 1);
                // The description id goes in as raw bytes with an Int32 type code, through
                // SafeSetValue rather than SetValue.
                rows[i].SafeSetValue("description id", ByteConverter.ToByteArray(i == 1 ? 1 : 2), TypeCode.Int32);
                // Every row is prepared before the single Insert of all three.
                rows[i].PrepareForInsert();
            }
            Assert.True(events.Insert(rows));
        }

        List<DRow> Rows(string database, string table)
        {
            return DLibAPI.TableGetRows(DLibAPI.DBaseOpen(Database(database)).GetTable(table), 0, 100, null);
        }

        /// <summary>
        /// The events of the database as "machine event id: description".
        /// </summary>
        List<string> Events(string database)
        {
            // ToDictionary throws if two descriptions share an id, so a copy that reused an id
            // would fail here instead of labelling events wrongly.
            Dictionary<int, string> descriptions = Rows(database, "descriptions").ToDictionary(
                r => ByteConverter.ToInt32(r.GetValue("description id")), r => ByteConverter.ToString(r.GetValue("description")));
            return Rows(database, "events").Select(r => ByteConverter.ToString(r.GetValue("monitored machine")) + " "
                + ByteConverter.ToInt32(r.GetValue("event id")) + ": " + descriptions[ByteConverter.ToInt32(r.GetValue("description id"))])
                .OrderBy(e => e).ToList();
        }

        string Arguments(string more)
        {
            // Source and destination share the folder and differ only by name; more is appended
            // after the fixed arguments.
            return "/sourcePath:\"" + m_path + "\" /sourceName:src /destinationPath:\"" + m_path + "\" /destinationName:dst " + more;
        }

        [Fact]
        public void CopiesTheEventsIntoTheOtherDatabaseMergingTheDescriptions()
        {
            WriteDatabases();

            string output;
            Assert.Equal(0, ImportSettingsTests.Run("esmdlibm.exe", Arguments(""), out output));

            // The copied events keep their texts although description 1 in dst already belongs to
            // event 7036, so the copied description ids must have been remapped.
            List<string> copied = new List<string> { "pc0 4624: An account logged on.", "pc1 4625: An account failed to log on.", "pc2 4624: An account logged on." };
            Assert.Equal(copied, Events("dst"));
            // The destination's own description keeps its id; the copied ones take free ids.
            Assert.Equal(new[] { 1, 2, 3 }, Rows("dst", "descriptions").Select(r => ByteConverter.ToInt32(r.GetValue("description id"))).OrderBy(i => i));
            // Without /markEventsAsDeleted the source keeps all of its events.
            Assert.Equal(copied, Events("src"));
        }

        [Fact]
        public void MarkEventsAsDeletedMarksTheCopiedSourceRows()
        {
            WriteDatabases();

            string output;
            Assert.Equal(0, ImportSettingsTests.Run("esmdlibm.exe", Arguments("/markEventsAsDeleted"), out output));

            Assert.Contains("Copied events where marked as deleted in source.", output);
            Assert.Equal(3, Events("dst").Count);
            // The marked rows no longer come back from the source's events table.
            Assert.Empty(Rows("src", "events"));
        }

        [Fact]
        public void WrongAnonymizationPasswordsAreRefused()
        {
            WriteDatabases();
            // Anonymization is switched on with two passwords and flushed before the program
            // starts, so the program reads them.
            DObj anonymization = ConfigMgr.GetObject("ESM Settings.Anonymization");
            anonymization.Set("AnonymizeData", true);
            anonymization.Set("Password1", "first");
            anonymization.Set("Password2", "second");
            ConfigMgr.FlushSettings();
            try
            {
                string output;
                // When the second password does not match, the program exits with code 1 and
                // copies no events.
                Assert.Equal(1, ImportSettingsTests.Run("esmdlibm.exe", Arguments("/anonpass1:first /anonpass2:wrong"), out output));

                Assert.Contains("Anonymization passwords are incorrect. No import will be performed.", output);
                Assert.Empty(Rows("dst", "events"));
            }
            finally
            {
                // Only AnonymizeData is reset here; the two passwords stay stored.
                ConfigMgr.GetObject("ESM Settings.Anonymization").Set("AnonymizeData", false);
                ConfigMgr.FlushSettings();
            }
        }
    }
}
