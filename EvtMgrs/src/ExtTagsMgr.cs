/*
 * Caches tag entries in memory grouped by event ID and answers tag and tag-name lookups by event
 * ID, OS version and index through each event's TagsPerEvent. At construction the cache is loaded
 * from extended_tags.xml in the configured data folder, and LoadTagsFromDB can fill the same cache
 * from a database table. The class also converts the delimited tag strings kept in event rows to
 * and from lists: GetExtTagsFromString parses them, the row methods choose the column and the id
 * width, and the two Recompose methods build strings in the same layout. The cache table must
 * exist before loading, because every loader stores entries through AddEntryToCache. Failures are
 * logged through LANDETROLog and come back as null, false or empty results instead of exceptions.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Collections;
using ODBCModuleWrapper;
using Encryption;
using selmcrmi;

namespace EvtMgrs
{
    public class ExtTagsMgr
    {
        protected const string ID_START_SEPARATOR = "%@";
        protected const string ID_END_SEPARATOR = "@";
        protected const string TAG_START_SEPARATOR = "~";
        protected const string TAG_END_SEPARATOR = "~%";
        /// <summary>
        /// Written as the id when RecomposeExtTags is given more values than ids.
        /// </summary>
        protected const string DEFAULT_ID_PLACEHOLDER = "0";
        // cache of tags, a table of TagsPerEvent, with the event ID as key
        protected Hashtable lstTags = null;
        // were the tags loaded succesfully
        protected bool tagsAreLoaded = false;

        public ExtTagsMgr()
        {
            // The synchronized table has to be created before LoadTagsFromFile runs, because each
            // loaded entry is stored into it through AddEntryToCache.
            lstTags = Hashtable.Synchronized(new Hashtable());
            // load tags from the xml file
            tagsAreLoaded = LoadTagsFromFile();
        }
        /// <summary>
        /// True only when the file held at least one entry and no exception stopped the load;
        /// entries added before a failure stay in the cache even when this is false.
        /// </summary>
        public bool TagsAreLoaded
        {
            get { return tagsAreLoaded; }
        }
        /// <summary>
        /// The first entry seen for an event ID creates its TagsPerEvent, and later entries for
        /// that ID are handed to the existing one. Any exception is logged and the entry is dropped
        /// without the caller being told.
        /// </summary>
        protected void AddEntryToCache(TagEntry entry)
        {
            TagsPerEvent eventTags = null;
            try
            {
                if (!lstTags.ContainsKey(entry.eventID))
                {
                    eventTags = new TagsPerEvent(entry.eventID);
                    lstTags.Add(entry.eventID, eventTags);

                }
                else
                {
                    eventTags = (TagsPerEvent)lstTags[entry.eventID];
                }
                eventTags.AddEntryToCache(entry);
            }
            catch (Exception e)
            {
                LANDETROLog.LogError( "ERROR: unexpected error inserting entry into tags cache {0}, {1}", e.Message,(e.InnerException!=null)?e.InnerException.Message:"");

                return;
            }
        }

        

        protected bool LoadTagsFromFile()
        {
            bool retVal = false;
  
            string filename = Config.DataFolder + "\\extended_tags.xml";
            
            LANDETROLog.LogInfo("Loading tags from {0}", filename);

            try
            {
                TagList loadedTags = TagList.LoadTags(filename);

                TagEntry entry = null;

                for (int i = 0; i < loadedTags.entries.Count; i++)
                {
                    entry = loadedTags.entries[i];
                    this.AddEntryToCache(entry);
                }
                // The logged count is the number of entries read from the file, including any that
                // AddEntryToCache failed to store.
                LANDETROLog.LogInfo("Added {0} entries to tags cache", loadedTags.entries.Count);
                if (loadedTags.entries.Count > 0)
                {
                    retVal = true;
                }
            }
            catch (Exception e)
            {
                LANDETROLog.LogError( "ERROR: unexpected error loading tags {0}, {1}", e.Message,(e.InnerException!=null)?e.InnerException.Message:"");

            }
            return retVal;
        }

        /// <summary>
        /// Maps OS_VERSION, TAG_ID and EVENT_ID of each TAGS_PER_EVENT row to a TagEntry and caches
        /// it. Returns true only when at least one row was read. A failed connection returns false
        /// at once, while any later exception is logged and still reaches the disconnect below.
        /// </summary>
        protected bool LoadTagsFromDB()
        {
            
            bool retVal = false;
            DBAccessWr tagsDB = null;
            LANDETROLog.LogInfo("Loading tags from DB..");
            try
            {
                tagsDB = new DBAccessWr();
                if (!tagsDB.Connect())
                {
                    LANDETROLog.LogError("ERROR: cannot connect to the database to get extended tags");
                    return false;
                }
                ODBCRecordSetWr rs = tagsDB.CreateRecordSet("SELECT * FROM TAGS_PER_EVENT");
                if (rs == null)
                {
                    throw new Exception("Cannot create recordset to get extended tags");
                }
                ODBCRowSetWr rowset = rs.CreateRowSet();
                int records = rs.GetRecordCount();
                // All rows are fetched into one rowset in a single call, from index 0 to the last
                // record, so the loop below reads them by position.
                if (!rs.Fetch(rowset, 0, records - 1))
                {
                    throw new Exception("Cannot create rowset to get extended tags");
                }

                ODBCRowWr curRow = null;
                TagEntry entry = null;

                for (int i = 0; i < records; i++)
                {
                    curRow = rowset.GetRowAt(i);
                    entry = new TagEntry();
                    entry.osVersion = curRow.GetStringField("OS_VERSION");
                    entry.tagID = curRow.GetStringField("TAG_ID");
                    entry.eventID = curRow.GetIntField("EVENT_ID");
                    this.AddEntryToCache(entry);
                }
                LANDETROLog.LogInfo("Added {0} entries to tags cache", records);
                if (records > 0)
                {
                    retVal = true;
                }
                // Keeps rs reachable, so it cannot be collected or finalized, until the rows taken
                // from its rowset have been read.
                GC.KeepAlive(rs);
            }
            catch (Exception e)
            {
                LANDETROLog.LogError( "ERROR: unexpected error loading tags {0}, {1}", e.Message, (e.InnerException!=null)?e.InnerException.Message:"");

            }
            // disconnect
            if (tagsDB != null && tagsDB.IsConnected())
            {
                // Reached after both the success path and a caught exception, so the connection is
                // closed either way; only the early return on a failed Connect skips this step.
                tagsDB.Disconnect();
            }
            return retVal;
        }

        /// <summary>
        /// get tag for given eventID,osVersion and index
        /// </summary>
        public string GetTag(int eventID, string osVersion, int index)
        {
            // Returns null both when the event ID has no cached entries and when the lookup
            // throws. Otherwise the result is whatever the event's TagsPerEvent returns for that
            // OS version and index.
            TagsPerEvent tagList = null;
            try
            {
                if (!lstTags.Contains(eventID))
                {
                    LANDETROLog.LogWarning( "Cannot find tags for eventid {0}, os {1}", eventID, osVersion);

                    return null;
                }
                tagList = (TagsPerEvent)lstTags[eventID];
                return tagList.GetTag(osVersion, index);
            }
            catch (Exception e)
            {
                LANDETROLog.LogError( "ERROR: unexpected error .. {0}, {1}, evid {2}, os {3}, index {4}", e.Message, (e.InnerException!=null)?e.InnerException.Message:"", eventID, osVersion, index);

                return null;
            }

        }
        /// <summary>
        /// Get list of sys tags  for a given event row
        /// </summary>
        public List<string> GetSysTagsFromRow(ODBCRowWr _eventRow)
        {
            List<string> sysTags = null;
            List<string> extTagsHashes = null;
            try
            {
                // SYS_TAGS is parsed with two-character ids, the width RecomposeSystTags writes,
                // and the ids are discarded. Returns null for an empty column, a parse failure or
                // an exception, even though the parser hands back a list when it fails.
                string strSysTags = _eventRow.GetStringField("SYS_TAGS");
                if (strSysTags.Length == 0)
                {
                    return sysTags;
                }
                if (GetExtTagsFromString(strSysTags, 2, out sysTags, out extTagsHashes))
                {
                    return sysTags;
                }
                return null;
            }
            catch (Exception e)
            {
                LANDETROLog.LogError( "ERROR: error getting sys tags from row: {0}", e.Message);
            }
            return sysTags;
        }
        /// <summary>
        /// Get list of ext tags given an event row
        /// </summary>
        public bool GetExtTagsFromRow(ODBCRowWr _eventRow, out List<string> _extTagsValues, out List<string> _extTagsHashes)
        {
            bool retVal = false;
            _extTagsValues = null;
            _extTagsHashes = null;
            try
            {
                string strRelExtTags = _eventRow.GetStringField("REL_EXT_TAGS");
                string strExtTags = _eventRow.GetStringField("EXT_TAGS");

                // When REL_EXT_TAGS has content, EXT_TAGS is read with 8-character ids. When it is
                // empty, the ids are read at width 2 and then cleared from _extTagsHashes, so the
                // caller gets the values only.
                int tagLength = 8;
                if (strRelExtTags.Length == 0)
                {
                    tagLength = 2;
                }

                retVal=GetExtTagsFromString(strExtTags, tagLength, out _extTagsValues, out _extTagsHashes);
                if (strRelExtTags.Length == 0)
                {
                    _extTagsHashes.Clear();
                }

            }
            catch (Exception e)
            {
                // The out lists stay null if the exception happened before parsing.
                LANDETROLog.LogError( "ERROR: error getting ext tags from row: {0}", e.Message);

                return false;
            }
            return retVal;
        }

        /// <summary>
        /// Walks the string one character at a time through three states. getTag skips the two
        /// characters of the opening separator without checking them. getHash takes exactly
        /// _tagLength characters as the id, and getValue collects characters until "~" + id has
        /// been matched. Both lists are created before the try, so callers get lists even when this
        /// returns false.
        /// </summary>
        public bool GetExtTagsFromString(string _extTags, int _tagLength, out List<string> _extTagsValues, out List<string> _extTagsHashes)
        {
            _extTagsValues = new List<string>();
            _extTagsHashes = new List<string>();
            bool retVal = false;

            try
            {
                StringBuilder sb = new StringBuilder();
                int nextEndSepIndex = 0;
                ParseState state = ParseState.getTag;
                int i = 0;
                string strEndSeparator = "";

                while (i < _extTags.Length)
                {
                    sb.Append(_extTags[i]);

                    switch (state)
                    {
                        case ParseState.getTag:
                            {
                                if (sb.Length == ID_START_SEPARATOR.Length)
                                {
                                    sb.Clear();
                                    state = ParseState.getHash;
                                }
                            }
                            break;
                        case ParseState.getHash:
                            {
                                if (sb.Length == _tagLength)
                                {
                                    _extTagsHashes.Add(sb.ToString());
                                    strEndSeparator = TAG_START_SEPARATOR + sb.ToString();
                                    sb.Clear();
                                    // Together with the i++ at the end of the loop, this steps
                                    // over the single "@" that follows the id.
                                    i += ID_END_SEPARATOR.Length;
                                    state = ParseState.getValue;
                                }
                            }
                            break;

                        case ParseState.getValue:
                            {
                                // Counts how far the text matches "~"+id; a mismatch restarts
                                // the count, at 1 when the character is itself the "~" that
                                // starts a new match.
                                if (strEndSeparator[nextEndSepIndex] == _extTags[i])
                                {
                                    nextEndSepIndex++;
                                    if (nextEndSepIndex == strEndSeparator.Length)
                                    {
                                        string val = sb.ToString();
                                        // With "%@01@abc~01~%" and width 2, sb holds "abc~01" when
                                        // the match of "~01" completes, so cutting off its 3
                                        // characters leaves "abc".
                                        _extTagsValues.Add(val.Substring(0, val.Length - strEndSeparator.Length));
                                        // The match stopped on the last id character, so adding 2
                                        // plus the loop's i++ steps over "~%" and lands on the
                                        // first character of the next entry.
                                        i += TAG_END_SEPARATOR.Length;
                                        state = ParseState.getTag;
                                        sb.Clear();
                                        strEndSeparator = "";
                                        nextEndSepIndex = 0;
                                    }
                                }
                                else
                                {
                                     nextEndSepIndex = (strEndSeparator[0] == _extTags[i]) ? 1 : 0;
                                }
                            }
                            break;
                    }
                    i++;
                }
                // Input that ends partway through an entry still returns true: an id read without
                // its closing "~" + id sits in _extTagsHashes with no matching value. An empty
                // string yields two empty lists.
                retVal = true;
            }
            catch (Exception e)
            {
                LANDETROLog.LogError( "ERROR: error getting ext tags from string {0}, error: {1}", _extTags, e.Message);

            }
            return retVal;
        }
        /// <summary>
        /// Recompose ext tags from lists of ext values and hashes
        /// </summary>
        public bool RecomposeExtTags(List<string> _extTagsValues, List<string> _extTagsHashes, out string _extTags, out string _relExtTags)
        {
            bool retVal = false;
            _extTags = "";
            _relExtTags = "";
            try
            {
                StringBuilder extTagsBuilder = new StringBuilder();
                StringBuilder relExtTagsBuilder = new StringBuilder();
                string hash = "";
                // Each value is written twice: _extTags keeps its id, and _relExtTags numbers it
                // by position. Values [a, b] with ids [X] give "%@X@a~X~%%@0@b~0~%" and
                // "%@01@a~01~%%@02@b~02~%". Ids beyond the number of values are ignored.
                for (int i = 0; i < _extTagsValues.Count; i++)
                {
                    if (i < _extTagsHashes.Count)
                    {
                        hash = _extTagsHashes[i];
                    }
                    else
                    {
                        hash = DEFAULT_ID_PLACEHOLDER;
                    }
                    extTagsBuilder.AppendFormat("{0}{1}{2}{3}{4}{5}{6}",
                        ID_START_SEPARATOR, hash, ID_END_SEPARATOR, _extTagsValues[i], TAG_START_SEPARATOR, hash, TAG_END_SEPARATOR);

                    // The 00 format pads the position to at least two digits, so the third value
                    // is written with 03.
                    relExtTagsBuilder.AppendFormat("{0}{1:00}{2}{3}{4}{5:00}{6}",
                        ID_START_SEPARATOR, i+1, ID_END_SEPARATOR, _extTagsValues[i], TAG_START_SEPARATOR, i+1, TAG_END_SEPARATOR);

                }
                _extTags = extTagsBuilder.ToString();
                _relExtTags = relExtTagsBuilder.ToString();
                retVal = true;
            }
            catch (Exception e)
            {
                // After an exception, such as a null list, both outputs stay empty strings and
                // false is returned.
                LANDETROLog.LogError( "ERROR: error recomposing ext tags: {0}", e.Message);
            }
            return retVal;
        }

        /// <summary>
        /// Uses the same positional layout as _relExtTags, which GetSysTagsFromRow reads back with
        /// two-character ids. An exception yields an empty string, the same result as an empty
        /// list.
        /// </summary>
        public string RecomposeSystTags(List<string> _sysTags)
        {
            try
            {
                StringBuilder sys = new StringBuilder();
                for (int i = 0; i < _sysTags.Count; i++)
                {
                    sys.AppendFormat("{0}{1:00}{2}{3}{4}{5:00}{6}",
                        ID_START_SEPARATOR, i + 1, ID_END_SEPARATOR, _sysTags[i], TAG_START_SEPARATOR, i + 1, TAG_END_SEPARATOR);
                }
                return sys.ToString();
            }
            catch (Exception e)
            {
                LANDETROLog.LogError( "ERROR: error recomposing sys tags: {0}", e.Message);
            }
            return "";
        }

        /// <summary>
        /// get tag name for given eventID,osVersion and index
        /// </summary>
        public string GetTagName(int eventID, string osVersion, int index)
        {
            // Uses the same lookup and the same null results as GetTag, but the answer comes from
            // the event's TagsPerEvent.GetTagName.
            TagsPerEvent tagList = null;
            try
            {
                if (!lstTags.Contains(eventID))
                {
                    LANDETROLog.LogWarning( "Cannot find tags for eventid {0}, os {1}", eventID, osVersion);

                    return null;
                }
                tagList = (TagsPerEvent)lstTags[eventID];
                return tagList.GetTagName(osVersion, index);
            }
            catch (Exception e)
            {
                LANDETROLog.LogError( "ERROR: unexpected error .. {0}, {1}, evid {2}, os {3}, index {4}", e.Message, (e.InnerException != null) ? e.InnerException.Message : "", eventID, osVersion, index);
 
                return null;
            }
        }



    }
}
