/*
 * Tests event managers against the shared server. DescriptionsMgr stores an event's message text
 * and finds it again by event id, category and hash. DescriptionsHelper caches the stored
 * descriptions and fills their %n placeholders from a row's fields. EvtEncryptionMgr anonymises,
 * in a row read through the ODBC wrappers, the fields that toolcfg_fields.dat names for an event.
 * Each test restores the settings it turns on.
 */
using System.Collections.Generic;
using System.Data.Odbc;
using System.IO;
using DLibCommon.Row;
using DLibConnector;
using Encryption;
using EvtMgrs;
using ODBCModuleWrapper;
using selmcrmi;
using Xunit;

namespace ESMTests
{
    /// <summary>
    /// Tests in one xUnit collection do not run in parallel, so these share the server with the
    /// other collection members in turn.
    /// </summary>
    [Collection("DLib server")]
    public class EvtMgrsTests
    {
        [Fact]
        public void ADescriptionIsStoredOnceAndFoundAgainByItsId()
        {
            // A source of this test's own, in a table that may hold other descriptions.
            string hash = "hash-4625-" + System.Guid.NewGuid().ToString("N");
            // The table may already hold rows. The cache built later must hold exactly one more
            // than this count.
            long before = DLibAPI.MainDBaseGetTable("descriptions").RowCount;
            DescriptionsMgr first = new DescriptionsMgr();
            // Passed by ref; the value after the call is the id the second manager later finds.
            int id = 1;
            Assert.True(first.AddDescription(ref id, 4625, 12, "6.1", hash, "An account failed to log on: %1 from %2.", ""));
            // The same event, category and source again while it waits to be stored.
            int again = 1;
            Assert.False(first.AddDescription(ref again, 4625, 12, "6.1", hash, "An account failed to log on: %1 from %2.", ""));
            // Writes the pending description to the table, which a new manager then reads.
            Assert.True(first.SynchronizeDescriptions());

            // A new manager reads the stored descriptions: the event is known under its id.
            DescriptionsMgr second = new DescriptionsMgr();
            int found;
            Assert.True(second.DoesDescriptionExist(4625, 12, hash, out found));
            Assert.Equal(id, found);
            string text;
            Assert.True(second.GetDescription(id, out text));

            Dictionary<int, DescriptionsHelper.DescriptionInfo> cache = new Dictionary<int, DescriptionsHelper.DescriptionInfo>();
            long cached = 0;
            // cached receives the number of rows taken into the cache.
            DescriptionsHelper.UpdateDescriptionCache(ref cache, DLibAPI.MainDBaseGetTable("descriptions"), ref cached);
            Assert.Equal(before + 1, cached);
            DataRow row = new DataRow();
            row.AddValue(4625, 7, "event id");
            row.AddValue("bob", 0, "field 00");
            row.AddValue("10.0.0.7", 1, "field 01");
            Assert.Equal("An account failed to log on: bob from 10.0.0.7.", DescriptionsHelper.FormatDescription(cache[id].Description, cache[id].OSVersion, row));
        }

