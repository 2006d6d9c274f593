/*
 * Anonymizes audit event rows in place: it encrypts selected string columns and tag entries of an
 * ODBCRowWr with EncryptStringForAnon and records what it did as a bit mask in ANON_FIELDS. At
 * construction it reads a comma-separated configuration file into a two-level table, OS version to
 * event ID to EventFields. EncryptEventByRow consults that table to pick which extended tags to
 * encrypt. An OS version can be packed into a flags value and read back out, and EncryptEventByRow
 * decodes the row's ANON_FIELDS when no OS version is passed. Separate entry points handle SQL
 * Server and Oracle audit rows with fixed column and tag lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ODBCModuleWrapper;
using selmcrmi;
using System.IO;

namespace EvtMgrs
{
    public class EvtEncryptionMgr
    {
        protected const string DEFAULT_EVENT_LIST_FOR_ALL_OS = "ALL";
        /// <summary>
        /// The field configuration file is looked up inside Config.DataFolder when definitions are
        /// loaded.
        /// </summary>
        protected const string ANONYMIZED_FIELDS_CONFIGURATION_FILE_NAME = "toolcfg_fields.dat";

        /// <summary>
        /// Maps an OS version string (the first column of each config line) to a synchronized
        /// Hashtable of event ID to EventFields; only LoadEventFieldDefinitions fills it.
        /// </summary>
        protected System.Collections.Hashtable eventsPerOS;
        protected ExtTagsMgr mgr;

        /// <summary>
        /// The table must exist before LoadEventFieldDefinitions runs, since that method clears and
        /// fills it; a failed load leaves it empty or partly filled and is only logged.
        /// </summary>
        public EvtEncryptionMgr()
        {
            eventsPerOS = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());

            mgr = EvtManagers.GetExtTagsMgr();

            LoadEventFieldDefinitions();

            LANDETROLog.LogInfo("Anonymizer loaded; enabled {0}", this.AnonymizationIsEnabled);
        }

        /// <summary>
        /// Packs a "major.minor" version into an even number as 2 * (major * 10 + minor), so "6.1"
        /// gives 2 * 61 = 122, and any string without exactly one dot returns 0. The factor of two
        /// keeps bit 0 clear, and GetOSFromAnonimyzationFlags rejects odd values.
        /// </summary>
        public long GetAnonimyzationFlagsForOS(String _osVersion)
        {
            long flags = 0;

            String[] versionTokens = _osVersion.Split('.');
            if (versionTokens.Length != 2)
            {
                //can't read OS version
                LANDETROLog.LogError("Cannot get anon flags for os {0}", _osVersion);
                return flags;
            }

            int major = -1;
            int minor = -1;
            if (!int.TryParse(versionTokens[0], out major) || !int.TryParse(versionTokens[1], out minor))
            {
                //can't read OS version
                LANDETROLog.LogError("Cannot get anon flags for os {0}", _osVersion);
            }

            flags = 2 * (major * 10 + minor);

            return flags;
        }

        /// <summary>
        /// Reverses GetAnonimyzationFlagsForOS: 122 halves to 61, which splits into major 6 and
        /// minor 1, giving "6.1". Odd input, or a major or minor above 9 (200 halves to 100, giving
        /// major 10), is logged and returns an empty string.
        /// </summary>
        public String GetOSFromAnonimyzationFlags(long _flags)
        {
            String osVersion = "";

            if ((_flags % 2) != 0)
            {
                LANDETROLog.LogError("Cannot get os from anon flags {0}", _flags);
                return osVersion;
            }

            long endcodedOS = _flags / 2;

            int major = (int)endcodedOS / 10;
            int minor = (int)endcodedOS % 10;

            if (major > 9 || minor > 9)
            {
                LANDETROLog.LogError("Cannot get os from anon flags {0}", _flags);
                return osVersion;
            }

            return String.Format("{0}.{1}", major, minor);
        }

        /// <summary>
        /// Reads EncryptionSettings.AnonymizeData on every access instead of caching it at
        /// construction.
        /// </summary>
        public bool AnonymizationIsEnabled
        {
            get
            {
                return selmcrmi.EncryptionSettings.AnonymizeData;
            }
        }

        /// <summary>
        /// Each line has the form "os,eventID,pos,pos,...": the first token keys the OS table, the
        /// second is the event ID, and the rest are 1-based ext tag positions used by
        /// EncryptExtTags. Empty tokens are skipped, and unparsable positions are logged and
        /// dropped. A later line with the same OS and event ID replaces the earlier one. Any
        /// exception, such as a line with fewer than two tokens, ends the load in the catch block,
        /// and the entries read so far are kept.
        /// </summary>
        protected void LoadEventFieldDefinitions()
        {
            string filePath = "";
            try
            {
                //Get path to toolcfg_fields.dat
                filePath = String.Format("{0}\\{1}", selmcrmi.Config.DataFolder, ANONYMIZED_FIELDS_CONFIGURATION_FILE_NAME);

                // Create an instance of StreamReader to read from the fields file. 
                StreamReader sr = new StreamReader(filePath);

                string line = "";
                // Clearing first makes a reload replace all previous definitions rather than merge
                // with them.
                eventsPerOS.Clear();
                System.Collections.Hashtable eventsForCurrentOS = null;

                int fieldPos = 0;
                int entriesRead = 0;
                string[] tokens;
                // Read lines from the file until the end of 
                // the file is reached. 
                while (!sr.EndOfStream)
                {
                    line = sr.ReadLine();
                    tokens = line.Split(',');

                    //new OS entry
                    if (!eventsPerOS.ContainsKey(tokens[0]))
                    {
                        // The OS table is created before the event ID is checked, so a line with a
                        // bad event ID still registers its OS, with no events.
                        eventsForCurrentOS = System.Collections.Hashtable.Synchronized(new System.Collections.Hashtable());
                        eventsPerOS[tokens[0]] = eventsForCurrentOS;
                    }
                    else
                    {
                        eventsForCurrentOS = (System.Collections.Hashtable)eventsPerOS[tokens[0]];
                    }

                    EventFields eventDefintion = new EventFields();

                    //read the event ID
                    if (!int.TryParse(tokens[1], out eventDefintion.eventID))
                    {
                        LANDETROLog.LogWarning("Could not parse event id to int from {0} on OS {1}", tokens[1], tokens[0]);
                        continue;
                    }

                    // Counts every line with a valid event ID, including ones that replace an
                    // earlier entry, for the summary log.
                    entriesRead++;
                    //read the field positions
                    for (int i = 2; i < tokens.Length; i++)
                    {
                        //ignore empty placeholders
                        if (string.IsNullOrEmpty(tokens[i]))
                        {
                            continue;
                        }

                        if (int.TryParse(tokens[i], out fieldPos))
                        {
                            eventDefintion.fieldPositions.Add(fieldPos);
                        }
                        else
                        {
                            LANDETROLog.LogWarning("Could not convert {0} to int from event fields {1} on OS {2}", tokens[i], eventDefintion.eventID, tokens[0]);
                        }
                    }
                    //save the event info
                    eventsForCurrentOS[eventDefintion.eventID] = eventDefintion;
                }

                LANDETROLog.LogInfo("Loaded {0} field entries", entriesRead);

                // Close the file
                sr.Close();
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: error loading the field definitions from {1}, error: {0}", ex.Message, filePath);
            }
        }

        /// <summary>
        /// Returns null when the OS has no table, which is logged as an error, or when the OS table
        /// has no entry for this event, which is not logged. Event IDs are stored as boxed ints, so
        /// an int key matches them. A null OS makes Hashtable.ContainsKey throw; that exception is
        /// caught and also yields null.
        /// </summary>
        public EventFields GetEventFields(int _eventID, String _osVersion)
        {
            EventFields eventFields = null;

            try
            {
                System.Collections.Hashtable eventDefinitions = null;
                if (eventsPerOS.ContainsKey(_osVersion))
                {
                    eventDefinitions = (System.Collections.Hashtable)eventsPerOS[_osVersion];
                }
                else
                {
                    eventDefinitions = null;
                }

                if (eventDefinitions == null)
                {
                    LANDETROLog.LogError("ERROR: error getting event field info for encryption for event {0}, os {1}", _eventID, _osVersion);
                }
                else if (eventDefinitions.ContainsKey(_eventID))
                {
                    eventFields = (EventFields)eventDefinitions[_eventID];
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: error checking if event should be encrypted {0}, os {1}, error: {2}", _eventID, _osVersion, ex.Message);
            }

            return eventFields;
        }

        //To be used outside the database scope
        public bool EncryptEventByField(int _eventID, String _osVersion, int _fieldID, ref String _fieldValue)
        {
            return false;
        }

        /// <summary>
        /// Works on the list from GetSysTagsFromRow: only when it has at least 18 entries are the
        /// entries at zero-based indexes 16 and 17 encrypted, recomposed and written back to
        /// SYS_TAGS. A shorter list leaves the row untouched and logs every tag as an "index:value"
        /// line. Exceptions are logged and swallowed.
        /// </summary>
        protected void EncryptSysTags(ODBCRowWr _eventRow, ref long _anonFlags)
        {
            try
            {
                List<String> tagsValues = mgr.GetSysTagsFromRow(_eventRow);
                if (tagsValues != null && tagsValues.Count > 17)
                {
                    tagsValues[16] = Encryption.EncryptionApi.EncryptStringForAnon(tagsValues[16]);
                    tagsValues[17] = Encryption.EncryptionApi.EncryptStringForAnon(tagsValues[17]);

                    String sysTags = mgr.RecomposeSystTags(tagsValues);
                    _eventRow.SetStringField(sysTags, "SYS_TAGS");
                }
                else
                {
                    StringBuilder tags = new StringBuilder();
                    for (int i = 0; i < tagsValues.Count; i++)
                    {
                        tags.AppendFormat("{0}:{1}\n", i, tagsValues[i]);
                    }
                    LANDETROLog.LogWarning("sys tags have only {0} tags: {1}", tagsValues.Count, tags.ToString());

                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: error encrypting sys tags, error:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Encrypts the ext tags named by the 1-based positions in _eventFields: position 3
        /// encrypts tagsValues[2] and adds 2 &lt;&lt; 10 = 2048 to _anonFlags, which sets bit 8 +
        /// position. Positions past the tag count are logged and skipped. After recomposing,
        /// EXT_TAGS and REL_EXT_TAGS are both written when hashes exist; with no hashes only
        /// EXT_TAGS is written, and it receives newRelExtTags.
        /// </summary>
        protected void EncryptExtTags(EventFields _eventFields, ODBCRowWr _eventRow, ref long _anonFlags)
        {
            try
            {
                List<String> tagsValues = null;
                List<String> tagsHashes = null;
                // If the tags cannot be read, the row is left as it was and no flag bits are
                // added.
                if (!mgr.GetExtTagsFromRow(_eventRow, out tagsValues, out tagsHashes))
                {
                    LANDETROLog.LogError("ERROR: error encrypting the ext tags on row");
                    return;
                }

                int fieldPos = 0;
                for (int i = 0; i < _eventFields.fieldPositions.Count; i++)
                {
                    fieldPos = _eventFields.fieldPositions[i];
                    if (fieldPos <= tagsValues.Count)
                    {
                        tagsValues[fieldPos - 1] = Encryption.EncryptionApi.EncryptStringForAnon(tagsValues[fieldPos - 1]);
                        _anonFlags += (2 << (8 + fieldPos - 1));
                    }
                    else
                    {
                        LANDETROLog.LogWarning("Position {0} exceeds the number of ext tags {1} on event {2}, tags{3}",
                            fieldPos, tagsValues.Count, _eventRow.GetIntField("eventid"), _eventRow.GetStringField("ext_tags"));
                        continue;
                    }

                }

                String newExtTags;
                String newRelExtTags;
                if (mgr.RecomposeExtTags(tagsValues, tagsHashes, out newExtTags, out newRelExtTags))
                {
                    if (tagsHashes.Count > 0)
                    {
                        _eventRow.SetStringField(newExtTags, "EXT_TAGS");
                        _eventRow.SetStringField(newRelExtTags, "REL_EXT_TAGS");
                    }
                    else
                    {
                        _eventRow.SetStringField(newRelExtTags, "EXT_TAGS");
                    }
                }
                else
                {
                    LANDETROLog.LogWarning("Could not recompose the anonymized ext tags");
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: error encrypting ext tags, error: {0}", ex.Message);
            }
        }

        /// <summary>
        /// Null or empty column values are left as they are, so an empty column is never replaced
        /// by an encrypted value.
        /// </summary>
        protected void EncryptRowValue(String _rowName, ODBCRowWr _eventRow)
        {
            String val = _eventRow.GetStringField(_rowName);
            if (!String.IsNullOrEmpty(val))
            {
                String encrVal = Encryption.EncryptionApi.EncryptStringForAnon(val);
                _eventRow.SetStringField(encrVal, _rowName);
            }
        }

        /// <summary>
        /// Encrypts USERNAME, COMPUTER and SCANNED_COMPUTER, then the sys tags, then the ext tags
        /// listed for this event and OS. The ext tags are processed only when REL_EXT_TAGS is
        /// non-empty. It finally writes the accumulated flags to ANON_FIELDS. The flags start at 1
        /// and only even amounts are added, so every value this method writes is odd.
        /// </summary>
        public bool EncryptEventByRow(int _eventID, String _osVersion, ODBCRowWr _eventRow)
        {
            bool succeeded = false;

            long anonFlags = 1;
            bool relExtTagsNotEmpty = false;

            try
            {
                EncryptRowValue("USERNAME", _eventRow);
                EncryptRowValue("COMPUTER", _eventRow);
                EncryptRowValue("SCANNED_COMPUTER", _eventRow);

                //find if there are rel_ext_tags
                String relExtTags = _eventRow.GetStringField("REL_EXT_TAGS");

                if (!String.IsNullOrEmpty(relExtTags))
                {
                    relExtTagsNotEmpty = true;
                }

                // This is set after the plain columns are done but before the tag steps, so the
                // return value does not reflect sys or ext tag failures; those helpers catch and
                // log their own exceptions.
                succeeded = true;

                EncryptSysTags(_eventRow, ref anonFlags);

                if (relExtTagsNotEmpty)
                {
                    // With no OS version given, the version is decoded from the row's current
                    // ANON_FIELDS. A value that fails to decode leaves an empty string, the lookup
                    // below then finds no table, and the ext tags are skipped.
                    if (String.IsNullOrEmpty(_osVersion))
                    {
                        //get the version from the anonFields on the event
                        long anonFields = _eventRow.GetInt64Field("ANON_FIELDS");
                        _osVersion = GetOSFromAnonimyzationFlags(anonFields);
                        if (_osVersion.Length == 0)
                        {
                            LANDETROLog.LogWarning("Could not get os version from {0} for event {1}", anonFields, _eventID);
                        }
                    }

                    EventFields eventFields = GetEventFields(_eventID, _osVersion);

                    if (eventFields == null)
                    {
                        LANDETROLog.LogInfo("Extended fields were not encrypted for event {0}", _eventID);
                    }
                    else
                    {
                        EncryptExtTags(eventFields, _eventRow, ref anonFlags);
                    }
                }

                _eventRow.SetInt64Field(anonFlags, "ANON_FIELDS");
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: error encrypting data for event {0}, os {1}, error: {2}", _eventID, _osVersion, ex.Message);
            }

            return succeeded;
        }

        /// <summary>
        /// For SQL Server rows, the ext tags are parsed straight from the EXT_TAGS string with
        /// GetExtTagsFromString. An empty string logs a warning and returns, and a failed parse
        /// returns silently. Six fixed tag hashes are encrypted where present, and only EXT_TAGS is
        /// rewritten.
        /// </summary>
        protected void EncryptSQLTags(ODBCRowWr _eventRow, ref long _anonFlags)
        {
            try
            {
                List<String> tagsValues = null;
                List<String> tagsHashes = null;

                String extTags = _eventRow.GetStringField("EXT_TAGS");
                if (extTags.Length == 0)
                {
                    LANDETROLog.LogWarning("No extended tags for this event");
                    return;
                }

                if (!mgr.GetExtTagsFromString(extTags, 2, out tagsValues, out tagsHashes))
                {
                    return;
                }

                EncryptSQLTag(tagsValues, tagsHashes, "12", ref _anonFlags);
                EncryptSQLTag(tagsValues, tagsHashes, "14", ref _anonFlags);
                EncryptSQLTag(tagsValues, tagsHashes, "15", ref _anonFlags);
                EncryptSQLTag(tagsValues, tagsHashes, "1A", ref _anonFlags);
                EncryptSQLTag(tagsValues, tagsHashes, "1B", ref _anonFlags);
                EncryptSQLTag(tagsValues, tagsHashes, "1C", ref _anonFlags);

                String newExtTags;
                String newRelExtTags;
                if (mgr.RecomposeExtTags(tagsValues, tagsHashes, out newExtTags, out newRelExtTags))
                {
                    _eventRow.SetStringField(newExtTags, "EXT_TAGS");
                }
                else
                {
                    LANDETROLog.LogWarning("Could not recompose the anonymized SQL tags");
                }
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: error encrypting SQL tags, error:{0}", ex.Message);
            }
        }

        /// <summary>
        /// Encrypts the value whose hash equals _hash and adds 2 &lt;&lt; (8 + index) to the flags,
        /// so index 0 adds 512 (bit 9). It returns that index, or -1 with nothing changed when the
        /// hash is absent.
        /// </summary>
        protected int EncryptSQLTag(List<String> _tagsValues, List<String> _tagsHashes, String _hash, ref long _anonFlags)
        {
            int indexOfHash = -1;

            indexOfHash = _tagsHashes.IndexOf(_hash);
            if (indexOfHash >= 0)
            {
                _tagsValues[indexOfHash] = Encryption.EncryptionApi.EncryptStringForAnon(_tagsValues[indexOfHash]);

                _anonFlags += (2 << (8 + indexOfHash));
            }
            return indexOfHash;
        }

        /// <summary>
        /// Unlike EncryptEventByRow, success is reported only after ANON_FIELDS has been written;
        /// the flags start at 1 and gain bits from EncryptSQLTags.
        /// </summary>
        public bool EncryptSQLServerAuditRow(ODBCRowWr _eventRow)
        {
            bool succeeded = false;

            try
            {
                long anonFlags = 1;

                EncryptRowValue("NT_USER_NAME", _eventRow);
                EncryptRowValue("LOGIN_NAME", _eventRow);

                EncryptSQLTags(_eventRow, ref anonFlags);

                _eventRow.SetInt64Field(anonFlags, "ANON_FIELDS");

                succeeded = true;
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: error encrypting data for SQL Server event, error: {0}", ex.Message);
            }

            return succeeded;
        }

        /// <summary>
        /// Encrypts four fixed columns and writes a constant 1 to ANON_FIELDS, as no tags are
        /// processed. Because succeeded is set before that write, a failure writing ANON_FIELDS is
        /// logged but the method still returns true.
        /// </summary>
        public bool EncryptOracleAuditRow(ODBCRowWr _eventRow)
        {
            bool succeeded = false;

            try
            {
                EncryptRowValue("TERMINAL", _eventRow);
                EncryptRowValue("OS_USERNAME", _eventRow);
                EncryptRowValue("USERNAME", _eventRow);
                EncryptRowValue("USERHOST", _eventRow);

                succeeded = true;

                _eventRow.SetInt64Field(1, "ANON_FIELDS");
            }
            catch (Exception ex)
            {
                LANDETROLog.LogError("ERROR: error encrypting data for Oracle event, error: {0}", ex.Message);
            }

            return succeeded;
        }

    }
}