        [Fact]
        public void TheFieldsThatToolcfgFieldsListsAreAnonymised()
        {
            DObj anonymization = ConfigMgr.GetObject("ESM Settings.Anonymization");
            // Anonymisation is enabled with its two passwords and flushed, so the encryption
            // manager reads these settings.
            anonymization.Set("AnonymizeData", true);
            anonymization.Set("Password1", "first");
            anonymization.Set("Password2", "second");
            ConfigMgr.FlushSettings();
            string fields = Path.Combine(Config.DataFolder, "toolcfg_fields.dat");
            // One entry for version "6.1" and event 4625, the pair that EncryptEventByRow is given
            // below.
            File.WriteAllText(fields, "6.1,4625,2\n");
            string db = Path.GetTempFileName();
            try
            {
                // A plain ODBC connection creates the table and its single row, and is closed
                // before the wrapper opens the same file.
                using (OdbcConnection connection = new OdbcConnection("Driver=SQLite3;Database=" + db))
                {
                    connection.Open();
                    new OdbcCommand("CREATE TABLE EVENTS (USERNAME TEXT, COMPUTER TEXT, SCANNED_COMPUTER TEXT, SYS_TAGS TEXT, EXT_TAGS TEXT, REL_EXT_TAGS TEXT, ANON_FIELDS INTEGER)", connection).ExecuteNonQuery();
                    // Each tag is written as %@key@value~key~%. REL_EXT_TAGS uses keys 01 and 02
                    // for the values S-1-5-18 and alice.
                    new OdbcCommand("INSERT INTO EVENTS VALUES ('bob', 'HOST1', '', '', '%@0000AAAA@S-1-5-18~0000AAAA~%%@0000BBBB@alice~0000BBBB~%', '%@01@S-1-5-18~01~%%@02@alice~02~%', 0)", connection).ExecuteNonQuery();
                }
                using (DBAccessWr connection = new DBAccessWr())
                {
                    Assert.True(connection.Connect("Driver=SQLite3;Database=" + db));
                    ODBCRecordSetWr rs = connection.CreateRecordSet("SELECT * FROM EVENTS");
                    ODBCRowSetWr rowset = rs.CreateRowSet();
                    Assert.True(rs.Fetch(rowset, 0, 0));
                    ODBCRowWr row = rowset.GetRowAt(0);
                    string sysTags = "";
                    // Eighteen system tags such as "%@07@tag7~07~%" for i = 7. They are set on the
                    // fetched row only, not written to the table.
                    for (int i = 1; i <= 18; i++)
                        sysTags += string.Format("%@{0:00}@tag{0}~{0:00}~%", i);
                    row.SetStringField(sysTags, "SYS_TAGS");

                    // Encrypts the listed fields inside the row object; the assertions read them
                    // back from that same row.
                    Assert.True(new EvtEncryptionMgr().EncryptEventByRow(4625, "6.1", row));

                    // Decryption must be set up with the anonymisation password before
                    // DecryptStringForAnon can restore a value.
                    EncryptionApi.InitializeAnonDecryption(EncryptionSettings.AnonymizationPassword);
                    Assert.NotEqual("bob", row.GetStringField("USERNAME"));
                    Assert.Equal("bob", EncryptionApi.DecryptStringForAnon(row.GetStringField("USERNAME")));
                    // The second extended field is listed for event 4625, the first is not.
                    List<string> values, hashes;
                    Assert.True(EvtManagers.GetExtTagsMgr().GetExtTagsFromString(row.GetStringField("REL_EXT_TAGS"), 2, out values, out hashes));
                    Assert.Equal("S-1-5-18", values[0]);
                    Assert.NotEqual("alice", values[1]);
                    Assert.Equal("alice", EncryptionApi.DecryptStringForAnon(values[1]));
                    // System tags 17 and 18 are anonymised, each keeping its own value.
                    Assert.True(EvtManagers.GetExtTagsMgr().GetExtTagsFromString(row.GetStringField("SYS_TAGS"), 2, out values, out hashes));
                    Assert.Equal("tag16", values[15]);
                    Assert.Equal("tag17", EncryptionApi.DecryptStringForAnon(values[16]));
                    Assert.Equal("tag18", EncryptionApi.DecryptStringForAnon(values[17]));
                }
            }
            finally
            {
                // Other tests expect decryption not to be set up yet.
                typeof(EncryptionApi).GetProperty("AnonDecryptionInitialized").SetValue(null, false);
                // Anonymisation is switched off and flushed. The fields file and the database file
                // are removed even when an assertion fails.
                anonymization.Set("AnonymizeData", false);
                ConfigMgr.FlushSettings();
                File.Delete(fields);
                File.Delete(db);
            }
        }
    }
}
